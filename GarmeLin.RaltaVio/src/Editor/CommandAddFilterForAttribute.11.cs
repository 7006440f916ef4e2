/*
 * Adds an editor command that, on an attribute listed under a Prompt's Attributes node, creates a
 * filterAttribute entry for it in the sibling Filter node, creating a filter node first if none
 * exists. Query shows the command only in that Prompt/Attributes position and disables it when
 * FilterExistsForAttribute finds a prompt-displayed filter already based on the same object. Exec
 * sets name and basedOn, calls the ConfigureFilter hook for subclasses, then applies defaults
 * taken from the attribute's control type and data type.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using System.Drawing;
using System.Linq;
using GarmeLin.RaltaVio.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using LanviRa.Resources;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandAddFilterForAttribute : PatternEditorCommand
    {
        public override string Text => Messages.CmdAddFilterForAttribute;
        public override Image Image => Icons.Filters.ToBitmap();

        public override void Exec(CommandData cmdData)
        {
            // Looks for a sibling of the Attributes node whose type is Filter; a missing parent at
            // either level gives null rather than throwing.
            PatternInstanceElement filterParent = this.BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");

            // A new filter node is created only in the Prompt layout; in any other layout a
            // missing Filter node ends the command with no changes.
            if (filterParent == null && this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
                filterParent = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");

            if (filterParent == null)
                return;

            Attribute attribute = this.BaseElement.Attributes["attribute"] as Attribute;

            if (attribute == null)
                return;

            PatternInstanceElement f = filterParent.Children.AddNewElement("filterAttribute");
            // For an attribute named CustomerId the filter is named CustomerId_Filter.
            f.Attributes["name"] = attribute.Name + "_Filter";
            f.Attributes["basedOn"] = attribute;

            // Runs before the allValue and filterType defaults below, so those defaults replace
            // any value an override sets for them whenever their conditions hold.
            this.ConfigureFilter(f);

            // A ControlType of 0 turns on allValue; any other value leaves it unset.
            if (attribute.GetPropertyValue<int>("ControlType") == 0)
                f.Attributes["allValue"] = true;

            // Date and datetime attributes get a DateRange filter; other types keep the default
            // filter type.
            if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
                f.Attributes["filterType"] = "DateRange";
        }

        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
            // nothing to do
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);

            if (this.BaseElement.Parent.Type != "Attributes" || this.BaseElement.Parent.Parent.Type != "Prompt")
            {
                status.Visible(false);
                status.Enable(false);
                return;
            }

            status.Visible(true);
            // The command stays visible but disabled once a matching filter exists, which keeps
            // Exec from adding a duplicate.
            status.Enable(!this.FilterExistsForAttribute());

        }

        protected virtual bool FilterExistsForAttribute()
        {
            PatternInstanceElement filtersParent = null;
            KBObjectReference attKey;

            attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;

            filtersParent = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

            if (filtersParent != null)
            {
                // Searches all filterAttribute descendants, counts only those displayed in the
                // Prompt, and matches by entity id and type rather than by name.
                return (from f in filtersParent.SelectElements("//filterAttribute")
                        where f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Prompt
                        select f.Attributes["basedOnReference"] as KBObjectReference)
                            .Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
            }

            return false;
        }

    }
}
