/*
 * Returns the grid display settings for an instance element, typed as the IGridDisplaySettings
 * implementation the caller names.
 */
using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.SELDAZO.Common
{
    public interface IGetGridSettings
    {
        TData GetGridSettings<TData>(IK2BInstanceElement intanceElement)
                    where TData : IGridDisplaySettings;
    }
}
