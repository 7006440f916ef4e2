/*
 * Adds a filter entry for the selected attribute of a Prompt's Attributes list, under the Prompt's
 * sibling Filter node, creating a "filter" node when none is found. Query shows the command only
 * in that context and disables it once a matching filter exists. Exec names the entry after the
 * attribute plus "_Filter", links it, runs the overridable ConfigureFilter hook, then sets
 * allValue or a DateRange type from the attribute's properties.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using System.Drawing;
using System.Linq;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Patterns.RaltaVio.Resources.Messages.CmdAddFilterForAttribute;
			}
		}
		public override Image Image
		{
			get
			{
				return Icons.Filters.ToBitmap();
			}
		}
		public override void Exec(CommandData cmdData)
		{
			// The null-conditional chain yields null when the element has no parent or
			// grandparent, which leads to the creation branch below.
			PatternInstanceElement filterElement = base.BaseElement.Parent?.Parent?.Children?.FirstOrDefault((PatternInstanceElement c) => c.Type == "Filter");
			if (filterElement == null)
			{
				// A filter node is created only in the Prompt/Attributes context that Query
				// checks; anywhere else the command does nothing.
				if (base.BaseElement.Parent.Type != "Attributes" || base.BaseElement.Parent.Parent.Type != "Prompt")
				{
					return;
				}
				filterElement = base.BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}
			Attribute attribute = base.BaseElement.Attributes["attribute"] as Attribute;
			if (attribute == null)
			{
				return;
			}
			PatternInstanceElement filterAttElement = filterElement.Children.AddNewElement("filterAttribute");
			filterAttElement.Attributes["name"] = attribute.Name + "_Filter";
			filterAttElement.Attributes["basedOn"] = attribute;
			this.ConfigureFilter(filterAttElement);
			// A ControlType of 0 turns on allValue for the new filter.
			if (attribute.GetPropertyValue<int>("ControlType") == 0)
			{
				filterAttElement.Attributes["allValue"] = true;
			}
			// Both DATE and DATETIME attributes are given a DateRange filter.
			if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
			{
				filterAttElement.Attributes["filterType"] = "DateRange";
			}
		}
		/// <summary>
		/// Runs after name and basedOn are set and before allValue and filterType, so those two
		/// settings override anything it sets on them; the base version does nothing.
		/// </summary>
		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			if (base.BaseElement.Parent.Type == "Attributes" && base.BaseElement.Parent.Parent.Type == "Prompt")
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
			PatternInstanceElement patternInstanceElement = base.BaseElement.Parent.Parent.Children.FirstOrDefault((PatternInstanceElement c) => c.Type == "Filter");
			if (patternInstanceElement != null)
			{
				KBObjectReference attKey = base.BaseElement.Attributes["attributeReference"] as KBObjectReference;
				// Only filterAttributes whose displayIn is the enum default count, and a match
				// requires the same entity key Id and Type.
				return (from f in patternInstanceElement.SelectElements("//filterAttribute")
                        where f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == default(FilterDisplayIn_Enum)
                        select f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}
			return false;
		}
	}
}
