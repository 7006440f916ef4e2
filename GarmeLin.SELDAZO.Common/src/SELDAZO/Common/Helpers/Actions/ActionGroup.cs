/*
 * Generates the code for a group of actions in one of two modes, chosen by whether the instance is
 * generating responsive output. In the non-responsive mode the group is an integer combo variable:
 * its items are filled by number, and its event uses a Do Case to call each action's subroutine.
 * In the responsive mode the group is a user control holding one button per action, and a
 * generated subroutine shows or hides that control from the visibility of the buttons. The
 * constructor wraps each grouped action in an ActionInActionGroup and numbers it, and those
 * numbers tie the combo items to the case labels. General settings are read from the model on each
 * call, so the choice between firing on combo click and firing on a trigger image is made at
 * generation time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using LanviRa.Utils.Helpers;
using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.SettingInterfaces;

namespace GarmeLin.SELDAZO.Common.Helpers.Actions
{
    /// <summary>
    /// Most members branch on IsGeneratingResponsive, so a change to one mode should be checked
    /// against the matching branch in ActionInActionGroup.
    /// </summary>
    public class ActionGroup : IActionImplementation, ILayout
    {
        /// <summary>
        /// Prefixed to the group name to name the trigger image. For a group named "Orders" this
        /// gives "ButtonTriggerOrders", which becomes the event source when
        /// ExecuteComboActionOnClick is off.
        /// </summary>
        private const string _buttonTriggerActionPreffix = "ButtonTrigger";
        /// <summary>
        /// Referencia al CommonActionGroup con la informacion
        /// necesaria para la generacion de los diferntes
        /// codigos de la accion.
        /// </summary>
        public CommonActionGroup ActionGroupElement { get; set; }

        //Representa la lista de actionsInCombo que contiene la ActionGroup
        public BaseCollection<ActionInActionGroup> ActionImplementations { get; set; }

        /// <summary>
        /// Case numbers start at 1 and follow the order that GetActionsInGroup returns. Three
        /// actions get 1, 2 and 3, which leaves 0 free for the placeholder item that
        /// GenerateClearCode adds. A group with no actions leaves the collection empty.
        /// </summary>
        public ActionGroup(CommonActionGroup actionGroupElement)
        {
            ActionGroupElement = actionGroupElement;
            ActionImplementations = new BaseCollection<ActionInActionGroup>();
            // The lambda captures this local and increments it after each add, so the numbering
            // matches insertion order.
            int caseNumber = 1;
            ActionGroupElement.GetActionsInGroup().ForEach(actionInCombo =>
                {
                    this.ActionImplementations.Add(new ActionInActionGroup(caseNumber, ActionGroupElement.GetName(), actionInCombo));
                    caseNumber++;
                }
            );
        }

        /// <summary>
        /// Requires the element to implement IK2BInstanceElement; if it does not, the "as" cast
        /// yields null and the Instance access throws NullReferenceException.
        /// </summary>
        KBModel GetModel()
        {
            return (ActionGroupElement as IK2BInstanceElement).Instance.Model;
        }

        IActionGroupTheme GetActionGroupThemeNode()
        {
            return (ActionGroupElement as IK2BInstanceElement).GetInstance<IGetObjectTheme>().GetObjectTheme<IActionGroupTheme>(ActionGroupElement as IK2BInstanceElement);
        }

        private string ButtonTriggerActionName { get { return _buttonTriggerActionPreffix + ActionGroupElement.GetName(); } }
        
        #region Implementación de IActionImplementation (para los distintos layouts)

        /// <summary>
        /// Generación de codigo HTML según el layout
        /// </summary>
        /// <returns></returns>
        public string ToHtml()
        {
            // Builds a one-row table whose first cell holds the combo variable, styled from the
            // group's theme.
            IActionGroupTheme actionGroupTheme = GetActionGroupThemeNode();
            SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(GetModel());
            string generatedCode = WebForm.BeginTable("TableActionCombo" + ActionGroupElement.GetName(), actionGroupTheme.TableActionCombo, 0, 0);
            generatedCode += "<TR>";
            generatedCode += "<TD align=\"left\" valign=\"middle\">";
            generatedCode += WebForm.Variable(Variables.VariableName(ActionGroupElement.GetName()), actionGroupTheme.ActionAttribute);
            generatedCode += "</TD>";
            // The trigger image is emitted only when selection does not fire on combo click,
            // because EventName then binds the event to this image's click.
            if (!settings.GetPropertyValue<bool>("ExecuteComboActionOnClick"))
            {
                generatedCode += "<TD align=\"left\" valign=\"middle\" >";

                KBObjectReference imgToUse = settings.GetPropertyValue<KBObjectReference>("SelectActionInComboImage");
                string imageName = string.Empty;
                // The image name stays empty when the setting is unset or the reference does not
                // resolve in the model.
                if (imgToUse != null && imgToUse.GetKBObject(GetModel()) != null)
                {
                    imageName = imgToUse.GetKBObject(GetModel()).Name;
                }
                Dictionary<string, object> properties = new Dictionary<string, object>();
                // The tooltip is added as "alt" only when it is non-empty, but it is still passed
                // to WebForm.Image either way.
                if (!String.IsNullOrEmpty(settings.GetPropertyValue<string>("SelectActionInComboTooltip")))
                {
                    properties.Add("alt", settings.GetPropertyValue<string>("SelectActionInComboTooltip"));
                }
                generatedCode += WebForm.Image(this.ButtonTriggerActionName, "SELDAZOActionImageCombo", imageName, null, settings.GetPropertyValue<string>("SelectActionInComboTooltip"), properties);
                generatedCode += "</TD>";
            }
            generatedCode += "</TR>";
            generatedCode += WebForm.EndTable();
            return generatedCode;
        }
        public string ToAbstractLayout()
        {
            StringBuilder sb = new StringBuilder();
            // Responsive layout: a cell holds the group user control, whose header caption is the
            // group caption and whose "Contents" slot gets one table row with one button per
            // action.
            sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("HeaderCaption", this.ActionGroupElement.GetCaption());
            sb.Append(WebLayoutHelper.BeginUserControl(GetModel(), GetActionGroupUCControlName(), "K2BT_ActionGroup", properties));
            sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetActionGroupContentsControlName(), "Contents"));
            foreach (ActionInActionGroup action in this.ActionImplementations)
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                // Falls back to the action's name when it has no caption.
                string actionControlText = !string.IsNullOrEmpty(action.GetCaption()) ? action.GetCaption() : action.Action.GetName();
                // Each button is wired to the action's own event, so clicks bypass the combo Do
                // Case used in the non-responsive mode.
                sb.Append(WebLayoutHelper.Button(action.GetActionControlName(), "LanviRaButton_ActionInGroup", actionControlText, action.EventName()));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndUserControl());
            sb.Append(WebLayoutHelper.EndTableCell());
            return sb.ToString();
        }
        
        string GetActionGroupUCControlName()
        {
            return "ActionGroupUC_" + ActionGroupElement.GetName();
        }
        string GetActionGroupContentsControlName()
        {
            return "ActionGroupContents_" + ActionGroupElement.GetName();
        }
        /// <summary>
        /// Define la variable independientemente del layout
        /// </summary>
        /// <param name="varDefinitions"></param>
        public void DefineVariable(IDictionary<string, string> varDefinitions)
        {
            // Without responsive output, the group defines one integer combo variable of length 4
            // named after the group. With responsive output, each action defines its own variable,
            // and per the shown ActionInActionGroup code that happens only for the InGrid layout.
            if (!this.ActionGroupElement.GetK2BInstance().IsGeneratingResponsive)
            {
                //Define la variabe para comboActions
                var controlInfo = new Dictionary<string, object>();
                controlInfo["ControlType"] = "Combo Box";
                Helper.AddVariable(varDefinitions, this.ActionGroupElement.GetName(), Variables.Basic(this.ActionGroupElement.GetName(), LanviRa.Utils.Variables.DefaultDescription, eDBType.INTEGER, 4, 0, false, controlInfo));
            }
            else
            {
                //Define la variable para los actionsImplementation (el action en sí mismo)
                foreach (ActionInActionGroup actionInActionGroup in this.ActionImplementations)
                {
                    actionInActionGroup.DefineVariable(varDefinitions);
                }
            }
        }

        public void AppendStartEventInitializationCode(StringBuilder sb)
        {
            // The header caption is assigned at start only for responsive, non-InGrid groups,
            // which are the ones ToAbstractLayout renders as a user control.
            if (this.ActionGroupElement.GetK2BInstance().IsGeneratingResponsive && this.ActionGroupElement.GetLayout() != "InGrid")
            {
                sb.AppendLine(GetActionGroupUCControlName() + ".HeaderCaption = \"" + this.ActionGroupElement.GetCaption() + "\"");
            }
        }

        /// <summary>
        /// Inicialización comun a todos los layouts
        /// </summary>
        /// <param name="sb"></param>
        public void InitializationCode(ref StringBuilder sb) { }

        /// <summary>
        /// Inicialización "Reset" de la ComboActions
        /// </summary>
        /// <returns></returns>
        public string GenerateClearCode()
        {
            // Responsive generation returns an empty string, because there is no combo to reset.
            StringBuilder sb = new StringBuilder();
            if (!this.ActionGroupElement.GetK2BInstance().IsGeneratingResponsive)
            {
                // Clears the combo and re-adds item 0 as a placeholder showing the group caption,
                // or the group name when there is no caption. Item 0 never matches a case number,
                // since those start at 1.
                sb.AppendLine(ControlName() + ".Clear()");
                // This setting wraps the placeholder text between the start and end caption
                // symbols.
                if (SELDAZOGeneralSettings.Get(GetModel()).GetPropertyValue<bool>("AddStartEndCaptionInComboActions"))
                {
                    sb.AppendLine(ControlName() + ".AddItem(0, SELDAZOSymbols.ComboActionStartCaption + \"" + Helper.MergeProperty(ActionGroupElement.GetCaption(), ActionGroupElement.GetName()) + "\" + SELDAZOSymbols.ComboActionEndCaption)");
                }
                else
                {
                    sb.AppendLine(ControlName() + ".AddItem(0, \"" + Helper.MergeProperty(ActionGroupElement.GetCaption(), ActionGroupElement.GetName()) + "\")");
                }
            }
            return sb.ToString();
        }

        public void LoadAction(StringBuilder sb)
        {
        }

        public string GenerateDisplayActionCode(int position)
        {
            return string.Empty;
        }

        public string GenerateHideActionCode()
        {
            return string.Empty;
        }

        protected string ControlName()
        {
            return Variables.VariableName(this.ActionGroupElement.GetName());
        }

        /// <summary>
        /// Without responsive output, one click event carries the Do Case dispatch. For responsive,
        /// non-InGrid groups, an UpdateVisibility subroutine is emitted instead.
        /// </summary>
        public void Event(ref StringBuilder sb)
        {
            if (!ActionGroupElement.GetK2BInstance().IsGeneratingResponsive)
            {
                string eventBody = EventBody();
                if (!string.IsNullOrEmpty(eventBody)) //Puede ser string vacío si el evento tiene lógica condicional y al final no se generó ningún bloque en el Event del Combo dependiendo de la lógica.
                {
                    sb.AppendLine("Event " + this.EventName());
                    sb.Append(eventBody);
                    sb.AppendLine("EndEvent");
                }
            }
            else if(ActionGroupElement.GetLayout() != "InGrid")
            {
                sb.AppendLine(string.Format("Sub {0}", this.GetUpdateVisibilitySubroutineName()));
                // The conditions of all actions are ORed, so the user control stays visible while
                // any button is visible. With actions A and B this gives "If GroupAction_A.Visible
                // = True or GroupAction_B.Visible = True".
                sb.AppendLine("If " + string.Join(" or ", this.ActionImplementations.Select(a => a.GetVisibilityCheckCondition())));
                sb.AppendLine(this.GetActionGroupUCControlName() + ".Visible = True");
                sb.AppendLine("Else");
                sb.AppendLine(this.GetActionGroupUCControlName() + ".Visible = False");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndSub");
            }
        }

        /// <summary>
        /// The event source is the combo itself when ExecuteComboActionOnClick is on, and the
        /// trigger image otherwise.
        /// </summary>
        private string EventName()
        {
            SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(GetModel());
            return string.Format("{0}.Click", settings.GetPropertyValue<bool>("ExecuteComboActionOnClick") ? ControlName() : this.ButtonTriggerActionName);
        }

        /// <summary>
        /// Emits one case per action, from its case number to its subroutine, which is named group
        /// name, underscore, action name. For group "G" with actions X and Y the cases are "= 1"
        /// calling 'G_X' and "= 2" calling 'G_Y'.
        /// </summary>
        private string EventBody()
        {
            SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(GetModel());
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do Case");
            
            foreach (IActionImplementation actionImplementation in this.ActionImplementations)
            {
                sb.AppendLine("Case " + ControlName() + " = " + (actionImplementation as ActionInActionGroup).CaseNumber);
                sb.AppendLine("Do '" + (actionImplementation as ActionInActionGroup).SubName +"'");
            }
            sb.AppendLine("EndCase");
            // When selection fires on click, the combo value is reset after dispatch.
            if(settings.GetPropertyValue<bool>("ExecuteComboActionOnClick"))
            {
                sb.AppendLine(ControlName() + ".SetEmpty()");
            }
            
            return sb.ToString();
        }

        

        public string GetLayout()
        {
            return ActionGroupElement.GetLayout();
        }

        /// <summary>
        /// Concatenates each action's security-loading code, one line per action.
        /// </summary>
        public string LoadSecurityAction()
        {
            StringBuilder sb = new StringBuilder();
            foreach (IActionImplementation actionImplementation in this.ActionImplementations)
            {
                sb.AppendLine(actionImplementation.LoadSecurityAction());
            }
            return sb.ToString();
        }

        public void GetConfirmSubroutines(StringBuilder sb)
        {
            //Do nothing because ActionInCombo is always inside a combo
        }

        public void GetSubroutineToCallInConfirmYesEvent(ref StringBuilder sb)
        {
            //Do nothing because ActionInCombo is always inside a combo
        }

        public string ConfirmSubIdValueToSearch()
        {
            //Do nothing because ActionInCombo is always inside a combo
            return string.Empty;
        }

        public string ConfirmSubToCall()
        {
            //Do nothing because ActionInCombo is always inside a combo
            return string.Empty;
        }

        /// <summary>
        /// Responsive output tests the group control's visibility, while the combo variant tests
        /// the item count.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            if (this.ActionGroupElement.GetK2BInstance().IsGeneratingResponsive)
                return this.GetActionGroupUCControlName() + ".Visible = True";
            else
                return ControlName() + ".Count > 0";
        }

        /// <summary>
        /// Returns the name already wrapped in single quotes, so callers can place it directly
        /// after Sub or Do.
        /// </summary>
        internal object GetUpdateVisibilitySubroutineName()
        {
            return "'UpdateVisibility_" + this.ActionGroupElement.GetName() + "'";
        }
        #endregion
    }
}
