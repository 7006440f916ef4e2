/*
 * Adds a filter attribute for the selected attribute node of a WorkWith or SubWorkWith pattern
 * instance, creating a filter element on the grandparent first when none is found there. Query
 * shows the command only in that Attributes-under-WorkWith layout and disables it when a filter
 * attribute with no displayIn setting already refers to the same attribute. Exec then builds the
 * filterAttribute child, lets subclasses adjust it through ConfigureFilter, and sets defaults from
 * the attribute's control type and data type.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Add a new Filter instance element to node.
	/// </summary>
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdAddFilterForAttribute; }
		}

		public override System.Drawing.Image Image
		{
			get { return LanviRa.Resources.Icons.Filters.ToBitmap(); }
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement filterElement = GetFilter();
			if (filterElement == null)
			{
				if (this.BaseElement.Parent.Type == "Attributes")
				{
					if (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith")
					{
						// The new filter goes on the grandparent, the node GetFilter searches, so
						// it sits beside the Attributes node.
						filterElement = (PatternInstanceElement)this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
					}
				}
			}

			if (filterElement != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = this.BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
				if (att != null)
				{
					PatternInstanceElement filterAttElement = (PatternInstanceElement)filterElement.Children.AddNewElement("filterAttribute");
					filterAttElement.Attributes["name"] = att.Name;
					filterAttElement.Attributes["basedOn"] = att;

					// This subclass hook runs after name and basedOn are set, so overrides can
					// read them; the allValue and filterType steps below run later and replace any
					// value the hook gave those keys.
					ConfigureFilter(filterAttElement);

					if (att.GetPropertyValue<int>("ControlType") == 0)
					{
						filterAttElement.Attributes["allValue"] = true;
					}

					// DATE and DATETIME attributes get a DateRange filter; other types leave
					// filterType unset here.
					if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
					{
						filterAttElement.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}

		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement) { }

		private PatternInstanceElement GetFilter()
		{
			return BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			if (this.BaseElement.Parent.Type == "Attributes" &&
				(this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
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

		protected virtual bool FilterExistsForAttribute()
		{
			var existingFilter = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			if (existingFilter == null)
			{
				return false;
			}
			else
			{
				var attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;

				// Only filterAttribute descendants whose displayIn is NotSet count. A match needs
				// both references present with equal entity id and type, so a null
				// attributeReference never disables the command.
				return existingFilter.SelectElements("//filterAttribute")
							.Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.NotSet)
							.Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
							.Any(k => k != null && attKey != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}
		}
	}
}
