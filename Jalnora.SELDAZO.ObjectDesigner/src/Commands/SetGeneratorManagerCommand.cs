/*
 * Captures a form designer part and a generator manager at construction as an operation on the
 * form designer.
 */
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.ObjectDesigner.Commands
{
	internal partial class SetGeneratorManagerCommand : IFormDesignerOperation
	{
		private readonly object _FormDesignerPart;

		private readonly object _GeneratorManager;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal SetGeneratorManagerCommand(FormDesignerPart formDesignerPart, IGeneratorManager generatorManager)
		{
			// Both references are stored as given, with no null check, so later steps get whatever
			// the caller passed.
			this._GeneratorManager = generatorManager;
			this._FormDesignerPart = formDesignerPart;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Unexecute()
		{
		}
	}
}
