/*
 * Adds a filter attribute for the selected attribute of a pattern instance under the nearest
 * "Filter" element, creating a "filter" element under a Prompt when none exists. Query shows the
 * command only for elements directly under Attributes within Prompt, and disables it once a
 * matching filter exists, so Exec is normally reached only from that position.
 */
using System;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		private const eDBType DateType = (eDBType)6;
		private const eDBType DateTimeType = (eDBType)12;

		public override string Text
		{
			get
			{
				return Resources.Messages.CmdAddFilterForAttribute;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement filterAttAssociation = null;
			PatternInstanceElement parent = this.BaseElement.Parent;
			if (parent != null && parent.Parent != null && parent.Parent.Children != null)
			{
				// The Filter element is looked up among the siblings of the base element's parent,
				// that is, among the grandparent's children.
				filterAttAssociation = parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			}

			if ((filterAttAssociation == null) && (this.BaseElement.Parent.Type == "Attributes") && (this.BaseElement.Parent.Parent.Type == "Prompt"))
			{
				filterAttAssociation = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}

			if (filterAttAssociation == null)
				return;

			Attribute attCandidate = this.BaseElement.Attributes["attribute"] as Attribute;
			if (attCandidate == null)
				return;

			// The new entry is named after the attribute with a "_Filter" suffix, so CustomerId
			// gives CustomerId_Filter, and it is based on that attribute.
			PatternInstanceElement filterAttElement = filterAttAssociation.Children.AddNewElement("filterAttribute");
			filterAttElement.Attributes["name"] = attCandidate.Name + "_Filter";
			filterAttElement.Attributes["basedOn"] = attCandidate;

			// Runs after name and basedOn are set, so overrides can read them; any allValue or
			// filterType an override sets is replaced when the later checks match.
			this.ConfigureFilter(filterAttElement);

			if (attCandidate.GetPropertyValue<int>("ControlType") == 0)
				filterAttElement.Attributes["allValue"] = true;

			if ((attCandidate.Type == DateType) || (attCandidate.Type == DateTimeType))
				filterAttElement.Attributes["filterType"] = "DateRange";
		}

		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			if ((this.BaseElement.Parent.Type != "Attributes") || (this.BaseElement.Parent.Parent.Type != "Prompt"))
			{
				status.Visible(false);
				status.Enable(false);
				return;
			}

			status.Visible(true);
			status.Enable(!FilterExistsForAttribute());
		}

		/// <summary>
		/// Counts only filter attributes whose displayIn is the enum default, and matches them to
		/// the base element's attribute by entity id and entity type together.
		/// </summary>
		protected virtual bool FilterExistsForAttribute()
		{
			PatternInstanceElement filterAttAssociation = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			if (filterAttAssociation == null)
				return false;

			KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;
			return filterAttAssociation.SelectElements("//filterAttribute")
					.Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == default(FilterDisplayIn_Enum))
					.Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
					.Any(k => (k.EntityKey.Id == attKey.EntityKey.Id) && (k.EntityKey.Type == attKey.EntityKey.Type));
		}
	}
}
