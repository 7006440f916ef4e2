/*
 * Pattern-editor command that opens the KB object referenced by the selected element's
 * "gxobjectReference" property, resolved against the instance's model.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenUserDefinedObject : PatternEditorCommand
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
			UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<KBObjectReference>("gxobjectReference").GetKBObject(BaseElement.Instance.Model), new OpenDocumentOptions());
		}
		/// <summary>
		/// Disables the command when no reference is stored; otherwise the status is left as
		/// received.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (BaseElement.Attributes.GetPropertyValue<KBObjectReference>("gxobjectReference") == null)
			{
				status.State = CommandState.Disabled;
			}
		}
	}
}
