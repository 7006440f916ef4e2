/*
 * Builds the text for a generated web panel's variable definitions, conditions and start-event
 * code from a model, an instance element, and optional variables, events and rules elements.
 * Subclasses supply the activity log settings, the parameter and argument helpers and the
 * generated name, and override the empty hooks to add their own variables, conditions or code. All
 * variable sources write into one shared dictionary, whose values are joined by newlines into the
 * final text. The start-event code adds an object-access log call built from the abstract log
 * members.
 */
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
	public abstract class BaseAllObject
	{
		protected readonly KBModel _model;
		protected IGarroTixInstanceElement _IGarroTixInstanceElement;
		protected VariablesDefinitionElement _variablesDefinition;
		protected EventsElement _events;
		protected RulesElement _rules;
		/// <summary>
		/// This set is recreated on every read of DefineWebPanelVariables, so an override of
		/// DefineVariables that adds temporary variables writes into a fresh set each time.
		/// </summary>
		protected Jalnora.SELDAZO.Common.Helpers.TemporaryVariableDefinitionSet m_variableDefinitions;

		public abstract ActivityLogValue ActivityLogValue { get; }
		public abstract ActivityLogDefaultItems ActivityLogDefaultItems { get; }
		public abstract ActivityLogItemsCollection ActivityLogItemsCollection { get; }
		public abstract string GeneratedObjectName { get; }
		public abstract GarmeLin.SELDAZO.Common.Helpers.Arg_Par.BaseParameters ParametersHelper { get; }
		public abstract Jalnora.SELDAZO.Common.BaseArguments ArgumentsHelper { get; }

		protected BaseAllObject(KBModel model, IGarroTixInstanceElement iGarroTixInstanceElement,
			VariablesDefinitionElement variablesDefinition, EventsElement events,
			RulesElement rules)
		{
			_model = model;
			_IGarroTixInstanceElement = iGarroTixInstanceElement;
			_variablesDefinition = variablesDefinition;
			_events = events;
			_rules = rules;
		}

		public IGarroTixInstanceElement IGarroTixInstanceElement
		{
			get { return _IGarroTixInstanceElement; }
		}

		/// <summary>
		/// This hook runs after the context, the variables element and the parameters have added
		/// their definitions, and before the temporary set is flushed; by default it adds nothing.
		/// </summary>
		protected virtual void DefineVariables(IDictionary<string, string> varDefinitions)
		{
		}

		public string DefineWebPanelVariables
		{
			get
			{
				m_variableDefinitions = new Jalnora.SELDAZO.Common.Helpers.TemporaryVariableDefinitionSet();
				IDictionary<string, string> varDefinitions = new Dictionary<string, string>();
				_IGarroTixInstanceElement.Instance.Settings.Context.DefineVariables(varDefinitions);
				// A null variables element is skipped, but the context and the parameter helper
				// are always asked, so the instance, its settings and ParametersHelper must not be
				// null.
				if (_variablesDefinition != null)
				{
					_variablesDefinition.DefineVariables(varDefinitions);
				}
				ParametersHelper.DefineVariables(varDefinitions, _model);
				// The HttpRequest variable is added only when activity logging is FULL.
				if ((ActivityLogValue == ActivityLogValue.FULL)) {
					m_variableDefinitions.AddIfNotExists(StandardVariables.HttpRequest);
				}
				DefineVariables(varDefinitions);
				m_variableDefinitions.FlushToKWMDefinitionDictionary(varDefinitions);
				// No sorting is done here: the text is the dictionary's values in enumeration
				// order, one per line.
				IBaseCollection<string> ordered = new BaseCollection<string>(varDefinitions.Values);
				return string.Join(System.Environment.NewLine, ordered.ToArray());
			}
		}

		protected virtual void DefineParametersConditions(IBaseCollection<string> conditions)
		{
		}

		public virtual bool GenerateConditionsInConditionsPart()
		{
			return true;
		}

		public virtual string DefineConditions
		{
			get
			{
				IBaseCollection<string> conditions = new BaseCollection<string>();
				// The default hook adds nothing, so this returns an empty string unless a subclass
				// overrides it.
				DefineParametersConditions(conditions);
				return string.Join(System.Environment.NewLine, conditions.ToArray());
			}
		}

		public virtual string FormCaption
		{
			get
			{
				return string.Empty;
			}
		}

		public virtual string RefreshCodeFormSectionVariables()
		{
			return string.Empty;
		}

		public virtual string ActivityLogClass {
      get {
        return "ObjectAccess";
      }
    }

		public virtual string ItemsStartCode()
		{
			return string.Empty;
		}

		public virtual void StartEventEndCode(StringBuilder sb)
		{
			// The log class is "ObjectAccess" unless overridden, and the log call writes into the
			// caller's builder.
			ActivityLog.LogObjectAccess(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItemsCollection, ParametersHelper.GetObjectParameters(), sb);
		}

		public virtual string ItemsRefreshCode()
		{
			return string.Empty;
		}
	}
}
