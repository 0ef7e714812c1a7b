/*
 * Converts between the System.Xml.Linq XDocument model and the XmlDocument DOM in both directions,
 * by streaming one model through a reader into the other.
 */
using System.Xml;
using System.Xml.Linq;

namespace com.sap.nw.nwbc.model.runtime
{
    public static class DocumentExtensions
    {
        public static XmlDocument ToXmlDocument(this XDocument xDocument)
        {
            var xmlDocument = new XmlDocument();
            using (var xmlReader = xDocument.CreateReader())
            {
                xmlDocument.Load(xmlReader);
            }
            return xmlDocument;
        }

        public static XDocument ToXDocument(this XmlDocument xmlDocument)
        {
            using (var nodeReader = new XmlNodeReader(xmlDocument))
            {
                // Moves the reader past leading whitespace, comments and processing instructions
                // so that XDocument.Load starts at the content.
                nodeReader.MoveToContent();
                return XDocument.Load(nodeReader);
            }
        }
    }
}
