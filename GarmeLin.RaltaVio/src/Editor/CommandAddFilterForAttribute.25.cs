/*
 * Adds a filter entry for the selected attribute in a Prompt pattern instance, reached when the
 * selected element sits under an "Attributes" node whose parent is a "Prompt". Query shows the
 * command only in that position and enables it only while FilterExistsForAttribute finds no
 * matching filter attribute. Exec finds the grandparent's "Filter" child, or creates one, and
 * appends a filterAttribute based on the element's attribute. Subclasses can adjust the new entry
 * through ConfigureFilter.
 */
using System;
using System.Drawing;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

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

		public override Image Image
		{
			get
			{
				return Icons.Filters.ToBitmap();
			}
		}

		public override void Exec(CommandData cmdData)
		{
			PatternInstanceElement parent = base.BaseElement.Parent;
			PatternInstanceElement patternInstanceElement;
			if (parent == null || parent.Parent == null || parent.Parent.Children == null)
			{
				patternInstanceElement = null;
			}
			else
			{
				// Takes the first grandparent child typed "Filter", or null when there is none.
				patternInstanceElement = parent.Parent.Children.Where((PatternInstanceElement c) => c.Type == "Filter").FirstOrDefault<PatternInstanceElement>();
			}
			PatternInstanceElement patternInstanceElement2 = patternInstanceElement;
			// A missing filter node is created only in the Prompt/Attributes position; anywhere
			// else a missing filter means nothing is added.
			if (patternInstanceElement2 == null && base.BaseElement.Parent.Type == "Attributes" && base.BaseElement.Parent.Parent.Type == "Prompt")
			{
				patternInstanceElement2 = base.BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}
			if (patternInstanceElement2 != null)
			{
				// When the element's "attribute" value is not an Attribute, no filterAttribute is
				// added, even if a filter node was just created above.
				Attribute attribute = base.BaseElement.Attributes["attribute"] as Attribute;
				if (attribute != null)
				{
					PatternInstanceElement patternInstanceElement4 = patternInstanceElement2.Children.AddNewElement("filterAttribute");
					patternInstanceElement4.Attributes["name"] = attribute.Name;
					patternInstanceElement4.Attributes["basedOn"] = attribute;
					// The hook runs after name and basedOn are set but before allValue and
					// filterType, so those two later assignments replace whatever a subclass set
					// for the same keys.
					this.ConfigureFilter(patternInstanceElement4);
					if (attribute.GetPropertyValue<int>("ControlType") == 0)
					{
						patternInstanceElement4.Attributes["allValue"] = true;
					}
					// Both DATE and DATETIME attributes get a "DateRange" filter type; other types
					// keep whatever the defaults or the hook gave.
					if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
					{
						patternInstanceElement4.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}

		/// <summary>
		/// Empty extension point for subclasses to set extra properties on the newly created
		/// filterAttribute element.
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
				// Exec itself does not check for duplicates, so this disabled state is what stops
				// the same attribute being added twice from the menu.
				status.Enable(!this.FilterExistsForAttribute());
				return;
			}
			status.Visible(false);
			status.Enable(false);
		}

		protected virtual bool FilterExistsForAttribute()
		{
			// Only the first "Filter" child is searched, matching the lookup in Exec.
			PatternInstanceElement patternInstanceElement = base.BaseElement.Parent.Parent.Children.Where((PatternInstanceElement c) => c.Type == "Filter").FirstOrDefault<PatternInstanceElement>();
			if (patternInstanceElement != null)
			{
				KBObjectReference attKey = base.BaseElement.Attributes["attributeReference"] as KBObjectReference;
				// Counts a filterAttribute anywhere under the filter only if its displayIn is
				// PromptAndGrid and its basedOnReference has the same entity id and type as this
				// element's attributeReference; entries with other displayIn values leave the
				// command enabled.
				return patternInstanceElement.SelectElements("//filterAttribute").Where((PatternInstanceElement f) => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.PromptAndGrid).Select((PatternInstanceElement f) => f.Attributes["basedOnReference"] as KBObjectReference).Any((KBObjectReference k) => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}
			return false;
		}
	}
}
