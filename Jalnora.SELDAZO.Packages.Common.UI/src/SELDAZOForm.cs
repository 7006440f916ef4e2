/*
 * Form base that remembers its size and position per Id: ShowDialog restores the saved settings,
 * shows the form modally, then saves them after it closes.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
	public class SELDAZOForm : Form
	{
		public readonly string Id;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SELDAZOForm()
		{
			InitializeComponent();
			this.Id = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SELDAZOForm(string id)
		{
			InitializeComponent();
			this.Id = id;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		new public DialogResult ShowDialog()
		{
			FormSizeAndPositionSettings s = new FormSizeAndPositionSettings(this.Id);
			s.Restore(this);
			DialogResult result = base.ShowDialog();
			s.Save(this);
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void InitializeComponent()
		{
			this.SuspendLayout();
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(284, 261);
			base.Name = "SELDAZOForm";
			this.ResumeLayout(false);
		}
	}
}
