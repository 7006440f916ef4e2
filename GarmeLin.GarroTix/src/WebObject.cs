/*
 * Base for web objects that turn their data items and line separators into variable definitions
 * and event source text, written into StringBuilders. Derived classes supply the separators, the
 * control-info items, the pill items and the theme settings. This class uses those lists to emit
 * code. ShouldGenerateModalWindow decides whether the modal window exists, and that one answer
 * controls its variables, its close code and its ModalConfirmed, ModalCancelled and OnClose
 * events. Separator code and initialization code are emitted only when the instance is generating
 * responsive output.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GlobalEventsHelper = Artech.Architecture.Common.Objects.GlobalEventsHelper;
using LanviRaControlType_Enum = Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum;

namespace GarmeLin.GarroTix
{
    public abstract class WebObject : BaseAllObject
    {
        public const string ContextHelpControlsListPartKey = "ControlsList";

        /// <summary>
        /// The helper is cast to IGarroTixInstanceElement before reaching the base constructor, so
        /// any argument that does not implement that interface fails with InvalidCastException.
        /// </summary>
        protected WebObject(KBModel model, IGetParmArgHelper iGetParmArgHelper, VariablesDefinitionElement variablesDefinition, EventsElement events, RulesElement rules)
            : base(model, (IGarroTixInstanceElement)iGetParmArgHelper, variablesDefinition, events, rules) { }

        public abstract ISettingsThemeElement SettingsThemeElement { get; }
        public abstract IEnumerable<CommonLineSeparator> GetLineSeparators();
        public abstract IEnumerable<IDataItemWithControlInfo> GetDataItemWithControlInfo();
        public abstract IEnumerable<IDataItemWithPills> GetDataItemWithPills();

        public virtual void FormHiddenBottomItems(StringBuilder sb) { }

        protected override void DefineVariables(IDictionary<string, string> varDefinitions)
        {
            base.DefineVariables(varDefinitions);

            // Modal window variables are added only when a modal window will be generated,
            // matching the events emitted in AppendIDataItemInFormEvents.
            if (ShouldGenerateModalWindow())
            {
                m_variableDefinitions.AddIfNotExists(Jalnora.SELDAZO.Common.Helpers.ModalWindowHelper.GetVariableDefinitions(_model));
            }

            // Only ComboColored, ComboWithSearch, Error and Mapview items get extended value
            // variables. Each item can yield several definitions, which SelectMany flattens into
            // one sequence. AddIfNotExists keeps a name already defined, by the base or by an
            // earlier item, from being added twice.
            m_variableDefinitions.AddIfNotExists(
                GetDataItemWithControlInfo()
                        .Where(di => di.ControlType == LanviRaControlType_Enum.ComboColored || di.ControlType == LanviRaControlType_Enum.ComboWithSearch ||
                                    di.ControlType == LanviRaControlType_Enum.Error || di.ControlType == LanviRaControlType_Enum.Mapview)
                        .SelectMany(i => LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(_model, i.GetControlInfo(),
                                                                                                                     i.GetK2BDynamicComboValueVariableName(), i.GetK2BDynamicComboValuesVariableName(), i.GetK2BDynamicComboCategoryValueVariableName(), i.GetK2BDynamicComboSourceDataProviderItemVariableName(),
                                                                                                                     i.GetDomainElementVariableName(), i.GetDataSourceFrom(), i.GetControlInfoItemCategory(), i.GetEnumeratedBasedOnDomain(), i.GetValuesDataProvider(),
                                                                                                                     i.GetMatchCountVariableName(), i.GetIteratorVariableName()))
            );
        }

        public void AppendInitializationCode(StringBuilder sb)
        {
            // For non-responsive generation nothing is appended, including the modal close code.
            if (this.IGarroTixInstanceElement.Instance.IsGeneratingResponsive)
            {
                foreach (CommonLineSeparator lineSeparator in GetLineSeparators())
                {
                    lineSeparator.AppendStartEventInitializationCode(sb);
                }

                if (ShouldGenerateModalWindow())
                {
                    Jalnora.SELDAZO.Common.Helpers.ModalWindowHelper.AppendCloseModalCode(sb, "K2BT_ModalWindow", "K2BT_ModalWindowComponent");
                }
            }
        }

        public void AppendLineSeparatorEvents(StringBuilder sb)
        {
            if (this.IGarroTixInstanceElement.Instance.IsGeneratingResponsive)
            {
                foreach (CommonLineSeparator lineSeparator in GetLineSeparators())
                {
                    lineSeparator.AppendLineSeparatorToggleEvent(sb);
                }
            }
        }

        /// <summary>
        /// Builds a fresh builder through the virtual AppendMethodsDefinition, so overrides in
        /// derived classes are part of the returned text.
        /// </summary>
        public string GenerateEvents()
        {
            StringBuilder sbEvents = new StringBuilder();
            AppendMethodsDefinition(sbEvents);
            return sbEvents.ToString();
        }

        /// <summary>
        /// Line separator toggle events are written before the data item events.
        /// </summary>
        public virtual void AppendMethodsDefinition(StringBuilder sb)
        {
            AppendLineSeparatorEvents(sb);
            AppendIDataItemInFormEvents(sb);
        }

        private void AppendIDataItemInFormEvents(StringBuilder sb)
        {
            KBModel model = this.IGarroTixInstanceElement.Instance.Model;

            foreach (IDataItemWithPills dataItem in GetDataItemWithPills())
            {
                DataItemWithPillsHelper.AppendDataItemWithPillsRelatedMethods(dataItem, sb, model);
            }

            // Confirmed and cancelled fragments are gathered apart from sb, because they must sit
            // inside Do Case blocks that are written only after every item's own methods.
            StringBuilder sbModalConfirmedCode = new StringBuilder();
            StringBuilder sbModalCancelledCode = new StringBuilder();

            foreach (IDataItemWithControlInfo dataItem in GetDataItemWithControlInfo())
            {
                dataItem.AppendControlInfoRelatedMethods(sb);
                dataItem.AppendModalConfirmedCode(sbModalConfirmedCode);
                dataItem.AppendModalCancelledCode(sbModalCancelledCode);
            }

            // When no modal window is needed, the gathered confirmed and cancelled fragments are
            // dropped. This check enumerates GetDataItemWithControlInfo again.
            if (ShouldGenerateModalWindow())
            {
                // Each item's confirmed fragment becomes a case inside this one Do Case block,
                // which is dispatched on the values passed in ModalEventProgramName and
                // ModalEventReturnValues.
                sb.AppendLine($"Event {GlobalEventsHelper.GetGlobalEventsQualifiedName(model)}.K2BT_ModalConfirmed(&ModalEventProgramName, &ModalEventReturnValues)");
                sb.AppendLine($"Do Case");
                sb.Append(sbModalConfirmedCode);
                sb.AppendLine($"EndCase");
                sb.AppendLine($"EndEvent");

                sb.AppendLine($"Event {GlobalEventsHelper.GetGlobalEventsQualifiedName(model)}.K2BT_ModalCancelled(&ModalEventProgramName)");
                sb.AppendLine($"Do Case");
                sb.Append(sbModalCancelledCode);
                sb.AppendLine($"EndCase");
                sb.AppendLine($"EndEvent");

                // Closing the window runs the same close code used during initialization, with the
                // same two control names.
                sb.AppendLine($"Event K2BT_ModalWindow.OnClose");
                Jalnora.SELDAZO.Common.Helpers.ModalWindowHelper.AppendCloseModalCode(sb, "K2BT_ModalWindow", "K2BT_ModalWindowComponent");
                sb.AppendLine($"EndEvent");
            }
        }

        /// <summary>
        /// The web form uses the control names K2BT_ModalWindow and K2BT_ModalWindowComponent,
        /// which the events and close code refer to.
        /// </summary>
        public string GenerateModalWindowWebForm()
        {
            StringBuilder sb = new StringBuilder();
            Jalnora.SELDAZO.Common.Helpers.ModalWindowHelper.AppendModalWindowWebForm(sb, _model, "K2BT_ModalWindow", "K2BT_ModalWindowComponent");
            return sb.ToString();
        }

        /// <summary>
        /// Returns true when at least one control-info item offers a create-item option, and false
        /// when the list is empty. Derived classes may override this, and every modal decision in
        /// this class follows the override.
        /// </summary>
        public virtual bool ShouldGenerateModalWindow()
        {
            return GetDataItemWithControlInfo().Any(v => v.IsLanviRaControlWithCreateItemOption());
        }

        /// <summary>
        /// Unlike AppendInitializationCode, this appends the close code unconditionally, without
        /// checking responsive generation or ShouldGenerateModalWindow.
        /// </summary>
        public void AppendModalWindowInitialization(StringBuilder sb)
        {
            Jalnora.SELDAZO.Common.Helpers.ModalWindowHelper.AppendCloseModalCode(sb, "K2BT_ModalWindow", "K2BT_ModalWindowComponent");
        }
    }
}
