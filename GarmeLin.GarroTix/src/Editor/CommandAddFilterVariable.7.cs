/*
 * Lets the user pick one or more attributes in a selection dialog, then adds a filterAttribute
 * child under the editor's current element for each one, named after that attribute and based on
 * it. Attributes whose ControlType property reads 0 also get allValue set, and date or datetime
 * attributes get a DateRange filter type.
 */
using System.ComponentModel.Design;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
namespace GarmeLin.GarroTix.Editor
{
    class CommandAddFilterVariable : PatternEditorCommand
    {
        public override string Text => GarmeLin.GarroTix.Resources.Messages.CmdAddFilterVariable;
        public override void Exec(CommandData cmdData)
        {
            var AttributeVariableDialogInfo = new AttributeVariableDialogInfo();
            AttributeVariableDialogInfo.Filter = TypedObjectKind.Attribute;
            AttributeVariableDialogInfo.MultiSelection = true;
            var AttributeVariable = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(AttributeVariableDialogInfo);
            // A null result adds no elements.
            if (AttributeVariable != null)
            {
                foreach (Attribute attVar in AttributeVariable)
                {
                    var v = (BaseElement.Children.AddNewElement("filterAttribute")).Attributes;
                    v["name"] = attVar.Name;
                    v["basedOn"] = attVar;
                    // Any other ControlType leaves allValue unset rather than false.
                    if (attVar.GetPropertyValue<int>("ControlType") == 0)
                    {
                        v["allValue"] = true;
                    }
                    // This check is independent of the one above, so a date attribute with
                    // ControlType 0 gets both settings.
                    if (attVar.Type == eDBType.DATE || attVar.Type == eDBType.DATETIME)
                    {
                        v["filterType"] = "DateRange";
                    }
                }
            }
        }
    }
}
