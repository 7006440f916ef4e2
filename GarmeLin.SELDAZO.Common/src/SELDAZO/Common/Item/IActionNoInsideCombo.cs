// Its callers are CommonElements/CommonActions.cs and CommonAction, which implements it (an action placed on its own, not inside a combo).
namespace GarmeLin.SELDAZO.Common.Item
{
	/// <summary>
	/// An action that is not inside a combo: it has its own layout (e.g. "InGrid") and overflow-menu setting.
	/// </summary>
	public interface IActionNoInsideCombo
	{
		string GetLayout();
		string GetMoveToOverflowMenu();
	}
}
