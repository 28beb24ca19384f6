using System;
using System.Text.RegularExpressions;
using Xunit;

namespace SPP.Tests.Pages
{
    /// <summary>The page tests share one started program: they run one after another.</summary>
    [CollectionDefinition("Pages")]
    public class PagesCollection { }

    /// <summary>A new visitor taken through registration and activation, as the pages lead them.</summary>
    public class Owner
    {
        public readonly WebSession Web = new WebSession();
        public readonly string Email, Site, Password = "N3w-pass";

        public Owner(string prefix)
        {
            string tag = prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
            Email = tag + "@example.test";
            Site = "Site " + tag;
        }

        /// <summary>The site's address: its name made fit for a URL (spaces dropped).</summary>
        public string SiteUrl { get { return "/" + Site.Replace(" ", ""); } }

        public WebPage Registration(bool live = false)
        {
            WebPage page = Web.Get("/Reg/Registration.aspx");
            return Web.Click(page, "Button1", "txtFirstName=Ann", "txtSurname=Smith", "txtEmail=" + Email, "txtCoName=Acme",
                "txtPostal=1 Road", "ddPWDQuestion=2", "txtPWDAnswer=Rex", "ctl00$ContentPlaceHolder1$CheckBox1=" + (live ? "on" : ""));
        }

        /// <summary>Registers and confirms; ends on Thanks.aspx (or Redirector.aspx for Live ID).</summary>
        public WebPage Register(bool live = false)
        {
            WebPage info = Registration(live);
            WebPage summary = Web.Click(info, "Button1", "txtSite=" + Site);
            Assert.Contains("RegSummary.aspx", summary.Url.ToString());
            return Web.Click(summary, "Button2");
        }

        /// <summary>The activation mail's password and link.</summary>
        public string[] ActivationMail()
        {
            string mail = WebSession.MailTo(Email);
            return new[] { Regex.Match(mail, "Password : ([^<]+)<").Groups[1].Value, Regex.Match(mail, "href=\"([^\"]+)\"").Groups[1].Value };
        }

        /// <summary>Runs the provisioning steps that Activate.aspx's caller() script runs (reading the answer as it does), then the auto-login.</summary>
        public WebPage Provision(WebPage activate)
        {
            Match call = Regex.Match(activate.Html, "caller\\('([^']*)','([^']*)',0,'[^']*','([^']*)'\\)");
            Assert.True(call.Success, activate.Html);
            foreach (string mode in new[] { "create", "assign" })
                Assert.Equal("success", Web.Get("/Reg/Activate.aspx?ID=" + call.Groups[1].Value + "&Token=" + call.Groups[2].Value + "&Mode=" + mode).Html.Split('<')[0].Trim());
            return Web.Get("/Reg/" + call.Groups[3].Value);
        }

        /// <summary>Opens the mailed activation link and accepts it with the mailed password and a new one.</summary>
        public WebPage Activate()
        {
            string[] mail = ActivationMail();
            return Web.Click(Web.Get(mail[1]), "btnAccept", "txtPassword=" + mail[0], "txtNewPassword=" + Password, "txtConfirm=" + Password);
        }

        /// <summary>Registers, activates with the mailed password and lands signed in on the site.</summary>
        public WebPage RegisterAndActivate()
        {
            Register();
            return FollowScript(Provision(Activate()));
        }

        /// <summary>Signs in on Login.aspx in another browser with the given password.</summary>
        public WebPage SignIn(WebSession web, string password)
        {
            WebPage login = web.Get("/PWDman/Login.aspx");
            return web.Click(login, "LoginButton", "Login1$UserName=" + Email, "Login1$Password=" + password);
        }

        /// <summary>Follows a page that sends the browser on by script (window.location.href = "...").</summary>
        public WebPage FollowScript(WebPage page)
        {
            Match next = Regex.Match(page.Html, "window\\.location\\.href = \"([^\"]+)\"");
            return next.Success ? Web.Get(new Uri(page.Url, next.Groups[1].Value).ToString()) : page;
        }
    }
}
