/*
 * Adds a filter entry for an attribute to a pattern instance when the command is invoked on an
 * element under an "Attributes" node whose parent is "Prompt". Exec finds the sibling "Filter"
 * element or creates one in that position, then adds a filterAttribute named after the attribute
 * with a "_Filter" suffix. It runs the overridable ConfigureFilter hook before applying the
 * allValue and date defaults. Query shows the command only in the Attributes-under-Prompt position
 * and enables it only while FilterExistsForAttribute finds no matching filter.
 */
using Artech.Architecture.UI.Framework.Commands;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Attributes;
using Artech.Common.Helpers.Design;
using GarmeLin.RaltaVio.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Linq;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandAddFilterForAttribute : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
    {
        public override string Text
        {
            get { return GarmeLin.RaltaVio.Resources.Messages.CmdAddFilterForAttribute; }
        }

        public override System.Drawing.Image Image
        {
            get { return LanviRa.Resources.Icons.Filters.ToBitmap(); }
        }

        public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
        {
            // The Filter is looked up among the grandparent's children, making it a sibling of the
            // Attributes node; the null-conditional chain leaves filter null if any link is
            // missing.
            PatternInstanceElement filter = (this.BaseElement as PatternInstanceElement).Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");
            if (filter == null
                && (this.BaseElement as PatternInstanceElement).Parent.Type.Equals("Attributes")
                && (this.BaseElement as PatternInstanceElement).Parent.Parent.Type.Equals("Prompt"))
            {
                // A missing filter is created only under Attributes inside Prompt; in any other
                // position the command stops at the next check.
                filter = (this.BaseElement as PatternInstanceElement).Parent.Parent.Children.AddNewElement("filter");
            }
            if (filter == null)
                return;

            Attribute att = (this.BaseElement as PatternInstanceElement).Attributes["attribute"] as Attribute;
            if (att == null)
                return;

            PatternInstanceElement filterAttElement = filter.Children.AddNewElement("filterAttribute");
            filterAttElement.Attributes["name"] = att.Name + "_Filter";
            filterAttElement.Attributes["basedOn"] = att;

            // ConfigureFilter runs before the defaults below, so a subclass's allValue or
            // filterType is overwritten whenever those conditions hold.
            ConfigureFilter(filterAttElement);

            // A ControlType of 0 turns allValue on.
            if (att.GetPropertyValue<int>("ControlType") == 0)
            {
                filterAttElement.Attributes["allValue"] = true;
            }

            // DATE and DATETIME attributes get a DateRange filter type.
            if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
            {
                filterAttElement.Attributes["filterType"] = "DateRange";
            }
        }

        /// <summary>
        /// Empty by default; subclasses add their own settings to the new element here.
        /// </summary>
        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement) { }

        public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            base.Query(cmdData, status);
            if (((this.BaseElement as PatternInstanceElement).Parent.Type.Equals("Attributes"))
                && ((this.BaseElement as PatternInstanceElement).Parent.Parent.Type.Equals("Prompt")))
            {
                status.Visible(true);
                // The command stays visible but is disabled once the attribute already has a
                // filter.
                status.Enable(!FilterExistsForAttribute());
            }
            else
            {
                status.Visible(false);
                status.Enable(false);
            }
        }

        protected virtual bool FilterExistsForAttribute()
        {
            PatternInstanceElement prompt = (this.BaseElement as PatternInstanceElement).Parent.Parent;
            PatternInstanceElement filter = prompt.Children.FirstOrDefault(c => c.Type == "Filter");
            if (filter == null)
                return false;

            KBObjectReference attKey = (this.BaseElement as PatternInstanceElement).Attributes["attributeReference"] as KBObjectReference;

            // Only filterAttribute elements whose displayIn is the enum default are counted, and a
            // match needs both the same entity id and the same entity type as this element's
            // attributeReference.
            return filter.SelectElements("//filterAttribute")
                .Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == default(FilterDisplayIn_Enum))
                .Select(f => (f.Attributes["basedOnReference"] as KBObjectReference))
                .Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
        }
    }
}
