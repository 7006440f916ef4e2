// Its callers are CommonElements/CommonActions.cs, Helpers/Actions and the actions CommonAction and CommonActionInCombo that implement it.
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.SELDAZO.Common.Item
{
	/// <summary>
	/// An action of a pattern instance (on its own, in an action group or inside a combo), as the
	/// action generators read it.
	/// </summary>
	public interface IAction
	{
		string GetName();
		string GetQualifiedName();
		string ObjectName { get; }
		string EventName { get; }
		string EventKey { get; }
		Artech.Genexus.Common.Objects.Attribute LinkAttribute { get; }
		int SecurityNumber { get; set; }
		string SecurityActivityType { get; }

		string ActivityLogClass { get; }
		LanviRa.Utils.ActivityLogDefaultItems ActivityLogDefaultItems { get; }
		LanviRa.Utils.ActivityLogItemsCollection ActivityLogItems { get; }
		LanviRa.Utils.ActivityLogValue ActivityLogValue { get; }

		CommonActionGroup GetActionGroup();
		IK2BInstance GetK2BInstance();
		KBObject GetGxobject();
		IEnumerable<IGenericGridItem> GetAssociatedGridAttributes();
		IEnumerable<IGenericGridItem> GetAssociatedGridKeyAttributes();

		string GetActivityName();
		string GetCaption();
		string GetTooltip();
		string GetCondition();
		string GetTarget();
		string GetRowSelection();
		string GetRowSelectionScope();
		string GetErrorMessage();
		string GetConfirmMessage();
		string GetEntitySecurityName();
		string GetRelatedTransactionName();
		string GetEventBeginCode();
		string GetEventEndCode();
		string GetPopUpHeight();
		string GetPopUpWidth();

		bool GetConfirm();
		bool GetErrorNotSelectedLines();
		bool GetEventAlreadyDefined();
		bool GetEventNameSet();
		bool GetGenerateSecurity();
		bool GetGlobalRefresh();
		bool GetRefreshGrid();
		bool GetPopUpAutoresize();
		bool GetClearSelectionAfterActionExecution();
		bool GetShowActionOnlyIfAvailable();
		bool GetShowInExtraSmall();
		bool GetShowInSmall();
		bool GetShowInMedium();
		bool GetShowInLarge();
		bool IsInGridWithoutBaseTable();
		bool ShouldGenerateRowSelectionDeprecatedCode();
	}
}
