/*
 * Opens the web panel attached to a pattern instance element, and disables the command when the
 * element holds no web component reference.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
    #region
    internal class CommandOpenPopOverPanel : PatternEditorCommand 
    {
        public override string Text
        { 
            get { return Messages.CommandOpenPopOverPanel;} 
        }

        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement editorPropertiesElement = (PatternInstanceElement)this.BaseElement;

            // Opens the WebPanel stored in the "webComponent" property, which is a different
            // property from the "webComponentReference" that Query checks.
            UIServices.DocumentManager.OpenDocument(
                ((PropertiesObject)editorPropertiesElement.Attributes).GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            PatternInstanceElement editorPropertiesElement = (PatternInstanceElement)this.BaseElement;

            // State is only ever set to Disabled here; when the reference is present, the state is
            // left unchanged.
            if (((PropertiesObject)editorPropertiesElement.Attributes).GetPropertyValue<KBObjectReference>("webComponentReference") == null)
                status.State = CommandState.Disabled;
        }
    }
    #endregion
}
