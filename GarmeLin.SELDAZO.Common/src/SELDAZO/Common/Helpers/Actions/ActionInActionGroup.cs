using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using LanviRa.Utils.Helpers;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.SELDAZO.Common.Item;

namespace GarmeLin.SELDAZO.Common.Helpers.Actions
{
    /// <summary>
    /// Standard implementación de la accion dentro del ActionGroup
    /// </summary>
    public class ActionInActionGroup : BaseAction, IActionImplementation
    {
		/// <summary>
		/// Numero real de la accción en el DO CASE (para las cuatro layouts)
		/// </summary>
		private readonly int _caseNumber;
		/// <summary>
		/// Nombre del ComboAction del cuál forma parte esta acción
		/// </summary>
		private readonly string _comboFatherName;

		/// <summary>
		/// For an action named "Delete" this yields the control or grid variable name
		/// "GroupAction_Delete".
		/// </summary>
		public const string ControlNamePrefix = "GroupAction_";
       
		/// <summary>
        /// Constructor
        /// </summary>
        /// <param name="caseNumber"></param>
        /// <param name="comboFatherName"></param>
        /// <param name="actionInCombo"></param>
        public ActionInActionGroup(int caseNumber, string comboFatherName, IAction actionInCombo)
            : base(actionInCombo) 
        {
			_caseNumber = caseNumber;
			_comboFatherName = comboFatherName;
            
        }

        public IAction Action
        {
            get
            {
                return this._action;
            }
        }

        #region Propiedades

        #endregion

        #region Métodos

        protected override bool GenerateEvent
        {
            get
            {
                // EventBody always returns a non-null string here, so this depends only on whether
                // the action already defines its event.
                return !this._action.GetEventAlreadyDefined() && this.EventBody() != null;
            }
        }

        //Cuerpo del evento a generar cuando se selcciona una de las optiosn del combo.
        protected override string EventBody()
        {
            StringBuilder sb = new StringBuilder();
            var settings = SELDAZOGeneralSettings.Get(GetModel());
            // "None" runs the action with no selection check. "Multiple" needs at least one row
            // only when the error flag is set. Any other value allows at most one row, and also
            // rejects zero rows when the flag is set.
            if (_action.GetRowSelection() != "None")
            {
                if (_action.GetRowSelection() == "Multiple")
                {
                    if (_action.GetErrorNotSelectedLines())
                        sb.AppendLine("If &SelectedRows.Count > 0");

                    AppendEventCoreLogic(sb);

                    if (_action.GetErrorNotSelectedLines())
                    {
                        sb.AppendLine("Else");
						// The action's own error message is used when it is valid; otherwise the
						// general "no rows selected" message is used.
						sb.AppendLine("LanviRaMsg(\"" + Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(_action.GetErrorMessage(), settings.GetPropertyValue<string>("ErrorNoneRowsSelected")) + "\", LanviRaMessageType.Info)");
                        sb.AppendLine("EndIf");
                    }
                }
                else
                {
                    if (_action.GetErrorNotSelectedLines())
                    {
                        // The outer If opened here is closed by the extra EndIf added below under
                        // the same flag, so both checks must read the same flag.
                        sb.AppendLine("If &SelectedRows.Count < 1");
						sb.AppendLine("LanviRaMsg(\"" + Jalnora.SELDAZO.Common.Helpers.Helpers.ValidValue(_action.GetErrorMessage(), settings.GetPropertyValue<string>("ErrorNoneRowsSelected")) + "\", LanviRaMessageType.Info)");
                        sb.AppendLine("Else");
                    }
                    // Without the error flag, zero selected rows still passes this check and the
                    // action runs.
                    sb.AppendLine("If &SelectedRows.Count <= 1");
                    AppendEventCoreLogic(sb);
                    sb.AppendLine("Else");
					sb.AppendLine("LanviRaMsg(\"" + settings.GetPropertyValue<string>("ErrorMoreThanOneRowSelected") + "\", LanviRaMessageType.Info)");
                    sb.AppendLine("EndIf");
                    if (_action.GetErrorNotSelectedLines())
                        sb.AppendLine("EndIf");
                }
            }
            else
            {
                AppendEventCoreLogic(sb);
            }

            return sb.ToString();
        }

       
        
