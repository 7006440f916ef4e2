/*
 * Adds a filter for an attribute element that sits under an "Attributes" node of a WorkWith or
 * SubWorkWith element, placing a new filterAttribute child in the Filter element beside that
 * Attributes node and creating the Filter if there is none. Query shows the command only in that
 * context. It disables the command when a Normal-displayed filterAttribute already references the
 * same attribute. Exec names the new element, binds it with basedOn and calls ConfigureFilter. It
 * then sets allValue and the DateRange filter type from the attribute's properties.
 */
using System;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Framework.Commands;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get { return GarmeLin.GarroTix.Resources.Messages.CmdAddFilterForAttribute; }
		}

		public override System.Drawing.Image Image
		{ 
			get { return LanviRa.Resources.Icons.Filters.ToBitmap(); }
		}

		public override void Exec(CommandData cmdData)
		{  
			PatternInstanceElement veTeContainer = this.BaseElement as PatternInstanceElement;

            const string FILTER_ATTR = "filterAttribute";

            PatternInstanceElement filter = null;
            // The Filter is searched among the grandparent's children, the siblings of the
            // Attributes node; the null checks leave filter null when there is no grandparent or
            // child collection.
            if (veTeContainer.Parent != null && veTeContainer.Parent.Parent != null && veTeContainer.Parent.Parent.Children != null)
            {
                filter = veTeContainer.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
            }

            // A missing Filter is created only in the same WorkWith or SubWorkWith context that
            // Query requires.
            if (filter == null && veTeContainer.Parent.Type == "Attributes"
                && (veTeContainer.Parent.Parent.Type == "WorkWith" || veTeContainer.Parent.Parent.Type == "SubWorkWith"))
            {
                filter = veTeContainer.Parent.Parent.Children.AddNewElement("filter");
            }

            if (filter != null)
            {
                Attribute attribute = veTeContainer.Attributes["attribute"] as Attribute;
                // When the element holds no Attribute object, nothing is added.
                if (attribute != null)
                {
                    PatternInstanceElement filterAttElement = filter.Children.AddNewElement(FILTER_ATTR);
                    // For example, an attribute named CustomerName yields a filter named
                    // CustomerName_Filter.
                    filterAttElement.Attributes["name"] = attribute.Name + "_Filter";
                    filterAttElement.Attributes["basedOn"] = attribute;
                    // The hook runs before allValue and filterType are set, so those two settings
                    // override anything a subclass assigns to them.
                    ConfigureFilter(filterAttElement);

                    if (attribute.GetPropertyValue<int>("ControlType") == 0)
                    {
                        filterAttElement.Attributes["allValue"] = true;
                    }

                    if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
                    {
                        filterAttElement.Attributes["filterType"] = "DateRange";
                    }
                }
            }

		}

		/// <summary>
		/// Empty by default; subclasses can adjust the new element after its name and basedOn are
		/// set.
		/// </summary>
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
                // Enabled only while no matching Normal filter exists, which keeps Exec from
                // adding a duplicate.
                status.Enable(!FilterExistsForAttribute());
            }
            else
            {
                status.Visible(false);
                status.Enable(false);
            }
		}

		/// <summary>
		/// Does the VE has a filter for the currently binded attribute?
		/// </summary>
		protected virtual bool FilterExistsForAttribute()
		{
            PatternInstanceElement veTeContainer = this.BaseElement as PatternInstanceElement;
            const string FILTER_ATTR_XPATH = "//filterAttribute";

            // attribute exists on another filter
            PatternInstanceElement filter = veTeContainer.Parent.Parent.Children.Where(c => c.Type == "Filter").FirstOrDefault();

            if (filter != null)
            {
                KBObjectReference attKey = (this.BaseElement.Attributes["attributeReference"] as KBObjectReference);
                // Only filterAttribute elements displayed as Normal count, and keys must match on
                // both entity id and entity type.
                return filter.SelectElements(FILTER_ATTR_XPATH).Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Normal).Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
            }
            else
                return false;
		}
	}
}
