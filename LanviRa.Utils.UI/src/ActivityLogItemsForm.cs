/*
 * A modal dialog for editing a list of name/value items in a two-column grid, filled from the
 * collection passed in. Each cell is checked by the ActivityLogItem validators as the user edits
 * it. OK checks every row again and marks any failing cells; only when all rows pass does it
 * rebuild Result and close with DialogResult.OK. Cancel closes through the button's DialogResult
 * and leaves Result untouched.
 */
using Artech.Architecture.Common.Objects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LanviRa.Utils.UI
{
	public class ActivityLogItemsForm : Form
	{
		private KBObject OwnerObject;
		/// <summary>
		/// This is the caller's own collection when one was given, so OK changes it in place;
		/// otherwise it is a new, empty collection.
		/// </summary>
		public ActivityLogItemsCollection Result;
		private IContainer components;
		private DataGridView ActivityLogItemsGrid;
		private Button btn_OK;
		private Button btn_Cancel;
		private DataGridViewTextBoxColumn itemName;
		private DataGridViewTextBoxColumn itemValue;
		private Button btn_Delete;

		public ActivityLogItemsForm(ActivityLogItemsCollection previousResult, KBObject ownerObject, ITypeDescriptorContext context)
		{
			InitializeComponent();

			ActivityLogItemsGrid.Rows.Clear();
			Result = previousResult ?? new ActivityLogItemsCollection();
			OwnerObject = ownerObject;

			foreach (ActivityLogItem item in Result)
			{
				ActivityLogItemsGrid.Rows.Add(item.Name, item.Value);
			}
		}

		private void btn_OK_Click(object sender, EventArgs e)
		{
			// The dialog stays open on failure. Where one cell has several messages, the last one
			// written is the one shown.
			if (!ValidateActivityLogItems(out List<(int, int, string)> messages))
			{
				foreach ((int, int, string) message in messages)
				{
					ActivityLogItemsGrid.Rows[message.Item1].Cells[message.Item2].ErrorText = message.Item3;
				}
				return;
			}

			// Result is cleared only after every row has passed, so a failed OK never empties it.
			Result.Clear();
			foreach (DataGridViewRow row in GridRows)
			{
				Result.Add(new ActivityLogItem(row.Cells[0].Value as string, row.Cells[1].Value as string));
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		private void btn_Delete_Click(object sender, EventArgs e)
		{
			// CurrentRow may be null or the uncommitted new row, which cannot be removed; checking
			// against GridRows excludes both.
			if (GridRows.Contains(ActivityLogItemsGrid.CurrentRow))
				ActivityLogItemsGrid.Rows.Remove(ActivityLogItemsGrid.CurrentRow);
		}
		private void ActivityLogItemsGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			// The blank new row is skipped, so leaving it empty raises no error.
			if (ActivityLogItemsGrid.Rows[e.RowIndex].IsNewRow)
				return;

			List<string> messages = new List<string>();
			if (e.ColumnIndex == 0)
			{
				ActivityLogItem.ValidateActivityItemName(e.FormattedValue as string, messages);
			}
			else if (e.ColumnIndex == 1)
			{
				ActivityLogItem.ValidateActivityItemValue(e.FormattedValue as string, OwnerObject, messages);
			}

			// Only the first message is shown. An empty list clears any earlier error, including
			// one set by OK.
			if (messages.Count > 0)
				ActivityLogItemsGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = messages[0];
			else
				ActivityLogItemsGrid.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = string.Empty;
		}

		/// <summary>
		/// Each entry is (row index, column index, text), with column 0 for the name and 1 for the
		/// value.
		/// </summary>
		private bool ValidateActivityLogItems(out List<(int, int, string)> messages)
		{
			messages = new List<(int, int, string)>();

			foreach (DataGridViewRow row in GridRows)
			{
				List<string> innerMessages = new List<string>();

				ActivityLogItem.ValidateActivityItemName(row.Cells[0].Value as string, innerMessages);
				foreach (string message in innerMessages)
				{
					messages.Add((row.Index, 0, message));
				}

				innerMessages = new List<string>();
				ActivityLogItem.ValidateActivityItemValue(row.Cells[1].Value as string, OwnerObject, innerMessages);
				foreach (string message in innerMessages)
				{
					messages.Add((row.Index, 1, message));
				}
			}
			return messages.Count == 0;
		}

		private IEnumerable<DataGridViewRow> GridRows
		{
			get
			{
				foreach (DataGridViewRow row in ActivityLogItemsGrid.Rows)
				{
					if (row.IsNewRow)
						continue;
					yield return row;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ActivityLogItemsGrid = new DataGridView();
			itemName = new DataGridViewTextBoxColumn();
			itemValue = new DataGridViewTextBoxColumn();
			btn_OK = new Button();
			btn_Cancel = new Button();
			btn_Delete = new Button();
			((ISupportInitialize)ActivityLogItemsGrid).BeginInit();
			SuspendLayout();
			// 
			// ActivityLogItemsGrid
			// 
			ActivityLogItemsGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			ActivityLogItemsGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			ActivityLogItemsGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCells;
			ActivityLogItemsGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			ActivityLogItemsGrid.Columns.AddRange(new DataGridViewColumn[] { itemName, itemValue });
			ActivityLogItemsGrid.Location = new Point(12, 41);
			ActivityLogItemsGrid.Name = "ActivityLogItemsGrid";
			ActivityLogItemsGrid.RowHeadersVisible = false;
			ActivityLogItemsGrid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
			ActivityLogItemsGrid.Size = new Size(589, 242);
			ActivityLogItemsGrid.TabIndex = 0;
			ActivityLogItemsGrid.CellValidating += new DataGridViewCellValidatingEventHandler(ActivityLogItemsGrid_CellValidating);
			// 
			// itemName
			// 
			itemName.HeaderText = "Name";
			itemName.MaxInputLength = 128;
			itemName.Name = "itemName";
			itemName.ToolTipText = "Item name";
			// 
			// itemValue
			// 
			itemValue.HeaderText = "Value";
			itemValue.Name = "itemValue";
			itemValue.ToolTipText = "Expression whose value is logged";
			// 
			// btn_OK
			// 
			btn_OK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btn_OK.ImeMode = ImeMode.NoControl;
			btn_OK.Location = new Point(516, 289);
			btn_OK.Name = "btn_OK";
			btn_OK.Size = new Size(85, 23);
			btn_OK.TabIndex = 2;
			btn_OK.Text = "OK";
			btn_OK.UseVisualStyleBackColor = true;
			btn_OK.Click += new EventHandler(btn_OK_Click);
			// 
			// btn_Cancel
			// 
			btn_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btn_Cancel.DialogResult = DialogResult.Cancel;
			btn_Cancel.ImeMode = ImeMode.NoControl;
			btn_Cancel.Location = new Point(425, 289);
			btn_Cancel.Name = "btn_Cancel";
			btn_Cancel.Size = new Size(85, 23);
			btn_Cancel.TabIndex = 1;
			btn_Cancel.Text = "Cancel";
			btn_Cancel.UseVisualStyleBackColor = true;
			// 
			// btn_Delete
			// 
			btn_Delete.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btn_Delete.ImeMode = ImeMode.NoControl;
			btn_Delete.Location = new Point(516, 12);
			btn_Delete.Name = "btn_Delete";
			btn_Delete.Size = new Size(85, 23);
			btn_Delete.TabIndex = 3;
			btn_Delete.Text = "Delete";
			btn_Delete.UseVisualStyleBackColor = true;
			btn_Delete.Click += new EventHandler(btn_Delete_Click);
			// 
			// ActivityLogItemsForm
			// 
			AcceptButton = btn_OK;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btn_Cancel;
			ClientSize = new Size(613, 315);
			Controls.Add(btn_Delete);
			Controls.Add(btn_OK);
			Controls.Add(btn_Cancel);
			Controls.Add(ActivityLogItemsGrid);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ActivityLogItemsForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = "Activity log items";
			((ISupportInitialize)ActivityLogItemsGrid).EndInit();
			ResumeLayout(false);
		}
	}
}
