/*
 * Handles the return from Windows Live ID sign-in. Page_Load has WindowsLiveLogin process the
 * posted form. For a Live user, it either finishes a pending activation flagged in the
 * "SPP:UserReg" cookie or finds the stored user by Live ID and hands off to decide. decide chooses
 * doLogin, doLogOut or ClearCookie by the "Action" request value and ignores any other value. The
 * registration summary page writes the same cookie, with Activate "1" for Live ID registrations.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using PelmeTro.SPP.Data;
using PelmeTro.SPP.Common;
using PelmeTro.SPP.SharePoint.Integration;
using PelmeTro.SPP.Security.LiveID;

namespace PelmeTro.SPP.WebRegistration.LiveID
{
    public partial class LiveIDRetHandler : System.Web.UI.Page
    {
        #region Page Events

        protected void Page_Load(object sender, EventArgs e)
        {
            //Get current logged in user and decide what to do with him
            WindowsLiveLogin wll = new WindowsLiveLogin(true);
            // A null result means no Live user came back; only a non-empty Action then lets decide
            // run.
            WindowsLiveLogin.User wllUser = wll.ProcessLogin(Request.Form);


            if (wllUser != null)
            {

                PelmeTro.SPP.Data.User u = null;
                HttpCookie userRegCook = Request.Cookies["SPP:UserReg"];

                if(userRegCook != null)
                {
                    // Activate "1" marks a registration that was saved under its own ID and has
                    // not yet been tied to a Live ID.
                    if (userRegCook.Values["Activate"] == "1")
                    {
                        u = PelmeTro.SPP.Data.User.byID(userRegCook.Values["userID"]);
                        // Continues only for a Live ID user whose token is still null; any other
                        // user is sent to the RegURL setting.
                        if (!u.IsLiveID || u.ActivateToken != null)
                        {
                            Response.Redirect(ConfigurationManager.AppSettings["RegURL"]);
                        }
                        // Stores the user again with the Live ID as its UserID and a fresh token,
                        // then loads and deletes the record under the old cookie ID.
                        u.UserID = wllUser.Id;
                        u.ActivateToken = Guid.NewGuid().ToString();
                        u.Save();

                        PelmeTro.SPP.Data.User del = PelmeTro.SPP.Data.User.byID(userRegCook.Values["userID"]);
                        del.Delete();
                        // Rewriting the cookie with Activate "0" and the new ID sends the next
                        // return through the lookup path below.
                        userRegCook.Values["Activate"] = "0";
                        userRegCook.Values["userID"] = u.UserID;
                        Response.Cookies.Add(userRegCook);

                        // Passes the Live ID and the new token to the activation page, which
                        // compares the token with the stored one.
                        Response.Redirect("/Reg/Activate.aspx?ID=" + wllUser.Id + "&Activate=1&Token=" + u.ActivateToken);
                        return;
                    }
                } 

                // Users are found by Live ID here; an empty name means this Live ID has not been
                // registered.
                u = PelmeTro.SPP.Data.User.byID(wllUser.Id);
                
                if (u.Name == "")
                {
                    Response.Redirect(ConfigurationManager.AppSettings["RegURL"]);
                }
                else
                {
                    // Marks the browser as a Live ID user for ten years.
                    HttpCookie newUserRegCook = new HttpCookie("SPP:UserReg");
                    newUserRegCook.Values.Add("userID", u.UserID);
                    newUserRegCook.Values.Add("WindowsLive", "1");
                    newUserRegCook.Values.Add("Activate", "0");
                    newUserRegCook.Expires = DateTime.Now.AddYears(10);
                    Response.Cookies.Add(newUserRegCook);
                    // For example, UrlFriendlyName "acme" gives "/acme/Pages/Home.aspx".
                    string homeUrl = "/" + u.SiteInformation.UrlFriendlyName + "/Pages/Home.aspx";
                    decide(u,homeUrl);
                    
                }
            }
            else
            {
                //Allow user to navigate to Login page to login with Live ID for the 
                //first time
                if (Request["Action"] != null && Request["Action"] != "")
                {
                    // With no Live user, decide runs with no user and an empty target.
                    decide(null,"");
                }
                else
                {
                    Response.Write("Error - User does not exist.");
                }
            }

        }

        #endregion
        
        #region Other Methods

        public void decide(PelmeTro.SPP.Data.User u,string sDirect)
        {

            // Matching is exact and case-sensitive; any other Action writes nothing.
            switch (Request["Action"])
            {
                case "login":
                    doLogin(u,sDirect);
                    break;

                case "logout":
                    doLogOut();
                    break;

                case "clearcookie":
                    ClearCookie();
                    break;
            }
        }

        /// <summary>
        /// Processes the form a second time. On success it stores the Live token in the
        /// "webauthtoken" cookie, which lasts ten years only when the user asked for a persistent
        /// cookie. It then signs in with the stored name and password and moves the browser to
        /// sDirect by script. On failure it dates the cookie ten years in the past, so the browser
        /// drops it. The cookie is added in both cases.
        /// </summary>
        public void doLogin(PelmeTro.SPP.Data.User u,string sDirect)
        {
            WindowsLiveLogin wll = new WindowsLiveLogin(true);
            WindowsLiveLogin.User wllUser = wll.ProcessLogin(Request.Form);
            HttpCookie cookie = new HttpCookie("webauthtoken");
  

            if (wllUser != null)
            {
                cookie.Value = wllUser.Token;
                if (wllUser.UsePersistentCookie)
                {
                    cookie.Expires = DateTime.Now.AddYears(10);
                }

               Utils.AutoAuthenticate(u.Name, u.PasswordClearTxt);
               Response.Write("<script type=\"text/javascript\"> window.location.href = \"" + sDirect +  "\";</script>");
            }
            else
            {
                cookie.Expires = DateTime.Now.AddYears(-10);
            }

            Response.Cookies.Add(cookie);
        }

        /// <summary>
        /// Expires the Live token cookie and ends the forms-authentication session.
        /// </summary>
        public void doLogOut()
        {
            HttpCookie cookie = new HttpCookie("webauthtoken");
            cookie.Expires = DateTime.Now.AddYears(-10);
            Response.Cookies.Add(cookie);
            FormsAuthentication.SignOut();
        }

        /// <summary>
        /// Expires both the "webauthtoken" and "SPP:UserReg" cookies. It then replaces the page
        /// output with the content type and bytes from GetClearCookieResponse and ends the
        /// response.
        /// </summary>
        public void ClearCookie()
        {
            WindowsLiveLogin wll = new WindowsLiveLogin(true);
            HttpCookie webauth = new HttpCookie("webauthtoken");
            HttpCookie userregcookie = Request.Cookies["SPP:UserReg"];


            webauth.Expires = DateTime.Now.AddYears(-10);
            Response.Cookies.Add(webauth);

            if(userregcookie != null)
            {
                userregcookie.Expires = DateTime.Now.AddYears(-10);
                // Removing first leaves only the expired copy in the outgoing cookie collection.
                Response.Cookies.Remove("SPP:UserReg");
                Response.Cookies.Add(userregcookie);
            }

            string contentType;
            byte[] contentBytes;
            wll.GetClearCookieResponse(out contentType, out contentBytes);
            Response.ContentType = contentType;
            Response.OutputStream.Write(contentBytes, 0, contentBytes.Length);
            Response.End();
        }

        #endregion
    }
}
