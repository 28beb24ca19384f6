/*
 * Covers the signed-in owner's settings pages under the site's Pages/Custom path: changing the
 * password, picking a theme and font, and Checkout, which opens a page for editing. Each test
 * first registers and activates a fresh Owner. A new password is proven by signing in from a
 * separate WebSession, and saved choices are proven by reloading the form or the home page.
 */
using Xunit;

namespace SPP.Tests.Pages
{
    [Collection("Pages")]
    public class SettingsTests
    {
        [Fact]
        public void ChangePasswordRefusesAWrongCurrentPasswordAndStoresANewOne()
        {
            var owner = new Owner("pwd");
            owner.RegisterAndActivate();
            WebPage form = owner.Web.Get(owner.SiteUrl + "/Pages/Custom/ChangePWD.aspx");
            Assert.Contains(owner.Email, form.Html);
            // The refused page still carries the form's fields, so the retry posts from it instead
            // of reloading.
            WebPage refused = owner.Web.Click(form, "Button1", "txtPassword=wrong", "txtNewPassword=Other-1", "txtConfirm=Other-1");
            Assert.Contains("Error : Password supplied is invalid", refused.Html);
            WebPage home = owner.Web.Click(refused, "Button1", "txtPassword=" + owner.Password, "txtNewPassword=Other-1", "txtConfirm=Other-1");
            Assert.Equal(owner.SiteUrl + "/Pages/Home.aspx", home.Url.AbsolutePath);

            // A new session has none of the owner's cookies, so success here rests on the new
            // password alone; FollowScript follows the login page's script redirect.
            home = owner.FollowScript(owner.SignIn(new WebSession(), "Other-1"));
            Assert.Equal(owner.SiteUrl + "/Pages/Home.aspx", home.Url.AbsolutePath);
        }

        [Fact]
        public void ThemeFontShowsTheSavedChoiceAndSavesANewOne()
        {
            var owner = new Owner("theme");
            owner.RegisterAndActivate();
            WebPage form = owner.Web.Get(owner.SiteUrl + "/Pages/Custom/ThemeFont.aspx");
            // After registration the stored defaults are the classic theme and the Georgia font,
            // read from the selected option of each select.
            Assert.Equal("classic", form.Fields["ctl00$PlaceHolderMain$SPPThemeSelector1$ctl00"]);
            Assert.Equal("/_layouts/fonts/Georgia.css", form.Fields["ctl00$PlaceHolderMain$SPPFontSelector1$ctl00"]);
            // The short names are matched by suffix to the full control names by FormOf.
            WebPage home = owner.Web.Click(form, "Button1", "SPPThemeSelector1$ctl00=ocean", "SPPFontSelector1$ctl00=/_layouts/fonts/Arial.css");
            Assert.Equal(owner.SiteUrl + "/Pages/Home.aspx", home.Url.AbsolutePath);
            Assert.Contains("href=\"/_layouts/fonts/Arial.css\"", home.Html);
            form = owner.Web.Get(owner.SiteUrl + "/Pages/Custom/ThemeFont.aspx");
            Assert.Equal("ocean", form.Fields["ctl00$PlaceHolderMain$SPPThemeSelector1$ctl00"]);
        }

        [Fact]
        public void CheckoutOpensThePageInEditModeAndSendsAVisitorOrAMissingNameToTheSiteRoot()
        {
            var owner = new Owner("chk");
            owner.RegisterAndActivate();
            // A cookieless visitor is sent to the site's home instead of Checkout, and the owner
            // still sees the page marked ">Home *<".
            WebPage refused = new WebSession().Get(owner.SiteUrl + "/Pages/Custom/Checkout.aspx?Name=Home.aspx&Source=x&Publish=true");
            Assert.Equal(owner.SiteUrl + "/Pages/Home.aspx", refused.Url.AbsolutePath);
            Assert.Contains(">Home *<", owner.Web.Get(owner.SiteUrl + "/Pages/Home.aspx").Html);
            // With a Referer from another host the owner ends on the plain home address without
            // the edit-mode query, and the marker is still shown.
            WebPage forged = owner.Web.Get(owner.SiteUrl + "/Pages/Custom/Checkout.aspx?Name=Home.aspx&Source=x&Publish=true", "http://elsewhere.test/");
            Assert.Equal(owner.SiteUrl + "/Pages/Home.aspx", forged.Url.PathAndQuery);
            Assert.Contains(">Home *<", forged.Html);
            // Without Publish=true, the page Checkout leads to carries no ">Home *<" marker.
            Assert.DoesNotContain(">Home *<", owner.Web.Get(owner.SiteUrl + "/Pages/Custom/Checkout.aspx?Name=Home.aspx&Source=x").Html);
            WebPage edit = owner.Web.Get(owner.SiteUrl + "/Pages/Custom/Checkout.aspx?Name=Home.aspx&Source=x&Publish=true");
            Assert.Equal(owner.SiteUrl + "/Pages/Home.aspx?ControlMode=Edit&DisplayMode=Design", edit.Url.PathAndQuery);
            // Without a Name, Checkout falls back to the site's home page.
            Assert.Equal(owner.SiteUrl + "/Pages/Home.aspx", owner.Web.Get(owner.SiteUrl + "/Pages/Custom/Checkout.aspx?Source=x&Publish=true").Url.AbsolutePath);
        }
    }
}
