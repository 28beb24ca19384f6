/*
 * A minimal scripted browser for the page tests. Get and Post go through one HttpClient, whose
 * handler keeps cookies in Cookies and follows redirects. Send then scrapes each response into a
 * WebPage: the final URL, status, markup, content type, form action, and the current value of each
 * form field. Click, PostBack and ClickLink start from those scraped fields, lay the given suffix
 * values over them, add the button or event fields, and post to the form action. Each step must
 * therefore be given the page the previous step returned. MailTo polls the mail sink's log file
 * for sent messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace SPP.Tests.Pages
{
    /// <summary>A page as the browser got it: its address, markup and the fields of its form.</summary>
    public class WebPage
    {
        /// <summary>
        /// The address after redirects, taken from the response's request message.
        /// </summary>
        public Uri Url;
        public string Html;
        public HttpStatusCode Status;
        /// <summary>
        /// Values the form would post, keyed by full control name, hidden view-state inputs
        /// included; filled by Send.
        /// </summary>
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        /// <summary>
        /// The form action, HTML-decoded, or the page's own path and query when the form has none.
        /// </summary>
        public string Action;
        public string ContentType;

        public bool Has(string text) { return Html.Contains(text); }
    }

    /// <summary>
    /// A browser for the page tests: keeps cookies, follows redirects, and posts a page's form back
    /// (view state included) as a click on one of its buttons or as a __doPostBack call.
    /// </summary>
    public class WebSession : IDisposable
    {
        /// <summary>
        /// The trailing slash is trimmed so that Abs adds exactly one.
        /// </summary>
        public static readonly string BaseUrl = (Environment.GetEnvironmentVariable("SPP_BASE_URL") ?? "http://127.0.0.1:8080").TrimEnd('/');
        /// <summary>
        /// A relative default path is resolved against the test process's current directory.
        /// </summary>
        public static readonly string MailLog = Environment.GetEnvironmentVariable("SPP_MAIL_LOG") ?? "../../run/.state/mail.log";

        /// <summary>An input tag; its quoted attribute values may hold a '>'.</summary>
        private const string Input = "<input(?:[^>\"]|\"[^\"]*\")*>";

        public readonly CookieContainer Cookies = new CookieContainer();
        private readonly HttpClient _client;

        public WebSession()
        {
            // The handler shares Cookies, so tests can inspect the cookies. With redirects
            // followed, each WebPage describes only the last response of the chain.
            _client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = true });
            _client.Timeout = TimeSpan.FromSeconds(90);
        }

        public static Uri Abs(string url) { return new Uri(new Uri(BaseUrl + "/"), url); }

        public WebPage Get(string url, string referrer = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, Abs(url));
            // The referrer must be an absolute address, because new Uri throws on a relative
            // string.
            if (referrer != null) request.Headers.Referrer = new Uri(referrer);
            return Send(request);
        }

        public WebPage Post(string url, IEnumerable<KeyValuePair<string, string>> form)
        {
            return Send(new HttpRequestMessage(HttpMethod.Post, Abs(url)) { Content = new FormUrlEncodedContent(form) });
        }

        /// <summary>Posts the page's form as a click on the first submit or image button named by its id suffix or title.</summary>
        public WebPage Click(WebPage page, string button, params string[] values)
        {
            var form = FormOf(page, values);
            // Searches every input tag whose type is written exactly type="submit" or
            // type="image". A tag matches by its exact name, by a name ending in "$" plus the
            // button text, or by its title. First throws when nothing matches, which fails the
            // test.
            string tag = Regex.Matches(page.Html, Input, RegexOptions.IgnoreCase).Cast<Match>().Select(m => m.Value)
                .Where(t => Regex.IsMatch(t, "type=\"(?:submit|image)\"")).First(t => Attr(t, "name") == button || (Attr(t, "name") ?? "").EndsWith("$" + button) || Attr(t, "title") == button);
            // An image button posts click coordinates as name.x and name.y, and a submit button
            // posts its own name with a non-empty value. This is how the server tells which button
            // was pressed.
            if (Attr(tag, "type") == "image") { form[Attr(tag, "name") + ".x"] = "1"; form[Attr(tag, "name") + ".y"] = "1"; }
            else form[Attr(tag, "name")] = "x";
            // The action is resolved against the page's URL, so relative actions work.
            return Post(new Uri(page.Url, page.Action).ToString(), form);
        }

        /// <summary>Posts the page's form as __doPostBack(target, argument) would.</summary>
        public WebPage PostBack(WebPage page, string target, string argument, params string[] values)
        {
            var form = FormOf(page, values);
            // These two fields are set even when the page had no hidden inputs for them.
            form["__EVENTTARGET"] = target;
            form["__EVENTARGUMENT"] = argument;
            return Post(new Uri(page.Url, page.Action).ToString(), form);
        }

        /// <summary>Follows a post-back link (javascript:__doPostBack) found by its text.</summary>
        public WebPage ClickLink(WebPage page, string text, params string[] values)
        {
            // The markup is decoded first so that encoded quotes in the href become plain ones.
            // The text must fill the whole element: for example,
            // __doPostBack('ctl00$Save','')">Save< gives target ctl00$Save and an empty argument.
            Match link = Regex.Match(WebUtility.HtmlDecode(page.Html), "__doPostBack\\('([^']*)','([^']*)'\\)[^>]*>" + Regex.Escape(text) + "<");
            Assert.True(link.Success, "no link " + text);
            return PostBack(page, link.Groups[1].Value, link.Groups[2].Value, values);
        }

        /// <summary>The form fields with "name-suffix=value" pairs put over them.</summary>
        private static Dictionary<string, string> FormOf(WebPage page, string[] values)
        {
            // A copy, so the same page can be posted again later with other values.
            var form = new Dictionary<string, string>(page.Fields);
            foreach (string pair in values)
            {
                int eq = pair.IndexOf('=');
                string suffix = pair.Substring(0, eq);
                // Picks the first field equal to the suffix or ending in "$" plus the suffix, so
                // "txtEmail" finds "ctl00$ContentPlaceHolder1$txtEmail". When nothing matches, the
                // suffix itself becomes a new field, because it is appended last. A pair without
                // '=' makes Substring throw.
                string key = page.Fields.Keys.Concat(new[] { suffix }).First(k => k == suffix || k.EndsWith("$" + suffix));
                // An empty value for an existing field drops it from the post, which is how
                // "CheckBox1=" unticks a box; an unknown name with an empty value is posted empty.
                if (pair.Length == eq + 1 && key != suffix) form.Remove(key); else form[key] = pair.Substring(eq + 1);
            }
            return form;
        }

        private WebPage Send(HttpRequestMessage request)
        {
            // Blocks on the tasks, so every call is synchronous.
            HttpResponseMessage response = _client.SendAsync(request).Result;
            var page = new WebPage { Url = response.RequestMessage.RequestUri, Status = response.StatusCode, Html = response.Content.ReadAsStringAsync().Result };
            page.ContentType = response.Content.Headers.ContentType == null ? "" : response.Content.Headers.ContentType.MediaType;
            // Only the first form tag's action is used.
            Match form = Regex.Match(page.Html, "<form[^>]*>", RegexOptions.IgnoreCase);
            page.Action = form.Success ? WebUtility.HtmlDecode(Attr(form.Value, "action") ?? "") : "";
            if (page.Action == "") page.Action = page.Url.PathAndQuery;
            foreach (Match m in Regex.Matches(page.Html, Input, RegexOptions.IgnoreCase))
            {
                string type = (Attr(m.Value, "type") ?? "text").ToLower(), name = Attr(m.Value, "name");
                // Unnamed, disabled and button inputs are skipped; only Click adds a button to a
                // post.
                if (name == null || Regex.IsMatch(m.Value, "\\sdisabled", RegexOptions.IgnoreCase) || type == "submit" || type == "image" || type == "button") continue;
                // Unchecked boxes and radios are left out as a browser would; "checked" is
                // searched anywhere in the tag.
                if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(m.Value, "checked", RegexOptions.IgnoreCase)) continue;
                // A checked box without a value posts "on", the browser default.
                page.Fields[name] = WebUtility.HtmlDecode(Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : ""));
            }
            foreach (Match m in Regex.Matches(page.Html, "<textarea[^>]*>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                page.Fields[Attr(m.Value, "name")] = WebUtility.HtmlDecode(m.Groups[1].Value.TrimStart('\r', '\n'));
            foreach (Match m in Regex.Matches(page.Html, "<select[^>]*>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                var options = Regex.Matches(m.Groups[1].Value, "<option[^>]*>", RegexOptions.IgnoreCase).Cast<Match>().Select(o => o.Value).ToList();
                // The option marked selected wins, otherwise the first one; a select without
                // options posts nothing.
                string chosen = options.FirstOrDefault(o => o.Contains("selected")) ?? options.FirstOrDefault();
                if (chosen != null) page.Fields[Attr(m.Value, "name")] = WebUtility.HtmlDecode(Attr(chosen, "value"));
            }
            return page;
        }

        public static string Attr(string tag, string name)
        {
            // Matches only double-quoted values preceded by whitespace; the name goes into the
            // pattern unescaped, and the value is returned still HTML-encoded.
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>The newest mail that the local sink got for an address (its lines unquoted), waited for a little.</summary>
        public static string MailTo(string address)
        {
            // Up to 50 reads 200 ms apart, roughly ten seconds, because mail can arrive after the
            // page answers.
            for (int i = 0; i < 50; i++)
            {
                string log = File.Exists(MailLog) ? File.ReadAllText(MailLog) : "";
                // The last occurrence is the newest mail to the address; the address is compared
                // ignoring case.
                int at = log.LastIndexOf("To: " + address, StringComparison.OrdinalIgnoreCase);
                if (at >= 0)
                {
                    // The message is cut between the marker lines around that To: line.
                    int start = log.LastIndexOf("---------- MESSAGE FOLLOWS ----------", at);
                    int end = log.IndexOf("------------ END MESSAGE ------------", at);
                    // Lines written as b'...' or b"..." are reduced to their contents.
                    return Regex.Replace(log.Substring(start, end - start), "(?m)^b['\"](.*)['\"]\r?$", "$1");
                }
                Thread.Sleep(200);
            }
            // Throwing XunitException fails the test with the address in its message.
            throw new Xunit.Sdk.XunitException("no mail to " + address);
        }

        public void Dispose() { _client.Dispose(); }
    }
}
