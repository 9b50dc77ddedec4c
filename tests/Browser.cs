/*
 * Keeps one HttpClient whose handler shares the public CookieContainer, so a login cookie set by
 * one response goes out with every later request. Every text request passes through Send, which
 * records the status and the final URL. Submit GETs a page and scrapes the current values of its
 * inputs, text areas and selects with regular expressions. It then applies the caller's changes
 * and marks the named button as clicked. It posts to the URL the GET ended at, url-encoded, or
 * multipart when a file is attached.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;

namespace Ralnelia.Blog.Tests
{
    /// <summary>Field values to post; a null value leaves the field out (an unchecked box).</summary>
    public class Form : Dictionary<string, string> { }

    /// <summary>
    /// A small browser: GETs pages keeping cookies, and posts a Web Forms page's form back with its
    /// hidden fields, the values the page shows, the given changes and the named button.
    /// </summary>
    public class Browser
    {
        /// <summary>
        /// Filled by responses and read for every request through the handler, so the session lasts
        /// as long as this Browser.
        /// </summary>
        public readonly CookieContainer Cookies = new CookieContainer();
        public readonly string BaseUrl;
        /// <summary>
        /// Final request URI of the last Get, Post or Submit, after any redirects the handler
        /// followed; GetBytes leaves it unchanged.
        /// </summary>
        public string Url;
        /// <summary>
        /// Set by every request method, including GetBytes.
        /// </summary>
        public HttpStatusCode Status;
        private readonly HttpClient client;

        public Browser(string baseUrl)
        {
            BaseUrl = baseUrl;
            // The handler takes cookies from the shared container, so all requests from this
            // instance share one cookie jar.
            client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, UseCookies = true });
        }

        public string Get(string path, string referrer = null)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, Absolute(path));
            // The referrer goes through Absolute as well, so it may be relative like the path.
            if (referrer != null) request.Headers.Referrer = new Uri(Absolute(referrer));
            return Send(request);
        }

        public byte[] GetBytes(string path)
        {
            // Bypasses Send, so Url keeps the value from the previous text request.
            HttpResponseMessage r = client.GetAsync(Absolute(path)).Result;
            Status = r.StatusCode;
            return r.Content.ReadAsByteArrayAsync().Result;
        }

        /// <summary>Posts plain fields (no view state) to a handler.</summary>
        public string Post(string path, Form fields, string referrer = null)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Absolute(path)) { Content = new FormUrlEncodedContent(fields) };
            if (referrer != null) request.Headers.Referrer = new Uri(Absolute(referrer));
            return Send(request);
        }

        /// <summary>Opens the page, fills its form as a browser would, changes the given fields and clicks the button.</summary>
        public string Submit(string path, Form changes, string button = "Button1", string fileField = null, string fileName = null, byte[] fileData = null)
        {
            string html = Get(path);
            // The form posts back to where the GET ended, so a redirect during the GET changes the
            // target of the post.
            string action = Url;
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(html, @"<input\b[^>]*>", RegexOptions.IgnoreCase))
            {
                // A tag with no type attribute counts as a text box.
                string name = Attr(m.Value, "name"), type = (Attr(m.Value, "type") ?? "text").ToLower();
                // Buttons are left out so only the button named by the caller is sent; file inputs
                // are only sent as the multipart part added below.
                if (name == null || type == "submit" || type == "file" || type == "button") continue;
                // An unchecked box or radio is not sent at all.
                if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(m.Value, @"\bchecked\b", RegexOptions.IgnoreCase)) continue;
                // A checked box with no value attribute posts "on", as a browser does: `<input
                // type="checkbox" name="IsTop" checked>` gives IsTop=on. Other values are
                // HTML-decoded, and a missing value becomes "".
                fields[name] = type == "checkbox" && Attr(m.Value, "value") == null ? "on" : HttpUtility.HtmlDecode(Attr(m.Value, "value") ?? "");
            }
            foreach (Match m in Regex.Matches(html, @"<textarea\b([^>]*)>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                fields[Attr(m.Groups[1].Value, "name")] = HttpUtility.HtmlDecode(m.Groups[2].Value.StartsWith("\r\n") ? m.Groups[2].Value.Substring(2) : m.Groups[2].Value);
            foreach (Match m in Regex.Matches(html, @"<select\b([^>]*)>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // The option marked selected wins; otherwise the first option stands in, as a
                // browser shows it. A select with no options sends nothing.
                Match o = Regex.Match(m.Groups[2].Value, @"<option\b[^>]*\bselected\b[^>]*>", RegexOptions.IgnoreCase);
                if (!o.Success) o = Regex.Match(m.Groups[2].Value, @"<option\b[^>]*>", RegexOptions.IgnoreCase);
                if (o.Success) fields[Attr(m.Groups[1].Value, "name")] = Attr(o.Value, "value");
            }
            foreach (KeyValuePair<string, string> c in changes)
            {
                // Changes are applied last so they override scraped values. A null value removes
                // the field, e.g. {"IsComment", null} unchecks that box.
                if (c.Value == null) fields.Remove(c.Key); else fields[c.Key] = c.Value;
            }
            // Web Forms tells which button was clicked by its name appearing in the post data, so
            // this raises that button's click.
            fields[button] = "submit";
            HttpContent content;
            if (fileField == null) content = new FormUrlEncodedContent(fields);
            else
            {
                MultipartFormDataContent multipart = new MultipartFormDataContent();
                // In multipart mode every scraped field becomes its own string part under its
                // name, and the file goes last under fileField with fileName.
                foreach (KeyValuePair<string, string> f in fields) multipart.Add(new StringContent(f.Value), f.Key);
                multipart.Add(new ByteArrayContent(fileData), fileField, fileName);
                content = multipart;
            }
            return Send(new HttpRequestMessage(HttpMethod.Post, action) { Content = content });
        }

        private string Send(HttpRequestMessage request)
        {
            // Blocks on the async call; each call waits for the full response before returning.
            HttpResponseMessage r = client.SendAsync(request).Result;
            Status = r.StatusCode;
            Url = r.RequestMessage.RequestUri.ToString();
            return r.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Any path starting with "http" is taken as absolute. Others are appended directly to
        /// BaseUrl with no slash added, so relative paths begin with "/".
        /// </summary>
        private string Absolute(string path) { return path.StartsWith("http") ? path : BaseUrl + path; }

        private static string Attr(string tag, string name)
        {
            // Matches the attribute name, then a double- or single-quoted value; an unquoted value
            // gives null. The leading \b means looking up "name" does not match inside
            // "username=".
            Match m = Regex.Match(tag, @"\b" + name + @"\s*=\s*(""([^""]*)""|'([^']*)')", RegexOptions.IgnoreCase);
            return m.Success ? (m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) : null;
        }
    }
}
