using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Site.Tests
{
    /// <summary>
    /// A phone browser against the running site (./start.sh, http://127.0.0.1:8080/): keeps the session cookie,
    /// posts a page's form back with its hidden fields, and reads the code's alert and redirect scripts.
    /// </summary>
    internal class Browser
    {
        public const string Site = "http://127.0.0.1:8080/";
        readonly CookieContainer cookies = new CookieContainer();
        string url;
        public string Html { get; private set; }

        public string Get(string path)
        {
            url = Site + path;
            return Send((HttpWebRequest)WebRequest.Create(url), null);
        }

        /// <summary>Posts the current page back: its hidden fields, the given fields, and the pressed command.</summary>
        public string Post(string command, params string[] nameValues)
        {
            var fields = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input type=\"hidden\" name=\"(__[A-Z]+)\" value=\"([^\"]*)\""))
                fields[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value);
            for (int i = 0; i < nameValues.Length; i += 2)
                fields[nameValues[i]] = nameValues[i + 1];
            if (command != null)
                fields[command] = "1";
            var body = new StringBuilder();
            foreach (var f in fields)
                body.Append(body.Length == 0 ? "" : "&").Append(HttpUtility.UrlEncode(f.Key)).Append('=').Append(HttpUtility.UrlEncode(f.Value));
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            return Send(request, Encoding.UTF8.GetBytes(body.ToString()));
        }

        /// <summary>Follows a link of a list or a calendar: posts the page back with the link's event target and argument.</summary>
        public string PostEvent(string target, string argument, params string[] nameValues)
        {
            var fields = new List<string>(nameValues) { "__EVENTTARGET", target, "__EVENTARGUMENT", argument };
            return Post(null, fields.ToArray());
        }

        string Send(HttpWebRequest request, byte[] body)
        {
            request.CookieContainer = cookies;
            request.AllowAutoRedirect = false;
            request.Proxy = null;
            if (body != null)
                using (Stream s = request.GetRequestStream())
                    s.Write(body, 0, body.Length);
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                Html = reader.ReadToEnd();
            return Html;
        }

        /// <summary>The messages of the code's alert('...') scripts on the current page.</summary>
        public List<string> Alerts()
        {
            var list = new List<string>();
            foreach (Match m in Regex.Matches(Html, @"alert\('([^']*)'\)"))
                list.Add(m.Groups[1].Value);
            return list;
        }

        /// <summary>The target of the code's top.location.href script, or null.</summary>
        public string RedirectTarget()
        {
            Match m = Regex.Match(Html, @"top\.location\.href='([^']*)'");
            return m.Success ? m.Groups[1].Value : null;
        }
    }
}
