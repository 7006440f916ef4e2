/*
 * Adds filter entries to the pattern element the command acts on, one per attribute the user
 * picks. It opens the attribute/variable selection dialog limited to attributes with multiple
 * selection allowed. For each returned attribute, a filterAttribute child is created that records
 * the attribute's name and the attribute itself. Two optional settings depend on the attribute:
 * allValue and a date-range filter type.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandAddFilterVariable : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdAddFilterVariable; }
        }

        public override void Exec(CommandData cmdData)
        {
            AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
            info.Filter = TypedObjectKind.Attribute;
            info.MultiSelection = true;
            var attributes = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);
            // A null result from the dialog leaves the element's children unchanged.
            if (attributes == null)
                return;
            foreach (Attribute a in attributes)
            {
                PatternInstanceElement p = this.BaseElement.Children.AddNewElement("filterAttribute");
                p.Attributes["name"] = a.Name;
                p.Attributes["basedOn"] = a;
                // Any ControlType value other than zero leaves allValue unset on the new filter.
                if (a.GetPropertyValue<int>("ControlType") == 0)
                {
                    p.Attributes["allValue"] = true;
                }
                // DATE and DATETIME attributes both get the DateRange filter type; all other types
                // keep the default.
                if (a.Type == Genexus.Common.eDBType.DATE || a.Type == Genexus.Common.eDBType.DATETIME)
                {
                    p.Attributes["filterType"] = "DateRange";
                }
            }
        }
    }
}
