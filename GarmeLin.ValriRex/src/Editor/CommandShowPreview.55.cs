/*
 * Adds a Show Preview command to the pattern editor that opens a preview window fed by a
 * ValriRexPatternPreviewProvider built from the selected element, and shows the command only for
 * element types found in supportedElements.
 */
using System;
using System.Linq;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using LanviRa.Utils.Preview;
using Jalnora.Common.Helpers;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.ValriRex.Editor
{
	class CommandShowPreview : PatternEditorCommand
	{
		#region Properties

		public override string Text 
		{ 
			get { return "Show Preview"; } 
		}
		



		#endregion

		#region OverridedMethods
		#region Public Overrridden Methods
		
		#region OverridedBaseCommandMethods

		public override void Exec(CommandData cmdData)
		{
			var item = global::SELDAZO.Packages.Editors.UI.LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The base status is set first; visibility is then narrowed by element type.
			base.Query(cmdData, status);

			status.Visible(supportedElements.Contains(BaseElement.Type));
		}

		#endregion

		#endregion

		#endregion
	}
}
