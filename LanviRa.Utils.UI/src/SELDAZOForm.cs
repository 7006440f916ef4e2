/*
 * Form keyed by Id that restores its saved size and position before ShowDialog and saves them
 * again once the dialog closes.
 */
using System.Drawing;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;

namespace LanviRa.Utils.UI
{
	public class SELDAZOForm : Form
    {
        public readonly string Id;
        private SELDAZOForm()
            : this(null)
        {
        }
        public SELDAZOForm(string id)
        {
            Id = id;
        }
        /// <summary>
        /// Declared with new, so the restore and save steps run only when ShowDialog is called
        /// through a SELDAZOForm reference.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            RestorePositionBeforeOpen();
            DialogResult result = base.ShowDialog();
            SavePositionAfterSave();
            return result;
        }
        public void SavePositionAfterSave()
        {
            new FormSizeAndPositionSettings(Id).Save(this);
        }
        public void RestorePositionBeforeOpen()
        {
            new FormSizeAndPositionSettings(Id).Restore(this);
        }
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SELDAZOForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Name = "SELDAZOForm";
            this.ResumeLayout(false);
        }
    }
}
