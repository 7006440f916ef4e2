/*
 * Shows the detected UI components in a grid where the user ticks the ones to use and can edit
 * each one's layout name. The constructor fills the grid. The Next button or the Enter key runs
 * ExcecuteNext, which builds Result from the ticked rows and closes the dialog with OK. Escape
 * closes it with Cancel. In single-selection mode, exactly one row must be ticked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.Drawing;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutExtraction
{
	public partial class ComponentAbstractionSelection : Form
	{
		private ICollection<DetectedUIComponent> m_result;
		private readonly bool m_isSingleSelection;
		/// <summary>
		/// Null until ExcecuteNext runs; it then holds only the rows ticked in the Use column.
		/// </summary>
		public ICollection<DetectedUIComponent> Result => m_result;
		public ComponentAbstractionSelection(string title ,string stepName,Image icon, string helpText, bool isSingleSelection,ICollection<DetectedUIComponent> components)
		{
			InitializeComponent();
			lbl_stepName.Text = stepName;
			Text = title;
			picture_icon.Image = icon;
			lbl_stepHelpText.Text = helpText;
			m_isSingleSelection = isSingleSelection;
			InitializeGrid(components);
		}
		private void InitializeGrid(ICollection<DetectedUIComponent> components)
		{
			grid_components.Rows.Clear();
			foreach (var component in components)
			{
				grid_components.Rows.Add(new object[] {
					component.ControlName,
					component.Type,
					component.UseInLayout,
					component.InternalName
				});
			}
			if (m_isSingleSelection)
			{
				grid_components.Columns["col_internalName"].Visible = false;				
			}
		}

		private void btn_Next_Click(object sender, EventArgs e)
		{
			ExcecuteNext();
		}
		private void ExcecuteNext()
		{
			// Rebuilt on every attempt, so pressing Next again never adds the same rows twice.
			m_result = new Collection<DetectedUIComponent>();
			foreach (DataGridViewRow row in grid_components.Rows)
			{
				if (!(bool)row.Cells["col_useInLayout"].Value)						
				{
					continue;
				}
				m_result.Add(new DetectedUIComponent(
					(string)row.Cells["col_type"].Value,
					(string)row.Cells["col_controlName"].Value,
					(bool)row.Cells["col_useInLayout"].Value,
					(string)row.Cells["col_internalName"].Value
					));
			}
			if (m_isSingleSelection)
			{
				// Ticking no rows or two rows shows the same message and keeps the dialog open.
				if (m_result.Count == 1)
				{
					DialogResult = DialogResult.OK;
					Close();
					return;
				}
				MessageBox.Show("Select only one control");
				return;
			}
			DialogResult = DialogResult.OK;
			Close();
			return;
		}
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
				// Commits the cell still being edited so that Enter reads what was just typed or
				// ticked.
				grid_components.EndEdit();
				ExcecuteNext();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);

		}
	}
}
