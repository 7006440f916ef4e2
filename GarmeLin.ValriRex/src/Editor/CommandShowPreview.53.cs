/*
 * Adds a "Show Preview" editor command that opens a preview window for the selected pattern
 * element. It is visible only when the element's type is in supportedElements.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using GarmeLin.ValriRex.Editor;
using SELDAZO.Packages.Editors.UI;
using System.Runtime.CompilerServices;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.ValriRex.Editor
{
	internal class CommandShowPreview : PatternEditorCommand
	{
		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{
				return "Show Preview";
			}

		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			// Wraps the current element in a new preview provider for the preview window and
			// ignores the window that is returned.
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(this.BaseElement));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The base query runs first, and its visibility is then replaced by the
			// supportedElements check.
			base.Query(cmdData, status);
			status.Visible(supportedElements.Contains(this.BaseElement.Type));
		}
	}
}
