/*
 * Toolbar choice for the FCKEditorToolbar setting; Default is value 0.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public enum FCKEditorToolbarValues
    {
        Default,
        Basic,
        None
    }
}
