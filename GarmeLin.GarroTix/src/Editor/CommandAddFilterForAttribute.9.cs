/*
 * Adds a filter for the attribute selected in a pattern instance editor. Query shows the command
 * only for elements under an "Attributes" node of a "WorkWith" or "SubWorkWith" parent. It
 * disables the command once a filter-bar filter already references that attribute. Exec finds or
 * creates the sibling "Filter" element and adds a "filterAttribute" based on the attribute. It
 * then lets subclasses adjust that element through ConfigureFilter before applying the all-value
 * and date-range defaults.
 */
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddFilterForAttribute : Jalnora.Packages.Patterns.Custom.PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return GarmeLin.GarroTix.Resources.Messages.CmdAddFilterForAttribute;
			}
		}

		public override System.Drawing.Image Image
		{
			get
			{
				return LanviRa.Resources.Icons.Filters.ToBitmap();
			}
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement filtersElement = this.BaseElement.Parent?.Parent?.Children?.FirstOrDefault((PatternInstanceElement c) => c.Type == "Filter");
			// A filters element is created only when none exists and the element sits in a
			// WorkWith or SubWorkWith attribute list; otherwise the null check below leaves the
			// instance unchanged.
			if (filtersElement == null && this.BaseElement.Parent.Type == "Attributes"
				&& (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				filtersElement = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}
			if (filtersElement == null)
				return;

			Jalnora.Genexus.Common.Objects.Attribute attribute = this.BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
			if (attribute != null)
			{
				PatternInstanceElement filterAttElement = filtersElement.Children.AddNewElement("filterAttribute");

				// For example, an attribute named CustomerId yields a filter named
				// "CustomerId_Filter".
				filterAttElement.Attributes["name"] = attribute.Name + "_Filter";
				filterAttElement.Attributes["basedOn"] = attribute;

				// Permitir a Patterns modificar el comportamiento por defecto.
				ConfigureFilter(filterAttElement);

				// These defaults are set after ConfigureFilter, so they override whatever the hook
				// put in allValue or filterType.
				if (attribute.GetPropertyValue<int>("ControlType") == 0)
					filterAttElement.Attributes["allValue"] = true;	// Forzar la opción "All".

				// Only DATE and DATETIME attributes get the "DateRange" filter type.
				if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
					filterAttElement.Attributes["filterType"] = "DateRange";
			}
		}

		/// <summary>
		/// Es invocado en el momento de crear un filtro por cada atributo, con la intención de permitir que se le modifique su comportamiento.
		/// </summary>
		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			if (this.BaseElement.Parent.Type == "Attributes"
				&& (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				status.Visible(true);
				// Disabling once a matching filter exists keeps repeated use from adding duplicate
				// filters.
				status.Enable(!this.FilterExistsForAttribute());
			}
			else
			{
				status.Visible(false);
				status.Enable(false);
			}
		}

		/// <summary>
		/// Indica si el filtro existe.
		/// </summary>
		protected virtual bool FilterExistsForAttribute()
		{
			PatternInstanceElement filtersElement = this.BaseElement.Parent.Parent.Children.FirstOrDefault(f => f.Type == "Filter");
			if (filtersElement != null)
			{
				KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;
				// Only filterAttribute elements displayed in the filter bar count, and a match
				// needs both the entity id and type of basedOnReference to equal those of this
				// element's attributeReference.
				return filtersElement.SelectElements("//filterAttribute")
					.Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.FilterBar)
					.Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
					.Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}
			// Without a Filter element no filter can exist, so the command stays enabled.
			return false;
		}
	}
}
