namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
    public partial class DSCwizard : WizardForm
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DSCwizard));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.SelectTheme = new Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard.WizardPage();
            this.AvailableThemesCtl = new System.Windows.Forms.TableLayoutPanel();
            this.SelectMasterPage = new Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard.WizardPage();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.MasterPagePreviewContainerCtl = new System.Windows.Forms.GroupBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.ImagesCtl = new System.Windows.Forms.GroupBox();
            this.ImagesContainerCtl = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.DesignMasterPageOptionsContainerCtl = new System.Windows.Forms.TableLayoutPanel();
            this.AvailableMasterPagesCtl = new System.Windows.Forms.ListBox();
            this.SelectLayout = new Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard.WizardPage();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.LayoutPreviewContainerCtl = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.GeneratePanelTitlesCtl = new System.Windows.Forms.CheckBox();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.TransactionLabelsPositionCtl = new System.Windows.Forms.ComboBox();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.GenericFilterCtl = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.FiltersLabelPositionCtl = new System.Windows.Forms.ComboBox();
            this.groupBox11 = new System.Windows.Forms.GroupBox();
            this.label10 = new System.Windows.Forms.Label();
            this.GridActionsVisibilityCtl = new System.Windows.Forms.ComboBox();
            this.ShowPageCountCtl = new System.Windows.Forms.CheckBox();
            this.RunTimeColumnSelectionEnabledCtl = new System.Windows.Forms.CheckBox();
            this.ShowRecordCountCtl = new System.Windows.Forms.CheckBox();
            this.RowsPerPageEnabledCtl = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.GridActionsPositionCtl = new System.Windows.Forms.ComboBox();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.ExportReportPositionCtl = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.UpdateDeletePositionCtl = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.InsertPositionCtl = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.DisplayActionEnabledCtl = new System.Windows.Forms.CheckBox();
            this.ExportEnabledCtl = new System.Windows.Forms.CheckBox();
            this.ReportEnabledCtl = new System.Windows.Forms.CheckBox();
            this.AvailableLayoutsCtl = new System.Windows.Forms.ListBox();
            this.LayoutPreviewSelectorCtl = new System.Windows.Forms.ComboBox();
            this.SelectSizes = new Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard.WizardPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.SizableItemsCtl = new System.Windows.Forms.TableLayoutPanel();
            this.SizesPreviewSelectorCtl = new System.Windows.Forms.ComboBox();
            this.SizingPreviewContainerCtl = new System.Windows.Forms.GroupBox();
            this.SelectThemeColors = new Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard.WizardPage();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.ColorsPreviewSelectorCtl = new System.Windows.Forms.ComboBox();
            this.ColorSchemePreviewContainerCtl = new System.Windows.Forms.GroupBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.ColorSchemeColorsListCtl = new System.Windows.Forms.DataGridView();
            this.ColorIdColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColorColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColorSampleColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ChangeColorColumn = new System.Windows.Forms.DataGridViewLinkColumn();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label11 = new System.Windows.Forms.Label();
            this.ColorSchemeListCtl = new System.Windows.Forms.ComboBox();
            this.RestoreColorsDefaultsCtl = new System.Windows.Forms.Button();
            this.OptionsCtl = new Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard.WizardPage();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.ThemeNameCtl = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.SetDefaultThemeCtl = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.OverwriteMasterPageCtl = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.MasterPageNameCtl = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.SetDefaultMasterPageCtl = new System.Windows.Forms.CheckBox();
            this.MasterPageDescriptionCtl = new System.Windows.Forms.TextBox();
            this.colorDialog = new System.Windows.Forms.ColorDialog();
            this.openApplicationLogoFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.TooltipCtl = new System.Windows.Forms.ToolTip(this.components);
            this.tabControl.SuspendLayout();
            this.SelectTheme.SuspendLayout();
            this.SelectMasterPage.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.ImagesCtl.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.SelectLayout.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox10.SuspendLayout();
            this.groupBox12.SuspendLayout();
            this.groupBox11.SuspendLayout();
            this.groupBox9.SuspendLayout();
            this.SelectSizes.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SelectThemeColors.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ColorSchemeColorsListCtl)).BeginInit();
            this.panel3.SuspendLayout();
            this.OptionsCtl.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.SelectTheme);
            this.tabControl.Controls.Add(this.SelectMasterPage);
            this.tabControl.Controls.Add(this.SelectLayout);
            this.tabControl.Controls.Add(this.SelectSizes);
            this.tabControl.Controls.Add(this.SelectThemeColors);
            this.tabControl.Controls.Add(this.OptionsCtl);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // SelectTheme
            // 
            this.SelectTheme.Controls.Add(this.AvailableThemesCtl);
            resources.ApplyResources(this.SelectTheme, "SelectTheme");
            this.SelectTheme.Name = "SelectTheme";
            this.SelectTheme.UseVisualStyleBackColor = true;
            // 
            // availableThemesCtl
            // 
            resources.ApplyResources(this.AvailableThemesCtl, "AvailableThemesCtl");
            this.AvailableThemesCtl.Name = "AvailableThemesCtl";
            // 
            // SelectMasterPage
            // 
            this.SelectMasterPage.Controls.Add(this.tableLayoutPanel4);
            resources.ApplyResources(this.SelectMasterPage, "SelectMasterPage");
            this.SelectMasterPage.Name = "SelectMasterPage";
            this.SelectMasterPage.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.MasterPagePreviewContainerCtl, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.groupBox4, 0, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // MasterPagePreviewContainerCtl
            // 
            resources.ApplyResources(this.MasterPagePreviewContainerCtl, "MasterPagePreviewContainerCtl");
            this.MasterPagePreviewContainerCtl.Name = "MasterPagePreviewContainerCtl";
            this.MasterPagePreviewContainerCtl.TabStop = false;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.ImagesCtl);
            this.groupBox4.Controls.Add(this.groupBox5);
            this.groupBox4.Controls.Add(this.AvailableMasterPagesCtl);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // imagesCtl
            // 
            this.ImagesCtl.Controls.Add(this.ImagesContainerCtl);
            resources.ApplyResources(this.ImagesCtl, "ImagesCtl");
            this.ImagesCtl.Name = "ImagesCtl";
            this.ImagesCtl.TabStop = false;
            // 
            // ImagesContainerCtl
            // 
            resources.ApplyResources(this.ImagesContainerCtl, "ImagesContainerCtl");
            this.ImagesContainerCtl.Name = "ImagesContainerCtl";
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.DesignMasterPageOptionsContainerCtl);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // designMasterPageOptionsContainerCtl
            // 
            resources.ApplyResources(this.DesignMasterPageOptionsContainerCtl, "DesignMasterPageOptionsContainerCtl");
            this.DesignMasterPageOptionsContainerCtl.Name = "DesignMasterPageOptionsContainerCtl";
            // 
            // availableMasterPagesCtl
            // 
            resources.ApplyResources(this.AvailableMasterPagesCtl, "AvailableMasterPagesCtl");
            this.AvailableMasterPagesCtl.FormattingEnabled = true;
            this.AvailableMasterPagesCtl.Name = "AvailableMasterPagesCtl";
            this.AvailableMasterPagesCtl.SelectedIndexChanged += new System.EventHandler(this.AvailableMasterPagesCtl_SelectedIndexChanged);
            // 
            // SelectLayout
            // 
            this.SelectLayout.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this.SelectLayout, "SelectLayout");
            this.SelectLayout.Name = "SelectLayout";
            this.SelectLayout.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.LayoutPreviewContainerCtl, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.LayoutPreviewSelectorCtl, 1, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // LayoutPreviewContainerCtl
            // 
            resources.ApplyResources(this.LayoutPreviewContainerCtl, "LayoutPreviewContainerCtl");
            this.LayoutPreviewContainerCtl.Name = "LayoutPreviewContainerCtl";
            this.LayoutPreviewContainerCtl.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.groupBox10);
            this.panel1.Controls.Add(this.groupBox12);
            this.panel1.Controls.Add(this.groupBox11);
            this.panel1.Controls.Add(this.groupBox9);
            this.panel1.Controls.Add(this.AvailableLayoutsCtl);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.tableLayoutPanel2.SetRowSpan(this.panel1, 2);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.GeneratePanelTitlesCtl);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // generatePanelTitlesCtl
            // 
            resources.ApplyResources(this.GeneratePanelTitlesCtl, "GeneratePanelTitlesCtl");
            this.GeneratePanelTitlesCtl.Name = "GeneratePanelTitlesCtl";
            // 
            // groupBox10
            // 
            this.groupBox10.Controls.Add(this.label4);
            this.groupBox10.Controls.Add(this.TransactionLabelsPositionCtl);
            resources.ApplyResources(this.groupBox10, "groupBox10");
            this.groupBox10.Name = "groupBox10";
            this.groupBox10.TabStop = false;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // transactionLabelsPositionCtl
            // 
            this.TransactionLabelsPositionCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TransactionLabelsPositionCtl.FormattingEnabled = true;
            resources.ApplyResources(this.TransactionLabelsPositionCtl, "TransactionLabelsPositionCtl");
            this.TransactionLabelsPositionCtl.Name = "TransactionLabelsPositionCtl";
            // 
            // groupBox12
            // 
            this.groupBox12.Controls.Add(this.GenericFilterCtl);
            this.groupBox12.Controls.Add(this.label5);
            this.groupBox12.Controls.Add(this.FiltersLabelPositionCtl);
            resources.ApplyResources(this.groupBox12, "groupBox12");
            this.groupBox12.Name = "groupBox12";
            this.groupBox12.TabStop = false;
            // 
            // genericFilterCtl
            // 
            resources.ApplyResources(this.GenericFilterCtl, "GenericFilterCtl");
            this.GenericFilterCtl.Name = "GenericFilterCtl";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // filtersLabelPositionCtl
            // 
            this.FiltersLabelPositionCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FiltersLabelPositionCtl.FormattingEnabled = true;
            resources.ApplyResources(this.FiltersLabelPositionCtl, "FiltersLabelPositionCtl");
            this.FiltersLabelPositionCtl.Name = "FiltersLabelPositionCtl";
            // 
            // groupBox11
            // 
            this.groupBox11.Controls.Add(this.label10);
            this.groupBox11.Controls.Add(this.GridActionsVisibilityCtl);
            this.groupBox11.Controls.Add(this.ShowPageCountCtl);
            this.groupBox11.Controls.Add(this.RunTimeColumnSelectionEnabledCtl);
            this.groupBox11.Controls.Add(this.ShowRecordCountCtl);
            this.groupBox11.Controls.Add(this.RowsPerPageEnabledCtl);
            this.groupBox11.Controls.Add(this.label1);
            this.groupBox11.Controls.Add(this.GridActionsPositionCtl);
            resources.ApplyResources(this.groupBox11, "groupBox11");
            this.groupBox11.Name = "groupBox11";
            this.groupBox11.TabStop = false;
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            this.TooltipCtl.SetToolTip(this.label10, resources.GetString("label10.ToolTip"));
            // 
            // gridActionsVisibilityCtl
            // 
            this.GridActionsVisibilityCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GridActionsVisibilityCtl.FormattingEnabled = true;
            resources.ApplyResources(this.GridActionsVisibilityCtl, "GridActionsVisibilityCtl");
            this.GridActionsVisibilityCtl.Name = "GridActionsVisibilityCtl";
            // 
            // ShowPageCountCtl
            // 
            resources.ApplyResources(this.ShowPageCountCtl, "ShowPageCountCtl");
            this.ShowPageCountCtl.Name = "ShowPageCountCtl";
            // 
            // runTimeColumnSelectionEnabledCtl
            // 
            resources.ApplyResources(this.RunTimeColumnSelectionEnabledCtl, "RunTimeColumnSelectionEnabledCtl");
            this.RunTimeColumnSelectionEnabledCtl.Name = "RunTimeColumnSelectionEnabledCtl";
            // 
            // showRecordCountCtl
            // 
            resources.ApplyResources(this.ShowRecordCountCtl, "ShowRecordCountCtl");
            this.ShowRecordCountCtl.Name = "ShowRecordCountCtl";
            // 
            // rowsPerPageEnabledCtl
            // 
            resources.ApplyResources(this.RowsPerPageEnabledCtl, "RowsPerPageEnabledCtl");
            this.RowsPerPageEnabledCtl.Name = "RowsPerPageEnabledCtl";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.TooltipCtl.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            // 
            // gridActionsPositionCtl
            // 
            this.GridActionsPositionCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.GridActionsPositionCtl.FormattingEnabled = true;
            resources.ApplyResources(this.GridActionsPositionCtl, "GridActionsPositionCtl");
            this.GridActionsPositionCtl.Name = "GridActionsPositionCtl";
            // 
            // groupBox9
            // 
            this.groupBox9.Controls.Add(this.ExportReportPositionCtl);
            this.groupBox9.Controls.Add(this.label9);
            this.groupBox9.Controls.Add(this.UpdateDeletePositionCtl);
            this.groupBox9.Controls.Add(this.label2);
            this.groupBox9.Controls.Add(this.InsertPositionCtl);
            this.groupBox9.Controls.Add(this.label3);
            this.groupBox9.Controls.Add(this.DisplayActionEnabledCtl);
            this.groupBox9.Controls.Add(this.ExportEnabledCtl);
            this.groupBox9.Controls.Add(this.ReportEnabledCtl);
            resources.ApplyResources(this.groupBox9, "groupBox9");
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.TabStop = false;
            // 
            // exportReportPositionCtl
            // 
            this.ExportReportPositionCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ExportReportPositionCtl.FormattingEnabled = true;
            resources.ApplyResources(this.ExportReportPositionCtl, "ExportReportPositionCtl");
            this.ExportReportPositionCtl.Name = "ExportReportPositionCtl";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // updateDeletePositionCtl
            // 
            this.UpdateDeletePositionCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.UpdateDeletePositionCtl.FormattingEnabled = true;
            resources.ApplyResources(this.UpdateDeletePositionCtl, "UpdateDeletePositionCtl");
            this.UpdateDeletePositionCtl.Name = "UpdateDeletePositionCtl";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // insertPositionCtl
            // 
            this.InsertPositionCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.InsertPositionCtl.FormattingEnabled = true;
            resources.ApplyResources(this.InsertPositionCtl, "InsertPositionCtl");
            this.InsertPositionCtl.Name = "InsertPositionCtl";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // displayActionEnabledCtl
            // 
            resources.ApplyResources(this.DisplayActionEnabledCtl, "DisplayActionEnabledCtl");
            this.DisplayActionEnabledCtl.Name = "DisplayActionEnabledCtl";
            // 
            // exportEnabledCtl
            // 
            resources.ApplyResources(this.ExportEnabledCtl, "ExportEnabledCtl");
            this.ExportEnabledCtl.Name = "ExportEnabledCtl";
            // 
            // reportEnabledCtl
            // 
            resources.ApplyResources(this.ReportEnabledCtl, "ReportEnabledCtl");
            this.ReportEnabledCtl.Name = "ReportEnabledCtl";
            // 
            // availableLayoutsCtl
            // 
            resources.ApplyResources(this.AvailableLayoutsCtl, "AvailableLayoutsCtl");
            this.AvailableLayoutsCtl.FormattingEnabled = true;
            this.AvailableLayoutsCtl.Name = "AvailableLayoutsCtl";
            this.AvailableLayoutsCtl.SelectedIndexChanged += new System.EventHandler(this.AvailableLayoutsCtl_SelectedIndexChanged);
            // 
            // layoutPreviewSelectorCtl
            // 
            resources.ApplyResources(this.LayoutPreviewSelectorCtl, "LayoutPreviewSelectorCtl");
            this.LayoutPreviewSelectorCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LayoutPreviewSelectorCtl.Name = "LayoutPreviewSelectorCtl";
            // 
            // SelectSizes
            // 
            this.SelectSizes.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.SelectSizes, "SelectSizes");
            this.SelectSizes.Name = "SelectSizes";
            this.SelectSizes.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.SizableItemsCtl, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.SizesPreviewSelectorCtl, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.SizingPreviewContainerCtl, 1, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // sizableItemsCtl
            // 
            resources.ApplyResources(this.SizableItemsCtl, "SizableItemsCtl");
            this.SizableItemsCtl.Name = "SizableItemsCtl";
            this.tableLayoutPanel1.SetRowSpan(this.SizableItemsCtl, 2);
            // 
            // sizesPreviewSelectorCtl
            // 
            resources.ApplyResources(this.SizesPreviewSelectorCtl, "SizesPreviewSelectorCtl");
            this.SizesPreviewSelectorCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SizesPreviewSelectorCtl.FormattingEnabled = true;
            this.SizesPreviewSelectorCtl.Name = "SizesPreviewSelectorCtl";
            // 
            // SizingPreviewContainerCtl
            // 
            resources.ApplyResources(this.SizingPreviewContainerCtl, "SizingPreviewContainerCtl");
            this.SizingPreviewContainerCtl.Name = "SizingPreviewContainerCtl";
            this.SizingPreviewContainerCtl.TabStop = false;
            // 
            // SelectThemeColors
            // 
            this.SelectThemeColors.Controls.Add(this.tableLayoutPanel3);
            resources.ApplyResources(this.SelectThemeColors, "SelectThemeColors");
            this.SelectThemeColors.Name = "SelectThemeColors";
            this.SelectThemeColors.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.ColorsPreviewSelectorCtl, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.ColorSchemePreviewContainerCtl, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this.panel2, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // ColorsPreviewSelectorCtl
            // 
            resources.ApplyResources(this.ColorsPreviewSelectorCtl, "ColorsPreviewSelectorCtl");
            this.ColorsPreviewSelectorCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ColorsPreviewSelectorCtl.FormattingEnabled = true;
            this.ColorsPreviewSelectorCtl.Name = "ColorsPreviewSelectorCtl";
            // 
            // ColorSchemePreviewContainerCtl
            // 
            resources.ApplyResources(this.ColorSchemePreviewContainerCtl, "ColorSchemePreviewContainerCtl");
            this.ColorSchemePreviewContainerCtl.Name = "ColorSchemePreviewContainerCtl";
            this.ColorSchemePreviewContainerCtl.TabStop = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.ColorSchemeColorsListCtl);
            this.panel2.Controls.Add(this.panel3);
            this.panel2.Controls.Add(this.RestoreColorsDefaultsCtl);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            this.tableLayoutPanel3.SetRowSpan(this.panel2, 2);
            // 
            // colorSchemeColorsListCtl
            // 
            this.ColorSchemeColorsListCtl.AllowUserToAddRows = false;
            this.ColorSchemeColorsListCtl.AllowUserToDeleteRows = false;
            this.ColorSchemeColorsListCtl.AllowUserToResizeColumns = false;
            this.ColorSchemeColorsListCtl.AllowUserToResizeRows = false;
            this.ColorSchemeColorsListCtl.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.ColorSchemeColorsListCtl.BackgroundColor = System.Drawing.SystemColors.Window;
            this.ColorSchemeColorsListCtl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ColorSchemeColorsListCtl.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.ColorSchemeColorsListCtl.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ColorSchemeColorsListCtl.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColorIdColumn,
            this.ColorColumn,
            this.ColorSampleColumn,
            this.ChangeColorColumn});
            resources.ApplyResources(this.ColorSchemeColorsListCtl, "ColorSchemeColorsListCtl");
            this.ColorSchemeColorsListCtl.MultiSelect = false;
            this.ColorSchemeColorsListCtl.Name = "ColorSchemeColorsListCtl";
            this.ColorSchemeColorsListCtl.RowHeadersVisible = false;
            this.ColorSchemeColorsListCtl.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.ColorSchemeColorsListCtl.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.ColorSchemeColorsList_CellContentClick);
            this.ColorSchemeColorsListCtl.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.ColorSchemeColorsList_CellValueChanged);
            this.ColorSchemeColorsListCtl.SelectionChanged += new System.EventHandler(this.ColorSchemeColorsList_SelectionChanged);
            // 
            // ColorIdColumn
            // 
            resources.ApplyResources(this.ColorIdColumn, "ColorIdColumn");
            this.ColorIdColumn.Name = "ColorIdColumn";
            this.ColorIdColumn.ReadOnly = true;
            this.ColorIdColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.ColorIdColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColorColumn
            // 
            this.ColorColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.ColorColumn, "ColorColumn");
            this.ColorColumn.Name = "ColorColumn";
            this.ColorColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColorSampleColumn
            // 
            this.ColorSampleColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.ColorSampleColumn, "ColorSampleColumn");
            this.ColorSampleColumn.Name = "ColorSampleColumn";
            this.ColorSampleColumn.ReadOnly = true;
            this.ColorSampleColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ChangeColorColumn
            // 
            this.ChangeColorColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            resources.ApplyResources(this.ChangeColorColumn, "ChangeColorColumn");
            this.ChangeColorColumn.Name = "ChangeColorColumn";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.label11);
            this.panel3.Controls.Add(this.ColorSchemeListCtl);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // colorSchemeListCtl
            // 
            resources.ApplyResources(this.ColorSchemeListCtl, "ColorSchemeListCtl");
            this.ColorSchemeListCtl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ColorSchemeListCtl.FormattingEnabled = true;
            this.ColorSchemeListCtl.Name = "ColorSchemeListCtl";
            this.ColorSchemeListCtl.SelectedIndexChanged += new System.EventHandler(this.ColorSchemeListCtl_SelectedIndexChanged);
            // 
            // restoreColorsDefaultsCtl
            // 
            resources.ApplyResources(this.RestoreColorsDefaultsCtl, "RestoreColorsDefaultsCtl");
            this.RestoreColorsDefaultsCtl.Name = "RestoreColorsDefaultsCtl";
            this.RestoreColorsDefaultsCtl.UseVisualStyleBackColor = true;
            this.RestoreColorsDefaultsCtl.Click += new System.EventHandler(this.RestoreColorsDefaultsCtl_Click);
            // 
            // OptionsCtl
            // 
            this.OptionsCtl.Controls.Add(this.groupBox7);
            this.OptionsCtl.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.OptionsCtl, "OptionsCtl");
            this.OptionsCtl.Name = "OptionsCtl";
            this.OptionsCtl.UseVisualStyleBackColor = true;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.ThemeNameCtl);
            this.groupBox7.Controls.Add(this.label8);
            this.groupBox7.Controls.Add(this.SetDefaultThemeCtl);
            resources.ApplyResources(this.groupBox7, "groupBox7");
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.TabStop = false;
            // 
            // ThemeNameCtl
            // 
            resources.ApplyResources(this.ThemeNameCtl, "ThemeNameCtl");
            this.ThemeNameCtl.Name = "ThemeNameCtl";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // setDefaultThemeCtl
            // 
            resources.ApplyResources(this.SetDefaultThemeCtl, "SetDefaultThemeCtl");
            this.SetDefaultThemeCtl.Name = "SetDefaultThemeCtl";
            this.SetDefaultThemeCtl.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.OverwriteMasterPageCtl);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.MasterPageNameCtl);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.SetDefaultMasterPageCtl);
            this.groupBox1.Controls.Add(this.MasterPageDescriptionCtl);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // overwriteMasterPageCtl
            // 
            resources.ApplyResources(this.OverwriteMasterPageCtl, "OverwriteMasterPageCtl");
            this.OverwriteMasterPageCtl.Name = "OverwriteMasterPageCtl";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // masterPageNameCtl
            // 
            resources.ApplyResources(this.MasterPageNameCtl, "MasterPageNameCtl");
            this.MasterPageNameCtl.Name = "MasterPageNameCtl";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // setDefaultMasterPageCtl
            // 
            resources.ApplyResources(this.SetDefaultMasterPageCtl, "SetDefaultMasterPageCtl");
            this.SetDefaultMasterPageCtl.Name = "SetDefaultMasterPageCtl";
            // 
            // masterPageDescriptionCtl
            // 
            resources.ApplyResources(this.MasterPageDescriptionCtl, "MasterPageDescriptionCtl");
            this.MasterPageDescriptionCtl.Name = "MasterPageDescriptionCtl";
            // 
            // openApplicationLogoFileDialog
            // 
            this.openApplicationLogoFileDialog.FileName = "openFileDialog1";
            // 
            // DSCwizard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl);
            this.Name = "DSCwizard";
            this.ShowIcon = false;
            this.tabControl.ResumeLayout(false);
            this.SelectTheme.ResumeLayout(false);
            this.SelectMasterPage.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.ImagesCtl.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.SelectLayout.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox10.ResumeLayout(false);
            this.groupBox12.ResumeLayout(false);
            this.groupBox11.ResumeLayout(false);
            this.groupBox9.ResumeLayout(false);
            this.SelectSizes.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.SelectThemeColors.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ColorSchemeColorsListCtl)).EndInit();
            this.panel3.ResumeLayout(false);
            this.OptionsCtl.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
