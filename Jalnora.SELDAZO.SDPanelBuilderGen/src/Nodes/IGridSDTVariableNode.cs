/*
 * Declares read-only SDT reference, field, field specifier and description for grid SDT variable
 * nodes.
 */
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	internal interface IGridSDTVariableNode
	{
		KBObjectReference SDT
		{
			get;
		}

		string Field
		{
			get;
		}

		string FieldSpecifier
		{
			get;
		}

		string Description
		{
			get;
		}
	}
}
