/*
 * Adds filter entries to the edited pattern element from a multi-select picker of data attributes
 * and variables. Exec opens the picker, stops if it returns null, and then appends one
 * "filterAttribute" child to BaseElement for each chosen attribute, filling in its settings from
 * that attribute's control type and data type.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandAddFilterVariable : PatternEditorCommand
    {
        public override string Text => Messages.CmdAddFilterVariable;

        public override void Exec(CommandData cmdData)
        {
            // The picker is limited to data-typed items and lets the user choose several, so one
            // run can add many filters.
            AttributeVariableDialogInfo attributeVariableParms = new AttributeVariableDialogInfo()
            {
                Filter = TypedObjectKind.Data,
                MultiSelection = true
            };
            IList<object> list = ((ISelectAttributeVariableService)GenexusUIServices.SelectAttributeVariable).SelectAttributeVariable(attributeVariableParms);
            if (list is null)
            {
                return;
            }

            // Only selected items that are attributes get a filter; other item types are skipped.
            foreach (Attribute attribute in list.OfType<Attribute>())
            {
                // Each attribute gets its own new child; picking the same attribute twice adds two
                // separate filter entries.
                PatternInstanceElement patternInstanceElement = (PatternInstanceElement)BaseElement.Children.AddNewElement("filterAttribute");
                patternInstanceElement.Attributes["name"] = attribute.Name;
                patternInstanceElement.Attributes["basedOn"] = attribute;
                // Only attributes whose ControlType property reads 0 get allValue set to true; any
                // other value leaves it unset.
                if (attribute.GetPropertyValue<int>("ControlType") == 0)
                {
                    patternInstanceElement.Attributes["allValue"] = true;
                }
                // DATE and DATETIME attributes both get the "DateRange" filter type; every other
                // type keeps the default.
                if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
                {
                    patternInstanceElement.Attributes["filterType"] = "DateRange";
                }
            }
        }
    }
}
