/*
 * Context command on an attribute of a WorkWith or SubWorkWith grid that adds a filterAttribute
 * for it under the sibling Filter element. Query shows the command only in that position and
 * disables it once a matching filter exists. Exec creates the Filter element when it is absent,
 * adds the filter and calls the ConfigureFilter hook that subclasses override.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public CommandAddFilterForAttribute(PatternInstanceElement onElement)
			: base(onElement)
		{
		}

		public override string Text
		{
			get
			{
				return LanviRa.Resources.Messages.CmdAddFilterForAttribute;
			}
		}

		public override void Exec(CommandData cmdData)
		{
			// The Filter element is searched among the children of the attribute's grandparent,
			// the WorkWith or SubWorkWith node.
			PatternInstanceElement fltrElement = base.BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");
			if (fltrElement == null && base.BaseElement.Parent.Type == "Attributes")
			{
				if (base.BaseElement.Parent.Parent.Type == "WorkWith" ||
					base.BaseElement.Parent.Parent.Type == "SubWorkWith")
				{
					// A missing Filter element is created only under Attributes of a WorkWith or
					// SubWorkWith. Anywhere else, nothing is added.
					fltrElement = base.BaseElement.Parent.Parent.Children.AddNewElement("filter");
				}
			}

			if (fltrElement != null)
			{
				Artech.Genexus.Common.Objects.Attribute att = base.BaseElement.Attributes["attribute"] as Artech.Genexus.Common.Objects.Attribute;
				if (att != null)
				{
					PatternInstanceElement newFltAttElem = fltrElement.Children.AddNewElement("filterAttribute");
					newFltAttElem.Attributes["name"] = att.Name + "_Filter";
					newFltAttElem.Attributes["basedOn"] = att;
					// The hook runs after name and basedOn are set, so overrides can read and
					// change them. It runs before allValue and filterType are applied.
					ConfigureFilter(newFltAttElem);

					// ControlType 0 turns on allValue, and date or datetime attributes get a
					// DateRange filter.
					if (att.GetPropertyValue<int>("ControlType") == 0)
					{
						newFltAttElem.Attributes["allValue"] = true;
					}

					if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
					{
						newFltAttElem.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}

		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			if (base.BaseElement.Parent.Type == "Attributes")
			{
				if (base.BaseElement.Parent.Parent.Type == "WorkWith" ||
					base.BaseElement.Parent.Parent.Type == "SubWorkWith")
				{
					status.Visible(true);
					status.Enable(!FilterExistsForAttribute());
					return;
				}
			}
			status.Visible(false);
			status.Enable(false);
		}

		protected virtual bool FilterExistsForAttribute()
		{
			PatternInstanceElement fltrElement = base.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			if (fltrElement != null)
			{
				// Only filters shown in the detailed filters section count here, compared by
				// entity Id and Type. Column filters are checked by the subclass override.
				KBObjectReference attKey = base.BaseElement.Attributes["attributeReference"] as KBObjectReference;
				return fltrElement
						.SelectElements("//filterAttribute")
						.Where(f =>
							f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.DetailedFiltersSection)
						.Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
						.Any(k => k != null && attKey != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}
			return false;
		}
	}
}
