/*
 * Opens the web panel held in the element's webComponent attribute. Query checks a different
 * attribute, webComponentReference. It sets None only when that reference is null and otherwise
 * leaves the status in the state it arrived with.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common; 
using LanviRa.Resources;
using Artech.Common.Properties; 

namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenPopOverPanel : PatternEditorCommand
    {

        public CommandOpenPopOverPanel(Artech.Packages.Patterns.Objects.PatternInstanceElement onElement)
            : base(onElement)
        {

        }
        public override string Text
        {
            get { return LanviRa.Resources.Messages.CommandOpenPopOverPanel; }
        }

        public override void Exec(CommandData cmdData)
        {
            // The attribute is read typed as WebPanel and handed straight to OpenDocument.
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<Artech.Genexus.Common.Objects.WebPanel>("webComponent"), 
                                                    new OpenDocumentOptions());
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (BaseElement.Attributes.GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("webComponentReference") == null)
            {
                status.State = CommandState.None;
            }
        }
    }
}
