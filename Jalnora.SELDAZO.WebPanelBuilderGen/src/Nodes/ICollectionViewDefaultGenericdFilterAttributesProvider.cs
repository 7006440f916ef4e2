/*
 * Supplies a default list of KBObjectReference entries for condition attributes.
 */
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public interface ICollectionViewDefaultGenericdFilterAttributesProvider
    {
        IEnumerable<KBObjectReference> GetConditionAttributesDefaultList();
    }
}
