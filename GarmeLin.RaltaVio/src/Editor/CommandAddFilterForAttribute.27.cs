/*
 * An editor command that adds a filter for the selected attribute when that attribute sits in the
 * Attributes list of a Prompt element. Query shows the command only in that spot, and enables it
 * only while no filter shown in Filters already refers to the same attribute. Exec finds the
 * Filter child of the Prompt, or adds one, and appends a filterAttribute to it. That entry's name
 * and basedOn are set first, then the ConfigureFilter hook runs, then allValue and the date range
 * type are set from the attribute.
 */
using System;
using System.Drawing;
using System.Linq;
using Artech.Common.Resource.Storage;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using LanviRa.Resources;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandAddFilterForAttribute : PatternEditorCommand
    {
        public override string Text
        {
            get { return Resources.Messages.CmdAddFilterForAttribute; }
        }
        public override Image Image
        {
            get
            {
                return Icons.Filters.ToBitmap();
            }
        }

        public override void Exec(CommandData cmdData)
        {
            // Get the filters element
            PatternInstanceElement _elemFilters = null;
            // The Filter element is looked up two levels up, as a sibling container of the
            // Attributes list.
            if (BaseElement.Parent != null && BaseElement.Parent.Parent != null && BaseElement.Parent.Parent.Children != null)
                _elemFilters = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

            // A filter container is created only in the Prompt context, so other placements return
            // without changes.
            if (_elemFilters == null && BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
                _elemFilters = BaseElement.Parent.Parent.Children.AddNewElement("filter");

            if (_elemFilters == null)
                return;

            // Get the attribute
            Jalnora.Genexus.Common.Objects.Attribute attribute = BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
            // Elements without a resolvable attribute object add nothing, and no empty filter is
            // left behind.
            if (attribute == null)
                return;

            PatternInstanceElement filter = _elemFilters.Children.AddNewElement("filterAttribute");
            filter.Attributes["name"] = attribute.Name;
            filter.Attributes["basedOn"] = attribute;

            // The hook runs after name and basedOn are set, so overrides can read them, but before
            // allValue and filterType, which overwrite any values an override gives those keys.
            ConfigureFilter(filter);

            // A ControlType of 0 turns on allValue for the new filter.
            if (attribute.GetPropertyValue<int>("ControlType") == 0)
                filter.Attributes["allValue"] = true;

            // Date attributes get a date range filter
            if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
                filter.Attributes["filterType"] = "DateRange";
        }

        /// <summary>
        /// Does nothing by default; subclasses add their own settings to the new filterAttribute
        /// here.
        /// </summary>
        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
        }
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            if (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
            {
                status.Visible(true);
                // Enabled only while FilterExistsForAttribute is false, which keeps duplicate
                // filters for one attribute from being added.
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
            PatternInstanceElement elemFilters = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
            if (elemFilters != null)
            {
                KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
                // Only filters displayed in Filters count, and filters without a basedOnReference
                // are skipped. A match needs both the entity key Id and Type to equal those of the
                // element's attributeReference.
                return elemFilters.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<Jalnora.SELDAZO.Common.FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Filters).Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
            }
            // With no Filter container there can be no duplicate, so the command stays enabled.
            return false;
        }

    }

}
