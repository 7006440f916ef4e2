/*
 * Adds a filter attribute for the selected attribute of a Prompt pattern instance. Query shows the
 * command only when the element sits under an "Attributes" node of a "Prompt" node, and enables it
 * only while FilterExistsForAttribute finds no matching filter. Exec finds the Prompt's "Filter"
 * child, or creates one, and appends a "filterAttribute" built from the attribute. Derived
 * commands can adjust that attribute through ConfigureFilter.
 */
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using System.Linq;
using System;
using System.Drawing;
using Artech.Common;
using System.Runtime.CompilerServices;
namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GarmeLin.RaltaVio.Resources.Messages.CmdAddFilterForAttribute;
			}
		}

		public override Image Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return LanviRa.Resources.Icons.Filters.ToBitmap();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement filterElement = null;
			PatternInstanceElement parent = base.BaseElement.Parent;
			if (parent != null && parent.Parent != null && parent.Parent.Children != null)
			{
				// The filter is looked up among the grandparent's children, which are the siblings
				// of the Attributes node.
				filterElement = parent.Parent.Children.FirstOrDefault((PatternInstanceElement c) => c.Type == "Filter");
			}

			// A filter element is created only in the Prompt/Attributes layout. Elsewhere, with no
			// existing filter, the command returns without changes.
			if (filterElement == null && base.BaseElement.Parent.Type == "Attributes" && base.BaseElement.Parent.Parent.Type == "Prompt")
			{
				filterElement = (PatternInstanceElement)base.BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}

			if (filterElement == null)
			{
				return;
			}

			// Stops when "attribute" does not hold an Attribute. A filter created just above is
			// kept even then.
			Jalnora.Genexus.Common.Objects.Attribute attribute = base.BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
			if (attribute == null)
			{
				return;
			}

			PatternInstanceElement filterAttElement = (PatternInstanceElement)filterElement.Children.AddNewElement("filterAttribute");
			filterAttElement.Attributes["name"] = attribute.Name;
			filterAttElement.Attributes["basedOn"] = attribute;
			// The hook runs after name and basedOn are set, so overrides can read them, but the
			// allValue and filterType assignments below overwrite whatever it sets for those keys.
			ConfigureFilter(filterAttElement);
			if (attribute.GetPropertyValue<int>("ControlType") == 0)
			{
				filterAttElement.Attributes["allValue"] = true;
			}

			if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
			{
				filterAttElement.Attributes["filterType"] = "DateRange";
			}
		}

		/// <summary>
		/// Empty in this class; subclasses override it to add settings to the new filter attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			if (base.BaseElement.Parent.Type == "Attributes" && base.BaseElement.Parent.Parent.Type == "Prompt")
			{
				status.Visible(true);
				// Disabled, but still shown, once the attribute already has a filter.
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
			PatternInstanceElement filterElement = base.BaseElement.Parent.Parent.Children.FirstOrDefault((PatternInstanceElement c) => c.Type == "Filter");
			if (filterElement == null)
			{
				return false;
			}

			KBObjectReference attKey = base.BaseElement.Attributes["attributeReference"] as KBObjectReference;
			// Only filterAttributes whose displayIn is the enum default are counted. A match needs
			// both the entity Id and the entity Type of basedOnReference to equal those of
			// attributeReference.
			return (from filterAtt in filterElement.SelectElements("//filterAttribute")
					where filterAtt.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == default(FilterDisplayIn_Enum)
					select filterAtt.Attributes["basedOnReference"] as KBObjectReference).Any((KBObjectReference k) => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
		}
	}
}
