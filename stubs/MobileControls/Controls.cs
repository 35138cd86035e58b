// Stand-in for the ASP.NET mobile controls (System.Web.UI.MobileControls): only the members the site calls.
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;

namespace System.Web.UI.MobileControls
{
    public abstract class MobileControl : Control
    {
        public bool BreakAfter
        {
            get { object o = ViewState["BreakAfter"]; return o == null ? true : (bool)o; }
            set { ViewState["BreakAfter"] = value; }
        }

        public MobilePage MobilePage
        {
            get { return Page as MobilePage; }
        }

        internal void WriteBreak(HtmlTextWriter writer)
        {
            if (BreakAfter) writer.Write("<br/>\n");
        }

        /// <summary>A link that posts the page back to this control with the given argument.</summary>
        internal void WritePostBackLink(HtmlTextWriter writer, string argument, string text)
        {
            writer.Write("<a href=\"javascript:__doPostBack('" + UniqueID + "','" + argument + "')\">");
            writer.Write(HttpUtility.HtmlEncode(text));
            writer.Write("</a>");
        }
    }

    public abstract class TextControl : MobileControl
    {
        public virtual string Text
        {
            get { return (string)ViewState["Text"] ?? string.Empty; }
            set { ViewState["Text"] = value; }
        }

        /// <summary>Text written between the tags in markup becomes Text.</summary>
        protected override void AddParsedSubObject(object obj)
        {
            LiteralControl literal = obj as LiteralControl;
            if (literal == null)
                base.AddParsedSubObject(obj);
            else if (literal.Text.Trim().Length > 0)
                Text = HttpUtility.HtmlDecode(literal.Text.Trim());
        }
    }

