/*
 * Adds a Show Preview editor command that opens a preview window with a
 * ValriRexPatternPreviewProvider built for the current element. The command is hidden for element
 * types not in supportedElements.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Common.Framework.Commands;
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
			global::SELDAZO.Packages.Editors.UI.LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(BaseElement));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The base Query runs first, so the visibility set on the next line is applied after
			// whatever the base sets.
			base.Query(cmdData, status);
			status.Visible(supportedElements.Contains(BaseElement.Type));
		}
	}
}
