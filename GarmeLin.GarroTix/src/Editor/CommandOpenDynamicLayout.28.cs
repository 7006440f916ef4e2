/*
 * Adds an editor command that opens, in the document manager, the object stored in the selected
 * pattern element's dynamicLayout property.
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdOpenDynamicLayout;
			}
		}
		public override void Exec(CommandData cmdData)
		{
			// The property is read as a KBObject and opened with default OpenDocumentOptions; the
			// element itself is not changed.
			UIServices.DocumentManager.OpenDocument(((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
