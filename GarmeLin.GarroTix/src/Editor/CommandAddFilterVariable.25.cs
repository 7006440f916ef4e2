/*
 * Lets the user pick one or more attributes in a selection dialog and adds one filterAttribute
 * child under the editor's current element for each pick. Each new child is named after its
 * attribute and keeps a reference to it, with defaults set from the attribute's control type and
 * data type.
 */
using System;
using System.Collections.Generic;

using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Services;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandAddFilterVariable : PatternEditorCommand
    {
        public override string Text => Messages.CmdAddFilterVariable;

        public override void Exec(CommandData cmdData)
        {
            AttributeVariableDialogInfo attVarDialogProperties = new AttributeVariableDialogInfo();
            attVarDialogProperties.Filter = TypedObjectKind.Attribute;
            attVarDialogProperties.MultiSelection = true;
            // The filter limits the dialog to attributes and allows several to be picked, and the
            // call returns the chosen items; when it returns null, nothing is added.
            IList<object> attVars = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(attVarDialogProperties);
            if (attVars != null)
            {
                foreach (Jalnora.Genexus.Common.Objects.Attribute part in attVars)
                {
                    PatternInstanceElement filter = BaseElement.Children.AddNewElement("filterAttribute");
                    filter.Attributes["name"] = part.Name;
                    filter.Attributes["basedOn"] = part;
                    if (part.GetPropertyValue<int>("ControlType") == 0)
                    {
                        filter.Attributes["allValue"] = true;
                    }
                    // Date and datetime attributes both get the DateRange filter type; any other
                    // type leaves filterType unset.
                    if (part.Type == eDBType.DATE || part.Type == eDBType.DATETIME)
                    {
                        filter.Attributes["filterType"] = "DateRange";
                    }
                }
            }
        }
    }
}
