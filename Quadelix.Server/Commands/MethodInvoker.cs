/*
 * Binds a command described by an XML node to a public method on commandType and calls that method
 * on a given object. The constructor stores the node. LocateFromType then picks the method,
 * GetItemParameters builds its argument array from a message, and Invoke calls it, so the calls
 * must come in that order. A failed lookup throws, but argument and call failures are logged or
 * passed to RaiseError.
 */
using System;
using System.Reflection;
using System.Xml;
using Quadelix;
using Quadelix.Communication;
using Quadelix.Errors;

namespace Quadelix.Commands
{
    public class MethodInvoker<commandType> : Invoker, IInvoker<commandType>
    {

        private MethodInfo _MethodInfo;

        private MethodInfo Method
        {
            get { return _MethodInfo; }
            set { _MethodInfo = value; }
        }

        public MethodInvoker(XmlNode commands)
        {
            Commands = commands;
        }

        public void LocateFromType(Type type)
        {
            InvokerName = Commands.Attributes.GetNamedItem("item").Value;
            // Of a method's overloads, the one that takes the parameters the route names.
            int parameterCount = Commands.SelectNodes("Parameter").Count;
            // Only the name and the parameter count are compared, not the parameter types.
            // Array.Find returns the first match in GetMethods order, so two public overloads with
            // the same name and count are not told apart.
            Method = Array.Find(type.GetMethods(), delegate(MethodInfo m) { return m.Name == InvokerName && m.GetParameters().Length == parameterCount; });
            if (Method == null)
            {
                throw new CommandRouterException("Cannot find " + InvokerName + "in " + type.ToString());
            }
        }

        public void GetItemParameters(Message message,
                                      string sourceIPAddress, string target)
        {
            ParameterInfo[] parameters = Method.GetParameters();
            object[] values = new object[parameters.Length];

            foreach (ParameterInfo p in parameters)
            {
                try
                {
                    // The parameter is looked up among this command's own.
                    XmlNode n = Commands.SelectSingleNode("Parameter[@methodParameter='" + p.Name + "']");
                    object o = GetParamValue(n.Attributes.GetNamedItem("type").Value,
                        n.Attributes.GetNamedItem("name").Value, message, sourceIPAddress, target);
                    // Each value goes in by the parameter's Position, not by loop order.
                    // ChangeType converts the fetched value to the declared type, so a string "5"
                    // becomes an int for an int parameter.
                    values[p.Position] = Convert.ChangeType(o, p.ParameterType);
                }
                catch (Exception e)
                {
                    // A parameter whose node is missing or whose conversion fails is logged, and
                    // its slot stays null.
                    ErrorLog.WriteToLog(e);
                }
            }
            Parameters = values;
        }



        public void InvokeItem()
        {

        }

        public void Invoke(ref commandType commandObject)
        {
            try
            {
                // Parameters is the array from the last GetItemParameters call, so a null slot
                // shows up here as an exception handed to RaiseError.
                Method.Invoke(commandObject, Parameters);
            }
            catch (Exception e)
            {
                RaiseError(e);
            }
        }
    }
}
