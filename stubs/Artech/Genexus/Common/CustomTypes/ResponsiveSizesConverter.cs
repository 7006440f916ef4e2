// Stand-in for the host IDE SDK: converts responsive sizes to and from their JSON text, e.g. [{"scale":"sm","rows":[[{"width":50},{"width":8,"offset":0}]]}].
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Artech.Genexus.Common.CustomTypes
{
    /// <summary>
    /// The text is a JSON array with one object per scale: "scale" (xs, sm, md, lg; none for the
    /// entry of every scale), "defaultLabelWidth", and "rows", an array of rows, each an array of
    /// cells with "width", "offset" and "labelWidth" in percent. Values left out keep their
    /// defaults. An empty text is an empty ResponsiveSizes.
    /// </summary>
    public class ResponsiveSizesConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);

            ResponsiveSizes sizes = new ResponsiveSizes();
            if (text.Trim().Length == 0)
                return sizes;

            foreach (Dictionary<string, object> scaleObject in (List<object>)new JsonReader(text).ReadDocument())
            {
                ResponsiveScaleValues scale = new ResponsiveScaleValues();
                if (scaleObject.TryGetValue("scale", out object scaleName) && scaleName != null)
                    scale.Scale = (ResponsiveScale)Enum.Parse(typeof(ResponsiveScale), (string)scaleName, true);
                if (scaleObject.TryGetValue("defaultLabelWidth", out object defaultLabelWidth))
                {
                    scale.DefaultLabelWidthIsDefault = false;
                    scale.DefaultLabelWidthPercentage = Convert.ToUInt32(defaultLabelWidth);
                }
                if (scaleObject.TryGetValue("rows", out object rows))
                {
                    foreach (List<object> rowArray in (List<object>)rows)
                    {
                        ResponsiveRowsValues row = new ResponsiveRowsValues();
                        foreach (Dictionary<string, object> cellObject in rowArray)
                        {
                            ResponsiveCellValues cell = new ResponsiveCellValues();
                            if (cellObject.TryGetValue("width", out object width))
                                cell.Width = Convert.ToUInt32(width);
                            if (cellObject.TryGetValue("offset", out object offset))
                                cell.Offset = Convert.ToUInt32(offset);
                            if (cellObject.TryGetValue("labelWidth", out object labelWidth))
                            {
                                cell.LabelWidthIsDefault = false;
                                cell.LabelWidthPercentage = Convert.ToUInt32(labelWidth);
                            }
                            row.Cells.Add(cell);
                        }
                        scale.Rows.Add(row);
                    }
                }
                sizes.Values.Add(scale);
            }
            return sizes;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            ResponsiveSizes sizes = value as ResponsiveSizes;
            if (destinationType != typeof(string) || sizes == null)
                return base.ConvertTo(context, culture, value, destinationType);

            return "[" + string.Join(",", sizes.Values.Select(WriteScale)) + "]";
        }

        private static string WriteScale(ResponsiveScaleValues scale)
        {
            List<string> members = new List<string>();
            if (scale.Scale != ResponsiveScale.None)
                members.Add("\"scale\":\"" + scale.Scale + "\"");
            if (!scale.DefaultLabelWidthIsDefault)
                members.Add("\"defaultLabelWidth\":" + scale.DefaultLabelWidthPercentage);
            members.Add("\"rows\":[" + string.Join(",", scale.Rows.Select(r => "[" + string.Join(",", r.Cells.Select(WriteCell)) + "]")) + "]");
            return "{" + string.Join(",", members) + "}";
        }

        private static string WriteCell(ResponsiveCellValues cell)
        {
            List<string> members = new List<string>();
            if (cell.Width.HasValue)
                members.Add("\"width\":" + cell.Width.Value);
            if (cell.Offset.HasValue)
                members.Add("\"offset\":" + cell.Offset.Value);
            if (!cell.LabelWidthIsDefault)
                members.Add("\"labelWidth\":" + cell.LabelWidthPercentage);
            return "{" + string.Join(",", members) + "}";
        }

        /// <summary>
        /// Reads JSON into List&lt;object&gt;, Dictionary&lt;string, object&gt;, string, double,
        /// bool and null.
        /// </summary>
        private class JsonReader
        {
            private readonly string text;
            private int position;

            public JsonReader(string text)
            {
                this.text = text;
            }

            public object ReadDocument()
            {
                object value = ReadValue();
                SkipBlanks();
                if (position < text.Length)
                    throw Error();
                return value;
            }

            private object ReadValue()
            {
                SkipBlanks();
                if (position >= text.Length)
                    throw Error();
                char c = text[position];
                if (c == '[')
                {
                    position++;
                    List<object> array = new List<object>();
                    if (Next(']'))
                        return array;
                    do
                        array.Add(ReadValue());
                    while (Next(','));
                    Expect(']');
                    return array;
                }
                if (c == '{')
                {
                    position++;
                    Dictionary<string, object> obj = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    if (Next('}'))
                        return obj;
                    do
                    {
                        SkipBlanks();
                        string name = ReadString();
                        Expect(':');
                        obj[name] = ReadValue();
                    }
                    while (Next(','));
                    Expect('}');
                    return obj;
                }
                if (c == '"')
                    return ReadString();
                if (Word("true"))
                    return true;
                if (Word("false"))
                    return false;
                if (Word("null"))
                    return null;
                int start = position;
                while (position < text.Length && "+-.0123456789eE".IndexOf(text[position]) >= 0)
                    position++;
                if (!double.TryParse(text.Substring(start, position - start), NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                    throw Error();
                return number;
            }

            private string ReadString()
            {
                Expect('"');
                StringBuilder sb = new StringBuilder();
                while (position < text.Length && text[position] != '"')
                {
                    char c = text[position++];
                    if (c == '\\' && position < text.Length)
                    {
                        char e = text[position++];
                        if (e == 'u' && position + 4 <= text.Length)
                        {
                            c = (char)Convert.ToInt32(text.Substring(position, 4), 16);
                            position += 4;
                        }
                        else
                            c = e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e == 'b' ? '\b' : e == 'f' ? '\f' : e;
                    }
                    sb.Append(c);
                }
                Expect('"');
                return sb.ToString();
            }

            private bool Word(string word)
            {
                if (string.CompareOrdinal(text, position, word, 0, word.Length) != 0)
                    return false;
                position += word.Length;
                return true;
            }

            private bool Next(char c)
            {
                SkipBlanks();
                if (position < text.Length && text[position] == c)
                {
                    position++;
                    return true;
                }
                return false;
            }

            private void Expect(char c)
            {
                if (!Next(c))
                    throw Error();
            }

            private void SkipBlanks()
            {
                while (position < text.Length && char.IsWhiteSpace(text[position]))
                    position++;
            }

            private FormatException Error()
            {
                return new FormatException(string.Format("Invalid responsive sizes text at position {0}: {1}", position, text));
            }
        }
    }
}
