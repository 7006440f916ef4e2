/*
 * Opens the object named by the selected element's "gxobjectReference" property in the document
 * manager. The reference is resolved against the pattern instance's model before it is opened.
 */
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenUserDefinedObject : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdOpenUserDefinedObject;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			UIServices.DocumentManager.OpenDocument(this.BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("gxobjectReference").GetKBObject(this.BaseElement.Instance.Model), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// When the element holds no reference, Query shows the command as disabled. Otherwise
			// it leaves the command's state as it was.
			if (this.BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("gxobjectReference") == null)
			{
				status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
			}
		}
	}
}
