/*
 * Declares a layout generator that also exposes a read-only NoSkip flag.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Helpers
{
	internal interface INoSkip : ISDLayoutGenerator
	{
		bool NoSkip
		{
			get;
		}
	}
}
