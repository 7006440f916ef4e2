/*
 * Adds an "Open Object" command that opens, through the document manager, the WebPanel stored in
 * the selected element's gxobject attribute.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	class CommandOpenObject : PatternEditorCommand
	{
		public override void Exec(CommandData cmdData)
		{
			// The as cast gives null when the attribute holds anything other than a WebPanel.
			WebPanel wp = (this.BaseElement.Attributes["gxobject"] as WebPanel);
			UIServices.DocumentManager.OpenDocument(wp, new OpenDocumentOptions());			
		}

		public override string Text
		{
			get { return "Open Object"; }
		}
	}
}
