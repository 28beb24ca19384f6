/*
 * Drives the registration pages end to end through Owner and WebSession against the running site.
 * The tests cover sign-up through activation to the owner's home page, refusal of an email or site
 * name already taken, Back keeping the entered values, a wrong activation password, and a
 * signed-in profile edit. Each test makes its own Owner with a random tag, so emails and site
 * names never collide across tests or runs. The Pages collection runs these tests one at a time
 * against the same started program.
 */
using Xunit;

namespace SPP.Tests.Pages
{
    [Collection("Pages")]
    public class RegistrationTests
    {
        [Fact]
        public void ANewVisitorRegistersActivatesAndLandsOnTheirSite()
        {
            var owner = new Owner("reg");
            WebPage home = owner.RegisterAndActivate();
            Assert.EndsWith(owner.SiteUrl + "/Pages/Home.aspx", home.Url.AbsolutePath);
            Assert.Contains("Welcome Ann Smith", home.Html);
            // The site title is "Site " plus the tag, and the tag is also the email's part before
            // '@'.
            Assert.Contains("Site " + owner.Email.Split('@')[0], home.Html);
        }

        [Fact]
        public void AnEmailOrSiteNameAlreadyTakenIsRefused()
        {
            var first = new Owner("dup");
            // The first owner only registers and does not activate, and that is already enough for
            // its email and site name to count as taken.
            first.Register();
            var second = new Owner("dup");
            WebPage info = second.Registration();
            Assert.Contains("SiteInformation.aspx", info.Url.ToString());
            WebPage refused = second.Web.Click(info, "Button1", "txtSite=" + first.Site);
            Assert.Contains("Site name already Taken.", refused.Html);
            // The upper-cased name is refused too, so the taken-name check ignores case.
            Assert.Contains("Site name already Taken.", second.Web.Click(refused, "Button1", "txtSite=" + first.Site.ToUpper()).Html);
            // Button2 on the site page goes back to the first form, where the email is then
            // changed to the taken one.
            WebPage back = second.Web.Click(refused, "Button2");
            Assert.Contains("Email Address already in use.", second.Web.Click(back, "Button1", "txtEmail=" + first.Email).Html);

            var again = new Owner("dup");
            WebPage form = again.Web.Get("/Reg/Registration.aspx");
            refused = again.Web.Click(form, "Button1", "txtFirstName=Bo", "txtSurname=Lee", "txtEmail=" + first.Email, "txtCoName=B",
                "txtPostal=2 Road", "txtPWDAnswer=x");
            Assert.Contains("Email Address already in use.", refused.Html);
            Assert.Contains("Email Address already in use.", again.Web.Click(refused, "Button1", "txtEmail=" + first.Email.ToUpper()).Html);
        }

        [Fact]
        public void BackKeepsTheValuesAndTheSummaryShowsThem()
        {
            var owner = new Owner("back");
            WebPage info = owner.Registration();
            WebPage form = owner.Web.Click(info, "Button2");
            Assert.Contains("Registration.aspx?ID=", form.Url.ToString());
            Assert.Equal(owner.Email, form.Fields["ctl00$ContentPlaceHolder1$txtEmail"]);
            Assert.Equal("Rex", form.Fields["ctl00$ContentPlaceHolder1$txtPWDAnswer"]);
            // "Anna & Bo" tests encoding: the summary and the mail must show it as &amp;.
            info = owner.Web.Click(form, "Button1", "txtFirstName=Anna & Bo");
            WebPage summary = owner.Web.Click(info, "Button1", "txtSite=" + owner.Site);
            foreach (string shown in new[] { "Anna &amp; Bo", "Smith", owner.Email, "Acme", "1 Road", "What was the name of your first pet?", "Rex", owner.Site })
                Assert.Contains(shown, summary.Html);
            var stranger = new WebSession();
            // A cookieless session asking for the same summary and form addresses must not see the
            // owner's email, so the ID in the query alone is not enough to reveal it.
            Assert.DoesNotContain(owner.Email, stranger.Get(summary.Url.PathAndQuery).Html);
            Assert.DoesNotContain(owner.Email, stranger.Get(form.Url.PathAndQuery).Html);
            WebPage thanks = owner.Web.Click(summary, "Button2");
            Assert.Contains("Thanks.aspx", thanks.Url.ToString());
            Assert.Contains("Activate.aspx?ID=", thanks.Html);
            // The mail is read back from the local mail sink's log through MailTo.
            Assert.Contains("Username : " + owner.Email, WebSession.MailTo(owner.Email));
            Assert.Contains("Dear Anna &amp; Bo Smith", WebSession.MailTo(owner.Email));
        }

        [Fact]
        public void ActivationRefusesAWrongPassword()
        {
            var owner = new Owner("act");
            owner.Register();
            WebPage activate = owner.Web.Get(owner.ActivationMail()[1]);
            WebPage refused = owner.Web.Click(activate, "btnAccept", "txtPassword=wrong", "txtNewPassword=a", "txtConfirm=a");
            Assert.Contains("Password supplied is incorrect.", refused.Html);
            // Without a caller(' script, the page has not started provisioning.
            Assert.DoesNotContain("caller('", refused.Html);
        }

        [Fact]
        public void ASignedInOwnerEditsTheirProfile()
        {
            var owner = new Owner("edit");
            owner.RegisterAndActivate();
            // Mode=Edit is expected to prefill the form from the stored profile.
            WebPage form = owner.Web.Get("/Reg/Registration.aspx?Mode=Edit");
            Assert.Equal("Acme", form.Fields["ctl00$ContentPlaceHolder1$txtCoName"]);
            WebPage home = owner.Web.Click(form, "Button1", "txtFirstName=Annie");
            Assert.EndsWith(owner.SiteUrl + "/Pages/Home.aspx", home.Url.AbsolutePath);
            Assert.Contains("Welcome Annie Smith", home.Html);
        }
    }
}
