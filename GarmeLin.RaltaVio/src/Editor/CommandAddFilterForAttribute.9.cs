/*
 * Adds a filter entry, based on the selected element's attribute, to a prompt's filter list, and
 * controls when that command is shown and enabled. Query shows the command only for an element in
 * an "Attributes" list whose parent is "Prompt". It disables the command when a matching filter
 * already exists. Exec finds the "Filter" sibling of the attributes list, or adds a "filter" child
 * to the prompt when none is found. It then appends a "filterAttribute" named after the attribute
 * and sets defaults from the attribute's control type and data type.
 */
using System;
using System.Linq;
using System.Drawing;

using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;

using LanviRa.Resources;
using GarmeLin.RaltaVio.Resources;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandAddFilterForAttribute : PatternEditorCommand
    {
        public override string Text
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Messages.CmdAddFilterForAttribute; }
        }

        public override Image Image
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Icons.Filters.ToBitmap(); }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            Jalnora.Genexus.Common.Objects.Attribute attribute = null;

            // Goes up two levels (element, then its Attributes list, then that list's parent) and
            // takes the first child typed "Filter". If a level is missing, the null-conditional
            // steps give null instead of throwing.
            PatternInstanceElement filterParentElement = BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");

            if (filterParentElement == null)
            {
                PatternInstanceElement attributesElement = BaseElement.Parent;
                // A filter container is created only under a prompt. Anywhere else
                // filterParentElement stays null and Exec returns without changes.
                if (attributesElement.Type == "Attributes" && attributesElement.Parent.Type == "Prompt")
                {
                    filterParentElement = attributesElement.Parent.Children.AddNewElement("filter");
                }
            }

            if (filterParentElement == null)
            {
                return;
            }

            // The attribute is null when the element has none or holds a different type. Returning
            // here means no filterAttribute is appended.
            attribute = BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
            if (attribute == null)
            {
                return;
            }

            PatternInstanceElement filterAttElement = filterParentElement.Children.AddNewElement("filterAttribute");
            // For example, an attribute named "CustomerId" gives the filter the name
            // "CustomerId_Filter".
            filterAttElement.Attributes["name"] = attribute.Name + "_Filter";
            filterAttElement.Attributes["basedOn"] = attribute;
            // The hook runs after name and basedOn are set but before allValue and filterType. An
            // override therefore sees the first two, and any value it gives the last two may be
            // replaced below.
            ConfigureFilter(filterAttElement);

            // Only a control type of 0 turns allValue on. For any other value the element keeps
            // its default.
            if (attribute.GetPropertyValue<int>("ControlType") == 0)
            {
                filterAttElement.Attributes["allValue"] = true;
            }

            // Date and datetime attributes get a "DateRange" filter. Other types keep the
            // element's default filterType.
            if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
            {
                filterAttElement.Attributes["filterType"] = "DateRange";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);

            // This is the same prompt-placement check that Exec relies on when it creates the
            // filter container.
            if (BaseElement.Parent.Type != "Attributes" || BaseElement.Parent.Parent.Type != "Prompt")
            {
                //no debería ser visible
                status.Visible(false);
                status.Enable(false);
                return;
            }

            status.Visible(true);

            // La opción Add está deshabilitada si ya hay un filtro para este atributo.
            status.Enable(!FilterExistsForAttribute());
            return;
        }

        /// <summary>
        /// Compares the element's "attributeReference" with each filter's "basedOnReference", by
        /// entity key id and by entity key type. It returns false when the prompt has no "Filter"
        /// child.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual bool FilterExistsForAttribute()
        {

                PatternInstanceElement filterParentElement = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

                if (filterParentElement != null)
                {
                        KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;

                        // Only filters whose displayIn is the enum default are counted, so a
                        // filter with any other displayIn value does not disable the command.
                        return filterParentElement.SelectElements("//filterAttribute")
                                .Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == default(FilterDisplayIn_Enum))
                                .Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
                                .Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
                }
            
            return false;
        }
    }
}
