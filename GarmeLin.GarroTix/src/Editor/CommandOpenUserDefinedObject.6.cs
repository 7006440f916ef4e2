/*
 * Editor command that opens the object named by the selected pattern element's gxobjectReference
 * property, and is disabled when that property holds no reference.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Resources = GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenUserDefinedObject : PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdOpenUserDefinedObject; }
		}

		public override void Exec(CommandData cmdData)
		{
			KBObjectReference gxObject = ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)(base.BaseElement)).Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("gxobjectReference");
			// The stored reference is resolved to a KB object against the pattern instance's model
			// before it is opened.
			UIServices.DocumentManager.OpenDocument(((Jalnora.Architecture.Common.Objects.KBObjectReference)gxObject).GetKBObject(((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)(base.BaseElement)).Instance.Model), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			KBObjectReference gxObject = ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)(base.BaseElement)).Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("gxobjectReference");
			// Only a null reference disables the command; otherwise the incoming status is left as
			// it is.
			if (gxObject == null)
			{
				status.State = Jalnora.Common.Framework.Commands.CommandState.Disabled;
			}
		}
	}
}
