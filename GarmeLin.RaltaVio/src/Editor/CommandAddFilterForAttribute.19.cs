/*
 * Adds a filter entry for the attribute of the selected element under a Prompt's Attributes list.
 * Query shows the command only in that spot and enables it while FilterExistsForAttribute finds no
 * matching entry. Exec finds or creates the sibling filter node and appends a filterAttribute
 * based on the attribute. Subclasses can adjust each new entry through ConfigureFilter.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using System;
using System.Linq;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddFilterForAttribute : PatternEditorCommand
    {
        public override string Text
        {
            get { return Resources.Messages.CmdAddFilterForAttribute; }
        }

        public override System.Drawing.Image Image
        {
            get { return Icons.Filters.ToBitmap(); }
        }

		public override void Exec(CommandData cmdData)
        {
            // The filter node is a sibling of the Attributes node, so it is searched among the
            // grandparent's children.
            PatternInstanceElement filtersElement = this.BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");

            // A filter node is created only in a Prompt's Attributes list; elsewhere, with no node
            // found, nothing is added.
            if (filtersElement == null && this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
            {
                filtersElement = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
            }

            if (filtersElement != null)
            {
				Jalnora.Genexus.Common.Objects.Attribute att = this.BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;

                if (att != null)
                {
					PatternInstanceElement filterAttElement = filtersElement.Children.AddNewElement("filterAttribute");

					filterAttElement.Attributes["name"] = att.Name;
					filterAttElement.Attributes["basedOn"] = att;
					// The hook runs before the defaults below, so any allValue or filterType it
					// sets is replaced when those conditions hold.
					this.ConfigureFilter(filterAttElement);

					if (att.GetPropertyValue<int>("ControlType") == 0)
					{
						filterAttElement.Attributes["allValue"] = true;
					}

					// Date and datetime attributes default to a date range filter.
					if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
					{
						filterAttElement.Attributes["filterType"] = "DateRange";
					}
                }
			}

        }

        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
            //nothing to do
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);

            // Outside a Prompt's Attributes list the command is both hidden and disabled.
            if (this.BaseElement.Parent.Type == "Attributes" && this.BaseElement.Parent.Parent.Type == "Prompt")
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
            PatternInstanceElement filtersElement = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
            if (filtersElement == null)
            {
                return false;
            }
            KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;
            // Only entries whose displayIn is the enum's default count, and a match needs both the
            // entity key Id and Type to equal the element's attributeReference.
            return filtersElement.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == default(FilterDisplayIn_Enum)).Select(f => f.Attributes["basedOnReference"]
																										 as KBObjectReference).Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);

		}
    }
}
