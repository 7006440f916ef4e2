/*
 * Generates code for actions shown as grid controls. GenerateEvent decides whether a click event
 * is needed; when it is not, EnableLink can attach a direct link to the control instead. For
 * confirmable actions, the row's selected keys are saved before the dialog opens. A
 * SetRowPosition_ subroutine later walks the grid back to the matching row before calling the
 * confirm subroutine. The class also writes per-row visibility, authorization and responsive
 * column-class assignments.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Item;
using LanviRa.Utils;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.Helpers;
using Variables = Artech.Genexus.Common.Helpers.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace GarmeLin.SELDAZO.Common.Helpers.Actions
{
	public abstract class GridAction : BaseAction
	{
		/// <summary>
		/// A control counts as native only when it is in the standard grid and this flag is false.
		/// Setting the flag therefore forces quoted user events and an event for every action, and
		/// prevents direct links.
		/// </summary>
		public bool GeneratingSecondaryGrid
		{
			get;
			set;
		}

		public abstract void AppendActionAbstractWebFormForLayoutGrid(StringBuilder sb, LayoutDefinitionActionsNode actDef);
		public abstract void AppendActionHTMLWebFormForLayoutGrid(StringBuilder sb, LayoutDefinitionActionsNode actDef);

		/// <summary>
		/// Takes a CommonAction because several members cast _action back to that type.
		/// </summary>
		public GridAction(CommonAction action)
			: base(action)
		{
			GeneratingSecondaryGrid = false;
		}

		/// <summary>
		/// A native grid control uses its own Click event (&lt;control&gt;.Click); otherwise a
		/// quoted user event is used. When no event is generated, the bare control name is
		/// returned.
		/// </summary>
		public override string EventName()
		{
			if (GenerateEvent)
			{
				if ((_action as CommonAction).IsInStandardGrid() && (!GeneratingSecondaryGrid))
					return ControlName() + ".Click";
				else
					return "'" + ControlName() + ".Click'";
			}
			else
				return ControlName();
		}

		protected virtual string InLoadCondition()
		{
			return _action.GetCondition();
		}

		/// <summary>
		/// DisableCode is never null here, so the If/Else visibility toggle is written whenever
		/// InLoadCondition is not null.
		/// </summary>
		public void LoadAction(StringBuilder sb)
		{
			if (InLoadCondition() != null && DisableCode() != null)
			{
				sb.AppendLine("If " + InLoadCondition());
				sb.AppendLine(EnableCode());
				sb.AppendLine("Else");
				sb.AppendLine(DisableCode());
				sb.AppendLine("EndIf");
			}
			else
			{
				sb.AppendLine(EnableCode());
			}
		}

		/// <summary>
		/// An event is needed for a PopUp or Component target, for confirmation, for begin or end
		/// code with a non-_blank target, for a control that is not native, or for a non-_blank
		/// procedure with no event already defined. Otherwise the control relies on a link.
		/// </summary>
		protected override bool GenerateEvent
		{
			get
			{
				return (_action.GetTarget() == "PopUp") ||
					(_action.GetTarget() == "Component") ||
					_action.GetConfirm() ||
					((_action.GetTarget() != "_blank") && ((_action.GetEventBeginCode() != string.Empty) || (_action.GetEventEndCode() != string.Empty))) ||
					!((_action as CommonAction).IsInStandardGrid() && (!GeneratingSecondaryGrid)) ||
					(!_action.GetEventAlreadyDefined() && _action.GetGxobject() != null && (_action.GetGxobject() is Artech.Genexus.Common.Objects.Procedure) && (_action.GetTarget() != "_blank"));
			}
		}

		protected virtual string ControlName()
		{
			return Variables.VariableName(_action.GetName());
		}

		/// <summary>
		/// Enabled is set when there is any condition. The link is set only for actions with an
		/// object and no confirmation, in the native grid, whose target is _blank or is Standard
		/// with an object that is not a procedure.
		/// </summary>
		protected virtual string EnableLink()
		{
			StringBuilder sb = new StringBuilder();
			if (_action.GetCondition() != null)
			{
				sb.AppendLine(ControlName() + ".Enabled = True");
			}
			if (_action.ObjectName != string.Empty && !_action.GetConfirm() && (_action.GetTarget() == "_blank"
																				|| _action.GetTarget() == "Standard" && !(_action.GetGxobject() is Artech.Genexus.Common.Objects.Procedure))
												&& ((_action as CommonAction).IsInStandardGrid() && (!GeneratingSecondaryGrid)))
			{
					sb.AppendLine(ControlName() + ".Link = " + _action.GetQualifiedName() + ".Link(" + getArgumentsHelper().GenerateArguments(false) + ")");
			}

			return sb.ToString();
		}

		protected virtual string DisableLink()
		{
			return ControlName() + ".Link = !\"\"";
		}

		/// <summary>
		/// Order: begin code, invocation by target, end code, selection clear, then refresh last so
		/// the refreshed grid reflects the action.
		/// </summary>
		protected override string EventBody()
		{
			StringBuilder sb = new StringBuilder();

			AppendEventBeginCode(sb);

			if (!string.IsNullOrEmpty(_action.ObjectName))
			{
				if (_action.GetTarget() == "PopUp")
				{
					AppendPopUpInvokationCode(sb, SELDAZOGeneralSettings.Get(GetModel()));
				}
				else if (_action.GetTarget() == "Component")
				{
					AppendComponentInvokationCode(sb);
				}
				else if (_action.GetTarget() == "_blank")
				{
					AppendBlankInvokationCode(sb);
				}
				else
				{
					AppendStandardObjectInvokationCode(sb);
				}
			}
			AppendEventEndCode(sb);
			AppendGridSelectionClearCode(sb);
			AppendGridRefreshCode(sb);
			return sb.ToString();
		}

		/// <summary>
		/// e.g. column CustomerId gives GridKey_CustomerId; callers prefix it with &amp; to use it
		/// as a variable.
		/// </summary>
		public static string GetSelectedKeyName(string attName)
		{
			return "GridKey_" + attName;
		}

		public override string ConfirmSubToCall()
		{
			if (_action.GetConfirm())
			{
				return RowPositionSubroutineName();
			}
			return string.Empty;
		}

		/// <summary>
		/// Loops over the grid, comparing each row's selected-key columns with the saved
		/// &amp;GridKey_ variables joined by 'and'. For example, keys A and B give If
		/// &amp;GridKey_A = A and &amp;GridKey_B = B. On the first match it calls the confirm
		/// subroutine and exits, so the body runs with that row current.
		/// </summary>
		public override void GetConfirmRowPositionSubroutine(ref StringBuilder sb)
		{
			if (_action.GetConfirm())
			{
				sb.AppendLine("Sub '" + RowPositionSubroutineName() + "'");
				sb.AppendLine("For Each Line In Grid");
				var attsCode = _action.GetAssociatedGridAttributes().Where(i => i.GetIsSelectedKey()).Select(i => "&" + GetSelectedKeyName(i.GetColumnName()) + " = " + i.GetColumnName());
				sb.AppendLine("If " + string.Join(" and ", attsCode));
				sb.AppendLine("Do '" + ConfirmSubrountineName() + "'");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				sb.AppendLine("EndSub");
			}
		}

		public string RowPositionSubroutineName()
		{
			return "SetRowPosition_" + EventName().Replace("&", "").Replace(".", "").Replace("'", "");
		}

		/// <summary>
		/// Saves the current row's selected-key values before the dialog opens, for the
		/// row-position subroutine to match later.
		/// </summary>
		public override void ConfirmSelectedKeyCode(ref StringBuilder sb)
		{
			foreach (var item in _action.GetAssociatedGridAttributes().Where(i => i.GetIsSelectedKey()))
			{
				sb.AppendLine("&" + GetSelectedKeyName(item.GetColumnName()) + " = " + item.GetColumnName());
			}
		}

		public override BaseArguments getArgumentsHelper()
		{
			return new Arguments((IGetArguments)_action);
		}

		/// <summary>
		/// A position of -1 yields empty text. Otherwise visibility follows that index, e.g.
		/// position 3 gives .Visible = &amp;ActivityList.Item(3).IsAuthorized.
		/// </summary>
		public virtual string GenerateDisplayActionCode(int position)
		{
			StringBuilder code = new StringBuilder();
			if (position != -1)
			{
				code.AppendLine(string.Format("{0}.Visible = &ActivityList.Item({1}).IsAuthorized", ControlName(), position));
			}
			return code.ToString();
		}

		public string GenerateHideActionCode()
		{
			return ControlName() + ".Visible = False";
		}

		protected override string EnableCode()
		{
			return ControlName() + ".Visible = True";
		}

		protected override string DisableCode()
		{
			return ControlName() + ".Visible = False";
		}

		/// <summary>
		/// Column classes come from the overflow-menu flag and the per-breakpoint show flags, so
		/// the header hides or shows according to screen size.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			var classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(_action.GetK2BInstance().Model,
														(_action as IActionNoInsideCombo).GetMoveToOverflowMenu(),
														_action.GetShowInExtraSmall(),
														_action.GetShowInSmall(),
														_action.GetShowInMedium(),
														_action.GetShowInLarge());
			sb.AppendLine(ControlName() + ".ColumnHeaderClass = " + classes.GetValueForEventCodeAssignment());
		}

		/// <summary>
		/// Uses the same classes as the header, plus rowClass when it is non-empty, so each cell
		/// can carry a per-row class.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			var classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(_action.GetK2BInstance().Model, 
														(_action as IActionNoInsideCombo).GetMoveToOverflowMenu(), 
														_action.GetShowInExtraSmall(), 
														_action.GetShowInSmall(), 
														_action.GetShowInMedium(), 
														_action.GetShowInLarge());
			if (!string.IsNullOrEmpty(rowClass))
				classes.AddClass(rowClass);
			sb.AppendLine(ControlName() + ".ColumnClass = " + classes.GetValueForEventCodeAssignment());
		}
	}
}
