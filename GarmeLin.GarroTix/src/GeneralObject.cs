/*
 * Generates the code, variables and layout of a GeneXus object from an ITabularElement, and
 * forwards naming, logging, parameter and theme data to that element. Event code is built as text
 * in StringBuilders, in a fixed order: action security and initialization, then the items
 * (attributes section, variables, form section), then the pop-over code. What the object shows in
 * Display mode and in the edit modes is resolved to "Attributes", "WebComponent" or "Transaction".
 * That result decides whether the attributes table, the transaction component or both are
 * generated, and which one the refresh event makes visible for the current &Mode.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Report;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Helpers;
using GarmeLin.GarroTix.Helpers.ObjectLayoutHelper;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

namespace GarmeLin.GarroTix
{
	public class GeneralObject : WebObjectWithActions, IPopOverGenerator, IReplaceObjectLayoutObject
	{
		private readonly ITabularElement _tabularElement;
		public ITabularElement TabularElement { get { return _tabularElement; } }

		/// <summary>
		/// The element's variables, events and rules are passed to the base, and the element is
		/// kept as the single source for every override below.
		/// </summary>
		public GeneralObject(KBModel model, ITabularElement iTabularElement) : base(model, iTabularElement, iTabularElement.Variables, iTabularElement.Events, iTabularElement.Rules)
		{
			_tabularElement = iTabularElement;
		}

		#region INamingObject
		public override string GeneratedObjectName
		{
			get { return TabularElement.Name; }
		}
		#endregion

		#region ILogableElement
		public override LanviRa.Utils.ActivityLogValue ActivityLogValue
		{
			get { return TabularElement.ActivityLogValue; }
		}
		public override LanviRa.Utils.ActivityLogDefaultItems ActivityLogDefaultItems
		{
			get { return TabularElement.ActivityLogDefaultItems; }
		}
		public override LanviRa.Utils.ActivityLogItemsCollection ActivityLogItemsCollection
		{
			get { return TabularElement.ActivityLogItemsCollection; }
		}
		public override string ActivityLogClass
		{
			get { return TabularElement.ActivityLogClass; }
		}
		#endregion

		#region Code & Events Generation
		protected override void DefineVariables(IDictionary<string, string> varDefinitions)
		{
			base.DefineVariables(varDefinitions);

			// Layout variables are defined last, so the responsive or classic layout helper can
			// see everything defined before it; the same responsive flag picks the helper as in
			// ObjectLayoutHelper and AbstractWebFormLayoutHelper.
			TabularElement.Attributes?.DefineVariables(varDefinitions);

			// TrnContext is defined in every case; the activity-list SDTs are defined only when
			// some action security is generated, which matches the code emitted in EventStartCode
			// and EventRefreshCode.
			Helper.AddVariable(varDefinitions, "TrnContext", Variables.Sdt("TrnContext", "K2BTrnContext"));

            if (TabularElement.GenerateAnyNoStandardActionsSecurity || TabularElement.GenerateStandardActionsSecurity)
            {
                Helper.AddVariable(varDefinitions, "ActivityList", Variables.Sdt("ActivityList", "K2BActivityList"));
                Helper.AddVariable(varDefinitions, "ActivityListItem", Variables.Sdt("ActivityListItem", "K2BActivityList.K2BActivityListItem"));
            }

            // Contextual help only exists in the non-responsive layout and needs a form section
            // that reports help.
            if (ShouldGenerateContextualHelpUserControl())
            {
                Helper.AddVariable(varDefinitions, ContextHelpControlsListPartKey, Variables.Sdt(ContextHelpControlsListPartKey, "K2BControlsList"));
                Helper.AddVariable(varDefinitions, "ControlsListItem", Variables.Sdt("ControlsListItem", "K2BControlsList.ControlsListItem"));
            }

            TabularElement.Actions?.DefineConfirmVariables(varDefinitions, false);
			PopOverHelper.DefineAllVariablesForPopOver(varDefinitions, this);

            if (TabularElement.Instance.IsGeneratingResponsive)
                ResponsiveGeneralObjectLayoutHelper.GetInstance().DefineLayoutVariables(varDefinitions, TabularElement.Instance, this);
            else
                GeneralObjectLayoutHelper.GetInstance().DefineLayoutVariables(varDefinitions, TabularElement.Instance, this);
        }

		public override string ItemsStartCode()
		{
			StringBuilder sb = new StringBuilder();

            // The attributes section is emitted only when the effective content of at least one
            // mode is "Attributes"; the base start code is appended after all item code.
            if (ShouldGenerateAttributesSection())
            {
                TabularElement.Attributes.ItemsStartCode(sb);
            }

            TabularElement.Variables?.ItemsStartCode(sb);
            TabularElement.FormSection?.ItemsStartCode(sb);

			sb.Append(base.ItemsStartCode());

			return sb.ToString();
		}

		public override string ItemsRefreshCode()
		{
			StringBuilder sb = new StringBuilder();

			ItemsRefreshCode(sb);

			return sb.ToString();
		}

		/// <summary>
		/// Appends into the caller's builder so EventRefreshCode can add item refresh code after
		/// its action code; the string overload only wraps this.
		/// </summary>
		public void ItemsRefreshCode(StringBuilder sb)
		{
            if (ShouldGenerateAttributesSection())
            {
                TabularElement.Attributes.ItemsRefreshCode(sb);
            }

            TabularElement.Variables?.ItemsRefreshCode(sb);
            TabularElement.FormSection?.ItemsRefreshCode(sb);
		}

		/// <summary>
		/// Called from EventLoadCode; pop-over plain code comes after all item load code.
		/// </summary>
		public void ItemsLoadCode(StringBuilder sb)
		{
            if (ShouldGenerateAttributesSection())
            {
                TabularElement.Attributes.ItemsLoadCode(sb);
            }

            TabularElement.Variables?.ItemsLoadCode(sb);
            TabularElement.FormSection?.ItemsLoadCode(sb);

			PopOverHelper.AppendPopOverPlainCode(sb, this, false);
		}

		public string GetFullTransactionQualifiedName()
		{
			return TabularElement.RelatedTransaction.QualifiedName.ToString();
		}



		/// <summary>
		/// Emits the Start event in this order: confirm dialog, authorized activity list, action
		/// initialization, item start code, base initialization code and the closing code.
		/// </summary>
		public string EventStartCode()
		{
			var sb = new StringBuilder();

			if (TabularElement.Actions != null)
			{
				TabularElement.Actions.InitializeConfirmDialog(sb, false);
                if (TabularElement.GenerateStandardActionsSecurity || TabularElement.GenerateAnyNoStandardActionsSecurity)
                {
                    // The auto number is reset before the activity list is built, and
                    // EventRefreshCode does the same, so both builds start from the reset counter.
                    TabularElement.Instance.ResetAutoNumber();
                    var aux = TabularElement.Actions.LoadActivityListSDTStartEvent(TabularElement.Instance.Model);
                    // The activity list is only created and checked through
                    // K2BIsAuthorizedActivityList when the actions produced some load code.
                    if (!string.IsNullOrEmpty(aux))
                    {
                        sb.AppendLine("&ActivityList = new K2BActivityList()");
                        sb.AppendLine(aux);
                        sb.AppendLine("K2BIsAuthorizedActivityList.Call(&ActivityList)");
                    }
                }


				TabularElement.Actions.InitializationCodeActions(sb, TabularElement.Instance.Model);
				TabularElement.Actions.InitializationCodeStandaloneActions(sb, "all");
			}

			sb.AppendLine(ItemsStartCode());
			AppendInitializationCode(sb);
			StartEventEndCode(sb);

			return sb.ToString();
		}

		/// <summary>
		/// Pop-over events are generated even when the element has no actions.
		/// </summary>
		public string EventActions()
		{
			var sb = new StringBuilder();

			var actions = TabularElement.Actions;

			if (actions != null)
			{
				actions.StandaloneActionEvents(ref sb, "all");
				actions.ActionGroupEvents(ref sb, "all");
				// Region visibility subroutines are only written for regions in use;
				// EventRefreshCode and EventLoadCode emit the calls to them.
				actions.AppendUpdateRegionVisibilitySubroutinesForUsedRegions(sb);

			}

			PopOverHelper.GenerateAllPopOverEvents(sb, this);

			return sb.ToString();
		}

		/// <summary>
		/// Builds the Refresh event: action security and group clearing, action loading or
		/// conditional hiding, item refresh code, and finally the code that shows the attributes
		/// table or the component for the current mode; the text is indented before it is returned.
		/// </summary>
		public string EventRefreshCode()
		{
			var sb = new StringBuilder();

			if (TabularElement.Actions != null)
			{
                if (TabularElement.GenerateStandardActionsSecurity || TabularElement.GenerateAnyNoStandardActionsSecurity)
                {
                    TabularElement.Instance.ResetAutoNumber();
                    var aux = TabularElement.Actions.LoadActivityListSDTRefreshEvent(TabularElement.Instance.Model);
                    if (!string.IsNullOrEmpty(aux))
                    {
                        sb.AppendLine("&ActivityList = new K2BActivityList()");
                        sb.AppendLine(aux);
                        sb.AppendLine("K2BIsAuthorizedActivityList.Call(&ActivityList)");
                    }
                }

				// Action groups are cleared before the load code below adds their items again.
				TabularElement.Actions.GenerateActionGroupClearCode(sb);


                if (!ShouldGenerateAttributesSection())
                {
                    if (TabularElement.HasConditionalAction())
                    {
                        ///Recuperamos los valores de la tabla para habilitar las acciones que corresponda
					    sb.AppendLine("For Each");
                        // One Where clause is emitted for each primary key attribute, matching
                        // each to the variable of the same name, e.g. "Where CustomerId =
                        // &CustomerId".
                        foreach (TransactionAttribute att in TabularElement.RelatedTransaction.Structure.Root.PrimaryKey)
                        {
                            sb.AppendLine("Where " + att.Name + " = &" + att.Name);
					    }

                    }

                    AppendLoadActionsCode(ref sb);

                    if (TabularElement.HasConditionalAction())
                    {
					    ///Se establece invisible el botón que no evalúa a true en las condiciones
					    StringBuilder aux = new StringBuilder();

					    // Goes inside the For Each, so these lines run only when no record
					    // matches; the block is emitted only if at least one action has a
					    // condition, while EndFor closes the loop in every case.
					    aux.AppendLine("When None");
					    bool existCondition = false;
					    foreach (ActionElement act in TabularElement.Actions.Actions)
                        {
						    if (!string.IsNullOrEmpty(act.GetCondition()))
                            {
							    existCondition = true;
							    aux.AppendLine(string.Format("{0}.Visible = False", act.GetName()));
						    }
					    }

					    if (existCondition)
						    sb.AppendLine(aux.ToString());

					    sb.AppendLine("EndFor");
                    }

                    // Region visibility is updated after the actions' visibility has been set.
                    TabularElement.Actions?.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb);
                }
                else
                {
                    // When standardActions are generated from current and there are conditional actions
                    // the condition result will always be calculated from current values (i.e. what's on the screen)
                    // so &mode is what dictates whether to evaluate or hide all actions.
                    if (TabularElement.HasConditionalAction())
                    {
                        StringBuilder aux = new StringBuilder();

                        // In Insert mode every action that has a condition or generated security
                        // is hidden; in other modes the standalone action load code runs.
                        aux.AppendLine("If &Mode = K2BTrnMode.Insert");
                        bool existCondition = false;
                        foreach (ActionElement act in TabularElement.Actions.GetActions().OfType<ActionElement>())
                        {
                            if (!string.IsNullOrEmpty(act.Condition) || act.GetGenerateSecurity())
                            {
                                existCondition = true;
                                aux.AppendLine(string.Format("{0}.Visible = False", act.Name));
                            }
                        }

                        if (existCondition)
                            aux.AppendLine("Else");

                        TabularElement.Actions.LoadCodeStandaloneActions(aux, "all");

                        aux.AppendLine("EndIf");

                        // The If block, load code included, is appended only when some action has
                        // a condition or security.
                        if (existCondition)
                            sb.AppendLine(aux.ToString());

                        TabularElement.Actions?.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb);
                    }
                }
            }

            ItemsRefreshCode(sb);

            // Different contents per mode need a runtime branch. Example: display "Attributes" and
            // edit "Transaction" emits, under "If &Mode = K2BTrnMode.Display",
            // TransactionComponent hidden and TableAttributes shown, and under Else,
            // TableAttributes hidden, TransactionComponent shown and created from the transaction.
            if (GetEffectiveContentForDisplay() != GetEffectiveContentForEdit())
            {
                sb.AppendLine("If &Mode = K2BTrnMode.Display");
                if (GetEffectiveContentForDisplay() == "Attributes")
                {
                    AppendShowAttributesCode(sb);
                }
                else
                {
                    AppendShowComponentCode(sb, GetEffectiveContentForDisplay());
                }

                sb.AppendLine("Else");
                if (GetEffectiveContentForEdit() == "Attributes")
                {
                    AppendShowAttributesCode(sb);
                }
                else
                {
                    AppendShowComponentCode(sb, GetEffectiveContentForEdit());
                }
                sb.AppendLine("EndIf");
            }
            else if (GetEffectiveContentForEdit() != "Attributes")
            {
                AppendShowComponentCode(sb, GetEffectiveContentForEdit());
            }

			return EventCodeIndenter.IndentEventCode(sb.ToString());
		}

        /// <summary>
        /// TableAttributes is only hidden when that table is generated at all.
        /// </summary>
        private void AppendShowComponentCode(StringBuilder sb, string contentForMode)
        {
            if (ShouldGenerateAttributesSection())
            {
                sb.AppendLine("TableAttributes.Visible = False");
            }

			sb.AppendLine("TransactionComponent.Visible = True");

            AppendWebComponentLoadCode(sb, contentForMode);
        }

        private void AppendShowAttributesCode(StringBuilder sb)
        {
            if (ShouldGenerateWebComponent())
            {
                sb.AppendLine("TransactionComponent.Visible = False");
            }

            sb.AppendLine("TableAttributes.Visible = True");
        }

        /// <summary>
        /// The component is created with the related transaction's arguments, whether the created
        /// object is the transaction or the configured web component.
        /// </summary>
        private void AppendWebComponentLoadCode(StringBuilder sb, string contentForMode)
        {
            var trn = TabularElement.RelatedTransaction;
            string parmsWCRef;
            if (contentForMode == "Transaction")
            {
                // When the transaction's WEB_COMP property is not "Yes", an explanatory comment is
                // written and "//" is appended without a line break, so the following Create line
                // becomes a comment in the generated code.
                if (trn.GetPropertyValue<string>("WEB_COMP") != "Yes")
                {
                    sb.AppendLine("// The web component is not initalized using transaction \"" + trn.QualifiedName + "\" because the transaction is not a Web Component. Apply GarroTix to that transaction.");
                    sb.Append("//");
                }

                parmsWCRef = new TransactionArguments(trn).GenerateArguments(true);

                sb.AppendLine("TransactionComponent.Object = " + TabularElement.RelatedTransaction.QualifiedName.ToString() + ".Create(" + parmsWCRef + ")");
            }
            else
            {
                parmsWCRef = new TransactionArguments(trn).GenerateArguments(true);

                sb.AppendLine("TransactionComponent.Object = " + TabularElement.ContentWebComponent.QualifiedName + ".Create(" + parmsWCRef + ")");
            }
        }

        /// <summary>
        /// Load code is only produced when an attributes section exists; otherwise the event body
        /// is the empty string.
        /// </summary>
        public string EventLoadCode()
        {
            // Attribute stuff
            if (ShouldGenerateAttributesSection())
            {
			    var sb = new StringBuilder();

                ItemsLoadCode(sb);

                TabularElement.Attributes?.LinkExpressions(sb);

                AppendLoadActionsCode(ref sb);

                TabularElement.Actions?.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb);

			    return sb.ToString();
            }

            return string.Empty;
		}

        /// <summary>
        /// Shared by the Load event and the non-attributes branch of the Refresh event; it does
        /// nothing when the element has no actions.
        /// </summary>
        private void AppendLoadActionsCode(ref StringBuilder sb)
        {
            if (TabularElement.Actions != null)
            {
                TabularElement.Actions.LoadCodeStandaloneActions(sb, "all");
                TabularElement.Actions.GenerateActionGroupAddCode(sb);
            }
        }

		public override void AppendMethodsDefinition(StringBuilder sb)
		{
			base.AppendMethodsDefinition(sb);
			// Confirm OK/Cancel events and their helper subroutines are only added when some
			// action asks for confirmation.
			if (TabularElement.Actions != null && TabularElement.Actions.HasConfirmAction())
			{
				TabularElement.Actions.ConfirmOkCancelEvents(sb, false);
				sb.AppendLine();
				sb.Append(TabularElement.Actions.AuxiliarSubroutines(TabularElement.Instance.Model, false));
			}
		}

		public string CallEntityManager(string mode)
		{
			string entityQualifiedName = ModuleHelper.GetQualifiedName(TabularElement.Instance.ParentObject, TabularElement.EntityManagerElement.ObjectName);

			// Hack:
			// Specify the current transaction mode (Insert, Update, etc) in the call parameters
			// as opposed to the current object (which may be "Upd" if it is e.g. a PopUp).
			// El atributo &Tab.Code depende de cada Transacción guardado en el elemento correspondiente.
			string callParms = TabularElement.EntityManagerElement.ArgumentsHelper.GenerateArguments(true)
				.Replace("&Mode,", "K2BTrnMode." + mode + ",")
				.Replace("&Tab.Code", "!\"" + TabularElement.GetCode() + "\"");

			// Example with mode "Update": an argument list containing "&Mode," becomes
			// "K2BTrnMode.Update,"; only occurrences followed by a comma are replaced, and
			// "&Tab.Code" becomes the element's code as a quoted literal.
			return string.Format("{0}.Call({1})", entityQualifiedName, callParms);
		}

		public override BaseParameters ParametersHelper
		{
			get { return TabularElement.ParametersHelper; }
		}

        public override BaseArguments ArgumentsHelper
        {
            get { return TabularElement.ArgumentsHelper; }
        }

        public override ISettingsThemeElement SettingsThemeElement
        {
            get { return TabularElement.Instance.Settings.Theme.General;}
        }

        /// <summary>
        /// Produces "Name = &amp;Name;" for each parameter that is not a variable name and names an
        /// attribute of the model, e.g. parameter CustomerId gives "CustomerId = &amp;CustomerId;";
        /// without an attributes section the result is empty.
        /// </summary>
        public string Conditions()
        {
            if (!ShouldGenerateAttributesSection())
            {
                return string.Empty;
            }

			StringBuilder aux = new StringBuilder();
			IEnumerable<IValue> conditions = this.ParametersHelper.getParametersList(false, string.Empty);
			foreach (IValue item in conditions)
			{
				String param = item.GetValue();
				if (!Variables.IsVariableName(param) && Artech.Genexus.Common.Objects.Attribute.Get(TabularElement.Instance.Model, param) != null)
				{
					aux.AppendLine(string.Format("{0} = &{0};", param));
				}
			}

			return aux.ToString();
		}

		public override void FormHiddenBottomItems(StringBuilder sb)
		{
		}

        #endregion

        public BaseObjectLayoutHelper ObjectLayoutHelper { get { return GeneralObjectLayoutHelper.GetInstance(); } }
        public BaseObjectLayoutHelper AbstractWebFormLayoutHelper { get { return ResponsiveGeneralObjectLayoutHelper.GetInstance(); } }


        /// <summary>
        /// Joins the variables of the top-level attributes section with those of each form-section
        /// attributes section; each missing part contributes an empty sequence, and Union drops
        /// duplicates.
        /// </summary>
        public override IEnumerable<IDataItemWithControlInfo> GetDataItemWithControlInfo()
        {
            return (TabularElement.Attributes?.GetVariables() ?? Enumerable.Empty<CommonVariableInFormSection>()).Union(TabularElement.FormSection?.AttributesSections?.SelectMany(a => a.Attributes?.GetVariables() ?? Enumerable.Empty<CommonVariableInFormSection>()) ?? Enumerable.Empty<CommonVariableInFormSection>());
        }

        public override IEnumerable<IDataItemWithPills> GetDataItemWithPills()
        {
            return (TabularElement.Attributes?.GetVariables() ?? Enumerable.Empty<CommonVariableInFormSection>()).Union(TabularElement.FormSection?.AttributesSections?.SelectMany(a => a.Attributes?.GetVariables() ?? Enumerable.Empty<CommonVariableInFormSection>()) ?? Enumerable.Empty<CommonVariableInFormSection>());
        }

        /// <summary>
        /// Lazily yields the line separators of the top-level attributes section first, then those
        /// of every form-section attributes section.
        /// </summary>
        public override IEnumerable<CommonLineSeparator> GetLineSeparators()
        {
            if (ShouldGenerateAttributesSection())
            {
                foreach (CommonLineSeparator att in TabularElement.Attributes.GetLineSeparators())
                {
                    yield return att;
                }
            }

            if(TabularElement.FormSection != null)
            {
                 foreach (CommonLineSeparator item in TabularElement.FormSection.AttributesSections.SelectMany(att => att.Attributes.GetLineSeparators()))
                 {
                    yield return item;
                 }
            }
        }

        internal bool ShouldGenerateContextualHelpUserControl()
        {
            return !TabularElement.Instance.IsGeneratingResponsive && TabularElement.FormSection != null && TabularElement.FormSection.HasContextualHelp;
        }

        /// <summary>
        /// Falls back to "Transaction" when the configured content is any other value or its
        /// required element is missing, e.g. "WebComponent" with no ContentWebComponent gives
        /// "Transaction".
        /// </summary>
        public string GetEffectiveContentForDisplay()
        {
            if(TabularElement.ContentInDisplayMode == "Attributes" && TabularElement.Attributes != null)
            {
                return "Attributes";
            }
            else if(TabularElement.ContentInDisplayMode == "WebComponent" && TabularElement.ContentWebComponent != null)
            {
                return "WebComponent";
            }

            return "Transaction";
        }

        /// <summary>
        /// Same resolution as GetEffectiveContentForDisplay, applied to the edit modes' setting.
        /// </summary>
        public string GetEffectiveContentForEdit()
        {
            if(TabularElement.ContentInEditModes == "Attributes" && TabularElement.Attributes != null)
            {
                return "Attributes";
            }
            else if(TabularElement.ContentInEditModes == "WebComponent" && TabularElement.ContentWebComponent != null)
            {
                return "WebComponent";
            }

            return "Transaction";
        }

        /// <summary>
        /// True if either mode resolves to "Attributes".
        /// </summary>
        public bool ShouldGenerateAttributesSection()
        {
            return GetEffectiveContentForDisplay() == "Attributes" || GetEffectiveContentForEdit() == "Attributes";
        }

        /// <summary>
        /// True if either mode resolves to something other than "Attributes".
        /// </summary>
        public bool ShouldGenerateWebComponent()
        {
            return GetEffectiveContentForDisplay() != "Attributes" || GetEffectiveContentForEdit() != "Attributes";
        }

		/// <summary>
		/// A tabbed-view entity manager always returns to the caller object; otherwise only Update
		/// and Delete consult their effective edit mode, where "PopUp" maps to "Popup" and any
		/// other value, or any other mode such as Insert, gives "CallerObject".
		/// </summary>
		public string GetReturnModeForAction(string mode)
		{
			var entityManagerElement = TabularElement.EntityManagerElement;

			if (entityManagerElement.ComponentsUIGeneration == "TabbedView")
			{
				return "CallerObject";
			}

			string editMode = null;

			switch (mode)
			{
				case "Update":
					editMode = TabularElement.Modes.GetEffectiveEditModeUpdate();
					break;
				case "Delete":
					editMode = TabularElement.Modes.GetEffectiveEditModeDelete();
					break;
			}

			return editMode == "PopUp" ? "Popup" : "CallerObject";
		}

        #region IPopOverGenerator Members

		/// <summary>
		/// These fixed names are what PopOverHelper uses for the controls and variables it defines
		/// and generates with this object as generator.
		/// </summary>
		public string PopOverUCName
		{
			get { return "PopOver_UC"; }
		}

		public string PopOverWebComponentName
		{
			get { return "PopOver_WC"; }
		}

		public string PopOverSectionName
		{
			get { return "PopOver_Section"; }
		}

		public string PopOverControlsSDT
		{
			get { return "PopOverControls"; }
		}

		public string PopOverControlsSDTITem
		{
			get { return "PopOverControlsItem"; }
		}

		public string PopOverSelectedUrl
		{
			get { return "PopOverSelectedURL"; }
		}

		/// <summary>
		/// This object is a pop-over root with no parent generator.
		/// </summary>
		public bool HasParent { get { return false; } }

        public IEnumerable<IPopOverGenerator> GetPopOverGenerators()
        {
            return null;
        }

        public IEnumerable<IPopOverNode> GetPopOverDirectElements()
        {
            // This tests the effective content, so Attributes is non-null whenever either mode
            // shows attributes.
            if (ShouldGenerateAttributesSection())
            {
                // Attribute pop-overs are yielded before variable pop-overs, and items without a
                // pop-over are skipped.
                foreach (CommonAttribute att in TabularElement.Attributes.GetAttributes())
                {
                    if (att.GetPopOver() != null)
                    {
                        yield return att.GetPopOver();
                    }
                }

                foreach (CommonVariableInFormSection att in TabularElement.Attributes.GetVariables())
                {
                    if (att.GetPopOver() != null)
                    {
                        yield return att.GetPopOver();
                    }
                }
            }
        }

		#endregion (IPopOverGenerator)
	}
}
