/*
 * Lets the user pick one or more attributes and adds a "filterAttribute" child to the current
 * element for each, named after and based on that attribute. A control type of 0 turns on the
 * "allValue" setting, and date or datetime attributes get a "DateRange" filter type. A helper
 * builds condition strings for an attribute according to its type, using variables named after the
 * attribute.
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
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Objects;
using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandAddFilterVariable : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdAddFilterVariable; }
        }

        public override void Exec(CommandData cmdData)
        {
            AttributeVariableDialogInfo dialogInfo = new AttributeVariableDialogInfo();
            dialogInfo.Filter = TypedObjectKind.Attribute;
            dialogInfo.MultiSelection = true;
            // A null result from the dialog leaves the element unchanged; each returned object is
            // cast to Attribute in the loop.
            IList<object> returnObjects = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(dialogInfo);

            if (returnObjects != null)
            {
                foreach (Attribute att in returnObjects)
                {
                    PatternInstanceElement filterAtt = (PatternInstanceElement)
                        this.BaseElement.Children.AddNewElement("filterAttribute");
                    filterAtt.Attributes["name"] = att.Name;
                    filterAtt.Attributes["basedOn"] = att;
                    // Reads the attribute's ControlType as an int; 0 sets allValue, and any other
                    // value leaves it unset.
                    if (att.GetPropertyValue<int>("ControlType") == 0)
                    {
                        filterAtt.Attributes["allValue"] = true;
                    }
                    if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
                    {
                        filterAtt.Attributes["filterType"] = "DateRange";
                    }
                }
            }
        }

        /// <summary>
        /// Date and datetime attributes give a lower and an upper bound, e.g. for OrderDate
        /// "OrderDate &gt;= &amp;FromOrderDate when not &amp;FromOrderDate.IsEmpty()" and the
        /// matching "&lt;=" with &amp;ToOrderDate; each condition is guarded by its variable not
        /// being empty.
        /// </summary>
        private IEnumerable<string> CreateConditions(Attribute att)
        {
            List<string> conditions = new List<string>();
            if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                string condition = ">=";
                conditions.Add(string.Format("{0} {1} &From{0} when not &From{0}.IsEmpty()",
                              att.Name, condition));
                condition = "<=";
                conditions.Add(string.Format("{0} {1} &To{0} when not &To{0}.IsEmpty()",
                              att.Name, condition));
            }
            else if (att.Type == eDBType.BOOLEAN ||
                     att.Type == eDBType.LONGINTEGER)
            {
                string condition = "=";
                conditions.Add(string.Format("{0} {1} &{0} when not &{0}.IsEmpty()",
                              att.Name, condition));
            }
            else
            {
                // Other types use the StringSearch template from the model's general settings,
                // with both <attName> and <varName> replaced by the attribute name, then guarded
                // by that variable not being empty.
                string filterCode = K2BGeneralSettings.GetK2BGeneralSettings(att.Model).GetPropertyValue<string>("StringSearch");

                filterCode = filterCode.Replace("<attName>", att.Name);
                filterCode = filterCode.Replace("<varName>", att.Name);

                conditions.Add(string.Format("{0} when not &{1}.IsEmpty()", filterCode, att.Name));
            }

            return conditions;
        }
    }
}
