/*
 * Holds the fixed names of knowledge-base objects as string constants, grouped into nested static
 * classes by kind: structured types, procedures, data providers, domains, images and web
 * components. Two helper methods in Procedures look up a procedure by one of these names and
 * report whether it exists in a model. Most names are plain identifiers. Others are dotted, and
 * some carry a comma-separated second part. All are kept verbatim, so editing a value changes
 * which object any lookup by that name finds.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using LanviRa.Utils.Helpers;
using System.Web;
using LanviRa.Resources;
using static LanviRa.Utils.BasicObjectNames;
using Artech.Common.Collections;
using System.Windows.Forms;
using LanviRa.Utils.PropertiesDefinition;
using System.Globalization;
using Artech.Common.Helpers.Structure;

namespace LanviRa.Utils
{
	public static class BasicObjectNames
	{
		/// <summary>
		/// The constants at this outer level are used without a nested group prefix.
		/// </summary>
		public const string GridSettingsDefaultLayoutObject = "DefaultGridSettings";
		/// <summary>
		/// These four procedure names are full dotted names rather than bare identifiers, like the
		/// dotted entries in Procedures below.
		/// </summary>
		public const string GetGridViewsProcedure = "LanviRa.IntegrationProcedures.GetGridViews";
		public const string LoadGridViewProcedure = "LanviRa.IntegrationProcedures.LoadGridView";
		public const string deleteGridViewProcedure = "LanviRa.IntegrationProcedures.DeleteGridView";
		public const string SaveCurrentGridViewProcedure = "LanviRa.IntegrationProcedures.SaveCurrentGridView";

		/// <summary>
		/// Several dotted entries here extend a sibling entry's name with one more segment, such as
		/// "SELDAZOGridTotals" and "SELDAZOGridTotals.Column". The two must change together.
		/// </summary>
		public static class SDTNames
		{
			public const string GridStateSDTName = "SELDAZOGridState";
			public const string FilterValuesSDTLevelName = "SELDAZOGridState.FilterValue";
			public const string SELDAZOGridTotals = "SELDAZOGridTotals";
			public const string SELDAZOGridTotalsItem = "SELDAZOGridTotals.Column";
			public const string SELDAZOGridConfigurationSDTName = "SELDAZOGridConfiguration";
			public const string SELDAZOColumnsSDTName = "SELDAZOGridColumns";
			public const string SELDAZOColumnsSDTLevelName = "SELDAZOGridColumns.SELDAZOGridColumnsItem";
			public const string ColumnsInfo = "SELDAZOGridColumnInfo";
			public const string ColumnsInfoItem = "SELDAZOGridColumnInfo.Column";
			public const string SELDAZOGridOrders = "SELDAZOGridOrders";
			public const string SELDAZOGridOrdersItem = "SELDAZOGridOrders.SELDAZOGridOrdersItem";
			public const string SELDAZOValueDescriptionCollection = "SELDAZOValueDescriptionCollection";
			public const string SELDAZOValueDescriptionCollectionItem = "SELDAZOValueDescriptionCollection.Item";
			public const string SELDAZOFilterValuesSDT = "SELDAZOFilterValuesSDT";
			public const string SELDAZOFilterValuesSDTItem = "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem";
			/// <summary>
			/// This is a three-segment name that builds on SELDAZOFilterValuesSDTItem's two
			/// segments.
			/// </summary>
			public const string SELDAZOFilterValuesSDTItemMultipleValueItem = "SELDAZOFilterValuesSDT.SELDAZOFilterValuesSDTItem.MultipleValuesItem";
			public const string SELDAZONumericRangeSet = "SELDAZONumericRangeSet";
			public const string SELDAZONumericRangeSetItem = "SELDAZONumericRangeSet.Item";
			public const string SELDAZODateRangeSet = "SELDAZODatetimeRangeSet";
			public const string SELDAZODateRangeSetItem = "SELDAZODatetimeRangeSet.Item";
			public const string SavedGridView = "SavedGridViewSDT";
			public const string SELDAZOAttributeValue = "SELDAZOAttributeValue";
			/// <summary>
			/// This entry has the form "name, qualifier", unlike the bare names around it. The
			/// whole string, comma included, is the constant's value.
			/// </summary>
			public const string TransactionEventArgs = "TransactionEventArgs, LanviRa.TransactionUtils";
			public const string SELDAZOAttributeValueItem = "SELDAZOAttributeValue.Item";
			/// <summary>
			/// The constant names here start with one prefix, but their values start with a
			/// different one. Code that uses the constant gets the value, not the field name.
			/// </summary>
			public const string SELDAZOExtendedGridMetadata = "K2BT_ExtendedGridMetadata";
			public const string SELDAZOExtendedGridMetadataColumn = "K2BT_ExtendedGridMetadata.Column";
			public const string SELDAZOExtendedGridMetadataActionGroup = "K2BT_ExtendedGridMetadata.ActionGroup";
			public const string SELDAZOExtendedGridMetadataColumnGroup = "K2BT_ExtendedGridMetadata.ColumnGroup";
			public const string SELDAZOExtendedGridMetadataAggregations = "K2BT_ExtendedGridMetadata.Column.Aggregation";
			public const string K2BT_CSVImportParameters = "K2BT_CSVImportParameters";
			/// <summary>
			/// The five calendar-related entries share the same ", LanviRa.Controls.Calendar"
			/// suffix.
			/// </summary>
			public const string SetPeriodAppointmentsParms = "SetPeriodAppointmentsParm, LanviRa.Controls.Calendar";
			public const string Calendars = "Calendars, LanviRa.Controls.Calendar";
			public const string Calendar = "Calendars.Calendar, LanviRa.Controls.Calendar";
			/// <summary>
			/// Unlike its neighbours, this is a static readonly field, not a const. Callers read it
			/// at run time instead of having the text compiled into them, and it cannot be used
			/// where a constant expression is required.
			/// </summary>
			public readonly static string CalendarItem = "CalendarItem, LanviRa.Controls.Calendar";
			/// <summary>
			/// This holds the same type name as CalendarItem but without the comma-separated
			/// suffix.
			/// </summary>
			public const string CalendarItemNameLocalInModule = "CalendarItem";
			public const string CalendarAction = "CalendarItem.ActionsItem, LanviRa.Controls.Calendar";
			public const string MultiLevelMenu = "SELDAZOMultiLevelMenu";
			public const string MultiLevelMenuItem = "SELDAZOMultiLevelMenu.SELDAZOMultiLevelMenuItem";
			/// <summary>
			/// PillDataType uses the "name, qualifier" form, while PillDataTypeQualifiedName spells
			/// the same pill type as a single dotted name.
			/// </summary>
			public const string PillDataType = "Pill, LanviRa.Controls.Pill";
			public const string PillDataTypeQualifiedName = "LanviRa.Controls.Pill.Pill";
		}

		/// <summary>
		/// Mixes bare procedure names with full dotted ones, and adds existence checks for two of
		/// the dotted ones.
		/// </summary>
		public static class Procedures
		{
			public const string SELDAZOGetTrnContextByName = "SELDAZOGetTrnContextByName";
			public const string SELDAZOSetTrnContextByName = "SELDAZOSetTrnContextByName";
			public const string LanviRaMsg = "LanviRaMsg";

			public const string ShouldShowNotificationsModuleInUI = "LanviRa.IntegrationProcedures.ShouldShowNotificationsModuleInUI";
			public const string ShouldShowCommentsModuleInUI = "LanviRa.IntegrationProcedures.ShouldShowCommentsModuleInUI";
			public const string GetDatetimeISO8601Format = "LanviRa.Utils.Date.GetDatetimeISO8601Format";

			/// <summary>
			/// The full dotted string goes into QualifiedName, and Procedure.Get is asked for it in
			/// the given model. A null result means no such procedure, so the method returns false.
			/// </summary>
			public static bool ProcedureShouldShowNotificationsModuleInUIExists(KBModel model)
			{
				return Artech.Genexus.Common.Objects.Procedure.Get(model, new QualifiedName(ShouldShowNotificationsModuleInUI)) != null;
			}

			/// <summary>
			/// Works the same way as ProcedureShouldShowNotificationsModuleInUIExists, but for the
			/// comments procedure name.
			/// </summary>
			public static bool ProcedureShouldShowCommentsModuleInUIExists(KBModel model)
			{
				return Artech.Genexus.Common.Objects.Procedure.Get(model, new QualifiedName(ShouldShowCommentsModuleInUI)) != null;
			}
		}

		/// <summary>
		/// K2BT_ColorOptionPickerSample differs from its two siblings: its value is a dotted name
		/// that does not match the field name.
		/// </summary>
		public static class DataProviders
		{
			public const string K2BT_ImageRegionSelectorTheaterSample = "K2BT_ImageRegionSelectorTheaterSample";
            public const string K2BT_DaysPeriodsBackwardsDatetimeRangeProvider = "K2BT_DaysPeriodsBackwardsDatetimeRangeProvider";
            public const string K2BT_ColorOptionPickerSample = "LanviRa.ControlTypes.ColorOptionPicker.Sample";
        }

		/// <summary>
		/// LanviRaMessageType and AttributeValueType have different forms: one is a bare name and
		/// the other is dotted.
		/// </summary>
		public static class Domains
		{
			public const string LargeId = "LanviRa.K2BT_LargeId";
			public const string CalendarViewOptions = "LanviRa.Controls.Calendar.ContentViewOption";
			public const string LanviRaMessageType = "LanviRaMessageType";
			public const string AttributeValueType = "LanviRa.AttributeValueType";

			/// <summary>
			/// These are the four value names of the message-type domain. The text must match the
			/// domain's values exactly.
			/// </summary>
			public static class LanviRaMessageTypeValues
			{
				public const string Info = "Info";
				public const string Success = "Success";
				public const string Error = "Error";
				public const string Warning = "Warning";
			}
		}

		/// <summary>
		/// Image object names for the action and view buttons. CalendarViewButton is the only
		/// lower-case name without the shared prefix.
		/// </summary>
		public static class Images
		{
			public const string Insert = "SELDAZOActionInsert";
			public const string Update = "SELDAZOActionUpdate";
			public const string Delete = "SELDAZOActionDelete";
			public const string Display = "SELDAZOActionDisplay";
			public const string GridViewButton = "SELDAZOGridView";
			public const string BusinessAnalysisViewButton = "SELDAZOBusinessAnalysisView";
			public const string LayoutContentViewButton = "SELDAZOLayoutContentView";
			public const string CalendarViewButton = "calendar";
		}

		/// <summary>
		/// This group holds a single placeholder component name.
		/// </summary>
		public static class WebComponents
		{
			public const string LanviRaComponentPlaceHolder = "LanviRaComponentPlaceHolder";
		}
	}
}
