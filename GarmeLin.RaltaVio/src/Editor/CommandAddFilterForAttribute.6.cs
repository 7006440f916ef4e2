/*
 * Adds a filter entry for the attribute selected in a pattern instance editor and controls when
 * that action is offered. Exec finds or creates the "Filter" element beside the selected element's
 * parent, appends a "filterAttribute" child based on the attribute, and sets some of its values
 * from the attribute's control type and data type. Query shows the command only for a prompt's
 * attribute list, and disables it once a matching filter exists.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.RaltaVio.Resources;
using Jalnora.SELDAZO.Common;
using System.Diagnostics;
using Artech.Common.Properties;

namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandAddFilterForAttribute : PatternEditorCommand
    {
        public override string Text
        {
            [DebuggerStepThrough]
            get { return Messages.CmdAddFilterForAttribute; }
        }

        public override System.Drawing.Image Image
        {
            [DebuggerStepThrough]
            get { return LanviRa.Resources.Icons.Filters.ToBitmap(); }

        }

        /// <summary>
        /// Nothing is added unless a Filter element is found or created and the selected element
        /// holds an attribute.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement filterElement = null;

            if (this.BaseElement.Parent != null && this.BaseElement.Parent.Parent != null && this.BaseElement.Parent.Parent.Children != null)
                filterElement = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

            // A new filter element is created only for an element in an "Attributes" list directly
            // under a "Prompt"; in any other place the command returns without changes.
            if (filterElement == null && this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
                filterElement = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");

            if (filterElement == null)
                return;

            Jalnora.Genexus.Common.Objects.Attribute attribute = this.BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
            if (attribute == null)
                return;

            PatternInstanceElement filterAttElement = filterElement.Children.AddNewElement("filterAttribute");
            // The name is the attribute name plus a suffix, so an attribute named CustomerId
            // produces the filter "CustomerId_Filter".
            filterAttElement.Attributes["name"] = attribute.Name + "_Filter";
            filterAttElement.Attributes["basedOn"] = attribute;

            // The hook runs after name and basedOn are set, so a subclass override can read them,
            // and before allValue and filterType, which are written after it.
            ConfigureFilter(filterAttElement);

            // A ControlType property value of 0 turns on the "all values" option for the filter.
            if (attribute.GetPropertyValue<int>("ControlType") == 0)
                filterAttElement.Attributes["allValue"] = true;

            // Date and datetime attributes get a range filter; every other type keeps the default
            // filter type.
            if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
                filterAttElement.Attributes["filterType"] = "DateRange";
        }

        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement) { }

        /// <summary>
        /// The command stays visible in a prompt's attribute list even when it is disabled, and is
        /// hidden everywhere else.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);

            if (this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
            {
                status.Visible(true);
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
            PatternInstanceElement patternInstanceElement = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

            if (patternInstanceElement != null)
            {
                var attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;

                // A match needs both the entity id and the entity type of the keys to be equal,
                // and only filter attributes displayed in the parent count.
                return patternInstanceElement.SelectElements("//filterAttribute")
                    .Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Parent)
                    .Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
                    .Any(k => k.EntityKey.Id == attKey.EntityKey.Id
                    && k.EntityKey.Type == attKey.EntityKey.Type);
            }

            return false;
        }
    }
}
