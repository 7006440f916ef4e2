/*
 * Lets the user pick one or more attributes in a selection dialog and turns each pick into a new
 * filterAttribute child of the pattern element being edited. Each new element is named after its
 * attribute and based on it, and some of its settings are derived from the attribute's properties.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Enums;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Services;
using GarmeLin.GarroTix.Resources;
using GarmeLin.K2B.Common;
using Artech.Packages.Patterns;

using Artech.Common.Properties;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandAddFilterVariable : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
    {
        public override string Text { get { return Messages.CmdAddFilterVariable; } }

        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
            info.Filter = TypedObjectKind.Attribute;
            // The dialog is limited to attributes because the loop below casts every returned item
            // to Attribute.
            info.MultiSelection = true;

            IList<Object> attrList = Jalnora.Genexus.Common.Services.GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);
            
            // A null result adds nothing; otherwise one element is appended per returned item, in
            // list order.
            if (attrList != null)
            {
                foreach (Attribute a in attrList)
                {
                    PatternInstanceElement patternInstanceElement = (PatternInstanceElement)this.BaseElement.Children.AddNewElement("filterAttribute");
                    
                    patternInstanceElement.Attributes["name"] = a.Name;
                    patternInstanceElement.Attributes["basedOn"] = a;
                    
                    // Only an attribute whose ControlType property reads 0 gets allValue set to
                    // true; any other value leaves allValue unset here.
                    if (a.GetPropertyValue<int>("ControlType") == 0)
                        patternInstanceElement.Attributes["allValue"] = true;

                    // Date and datetime attributes get a DateRange filter type; for every other
                    // type filterType is left unset.
                    if (a.Type == eDBType.DATE || a.Type == eDBType.DATETIME)
                        patternInstanceElement.Attributes["filterType"] = "DateRange";
                }
            }
        }
    }    
}
