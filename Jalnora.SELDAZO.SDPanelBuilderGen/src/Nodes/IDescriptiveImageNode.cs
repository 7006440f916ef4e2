/*
 * Declares a node that exposes a read-only reference to a descriptive image object.
 */
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	internal interface IDescriptiveImageNode
	{
		KBObjectReference DescriptiveImage
		{
			get;
		}
	}
}
