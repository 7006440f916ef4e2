/*
 * Opens in the document manager the object stored in the selected pattern element's
 * "dynamicLayout" property, with default open options; no Query override is given here.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Objects;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandOpenDynamicLayout : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdOpenDynamicLayout; }
        }

        public override void Exec(CommandData cmdData)
        {
            // The property is read at execution time, so the element's current setting decides
            // which document opens.
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<KBObject>("dynamicLayout"),
                            new OpenDocumentOptions());
        }

    }
}
