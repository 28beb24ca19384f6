/*
 * Renders one piece of master-page text, chosen by Type: a welcome message, a stylesheet link for
 * the site font, or the page title joined with the site name. CreateChildControls adds a single
 * Literal only when the user is logged in or the authentication check is turned off; otherwise it
 * adds nothing. Names and URLs are HTML-encoded before output. The site author is found by email
 * through User.byEmail, and the SiteName case falls back to a company-name greeting when reading
 * the title or the author fails. Both properties are write-only and must be set before
 * CreateChildControls runs.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelmeTro.SPP.Common;
using PelmeTro.SPP.Data;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Publishing;
using Microsoft.SharePoint.WebControls;
using System.Web;

namespace PelmeTro.SPP.WebControls
{
    /// <summary>
    /// Web control used to Display the Current Site Name
    /// </summary>
    public class SPPMasterPageTextOutput : BaseWebControl
    {
        #region Enum

        /// <summary>
        /// If Type is never set, _output keeps its default value, WelcomeMessage.
        /// </summary>
        public enum OutputType
        {
            WelcomeMessage,
            SiteFont,
            SiteName
        };
        #endregion

        #region Fields (2)
        private OutputType _output;
        /// <summary>
        /// If set to false, the Output will ALWAYS be visible
        /// </summary>
        private bool _onlyRenderIfAuthenticated = true;
        #endregion

        #region Properties (2)
        /// <summary>
        /// Write-only; setting it to false makes the literal render for anonymous users too.
        /// </summary>
        public bool OnlyRenderIfAuthenticated
        {
            set { _onlyRenderIfAuthenticated = value; }
        }

        /// <summary>
        /// Write-only selector that the switch in CreateChildControls reads.
        /// </summary>
        public OutputType Type
        {
            set { _output = value; }
        }
        #endregion

        #region Methods (3)
        //Control Tree-Construction

        public void SPPMasterPageTextOutput_Load(object sender, EventArgs e)
        {
            
        }

        protected override void OnInit(EventArgs e)
        {
            Load += SPPMasterPageTextOutput_Load;
            base.OnInit(e);
        }

        protected override void CreateChildControls()
        {         
            var literal = new Literal();

            // This condition reduces to UserLoggedIn or the flag being off. With the flag true and
            // an anonymous user, no literal is added. With the flag false, it is always added.
            if ( ( (_onlyRenderIfAuthenticated && UserLoggedIn) || !_onlyRenderIfAuthenticated))
            {
                #region Construct Text To Display

                switch (_output)
                {
                    case OutputType.WelcomeMessage:
                        literal.Text = WelcomeMessage();
                        break;
                    case OutputType.SiteFont:
                        // The font value comes from the author's site information and goes into
                        // the href attribute-encoded, after a newline.
                        PelmeTro.SPP.Data.User user = PelmeTro.SPP.Data.User.byEmail(SiteAuthorEmailAddress);
                        literal.Text = Environment.NewLine + string.Format("<link rel=\"stylesheet\" type=\"text/css\" href=\"{0}\" />", HttpUtility.HtmlAttributeEncode(user.SiteInformation.Font));
                        break;
                    case OutputType.SiteName:
                        // Any exception here switches to the company-name fallback, for example
                        // when the context has no list item.
                        try
                        {
                            var title = SPContext.Current.ListItem.Title;
                            var siteAuthor = PelmeTro.SPP.Data.User.byEmail(SiteAuthorEmailAddress);
                            // A title of "Home" and a site name of "Shop" give "Home - Shop"
                            // before encoding.
                            title = title + " - " + siteAuthor.SiteInformation.Name;
                            literal.Text = HttpUtility.HtmlEncode(title);
                        }
                        catch (Exception)
                        {
                            // The fallback looks up the user by the current web's name instead of
                            // by the author's email.
                            literal.Text = "Welcome to " + HttpUtility.HtmlEncode(PelmeTro.SPP.Data.User.bySiteName(SPContext.Current.Web.Name).Profile.CompanyName);
                        }
                        break;
                }
                #endregion

                //Add the Text
                Controls.Add(literal);

            }

            // Runs after the literal is added, so the base logic sees the populated Controls
            // collection.
            base.CreateChildControls();
        }

        /// <summary>
        /// Looks for the current users profile. If is not present it displays the current user windows name.
        /// </summary>
        /// <returns>Welcome Message</returns>
        private string WelcomeMessage()
        {
            // A null result leads to the current SharePoint user's display name below.
            var useritem = PelmeTro.SPP.Data.User.FromCache();

            // The first name and surname are encoded separately and then joined with a space.
            if (useritem != null)
                return String.Format("Welcome {0} {1}", HttpUtility.HtmlEncode(useritem.Profile.FirstName), HttpUtility.HtmlEncode(useritem.Profile.Surname));

            //if User Does Not Exist, Display Windows Login
            return String.Format("Welcome {0}", HttpUtility.HtmlEncode(CurrentWeb.CurrentUser.Name));
        }
        #endregion
    }
}
