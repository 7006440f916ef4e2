/*
 * Exposes two layout helpers, one for the object layout and one for the abstract web form.
 */
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;

namespace GarmeLin.SELDAZO.Common.Helpers.ObjectLayout
{
    public interface IReplaceObjectLayoutObject
    {

        BaseObjectLayoutHelper ObjectLayoutHelper { get; }

        BaseObjectLayoutHelper AbstractWebFormLayoutHelper { get; }
    }
}
