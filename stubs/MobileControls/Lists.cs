// Stand-in for the list controls of ASP.NET Mobile Web Forms (System.Web.UI.MobileControls): only the members the site calls.
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Web.UI;

namespace System.Web.UI.MobileControls
{
    [Serializable]
    public class MobileListItem
    {
        string text;
        string value;

        public MobileListItem()
        {
        }

        public MobileListItem(string text, string value)
        {
            this.text = text;
            this.value = value;
        }

        public string Text
        {
            get { return text ?? value ?? string.Empty; }
            set { text = value; }
        }

        public string Value
        {
            get { return value ?? text ?? string.Empty; }
            set { this.value = value; }
        }

        public bool Selected { get; set; }

        public int Index { get; internal set; }
    }

    public class MobileListItemCollection : IEnumerable
    {
        readonly ArrayList items = new ArrayList();

        public MobileListItem this[int index]
        {
            get { return (MobileListItem)items[index]; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public void Add(MobileListItem item)
        {
            item.Index = items.Count;
            items.Add(item);
        }

        public void Add(string text)
        {
            Add(new MobileListItem(text, text));
        }

        public void Clear()
        {
            items.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public enum ListSelectType
    {
        DropDown,
        ListBox,
        Radio,
        MultiSelectListBox,
        CheckBox
    }

    /// <summary>Lets markup declare list children without a prefix: &lt;Item .../&gt; and &lt;Field .../&gt;.</summary>
    internal class ListChildrenBuilder : ControlBuilder
    {
        public override Type GetChildControlType(string tagName, IDictionary attribs)
        {
            if (string.Equals(tagName, "Item", StringComparison.OrdinalIgnoreCase)) return typeof(MobileListItem);
            if (string.Equals(tagName, "Field", StringComparison.OrdinalIgnoreCase)) return typeof(ObjectListField);
            return null;
        }

        public override bool AllowWhitespaceLiterals()
        {
            return false;
        }
    }

    /// <summary>Reads rows and their values from the data sources the site binds (DataTable, DataView, DataSet, rows).</summary>
    internal static class DataRows
    {
        public static IEnumerable Of(object source)
        {
            DataSet set = source as DataSet;
            if (set != null) source = set.Tables.Count > 0 ? set.Tables[0] : null;
            DataTable table = source as DataTable;
            if (table != null) return table.DefaultView;
            return source as IEnumerable ?? new object[0];
        }

        /// <summary>The value of a field; an empty field name means the first column of a data row.</summary>
        public static object Value(object row, string field)
        {
            DataRowView view = row as DataRowView;
            if (view != null) row = view.Row;
            DataRow dataRow = row as DataRow;
            if (dataRow != null) return string.IsNullOrEmpty(field) ? dataRow[0] : dataRow[field];
            if (string.IsNullOrEmpty(field)) return row;
            return DataBinder.GetPropertyValue(row, field);
        }

        public static string Text(object value, string format)
        {
            if (value == null || value == DBNull.Value) return string.Empty;
            return string.IsNullOrEmpty(format) ? Convert.ToString(value, CultureInfo.CurrentCulture) : string.Format(CultureInfo.CurrentCulture, format, value);
        }

        public static string[] Columns(object row)
        {
            DataRowView view = row as DataRowView;
            if (view != null) row = view.Row;
            DataRow dataRow = row as DataRow;
            if (dataRow != null)
            {
                string[] names = new string[dataRow.Table.Columns.Count];
                for (int i = 0; i < names.Length; i++) names[i] = dataRow.Table.Columns[i].ColumnName;
                return names;
            }
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(row);
            string[] propertyNames = new string[properties.Count];
            for (int i = 0; i < propertyNames.Length; i++) propertyNames[i] = properties[i].Name;
            return propertyNames;
        }
    }

    /// <summary>
    /// A drop-down, list box, radio or check box list. Items (static &lt;Item Text= Value= Selected=&gt; children,
    /// added in code or bound) and their selection are kept in view state; options post their index.
    /// </summary>
    [ControlBuilder(typeof(ListChildrenBuilder)), ParseChildren(false)]
    public class SelectionList : MobileControl, IPostBackDataHandler
    {
        readonly MobileListItemCollection items = new MobileListItemCollection();

        public MobileListItemCollection Items
        {
            get { return items; }
        }

        public object DataSource { get; set; }

        public string DataTextField
        {
            get { return (string)ViewState["DataTextField"] ?? string.Empty; }
            set { ViewState["DataTextField"] = value; }
        }

        public string DataValueField
        {
            get { return (string)ViewState["DataValueField"] ?? string.Empty; }
            set { ViewState["DataValueField"] = value; }
        }

        public ListSelectType SelectType
        {
            get { object o = ViewState["SelectType"]; return o == null ? ListSelectType.DropDown : (ListSelectType)o; }
            set { ViewState["SelectType"] = value; }
        }

        public int SelectedIndex
        {
            get
            {
                for (int i = 0; i < items.Count; i++)
                    if (items[i].Selected) return i;
                return -1;
            }
            set
            {
                for (int i = 0; i < items.Count; i++)
                    items[i].Selected = i == value;
            }
        }

        public MobileListItem Selection
        {
            get
            {
                int i = SelectedIndex;
                return i < 0 ? null : items[i];
            }
        }

        public event EventHandler SelectedIndexChanged;

        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedIndexChanged != null) SelectedIndexChanged(this, e);
        }

        protected override void AddParsedSubObject(object obj)
        {
            MobileListItem item = obj as MobileListItem;
            if (item != null) items.Add(item);
        }

        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
            if (DataSource == null) return;
            items.Clear();
            foreach (object row in DataRows.Of(DataSource))
            {
                string text = DataRows.Text(DataRows.Value(row, DataTextField), null);
                string value = DataValueField.Length == 0 ? text : DataRows.Text(DataRows.Value(row, DataValueField), null);
                items.Add(new MobileListItem(text, value));
            }
        }

        protected override object SaveViewState()
        {
            string[] texts = new string[items.Count];
            string[] values = new string[items.Count];
            bool[] selected = new bool[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                texts[i] = items[i].Text;
                values[i] = items[i].Value;
                selected[i] = items[i].Selected;
            }
            return new object[] { base.SaveViewState(), texts, values, selected };
        }

        protected override void LoadViewState(object savedState)
        {
            object[] state = savedState as object[];
            if (state == null)
            {
                base.LoadViewState(savedState);
                return;
            }
            base.LoadViewState(state[0]);
            string[] texts = (string[])state[1];
            string[] values = (string[])state[2];
            bool[] selected = (bool[])state[3];
            items.Clear();
            for (int i = 0; i < texts.Length; i++)
                items.Add(new MobileListItem(texts[i], values[i]) { Selected = selected[i] });
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string[] posted = postCollection.GetValues(postDataKey);
            if (posted == null) return false;
            bool[] now = new bool[items.Count];
            foreach (string value in posted)
            {
                int index;
                if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) && index >= 0 && index < now.Length)
                    now[index] = true;
            }
            bool changed = false;
            for (int i = 0; i < now.Length; i++)
            {
                if (items[i].Selected == now[i]) continue;
                items[i].Selected = now[i];
                changed = true;
            }
            return changed;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            OnSelectedIndexChanged(EventArgs.Empty);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The empty hidden value makes the browser post this list's name even when nothing is checked, so
            // clearing every box still reaches LoadPostData.
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "\" value=\"\"/>");
            ListSelectType type = SelectType;
            if (type == ListSelectType.Radio || type == ListSelectType.CheckBox)
            {
                string input = type == ListSelectType.Radio ? "radio" : "checkbox";
                for (int i = 0; i < items.Count; i++)
                {
                    writer.Write("<label><input type=\"" + input + "\" name=\"" + UniqueID + "\" value=\"" + i.ToString(CultureInfo.InvariantCulture) + "\"");
                    writer.Write(items[i].Selected ? " checked=\"checked\"/>" : "/>");
                    writer.Write(HttpUtility.HtmlEncode(items[i].Text) + "</label><br/>\n");
                }
                return;
            }
            writer.Write("<select name=\"" + UniqueID + "\" id=\"" + ClientID + "\"");
            if (type == ListSelectType.MultiSelectListBox) writer.Write(" multiple=\"multiple\"");
            // The list box height is the item count held between 2 and 6, so 9 items give size 6
            // and 1 item gives 2. The mobile SelectionList instead takes the height from its Rows
            // property, which defaults to 4.
            if (type != ListSelectType.DropDown) writer.Write(" size=\"" + Math.Max(2, Math.Min(items.Count, 6)).ToString(CultureInfo.InvariantCulture) + "\"");
            writer.Write(">\n");
            for (int i = 0; i < items.Count; i++)
            {
                writer.Write("<option value=\"" + i.ToString(CultureInfo.InvariantCulture) + "\"" + (items[i].Selected ? " selected=\"selected\">" : ">"));
                writer.Write(HttpUtility.HtmlEncode(items[i].Text) + "</option>\n");
            }
            writer.Write("</select>");
            WriteBreak(writer);
        }
    }

    public class PagedControl : MobileControl
    {
        public int ItemsPerPage
        {
            get { object o = ViewState["ItemsPerPage"]; return o == null ? 0 : (int)o; }
            set { ViewState["ItemsPerPage"] = value; }
        }
    }

    public enum ObjectListViewMode
    {
        List,
        Commands,
        Details
    }

    [Serializable]
    public class ObjectListField
    {
        public string Name { get; set; }
        public string DataField { get; set; }
        public string Title { get; set; }
        public string DataFormatString { get; set; }
        public bool Visible { get; set; }

        public ObjectListField()
        {
            Visible = true;
        }

        /// <summary>The name items know this field by: Name, else DataField.</summary>
        internal string Key
        {
            get { return string.IsNullOrEmpty(Name) ? DataField ?? string.Empty : Name; }
        }
    }

    public class ObjectListFieldCollection : IEnumerable
    {
        readonly ArrayList fields = new ArrayList();

        public ObjectListField this[int index]
        {
            get { return (ObjectListField)fields[index]; }
        }

        public int Count
        {
            get { return fields.Count; }
        }

        public void Add(ObjectListField field)
        {
            fields.Add(field);
        }

        public void Clear()
        {
            fields.Clear();
        }

        public void RemoveAt(int index)
        {
            fields.RemoveAt(index);
        }

        public int IndexOf(string fieldName)
        {
            for (int i = 0; i < fields.Count; i++)
                if (string.Equals(this[i].Name, fieldName, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }

        public IEnumerator GetEnumerator()
        {
            return fields.GetEnumerator();
        }
    }

    [Serializable]
    public class ObjectListItem : MobileListItem
    {
        readonly string[] names;
        readonly string[] values;

        internal ObjectListItem(string[] names, string[] values)
        {
            this.names = names;
            this.values = values;
        }

        public string this[int index]
        {
            get { return values[index]; }
        }

        public string this[string fieldName]
        {
            get
            {
                int i = IndexOf(fieldName);
                if (i < 0) throw new ArgumentException("No field named " + fieldName);
                return values[i];
            }
        }

        internal string[] Names
        {
            get { return names; }
        }

        internal string[] Values
        {
            get { return values; }
        }

        internal int IndexOf(string fieldName)
        {
            for (int i = 0; i < names.Length; i++)
                if (string.Equals(names[i], fieldName, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }
    }

    public class ObjectListItemCollection : IEnumerable
    {
        readonly ArrayList items = new ArrayList();

        public ObjectListItem this[int index]
        {
            get { return (ObjectListItem)items[index]; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public void Clear()
        {
            items.Clear();
        }

        internal void Add(ObjectListItem item)
        {
            item.Index = items.Count;
            items.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ObjectListSelectEventArgs : EventArgs
    {
        public ObjectListSelectEventArgs(ObjectListItem item, bool selectMore)
        {
            ListItem = item;
            SelectMore = selectMore;
            UseDefaultHandling = true;
        }

        public ObjectListItem ListItem { get; private set; }
        public bool SelectMore { get; private set; }
        public bool UseDefaultHandling { get; set; }
    }

    public delegate void ObjectListSelectEventHandler(object sender, ObjectListSelectEventArgs e);

    public class ObjectListCommandEventArgs : System.Web.UI.WebControls.CommandEventArgs
    {
        public ObjectListCommandEventArgs(ObjectListItem item, string commandName)
            : base(commandName, null)
        {
            ListItem = item;
        }

        public ObjectListItem ListItem { get; private set; }
    }

    public delegate void ObjectListCommandEventHandler(object sender, ObjectListCommandEventArgs e);

    /// <summary>
    /// A list of data records. Each item holds one value per field (the declared Fields in order, then, with
    /// AutoGenerateFields or no declared Fields, the data's other columns) and is kept in view state with the
    /// fields. Items render as post-back links (a table of TableFields, else the LabelField or first field);
    /// choosing one sets SelectedIndex and raises ItemSelect, after which, unless the handler turned
    /// UseDefaultHandling off, the list shows that item's fields (ViewMode Details) with a link back.
    /// </summary>
    [ControlBuilder(typeof(ListChildrenBuilder)), ParseChildren(false)]
    public class ObjectList : PagedControl, IPostBackEventHandler
    {
        const string BackArgument = "back";
        readonly ObjectListFieldCollection fields = new ObjectListFieldCollection();
        readonly ObjectListItemCollection items = new ObjectListItemCollection();

        public object DataSource { get; set; }

        public ObjectListFieldCollection Fields
        {
            get { return fields; }
        }

        public ObjectListItemCollection Items
        {
            get { return items; }
        }

        public string TableFields
        {
            get { return (string)ViewState["TableFields"] ?? string.Empty; }
            set { ViewState["TableFields"] = value; }
        }

        public string LabelField
        {
            get { return (string)ViewState["LabelField"] ?? string.Empty; }
            set { ViewState["LabelField"] = value; }
        }

        public bool AutoGenerateFields
        {
            // This defaults to false here, so declared Fields alone set the columns unless it is
            // turned on. The mobile ObjectList defaults it to true and adds the data's other
            // columns after the declared ones.
            get { object o = ViewState["AutoGenerateFields"]; return o != null && (bool)o; }
            set { ViewState["AutoGenerateFields"] = value; }
        }

        public ObjectListViewMode ViewMode
        {
            get { object o = ViewState["ViewMode"]; return o == null ? ObjectListViewMode.List : (ObjectListViewMode)o; }
            set { ViewState["ViewMode"] = value; }
        }

        public int SelectedIndex
        {
            get { object o = ViewState["SelectedIndex"]; return o == null ? -1 : (int)o; }
            set { ViewState["SelectedIndex"] = value; }
        }

        public ObjectListItem Selection
        {
            get
            {
                int i = SelectedIndex;
                return i < 0 || i >= items.Count ? null : items[i];
            }
        }

        int CurrentPage
        {
            get { object o = ViewState["CurrentPage"]; return o == null ? 0 : (int)o; }
            set { ViewState["CurrentPage"] = value; }
        }

        public event ObjectListSelectEventHandler ItemSelect;
        /// <summary>
        /// ItemCommand is never raised here, because the stub renders no item commands and ViewMode
        /// Commands draws the plain list. The mobile ObjectList shows an item's commands and raises
        /// ItemCommand when one is chosen.
        /// </summary>
        public event ObjectListCommandEventHandler ItemCommand;

        protected virtual void OnItemSelect(ObjectListSelectEventArgs e)
        {
            if (ItemSelect != null) ItemSelect(this, e);
        }

        protected virtual void OnItemCommand(ObjectListCommandEventArgs e)
        {
            if (ItemCommand != null) ItemCommand(this, e);
        }

        protected override void AddParsedSubObject(object obj)
        {
            ObjectListField field = obj as ObjectListField;
            if (field != null) fields.Add(field);
        }

        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
            items.Clear();
            CurrentPage = 0;
            ViewMode = ObjectListViewMode.List;
            if (DataSource == null) return;
            ArrayList names = new ArrayList();
            ArrayList dataFields = new ArrayList();
            ArrayList formats = new ArrayList();
            foreach (ObjectListField field in fields)
            {
                names.Add(field.Key);
                dataFields.Add(string.IsNullOrEmpty(field.DataField) ? field.Name : field.DataField);
                formats.Add(field.DataFormatString);
            }
            bool generate = AutoGenerateFields || fields.Count == 0;
            string[] keys = null;
            foreach (object row in DataRows.Of(DataSource))
            {
                if (keys == null)
                {
                    if (generate)
                    {
                        foreach (string column in DataRows.Columns(row))
                        {
                            if (IndexOfIgnoreCase(names, column) >= 0) continue;
                            names.Add(column);
                            dataFields.Add(column);
                            formats.Add(null);
                        }
                    }
                    keys = (string[])names.ToArray(typeof(string));
                }
                string[] values = new string[keys.Length];
                for (int i = 0; i < keys.Length; i++)
                    values[i] = DataRows.Text(DataRows.Value(row, (string)dataFields[i]), (string)formats[i]);
                items.Add(new ObjectListItem(keys, values));
            }
        }

        static int IndexOfIgnoreCase(ArrayList list, string value)
        {
            for (int i = 0; i < list.Count; i++)
                if (string.Equals((string)list[i], value, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }

        protected override object SaveViewState()
        {
            object[] fieldState = new object[fields.Count];
            for (int i = 0; i < fields.Count; i++)
            {
                ObjectListField f = fields[i];
                fieldState[i] = new object[] { f.Name, f.DataField, f.Title, f.DataFormatString, f.Visible };
            }
            string[] names = items.Count == 0 ? new string[0] : items[0].Names;
            object[] values = new object[items.Count];
            for (int i = 0; i < items.Count; i++) values[i] = items[i].Values;
            return new object[] { base.SaveViewState(), fieldState, names, values };
        }

        protected override void LoadViewState(object savedState)
        {
            object[] state = savedState as object[];
            if (state == null)
            {
                base.LoadViewState(savedState);
                return;
            }
            base.LoadViewState(state[0]);
            fields.Clear();
            foreach (object[] f in (object[])state[1])
                fields.Add(new ObjectListField { Name = (string)f[0], DataField = (string)f[1], Title = (string)f[2], DataFormatString = (string)f[3], Visible = (bool)f[4] });
            string[] names = (string[])state[2];
            items.Clear();
            foreach (string[] values in (object[])state[3])
                items.Add(new ObjectListItem(names, values));
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument == BackArgument)
            {
                ViewMode = ObjectListViewMode.List;
                return;
            }
            int index;
            if (eventArgument != null && eventArgument.StartsWith("p", StringComparison.Ordinal))
            {
                if (int.TryParse(eventArgument.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                    CurrentPage = index;
                return;
            }
            if (!int.TryParse(eventArgument, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) || index < 0 || index >= items.Count)
                return;
            SelectedIndex = index;
            ObjectListSelectEventArgs e = new ObjectListSelectEventArgs(items[index], false);
            OnItemSelect(e);
            if (e.UseDefaultHandling) ViewMode = ObjectListViewMode.Details;
        }

        /// <summary>The title shown for a field name: the declared field's Title, else the name.</summary>
        string TitleOf(string name, out bool visible)
        {
            visible = true;
            foreach (ObjectListField field in fields)
            {
                if (!string.Equals(field.Key, name, StringComparison.OrdinalIgnoreCase)) continue;
                visible = field.Visible;
                return string.IsNullOrEmpty(field.Title) ? name : field.Title;
            }
            return name;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            bool visible;
            if (items.Count == 0) return;
            string[] names = items[0].Names;
            if (ViewMode == ObjectListViewMode.Details && Selection != null)
            {
                writer.Write("<table>\n");
                for (int i = 0; i < names.Length; i++)
                {
                    string title = TitleOf(names[i], out visible);
                    if (!visible) continue;
                    writer.Write("<tr><td>" + HttpUtility.HtmlEncode(title) + "</td><td>" + HttpUtility.HtmlEncode(Selection[i]) + "</td></tr>\n");
                }
                writer.Write("</table>\n");
                WritePostBackLink(writer, BackArgument, "返回");
                writer.Write("<br/>\n");
                return;
            }

            int first = 0, last = items.Count;
            // The list pages itself and draws its own previous and next links whether or not the
            // form paginates. In the mobile controls, ItemsPerPage only takes effect when the
            // containing form paginates. For example, 25 items at 10 per page give 3 pages, and a
            // CurrentPage past the end is held to the last one.
            int perPage = ItemsPerPage;
            int pages = perPage > 0 ? (items.Count + perPage - 1) / perPage : 1;
            int page = Math.Max(0, Math.Min(CurrentPage, pages - 1));
            if (perPage > 0)
            {
                first = page * perPage;
                last = Math.Min(items.Count, first + perPage);
            }

            ArrayList columns = new ArrayList();
            foreach (string name in TableFields.Split(';'))
            {
                int i = items[0].IndexOf(name.Trim());
                if (name.Trim().Length > 0 && i >= 0) columns.Add(i);
            }
            if (columns.Count > 0)
            {
                writer.Write("<table>\n<tr>");
                foreach (int column in columns)
                    writer.Write("<th>" + HttpUtility.HtmlEncode(TitleOf(names[column], out visible)) + "</th>");
                writer.Write("</tr>\n");
                for (int row = first; row < last; row++)
                {
                    writer.Write("<tr>");
                    for (int c = 0; c < columns.Count; c++)
                    {
                        writer.Write("<td>");
                        string text = items[row][(int)columns[c]];
                        if (c == 0)
                            WritePostBackLink(writer, row.ToString(CultureInfo.InvariantCulture), text.Length == 0 ? "-" : text);
                        else
                            writer.Write(HttpUtility.HtmlEncode(text));
                        writer.Write("</td>");
                    }
                    writer.Write("</tr>\n");
                }
                writer.Write("</table>\n");
            }
            else
            {
                int label = LabelField.Length == 0 ? 0 : Math.Max(0, items[0].IndexOf(LabelField));
                for (int row = first; row < last; row++)
                {
                    string text = names.Length == 0 ? string.Empty : items[row][label];
                    WritePostBackLink(writer, row.ToString(CultureInfo.InvariantCulture), text.Length == 0 ? "-" : text);
                    writer.Write("<br/>\n");
                }
            }
            if (page > 0)
            {
                WritePostBackLink(writer, "p" + (page - 1).ToString(CultureInfo.InvariantCulture), "上一页");
                writer.Write(" ");
            }
            if (page < pages - 1)
                WritePostBackLink(writer, "p" + (page + 1).ToString(CultureInfo.InvariantCulture), "下一页");
            if (pages > 1) writer.Write("<br/>\n");
        }
    }
}
