/*
 * Opens a preview window for the pattern element this command belongs to, choosing the preview
 * provider by the element's type. Query controls the command's visibility through
 * supportedElements.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Diagram;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Custom;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils.Preview;

namespace GarmeLin.GarroTix.Editor
{
	partial class CommandShowPreview : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return "Show Preview";
			}
		}

		/// <summary>
		/// EntityManager elements get their own provider, WorkWith and SubWorkWith share the grid
		/// provider, and any other type opens nothing.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			//Get the element where the command is inserted
			if (BaseElement.Type == "EntityManager")
				LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider(BaseElement));
			else if(BaseElement.Type== "WorkWith" || BaseElement.Type == "SubWorkWith")
				LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider(BaseElement));
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The base query runs first, so visibility is then set from supportedElements.
			base.Query(cmdData, status);
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
