/*
 * Grid item backed by a variable, adding a based-on reference, a read-only flag, selected and key
 * variable names, show and load checks, and load event code appended to a StringBuilder.
 */
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public interface IGridVariableNode : IGridItem
    {
        BasedOnReference BasedOn { get; }

        bool Readonly { get; }

        bool ShouldShowInSelectedGrid();

        bool ShouldLoadFromAttribute();

        string SelectedVariableName { get; }

        string GetEffectiveVariableName();

        string GridKeyVariableName { get; }

        void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, System.Text.StringBuilder sb);
    }
}
