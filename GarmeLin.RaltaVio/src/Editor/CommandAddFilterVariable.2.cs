/*
 * Lets the user pick several attributes in a dialog and appends one filterAttribute child to the
 * base element for each, named after and based on that attribute. Date and datetime attributes get
 * a DateRange filter type. CreateConditions builds filter condition strings by attribute type: a
 * from/to pair for dates, an equality for numbers, and a text search template for everything else.
 */
using System.Collections.Generic;

using Artech.Common.Helpers.Structures;
using Artech.Common.Framework.Commands;

using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.JsonTemplating;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.Common.Entities;
using Artech.Architecture.Common.Objects;

using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
	/// <summary>
	/// Command used to add filter variables to the pattern instance element.
	/// </summary>
	internal class CommandAddFilterVariable : PatternEditorCommand
	{
		public override string Text => Messages.CmdAddFilterVariable;

		public override void Exec(CommandData cmdData)
		{
			var data = new AttributeVariableDialogInfo();
            data.Filter = TypedObjectKind.AllAttributeTypes;
			data.MultiSelection = true;
			var attributes = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(data);
			// A null selection adds no filters.
			if (attributes != null)
			{
				foreach (Attribute att in attributes)
				{
					var filterAttElement = (PatternInstanceElement) BaseElement.Children.AddNewElement("filterAttribute");
					filterAttElement.Attributes["name"] = att.Name;
					filterAttElement.Attributes["basedOn"] = att;
					// allValue is set only when the attribute's ControlType property reads 0.
					if (att.GetPropertyValue<int>("ControlType") == 0)
						filterAttElement.Attributes["allValue"] = true;
					if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
						filterAttElement.Attributes["filterType"] = "DateRange";
				}
			}
		}

		/// <summary>
		/// Each condition is guarded by "when not ... .IsEmpty()", so it applies only once its
		/// variable holds a value.
		/// </summary>
		private IEnumerable<string> CreateConditions(Attribute att)
		{
			string op;
			List<string> conditions = new List<string>();

			if (att.Type == eDBType.DATE || att.Type == eDBType.DATETIME)
			{
				op = ">=";
				// For an attribute OrderDate this gives "OrderDate >= &FromOrderDate when not
				// &FromOrderDate.IsEmpty()", and the second line uses <= with &ToOrderDate.
				conditions.Add(string.Format("{0} {1} &From{0} when not &From{0}.IsEmpty()", att.Name, op));
				op = "<=";
				conditions.Add(string.Format("{0} {1} &To{0} when not &To{0}.IsEmpty()", att.Name, op));
			}
			else if (att.Type == eDBType.NUMERIC || att.Type == eDBType.INTEGER)
			{
				op = "=";
				// For Qty this gives "Qty = &Qty when not &Qty.IsEmpty()".
				conditions.Add(string.Format("{0} {1} &{0} when not &{0}.IsEmpty()", att.Name, op));
			}
			else {
				// Other types use the StringSearch setting read from the attribute's model as a
				// template.
				string filter = K2BGeneralSettings.GetK2BGeneralSettings(att.Model).GetPropertyValue<string>("StringSearch");
				// Both placeholders take the attribute name, so the search variable has the same
				// name as the attribute, matching the &{1} guard below.
				filter = filter.Replace("<attName>", att.Name);
				filter = filter.Replace("<varName>", att.Name);
				conditions.Add(string.Format("{0} when not &{1}.IsEmpty()", filter, att.Name));
			}

			return conditions;
		}
	}
}
