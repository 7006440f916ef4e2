/*
 * Adds a filter for the attribute selected in a pattern instance tree and controls when that
 * action is offered. Query shows the command only for an element under an Attributes node whose
 * parent is a Prompt. It enables the command only while FilterExistsForAttribute finds no matching
 * filter. Exec finds or creates the Filter node under that Prompt, appends a filterAttribute based
 * on the attribute, and lets subclasses adjust it through ConfigureFilter before type-based
 * settings are applied.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using GarmeLin.RaltaVio.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandAddFilterForAttribute : PatternEditorCommand
    {
        public override string Text => Messages.CmdAddFilterForAttribute;

        public override Image Image => Icons.Filters.ToBitmap();

        /// <summary>
        /// Takes the first Filter child of the grandparent. If there is none, it creates one only
        /// in the Attributes-under-Prompt layout. In any other layout it returns without changing
        /// anything, and it also returns when the element's attribute value is not an Attribute.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement filtersElement = null;
            PatternInstanceElement parent = BaseElement.Parent;
            PatternInstanceElement grandParent = parent != null ? parent.Parent : null;
            if (grandParent != null && grandParent.Children != null)
            {
                filtersElement = ((IEnumerable<PatternInstanceElement>)grandParent.Children).FirstOrDefault(c => c.Type == "Filter");
            }

            if (filtersElement == null && BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
            {
                filtersElement = (PatternInstanceElement)BaseElement.Parent.Parent.Children.AddNewElement("filter");
            }

            if (filtersElement == null)
            {
                return;
            }

            Attribute attribute = BaseElement.Attributes["attribute"] as Attribute;
            if (attribute == null)
            {
                return;
            }

            PatternInstanceElement filterAttElement = (PatternInstanceElement)filtersElement.Children.AddNewElement("filterAttribute");
            // The filter name is the attribute name plus a suffix, so an attribute named
            // CustomerId gives CustomerId_Filter.
            filterAttElement.Attributes["name"] = attribute.Name + "_Filter";
            filterAttElement.Attributes["basedOn"] = attribute;
            // This runs before the allValue and filterType assignments, so those assignments
            // replace any values a subclass set for the same keys.
            ConfigureFilter(filterAttElement);

            if (attribute.GetPropertyValue<int>("ControlType") == 0)
            {
                filterAttElement.Attributes["allValue"] = true;
            }

            // Only date and datetime attributes get a DateRange filter type; every other type
            // leaves filterType untouched.
            if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
            {
                filterAttElement.Attributes["filterType"] = "DateRange";
            }
        }

        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // The layout test matches the one in Exec, so the command is visible exactly where
            // Exec can create the Filter node.
            if (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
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

        /// <summary>
        /// Returns false when the Prompt has no Filter child. Otherwise it returns true if any
        /// element returned for //filterAttribute has displayIn equal to the enum's default and a
        /// basedOnReference matching this element's attributeReference on both entity id and entity
        /// type.
        /// </summary>
        protected virtual bool FilterExistsForAttribute()
        {
            PatternInstanceElement filtersElement = ((IEnumerable<PatternInstanceElement>)BaseElement.Parent.Parent.Children).FirstOrDefault(c => c.Type == "Filter");
            if (filtersElement == null)
            {
                return false;
            }

            KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
            return ((IEnumerable<PatternInstanceElement>)filtersElement.SelectElements("//filterAttribute"))
                .Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == default(FilterDisplayIn_Enum))
                .Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
                .Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
        }
    }
}
