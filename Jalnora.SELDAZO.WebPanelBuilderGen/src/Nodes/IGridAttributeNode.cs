using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public enum ActionTypeEnum
    {
        Button, Image, Text,
        // The layout-definition and dynamic-layout action nodes of this part use these values.
        Link,
        Both,
        Variable,
        Direct
    }

    /// <summary>
    /// Grid column bound to an attribute, with the variable that holds the row key.
    /// </summary>
    public interface IGridAttributeNode : IGridItem
    {
        string GridKeyVariableName { get; }
        KBObjectReference Attribute { get; }
    }
}
