/*
 * Exposes a form's KBObject, model, layout object, automatic-refresh flag and qualified web panel
 * name.
 */
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common
{
	public interface IForm
	{
		KBObject KBObject { get; }
		bool AutomaticRefresh { get; }
		KBModel Model { get; }
		string GetWebPanelQualifiedName();
		LayoutObject LayoutObject { get; }
	}
}
