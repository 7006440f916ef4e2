/*
 * Gathers the fixed strings, GUIDs, enums and a few computed values that the add-on shares: module
 * and product names, package and editor GUIDs, property names and categories, CSS class names,
 * event names, theme lists and generator numbers. Constants is a plain class of static members,
 * and its nested classes only group related values and hold no state. Many GUIDs appear twice,
 * once as a const string and once as a static readonly Guid parsed from the same literal, so each
 * pair must be edited together. Static readonly fields are initialized in the order they are
 * written, which matters where one field is built from another.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Linq;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Events;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using System.Drawing;
using System.IO;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using LanviRa.Utils;
using Artech.Common.Properties;
using System.Diagnostics;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Common;
using Artech.Architecture.BL.Framework;
using System.Diagnostics.CodeAnalysis;
using Artech.Genexus.Common.Helpers;

namespace LanviRa.Utils
{
	public class Constants
	{
		/// <summary>
		/// Following the dotted-name form used in CommonObjects, the second value places
		/// IntegrationProcedures inside the LanviRa module.
		/// </summary>
		public const string GxModuleName = "GeneXus";
		public const string IntegrationProceduresModuleName = "LanviRa.IntegrationProcedures";

		/// <summary>
		/// This is a verbatim string, so the single backslash is a literal Windows path separator,
		/// not an escape.
		/// </summary>
		public const string ToolsRelativeDirectory = @"Packages\LanviRa";
        /// <summary>
        /// Computed on every read from the environment's install directory. With an install
        /// directory of C:\GX, it gives C:\GX\Packages\LanviRa.
        /// </summary>
        public static string ToolsDirectory => Path.Combine(Artech.Architecture.Common.Services.Context.InstallDirectory, ToolsRelativeDirectory);

		/// <summary>
		/// The data- prefix makes this a custom data attribute under the HTML standard.
		/// </summary>
		public const string ImageObjectHtmlAttribute = "data-gx-imageobject";

		public const string  UserControl = "UserControl";
		public const string Part = "Part";

		public const string DefaultDatastoreName = "Default";

		/// <summary>
		/// Only the string form exists for this GUID; no Guid field is parsed from it here.
		/// </summary>
		public const string GeneXusRootModuleGuidString = "afa47377-41d5-4ae8-9755-6f53150aa361";

		/// <summary>
		/// A const string can appear in attribute arguments, where a Guid cannot, which is why
		/// GUIDs here come both as strings and as parsed Guid fields. The Guid below repeats the
		/// literal rather than parsing ObjectDesignerPackageGuidString, so a change to one must be
		/// copied to the other.
		/// </summary>
		public const string ObjectDesignerPackageGuidString = "be15a055-f4cc-408a-9218-c71184d2bc61";
		public static readonly Guid ObjectDesignerPackageGuid = new Guid("be15a055-f4cc-408a-9218-c71184d2bc61");
		#region LanviRa
		/// <summary>
		/// Each string below has a Guid counterpart later in this region, built from the same
		/// literal. GarroTix and RaltaVio differ only in the last hex digit (eb1 against eb6), so
		/// take care when copying either one.
		/// </summary>
		public const string FendaVioGuidString = "ce7b18b7-b5b0-4b27-8c21-b77743938ddf";
		public const string GarroTixGuidString = "589d4b49-e3f9-4d49-aaf4-fad023028eb1";
		public const string ValriRexGuidString = "bcc946b1-3fe3-4980-8948-42574dc14209";
		public const string RaltaVioGuidString = "589d4b49-e3f9-4d49-aaf4-fad023028eb6";
		public const string WebPanelDesignerGeneratorGuidString = "562b39a3-dde2-4349-9252-e9e69090c53e";
		public const string SDDesignerGeneratorGuidString = "a84e76c6-ccf5-4b03-a9d2-7c31c3d717e6";
		public const string SELDAZOGeneralSettingsGuidString = "75a2b955-749a-3f29-99e0-aec666f802a2";
		public static readonly Guid FendaVioGUID = new Guid("ce7b18b7-b5b0-4b27-8c21-b77743938ddf");
		public static readonly Guid GarroTixGUID = new Guid("589d4b49-e3f9-4d49-aaf4-fad023028eb1");
		public static readonly Guid ValriRexGUID = new Guid("bcc946b1-3fe3-4980-8948-42574dc14209");
		public static readonly Guid RaltaVioGUID = new Guid("589d4b49-e3f9-4d49-aaf4-fad023028eb6");
		public static readonly Guid WebPanelDesignerGeneratorGUID = new Guid("562b39a3-dde2-4349-9252-e9e69090c53e");
		public static readonly Guid SDDesignerGeneratorGUID = new Guid("a84e76c6-ccf5-4b03-a9d2-7c31c3d717e6");
		public static readonly Guid SELDAZOGeneralSettingsGUID = new Guid("75a2b955-749a-3f29-99e0-aec666f802a2");
        #endregion
        public const string FormDesignerPackageGuidString = "3a18429a-bbea-455f-b0c1-7a7a70494799";
        public const string FormDesignerPartGuidString = "0b6c8a65-e172-4196-a2b6-abd64ebd96d6";
        public const string DataUnitGuidString = "8077e7d5-b510-43b6-b0a9-dff1d8c1f44d";
        public const string ServicesDefinitionGuidString = "3c2a6d5b-6573-469c-9961-0bba29993c74";
        public static readonly Guid FormDesignerPackageGUID = new Guid("3a18429a-bbea-455f-b0c1-7a7a70494799");
        public static readonly Guid FormDesignerPartGUID = new Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6");
        /// <summary>
        /// WorkWithDevicesGuid has no string partner in this block; its string form,
        /// WorkWithDevicesGuidString, sits in the Audit region. Both are uppercase, which Guid
        /// parsing accepts. Guid.ToString() returns lowercase, however, so a case-sensitive
        /// comparison of that string with a formatted Guid would not match.
        /// </summary>
        public static readonly Guid WorkWithDevicesGuid = new Guid("15CF49B5-FC38-4899-91B5-395D02D79889");
        public static readonly Guid DataUnitGUID = new Guid("8077e7d5-b510-43b6-b0a9-dff1d8c1f44d");
        public static readonly Guid ServicesDefinitionGUID = new Guid("3c2a6d5b-6573-469c-9961-0bba29993c74");

        public static readonly Guid GXOutputToolBarGUID = new Guid("59CE53BC-F419-402b-AC09-AC275ED21AB9");
        /// <summary>
        /// This relies on FormDesignerPackageGUID being declared earlier in the file. Static field
        /// initializers run in textual order, so if this line moved above it, the key would be
        /// built from Guid.Empty.
        /// </summary>
        public static readonly CommandKey UpdateWebPanelsCommand = new CommandKey(FormDesignerPackageGUID, "UpdatePanels");
		
		public const string BasicLayoutWebName = "BasicLayoutWeb";
		public const string LayoutTypePropertyName = "LanviRa_LayoutType";

		#region Versioning
		private const string _version = "Version";
		private const string _lanvira = "LanviRa";
		private const string _k2baudit = "SELDAZO Audit";

		/// <summary>
		/// This yields the category path "Version\LanviRa", and the audit category below becomes
		/// "Version\LanviRa\SELDAZO Audit".
		/// </summary>
		public const string ToolsVersionRootCategory = _version + @"\" + _lanvira;
		public const string AuditVersionRootCategory = ToolsVersionRootCategory + @"\" + _k2baudit;
		#endregion

		#region Product name
		/// <summary>
		/// AuditProductName has the same text as the private _k2baudit segment used in
		/// AuditVersionRootCategory, but the two are written separately, so changing one does not
		/// change the other.
		/// </summary>
		public const string LanviRaProductName = "SELDAZO Tools";
		public const string AuditProductName = "SELDAZO Audit";
		public const string DataUnitProductName = "LanviRa Data Unit";
		public const string ServiceDefinitionProductName = "LanviRa Service Definition";

        public const string ActivityLogProductName = "SELDAZO Activity Log";
        public const string ActivityLogAnalyzerProductName = "SELDAZO Activity Log Analyzer";
        #endregion	

        #region ActivityLogProperties
        /// <summary>
        /// ActivityLogPropertiesCategory is the relative category placed under Object. It is
        /// written out as a literal rather than built from ActivityLogPropertiesRelativeCategory,
        /// so changing one means changing both.
        /// </summary>
        public const string ActivityLogPropertiesRelativeCategory = "SELDAZO Activity Log";
        public const string ActivityLogPropertiesCategory = @"Object\SELDAZO Activity Log";
        /// <summary>
        /// Each property has a name, a display name and usually a description. The Name values are
        /// the identifiers, while the DisplayName and Description values are free text.
        /// </summary>
        public const string ActivityLogPropertyName = "SELDAZOActivityLog";
        public const string OldActivityLogPropertyName = "ActivityLogValue";
        public const string ActivityLogPropertyDisplayName = "Activity log";
        public const string ActivityLogDefaultItemsPropertyName = "SELDAZOActivityLogDefaultItems";
        public const string ActivityLogDefaultItemsPropertyDisplayName = "Activity log default items";
        public const string ActivityLogDefaultItemsPropertyDescription = "Choose what items are added to the log entry by default.";
        public const string ActivityLogItemsPropertyName = "SELDAZOActivityLogItems";
        public const string ActivityLogItemsPropertyDisplayName = "Activity log items";
        public const string ActivityLogItemsPropertyDescription = "Type in the items that must be added to the log entry.";
        public const string ActivityLogClassPropertyName = "SELDAZOActivityLogClass";
        public const string ActivityLogClassPropertyDisplayName = "Activity log class";
        public const string ActivityLogClassPropertyDescription = "Select the class for activity log entries.";
        #endregion

        #region AttributeContainerType
        /// <summary>
        /// These fields are static readonly rather than const, so other assemblies read them at run
        /// time instead of copying the value at compile time. AttributeContainerTable has the same
        /// text as ClassNames.AttributeContainer.
        /// </summary>
        public class ControlPrefix
		{
			public static readonly string AttributeContainerTable = "LanviRaTable_AttributeContainer";
            public static readonly string VariableContainerTable = "LanviRaTable_VariableContainer";
		}
        #endregion

        #region AuditUI
        public const string AuditUIPackageGuidString = "bf5ce710-6999-4e70-9ed8-a8ac4017827d";
        public const string AuditTransactionSelectorToolWindowGuidString = "91704b9b-418f-3020-826f-2d2fce3b4e24";
        public static readonly Guid AuditUIPackageGUID = new Guid("bf5ce710-6999-4e70-9ed8-a8ac4017827d");
		public static readonly Guid AuditTransactionSelectorToolWindowGUID = new Guid("91704b9b-418f-3020-826f-2d2fce3b4e24");
		#endregion
		public static class KeywordsInName
		{
			/// <summary>
			/// The angle brackets are part of the value.
			/// </summary>
			public const string ObjectName = "<ObjectName>";
		}
		#region Audit
		/// <summary>
		/// Differs from SELDAZOGeneralSettingsGuidString only in the last digit; each identifies a
		/// separate settings object.
		/// </summary>
		public const string AuditSettingsGuidString = "75a2b955-749a-3f29-99e0-aec666f802a0";
		public static readonly Guid AuditSettingsGUID = new Guid("75a2b955-749a-3f29-99e0-aec666f802a0");
		public const string AuditSettingsObjectDescriptorName = "K2Baudit";
		public const string AuditSettingsObjectName = "Settings";
		public const string AuditSettingsObjectDescription = "SELDAZO Audit";
		/// <summary>
		/// This is built from the name Settings, the same text as AuditSettingsObjectName, and from
		/// AuditSettingsGUID, which is declared above it and so is already set when this
		/// initializer runs.
		/// </summary>
		public static ObjectDefinition AuditSettingsObject = new ObjectDefinition("Settings", AuditSettingsGUID);
		public const string AuditPackageGuidString = "644bb468-612e-480d-baec-c2510b4c9c85";
		public static readonly Guid AuditPackageGUID = new Guid("644bb468-612e-480d-baec-c2510b4c9c85");
		public const string WorkWithDevicesGuidString = "15CF49B5-FC38-4899-91B5-395D02D79889";
        #endregion
        public static class SELDAZOAudit
        {
            public const string ModuleName = "SELDAZOAudit";
        }
        /// <summary>
        /// This holds only a file name, with no directory part.
        /// </summary>
        public static readonly string previewStaticMapsFile = "PreviewStaticMaps.xml";
        public static class EntityServicesNode
		{
			public const string Action = "action";
		}
		public static class Domains
		{
			/// <summary>
			/// This is a qualified domain name whose module prefix equals GxModuleName.
			/// </summary>
			public const string ObjectName = "GeneXus.ObjectName";
		}
		public static class WebAttributeNames
		{
			public const string UserControl = "ucw";
			public const string ControlName = "controlName";
		}
		public class ExternalObjects
		{
			public const string K2BT_JavaScriptWindowObject = "K2BT_JavaScriptWindowObject";
		}
		/// <summary>
		/// True is 1 and False is 2, so default(GXBooleanProperty), like a field left
		/// uninitialized, has the value 0, which names neither member. Casting a stored 1 gives
		/// True, and 2 gives False.
		/// </summary>
		public enum GXBooleanProperty
		{
			True = 1,
			False = 2
		}
		/// <summary>
		/// Every member has an explicit number from 0 to 15 with no gaps, so reordering members
		/// leaves their values unchanged, and default(LayoutType_Enum) is WorkWith. A new member
		/// needs a number not already used, such as 16.
		/// </summary>
		public enum LayoutType_Enum
		{
			WorkWith = 0,
			EntityManager = 1,
			General = 2,
			SubWorkWith = 3,
			TwoPaneWorkWith = 4,
			TwoPaneSubWorkWith = 5,
			Prompt = 6,
			WebPanelDesigner = 7,
			WizardLayout = 8,
            GridSettings = 9,
            ImportPreview = 10,
            CollectionView = 11,
			BasicPELRETEC_500 = 12,
			// KBViewTable: the settings adapter of part 011 (GarmeLin.RaltaVio) marks old rule layouts with it.
			KBViewTable = 13,
			// Form and Grid: the layout preview of part 018 (LanviRa.KBUtilities) shows a sample laid out as a form or a grid.
			Form = 14,
			Grid = 15
		}
		public class EventNamePrefix{
			/// <summary>
			/// The value ends with an underscore, so a suffix can be appended directly.
			/// </summary>
			public const string ToggleGridViewPrefix = "ToggleContentView_";
		}

		public static readonly Guid GlobalEventsGUID = new Guid("b85f805c-135e-4b7d-a3aa-54051411d409");
		public static readonly string GlobalEventsName = "GlobalEvents";
		/// <summary>
		/// This depends on GlobalEventsName being initialized on the line above. string.Concat
		/// treats null as empty, so if the two lines were swapped, the result would be General.
		/// instead of General.GlobalEvents.
		/// </summary>
		public static readonly string GlobalEventsQualifiedName = string.Concat("General.", GlobalEventsName);

		public static class EventNames
		{
			public const string Event = "Event";
			public const string OnClick = "onClickEvent";
			/// <summary>
			/// The single quotes are part of this value, unlike the other two names.
			/// </summary>
			public const string SaveGridSettings = "'SaveGridSettings'";

		}

		public class PropertyNames
		{
			public const string AuditKbRole = "SELDAZOAuditKbRole";
			public const string ActivityLogKbRole = "SELDAZOActivityLogKbRole";
			public const string RowSelection = "RowSelection";
			public const string Layout = "Layout";
			public const string AutoResize = "AutoResize";
			public const string AutoResizeType = "AutoResizeType";
			public const string Width = "Width";
			public const string Height = "Height";
		}

		/// <summary>
		/// Categories are backslash-separated paths: Export lies under Behavior, and the four
		/// option categories lie under Output. RootItem is the only value ending in a backslash.
		/// </summary>
		public class PropertyCategories
		{
			public const string RootItem = @"root\";
			public const string DataBindings = @"Data Bindings";
			public const string Appearance = @"Appearance";
			public const string Behavior = @"Behavior";
			public const string Export = @"Behavior\Export";
			public const string Output = @"Output";
			public const string CardOptions = @"Output\Card options";
			public const string MapOptions = @"Output\Map options";
			public const string ChartOptions = @"Output\Chart options";
			public const string PivotAndTableOptions = @"Output\Pivot table and table options";

			/// <summary>
			/// A protected constructor blocks construction from outside the class while still
			/// letting a derived class call it.
			/// </summary>
			protected PropertyCategories()
			{
			}
		}

		public static readonly string AnyThemeName = "Any";

        /// <summary>
        /// The values mix the K2BT_, LanviRaTable_ and LanviRaButton_ forms with unprefixed ones,
        /// so each must be used exactly as written. AttributeContainer repeats
        /// ControlPrefix.AttributeContainerTable.
        /// </summary>
        public static class ClassNames
		{
			public const string SimpleGrid = "K2BT_SG";
			public const string NoGridArea = "K2BT_NGA";
			public const string SameCellMultipleItemsContainer = "K2BT_CellMultipleItems";
			public const string SameCellDescripionLeft = "K2BT_CellDescriptionLeft";
			public const string MultipleFilterComboGrid = "K2BT_MFCL";
			public const string MultipleFilterListGrid = "K2BT_MFLG";
			public const string MultipleFilterComboDownArrow = "K2BT_MFCDA";
			public const string DateRangeFilterMainDefinitionTable = "K2BT_DRFMDT";
			public const string AttributeContainer = "LanviRaTable_AttributeContainer";
			public const string AttributeWithTopLabelContainer = "LanviRaTable_TopAttributeContainer";
			public const string MainAttributeWithLeftLabelContainer = "K2BT_LeftAttributeContainer";
			public const string AttributeWithLeftLabelContainer = "K2BT_DescriptionLeftFieldContainer";
			public const string ImageAction = "Image_Action";
			public const string NotificationsTobble = "K2BT_NotificationToggle";
			public const string SideLabel = "SideLabel";
			public const string LeftLabel = "LeftLabel";
			public const string RightLabel = "RightLabel";
			public const string AttributeRequiredLabel = "Attribute_RequiredLabel";
            public const string LabelLeft = "K2BT_LabelLeft";
            public const string LabelTop = "K2BT_LabelTop";
			public const string K2BT_TagsCollectionFilter_SelectContainer = "K2BT_TagsCollectionFilter_SelectContainer";
			public const string AttributeWithSeparateTopDescriptionContainer = "K2BT_FormGroup";
			public const string RangeFilterListManual = "K2BT_RangeFilterListManual";
			public const string ListViewerItemSelected = "K2BT_ListViewerItemSelected";
			public const string PrimaryButton = "LanviRaButton_MainAction";
			public const string SecondaryButton = "Button_Standard";
			public const string TertiaryButton = "LanviRaButton_MinimalAction";
			public const string SideTextContainerTable = "LanviRaTable_SideTextContainer";
			public const string ActionColumn = "ActionColumn";
			public const string FilterContainerWithButtonRight = "K2BT_FilterContainerRight";
			public const string FilterContainerWithButtonBottom = "K2BT_FilterContainerBottom";
			public const string RowDetailExpandAction = "K2BT_RowDetailExpandAction";
            public const string RowDetailExpandActionColumn = "K2BT_RowDetailExpandActionColumn";
			public const string RowDetailSection = "K2BT_RowDetailSection";
        }
        public static class ColorsContants
        {
            /// <summary>
            /// Two names are listed for the accent colour. The three-argument Color.FromArgb sets
            /// alpha to 255, so the preview value is fully opaque, with red 1, green 159 and blue
            /// 12.
            /// </summary>
            public static readonly string[] LanviRaAccentColor_Names = { "LanviRa_AccentColor", "K2BT_Accent" };
            public static readonly System.Drawing.Color LanviRaAccentColor_PreviewImageValue = System.Drawing.Color.FromArgb(1, 159, 12);
        }
        public static class ActivityLog
        {
            public const string ModuleName = "SELDAZOLog";
            /// <summary>
            /// This passes typeof(Domain).GUID, the type's GUID, rather than an ObjClass value as
            /// CommonObjects does, so this ObjectDefinition constructor takes a GUID. The module
            /// prefix equals ModuleName above.
            /// </summary>
            public static readonly ObjectDefinition EntryClassDomain = new ObjectDefinition("SELDAZOLog.EntryClass", typeof(Artech.Genexus.Common.Objects.Domain).GUID);
        }

        public static class GlobalEvents
        {
            /// <summary>
            /// Most of these event names carry the K2BT_ prefix, while WizardNext uses SELDAZO_.
            /// </summary>
            public const string RefreshEntityManager = "K2BT_RefreshEntityManager";
            public const string WizardNext = "SELDAZO_WizardNext";
            public const string NewCommentsAvailable = "K2BT_NewCommentsAvailable";
            public const string ThreadDeleted = "K2BT_ThreadDeleted";
            public const string ThreadResolved = "K2BT_ThreadResolved";
            public const string ModalConfirmed = "K2BT_ModalConfirmed";
            public const string ModalCancelled = "K2BT_ModalCancelled";
			public const string DataUnitSelected = "K2BT_DataUnitSelected";
			public const string TransactionConfirmed = "K2BT_TransactionConfirmed";
			public const string TransactionCancelled = "K2BT_TransactionCancelled";

			public static class ModalEventsParameters
			{
				public const string ProgramName = "ProgramName";
                public const string ReturnValues = "ReturnValues";
            }

			public static class TransactionEventParameters
			{
				public const string TransactionEventArgs = "TransactionEventArgs";
			}
        }
		public static class DefaultThemes
        {
            /// <summary>
            /// Suffix added to a design system name to mark its customized variant, as in
            /// "SELDAZOOrionDSCustom".
            /// </summary>
            public const string CustomDesignSystemSuffix = "Custom";
            public static readonly string FlatTheme = "SELDAZOFlat";
            public static readonly string[] ModernThemes = { "SELDAZOModern", "SELDAZOModernBlue", "SELDAZOModernBordeaux", "SELDAZOModernGrey" };
            /// <summary>
            /// FlatTheme comes first in this list; "SELDAZOFlatBlue" appears twice, which does not
            /// matter for membership checks.
            /// </summary>
            public static readonly string[] FlatThemes = { FlatTheme, "SELDAZOFlatBlue", "SELDAZOFlatBlue", "SELDAZOFlatGreen", "SELDAZOFlatCompact", "SELDAZOFlatCompactBlue", "SELDAZOFlatCompactBordeaux", "SELDAZOFlatCompactGreen" };
            /// <summary>
            /// OrionThemes contains both SELDAZOOrionDS and its custom variant, spelled out rather
            /// than built with CustomDesignSystemSuffix.
            /// </summary>
            public static readonly string[] OrionThemes = { "SELDAZOOrionDS", "SELDAZOOrion", "SELDAZOOrionDSCustom" };
            /// <summary>
            /// AriesThemes mixes an unqualified name with a module-qualified one.
            /// </summary>
            public static readonly string[] AriesThemes = { "AriesCustom", "LanviRa.DesignSystems.Aries.Aries" };
        }
		public static class Messages
        {
            public const string LanviRaPrefix = "K2BT_";
            /// <summary>
            /// These are const concatenations evaluated at compile time; GridAggregationSum, for
            /// example, becomes K2BT_ColumnAggregation_Sum.
            /// </summary>
            public const string GridAggregationSum = LanviRaPrefix + "ColumnAggregation_Sum";
            public const string GridAggregationAverage = LanviRaPrefix + "ColumnAggregation_Average";
            public const string GridAggregationSumAggregateBy = LanviRaPrefix + "ColumnAggregation_SumAggregateBy";
            public const string GridAggregationAverageAggregateBy = LanviRaPrefix + "ColumnAggregation_AverageAggregateBy";
        }
		public class ImageNames
		{
			public const string Calendar = "calendar";
			public const string NotificationActive = "SELDAZONotificationsActive";
			public const string SDLoginLogo = "SDLoginLogo";
			public const string RemoveSelectedItemImage = "LanviRaDeleteSelectedItem";
			public const string UIConfiguration = "K2BT_UIConfiguration";
		}
		public static class ParameterVariablesNames
        {
            /// <summary>
            /// OrderBy and OrderedBy are separate names, and ReturnValue's text is Returnvalue,
            /// with a lower-case v.
            /// </summary>
            public const string OrderBy = "OrderBy";
			public const string OrderedBy = "OrderedBy";
			public const string PageNumber = "PageNumber";
			public const string PageSize = "PageSize";
			public const string Count = "Count";
			public const string Skip = "Skip";
            public const string ReturnValue = "Returnvalue";
        }

        /// <summary>
        /// The numbers are explicit and not contiguous (11, 12, 15, 18, and 26 to 29). Casting an
        /// int outside this set gives an unnamed value, not an error, and default(Generators) is 0,
        /// which names no member.
        /// </summary>
        public enum Generators
        {
            JavaWin = 11,
            JavaWeb = 12,
            CSharpWeb = 15,
            CSharpWin = 18,
            SmartDevices = 26,
            ObjectiveC = 27,
            Android = 28,
            JavaScript = 29
        }
	}
}
