/*
 * A partial wizard form that collects design-system choices (theme, colors, sizes, layout, master
 * page and options) and applies them when the wizard finishes. A master page description is loaded
 * once from XML and shared by every instance. Each instance lazily builds one preview provider,
 * and the current layout wrapper and the layout preview provider are both derived from it.
 * InitializeWizard attaches the per-page activate, skip and applies handlers, so page behaviour
 * depends on it having run. Cancel rolls back three settings caches and clears the preview cache.
 * Finish copies control values into WizardResult and hands them to UpdateStatus with an
 * ApplyChanges action.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Helpers.ObjectLock;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.WorkWithForWeb;
using Jalnora.General.Svc;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Packages;
using Jalnora.SELDAZO.Packages.Common.UI.MasterPage;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.Preview;
using GarmeLin.GarroTix;
using LanviRa.KbUtilities;
using LanviRa.Utils.UI;
using Jalnora.Genexus.Common.Parts.Expressions.Dynamic;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common.SDT;
using System.Data.SqlTypes;
using Jalnora.Genexus.Common.Parts;

using System.Windows.Forms;
using GarmeLin.RaltaVio.DsdDescriptors;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public partial class DSCwizard : WizardForm
    {
        /// <summary>
        /// Static, so the loaded description is shared by all wizard instances; it stays null until
        /// MasterPageDescription is first read.
        /// </summary>
        private static MasterPageDescription m_masterPageDescription = null;
        /// <summary>
        /// Per-instance preview provider, created on first read of PagePreviewProvider;
        /// LayoutPreviewProvider reads this field directly and so never triggers that creation.
        /// </summary>
        private LanviRaPreviewProvider m_masterPagePreviewProvider = null;
        /// <summary>
        /// Cached wrapper around the preview provider's layout; CurrentLayoutChanged resets it to
        /// null so the next read rebuilds it.
        /// </summary>
        private LayoutObject m_currentLayoutObject = null;

        /// <summary>
        /// Filled from the options controls in DscWizard_OnFinish; it is public so the caller can
        /// read the choices once the wizard returns.
        /// </summary>
        public DscWizardResult WizardResult = new DscWizardResult();
        /// <summary>
        /// Per-page "preview updated" flags; each starts false for a new wizard instance.
        /// </summary>
        private bool SelectedSizesPreviewUpdated = false;
        private bool SelectLayoutPreviewUpdated = false;
        private bool SelectMasterPageUpdated = false;
        public LanviRa.Utils.UI.Controls.WebBrowser MasterPagePreviewCtl;
        public LanviRa.Utils.UI.Controls.WebBrowser LayoutPreviewCtl;
        public LanviRa.Utils.UI.Controls.WebBrowser SizingPreviewCtl;
        public LanviRa.Utils.UI.Controls.WebBrowser ColorSchemePreviewCtl;

        private bool SelectThemeColorsPreviewUpdated = false;
        private List<ThemeItem> AvailableThemes = new List<ThemeItem>();
        public bool InitializingMasterPageControls;
        private bool IgnoreSizPreviewChanges;
        private bool m_RefreshingDesignLayout;
        private bool InitializingColors;
        private bool LoadingColorsList;
        private bool ChangingColor;

        private System.ComponentModel.IContainer components;
        private WizardPage SelectTheme;
        public System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TableLayoutPanel AvailableThemesCtl;
        private WizardPage SelectThemeColors;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.DataGridView ColorSchemeColorsListCtl;
        private System.Windows.Forms.ComboBox ColorSchemeListCtl;
        private System.Windows.Forms.ColorDialog colorDialog;
        private System.Windows.Forms.OpenFileDialog openApplicationLogoFileDialog;
        private WizardPage SelectMasterPage;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.GroupBox MasterPagePreviewContainerCtl;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.ListBox AvailableMasterPagesCtl;
        private System.Windows.Forms.GroupBox ColorSchemePreviewContainerCtl;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColorIdColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColorColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColorSampleColumn;
        private System.Windows.Forms.DataGridViewLinkColumn ChangeColorColumn;
        private System.Windows.Forms.ToolTip TooltipCtl;
        private WizardPage OptionsCtl;
        private System.Windows.Forms.CheckBox SetDefaultThemeCtl;
        private System.Windows.Forms.CheckBox SetDefaultMasterPageCtl;
        private WizardPage SelectLayout;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.GroupBox LayoutPreviewContainerCtl;
        public System.Windows.Forms.TableLayoutPanel DesignMasterPageOptionsContainerCtl;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.GroupBox ImagesCtl;
        public System.Windows.Forms.TableLayoutPanel ImagesContainerCtl;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox MasterPageNameCtl;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox MasterPageDescriptionCtl;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label ThemeNameCtl;
        private System.Windows.Forms.CheckBox OverwriteMasterPageCtl;
        private System.Windows.Forms.Button RestoreColorsDefaultsCtl;
        private WizardPage SelectSizes;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox SizingPreviewContainerCtl;
        private System.Windows.Forms.TableLayoutPanel SizableItemsCtl;
        private System.Windows.Forms.ComboBox LayoutPreviewSelectorCtl;
        private System.Windows.Forms.ComboBox SizesPreviewSelectorCtl;
        private System.Windows.Forms.ComboBox ColorsPreviewSelectorCtl;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox GeneratePanelTitlesCtl;
        private System.Windows.Forms.GroupBox groupBox10;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox TransactionLabelsPositionCtl;
        private System.Windows.Forms.GroupBox groupBox12;
        private System.Windows.Forms.CheckBox GenericFilterCtl;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox FiltersLabelPositionCtl;
        private System.Windows.Forms.GroupBox groupBox11;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox GridActionsVisibilityCtl;
        private System.Windows.Forms.CheckBox ShowPageCountCtl;
        private System.Windows.Forms.CheckBox RunTimeColumnSelectionEnabledCtl;
        private System.Windows.Forms.CheckBox ShowRecordCountCtl;
        private System.Windows.Forms.CheckBox RowsPerPageEnabledCtl;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox GridActionsPositionCtl;
        private System.Windows.Forms.GroupBox groupBox9;
        private System.Windows.Forms.ComboBox ExportReportPositionCtl;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox UpdateDeletePositionCtl;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox InsertPositionCtl;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox DisplayActionEnabledCtl;
        private System.Windows.Forms.CheckBox ExportEnabledCtl;
        private System.Windows.Forms.CheckBox ReportEnabledCtl;
        private System.Windows.Forms.ListBox AvailableLayoutsCtl;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label11;

        /// <summary>
        /// Loaded lazily from a relative path
        /// (DesignSystemConfigurationWizard/MasterPageDescription.xml). If the load yields null,
        /// the null check fails again on the next read, so every later access retries the load.
        /// </summary>
        public static MasterPageDescription MasterPageDescription
        {
            get
            {
                if (m_masterPageDescription == null)
                {
                    // The direct cast throws InvalidCastException if the file deserializes to a
                    // different type, and nothing is cached in that case.
                    m_masterPageDescription = (MasterPageDescription)XmlSerializer.LoadFromFile(
                        System.IO.Path.Combine("DesignSystemConfigurationWizard", "MasterPageDescription.xml"));
                }
                return m_masterPageDescription;
            }
        }

        /// <summary>
        /// On first access it creates the provider for the current model, loads its variables, then
        /// attaches a LayoutPreviewProvider. Later reads return the same instance even if
        /// SELDAZOPackageUI.CurrentModel has changed since.
        /// </summary>
        public LanviRaPreviewProvider PagePreviewProvider
        {
            get
            {
                if (m_masterPagePreviewProvider == null)
                {
                    m_masterPagePreviewProvider = new LanviRaPreviewProvider(SELDAZOPackageUI.CurrentModel);
                    // Variables are loaded before the layout preview provider is attached, so the
                    // provider is complete by the time it is returned.
                    m_masterPagePreviewProvider.LoadVariables();
                    m_masterPagePreviewProvider.SetPreviewProvider(new LayoutPreviewProvider(SELDAZOPackageUI.CurrentModel));
                }
                return m_masterPagePreviewProvider;
            }
        }

        /// <summary>
        /// Reading this property also creates PagePreviewProvider if it does not exist yet. The
        /// layout is cast directly to WebPanel, so a layout of another type throws instead of
        /// giving null.
        /// </summary>
        private LayoutObject CurrentLayoutObject
        {
            get
            {
                if (m_currentLayoutObject == null)
                {
                    m_currentLayoutObject = new LayoutObject((WebPanel)PagePreviewProvider.Layout);
                }
                return m_currentLayoutObject;
            }
        }

        /// <summary>
        /// Call this whenever the provider's layout changes; otherwise CurrentLayoutObject keeps
        /// returning the wrapper built from the old layout.
        /// </summary>
        private void CurrentLayoutChanged()
        {
            m_currentLayoutObject = null;
        }

        /// <summary>
        /// Because of the null-conditional, this returns null until PagePreviewProvider has been
        /// read once. The "as" cast also gives null if the attached provider is not a
        /// LayoutPreviewProvider.
        /// </summary>
        public LayoutPreviewProvider LayoutPreviewProvider
        {
            get
            {
                return m_masterPagePreviewProvider?.GetPreviewProvider() as LayoutPreviewProvider;
            }
        }

        /// <summary>
        /// The base class is initialized first, then handlers are assigned with "=", which replaces
        /// any delegate set earlier instead of adding to it. Only SelectTheme and SelectSizes get
        /// an Applies predicate here.
        /// </summary>
        public override void InitializeWizard()
        {
            base.InitializeWizard();
            this.OptionsCtl.OnSkiped = new WizardPageEvent(Options_OnSkipped);
            this.SelectThemeColors.OnActivate = new WizardPageEvent(SelectThemeColors_OnActivate);

            this.OptionsCtl.OnActivate = new WizardPageEvent(this.Options_OnActivate);
            this.SelectTheme.OnActivate = new WizardPageEvent(this.SelectTheme_OnActivate);
            this.SelectSizes.OnActivate = new WizardPageEvent(this.SelectSizes_OnActivate);
            this.SelectTheme.OnSkiped = new WizardPageEvent(this.SelectTheme_OnSkiped);
            this.SelectMasterPage.OnActivate = new WizardPageEvent(this.SelectMasterPage_OnActivate);
            this.SelectLayout.OnActivate = new WizardPageEvent(this.SelectLayout_OnActivate);
            // SelectTheme_Applies also runs the theme activation logic when it hides the page, so
            // the theme choice is still made when there is nothing to pick.
            this.SelectTheme.Applies = new WizardPageAppliesDelegate(this.SelectTheme_Applies);
            this.SelectSizes.Applies = new WizardPageAppliesDelegate(this.SelectSizes_Applies);
            this.SelectSizes.OnSkiped = new WizardPageEvent(this.SelectSizes_OnSkiped);
            this.SelectMasterPage.OnSkiped = new WizardPageEvent(this.SelectMasterPage_OnSkipped);
            this.SelectThemeColors.OnSkiped = new WizardPageEvent(this.SelectThemeColors_OnSkiped);
            this.SelectLayout.OnSkiped = new WizardPageEvent(this.SelectLayout_OnSkiped);
        }
        /// <summary>
        /// Discards pending edits in the general, web panel designer and GarroTix settings caches,
        /// then clears the static preview cache, so a later wizard starts from the saved state. It
        /// returns true in every case.
        /// </summary>
        public bool DscWizard_OnCancel()
        {
            SELDAZOGeneralSettings.InstanceCache.UndoChanges();
            WebPanelDesignerSettings.InstanceCache.UndoChanges();
            GarroTixSettings.InstanceCache.UndoChanges();

            // The cache is cleared through a static member, so this affects every
            // LanviRaPreviewProvider, not only this form's instance.
            LanviRaPreviewProvider.ClearCache();

            return true;
        }

        /// <summary>
        /// Reads the option controls at finish time, stores them in WizardResult, and delegates the
        /// actual changes to UpdateStatus. It returns true in every case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DscWizard_OnFinish()
        {
            WizardResult.SetDefaultTheme = this.SetDefaultThemeCtl.Checked;
            // Name and description are taken exactly as typed; nothing here trims or validates
            // them.
            WizardResult.OutMasterPageName = MasterPageNameCtl.Text;
            WizardResult.OutMasterPageDescription = MasterPageDescriptionCtl.Text;
            WizardResult.SetDefaultMasterPage = this.SetDefaultMasterPageCtl.Checked;

            // Reading PagePreviewProvider here creates the provider if no preview page was ever
            // shown, so UpdateStatus always receives a non-null provider.
            this.UpdateStatus(new ApplyChanges() { FeedbackDialogText = Strings.ApplyingChangesToDesignSystem }, this.WizardResult, this.DesignSystem, this.PagePreviewProvider);

            return true;
        }

        
        /// <summary>
        /// The page is shown only when the theme panel holds more than one child control. For
        /// example, with one theme Count is 1, so the method returns false and
        /// SelectTheme_OnActivate runs directly. With two themes it returns true and activation
        /// happens through normal navigation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SelectTheme_Applies()
        {
            // Count covers every child control of the panel, so anything else added to
            // AvailableThemesCtl is counted as a theme.
            bool hasMoreThanOneTheme = (AvailableThemesCtl.Controls.Count > 1);
            if (!hasMoreThanOneTheme)
            {
                SelectTheme_OnActivate();
            }
            return hasMoreThanOneTheme;
        }
    }
}
