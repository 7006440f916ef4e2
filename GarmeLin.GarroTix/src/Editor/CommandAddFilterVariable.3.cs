/*
 * Adds one filter element to the pattern element this command acts on for each attribute the user
 * picks in a multi-select attribute dialog. Exec builds the dialog request and shows it. For each
 * returned attribute it appends a filterAttribute child and fills in its name and base attribute.
 * Depending on the attribute, it also sets the allValue and filterType settings.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.CustomViews.Legacy;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Collections.Generic;

namespace GarmeLin.GarroTix.Editor
{
    class CommandAddFilterVariable : PatternEditorCommand
    {
        public override string Text => Resources.Messages.CmdAddFilterVariable;

        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
            info.Filter = TypedObjectKind.Attribute;
            info.MultiSelection = true;
            // A null result leaves the element unchanged, because the loop below is skipped.
            IList<object> selected = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);

            if (selected != null)
            {
                foreach (Attribute selectedLoaded in selected)
                {
                    PatternInstanceElement RangeVariable = BaseElement.Children.AddNewElement("filterAttribute");
                    RangeVariable.Attributes["name"] = selectedLoaded.Name;
                    RangeVariable.Attributes["basedOn"] = selectedLoaded;
                    // Only attributes whose ControlType property reads 0 get allValue set to true;
                    // the other attributes keep the element's default.
                    if (selectedLoaded.GetPropertyValue<int>("ControlType") == 0)
                    {
                        RangeVariable.Attributes["allValue"] = true;
                    }
                    // Both DATE and DATETIME attributes become DateRange filters; every other type
                    // keeps the default filterType.
                    if (selectedLoaded.Type == eDBType.DATE || selectedLoaded.Type == eDBType.DATETIME)
                    {
                        RangeVariable.Attributes["filterType"] = "DateRange";
                    }
                }
            }
        }
    }
}
