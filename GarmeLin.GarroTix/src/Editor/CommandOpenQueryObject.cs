/*
 * Opens the query object referenced by the element. Both methods read the reference through
 * QueryObjectProperty from the element's attributes. Query sets None when the reference is null
 * and otherwise leaves the incoming state.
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
    class CommandOpenQueryObject : PatternEditorCommand
    {

        public CommandOpenQueryObject(Artech.Packages.Patterns.Objects.PatternInstanceElement onElement)
            : base(onElement)
        {

        }
        public override string Text
        {
            get { return LanviRa.Resources.Messages.CmdOpenQueryObject; }
        }

        public override void Exec(CommandData cmdData)
        {
            // The reference is resolved with GetKBObject against the instance's model on each
            // Exec, so the object the reference points to at that moment is the one opened.
            UIServices.DocumentManager.OpenDocument(QueryObjectProperty.Instance.GetValue(BaseElement.Attributes).GetKBObject(BaseElement.Instance.Model), 
                                                    new OpenDocumentOptions());
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            if (QueryObjectProperty.Instance.GetValue(BaseElement.Attributes) == null)
            {
                status.State = CommandState.None;
            }
        }
    }
}
