/*
 * Wraps one XmlDocument and a current "context" node so that callers can load XML text, select
 * nodes by XPath, and read attributes as typed values. A caller loads text, either in the
 * constructor or through LoadXml. It then points the context at a node with SetNodeContext and
 * reads that node's attributes with the GetContextAttributeValue methods. Each typed reader parses
 * the attribute text and, when parsing fails, returns its own fixed fallback value instead of an
 * error.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web.Services;
using System.Web.Services.Protocols;
namespace Mint.Common
{
    public sealed class XmlHelper : System.IDisposable
    {
        private XmlDocument _internalDocument;
        /// <summary>
        /// Stays null until SetNodeContext is called, and again after LoadXml. All
        /// GetContextAttributeValue methods read attributes from this node.
        /// </summary>
        private XmlNode _nodeContext;

        /// <summary>
        /// The reference of internal XmlDocument object.
        /// </summary>
        public XmlDocument XmlDocument
        {
            get { return this._internalDocument; }
        }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public XmlHelper()
        {
            this._internalDocument = new XmlDocument();
            this._nodeContext = null;
        }

        /// <summary>
        /// Class constructor with xml data.
        /// </summary>
        public XmlHelper(string xmlFragment)
            : this()
        {
            // Runs after the parameterless constructor, so the document already exists when the
            // text is parsed.
            this.LoadXml(xmlFragment);
        }

        /// <summary>
        /// Loads the xml data inside the xml fragment
        /// </summary>
        public void LoadXml(string xmlFragment)
        {
            Validation.ArgumentCheckForNull(xmlFragment, "xmlFragment");

            // XmlDocument.LoadXml replaces the whole document content, so a context node chosen
            // earlier is dropped with the old tree.
            this._internalDocument.LoadXml(xmlFragment);
            this._nodeContext = null;
        }

        /// <summary>
        /// Finds the xml node using the given xml path.
        /// </summary>
        public XmlNode FindNode(string xPath)
        {
            // SelectSingleNode returns the first match in document order, or null when nothing
            // matches.
            return this._internalDocument.SelectSingleNode(xPath);
        }

        /// <summary>
        /// Finds the xml nodes using the given xml path.
        /// </summary>
        public XmlNodeList FindNodes(string xPath)
        {
            return this._internalDocument.SelectNodes(xPath);
        }

        /// <summary>
        /// Gets the node value at the given xml path.
        /// </summary>
        public string GetNodeValue(string xPath)
        {
            XmlNode node = this.FindNode(xPath);

            if (node != null)
                return node.Value;
            else
                return String.Empty;
        }

        /// <summary>
        /// Gets the value of the specified node attribute.
        /// </summary>
        public string GetNodeAttributeValue(XmlNode targetNode, string attributeName)
        {
            Validation.ArgumentCheckForNull(targetNode, "targetNode");
            Validation.ArgumentCheckForNull(attributeName, "attributeName");

            // GetNamedItem returns null for an absent attribute, which is then reported as the
            // empty string.
            XmlNode attribute = targetNode.Attributes.GetNamedItem(attributeName);

            if (attribute != null)
                return attribute.Value;
            else
                return String.Empty;
        }

        /// <summary>
        /// Gets the attribute value of the context node.
        /// </summary>
        public string GetContextAttributeValue(string attributeName)
        {
            // Before any SetNodeContext call, or after an XPath matched nothing, the context is
            // null and is passed to the targetNode null check.
            return this.GetNodeAttributeValue(this._nodeContext, attributeName);
        }

        /// <summary>
        /// Gets the context attribute value byte.
        /// </summary>
        public byte GetContextAttributeValueByte(string attributeName)
        {
            string value = this.GetContextAttributeValue(attributeName);
            // 255 is the fallback. A missing attribute gives "", which Byte.Parse rejects, and
            // "300" overflows, so both return 255, the same as a stored "255".
            byte result = Byte.MaxValue;

            try
            {
                result = Byte.Parse(value);
            }
            catch
            { }

            return result;
        }

        /// <summary>
        /// Gets the attribute value of the context node in Integer32 form.
        /// </summary>
        public int GetContextAttributeValueInt32(string attributeName)
        {
            string value = this.GetContextAttributeValue(attributeName);
            int result;

            if (Validation.IsValidInteger(value, out result))
                return result;

            // Int32.MinValue marks an attribute that is missing or not an integer.
            return Int32.MinValue;
        }

        /// <summary>
        /// Gets the attribute value of the context node as decimal.
        /// </summary>
        /// <param name="attributeName"></param>
        public decimal GetContextAttributeValueDecimal(string attributeName)
        {
            string value = this.GetContextAttributeValue(attributeName);
            decimal result;

            if (Validation.IsValidDecimal(value, out result))
                return result;

            // -1 is returned for an attribute that is missing or not a decimal, so it cannot be
            // told apart from a stored "-1".
            return -1;
        }

        /// <summary>
        /// Gets the attribute value of the context node in DateTime form.
        /// </summary>
        public DateTime GetContextAttributeValueDateTime(string attributeName)
        {
            string value = this.GetContextAttributeValue(attributeName);
            DateTime result = DateTime.MinValue;

            try
            {
                // DateTime.Parse uses the current culture, so "03/04/2020" can read as March or
                // April depending on the machine. Text that fails to parse leaves
                // DateTime.MinValue.
                result = DateTime.Parse(value);
            }
            catch
            { }

            return result;
        }

        /// <summary>
        /// Sets the node context.
        /// </summary>
        public void SetNodeContext(XmlNode xmlNode)
        {
            this._nodeContext = xmlNode;
        }

        /// <summary>
        /// Sets the node context.
        /// </summary>
        public void SetNodeContext(string xPath)
        {
            Validation.ArgumentCheckForNull(xPath, "xPath");

            // When the path matches nothing, the context becomes null.
            this._nodeContext = this.FindNode(xPath);
        }

        /// <summary>
        /// inherited.
        /// </summary>
        public void Dispose()
        {
            this._nodeContext = null;
            // After this, LoadXml and the Find methods fail on the null document.
            this._internalDocument = null;
        }
    }
}
