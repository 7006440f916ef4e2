/*
 * Defines an editor command labelled "Open Object" that opens the object held in the selected
 * node's "gxobject" attribute through the document manager.
 */
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Services;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using System;
using System.ComponentModel;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	class CommandOpenObject : PatternEditorCommand
	{
		public override void Exec(CommandData cmdData)
		{
			// The as cast gives null when the attribute holds anything other than a WebPanel, so
			// OpenDocument receives a real object only for web panels.
			Jalnora.Genexus.Common.Objects.WebPanel target = this.BaseElement.Attributes["gxobject"] as WebPanel;
			UIServices.DocumentManager.OpenDocument(target, new OpenDocumentOptions());
		}

		public override string Text
			{
				get { return "Open Object"; }
			}
	}

}
