/*
 * Adds a filter attribute for the selected attribute of a Prompt's Attributes list to a pattern
 * instance. Exec finds an existing "Filter" child of the grandparent element, or creates a
 * "filter" one when the selection sits under Prompt/Attributes. It then appends a
 * "filterAttribute" named after the attribute and based on it. Subclasses can adjust it through
 * ConfigureFilter. Query shows the command only in that Prompt/Attributes context and disables it
 * once an inline filter for the same attribute exists.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.RaltaVio.Resources;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using LanviRa.Resources;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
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
			Jalnora.Packages.Patterns.Objects.PatternInstanceElement patternInstanceElement = null;
			// The filter container is looked up among the grandparent's children, so the selected
			// element must sit two levels below the node that owns the filter.
			Jalnora.Packages.Patterns.Objects.PatternInstanceElement parentElement = base.BaseElement.Parent;
			if (parentElement != null && parentElement.Parent != null && parentElement.Parent.Children != null)
			{
				patternInstanceElement = parentElement.Parent.Children.FirstOrDefault<Jalnora.Packages.Patterns.Objects.PatternInstanceElement>((Jalnora.Packages.Patterns.Objects.PatternInstanceElement c) => c.Type == "Filter");
			}
			// A new container is created only in the Prompt/Attributes context, the same condition
			// Query uses to show the command.
			if (patternInstanceElement == null && base.BaseElement.Parent.Type == "Attributes" && base.BaseElement.Parent.Parent.Type == "Prompt")
			{
				patternInstanceElement = base.BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}
			if (patternInstanceElement == null)
			{
				return;
			}
			// The element's "attribute" value must be an Attribute object; anything else leaves
			// the container untouched.
			Jalnora.Genexus.Common.Objects.Attribute attribute = base.BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
			if (attribute == null)
			{
				return;
			}
			Jalnora.Packages.Patterns.Objects.PatternInstanceElement patternInstanceElement2 = patternInstanceElement.Children.AddNewElement("filterAttribute");
			// For an attribute named CustomerId the new element is named CustomerId_Filter.
			patternInstanceElement2.Attributes["name"] = attribute.Name + "_Filter";
			patternInstanceElement2.Attributes["basedOn"] = attribute;
			// Runs before the allValue and filterType assignments below, so those values override
			// whatever an override sets for the same keys.
			this.ConfigureFilter(patternInstanceElement2);
			if (attribute.GetPropertyValue<int>("ControlType") == 0)
			{
				patternInstanceElement2.Attributes["allValue"] = true;
			}
			// Both DATE and DATETIME attributes get a DateRange filter rather than the default
			// filter type.
			if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
			{
				patternInstanceElement2.Attributes["filterType"] = "DateRange";
			}
		}

		/// <summary>
		/// Empty here, so the base command adds only the properties set in Exec.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void ConfigureFilter(Jalnora.Packages.Patterns.Objects.PatternInstanceElement filterAttElement)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			if (base.BaseElement.Parent.Type == "Attributes" && base.BaseElement.Parent.Parent.Type == "Prompt")
			{
				status.Visible(true);
				// Enabled only while FilterExistsForAttribute returns false.
				status.Enable(!this.FilterExistsForAttribute());
				return;
			}
			status.Visible(false);
			status.Enable(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual bool FilterExistsForAttribute()
		{
			Jalnora.Packages.Patterns.Objects.PatternInstanceElement patternInstanceElement = base.BaseElement.Parent.Parent.Children.FirstOrDefault<Jalnora.Packages.Patterns.Objects.PatternInstanceElement>((Jalnora.Packages.Patterns.Objects.PatternInstanceElement c) => c.Type == "Filter");
			if (patternInstanceElement == null)
			{
				return false;
			}
			KBObjectReference attKey = base.BaseElement.Attributes["attributeReference"] as KBObjectReference;
			// Only filterAttribute descendants shown inline count. A match needs the same entity
			// key Id and Type as the selected element's attribute reference.
			return patternInstanceElement.SelectElements("//filterAttribute").Where((Jalnora.Packages.Patterns.Objects.PatternInstanceElement f) => ((PropertiesObject)f.Attributes).GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Inline).Select((Jalnora.Packages.Patterns.Objects.PatternInstanceElement f) => ((PropertiesObject)f.Attributes)["basedOnReference"] as KBObjectReference).Any((KBObjectReference k) => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
		}
	}
}
