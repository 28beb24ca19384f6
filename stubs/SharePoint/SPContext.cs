// Stands in for SharePoint (Microsoft.SharePoint): the request context (SPContext), SharePoint's own
// request handling (SPRequestModule: sub-web paths, url mappings, welcome-page redirects, the edit-page
// post-back), SPUtility.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Configuration;
using System.Net.Mail;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint
{
    public sealed class SPFormContext
    {
        public SPControlMode FormMode { get; set; }
    }

    // One per request (kept in HttpContext.Items); the web is named by the first segment of the ORIGINAL url.
    public sealed class SPContext
    {
        internal const string OriginalUrlKey = "Microsoft.SharePoint.OriginalUrl";
        private readonly SPFile _file;
        private readonly ListData _lib;
        private SPListItem _item;

        public static SPContext Current
        {
            get
            {
                HttpContext hc = HttpContext.Current;
                if (hc == null) return null;
                return hc.Items["Microsoft.SharePoint.SPContext"] as SPContext ?? (SPContext)(hc.Items["Microsoft.SharePoint.SPContext"] = new SPContext(hc));
            }
        }

        internal static string OriginalPath(HttpContext hc)
        {
            string url = hc.Items[OriginalUrlKey] as string;
            if (url == null) try { url = hc.Request.RawUrl; } catch (Exception) { }
            if (string.IsNullOrEmpty(url)) url = hc.Request.Path;
            return url.Split('?')[0];
        }

        private SPContext(HttpContext hc)
        {
            string[] segs = HttpUtility.UrlDecode(OriginalPath(hc)).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            WebData w = segs.Length > 0 ? SPStore.FindSubWeb(segs[0]) : null, d = w ?? SPStore.Root;
            int i = w == null ? 0 : 1;
            Site = new SPSite(SPStore.SiteId);
            Web = w == null ? Site.RootWeb : new SPWeb(w, Site);
            lock (SPStore.Sync)
                if (segs.Length >= i + 2 && d.Pages != null && SPStore.Eq(segs[i], d.Pages.Title))
                {
                    _lib = d.Pages;
                    if (segs.Length == i + 2) _file = d.Pages.Files.FirstOrDefault(f => SPStore.Eq(f.Name, segs[i + 1]));
                }
            FormContext = new SPFormContext { FormMode = SPStore.Eq(hc.Request.QueryString["ControlMode"], "Edit") ? SPControlMode.Edit : SPControlMode.Display };
        }

        public SPSite Site { get; }
        public SPWeb Web { get; }
        public SPFormContext FormContext { get; }
        public SPFile File => _file != null && _file.Exists ? _file : null;
        public SPListItem ListItem => File == null ? null : _item ?? (_item = _file.Item);
        // the list whose folder the path lies in (the Pages library), as for any page kept under a list
        public SPList List => _lib == null ? null : new SPList(_lib, Web);
        public string ListItemServerRelativeUrl => File?.ServerRelativeUrl;
    }
}

namespace Microsoft.SharePoint.WebControls
{
    public enum SPControlMode { Invalid, Display, Edit, New }

    public class SPControl : Control { }
}

namespace Microsoft.SharePoint.Utilities
{
    [Flags]
    public enum SPRedirectFlags { Default = 0, CheckUrl = 1, Trusted = 2, RelativeToLayoutsPage = 4, UseSource = 8 }

    public static class SPUtility
    {
        /// <summary>
        /// The web argument is ignored: the sender and server come from the system.net mail
        /// settings, unlike SharePoint, which uses the farm's outgoing e-mail settings.
        /// </summary>
        public static bool SendEmail(SPWeb web, bool fAppendHtmlTag, bool fHtmlEncode, string to, string subject, string htmlBody)
        {
            try
            {
                string body = fHtmlEncode ? HttpUtility.HtmlEncode(htmlBody) : htmlBody;
                using (var msg = new MailMessage { Subject = subject, Body = fAppendHtmlTag ? "<html><body>" + body + "</body></html>" : body, IsBodyHtml = true })
                {
                    string from = (ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection)?.From;
                    msg.From = new MailAddress(string.IsNullOrEmpty(from) ? "sharepoint@" + Environment.MachineName : from);
                    foreach (string a in (to ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)) msg.To.Add(a.Trim());
                    using (var client = new SmtpClient()) client.Send(msg);
                }
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("SPUtility.SendEmail to " + to + " failed: " + ex);
                return false;
            }
        }

