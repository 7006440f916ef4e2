/*
 * Base for generated web objects that carry actions: it adds the variables needed by those
 * actions, the form section and the activity log, and turns the component's actions into code
 * text. Each public code method builds into a fresh StringBuilder with the "all" selector and
 * returns an empty string when the component has no Actions. DefineVariables runs the base
 * definitions first and then adds its own to the same dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using System.Text;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
    public abstract class WebObjectWithActions: WebObject
    {
        /// <summary>
        /// The same component that is passed to the base constructor, kept so this class can read
        /// its Actions and FormSection.
        /// </summary>
        private readonly IK2BESComponent _iK2BESComponent;

        protected WebObjectWithActions(KBModel model, IK2BESComponent iK2BESComponent, VariablesDefinitionElement variablesDefinition, EventsElement events, RulesElement rules)
                                      :base(model, iK2BESComponent, variablesDefinition, events, rules)
        {
            this._iK2BESComponent = iK2BESComponent;
        }

        protected override void DefineVariables(IDictionary<string, string> varDefinitions)
        {
            base.DefineVariables(varDefinitions);

            if (_iK2BESComponent.Actions != null)
            {
                _iK2BESComponent.Actions.DefineVariablesStandaloneActions("all", varDefinitions);
                _iK2BESComponent.Actions.DefineVariablesActionGroups("all", varDefinitions);
                // The window variable definition depends on the instance setting for generating
                // reports in a pop-up.
                _iK2BESComponent.Actions.DefineWindowsVariable(varDefinitions, _IGarroTixInstanceElement.Instance.Settings.StandardActions.Report.GenerateInPopUp);
            }

            if (_iK2BESComponent.FormSection != null)
            {
                _iK2BESComponent.FormSection.DefineVaribles(varDefinitions);
            }

            // Actions may be null here; the activity log variables then depend only on the
            // object's own setting.
            DefineActivityLogVariables(varDefinitions, this.ActivityLogValue, _iK2BESComponent.Actions?.Actions);
        }

        /// <summary>
        /// Adds the activity log variables, each typed as an SDT, when the object has activity
        /// logging set to Yes or any of its actions does; otherwise varDefinitions is left
        /// unchanged.
        /// </summary>
        private static void DefineActivityLogVariables(IDictionary<string, string> varDefinitions, ActivityLogValue activityLogValue, IEnumerable<ActionElement> actions)
        {
            if (activityLogValue == ActivityLogValue.Yes || (actions != null && actions.Any(x=>x.ActivityLogValue == ActivityLogValue.Yes)))
            {
                foreach (VariableDefinition var in ActivityLog.Variables())
                    varDefinitions.AddVariable(var.NameNoAmp, Artech.Genexus.Common.Helpers.Variables.Sdt(var.NameNoAmp, var.Datatype));
            }
        }

        /// <summary>
        /// Loads standalone actions code.
        /// </summary>
        public string LoadCodeStandaloneActions()
        {
            if (_iK2BESComponent.Actions != null)
            {
                StringBuilder sb = new StringBuilder();
                _iK2BESComponent.Actions.LoadCodeStandaloneActions(sb, "all");
                return sb.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Loads Action Groups actions code.
        /// </summary>
        public string LoadCodeActionGroups()
        {
            if (_iK2BESComponent.Actions != null)
            {
                StringBuilder sb = new StringBuilder();
                _iK2BESComponent.Actions.LoadCodeActionGroups(sb, "all");
                return sb.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Adds nothing here; InitializeActionCode calls it with the builder already holding the
        /// action set-up, so overrides append after that set-up.
        /// </summary>
        protected virtual void InitializeDeprecatedGridActionsConfirmCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Initializes actions code.
        /// </summary>
        public string InitializeActionCode()
        {
            if (_iK2BESComponent.Actions != null)
            {
                StringBuilder sb = new StringBuilder();
                _iK2BESComponent.Actions.InitializeActions(sb);
                InitializeDeprecatedGridActionsConfirmCode(sb);
                // Indentation runs over the whole text, including any lines added by an override.
                return EventCodeIndenter.IndentEventCode(sb.ToString());

            }
            return string.Empty;
        }

        /// <summary>
        /// Indicates whether the Confirm Control should be generated.
        /// </summary>
        public bool ShouldGenerateConfirmControl()
        {
            // Returns false whenever there are no actions, without asking about confirm actions.
            return (_iK2BESComponent.Actions != null && _iK2BESComponent.Actions.HasConfirmAction());
        }

        /// <summary>
        /// Generates the event code for the standalone actions.
        /// </summary>
        public string standaloneActionEvents()
        {
            if (_iK2BESComponent.Actions != null)
            {
                StringBuilder sb = new StringBuilder();
                // The builder is passed by reference, so the callee may replace it; the result is
                // read from sb after the call returns.
                _iK2BESComponent.Actions.StandaloneActionEvents(ref sb, "all");
                return EventCodeIndenter.IndentEventCode(sb.ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// Generates the event code to be assigned to the Action Group actions
        /// </summary>
        public string ActionGroupEvents()
        {
            if (_iK2BESComponent.Actions != null)
            {
                StringBuilder sb = new StringBuilder();
                _iK2BESComponent.Actions.ActionGroupEvents(ref sb, "all");
                return EventCodeIndenter.IndentEventCode(sb.ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// Replaces the base behaviour without calling it and lets the shared helper fill the
        /// conditions.
        /// </summary>
        protected override void DefineParametersConditions(IBaseCollection<string> conditions)
        {
            ParametersHelper.defineParametersCondition(conditions);
        }
    }
}
