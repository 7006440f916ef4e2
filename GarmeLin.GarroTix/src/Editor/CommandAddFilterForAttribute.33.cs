/*
 * Adds a filter entry for an attribute from the pattern instance editor. The command applies to an
 * attribute element that sits under an "Attributes" node whose parent is a WorkWith or SubWorkWith
 * element. Query shows the command only there and disables it once a filter already points at the
 * same attribute. Exec finds or creates the filter container next to the "Attributes" node and
 * appends a filterAttribute element based on the selected attribute.
 */
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using LanviRa.Resources;
using System.Drawing;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdAddFilterForAttribute;
			}
		}

		public override Image Image
		{
			get
			{
				return Icons.Filters.ToBitmap();
			}
		}

		/// <summary>
		/// The filter container is looked up among the grandparent's children. A new "filter" child
		/// is created only when no container exists and the element is in the WorkWith/SubWorkWith
		/// context that Query requires.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement patternInstanceElement = null;
			if (BaseElement.Parent != null && BaseElement.Parent.Parent != null && BaseElement.Parent.Parent.Children != null)
			{
				patternInstanceElement = BaseElement.Parent.Parent.Children.FirstOrDefault<PatternInstanceElement>((PatternInstanceElement c) => c.Type == "Filter");
			}
			if (patternInstanceElement == null && BaseElement.Parent.Type == "Attributes")
			{
				if (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith")
				{
					patternInstanceElement = BaseElement.Parent.Parent.Children.AddNewElement("filter");
				}
			}
			if (patternInstanceElement != null)
			{
				Attribute attribute = BaseElement.Attributes["attribute"] as Attribute;
				if (attribute != null)
				{
					PatternInstanceElement newElement = patternInstanceElement.Children.AddNewElement("filterAttribute");
					newElement.Attributes["name"] = attribute.Name;
					newElement.Attributes["basedOn"] = attribute;
					// Attributes whose ControlType property reads 0 get allValue set to true.
					if (attribute.GetPropertyValue<int>("ControlType") == 0)
					{
						newElement.Attributes["allValue"] = true;
					}
					// DATE and DATETIME attributes become DateRange filters. Other types keep the
					// default filterType.
					if (attribute.Type == eDBType.DATETIME || attribute.Type == eDBType.DATE)
					{
						newElement.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			if (BaseElement.Parent.Type == "Attributes" && (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
			{
				status.Visible(true);
				// Enabling depends on FilterExistsForAttribute, so a second filter for the same
				// attribute cannot be added through this command.
				status.Enable(!FilterExistsForAttribute());
			}
			else
			{
				status.Visible(false);
				status.Enable(false);
			}
		}

		private bool FilterExistsForAttribute()
		{
			KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
			PatternInstanceElement patternInstanceElement = this.BaseElement.Parent.Parent.Children.FirstOrDefault<PatternInstanceElement>((PatternInstanceElement c) => c.Type == "Filter");
			if (patternInstanceElement != null)
			{
				// The "//" path searches every filterAttribute beneath the container. A match
				// needs both the entity key Id and Type to be equal.
				return patternInstanceElement.SelectElements("//filterAttribute").Select((PatternInstanceElement f) => f.Attributes["basedOnReference"] as KBObjectReference).Any((KBObjectReference k) => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}
			return false;
		}
	}
}
