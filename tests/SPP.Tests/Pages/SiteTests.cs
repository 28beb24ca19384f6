/*
 * Tests what a signed-in owner can change on their site and what a visitor sees. This covers the
 * header and footer editors, the page edit panel, master page output for the owner and for an
 * anonymous visitor, the search box, and Publish Page. Most actions are __doPostBack links
 * followed with ClickLink, with field values given by name suffix. Results are checked on the
 * freshly loaded home page.
 */
using System;
using System.Net;
using Xunit;

namespace SPP.Tests.Pages
{
    [Collection("Pages")]
    public class SiteTests
    {
        /// <summary>
        /// The owner's home page path, relative to WebSession.BaseUrl.
        /// </summary>
        private static string Home(Owner owner) { return owner.SiteUrl + "/Pages/Home.aspx"; }

        [Fact]
        public void TheOwnerEditsTheHeaderAndOverLongKeywordsAreRefused()
        {
            var owner = new Owner("head");
            WebPage edit = owner.Web.ClickLink(owner.RegisterAndActivate(), "Edit Header Content");
            // A keyword string of 256 'k' characters is refused with the "too long" message.
            WebPage refused = owner.Web.ClickLink(edit, "Save", "txtSiteTitle=Bakery", "txtSiteKeywords=" + new string('k', 256));
            Assert.Contains("* Site keywords is too long", refused.Html);
            // The retry posts from the refused page. "Header1$ctl08" is itself a suffix and
            // matches the full logo field name.
            WebPage saved = owner.Web.ClickLink(refused, "Save", "txtSiteTitle=Bakery & Co", "txtSiteSlogan=Fresh daily",
                "txtSiteKeywords=bread, cakes", "Header1$ctl08=/logo.png");
            // The title comes back HTML-encoded, so "&" shows as &amp;.
            Assert.Contains("Bakery &amp; Co", saved.Html);
            WebPage page = owner.Web.Get(Home(owner));
            foreach (string shown in new[] { "Bakery &amp; Co", "Fresh daily", "<img src=\"/logo.png\"", "<meta name=\"keywords\" content=\"bread, cakes\" />" })
                Assert.Contains(shown, page.Html);
        }

        [Fact]
        public void TheOwnerKeepsUpToEightFooterLinksAndTheFooterText()
        {
            var owner = new Owner("foot");
            // Saving the footer without any change must still replace the placeholder text.
            WebPage unchanged = owner.Web.ClickLink(owner.Web.ClickLink(owner.RegisterAndActivate(), "Edit Footer Content"), "Save");
            Assert.DoesNotContain("Enter your footer text here", unchanged.Html);
            WebPage edit = owner.Web.ClickLink(unchanged, "Edit Footer Content");
            // Eight inserts fill the footer, each with sort index i. A ninth "Add new record" then
            // shows the limit message, spelt as the page spells it.
            for (int i = 1; i <= 8; i++)
            {
                WebPage add = owner.Web.Click(edit, "Add new record");
                edit = owner.Web.Click(add, "_btnInsert", "_txtUrl=http://example.test/" + i, "_txtDisplayText=Link " + i, "_txtSortIndex=" + i);
                Assert.Contains("Link " + i + "<", edit.Html);
            }
            Assert.Contains("* Maximim number of links has been reached.", owner.Web.Click(edit, "Add new record").Html);

            // Click takes the first button whose title matches, so the first row is renamed and
            // then deleted; the test expects that row to be Link 1.
            WebPage rowEdit = owner.Web.Click(edit, "Edit record");
            edit = owner.Web.Click(rowEdit, "Save record", "txtDisplayText=First link");
            edit = owner.Web.Click(edit, "Delete record");
            Assert.DoesNotContain("First link", edit.Html);
            // Footer1$ctl04 is the footer text box, and it is saved with the Save link.
            owner.Web.ClickLink(edit, "Save", "Footer1$ctl04=Open 9 to 5");

            WebPage page = owner.Web.Get(Home(owner));
            Assert.Contains("Open 9 to 5", page.Html);
            Assert.Contains("<a href='http://example.test/8'>Link 8</a>", page.Html);
            Assert.DoesNotContain("http://example.test/1'", page.Html);
        }

