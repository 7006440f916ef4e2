/*
 * Opens the summary panel linked to a pattern instance element. Query disables the command when
 * the "summaryPanelReference" property is null. Exec resolves that same reference against the
 * instance's model to a KBObject and opens it in an editor document with default options.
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

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandOpenSummaryPanel : PatternEditorCommand
	{
		public override string Text {
			get { return Resources.Messages.CmdOpenSummaryPanel; }
		}

		public override void Exec(CommandData cmdData) {

            // Precondition: objRef is non-null. Query disables the command when it is null, and
            // Exec does not check it again.
            KBObjectReference objRef = ((PatternInstanceElement)this.BaseElement).Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference");
            // Resolving through the instance's Model turns the stored reference into the KBObject
            // that is handed to the document manager.
            KBObject obj = objRef.GetKBObject(((PatternInstanceElement)this.BaseElement).Instance.Model);
            UIServices.DocumentManager.OpenDocument(obj, new OpenDocumentOptions());
		}

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // A non-null reference leaves the status unchanged.
            if (((PatternInstanceElement)this.BaseElement).Attributes.GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
            {
                status.State = CommandState.Disabled;
            }
        }	
	}
}
