/*
 * Holds the port numbers and transport kinds used by the communication classes, plus the contract
 * for a closable sender of raw bytes to one address and port.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Quadelix.Communication
{
    #region Enums
    /// <summary>
    /// Each member's value is the port number itself, and code casts it to int to get the port.
    /// </summary>
    public enum DevicePort
    {
        Server = 2021,
        Udp = 9000,
        PCClient = 2023,
        PCClientBinary = 2024,
        Monitoring = 2025,
        ExStreamerUDP = 12301,
        ExStreamerTCP = 2020,
        AirPortExpress = 5000,
        AirportExpressBinary = 5001,

    };
    public enum MessageType { Tcp, Udp };
    #endregion


    #region Interfaces
    public interface ITcpBinarySender : IDisposable

    {
        bool Close();
        IPAddress IpAddress { get; }
        DevicePort Port { get; }
        bool Send(byte[] bytes);
        bool IsClosed { get; }
    }
    #endregion


}
