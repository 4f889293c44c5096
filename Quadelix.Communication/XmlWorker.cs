using System;
using System.Xml;

namespace Quadelix
{
	/// <summary>
	/// Works on one XmlDocument through two positions. xmlCurrE is where AddElement and the
	/// attribute methods write, and xmlNode is where GetAttribute reads. LoadXmlNode moves only
	/// xmlNode, and MoveToChild and MoveToParent move only xmlCurrE.
	/// </summary>
	public class XmlWorker
	{
		#region Fields

		private XmlDocument m_oDoc;
		private XmlElement xmlCurrE;
		private XmlNode xmlNode;
		#endregion

		#region Properties

		public XmlDocument Document
		{
			set 
			{ 
				m_oDoc = value;
				xmlCurrE = m_oDoc.DocumentElement;
				xmlNode = m_oDoc.DocumentElement;
			}
			get 
			{ 
				return m_oDoc;
			}
		}
		#endregion

		#region Constructors
		public XmlWorker()
		{
			// The document has no root, so both positions stay null until CreateDocument or
			// Document is set.
			m_oDoc = new XmlDocument();
		}

		public XmlWorker(string sXml)
		{
			m_oDoc = new XmlDocument();
			// With no resolver, LoadXml does not fetch external DTDs or entities named in the
			// received text.
			m_oDoc.XmlResolver = null;
			m_oDoc.LoadXml(sXml);

			xmlCurrE = m_oDoc.DocumentElement;
			xmlNode = m_oDoc.DocumentElement;
		}

		public XmlWorker(XmlNode xNode)
		{
			m_oDoc = xNode.OwnerDocument;
			// The cast throws InvalidCastException when the node is not an element.
			xmlCurrE = (XmlElement)xNode;
			xmlNode = xNode;
		}

		public XmlWorker(XmlElement xmlE)
		{
			m_oDoc = xmlE.OwnerDocument;
			xmlCurrE = xmlE;
			xmlNode = xmlE;
		}
		#endregion

		#region Create Document Handling
		/// <summary>
		/// The root name is pasted into the markup, so it must be a valid XML name or LoadXml
		/// throws. Any earlier content of the document is replaced.
		/// </summary>
		public XmlDocument CreateDocument(string sRootElement)
		{
			//Create a new xml document with the specified element
			m_oDoc.LoadXml("<" + sRootElement + "/>");

			xmlCurrE = m_oDoc.DocumentElement;
			xmlNode = m_oDoc.DocumentElement;

			return m_oDoc;
		}

		public XmlElement AddElement(string sElementName)
		{
			return AddElement( sElementName, "");
		}

		/// <summary>
		/// Does not move the current element. When the target element has the same name as the new
		/// one, the new element becomes its sibling under the parent.
		/// </summary>
		public XmlElement AddElement(string sElementName,string sElementValue, XmlElement xeElement)
		{
			//Cerate an element using the document the current element belongs to.
			XmlDocument xDoc = xeElement.OwnerDocument;
			XmlElement xE = xDoc.CreateElement(sElementName);
			xE.InnerText = sElementValue;
			
			//If the current Element is the same as the sElementName then we need to grab
			//its parent to append to.
			if (xmlCurrE != null && xeElement.Name == sElementName)
			{
				xeElement = (XmlElement)xeElement.ParentNode;
			}

			//Append the element
			xeElement.AppendChild(xE);
			
			return xE;
		}

		public XmlElement AddElement(string sElementName,XmlElement xeElement)
		{
			return AddElement( sElementName, "", xeElement);
		}

		/// <summary>
		/// Makes the new element current, so AddElement("A") followed by AddElement("B") gives A/B.
		/// </summary>
		public XmlElement AddElement(string sElementName, string sElementValue)
		{
			XmlElement xElement = AddElement(sElementName, sElementValue, xmlCurrE);
			xmlCurrE = xElement;
			return xElement;
		}

		/// <summary>
		/// Retrieves the current element
		/// </summary>
		public XmlElement GetElement
		{
			get {return xmlCurrE;}
		}
		#endregion

		#region Attribute Handling

		public void AddAttributetoCurrentElement (string sAttributeName, string sAttributeValue)
		{
			//Use the current element and attribute
			AddAttributetoCurrentElement(sAttributeName, sAttributeValue, xmlCurrE);
		}

