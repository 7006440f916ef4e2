// Its callers are TabNode, TabsNode, TextBlockNode and UserRegionNode in Structure.Nodes.cs.
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Names shared by the SD panel structure nodes: property names, control ids, child
	/// categories and the layout XML names they write.
	/// </summary>
	internal static class SDNames
	{
		// Child categories (same values as SDForm.ChildCategoriesId).
		public const string ChildAtomic = "Atomic";
		public const string ChildComposite = "Composite";
		public const string ChildUIStructure = "UIStructure";

		// Node properties.
		public const string InternalNameProperty = "InternalName";
		public const string ControlName = "ControlName";
		public const string CaptionProperty = "Caption";
		public const string CommonClassProperty = "Class";
		public const string CommonInvisibleModeProperty = "InvisibleMode";
		public const string CommonNoSkipProperty = "NoSkip";
		public const string CommonEnabledProperty = "Enabled";
		public const string CommonVisibleProperty = "Visible";
		public const string ResponsiveSizesProperty = "ResponsiveSizes";
		public const string LayoutSlotName = "LayoutSlotName";
		public const string TabTitle = "Title";
		public const string TabImage = "Image";
		public const string TabUnselectedImage = "UnselectedImage";
		public const string CategoryAppearance = "Appearance";

		// Control ids and control name parts.
		public const string Tab = "Tab";
		public const string TabInnerTable = "TabInnerTable";
		public const string Tabs = "Tabs";
		public const string TabsControl = "TabsControl";
		public const string Textblock = "Textblock";
		public const string UserRegionControl = "UserRegion";
		public const string PlaceHolderTextBlock = "PlaceHolderTextBlock";
		public const string UnderScore = "_";

		// Layout XML names.
		public const string TableNodeName = "table";
		public const string IdProperty = "id";
		public const string ControlNameProperty = "controlName";
		public const string ItemControlNameProperty = "itemControlName";
		public const string VisibleProperty = "visible";
		public const string EnabledProperty = "enabled";

		// Splits camel case into words: "CustomerInfo" becomes "Customer Info".
		public const string CamelCaseRegex = "([a-z])([A-Z])";
		public const string CamelCaseReplace = "$1 $2";
	}
}
