/*
 * Adds a filter entry for an attribute selected in a prompt's attribute list within the pattern
 * editor. Query shows the command only when the selected element's parent is "Attributes" and its
 * grandparent is "Prompt". It disables the command when FilterExistsForAttribute finds a matching
 * filter. Exec finds or adds the grandparent's filter child, appends a "filterAttribute" element
 * based on the attribute, and sets defaults from the attribute's control type and data type.
 */
using System;
using Artech.Common.Framework.Commands;
using GarmeLin.RaltaVio.Resources;
using LanviRa.Resources;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using System.Linq;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using Artech.Common.Framework.Presenters;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;

using Artech.Architecture.UI.Framework.Collectors;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandAddFilterForAttribute : PatternEditorCommand
    {
        public override string Text { get { return Messages.CmdAddFilterForAttribute; } }
        public override System.Drawing.Image Image { get { return LanviRa.Resources.Icons.Filters.ToBitmap(); } }

        public override void Exec(CommandData cmdData)
        {
            Jalnora.Genexus.Common.Objects.Attribute attribute;
            PatternInstanceElement filterAttElement;
            PatternInstanceElement filtersElement = null;

            // The lookup runs only when the parent, the grandparent and its children are all
            // present; otherwise filtersElement stays null.
            if (this.BaseElement.Parent != null && this.BaseElement.Parent.Parent != null && this.BaseElement.Parent.Parent.Children != null)
                filtersElement = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

            if (filtersElement == null
                && this.BaseElement.Parent.Type == "Attributes"
                && this.BaseElement.Parent.Parent.Type == "Prompt")
            {
                //There is no filters element yet, create one:
                filtersElement = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
            }

            if (filtersElement != null)
            {
                //Filter based on a prompt attribute:
                attribute = this.BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;

                if (attribute != null)
                {
                    filterAttElement = filtersElement.Children.AddNewElement("filterAttribute");
                    // For an attribute named CustomerId the new filter is named
                    // "CustomerId_Filter".
                    filterAttElement.Attributes["name"] = attribute.Name + "_Filter";
                    filterAttElement.Attributes["basedOn"] = attribute;
                    // The hook runs after name and basedOn are set but before allValue and
                    // filterType. Those later defaults overwrite any of the same keys the hook
                    // sets.
                    ConfigureFilter(filterAttElement);

                    // Only a ControlType property value of 0 sets allValue; any other value leaves
                    // it unset.
                    if (attribute.GetPropertyValue<int>("ControlType") == 0)
                        filterAttElement.Attributes["allValue"] = true;

                    // DATE and DATETIME attributes both get a "DateRange" filter; every other type
                    // keeps the filter's default type.
                    if (attribute.Type == Jalnora.Genexus.Common.eDBType.DATE || attribute.Type == Jalnora.Genexus.Common.eDBType.DATETIME)
                    {
                        filterAttElement.Attributes["filterType"] = "DateRange";
                    }
                }
            }
        }

        /// <summary>
        /// This is an empty extension point that subclasses override to adjust the new
        /// filterAttribute element.
        /// </summary>
        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);

            if (this.BaseElement.Parent.Type.Equals("Attributes"))
            {
                if (this.BaseElement.Parent.Parent.Type.Equals("Prompt"))
                {
                    status.Visible(true);

                    // The command is visible here but enabled only while no matching filter
                    // exists.
                    if (FilterExistsForAttribute())
                        status.Enable(false);
                    else
                        status.Enable(true);

                    return;
                }
            }

            // Any other placement hides and disables the command.
            status.Visible(false);
            status.Enable(false);
        }

        protected virtual bool FilterExistsForAttribute()
        {
            PatternInstanceElement filtersElement = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

            if (filtersElement != null)
            {
                KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;

                // Only descendant filterAttribute elements whose displayIn is None are compared. A
                // match needs both the entity key Id and Type to equal those of the selected
                // element's attributeReference.
                return filtersElement.SelectElements("//filterAttribute")
                    .Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.None)
                    .Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
                    .Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
            }

            return false;
        }
    }
}
