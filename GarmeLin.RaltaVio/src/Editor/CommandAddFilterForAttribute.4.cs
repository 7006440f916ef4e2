/*
 * Adds a filter entry for an attribute listed under a Prompt pattern's Attributes node, and
 * decides when that command appears. Query shows the command only under Prompt/Attributes and
 * enables it only while FilterExistsForAttribute finds no matching filter. Exec finds the
 * grandparent's Filter child, creating one if absent, and appends a filterAttribute based on the
 * element's attribute.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using System;
using System.Drawing;
using System.Linq;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.RaltaVio.Editor
{
	class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text => Resources.Messages.CmdAddFilterForAttribute;

		public override Image Image => global::LanviRa.Resources.Icons.Filters.ToBitmap();

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement filterElement = null;

			// The Filter node is a sibling of the Attributes list, so it is searched among the
			// grandparent's children; if the parent or grandparent is null, the search is skipped
			// and no filter is found.
			if (this.BaseElement.Parent != null && this.BaseElement.Parent.Parent != null && this.BaseElement.Parent.Parent.Children != null)
			{
				filterElement = this.BaseElement.Parent.Parent.Children.FirstOrDefault<PatternInstanceElement>((PatternInstanceElement c) => c.Type == "Filter");
			}

			if (filterElement == null)
			{
				if (this.BaseElement.Parent.Type != "Attributes") return;

				if (this.BaseElement.Parent.Parent.Type != "Prompt") return;

				filterElement = (PatternInstanceElement)this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}

			Attribute att = this.BaseElement.Attributes["attribute"] as Attribute;
			if (att == null) return;

			PatternInstanceElement filterAttElement = (PatternInstanceElement)(filterElement.Children).AddNewElement("filterAttribute");

			// For an attribute named CustomerId the new filter is named CustomerId_Filter.
			filterAttElement.Attributes["name"] = att.Name + "_Filter";
			filterAttElement.Attributes["basedOn"] = att;

			// The subclass hook runs after name and basedOn are set but before allValue and
			// filterType, so those two may still overwrite what it sets.
			ConfigureFilter(filterAttElement);

			if (((PropertiesObject)att).GetPropertyValue<int>("ControlType") == 0)
			{
				filterAttElement.Attributes["allValue"] = true;
			}

			if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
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

		protected virtual bool FilterExistsForAttribute(){
			PatternInstanceElement filterAttElement = this.BaseElement.Parent.Parent.Children.FirstOrDefault<PatternInstanceElement>((PatternInstanceElement c) => c.Type == "Filter");

			if (filterAttElement != null)
			{
				KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;

				// Only filter attributes with displayIn set to FILTER count, and a match needs
				// both the entity id and the entity type of basedOnReference to equal those of
				// this element's attributeReference.
				return filterAttElement.SelectElements("//filterAttribute").Where(
							 f => (((PropertiesObject)f.Attributes).GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.FILTER)).Select(
							 f => f.Attributes["basedOnReference"] as KBObjectReference).Any(
							 k => k != null && k.EntityKey.Id == attKey.EntityKey.Id
							 && k.EntityKey.Type == attKey.EntityKey.Type);

			}
			else {
				return false;
			}
		}
	}
}
