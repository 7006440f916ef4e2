/*
 * Confirmation setting with two values: none or conditional.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public enum ConfirmTypeEnum
    {
        No,
        Conditional
    }
}
