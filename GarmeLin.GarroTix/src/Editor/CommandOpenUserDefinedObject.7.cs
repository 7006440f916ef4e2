/*
 * Editor command that opens the object referenced by the selected element's gxobjectReference
 * property. Query disables the command while that reference is unset.
 */
using GarmeLin.GarroTix;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Architecture.UI.Framework.Services;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandOpenUserDefinedObject: PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Resources.Messages.CmdOpenUserDefinedObject;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            // The stored KBObjectReference is resolved against the pattern instance's model before
            // it is opened with default options.
            UIServices.DocumentManager.OpenDocument(((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<KBObjectReference>("gxobjectReference").GetKBObject(this.BaseElement.Instance.Model), new OpenDocumentOptions());
        }

        /// <summary>
        /// The status is changed only when the reference is null. Otherwise it is left as it
        /// arrived.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (((PropertiesObject)this.BaseElement.Attributes).GetPropertyValue<KBObjectReference>("gxobjectReference") == null)
            {
                status.State = CommandState.Disabled;
            }
        }
    }
}
