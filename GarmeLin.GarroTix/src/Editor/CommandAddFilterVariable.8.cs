/*
 * Adds a pattern editor command that opens a multi-select attribute picker and appends one
 * filterAttribute element under the base element for each chosen attribute. Each new element has
 * allValue or filterType preset from the attribute's properties.
 */
using System.Collections.Generic;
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
    /// <summary>
    /// Allows attributes to be selected from the GeneXus knowledge base and added
    /// by the editor as filter attributes of the base element.
    /// </summary>
    internal class CommandAddFilterVariable : PatternEditorCommand
    {
        public override string Text => Messages.CmdAddFilterVariable;

        public override void Exec(CommandData cmdData)
        {
            var attributeVariableDialogInfo = new AttributeVariableDialogInfo
            {
                Filter = TypedObjectKind.Attribute,
                MultiSelection = true
            };
            IList<object> selectedAttributes =
                GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(attributeVariableDialogInfo);
            // A null result from the picker adds nothing; repeated selections add new elements
            // even if a matching filter already exists.
            if (selectedAttributes != null)
            {
                foreach (Attribute sa in selectedAttributes)
                {
                    var fltEl = (PatternInstanceElement) BaseElement.Children.AddNewElement("filterAttribute");
                    fltEl.Attributes["name"] = sa.Name;
                    fltEl.Attributes["basedOn"] = sa;

                    // Only attributes whose ControlType is 0 get allValue set to true.
                    if (sa.GetPropertyValue<int>("ControlType") == 0)
                        fltEl.Attributes["allValue"] = true;

                    // Only DATE and DATETIME attributes get the DateRange filter type; all others
                    // leave filterType unset.
                    if (sa.Type == eDBType.DATE ||
                        sa.Type == eDBType.DATETIME)
                        fltEl.Attributes["filterType"] = "DateRange";
                }
            }
        }
    }
}