    public class Label : TextControl
    {
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write(HttpUtility.HtmlEncode(Text));
            WriteBreak(writer);
        }
    }

    public class TextBox : TextControl, IPostBackDataHandler
    {
        public bool Password
        {
            get { object o = ViewState["Password"]; return o != null && (bool)o; }
            set { ViewState["Password"] = value; }
        }

        public bool Numeric
        {
            get { object o = ViewState["Numeric"]; return o != null && (bool)o; }
            set { ViewState["Numeric"] = value; }
        }

        public int MaxLength
        {
            get { object o = ViewState["MaxLength"]; return o == null ? 0 : (int)o; }
            set { ViewState["MaxLength"] = value; }
        }

        public event EventHandler TextChanged;

        protected virtual void OnTextChanged(EventArgs e)
        {
            if (TextChanged != null) TextChanged(this, e);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || posted == Text) return false;
            Text = posted;
            return true;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            OnTextChanged(EventArgs.Empty);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"" + (Password ? "password" : "text") + "\" name=\"" + UniqueID + "\" id=\"" + ClientID + "\"");
            if (!Password)
                writer.Write(" value=\"" + HttpUtility.HtmlAttributeEncode(Text) + "\"");
            if (Numeric)
                writer.Write(" inputmode=\"numeric\"");
            if (MaxLength > 0)
                writer.Write(" maxlength=\"" + MaxLength.ToString(CultureInfo.InvariantCulture) + "\"");
            writer.Write("/>");
            WriteBreak(writer);
        }
    }

    public enum CommandFormat
    {
        Button,
        Link
    }

    /// <summary>
    /// A submit button (or, with Format=Link, a link) that posts back and raises Click. A posted button asks the
    /// page to raise its event (RegisterRequiresRaiseEvent); a link names it in __EVENTTARGET.
    /// </summary>
    public class Command : TextControl, IPostBackEventHandler, IPostBackDataHandler
    {
        /// <summary>
        /// CommandName is only stored, and no event carries it, unlike the mobile Command, which
        /// also raises ItemCommand with its CommandName.
        /// </summary>
        public string CommandName
        {
            get { return (string)ViewState["CommandName"] ?? string.Empty; }
            set { ViewState["CommandName"] = value; }
        }

        public CommandFormat Format
        {
            get { object o = ViewState["Format"]; return o == null ? CommandFormat.Button : (CommandFormat)o; }
            set { ViewState["Format"] = value; }
        }

        public event EventHandler Click;

        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null) Click(this, e);
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            OnClick(EventArgs.Empty);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (postCollection[postDataKey] != null) Page.RegisterRequiresRaiseEvent(this);
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (Format == CommandFormat.Link)
                WritePostBackLink(writer, string.Empty, Text);
            else
                writer.Write("<input type=\"submit\" name=\"" + UniqueID + "\" value=\"" + HttpUtility.HtmlAttributeEncode(Text) + "\"/>");
            WriteBreak(writer);
        }
    }

    public class Link : TextControl
    {
        public string NavigateUrl
        {
            get { return (string)ViewState["NavigateUrl"] ?? string.Empty; }
            set { ViewState["NavigateUrl"] = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string url = NavigateUrl.StartsWith("~", StringComparison.Ordinal) ? ResolveUrl(NavigateUrl) : NavigateUrl;
            writer.Write("<a href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\">");
            writer.Write(HttpUtility.HtmlEncode(Text.Length > 0 ? Text : NavigateUrl));
            writer.Write("</a>");
            WriteBreak(writer);
        }
    }

    public class Panel : MobileControl
    {
        /// <summary>
        /// Paginate is only stored, and Render always writes every child in one div, unlike the
        /// mobile Panel, which splits its content across pages.
        /// </summary>
        public bool Paginate
        {
            get { object o = ViewState["Paginate"]; return o != null && (bool)o; }
            set { ViewState["Paginate"] = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div>\n");
            RenderChildren(writer);
            writer.Write("</div>\n");
        }
    }

    /// <summary>A group of controls that MobilePage shows one at a time (see MobilePage.ActiveForm).</summary>
    public class Form : Panel
    {
        public string Title
        {
            get { return (string)ViewState["Title"] ?? string.Empty; }
            set { ViewState["Title"] = value; }
        }

        public event EventHandler Activate;
        public event EventHandler Deactivate;

        protected virtual void OnActivate(EventArgs e)
        {
            if (Activate != null) Activate(this, e);
        }

        protected virtual void OnDeactivate(EventArgs e)
        {
            if (Deactivate != null) Deactivate(this, e);
        }

        internal void RaiseActivate()
        {
            OnActivate(EventArgs.Empty);
        }

        internal void RaiseDeactivate()
        {
            OnDeactivate(EventArgs.Empty);
        }
    }

    /// <summary>A month of day links; picking a day sets SelectedDate and raises SelectionChanged.</summary>
    public class Calendar : MobileControl, IPostBackEventHandler
    {
        const string DayFormat = "yyyyMMdd";
        const string MonthFormat = "yyyyMM";

        public DateTime SelectedDate
        {
            get { object o = ViewState["SelectedDate"]; return o == null ? DateTime.MinValue : (DateTime)o; }
            set { ViewState["SelectedDate"] = value; ViewState.Remove("VisibleMonth"); }
        }

        /// <summary>The month shown: the one navigated to, else the selected date's, else this month.</summary>
        DateTime VisibleMonth
        {
            get
            {
                object o = ViewState["VisibleMonth"];
                DateTime day = o != null ? (DateTime)o : SelectedDate != DateTime.MinValue ? SelectedDate : DateTime.Today;
                return new DateTime(day.Year, day.Month, 1);
            }
        }

        public event EventHandler SelectionChanged;

        protected virtual void OnSelectionChanged()
        {
            if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty);
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            DateTime date;
            if (eventArgument == null || eventArgument.Length < 2) return;
            string value = eventArgument.Substring(1);
            if (eventArgument[0] == 'm' && DateTime.TryParseExact(value, MonthFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                ViewState["VisibleMonth"] = date;
            }
            else if (eventArgument[0] == 'd' && DateTime.TryParseExact(value, DayFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                SelectedDate = date;
                OnSelectionChanged();
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            DateTime month = VisibleMonth;
            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            writer.Write("<table>\n<tr><td>");
            WritePostBackLink(writer, "m" + month.AddMonths(-1).ToString(MonthFormat, CultureInfo.InvariantCulture), "<");
            writer.Write("</td><td colspan=\"5\" align=\"center\">" + month.ToString("yyyy-MM", CultureInfo.InvariantCulture) + "</td><td>");
            WritePostBackLink(writer, "m" + month.AddMonths(1).ToString(MonthFormat, CultureInfo.InvariantCulture), ">");
            writer.Write("</td></tr>\n<tr>");
            int first = (int)format.FirstDayOfWeek;
            for (int i = 0; i < 7; i++)
                writer.Write("<th>" + HttpUtility.HtmlEncode(format.ShortestDayNames[(first + i) % 7]) + "</th>");
            writer.Write("</tr>\n");
            int lead = ((int)month.DayOfWeek - first + 7) % 7;
            int days = DateTime.DaysInMonth(month.Year, month.Month);
            DateTime selected = SelectedDate.Date;
            for (int cell = 0; cell < lead + days; cell++)
            {
                if (cell % 7 == 0) writer.Write("<tr>");
                writer.Write("<td>");
                if (cell >= lead)
                {
                    DateTime day = month.AddDays(cell - lead);
                    if (day == selected) writer.Write("<b>");
                    WritePostBackLink(writer, "d" + day.ToString(DayFormat, CultureInfo.InvariantCulture), day.Day.ToString(CultureInfo.InvariantCulture));
                    if (day == selected) writer.Write("</b>");
                }
                writer.Write("</td>");
                if (cell % 7 == 6 || cell == lead + days - 1) writer.Write("</tr>\n");
            }
            writer.Write("</table>\n");
        }
    }
}
