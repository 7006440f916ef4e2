// A step of a wizard's step bar (004's Wizard adds one per page and moves to the page of the step clicked): the step's
// number in a box, then the step's text, each with its own colors and font.
using System.Drawing;
using System.Windows.Forms;

namespace LanviRa.Utils.UI.Controls
{
	public class WizardStepControl : Control
	{
		string m_stepNo;

		public string StepNo { get => m_stepNo; set { m_stepNo = value; Invalidate(); } }
		public Color StepNoBackColor { get; set; } = Color.Gray;
		public Color StepNoForeColor { get; set; } = Color.White;
		public Font StepNoFont { get; set; } = SystemFonts.DefaultFont;
		public Color StepTextBackColor { get; set; } = Color.White;
		public Color StepTextForeColor { get; set; } = Color.DarkGray;
		public Font StepTextFont { get; set; } = SystemFonts.DefaultFont;
		public int StepTextPaddingLeft { get; set; }

		public WizardStepControl()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			var box = new Rectangle(0, 0, Height, Height);
			var text = new Rectangle(box.Right + StepTextPaddingLeft, 0, Width - box.Right - StepTextPaddingLeft, Height);
			using (var back = new SolidBrush(StepTextBackColor))
				e.Graphics.FillRectangle(back, 0, 0, Width, Height);
			using (var back = new SolidBrush(StepNoBackColor))
				e.Graphics.FillRectangle(back, box);
			TextRenderer.DrawText(e.Graphics, StepNo, StepNoFont, box, StepNoForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			TextRenderer.DrawText(e.Graphics, Text, StepTextFont, text, StepTextForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
		}
	}
}
