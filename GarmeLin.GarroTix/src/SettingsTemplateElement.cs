/*
 * Holds the settings of one "Template" pattern element as typed attribute values, each paired with
 * a flag that records whether the value is still the default. Initialize sets the built-in values
 * and marks every attribute as default, and each public setter stores a value and clears its flag.
 * LoadFrom rebuilds all values and flags from a PatternInstanceElement. SaveTo writes back only
 * the attributes whose flag is clear, between setting and resetting a serializing marker. Clone
 * copies the values through the setters, and GetElement resolves a path that can only end at this
 * object.
 */
namespace GarmeLin.GarroTix
{
    using System;
    using System.Collections.Generic;
    using Artech.Packages.Patterns;
    using Artech.Packages.Patterns.Objects;

    public class SettingsTemplateElement : IGarroTixSettingsElement
    {
        /// <summary>
        /// Set to "&lt;Unknown&gt;" by Initialize and replaced by element.Name in LoadFrom. It is
        /// read through the internal ElementName property, and SaveTo never writes it back to an
        /// element.
        /// </summary>
        protected string m_ElementName;

		/// <summary>
		/// Each value field is followed by an m_Is...Default flag. True means the value has not
		/// been assigned through a setter or was reported as default by the loaded element, and
		/// SaveTo then skips the attribute entirely.
		/// </summary>
		private string m_WorkWithIsMain;
		private bool m_IsWorkWithIsMainDefault;
		private string m_IncludeWorkWithInMenu;
		private bool m_IsIncludeWorkWithInMenuDefault;
		private bool m_TabsForParallelTransactions;
		private bool m_IsTabsForParallelTransactionsDefault;
		/// <summary>
		/// Starts at 0 through Initialize. Neither the setter nor LoadFrom applies a range check,
		/// so a negative count is stored as given.
		/// </summary>
		private int m_MaxRelatedComponents;
		private bool m_IsMaxRelatedComponentsDefault;
		private bool m_UseSessionStack;
		private bool m_IsUseSessionStackDefault;
		private string m_EntityManagerDescription;
		private bool m_IsEntityManagerDescriptionDefault;
		private bool m_DisableAllAutolinks;
		private bool m_IsDisableAllAutolinksDefault;
		private bool m_LoadActivityListGroupMaintenanceActions;
		private bool m_IsLoadActivityListGroupMaintenanceActionsDefault;
		private bool m_IgnoreStandardActivityType;
		private bool m_IsIgnoreStandardActivityTypeDefault;
		private bool m_IgnorePgmName;
		private bool m_IsIgnorePgmNameDefault;
		private bool m_SetAuthorizationToWebComponents;
		private bool m_IsSetAuthorizationToWebComponentsDefault;
		private string m_ExportUserActivityType;
		private bool m_IsExportUserActivityTypeDefault;
		private string m_ReportUserActivityType;
		private bool m_IsReportUserActivityTypeDefault;
		private bool m_OnlyIncludeCustomActivities;
		private bool m_IsOnlyIncludeCustomActivitiesDefault;
		private bool m_SetAllowNonStandardFunctions;
		private bool m_IsSetAllowNonStandardFunctionsDefault;
		private bool m_BackToWorkWithEnabled;
		private bool m_IsBackToWorkWithEnabledDefault;
        private string m_ComponentsUIGeneration;
        private bool m_IsComponentsUIGenerationDefault;
        private string m_ComponentsDistributionDefault;
        private bool m_IsComponentsDistributionDefaultDefault;
        private bool m_GenerateHistoryComponent;
        private bool m_IsGenerateHistoryComponentDefault;

        /// <summary>
        /// Owning settings object, assigned only through the internal Parent setter. While it is
        /// null, reading Settings throws NullReferenceException, because that getter dereferences
        /// the parent.
        /// </summary>
        private GarroTixSettings m_Parent;

