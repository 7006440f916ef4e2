/*
 * Adds a filter attribute for the attribute referenced by the selected element of a pattern
 * instance. Query shows the command only for elements in an Attributes list directly under a
 * Prompt, and enables it only while no prompt-dialog filter for that attribute exists. Exec finds
 * or creates the Filter container, then adds a filterAttribute based on the attribute and sets its
 * defaults.
 */
using System;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandAddFilterForAttribute : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Messages.CmdAddFilterForAttribute;
            }
        }

        public override void Exec(Common.Framework.Commands.CommandData cmdData)
        {
            // Looks for a Filter element among the siblings of the base element's parent; the
            // null-conditional chain yields null if any level is missing.
            PatternInstanceElement elemToParentTo = this.BaseElement.Parent?.Parent?.Children?
                                        .FirstOrDefault(c => c.Type == "Filter");
            if (elemToParentTo == null)
            {
                // A new filter container is created only when the element sits in an Attributes
                // list under a Prompt, the same placement Query requires.
                if (this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
                {
                    elemToParentTo = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
                }
            }
            // Ends without changes when no filter container was found or created.
            if (elemToParentTo == null)
            {
                return;
            }
            var attribute = this.BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
            if (attribute == null)
            {
                return;
            }
            // For example, attribute CustomerId yields a filterAttribute named CustomerId_Filter
            // that is based on that attribute.
            PatternInstanceElement filterAttElement = elemToParentTo.Children.AddNewElement("filterAttribute");
            filterAttElement.Attributes["name"] = attribute.Name + "_Filter";
            filterAttElement.Attributes["basedOn"] = attribute;
            // Subclass hook, called after name and basedOn are set but before allValue and
            // filterType are assigned.
            this.ConfigureFilter(filterAttElement);
            if (attribute.GetPropertyValue<int>("ControlType") == 0)
            {
                filterAttElement.Attributes["allValue"] = true;
            }
            if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
            {
                filterAttElement.Attributes["filterType"] = "DateRange";
            }
        }
        /// <summary>
        /// Does nothing by default; subclasses override it to adjust the new filter attribute.
        /// </summary>
        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {

        }

        public override void Query(Common.Framework.Commands.CommandData cmdData, Common.Framework.Commands.CommandStatus status)
        {
            base.Query(cmdData, status);
            if (this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
            {
                status.Visible(true);
                // Disabled once a matching filter exists, so the command is not offered a second
                // time for the same attribute.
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
            var filterEntry = (this.BaseElement as PatternInstanceElement).Parent.Parent.Children.Where(c => c.Type == "Filter").FirstOrDefault();
            if (filterEntry != null)
            {
                KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;
                
                // Checks every filterAttribute descendant shown in the prompt dialog, matching its
                // basedOnReference to the element's attributeReference by both entity id and type.
                return filterEntry.SelectElements("//filterAttribute").
                    Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.PromptDialog).
                    Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
                    .Any(k => k.EntityKey.Id == attKey.EntityKey.Id
                                    && k.EntityKey.Type == attKey.EntityKey.Type);
            }
            return false;
        }
    }
}
