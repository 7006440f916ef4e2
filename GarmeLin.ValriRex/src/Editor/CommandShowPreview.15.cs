/*
 * Provides a Show Preview command that wraps the selected element in a
 * ValriRexPatternPreviewProvider and hands it to LanviRaPreviewWindow.GetPreviewWindow.
 */
using System;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using GarmeLin.ValriRex.Resources;
using System.Windows.Forms;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils.Preview;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandShowPreview : PatternEditorCommand 
	{
		public override string Text
		{
			get { return "Show Preview"; }
		}
		public override void Exec(CommandData cmdData)
		{
			ValriRexPatternPreviewProvider trnFormPreviewProvider = new ValriRexPatternPreviewProvider(BaseElement);
			LanviRaPreviewWindow.GetPreviewWindow(trnFormPreviewProvider);
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			// Runs after base.Query, so this visibility setting comes last: the command shows only
			// for element types contained in supportedElements.
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
