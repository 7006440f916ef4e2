using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters
{
    /// <summary>
    /// Adds nothing to the base class; it exists to give sub work with parameters their own type.
    /// </summary>
    public class SubWorkWithParameters : GarmeLin.SELDAZO.Common.Helpers.Arg_Par.Parameters
    {
        // Written for a gap: the sub work with element creates its parameters helper from itself, as the work with
        // element creates the base class.
        public SubWorkWithParameters(IGetParameters elementWithParameters) : base(elementWithParameters)
        {
        }
    }
}
