/*
 * Grid display settings: a scroll flag, height and width as strings, a custom render, and cell
 * spacing and padding.
 */
namespace GarmeLin.SELDAZO.Common.SettingInterfaces
{
    public interface IGridDisplaySettings
    {
        bool Scroll { get; }

        string Height { get; }

        string Width { get; }

        string CustomRender { get; }
        int CellSpacing { get; }
        int CellPadding { get; }
    }
}
