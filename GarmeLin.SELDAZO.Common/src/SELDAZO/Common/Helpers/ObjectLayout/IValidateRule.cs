/*
 * A rule that judges validity from a layout helper and the object exposing the helpers.
 */
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;

namespace GarmeLin.SELDAZO.Common.Helpers.ObjectLayout
{
    public interface IValidateRule
    {
        bool IsValid(BaseObjectLayoutHelper webFormHelper, IReplaceObjectLayoutObject baseAllObject);
    }
}
