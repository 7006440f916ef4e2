/*
 * Exposes localized UI texts as static properties. Each read fetches the text from
 * UIMessagesService by key, and this class keeps no copy of it.
 */
namespace Jalnora.SELDAZO.Common.UI
{
    using LanviRa.UIResources;

	public static class UIMessages
	{
        public static string GridDisplayComponentSetting { get { return UIMessagesService.GetString("GridDisplayComponentSetting"); } }
		/// <summary>
		/// This key is K2W_Signon with a lowercase o; WWMetadata's K2W_SignOn passes the same key
		/// to StringUtil.GetMsg instead.
		/// </summary>
		public static string K2W_Signon { get { return UIMessagesService.GetString("K2W_Signon"); } }
		public static string K2W_SignOff { get { return UIMessagesService.GetString("K2W_SignOff"); } }
        /// <summary>
        /// The key carries a Str prefix that the property name drops, so the key, not the property
        /// name, decides which text is returned.
        /// </summary>
        public static string IconImageCopySizes { get { return UIMessagesService.GetString("StrIconImageCopySizes"); } }
        public static string DataViewCaption { get { return UIMessagesService.GetString("DataViewCaption"); } }
        public static string DataViewSectionGroupGridOptions { get { return UIMessagesService.GetString("DataViewSectionGroupGridOptions"); } }
        public static string DataViewSectionGroupGridOptionsMessage { get { return UIMessagesService.GetString("DataViewSectionGroupGridOptionsMessage"); } }
        public static string GridActionsVisibilityBasic { get { return UIMessagesService.GetString("GridActionsVisibilityBasic"); } }
        public static string GridActionsVisibilityAdvanced { get { return UIMessagesService.GetString("GridActionsVisibilityAdvanced"); } }
        public static string GridActionsVisibilityMenu { get { return UIMessagesService.GetString("GridActionsVisibilityMenu"); } }
        /// <summary>
        /// Both the property and the key keep the spelling Visiblity; changing the key text changes
        /// which resource is looked up.
        /// </summary>
        public static string GridActionsVisiblityFirstOption { get { return UIMessagesService.GetString("GridActionsVisiblityFirstOption"); } }
        public static string GridActionsVisiblityOther { get { return UIMessagesService.GetString("GridActionsVisiblityOther"); } }

        /// <summary>
        /// These expression-bodied members behave like the block getters above and do a fresh
        /// lookup on every read.
        /// </summary>
        public static string OverflowMenuPositionBelowRow => UIMessagesService.GetString("OverflowMenuPositionBelowRow");
        public static string OverflowMenuPositionEmbeddedIntoColumn => UIMessagesService.GetString("OverflowMenuPositionEmbeddedIntoColumn");

        public static string WebGeneralSettingsGroup => UIMessagesService.GetString("WebGeneralSettingsGroup");
        public static string DesignSystemGroup => UIMessagesService.GetString("DesignSystemGroup");
        public static string DesignSystemName => UIMessagesService.GetString("DesignSystemName");
        public static string DesignSystemFamilyName => UIMessagesService.GetString("DesignSystemFamilyName");
        public static string PanelTitlesGroup => UIMessagesService.GetString("PanelTitlesGroup");
        public static string PanelTitlesProperty => UIMessagesService.GetString("PanelTitlesProperty");
    }
}
