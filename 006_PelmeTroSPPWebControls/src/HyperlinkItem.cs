/*
 * Holds one bookmark link as an XML-serializable record of id, URL, display text and sort
 * position, and orders bookmarks by their sort position when they are sorted.
 */
using System;
using System.Xml.Serialization;

namespace PelmeTro.SPP.WebControls
{

    /// <summary>
    /// This represents a bookmark item
    /// </summary>
    [XmlType("HyperLink")]
    [Serializable]
    public class HyperlinkItem : IComparable
    {
        private Guid _id;
        private string _url;
        private string _displayText;
        private int _sortIndex;
        

        [XmlElement()]
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        [XmlElement()]
        public string DisplayText
        {
            get { return _displayText; }
            set { _displayText = value; }
        }

        [XmlElement()]
        public int SortIndex
        {
            get { return _sortIndex; }
            set { _sortIndex = value; }
        }

        [XmlElement(IsNullable = false)]
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// The parameterless constructor lets XmlSerializer create instances; it starts with an
        /// empty Guid, empty strings and position 0.
        /// </summary>
        public HyperlinkItem()
            :
            this(Guid.Empty, string.Empty, string.Empty, 0)
        {
        }

        public HyperlinkItem(Guid id, string url, string displayText, int sortIndex)
        {

            this.Id = id;
            this.Url = url;
            this.DisplayText = displayText;
            this.SortIndex = sortIndex;            
        }

        /// <summary>
        /// Compares only SortIndex, so two items with the same index compare as equal whatever
        /// their URL or text; for indexes 3 and 1 the result is positive, and a sort places the
        /// item with index 1 first.
        /// </summary>
        public int CompareTo(object o)
        {
            int cmp;

            if (o is HyperlinkItem)
            {
                HyperlinkItem other = (HyperlinkItem)o;
                cmp = this.SortIndex.CompareTo(other.SortIndex);
            }
            else
            {
                // Any argument that is not a HyperlinkItem, null included, throws
                // ArgumentException.
                throw new ArgumentException("object is not a hyperlink");
            }
            return cmp;

        }
    }
}        
