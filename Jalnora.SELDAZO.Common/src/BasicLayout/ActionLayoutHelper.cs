using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.Common.BasicLayout
{
	/// <summary>
	/// Names for the action regions of a layout: the textblock that marks where a region's actions
	/// go, the table that contains it, and the slot of layout code that depends on the region.
	/// </summary>
	public static class ActionLayoutHelper
	{
		public enum LayoutEnum
		{
			Bottom,
			Top,
			TopRight,
			TopLeft,
			GridAssociatedLeft,
			GridAssociatedRight,
			InGrid,
			DownloadsSection
		}

		/// <summary>
		/// The region name each LayoutEnum value stands for.
		/// </summary>
		public static class Layout
		{
			public static string ToString(LayoutEnum layout)
			{
				switch (layout)
				{
					case LayoutEnum.Top: return "Top";
					case LayoutEnum.TopRight: return "Top (Right)";
					case LayoutEnum.TopLeft: return "Top (Left)";
					case LayoutEnum.GridAssociatedLeft: return "Grid-Associated (Left)";
					case LayoutEnum.GridAssociatedRight: return "Grid-Associated (Right)";
					case LayoutEnum.InGrid: return "InGrid";
					case LayoutEnum.DownloadsSection: return "Downloads Section";
					default: return "Bottom";
				}
			}
		}

		/// <summary>
		/// Regions an abstract layout may offer; a layout offers those whose placeholder it holds.
		/// </summary>
		public static readonly string[] StandardActionRegions =
		{
			"Bottom",
			"Top",
			"Top (Right)",
			"Top (Left)",
			"Grid-Associated (Left)",
			"Grid-Associated (Right)",
			"Downloads Section"
		};

		/// <summary>
		/// Placeholder textblocks of the standard regions, as the layout validators look for them.
		/// </summary>
		static readonly Dictionary<string, string> StandardPlaceHolders = new Dictionary<string, string>
		{
			{ "Bottom", "BottomActions" },
			{ "Top", "TopActions" },
			{ "Top (Left)", "LeftActions" },
			{ "Top (Right)", "RightActions" },
			{ "Grid-Associated (Left)", "GridActionsLeft" },
			{ "Grid-Associated (Right)", "GridActionsRight" }
		};

		/// <summary>
		/// Containers of the grid-associated regions, as the layout validators look for them.
		/// </summary>
		static readonly Dictionary<string, string> StandardContainers = new Dictionary<string, string>
		{
			{ "Grid-Associated (Left)", "ActionsContainer" },
			{ "Grid-Associated (Right)", "ActionsRightContainer" }
		};

		const string CustomRegionPrefix = "ActionsRegion_";

		/// <summary>
		/// A textblock named "ActionsRegion_Name" declares the custom region "Name".
		/// </summary>
		public static readonly Regex customRegionRegex = new Regex("^" + CustomRegionPrefix + "(?<regionName>[A-Za-z0-9_]+)$");

		/// <summary>
		/// The region name with everything but letters, digits and '_' removed, e.g. "Top (Right)"
		/// gives "TopRight".
		/// </summary>
		public static string GetControlNameSafeString(string region)
		{
			return Regex.Replace(region ?? string.Empty, "[^A-Za-z0-9_]", string.Empty);
		}

		/// <summary>
		/// The textblock that marks where the region's actions are placed.
		/// </summary>
		public static string GetLayoutControlNameForRegion(string region)
		{
			string name;
			if (region != null && StandardPlaceHolders.TryGetValue(region, out name))
				return name;
			return CustomRegionPrefix + GetControlNameSafeString(region);
		}

		public static XPathExpression GetActionsPlaceHolderXpathExpressionForRegion(string region)
		{
			return XPathExpression.Compile($"//textblock[@controlName=\"{GetLayoutControlNameForRegion(region)}\"]");
		}

		/// <summary>
		/// The table holding the region's placeholder, removed with it when the region has no
		/// actions.
		/// </summary>
		public static string GetContainerTableControlNameForRegion(string region)
		{
			string name;
			if (region != null && StandardContainers.TryGetValue(region, out name))
				return name;
			return GetControlNameSafeString(region) + "ActionsContainer";
		}

		public static XPathExpression GetContainerTableXpathExpressionForRegion(string region)
		{
			return XPathExpression.Compile($"//table[@controlName=\"{GetContainerTableControlNameForRegion(region)}\"]");
		}

		/// <summary>
		/// The table generated in place of the placeholder to hold the region's actions.
		/// </summary>
		public static string GetActionsTableControlName(string region)
		{
			return "Actions" + GetControlNameSafeString(region) + "Table";
		}

		/// <summary>
		/// The subroutine that shows or hides the region's container.
		/// </summary>
		public static string GetRegionVisibilitySubroutineNameForRegion(string region)
		{
			return "Update" + GetControlNameSafeString(region) + "Visibility";
		}

		/// <summary>
		/// The conditional slot of layout code kept only when the region has actions.
		/// </summary>
		public static string GetSlotNameForRegion(string region)
		{
			return "Has" + GetControlNameSafeString(region) + "Actions";
		}

		/// <summary>
		/// The line that opens the region's slot, e.g. "//+ If.HasBottomActions".
		/// </summary>
		public static string GetSlotStartExpressionForRegion(string region)
		{
			return "//+ If." + GetSlotNameForRegion(region);
		}
	}
}
