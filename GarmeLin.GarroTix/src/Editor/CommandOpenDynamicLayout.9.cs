/*
 * Opens the dynamic layout object stored on the selected pattern element in an editor document.
 * Exec reads the element's dynamicLayout property as a KBObject and passes it to the document
 * manager with default open options. The class does not override Query.
 */
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.Udm.Framework;

using Jalnora.Packages.Patterns.Custom;
using GarmeLin.WorkWithDevices;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.GarroTix.GeneratorsInfo;


namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return GarmeLin.GarroTix.Resources.Messages.CmdOpenDynamicLayout;  
			}
		}

		public override void Exec(CommandData cmdData)
		{
			PropertiesObject attributes = this.BaseElement.Attributes;
			// The property value is used directly, not resolved through a KBObjectReference the
			// way the summary panel command does it.
			KBObject dyn = attributes.GetPropertyValue<KBObject>("dynamicLayout");
			UIServices.DocumentManager.OpenDocument(dyn, new OpenDocumentOptions());
		}
	}
}
