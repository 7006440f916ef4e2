/*
 * Adds a pattern editor command that opens the object named by the element's "gxobjectReference"
 * property. The reference is resolved in the instance's model, and the command disables itself
 * while that property is empty.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;
using GarmeLin.GarroTix.Resources;


namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenUserDefinedObject : PatternEditorCommand
	{
		public override string Text
		{
			get {return Messages.CmdOpenUserDefinedObject;} 
		}

		public override void Exec(CommandData cmdData)
		{
			// The string key must match the attribute's property name exactly, since the value is
			// looked up by that key.
			UIServices.DocumentManager.OpenDocument(((PropertiesObject)BaseElement.Attributes).GetPropertyValue<KBObjectReference>("gxobjectReference").GetKBObject(BaseElement.Instance.Model), new OpenDocumentOptions());
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// A null reference disables the command; otherwise its state is left unchanged.
			if (((PropertiesObject)BaseElement.Attributes).GetPropertyValue<KBObjectReference>("gxobjectReference") == null)
				status.State = CommandState.Disabled;
		}
	}
}
