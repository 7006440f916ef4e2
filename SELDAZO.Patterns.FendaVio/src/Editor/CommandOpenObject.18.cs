/*
 * A pattern editor command labelled "Open Object" that opens the element's gxobject attribute in
 * the IDE's document manager.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandOpenObject : PatternEditorCommand
	{
		public override void Exec(CommandData cmdData)
		{
			// The as cast yields null when the attribute does not hold a WebPanel.
			WebPanel wp = this.BaseElement.Attributes["gxobject"] as WebPanel;
			UIServices.DocumentManager.OpenDocument(wp, new OpenDocumentOptions());
		}


		public override string Text
		{
			get
			{
				return "Open Object";
			}
		}
	}
}
