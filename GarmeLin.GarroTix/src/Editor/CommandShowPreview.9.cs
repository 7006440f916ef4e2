/*
 * Pattern editor command that opens a preview window for the selected pattern element: Query shows
 * the command only when the element's Type is in supportedElements, and Exec picks a preview
 * provider by that Type string and passes it to LanviRaPreviewWindow.GetPreviewWindow.
 */
using System;
using System.Linq;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common.Editor;
using Artech.Packages.Patterns;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Collections;
using GarmeLin.K2B.Common.UI;
using Artech.UI.Framework.Actions;
using Artech.UI.Framework.Designers;
using Artech.Common.Helpers;
using System.Windows.Forms;
using ArtFramework = Artech.Architecture.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.UI.Editor;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils.Preview;
using LanviRa.Utils.Helpers;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandShowPreview : PatternEditorCommand
	{
		public override string Text
		{

			get { return "Show Preview"; }
		}

		public override void Exec(CommandData cmdData)
		{
			// Any Type other than the three listed matches no case, so the command then does
			// nothing.
			switch (BaseElement.Type)
			{
				// WorkWith and SubWorkWith share the grid-object preview provider, while
				// EntityManager gets its own provider below.
				case "WorkWith":
				case "SubWorkWith":
					LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider(this.BaseElement));
					break;
				case "EntityManager":
					LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider(this.BaseElement));
					break;
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Base status handling runs first, so the visibility set on the next line is applied
			// after it.
			base.Query(cmdData, status);

			status.Visible(supportedElements.Contains(BaseElement.Type));

		}

	}
}
