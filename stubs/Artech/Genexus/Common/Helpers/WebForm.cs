// Stand-in for the host IDE SDK: the markup of a (classic, HTML) web form: sections (div), tables, rows, cells, text blocks, variables, buttons, images, groups.
// Each control is an element with id, class and the given properties as attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Artech.Genexus.Common.Helpers
{
    public static class WebForm
    {
        public static string BeginSection() => BeginSection("", "");

        public static string BeginSection(string controlName, string themeClass)
        {
            var sb = new StringBuilder("<div");
            if (!string.IsNullOrEmpty(controlName))
                sb.AppendFormat(" id=\"{0}\"", controlName);
            if (!string.IsNullOrEmpty(themeClass))
                sb.AppendFormat(" class=\"{0}\"", themeClass);
            return sb.Append(">").ToString();
        }

        public static string BeginSection(string controlName, string themeClass, IDictionary<string, object> properties) =>
            Tag("div", Attrs(controlName, themeClass), properties, false);

        public static string EndSection() => "</div>";

        public static string BeginTable() => "<table>";
        public static string BeginTable(string name, string themeClass = null, IDictionary<string, object> properties = null) =>
            Tag("table", Attrs(name, themeClass), properties, false);
        /// <summary>A table with its cell spacing and padding (each written when given).</summary>
        public static string BeginTable(string name, string themeClass, int? cellSpacing, int? cellPadding, IDictionary<string, object> properties = null) =>
            Tag("table", With(With(Attrs(name, themeClass), "cellSpacing", cellSpacing), "cellPadding", cellPadding), properties, false);
        public static string EndTable() => "</table>";

        public static string BeginTableRow() => "<tr>";
        public static string EndTableRow() => "</tr>";

        public static string BeginTableCell() => "<td>";
        public static string EndTableCell() => "</td>";

        /// <summary>A grid with its conditions, order, rows, back color style, cell spacing and padding (each written when given).</summary>
        public static string BeginGrid(string name, string themeClass, string conditions, string order, int? rows, Artech.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum backColorStyle, int? cellSpacing, int? cellPadding, IDictionary<string, object> properties = null)
        {
            var attrs = With(With(With(Attrs(name, themeClass), "conditions", string.IsNullOrEmpty(conditions) ? null : conditions), "order", string.IsNullOrEmpty(order) ? null : order), "rows", rows);
            attrs = With(With(With(attrs, "backColorStyle", backColorStyle), "cellSpacing", cellSpacing), "cellPadding", cellPadding);
            return Tag("grid", attrs, properties, false);
        }
        public static string EndGrid() => "</grid>";

        /// <summary>A free-style grid (each row a free layout), with its number of columns when given.</summary>
        public static string BeginFreeStyleGrid(string name, string themeClass, int? columns = null, IDictionary<string, object> properties = null) =>
            Tag("freestylegrid", With(Attrs(name, themeClass), "columns", columns), properties, false);
        /// <summary>A free-style grid with its rows, columns, conditions, order, cell spacing and padding (each written when given).</summary>
        public static string BeginFreeStyleGrid(string name, string themeClass, int? rows, int? columns, string conditions, string order, int? cellSpacing, int? cellPadding, IDictionary<string, object> properties = null)
        {
            var attrs = With(With(With(Attrs(name, themeClass), "rows", rows), "columns", columns), "conditions", string.IsNullOrEmpty(conditions) ? null : conditions);
            attrs = With(With(With(attrs, "order", string.IsNullOrEmpty(order) ? null : order), "cellSpacing", cellSpacing), "cellPadding", cellPadding);
            return Tag("freestylegrid", attrs, properties, false);
        }
        public static string EndFreeStyleGrid() => "</freestylegrid>";

        public static string BeginGroup(string name, string themeClass, string caption, IDictionary<string, object> properties = null) =>
            Tag("fieldset", With(Attrs(name, themeClass), "caption", caption), properties, false);
        public static string EndGroup() => "</fieldset>";

        public static string TextBlock(string name, string themeClass, string text, IDictionary<string, object> properties = null) =>
            Tag("textblock", With(Attrs(name, themeClass), "caption", text), properties, true);

        /// <summary>A variable's control (its name written with the leading '&amp;'); the control info is the host's and is not written.</summary>
        public static string Variable(string name, string themeClass = null, object controlInfo = null, IDictionary<string, object> properties = null) =>
            Tag("variable", With(Attrs(null, themeClass), "attribute", name.VariableName()), properties, true);

        /// <summary>A variable shown as a column of a grid, with its title and visibility.</summary>
        public static string GridVariable(string name, string themeClass, string title, bool? visible = null, object controlInfo = null, IDictionary<string, object> properties = null) =>
            Tag("variable", With(With(With(Attrs(null, themeClass), "attribute", name.VariableName()), "title", title), "visible", visible), properties, true);

        /// <summary>An attribute's control; the control info is the host's and is not written.</summary>
        public static string Attribute(string name, string themeClass = null, object controlInfo = null, IDictionary<string, object> properties = null) =>
            Tag("attribute", With(Attrs(null, themeClass), "attribute", name), properties, true);

        /// <summary>An attribute shown as a column of a grid, with its title and visibility.</summary>
        public static string GridAttribute(string name, string themeClass, string title, bool? visible = null, object controlInfo = null, IDictionary<string, object> properties = null) =>
            Tag("attribute", With(With(With(Attrs(null, themeClass), "attribute", name), "title", title), "visible", visible), properties, true);

        /// <summary>The error viewer: where the object's messages are shown.</summary>
        public static string ErrorViewer(string name, string themeClass, IDictionary<string, object> properties = null) =>
            Tag("errorviewer", Attrs(name, themeClass), properties, true);

        /// <summary>A user control bound to a variable (written with the leading '&amp;').</summary>
        public static string UserControl(string name, string variable, IDictionary<string, object> properties = null) =>
            Tag("usercontrol", With(Attrs(name, null), "variable", variable?.VariableName()), properties, true);

        public static string Button(string name, string themeClass, string caption, string clickEvent, IDictionary<string, object> properties = null) =>
            Tag("button", With(With(Attrs(name, themeClass), "caption", caption), "onClickEvent", clickEvent), properties, true);

        public static string Image(string name, string themeClass, string image, string clickEvent, string tooltip = null, IDictionary<string, object> properties = null) =>
            Tag("img", With(With(With(Attrs(name, themeClass), "image", image), "onClickEvent", clickEvent), "tooltip", tooltip), properties, true);

        private static List<KeyValuePair<string, object>> Attrs(string name, string themeClass) =>
            With(With(new List<KeyValuePair<string, object>>(), "id", string.IsNullOrEmpty(name) ? null : name), "class", string.IsNullOrEmpty(themeClass) ? null : themeClass);

        /// <summary>Adds the attribute when it has a value.</summary>
        private static List<KeyValuePair<string, object>> With(List<KeyValuePair<string, object>> attrs, string name, object value)
        {
            if (value != null)
                attrs.Add(new KeyValuePair<string, object>(name, value));
            return attrs;
        }

        private static string Tag(string element, List<KeyValuePair<string, object>> attrs, IDictionary<string, object> properties, bool close)
        {
            var sb = new StringBuilder("<").Append(element);
            // A property given by the caller replaces the attribute of the same name.
            var all = attrs.Where(a => properties == null || !properties.ContainsKey(a.Key)).Concat(properties ?? new Dictionary<string, object>());
            foreach (var a in all.Where(a => a.Value != null))
                sb.Append(' ').Append(a.Key).Append("=\"").Append(System.Security.SecurityElement.Escape(Convert.ToString(a.Value, System.Globalization.CultureInfo.InvariantCulture))).Append('"');
            return sb.Append(close ? "/>" : ">").ToString();
        }

        /// <summary>A web component: the place where the object named (none yet when empty) runs inside the form.</summary>
        public static string WebComponent(string name, string wcName, IDictionary<string, object> properties = null) =>
            Tag("webcomponent", With(Attrs(name, null), "webComponent", string.IsNullOrEmpty(wcName) ? null : wcName), properties, true);
    }
}
