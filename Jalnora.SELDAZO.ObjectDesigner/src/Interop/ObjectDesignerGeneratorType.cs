/*
 * Two generator kinds: ObjectGenerator is 0 and DynamicLayoutGenerator is 1.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public enum ObjectDesignerGeneratorType
    {
        ObjectGenerator,
        DynamicLayoutGenerator
    }
}
