/*
 * Lets the user pick one or more attributes in the attribute-only selection dialog and appends a
 * "simpleOrder" child to the current element for each, storing the attribute in its "attribute"
 * setting.
 */
using System.Collections.Generic;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Services;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.Common.Properties;
using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandAddOrder : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdAddOrder; }
        }

        public override void Exec(CommandData cmdData)
        {
            AttributeVariableDialogInfo dialogInfo = new AttributeVariableDialogInfo();
            dialogInfo.Filter = TypedObjectKind.Attribute;
            dialogInfo.MultiSelection = true;
            IList<object> returnObjects = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(dialogInfo);

            // When the dialog returns null nothing is added; otherwise one order is appended per
            // selected attribute, in the order returned, with no check for an existing order on
            // the same attribute.
            if (returnObjects != null)
            {
                foreach (Attribute att in returnObjects)
                {
                    PatternInstanceElement order = (PatternInstanceElement)this.BaseElement.Children.AddNewElement("simpleOrder");
                    order.Attributes["attribute"] = att;
                }
            }
        }
    }
}
