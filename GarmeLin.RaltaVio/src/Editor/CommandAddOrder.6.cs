/*
 * Lets the user pick several attributes in the attribute and variable selection dialog, then
 * appends one simpleOrder child to the base element for each pick and stores that attribute in its
 * attribute property.
 */
using System.Collections.Generic;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Services;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandAddOrder : PatternEditorCommand
    {
        public override string Text
            => Resources.Messages.CmdAddOrder;

        public override void Exec(CommandData cmdData)
        {
            AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
            info.Filter = TypedObjectKind.Attribute;
            info.MultiSelection = true;
            IList<object> attributesselected = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);

            // A null result means nothing was chosen, so no children are added and the element
            // stays unchanged.
            if (attributesselected != null)
            {
                // The order of the returned list sets the order of the new children.
                foreach (Attribute attr in attributesselected)
                {
                    PatternInstanceElement order = BaseElement.Children.AddNewElement("simpleOrder");
                    order.Attributes["attribute"] = attr;
                }
            }
        }
    }
}
