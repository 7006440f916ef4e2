/*
 * An editor command that, for an attribute listed under a Prompt's Attributes node, adds a
 * filterAttribute entry to the sibling Filter element and fills in defaults taken from that
 * attribute. Exec finds or creates the filter node, appends the entry, sets name and basedOn,
 * calls the ConfigureFilter hook, then sets allValue and filterType. Query shows the command only
 * in the Prompt placement. It disables the command when FilterExistsForAttribute finds a
 * search-panel filter already based on the same attribute.
 */
using System;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Resources = GarmeLin.RaltaVio.Resources;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Resources_ICS = Artech.Common.Framework.Resources;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Services;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.RaltaVio.Editor
{
	class CommandAddFilterForAttribute : PatternEditorCommand
	{

		public override string Text => Resources.Messages.CmdAddFilterForAttribute;

		public override System.Drawing.Image Image => LanviRa.Resources.Icons.Filters.ToBitmap();

		public override void Exec(CommandData cmdData)
		{
			// The Filter node is looked for among the siblings of the parent, that is the children
			// of the grandparent. The null-conditionals turn any missing level into null.
			PatternInstanceElement filter = BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");
			// A filter node is created only in the Prompt placement; anywhere else a missing
			// filter ends the command.
			if (filter == null && BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
				filter = BaseElement.Parent.Parent.Children.AddNewElement("filter");

			if (filter == null)
				return;

			Attribute attribute = BaseElement.Attributes["attribute"] as Attribute;
			if (attribute == null)
				return;

			PatternInstanceElement filterAttribute = filter.Children.AddNewElement("filterAttribute");
			filterAttribute.Attributes["name"] = attribute.Name;
			filterAttribute.Attributes["basedOn"] = attribute;

			// ConfigureFilter runs after name and basedOn are set, so an override can read them.
			// The allValue and filterType lines run after it, so they replace anything it sets for
			// those keys.
			ConfigureFilter(filterAttribute);

			if (attribute.GetPropertyValue<int>("ControlType") == 0)
				filterAttribute.Attributes["allValue"] = true;

			// Date and datetime attributes get a DateRange filter type.
			if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
				filterAttribute.Attributes["filterType"] = "DateRange";
		}
		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
			
		}

		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			if (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
			{
				status.Visible(true);
				// Enabled only while no search-panel filter for this attribute exists, which keeps
				// the same attribute from being added twice.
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
			// This uses the same sibling lookup as Exec, and no Filter node means no existing
			// filter.
			PatternInstanceElement filter = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			if (filter == null)
				return false;

			var attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;

			// Only filterAttribute elements shown in the search panel count. A match needs both
			// the entity id and the entity type of basedOnReference to equal those of this
			// element's attributeReference.
			return filter.SelectElements("//filterAttribute")
						 .Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.SearchPanel)
						 .Select(f => (f.Attributes["basedOnReference"] as KBObjectReference))
						 .Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
		}
	}
}
