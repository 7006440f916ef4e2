/*
 * Holds string constants whose values match their own identifiers, because nameof yields just the
 * identifier's text. Renaming one of these constants therefore also changes the string that every
 * caller receives. Event and Help are set from literals instead, so renaming them leaves their
 * values alone. There are no methods or state, only compile-time values that callers read
 * directly.
 */
using System;

namespace LanviRa.Resources
{
    /// <summary>
    /// These are const fields, so the compiler copies each value into every assembly that reads it.
    /// If a value changes, those assemblies must be rebuilt or they keep the old text.
    /// </summary>
    public static class Icons
    {
        /// <summary>
        /// nameof(Action) gives the text "Action", so the constant equals its own name. Every
        /// nameof line below follows the same pattern.
        /// </summary>
        public const string Action = nameof(Action);
        public const string Actions = nameof(Actions);
        public const string AdvancedFilters = nameof(AdvancedFilters);
        public const string Attribute = nameof(Attribute);
        public const string Attributes = nameof(Attributes);
        public const string AutomaticRule = nameof(AutomaticRule);
        public const string BasicLayout = nameof(BasicLayout);
        public const string BusinessAnalysisView = nameof(BusinessAnalysisView);
        public const string Calendar = nameof(Calendar);
        public const string Column = nameof(Column);
        public const string Columns = nameof(Columns);
        public const string ComponentsTable = nameof(ComponentsTable);
        public const string ControlInfo = nameof(ControlInfo);
        public const string DataProvider = nameof(DataProvider);
        public const string DataSelector = nameof(DataSelector);
        public const string EmbeddedPage = nameof(EmbeddedPage);
        public const string EntityManager = nameof(EntityManager);
        public const string EntityManagerWarning = nameof(EntityManagerWarning);
        /// <summary>
        /// The underscore stays in the value, so this constant is "Entity_Summary", not
        /// "EntitySummary".
        /// </summary>
        public const string Entity_Summary = nameof(Entity_Summary);
        /// <summary>
        /// This literal holds the same text nameof would give, but it is fixed. Renaming the field
        /// keeps the value "Event", unlike the fields around it.
        /// </summary>
        public const string Event = "Event";
        public const string Events = nameof(Events);
        public const string Filters = nameof(Filters);
        public const string Folder = nameof(Folder);
        public const string FreeStyleGrid = nameof(FreeStyleGrid);
        public const string Grid = nameof(Grid);
        public const string GridColumns = nameof(GridColumns);
        public const string Group = nameof(Group);
        /// <summary>
        /// The value is lowercase "help", unlike the identifier Help. A case-sensitive comparison
        /// against "Help" will not match it.
        /// </summary>
        public const string Help = "help";
        public const string Image = nameof(Image);
        public const string InvisibleAtt = nameof(InvisibleAtt);
        public const string InvisibleSDTItem = nameof(InvisibleSDTItem);
        public const string InvisibleVar = nameof(InvisibleVar);
        /// <summary>
        /// Inside this class, nameof(LanviRa) just yields "LanviRa". The result is the same whether
        /// the name refers to the constant or the namespace.
        /// </summary>
        public const string LanviRa = nameof(LanviRa);
        public const string Layout = nameof(Layout);
        public const string LayoutContent = nameof(LayoutContent);
        public const string LayoutGrid = nameof(LayoutGrid);
        public const string LineSeparator = nameof(LineSeparator);
        public const string Link = nameof(Link);
        public const string MenuLevel = nameof(MenuLevel);
        public const string Modes = nameof(Modes);
        public const string NoSkipAtt = nameof(NoSkipAtt);
        public const string NoSkipRequiredAtt = nameof(NoSkipRequiredAtt);
        public const string NoSkipRequiredVar = nameof(NoSkipRequiredVar);
        public const string NoSkipVar = nameof(NoSkipVar);
        public const string Order = nameof(Order);
        public const string Orders = nameof(Orders);
        public const string Parameter = nameof(Parameter);
        public const string Parameters = nameof(Parameters);
        public const string Popover = nameof(Popover);
        public const string Procedure = nameof(Procedure);
        public const string Prompt = nameof(Prompt);
        public const string QueryViewer = nameof(QueryViewer);
        public const string Refresh = nameof(Refresh);
        public const string RequiredAtt = nameof(RequiredAtt);
        public const string RequiredVar = nameof(RequiredVar);
        /// <summary>
        /// Letter case is kept exactly as written, so the value is "SDDynamicLayout".
        /// Case-sensitive lookups must use the same capitals.
        /// </summary>
        public const string SDDynamicLayout = nameof(SDDynamicLayout);
        public const string SDPanel = nameof(SDPanel);
        public const string SDTField = nameof(SDTField);
        public const string SDTItemRequired = nameof(SDTItemRequired);
        public const string SDTItemSameRow = nameof(SDTItemSameRow);
        public const string SDTItemSameRowRequired = nameof(SDTItemSameRowRequired);
        public const string SdtLevelCollection = nameof(SdtLevelCollection);
        public const string SelectionSummary = nameof(SelectionSummary);
        public const string StatusWarning = nameof(StatusWarning);
        public const string Step = nameof(Step);
        /// <summary>
        /// The value is "Steps_wizard", keeping the underscore and the lowercase w.
        /// </summary>
        public const string Steps_wizard = nameof(Steps_wizard);
        public const string Tab = nameof(Tab);
        public const string Tabs = nameof(Tabs);
        public const string Template = nameof(Template);
        public const string Textblock = nameof(Textblock);
        public const string Theme = nameof(Theme);
        public const string Transaction = nameof(Transaction);
        public const string UserRegion = nameof(UserRegion);
        public const string Variable = nameof(Variable);
        public const string WebComponentControl = nameof(WebComponentControl);
        public const string WebComponentObject = nameof(WebComponentObject);
        public const string WebComponentWarning = nameof(WebComponentWarning);
        public const string WebDynamicLayout = nameof(WebDynamicLayout);
        public const string WebPanel = nameof(WebPanel);
        public const string WebPanelWarning = nameof(WebPanelWarning);
        /// <summary>
        /// The value is "Wizard_main", with the underscore and lowercase m unchanged.
        /// </summary>
        public const string Wizard_main = nameof(Wizard_main);
        /// <summary>
        /// The value is "SDT". It is placed after Wizard_main, outside the alphabetical order of
        /// the fields above.
        /// </summary>
        public const string SDT = nameof(SDT);
    }
}
