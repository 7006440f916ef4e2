// Stand-in for the host IDE SDK: a drop-down text editor for a property value: a text editor with OK and Close buttons.
using System.ComponentModel;
using System.Windows.Forms;
using Artech.Architecture.Language.Parser;

namespace Artech.FrameworkDE.Text
{
    public abstract class BaseTextEditorControl : UserControl
    {
        protected BaseTextEditorControl()
        {
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var close = new Button { Text = "Close" };
            var ok = new Button { Text = "OK" };
            close.Click += (s, e) => OnClose();
            ok.Click += (s, e) => { OnOK(); OnClose(); };
            buttons.Controls.Add(close);
            buttons.Controls.Add(ok);
            TextEditor = new TextEditor { Dock = DockStyle.Fill };
            Controls.Add(TextEditor);
            Controls.Add(buttons);
        }

        public TextEditor TextEditor { get; }

        public ITypeDescriptorContext Context { get; private set; }

        /// <summary>The settings key the editor keeps its layout under.</summary>
        public string SettingsKey { get; private set; }

        /// <summary>The text as edited.</summary>
        public string Value => TextEditor.Text;

        protected abstract ParserType ParserType { get; }

        /// <summary>Shows the value's text for editing.</summary>
        protected void Initialize(ITypeDescriptorContext context, object value, string settingsKey)
        {
            Context = context;
            SettingsKey = settingsKey;
            TextEditor.Text = value?.ToString() ?? string.Empty;
        }

        /// <summary>The text was accepted.</summary>
        protected virtual void OnOK() { }

        /// <summary>The editor closes.</summary>
        protected virtual void OnClose() { }
    }
}
