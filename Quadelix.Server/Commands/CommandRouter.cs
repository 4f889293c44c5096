/*
 * Routes an incoming message to an invoker chosen from an XML route table that is embedded in the
 * assembly as a resource. RouteMessage finds the Command node whose name attribute equals the
 * message type. It builds a method or property invoker from that node, then has the invoker
 * locate, gather parameters and invoke against the caller's command object. The constructor parses
 * the route document once, but the static lookups parse it again on every call.
 */
using System.Xml;
using Quadelix.Communication;
using Quadelix;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using Quadelix.Commands;

namespace Quadelix.Commands
{
    public class CommandRouter<commandType>
    {
        private XmlDocument _CommandRoutes;
        private IInvoker<commandType> _InvokerInstance;

        private XmlDocument CommandRoutes
        {
          get { return _CommandRoutes; }
        }

        private IInvoker<commandType> Invoker
        {
            get { return _InvokerInstance; }
            set { _InvokerInstance = value; }
        }

        public CommandRouter()
        {
            _CommandRoutes = LoadRoutes();
        }
        
        /// <summary>
        /// InitialiseInvoker must run first so that Invoker holds this message's invoker; the two
        /// preparation calls must come before Invoke. Because commandObject is passed by ref,
        /// Invoke may assign a new object to the caller's variable.
        /// </summary>
        public void RouteMessage(Message message, string sourceIPAddress, string target, ref commandType commandObject)
        {
            //Discover what we are performing
            InitialiseInvoker(message.MessageType);

            // commandObject.GetType() throws NullReferenceException when a null reference is
            // passed.
            Invoker.LocateFromType(commandObject.GetType());
            Invoker.GetItemParameters(message, sourceIPAddress, target);
            
            Invoker.Invoke(ref commandObject);
        }

        private static XmlNode GetCommandDefinition(string command)
        {
            // The embedded resource is reloaded on every lookup, not read from _CommandRoutes. The
            // first Command node in document order whose name matches wins, and the comparison is
            // case-sensitive.
            foreach (XmlNode commandNode in LoadRoutes().SelectNodes("//Command"))
            {
                XmlAttribute nameAttribute = commandNode.Attributes["name"];
                if (nameAttribute != null && nameAttribute.Value == command)
                    return commandNode;
            }

            // A null result reaches both callers below, which dereference it, so an unknown
            // command throws NullReferenceException there.
            return null;
        }

        private static XmlDocument LoadRoutes()
        {
            XmlDocument routes = new XmlDocument();
            // With a null resolver, external DTDs and entities named in the route file are not
            // fetched.
            routes.XmlResolver = null;

            System.IO.Stream routesFile = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Quadelix.Xml.CommandRoutes.xml");

            routes.Load(routesFile);

            return routes;
        }

        public static string GetCommandArea(string command)
        {
            XmlNode node = GetCommandDefinition(command);
            // The area is the name attribute of the Command element's parent element.
            return node.ParentNode.Attributes.GetNamedItem("name").Value;
        }

        public void InitialiseInvoker(string command)
        {
            XmlNode node = GetCommandDefinition(command);

            // Only the exact value "method" selects MethodInvoker; any other value, including a
            // different casing, selects PropertyInvoker. A missing type attribute throws.
            if (node.Attributes.GetNamedItem("type").Value == "method")
                Invoker = new MethodInvoker<commandType>(node);
            else
                Invoker = new PropertyInvoker<commandType>(node);
        }
    }
}