        /// <summary>
        /// Refreshed from the PatternInstanceElement in both LoadFrom and SaveTo. Initialize does
        /// not reset it.
        /// </summary>
        private string m_InternalPath;

        /// <summary>
        /// Calling Initialize here means a new instance starts with every attribute at its built-in
        /// value and flagged as default, so saving it untouched writes no attributes.
        /// </summary>
        public SettingsTemplateElement()
        {
            Initialize();
        }

        /// <summary>
        /// Resets every attribute and default flag, and the element name. Parent and InternalPath
        /// are left alone. LoadFrom calls it before overwriting the fields from the source element.
        /// </summary>
        public void Initialize()
        {
            m_ElementName = "<Unknown>";
			// Stored as a string rather than a bool; "False" and "True" match the constants in
			// WorkWithIsMainValue.
			m_WorkWithIsMain = "False";
			m_IsWorkWithIsMainDefault = true;
			m_IncludeWorkWithInMenu = "True";
			m_IsIncludeWorkWithInMenuDefault = true;
			m_TabsForParallelTransactions = true;
			m_IsTabsForParallelTransactionsDefault = true;
			m_MaxRelatedComponents = 0;
			m_IsMaxRelatedComponentsDefault = true;
			m_UseSessionStack = false;
			m_IsUseSessionStackDefault = true;
			// Same text as EntityManagerDescriptionValue.TrnDescription.
			m_EntityManagerDescription = "<TrnDescription>";
			m_IsEntityManagerDescriptionDefault = true;
			m_DisableAllAutolinks = false;
			m_IsDisableAllAutolinksDefault = true;
			m_LoadActivityListGroupMaintenanceActions = true;
			m_IsLoadActivityListGroupMaintenanceActionsDefault = true;
			m_IgnoreStandardActivityType = false;
			m_IsIgnoreStandardActivityTypeDefault = true;
			m_IgnorePgmName = false;
			m_IsIgnorePgmNameDefault = true;
			m_SetAuthorizationToWebComponents = false;
			m_IsSetAuthorizationToWebComponentsDefault = true;
			m_ExportUserActivityType = "";
			m_IsExportUserActivityTypeDefault = true;
			m_ReportUserActivityType = "";
			m_IsReportUserActivityTypeDefault = true;
			m_OnlyIncludeCustomActivities = true;
			m_IsOnlyIncludeCustomActivitiesDefault = true;
			m_SetAllowNonStandardFunctions = false;
			m_IsSetAllowNonStandardFunctionsDefault = true;
			m_BackToWorkWithEnabled = true;
			m_IsBackToWorkWithEnabledDefault = true;
			// Matches ComponentsUIGenerationValue.TabbedView, and the next default matches
			// ComponentsDistributionDefaultValue.Tabs.
			m_ComponentsUIGeneration = "TabbedView";
			m_IsComponentsUIGenerationDefault = true;
            m_ComponentsDistributionDefault = "Tabs";
            m_IsComponentsDistributionDefaultDefault = true;
            m_GenerateHistoryComponent = false;
			m_IsGenerateHistoryComponentDefault = true;
        }

        /// <summary>
        /// Delegates to the parent through its IGarroTixSettingsElement view, so the answer comes
        /// from whatever the owning GarroTixSettings reports for its own Settings.
        /// </summary>
        public GarroTixSettings Settings { get { return ((IGarroTixSettingsElement)Parent).Settings; } }

        /// <summary>
        /// The setter is internal, so only code in this assembly attaches the element to an owner.
        /// Changing it does not touch any default flag.
        /// </summary>
        public GarroTixSettings Parent { get { return m_Parent; } internal set { m_Parent = value; } }

        /// <summary>
        /// Explicit interface member that returns the same parent, typed as the interface.
        /// </summary>
        IGarroTixSettingsElement IGarroTixSettingsElement.Parent { get { return Parent; } }

        internal string ElementName { get { return m_ElementName; } }

