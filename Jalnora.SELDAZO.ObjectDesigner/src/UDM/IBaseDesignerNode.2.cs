/*
 * Empty marker interface that BaseDesignerNode implements; it declares no members.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.UDM 
{
	public interface IBaseDesignerNode
	{
	}
}
