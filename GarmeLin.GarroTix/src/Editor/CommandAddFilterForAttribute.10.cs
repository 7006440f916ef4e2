using System;
using System.Drawing;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.UI.Framework.Selectors;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Framework.Interfaces;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix.Editor
{
	//Command responsible for adding a new Filter element in the BC Pattern.
	internal class CommandAddFilterForAttribute : PatternEditorCommand
	{
		//Set the command name. This name appears in all menus where the command is registered.
		public override string Text => Resources.Messages.CmdAddFilterForAttribute;
		//Set the icon that appears in all menus where the command is registered.
		public override Image Image =>LanviRa.Resources.Icons.Filters.ToBitmap();
		//Command implementation
		public override void Exec(CommandData cmdData)
		{
			// The filter group is looked up as a sibling of the "Attributes" list, under the
			// WorkWith or SubWorkWith element.
			PatternInstanceElement filtersRepository = BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");

			// A new group is created only in the same context where Query shows the command;
			// elsewhere a missing group ends the command without changes.
			if ((filtersRepository == null) && (BaseElement.Parent.Type == "Attributes") &&
				((BaseElement.Parent.Parent.Type == "WorkWith") || (BaseElement.Parent.Parent.Type == "SubWorkWith")))
			{
				//If doesn't have a Filter, creates a new one.
				filtersRepository = BaseElement.Parent.Parent.Children.AddNewElement("filter");
			}

			if (filtersRepository == null)
			{
				return;
			}

			Jalnora.Genexus.Common.Objects.Attribute att = BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
			if (att == null)
			{
				return;
			}

			PatternInstanceElement filterAttElement = filtersRepository.Children.AddNewElement("filterAttribute");

			// The name is the attribute name plus "_Filter", for example CustomerName_Filter;
			// nothing here checks for a duplicate name.
			filterAttElement.Attributes["name"] = att.Name + "_Filter";
			filterAttElement.Attributes["basedOn"] = att;

			// Runs before allValue and filterType are set, so those values overwrite anything an
			// override sets for them.
			ConfigureFilter(filterAttElement);

			// A ControlType of 0 makes the filter offer an "all values" choice.
			if (att.GetPropertyValue<int>("ControlType") == 0)
			{
				filterAttElement.Attributes["allValue"] = true;
			}

			//For date/time attributes
			if ((att.Type == eDBType.DATE) || (att.Type == eDBType.DATETIME))
			{
				filterAttElement.Attributes["filterType"] = "DateRange";
			}
		}

		/// <summary>
		/// Configure the new Filter element in the BC Pattern.
		/// </summary>
		/// <param name="filterAttElement">The new Filter Element.</param>
		protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
		}

		//This method is invoked by Framework to refresh the status of this command according to the given context
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);

			// Both Parent levels are read without null checks, unlike in Exec.
			if ((BaseElement.Parent.Type == "Attributes") &&
				((BaseElement.Parent.Parent.Type == "WorkWith") || (BaseElement.Parent.Parent.Type == "SubWorkWith")))
			{
				status.Visible(true);
				status.Enable(!this.FilterExistsForAttribute());
				return;
			}

			status.Visible(false);
			status.Enable(false);
			return;
		}
		


		/// <summary>
		/// Evaluates if already exits a filter element.
		/// </summary>
		/// <returns></returns>
		protected virtual bool FilterExistsForAttribute()
		{
			PatternInstanceElement filtersRepository = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

			if (filtersRepository != null)
			{
				KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;

				//Verify if already exists a filter for the attribute.
				return (filtersRepository.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == default(FilterDisplayIn_Enum))
					   .Select(f => f.Attributes["basedOnReference"] as KBObjectReference)).Any(k => k.EntityKey.Id == attKey.EntityKey.Id
													  && k.EntityKey.Type == attKey.EntityKey.Type);
			}

			return false;
		}
	}
}
