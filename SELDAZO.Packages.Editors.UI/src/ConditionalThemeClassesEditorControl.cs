/*
 * Runs a modal dialog for editing an ordered list of condition and theme class pairs in a grid.
 * The constructor copies the incoming entries into a binding list that the grid edits directly,
 * and fills the class combo box with the entries' own class names plus the predefined ones. The
 * add, delete, up and down handlers change that list in place. OK rejects any empty condition,
 * then publishes a new ConditionalThemeClasses in Value. Cancel sets Value to null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Types;

namespace SELDAZO.Packages.Editors.UI
{
	public class ConditionalThemeClassesEditorControl : Form
	{
		public ConditionalThemeClassesEditorControl(ConditionalThemeClasses conditionalClasses, ITypeDescriptorContext context, string[] predefinedClasses)
		{
			InitializeComponent();
			// If the window closes without OK or Cancel, Value keeps this input.
			Value = conditionalClasses;

			IEnumerable<string> predefinedClassesFinal;
			if (conditionalClasses == null)
			{
				m_conditionalClasses = new BindingList<ConditionalThemeClass>();
				predefinedClassesFinal = predefinedClasses;
			}
			else
			{
				// The list is copied, so adding, removing and reordering rows leaves the input
				// collection unchanged until OK builds a new one.
				var conditionalClassesList = new List<ConditionalThemeClass>(conditionalClasses.ConditionalClasses);
				m_conditionalClasses = new BindingList<ConditionalThemeClass>(conditionalClassesList);
				// Puts names in use first so each cell's current value is among the combo box
				// items. For example, entries using "warn" and "x" with predefined {"x","y"} give
				// {"warn","x","y"}.
				predefinedClassesFinal = conditionalClasses.ConditionalClasses.Select(c => c.ClassName).Where(cn => !predefinedClasses.Contains(cn)).Concat(predefinedClasses);
			}
			dgv_ConditionalClasses.DataSource = m_conditionalClasses;
			(dgv_ConditionalClasses.Columns[1] as DataGridViewComboBoxColumn).DataSource = new List<string>(predefinedClassesFinal);
		}

		private void btn_AddCondition_Click(object sender, EventArgs e)
		{
			if (m_conditionalClasses != null)
			{
				m_conditionalClasses.Add(new ConditionalThemeClass("", ""));
				// Column 0 is the condition text column, so a new row opens straight into editing
				// its condition.
				dgv_ConditionalClasses.CurrentCell = dgv_ConditionalClasses[0, dgv_ConditionalClasses.RowCount - 1];
				dgv_ConditionalClasses.BeginEdit(false);
			}
		}

		private void btn_DeleteCondition_Click(object sender, EventArgs e)
		{
			if (m_conditionalClasses != null)
			{
				if (dgv_ConditionalClasses.SelectedCells.Count > 0)
				{
					// Only the row of the first selected cell is removed, even when cells in
					// several rows are selected.
					m_conditionalClasses.Remove((ConditionalThemeClass)dgv_ConditionalClasses.SelectedCells[0].OwningRow.DataBoundItem);
				}
			}
		}

		private void btn_Up_Click(object sender, EventArgs e)
		{
			var conditionalThemesBindingList = (BindingList<ConditionalThemeClass>)dgv_ConditionalClasses.DataSource;
			if (dgv_ConditionalClasses.SelectedCells.Count == 0)
			{
				return;
			}
			// Rows follow list order, so the row index is also the list position.
			int pos = dgv_ConditionalClasses.SelectedCells[0].RowIndex;
			int cellColumnIndex = dgv_ConditionalClasses.SelectedCells[0].ColumnIndex;
			if (pos > 0)
			{
				// For example, pos 2 is removed and reinserted at 1, and the current cell follows
				// it in the same column.
				var selectedItem = conditionalThemesBindingList[pos];
				conditionalThemesBindingList.Remove(selectedItem);
				conditionalThemesBindingList.Insert(pos - 1, selectedItem);
				dgv_ConditionalClasses.CurrentCell = dgv_ConditionalClasses[cellColumnIndex, pos - 1];
			}
		}

		private void btn_Down_Click(object sender, EventArgs e)
		{
			var conditionalThemesBindingList = (BindingList<ConditionalThemeClass>)dgv_ConditionalClasses.DataSource;
			if (dgv_ConditionalClasses.SelectedCells.Count == 0)
			{
				return;
			}
			int pos = dgv_ConditionalClasses.SelectedCells[0].RowIndex;
			int cellColumnIndex = dgv_ConditionalClasses.SelectedCells[0].ColumnIndex;
			// Keeps the last row from moving past the end of the list.
			if (pos < conditionalThemesBindingList.Count - 1)
			{
				var selectedItem = conditionalThemesBindingList[pos];
				conditionalThemesBindingList.Remove(selectedItem);
				conditionalThemesBindingList.Insert(pos + 1, selectedItem);
				dgv_ConditionalClasses.CurrentCell = dgv_ConditionalClasses[cellColumnIndex, pos + 1];
			}
		}

		private void btn_Cancel_Click(object sender, EventArgs e)
		{
			Value = null;
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void btn_OK_Click(object sender, EventArgs e)
		{
			// Only the condition is required. A blank class name is accepted, and so is an empty
			// list.
			if (!m_conditionalClasses.All(c => !string.IsNullOrEmpty(c.Condition)))
			{
				MessageBox.Show("Conditions cannot be empty", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			Value = new ConditionalThemeClasses(m_conditionalClasses.ToList());
			DialogResult = DialogResult.OK;
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ConditionalThemeClassesEditorControl));
			btn_OK = new Button();
			btn_Cancel = new Button();
			dgv_ConditionalClasses = new DataGridView();
			Condition = new DataGridViewTextBoxColumn();
			Class = new DataGridViewComboBoxColumn();
			btn_Down = new Button();
			btn_Up = new Button();
			btn_DeleteCondition = new Button();
			btn_AddCondition = new Button();
			((ISupportInitialize)(dgv_ConditionalClasses)).BeginInit();
			SuspendLayout();
			// 
			// btn_OK
			// 
			resources.ApplyResources(btn_OK, "btn_OK");
			btn_OK.Name = "btn_OK";
			btn_OK.UseVisualStyleBackColor = true;
			btn_OK.Click += new EventHandler(btn_OK_Click);
			// 
			// btn_Cancel
			// 
			resources.ApplyResources(btn_Cancel, "btn_Cancel");
			btn_Cancel.DialogResult = DialogResult.Cancel;
			btn_Cancel.Name = "btn_Cancel";
			btn_Cancel.UseVisualStyleBackColor = true;
			btn_Cancel.Click += new EventHandler(btn_Cancel_Click);
			// 
			// dgv_ConditionalClasses
			// 
			resources.ApplyResources(dgv_ConditionalClasses, "dgv_ConditionalClasses");
			dgv_ConditionalClasses.AllowUserToAddRows = false;
			dgv_ConditionalClasses.AllowUserToDeleteRows = false;
			dgv_ConditionalClasses.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			dgv_ConditionalClasses.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dgv_ConditionalClasses.Columns.AddRange(new DataGridViewColumn[] {
			Condition,
			Class});
			dgv_ConditionalClasses.Name = "dgv_ConditionalClasses";
			dgv_ConditionalClasses.RowHeadersVisible = false;
			// 
			// Condition
			// 
			Condition.DataPropertyName = "Condition";
			resources.ApplyResources(Condition, "Condition");
			Condition.Name = "Condition";
			// 
			// Class
			// 
			Class.DataPropertyName = "ClassName";
			Class.FillWeight = 25F;
			resources.ApplyResources(Class, "Class");
			Class.Name = "Class";
			Class.Resizable = DataGridViewTriState.True;
			// 
			// btn_Down
			// 
			resources.ApplyResources(btn_Down, "btn_Down");
			btn_Down.Name = "btn_Down";
			btn_Down.UseVisualStyleBackColor = true;
			btn_Down.Click += new EventHandler(btn_Down_Click);
			// 
			// btn_Up
			// 
			resources.ApplyResources(btn_Up, "btn_Up");
			btn_Up.Name = "btn_Up";
			btn_Up.UseVisualStyleBackColor = true;
			btn_Up.Click += new EventHandler(btn_Up_Click);
			// 
			// btn_DeleteCondition
			// 
			resources.ApplyResources(btn_DeleteCondition, "btn_DeleteCondition");
			btn_DeleteCondition.Name = "btn_DeleteCondition";
			btn_DeleteCondition.UseVisualStyleBackColor = true;
			btn_DeleteCondition.Click += new EventHandler(btn_DeleteCondition_Click);
			// 
			// btn_AddCondition
			// 
			resources.ApplyResources(btn_AddCondition, "btn_AddCondition");
			btn_AddCondition.Name = "btn_AddCondition";
			btn_AddCondition.UseVisualStyleBackColor = true;
			btn_AddCondition.Click += new EventHandler(btn_AddCondition_Click);
			// 
			// ConditionalThemeClassesEditorControl
			// 
			AcceptButton = btn_OK;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btn_Cancel;
			Controls.Add(btn_Down);
			Controls.Add(btn_Up);
			Controls.Add(btn_DeleteCondition);
			Controls.Add(btn_AddCondition);
			Controls.Add(dgv_ConditionalClasses);
			Controls.Add(btn_Cancel);
			Controls.Add(btn_OK);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ConditionalThemeClassesEditorControl";
			ShowIcon = false;
			((ISupportInitialize)(dgv_ConditionalClasses)).EndInit();
			ResumeLayout(false);
		}

		public ConditionalThemeClasses Value { get; set; }
		private readonly BindingList<ConditionalThemeClass> m_conditionalClasses;

		private IContainer components = null;
		private Button btn_OK;
		private Button btn_Cancel;
		private DataGridView dgv_ConditionalClasses;
		private Button btn_Down;
		private Button btn_Up;
		private Button btn_DeleteCondition;
		private Button btn_AddCondition;
		private DataGridViewComboBoxColumn Class;
		private DataGridViewTextBoxColumn Condition;
	}
}
