using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Quadelix.Classes
{
    #region MESSAGERECEIVED DELEGATE

/// <summary>
/// This is the delegate that will relay messages received
/// </summary>
    public delegate void messageReceived(string s);
    #endregion

/// <summary>
/// This is the TCP Receiver Class that will listen on the network for Tcp packets.
/// Based on these packets, data and state of the client is updated.
/// It is a multithreaded class due to its operation
/// </summary>
    public class TCPReceiver
    {


        #region     CLASS FIELDS
        /// <summary>
        /// The listener is bound and started in the constructor, so the port is already taken
        /// before StartListening is called.
        /// </summary>
        TcpListener tcpListener;

        //messageReceived public delegate, and accompanying getters and setters
        private messageReceived messageReceivedHandler;
        public event messageReceived onMessageReceived
        {
            // Synchronized makes add and remove lock the instance, so handlers can be attached
            // from the UI thread while the listener thread is running.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { messageReceivedHandler += (value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { messageReceivedHandler -= (value); }
        }

        //multithreaded setting
        private Thread tThread;

        /// <summary>
        /// This gets/sets the 'is polling' property of the TCP Receiver. While this is set
        /// to true, the tcp receiver keeps checking for incoming messages.
        /// </summary>
        private bool isPolling
        {
            get
            {
                return m_bPolling;
            }
            set
            {
                m_bPolling = value;
            }
        }

        //store the polling state of the class
        private bool m_bPolling = false;
        #endregion

        /// <summary>
        /// This object setups the TCP receiver. As input, it needs the port number. 
        /// Note that this class will output any message read until the sender closes the connection
        /// </summary>
        /// <param name="iPort">port number to listen on</param>
        public TCPReceiver(int iPort)
        {
            // This binds only to the address GetIPAddress picks, not to every interface. If that
            // call returns null, Parse throws and no receiver is built.
            tcpListener = new TcpListener(IPAddress.Parse(LocalIPAddress.GetIPAddress()), iPort);
            tcpListener.Start();

        }

        //listening method. This is the method that will be instantiated as a thread.
        private void listen()
        {

            // The flag is read without a lock. StopListening clears it and the loop ends on its
            // next pass, which can be up to about 200 ms later.
            while (isPolling)
            {


                // Pending is checked first so that AcceptTcpClient never blocks. A blocked accept
                // would stop the loop from seeing that polling was turned off.
                if (tcpListener.Pending())
                {
                    TcpClient tcpClient = tcpListener.AcceptTcpClient();
                    StreamReader streamReader = new StreamReader(tcpClient.GetStream());
                    string sMessage = null;
                    try
                    {
                        // ReadToEnd returns only when the sender closes its side, so one message
                        // is everything sent on one connection.
                        sMessage = streamReader.ReadToEnd();
                    }
                    catch (IOException)
                    {
                        // A connection reset part-way loses its message; listening goes on.
                    }
                    finally
                    {
                        streamReader.Close();

                        tcpClient.Close();
                    }

                    // The handler is called on the listener thread and not the UI thread, when
                    // someone has subscribed.
                    if (sMessage != null && messageReceivedHandler != null)
                        messageReceivedHandler(sMessage);
                }
                Application.DoEvents();
                // Sleeping 200 ms between checks keeps CPU use low, but each new connection can
                // wait up to that long before it is read.
                Thread.Sleep(200);
            }

        }

        /// <summary>
        /// This method will instruct the tcp receiver to start listening for incoming tcp packets
        /// </summary>
        /// 
        public void StartListening()
        {
            isPolling = true;//set polling to be true
            // A listener stopped by StopListening is started again (a started one is left as
            // it is).
            tcpListener.Start();

            // A new thread is made on every call. Calling this twice without stopping starts two
            // loops on the same listener.
            tThread = new Thread(new ThreadStart(listen));//setup the thread
            
            tThread.Priority = ThreadPriority.Lowest;//set the thread to be low priority

            tThread.Start();
        }

        /// <summary>
        /// This method will instruct the tcp receiver to stop listening for incoming tcp packets
        /// </summary>
        public void StopListening()
        {
            isPolling = false;
            if (tcpListener != null)
            {
                try
                {
                    // Stop can throw if the listener is already closed. That is ignored so that
                    // shutting down still goes ahead.
                    tcpListener.Stop();
                }
                catch { }
            }
        }
    }
}
