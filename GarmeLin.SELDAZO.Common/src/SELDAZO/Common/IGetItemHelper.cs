/*
 * Resolves the tabular section theme helper for a given instance element.
 */
using GarmeLin.SELDAZO.Common.Item;

namespace GarmeLin.SELDAZO.Common
{
    public interface IGetItemHelper
    {
        ITabularSectionThemeHelper GetItemHelper(IK2BInstanceElement instanceElement);
    }
}
