/*
 * Adds a filter entry for the attribute chosen in a pattern editor. When no filter section exists,
 * it creates one under a WorkWith or SubWorkWith node. Query shows the command only for an element
 * under an "Attributes" node of those kinds, and disables it when FilterExistsForAttribute finds a
 * list-displayed filter already based on that attribute. Exec builds the filterAttribute element
 * and lets subclasses adjust it through ConfigureFilter. It then applies defaults taken from the
 * attribute's control type and data type.
 */
namespace GarmeLin.GarroTix.Editor
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Forms;
	using System.Drawing;

	using Artech.Common.Framework;
	using Artech.Common.Framework.Commands;
	using Artech.Common.Helpers.Logger;
	using Artech.Packages.Patterns.Custom;
	using Artech.Packages.Patterns.Objects;
	using Jalnora.SELDAZO.Common;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.Language.Management;
	using Artech.Architecture.UI.Framework;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Parts.WorkWith;
	using Artech.Genexus.Common.Services;
	using Artech.Genexus.Common.Objects;
	using Artech.Packages.Patterns.ObjectWizard;

	using LanviRa.Utils;
	using LanviRa.Resources;

	using Attribute = Artech.Genexus.Common.Objects.Attribute;

	class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get { return Resources.Messages.CmdAddFilterForAttribute; }
		}
		public override Image Image
		{
			get { return Icons.Filters.ToBitmap(); }

		}
		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement filterSectionElement = null;

			// The filter section is searched among the children of the grandparent, that is, the
			// siblings of the element's parent node.
			if (this.BaseElement.Parent != null && this.BaseElement.Parent.Parent != null && this.BaseElement.Parent.Parent.Children != null)
				filterSectionElement = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			// A new section is created only when none was found and the element sits in an
			// Attributes list under WorkWith or SubWorkWith; in any other case Exec adds nothing.
			if (filterSectionElement == null && this.BaseElement.Parent != null && this.BaseElement.Parent.Type == "Attributes")
			{
				if (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith")
					filterSectionElement = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}

			if (filterSectionElement != null)
			{
				const int CONTRL_DEFAULT = 0;
				// If the element's "attribute" value is not an Attribute, no filter entry is
				// added, but a section created just above stays in place.
				Attribute att = this.BaseElement.Attributes["attribute"] as Attribute;

				if (att != null)
				{
					PatternInstanceElement filterAttElement = filterSectionElement.Children.AddNewElement("filterAttribute");

					filterAttElement.Attributes["name"] = att.Name;
					filterAttElement.Attributes["basedOn"] = att;
					// ConfigureFilter runs after name and basedOn are set but before the allValue
					// and filterType defaults, so when their conditions hold those defaults
					// replace what an override wrote there.
					this.ConfigureFilter(filterAttElement);

					// Control type 0 is the default control, which gets an "all values" option.
					if (att.GetPropertyValue<int>("ControlType") == CONTRL_DEFAULT)
						filterAttElement.Attributes["allValue"] = true;

					if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
						filterAttElement.Attributes["filterType"] = "DateRange";
				}
			}
		}

		/// <summary>
		/// Empty hook; subclasses override it to add settings to each new filter entry.
		/// </summary>
		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			if (this.BaseElement.Parent != null && this.BaseElement.Parent.Type == "Attributes" &&
				(this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				status.Visible(true);
				// The command stays visible but greyed out once the attribute already has a
				// filter.
				status.Enable(!this.FilterExistsForAttribute());
			}
			else
			{
				status.Visible(false);
				status.Enable(false);
			}
		}

		/// <summary>
		/// Returns false when there is no Filter child. Otherwise it matches filters by entity key
		/// id and type, and only filters whose displayIn is List count.
		/// </summary>
		protected virtual bool FilterExistsForAttribute()
		{
			PatternInstanceElement filterSectionElement = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			if (filterSectionElement != null)
			{
				KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;

				return (from f in filterSectionElement.SelectElements("//filterAttribute")
						where f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.List
						select f.Attributes["basedOnReference"] as KBObjectReference)
						.Any(k => k.EntityKey.Id == attKey.EntityKey.Id &&
								  k.EntityKey.Type == attKey.EntityKey.Type);
			}
			return false;
		}
	}
}
