/*
 * Opens a preview window for the selected element through a ValriRexPatternPreviewProvider built
 * on it. Query keeps the base status and makes the command visible only on "TrnForm" elements.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Preview;
using SELDAZO.Packages.Editors.UI;

namespace GarmeLin.ValriRex.Editor
{
	public class CommandShowPreview : PatternEditorCommand
	{
		/// <summary>
		/// Query checks the element type against this list, so adding a type name here makes the
		/// command visible for that type.
		/// </summary>
		private readonly string[] supportedElements = new string[] { "TrnForm" };

		public CommandShowPreview(PatternInstanceElement onElement)
			: base(onElement)
		{
		}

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

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
