/*
 * Lets a resolver claim a framework node and build its designer node under a given parent.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.UDM 
{
	public interface IDesignerNodeClassResolver
	{
		bool IsMine(Artech.Udm.Framework.Node node);
		BaseDesignerNode CreateDesignerNode(Artech.Udm.Framework.Node node, BaseDesignerNode parent);
	}
}
