// The items of a table of the prompt's form (a grid, a fixed data or a form
// section's attributes, a filter) as instance elements, which the responsive sizes editor and resolver lay out;
// like 012's. The kinds no 011 element holds (groups, columns, tabs, line separators) are left out.
using Artech.Common.Collections;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.RaltaVio
{
	public static class TabularAbstractFormHelper
	{
		public static IBaseCollection<IK2BInstanceElement> GetTableElements(PatternInstanceElement element)
		{
			IBaseCollection<IK2BInstanceElement> table = new BaseCollection<IK2BInstanceElement>();
			foreach (PatternInstanceElement child in element.Children)
			{
				switch (child.Type)
				{
					case "Attribute":
						AttributeElement attribute = new AttributeElement();
						attribute.LoadFrom(child);
						table.Add(attribute);
						break;
					case "Variable":
						VariableElement variable = new VariableElement();
						variable.LoadFrom(child);
						table.Add(variable);
						break;
					case "FilterAttribute":
						FilterAttributeElement filter = new FilterAttributeElement();
						filter.LoadFrom(child);
						table.Add(filter);
						break;
				}
			}
			return table;
		}
	}
}
