/*
 * Adds a Prompt's attribute as a filter attribute. The command is shown only for elements under an
 * Attributes node of a Prompt, and it is enabled only while no default-placed filter attribute
 * already refers to the same object. Exec finds or creates the Prompt's Filter child and appends a
 * filterAttribute based on the attribute.
 */
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Linq;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Resources.Messages.CmdAddFilterForAttribute;
			}
		}
		public override Image Image => LanviRa.Resources.Icons.Filters.ToBitmap();

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement filter = null;

			if (BaseElement.Parent != null && BaseElement.Parent.Parent != null && BaseElement.Parent.Parent.Children != null)
			{
				// Search for the existing Filter element.
				filter = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			}

			// A filter element is created only in the Prompt/Attributes position; elsewhere, when
			// no Filter child exists, nothing is added.
			if (filter == null && BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
			{
				filter = BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}

			if (filter != null)
			{
				Attribute att = BaseElement.Attributes["attribute"] as Attribute;
				if (att != null)
				{
					PatternInstanceElement filterAttElement = filter.Children.AddNewElement("filterAttribute");

					filterAttElement.Attributes["name"] = att.Name;
					filterAttElement.Attributes["basedOn"] = att;

					// The ControlType and date checks below run after this hook, so they overwrite
					// any allValue or filterType a subclass sets here.
					ConfigureFilter(filterAttElement);

					// A ControlType of 0 turns on allValue, and DATE or DATETIME attributes get
					// the DateRange filter type.
					if (att.GetPropertyValue<int>("ControlType") == 0)
					{
						filterAttElement.Attributes["allValue"] = true;
					}

					if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
					{
						filterAttElement.Attributes["filterType"] = "DateRange";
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

			if (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
			{
				status.Visible(true);
				// Stays disabled once a matching filter attribute exists, so the same attribute is
				// not added twice.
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
			var r = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
			if (r != null)
			{
				KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
				// Only filterAttribute elements whose displayIn is the enum default are checked.
				// Both entity key id and type must match, so a reference with the same id but a
				// different type does not count.
				return r.SelectElements("//filterAttribute")
					.Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == default(FilterDisplayIn_Enum))
					.Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
					.Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}
			return false;
		}
	}
}
