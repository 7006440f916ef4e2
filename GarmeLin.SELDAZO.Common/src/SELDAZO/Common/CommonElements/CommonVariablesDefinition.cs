/*
 * Fills a shared name-to-definition dictionary with generated variables and appends per-variable
 * code fragments to a StringBuilder. It works over four collections that a subclass supplies
 * through the abstract getters. For SDTs, business components and SDT items it builds a property
 * map whose "AttCollection" entry carries that entry's collection flag, then hands the map to the
 * variable factory. The three Items*Code methods use only the plain variables and pass the same
 * builder to each in collection order, so the fragments appear in that order.
 */
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using static Jalnora.SELDAZO.Common.Helpers.Helpers;
using GarmeLin.SELDAZO.Common.CommonElements;
using Jalnora.SELDAZO.Common.Helpers;
namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract class CommonVariablesDefinition
    {
        public abstract IBaseCollection<CommonVariableDefinition> GetVariables();
        public abstract IBaseCollection<CommonSDTDefinition> GetSdts();
        public abstract IBaseCollection<CommonBusinessComponentDefinition> GetBusinessComponents();
        public abstract IBaseCollection<SDTItemDefinition> GetSDTItems();
        /// <summary>
        /// Plain variables register themselves. The other kinds go through Helper.AddVariable keyed
        /// by their own name, so the dictionary is filled in the order variables, SDTs, business
        /// components, SDT items.
        /// </summary>
        public void DefineVariables(IDictionary<string, string> varDefinitions)
        {
            foreach (CommonVariableDefinition variable in GetVariables())
            {
                variable.DefineVariable(varDefinitions);
            }

            foreach (CommonSDTDefinition sdt in GetSdts())
            {
                // A root-module SDT uses its bare name; any other adds its module, so SDT Customer
                // in module Sales yields "Customer , Sales".
                string sdtFullName = sdt.GetSDT().Module.IsRoot
                    ? sdt.GetSDT().Name
                    : sdt.GetSDT().Name + " , " + sdt.GetSDT().Module.Name;

                var properties = new Dictionary<string, object>();
                properties["AttCollection"] = sdt.GetIsCollection();

                Helper.AddVariable(varDefinitions, sdt.GetName(),
                    Variables.Sdt(sdt.GetName(),
                    sdtFullName,
                    properties));
            }

            foreach (CommonBusinessComponentDefinition businessComponent in GetBusinessComponents())
            {
                var properties = new Dictionary<string, object>();
                properties["AttCollection"] = businessComponent.GetIsCollection();

                // Business components are built from their transaction rather than from an SDT
                // type name.
                Helper.AddVariable(varDefinitions, businessComponent.GetName(),
                     VariablesHelper.BusinessComponent(businessComponent.GetName(),
                     businessComponent.GetTransaction(),
                     properties));
            }

            foreach (SDTItemDefinition sdtItem in GetSDTItems())
            {
                var properties = new Dictionary<string, object>();
                properties["AttCollection"] = sdtItem.GetIsCollection();

                // SDT items pass the item object itself instead of a module-qualified name.
                Helper.AddVariable(varDefinitions, sdtItem.GetName(),
                    Variables.Sdt(sdtItem.GetName(),
                    sdtItem.GetSdtItem(),
                    properties));
            }
        }

        public void ItemsStartCode(StringBuilder sb)
        {
            foreach (CommonVariableDefinition variable in GetVariables())
            {
                variable.ItemStartCode(sb);
            }
        }

        public void ItemsLoadCode(StringBuilder sb)
        {
            foreach (CommonVariableDefinition variable in GetVariables())
            {
                variable.ItemLoadCode(sb);
            }
        }

        public void ItemsRefreshCode(StringBuilder sb)
        {
            foreach (CommonVariableDefinition variable in GetVariables())
            {
                variable.ItemRefreshCode(sb);
            }
        }
    }
}
