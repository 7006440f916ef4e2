/*
 * Modal form that edits a filter's semantic date set: a named default range set, an optional list
 * of manually defined ranges, and the name of one range used as the default. The grid is bound to
 * a private BindingList of copied ranges. While the override checkbox is off, that list mirrors
 * the chosen default set and the grid is read-only. While it is on, the user can add, delete and
 * reorder rows. The default-range combo is rebuilt from the grid's InternalName cells after every
 * cell change or list refresh. OK stores a newly built FilterSemanticDateSet in Value, and Cancel
 * sets Value to null.
 */
using Jalnora.SELDAZO.Common.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SELDAZO.Packages.Editors.UI
{
	public class FilterSemanticDateSetEditorControl : Form
	{
		readonly ITypeDescriptorContext context;
		/// <summary>
		/// Holds the named sets that fill the set combo and that are copied into the grid while
		/// override is off.
		/// </summary>
		readonly DefaultSemanticDateRangeSetCollection defaults;
		/// <summary>
		/// Holds copies made by CopyRange, so editing in the grid changes neither the ranges inside
		/// Value nor those in defaults.
		/// </summary>
		readonly BindingList<SemanticDateRange> m_manuallyDefinedRanges;

		/// <summary>
		/// Starts as the passed set, or a new one if none was passed. It is replaced on OK and set
		/// to null on Cancel.
		/// </summary>
		public FilterSemanticDateSet Value { get; set; }
		#region Constructors

		public FilterSemanticDateSetEditorControl(FilterSemanticDateSet filterSemanticDateSetEditor, ITypeDescriptorContext context, DefaultSemanticDateRangeSetCollection defaultSemanticDateRangeSetCollection)
		{
			// A null input becomes an empty set, so the reads of DefaultSetName and the other
			// members below have an object to work on.
			Value = filterSemanticDateSetEditor ?? new FilterSemanticDateSet();

			this.context = context;
			this.defaults = defaultSemanticDateRangeSetCollection;

			InitializeComponent();

			// The handlers are attached after InitializeComponent because the grid only exists
			// from that point.
			dgv_SetRanges.CellValueChanged += CellContentsChanged;
			dgv_SetRanges.SelectionChanged += CellSelectionChanged;

			// Initialise Data Source for manually defined ranges grid
			m_manuallyDefinedRanges = new BindingList<SemanticDateRange>();
			dgv_SetRanges.DataSource = m_manuallyDefinedRanges;

			// Initialize range set combo box
			UpdateRangeSetComboBoxValues();
			// The stored set name is selected only if the defaults contain it. Selecting it fires
			// cb_DefaultRangeSet_SelectedIndexChanged, which writes the name back into Value and
			// may mirror that set into the list.
			if (defaults.DefaultSets.Any(s => s.Name == Value.DefaultSetName))
				cb_DefaultRangeSet.SelectedItem = Value.DefaultSetName;

			// A null or empty manual list counts as no override.
			if ((Value.ManuallyDefinedRanges?.Count ?? 0) > 0)
			{
				// Set checkbox and enable/disable as required
				chbx_overrideDefault.Checked = true;

				// Initialize the manually defined ranges grid
				m_manuallyDefinedRanges.Clear();
				// The list is cleared first because the set selection above may already have
				// filled it from a default set.
				foreach (SemanticDateRange r in Value.ManuallyDefinedRanges)
				{
					m_manuallyDefinedRanges.Add(CopyRange(r));
				}
			}
			else
			{
				chbx_overrideDefault.Checked = false;
			}

			// Both calls are made here because CheckedChanged fires only when the checkbox value
			// actually changes.
			EnableDisableComponents();
			UpdateRangesIfNeeded();

			// Set the default selected range
			UpdateDefaultRangeCombo();
			// The stored default range is restored only if the rebuilt combo contains it;
			// otherwise the combo keeps no selection.
			if (Value.DefaultRangeName != null && cb_DefaultRange.Items.IndexOf(Value.DefaultRangeName) != -1)
				cb_DefaultRange.SelectedItem = Value.DefaultRangeName;
		}
		#endregion

		#region Event Handlers
		void CellContentsChanged(object sender, DataGridViewCellEventArgs e)
		{
			UpdateDefaultRangeCombo();
		}

		/// <summary>
		/// Rebuilds the combo as "(none)" followed by each row's InternalName. For example, rows
		/// "today" and "week" give ["(none)","today","week"], and a previous selection of "week" is
		/// reselected at index 2. If the previously selected name has been removed, the combo is
		/// left with no selection.
		/// </summary>
		void UpdateDefaultRangeCombo()
		{
			// Temp var to preserve selection over the range grid refresh.
			string selection = (string)cb_DefaultRange.SelectedItem;

			cb_DefaultRange.Items.Clear();
			cb_DefaultRange.Items.Add("(none)");

			foreach (DataGridViewRow row in dgv_SetRanges.Rows)
			{
				cb_DefaultRange.Items.Add(row.Cells["InternalName"].Value);
			}

			if (selection != null)
			{
				int index = cb_DefaultRange.Items.IndexOf(selection);
				if (index != -1)
					cb_DefaultRange.SelectedIndex = index;
			}
		}

		/// <summary>
		/// Lists the names of all default sets. If defaults or its DefaultSets is null, the combo
		/// is left empty.
		/// </summary>
		void UpdateRangeSetComboBoxValues()
		{
			cb_DefaultRangeSet.Items.Clear();

			if (defaults != null && defaults.DefaultSets != null)
			{
				foreach (DefaultSemanticDateRangeSet rangeSets in defaults.DefaultSets)
				{
					cb_DefaultRangeSet.Items.Add(rangeSets.Name);
				}
			}
		}

		/// <summary>
		/// The steps run in this order: set which controls are enabled, mirror the default set if
		/// override is now off, then recompute the up/down buttons for the new state.
		/// </summary>
		private void chbx_overrideDefault_CheckedChanged(object sender, EventArgs e)
		{
			EnableDisableComponents();
			UpdateRangesIfNeeded();
			UpdateUpDownButtons();
		}

		/// <summary>
		/// Override on disables the set combo and unlocks the grid and the add/delete buttons.
		/// Override off does the reverse. Either way, OK still reads the set combo's selection.
		/// </summary>
		void EnableDisableComponents()
		{
			if (chbx_overrideDefault.Checked)
			{
				cb_DefaultRangeSet.Enabled = false;
				dgv_SetRanges.Enabled = true;
				dgv_SetRanges.ReadOnly = false;
				btn_AddRange.Enabled = true;
				btn_DeleteRange.Enabled = true;
			}
			else
			{
				cb_DefaultRangeSet.Enabled = true;
				dgv_SetRanges.Enabled = false;
				dgv_SetRanges.ReadOnly = true;
				btn_AddRange.Enabled = false;
				btn_DeleteRange.Enabled = false;
			}

			UpdateDataGridViewColours();
		}

		/// <summary>
		/// While disabled, the grid is greyed and CurrentCell is cleared so that no selected cell
		/// stays highlighted.
		/// </summary>
		void UpdateDataGridViewColours()
		{
			// Set Range Grid appearance - default colours when enabled, grey when disabled.
			if (dgv_SetRanges.Enabled == false)
			{
				dgv_SetRanges.DefaultCellStyle.BackColor = SystemColors.Control;
				dgv_SetRanges.DefaultCellStyle.ForeColor = SystemColors.GrayText;
				dgv_SetRanges.ColumnHeadersDefaultCellStyle.BackColor = SystemColors.Control;
				dgv_SetRanges.ColumnHeadersDefaultCellStyle.ForeColor = SystemColors.GrayText;
				dgv_SetRanges.CurrentCell = null;
				dgv_SetRanges.EnableHeadersVisualStyles = false;
			}
			else
			{
				dgv_SetRanges.DefaultCellStyle.BackColor = SystemColors.Window;
				dgv_SetRanges.DefaultCellStyle.ForeColor = SystemColors.ControlText;
				dgv_SetRanges.ColumnHeadersDefaultCellStyle.BackColor = SystemColors.Window;
				dgv_SetRanges.ColumnHeadersDefaultCellStyle.ForeColor = SystemColors.ControlText;
				dgv_SetRanges.EnableHeadersVisualStyles = true;
			}
		}

		/// <summary>
		/// Runs only while override is off. The list is replaced with copies of the set named in
		/// Value.DefaultSetName. If no set has that name, the rows stay as they are, but the
		/// default-range combo is still rebuilt.
		/// </summary>
		void UpdateRangesIfNeeded()
		{
			if (!chbx_overrideDefault.Checked)
			{
				// Update range list view with current default set.
				DefaultSemanticDateRangeSet set = defaults.DefaultSets.FirstOrDefault(s => s.Name == Value.DefaultSetName);
				if (set != null)
				{
					m_manuallyDefinedRanges.Clear();

					foreach (SemanticDateRange r in set.Ranges)
					{
						m_manuallyDefinedRanges.Add(CopyRange(r));
					}
				}

				UpdateDefaultRangeCombo();
			}
		}

		/// <summary>
		/// Creates a new object carrying the four expression fields, so the source range is not
		/// modified by edits.
		/// </summary>
		private static SemanticDateRange CopyRange(SemanticDateRange r)
		{
			return new SemanticDateRange(r.InternalName, r.DescriptionExpression, r.RangeFromExpression, r.RangeToExpression);
		}

		/// <summary>
		/// The choice is written to Value first because UpdateRangesIfNeeded looks the set up by
		/// Value.DefaultSetName.
		/// </summary>
		private void cb_DefaultRangeSet_SelectedIndexChanged(object sender, EventArgs e)
		{
			Value.DefaultSetName = (string)cb_DefaultRangeSet.SelectedItem;
			UpdateRangesIfNeeded();
		}

		private void btn_AddRange_Click(object sender, EventArgs e)
		{
			AddRange();
		}

		/// <summary>
		/// Adds a blank row, makes its first cell current and opens it for editing. Passing false
		/// to BeginEdit leaves the text unselected.
		/// </summary>
		void AddRange()
		{
			// Add empty range to bound data
			m_manuallyDefinedRanges?.Add(new SemanticDateRange("", "", "", ""));

			// Commence editing of new entry
			dgv_SetRanges.CurrentCell = dgv_SetRanges[0, dgv_SetRanges.RowCount - 1];
			dgv_SetRanges.BeginEdit(false);
		}

		private void btn_DeleteRange_Click(object sender, EventArgs e)
		{
			// Remove currently selected range
			if (m_manuallyDefinedRanges != null && dgv_SetRanges.SelectedCells.Count > 0)
				m_manuallyDefinedRanges.Remove((SemanticDateRange)dgv_SetRanges.SelectedCells[0].OwningRow.DataBoundItem);
		}

		/// <summary>
		/// "(none)" is saved as an empty string, and no selection is saved as null. With override
		/// off, an empty range list is stored, which the constructor reads next time as "not
		/// overriding". The set name comes from the combo even while the combo is disabled.
		/// </summary>
		private void btn_OK_Click(object sender, EventArgs e)
		{
			string rangeName = (string)cb_DefaultRange.SelectedItem;
			if (rangeName == "(none)")
				rangeName = string.Empty;

			if (chbx_overrideDefault.Checked)
			{
				Value = new FilterSemanticDateSet((string)cb_DefaultRangeSet.SelectedItem, m_manuallyDefinedRanges.ToList(), rangeName);
			}
			else
			{
				Value = new FilterSemanticDateSet((string)cb_DefaultRangeSet.SelectedItem, new List<SemanticDateRange>(), rangeName);
			}

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btn_Cancel_Click(object sender, EventArgs e)
		{
			// EditValue reads Value only after OK, so a null here does not reach the property.
			Value = null;
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void CellSelectionChanged(object sender, EventArgs e)
		{
			UpdateUpDownButtons();
		}

		/// <summary>
		/// Both buttons are hidden first and then shown only when override is on and exactly one
		/// cell is selected. With three rows, row 0 shows only Down, row 1 shows both, and row 2
		/// shows only Up.
		/// </summary>
		private void UpdateUpDownButtons()
		{
			btn_Up.Visible = false;
			btn_Down.Visible = false;

			// Only enable manually changing the list if the range set is enable for changing.
			if (chbx_overrideDefault.Checked)
			{
				if (dgv_SetRanges.SelectedCells.Count == 1)
				{
					int index = dgv_SetRanges.SelectedCells[0].RowIndex;
					BindingList<SemanticDateRange> ranges = (BindingList<SemanticDateRange>)dgv_SetRanges.DataSource;

					if (index > 0)
						btn_Up.Visible = true;

					if (index < ranges.Count - 1)
						btn_Down.Visible = true;
				}
			}
		}

		/// <summary>
		/// The range is moved by removing it and reinserting it one place higher; for example, row
		/// 2 becomes row 1. CurrentCell then moves to the same column so that the moved row stays
		/// selected.
		/// </summary>
		private void btn_Up_Click(object sender, EventArgs e)
		{
			if (chbx_overrideDefault.Checked)
			{
				BindingList<SemanticDateRange> ranges = (BindingList<SemanticDateRange>)dgv_SetRanges.DataSource;
				int index = dgv_SetRanges.SelectedCells[0].RowIndex;
				int column = dgv_SetRanges.SelectedCells[0].ColumnIndex;

				if (index > 0)
				{
					SemanticDateRange range = ranges[index];
					ranges.Remove(range);
					ranges.Insert(index - 1, range);

					dgv_SetRanges.CurrentCell = dgv_SetRanges[column, index - 1];
				}
			}
		}

		/// <summary>
		/// Mirrors btn_Up_Click: the range is reinserted one place lower, and the selection follows
		/// it.
		/// </summary>
		private void btn_Down_Click(object sender, EventArgs e)
		{
			if (chbx_overrideDefault.Checked)
			{
				BindingList<SemanticDateRange> ranges = (BindingList<SemanticDateRange>)dgv_SetRanges.DataSource;
				int index = dgv_SetRanges.SelectedCells[0].RowIndex;
				int column = dgv_SetRanges.SelectedCells[0].ColumnIndex;

				if (index < ranges.Count - 1)
				{
					SemanticDateRange range = ranges[index];
					ranges.Remove(range);
					ranges.Insert(index + 1, range);

					dgv_SetRanges.CurrentCell = dgv_SetRanges[column, index + 1];
				}
			}
		}
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// This container, created by the designer, is disposed in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.DataGridView dgv_SetRanges;
		private System.Windows.Forms.DataGridViewTextBoxColumn InternalName;
		private System.Windows.Forms.DataGridViewTextBoxColumn DescriptionExpression;
		private System.Windows.Forms.DataGridViewTextBoxColumn FromExpression;
		private System.Windows.Forms.DataGridViewTextBoxColumn ToExpression;
		private System.Windows.Forms.Button btn_DeleteRange;
		private System.Windows.Forms.Button btn_AddRange;
		private System.Windows.Forms.CheckBox chbx_overrideDefault;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cb_DefaultRangeSet;
		private System.Windows.Forms.Button btn_OK;
		private System.Windows.Forms.Button btn_Cancel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cb_DefaultRange;
		private System.Windows.Forms.Button btn_Down;
		private System.Windows.Forms.Button btn_Up;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The layout and texts come from resources. The grid columns bind to the SemanticDateRange
		/// properties; FromExpression and ToExpression map to RangeFromExpression and
		/// RangeToExpression. User row adding and deleting in the grid is off, so only the buttons
		/// change the list. Enter triggers OK and Escape triggers Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterSemanticDateSetEditorControl));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btn_Down = new System.Windows.Forms.Button();
			this.btn_Up = new System.Windows.Forms.Button();
			this.dgv_SetRanges = new System.Windows.Forms.DataGridView();
			this.InternalName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.DescriptionExpression = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.FromExpression = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ToExpression = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.btn_DeleteRange = new System.Windows.Forms.Button();
			this.btn_AddRange = new System.Windows.Forms.Button();
			this.chbx_overrideDefault = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cb_DefaultRangeSet = new System.Windows.Forms.ComboBox();
			this.btn_OK = new System.Windows.Forms.Button();
			this.btn_Cancel = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.cb_DefaultRange = new System.Windows.Forms.ComboBox();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgv_SetRanges)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.btn_Down);
			this.groupBox1.Controls.Add(this.btn_Up);
			this.groupBox1.Controls.Add(this.dgv_SetRanges);
			this.groupBox1.Controls.Add(this.btn_DeleteRange);
			this.groupBox1.Controls.Add(this.btn_AddRange);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// btn_Down
			// 
			resources.ApplyResources(this.btn_Down, "btn_Down");
			this.btn_Down.Name = "btn_Down";
			this.btn_Down.UseVisualStyleBackColor = true;
			this.btn_Down.Click += new System.EventHandler(this.btn_Down_Click);
			// 
			// btn_Up
			// 
			resources.ApplyResources(this.btn_Up, "btn_Up");
			this.btn_Up.Name = "btn_Up";
			this.btn_Up.UseVisualStyleBackColor = true;
			this.btn_Up.Click += new System.EventHandler(this.btn_Up_Click);
			// 
			// dgv_SetRanges
			// 
			resources.ApplyResources(this.dgv_SetRanges, "dgv_SetRanges");
			this.dgv_SetRanges.AllowUserToAddRows = false;
			this.dgv_SetRanges.AllowUserToDeleteRows = false;
			this.dgv_SetRanges.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dgv_SetRanges.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.dgv_SetRanges.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgv_SetRanges.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.InternalName,
			this.DescriptionExpression,
			this.FromExpression,
			this.ToExpression});
			this.dgv_SetRanges.Name = "dgv_SetRanges";
			this.dgv_SetRanges.RowHeadersVisible = false;
			this.dgv_SetRanges.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
			// 
			// InternalName
			// 
			this.InternalName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.InternalName.DataPropertyName = "InternalName";
			resources.ApplyResources(this.InternalName, "InternalName");
			this.InternalName.Name = "InternalName";
			this.InternalName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// DescriptionExpression
			// 
			this.DescriptionExpression.DataPropertyName = "DescriptionExpression";
			resources.ApplyResources(this.DescriptionExpression, "DescriptionExpression");
			this.DescriptionExpression.Name = "DescriptionExpression";
			this.DescriptionExpression.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// FromExpression
			// 
			this.FromExpression.DataPropertyName = "RangeFromExpression";
			resources.ApplyResources(this.FromExpression, "FromExpression");
			this.FromExpression.Name = "FromExpression";
			this.FromExpression.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// ToExpression
			// 
			this.ToExpression.DataPropertyName = "RangeToExpression";
			resources.ApplyResources(this.ToExpression, "ToExpression");
			this.ToExpression.Name = "ToExpression";
			this.ToExpression.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// btn_DeleteRange
			// 
			resources.ApplyResources(this.btn_DeleteRange, "btn_DeleteRange");
			this.btn_DeleteRange.Name = "btn_DeleteRange";
			this.btn_DeleteRange.UseVisualStyleBackColor = true;
			this.btn_DeleteRange.Click += new System.EventHandler(this.btn_DeleteRange_Click);
			// 
			// btn_AddRange
			// 
			resources.ApplyResources(this.btn_AddRange, "btn_AddRange");
			this.btn_AddRange.Name = "btn_AddRange";
			this.btn_AddRange.UseVisualStyleBackColor = true;
			this.btn_AddRange.Click += new System.EventHandler(this.btn_AddRange_Click);
			// 
			// chbx_overrideDefault
			// 
			resources.ApplyResources(this.chbx_overrideDefault, "chbx_overrideDefault");
			this.chbx_overrideDefault.Name = "chbx_overrideDefault";
			this.chbx_overrideDefault.UseVisualStyleBackColor = true;
			this.chbx_overrideDefault.CheckedChanged += new System.EventHandler(this.chbx_overrideDefault_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cb_DefaultRangeSet
			// 
			resources.ApplyResources(this.cb_DefaultRangeSet, "cb_DefaultRangeSet");
			this.cb_DefaultRangeSet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_DefaultRangeSet.FormattingEnabled = true;
			this.cb_DefaultRangeSet.Name = "cb_DefaultRangeSet";
			this.cb_DefaultRangeSet.SelectedIndexChanged += new System.EventHandler(this.cb_DefaultRangeSet_SelectedIndexChanged);
			// 
			// btn_OK
			// 
			resources.ApplyResources(this.btn_OK, "btn_OK");
			this.btn_OK.Name = "btn_OK";
			this.btn_OK.UseVisualStyleBackColor = true;
			this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
			// 
			// btn_Cancel
			// 
			resources.ApplyResources(this.btn_Cancel, "btn_Cancel");
			this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btn_Cancel.Name = "btn_Cancel";
			this.btn_Cancel.UseVisualStyleBackColor = true;
			this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cb_DefaultRange
			// 
			resources.ApplyResources(this.cb_DefaultRange, "cb_DefaultRange");
			this.cb_DefaultRange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_DefaultRange.FormattingEnabled = true;
			this.cb_DefaultRange.Name = "cb_DefaultRange";
			// 
			// FilterSemanticDateSetEditorControl
			// 
			this.AcceptButton = this.btn_OK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btn_Cancel;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cb_DefaultRange);
			this.Controls.Add(this.btn_OK);
			this.Controls.Add(this.btn_Cancel);
			this.Controls.Add(this.chbx_overrideDefault);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cb_DefaultRangeSet);
			this.Controls.Add(this.groupBox1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FilterSemanticDateSetEditorControl";
			this.ShowIcon = false;
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgv_SetRanges)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
