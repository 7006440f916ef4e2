/*
 * An editor command labelled "Open Object" that opens the object stored in the selected element's
 * "gxobject" attribute as a document through the document manager.
 */
namespace SELDAZO.Patterns.FendaVio.Editor
{
	using System;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Common.Framework.Commands;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Helpers;
	using Resources = SELDAZO.Patterns.FendaVio.Resources;
	using Artech.Packages.Patterns.Custom;
	using Artech.Packages.Patterns.Objects;
	using Artech.Packages.Patterns.Specification;

	class CommandOpenObject : PatternEditorCommand
	{
		public override void Exec(CommandData cmdData)
		{
			// The as-cast yields null when the attribute holds something other than a WebPanel.
			// That null is passed on to OpenDocument unchanged.
			Jalnora.Genexus.Common.Objects.WebPanel webPanel = BaseElement.Attributes["gxobject"] as Jalnora.Genexus.Common.Objects.WebPanel;
			UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
		}
		public override string Text
		{
			get { return "Open Object"; }
		}        
	}
}
