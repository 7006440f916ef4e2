/*
 * Adds a filter for the attribute held by the selected element to its Prompt's filter node, and
 * decides when that action is shown and enabled. Query shows the command only when the element
 * sits under an "Attributes" node whose parent is a "Prompt", and enables it only if no matching
 * filter displayed in Filters exists yet. Exec finds the grandparent's "Filter" child or creates
 * one, appends a "filterAttribute" element named after the attribute, lets ConfigureFilter adjust
 * it, and then sets allValue and filterType from the attribute's own properties.
 */
using Artech.Architecture.UI.Framework.PopupActions;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using Artech.Common.Services;
using GarmeLin.RaltaVio.Resources;
using System.Linq;
using Artech.Architecture.Common.Objects;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.K2B.Common;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandAddFilterForAttribute : PatternEditorCommand
    {
        public override string Text
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return Messages.CmdAddFilterForAttribute; }
        }

        public override System.Drawing.Image Image
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return Icons.Filters.ToBitmap(); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            // If the "attribute" entry is missing or of another type, the cast yields null and
            // Exec adds nothing.
            Jalnora.Genexus.Common.Objects.Attribute attribute = BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;

            PatternInstanceElement filtersNode = null;
            // The filter node is searched among the grandparent's children, which are the siblings
            // of the element's parent.
            if (BaseElement.Parent != null && BaseElement.Parent.Parent != null && BaseElement.Parent.Parent.Children != null)
                filtersNode = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

            // A filter node is created only in the same Prompt/Attributes layout that Query
            // requires; in any other layout without a filter node, Exec leaves the instance
            // unchanged.
            if (filtersNode == null && BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
                filtersNode = (PatternInstanceElement)BaseElement.Parent.Parent.Children.AddNewElement("filter");

            if (filtersNode != null && attribute != null)
            {
                PatternInstanceElement filterAttElement = (PatternInstanceElement)filtersNode.Children.AddNewElement("filterAttribute");
                filterAttElement.Attributes["name"] = attribute.Name;
                filterAttElement.Attributes["basedOn"] = attribute;

                // ConfigureFilter runs after name and basedOn are set, so overrides can read them.
                // It runs before allValue and filterType are written, so those lines overwrite
                // anything an override stored under those keys whenever their conditions hold.
                ConfigureFilter(filterAttElement);

                // A ControlType of 0 adds an all-values option to the filter; any other control
                // type leaves allValue unset.
                if (attribute.GetPropertyValue<int>("ControlType") == 0)
                    filterAttElement.Attributes["allValue"] = true;

                // Date and datetime attributes get a range filter instead of a single value.
                if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
                    filterAttElement.Attributes["filterType"] = "DateRange";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void ConfigureFilter(Jalnora.Packages.Patterns.Objects.PatternInstanceElement filterAttElement)
        {
            //Extend me!!!
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);

            if (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
            {
                status.Visible(true);
                
                // The command is disabled once this attribute already has a filter shown in
                // Filters, which keeps the same attribute from being added there twice.
                if (FilterExistsForAttribute() == false)
                    status.Enable(true);
                else
                    status.Enable(false);
            }
            else
            {
                status.Visible(false);
                status.Enable(false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool FilterExistsForAttribute()
        {
            Jalnora.Packages.Patterns.Objects.PatternInstanceElement filtersNode = BaseElement.Parent.Parent.Children.FirstOrDefault(c=> c.Type == "Filter");

            if (filtersNode != null)
            {
                Jalnora.Architecture.Common.Objects.KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as Jalnora.Architecture.Common.Objects.KBObjectReference;
                // Two references match when both the entity key Id and the Type are equal. Filters
                // whose displayIn is anything other than Filters are skipped, and filters without
                // a basedOnReference never match.
                return
                    filtersNode.SelectElements("//filterAttribute")
                        .Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Filters)
                        .Select(f => f.Attributes["basedOnReference"] as Jalnora.Architecture.Common.Objects.KBObjectReference)
                        .Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
            }
            // Without a filter node no filter can exist yet, so the command stays enabled.
            return false;
        }
    }//class
}//ns
