/*
 * Opens the WebPanel held in the pattern instance element's "webComponent" property. Query
 * disables the command when the element's "webComponentReference" property is null.
 */
using Artech.Packages.Patterns.Objects;
using Artech.Common.Properties;

using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Editor;
using Jalnora.SELDAZO.UI.Editors;
using System.Windows.Forms;
using LanviRa.HelpersUtils;
using Artech.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenPopOverPanel : PatternEditorCommand
	{
		public override string Text {
			get { return LanviRa.Resources.Messages.CommandOpenPopOverPanel; }
		}

		public override void Exec(CommandData cmdData) {
            // Exec reads "webComponent", a different property from the "webComponentReference"
            // that Query tests.
            UIServices.DocumentManager.OpenDocument(((PatternInstanceElement)this.BaseElement).Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
		}

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Only the null case sets a state; when the reference is present, status keeps
            // whatever state it already had.
            if (((PatternInstanceElement)this.BaseElement).Attributes.GetPropertyValue<KBObjectReference>("webComponentReference") == null)
            {
                status.State = CommandState.Disabled;
            }
        }
    }
}
