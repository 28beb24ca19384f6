/*
 * Tests the sign-in flows against the running site. These are Login.aspx with a right and a wrong
 * password, AutoLogin tokens, a forgotten password reset from the security answer and then mailed,
 * and sign-out. The Live ID path is also covered, with sign-in and sign-out going through the
 * local /live pages. Each test makes its own Owner, and extra WebSession instances stand in for
 * other browsers so that the cookies set during registration cannot sign them in.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace SPP.Tests.Pages
{
    [Collection("Pages")]
    public class SignInTests
    {
        [Fact]
        public void ARegisteredUserSignsInToTheirSiteAndAWrongPasswordIsRefused()
        {
            var owner = new Owner("login");
            owner.RegisterAndActivate();
            var web = new WebSession();
            WebPage refused = owner.SignIn(web, "wrong");
            // A failed sign-in stays on Login.aspx and shows the failure text.
            Assert.Contains("/PWDman/Login.aspx", refused.Url.AbsolutePath);
            Assert.Contains("Your login attempt was not successful", refused.Html);
            // The same session that was just refused signs in with the right password.
            WebPage home = owner.FollowScript(owner.SignIn(web, owner.Password));
            Assert.Equal(owner.SiteUrl + "/Pages/Home.aspx", home.Url.AbsolutePath);
            Assert.Contains("Welcome Ann Smith", home.Html);
        }

        [Fact]
        public void AutoLoginSendsAMissingOrStaleTokenBackAndUsesAGoodOneOnce()
        {
            var owner = new Owner("auto");
            owner.Register();
            WebPage activate = owner.Activate();
            // The AutoLogin link is read from the Activate page before Provision follows it, so
            // the same token can be replayed afterwards.
            string autoLogin = "/Reg/" + Regex.Match(activate.Html, "'(AutoLogin\\.aspx[^']+)'").Groups[1].Value;
            owner.Provision(activate);
            var web = new WebSession();
            Assert.EndsWith("/Reg/Registration.aspx", web.Get("/Reg/AutoLogin.aspx?ID=x").Url.AbsolutePath);
            // Provision has already used this token, so a replay from another session is sent back
            // to registration, the same as a made-up ID.
            Assert.EndsWith("/Reg/Registration.aspx", web.Get(autoLogin).Url.AbsolutePath);
        }

        [Fact]
        public void AForgottenPasswordIsResetFromTheAnswerAndMailed()
        {
            var owner = new Owner("forgot");
            owner.RegisterAndActivate();
            var web = new WebSession();
            WebPage question = web.Click(web.Get("/PWDman/Forgot.aspx"), "SubmitButton", "UserName=" + owner.Email);
            Assert.Contains("What was the name of your first pet?", question.Html);
            Assert.Contains("Your answer could not be verified", web.Click(question, "SubmitButton", "Answer=Max").Html);
            // After a wrong answer the flow is restarted from Forgot.aspx with the user name.
            question = web.Click(web.Get("/PWDman/Forgot.aspx"), "SubmitButton", "UserName=" + owner.Email);
            Assert.Contains("Your password has been sent to you", web.Click(question, "SubmitButton", "Answer=Rex").Html);
            // The new password runs up to the first space or '<' in the mail, and it is
            // HTML-decoded before being typed into the login form.
            string password = Regex.Match(WebSession.MailTo(owner.Email), "Password: ([^\\s<]+)").Groups[1].Value;
            WebPage home = owner.FollowScript(owner.SignIn(new WebSession(), WebUtility.HtmlDecode(password)));
            Assert.Equal(owner.SiteUrl + "/Pages/Home.aspx", home.Url.AbsolutePath);
        }

        [Fact]
        public void SignOutReturnsToTheSignInPage()
        {
            var owner = new Owner("out");
            WebPage home = owner.RegisterAndActivate();
            // "Sign out" is a __doPostBack link, so ClickLink posts the home page's form.
            WebPage login = owner.Web.ClickLink(home, "Sign out");
            Assert.Equal("/PWDman/Login.aspx", login.Url.AbsolutePath);
            // The home page still loads after sign-out, but without the greeting.
            Assert.DoesNotContain("Welcome Ann", owner.Web.Get(owner.SiteUrl + "/Pages/Home.aspx").Html);
        }

        [Fact]
        public void ALiveIdUserRegistersSignsInThereAndSignsOutThere()
        {
            var owner = new Owner("live");
            // Ticking the Live ID box ends registration on Redirector.aspx, whose script sends the
            // browser to /live/login.htm; afterwards Login.aspx also redirects this session there.
            WebPage redirector = owner.Register(live: true);
            Assert.EndsWith("/Reg/Redirector.aspx", redirector.Url.AbsolutePath);
            Assert.Contains("window.location = \"/live/login.htm\"", redirector.Html);
            Assert.EndsWith("/live/login.htm", owner.Web.Get("/PWDman/Login.aspx").Url.AbsolutePath);

            // A random Live ID per run, posted as the stoken field of the local sign-in page.
            string liveId = "live-" + Guid.NewGuid().ToString("N");
            WebPage signIn = owner.Web.Get("/live/login.htm");
            WebPage activate = owner.Web.Click(signIn, "signin", "stoken=" + liveId);
            // The token must be 36 characters of hex digits and dashes, the GUID text form.
            Assert.Matches("^/Reg/Activate\\.aspx\\?ID=" + liveId + "&Activate=1&Token=[0-9a-f-]{36}$", activate.Url.PathAndQuery);
            WebPage home = owner.FollowScript(owner.Provision(activate));
            // Once provisioned, the activation page for that ID seen from another session no
            // longer offers an AutoLogin link.
            Assert.DoesNotContain("AutoLogin.aspx", new WebSession().Get("/Reg/Activate.aspx?ID=" + liveId).Html);
            Assert.Equal(owner.SiteUrl + "/Pages/Home.aspx", home.Url.AbsolutePath);
            // For a Live ID user, ChangePWD.aspx sends the browser to the Live account page.
            Assert.EndsWith("/live/account.htm", owner.Web.Get(owner.SiteUrl + "/Pages/Custom/ChangePWD.aspx").Url.AbsolutePath);

            WebPage liveOut = owner.Web.ClickLink(home, "Sign out");
            Assert.EndsWith("/live/logout.htm", liveOut.Url.AbsolutePath);
            // After the logout page, the handler's logout action is requested directly, and the
            // session must then be signed out.
            owner.Web.Get("/Reg/LiveID/LiveIDRetHandler.aspx?Action=logout");
            Assert.DoesNotContain("Welcome Ann", owner.Web.Get(owner.SiteUrl + "/Pages/Home.aspx").Html);

            // Signing in again with the same Live ID goes straight to the site without
            // registering.
            home = owner.FollowScript(owner.Web.Click(owner.Web.Get("/live/login.htm"), "signin", "stoken=" + liveId));
            Assert.Contains("Welcome Ann Smith", home.Html);
            // clearcookie answers with a GIF and must remove the SPP:UserReg cookie kept for the
            // site root.
            WebPage cleared = owner.Web.Get("/Reg/LiveID/LiveIDRetHandler.aspx?Action=clearcookie");
            Assert.Equal("image/gif", cleared.ContentType);
            Assert.DoesNotContain(owner.Web.Cookies.GetCookies(WebSession.Abs("/")).Cast<Cookie>(), c => c.Name == "SPP:UserReg");

            var stranger = new WebSession();
            // A Live ID that has never registered is sent to the registration page.
            WebPage unknown = stranger.Click(stranger.Get("/live/login.htm"), "signin", "stoken=live-" + Guid.NewGuid().ToString("N"));
            Assert.Equal("/Reg/Registration.aspx", unknown.Url.AbsolutePath);
        }
    }
}
