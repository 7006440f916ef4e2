/*
 * Adds a filter entry for a prompt attribute in a pattern instance tree. When the selected element
 * sits in an "Attributes" node under a "Prompt" node, the command adds a "filterAttribute" entry
 * for the element's attribute to the sibling "Filter" node, creating that node if it is missing.
 * Query shows the command only in that position. It disables the command when
 * FilterExistsForAttribute finds an entry for the same attribute reference. Exec builds the entry,
 * runs the ConfigureFilter hook, then applies defaults based on control type and date type.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandAddFilterForAttribute : PatternEditorCommand
    {
        public override string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GarmeLin.RaltaVio.Resources.Messages.CmdAddFilterForAttribute;
            }
        }

        public override Image Image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Icons.Filters.ToBitmap();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement elem = null;
            PatternInstanceElement parent = base.BaseElement.Parent;
            if (parent != null && parent.Parent != null && parent.Parent.Children != null)
            {
                // Uses the first "Filter" child of the grandparent, if several exist; this lookup
                // runs in any position, not only under a prompt.
                elem = parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
            }
            // A new "filter" node is created only in the Prompt/Attributes position; elsewhere a
            // missing Filter node ends the command with no change.
            if (elem == null && base.BaseElement.Parent.Type == "Attributes" && base.BaseElement.Parent.Parent.Type == "Prompt")
            {
                elem = base.BaseElement.Parent.Parent.Children.AddNewElement("filter");
            }
            if (elem == null)
            {
                return;
            }
            // If the element holds no Attribute under "attribute", nothing is added, although a
            // filter node created just above stays in place.
            Attribute attribute = base.BaseElement.Attributes["attribute"] as Attribute;
            if (attribute == null)
            {
                return;
            }
            PatternInstanceElement filterAttElement = elem.Children.AddNewElement("filterAttribute");
            filterAttElement.Attributes["name"] = attribute.Name;
            filterAttElement.Attributes["basedOn"] = attribute;
            // The hook runs after name and basedOn are set but before the allValue and filterType
            // defaults, so values set there for those keys are overwritten.
            ConfigureFilter(filterAttElement);
            if (attribute.GetPropertyValue<int>("ControlType") == 0)
            {
                filterAttElement.Attributes["allValue"] = true;
            }
            // For example, a DATE attribute gets the "DateRange" filter type, while a NUMERIC one
            // keeps its default.
            if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
            {
                filterAttElement.Attributes["filterType"] = "DateRange";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            // Same position test that Exec uses to decide whether it may create the Filter node.
            if (base.BaseElement.Parent.Type == "Attributes" && base.BaseElement.Parent.Parent.Type == "Prompt")
            {
                status.Visible(visible: true);
                // Visible under a prompt, but enabled only while no matching filter entry exists,
                // so the command cannot add a duplicate.
                status.Enable(!FilterExistsForAttribute());
            }
            else
            {
                status.Visible(visible: false);
                status.Enable(enable: false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool FilterExistsForAttribute()
        {
            PatternInstanceElement val = base.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
            if (val == null)
            {
                return false;
            }
            KBObjectReference attKey = base.BaseElement.Attributes["attributeReference"] as KBObjectReference;
            // Only filterAttribute elements displayed in Filters count. Each entry's
            // basedOnReference is matched on both entity id and entity type against the element's
            // attributeReference. For example, an entry with the same id but another type does not
            // match.
            return (from f in val.SelectElements("//filterAttribute")
                    where f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Filters
                    select f.Attributes["basedOnReference"] as KBObjectReference)
                   .Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
        }
    }
}
