// Stand-in for the host IDE SDK: writes the tags of a layout element, its properties as attributes.
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Text;

namespace Artech.Packages.Patterns.WorkWithDevices.Copy.InstanceAttributes
{
    public static class General
    {
        public static string BeginTag(string tag, Dictionary<string, object> properties)
        {
            var sb = new StringBuilder("<").Append(tag);
            if (properties != null)
                foreach (KeyValuePair<string, object> p in properties)
                    if (p.Value != null)
                        sb.Append(' ').Append(p.Key).Append("=\"").Append(SecurityElement.Escape(System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))).Append('"');
            return sb.Append('>').ToString();
        }

        public static string BeginTag(string tag) => BeginTag(tag, null);

        /// <summary>An element without content: as BeginTag, closed at once.</summary>
        public static string Tag(string tag, Dictionary<string, object> properties)
        {
            string begin = BeginTag(tag, properties);
            return begin.Substring(0, begin.Length - 1) + "/>";
        }

        public static string EndTag(string tag) => "</" + tag + ">";

        /// <summary>The properties as Property elements (Name and Value attributes), in order; those without a value are left out.</summary>
        public static string Properties(IDictionary<string, object> properties)
        {
            var sb = new StringBuilder();
            if (properties != null)
                foreach (KeyValuePair<string, object> p in properties)
                    if (p.Value != null)
                        sb.Append(Tag("Property", new Dictionary<string, object> { { "Name", p.Key }, { "Value", p.Value } }));
            return sb.ToString();
        }
    }
}