		/// <summary>
		/// XmlAttributeCollection.Append replaces an attribute that has the same name, so adding
		/// twice keeps the last value.
		/// </summary>
		public static void AddAttributetoCurrentElement (string sAttributeName, string sAttributeValue, XmlElement xeElement)
		{
			//Create an attribute using the document the current element belongs to.
			xeElement.Attributes.Append(XmlWorker.AddAttribute(sAttributeName,sAttributeValue, xeElement.OwnerDocument));
		}

		public void UpdateCurrentAttribute (string sAttributeName, string sAttributeValue)
		{
			//Use the current element and attribute
			UpdateCurrentAttribute(sAttributeName, sAttributeValue, xmlCurrE);
		}

		public void UpdateCurrentAttribute (string sAttributeName, string sAttributeValue, XmlElement xeElement)
		{
			//Retrieve the name entry and update it with the new value			
			XmlAttributeCollection col = xeElement.Attributes;
			col.RemoveNamedItem(sAttributeName);
			// The attribute is created in m_oDoc, so xeElement must belong to that document or
			// Append throws.
			col.Append(this.AddAttribute(sAttributeName,sAttributeValue));

		}

		public XmlAttribute AddAttribute(string sAttributeName,string sAttributeValue)
		{
			return XmlWorker.AddAttribute(sAttributeName,sAttributeValue, m_oDoc);
		}
		#endregion

		#region Static
		public static XmlAttribute AddAttribute(string sAttributeName,string sAttributeValue, XmlDocument xDoc)
		{
			XmlAttribute oXmlA;
			oXmlA = xDoc.CreateAttribute(sAttributeName);
			oXmlA.Value = sAttributeValue;
			return oXmlA;
		}

		#endregion

		#region XmlNode
		public void LoadXmlNode(XmlNode xlNode)
		{
			xmlNode = xlNode;
		}

		public string GetAttribute(string sAttribute)
		{
			return GetAttribute(sAttribute, xmlNode);
		}
		#endregion

		#region Static
		public static string GetAttribute(string sAttribute, XmlNode xNode)
		{
			string sReturn = "";
			// A missing attribute gives an empty string, not null.
			XmlNode nodeValue = xNode.Attributes.GetNamedItem(sAttribute);
			if (nodeValue != null) 
				sReturn = nodeValue.Value;

			return sReturn;

		}
		#endregion

		#region To Stream Handling
		public string GetXmlString
		{
			// Always the whole document, wherever the current element is.
			get {	return m_oDoc.OuterXml;}
		}
		#endregion

		#region Navigation
		/// <summary>
		/// The first child must be an element, or the cast throws. With no children, the current
		/// element becomes null.
		/// </summary>
		public void MoveToChild()
		{
			//Go down one level in the hierarchy!
			xmlCurrE = (XmlElement)xmlCurrE.ChildNodes[0];
		}

		/// <summary>
		/// At the root, ParentNode is the XmlDocument and the cast throws. Callers must stop
		/// climbing at the root element.
		/// </summary>
		public void MoveToParent()
		{
			//Get Up one level in the hierarchy!
			xmlCurrE = (XmlElement)xmlCurrE.ParentNode;
		}

		public bool NodeExists(string sXpath)
		{
			XmlNodeList oXmlNldMatches = m_oDoc.DocumentElement.SelectNodes(sXpath);

			//Return true if the the Node Count is greater than 0!
			return oXmlNldMatches.Count > 0;
		}

		public XmlNode RetrieveNode(string sXpath)
		{
			// Searches from the current element, while NodeExists and MakeActiveNode search from
			// the root.
			return xmlCurrE.SelectSingleNode(sXpath);
		}

		public void MakeActiveNode(string sXpath)
		{
			// With no match, both positions become null.
			xmlNode = m_oDoc.DocumentElement.SelectSingleNode(sXpath);
			
			xmlCurrE = (XmlElement)xmlNode;
		}

		public void MoveToRoot()
		{
			xmlNode = m_oDoc.DocumentElement;
			xmlCurrE = (XmlElement)xmlNode;
		}
		#endregion
	}
}
