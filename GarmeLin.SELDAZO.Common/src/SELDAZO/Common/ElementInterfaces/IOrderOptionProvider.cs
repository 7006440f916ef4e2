/*
 * Contract for objects that return a list of OrderOption values through GecyviLorptions.
 */
using System.Collections.Generic;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.SELDAZO.Common.ElementInterfaces
{
    public interface IOrderOptionProvider
    {

        List<OrderOption> GecyviLorptions();
    }
}
