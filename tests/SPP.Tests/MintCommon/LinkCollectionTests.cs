/*
 * Covers the link list's enumeration order, removal by index and bounds checks.
 */
using System;
using System.Collections.Generic;
using Mint.Common;
using Xunit;

namespace SPP.Tests.MintCommon
{
    public class LinkCollectionTests
    {
        /// <summary>
        /// Each link's URL is a local base plus its name, so the expected strings can be written
        /// out in full.
        /// </summary>
        private static LinkCollection Links(params string[] names)
        {
            var links = new LinkCollection();
            foreach (string name in names)
                links.Add(new Link(name, "http://127.0.0.1/" + name));
            return links;
        }

        private static List<string> Names(LinkCollection links)
        {
            var names = new List<string>();
            foreach (Link link in links)
                names.Add(link.LinkName + " " + link.LinkUrl);
            return names;
        }

        [Fact]
        public void EnumeratesLinksInTheOrderAdded()
        {
            Assert.Equal(new[] { "a http://127.0.0.1/a", "b http://127.0.0.1/b" }, Names(Links("a", "b")));
        }

        [Fact]
        public void RemovesTheLinkAtAnIndex()
        {
            LinkCollection links = Links("a", "b", "c");
            links.Remove(1);
            Assert.Equal(new[] { "a http://127.0.0.1/a", "c http://127.0.0.1/c" }, Names(links));
            // Removal shifts the later links down, so index 1 now holds "c".
            Assert.Equal("c", links.Item(1).LinkName);
        }

        [Theory]
        [InlineData(-1)]
        [InlineData(2)]
        public void RemoveRefusesAnIndexOutsideTheCollection(int index)
        {
            LinkCollection links = Links("a", "b");
            // Assert.Throws requires the exact type, so this must be a plain Exception carrying
            // this message, not a subclass. Both -1 and Count (2) are out of range, and nothing
            // may be removed.
            var e = Assert.Throws<Exception>(() => links.Remove(index));
            Assert.Equal("Index out of bounds", e.Message);
            Assert.Equal(2, links.Count);
        }
    }
}
