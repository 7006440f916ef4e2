/*
 * Opens the web panel held in the element's webComponent property as a document. The command is
 * disabled when the element's webComponentReference is null.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandOpenPopOverPanel : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Messages.CommandOpenPopOverPanel;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            // The panel opened comes from webComponent, while Query checks the separate
            // webComponentReference property.
            UIServices.DocumentManager.OpenDocument(((BaseElement)).Attributes.GetPropertyValue<WebPanel>("webComponent"), new OpenDocumentOptions());
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Only the null case sets a state; otherwise status keeps whatever state it arrived
            // with.
            if (((BaseElement)).Attributes.GetPropertyValue<KBObjectReference>("webComponentReference") == null)
            {
                status.State = CommandState.Disabled;
            }
        }
    }

}
