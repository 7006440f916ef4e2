// Stand-in for the host IDE SDK: the dialog that edits a control's fixed values, one "value=description" per line, OK / Cancel.
using System;
using System.Linq;
using System.Windows.Forms;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;

namespace Artech.Packages.Genexus.UI.TypeEditors
{
    public class CT_GXTXVAL_EditorControl : Form
    {
        private readonly TextBox m_text = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both };

        public CT_GXTXVAL_EditorControl()
        {
            Text = "Values";
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.Add(m_text);
            Controls.Add(ok);
            Controls.Add(cancel);
            CancelButton = cancel;
        }

        /// <summary>The object (attribute, variable …) whose values are edited.</summary>
        public ITypedObject TypedObject { get; set; }

        public CT_GXTXVAL_type TXVALValues
        {
            get
            {
                var values = new CT_GXTXVAL_type();
                foreach (string line in m_text.Lines.Where(l => l.Trim().Length > 0))
                {
                    int eq = line.IndexOf('=');
                    values.Add(eq < 0 ? line.Trim() : line.Substring(0, eq).Trim(), eq < 0 ? line.Trim() : line.Substring(eq + 1).Trim());
                }
                return values;
            }
            set => m_text.Lines = value == null ? new string[0] : value.Data.Select(p => p.Key + "=" + p.Value).ToArray();
        }
    }
}
