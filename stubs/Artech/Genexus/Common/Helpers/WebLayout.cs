// Stand-in for the host IDE SDK: writes the layout markup of a web form (layout, tables, rows, cells, data, grids, text blocks, actions …).
// Each control is an element named by its kind with controlName, class and the given properties as attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Services;

namespace Artech.Genexus.Common.Helpers
{
    public static class WebLayout
    {
        public static string BeginLayout() => "<layout>";
        public static string EndLayout() => "</layout>";

        public static string BeginTable(string name, string themeClass, IDictionary<string, object> properties) => Open("table", Attrs(name, themeClass), properties);
        public static string EndTable() => "</table>";

        public static string BeginResponsiveTable(ResponsiveSizes sizes, string name, string themeClass, IDictionary<string, object> properties = null)
        {
            var attrs = Attrs(name, themeClass);
            attrs.Add(new KeyValuePair<string, object>("tableType", "Responsive"));
            attrs.Add(new KeyValuePair<string, object>("responsiveSizes", sizes == null ? "[]" : new ResponsiveSizesConverter().ConvertToInvariantString(sizes)));
            return Open("table", attrs, properties);
        }
        public static string EndResponsiveTable() => "</table>";

        public static string BeginTableRow() => "<row>";
        public static string BeginTableRow(string name, string themeClass) => Open("row", Attrs(name, themeClass), null);
        public static string EndTableRow() => "</row>";

        public static string BeginTableCell() => "<cell>";
        public static string BeginTableCell(IDictionary<string, object> properties) => Open("cell", new List<KeyValuePair<string, object>>(), properties);
        public static string BeginTableCell(string name, string themeClass) => Open("cell", Attrs(name, themeClass), null);
        public static string BeginTableCell(string name, string themeClass, int? rowSpan, int? colSpan)
        {
            var attrs = Attrs(name, themeClass);
            if (rowSpan != null)
                attrs.Add(new KeyValuePair<string, object>("rowSpan", rowSpan));
            if (colSpan != null)
                attrs.Add(new KeyValuePair<string, object>("colSpan", colSpan));
            return Open("cell", attrs, null);
        }
        public static string EndTableCell() => "</cell>";

        public static string Attribute(Artech.Genexus.Common.Objects.Attribute att) => Attribute(att?.Name);

        /// <summary>A data control bound to an attribute or (name starting with '&amp;') a variable; the control info is the host's and is not written.</summary>
        public static string Attribute(string name, string themeClass = null, string labelCaption = null, object controlInfo = null, IDictionary<string, object> properties = null) =>
            Data("data", name, themeClass, "caption", labelCaption, properties);

        public static string Variable(string name, string themeClass = null, string labelCaption = null, object controlInfo = null, IDictionary<string, object> properties = null) =>
            Attribute(name.VariableName(), themeClass, labelCaption, controlInfo, properties);

        public static string BeginGrid(string name, string themeClass, int? rows = null, string conditions = null, string order = null, IDictionary<string, object> properties = null) =>
            Open("grid", GridAttrs(name, themeClass, rows, conditions, order), properties);
        public static string EndGrid() => "</grid>";

        public static string BeginSimpleGrid(string name, string themeClass, string conditions = null, string order = null, IDictionary<string, object> properties = null) =>
            Open("simplegrid", GridAttrs(name, themeClass, null, conditions, order), properties);
        public static string EndSimpleGrid() => "</simplegrid>";

        public static string SimpleGridAttribute(string name, string themeClass, string title, object controlInfo, IDictionary<string, object> properties) =>
            Data("item", name, themeClass, "title", title, properties);

        public static string SimpleGridVariable(string name, string themeClass, string title, object controlInfo, IDictionary<string, object> properties) =>
            SimpleGridAttribute(name.VariableName(), themeClass, title, controlInfo, properties);

        public static string TextBlock(string name, string themeClass, string text, IDictionary<string, object> properties = null) =>
            Element("textblock", With(Attrs(name, themeClass), "caption", text), properties);

        public static string Image(string name, string themeClass, string image, IDictionary<string, object> properties = null) =>
            Element("image", With(Attrs(name, themeClass), "image", image), properties);

        public static string Button(string name, string themeClass, string caption, string clickEvent, IDictionary<string, object> properties = null) =>
            Element("action", With(With(Attrs(name, themeClass), "caption", caption), "onClickEvent", clickEvent), properties);

