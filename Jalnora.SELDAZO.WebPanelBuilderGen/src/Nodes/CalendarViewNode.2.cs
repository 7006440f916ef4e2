/*
 * Defines a calendar view node for a web panel designer, placed under a collection view and
 * holding child calendar nodes. The class attributes declare controls, variables and
 * event/subroutine pairs, each keyed by an id and named from a template containing {InternalName}.
 * Typed properties read and write their values in the node's Attributes through
 * property-definition singletons, and validation and the helpers read the same store. Generator
 * methods tagged with BaseDesignerNodeMethodImplementer return the code text for each declared
 * method id, mostly delegating to CalendarViewHelper. The name getters resolve the declared ids,
 * and child CalendarNode nodes supply the calendars and condition attributes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers.Calendar;
using LanviRa.Utils;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each string passed first to ControlDef, VariableDef and MethodDef is an id that the
    // GetControlNameFromId, GetVariableNameFromId and GetEventNameFromId calls below look up.
    // Renaming an id here means changing the matching lookup string in the same way. Every name
    // template includes {InternalName}, which keeps the names of two calendar views on one panel
    // apart. The MethodDef entries come in pairs: a METHOD event whose generated body runs the
    // SUBROUTINE declared next to it.
    [NodeDefinition("CalendarView", true, "Calendar", CaptionProperties="InternalName", InternalNameDescription="Control Name")]
	[ControlDef("Container", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.Private, "{InternalName}_Container")]
    [ControlDef("CalendarUserControl", ControlType_Enum.USER_CONTROL, ControlVisibilityType_Enum.Private, "{InternalName}")]
    [VariableDef("K2BT_CalendarAction", VariableVisibilityType_Enum.Private, "Action_{InternalName}")]
    [VariableDef("K2BT_Calendar", VariableVisibilityType_Enum.Private, "Calendar_{InternalName}")]
    [VariableDef("K2BT_Calendars", VariableVisibilityType_Enum.Private, "Calendars_{InternalName}")]
    [VariableDef("K2BT_CalendarItem", VariableVisibilityType_Enum.Private, "CalendarItem_{InternalName}")]
    [VariableDef("K2BT_SetPeriodAppointmentsParms", VariableVisibilityType_Enum.Private, "SetPeriodAppointmentsParms_{InternalName}")]
    [VariableDef("K2BT_CalendarSelectedCalendar", VariableVisibilityType_Enum.Private, "SelectedCalendar_{InternalName}")]
    [VariableDef("K2BT_CalendarSelectedItem", VariableVisibilityType_Enum.Private, "SelectedItem_{InternalName}")]
    [VariableDef("K2BT_CalendarDraftItem", VariableVisibilityType_Enum.Private, "DraftItem_{InternalName}")]
    [VariableDef("K2BT_CalendarDateFrom", VariableVisibilityType_Enum.Private, "DateFrom_{InternalName}")]
    [VariableDef("K2BT_CalendarDateTo", VariableVisibilityType_Enum.Private, "DateTo_{InternalName}")]
    [VariableDef("K2BT_CalendarExecutedAction", VariableVisibilityType_Enum.Private, "ExecutedAction_{InternalName}")]

    [MethodDef("SwitchToView", MethodType_Enum.METHOD, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'")]
    [MethodDef("LoadCalendarEventsEvent", MethodType_Enum.METHOD, MethodVisibilityType_Enum.Public, "{InternalName}.LoadCalendarEvents")]
    [MethodDef("LoadCalendarEventsSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Public, "'{InternalName}_LoadEvents'")]
    [MethodDef("OnNewDraft", MethodType_Enum.METHOD, MethodVisibilityType_Enum.Public, "{InternalName}.OnNewDraft")]
    [MethodDef("OnNewDraftSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Public, "'U_{InternalName}_OnNewDraft'")]
    [MethodDef("OnDraftCancelled", MethodType_Enum.METHOD, MethodVisibilityType_Enum.Public, "{InternalName}.OnDraftCancelled")]
    [MethodDef("OnDraftCancelledSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Public, "'U_{InternalName}_OnDraftCancelled'")]
    [MethodDef("OnItemClicked", MethodType_Enum.METHOD, MethodVisibilityType_Enum.Public, "{InternalName}.OnItemClicked")]
    [MethodDef("OnItemClickedSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Public, "'U_{InternalName}_OnItemClicked'")]
    [MethodDef("OnActionClicked", MethodType_Enum.METHOD, MethodVisibilityType_Enum.Public, "{InternalName}.OnActionClicked")]
    [MethodDef("OnActionClickedSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Public, "'U_{InternalName}_OnActionClicked'")]
	public class CalendarViewNode : BaseDesignerNode, IGridElementContent, IVariablesDefinitionGenerator, IVariablesGenerator, IMethodsGenerator, ICollectionViewDefaultGenericdFilterAttributesProvider, ICalendarViewNode
    {
        // Returns the same value that NodeDefinition names through CaptionProperties, so the
        // caption follows InternalName.
        public override string InternalCaption
        {
            get { return this.InternalName; }
        }

        // The as-cast yields null when the parent is not a collection view.
        // GenerateSwitchGridViewCode calls members on the result without checking, so that method
        // needs the node to sit under an ICollectionView.
        public ICollectionView GetCollectionView()
        {
            return this.Parent as ICollectionView;
        }

        // Like GetCollectionView, this returns null rather than throwing when the parent does not
        // implement IFilterContext.
        public IFilterContext GetFilterContext()
        {
            return this.Parent as IFilterContext;
        }

        #region Properties

        // Every property in this region stores nothing in the node itself. Reads and writes go
        // through the Instance of the matching property definition against this.Attributes. A set
        // is therefore seen at once by InternalValidateData and by the CalendarViewHelper calls,
        // which receive this node.
        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.Calendar.ShowHeaderProperty))]
        public bool ShowHeader
        {
            get { return Common.PropertyDefinitions.Calendar.ShowHeaderProperty.Instance.GetValue(this.Attributes); }
            set { Common.PropertyDefinitions.Calendar.ShowHeaderProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.Calendar.ShowCalendarNavigationProperty))]
        public bool ShowCalendarNavigation
        {
            get { return Common.PropertyDefinitions.Calendar.ShowCalendarNavigationProperty.Instance.GetValue(this.Attributes); }
            set { Common.PropertyDefinitions.Calendar.ShowCalendarNavigationProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.Calendar.ShowPeriodNavigationProperty))]
        public bool ShowPeriodNavigation
        {
            get { return Common.PropertyDefinitions.Calendar.ShowPeriodNavigationProperty.Instance.GetValue(this.Attributes); }
            set { Common.PropertyDefinitions.Calendar.ShowPeriodNavigationProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.Calendar.ShowCalendarSelectionProperty))]
        public bool ShowCalendarSelection
        {
            get { return Common.PropertyDefinitions.Calendar.ShowCalendarSelectionProperty.Instance.GetValue(this.Attributes); }
            set { Common.PropertyDefinitions.Calendar.ShowCalendarSelectionProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.Calendar.ShowViewSelectionProperty))]
        public bool ShowViewSelection
        {
            get { return Common.PropertyDefinitions.Calendar.ShowViewSelectionProperty.Instance.GetValue(this.Attributes); }
            set { Common.PropertyDefinitions.Calendar.ShowViewSelectionProperty.Instance.SetValue(this.Attributes, value); }
        }

        // StartHour and EndHour are plain ints, and the accessors apply no range or ordering
        // check. Any such check would come from the CalendarViewValidations call in
        // InternalValidateData, which reads the same Attributes.
        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.Calendar.StartHourProperty))]
        public int StartHour
        {
            get { return Common.PropertyDefinitions.Calendar.StartHourProperty.Instance.GetValue(this.Attributes); }
            set { Common.PropertyDefinitions.Calendar.StartHourProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.Calendar.EndHourProperty))]
        public int EndHour
        {
            get { return Common.PropertyDefinitions.Calendar.EndHourProperty.Instance.GetValue(this.Attributes); }
            set { Common.PropertyDefinitions.Calendar.EndHourProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.Calendar.ItemsPerDayInMonthViewProperty))]
        public int ItemsPerDayInMonthView
        {
            get { return Common.PropertyDefinitions.Calendar.ItemsPerDayInMonthViewProperty.Instance.GetValue(this.Attributes); }
            set { Common.PropertyDefinitions.Calendar.ItemsPerDayInMonthViewProperty.Instance.SetValue(this.Attributes, value); }
        }

        // Readonly decides whether the OnNewDraft and OnDraftCancelled pairs get any code (see
        // GenerateOnNewDraftEvent). The item-click and action-click pairs do not depend on it.
        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.Calendar.ReadonlyProperty))]
        public bool Readonly
        {
            get { return Common.PropertyDefinitions.Calendar.ReadonlyProperty.Instance.GetValue(this.Attributes); }
            set { Common.PropertyDefinitions.Calendar.ReadonlyProperty.Instance.SetValue(this.Attributes, value); }
        }

        // The four view-enabled flags are separate booleans, and the accessors do not enforce any
        // combination of them, such as at least one enabled.
        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.Calendar.DayViewEnabledProperty))]
        public bool DayViewEnabled
        {
            get { return Common.PropertyDefinitions.Calendar.DayViewEnabledProperty.Instance.GetValue(this.Attributes); }
            set { Common.PropertyDefinitions.Calendar.DayViewEnabledProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.Calendar.WeekViewEnabledProperty))]
        public bool WeekViewEnabled
        {
            get { return Common.PropertyDefinitions.Calendar.WeekViewEnabledProperty.Instance.GetValue(this.Attributes); }
            set { Common.PropertyDefinitions.Calendar.WeekViewEnabledProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.Calendar.WorkWeekViewEnabledProperty))]
        public bool WorkWeekViewEnabled
        {
            get { return Common.PropertyDefinitions.Calendar.WorkWeekViewEnabledProperty.Instance.GetValue(this.Attributes); }
            set { Common.PropertyDefinitions.Calendar.WorkWeekViewEnabledProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.Calendar.MonthViewEnabledProperty))]
        public bool MonthViewEnabled
        {
            get { return Common.PropertyDefinitions.Calendar.MonthViewEnabledProperty.Instance.GetValue(this.Attributes); }
            set { Common.PropertyDefinitions.Calendar.MonthViewEnabledProperty.Instance.SetValue(this.Attributes, value); }
        }

        // Unlike the other properties, WeekStartDay and DefaultContentView are enum-typed, so the
        // property definition converts between the stored attribute and the enum.
        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.Calendar.WeekStartDayProperty))]
        public Common.PropertyDefinitions.Calendar.WeekStartDay_Values WeekStartDay
        {
            get { return Common.PropertyDefinitions.Calendar.WeekStartDayProperty.Instance.GetValue(this.Attributes); }
            set { Common.PropertyDefinitions.Calendar.WeekStartDayProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Common.PropertyDefinitions.Calendar.DefaultContentViewProperty))]
        public Common.PropertyDefinitions.Calendar.ContentViewOptions DefaultContentView
        {
            get { return Common.PropertyDefinitions.Calendar.DefaultContentViewProperty.Instance.GetValue(this.Attributes); }
            set { Common.PropertyDefinitions.Calendar.DefaultContentViewProperty.Instance.SetValue(this.Attributes, value); }
        }


        #endregion

        // The validation result comes entirely from CalendarViewValidations over the attribute
        // store. FormDesignerPosition is built from this node so that messages written to output
        // point at it.
        protected override bool InternalValidateData(OutputMessages output)
        {
            return Common.PropertyDefinitions.Calendar.CalendarViewValidations.Validate(this.Attributes, new FormDesignerPosition(this), output);
        }

        #region IK2BControl

        // The helper receives the Model as well as the node, because it builds the form text from
        // settings beyond the node's own attributes.
        public string GetAbstractWebForm()
        {
            return CalendarViewHelper.GetAbstractWebForm(this, this.Model);
        }

        #endregion

        #region IVariablesGenerator

		// Definitions come from CalendarViewHelper rather than being read straight from the
		// VariableDef attributes.
		public IEnumerable<VariableDefinition> GetVariables()
        {
            return CalendarViewHelper.GetVariables(this);
        }

        // This overload always yields an empty sequence, so the node adds no FormVariable entries
        // to a VariablesPart through it.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            return Enumerable.Empty<FormVariable>();
        }

        #endregion

        #region IMethodsGenerator

        // Returning null for every method id means none of the declared methods receives generated
        // parameters.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // False for every method, so user-entered parameters are not kept for any generated
        // method.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        [BaseDesignerNodeMethodImplementer("SwitchToView")]
        public string GenerateSwitchGridViewCode()
        {
            // The builder stays null when no alternate content views exist, so the method returns
            // null through the null-conditional call instead of an empty string.
            StringBuilder contentViewSwitchCode = null;
            if (this.GetCollectionView().HasAlternateContentViews())
            {
                contentViewSwitchCode = new StringBuilder();
                // The collection view is queried three times: first for whether alternate views
                // exist, then for its view selector variable name and its available options, which
                // are passed on to the switch code.
                this.AddSwitchGridViewCode(this.GetCollectionView().ViewSelectorVariableName(), this.GetCollectionView().GetAvailableContentViewOptions(), contentViewSwitchCode);
            }
            return contentViewSwitchCode?.ToString();
        }

        [BaseDesignerNodeMethodImplementer("LoadCalendarEventsEvent")]
        public string GenerateLoadCalendarEventsEvent()
        {
            // Each generator creates a fresh StringBuilder and lets the helper append to it, so
            // nothing carries over between calls.
            StringBuilder loadCalendarEventsEventContents = new StringBuilder();
            CalendarViewHelper.AppendLoadCalendarEventsEventContents(this, loadCalendarEventsEventContents);
            return loadCalendarEventsEventContents.ToString();
        }

        [BaseDesignerNodeMethodImplementer("LoadCalendarEventsSubroutine")]
        public string GenerateLoadCalendarEventsSubroutine()
        {
            StringBuilder loadCalendarEventsSubroutineContents = new StringBuilder();
            // The subroutine helper also receives the Model, unlike the event helper.
            CalendarViewHelper.AppendLoadCalendarEventsSubroutineContents(this, loadCalendarEventsSubroutineContents, this.Model);
            return loadCalendarEventsSubroutineContents.ToString();
        }

        [BaseDesignerNodeMethodImplementer("OnNewDraft")]
        public string GenerateOnNewDraftEvent()
        {
            // When Readonly is false, the event body is a single statement: "Do " followed by the
            // name resolved for the OnNewDraftSubroutine id. When Readonly is true, null comes
            // back instead of any text.
            return !this.Readonly ? "Do " + this.GetEventNameFromId("OnNewDraftSubroutine") : null;
        }

        [BaseDesignerNodeMethodImplementer("OnNewDraftSubroutine")]
        public string GenerateOnNewDraftSubroutine()
        {
            // This matches the event above: string.Empty when editable and null when Readonly.
            // Both members of the pair therefore get text together or return null together.
            return !this.Readonly ? string.Empty : null;
        }

        [BaseDesignerNodeMethodImplementer("OnDraftCancelled")]
        public string GenerateOnDraftCancelledEvent()
        {
            // Same Readonly rule as OnNewDraft: a "Do " call to the OnDraftCancelledSubroutine
            // name, or null when read-only.
            return !this.Readonly ? "Do " + this.GetEventNameFromId("OnDraftCancelledSubroutine") : null;
        }

        [BaseDesignerNodeMethodImplementer("OnDraftCancelledSubroutine")]
        public string GenerateOnDraftCancelledSubroutine()
        {
            // Returns the empty body in step with GenerateOnDraftCancelledEvent, and null under
            // Readonly.
            return !this.Readonly ? string.Empty : null;
        }

        [BaseDesignerNodeMethodImplementer("OnItemClicked")]
        public string GenerateOnItemClickedEvent()
        {
            // Produced whatever Readonly is, since clicking an item applies to read-only calendars
            // as well.
            return "Do " + this.GetEventNameFromId("OnItemClickedSubroutine");
        }

        [BaseDesignerNodeMethodImplementer("OnItemClickedSubroutine")]
        public string GenerateOnItemClickedSubroutine()
        {
            // Always returns an empty string rather than null, so this subroutine gets an empty
            // body every time.
            return string.Empty;
        }

        [BaseDesignerNodeMethodImplementer("OnActionClicked")]
        public string GenerateOnActionClickedEvent()
        {
            // Like OnItemClicked, this does not depend on Readonly and always calls its
            // subroutine.
            return "Do " + this.GetEventNameFromId("OnActionClickedSubroutine");
        }

        [BaseDesignerNodeMethodImplementer("OnActionClickedSubroutine")]
        public string GenerateOnActionClickedSubroutine()
        {
            // An empty body, returned in every case.
            return string.Empty;
        }


        #endregion

        #region IGridAbstractWebFormControl Members

        public string GetContainerControlName()
        {
            // The container name comes through CalendarViewHelper, while every other name getter
            // here goes through an id lookup on this node.
            return CalendarViewHelper.GetContainerControlName(this);
        }

        public string GetCalendarUserControlName()
        {
            // "CalendarUserControl" must match the second ControlDef id exactly.
            return this.GetControlNameFromId("CalendarUserControl");
        }

        public string GetDraftItemVariableName()
        {
            // Each variable getter passes the first argument of one VariableDef. The strings must
            // stay identical to those attributes.
            return this.GetVariableNameFromId("K2BT_CalendarDraftItem");
        }

        public string GetSelectedItemVariableName()
        {
            return this.GetVariableNameFromId("K2BT_CalendarSelectedItem");
        }

        public string GetSelectedCalendarVariableName()
        {
            return this.GetVariableNameFromId("K2BT_CalendarSelectedCalendar");
        }

        public string GetExecutedActionVariableName()
        {
            return this.GetVariableNameFromId("K2BT_CalendarExecutedAction");
        }

        public string GetDateFromVariableName()
        {
            return this.GetVariableNameFromId("K2BT_CalendarDateFrom");
        }

        public string GetDateToVariableName()
        {
            return this.GetVariableNameFromId("K2BT_CalendarDateTo");
        }

        public string GetCalendarsVariableName()
        {
            return this.GetVariableNameFromId("K2BT_Calendars");
        }

        public string GetCalendarVariableName()
        {
            return this.GetVariableNameFromId("K2BT_Calendar");
        }

        public string GetCalendarItemVariableName()
        {
            return this.GetVariableNameFromId("K2BT_CalendarItem");
        }

        public string GetSetPeriodAppointmentsParmVariableName()
        {
            return this.GetVariableNameFromId("K2BT_SetPeriodAppointmentsParms");
        }

        public string GetCalendarActionVariableName()
        {
            return this.GetVariableNameFromId("K2BT_CalendarAction");
        }

        // Returns an empty sequence whatever calendarNode is passed, so this node supplies no
        // calendar actions.
        public IEnumerable<CalendarActionDefinition> GetCalendarActions(ICalendarNode calendarNode)
        {
            return Enumerable.Empty<CalendarActionDefinition>();
        }

        public IEnumerable<ICalendarNode> GetCalendars()
        {
            // Only direct children of type CalendarNode are taken. OfType then keeps those
            // implementing ICalendarNode and returns them through the interface.
            return this.GetChildrenByType<CalendarNode>().OfType<ICalendarNode>();
        }

        public IEnumerable<KBObjectReference> GetConditionAttributesDefaultList()
        {
            // Flattens the condition attributes of every child calendar in child order. Duplicates
            // across calendars are not removed, and the result is empty when there are no
            // calendars.
            return this.GetChildrenByType<CalendarNode>().SelectMany(c => c.GetConditionAttributesDefaultList());
        }

        string IGridElementContent.GetCode()
        {
            // The grid element code is the InternalName, the same value used as caption and in
            // every name template.
            return this.InternalName;
        }

        Image IGridElementContent.GetButtonImage()
        {
            // The button image comes from the global settings of this node's Model, not from the
            // node's own attributes.
            return Common.Entities.GlobalSettings.GetCalendarViewImage(this.Model);
        }

        string IGridElementContent.GetOnActiveViewSecurityCondition()
        {
            // Null here together with HasSecurity returning false means no security condition is
            // attached to activating this view.
            return null;
        }

        /// <summary>
        /// Returns a set of control names that are related to the grid component.
        /// </summary>
        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
            // A one-element sequence holding only the container control name. The calendar user
            // control is not listed separately.
            return Enumerable.Empty<string>().Append(this.GetContainerControlName());
        }

        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
            // The code run when this view becomes active is appended by CalendarViewHelper to the
            // caller's builder.
            CalendarViewHelper.AppendOnActiveViewCode(this, sb);
        }

        bool IGridElementContent.HasSecurity
        {
            get { return false; }
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 22535;
        }
    }
}
