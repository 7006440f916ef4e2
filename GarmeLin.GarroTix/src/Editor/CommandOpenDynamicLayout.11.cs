/*
 * Opens the object stored in the element's dynamicLayout property in the document manager, with
 * default open options. No Query is overridden, so enabling is left to PatternEditorCommand.
 */
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Description;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Helpers.Errors;
using Jalnora.SELDAZO.ObjectDesigner.Opener;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Language.Design;
using Jalnora.SELDAZO.ObjectDesigner.Editors.Parts.Layout.DynamicLayout;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormGenerators;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenDynamicLayout : PatternEditorCommand
	{
		public override string Text => Resources.Messages.CmdOpenDynamicLayout;

		/// <summary>
		/// The property is read from the element's Attributes on each run, so the current value is
		/// opened. It is cast to KBObject and passed on with no null check here.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			((Jalnora.Architecture.UI.Framework.Services.IDocumentManagerService)UIServices.DocumentManager).OpenDocument((KBObject)((Jalnora.Common.Properties.PropertiesObject)((PatternInstanceElement)base.BaseElement).Attributes).GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
		}
	}
}
