/*
 * Part of the DSCwizard form: it keeps a shared highlight colour and a test for whether a web
 * layout set is the one currently chosen in the wizard result.
 */
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.DesignSystemCfg;

using Artech.Architecture.Common.Xml;
using Jalnora.SELDAZO.ObjectDesigner.GenerationService;
using Jalnora.SELDAZO.ObjectDesigner.UI.WebPanelGenerator.Library;
using LanviRa.Utils.Preview;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Utils.UI;
using Artech.Common.Controls;
using LanviRa.Resources;

using LanviRa.Utils.ImportExport;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.XmlTools;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils.UI.Form;
using WebPanelTypes = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebPanelTypes;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Architecture.Common.Services;
using GarmeLin.RaltaVio;
using GarmeLin.SELDAZO.Common;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Common.Resolvers;
using LanviRa.Utils.ExtensionMethods;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Packages.Common.UI.MasterPage;
using LanviRa.Utils.XmlTools.Nodes;
using System.Drawing;
using Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard.RedesignLook;
using static Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard.RedesignLook.RoundedPanel;


namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public partial class DSCwizard : WizardForm
    {
        /// <summary>
        /// Parsed once from an HTML hex string when the type initializes, so every wizard instance
        /// shares the same Color value.
        /// </summary>
        private static Color selectedThemeColor = System.Drawing.ColorTranslator.FromHtml("#0266a0");
        /// <summary>
        /// Shaped as a one-argument predicate that reads the current selection on each call, so it
        /// reflects later changes to WizardResult.
        /// </summary>
        bool IsSelectedWebLayoutSet(WebLayoutSet x) 
        {
            // Matches by Description text, not by reference, so two distinct sets with equal
            // descriptions both count as selected; WizardResult must already hold a selection, and
            // x must not be null.
            return x.Description == WizardResult.SelectedWebLayoutSet.Value.Description;
        }
    }
}
