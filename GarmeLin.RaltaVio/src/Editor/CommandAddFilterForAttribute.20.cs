/*
 * Adds a filter entry for an attribute element that sits in a Prompt's Attributes list, placing it
 * under the Prompt's Filter child and creating a "filter" child when no "Filter" child is found.
 * Query shows the command only in that Attributes-under-Prompt context and disables it once a
 * ConditionOnly filter already refers to the same attribute. Exec fills in the new element's name
 * and basedOn, calls the ConfigureFilter hook, and then applies the allValue and filterType
 * defaults.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using GarmeLin.RaltaVio.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Drawing;
using LanviRa.Resources;
using System.Linq;

namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandAddFilterForAttribute : PatternEditorCommand
    {

        public override string Text { get { return Messages.CmdAddFilterForAttribute; } }
        public override Image Image { get { return Icons.Filters.ToBitmap(); } }



        public override void Exec(CommandData cmdData)
        {
            // The null-conditional chain yields null when the grandparent or its children are
            // missing, as well as when no child has type "Filter".
            PatternInstanceElement currentFilter = this.BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");
            // A filter element is created only in the Prompt context, so anywhere else a missing
            // filter leaves currentFilter null and Exec does nothing.
            if (currentFilter == null && this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
            {
                currentFilter = (PatternInstanceElement)this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
            }

            if (currentFilter != null)
            {
                // When the element's "attribute" value is not an Attribute, nothing is added, but
                // a filter element created above is kept.
                Attribute att = this.BaseElement.Attributes["attribute"] as Attribute;
                if (att != null)
                {
                    var filterAttElement = (PatternInstanceElement)currentFilter.Children.AddNewElement("filterAttribute");

                    filterAttElement.Attributes["name"] = att.Name;
                    filterAttElement.Attributes["basedOn"] = att;

                    // Subclasses run here, after name and basedOn are set and before allValue and
                    // filterType, so any values they give those two keys can be overwritten below.
                    this.ConfigureFilter(filterAttElement);

                    // allValue is set only when the attribute's ControlType property reads 0;
                    // otherwise it keeps whatever value it already has.
                    if (att.GetPropertyValue<int>("ControlType") == 0)
                        filterAttElement.Attributes["allValue"] = true;

                    // Only DATE and DATETIME attributes get the DateRange filter type.
                    if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
                    {
                        filterAttElement.Attributes["filterType"] = "DateRange";
                    }
                }
            }
            else
            {
                return;
            }
        }

        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {

        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
                base.Query(cmdData, status);

                // This is the same context test that Exec uses before creating a missing filter
                // element.
                if (this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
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
            // When the grandparent has no Filter child, the method returns false and the command
            // stays enabled.
            PatternInstanceElement conditionElement = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
            if (conditionElement != null)
            {
                KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;
                // Only filterAttribute elements whose displayIn is ConditionOnly count, matched to
                // this element's attributeReference by entity key id and type, so an entry for the
                // same attribute shown elsewhere does not disable the command.
                return (conditionElement.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.ConditionOnly).Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type));
            }
            return false;
        }

    }
}
