/*
 * Exercises XmlHelper's XPath lookups and its context-node attribute readers. A helper is built
 * from a string or filled later with LoadXml. SetNodeContext then picks a node, either by path or
 * from a node FindNode returned, and the typed GetContextAttributeValue calls read from that node.
 * Attributes that cannot be parsed as the requested type give a fallback value for that type. A
 * null document, a null path or a missing context node is refused with ArgumentNullException.
 */
using System;
using Mint.Common;
using Xunit;

namespace SPP.Tests.MintCommon
{
    public class XmlHelperTests
    {
        /// <summary>
        /// The second item's attributes cannot be read as their types and it has no label; qty 300
        /// is also outside a byte's 0..255 range.
        /// </summary>
        private const string Xml =
            "<shop><name>Corner</name>" +
            "<item id='7' price='2.50' qty='12' added='2020-01-31T10:00:00' label='tea'/>" +
            "<item id='x' price='cheap' qty='300' added='someday'/></shop>";

        [Fact]
        public void FindsNodesAndReadsNodeValues()
        {
            var xml = new XmlHelper(Xml);

            Assert.Equal("shop", xml.FindNode("/shop").Name);
            Assert.Equal(2, xml.FindNodes("/shop/item").Count);
            Assert.Null(xml.FindNode("/shop/none"));
            Assert.Equal("Corner", xml.GetNodeValue("/shop/name/text()"));
            // Both items have an id, so this expects the value of the first match, "7".
            Assert.Equal("7", xml.GetNodeValue("/shop/item/@id"));
            Assert.Equal("", xml.GetNodeValue("/shop/none"));
        }

        [Fact]
        public void ReadsTypedAttributesOfTheContextNode()
        {
            var xml = new XmlHelper();
            xml.LoadXml(Xml);
            // XPath positions start at 1, so item[1] is the first item.
            xml.SetNodeContext("/shop/item[1]");

            Assert.Equal("tea", xml.GetContextAttributeValue("label"));
            Assert.Equal(7, xml.GetContextAttributeValueInt32("id"));
            Assert.Equal(2.50m, xml.GetContextAttributeValueDecimal("price"));
            Assert.Equal((byte)12, xml.GetContextAttributeValueByte("qty"));
            Assert.Equal(new DateTime(2020, 1, 31, 10, 0, 0), xml.GetContextAttributeValueDateTime("added"));
        }

        [Fact]
        public void UnreadableAttributesGiveEachTypesFallback()
        {
            var xml = new XmlHelper(Xml);
            xml.SetNodeContext(xml.FindNode("/shop/item[2]"));

            Assert.Equal("", xml.GetContextAttributeValue("label"));
            Assert.Equal(int.MinValue, xml.GetContextAttributeValueInt32("id"));
            Assert.Equal(-1m, xml.GetContextAttributeValueDecimal("price"));
            // 300 does not fit in a byte, so the expected result is the fallback 255, not a
            // wrapped value.
            Assert.Equal(byte.MaxValue, xml.GetContextAttributeValueByte("qty"));
            Assert.Equal(DateTime.MinValue, xml.GetContextAttributeValueDateTime("added"));
        }

        [Fact]
        public void RefusesNullXmlAndReadsWithoutAContextNode()
        {
            var xml = new XmlHelper();
            Assert.Throws<ArgumentNullException>(() => xml.LoadXml(null));
            Assert.Throws<ArgumentNullException>(() => xml.SetNodeContext((string)null));

            xml.LoadXml(Xml);
            Assert.Throws<ArgumentNullException>(() => xml.GetContextAttributeValue("id"));
            xml.SetNodeContext("/shop/none");
            Assert.Throws<ArgumentNullException>(() => xml.GetContextAttributeValueInt32("id"));
        }
    }
}
