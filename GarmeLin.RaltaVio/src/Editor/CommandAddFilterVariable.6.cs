/*
 * Lets the user pick attributes in a dialog and adds one filterAttribute child under the base
 * element for each attribute picked. Each new filter is named after its attribute and based on it.
 * The attribute's control type and data type then decide whether extra settings are applied. A
 * private helper builds condition text from an attribute's data type and a configured
 * string-search template.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using System.Windows.Forms;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Static;
using Artech.Packages.Patterns.Helpers;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandAddFilterVariable : PatternEditorCommand
    {
        public override string Text => Messages.CmdAddFilterVariable;

        public override void Exec(CommandData cmdData)
        {
	       	// The dialog only offers attributes and allows several to be picked, so one run of the
	       	// command can add many filters.
	       	AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
	        info.Filter = TypedObjectKind.Attribute;
	        info.MultiSelection = true;
	        var objs = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);
            // A null result from the dialog leaves the element unchanged.
            if (objs != null)
            {
                foreach (Jalnora.Genexus.Common.Objects.Attribute att in objs)
                {
                    // Elements are added in the order the dialog returns them. Existing filters on
                    // the same attribute are not checked, so running the command again adds
                    // another element.
                    PatternInstanceElement filter = (PatternInstanceElement)this.BaseElement.Children.AddNewElement("filterAttribute");
					filter.Attributes["name"] = att.Name;
					filter.Attributes["basedOn"] = att;
                    // Only attributes whose ControlType property reads 0 get allValue set; any
                    // other value leaves that setting untouched.
                    if (att.GetPropertyValue<int>("ControlType") == 0)
                    {
						filter.Attributes["allValue"] = true;
					}
					// Both DATE and DATETIME attributes get a DateRange filter type; every other
					// data type keeps the default.
					if (att.Type == eDBType.DATETIME || att.Type == eDBType.DATE){
						filter.Attributes["filterType"] = "DateRange";
					}
				}
            }
        }

        private IEnumerable<string> CreateConditions(Jalnora.Genexus.Common.Objects.Attribute att)
        {
            List<string> lstReturn = new List<string>();
            switch(att.Type)
            {
                case eDBType.DATETIME:
                case eDBType.DATE:
                    string oper = ">=";
                    lstReturn.Add(string.Format("{0} {1} &From{0} when not &From{0}.IsEmpty()", att.Name, oper));
                    oper = "<=";
                    lstReturn.Add(string.Format("{0} {1} &To{0} when not &To{0}.IsEmpty()", att.Name, oper));
                    break;
                case eDBType.NUMERIC:
                case eDBType.INTEGER:
                    oper = "=";
                    lstReturn.Add(string.Format("{0} {1} &{0} when not &{0}.IsEmpty()", att.Name, oper));
                    break;
                default:
                    string strSearch = K2BGeneralSettings.GetK2BGeneralSettings(att.Model).GetPropertyValue<string>("StringSearch");
                    strSearch = strSearch.Replace("<attName>", att.Name);
                    strSearch = strSearch.Replace("<varName>", att.Name);
                    lstReturn.Add(string.Format("{0} when not &{1}.IsEmpty()", strSearch, att.Name));
                    break;
            }
            return lstReturn;
        }
    }
}
