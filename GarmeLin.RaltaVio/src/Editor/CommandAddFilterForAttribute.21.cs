/*
 * Adds a filter entry for the selected attribute of a Prompt pattern instance. Exec looks under
 * the grandparent of the selected element for a Filter node, or creates one when the element sits
 * under Attributes beneath a Prompt. It then appends a filterAttribute based on the selected
 * attribute. Query shows the command only in that Prompt/Attributes position and disables it when
 * FilterExistsForAttribute finds the attribute already filtered. ConfigureFilter is a hook that
 * subclasses can override to adjust the new element.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ return GarmeLin.RaltaVio.Resources.Messages.CmdAddFilterForAttribute; }
		}

		public override System.Drawing.Image Image
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{ return LanviRa.Resources.Icons.Filters.ToBitmap(); }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement filter = null;
			// The Filter node is searched among the grandparent's children, which makes it a
			// sibling of the Attributes node that holds the selected element.
			if (this.BaseElement.Parent != null && this.BaseElement.Parent.Parent != null && this.BaseElement.Parent.Parent.Children != null)
			{
				filter = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			}

			// A missing filter is created only in the Prompt/Attributes position; anywhere else
			// with no Filter node the command exits without changes.
			if (filter == null && this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
			{
				filter = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}

			if (filter == null)
			{
				return;
			}

			Jalnora.Genexus.Common.Objects.Attribute attribute = this.BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
			if (attribute == null)
			{
				return;
			}

			PatternInstanceElement filterAttr = filter.Children.AddNewElement("filterAttribute");
			filterAttr.Attributes["name"] = attribute.Name;
			filterAttr.Attributes["basedOn"] = attribute;
			// The hook runs after name and basedOn are set but before allValue and filterType, so
			// values it writes to those two keys can be overwritten below.
			this.ConfigureFilter(filterAttr);
			// A ControlType property of 0 makes the filter include an all-values option.
			if (attribute.GetPropertyValue<int>("ControlType") == 0)
			{
				filterAttr.Attributes["allValue"] = true;
			}

			// Attributes with data type code 6 or 12 get a DateRange filter instead of the default
			// filter type.
			if (attribute.Type == (eDBType)6 || attribute.Type == (eDBType)12)
			{
				filterAttr.Attributes["filterType"] = "DateRange";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The base status is computed first; this override then replaces visibility and
			// enablement for this command.
			base.Query(cmdData, status);
			if (this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
			{
				status.Visible(true);
				// Disabling the command once a matching filter exists stops the same attribute
				// from being added twice.
				status.Enable(!this.FilterExistsForAttribute());
			}
			else
			{
				status.Visible(false);
				status.Enable(false);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected virtual bool FilterExistsForAttribute()
		{
			PatternInstanceElement filter = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			if (filter == null)
			{
				return false;
			}

			// A match needs the same EntityKey Id and Type in basedOnReference as in this
			// element's attributeReference. Only filter attributes whose displayIn is the enum's
			// default value count, and "//filterAttribute" searches all descendants of the filter.
			Jalnora.Architecture.Common.Objects.KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as Jalnora.Architecture.Common.Objects.KBObjectReference;
			return filter.SelectElements("//filterAttribute")
				.Where(f => f.Attributes.GetPropertyValue<Jalnora.SELDAZO.Common.FilterDisplayIn_Enum>("displayIn") == default(Jalnora.SELDAZO.Common.FilterDisplayIn_Enum))
				.Select(f => f.Attributes["basedOnReference"] as Jalnora.Architecture.Common.Objects.KBObjectReference)
				.Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
		}

	}

}
