/*
 * Editor command that opens a selection dialog so the user can pick one or more attributes, then
 * adds one simpleOrder child under the current pattern element for each attribute picked, storing
 * it in that child's attribute value.
 */
using System.Collections.Generic;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Services;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandAddOrder : PatternEditorCommand
    {
        public override string Text
        {
            get { return Resources.Messages.CmdAddOrder; }
        }

        public override void Exec(CommandData cmdData)
        {
            AttributeVariableDialogInfo avDialogInfo = new AttributeVariableDialogInfo();

            // The dialog is limited to attributes and allows several picks, so one run of the
            // command can add many orders.
            avDialogInfo.Filter = TypedObjectKind.Attribute;
            avDialogInfo.MultiSelection = true;
            IList<object> selected;
            selected = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(avDialogInfo);
            // A null result adds nothing; each returned item is cast to Attribute in the loop
            // below.
            if (selected != null)
            {
                foreach (Attribute att in selected)
                {
                    //Add element <SimpleOrder> for each selected attribute
                    ((PatternInstanceElement)this.BaseElement.Children.AddNewElement("simpleOrder")).Attributes["attribute"] = att;
                }
            }
        }
    }
}
