/*
 * Checks that ResourceHelper returns an embedded text resource exactly as stored, either from a
 * given assembly or from the calling test assembly when none is passed, and that an unknown
 * resource name ends in ArgumentNullException rather than an empty string.
 */
using System;
using Mint.Common;
using Xunit;

namespace SPP.Tests.MintCommon
{
    public class ResourceHelperTests
    {
        /// <summary>
        /// The expected content includes both newlines, so each read must return the whole resource
        /// as text.
        /// </summary>
        private const string Text = "Hello from a resource.\nSecond line.\n";

        [Fact]
        public void ReadsAnEmbeddedResourceOfTheGivenAssemblyAsText()
        {
            Assert.Equal(Text, ResourceHelper.GetResourceString(typeof(ResourceHelperTests).Assembly, "SPP.Tests.Greeting.txt"));
        }

        [Fact]
        public void WithoutAnAssemblyReadsFromTheCallingAssembly()
        {
            Assert.Equal(Text, ResourceHelper.GetResourceString("SPP.Tests.Greeting.txt"));
        }

        [Fact]
        public void MissingResourceIsRefused()
        {
            Assert.Throws<ArgumentNullException>(() =>
                ResourceHelper.GetResourceString(typeof(ResourceHelperTests).Assembly, "SPP.Tests.Missing.txt"));
        }
    }
}
