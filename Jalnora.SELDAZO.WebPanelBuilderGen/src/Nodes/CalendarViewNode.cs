/*
 * Defines the designer node for a calendar view that sits under a collection view and has calendar
 * nodes as children. Its class attributes declare the events, subroutines, variables and controls
 * it contributes, each named from a template built on the node's InternalName. Configuration lives
 * in the shared Attributes store and is read and written through singleton property definitions,
 * not fields. Each code generator method is bound to a MethodIds key and returns a code string, an
 * empty string or null. Most of the heavy lifting, such as form markup, variables and load-events
 * code, is delegated to CalendarViewHelper.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Calendar;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using System.Collections.Generic;
using System.Linq;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef pairs a MethodIds key with a method kind, visibility and name template. Each
    // VariableDef pairs a type name with a name template, and each ControlDef does the same for a
    // control. The keys must match the constants in ControlIds and MethodIds and the
    // BaseDesignerNodeMethodImplementer attributes below. If one side is renamed and the other is
    // not, the lookup by key no longer pairs them.
    [MethodDef(MethodIds.SwitchToView, MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef(MethodIds.LoadCalendarEventsEvent, MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"{InternalName}.LoadCalendarEvents", true)]
    [MethodDef(MethodIds.LoadCalendarEventsSubroutine, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'{InternalName}_LoadEvents'", true)]
    [MethodDef(MethodIds.OnNewDraft, MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"{InternalName}.OnNewDraft", true)]
    [MethodDef(MethodIds.OnNewDraftSubroutine, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}_OnNewDraft'", true)]
    [MethodDef(MethodIds.OnDraftCancelled, MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"{InternalName}.OnDraftCancelled", true)]
    [MethodDef(MethodIds.OnDraftCancelledSubroutine, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}_OnDraftCancelled'", true)]
    [MethodDef(MethodIds.OnItemClicked, MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"{InternalName}.OnItemClicked", true)]
    [MethodDef(MethodIds.OnItemClickedSubroutine, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}_OnItemClicked'", true)]
    [MethodDef(MethodIds.OnActionClicked, MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"{InternalName}.OnActionClicked", true)]
    [MethodDef(MethodIds.OnActionClickedSubroutine, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}_OnActionClicked'", true)]
    [VariableDef("K2BT_CalendarAction", VariableVisibilityType_Enum.Public, "Action_{InternalName}", true)]
    [VariableDef("K2BT_CalendarDraftItem", VariableVisibilityType_Enum.Public, "DraftItem_{InternalName}", true)]
    [VariableDef("K2BT_CalendarDateFrom", VariableVisibilityType_Enum.Public, "DateFrom_{InternalName}", true)]
    [VariableDef("K2BT_CalendarDateTo", VariableVisibilityType_Enum.Public, "DateTo_{InternalName}", true)]
    [VariableDef("K2BT_CalendarSelectedItem", VariableVisibilityType_Enum.Public, "SelectedItem_{InternalName}", true)]
    [VariableDef("K2BT_CalendarSelectedCalendar", VariableVisibilityType_Enum.Public, "SelectedCalendar_{InternalName}", true)]
    [VariableDef("K2BT_CalendarExecutedAction", VariableVisibilityType_Enum.Public, "ExecutedAction_{InternalName}", true)]
    [VariableDef("K2BT_Calendars", VariableVisibilityType_Enum.Public, "Calendars_{InternalName}", true)]
    [VariableDef("K2BT_Calendar", VariableVisibilityType_Enum.Public, "Calendar_{InternalName}", true)]
    [VariableDef("K2BT_CalendarItem", VariableVisibilityType_Enum.Public, "CalendarItem_{InternalName}", true)]
    [VariableDef("K2BT_SetPeriodAppointmentsParms", VariableVisibilityType_Enum.Public, "SetPeriodAppointmentsParms_{InternalName}", true)]
    [ControlDef(ControlIds.Container, ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "{InternalName}_Container", true)]
    [ControlDef(ControlIds.CalendarUserControl, ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [ChildDefinition(typeof(CalendarNode), true, true)]
    [NodeDefinition("CalendarView", true, "Calendar", CaptionProperties = "InternalName", InternalNameDescription = "Control Name")]
    public class CalendarViewNode : BaseDesignerNode, IGridElementContent, IVariablesDefinitionGenerator, IVariablesGenerator, IMethodsGenerator, ICollectionViewDefaultGenericdFilterAttributesProvider, ICalendarViewNode
    {
        // Adds no setup of its own; the parent node and form part are handed straight to the base
        // node.
        public CalendarViewNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart)
            : base(parentNode, formDesignerPart)
        {
        }

        // Uses the same value as CaptionProperties in NodeDefinition, so the node shows its
        // InternalName as its caption.
        public override string InternalCaption =>
              InternalName;

        // The cast yields null when the parent is not a collection view.
        // GenerateSwitchGridViewCode dereferences the result without a check, so this node is
        // expected to sit directly under a collection view.
        public ICollectionView GetCollectionView() =>
                Parent as ICollectionView;

        // Like GetCollectionView, this relies on the parent; it yields null if the parent does not
        // implement IFilterContext.
        public IFilterContext GetFilterContext() =>
              Parent as IFilterContext;

        // This and the properties below have no backing field. Each reads and writes its value in
        // Attributes through its property definition's singleton, so changes are stored with the
        // node's other settings.
        [NodePropertyDefinition(Definition = typeof(ShowHeaderProperty))]
        public bool ShowHeader
        {
            get => ShowHeaderProperty.Instance.GetValue(Attributes);
            set => ShowHeaderProperty.Instance.SetValue(Attributes, value);
        }

        [NodePropertyDefinition(Definition = typeof(ShowCalendarNavigationProperty))]
        public bool ShowCalendarNavigation
        {
            get => ShowCalendarNavigationProperty.Instance.GetValue(Attributes);
            set => ShowCalendarNavigationProperty.Instance.SetValue(Attributes, value);
        }

        [NodePropertyDefinition(Definition = typeof(ShowPeriodNavigationProperty))]
        public bool ShowPeriodNavigation
        {
            get => ShowPeriodNavigationProperty.Instance.GetValue(Attributes);
            set => ShowPeriodNavigationProperty.Instance.SetValue(Attributes, value);
        }

        [NodePropertyDefinition(Definition = typeof(ShowCalendarSelectionProperty))]
        public bool ShowCalendarSelection
        {
            get => ShowCalendarSelectionProperty.Instance.GetValue(Attributes);
            set => ShowCalendarSelectionProperty.Instance.SetValue(Attributes, value);
        }

        [NodePropertyDefinition(Definition = typeof(ShowViewSelectionProperty))]
        public bool ShowViewSelection
        {
            get => ShowViewSelectionProperty.Instance.GetValue(Attributes);
            set => ShowViewSelectionProperty.Instance.SetValue(Attributes, value);
        }

        // StartHour and EndHour are plain ints with no range check here; any checking belongs to
        // InternalValidateData.
        [NodePropertyDefinition(Definition = typeof(StartHourProperty))]
        public int StartHour
        {
            get => StartHourProperty.Instance.GetValue(Attributes);
            set => StartHourProperty.Instance.SetValue(Attributes, value);
        }

        [NodePropertyDefinition(Definition = typeof(EndHourProperty))]
        public int EndHour
        {
            get => EndHourProperty.Instance.GetValue(Attributes);
            set => EndHourProperty.Instance.SetValue(Attributes, value);
        }

        [NodePropertyDefinition(Definition = typeof(ItemsPerDayInMonthViewProperty))]
        public int ItemsPerDayInMonthView
        {
            get => ItemsPerDayInMonthViewProperty.Instance.GetValue(Attributes);
            set => ItemsPerDayInMonthViewProperty.Instance.SetValue(Attributes, value);
        }

        // Readonly controls the draft generators below. When it is true, the OnNewDraft and
        // OnDraftCancelled events and their subroutines all generate null.
        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.Calendar.ReadonlyProperty))]
        public bool Readonly
        {
            get => Common.PropertyDefinitions.Calendar.ReadonlyProperty.Instance.GetValue(Attributes);
            set => Common.PropertyDefinitions.Calendar.ReadonlyProperty.Instance.SetValue(Attributes, value);
        }

        // Each of the four view flags is stored independently of the others; no combination is
        // enforced at this point.
        [NodePropertyDefinition(Definition = typeof(DayViewEnabledProperty))]
        public bool DayViewEnabled
        {
            get => DayViewEnabledProperty.Instance.GetValue(Attributes);
            set => DayViewEnabledProperty.Instance.SetValue(Attributes, value);
        }

        [NodePropertyDefinition(Definition = typeof(WeekViewEnabledProperty))]
        public bool WeekViewEnabled
        {
            get => WeekViewEnabledProperty.Instance.GetValue(Attributes);
            set => WeekViewEnabledProperty.Instance.SetValue(Attributes, value);
        }

        [NodePropertyDefinition(Definition = typeof(WorkWeekViewEnabledProperty))]
        public bool WorkWeekViewEnabled
        {
            get => WorkWeekViewEnabledProperty.Instance.GetValue(Attributes);
            set => WorkWeekViewEnabledProperty.Instance.SetValue(Attributes, value);
        }

        [NodePropertyDefinition(Definition = typeof(MonthViewEnabledProperty))]
        public bool MonthViewEnabled
        {
            get => MonthViewEnabledProperty.Instance.GetValue(Attributes);
            set => MonthViewEnabledProperty.Instance.SetValue(Attributes, value);
        }

        [NodePropertyDefinition(Definition = typeof(WeekStartDayProperty))]
        public WeekStartDay_Values WeekStartDay
        {
            get => WeekStartDayProperty.Instance.GetValue(Attributes);
            set => WeekStartDayProperty.Instance.SetValue(Attributes, value);
        }

        // The type is fully qualified, as with Readonly, to pick the calendar variant of the
        // option type.
        [NodePropertyDefinition(Definition = typeof(DefaultContentViewProperty))]
        public Common.PropertyDefinitions.Calendar.ContentViewOptions DefaultContentView
        {
            get => DefaultContentViewProperty.Instance.GetValue(Attributes);
            set => DefaultContentViewProperty.Instance.SetValue(Attributes, value);
        }

        // Validation is delegated to CalendarViewValidations over the same Attributes store. It is
        // given a FormDesignerPosition built from this node, so any message it writes to output
        // can point back to this node.
        protected override bool InternalValidateData(Artech.Common.Diagnostics.OutputMessages output) =>
            CalendarViewValidations.Validate(Attributes, new FormDesignerPosition(this), output);
        

        // The Model is passed along so the helper can resolve model-level settings when it builds
        // the form markup.
        public string GetAbstractWebForm() =>
            CalendarViewHelper.GetAbstractWebForm(this, Model);

        // Supplies the variable definitions for this node. The overload below, which takes a
        // VariablesPart, always contributes no form variables.
        public IEnumerable<VariableDefinition> GetVariables() =>
             CalendarViewHelper.GetVariables(this);

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart) =>
            Enumerable.Empty<FormVariable>();

        // Returns null for every method, so no generated method gets a parameter list from this
        // node.
        public string GetMethodParameters(MethodDefAttribute method) => null;

        // Returns false for every method, whatever its key.
        public bool KeepUserParameters(MethodDefAttribute method) => false;

        #region Methods

        [BaseDesignerNodeMethodImplementer(MethodIds.SwitchToView)]
        public string GenerateSwitchGridViewCode()
        {
            // With no alternate content views there is nothing to switch to, so null is returned
            // and no switch code is produced.
            if (!GetCollectionView().HasAlternateContentViews())
            {
                return null;
            }

            var sb = new System.Text.StringBuilder();
            // The switch code is built from the collection view's view-selector variable name and
            // the list of content views it offers.
            ICollectionViewExtensions.AddSwitchGridViewCode(this, GetCollectionView().ViewSelectorVariableName(), GetCollectionView().GetAvailableContentViewOptions(), sb);

            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer(MethodIds.LoadCalendarEventsEvent)]
        public string GenerateLoadCalendarEventsEvent()
        {
            var sb = new System.Text.StringBuilder();
            // The helper appends the event body to the builder; this method only returns the
            // accumulated text.
            CalendarViewHelper.AppendLoadCalendarEventsEventContents(this, sb);
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer(MethodIds.LoadCalendarEventsSubroutine)]
        public string GenerateLoadCalendarEventsSubroutine()
        {
            var sb = new System.Text.StringBuilder();
            // Unlike the event, the subroutine helper also receives the Model.
            CalendarViewHelper.AppendLoadCalendarEventsSubroutineContents(this, sb, Model);
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer(MethodIds.OnNewDraft)]
        public string GenerateOnNewDraftEvent()
        {
            // On an editable calendar the event becomes a call to its subroutine. For example,
            // with InternalName Cal1 the template 'U_{InternalName}_OnNewDraft' gives "Do
            // 'U_Cal1_OnNewDraft'", assuming GetEventNameFromId returns the resolved name. A
            // read-only calendar gets null instead.
            if (!Readonly)
            {
                return "Do " + GetEventNameFromId(MethodIds.OnNewDraftSubroutine);
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer(MethodIds.OnNewDraftSubroutine)]
        public string GenerateOnNewDraftSubroutine()
        {
            // The editable case returns an empty body rather than null, so the subroutine that the
            // event calls with Do is still produced. This matches the branch taken by
            // GenerateOnNewDraftEvent.
            if (!Readonly)
            {
                return string.Empty;
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer(MethodIds.OnDraftCancelled)]
        public string GenerateOnDraftCancelledEvent()
        {
            // This follows the same Readonly rule as OnNewDraft, so the event and its subroutine
            // are both produced or both dropped.
            if (!Readonly)
            {
                return "Do " + GetEventNameFromId(MethodIds.OnDraftCancelledSubroutine);
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer(MethodIds.OnDraftCancelledSubroutine)]
        public string GenerateOnDraftCancelledSubroutine()
        {
            // This must stay in step with GenerateOnDraftCancelledEvent. Otherwise the event could
            // call a subroutine that is not generated.
            if (!Readonly)
            {
                return string.Empty;
            }
            return null;
        }

        [BaseDesignerNodeMethodImplementer(MethodIds.OnItemClicked)]
        public string GenerateOnItemClickedEvent()
        {
            // Item clicks are not gated by Readonly, so a read-only calendar still calls its
            // OnItemClicked subroutine.
            return "Do " + GetEventNameFromId(MethodIds.OnItemClickedSubroutine);
        }

        [BaseDesignerNodeMethodImplementer(MethodIds.OnItemClickedSubroutine)]
        public string GenerateOnItemClickedSubroutine()
        {
            // The subroutine is always generated with an empty body.
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer(MethodIds.OnActionClicked)]
        public string GenerateOnActionClickedEvent()
        {
            // Like item clicks, action clicks are wired in every case, read-only or not.
            return "Do " + GetEventNameFromId(MethodIds.OnActionClickedSubroutine);
        }

        [BaseDesignerNodeMethodImplementer(MethodIds.OnActionClickedSubroutine)]
        public string GenerateOnActionClickedSubroutine()
        {
            return string.Empty;
        }

        // The container name comes from CalendarViewHelper, while the user-control name just below
        // is looked up directly by its ControlIds key.
        public string GetContainerControlName() =>
                  CalendarViewHelper.GetContainerControlName(this);

        public string GetCalendarUserControlName() =>
            GetControlNameFromId(ControlIds.CalendarUserControl);

        // Variable lookups use the type name given as the first VariableDef argument, not the name
        // template. For example, "K2BT_CalendarDraftItem" resolves to the variable declared from
        // "DraftItem_{InternalName}".
        public string GetDraftItemVariableName() =>
            GetVariableNameFromId("K2BT_CalendarDraftItem");

        public string GetSelectedItemVariableName() =>
           GetVariableNameFromId("K2BT_CalendarSelectedItem");

        public string GetSelectedCalendarVariableName() =>
             GetVariableNameFromId("K2BT_CalendarSelectedCalendar");

        public string GetExecutedActionVariableName() =>
            GetVariableNameFromId("K2BT_CalendarExecutedAction");

        public string GetDateFromVariableName() =>
          GetVariableNameFromId("K2BT_CalendarDateFrom");

        public string GetDateToVariableName() =>
          GetVariableNameFromId("K2BT_CalendarDateTo");

        public string GetCalendarsVariableName() =>
           GetVariableNameFromId("K2BT_Calendars");

        public string GetCalendarVariableName() =>
           GetVariableNameFromId("K2BT_Calendar");

        public string GetCalendarItemVariableName() =>
           GetVariableNameFromId("K2BT_CalendarItem");

        public string GetSetPeriodAppointmentsParmVariableName() =>
           GetVariableNameFromId("K2BT_SetPeriodAppointmentsParms");

        public string GetCalendarActionVariableName() =>
           GetVariableNameFromId("K2BT_CalendarAction");

        // Returns no actions for any calendar node passed in.
        public IEnumerable<CalendarActionDefinition> GetCalendarActions(ICalendarNode calendarNode) =>
            Enumerable.Empty<CalendarActionDefinition>();

        #endregion

       

        // Only CalendarNode children are taken; OfType then keeps those that implement
        // ICalendarNode. With no calendar children the result is empty.
        public IEnumerable<ICalendarNode> GetCalendars() =>
               GetChildrenByType<CalendarNode>().OfType<ICalendarNode>();

        // Flattens the default condition attributes of every calendar child in child order.
        // SelectMany does not remove duplicates, so an attribute listed by two calendars appears
        // twice.
        public IEnumerable<KBObjectReference> GetConditionAttributesDefaultList() =>
               GetChildrenByType<CalendarNode>().SelectMany(c => c.GetConditionAttributesDefaultList());

        // The node's InternalName serves as its code in the grid.
        string IGridElementContent.GetCode() =>
            InternalName;

        // The button image depends on the model's global settings rather than on this node.
        Artech.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage() =>
            GlobalSettings.GetCalendarViewImage(Model);

        // Paired with HasSecurity being false, so no security condition is produced when this view
        // becomes active.
        string IGridElementContent.GetOnActiveViewSecurityCondition()=> null;

        // Yields a single-element sequence holding only the container control's name.
        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView() =>
                Enumerable.Empty<string>().Append(GetContainerControlName());

        // The code run when the view becomes active is appended to the caller's builder by
        // CalendarViewHelper.
        void IGridElementContent.AppendOnActiveViewCode(System.Text.StringBuilder sb) =>
            CalendarViewHelper.AppendOnActiveViewCode(this, sb);

        bool IGridElementContent.HasSecurity => false;


        public override int GetHelpPageId()
        {
            // Fixed help page id for this node type.
            return 22535;
        }

        // These are the keys used in ControlDef and in GetControlNameFromId; each value must equal
        // the first ControlDef argument it stands for.
        public static class ControlIds
        {
            public const string Container = "Container";
            public const string CalendarUserControl = "CalendarUserControl";
        }

        // Each constant is the key shared by a MethodDef attribute and the
        // BaseDesignerNodeMethodImplementer attribute on its generator. That shared key is how a
        // declared method is matched with the code that produces its body.
        public static class MethodIds
        {
            public const string LoadCalendarEventsEvent = "LoadCalendarEventsEvent";
            public const string LoadCalendarEventsSubroutine = "LoadCalendarEventsSubroutine";
            public const string OnNewDraft = "OnNewDraft";
            public const string OnDraftCancelled = "OnDraftCancelled";
            public const string OnItemClicked = "OnItemClicked";
            public const string OnActionClicked = "OnActionClicked";
            public const string OnNewDraftSubroutine = "OnNewDraftSubroutine";
            public const string OnDraftCancelledSubroutine = "OnDraftCancelledSubroutine";
            public const string OnItemClickedSubroutine = "OnItemClickedSubroutine";
            public const string OnActionClickedSubroutine = "OnActionClickedSubroutine";
            public const string SwitchToView = "SwitchToView";
        }
    }
}
