/*
 * Root action contract holding caption, layout, images, class names, tooltip and alternate text,
 * four visibility flags from extra small to large, and a default-mode flag. IActionBase and the
 * export and import contracts build on it.
 */
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common.Entities
{
    public interface IStandardAction
    {
        Image Image { get; }
        Image DisabledImage { get; }
        string Caption { get; }
        string Layout { get; }
        string ImageClass { get; }
        string AlternateText { get; }
        string ButtonClass { get; }
        string Tooltip { get; }
        bool ShowInExtraSmall { get; }
        bool ShowInSmall { get; }
        bool ShowInMedium { get; }
        bool ShowInLarge { get; }
        bool DefaultMode { get; }
    }
}
