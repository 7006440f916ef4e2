/*
 * Adds a filter for the attribute selected in the pattern editor. Exec finds or creates the Filter
 * node under the enclosing WorkWith or SubWorkWith node. It then appends a filterAttribute based
 * on that attribute and fills in defaults. Query shows the command only for elements under an
 * Attributes node of those two types. It disables the command when a console-displayed filter
 * already points at the same attribute.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Trace;
using GarmeLin.GarroTix.Resources;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.Dynamic;
using Artech.Common.Properties;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
    class CommandAddFilterForAttribute : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdAddFilterForAttribute; }
        }

        public override System.Drawing.Image Image
        {
            get { return Icons.Filters.ToBitmap(); }
        }

        public override void Exec(CommandData cmdData)
        {
            // The Filter node is looked for among the children of the selected element's
            // grandparent, that is, the WorkWith or SubWorkWith node.
            PatternInstanceElement filter = this.BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");

            // When no Filter node exists and the context matches the one Query checks, a new
            // filter element is created there to hold the new entry.
            if (filter == null && this.BaseElement.Parent.Type == "Attributes"
                && (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
                filter = (PatternInstanceElement)this.BaseElement.Parent.Parent.Children.AddNewElement("filter");

            if (filter == null)
                return;

            // If the selected element holds no attribute, nothing is appended, but a Filter node
            // created just above stays in place.
            Attribute attribute = this.BaseElement.Attributes["attribute"] as Attribute;
            if (attribute == null)
                return;

            PatternInstanceElement att = (PatternInstanceElement)filter.Children.AddNewElement("filterAttribute");
            // For an attribute named CustomerId the filter is named CustomerId_Filter.
            att.Attributes["name"] = attribute.Name + "_Filter";
            att.Attributes["basedOn"] = attribute;

            // Runs after name and basedOn are set but before allValue and filterType, so those
            // later assignments override any values a subclass sets for them.
            ConfigureFilter(att);

            if (attribute.GetPropertyValue<int>("ControlType") == 0)
                att.Attributes["allValue"] = true;

            if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
                att.Attributes["filterType"] = "DateRange";
        }

        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {

        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);

            if (this.BaseElement.Parent.Type == "Attributes"
                && (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
            {
                status.Visible(true);
                status.Enable(!this.FilterExistsForAttribute());
            }
            else
            {
                status.Visible(false);
                status.Enable(false);
            }
        }

        protected virtual bool FilterExistsForAttribute()
        {
            PatternInstanceElement filter = (from c in this.BaseElement.Parent.Parent.Children
                                             where c.Type == "Filter"
                                             select c).FirstOrDefault();

            
            var attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;
            if (filter != null)
            {

                // Only filter attributes displayed in the console count, and null references are
                // skipped. A match needs both the entity Id and Type to equal the selected
                // element's attributeReference.
                return (from f in filter.SelectElements("//filterAttribute")
                        where f.Attributes.GetPropertyValue<Jalnora.SELDAZO.Common.FilterDisplayIn_Enum>("displayIn") == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.Console
                            select f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
               
            }
            // Without a Filter node there can be no duplicate, so Query leaves the command
            // enabled.
            return false;
        }
    }
}
