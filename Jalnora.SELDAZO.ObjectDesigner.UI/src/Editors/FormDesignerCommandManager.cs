/*
 * Turns metadata changes raised by a form designer part into commands recorded by the base command
 * manager. The constructor stores the part but does not subscribe to it, so no changes are
 * recorded until Initialize runs. Release clears the history and detaches from the part.
 */
using Artech.Common.Controls.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Editors
{
	internal class FormDesignerCommandManager : EditorCommandManager<FormDesignerEditor, BaseDesignerNode, FormDesignerCommand, FormDesignerMacroCommand>
	{
		private FormDesignerPart _FormDesignerPart;

		internal FormDesignerCommandManager(FormDesignerEditor formDesignerEditor, FormDesignerPart formDesignerPart) : base(formDesignerEditor)
		{
			_FormDesignerPart = formDesignerPart;
		}

		/// <summary>
		/// Throws when no macro command is open; otherwise returns the deepest node shared by every
		/// item the open macro has affected so far.
		/// </summary>
		internal BaseDesignerNode GetMacroCommandChangeRoot()
		{
			if (CurrentMacroCommand == null)
			{
				throw new FormDesignerUIException("MacroCommandNotInProgress");
			}
			return new BaseDesignerNodeCollection(CurrentMacroCommand.ItemsAffected()).GetCommonRootNode();
		}

		public void Initialize(FormDesignerPart formDesignerPart)
		{
			if (_FormDesignerPart != null)
			{
				ReleaseFormDesignerPart();
			}

			_FormDesignerPart = formDesignerPart;
			_FormDesignerPart.OnMetadataChange += new System.EventHandler<OnMetadataChangeEventArgs>(FormDesignerPart_OnMetadataChange);
		}

		private void FormDesignerPart_OnMetadataChange(object sender, OnMetadataChangeEventArgs e)
		{
			// Skips recording while an undo or redo is running, so changes raised during that
			// replay are not pushed as new commands.
			if (!UndoingOrRedoing)
			{
				AddCommand(new FormDesignerCommand(e.ChangeOperation));

			}
		}

		public void Release()
		{
			Clear();
			ReleaseFormDesignerPart();
		}

		public void ReleaseFormDesignerPart()
		{
			if (_FormDesignerPart != null)
			{
				// Removing a newly created delegate still detaches the handler, because delegates
				// compare equal by target and method.
				_FormDesignerPart.OnMetadataChange -= new System.EventHandler<OnMetadataChangeEventArgs>(FormDesignerPart_OnMetadataChange);
				_FormDesignerPart = null;
			}
		}
	}
}
