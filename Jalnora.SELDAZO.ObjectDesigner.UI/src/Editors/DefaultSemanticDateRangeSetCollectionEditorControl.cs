/*
 * Edits a collection of named range sets, each holding an ordered list of ranges, by changing the
 * passed-in collection in place. m_selectedSet names the set being shown;
 * UpdateRangesForSelectedSet moves the combo to that name and binds the grid to the set's Ranges
 * through a fresh BindingList. Picking a set, creating one through the sentinel entry and removing
 * one each change m_selectedSet, rebuild the combo items when the names changed, and then call
 * UpdateRangesForSelectedSet. The range buttons add, delete and reorder items in the bound list.
 * OK and Cancel only set DialogResult, because every edit has already been written to Value.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Editors
{
    /// <summary>
    /// Dialog for a collection of named range sets. The combo lists every set name followed by
    /// NEW_ITEM_TEXT, and the grid shows the ranges of the selected set.
    /// </summary>
    public class DefaultSemanticDateRangeSetCollectionEditorControl : Form
    {
        /// <summary>
        /// Sentinel entry kept last in the combo. Picking it opens the new-set dialog instead of
        /// selecting a set, so a set with exactly this name could not be told apart from it.
        /// </summary>
        const string NEW_ITEM_TEXT = "New Range...";
        private readonly ITypeDescriptorContext m_context;
        /// <summary>
        /// Name of the set bound to the grid; null when there are no sets or the sentinel was
        /// chosen with none selected before.
        /// </summary>
        private string m_selectedSet;
        /// <summary>
        /// View over the selected set's Ranges; null until a set has been bound, which AddRange and
        /// the delete handler check before using it.
        /// </summary>
        private BindingList<SemanticDateRange> m_bindingList;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.DataGridView dgv_SetRanges;
        private System.Windows.Forms.ComboBox cb_DefaultRangeSet;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridViewTextBoxColumn ToExpression;
        private System.Windows.Forms.DataGridViewTextBoxColumn FromExpression;
        private System.Windows.Forms.DataGridViewTextBoxColumn DescriptionExpression;
        private System.Windows.Forms.DataGridViewTextBoxColumn InternalName;
        private System.Windows.Forms.Button btn_AddRange;
        private System.Windows.Forms.Button btn_DeleteRange;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btn_RemoveSet;
        private System.Windows.Forms.Button btn_Down;
        private System.Windows.Forms.Button btn_Up;

        public DefaultSemanticDateRangeSetCollectionEditorControl(DefaultSemanticDateRangeSetCollection value, ITypeDescriptorContext context)
        {            
            // A null input becomes an empty collection, so Value is never null and OK always
            // returns a collection.
            this.Value = value ?? new DefaultSemanticDateRangeSetCollection();
            this.m_context = context;
            // The first set is selected at start. With no sets this is null and the grid stays
            // unbound.
            m_selectedSet = this.Value.DefaultSets.Count>0 ? m_selectedSet = this.Value.DefaultSets.First().Name : null;
            // Controls exist only after InitializeComponent, so the combo and grid calls must come
            // after it.
            InitializeComponent();
            // The combo must be filled before UpdateRangesForSelectedSet, which selects the set by
            // its index in the combo items.
            UpdateComboBoxValues();
            UpdateRangesForSelectedSet();
        }

        public DefaultSemanticDateRangeSetCollection Value { get; set; }

        private void UpdateComboBoxValues()
        {
            // Items follow DefaultSets order, so index i is set i and the sentinel sits at index
            // Count. For example, sets A and B give the items A, B, NEW_ITEM_TEXT.
            cb_DefaultRangeSet.Items.Clear();
            foreach (var v in Value.DefaultSets)
            {
                cb_DefaultRangeSet.Items.Add(v.Name);
            }
            cb_DefaultRangeSet.Items.Add(NEW_ITEM_TEXT);
        }

        private void cb_RangeSet_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((string)cb_DefaultRangeSet.SelectedItem == NEW_ITEM_TEXT)
            {
                string newName = null;
                // RangeName is read inside the using block, before the dialog is disposed.
                using (var form = new NewSemanticDateRangeSetDialog())
                {
                    form.StartPosition = FormStartPosition.CenterParent;
                    if (Artech.Architecture.UI.Framework.Services.UIServices.Environment.ShowModalDialog(form) == DialogResult.OK)
                    {
                        newName = form.RangeName;
                    }
                }

                // newName is null when the dialog was cancelled. The else branch then puts the
                // combo back on the previous set; if no set was selected, the sentinel stays
                // selected.
                if (newName != null)
                {
                    // If the name already exists, only an error is shown, but the selection below
                    // still switches to the existing set with that name.
                    CreateNewRangeSet(newName);
                    // The combo is rebuilt so the new name is present before
                    // UpdateRangesForSelectedSet looks it up by index.
                    UpdateComboBoxValues();
                    m_selectedSet = newName;
                    UpdateRangesForSelectedSet();
                }
                else
                {
                    UpdateRangesForSelectedSet();
                }
            }
            else
            {
                // This branch also runs when UpdateRangesForSelectedSet sets SelectedIndex, and
                // the re-entrant call then finds the combo already in sync.
                m_selectedSet = (string)cb_DefaultRangeSet.SelectedItem;
                UpdateRangesForSelectedSet();
            }
        }
                
        /// <summary>
        /// Does nothing while m_selectedSet is null, so the grid keeps whatever DataSource it had
        /// before.
        /// </summary>
        private void UpdateRangesForSelectedSet()
        {
            if (m_selectedSet != null)
            {
                // Setting SelectedIndex raises SelectedIndexChanged again, which calls back into
                // this method. This check stops the loop, because on re-entry the item already
                // matches.
                if((string)cb_DefaultRangeSet.SelectedItem != m_selectedSet)
                {
                    cb_DefaultRangeSet.SelectedIndex = cb_DefaultRangeSet.Items.IndexOf(m_selectedSet);
                }
                // First throws if no set has this name. The BindingList wraps the set's own Ranges
                // list, so grid edits, adds and moves change the set directly.
                m_bindingList = new BindingList<SemanticDateRange>(Value.DefaultSets.First(s => s.Name == m_selectedSet).Ranges);
                dgv_SetRanges.DataSource = m_bindingList;
            }
        }

        private void CreateNewRangeSet(string newName)
        {
            // Names are compared with ==, so the check is case-sensitive: "Week" and "week" can
            // both exist.
            if (!Value.DefaultSets.Any(s => s.Name == newName))
            {
                // A new set starts with an empty range list, so the grid shows no rows until
                // ranges are added.
                Value.DefaultSets.Add(new DefaultSemanticDateRangeSet(newName, new List<SemanticDateRange>()));
            }
            else
            {
                // Nothing is added in this case, and the caller still selects the set that already
                // has this name.
                MessageBox.Show("A range with that name already exists.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Value already holds every edit, so OK only reports the result.
        /// </summary>
        private void btn_OK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btn_AddRange_Click(object sender, EventArgs e)
        {
            AddRange();
        }

        private void AddRange()
        {
            // With no set bound, nothing is added and the grid keeps its current rows.
            if (this.m_bindingList != null)
            {
                // The new range starts with four empty strings and is edited in the grid.
                m_bindingList.Add(new SemanticDateRange("", "", "", ""));
            }
            // The grid has no rows when no set is bound. Otherwise the first cell of the last
            // (new) row is focused and editing starts.
            if (this.dgv_SetRanges.RowCount > 0)
            {
                // Column 0 is InternalName, the first grid column, so editing begins in that field
                // of the new range.
                this.dgv_SetRanges.CurrentCell = this.dgv_SetRanges[0, this.dgv_SetRanges.RowCount - 1];
                this.dgv_SetRanges.BeginEdit(false);
            }
        }

        private void btn_DeleteRange_Click(object sender, EventArgs e)
        {
            // DataBoundItem is the SemanticDateRange behind the row, so removing it from the bound
            // list also removes it from the set's Ranges.
            if (this.m_bindingList != null && this.dgv_SetRanges.SelectedCells.Count > 0)
            {
                // Only the row of the first selected cell is removed, even if cells in several
                // rows are selected.
                m_bindingList.Remove((SemanticDateRange)this.dgv_SetRanges.SelectedCells[0].OwningRow.DataBoundItem);
            }
        }

        private void btn_RemoveSet_Click(object sender, EventArgs e)
        {
            if (m_selectedSet != null)
            {
                // Every set with this name is removed, duplicates included.
                Value.DefaultSets.RemoveAll(s => s.Name == m_selectedSet);                
                // After removal the first remaining set is selected, or null when none are left.
                m_selectedSet = Value.DefaultSets.Count > 0 ? m_selectedSet = Value.DefaultSets.First().Name : null;
                // The combo is rebuilt before the next call, which selects the new current set by
                // its index in the items.
                UpdateComboBoxValues();
                UpdateRangesForSelectedSet();
            }
        }

        private void btn_Up_Click(object sender, EventArgs e)
        {
            // DataSource is the same BindingList as m_bindingList, and it is null when no set has
            // been bound.
            BindingList<SemanticDateRange> list = (BindingList<SemanticDateRange>)this.dgv_SetRanges.DataSource;
            if (list == null || this.dgv_SetRanges.SelectedCells.Count == 0)
            {
                return;
            }
            // The item moves up by removing it and inserting it one index higher. For example, row
            // 2 is removed and reinserted at 1, and CurrentCell follows it so the same column
            // stays selected.
            int selectedRow = this.dgv_SetRanges.SelectedCells[0].RowIndex;
            int selectedCol = this.dgv_SetRanges.SelectedCells[0].ColumnIndex;
            // Row 0 is already first and stays put.
            if (selectedRow > 0)
            {
                SemanticDateRange item = list[selectedRow];
                list.Remove(item);
                list.Insert(selectedRow - 1, item);
                // Moving CurrentCell moves the selection as well, so the next Up click acts on the
                // same item again.
                this.dgv_SetRanges.CurrentCell = this.dgv_SetRanges[selectedCol, selectedRow - 1];
            }
        }

        private void btn_Down_Click(object sender, EventArgs e)
        {
            BindingList<SemanticDateRange> list = (BindingList<SemanticDateRange>)this.dgv_SetRanges.DataSource;
            if (list == null || this.dgv_SetRanges.SelectedCells.Count == 0)
            {
                return;
            }
            // This mirrors the Up handler. For example, with three rows, row 1 is removed and
            // reinserted at index 2.
            int selectedRow = this.dgv_SetRanges.SelectedCells[0].RowIndex;
            int selectedCol = this.dgv_SetRanges.SelectedCells[0].ColumnIndex;
            // The last row (index list.Count - 1) cannot move down.
            if (selectedRow < list.Count - 1)
            {
                SemanticDateRange item = list[selectedRow];
                list.Remove(item);
                list.Insert(selectedRow + 1, item);
                // Selection follows the moved item to its new row.
                this.dgv_SetRanges.CurrentCell = this.dgv_SetRanges[selectedCol, selectedRow + 1];
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Columns bind by DataPropertyName to InternalName, DescriptionExpression,
        /// RangeFromExpression and RangeToExpression of each range. No column can be sorted, so a
        /// grid row index always equals the list index, which the Up and Down handlers rely on.
        /// Direct row adding and deleting are off, so ranges enter and leave only through the
        /// buttons. btn_Cancel is also the form's CancelButton, with DialogResult Cancel, so
        /// pressing Escape closes the form the same way.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefaultSemanticDateRangeSetCollectionEditorControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.dgv_SetRanges = new System.Windows.Forms.DataGridView();
            this.InternalName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DescriptionExpression = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FromExpression = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ToExpression = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cb_DefaultRangeSet = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btn_AddRange = new System.Windows.Forms.Button();
            this.btn_DeleteRange = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btn_Down = new System.Windows.Forms.Button();
            this.btn_Up = new System.Windows.Forms.Button();
            this.btn_RemoveSet = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_SetRanges)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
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
            // cb_DefaultRangeSet
            // 
            resources.ApplyResources(this.cb_DefaultRangeSet, "cb_DefaultRangeSet");
            this.cb_DefaultRangeSet.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_DefaultRangeSet.FormattingEnabled = true;
            this.cb_DefaultRangeSet.Name = "cb_DefaultRangeSet";
            this.cb_DefaultRangeSet.SelectedIndexChanged += new System.EventHandler(this.cb_RangeSet_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btn_AddRange
            // 
            resources.ApplyResources(this.btn_AddRange, "btn_AddRange");
            this.btn_AddRange.Name = "btn_AddRange";
            this.btn_AddRange.UseVisualStyleBackColor = true;
            this.btn_AddRange.Click += new System.EventHandler(this.btn_AddRange_Click);
            // 
            // btn_DeleteRange
            // 
            resources.ApplyResources(this.btn_DeleteRange, "btn_DeleteRange");
            this.btn_DeleteRange.Name = "btn_DeleteRange";
            this.btn_DeleteRange.UseVisualStyleBackColor = true;
            this.btn_DeleteRange.Click += new System.EventHandler(this.btn_DeleteRange_Click);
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
            // btn_RemoveSet
            // 
            resources.ApplyResources(this.btn_RemoveSet, "btn_RemoveSet");
            this.btn_RemoveSet.Name = "btn_RemoveSet";
            this.btn_RemoveSet.UseVisualStyleBackColor = true;
            this.btn_RemoveSet.Click += new System.EventHandler(this.btn_RemoveSet_Click);
            // 
            // DefaultSemanticDateRangeSetCollectionEditorControl
            // 
            this.AcceptButton = this.btn_OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_Cancel;
            this.Controls.Add(this.btn_RemoveSet);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cb_DefaultRangeSet);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.btn_Cancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DefaultSemanticDateRangeSetCollectionEditorControl";
            this.ShowIcon = false;
            ((System.ComponentModel.ISupportInitialize)(this.dgv_SetRanges)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
