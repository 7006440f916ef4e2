/*
 * Opens, through the IDE document manager, the KB object stored in the element's dynamicLayout
 * property, using default open options. Text supplies the command label from the resources.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenDynamicLayout : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdOpenDynamicLayout; }
        }

        public override void Exec(CommandData cmdData)
        {
            // The value is read as a KBObject from the element's attributes, cast to
            // PropertiesObject.
            UIServices.DocumentManager.OpenDocument(((BaseElement as PatternInstanceElement).Attributes as Jalnora.Common.Properties.PropertiesObject).GetPropertyValue<Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
        }
    }
}
