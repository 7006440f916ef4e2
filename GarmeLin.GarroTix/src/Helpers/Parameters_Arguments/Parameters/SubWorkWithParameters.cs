/*
 * Hands an element that supplies parameters straight to the shared Parameters base class, adding
 * no members or behavior of its own.
 */
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters
{
    public class SubWorkWithParameters : GarmeLin.SELDAZO.Common.Helpers.Arg_Par.Parameters
    {
        public SubWorkWithParameters(IGetParameters elementWithParameters) : base(elementWithParameters) { }
    }
}
