using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public enum Event_Type
	{
		Start,
		Refresh,
		Load,
		// Callers also initialize for no event (None),
		// the local variables and the configuration step.
		None,
		LocalVariables,
		Configuration
	}

	/// <summary>
	/// Node that emits its own initialization code for the Start, Refresh or Load event.
	/// </summary>
	internal interface IInitialize : IBaseDesignerNode
    {
        /// <summary>
        /// Index is nullable, so callers may give no position.
        /// </summary>
        string Initialize(string tabs, Event_Type event_type, string partId, int? index);
    }
}
