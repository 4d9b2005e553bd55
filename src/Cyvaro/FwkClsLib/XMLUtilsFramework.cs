using System;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Collections.Specialized;

namespace CyvaRo.FwkClsLib
{
	/// <summary>
	/// Commmon class for XML reading 
	/// </summary>
	public sealed class XMLUtilsFramework
	{
		/// <summary>
		/// Constructor
		/// </summary>
		private XMLUtilsFramework()
		{}

		/// <summary>
		/// Gets the attribute value
		/// </summary>
		public static string GetAttributeValue(XmlNamedNodeMap nodeMap, string attributeName)
		{
			// An absent attribute yields "" rather than null.
			string attributeValue = "";
			XmlNode attributeNode = nodeMap.GetNamedItem(attributeName);
			if(attributeNode != null)
			{
				attributeValue = attributeNode.Value;
			}
			return attributeValue;
		}

		/// <summary>
		/// Get Attribute list xmlnamednodemap at the given position
		/// </summary>
		/// <param name="pos">Pos of the attribute</param>
		/// <param name="nodeList"></param>
		public static XmlNamedNodeMap GetAttributesList(int pos,XmlNodeList nodeList)
		{
			XmlNamedNodeMap attributeList = null;
			// Item returns null when pos is out of range, so this method returns null too.
			XmlNode node = nodeList.Item(pos);
			if(node != null)
			{
				attributeList = node.Attributes;
			}
			return attributeList;
		}

		/// <summary>
		/// Find the node against the given input node name
		/// </summary>
		public static XmlNode FindMatchingNode(XmlDocument xmlDoc,string nodeName)
		{
			// nodeName is an XPath expression. The result is null when nothing matches.
			XmlNode selectedNode = xmlDoc.SelectSingleNode(nodeName);
			return selectedNode;
		}

		/// <summary>
		/// Find the node against the given node name
		/// </summary>
		public static XmlNode FindMatchingNode(XmlNode xmlSourceNode,string nodeName)
		{
			XmlNode selectedNode = xmlSourceNode.SelectSingleNode(nodeName);
			return selectedNode;
		}

		/// <summary>
		/// Fills the collection with the attributes and their values of a node
		/// </summary>
		public static void GetAttributes(XmlNode sourceNode, NameValueCollection  attributeDetails)
		{
			XmlNamedNodeMap nodeMap = null;
			string attributeName = "";
			string attributeValue = "";

			if(attributeDetails == null)
			{
				attributeDetails = new NameValueCollection();
			}
			// Any entries already in the caller's collection are removed before the attributes are
			// added.
			attributeDetails.Clear();
			nodeMap=sourceNode.Attributes;
		
			foreach(XmlNode att in nodeMap)
			{
				attributeName = att.Name;
				attributeValue = att.Value;
				attributeDetails.Add(attributeName,attributeValue);
			}
		}
		
		/// <summary>
		/// Gets the elements value corresponding to a node. Used to hug the child elements of 
		/// an element
		/// </summary>
		public static NameValueCollection GetElements(XmlNode sourceNode)
		{
			string elementName = "";
			string elementValue = "";
			NameValueCollection attributeDetails = new NameValueCollection();
			attributeDetails.Clear();
			foreach(XmlNode att in sourceNode.ChildNodes)
			{
				elementName = "";
				elementValue = "";
				elementName = att.Name;
				if (att.HasChildNodes)
				{
					// Only the first child's value is taken, which is the text for an element
					// holding plain text. Elements with no children, or whose first child is an
					// element, map to "".
					elementValue = att.ChildNodes[0].Value ?? "";
				}
				// Repeated child names share one key, and the collection returns their values
				// joined by commas.
				attributeDetails.Add(elementName,elementValue);
			}
			return attributeDetails;
		}

		/// <summary>
		/// Gets the XmlNode corresponding to a node given the XmlDocument and the node
		/// </summary>
		public static XmlNode GetElement(XmlDocument doc,string nodeName)
		{
			XmlNode node = null;
			XmlNodeList selectedNodeList = null;
			// An empty namespace URI matches only elements in no namespace. The first match in
			// document order is returned, or null when there is none.
			selectedNodeList = doc.GetElementsByTagName(nodeName,string.Empty); 
			if(selectedNodeList.Count > 0)
			{
				node = selectedNodeList.Item(0);
			}
			return node;
		}
	}
}
