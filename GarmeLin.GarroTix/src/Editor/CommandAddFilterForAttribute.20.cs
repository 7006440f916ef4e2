/*
 * Adds a filter entry for the attribute selected in a pattern instance editor, placed in the
 * Filter sibling of an attribute list under a WorkWith or SubWorkWith element. Query shows the
 * command only in that position and disables it once a matching filterAttribute exists. Exec finds
 * or creates the Filter element, appends a filterAttribute based on the selected attribute, lets
 * subclasses adjust it through ConfigureFilter, then sets defaults from the attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Packages.Patterns.Services;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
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
			// The Filter container is a sibling of the Attributes element, so the search goes up
			// two levels and takes the first child typed Filter.
			PatternInstanceElement filtersElem = this.BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");
			if (filtersElem == null && this.BaseElement.Parent.Type == "Attributes"
				&& (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				// A container is created only when none exists and the selection sits directly in
				// a WorkWith or SubWorkWith attribute list; elsewhere the command does nothing.
				filtersElem = (PatternInstanceElement)this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}
			if (filtersElem == null)
			{
				return;
			}
			Attribute att = this.BaseElement.Attributes["attribute"] as Attribute;
			if (att == null)
			{
				return;
			}
			PatternInstanceElement filterAttribute = (PatternInstanceElement)filtersElem.Children.AddNewElement("filterAttribute");
			filterAttribute.Attributes["name"] = att.Name;
			filterAttribute.Attributes["basedOn"] = att;
			// Runs before the defaults below, so allValue or filterType set here are overwritten
			// when those conditions hold.
			this.ConfigureFilter(filterAttribute);
			if (att.GetPropertyValue<int>("ControlType") == 0)
				filterAttribute.Attributes["allValue"] = true;
			if (att.Type == (eDBType)6 || att.Type == (eDBType)12)
				filterAttribute.Attributes["filterType"] = "DateRange";
		}

		/// <summary>
		/// Hook for subclasses; the base leaves the new element unchanged.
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
			PatternInstanceElement filterElement = this.BaseElement.Parent.Parent.Children.Where(c => c.Type == "Filter").FirstOrDefault();
			if (filterElement != null)
			{
				KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;

				// Only filterAttribute elements whose displayIn is the enum's default value count
				// toward disabling the command.
				IEnumerable<KBObjectReference> filterAttrsKeys = filterElement.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == default(FilterDisplayIn_Enum))
					.Select(f => f.Attributes["basedOnReference"] as KBObjectReference);
				// Keys must match on both entity id and type; a missing reference on either side
				// never matches.
				return filterAttrsKeys.Any(k => k != null && attKey != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}
			return false;
		}
	}
}
