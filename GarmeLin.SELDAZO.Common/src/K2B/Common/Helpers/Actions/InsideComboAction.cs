/*
 * Builds script text for an action offered as one item of a combo box. EnableCode adds the item
 * under its case number and GenerateHideActionCode removes it. Event wraps EventBody in a named
 * Sub, and EventBody guards the core logic according to the action's row-selection mode.
 * getArgumentsHelper picks the argument builder for the same modes, and both refer to
 * &SelectedRows.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using System.Text;
using System.Collections.Generic;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using GarmeLin.SELDAZO.Common.Item;

namespace GarmeLin.K2B.Common.Helpers.Actions
{
    public class InsideComboAction : BaseAction, IActionImplementation
    {
        /// <summary>
        /// Value the combo item carries. The same number keys AddItem and RemoveItem and is exposed
        /// as CaseNumber and ControlName.
        /// </summary>
        private readonly int _caseNumber;
        /// <summary>
        /// Combo whose variable receives the item; it also prefixes SubName.
        /// </summary>
        private readonly string _comboFatherName;
        public IAction Action { get { return _action; } }

        protected override bool GenerateEvent
        {
            // The event is generated only when the action does not already define one.
            get { return !_action.GetEventAlreadyDefined(); }
        }

        /// <summary>
        /// "None" runs the core logic directly. "Multiple" can require at least one selected row.
        /// Any other mode, such as "Single", rejects more than one row and can also reject zero
        /// rows.
        /// </summary>
        protected override string EventBody()
        {
            StringBuilder sb = new StringBuilder();
            SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(GetModel());

            if (_action.GetRowSelection() == "None")
            {
                AppendEventCoreLogic(sb);
            }
            else if (_action.GetRowSelection() == "Multiple")
            {
                if (_action.GetErrorNotSelectedLines())
                {
                    sb.AppendLine("If &SelectedRows.Count > 0");
                }
                AppendEventCoreLogic(sb);
                if (_action.GetErrorNotSelectedLines())
                {
                    sb.AppendLine("Else");
                    sb.AppendLine(String.Concat("msg(\"", Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(_action.GetErrorMessage(), settings.GetPropertyValue<string>("ErrorNoneRowsSelected")), "\")"));
                    sb.AppendLine("EndIf");
                }
            }
            else
            {
                if (_action.GetErrorNotSelectedLines())
                {
                    // Example with the error flag on: with 0 rows the not-selected message shows;
                    // with 2 rows the outer Else is taken, Count <= 1 fails, and the more-than-one
                    // message shows. Each If opened here is closed by an EndIf further down.
                    sb.AppendLine("If &SelectedRows.Count < 1");
                    sb.AppendLine(String.Concat("msg(\"", Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(_action.GetErrorMessage(), settings.GetPropertyValue<string>("ErrorNoneRowsSelected")), "\")"));
                    sb.AppendLine("Else");
                }
                // Without the error flag, zero rows also pass this check and run the core logic.
                sb.AppendLine("If &SelectedRows.Count <= 1");
                AppendEventCoreLogic(sb);
                sb.AppendLine("Else");
                sb.AppendLine(String.Concat("msg(\"", settings.GetPropertyValue<string>("ErrorMoreThanOneRowSelected"), "\")"));
                sb.AppendLine("EndIf");
                if (_action.GetErrorNotSelectedLines())
                {
                    sb.AppendLine("EndIf");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Emits the begin code, then the call to the target object only when one is named (as a
        /// popup when the target is "PopUp"), then clears the grid selection and refreshes the grid
        /// before the end code.
        /// </summary>
        private void AppendEventCoreLogic(StringBuilder sb)
        {
            AppendEventBeginCode(sb);

            if (!string.IsNullOrEmpty(_action.ObjectName))
            {
                if (_action.GetTarget() == "PopUp")
                {
                    AppendPopUpInvokationCode(sb, SELDAZOGeneralSettings.Get(GetModel()));
                }
                else
                {
                    AppendStandardObjectInvokationCode(sb);
                }
            }

            AppendGridSelectionClearCode(sb);
            AppendGridRefreshCode(sb);
            AppendEventEndCode(sb);
        }

        protected string ControlName()
        {
            return _caseNumber.ToString();
        }

        protected override string EnableCode()
        {
            StringBuilder sb = new StringBuilder();
            // For case number 3 the line reads <combo variable>.AddItem(3,"<text>"), where the
            // text merges the caption with the action name.
            sb.AppendLine(String.Concat(Variables.VariableName(_comboFatherName), ".AddItem(", _caseNumber.ToString(), ",\"", Helper.MergeProperty(_action.GetCaption(), _action.GetName()), "\")"));
            return sb.ToString();
        }

        protected override string DisableCode()
        {
            // Disabling emits nothing; taking the item out of the combo is done by
            // GenerateHideActionCode.
            return string.Empty;
        }

        /// <summary>
        /// No HTML or abstract layout is produced for the item itself.
        /// </summary>
        public string ToHtml()
        {
            return string.Empty;
        }

        public string ToAbstractLayout()
        {
            return string.Empty;
        }

        public void InitializationCode(ref StringBuilder sb)
        {
        }

        public void LoadAction(StringBuilder sb)
        {
            // The action's security number is the position, where -1 means no authorization check.
            sb.Append(GenerateDisplayActionCode(_action.SecurityNumber));
        }

        /// <summary>
        /// With a position, EnableCode is wrapped in an If on that entry of &amp;ActivityList,
        /// joined with the condition when there is one. With position -1 only the condition is
        /// checked, and with neither the item is added unconditionally.
        /// </summary>
        public string GenerateDisplayActionCode(int position)
        {
            StringBuilder sb = new StringBuilder();
            if (position != -1)
            {
                if (string.IsNullOrEmpty(_action.GetCondition()))
                {
                    sb.AppendLine(String.Format("If &ActivityList.Item({0}).IsAuthorized", position));
                }
                else
                {
                    sb.AppendLine(String.Format("If (({0}) and &ActivityList.Item({1}).IsAuthorized)", _action.GetCondition(), position));
                }
                sb.AppendLine(EnableCode());
                sb.AppendLine("EndIf");
            }
            else if (!string.IsNullOrEmpty(_action.GetCondition()))
            {
                sb.AppendLine("If " + _action.GetCondition());
                sb.AppendLine(EnableCode());
                sb.AppendLine("EndIf");
            }
            else
            {
                sb.AppendLine(EnableCode());
            }

            return sb.ToString();
        }

        public string GenerateHideActionCode()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(Variables.VariableName(_comboFatherName) + ".RemoveItem(" + _caseNumber.ToString() + ")");
            return sb.ToString();
        }

        public void DefineVariable(IDictionary<string, string> varDefinitions)
        {
        }

        public string CaseNumber
        {
            get
            {
                return _caseNumber.ToString();
            }
        }

        public override void Event(ref StringBuilder sb)
        {
            // An empty body yields no Sub at all.
            string eventBody = EventBody();
            if (string.IsNullOrEmpty(eventBody))
            {
                return;
            }
            sb.AppendLine("Sub '" + SubName + "'");
            GetSelectedRowsAssignment(sb);
            // When a security If is opened here, the EndIf after the body closes it.
            bool securityCheck = AppendSecurityConditionCheck(sb);
            sb.AppendLine(eventBody);
            if (securityCheck)
            {
                sb.AppendLine("EndIf");
            }
            sb.AppendLine("EndSub");
        }

        public string SubName
        {
            get
            {
                // For combo "Actions" and action "Delete" this gives "Actions_Delete".
                return _comboFatherName + "_" + _action.GetName();
            }
        }

        public override Jalnora.SELDAZO.Common.BaseArguments getArgumentsHelper()
        {
            // The mode strings match those tested in EventBody. "None" and any other mode fall
            // back to plain arguments with no row variable.
            if (_action.GetRowSelection() == "Multiple")
            {
                return new Arg_Par.MultipleArguments((IGetArguments)_action, "&SelectedRows");
            }
            else if (_action.GetRowSelection() == "Single")
            {
                return new Arg_Par.SingleArguments("&SelectedRows", (IGetArguments)_action, _action.GetAssociatedGridAttributes());
            }
            else
            {
                return new Jalnora.SELDAZO.Common.Arguments((IGetArguments)_action);
            }
        }
    }
}
