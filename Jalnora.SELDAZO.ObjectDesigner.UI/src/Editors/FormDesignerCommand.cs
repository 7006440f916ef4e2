/*
 * Wraps one form designer operation as an undoable editor command: Do runs the operation's
 * Execute, Undo runs its Unexecute, and both report success without checking any result.
 */
using Artech.Common.Controls.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Editors
{
	internal class FormDesignerCommand : EditorCommand<FormDesignerEditor, BaseDesignerNode>
	{
		readonly IFormDesignerOperation m_Operation;

		public FormDesignerCommand(IFormDesignerOperation operation)
		{
			m_Operation = operation;
		}

		public override bool Do(FormDesignerEditor editor)
		{
			m_Operation.Execute();
			return true;
		}

		/// <summary>
		/// Reports a single node, the operation's change root, as the only item this command
		/// touched.
		/// </summary>
		public override IList<BaseDesignerNode> ItemsAffected()
		{
			return new List<BaseDesignerNode> { m_Operation.GetChangeRoot() };
		}

		public override bool Undo(FormDesignerEditor editor)
		{
			m_Operation.Unexecute();
			return true;
		}
	}
}
