/*
 * Extends the Scintilla editor control with a right-click menu of edit commands and two
 * knowledge-base actions that act on the word under the caret. ObjectAtCaret turns that word into
 * a Transaction, an Attribute or a data-unit object, trying them in that order. It caches the last
 * word and its result in two fields that every caller shares. On a right-button press, OnMouseDown
 * refreshes the enabled and visible state of the menu items and does not pass the press to the
 * base handler. Open hands the resolved object to the document manager, and Add subordinated
 * inserts the names of a transaction's subordinated transactions after the word.
 */
using System;
using System.Windows.Forms;
using ScintillaNET;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;

namespace LanviRa.Utils.UI
{
	public class MyScintilla : Scintilla
	{
        //make a right-click menu
		MenuItem miUndo;
		MenuItem miRedo;
		MenuItem miCut;
		MenuItem miCopy;
		MenuItem miDelete;
		MenuItem miSelectAll;
		MenuItem miOpenObject;
		MenuItem miAddSubordinated;
        public KBModel Model;

        public MyScintilla()
        {
            InitContextMenu();
        }

		void InitContextMenu()
		{
			// Assigning the new menu to the control's ContextMenu property makes it this control's
			// right-click menu; cm is only a local alias used to add the items.
			ContextMenu cm = this.ContextMenu = new ContextMenu();

			// undo
			miUndo = new MenuItem("Undo", (sender, e) => base.Undo()) { ShowShortcut = true };
			cm.MenuItems.Add(miUndo);
			// redo
            miRedo = new MenuItem("Redo", (sender, e) => base.Redo()) { ShowShortcut = true };
            cm.MenuItems.Add(miRedo);

			// In WinForms a "-" caption renders as a separator line.
			cm.MenuItems.Add(new MenuItem("-"));

			// cut
            miCut = new MenuItem("Cut", (sender, e) => base.Cut()) { ShowShortcut = true };
            cm.MenuItems.Add(miCut);

			// copy
            miCopy = new MenuItem("Copy", (sender, e) => base.Copy()) { ShowShortcut = true };
            cm.MenuItems.Add(miCopy);

			// paste
			cm.MenuItems.Add(new MenuItem("Paste", (sender, e) => base.Paste()));

			// delete
            miDelete = new MenuItem("Delete", (sender, e) => base.ReplaceSelection("")) { ShowShortcut = true };
            cm.MenuItems.Add(miDelete);

			// select all
            miSelectAll = new MenuItem("Select All", (sender, e) => base.SelectAll()) { ShowShortcut = true };
            cm.MenuItems.Add(miSelectAll);

			cm.MenuItems.Add(new MenuItem("-"));

			// open
            miOpenObject = new MenuItem("Open", (sender, e) => OpenObject()) { ShowShortcut = true };
			cm.MenuItems.Add(miOpenObject);

			// subordinated transactions
            miAddSubordinated = new MenuItem("Add subordinated", (sender, e) => AddSubordinated()) { ShowShortcut = true };
			cm.MenuItems.Add(miAddSubordinated);
		}

		public virtual void OpenObject()
		{
			// Resolves the word through the parameterless ObjectAtCaret, so it uses the model from
			// Context rather than a model passed in.
			OpenObject(ObjectAtCaret());
		}

		public void OpenObject(KBObject KBObject)
		{
			// The value is null when the caret word resolves to nothing, and then nothing is
			// opened.
			if (KBObject != null)
			{
				UIServices.DocumentManager.OpenDocument(KBObject, OpenDocumentOptions.CurrentVersion);
			}
		}

		public virtual void AddSubordinated()
		{
			var obj = ObjectAtCaret();

			if (obj is Transaction)
			{
				var tr = obj as Transaction;

				// Grouping every insert between BeginUndoAction and EndUndoAction lets a single
				// Undo remove all the added lines at once.
				base.BeginUndoAction();

				// Inserting at the end of the word under the caret places the new lines after the
				// whole word, even when the caret is in the middle of it.
				int pos = base.WordEndPosition(base.CurrentPosition, true);

				foreach (Transaction sub in (tr).SubordinatedTransactions())
				{
					string insert = Environment.NewLine + "\t(" + sub.Name + ")";
					base.InsertText(pos, insert);
					// Advancing pos by each insert's length keeps the names in enumeration order:
					// for subordinates "Line" and "Pay", "(Line)" is written first and "(Pay)"
					// goes after it, each on its own tab-indented line.
					pos += insert.Length;
				}

				base.EndUndoAction();
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				// undo
				miUndo.Enabled = base.CanUndo;
				// redo
				miRedo.Enabled = base.CanRedo;
				// cut
				miCut.Enabled = (base.SelectedText.Length > 0);
				// copy
				miCopy.Enabled = (base.SelectedText.Length > 0);
				// delete
				miDelete.Enabled = (base.SelectedText.Length > 0);
				// select all
				miSelectAll.Enabled = (base.TextLength > 0 && base.TextLength != base.SelectedText.Length);
				// open
				miOpenObject.Enabled = (ObjectAtCaret() != null);
				// Tying Visible to Enabled hides the entry when there is no object at the caret,
				// instead of showing it greyed out.
				miOpenObject.Visible = miOpenObject.Enabled;
				// subordinated transactions
				miAddSubordinated.Enabled = ObjectAtCaret() is Transaction;
				miAddSubordinated.Visible = miAddSubordinated.Enabled;
			}
			else
			{
				base.OnMouseDown(e);
			}
		}


		/// <summary>
		/// The cache is keyed on the word alone, so a repeated word returns the stored object, or a
		/// stored null, without any lookup and whatever Model is passed.
		/// </summary>
		public KBObject ObjectAtCaret(KBModel Model)
		{
			// get the word at the caret
			int pos = base.CurrentPosition;
			string wd = base.GetWordFromPosition(pos);

			// An empty word returns null and leaves the cache as it was.
			if (!string.IsNullOrEmpty(wd))
			{
				// check from cache
				if (m_lastword == wd)
				{
					return m_lastObject;
				}

                m_lastword = wd;
				// The word is recorded before the lookups, so an unresolved word caches null and
				// repeated queries for it skip the three lookups.
				m_lastObject = null;

				var qn = new QualifiedName(wd);
				m_lastObject = KBObject.Get(Model, typeof(Transaction).GUID, qn);
				if (m_lastObject == null)
				{
                    m_lastObject = KBObject.Get(Model, typeof(Artech.Genexus.Common.Objects.Attribute).GUID, qn);
                }
				if (m_lastObject == null)
				{
                    m_lastObject = KBObject.Get(Model, Constants.DataUnitGUID, qn);
				}

				return m_lastObject;
			}

			return null;
		}

        public KBObject ObjectAtCaret()
        {
            return ObjectAtCaret(Context.Model);
        }

        //cache last word to avoid unnecesary checks
        string m_lastword;
        KBObject m_lastObject;
    }
}
