/*
 * Opens the web panel held in the selected element's "webComponent" property in the document
 * manager. Query disables the command when the separate "webComponentReference" property is null.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
	class CommandOpenPopOverPanel : PatternEditorCommand
	{
 		public override string Text { get { return Messages.CommandOpenPopOverPanel; } }

		public override void Exec(CommandData cmdData)
		{
			((IDocumentManagerService)UIServices.DocumentManager).OpenDocument(((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
        }

        /// <summary>
        /// Query sets only Disabled, and only when the reference is null; otherwise it leaves
        /// status.State as it was passed in.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<KBObjectReference>("webComponentReference") == null)
            {
                status.State = CommandState.Disabled;
            }
        }
    }
}
