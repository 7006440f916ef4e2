// The pattern editor helpers of 009, 011 and 012 call PatternInstanceInitializationHelper
// .AssignControlNameIfEmpty from InitializeElement (a new element of an instance). An element
// whose kind has a control name property ("ControlName", 001's ControlNameProperty.Name, or "controlName", as the
// groups name it) and no name yet gets its kind's name followed by the first number no other element of the instance
// uses with that name.
using System.Linq;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.SELDAZO.Common.Helpers
{
	public static class PatternInstanceInitializationHelper
	{
		public static void AssignControlNameIfEmpty(PatternInstanceElement element)
		{
			string property = new[] { Jalnora.SELDAZO.Common.PropertyDefinitions.ControlNameProperty.Name, "controlName" }
				.FirstOrDefault(name => element.Attributes.ContainsPropertyDefinition(name));
			if (property == null || !string.IsNullOrEmpty(element.Attributes.GetPropertyValue<string>(property)))
				return;

			var used = element.SelectElements("//*").Where(e => e != element)
				.Select(e => e.Attributes.GetPropertyDefinition(property) != null ? e.Attributes.GetPropertyValue<string>(property) : null)
				.ToList();
			int number = 1;
			while (used.Contains(element.Type + number))
				number++;
			element.Attributes.SetPropertyValue(property, element.Type + number);
		}
	}
}
