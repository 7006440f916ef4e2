/*
 * Pattern editor commands that add child elements to the element being edited. Two commands open
 * the attribute/variable selection dialog and add one child element per selected attribute: a
 * filter attribute or a simple order. The column-filter command extends the base attribute-filter
 * command: it renames and places the filter it configures, and checks whether the enclosing Filter
 * element already filters on the same attribute.
 */
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Properties;
using GarmeLin.RaltaVio.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;

namespace GarmeLin.RaltaVio.Editor
{

	#region ADD_FILTER_VARIABLE

	internal class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdAddFilterVariable; }
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			AttributeVariableDialogInfo attVariablesInfo = new AttributeVariableDialogInfo();
			// The dialog allows several items and both attributes and variables. A null result
			// adds nothing.
			attVariablesInfo.MultiSelection = true;
			attVariablesInfo.Filter = TypedObjectKind.Both;
			IList<object> objects = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(attVariablesInfo);
			if (objects != null)
			{
				// Only selected objects that are Attributes are used; any other item is skipped.
				foreach (Jalnora.Genexus.Common.Objects.Attribute att in objects.OfType<Jalnora.Genexus.Common.Objects.Attribute>())
				{
					// Each attribute adds its own new child, so selecting the same attribute twice
					// adds two filters.
					PatternInstanceElement filterAttElement = (PatternInstanceElement)this.BaseElement.Children.AddNewElement("filterAttribute");
					filterAttElement.Attributes["name"] = att.Name;
					filterAttElement.Attributes["basedOn"] = att;
					// A ControlType value of 0 turns on allValue for this filter. Any other value
					// leaves allValue unset.
					if (att.GetPropertyValue<int>("ControlType") == 0)
					{
						filterAttElement.Attributes["allValue"] = true;
					}

					// Date and datetime attributes become DateRange filters. Other types keep the
					// default filter type.
					if (att.Type == eDBType.DATE || att.Type == eDBType.DATE_TIME)
					{
						filterAttElement.Attributes["filterType"] = "DateRange";
					}
				}
			}
		}

		/// <summary>
		/// Builds the where-condition text for one attribute, choosing a form by its data type. For
		/// a numeric attribute Price it returns "Price = &amp;Price when not &amp;Price.IsEmpty()".
		/// Each condition applies only when its variable is not empty.
		/// </summary>
		private IEnumerable<string> CreateConditions(Jalnora.Genexus.Common.Objects.Attribute att)
		{
			string compareType;
			List<string> conditions = new List<string>();

			if (att.Type == eDBType.DATE || att.Type == eDBType.DATE_TIME)
			{
				compareType = ">=";
				// For a date attribute OrderDate this yields "OrderDate >= &FromOrderDate when not
				// &FromOrderDate.IsEmpty()", and the next condition uses &ToOrderDate with <=.
				conditions.Add(string.Format("{0} {1} &From{0} when not &From{0}.IsEmpty()", att.Name, compareType));
				compareType = "<=";
				conditions.Add(string.Format("{0} {1} &To{0} when not &To{0}.IsEmpty()", att.Name, compareType));
			}
			else if (att.Type == eDBType.NUMERIC || att.Type == eDBType.DECIMAL)
			{
				compareType = "=";
				conditions.Add(string.Format("{0} {1} &{0} when not &{0}.IsEmpty()", att.Name, compareType));
			}
			else
			{
				// String and other types take their template from the StringSearch general
				// setting. Both placeholders are replaced with the attribute name, so variable and
				// attribute share the same name.
				string conditionType = SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(att.Model).GetPropertyValue<string>("StringSearch");
				conditionType = conditionType.Replace("<attName>", att.Name);
				conditionType = conditionType.Replace("<varName>", att.Name);
				conditions.Add(string.Format("{0} when not &{1}.IsEmpty()", conditionType, att.Name));
			}

			return conditions;
		}
	}

	#endregion

	#region ADD_FITER

	internal class CommandAddColumnFilterForAttribute : CommandAddFilterForAttribute
	{
		public CommandAddColumnFilterForAttribute(PatternInstanceElement onElement)
			: base(onElement)
		{
		}

		public override string Text
		{
			get
			{
				return LanviRa.Resources.Messages.CmdAddColumnFilterForAttribute;
			}
		}
		/// <summary>
		/// The base configuration runs first, so the name it sets gets the suffix: CustomerName
		/// becomes CustomerName_Column.
		/// </summary>
		protected override void ConfigureFilter(PatternInstanceElement filterAttElement)
		{
			base.ConfigureFilter(filterAttElement);

			filterAttElement.Attributes["name"] =
				filterAttElement.Attributes["name"] + "_Column";

			filterAttElement.Attributes.SetPropertyValue("displayIn", FilterDisplayIn_Enum.Filters);
		}
		protected override bool FilterExistsForAttribute()
		{
			// Looks for the first Filter child of the grandparent of the base element. Without
			// one, the method reports no existing filter.
			PatternInstanceElement parentWinForm =
				BaseElement.Parent.Parent.Children.FirstOrDefault(c =>
					c.Type == "Filter")
									as PatternInstanceElement;

			if (parentWinForm != null)
			{
				KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;

				// Only filter attributes shown in Filters count. A match needs both the entity id
				// and the entity type of their based-on reference to equal those of this element's
				// attribute reference.
				return parentWinForm.SelectElements("//filterAttribute").Where(
					f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Filters)
					.Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(
					 k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
			}
			else
				return false;
		}
	}
	#endregion

	#region ADD_ORDER

	internal class CommandAddOrder : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdAddOrder; }
		}

		public override void Exec(Jalnora.Common.Framework.Commands.CommandData cmdData)
		{
			AttributeVariableDialogInfo attVariablesInfo = new AttributeVariableDialogInfo();
			attVariablesInfo.MultiSelection = true;
			attVariablesInfo.Filter = TypedObjectKind.Both;
			IList<object> objects = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(attVariablesInfo);
			if (objects != null)
			{
				// Selected variables are ignored. Each attribute adds its own simpleOrder child
				// that references it.
				foreach (Jalnora.Genexus.Common.Objects.Attribute att in objects.OfType<Jalnora.Genexus.Common.Objects.Attribute>())
				{
					PatternInstanceElement orderAttElement = (PatternInstanceElement)this.BaseElement.Children.AddNewElement("simpleOrder");
					orderAttElement.Attributes["attribute"] = att;
				}
			}
		}
	}

	#endregion
}
