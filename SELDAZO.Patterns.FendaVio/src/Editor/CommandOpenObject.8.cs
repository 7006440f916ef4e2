/*
 * Opens the object stored in the element's "gxobject" attribute through the document manager,
 * using default open options.
 */
using System;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;

namespace SELDAZO.Patterns.FendaVio.Editor
{
	class CommandOpenObject : PatternEditorCommand	
	{
		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			// The as cast yields null when the attribute holds anything other than a WebPanel.
			WebPanel wp = this.BaseElement.Attributes[ "gxobject" ] as WebPanel;
			UIServices.DocumentManager.OpenDocument(wp, new OpenDocumentOptions());
		}

		public override string Text
		{
			
			get { return "Open Object"; }
		}
	}
}
