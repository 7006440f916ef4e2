/*
 * Adds a filter entry for an attribute element that sits under an "Attributes" node of a "Prompt"
 * node. The entry goes into the prompt's Filter node, which is created if it is missing. Query
 * shows the command only in that position. It disables the command when a filterAttribute with the
 * default displayIn already points at the same object, matched by entity id and type. Exec copies
 * the attribute's name and object into the new element and passes it to ConfigureFilter. It then
 * sets allValue and filterType from the attribute's control type and data type.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using LanviRa.Resources;
using System.Drawing;

using Artech.Genexus.Common.Objects;
using GarmeLin.RaltaVio.Resources;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;

using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;

using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Common.Packages;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.RaltaVio.Editor
{
	class CommandAddFilterForAttribute : PatternEditorCommand
	{
		private const eDBType FirstDateRangeType = (eDBType)6;
		private const eDBType SecondDateRangeType = (eDBType)12;

		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Messages.CmdAddFilterForAttribute;
			}
		}

		public override Image Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Icons.Filters.ToBitmap();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{			
			// The null-conditional chain yields null when the grandparent or its children are
			// missing, so that case falls through to the creation check.
			PatternInstanceElement lastFilter = this.BaseElement.Parent?.Parent?.Children?.FirstOrDefault((PatternInstanceElement c) => c.Type == "Filter");

			// A Filter node is created only in the Prompt/Attributes position. Anywhere else with
			// no Filter sibling, Exec does nothing.
			if (lastFilter == null && this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
			{
				lastFilter = (PatternInstanceElement)this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}

			if (lastFilter != null)
			{
				// If the "attribute" value is not an Attribute, nothing is added, even when a
				// Filter node was just created above.
				Attribute att = this.BaseElement.Attributes["attribute"] as Attribute;

				if (att != null)
				{
					PatternInstanceElement filterAttribute = (PatternInstanceElement)lastFilter.Children.AddNewElement("filterAttribute");
					filterAttribute.Attributes["name"] = att.Name;
					filterAttribute.Attributes["basedOn"] = att;
					// ConfigureFilter runs before allValue and filterType are set, so the two
					// assignments below take precedence over an override's values for those keys.
					ConfigureFilter(filterAttribute);

					if (((PropertiesObject)att).GetPropertyValue<int>("ControlType") == 0)
						filterAttribute.Attributes["allValue"] = true;

					// Either type code held in the constants marks the filter as a date range.
					if (att.Type == FirstDateRangeType || att.Type == SecondDateRangeType)
						filterAttribute.Attributes["filterType"] = "DateRange";
				}
			}
		}

		/// <summary>
		/// A subclass hook for extra settings on the new element; the base version leaves it
		/// unchanged.
		/// </summary>
		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			if (this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool FilterExistsForAttribute()
        {
			PatternInstanceElement filter = this.BaseElement.Parent.Parent.Children.FirstOrDefault((PatternInstanceElement c) => c.Type == "Filter");

			if (filter == null)
			{
				return false;
			}

			KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;

			// Only filterAttributes whose displayIn equals the enum default count as duplicates.
			// If attKey is null, Any returns false and the command stays enabled.
			return filter.SelectElements("//filterAttribute")
				.Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == default(FilterDisplayIn_Enum))
				.Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
				.Any(k => k != null && attKey != null
					&& k.EntityKey.Id == attKey.EntityKey.Id
					&& k.EntityKey.Type == attKey.EntityKey.Type);
		}
	}
}
