/*
 * Shows detected UI components in a grid so the user can tick the ones to keep and, optionally,
 * name each one. The constructor fills the grid from the given collection. The Next button or the
 * Enter key rebuilds Result from the ticked rows and closes the dialog with OK, while Escape
 * closes it with Cancel. In single-selection mode the name column is hidden, and the dialog stays
 * open until exactly one row is ticked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.LayoutExtraction
{
    public partial class ComponentAbstractionSelection : Form
    {
        /// <summary>
        /// Null until Next or Enter runs, and rebuilt from scratch on each attempt, so it holds the
        /// last attempt's rows even when the dialog stays open.
        /// </summary>
        private ICollection<DetectedUIComponent> m_result;
        /// <summary>
        /// Set once by the constructor; it decides both whether the name column is hidden and
        /// whether Next demands exactly one ticked row.
        /// </summary>
        private readonly bool m_isSingleSelection;

        public ICollection<DetectedUIComponent> Result
        {
            get
            {
                return m_result;
            }
        }

        public ComponentAbstractionSelection(string title, string stepName, string icon, string helpText, bool isSingleSelection, ICollection<DetectedUIComponent> components)
        {
            InitializeComponent();
            lbl_stepName.Text = stepName;
            Text = title;
            picture_icon.Image = LanviRa.Utils.UI.Icons.IconResolver.GetIconImage(icon);
            lbl_stepHelpText.Text = helpText;
            m_isSingleSelection = isSingleSelection;
            InitializeGrid(components);
        }

        private void InitializeGrid(ICollection<DetectedUIComponent> components)
        {
            grid_components.Rows.Clear();
            foreach (DetectedUIComponent uiControl in components)
            {
                // Values go in the designer's column order: control name, type, use flag, internal
                // name.
                grid_components.Rows.Add(new object[] { uiControl.ControlName, uiControl.Type, uiControl.UseInLayout, uiControl.InternalName });
            }
            // The hidden column still holds its cells, so the internal name is read back at Next
            // even though the user cannot see or edit it.
            if (m_isSingleSelection)
            {
                grid_components.Columns["col_InternalName"].Visible = false;
            }
        }

        private void btn_Next_Click(object sender, EventArgs e)
        {
            ExcecuteNext();
        }

        private void ExcecuteNext()
        {
            m_result = new System.Collections.ObjectModel.Collection<DetectedUIComponent>();
            foreach(DataGridViewRow row in grid_components.Rows)
            {
                // Cells are looked up by the column Name values set in the designer.
                if ((bool)row.Cells["col_useInLayout"].Value)
                {
                    // The constructor takes type before control name, so the cells are read in
                    // that order; the use flag is always true at this point.
                    m_result.Add(new DetectedUIComponent((string)row.Cells["col_Type"].Value,
                                                         (string)row.Cells["col_ControlName"].Value,
                                                         (bool)row.Cells["col_useInLayout"].Value,
                                                         (string)row.Cells["col_InternalName"].Value
                        ));
                }
            }
            // Multi-selection accepts any count, including none, which gives an empty Result.
            if (!m_isSingleSelection)
            {
                DialogResult = DialogResult.OK;
                Close();
                return;
            }
            // Example: with two rows ticked, Count is 2, so the message shows and the form stays
            // open; with no rows ticked the same happens.
            if (m_result.Count == 1)
            {
                DialogResult = DialogResult.OK;
                Close();
                return;
            }

            MessageBox.Show("Select only one control");
        }

        /// <summary>
        /// Escape closes with Cancel, and Enter runs the same logic as the Next button; returning
        /// true marks the key as handled.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return true;
            }
            if (keyData == Keys.Return)
            {
                // Commits a checkbox that is still being edited, so its new value is seen when the
                // rows are read.
                grid_components.EndEdit();
                ExcecuteNext();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

    }

    /// <summary>
    /// Holds one grid row; objects of this type are passed in to fill the grid and handed back
    /// through Result.
    /// </summary>
    public class DetectedUIComponent
    {
        public DetectedUIComponent(string type, string controlName, bool useInLayout, string internalName)
        {
            Type = type;
            ControlName = controlName;
            UseInLayout = useInLayout;
            InternalName = internalName;
        }

        public string Type { get; set; }
        public string ControlName { get; set; }
        public bool UseInLayout {get;set;}
        public string InternalName { get; set; }

    }
}
