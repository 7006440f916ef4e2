/*
 * Opens, in the document manager, the knowledge-base object referenced by the element's
 * "dynamicLayout" property.
 */
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Properties;
using Artech.Architecture.Common.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandOpenDynamicLayout : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Messages.CmdOpenDynamicLayout;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            // The object is read from the property at call time and opened with default
            // OpenDocumentOptions.
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
        }
    }
}
