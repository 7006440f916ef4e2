/*
 * Opens the object referenced by the element's gxobjectReference attribute. Unlike
 * CommandOpenGXObject, which reads an object from gxobject, this reads a reference. Query sets
 * None when the reference is null and otherwise keeps the incoming state.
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
    class CommandOpenUserDefinedObject: PatternEditorCommand
    {

        public CommandOpenUserDefinedObject(Artech.Packages.Patterns.Objects.PatternInstanceElement onElement)
            : base(onElement)
        {

        }
        public override string Text
        {
            get { return GarmeLin.GarroTix.Resources.Messages.CmdOpenUserDefinedObject; }
        }

        public override void Exec(CommandData cmdData)
        {
            // GetKBObject resolves the reference against the instance's model, and the resulting
            // object is passed to OpenDocument.
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("gxobjectReference").GetKBObject(BaseElement.Instance.Model), 
                                                    new OpenDocumentOptions());
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (BaseElement.Attributes.GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("gxobjectReference") == null)
            {
                status.State = CommandState.None;
            }
        }
    }
}
