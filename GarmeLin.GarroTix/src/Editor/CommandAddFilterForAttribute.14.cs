/*
 * Adds a filter attribute for the selected attribute of a work-with pattern instance, creating the
 * grandparent's filter node when it has none. Exec finds or creates that node, adds a
 * "filterAttribute" child based on the attribute, and lets subclasses adjust it through
 * ConfigureFilter before control-type and date defaults are applied. Query shows the command only
 * for elements under "Attributes" in a WorkWith or SubWorkWith node. It enables the command only
 * while FilterExistsForAttribute finds no always-displayed filter for the same attribute.
 */
namespace GarmeLin.GarroTix.Editor
{
	using Artech.Packages.Patterns;
	using Artech.Packages.Patterns.Custom;
	using Artech.Packages.Patterns.Objects;
	using Artech.Common.Framework.Commands;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.ComponentModel;
	using System.Drawing;
	using Artech.Packages.Patterns.UI;
	using Artech.Common.Framework;
	using Artech.Common.Properties;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Genexus.Common.Objects;
	using Artech.Architecture.UI.Framework.Services; 
    using Artech.Genexus.Common.Entities;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.UI.Framework.WindowSite;
    using Artech.Common.Helpers.Structure;
    using Artech.Common.Helpers;
    using Artech.Udm.Framework;
    using Artech.Genexus.Common;
    using Artech.Architecture.UI.Framework;
    using LanviRa.Resources;
    using K2B.Common.ObjectSelectors;
    using K2B.Common;

    internal class CommandAddFilterForAttribute :PatternEditorCommand
    {
		public override string Text
		{
			get {
					return GarmeLin.GarroTix.Resources.Messages.CmdAddFilterForAttribute;
				}
		}

		public override Image Image
		{
			get {
					return LanviRa.Resources.Icons.Filters.ToBitmap();
				}
		}

		public override void Exec(CommandData cmdData)
		{
            
            Jalnora.Packages.Patterns.Objects.PatternInstanceElement filterFound = null;
            Jalnora.Genexus.Common.Objects.Attribute attribute  = null;
            // The filter node is searched among the grandparent's children, which are the siblings
            // of the "Attributes" parent, and the first child typed "Filter" is taken.
            if (BaseElement.Parent != null && BaseElement.Parent.Parent != null)
            {

                IEnumerable<Jalnora.Packages.Patterns.Objects.PatternInstanceElement> filters = (BaseElement.Parent.Parent.Children);
                if (filters != null)
                {
                    filterFound = filters.FirstOrDefault(c => c.Type == "Filter");
                }
            }

            // A new filter node is added only in the same parent/grandparent layout that Query
            // requires; otherwise Exec ends without changes.
            if (filterFound == null)
            {
                if (BaseElement.Parent.Type == "Attributes" && (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
                {
                    filterFound = BaseElement.Parent.Parent.Children.AddNewElement("filter");
                }
            }

            if (filterFound != null)
            {
                // If "attribute" does not hold an Attribute, no filter attribute is added, but a
                // filter node created just above stays in place.
                attribute = BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
                if (attribute != null)
                {
                    Jalnora.Packages.Patterns.Objects.PatternInstanceElement filterAttElement = filterFound.Children.AddNewElement("filterAttribute");
                    filterAttElement.Attributes["name"] = attribute.Name;
                    filterAttElement.Attributes["basedOn"] = attribute;
                    // The override runs after name and basedOn are set, so it can read them, and
                    // before allValue and filterType are written, so those two assignments below
                    // can replace values the override set.
                    this.ConfigureFilter(filterAttElement);

                    // A ControlType of 0 gives the filter an "all values" option; any other value
                    // leaves allValue at its default.
                    int attControlType = ((Jalnora.Common.Properties.PropertiesObject)(attribute)).GetPropertyValue<int>("ControlType");
                    if (attControlType == 0)
                    {
                        filterAttElement.Attributes["allValue"] = true;
                    }

                    // DATE and DATETIME attributes get a range filter, while every other type
                    // keeps the default filter type.
                    if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
                    {
                        filterAttElement.Attributes["filterType"] = "DateRange";
                    }
                }
            }            
		}

        /// <summary>
        /// Se invoca al ejecutar el cmdData. Se sobreescribe en sublcases para configurar el filtro con algún valor par
        /// en particular.
        /// </summary>
        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
        }

        public override void Query(CommandData cmdData, CommandStatus status)
		{
            base.Query(cmdData, status);

			if (BaseElement.Parent.Type != "Attributes" || (BaseElement.Parent.Parent.Type != "WorkWith" && BaseElement.Parent.Parent.Type != "SubWorkWith"))
            {	
                status.Visible(false);
                status.Enable(false);
                return;
            }
            status.Visible(true);
            // Once a matching filter is present the command stays visible but disabled, which
            // keeps the same attribute from being added twice.
            status.Enable(!FilterExistsForAttribute());
        }

        /// <summary>
        /// Only filter attributes whose displayIn is Always count, and each is matched to this
        /// element through its "basedOnReference".
        /// </summary>
        protected virtual bool FilterExistsForAttribute()
        {
            PatternInstanceElement filters = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
            if (filters != null)
            {
                KBObjectReference r = BaseElement.Attributes["attributeReference"] as KBObjectReference;
                var basedOns = filters.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Always).
                                                                       Select(f => f.Attributes["basedOnReference"] as KBObjectReference);
                // Two references match only when both the entity key Id and Type are equal, and
                // filter attributes without a reference are skipped.
                return basedOns.Any(k => k != null && k.EntityKey.Id == r.EntityKey.Id && k.EntityKey.Type == r.EntityKey.Type);
            }
            return false;
        }
    }
}
