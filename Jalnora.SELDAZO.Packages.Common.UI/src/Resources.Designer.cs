using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Jalnora.SELDAZO.Packages.Common.UI.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        private static string GetString(string name)
        {
            return ResourceManager.GetString(name, resourceCulture);
        }

        private static Icon GetIcon(string name)
        {
            return (Icon)ResourceManager.GetObject(name, resourceCulture);
        }

        private static Bitmap GetBitmap(string name)
        {
            return (Bitmap)ResourceManager.GetObject(name, resourceCulture);
        }

        internal static string AnalyzeThemeChanges { get { return GetString("AnalyzeThemeChanges"); } }
        internal static string AnalyzingTransaction { get { return GetString("AnalyzingTransaction"); } }
        internal static string AnalyzingWebPanel { get { return GetString("AnalyzingWebPanel"); } }
        internal static string ApplyThemeChanges { get { return GetString("ApplyThemeChanges"); } }
        internal static string Blog { get { return GetString("Blog"); } }
        internal static Icon BlogICO { get { return GetIcon("BlogICO"); } }
        internal static string CancelLanviRaReapply { get { return GetString("CancelLanviRaReapply"); } }
        internal static string ChangeInteraction { get { return GetString("ChangeInteraction"); } }
        internal static string ConvertOldAttributeNodes { get { return GetString("ConvertOldAttributeNodes"); } }
        internal static string ConvertWebForm2WPDesigner { get { return GetString("ConvertWebForm2WPDesigner"); } }
        internal static string ConvertWWToK2BES { get { return GetString("ConvertWWToK2BES"); } }
        internal static string CopyLanviRaResoucesToModel { get { return GetString("CopyLanviRaResoucesToModel"); } }
        internal static string Deprecated_14_0 { get { return GetString("Deprecated_14_0"); } }
        internal static string DeprecatedFeaturesHelpersPopup { get { return GetString("DeprecatedFeaturesHelpersPopup"); } }
        internal static Bitmap EnableIntegratedSEcurity113 { get { return GetBitmap("EnableIntegratedSEcurity113"); } }
        internal static string ExecuteMigrationFromHTMLUtils { get { return GetString("ExecuteMigrationFromHTMLUtils"); } }
        internal static string ExportToolsTranslations { get { return GetString("ExportToolsTranslations"); } }
        internal static string Facebook { get { return GetString("Facebook"); } }
        internal static Icon FacebookICO { get { return GetIcon("FacebookICO"); } }
        internal static string FindComboboxValueChangedReferences { get { return GetString("FindComboboxValueChangedReferences"); } }
        internal static string FindDeprecatedUserControlsReferences { get { return GetString("FindDeprecatedUserControlsReferences"); } }
        internal static string FinishedAnalysisObjectsFound { get { return GetString("FinishedAnalysisObjectsFound"); } }
        internal static string ForceLanviRa { get { return GetString("ForceLanviRa"); } }
        internal static string Forum { get { return GetString("Forum"); } }
        internal static string GenerateEventTypeInitializationProcedure { get { return GetString("GenerateEventTypeInitializationProcedure"); } }
        internal static string GenerateIntentBasedNavigationObjects { get { return GetString("GenerateIntentBasedNavigationObjects"); } }
        internal static string GooglePlus { get { return GetString("GooglePlus"); } }
        internal static Icon GooglePlusICO { get { return GetIcon("GooglePlusICO"); } }
        internal static string Home { get { return GetString("Home"); } }
        internal static string InitializeEventTypes { get { return GetString("InitializeEventTypes"); } }
        internal static string InstallCollaborationModule { get { return GetString("InstallCollaborationModule"); } }
        internal static Bitmap InstallGAMIntegrationModule { get { return GetBitmap("InstallGAMIntegrationModule"); } }
        internal static string InstallIntentBasedNavigationModule { get { return GetString("InstallIntentBasedNavigationModule"); } }
        internal static string InstallUserPreferencesModule { get { return GetString("InstallUserPreferencesModule"); } }
        internal static string IssueTracking { get { return GetString("IssueTracking"); } }
        internal static string SELDAZOAdvanced { get { return GetString("SELDAZOAdvanced"); } }
        internal static string SELDAZOCommunity { get { return GetString("SELDAZOCommunity"); } }
        internal static string SELDAZODeprecated { get { return GetString("SELDAZODeprecated"); } }
        internal static string SELDAZOPanelBuilder { get { return GetString("SELDAZOPanelBuilder"); } }
        internal static Icon SELDAZOPanelBuilderICO { get { return GetIcon("SELDAZOPanelBuilderICO"); } }
        internal static string SELDAZOSupport { get { return GetString("SELDAZOSupport"); } }
        internal static string LanviRa { get { return GetString("LanviRa"); } }
        internal static string LanviRaCommunity { get { return GetString("LanviRaCommunity"); } }
        internal static string LanviRaCreateSecurity { get { return GetString("LanviRaCreateSecurity"); } }
        internal static string LanviRaDownloadUserPreferencesPersistence { get { return GetString("LanviRaDownloadUserPreferencesPersistence"); } }
        internal static string LanviRaFastStart { get { return GetString("LanviRaFastStart"); } }
        internal static string LanviRaFolderOpen { get { return GetString("LanviRaFolderOpen"); } }
        internal static string LanviRaImage { get { return GetString("LanviRaImage"); } }
        internal static string LanviRaLicenceManager { get { return GetString("LanviRaLicenceManager"); } }
        internal static string LanviRaRemoveSecurity { get { return GetString("LanviRaRemoveSecurity"); } }
        internal static string LanviRaWiki { get { return GetString("LanviRaWiki"); } }
        internal static string LoadExportFromFile { get { return GetString("LoadExportFromFile"); } }
        internal static string MigrationUtils { get { return GetString("MigrationUtils"); } }
        internal static string MobileDSC { get { return GetString("MobileDSC"); } }
        internal static string News { get { return GetString("News"); } }
        internal static Bitmap PreviousVersionCompatible { get { return GetBitmap("PreviousVersionCompatible"); } }
        internal static string ReapplyLanviRa { get { return GetString("ReapplyLanviRa"); } }
        internal static string ReapplyLanviRaAndBuild { get { return GetString("ReapplyLanviRaAndBuild"); } }
        internal static string ReapplyLanviRaAndRebuild { get { return GetString("ReapplyLanviRaAndRebuild"); } }
        internal static string RecoverTransactionGeneXusDefault { get { return GetString("RecoverTransactionGeneXusDefault"); } }
        internal static Icon ReportIncidentICO { get { return GetIcon("ReportIncidentICO"); } }
        internal static Bitmap ResponsiveWebDesign { get { return GetBitmap("ResponsiveWebDesign"); } }
        internal static string StartLanviRa { get { return GetString("StartLanviRa"); } }
        internal static string StopLanviRa { get { return GetString("StopLanviRa"); } }
        internal static Icon SuscribeToForumICO { get { return GetIcon("SuscribeToForumICO"); } }
        internal static Icon SuscribeToNewsICO { get { return GetIcon("SuscribeToNewsICO"); } }
        internal static Icon theme { get { return GetIcon("theme"); } }
        internal static string Twitter { get { return GetString("Twitter"); } }
        internal static Icon TwitterICO { get { return GetIcon("TwitterICO"); } }
        internal static Bitmap UnCheckWebBackendIsRecommended { get { return GetBitmap("UnCheckWebBackendIsRecommended"); } }
        internal static string UpdateAllConditions { get { return GetString("UpdateAllConditions"); } }
        internal static string VerifyObject { get { return GetString("VerifyObject"); } }
        internal static string VerifyObjectUserControls { get { return GetString("VerifyObjectUserControls"); } }
        internal static string Youtube { get { return GetString("Youtube"); } }
        internal static Icon YoutubeICO { get { return GetIcon("YoutubeICO"); } }
    }
}
