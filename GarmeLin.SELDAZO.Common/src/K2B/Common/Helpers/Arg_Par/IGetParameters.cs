// An element that has parameters; its callers are Parameters (reads IParameters.GetParameters()) and the 009 elements that implement it with a CommonParameters IParameters property.
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.Helpers.Arg_Par
{
    public interface IGetParameters
    {
        CommonParameters IParameters { get; }
    }
}