        #region WorkWithIsMain attribute

        /// <summary>
        /// Every setter follows this pattern: any assignment clears the default flag, even one that
        /// repeats the default. For example, setting WorkWithIsMain to "False" right after
        /// Initialize leaves the value unchanged, but SaveTo now writes "False" explicitly.
        /// </summary>
        public string WorkWithIsMain { get { return m_WorkWithIsMain; } set { m_WorkWithIsMain = value; m_IsWorkWithIsMainDefault = false; } }




        /// <summary>
        /// Names the accepted string values. The setter does not check assigned strings against
        /// them.
        /// </summary>
        public static class WorkWithIsMainValue { public const string True = "True", False = "False"; }

        #endregion

        #region IncludeWorkWithInMenu attribute

        public string IncludeWorkWithInMenu { get { return m_IncludeWorkWithInMenu; } set { m_IncludeWorkWithInMenu = value; m_IsIncludeWorkWithInMenuDefault = false; } }




        public static class IncludeWorkWithInMenuValue { public const string True = "True", False = "False"; }

        #endregion

        #region TabsForParallelTransactions attribute

        public bool TabsForParallelTransactions { get { return m_TabsForParallelTransactions; } set { m_TabsForParallelTransactions = value; m_IsTabsForParallelTransactionsDefault = false; } }



		#endregion

        #region MaxRelatedComponents attribute

        public int MaxRelatedComponents { get { return m_MaxRelatedComponents; } set { m_MaxRelatedComponents = value; m_IsMaxRelatedComponentsDefault = false; } }



		#endregion

        #region UseSessionStack attribute

        public bool UseSessionStack { get { return m_UseSessionStack; } set { m_UseSessionStack = value; m_IsUseSessionStackDefault = false; } }



		#endregion

        #region EntityManagerDescription attribute

        public string EntityManagerDescription { get { return m_EntityManagerDescription; } set { m_EntityManagerDescription = value; m_IsEntityManagerDescriptionDefault = false; } }



        /// <summary>
        /// Only one named value is provided, and the setter accepts any other string as well.
        /// </summary>
        public static class EntityManagerDescriptionValue { public const string TrnDescription = "<TrnDescription>"; }

        #endregion

        #region DisableAllAutolinks attribute

        public bool DisableAllAutolinks { get { return m_DisableAllAutolinks; } set { m_DisableAllAutolinks = value; m_IsDisableAllAutolinksDefault = false; } }



		#endregion

        #region LoadActivityListGroupMaintenanceActions attribute

        public bool LoadActivityListGroupMaintenanceActions { get { return m_LoadActivityListGroupMaintenanceActions; } set { m_LoadActivityListGroupMaintenanceActions = value; m_IsLoadActivityListGroupMaintenanceActionsDefault = false; } }



		#endregion

        #region IgnoreStandardActivityType attribute

        public bool IgnoreStandardActivityType { get { return m_IgnoreStandardActivityType; } set { m_IgnoreStandardActivityType = value; m_IsIgnoreStandardActivityTypeDefault = false; } }



		#endregion

        #region IgnorePgmName attribute

        public bool IgnorePgmName { get { return m_IgnorePgmName; } set { m_IgnorePgmName = value; m_IsIgnorePgmNameDefault = false; } }



		#endregion

        #region SetAuthorizationToWebComponents attribute

        public bool SetAuthorizationToWebComponents { get { return m_SetAuthorizationToWebComponents; } set { m_SetAuthorizationToWebComponents = value; m_IsSetAuthorizationToWebComponentsDefault = false; } }



		#endregion

        #region ExportUserActivityType attribute

        public string ExportUserActivityType { get { return m_ExportUserActivityType; } set { m_ExportUserActivityType = value; m_IsExportUserActivityTypeDefault = false; } }



		#endregion

        #region ReportUserActivityType attribute

