/*
 * Generates the web form markup, the variable definition and the event code for a combo box that
 * groups several actions into one control. The constructor wraps each action in the combo in an
 * ActionInActionGroup with a case number. EventBody then emits a Do Case that runs the matching
 * subroutine for the selected value, and Event writes that event followed by each inner action's
 * own events. The ExecuteComboActionOnClick setting decides whether the combo's own Click fires
 * the dispatch, or whether a separate trigger image is rendered whose Click does.
 * GenerateClearCode refills the combo with a caption item at value 0.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Actions;

namespace GarmeLin.SELDAZO.Common.Helpers.Actions
{
    /// <summary>
    /// Action implementation for a combo element. The layout methods, the variable definition and
    /// the event code all take their names from the element's GetName(), so those names must stay
    /// consistent with each other.
    /// </summary>
    public class ComboAction : IActionImplementation, ILayout
    {
        /// <summary>
        /// Source element. Every generated name, caption and theme lookup comes from it.
        /// </summary>
        private CommonComboAction _comboActionElement;
        /// <summary>
        /// One ActionInActionGroup per action in the combo, in combo order. EventBody relies on
        /// each item being that type.
        /// </summary>
        private BaseCollection<IActionImplementation> _insideComboActions;

        public CommonComboAction ComboActionElement
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _comboActionElement; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _comboActionElement = value; }
        }

        public BaseCollection<IActionImplementation> InsideComboActions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _insideComboActions; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _insideComboActions = value; }
        }

        /// <summary>
        /// Numbers the inner actions from 1, so three actions get cases 1, 2 and 3. Value 0 is left
        /// for the caption item that GenerateClearCode adds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ComboAction(CommonComboAction comboActionElement)
        {
            _comboActionElement = comboActionElement;
            _insideComboActions = new BaseCollection<IActionImplementation>();

            int caseNumber = 1;
            // The lambda captures caseNumber, so each increment carries over to the next action.
            _comboActionElement.GetActionsInCombo().ForEach(actionInCombo =>
            {
                _insideComboActions.Add(new ActionInActionGroup(caseNumber, _comboActionElement.GetName(), actionInCombo));
                caseNumber = caseNumber + 1;
            }
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private KBModel GetModel()
        {
            // Requires the element to implement IK2BInstanceElement; otherwise the cast yields
            // null and the member access throws.
            return (_comboActionElement as IK2BInstanceElement).Instance.Model;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IComboActionTheme GetComboActionThemeNode()
        {
            // Resolves the combo's theme classes through the instance's IGetObjectTheme service.
            return (_comboActionElement as IK2BInstanceElement).GetInstance<IGetObjectTheme>().GetObjectTheme<IComboActionTheme>(_comboActionElement as IK2BInstanceElement);

        }

        /// <summary>
        /// For an element named Actions this yields ButtonTriggerActions. It serves both as the
        /// trigger image's control name and, through EventName, as the event's control, so the two
        /// stay in step.
        /// </summary>
        private string ButtonTriggerActionName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "ButtonTrigger" + _comboActionElement.GetName(); }
        }

        /// <summary>
        /// Builds a one-row table with the combo variable in the first cell. A trigger image goes
        /// in a second cell only when the combo does not execute on click.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToHtml()
        {
            IComboActionTheme comboActionThemeNode = GetComboActionThemeNode();
            SELDAZOGeneralSettings k2BGeneralSettings = SELDAZOGeneralSettings.Get(GetModel());

            string code = Artech.Genexus.Common.Helpers.WebForm.BeginTable("TableActionCombo" + _comboActionElement.GetName(), comboActionThemeNode.TableActionCombo, 0, 0);

            code = code + "<TR>";
            code = code + "<TD align=\"left\" valign=\"middle\">";
            code = code + Artech.Genexus.Common.Helpers.WebForm.Variable(Artech.Genexus.Common.Helpers.Variables.VariableName(_comboActionElement.GetName()), comboActionThemeNode.ActionAttribute);
            code = code + "</TD>";

            if (k2BGeneralSettings.GetPropertyValue<bool>("ExecuteComboActionOnClick") == false)
            {
                //image for idetify a action combo. In case of click in Combo doesn't need this.
                code = code + "<TD align=\"left\" valign=\"middle\" >";
                KBObjectReference imageReferenceObject = k2BGeneralSettings.GetPropertyValue<KBObjectReference>("SelectActionInComboImage");
                string imageSource = string.Empty;
                // GetKBObject is called again on the next line. This check keeps the image source
                // empty when the reference or its object is missing.
                if (imageReferenceObject != null && imageReferenceObject.GetKBObject(GetModel()) != null)
                {
                    imageSource = imageReferenceObject.GetKBObject(GetModel()).Name;
                }
                Dictionary<string, object> args = new Dictionary<string, object>();
                // The alt attribute is added only for a non-empty tooltip. The tooltip is still
                // passed as a separate argument either way.
                if (!string.IsNullOrEmpty(k2BGeneralSettings.GetPropertyValue<string>("SelectActionInComboTooltip")))
                {
                    args.Add("alt", k2BGeneralSettings.GetPropertyValue<string>("SelectActionInComboTooltip"));
                }
                code = code + Artech.Genexus.Common.Helpers.WebForm.Image(ButtonTriggerActionName, "K2BActionImageCombo", imageSource, null, k2BGeneralSettings.GetPropertyValue<string>("SelectActionInComboTooltip"), args);
                code = code + "</TD>";
            }

            code = code + "</TR>";
            code = code + Artech.Genexus.Common.Helpers.WebForm.EndTable();

            return code;
        }

        /// <summary>
        /// Abstract-layout counterpart of ToHtml, wrapped in an extra outer table cell. The image
        /// is referenced by the EntityKey text of the setting, not by the object name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToAbstractLayout()
        {
            IComboActionTheme comboActionThemeNode = GetComboActionThemeNode();
            SELDAZOGeneralSettings k2BGeneralSettings = SELDAZOGeneralSettings.Get(GetModel());
            KBObjectReference imageReferenceObject = k2BGeneralSettings.GetPropertyValue<KBObjectReference>("SelectActionInComboImage");
            Dictionary<string, object> properties = new Dictionary<string, object>();
            // Hides the combo variable's label in the layout.
            properties["labelPosition"] = "None";
            StringBuilder code = new StringBuilder();

            code.Append(WebLayoutHelper.BeginTableCell());
            code.Append(WebLayoutHelper.BeginTable("TableActionCombo" + _comboActionElement.GetName(), comboActionThemeNode.TableActionCombo));
            code.Append(WebLayoutHelper.BeginTableRow());
            code.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
            // LanviRaEnhancedCombo is appended to the theme class, and the theme class is kept.
            code.Append(WebLayoutHelper.Variable(Artech.Genexus.Common.Helpers.Variables.VariableName(_comboActionElement.GetName()), comboActionThemeNode.ActionAttribute + " LanviRaEnhancedCombo", null, null, properties));
            code.Append(WebLayoutHelper.EndTableCell());
            if (k2BGeneralSettings.GetPropertyValue<bool>("ExecuteComboActionOnClick") == false)
            {
                Dictionary<string, object> args = new Dictionary<string, object>();
                // Unlike ToHtml, title and alt are always set here, even when the tooltip setting
                // is empty.
                args["title"] = k2BGeneralSettings.GetPropertyValue<string>("SelectActionInComboTooltip");
                args["alt"] = k2BGeneralSettings.GetPropertyValue<string>("SelectActionInComboTooltip");
                code.Append(WebLayoutHelper.BeginTableCell());
                code.Append(WebLayoutHelper.Image(ButtonTriggerActionName, "K2BActionImageCombo", imageReferenceObject != null ? imageReferenceObject.EntityKey.ToString() : string.Empty, args));
                code.Append(WebLayoutHelper.EndTableCell());
            }

            code.Append(WebLayoutHelper.EndTableRow());
            code.Append(WebLayoutHelper.EndTable());
            code.Append(WebLayoutHelper.EndTableCell());

            return code.ToString();
        }

        /// <summary>
        /// Registers the combo variable under the element's name as a 4-character VARCHAR shown as
        /// a combo box.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineVariable(IDictionary<string, string> varDefinitions)
        {
            Dictionary<string, object> vardef = new Dictionary<string, object>();
            vardef["ControlType"] = "Combo Box";

            Helper.AddVariable(varDefinitions, _comboActionElement.GetName(), Artech.Genexus.Common.Helpers.Variables.Basic(_comboActionElement.GetName(), null, eDBType.VARCHAR, 4, 0, false, vardef));
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitializationCode(ref StringBuilder sb)
        {

        }


        /// <summary>
        /// Emits a Clear on the control and then AddItem with value 0 and the caption merged from
        /// the element's caption and name. This 0 item is why the inner actions are numbered from
        /// 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateClearCode()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(string.Format("{0}.Clear()", ControlName()));

            if (SELDAZOGeneralSettings.Get(GetModel()).GetPropertyValue<bool>("AddStartEndCaptionInComboActions"))
            {
                // With the setting on, the caption is wrapped between the K2BSymbols start and end
                // captions, which are evaluated as expressions in the generated code.
                sb.AppendLine(string.Format("{0}.AddItem(0, {1}.ComboActionStartCaption + \"{2}\" + {1}.ComboActionEndCaption)", ControlName(), "K2BSymbols", Helper.MergeProperty(_comboActionElement.GetCaption(), _comboActionElement.GetName())));
            }
            else
            {
                sb.AppendLine(string.Format("{0}.AddItem(0, \"{1}\")", ControlName(), Helper.MergeProperty(_comboActionElement.GetCaption(), _comboActionElement.GetName())));
            }
            return sb.ToString();

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadAction(StringBuilder sb)
        {
            //not implemented
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateDisplayActionCode(int position)
        {
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateHideActionCode()
        {
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Required by IActionImplementation (as in ActionGroup, the other variant of this class):
        /// the combo counts as visible while it has items.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            // Uses the raw element name here, not ControlName(). For Actions the condition is
            // Actions.Count > 0.
            return _comboActionElement.GetName() + ".Count > 0";
        }

        /// <summary>
        /// Control name used in the generated Clear, AddItem, Case and SetEmpty code, and for the
        /// on-click event.
        /// </summary>
        protected string ControlName()
        {
            return Artech.Genexus.Common.Helpers.Variables.VariableName(_comboActionElement.GetName());
        }

        /// <summary>
        /// EventBody always contains at least Do Case and EndCase, so the event and the inner
        /// events are written whenever this runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Event(ref StringBuilder sb)
        {
            string eventBody = EventBody();

            if (!string.IsNullOrEmpty(eventBody))
            {
                sb.AppendFormat("Event {0}", EventName()); sb.Append(Environment.NewLine);

                sb.Append(eventBody); sb.Append(Environment.NewLine);

                sb.Append("EndEvent");

                // Each inner action appends its own events after a blank line. This places them
                // after the EndEvent of the dispatch event.
                foreach (IActionImplementation insideComboAction in _insideComboActions)
                {
                    sb.Append(Environment.NewLine + Environment.NewLine);
                    insideComboAction.Event(ref sb);
                }
            }
        }


        /// <summary>
        /// With ExecuteComboActionOnClick on, the combo's own Click triggers dispatch; otherwise
        /// the trigger image's Click does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string EventName()
        {
            SELDAZOGeneralSettings k2BGeneralSettings = SELDAZOGeneralSettings.Get(GetModel());
            return string.Format("{0}.Click", k2BGeneralSettings.GetPropertyValue<bool>("ExecuteComboActionOnClick")
                ? ControlName() : ButtonTriggerActionName);
        }


        /// <summary>
        /// With two inner actions this produces Do Case, then a Case for value 1 running the first
        /// action's SubName and a Case for value 2 running the second, then EndCase.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string EventBody()
        {
            SELDAZOGeneralSettings k2BGeneralSettings = SELDAZOGeneralSettings.Get(GetModel());
            StringBuilder sb = new StringBuilder();

            sb.Append("Do Case");
            foreach (var item in _insideComboActions)
            {
                // The cast gives null for any item that is not an ActionInActionGroup. The next
                // use would then throw, so any collection assigned through the setter must hold
                // only that type.
                var inside = item as ActionInActionGroup;
                sb.Append(Environment.NewLine);
                sb.AppendFormat("Case {0} = {1}", ControlName(), inside.CaseNumber);
                sb.Append(Environment.NewLine);
                sb.AppendFormat("Do '{0}'", inside.SubName);
            }

            sb.Append("\r\nEndCase");
            if (k2BGeneralSettings.GetPropertyValue<bool>("ExecuteComboActionOnClick"))
            {
                // In on-click mode the combo is emptied after each dispatch.
                sb.AppendFormat("\r\n{0}.SetEmpty()", ControlName());
            }
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLayout()
        {
            return _comboActionElement.GetLayout();
        }

        /// <summary>
        /// Joins each inner action's security code, one per line. An empty collection gives an
        /// empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string LoadSecurityAction()
        {
            StringBuilder sb = new StringBuilder();
            foreach (IActionImplementation insideComboAction in _insideComboActions)
            {
                sb.AppendLine(insideComboAction.LoadSecurityAction());
            }
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetConfirmSubroutines(StringBuilder sb)
        {
            //not implemented
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetSubroutineToCallInConfirmYesEvent(ref StringBuilder sb)
        {
            //not implemented
        }


        /// <summary>
        /// The combo has no confirm subroutine of its own, so there is no id to search for.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConfirmSubIdValueToSearch()
        {
            return string.Empty;
        }

        /// <summary>
        /// No confirm subroutine is called for the combo itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConfirmSubToCall()
        {
            return string.Empty;
        }
    }
}
