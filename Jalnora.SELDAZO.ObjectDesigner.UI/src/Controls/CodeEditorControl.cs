/*
 * Hosts a text editor as a drop-down property editor for a Code value. The constructor sets up the
 * base editor and configures it for web panel events at a fixed 300 by 400 size. OK marks the
 * result as accepted, and closing asks the editor service to close the drop-down.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Artech.Architecture.Language.Parser;
using Artech.FrameworkDE.Text;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Controls
{
    public class CodeEditorControl : BaseTextEditorControl
    {
        private readonly IWindowsFormsEditorService _Service;
        /// <summary>
        /// False from construction until OnOK runs; Accept exposes it so the caller can tell an OK
        /// from any other close.
        /// </summary>
        private bool _Accept;

        public CodeEditorControl(ITypeDescriptorContext context, IWindowsFormsEditorService service, Code value)
        {
            this._Service = service;
            this._Accept = false;
            Initialize(context, value, "DropDownCodeEditor");

            this.TextEditor.SuspendLayout();
            this.TextEditor.SetConfiguration(ObjClass.WebPanel, PartType.Events);
            this.TextEditor.ResumeLayout(false);
            this.Size = new Size(300, 400);
        }

        protected override void OnOK()
        {
            base.OnOK();
            _Accept = true;
        }

        protected override void OnClose()
        {
            base.OnClose();
            _Service.CloseDropDown();
        }

        public bool Accept { get { return _Accept; } }

        protected override ParserType ParserType { get { return ParserType.WwkPatternInstance; } }
    }
}
