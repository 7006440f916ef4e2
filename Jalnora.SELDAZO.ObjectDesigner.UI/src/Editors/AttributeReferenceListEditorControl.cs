/*
 * Edits an ordered list of attribute references in a modal form with a one-column grid. The
 * constructor resolves the model from the descriptor context, then adds one row per reference;
 * each row shows the attribute's name and carries the reference itself in its Tag. Add opens an
 * object picker limited to attributes and appends the choice, and Remove deletes the selected
 * rows. OK reads the Tags back, in row order, into a fresh list that becomes Value, while Cancel
 * leaves Value as it was passed in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Core.UI.Dialogs;
using Artech.Genexus.Common;
using Artech.Architecture.UI.Framework.Services;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.Common.Descriptors;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Editors
{
    /// <summary>
    /// Modal dialog for editing an AttributeReferenceList. Value is the list passed in until OK is
    /// pressed; after that it is a new list rebuilt from the grid rows.
    /// </summary>
    public class AttributeReferenceListEditorControl : Form
    {
        /// <summary>
        /// Holds the caller's list until OK replaces it; it may be null, in which case the grid
        /// starts empty.
        /// </summary>
        private AttributeReferenceList m_value;
        private Artech.Architecture.Common.Objects.KBModel m_model;
        private ITypeDescriptorContext m_context;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btn_Cancel;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Add;
        private System.Windows.Forms.Button btn_Remove;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.DataGridView dgv_Attributes;
        private System.Windows.Forms.DataGridViewTextBoxColumn name;

        public AttributeReferenceList Value { get { return m_value; } }

        public AttributeReferenceListEditorControl(AttributeReferenceList value, ITypeDescriptorContext context)
        {
            m_value = value;
            m_context = context;
            // The model must be resolved before InitializeGridValues runs, because
            // AddKBObjectReference uses m_model to turn each reference into a display name.
            m_model = Artech.Architecture.Common.Converters.ConverterHelper.GetModelFromContext(m_context);
            this.InitializeComponent();
            this.InitializeGridValues();
        }

        private void btn_OK_Click(object sender, EventArgs e)
        {
            // Builds a new list instead of editing m_value, so the list passed to the constructor
            // is never changed by this form.
            this.m_value = this.LoadDataFromGrid();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btn_Remove_Click(object sender, EventArgs e)
        {
            // With no selection nothing happens; removal only touches grid rows, so the list
            // returned by OK is affected only through LoadDataFromGrid.
            foreach (DataGridViewRow row in this.dgv_Attributes.SelectedRows)
            {
                this.dgv_Attributes.Rows.Remove(row);
            }
        }

        private void btn_Add_Click(object sender, EventArgs e)
        {
            SelectObjectDialog selObj = new SelectObjectDialog();
            SelectObjectOptions opt = new SelectObjectOptions();
            // Each Add click appends exactly one attribute. Existing rows are not checked, so the
            // same attribute can appear more than once.
            opt.MultipleSelection = false;
            opt.ObjectTypes.Add(KBObjectDescriptor.Get(ObjClass.Attribute));
            selObj.CreateDialog(opt);
            selObj.ShowDialog();
            // The dialog's own result is checked, so closing the picker any other way adds no row.
            if (selObj.DialogResult == DialogResult.OK)
            {
                this.AddKBObjectReference(new Artech.Architecture.Common.Objects.KBObjectReference(selObj.SelectedObject));
            }
        }

        private AttributeReferenceList LoadDataFromGrid()
        {
            AttributeReferenceList res = new AttributeReferenceList();

            foreach (DataGridViewRow row in this.dgv_Attributes.Rows)
            {
                // Grid row order becomes list order. Only the Tag is read here; the name cell
                // exists only for display.
                res.ReferencedAttributes.Add(row.Tag as KBObjectReference);
            }

            return res;
        }

        private void InitializeGridValues()
        {
            // Clearing first makes the grid hold exactly the entries of m_value, one row each and
            // in list order.
            this.dgv_Attributes.Rows.Clear();
            // A null list leaves the grid empty, and pressing OK then still returns an empty,
            // non-null list.
            if (this.m_value == null)
            {
                return;
            }
            foreach (var attr in this.m_value.ReferencedAttributes)
            {
                this.AddKBObjectReference(attr);
            }
        }

        private void AddKBObjectReference(KBObjectReference objRef)
        {
            // Rows.Add() returns the index of the new blank row, which is then filled in.
            DataGridViewRow row = this.dgv_Attributes.Rows[this.dgv_Attributes.Rows.Add()];
            // The displayed text is resolved through m_model and is never read back.
            row.Cells["name"].Value = objRef.GetName(this.m_model);
            // The reference itself is kept in the Tag, so LoadDataFromGrid gets it back without
            // looking up the displayed name again.
            row.Tag = objRef;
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
        /// The grid does not let the user add or delete rows directly, so rows come only from
        /// AddKBObjectReference and every row has its Tag set when LoadDataFromGrid reads it. The
        /// single column's Name is "name", which AddKBObjectReference uses to find the cell.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttributeReferenceListEditorControl));
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Add = new System.Windows.Forms.Button();
            this.btn_Remove = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dgv_Attributes = new System.Windows.Forms.DataGridView();
            this.name = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Attributes)).BeginInit();
            this.SuspendLayout();
            // 
            // btn_Cancel
            // 
            resources.ApplyResources(this.btn_Cancel, "btn_Cancel");
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // btn_OK
            // 
            resources.ApplyResources(this.btn_OK, "btn_OK");
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_Add
            // 
            resources.ApplyResources(this.btn_Add, "btn_Add");
            this.btn_Add.Name = "btn_Add";
            this.btn_Add.UseVisualStyleBackColor = true;
            this.btn_Add.Click += new System.EventHandler(this.btn_Add_Click);
            // 
            // btn_Remove
            // 
            resources.ApplyResources(this.btn_Remove, "btn_Remove");
            this.btn_Remove.Name = "btn_Remove";
            this.btn_Remove.UseVisualStyleBackColor = true;
            this.btn_Remove.Click += new System.EventHandler(this.btn_Remove_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.dgv_Attributes);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // dgv_Attributes
            // 
            resources.ApplyResources(this.dgv_Attributes, "dgv_Attributes");
            this.dgv_Attributes.AllowUserToAddRows = false;
            this.dgv_Attributes.AllowUserToDeleteRows = false;
            this.dgv_Attributes.AllowUserToOrderColumns = true;
            this.dgv_Attributes.AllowUserToResizeColumns = false;
            this.dgv_Attributes.AllowUserToResizeRows = false;
            this.dgv_Attributes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv_Attributes.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.name});
            this.dgv_Attributes.Name = "dgv_Attributes";
            this.dgv_Attributes.RowHeadersVisible = false;
            this.dgv_Attributes.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.dgv_Attributes.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // name
            // 
            this.name.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.name, "name");
            this.name.Name = "name";
            this.name.ReadOnly = true;
            // 
            // AttributeReferenceListEditorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btn_Remove);
            this.Controls.Add(this.btn_Add);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.btn_Cancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AttributeReferenceListEditorControl";
            this.ShowIcon = false;
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv_Attributes)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
