/*
 * Adds a preview command to the pattern editor that opens the preview window for the selected
 * element. Exec wraps the element in a preview provider for that window, and Query hides the
 * command for element types outside a supported set.
 */
using System;
using System.Linq;

using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns;
using GarmeLin.ValriRex.Resources;
using GarmeLin.ValriRex.Editor;
using GarmeLin.ValriRex.Definition;

using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common.Forms;
using SELDAZO.Packages.Editors.UI;
using Artech.Packages.Patterns.Base;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections.Generic;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Common.Framework.Icons;
using Artech.Architecture.Common.Services;
using Artech.Common.Services;
using LanviRa.Utils;
using LanviRa.Utils.Preview;

namespace GarmeLin.ValriRex.Editor
{
	/// <summary>
	/// Custom pattern editor command, shows a preview of the selected element. 
	/// </summary>
	internal partial class CommandShowPreview : PatternEditorCommand
	{
        #region Properties

        public override string Text
		{
			get
			{
				// The caption is a fixed English literal rather than a resource string.
				return "Show Preview";
			}
		}

        #endregion

        #region Overriden Methods

        public override void Exec(CommandData cmdData)
		{
			// A new provider is built around the current element on each run and passed to the
			// window's static GetPreviewWindow.
			LanviRaPreviewWindow.GetPreviewWindow(new ValriRexPatternPreviewProvider(this.BaseElement));			
		}

		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            // Base handling runs first, and the visibility is then overwritten by whether the
            // element's Type is in supportedElements.
            base.Query(cmdData, status);
            status.Visible(supportedElements.Contains(this.BaseElement.Type));
        }
        #endregion
    }
}
