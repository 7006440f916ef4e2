/*
 * Adds a Show Preview command to the pattern editor that opens the preview window with a provider
 * built around the current element.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils.Preview;
using Artech.Packages.Patterns.Parts;

using GarmeLin.ValriRex.Resources;
using GarmeLin.GarroTix.Editor;
using System.CodeDom.Compiler;

namespace GarmeLin.ValriRex.Editor
{
	class CommandShowPreview : PatternEditorCommand
	{
		public override string Text
		{
			get { return "Show Preview"; }
		}
		public override void Exec(CommandData cmdData)
		{
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(this.BaseElement));
		}


		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Keeps the base status handling, then sets visibility so the command shows only when
			// the element's Type is in supportedElements.
			base.Query(cmdData, status);

			status.Visible(supportedElements.Contains(this.BaseElement.Type));
		}
	}
}
