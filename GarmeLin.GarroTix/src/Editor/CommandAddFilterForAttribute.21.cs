/*
 * Adds a filter for an attribute element that sits in an "Attributes" node under a WorkWith or
 * SubWorkWith node. Query shows the command only in that position, and disables it when a header
 * filter based on the same object already exists. Exec finds or creates the grandparent's filter
 * container and appends a filterAttribute named after and based on the attribute. Subclasses can
 * adjust that element through ConfigureFilter before defaults are set from the attribute's control
 * type and data type.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix.Resources;
using System.Drawing;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandAddFilterForAttribute : PatternEditorCommand
    {
        public override string Text => Messages.CmdAddFilterForAttribute;

        public override Image Image => LanviRa.Resources.Icons.Filters.ToBitmap();

        public override void Exec(CommandData cmdData)
        {
            // Null-conditional access gives null instead of throwing when the element has no
            // parent or grandparent.
            PatternInstanceElement filters = BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");

            // A container is created only in the same position Query accepts; anywhere else the
            // command does nothing.
            if (filters == null && BaseElement.Parent.Type == "Attributes"
                && (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
                filters = BaseElement.Parent.Parent.Children.AddNewElement("filter");

            if (filters == null)
                return;

            Attribute att = BaseElement.Attributes["attribute"] as Attribute;
            if (att == null)
                return;

            PatternInstanceElement filterAttElement = filters.Children.AddNewElement("filterAttribute");
            filterAttElement.Attributes["name"] = att.Name;
            filterAttElement.Attributes["basedOn"] = att;
            // The defaults below run after this hook, so they overwrite any allValue or filterType
            // a subclass sets.
            ConfigureFilter(filterAttElement);

            if (att.GetPropertyValue<int>("ControlType") == 0)
                filterAttElement.Attributes["allValue"] = true;

            if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
                filterAttElement.Attributes["filterType"] = "DateRange";
        }

        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);

            if (BaseElement.Parent.Type == "Attributes"
                && (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
            {
                status.Visible(true);
                // Visible but greyed out when the attribute already has a header filter, which
                // keeps duplicates from being added.
                status.Enable(!FilterExistsForAttribute());
                return;
            }

            status.Visible(false);
            status.Enable(false);
        }

        protected virtual bool FilterExistsForAttribute()
        {
            PatternInstanceElement filtersProp = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

            if (filtersProp != null)
            {
                // Filters match by entity key Id and Type, so a null reference here always leaves
                // the command enabled.
                KBObjectReference key = BaseElement.Attributes["attributeReference"] as KBObjectReference;
                // Only filterAttribute descendants displayed in the header count, so filters shown
                // elsewhere do not block a new one.
                var filterReferences = filtersProp.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Header
                     ).Select(f => f.Attributes["basedOnReference"] as KBObjectReference);
                return key != null && filterReferences.Any(k => k != null && k.EntityKey.Id == key.EntityKey.Id && k.EntityKey.Type == key.EntityKey.Type);
            }
            return false;
        }
    }
}
