/*
 * Opens, through the editor's document manager, the knowledge base object stored in the element's
 * dynamicLayout property.
 */
using Artech.Common.Framework.Commands;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;


namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
        public override string Text
		{
			get { return GarmeLin.GarroTix.Resources.Messages.CmdOpenDynamicLayout; }
		}

		public override void Exec(CommandData cmdData)
		{
			// With no Query override here, enablement comes from the base command rather than from
			// this property.
			UIServices.DocumentManager.OpenDocument(((Jalnora.Common.Properties.PropertiesObject)(this.BaseElement.Attributes)).GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions()); 
		}
	}
}
