/*
 * Checks the XMLUtilsFramework helpers for reading attributes, single nodes and child element text
 * from a small config document. That document has one server element holding repeated, empty and
 * nested children.
 */
using System.Collections.Specialized;
using System.Xml;
using CyvaRo.FwkClsLib;
using Xunit;

namespace Cyvaro.Tests
{
    public class XMLUtilsFrameworkTests
    {
        private static XmlDocument Load()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<config><server name='mail' port='25'><host>smtp.local</host><user/><host>backup</host><limits><max>5</max></limits></server></config>");
            return doc;
        }

        [Fact]
        public void ReadsAttributesOfNodes()
        {
            XmlDocument doc = Load();
            XmlNamedNodeMap map = XMLUtilsFramework.GetAttributesList(0, doc.GetElementsByTagName("server"));
            Assert.Equal("mail", XMLUtilsFramework.GetAttributeValue(map, "name"));
            // A missing attribute gives an empty string, not null.
            Assert.Equal("", XMLUtilsFramework.GetAttributeValue(map, "missing"));
            // An index past the end of the node list gives null.
            Assert.Null(XMLUtilsFramework.GetAttributesList(1, doc.GetElementsByTagName("server")));

            NameValueCollection attributes = new NameValueCollection();
            attributes.Add("stale", "x");
            // The "stale" entry is gone afterwards, so the collection is cleared before the node's
            // attributes are added in document order.
            XMLUtilsFramework.GetAttributes(XMLUtilsFramework.FindMatchingNode(doc, "/config/server"), attributes);
            Assert.Equal(new[] { "name", "port" }, attributes.AllKeys);
            Assert.Equal("25", attributes["port"]);
        }

        [Fact]
        public void ReadsNodesAndChildElements()
        {
            XmlDocument doc = Load();
            XmlNode server = XMLUtilsFramework.GetElement(doc, "server");
            // Finding the element by tag name returns the same node as the relative path from the
            // root.
            Assert.Same(server, XMLUtilsFramework.FindMatchingNode(doc.DocumentElement, "server"));
            Assert.Null(XMLUtilsFramework.GetElement(doc, "client"));
            Assert.Null(XMLUtilsFramework.FindMatchingNode(doc, "//client"));

            NameValueCollection elements = XMLUtilsFramework.GetElements(server);
            // The text of repeated children is joined with commas under one key.
            Assert.Equal("smtp.local,backup", elements["host"]);
            Assert.Equal("", elements["user"]);
            // The limits element only contains a child element, so it gives "" rather than its
            // nested text.
            Assert.Equal("", elements["limits"]);
        }
    }
}
