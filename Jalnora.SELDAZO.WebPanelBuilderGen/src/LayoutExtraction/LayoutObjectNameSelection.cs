// Its caller is LayoutExtractionWizard.GetLayoutObjectName. It follows the SD panel generator's form (014), for web panel layouts.
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutExtraction
{
    public partial class LayoutObjectNameSelection : Form
    {
        /// <summary>
        /// Set only when the name is accepted, so it stays null if the dialog is closed any other
        /// way.
        /// </summary>
        private string m_ObjectName;

        public string ObjectName { get { return m_ObjectName; } }

        public LayoutObjectNameSelection()
        {
            InitializeComponent();
            picture_icon.Image = LanviRa.Utils.UI.Icons.IconResolver.GetIconImage("WebDynamicLayout");
        }

        private void btn_Next_Click(object sender, EventArgs e)
        {
            ExcecuteNext();
        }

        /// <summary>
        /// Stores the entered name and closes the dialog
        /// </summary>
        private void ExcecuteNext()
        {
            // The text is taken as typed, so an empty or blank name is still returned with OK.
            m_ObjectName = txt_Name.Text;

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Excecutes the action for each key pressed
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // If Escape is pressed, it simulates an associated Cancel button click event handler.
            if (keyData == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                // Returning true marks the key as handled, so no control on the form gets it as
                // well.
                return true;
            }

            //If Enter is pressed, the form accepts the entered name
            else if (keyData == Keys.Return)
            {
                ExcecuteNext();
                return true;
            }

            // Any other key keeps the default handling.
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
