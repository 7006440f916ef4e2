/*
 * Builds indented group-and-assignment text by appending to the inherited Source buffer.
 * StartGroup writes an optional name line and then an opening brace, and raises the indentation.
 * The three Assign methods each write one field assignment per line. EndGroup lowers the
 * indentation and then writes the closing brace, so each StartGroup must be paired with an
 * EndGroup to return to the prior depth.
 */
using Artech.Udm.Framework;
using System.Linq;

namespace LanviRa.Utils.ObjectParts
{
    public class DataProviderSource : TextPart
    {
        public DataProviderSource() : base () { }
        public DataProviderSource(string initialContent) : base (initialContent) { }

        public void StartGroup()
        {
            Tabs();
            Source.Append(@"{");
            this.Indent();
            this.NewLine();
        }

        public void StartGroup(string groupName)
        {
            Tabs();
            Source.Append(groupName);
            this.NewLine();
            this.StartGroup();
        }

        public void AssignValue(string fieldName, string value)
        {
            Tabs();
            Source.Append(fieldName);
            Source.Append(" = ");
            Source.Append(value);
            this.NewLine();
        }

        public void AssignString(string fieldName, string value)
        {
            Tabs();
            Source.Append(fieldName);
            Source.Append(" = \"");
            Source.Append(value);
            Source.Append("\"");
            this.NewLine();
        }

        /// <summary>
        /// Same as AssignString except that a '!' comes before the opening quote, e.g. fieldName
        /// Caption and value OK give Caption = !"OK".
        /// </summary>
        public void AssignUntranslatableString(string fieldName, string value)
        {
            Tabs();
            Source.Append(fieldName);
            Source.Append(" = !\"");
            Source.Append(value);
            Source.Append("\"");
            this.NewLine();
        }

        public void EndGroup()
        {
            // Outdent runs before Tabs so that the closing brace sits at the depth of its opening
            // brace, not at the depth of the group's contents.
            Outdent();

            Tabs();
            Source.Append(@"}");
            this.NewLine();
        }
    }
}
