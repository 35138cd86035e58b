using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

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
        protected Uri url;
        public string Html { get; private set; }

        public string Get(string path)
        {
            url = new Uri(Site + path);
            return Send(null);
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
            return Send(Encoding.UTF8.GetBytes(body.ToString()));
        }

        /// <summary>Follows a link of a list or a calendar: posts the page back with the link's event target and argument.</summary>
        public string PostEvent(string target, string argument, params string[] nameValues)
        {
            var fields = new List<string>(nameValues) { "__EVENTTARGET", target, "__EVENTARGUMENT", argument };
            return Post(null, fields.ToArray());
        }

        /// <summary>Requests the current address: a post of the given form body, or a plain request without one.</summary>
        protected string Send(byte[] body)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = cookies;
            request.AllowAutoRedirect = false;
            request.Proxy = null;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream s = request.GetRequestStream())
                    s.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                Html = reader.ReadToEnd();
            return Html;
        }

        /// <summary>Goes to the main menu and opens its entry with this caption, or the first whose link begins with this page.</summary>
        public Browser OpenMenu(string entry)
        {
            Get("Main.aspx");
            Match link = Regex.Matches(Html, "<a href=\"([^\"]*)\">([^<]*)</a>").Cast<Match>().FirstOrDefault(m =>
                m.Groups[2].Value == entry || HttpUtility.HtmlDecode(m.Groups[1].Value).StartsWith(entry, StringComparison.Ordinal));
            Assert.True(link != null, "no menu entry " + entry);
            Get(HttpUtility.HtmlDecode(link.Groups[1].Value));
            Assert.DoesNotContain("Exception", Html);
            return this;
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

        /// <summary>The number a bill was saved under (the save's message is asserted): the one shown, or the one the page says it took instead.</summary>
        public string SavedNumber(string shown)
        {
            Assert.Contains("保存成功！", Alerts());
            foreach (string alert in Alerts())
            {
                Match m = Regex.Match(alert, "系统自动修改为(.+)$");
                if (m.Success) return m.Groups[1].Value;
            }
            return shown;
        }

        protected static string Attribute(string tag, string name)
        {
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        /// <summary>The value of the page's input field with the given name (null where it has none).</summary>
        public string Field(string name)
        {
            Match input = Regex.Match(Html, "<input[^>]*\\sname=\"" + Regex.Escape(name) + "\"[^>]*>");
            Assert.True(input.Success, "no field " + name);
            return Attribute(input.Value, "value");
        }

        /// <summary>The text of the chosen option of a drop-down list, or null.</summary>
        public string Selected(string name)
        {
            Match m = Regex.Match(Html, "<select[^>]*name=\"" + Regex.Escape(name) + "\".*?</select>", RegexOptions.Singleline);
            Match option = Regex.Match(m.Value, "<option[^>]*selected[^>]*>([^<]*)<");
            return option.Success ? option.Groups[1].Value : null;
        }

        /// <summary>The data rows (cell texts) of the page's first table, or of the table with the given id.</summary>
        public List<string[]> Rows(string id = null)
        {
            Match table = Regex.Match(Html, id == null ? "<table.*?</table>" : "<table[^>]*id=\"" + id + "\".*?</table>", RegexOptions.Singleline);
            return Regex.Matches(table.Value, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline).Cast<Match>()
                .Where(r => !r.Value.Contains("<th"))
                .Select(r => Regex.Matches(r.Groups[1].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline).Cast<Match>()
                    .Select(c => HttpUtility.HtmlDecode(Regex.Replace(c.Groups[1].Value, "<[^>]*>", "")).Trim()).ToArray())
                .ToList();
        }

        /// <summary>The items of the page's mobile list: each row's cells after the item's link, separated by '|'.</summary>
        public List<string> Lines()
        {
            return Rows().Select(cells => string.Join("|", cells.Skip(1))).ToList();
        }

        /// <summary>The markup of the table row that shows the given text.</summary>
        public string RowOf(string text)
        {
            Match row = Regex.Matches(Html, "<tr[^>]*>.*?</tr>", RegexOptions.Singleline).Cast<Match>().FirstOrDefault(r => r.Value.Contains(">" + text + "<"));
            Assert.True(row != null, text + " in no row");
            return row.Value;
        }

        /// <summary>The name of the check box in the grid row that shows the given text.</summary>
        public string CheckBoxOfRow(string text)
        {
            return Regex.Match(RowOf(text), "type=\"checkbox\" name=\"([^\"]*)\"").Groups[1].Value;
        }

        /// <summary>The post-back argument of the item of a mobile list whose row shows the given text.</summary>
        public string ItemIndex(string list, string text)
        {
            Match m = Regex.Match(Html, "__doPostBack\\('" + Regex.Escape(list) + "','(\\d+)'\\)[^\\n]*>" + Regex.Escape(text) + "<");
            Assert.True(m.Success, text + " not in " + list);
            return m.Groups[1].Value;
        }

        /// <summary>The value of the check box of a check-box list with the given label.</summary>
        public string CheckBoxValue(string list, string label)
        {
            Match m = Regex.Match(Html, "name=\"" + Regex.Escape(list) + "\" value=\"(\\d+)\"[^>]*/>" + Regex.Escape(label) + "<");
            Assert.True(m.Success, label + " not in " + list);
            return m.Groups[1].Value;
        }

        /// <summary>The labels of the checked boxes of a check-box list.</summary>
        public IEnumerable<string> CheckedLabels(string list)
        {
            return Regex.Matches(Html, "name=\"" + Regex.Escape(list) + "\" value=\"\\d+\" checked=\"checked\"/>([^<]*)<").Cast<Match>().Select(m => m.Groups[1].Value);
        }
    }
}