        public static bool Redirect(string url, SPRedirectFlags flags, HttpContext context)
        {
            Uri here = context.Request.Url;
            if ((flags & SPRedirectFlags.UseSource) != 0 && !string.IsNullOrEmpty(context.Request.QueryString["Source"])) url = context.Request.QueryString["Source"];
            else if ((flags & SPRedirectFlags.RelativeToLayoutsPage) != 0) url = (SPContext.Current?.Web.ServerRelativeUrl ?? "/").TrimEnd('/') + "/_layouts/" + url;
            Uri target = new Uri(new Uri(here.GetLeftPart(UriPartial.Authority) + SPContext.OriginalPath(context)), url);
            bool local = target.Authority == here.Authority;
            if ((flags & SPRedirectFlags.CheckUrl) != 0 && !local) throw new SPException("Redirecting to an outside address is not allowed: " + url);
            context.Response.Redirect(local ? target.PathAndQuery : target.AbsoluteUri, context.ApplicationInstance != null);
            return true;
        }
    }
}

namespace Microsoft.SharePoint.ApplicationRuntime
{
    // Register in <system.web><httpModules>: serves /<web>/<rest> from /<rest>, applies <urlMappings>
    // case-insensitively, redirects /<web> and /<web>/ to the web's welcome page, answers "Edit page".
    public sealed class SPRequestModule : IHttpModule
    {
        private const string RewrittenKey = "Microsoft.SharePoint.Rewritten";
        private const string EditPageTarget = "ctl00$ctl05$qaEditPage_CmsActionControl";
        private static List<KeyValuePair<string, string>> _mappings;

        public void Init(HttpApplication app)
        {
            app.BeginRequest += OnBeginRequest;
            app.PreRequestHandlerExecute += OnPreRequestHandlerExecute;
        }

        public void Dispose() { }

        private static List<KeyValuePair<string, string>> Mappings
        {
            get
            {
                if (_mappings != null) return _mappings;
                var sec = WebConfigurationManager.GetSection("system.web/urlMappings") as UrlMappingsSection;
                return _mappings = sec == null || !sec.IsEnabled ? new List<KeyValuePair<string, string>>()
                    : sec.UrlMappings.Cast<UrlMapping>().Select(m => new KeyValuePair<string, string>(VirtualPathUtility.ToAbsolute(m.Url), m.MappedUrl)).ToList();
            }
        }

        private static void OnBeginRequest(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            HttpContext ctx = app.Context;
            HttpRequest req = ctx.Request;
            ctx.Items[SPContext.OriginalUrlKey] = req.RawUrl;
            string appPath = (req.ApplicationPath ?? "/").TrimEnd('/'), path = req.Path;
            if (!path.StartsWith(appPath + "/", StringComparison.OrdinalIgnoreCase)) return;
            string local = path.Substring(appPath.Length), query = req.Url.Query.TrimStart('?');
            string[] segs = local.Split(new[] { '/' }, 3);
            WebData web = SPStore.FindSubWeb(segs[1]);
            if (web != null)
            {
                local = local.Substring(1 + segs[1].Length);
                if (local == "" || local == "/")
                {
                    if (web.WelcomePage != "")
                    {
                        ctx.Response.Redirect(appPath + "/" + web.Name + "/" + web.WelcomePage + (query == "" ? "" : "?" + query), false);
                        app.CompleteRequest();
                        return;
                    }
                    local = "/";
                }
            }
            string mapped = Mappings.FirstOrDefault(m => SPStore.Eq(m.Key, appPath + local)).Value, newPath = appPath + local;
            if (web == null && mapped == null) return;
            if (mapped != null)
            {
                string[] mq = mapped.Split(new[] { '?' }, 2);
                newPath = VirtualPathUtility.ToAbsolute(mq[0]);
                if (mq.Length > 1) query = mq[1] + (query == "" ? "" : "&" + query);
            }
            ctx.Items[RewrittenKey] = true;
            ctx.RewritePath(newPath, "", query, false);
        }

        // The publishing console's "switch to authoring" post-back on a page of a Pages library checks the
        // page out to the user and shows it in edit mode. After a rewrite, a page's form posts back to the
        // address the browser asked for.
        private static void OnPreRequestHandlerExecute(object sender, EventArgs e)
        {
            HttpContext ctx = ((HttpApplication)sender).Context;
            SPFile file = ctx.Request.Form["__EVENTARGUMENT"] == "switchToAuthoring" && ctx.Request.Form["__EVENTTARGET"] == EditPageTarget ? SPContext.Current.File : null;
            if (file != null)
            {
                if (file.CheckOutStatus == SPFile.SPCheckOutStatus.None) file.CheckOut();
                ctx.Response.Redirect(SPContext.OriginalPath(ctx) + "?ControlMode=Edit&DisplayMode=Design", false);
                ((HttpApplication)sender).CompleteRequest();
                return;
            }
            Page page = ctx.Handler as Page;
            if (page == null || ctx.Items[RewrittenKey] == null) return;
            string raw = (string)ctx.Items[SPContext.OriginalUrlKey];
            page.PreRenderComplete += delegate { if (page.Form != null) page.Form.Action = raw; };
        }
    }
}
