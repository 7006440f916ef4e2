/*
 * Internal, assembly-only contract exposing a read-only descriptions layout string.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	internal interface IDescriptionsLayout
	{
		string DescriptionsLayout { get; }
	}
}
