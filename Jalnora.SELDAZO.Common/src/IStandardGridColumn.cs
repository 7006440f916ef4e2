/*
 * The base interface of the action, action-group and data column contracts, carrying only
 * visibility.
 */
namespace Jalnora.SELDAZO.Common
{
    public interface IStandardGridColumn
    {
        bool IsVisible { get; }
    }
}
