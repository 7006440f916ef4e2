/*
 * Grid item built from an SDT field, named by SDT reference, field and specifier; appends load
 * event initialization code to a StringBuilder.
 */
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public interface IGridSDTVariableNode : IGridItem
    {
        KBObjectReference SDT { get; }

        string Field { get; }

        string FieldSpecifier { get; }

        void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, System.Text.StringBuilder sb);
    }
}