        public string ReportUserActivityType { get { return m_ReportUserActivityType; } set { m_ReportUserActivityType = value; m_IsReportUserActivityTypeDefault = false; } }



		#endregion

        #region OnlyIncludeCustomActivities attribute

        public bool OnlyIncludeCustomActivities { get { return m_OnlyIncludeCustomActivities; } set { m_OnlyIncludeCustomActivities = value; m_IsOnlyIncludeCustomActivitiesDefault = false; } }



		#endregion

        #region SetAllowNonStandardFunctions attribute

        public bool SetAllowNonStandardFunctions { get { return m_SetAllowNonStandardFunctions; } set { m_SetAllowNonStandardFunctions = value; m_IsSetAllowNonStandardFunctionsDefault = false; } }



		#endregion

        #region BackToWorkWithEnabled attribute

        public bool BackToWorkWithEnabled { get { return m_BackToWorkWithEnabled; } set { m_BackToWorkWithEnabled = value; m_IsBackToWorkWithEnabledDefault = false; } }



		#endregion

        #region ComponentsUIGeneration

        public string ComponentsUIGeneration { get { return m_ComponentsUIGeneration; } set { m_ComponentsUIGeneration = value; m_IsComponentsUIGenerationDefault = false; } }




        /// <summary>
        /// The two named layout values. ComponentsUIGeneration starts at TabbedView, and the setter
        /// does not restrict it to these.
        /// </summary>
        public static class ComponentsUIGenerationValue { public const string TabbedView = "TabbedView", DefinedInComponents = "DefinedInComponents"; }

        #endregion

        #region ComponentsDistributionDefault

        public string ComponentsDistributionDefault { get { return m_ComponentsDistributionDefault; } set { m_ComponentsDistributionDefault = value; m_IsComponentsDistributionDefaultDefault = false; } }




        /// <summary>
        /// Named values for ComponentsDistributionDefault, which starts at Tabs. Other strings are
        /// stored unchanged.
        /// </summary>
        public static class ComponentsDistributionDefaultValue { public const string Tabs = "Tabs", Cards = "Cards"; }

        #endregion

        #region GenerateHistoryComponent attribute

        public bool GenerateHistoryComponent { get { return m_GenerateHistoryComponent; } set { m_GenerateHistoryComponent = value; m_IsGenerateHistoryComponentDefault = false; } }



		#endregion
		/// <summary>
		/// The setter is internal; LoadFrom and SaveTo copy the element's path into it.
		/// </summary>
		public string InternalPath { get { return m_InternalPath; } internal set { m_InternalPath = value; } }

        /// <summary>
        /// Each attribute takes both its value (GetPropertyValue) and its default state
        /// (IsPropertyDefault) from the element's attribute store. A later SaveTo therefore skips
        /// exactly the attributes this element reported as default.
        /// </summary>
        internal void LoadFrom(PatternInstanceElement element)
        {
            /* All external element validations must be done here. */
            if (element == null) throw new ArgumentNullException("element");
            // Both checks throw before any field is assigned, so a null or non-Template element
            // leaves this object unchanged.
            if (element.Type != "Template") throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "Template"));
            // Taken before Initialize runs, which is safe because Initialize does not touch
            // InternalPath.
            InternalPath = element.InternalPath;

            Initialize();

