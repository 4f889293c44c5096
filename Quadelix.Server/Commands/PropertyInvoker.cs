/*
 * Sets one property of a command object from an XML command node. The constructor keeps the node,
 * and LocateFromType finds the property named by the node's item attribute. GetItemParameters then
 * computes the value from the node's children, and Invoke converts that value to the property's
 * type and assigns it. These steps must run in that order.
 */
using System;
using System.Reflection;
using System.Xml;
using Quadelix.Communication;
namespace Quadelix.Commands
{
    public class PropertyInvoker<commandType>:Invoker, IInvoker<commandType>
    {
        PropertyInfo _PropertyInfo;

        public void GetItemParameters(Message message, string sourceIPAddress, string target)
        {
            Parameters = new object[1];
            foreach (XmlNode n in this.Commands.ChildNodes)
            {
                object paramValue = Invoker.GetParamValue(n.Attributes.GetNamedItem("type").Value, n.Attributes.GetNamedItem("name").Value, message, sourceIPAddress, target);
                // Each child overwrites slot 0, so the last child wins. A value that is not a
                // string is stored as null.
                Parameters[0] = paramValue as string;
            }
        }
        private PropertyInfo Property
        {
            get { return _PropertyInfo; }
            set { _PropertyInfo = value; }
        }

        public PropertyInvoker(XmlNode commands)
        {
            this.Commands = commands;
        }

        public void LocateFromType(Type type)
        {
            InvokerName = this.Commands.Attributes.GetNamedItem("item").Value;
            Property = type.GetProperty(InvokerName);
        }

        public void Invoke(ref commandType commandObject)
        {
            Property.SetValue(commandObject, Convert.ChangeType(Parameters[0], Property.PropertyType), null);
        }
    }
}
