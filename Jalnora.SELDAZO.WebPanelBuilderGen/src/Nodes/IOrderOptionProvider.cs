using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Interface for nodes that provide collection view order options, based on properties.
    /// </summary>
    internal interface IOrderOptionProvider
    {
        /// <summary>
        /// One option is returned for each order the node offers.
        /// </summary>
        List<OrderOption> GecyviLorptions();
    }
}
