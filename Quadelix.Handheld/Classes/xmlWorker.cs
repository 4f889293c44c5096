using System.Xml;


namespace Quadelix.Classes
{
    /// <summary>
    /// This class is a helper class for building and parsing xml data
    /// </summary>
    public class xmlWorker
    {

        #region CLASS FIELDS //doc
        /// <summary>
        /// One document holds all the work. Created elements and attributes belong to it and can
        /// only be appended inside it.
        /// </summary>
        XmlDocument m_oDoc;
        /// <summary>
        /// The cursor that addElement, the attribute methods and the move methods all work from. It
        /// is null until a document is loaded or created.
        /// </summary>
        XmlElement xmlCurrE; //stores the element we are working with
        XmlNode xmlNode;
        #endregion

        /// <summary>
        /// This constructor is called when the class is issued without an xml Document
        /// </summary>
        public xmlWorker()
        {
            m_oDoc = new XmlDocument(); //no document passed, but since we need to create one, we do so
            // With no resolver, loading never fetches external DTDs or entities.
            m_oDoc.XmlResolver = null;
        }

        /// <summary>
        /// This constructor is called when an xml document is provided from xml input.
        /// </summary>
        /// <param name="sXml">xml input file</param>
        public xmlWorker(string sXml)
        {
            m_oDoc = new XmlDocument();
            m_oDoc.XmlResolver = null;
            m_oDoc.LoadXml(sXml);           //otherwise, take in user supplied document

            //setup the document and  xmlnode
            xmlCurrE = m_oDoc.DocumentElement;
            // This sets xmlNode as well, but getAttribute overwrites xmlNode from xmlCurrE before
            // reading it.
            xmlNode = m_oDoc.DocumentElement;
        }

        /// <summary>
        /// This constructor is called where an xmlElement is supplied.
        /// </summary>
        /// <param name="xmlE">element reference</param>
        public xmlWorker(XmlElement xmlE)
        {
            // The element's document is worked on, with the element as the cursor.
            m_oDoc = xmlE.OwnerDocument;
            xmlCurrE = xmlE;
            xmlNode = xmlE;
        }

        /// <summary>
        /// This call creates an xml document given a root element
        /// </summary>
        /// <param name="sRootElement">string for the root element of the xml will
        /// eg, createDocument("MyRoot") will create a document with <MyRoot><\MyRoot>
        ///  </param>
        /// <returns default="">returns an XML Document</returns>
        public XmlDocument createDocument(string sRootElement)
        {

            //overwrite the xml document with the root element given, an store a reference
            //in the xmlcurren, which is the current xml element we are working with
            m_oDoc.LoadXml("<" + sRootElement + "/>");
            // LoadXml replaces the whole document, so any earlier content is lost. For example,
            // "Msg" gives <Msg />.
            xmlCurrE = m_oDoc.DocumentElement;
            xmlNode = m_oDoc.DocumentElement;
            return m_oDoc;
        }

        /// <summary>
        /// This call addes an elelemnt to the be the current working element (ie. xmlcurre)
        /// and moves the current working element to the newly created one.
        /// This is useful when building successive elements
        /// </summary>
        /// <param name="sElementName">name of the xml element to be created added</param>
        public void addElement(string sElementName)
        {

            // CreateElement only makes the element. It is attached further down.
            XmlElement xmlNewElement = m_oDoc.CreateElement(sElementName);

            //check to see if the current working element is the same as the one to
            //be created. If it is, take the parent of that element as the root element
            if (xmlCurrE.Name == sElementName)
            {
                // Reusing the same name creates a sibling, not a nested child. For example, adding
                // "item" twice gives two <item> elements under one parent.
                xmlCurrE = (XmlElement)xmlCurrE.ParentNode;
            }
            //now add the element to the root
            xmlCurrE.AppendChild(xmlNewElement);
            //change the current working element to the one being just created
            xmlCurrE = xmlNewElement;
        }

