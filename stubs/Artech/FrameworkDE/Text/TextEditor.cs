// Stand-in for the host IDE SDK: the IDE's source text editor (a plain multi-line text box), set up for a part of an object type.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Artech.FrameworkDE.Text
{
    public class TextEditor : TextBox
    {
        public TextEditor()
        {
            Multiline = true;
            AcceptsReturn = true;
            AcceptsTab = true;
            ScrollBars = ScrollBars.Both;
            WordWrap = false;
            Font = new Font(FontFamily.GenericMonospace, 9f);
        }

        public Guid ObjectType { get; private set; }

        public Guid PartType { get; private set; }

        /// <summary>The text is edited as source of that part of that object type.</summary>
        public void SetConfiguration(Guid objectType, Guid partType)
        {
            ObjectType = objectType;
            PartType = partType;
        }
    }
}