        public static string BeginGroup(string name, string themeClass, string caption, IDictionary<string, object> properties = null) =>
            Open("group", With(Attrs(name, themeClass), "caption", caption), properties);
        public static string EndGroup() => "</group>";

        public static string Html(string name, int formId, IDictionary<string, object> properties = null) =>
            Element("html", With(Attrs(name, null), "formId", formId), properties);

        public static string ErrorViewer(string name) => Element("errorviewer", Attrs(name, null), null);

        public static string WebComponent(string name, string wcName, string parameters = null, IDictionary<string, object> properties = null) =>
            Element("webcomponent", With(With(Attrs(name, null), "webComponent", wcName), "parameters", parameters), properties);

        public static string EmbeddedPage(string name, string source, IDictionary<string, object> properties = null) =>
            Element("embeddedpage", With(Attrs(name, null), "source", source), properties);

        public static string BeginTab(string name, string themeClass, IDictionary<string, object> properties = null) => Open("tab", Attrs(name, themeClass), properties);
        public static string EndTab() => "</tab>";

        public static string BeginTabPage(string controlName, string caption, IDictionary<string, object> properties = null) =>
            Open("tabpage", With(Attrs(controlName, null), "caption", caption), properties);
        public static string EndTabPage() => "</tabpage>";

        public static string BeginActionGroups() => "<actiongroups>";
        public static string EndActionGroups() => "</actiongroups>";
        public static string BeginActionGroup(string name) => Open("actiongroup", Attrs(name, null), null);
        public static string EndActionGroup() => "</actiongroup>";
        public static string BeginActionGroupItem(IDictionary<string, object> properties = null) => Open("actiongroupitem", new List<KeyValuePair<string, object>>(), properties);
        public static string EndActionGroupItem() => "</actiongroupitem>";
        public static string BeginActionGroupBlock(string name) => Open("actiongroupblock", Attrs(name, null), null);
        public static string EndActionGroupBlock() => "</actiongroupblock>";

        /// <summary>A user control ("ucw") of the model's type of that name; an unknown type writes a message instead.</summary>
        public static string UserControl(KBModel model, string name, string userControlName, IDictionary<string, object> properties = null)
        {
            ControlDefinition definition = GenexusBLServices.UserControlsManager.GetDefinition(model, userControlName);
            if (definition == null)
                return "User Control Type " + userControlName + " not found";
            return Element("ucw", With(With(new List<KeyValuePair<string, object>>(), "gxControlType", definition.ControlInfoId), "ControlName", name), properties);
        }

        private static string Data(string element, string name, string themeClass, string captionName, string caption, IDictionary<string, object> properties) =>
            Element(element, With(With(Attrs(null, themeClass), "attribute", name), captionName, caption), properties);

        private static List<KeyValuePair<string, object>> GridAttrs(string name, string themeClass, int? rows, string conditions, string order)
        {
            var attrs = With(With(Attrs(name, themeClass), "conditions", conditions), "order", order);
            return rows == null ? attrs : With(attrs, "rows", rows);
        }

        private static List<KeyValuePair<string, object>> Attrs(string name, string themeClass) =>
            With(With(new List<KeyValuePair<string, object>>(), "controlName", name), "class", themeClass);

        /// <summary>Adds the attribute when it has a value.</summary>
        private static List<KeyValuePair<string, object>> With(List<KeyValuePair<string, object>> attrs, string name, object value)
        {
            if (value != null)
                attrs.Add(new KeyValuePair<string, object>(name, value));
            return attrs;
        }

        private static string Open(string element, List<KeyValuePair<string, object>> attrs, IDictionary<string, object> properties) => Tag(element, attrs, properties, false);

        private static string Element(string element, List<KeyValuePair<string, object>> attrs, IDictionary<string, object> properties) => Tag(element, attrs, properties, true);

        private static string Tag(string element, List<KeyValuePair<string, object>> attrs, IDictionary<string, object> properties, bool close)
        {
            var sb = new StringBuilder("<").Append(element);
            // A property given by the caller replaces the attribute of the same name.
            var all = attrs.Where(a => properties == null || !properties.ContainsKey(a.Key)).Concat(properties ?? new Dictionary<string, object>());
            foreach (var a in all.Where(a => a.Value != null))
                sb.Append(' ').Append(a.Key).Append("=\"").Append(System.Security.SecurityElement.Escape(Convert.ToString(a.Value, System.Globalization.CultureInfo.InvariantCulture))).Append('"');
            return sb.Append(close ? "/>" : ">").ToString();
        }
    }
}
