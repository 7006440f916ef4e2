/*
 * Holds string constants for preview and logo images, mostly equal to their identifiers through
 * nameof.
 */
namespace LanviRa.Resources
{
    public static class Images
    {
        public const string AttributesPreview = nameof(AttributesPreview);
        public const string FreeStyleGridPreview = nameof(FreeStyleGridPreview);
        /// <summary>
        /// The value is "Grid", not "GridPreview". That is the same text as Icons.Grid, so the two
        /// can't be told apart by value.
        /// </summary>
        public const string GridPreview = "Grid";
        public const string NoSummary_Preview = nameof(NoSummary_Preview);
        public const string WebPanelDesignerLogo = nameof(WebPanelDesignerLogo);
        public const string SDPanelDesignerLogo = nameof(SDPanelDesignerLogo);
        public const string StandardGridPreviewSD = nameof(StandardGridPreviewSD);
        public const string AttributesPreviewSD = nameof(AttributesPreviewSD);
    }
}
