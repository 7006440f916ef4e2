/*
 * Adds a filter entry for the attribute of the selected pattern instance element, and decides when
 * that action is offered. Query shows the command only for an attribute listed under a WorkWith or
 * SubWorkWith node. It disables the command when a search-panel filter already points to the same
 * attribute. Exec finds or creates the owner's filter group and appends a filterAttribute child.
 * It then lets subclasses adjust that child through ConfigureFilter before the type-based defaults
 * are applied.
 */
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandAddFilterForAttribute : PatternEditorCommand
    {
        public override string Text => Messages.CmdAddFilterForAttribute;

        public override System.Drawing.Image Image => LanviRa.Resources.Icons.Filters.ToBitmap();

        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement filterGroupElement = null;

            // The owner is the grandparent, so the filter group is searched for among the siblings
            // of the Attributes node, and the first child of type Filter is used.
            var ownerElement = BaseElement.Parent?.Parent;

            if (ownerElement != null && ownerElement.Children != null)
            {
                foreach (PatternInstanceElement child in ownerElement.Children)
                {
                    if (child.Type != "Filter")
                        continue;

                    filterGroupElement = child;
                    break;
                }
            }

            if (filterGroupElement == null)
            {
                var parent = BaseElement.Parent;

                // A new group is created only for the same layout that Query accepts; in any other
                // layout Exec stops without changes.
                if (parent.Type == "Attributes" && (parent.Parent.Type == "WorkWith" || parent.Parent.Type == "SubWorkWith"))
                {
                    filterGroupElement = parent.Parent.Children.AddNewElement("filter");
                }

                if (filterGroupElement==null)
                    return;
            }

            Attribute attribute = BaseElement.Attributes["attribute"] as Attribute;

            if (attribute == null)
                return;

            PatternInstanceElement filterAttElement = filterGroupElement.Children.AddNewElement("filterAttribute");

            filterAttElement.Attributes["name"] = attribute.Name;
            filterAttElement.Attributes["basedOn"] = attribute;

            ConfigureFilter(filterAttElement);

            // A ControlType of 0 on the attribute turns on the allValue setting of the new filter.
            if (attribute.GetPropertyValue<int>("ControlType") == 0)
                filterAttElement.Attributes["allValue"] = true;

            // Date and datetime attributes get a DateRange filter; other types keep the default
            // filter type.
            if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
                filterAttElement.Attributes["filterType"] = "DateRange";
        }

        /// <summary>
        /// Empty hook called after name and basedOn are set, so overrides see the basic filter, but
        /// the allValue and filterType steps that follow can overwrite what they set.
        /// </summary>
        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);

            if (BaseElement.Parent.Type == "Attributes" && (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
            {
                status.Visible(true);
                status.Enable(!FilterExistsForAttribute());
                return;
            }

            status.Visible(false);
            status.Enable(false);
        }

        protected virtual bool FilterExistsForAttribute()
        {
            var filterGroupElement = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
            if (filterGroupElement != null)
            {
                KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
                // Only filterAttribute descendants shown in the search panel count, and a match
                // needs both the entity key id and type of basedOnReference to equal those of this
                // element's attributeReference.
                return filterGroupElement.SelectElements("//filterAttribute").Where(f => ((PropertiesObject)f.Attributes).GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.SearchPanel).Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
            }
            
            return false;
        }
    }
}
