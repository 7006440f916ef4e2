/*
 * Declares a grid variable's description, internal name, base reference and two load flags. It
 * also declares a method that returns an initialization string for a grid type and grid.
 */
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	internal interface IGridVariableNode
	{
		string Description
		{
			get;
		}

		string InternalName
		{
			get;
		}

		BasedOnReference BasedOn
		{
			get;
		}

		bool LoadFromAttribute
		{
			get;
		}

		bool LoadFromDataProvider
		{
			get;
		}

		string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode);
	}
}
