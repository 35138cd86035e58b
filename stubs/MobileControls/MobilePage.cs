// Stand-in for the ASP.NET Mobile Web Forms page classes (System.Web.UI.MobileControls), which Mono's
// System.Web.Mobile.dll does not contain. Only the members the site calls; plain HTML, no device adapters.
using System.Collections;
using System.Web.UI;

namespace System.Web.UI.MobileControls
{
    /// <summary>
    /// A page whose Forms are not HTML forms: only the active one renders, inside one HTML form that posts back to
    /// the page. Page state (Mono's view state and control state, the active form's ID and the hidden variables)
    /// stays on the server, in a short history in the user's session; the __VIEWSTATE field that this class writes
    /// and reads itself (there is no HtmlForm to do it) only names the history entry the post-back goes with.
    /// </summary>
    public class MobilePage : Page
    {
        const string StateField = "__VIEWSTATE";
        const string FormId = "__mobileform";
        const string HistoryKey = "__mobilepagestatehistory";
        /// <summary>How many page states a session keeps.</summary>
        const int HistorySize = 6;

        Form activeForm;
        bool activatePending;
        Hashtable hiddenVariables;
        object[] postedState;
        string savedState;

        public MobilePage()
        {
            // No HtmlForm registers the view state handler or writes event validation data; this page does the first
            // and needs none of the second.
            RegisterViewStateHandler();
            EnableEventValidation = false;
        }

        /// <summary>The form that renders; kept across post-backs.</summary>
        public Form ActiveForm
        {
            get
            {
                if (activeForm == null)
                {
                    string id = PostedState(1) as string;
                    if (id != null) activeForm = FindControl(id) as Form;
                    if (activeForm == null)
                    {
                        activeForm = FirstForm(this);
                        activatePending = activeForm != null;
                    }
                }
                return activeForm;
            }
            set
            {
                Form old = ActiveForm;
                if (value == null || value == old) return;
                bool oldWasActivated = !activatePending;
                activeForm = value;
                activatePending = false;
                if (old != null && oldWasActivated) old.RaiseDeactivate();
                value.RaiseActivate();
            }
        }

        /// <summary>Name/value pairs that travel with the page across post-backs.</summary>
        public IDictionary HiddenVariables
        {
            get
            {
                if (hiddenVariables == null)
                {
                    hiddenVariables = new Hashtable();
                    IDictionary saved = PostedState(2) as IDictionary;
                    if (saved != null)
                        foreach (DictionaryEntry entry in saved) hiddenVariables[entry.Key] = entry.Value;
                }
                return hiddenVariables;
            }
        }

        static Form FirstForm(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                Form form = child as Form;
                if (form == null && !(child is INamingContainer)) form = FirstForm(child);
                if (form != null) return form;
            }
            return null;
        }

        /// <summary>The first display of a page activates its first form once the page has loaded.</summary>
        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
            if (ActiveForm != null && activatePending)
            {
                activatePending = false;
                activeForm.RaiseActivate();
            }
        }

        object PostedState(int index)
        {
            if (!IsPostBack) return null;
            if (postedState == null)
            {
                string raw = Request.Form[StateField];
                if (string.IsNullOrEmpty(raw)) postedState = new object[3];
                else
                {
                    StateHistory history = Session[HistoryKey] as StateHistory;
                    postedState = history == null ? null : history.Find(raw);
                    if (postedState == null)
                    {
                        postedState = new object[3];
                        OnViewStateExpire(EventArgs.Empty);
                    }
                }
            }
            return postedState[index];
        }

        protected override void SavePageStateToPersistenceMedium(object state)
        {
            Form form = ActiveForm;
            IDictionary hidden = HiddenVariables;
            object[] envelope = { state, form == null ? null : form.UniqueID, hidden.Count == 0 ? null : new Hashtable(hidden) };
            StateHistory history = Session[HistoryKey] as StateHistory;
            if (history == null) Session[HistoryKey] = history = new StateHistory();
            savedState = history.Add(envelope);
        }

        /// <summary>
        /// The state a post-back names is no longer in the session (it expired, or the history moved past it).
        /// </summary>
        protected virtual void OnViewStateExpire(EventArgs e)
        {
            throw new Exception("The page state this post-back names is no longer in the session: the session expired "
                + "or its page history (" + HistorySize + " entries) moved past it.");
        }

        /// <summary>The last page states of one session, each under its own number.</summary>
        sealed class StateHistory
        {
            readonly ArrayList keys = new ArrayList();
            readonly Hashtable states = new Hashtable();
            int next;

            public string Add(object[] envelope)
            {
                string key;
                lock (this)
                {
                    key = (++next).ToString();
                    keys.Add(key);
                    states[key] = envelope;
                    if (keys.Count > HistorySize)
                    {
                        states.Remove(keys[0]);
                        keys.RemoveAt(0);
                    }
                }
                return key;
            }

            public object[] Find(string key)
            {
                lock (this) return states[key] as object[];
            }
        }

        protected override object LoadPageStateFromPersistenceMedium()
        {
            return PostedState(0);
        }

        /// <summary>Controls render inside this page's own HTML form, so the check that asks for an HtmlForm passes.</summary>
        public override void VerifyRenderingInServerForm(Control control)
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Names the response encoding in the Content-Type header too (Mono leaves the charset out by default).
            Response.Charset = Response.ContentEncoding.WebName;
            Form form = ActiveForm;
            string action = IO.Path.GetFileName(Request.FilePath) + Request.Url.Query;
            writer.Write("<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\"/>\n");
            writer.Write("<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"/>\n<title>");
            writer.Write(HttpUtility.HtmlEncode(form == null ? string.Empty : form.Title));
            writer.Write("</title>\n</head>\n<body>\n<form id=\"" + FormId + "\" method=\"post\" action=\"");
            writer.Write(HttpUtility.HtmlAttributeEncode(action));
            writer.Write("\">\n<div>\n");
            WriteHidden(writer, StateField, savedState);
            WriteHidden(writer, postEventSourceID, string.Empty);
            WriteHidden(writer, postEventArgumentID, string.Empty);
            writer.Write("</div>\n<script type=\"text/javascript\">\nfunction __doPostBack(target, argument) {\n");
            writer.Write("\tvar f = document.getElementById('" + FormId + "');\n");
            writer.Write("\tf." + postEventSourceID + ".value = target;\n\tf." + postEventArgumentID + ".value = argument;\n\tf.submit();\n}\n</script>\n");
            if (form != null) form.RenderControl(writer);
            writer.Write("</form>\n</body>\n</html>\n");
        }

        static void WriteHidden(HtmlTextWriter writer, string name, string value)
        {
            writer.Write("<input type=\"hidden\" name=\"" + name + "\" value=\"");
            writer.Write(HttpUtility.HtmlAttributeEncode(value ?? string.Empty));
            writer.Write("\"/>\n");
        }
    }

    public class MobileUserControl : UserControl
    {
    }
}
