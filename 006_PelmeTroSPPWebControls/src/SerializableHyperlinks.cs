/*
 * Wraps an array of HyperlinkItem for XML serialization, with Hyperlinks as the root element, each
 * item as a Hyperlink element, and no namespace.
 */
using System;
using System.Xml.Serialization;


namespace PelmeTro.SPP.WebControls
{
     [Serializable()]
     [System.Xml.Serialization.XmlRootAttribute("Hyperlinks", Namespace="", IsNullable=false)]
     [System.Xml.Serialization.XmlTypeAttribute(Namespace="")]

    public class SerializableHyperlinks
    {
        [System.Xml.Serialization.XmlElement("Hyperlink")]
        public HyperlinkItem[] _hyperlinks;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor.
        /// </summary>
        public SerializableHyperlinks()
        {
        }

        public SerializableHyperlinks(HyperlinkItem[] items)
        {
            // Stores the given array reference without copying it.
            this._hyperlinks = items;
        }
    }
}
