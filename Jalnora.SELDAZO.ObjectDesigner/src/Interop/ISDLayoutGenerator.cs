/*
 * Layout contract taking a size and an XML root node; LayoutSize starts with ExtraSmall at 0, so
 * ExtraLarge is 4.
 */
using System.Xml;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface ISDLayoutGenerator
    {
        string GetLayout(LayoutSize s, XmlNode layoutRoot);
    }

    public enum LayoutSize
    {
        ExtraSmall = 0,
        Small,
        Medium,
        Large,
        ExtraLarge
    }
}
