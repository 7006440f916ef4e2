/*
 * Editor command labelled "Open Object" that reads the element's "gxobject" attribute as a
 * WebPanel and asks the document manager to open it.
 */
using System;

using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	internal class CommandOpenObject : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return $"Open Object";
			}
		}

		public override void Exec(CommandData cmdData)
		{
			WebPanel webPanel = this.BaseElement.Attributes["gxobject"] as WebPanel;
			UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
		}
	}
}
