/*
 * Adds a Show Preview command that opens a preview window built from the selected element. The
 * command is visible only for element types listed in supportedElements.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;
using System.Linq;
using System.Runtime.CompilerServices;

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
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(base.BaseElement));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The base Query runs first and sets the status. Visibility is then limited to the
			// supported element types.
			base.Query(cmdData, status);
			status.Visible(supportedElements.Contains(base.BaseElement.Type));
		}
	}
}