            // The name is loaded here, but SaveTo does not write it back, so it only round-trips
            // through the element itself.
            m_ElementName = element.Name;
			m_WorkWithIsMain = element.Attributes.GetPropertyValue<string>("WorkWithIsMain");
			m_IsWorkWithIsMainDefault = element.Attributes.IsPropertyDefault("WorkWithIsMain");
			m_IncludeWorkWithInMenu = element.Attributes.GetPropertyValue<string>("IncludeWorkWithInMenu");
			m_IsIncludeWorkWithInMenuDefault = element.Attributes.IsPropertyDefault("IncludeWorkWithInMenu");
			m_TabsForParallelTransactions = element.Attributes.GetPropertyValue<bool>("TabsForParallelTransactions");
			m_IsTabsForParallelTransactionsDefault = element.Attributes.IsPropertyDefault("TabsForParallelTransactions");
			m_MaxRelatedComponents = element.Attributes.GetPropertyValue<int>("MaxRelatedComponents");
			m_IsMaxRelatedComponentsDefault = element.Attributes.IsPropertyDefault("MaxRelatedComponents");
			m_UseSessionStack = element.Attributes.GetPropertyValue<bool>("UseSessionStack");
			m_IsUseSessionStackDefault = element.Attributes.IsPropertyDefault("UseSessionStack");
			m_EntityManagerDescription = element.Attributes.GetPropertyValue<string>("EntityManagerDescription");
			m_IsEntityManagerDescriptionDefault = element.Attributes.IsPropertyDefault("EntityManagerDescription");
			m_DisableAllAutolinks = element.Attributes.GetPropertyValue<bool>("DisableAllAutolinks");
			m_IsDisableAllAutolinksDefault = element.Attributes.IsPropertyDefault("DisableAllAutolinks");
			m_LoadActivityListGroupMaintenanceActions = element.Attributes.GetPropertyValue<bool>("LoadActivityListGroupMaintenanceActions");
			m_IsLoadActivityListGroupMaintenanceActionsDefault = element.Attributes.IsPropertyDefault("LoadActivityListGroupMaintenanceActions");
			m_IgnoreStandardActivityType = element.Attributes.GetPropertyValue<bool>("IgnoreStandardActivityType");
			m_IsIgnoreStandardActivityTypeDefault = element.Attributes.IsPropertyDefault("IgnoreStandardActivityType");
			m_IgnorePgmName = element.Attributes.GetPropertyValue<bool>("IgnorePgmName");
			m_IsIgnorePgmNameDefault = element.Attributes.IsPropertyDefault("IgnorePgmName");
			m_SetAuthorizationToWebComponents = element.Attributes.GetPropertyValue<bool>("SetAuthorizationToWebComponents");
			m_IsSetAuthorizationToWebComponentsDefault = element.Attributes.IsPropertyDefault("SetAuthorizationToWebComponents");
			m_ExportUserActivityType = element.Attributes.GetPropertyValue<string>("ExportUserActivityType");
			m_IsExportUserActivityTypeDefault = element.Attributes.IsPropertyDefault("ExportUserActivityType");
			m_ReportUserActivityType = element.Attributes.GetPropertyValue<string>("ReportUserActivityType");
			m_IsReportUserActivityTypeDefault = element.Attributes.IsPropertyDefault("ReportUserActivityType");
			m_OnlyIncludeCustomActivities = element.Attributes.GetPropertyValue<bool>("OnlyIncludeCustomActivities");
			m_IsOnlyIncludeCustomActivitiesDefault = element.Attributes.IsPropertyDefault("OnlyIncludeCustomActivities");
			m_SetAllowNonStandardFunctions = element.Attributes.GetPropertyValue<bool>("SetAllowNonStandardFunctions");
			m_IsSetAllowNonStandardFunctionsDefault = element.Attributes.IsPropertyDefault("SetAllowNonStandardFunctions");
			m_BackToWorkWithEnabled = element.Attributes.GetPropertyValue<bool>("BackToWorkWithEnabled");
			m_IsBackToWorkWithEnabledDefault = element.Attributes.IsPropertyDefault("BackToWorkWithEnabled");
			m_ComponentsUIGeneration = element.Attributes.GetPropertyValue<string>("ComponentsUIGeneration");
			m_IsComponentsUIGenerationDefault = element.Attributes.IsPropertyDefault("ComponentsUIGeneration");
            m_ComponentsDistributionDefault = element.Attributes.GetPropertyValue<string>("ComponentsDistributionDefault");
            m_IsComponentsDistributionDefaultDefault = element.Attributes.IsPropertyDefault("ComponentsDistributionDefault");
            m_GenerateHistoryComponent = element.Attributes.GetPropertyValue<bool>("GenerateHistoryComponent");
			m_IsGenerateHistoryComponentDefault = element.Attributes.IsPropertyDefault("GenerateHistoryComponent");
        }

        /// <summary>
        /// Runs in a fixed order: validate the element, call element.Initialize, set the
        /// PatternInstanceElementIsSerializing marker, write the non-default attributes, record the
        /// element's path, then reset the marker.
        /// </summary>
        internal void SaveTo(PatternInstanceElement element)
        {
            /* All external element validations must be done here. */
            if (element == null) throw new ArgumentNullException("element");
            // The type check comes before element.Initialize, so an element of another type is
            // rejected before it is modified.
            if (element.Type != "Template") throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "Template"));

            // Called before any attribute is written, so the SaveAttribute calls below act on the
            // element after this reset.
            element.Initialize();

            /* Inhibiting event handlers. */
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			// Values are passed as object. The bool and int fields box to non-null objects, so
			// only a string attribute can be skipped for being null.
			SaveAttribute(element, "WorkWithIsMain", m_WorkWithIsMain, m_IsWorkWithIsMainDefault);
			SaveAttribute(element, "IncludeWorkWithInMenu", m_IncludeWorkWithInMenu, m_IsIncludeWorkWithInMenuDefault);
			SaveAttribute(element, "TabsForParallelTransactions", m_TabsForParallelTransactions, m_IsTabsForParallelTransactionsDefault);
			SaveAttribute(element, "MaxRelatedComponents", m_MaxRelatedComponents, m_IsMaxRelatedComponentsDefault);
			SaveAttribute(element, "UseSessionStack", m_UseSessionStack, m_IsUseSessionStackDefault);
			SaveAttribute(element, "EntityManagerDescription", m_EntityManagerDescription, m_IsEntityManagerDescriptionDefault);
			SaveAttribute(element, "DisableAllAutolinks", m_DisableAllAutolinks, m_IsDisableAllAutolinksDefault);
			SaveAttribute(element, "LoadActivityListGroupMaintenanceActions", m_LoadActivityListGroupMaintenanceActions, m_IsLoadActivityListGroupMaintenanceActionsDefault);
			SaveAttribute(element, "IgnoreStandardActivityType", m_IgnoreStandardActivityType, m_IsIgnoreStandardActivityTypeDefault);
			SaveAttribute(element, "IgnorePgmName", m_IgnorePgmName, m_IsIgnorePgmNameDefault);
			SaveAttribute(element, "SetAuthorizationToWebComponents", m_SetAuthorizationToWebComponents, m_IsSetAuthorizationToWebComponentsDefault);
			SaveAttribute(element, "ExportUserActivityType", m_ExportUserActivityType, m_IsExportUserActivityTypeDefault);
			SaveAttribute(element, "ReportUserActivityType", m_ReportUserActivityType, m_IsReportUserActivityTypeDefault);
			SaveAttribute(element, "OnlyIncludeCustomActivities", m_OnlyIncludeCustomActivities, m_IsOnlyIncludeCustomActivitiesDefault);
			SaveAttribute(element, "SetAllowNonStandardFunctions", m_SetAllowNonStandardFunctions, m_IsSetAllowNonStandardFunctionsDefault);
			SaveAttribute(element, "BackToWorkWithEnabled", m_BackToWorkWithEnabled, m_IsBackToWorkWithEnabledDefault);
			SaveAttribute(element, "ComponentsUIGeneration", m_ComponentsUIGeneration, m_IsComponentsUIGenerationDefault);
            SaveAttribute(element, "ComponentsDistributionDefault", m_ComponentsDistributionDefault, m_IsComponentsDistributionDefaultDefault);
            SaveAttribute(element, "GenerateHistoryComponent", m_GenerateHistoryComponent, m_IsGenerateHistoryComponentDefault);

            // Read after the attributes are written, so the stored path reflects the element as it
            // stands after saving.
            InternalPath = element.InternalPath;
			/* Allowing event handlers. */
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
        }

        /// <summary>
        /// Writes an attribute only when it is flagged as not default and its value is not null.
        /// For example, after TabsForParallelTransactions = true the flag is false, so a boxed true
        /// is written silently. A string attribute set to null is skipped, even though its flag is
        /// false.
        /// </summary>
        private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
        {
            /* Default values must not be serialized. */
            if (!isAttDefault)
            {
                if (attValue != null)
                {
                    /* Invoking the native PatternInstance function. */
                    element.Attributes.SilentSetPropertyValue(attName, attValue);
                }
            }
        }

        /// <summary>
        /// Copies values through the public setters, so every attribute on the copy has its default
        /// flag cleared, and a SaveTo of the copy writes all non-null values.
        /// </summary>
        public SettingsTemplateElement Clone()
        {
            SettingsTemplateElement newElement = new SettingsTemplateElement();

			newElement.WorkWithIsMain = this.WorkWithIsMain;
			newElement.IncludeWorkWithInMenu = this.IncludeWorkWithInMenu;
			newElement.TabsForParallelTransactions = this.TabsForParallelTransactions;
			newElement.MaxRelatedComponents = this.MaxRelatedComponents;
			newElement.UseSessionStack = this.UseSessionStack;
			newElement.EntityManagerDescription = this.EntityManagerDescription;
			newElement.DisableAllAutolinks = this.DisableAllAutolinks;
			newElement.LoadActivityListGroupMaintenanceActions = this.LoadActivityListGroupMaintenanceActions;
			newElement.IgnoreStandardActivityType = this.IgnoreStandardActivityType;
			newElement.IgnorePgmName = this.IgnorePgmName;
			newElement.SetAuthorizationToWebComponents = this.SetAuthorizationToWebComponents;
			newElement.ExportUserActivityType = this.ExportUserActivityType;
			newElement.ReportUserActivityType = this.ReportUserActivityType;
			newElement.OnlyIncludeCustomActivities = this.OnlyIncludeCustomActivities;
			newElement.SetAllowNonStandardFunctions = this.SetAllowNonStandardFunctions;
			newElement.BackToWorkWithEnabled = this.BackToWorkWithEnabled;
			newElement.ComponentsUIGeneration = this.ComponentsUIGeneration;
            newElement.ComponentsDistributionDefault = this.ComponentsDistributionDefault;
            // ElementName, Parent and InternalPath are not copied. The copy keeps "<Unknown>", a
            // null Parent and a null InternalPath, so its Settings getter throws until a Parent is
            // assigned.
            newElement.GenerateHistoryComponent = this.GenerateHistoryComponent; 
            return newElement;
        }

        /// <summary>
        /// Explicit interface version that returns the typed copy made by the public Clone.
        /// </summary>
        IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
        {
            return Clone();
        }

        #region Access

        /// <summary>
        /// This element has no children, so only an empty path succeeds and returns this object.
        /// For ["Foo"], the first segment is taken as a child name and the call throws "Child 'Foo'
        /// not found in 'GarmeLin.GarroTix.SettingsTemplateElement'." A null list throws at
        /// path.Count.
        /// </summary>
        internal object GetElement(List<string> path)
        {
            /* Recursion end case. */
            if (path.Count == 0)
            {
                return this;
            }
            else
            {
                string name = path[0];

                /* Search failure. */
                throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", name, GetType()));
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Returns the fixed element type text that LoadFrom and SaveTo require, not the loaded
        /// ElementName.
        /// </summary>
        public override string ToString()
        {

            return "Template";
        }

        #endregion

    }
}
