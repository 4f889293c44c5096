using System;
using System.Reflection;
using System.Xml;
using Quadelix.Communication;
namespace Quadelix.Commands
{
    public class PropertyInvoker:Invoker, IInvoker
    {
        PropertyInfo _PropertyInfo;

        public void GetItemParameters(Message message, string sourceIPAddress, string target)
        {
            Parameters = new object[1];
            foreach (XmlNode n in this.Commands.ChildNodes)
            {
                object paramValue = Invoker.GetParamValue(n.Attributes.GetNamedItem("type").Value, n.Attributes.GetNamedItem("name").Value, message, sourceIPAddress, target);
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

        public void Invoke(ref Devices.PlayerManager pm)
        {
            Property.SetValue(pm, Convert.ChangeType(Parameters[0], Property.PropertyType), null);
        }

        public void Invoke(ref Devices.ControlManager cm)
        {
            Property.SetValue(cm, Convert.ChangeType(Parameters[0], Property.PropertyType), null);
        }

        public void Invoke(ref Devices.MusicServer ms)
        {
            Property.SetValue(ms, Convert.ChangeType(Parameters[0], Property.PropertyType), null);
        }

        public void Invoke(ref Devices.Player p)
        {
            Property.SetValue(p, Convert.ChangeType(Parameters[0], Property.PropertyType), null);
        }

        public void Invoke(ref object o)
        {
            Property.SetValue(o, Convert.ChangeType(Parameters[0], Property.PropertyType), null);
        }
    }
}