        /// <summary>
        /// Grid selection is cleared and the grid refreshed after every invocation, and also when
        /// no object is set.
        /// </summary>
        private void AppendEventCoreLogic(StringBuilder sb)
        {
                              
            AppendEventBeginCode(sb);

            if (!String.IsNullOrEmpty(_action.ObjectName))
            {
                if (_action.GetTarget() == "PopUp")
                {
                    AppendPopUpInvokationCode(sb,SELDAZOGeneralSettings.Get(GetModel()));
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
        #endregion

        

        #region Manejo del ComboAction en si mismo
        
        /// <summary>
        /// The case number is used as this action's control name, and it is not the control name
        /// returned by GetActionControlName.
        /// </summary>
        protected string ControlName()
		{
			return _caseNumber.ToString();
		}

        /// <summary>
        /// Retorna un string con el código (le agrega el ;\r\n al final)
        /// que se genera cuando se habilita una acción en particular.
        /// La generación del codigo es standard y por lo tanto se agrega como una
        /// addición procedural en la impllementación del combo en
        /// caso de que siempre se cumpla la condición de habilitación (seguridad, condición)
        /// y sino entonces puede ser agregado al codigo que se ejecuta cuando
        /// la accion habilitada esta dentro del &ActivityList.
        /// </summary>
        /// <returns></returns>
        protected override string EnableCode()
		{
            StringBuilder sb = new StringBuilder();
            if (Action.GetK2BInstance().IsGeneratingResponsive)
            {
                if (Action.GetActionGroup().GetLayout() == "InGrid")
                {
                    // In the grid layout, enabling writes the caption, or the name when there is
                    // no caption, into the column variable.
                    sb.AppendLine("&" + GetInGridVariableName() + " = \"" + Helper.MergeProperty(_action.GetCaption(), _action.GetName())  + "\"");
                }
                else
                { 
                    sb.AppendLine(GetActionControlName()+ ".Visible = True");
                }
            }
            else
            {
                // In combo mode, enabling adds a combo item keyed by the case number, which is the
                // value EventBody in ActionGroup matches on.
                sb.AppendLine(Variables.VariableName(_comboFatherName) + ".AddItem(" + _caseNumber.ToString() + ",\"" + Helper.MergeProperty(_action.GetCaption(), _action.GetName()) + "\")");
            }
			return sb.ToString();
        }

        /// <summary>
        /// Retorna un string con el código (le agrega el ;\r\n al final)
        /// que se genera cuando NO se habilita una acción en particular.
        /// La generación del codigo es standard y por lo tanto se agrega como una
        /// addición procedural en la impllementación del combo en
        /// caso de que siempre se cumpla la condición de habilitación (seguridad, condición)
        /// y sino entonces puede ser agregado al codigo que se ejecuta cuando
        /// la accion habilitada esta dentro del &ActivityList.
        /// </summary>
        /// <returns></returns>
        protected override string DisableCode()
        {
            if (Action.GetK2BInstance().IsGeneratingResponsive)
            {
                if (Action.GetActionGroup().GetLayout() == "InGrid")
                {
                    return "&"+ GetInGridVariableName() + " = !\"\"" + System.Environment.NewLine;
                }
                else
                {
                    return GetActionControlName() + ".Visible = False" + System.Environment.NewLine;
                }
            }
            else
            {
                // In combo mode, a disabled action just leaves its item out of the combo, so
                // nothing is emitted here.
                return null;
            }
        }
        #endregion

        #region Implementacion IActionImplementation

        /// <summary>
        /// Generación del código HTML generico (para cualquier layout standard contemplado)
        /// 
        /// </summary>
        /// <returns></returns>
        public string ToHtml()
        {
            return string.Empty;
        }
        /// <summary>
        /// Generación de código para WebForms Abstractos de tipo ResponsiveMasterDetail (CommonLayout?)
        /// </summary>
        /// <returns></returns>

        public string ToAbstractLayout()
        {
            if (Action.GetActionGroup().GetLayout() == "InGrid")
            {
                LanviRa.Utils.Helpers.CssClasses columnClasses = GetColumnClasses();

                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties["eventGX"] = EventName();
                properties["ColReadOnly"] = true;
                properties["ReturnOnClick"] = false;
                properties["ColumnClass"] = columnClasses.GetValueForWebFormProperty();
                return WebLayoutHelper.SimpleGridVariable(GetInGridVariableName(), "K2BT_TextAction", "", null, properties);
            }
            else
            {
                return string.Empty;
            }
        }

        private string GetInGridVariableName()
        {
            return GetActionControlName();
        }
        internal string GetActionControlName()
        {
            return ControlNamePrefix + Action.GetName();
        }
        internal string GetCaption()
        {
            return Action.GetCaption();
        }
        public void InitializationCode(ref StringBuilder sb)
        {
        }
        /// <summary>
        /// Carga las actions que tiene el &ActivityList
        /// dentro de una estructura que contiene todas las actions que configuró el usuario para cada pantalla de la transacción
        /// (TODAS LAS TRANSACCIONES)
        /// </summary>
        /// <param name="sb"></param>
        public void LoadAction(StringBuilder sb)
        {
            // SecurityNumber is passed as the position; -1 is handled as "no security entry" by
            // GenerateDisplayActionCode.
            sb.Append(this.GenerateDisplayActionCode(this._action.SecurityNumber));
        }

        /// <summary>
        /// Devuelve el condigo para habilitar o deshabilitar dependiendo de la posición de la acción
        /// en el &ActivityList.
        /// </summary>
        /// <returns></returns>
        public string GenerateDisplayActionCode(int position)
        {
            StringBuilder sb = new StringBuilder();
            // With no condition and no security position, the action is always enabled and no If
            // is emitted. Otherwise the condition and the authorization check are ANDed when both
            // exist.
            if (!string.IsNullOrEmpty(_action.GetCondition()) || position != -1)
            {
                if (position == -1)
                    sb.AppendLine("If " + _action.GetCondition());
                else if (String.IsNullOrEmpty(this._action.GetCondition()))
                    sb.AppendLine(String.Format("If &ActivityList.Item({0}).IsAuthorized", position));
                else
                    sb.AppendLine(String.Format("If (({0}) and &ActivityList.Item({1}).IsAuthorized)", _action.GetCondition(), position));
                sb.AppendLine(this.EnableCode());
                sb.AppendLine("Else");
                sb.AppendLine(this.DisableCode());
                sb.AppendLine("EndIf");
            }
            else
            {
                sb.AppendLine(this.EnableCode());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Esconde la acción a nivel de la transaccion, es decir la elimina de la lista de las posibles.
        /// </summary>
        /// <returns></returns>
        public string GenerateHideActionCode()
        {
            StringBuilder sb = new StringBuilder();
            if (Action.GetK2BInstance().IsGeneratingResponsive)
            {
                sb.AppendLine(GetActionControlName() + ".Visible = False");
            }
            else
            {
                // Removing the item by its case number takes the action out of the combo until it
                // is repopulated.
                sb.AppendLine(Variables.VariableName(this._comboFatherName) + ".RemoveItem(" + this._caseNumber.ToString() + ")");
            }
            return sb.ToString();
        }


        /// <summary>
        /// Define la variable solo para los layouts responsives (el resto se define por ActionGroup)
        /// </summary>
        /// <param name="varDefinitions"></param>
        public void DefineVariable(IDictionary<string, string> varDefinitions)
        {
            // Only InGrid responsive actions need a character variable; other responsive actions
            // use button controls declared in the layout.
            if (Action.GetK2BInstance().IsGeneratingResponsive && Action.GetActionGroup().GetLayout() == "InGrid")
            {
                Helper.AddVariable(varDefinitions, GetInGridVariableName(), Variables.Basic(GetInGridVariableName(), null, eDBType.CHARACTER));
            }
        }
        /// <summary>
        /// Devuelve el número del caso del DO CASE al que pertenece la action dentro del combo.
        /// </summary>
        public string CaseNumber
        {
            get { return _caseNumber.ToString(); }
        }

        public override void EventOrSubroutineNamingBegin(StringBuilder sb)
        {
            if (Action.GetK2BInstance().IsGeneratingResponsive)
            {
                sb.AppendLine("Event " + EventName());
            }
            else
            {
                sb.AppendLine("Sub '" + SubName + "'");
            }
        }

        public override void EventOrSubroutineNamingEnd(StringBuilder sb)
        {
            if (Action.GetK2BInstance().IsGeneratingResponsive)
            {
                sb.AppendLine("EndEvent");
            }
            else
            {
                sb.AppendLine("EndSub");
            }
        }

        public string SubName
        {
            // This must match the 'Do' call in ActionGroup.EventBody; for group "Actions" and
            // action "Edit" the name is "Actions_Edit".
            get { return _comboFatherName + "_" + _action.GetName(); }
        }

        public override Jalnora.SELDAZO.Common.BaseArguments getArgumentsHelper()
        {
            // The row-selection setting decides how arguments are built: from the selected-rows
            // collection, from the single selected row and its grid attributes, or from plain
            // arguments.
            if (this._action.GetRowSelection() == "Multiple")
            {
                return new MultipleArguments((IGetArguments)this._action, "&SelectedRows");
            }
            else if (this._action.GetRowSelection() == "Single")
            {
                return new SingleArguments("&SelectedRows", (IGetArguments)this._action, this._action.GetAssociatedGridAttributes());
            }
            else
            {
                return new Jalnora.SELDAZO.Common.Arguments((IGetArguments)this._action);
            }
        }
        public string GetVisibilityCheckCondition()
        {
            return this.GetActionControlName() + ".Visible = True";    
        }

        /// <summary>
        /// Agrega al StringBuilder enviado el codigo correspondiente a la asignación de la clase
        /// para la columna en base a estar la fila "Seleccionada" o ser una fila "Agregada/Modificada".
        /// Es el código que se genera por cada acción de cada renglón dentro de la asignación
        /// que se hace al ASSIGN_ATTRIBUTES.
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="rowClass"></param>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            LanviRa.Utils.Helpers.CssClasses columnClasses = this.GetColumnClasses();
            if (!string.IsNullOrEmpty(rowClass))
            {
                columnClasses.AddClass(rowClass);
            }
            sb.AppendLine("&" + this.GetInGridVariableName() + ".ColumnClass = " + columnClasses.GetValueForEventCodeAssignment());
        }

        /// <summary>
        /// Agrega al StringBuilder enviado el codigo correspondiente a la asignación de la clase
        /// para la columna en caso del Header de la columna.
        /// </summary>
        /// <param name="sb"></param>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            LanviRa.Utils.Helpers.CssClasses columnClasses = this.GetColumnClasses();
            sb.AppendLine("&" + this.GetInGridVariableName() + ".ColumnHeaderClass = " + columnClasses.GetValueForEventCodeAssignment());
        }

        private LanviRa.Utils.Helpers.CssClasses GetColumnClasses()
        {
            LanviRa.Utils.Helpers.CssClasses columnClasses = new LanviRa.Utils.Helpers.CssClasses();
            // The column starts with an invisible class plus the group's action column class; a
            // row-hover class is added when the global setting asks for hover visibility.
            columnClasses.AddClass("K2BT_InvisibleColumn");
            columnClasses.AddClass("ActionColumn");
            columnClasses.AddClass(Action.GetActionGroup().GetGridActionColumnClass());
            var gridActionsVisibility = SELDAZOGeneralSettings.Get(Action.GetK2BInstance().Model).GridActionsVisibility;
            if (gridActionsVisibility == GridActionsVisibility.OnRowHover)
            {
                columnClasses.AddClass("ActionVisibleOnRowHover");
            }

            return columnClasses;
        }

        #endregion
    }
}
