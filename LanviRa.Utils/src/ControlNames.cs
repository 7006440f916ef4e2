using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace LanviRa.Utils
{
	public static class ControlNames
	{
		public const string MainFormTable = "MainTable";
		public const string MainGridContainer = "MainGrid_ResponsiveTable";
		public const string ComponentsSection = "ComponentsSection";
		public const string NotificationsComponent = "NotificationsComponent";
		public const string LayoutContentComponent = "LayoutContentComponent";
		public static string ComponentWebComponent(string code) => "ComponentWC_" + code;

		public const string PopOver_Prefix = "PopOver_";

		public const string RemoveSelectedItemPrefix = "RemoveSelectedItem_";

		public const string UIConfigurationComponent = "UIConfiguration";
		public const string FooterComponent = "FooterComponent";

		#region IdentifiersNames
		public const string InternalNameIdentifier = "InternalName";

		#endregion
		public static string GetMainGridContainer(string code)
		{
			return MainGridContainer + "_" + code;
		}

		/// <summary>
		/// Every brace group in the template is matched; its captures supply the
		/// identifier names to substitute.
		/// </summary>
		static readonly Regex ControlNamesIdentifiersRegEx = new Regex("{?(\\w+)}");

		/// <summary>
		/// The idea here is to put in the template the name of the identifier in  {}
		/// This function will replace it with the value passed by param.
		/// We are not validating the name of the identifier.
		/// </summary>
		public static string GetActualControlName(string template, string value)
		{
			return GetActualControlName(template, new List<(string, string)> { ( InternalNameIdentifier, value)});
		}

		public static string GetActualControlName(string template, IEnumerable<(string,string)> names)
		{
			foreach (Capture capture in ControlNamesIdentifiersRegEx.Matches(template).Cast<Match>().Select(m => m.Groups[1]).ToList())
			{
				// An identifier with no matching pair leaves a null value in the template, and
				// Replace with null removes the placeholder. Example: "Grid_{InternalName}" with
				// ("InternalName","Orders") becomes "Grid_Orders".
				template = template.Replace("{" + capture.Value + "}", names.FirstOrDefault(x => x.Item1 == capture.Value).Item2);
			}
			return template;
		}
	}
}
