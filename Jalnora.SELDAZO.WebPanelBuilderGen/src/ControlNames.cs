/*
 * Holds a control-name template string containing an {InternalName} placeholder.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public static class ControlNames
    {
        public const string CaptionTextBlock = "TextBlock_var_{InternalName}";
    }
}
