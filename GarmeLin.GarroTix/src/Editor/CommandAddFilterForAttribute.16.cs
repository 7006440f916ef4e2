/*
 * Adds a filter entry for an attribute in a pattern instance. It places a filterAttribute element
 * under the "Filter" element beside the attribute's parent, and creates a "filter" element first
 * when the attribute sits under "Attributes" in a "WorkWith" or "SubWorkWith" node. Query shows
 * the command only in that position and disables it when FilterExistsForAttribute finds a matching
 * entry. Exec builds the entry, lets subclasses adjust it through ConfigureFilter, then applies
 * defaults based on the attribute.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using System;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Resources.Messages.CmdAddFilterForAttribute;
			}
		}

		public override System.Drawing.Image Image
		{
			get { return global::LanviRa.Resources.Icons.Filters.ToBitmap(); }
		}

		public override void Exec(CommandData cmdData)
		{
			// The null-conditional chain yields null when the parent, grandparent or child list is
			// missing, not an exception.
			PatternInstanceElement element = BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => (string)c.Type == "Filter");
			// A filter is created only in the WorkWith/SubWorkWith attribute position; anywhere
			// else with no Filter, the command does nothing.
			if ((element == null) && (string)BaseElement.Parent.Type == "Attributes" && ((string)BaseElement.Parent.Parent.Type == "WorkWith" || (string)BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				element = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}
			if (element == null)
			{
				return;
			}

			Jalnora.Genexus.Common.Objects.Attribute attribute = this.BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
			if (attribute == null)
			{
				return;
			}

			PatternInstanceElement filterAttElement = element.Children.AddNewElement("filterAttribute");
			filterAttElement.Attributes["name"] = attribute.Name;
			filterAttElement.Attributes["basedOn"] = attribute;

			// This hook runs before the defaults below, so allValue and filterType overwrite
			// whatever a subclass sets for those keys.
			ConfigureFilter(filterAttElement);

			if (attribute.GetPropertyValue<int>("ControlType") == 0)
			{
				filterAttElement.Attributes["allValue"] = true;
			}
			// Date and datetime attributes become range filters.
			if (attribute.Type == Genexus.Common.eDBType.DATE || attribute.Type == Genexus.Common.eDBType.DATETIME)
			{
				filterAttElement.Attributes["filterType"] = "DateRange";
			}
		}
		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement) { }

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			if ((string)this.BaseElement.Parent.Type == "Attributes" && ((string)this.BaseElement.Parent.Parent.Type == "WorkWith" || (string)this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				status.Visible(true);
				// When the attribute is already filtered, the command stays visible but is
				// disabled.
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
			//Verifica si ya existe un filtro para el atributo
			PatternInstanceElement filter = BaseElement.Parent.Parent.Children.FirstOrDefault(c => (string)c.Type == "Filter");
			if (filter != null)
			{
				var attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;
				// Only filterAttribute entries with displayIn FILTER count, and a match needs both
				// the entity Id and the entity Type of the references to be equal.
				return filter.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.FILTER).Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}
			else
			{
				return false;
			}
		}
	}
}