        /// <summary>
        /// Creates an element with a value for the element
        /// eg, addElement("item","200");
        /// results in <item>200</item>
        /// </summary>
        /// <param name="sElementName">name of the element to be created</param>
        /// <param name="sElementValue">value of the element to be created</param>
        public void addElement(string sElementName, string sElementValue)
        {
            addElement(sElementName);
            // InnerText replaces any child content and escapes markup characters.
            xmlCurrE.InnerText = sElementValue;
        }

        /// <summary>
        /// returns an xmlelement of the current working element.
        /// Used when passing object to some classes
        /// </summary>
        public XmlElement getElement
        {
            get
            {
                return xmlCurrE;
            }
        }


        /// <summary>
        /// This method creates an attribute and adds it to the current working element
        /// eg, if we have <item></item> and ask for this method to 
        /// add attribtue like this, addAttributetoCurrentElement("length","20")
        /// we wil get <item length="20"></item>
        /// </summary>
        /// <param name="sAttributeName">name of attribtue to add</param>
        /// <param name="sAttributeValue">value of attribute to add</param>
        public void addAttributetoCurrentElement(string sAttributeName, string sAttributeValue)
        {
            //add an attribute based on the current working element
            xmlCurrE.Attributes.Append(addAttribute(sAttributeName, sAttributeValue));
        }

        /// <summary>
        /// This method adds an attribute to a given element
        /// </summary>
        /// <param name="sAttributeName">attribute name</param>
        /// <param name="sAttributeValue">attribute value</param>
        /// <returns>returns an xmlnode that can then be added to the parent object</returns>
        public XmlAttribute addAttribute(string sAttributeName, string sAttributeValue)
        {
            //create an attribute of this name,
            XmlAttribute xmlAtt = m_oDoc.CreateAttribute(sAttributeName);

            //give the attribute this value
            xmlAtt.Value = sAttributeValue;

            //and return a node to be added in
            return xmlAtt;
        }

        /// <summary>
        /// This method loads an xmlnode from an xml Document, which can be then parsed to get information from the node (such as attributes)
        /// </summary>
        /// <param name="xlNode">xml node element</param>
        public void loadXmlNode(XmlNode xlNode)
        {
            xmlNode = xlNode;
            // getAttribute reads the cursor, so the loaded node becomes the cursor.
            xmlCurrE = (XmlElement)xlNode;
        }

        /// <summary>
        /// This method gets an attribute specified by someone from the current working element.
        /// </summary>
        /// <param name="sAttribute">attribiute name</param>
        /// <returns>returns the attribute value</returns>
        public string getAttribute(string sAttribute)
        {
            // The attribute is read from the cursor, which loadXmlNode moves too. A missing
            // attribute gives null, so reading Value throws.
            xmlNode = xmlCurrE;
            //returns e.g. getAttribute("id"); <item id="40">hello</item> returns "40"
            return xmlNode.Attributes.GetNamedItem(sAttribute).Value;
        }

        /// <summary>
        /// This method provides the xml file in string format
        /// </summary>
        public string getXMLString
        {
            get
            {
                // This returns the whole document, not just the element under the cursor.
                return m_oDoc.OuterXml;
            }

        }

        /// <summary>
        /// Moves the current working document to the first child of xml node
        /// </summary>
        public void moveToChild()
        {
            // The cast throws if the first child is a text node, and there is nothing to cast when
            // the element has no children.
            xmlCurrE = (XmlElement)xmlCurrE.ChildNodes[0];
        }

        /// <summary>
        /// Moves the current working document to the parent of xml node
        /// </summary>
        public void moveToParent()
        {
            // At the root the parent is the document itself, and casting that to an element
            // throws.
            xmlCurrE = (XmlElement)xmlCurrE.ParentNode;
        }

        /// <summary>
        /// Move the current working document to the next working node
        /// </summary>
        public void nextNode()
        {
            // The cursor becomes null after the last sibling, so later calls that use the cursor
            // will throw.
            xmlCurrE = (XmlElement)xmlCurrE.NextSibling;
        }



    }//end xmlWorker Class
}//end namespace
