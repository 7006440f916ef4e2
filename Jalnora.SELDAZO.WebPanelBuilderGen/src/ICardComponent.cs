/*
 * Declares the read-only display settings that a card-style container exposes, such as its title,
 * icon, collapse and border flags, plus one method returning a string.
 */
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    /// <summary>
    /// Display settings of a card-style container.
    /// </summary>
    public interface ICardComponent
    {
        string Title { get; }
        /// <summary>
        /// Holds a reference to the icon's object, not the image data itself.
        /// </summary>
        KBObjectReference IconImage { get; }
        bool Collapsible { get; }
        bool StartCollapsed { get; }
        bool ShowBorders { get; }
        bool ContainsEditableForm { get; }
        string ControlResponsiveTable_ContainerNode();
    }
}
