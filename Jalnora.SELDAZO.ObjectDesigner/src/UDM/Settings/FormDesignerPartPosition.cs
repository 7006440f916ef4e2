/*
 * Four placement values, from First as 0 to Left as 3.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.UDM.Settings
{
    public enum FormDesignerPartPosition
    {
        First,
        FirstIfActive,
        Last,
        Left
    }
}
