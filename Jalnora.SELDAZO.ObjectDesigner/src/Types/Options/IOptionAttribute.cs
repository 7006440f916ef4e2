namespace Jalnora.SELDAZO.ObjectDesigner.Types.Options
{
    /// <summary>
    /// Marks the attributes of a node property that are handed on to its property grid entry.
    /// </summary>
    public interface IOptionAttribute
    {
    }
}
