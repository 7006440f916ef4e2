namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    /// <summary>
    /// Selects which web form generation style to use.
    /// </summary>
    public enum WebFormGenerators_Enum
    {
        Responsive,
        PreviousVersionsCompatible
    }
}
