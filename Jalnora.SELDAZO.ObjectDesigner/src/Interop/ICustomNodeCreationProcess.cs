/*
 * Contract for a custom creation step that receives a designer node and returns the node to use in
 * its place.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	public interface ICustomNodeCreationProcess
	{
		BaseDesignerNode Exec(BaseDesignerNode node);
	}
}
