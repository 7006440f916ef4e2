namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    /// <summary>
    /// Kind of output a generator produces.
    /// </summary>
    public enum ObjectDesignerGeneratorType
    {
        ObjectGenerator,
        DynamicLayoutGenerator,
        // Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
        All,
        Layout,
        LayoutForm
    }
}
