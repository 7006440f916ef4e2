/*
 * Holds pattern-tool constants: help-page addresses, a helper that builds an address from a
 * numeric page id, a set of pattern GUIDs with a membership test, an event-log source name and
 * property-name keys. The only logic is GetLinkForPageId, which formats an id into the
 * LANVIRA_WIKI_PERMALINK template, and IsGeneratedByPattern, which checks a nullable GUID against
 * LanviRaPatternsGuids. Both are stateless; the GUID array is built once, when PatternsGuids is
 * first used.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using Artech.Packages.Patterns;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Strings = LanviRa.Utils.Helpers.Strings;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static class LanviRaPatternsConstants
	{

		/// <summary>
		/// Most entries are complete addresses; the int entries hold only an id, which
		/// GetLinkForPageId can turn into an address.
		/// </summary>
		public static class WikiLinks
		{
			public const string CALENDAR_DATES_NOT_CONTEXTUAL_DEFAULT = "http://wiki.tools.example/wiki/servlet/hwikibypageid?22564";    
			public const string PART_WAS_MODIFIED_MANUALLY = "http://wiki.tools.example/wiki/servlet/hwikibypageid?20288";
			public const string HOWTO_MANAGE_LANVIRA_LICENSES = "http://wiki.tools.example/wiki/servlet/hwikibypageid?20361";
			public const string HOWTO_UPGRADE_LANVIRA_LICENSES = "https://wiki.tools.example/wiki/servlet/wiki?20363";
			public const string STACK_DOCUMENTATION = "http://wiki.tools.example/wiki/servlet/hwikibypageid?20243";
			public const string SECURITY_LIBRARIES = "http://wiki.tools.example/wiki/servlet/hwikibypageid?20181";
			public const string GAM_INTEGRATION_MODULE_INSTALLATION = "http://wiki.tools.example/wiki/servlet/hwikibypageid?21416";
			public const string MISSING_MENU_RESOURCES = "http://wiki.tools.example/wiki/servlet/hwikibypageid?20382";		
			public const string MISSING_RALTAVIO_RESOURCES = "http://wiki.tools.example/wiki/servlet/hwikibypageid?20384";
			public const string OBJECT_IS_NOT_BASIC_LAYOUT = "http://wiki.tools.example/wiki/servlet/hwikibypageid?20802";
			public const string CONDITIONAL_CONFIRM_MISSING = "http://wiki.tools.example/wiki/servlet/hwikibypageid?20957";
			public const string CONFIRM_ACTION_MISSING_CODE = "http://wiki.tools.example/wiki/servlet/hwikibypageid?21012";
			public const string MULTIPLE_DELETE_NO_BC = "http://wiki.tools.example/wiki/servlet/hwikibypageid?21031";
			public const string NEW_ROW_SELECTION_HAS_NO_SELECTED_KEY = "http://wiki.tools.example/wiki/servlet/hwikibypageid?21033";
			public const string NESTED_COMPONENTS_IN_TABBED_VIEW = "http://wiki.tools.example/wiki/servlet/hwikibypageid?21158";
			public const string FILTERSUMMARY_TEXTBLOCK_MISSING = "http://wiki.tools.example/wiki/servlet/hwikibypageid?21166";
			public const string LANVIRA_MASTERPAGE_NO_APPLICATIONICON = "http://wiki.tools.example/wiki/servlet/hwikibypageid?21388";
			public const string LAYOUT_CONTENT_VIEW_SUPPORT = "http://wiki.tools.example/wiki/servlet/hwikibypageid?21391";
			public const string LAYOUT_BUSINES_ANALYSIS_SUPPORT = "http://wiki.tools.example/wiki/servlet/hwikibypageid?21392";
			public const string WW_TO_ES = "http://wiki.tools.example/wiki/servlet/hwikibypageid?20199";
			/// <summary>
			/// Template with one {0} slot, filled by GetLinkForPageId.
			/// </summary>
			public const string LANVIRA_WIKI_PERMALINK = "http://wiki.tools.example/wiki/servlet/hwikibypageid?{0}";
			public const string WIZARD_SDT_NOT_EMPTY = "http://wiki.tools.example/wiki/servlet/wiki?21514";
			public const string WIZARD_DEFINING_SDT = "http://wiki.tools.example/wiki/servlet/wiki?21520";
			public const string WIZARD_STEP_CONTAINS_PARM_RULE = "http://wiki.tools.example/wiki/servlet/wiki?21515";
			public const string WIZARD_STEP_MANUALY_MAINTAINED = "http://wiki.tools.example/wiki/servlet/wiki?21516";
			/// <summary>
			/// Passes the id to string.Format in the {0} slot; GetLinkForPageId(123) yields the
			/// template text ending in "?123". Any int, including zero or a negative, goes in
			/// unchanged.
			/// </summary>
			public static string GetLinkForPageId(int pageId)
			{
				return string.Format(LANVIRA_WIKI_PERMALINK, pageId);
			}
			public const string LAYOUT_SOCIAL_ACTIONS_SUPPORT = "http://wiki.tools.example/wiki/servlet/wiki?21610";
			public const string LAYOUT_DOES_NOT_SUPPORT_CSVIMPORT = "https://wiki.tools.example/wiki/wiki?22295";
			/// <summary>
			/// Ids, not addresses; each becomes an address only through GetLinkForPageId.
			/// </summary>
			public const int GRID_SETTINGS_CANNOT_BE_EMPTY_PAGEID = 22010;
			public const int SELECT_AN_OBJECT_TO_PREVIEW_PAGEID = 22123;
			public const int ELEMENT_RELATIVE_POSITION_SAME_CELL_WARNING = 22347;
			/// <summary>
			/// Already a full address, with text after the id, so it is not built through the
			/// template.
			/// </summary>
			public const string BASEDON_FILTER_ERROR = "https://wiki.tools.example/wiki/wiki?22369,Based+on+for+variable+X+not+supported+in+filters+error,";

            public const int MIGRATE_FROM_NON_RESPONSIVE = 22479;
        }

		public static class PatternsGuids
		{
			/// <summary>
			/// Returns false for null; otherwise true only when the value equals one of the four
			/// GUIDs in LanviRaPatternsGuids, checked with Linq Contains. WorkWithGUID is not in
			/// that array, so it yields false.
			/// </summary>
			public static bool IsGeneratedByPattern(Guid? parentGuid)
			{				
				{return parentGuid != null && LanviRaPatternsGuids.Contains(parentGuid.Value);}
			}

			public static readonly Guid FendaVioMakerGUID = new Guid("ce7b18b7-b5b0-4b27-8c21-b77743938ddf");
			public static readonly Guid WorkWithGUID = new Guid("78CECEFE-BE7D-4980-86CE-8D6E91FBA04B");
			/// <summary>
			/// Static initializers run in textual order, so FendaVioMakerGUID, declared above, is
			/// set before this array is built; moving this line above it would store Guid.Empty in
			/// its place.
			/// </summary>
			public static readonly Guid[] LanviRaPatternsGuids = { K2BPattern.EntityServices.Guid, LanviRa.Utils.Constants.ValriRexGUID, K2BPattern.Prompt.Guid, FendaVioMakerGUID };
		}

		public static class EventViewer
		{
			public const string ErrorSourceName = "LanviRa";
		}
		/// <summary>
		/// Property-name keys with mixed casing: camelCase for most, PascalCase for
		/// MasterPageObject, MoveToOverflowMenu and ArgumentsProperty.
		/// </summary>
		public static class Properties
		{
			public const string ConditionalRowClasses = "conditionalRowClasses";
			public const string ConditionalCellClasses = "conditionalCellClasses";
			public const string SemanticDateRangeSet = "semanticDateRangeSet";
			public const string ConditionAttributes = "conditionAttributes";
			public const string MasterPageObject = "MasterPageObject";
			public const string GenericFilterConditionAttributes = "genericFilterConditionAttributes";
			public const string Layout = "layout";
			public const string MoveToOverflowMenu = "MoveToOverflowMenu";
			public const string ArgumentsProperty = "ArgumentsProperty";
			public const string IncludeAggregation = "includeAggregation";			
			public const string DisplayIn = "displayIn";
			public const string AssociatedColumn = "associatedColumn";
			public const string RangeSelectorControl = "rangeSelectorControl";
		}

	}
}
