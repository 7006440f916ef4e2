/*
 * Builds variable definitions and event-code strings for a generated web form object from an
 * injected component's actions and form section. DefineSpecificVariableFirstChilds runs the base
 * step first. It then adds action, window, form-section and activity-log variables, and finally
 * calls the DefineSpecificVariableSecondsChilds hook. Each public string builder returns an empty
 * string when the component has no Actions; otherwise it fills a StringBuilder through the actions
 * object with the scope "all". InitializeActionCode, standaloneActionEvents and comboActionEvents
 * also pass their text through EventCodeIndenter.IndentEventCode.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
    public abstract class BaseObject : BaseWebFormObject
    {
        /// <summary>
        /// Held for the Actions and FormSection lookups below; Actions may be null, so every use
        /// checks it first.
        /// </summary>
        private readonly IK2BESComponent _iK2BESComponent;
        protected BaseObject(KBModel model, IK2BESComponent iK2BESComponent, VariablesDefinitionElement variablesDefinition, EventsElement events, RulesElement rules)
            : base(model, iK2BESComponent, variablesDefinition, events, rules)
        {
            _iK2BESComponent = iK2BESComponent;
        }

        /// <summary>
        /// Empty hook that runs after every other variable definition, so an override finds them
        /// already in varDefinitions.
        /// </summary>
        protected virtual void DefineSpecificVariableSecondsChilds(IDictionary<string, string> varDefinitions)
        {
        }
        protected override void DefineSpecificVariableFirstChilds(IDictionary<string, string> varDefinitions)
        {
            // Base definitions come first so that action and form variables are added on top of
            // them.
            base.DefineSpecificVariableFirstChilds(varDefinitions);
            if (_iK2BESComponent.Actions != null)
            {
                _iK2BESComponent.Actions.DefineVariablesStandaloneActions("all", varDefinitions);
                _iK2BESComponent.Actions.DefineVariablesComboActions("all", varDefinitions);
                // The window variable setup takes the report-in-popup flag from the instance
                // settings.
                _iK2BESComponent.Actions.DefineWindowsVariable(varDefinitions, _IGarroTixInstanceElement.Instance.Settings.StandardActions.Report.GenerateInPopUp);
            }

            if (_iK2BESComponent.FormSection != null)
            {
                _iK2BESComponent.FormSection.DefineVaribles(varDefinitions);
            }

            // Runs even without Actions; the null-conditional then passes null, so only the
            // object's own ActivityLogValue decides.
            DefineActivityLogVariables(varDefinitions, ActivityLogValue, _iK2BESComponent.Actions?.Actions);
            DefineSpecificVariableSecondsChilds(varDefinitions);
        }

        private static void DefineActivityLogVariables(IDictionary<string, string> varDefinitions, ActivityLogValue activityLogValue, IEnumerable<ActionElement> actions)
        {
            // Detailed logging on the object or on any single action is enough; for example, a
            // non-Detailed object with one Detailed action still gets the variables.
            if (activityLogValue == ActivityLogValue.Detailed || (actions != null && actions.Any(x => x.ActivityLogValue == ActivityLogValue.Detailed)))
            {
                foreach (var activityLogVariable in ActivityLog.Variables())
                {
                    // Each activity log variable is added as an SDT-typed variable under its
                    // NameNoAmp name.
                    Helper.AddVariable(varDefinitions, activityLogVariable.NameNoAmp, Artech.Genexus.Common.Helpers.Variables.Sdt(activityLogVariable.NameNoAmp, activityLogVariable.Datatype));
                }
            }
        }

        public string LoadCodeStandaloneActions()
        {
            if (_iK2BESComponent.Actions != null)
            {
                var sb = new StringBuilder();
                _iK2BESComponent.Actions.LoadCodeStandaloneActions(sb, "all");
                return sb.ToString();
            }
            return string.Empty;
        }

        public string LoadCodeComboActions()
        {
            if (_iK2BESComponent.Actions != null)
            {
                var sb = new StringBuilder();
                _iK2BESComponent.Actions.LoadCodeComboActions(sb, "all");
                return sb.ToString();
            }

            return string.Empty;
        }
        
        /// <summary>
        /// Empty by default; it is called after InitializeActions, so overrides append to the same
        /// builder before indenting.
        /// </summary>
        protected virtual void InitializeDeprecatedGridActionsConfirmCode(StringBuilder sb) { }


        public string InitializeActionCode()
        {
            if (_iK2BESComponent.Actions != null)
            {
                var sb = new StringBuilder();
                _iK2BESComponent.Actions.InitializeActions(sb);
                InitializeDeprecatedGridActionsConfirmCode(sb);
                return (string)EventCodeIndenter.IndentEventCode(sb.ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// True only when Actions exists and reports a confirm action.
        /// </summary>
        public bool ShouldGenerateConfirmControl()
        {
            return _iK2BESComponent.Actions != null && _iK2BESComponent.Actions.HasConfirmAction();
        }

        public string standaloneActionEvents()
        {
            if (_iK2BESComponent.Actions != null)
            {
                var sb = new StringBuilder();
                ((CommonActions)_iK2BESComponent.Actions).StandaloneActionEvents(ref sb, "all");
                return (string)EventCodeIndenter.IndentEventCode(sb.ToString());
            }
            return string.Empty;
        }
        public string comboActionEvents()
        {
            if (_iK2BESComponent.Actions != null)
            {
                var sb = new StringBuilder();
                ((CommonActions)_iK2BESComponent.Actions).ComboActionEvents(ref sb, "all");
                return (string)EventCodeIndenter.IndentEventCode(sb.ToString());
            }
            return string.Empty;
        }
        protected override void DefineParametersConditions(Artech.Common.Collections.IBaseCollection<string> conditions)
        {
            // Parameter conditions come entirely from ParametersHelper; the base implementation is
            // not called.
            ParametersHelper.defineParametersCondition(conditions);
        }
    }
}
