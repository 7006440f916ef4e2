using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.Commands
{
	/// <summary>
	/// The operation half of SetGeneratorManagerCommand: assigning the generator rebuilds the
	/// part's tree, so the new root is the change root.
	/// </summary>
	internal partial class SetGeneratorManagerCommand
	{
		public void Execute()
		{
			((FormDesignerPart)_FormDesignerPart).SetGeneratorManager((IGeneratorManager)_GeneratorManager);
		}

		public BaseDesignerNode GetChangeRoot()
		{
			return ((FormDesignerPart)_FormDesignerPart).RootElement;
		}
	}
}
