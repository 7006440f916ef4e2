/*
 * Web form action placed in a left or right region at a position, with an id, an optional
 * visibility condition and a generate flag.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public enum Region_Enum
	{
		Right,
		Left
	}

	public interface IWebFormAction : IWebFormGenerator, IAbstractWebFormGenerator
	{
		Region_Enum Region { get; }
		string Position { get; }
		string Id { get; }

		bool HasConditionalVisibility();
		string GetVisibilityCheckCondition();

        bool ShouldBeGenerated { get; }
	}
}
