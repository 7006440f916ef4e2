/*
 * Adds an "Open Object" editor command that opens the web panel stored in the node's gxobject
 * attribute.
 */
using System;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandOpenObject : PatternEditorCommand
	{
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			// The as cast gives null rather than throwing when the stored value is not a WebPanel.
			WebPanel o = this.BaseElement.Attributes["gxobject"] as WebPanel;
			UIServices.DocumentManager.OpenDocument(o, new OpenDocumentOptions());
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
