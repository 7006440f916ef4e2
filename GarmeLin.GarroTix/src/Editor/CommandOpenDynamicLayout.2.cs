/*
 * Opens, in the document manager, the KB object stored in the selected element's dynamicLayout
 * property, with the command labelled by a resource message.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Packages.Patterns.Custom;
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

        /// <summary>
        /// Query is not overridden, so whether this command is enabled follows the base
        /// PatternEditorCommand.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            UIServices.DocumentManager.OpenDocument((this.BaseElement).Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
        }
    }
}
