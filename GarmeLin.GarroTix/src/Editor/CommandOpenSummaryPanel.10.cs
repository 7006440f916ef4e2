/*
 * Opens the summary panel linked to a pattern instance element. The stored summaryPanelReference
 * is resolved to its KBObject through the instance's model and shown in the document manager.
 * Query disables the command while that reference is null.
 */
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Errors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Description;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.ObjectDesigner.Opener;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Language.Design;
using Jalnora.SELDAZO.ObjectDesigner.Editors.Parts.Layout.DynamicLayout;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormGenerators;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenSummaryPanel : PatternEditorCommand
	{
		public override string Text => Resources.Messages.CmdOpenSummaryPanel;

		/// <summary>
		/// The property holds a KBObjectReference, so GetKBObject resolves it against the owning
		/// instance's model to get the object that OpenDocument opens. Exec relies on Query having
		/// ruled out a null reference.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			((Jalnora.Architecture.UI.Framework.Services.IDocumentManagerService)UIServices.DocumentManager).OpenDocument((KBObject)((KBObjectReference)((Jalnora.Common.Properties.PropertiesObject)((PatternInstanceElement)base.BaseElement).Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference")).GetKBObject(((PatternInstanceElement)base.BaseElement).Instance.Model), new OpenDocumentOptions());
		}

		/// <summary>
		/// Only the null case is handled. A non-null reference leaves the state unchanged, so
		/// availability otherwise follows whatever state was passed in.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			if (((Jalnora.Common.Properties.PropertiesObject)((PatternInstanceElement)base.BaseElement).Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
			{
				status.State = CommandState.Disabled;
			}
		}
	}
}