        [Fact]
        public void TheEditPanelEditsSavesRefusesToDeleteTheWelcomePageAndSendsTheOtherLinksOn()
        {
            var owner = new Owner("panel");
            WebPage home = owner.RegisterAndActivate();
            Assert.Contains(">Home *<", home.Html);
            // Deleting the page that is the welcome page is refused with the page's message.
            Assert.Contains("The page that you are trying to delete is the current welcome page and cannot be deleted.", owner.Web.ClickLink(home, "Delete page").Html);
            Assert.Equal(owner.SiteUrl + "/_layouts/CreatePage.aspx", owner.Web.ClickLink(home, "New page").Url.AbsolutePath);
            Assert.Contains(owner.SiteUrl + "/_layouts/", owner.Web.ClickLink(home, "Page settings").Url.AbsolutePath);
            // Preview answers with a script that opens the absolute home address with
            // PagePreview=true.
            Assert.Contains("window.open('" + WebSession.Abs(Home(owner)) + "?PagePreview=true')", owner.Web.ClickLink(home, "Preview").Html);

            WebPage edit = owner.Web.ClickLink(home, "Edit page");
            Assert.Equal(Home(owner) + "?ControlMode=Edit&DisplayMode=Design", edit.Url.PathAndQuery);
            // Save and close returns a script redirect to home. On the next load the ">Home *<"
            // marker gives way to ">Home<".
            WebPage saved = owner.Web.ClickLink(edit, "Save and close");
            Assert.Contains("window.location='" + WebSession.Abs(Home(owner)) + "'", saved.Html);
            WebPage published = owner.Web.Get(Home(owner));
            Assert.DoesNotContain(">Home *<", published.Html);
            Assert.Contains(">Home<", published.Html);
        }

        [Fact]
        public void MasterPageOutputsShowTheOwnerAndHideEditingFromVisitors()
        {
            var owner = new Owner("out");
            WebPage home = owner.RegisterAndActivate();
            Assert.Contains("Welcome Ann Smith", home.Html);
            Assert.Contains("<link rel=\"stylesheet\" type=\"text/css\" href=\"/_layouts/fonts/Georgia.css\" />", home.Html);
            Assert.Contains("Home - " + owner.Site, WebUtility.HtmlDecode(home.Html));
            // Even the owner's page holds no DeletePageAction1 markup.
            Assert.DoesNotContain("DeletePageAction1", home.Html);

            WebPage visitor = new WebSession().Get(Home(owner));
            // An anonymous visitor gets 200 and the title, but none of the greeting or editing
            // controls.
            Assert.Equal(HttpStatusCode.OK, visitor.Status);
            Assert.Contains("Home - " + owner.Site, WebUtility.HtmlDecode(visitor.Html));
            foreach (string hidden in new[] { "Welcome Ann", "Sign out", "Edit Header Content", "Edit Footer Content", "Publish Page", "New page", "Home *" })
                Assert.DoesNotContain(hidden, visitor.Html);
        }

        [Fact]
        public void TheSearchBoxGoesToTheSiteResultsWithTheWords()
        {
            var owner = new Owner("find");
            WebPage results = owner.Web.Click(owner.RegisterAndActivate(), "Go", "SearchString=fresh bread");
            Assert.Equal(owner.SiteUrl + "/_layouts/OSSSearchResults.aspx", results.Url.AbsolutePath);
            // Mono's Server.UrlPathEncode escapes the site address that the box appends once more
            string query = Uri.UnescapeDataString(Uri.UnescapeDataString(results.Url.Query).Replace('+', ' '));
            // The query is decoded twice with '+' read as space. For example, "fresh bread" must
            // give "?k=fresh bread site:" followed by the absolute site address without a trailing
            // slash.
            Assert.Equal("?k=fresh bread site:" + WebSession.Abs(owner.SiteUrl).ToString().TrimEnd('/'), query);
        }

        [Fact]
        public void PublishPageChecksInPublishesAndChecksOutTheCurrentPageAndShowsAFailure()
        {
            var owner = new Owner("pub");
            WebPage home = owner.RegisterAndActivate();
            // After sign-out, the old home page's Publish link posts without a signed-in user and
            // is denied.
            owner.Web.ClickLink(home, "Sign out");
            Assert.Contains("Access denied", owner.Web.ClickLink(home, "Publish Page").Html);
            // The same session signs back in, and the page is again marked ">Home *<".
            Assert.Contains(">Home *<", owner.FollowScript(owner.SignIn(owner.Web, owner.Password)).Html);
            WebPage published = owner.Web.ClickLink(home, "Publish Page");
            Assert.Equal(Home(owner), published.Url.AbsolutePath);
            Assert.DoesNotContain(">Home *<", published.Html);
            // Publishing a page that was just published must not show an ms-error element.
            WebPage again = owner.Web.ClickLink(published, "Publish Page");
            Assert.DoesNotContain("ms-error", again.Html);
        }
    }
}
