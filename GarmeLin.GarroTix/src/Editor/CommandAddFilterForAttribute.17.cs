/*
 * Adds a filter attribute for the selected attribute element of a WorkWith or SubWorkWith
 * instance, and decides when that command is offered. Query shows the command only under that
 * context and enables it only when no header filter already uses the attribute. Exec finds or
 * creates the sibling Filter element, appends a filterAttribute, lets subclasses adjust it, then
 * applies defaults.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text => Resources.Messages.CmdAddFilterForAttribute;

		public override System.Drawing.Image Image => LanviRa.Resources.Icons.Filters.ToBitmap();

		public override void Exec(CommandData cmdData)
		{
			// The Filter element is looked up among the grandparent's children, and a null at any
			// level yields null.
			PatternInstanceElement filterElement = BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");

			// A Filter element is created only in the same context that Query requires.
			if (filterElement == null && BaseElement.Parent.Type == "Attributes"
				&& (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
				filterElement = (PatternInstanceElement)BaseElement.Parent.Parent.Children.AddNewElement("filter");

			if (filterElement == null)
				return;

			Attribute attribute = BaseElement.Attributes["attribute"] as Attribute;

			if (attribute == null)
				return;

			PatternInstanceElement filterAttElement = (PatternInstanceElement)filterElement.Children.AddNewElement("filterAttribute");
			filterAttElement.Attributes["name"] = attribute.Name;
			filterAttElement.Attributes["basedOn"] = attribute;

			// This hook runs before the defaults below, so allValue and filterType overwrite any
			// value a subclass sets for those keys.
			this.ConfigureFilter(filterAttElement);

			if (attribute.GetPropertyValue<int>("ControlType") == 0)
				filterAttElement.Attributes["allValue"] = true;

			// Date and datetime attributes get a range filter instead of a single value.
			if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
				filterAttElement.Attributes["filterType"] = "DateRange";
		}

		/// <summary>
		/// Empty by default; subclasses override it to add settings.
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
				status.Enable(!this.FilterExistsForAttribute());
			}
			else
			{
				status.Visible(false);
				status.Enable(false);
			}
		}

		protected virtual bool FilterExistsForAttribute()
		{
			PatternInstanceElement filterParent = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			if (filterParent != null)
			{
				var attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;

				// Only filter attributes shown in the Header count as duplicates.
				var atts = filterParent.SelectElements("//filterAttribute").Where(f =>
						f.Attributes.GetPropertyValue<Jalnora.SELDAZO.Common.FilterDisplayIn_Enum>("displayIn")
							== Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.Header).Select(f => f.Attributes["basedOnReference"] as KBObjectReference);
				// A match needs both the entity id and the entity type to be equal.
				return atts.Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}

			return false;
		}
	}
}
