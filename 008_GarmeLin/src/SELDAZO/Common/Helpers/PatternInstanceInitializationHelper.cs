// Written for a gap: the patterns' editor helpers (009's K2BESEditorHelper, 011's RaltaVioEditorHelper, 012's
// ValriRexEditorHelper) call PatternInstanceInitializationHelper.AssignControlNameIfEmpty on every element the editor
// adds; no file holds it. It gives the element a control name of its own, numbered as ControlNamingHelper numbers.
using System.Collections.Generic;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.SELDAZO.Common.Helpers
{
	public static class PatternInstanceInitializationHelper
	{
		private const string ControlNameAttribute = "controlName";

		/// <summary>
		/// An element whose type has a control name, left empty, gets its type as control name, numbered past the
		/// control names already used in its tree ("group", "group2", …).
		/// </summary>
		public static void AssignControlNameIfEmpty(PatternInstanceElement element)
		{
			if (element.Attributes.GetPropertyDefinition(ControlNameAttribute) == null || !string.IsNullOrEmpty(element.Attributes.GetPropertyValue<string>(ControlNameAttribute)))
				return;
			PatternInstanceElement root = element;
			while (root.Parent != null)
				root = root.Parent;
			var used = new HashSet<string>();
			CollectControlNames(root, used);
			var naming = new ControlNamingHelper(element.Type);
			string name;
			do
				name = naming.GetControlName();
			while (used.Contains(name));
			element.Attributes.SetPropertyValue(ControlNameAttribute, name);
		}

		private static void CollectControlNames(PatternInstanceElement element, HashSet<string> used)
		{
			string name = element.Attributes.GetPropertyValue<string>(ControlNameAttribute);
			if (!string.IsNullOrEmpty(name))
				used.Add(name);
			foreach (PatternInstanceElement child in element.Children)
				CollectControlNames(child, used);
		}
	}
}
