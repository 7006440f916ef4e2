/*
 * Opens a preview window for the current pattern element, choosing the preview provider from the
 * element's type. Query shows the command only for element types listed in supportedElements.
 */
using System;
using System.Linq;

using Artech.Architecture.Common.Entities;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Structure;
using Artech.Udm.Framework;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.ObjectDesigner.Forms.PluginsDistributions.K2B_BC;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Architecture.UI.Framework.Services;



namespace GarmeLin.GarroTix.Editor
{
    class CommandShowPreview : PatternEditorCommand
    {
		public override string Text
		{
			get
			{
				return "Show Preview";
			}
		}

		public override void Exec(CommandData cmdData)
		{
			string elementType = BaseElement.Type;
			// EntityManager gets an entity manager preview and WorkWith or SubWorkWith get a grid
			// preview; any other type does nothing.
			if (elementType == "EntityManager")
			{
				LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider(BaseElement));
			}
			else if ((elementType == "WorkWith")|| (elementType == "SubWorkWith"))
			{
				LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider(BaseElement));
			}
		}

		public override void Query(CommandData cmdData, Common.Framework.Commands.CommandStatus status)
		{
			base.Query(cmdData, status);

			// Visibility is set after base.Query runs, so this value is the one that takes effect.
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
