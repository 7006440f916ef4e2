/*
 * Adds a filter entry for the selected attribute to a WorkWith or SubWorkWith pattern instance.
 * Query shows the command only when the selected element sits under an "Attributes" node of such a
 * parent. It enables the command only if no filter displayed as an attribute already references
 * the same attribute. Exec finds or creates the parent's "Filter" child and appends a
 * "filterAttribute" bound to the attribute. Subclasses can adjust that new entry through
 * ConfigureFilter before the defaults are set.
 */
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddFilterForAttribute: PatternEditorCommand
	{
		public override string Text =>  GarmeLin.GarroTix.Resources.Messages.CmdAddFilterForAttribute;
		public override System.Drawing.Image Image => LanviRa.Resources.Icons.Filters.ToBitmap();
		public override void Exec(CommandData cmdData)
		{
			// Takes the grandparent's first "Filter" child; the null-conditional chain yields null
			// when any level is missing.
			PatternInstanceElement attributeFilter = BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");
			// A new filter node is created only under a WorkWith or SubWorkWith grandparent; any
			// other placement stops at the null check below.
			if (attributeFilter == null && BaseElement.Parent.Type == "Attributes" && (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
				attributeFilter = (PatternInstanceElement)BaseElement.Parent.Parent.Children.AddNewElement("filter");
			if (attributeFilter == null)
				return;
			Attribute att = BaseElement.Attributes["attribute"] as Attribute;
			if (att == null)
				return;
			PatternInstanceElement newAttributeFilter = (PatternInstanceElement)attributeFilter.Children.AddNewElement("filterAttribute");
			newAttributeFilter.Attributes["name"] = att.Name;
			newAttributeFilter.Attributes["basedOn"] = att;
			// Runs before the defaults below, so allValue and filterType set afterwards win over a
			// subclass's values for those keys.
			ConfigureFilter(newAttributeFilter);
			// A ControlType of 0 on the attribute turns on the filter's all-values option.
			if (att.GetPropertyValue<int>("ControlType") == 0)
				newAttributeFilter.Attributes["allValue"] = true;
			if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
				newAttributeFilter.Attributes["filterType"] = "DateRange";
		}
		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{}
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			if (BaseElement.Parent.Type == "Attributes" && (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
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
		protected virtual bool FilterExistsForAttribute()
		{
			PatternInstanceElement attributeFilter = BaseElement.Parent.Parent.Children.FirstOrDefault(c=>c.Type == "Filter");
			if (attributeFilter != null)
			{					
				KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
				// Keeps only the filterAttribute entries displayed as an attribute, then matches
				// them to the selected attribute by both entity id and entity type.
				return attributeFilter.SelectElements("//filterAttribute").Where (f=>f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Attribute).Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(k=>k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}
			return false;
		}      
	}

}
