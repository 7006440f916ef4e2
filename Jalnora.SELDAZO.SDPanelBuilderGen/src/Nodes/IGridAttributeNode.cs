/*
 * Declares a grid node that exposes a read-only reference to its attribute object.
 */
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	internal interface IGridAttributeNode
	{
		KBObjectReference Attribute
		{
			get;
		}
	}
}
