/*
 * Editor command that adds a filter for the selected attribute of a WorkWith or SubWorkWith
 * pattern element. Query shows it only when the selected element sits under an "Attributes" node
 * of such a parent, and enables it only while no filter shown in the Filter area already refers to
 * that attribute. Exec finds or creates the parent's filter node, appends a filterAttribute copied
 * from the attribute, and then sets further values from the attribute's control type and data
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using System.Drawing;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdAddFilterForAttribute; }
		}

		public override Image Image
		{
			get { return LanviRa.Resources.Icons.Filters.ToBitmap(); }
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement filtersElement = BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");
			// With no existing Filter child, one is created only for a WorkWith or SubWorkWith
			// parent; any other parent ends the command without changes.
			if (filtersElement == null && this.BaseElement.Parent.Type == "Attributes")
			{
				// create the filters node when the attributes belong to a WorkWith or SubWorkWith element.
				PatternInstanceElement patternInstanceElement = this.BaseElement.Parent.Parent;
				if (patternInstanceElement.Type == "WorkWith" || patternInstanceElement.Type == "SubWorkWith")
					filtersElement = patternInstanceElement.Children.AddNewElement("filter");
			}

			if (filtersElement == null)
				return;

			Attribute attribute = this.BaseElement.Attributes["attribute"] as Attribute;

			if (attribute != null)
			{
				PatternInstanceElement filterAttElement = filtersElement.Children.AddNewElement("filterAttribute");

				filterAttElement.Attributes["name"] = attribute.Name;
				filterAttElement.Attributes["basedOn"] = attribute;

				// Subclasses add their settings here, after name and basedOn are set but before
				// allValue and filterType, so these two later values win over the hook's.
				ConfigureFilter(filterAttElement);

				// allValue is set only when the attribute's ControlType property is 0.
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

		/// <summary>
		/// Empty by default; overriding it is optional.
		/// </summary>
		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			if (this.BaseElement.Parent.Type == "Attributes")
			{
				PatternInstanceElement patternInstance = BaseElement.Parent.Parent;
				if (patternInstance.Type == "WorkWith" || patternInstance.Type == "SubWorkWith")
				{
					status.Visible(true);
					// Disabling stops a second filter being added for the same attribute.
					status.Enable(!FilterExistsForAttribute());
					return;
				}
			}

			status.Visible(false);
			status.Enable(false);
		}

		protected virtual bool FilterExistsForAttribute()
		{
			PatternInstanceElement filtersElement = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			if (filtersElement != null)
			{
				KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;
				IEnumerable<KBObjectReference> filtersReferences = filtersElement.SelectElements("//filterAttribute").
							Where(f => ((FilterDisplayIn_Enum)f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Filter)).
							Select(f => f.Attributes["basedOnReference"] as KBObjectReference);
				// A match needs both the Id and the Type of the entity key to be equal; filters
				// with no basedOnReference are skipped.
				return filtersReferences.Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}
			return false;
		}
	}
}
