/*
 * Exercises the helpers for passwords, URL-safe names and page addresses. The last test builds a
 * real publishing web on the local SharePoint site.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Publishing;
using PelmeTro.SPP.Common;
using Xunit;

namespace SPP.Tests.Common
{
    public class UtilsTests
    {
        [Fact]
        public void GeneratesADifferentPasswordOfEightHexDigitsEachTime()
        {
            string first = Utils.GeneratePassword();
            Assert.Matches("^[0-9a-f]{8}$", first);
            // Two calls in a row must give different results, which a fixed or cached value would
            // not.
            Assert.NotEqual(first, Utils.GeneratePassword());
        }

        [Fact]
        public void UrlFriendlyNameDropsPunctuationAndSpaces()
        {
            // Traced: the apostrophe, spaces, '#', brackets and '!' are removed while letters,
            // digits, '-' and '.' stay, giving "JoesBar-Grill1.netnew".
            Assert.Equal("JoesBar-Grill1.netnew", Utils.FormatStringForUrl("Joe's Bar-Grill #1.net (new)!"));
        }

        [Fact]
        public void ActivationAddressIsTheConfiguredPageWithTheUserId()
        {
            Assert.Equal("http://127.0.0.1:8080/Reg/Activate.aspx?ID=42", Utils.SiteActivationUrl("42"));
        }

        [Theory]
        [InlineData(Utils.SystemPages.CreatePage, "{0}/_layouts/CreatePage.aspx?CancelSource={1}")]
        [InlineData(Utils.SystemPages.PageSettings, "{0}/_layouts/PageSettings.aspx?Source={1}&CancelSource={1}&Page={2}")]
        public void SystemPageAddressLeadsBackToTheCurrentPage(Utils.SystemPages systemPage, string expected)
        {
            // A new subweb under the local root web, named with a 32-hex-digit GUID, keeps each
            // run apart. Its default publishing page supplies the list item whose ID fills {2}.
            SPWeb web = new SPSite("http://localhost").RootWeb.Webs.Add("utils" + Guid.NewGuid().ToString("N"));
            PublishingPage page = PublishingPage.GetPublishingPage(PublishingWeb.GetPublishingWeb(web).DefaultPage.Item);

            // {0} is the web URL and {1} its default page under /Pages. PageSettings uses {1} as
            // both Source and CancelSource.
            Assert.Equal(string.Format(expected, web.Url, web.Url + "/Pages/Home.aspx", page.ListItem.ID), Utils.getSystemPageUrl(systemPage, page));
        }
    }
}
