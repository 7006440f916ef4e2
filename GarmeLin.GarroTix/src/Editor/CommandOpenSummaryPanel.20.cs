/*
 * Opens the panel named by the selected element's "summaryPanelReference" in the document manager.
 * That reference is resolved to a KB object against the pattern instance's model.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using GarmeLin.GarroTix.Resources;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenSummaryPanel : PatternEditorCommand
	{
		public override string Text { get { return Messages.CmdOpenSummaryPanel; } }

		/// <summary>
		/// GetKBObject is called directly on the property value, which Query checks for null before
		/// enabling.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			((IDocumentManagerService)UIServices.DocumentManager).OpenDocument(((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference").GetKBObject(this.BaseElement.Instance.Model), new OpenDocumentOptions());
        }

        /// <summary>
        /// Query only ever sets Disabled, and only when the reference is null; otherwise it keeps
        /// the incoming state.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<KBObjectReference>("summaryPanelReference") == null)
            {
                status.State = CommandState.Disabled;
            }
        }
    }
}
