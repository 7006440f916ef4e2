/*
 * Opens the knowledge base object referenced by the selected pattern element's "gxobjectReference"
 * property, and disables the command while that reference is unset.
 */
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;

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
			// The stored value is a reference, so it is resolved against the model of the instance
			// that owns the element before it is opened.
			UIServices.DocumentManager.OpenDocument((BaseElement as PatternInstanceElement).Attributes.GetPropertyValue<KBObjectReference>("gxobjectReference").GetKBObject((BaseElement as PatternInstanceElement).Instance.Model), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Only a null reference disables the command; otherwise the incoming state is left
			// untouched.
			if ((BaseElement as PatternInstanceElement).Attributes.GetPropertyValue<KBObjectReference>("gxobjectReference") == null)
			{
				status.State = CommandState.Disabled;
			}
		}
	}
}
