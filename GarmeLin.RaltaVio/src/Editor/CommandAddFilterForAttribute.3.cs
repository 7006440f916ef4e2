/*
 * Adds a filter for the selected attribute of a Prompt pattern instance and decides when the
 * editor offers that command. Exec finds the "Filter" element next to the attribute's parent, or
 * creates one under a Prompt. It then appends a filterAttribute based on the attribute. Query
 * hides the command outside a Prompt's Attributes list and disables it once
 * FilterExistsForAttribute finds a matching filter.
 */
using Artech.Architecture.Common.Objects;
using System.Drawing;
using Artech.Architecture.UI.Framework.Selectors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Linq;
using System.Windows.Forms;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.RaltaVio.Editor
{
	class CommandAddFilterForAttribute : PatternEditorCommand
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
			PatternInstanceElement filtersElement = null;
			if (this.BaseElement.Parent != null && this.BaseElement.Parent.Parent != null && this.BaseElement.Parent.Parent.Children != null)
			{
				// The filter group is searched among the children of the attribute's grandparent,
				// so it sits beside the Attributes list.
				filtersElement = this.BaseElement.Parent.Parent.Children.FirstOrDefault((c) =>
				{
					return c.Type == "Filter";
				});
			}

			// A group is created only for an attribute in a Prompt's Attributes list; anywhere
			// else a missing group ends the command with no change.
			if (filtersElement == null &&
				this.BaseElement.Parent.Type == "Attributes" &&
				this.BaseElement.Parent.Parent.Type == "Prompt")
			{
				filtersElement = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}

			if (filtersElement == null)
				return;

			// Without a resolved Attribute object no filterAttribute is added.
			Attribute att = BaseElement.Attributes["attribute"] as Attribute;
			if (att == null)
				return;

			PatternInstanceElement filterAttElement = filtersElement.Children.AddNewElement("filterAttribute");
			// For an attribute named CustomerId, the filter is named CustomerId_Filter.
			filterAttElement.Attributes["name"] = att.Name + "_Filter";
			filterAttElement.Attributes["basedOn"] = att;
			// Subclass hook that runs after name and basedOn are set and before allValue and
			// filterType.
			ConfigureFilter(filterAttElement);
			if (att.GetPropertyValue<int>("ControlType") == 0)
			{
				filterAttElement.Attributes["allValue"] = true;
			}
			// Date and datetime attributes get a range filter.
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

			// The command is available only for the attributes of a Prompt.
			if (!(this.BaseElement.Parent.Type == "Attributes" &&
				 this.BaseElement.Parent.Parent.Type == "Prompt"))
			{
				status.Visible(false);
				status.Enable(false);
				return;
			}

			status.Visible(true);
			// Disabled while a filter for this attribute exists, so the command cannot add it
			// twice.
			status.Enable(!this.FilterExistsForAttribute());
		}

		protected virtual bool FilterExistsForAttribute()
		{
			var filtersElement = this.BaseElement.Parent.Parent.Children.FirstOrDefault((c) =>
			{
				return c.Type == "Filter";
			});
			if (filtersElement == null)
				return false;

			KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
			// Only filterAttributes shown as Attribute count, and a match needs both the entity
			// key Id and Type to equal attributeReference.
			return filtersElement.SelectElements("//filterAttribute").Where((f) => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Attribute).Select((f) => f.Attributes["basedOnReference"] as KBObjectReference).
				Any((k) => k != null && (k.EntityKey.Id == attKey.EntityKey.Id) &&
				(k.EntityKey.Type == attKey.EntityKey.Type));
		}
	}
}
