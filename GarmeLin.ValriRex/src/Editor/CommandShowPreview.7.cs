/*
 * Adds a "Show Preview" command to the pattern editor. It is visible only for element types in
 * supportedElements, and when run it opens the preview window with a provider built around the
 * selected element.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Wizards;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using System.Windows.Forms;
using System.Linq;
using SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.Common.BusinessComponents;
using LanviRa.Utils.Preview;
using Artech.Common.Properties;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandShowPreview : PatternEditorCommand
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
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
		}

		/// <summary>
		/// base.Query runs first so the inherited status settings apply, then visibility is set by
		/// whether BaseElement.Type appears in supportedElements.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			status.Visible(supportedElements.Contains(this.BaseElement.Type));
			
		}
	}

}
