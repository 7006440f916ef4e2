/*
 * Opens the web panel held in the element's "webComponent" attribute and is disabled when the
 * element has no "webComponentReference" value.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenPopOverPanel : PatternEditorCommand
    {
        #region Properties

        public override string Text
        {
            get
            {
                return LanviRa.Resources.Messages.CommandOpenPopOverPanel;
            }
        }
        #endregion Properties

        #region Public methods

        public override void Exec(CommandData cmdData)
        {
            // The web panel is taken directly from the attribute and opened with default options.
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.WebPanel>("webComponent"), new OpenDocumentOptions());
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Query only ever sets Disabled; when a reference is present, the state keeps whatever
            // value the caller passed in.
            if (BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("webComponentReference") == null)
                status.State = CommandState.Disabled;
        }
        #endregion Public methods
    }
}
