#pragma warning disable 1591

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Forms
{
    partial class DataProviderSearchUserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.listStructureDataProvider = new Artech.Core.UI.Components.CustomStructureList.CustomStructureList(this.components);
            this.labelAvailableBusinessComponents = new System.Windows.Forms.Label();
            this.textBoxSearch = new Jalnora.UIController.Helpers.WrapperTextbox();
            this.customTextBox = new Jalnora.UIController.Helpers.WrapperTextbox();
            this.labelSearch = new System.Windows.Forms.Label();
            this.radioButtonBusinessComponents = new Jalnora.UIController.Helpers.WrapperRadioButton();
            this.radioButtonAll = new Jalnora.UIController.Helpers.WrapperRadioButton();
            this.radioButtonUserDefined = new Jalnora.UIController.Helpers.WrapperRadioButton();
            this.radioButtonPredefined = new Jalnora.UIController.Helpers.WrapperRadioButton();
            this.linkLabelUserDefined = new System.Windows.Forms.LinkLabel();
            this.linkLabelPredefined = new System.Windows.Forms.LinkLabel();
            this.labelDataProvider = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // listStructureDataProvider
            // 
            this.listStructureDataProvider.AutoScroll = true;
            this.listStructureDataProvider.AutoSelectNodeWhenExpand = false;
            this.listStructureDataProvider.Data = null;
            this.listStructureDataProvider.DataContext = null;
            this.listStructureDataProvider.Location = new System.Drawing.Point(10, 179);
            this.listStructureDataProvider.Name = "listStructureDataProvider";
            this.listStructureDataProvider.RootNodeVisible = false;
            this.listStructureDataProvider.SelectProperty = null;
            this.listStructureDataProvider.SelectVisible = false;
            this.listStructureDataProvider.ShowDataProviderFormulasNode = false;
            this.listStructureDataProvider.ShowParametersNode = true;
            this.listStructureDataProvider.ShowStructureNode = false;
            this.listStructureDataProvider.ShowVariablesNode = true;
            this.listStructureDataProvider.Size = new System.Drawing.Size(361, 136);
            this.listStructureDataProvider.SortStructureChildsAlphabetically = false;
            this.listStructureDataProvider.TabIndex = 9;
            // 
            // labelAvailableBusinessComponents
            // 
            this.labelAvailableBusinessComponents.AutoEllipsis = true;
            this.labelAvailableBusinessComponents.AutoSize = true;
            this.labelAvailableBusinessComponents.Location = new System.Drawing.Point(7, 163);
            this.labelAvailableBusinessComponents.Name = "labelAvailableBusinessComponents";
            this.labelAvailableBusinessComponents.Size = new System.Drawing.Size(104, 13);
            this.labelAvailableBusinessComponents.TabIndex = 8;
            this.labelAvailableBusinessComponents.Text = "Attribute_DataProviders";
            // 
            // textBoxSearch
            // 
            this.textBoxSearch.ButtonsCount = 0;
            this.textBoxSearch.Location = new System.Drawing.Point(106, 114);
            this.textBoxSearch.Name = "textBoxSearch";
            this.textBoxSearch.ReadOnly = false;
            this.textBoxSearch.Size = new System.Drawing.Size(265, 20);
            this.textBoxSearch.TabIndex = 5;
            // 
            // customTextBox
            // 
            this.customTextBox.ButtonsCount = 0;
            this.customTextBox.Location = new System.Drawing.Point(9, 31);
            this.customTextBox.Name = "customTextBox";
            this.customTextBox.ReadOnly = true;
            this.customTextBox.Size = new System.Drawing.Size(362, 20);
            this.customTextBox.TabIndex = 1;
            // 
            // labelSearch
            // 
            this.labelSearch.Location = new System.Drawing.Point(7, 117);
            this.labelSearch.Name = "labelSearch";
            this.labelSearch.Size = new System.Drawing.Size(100, 13);
            this.labelSearch.TabIndex = 4;
            this.labelSearch.Text = "Attribute_Filter";
            // 
            // radioButtonBusinessComponents
            // 
            this.radioButtonBusinessComponents.Checked = true;
            this.radioButtonBusinessComponents.Location = new System.Drawing.Point(112, 65);
            this.radioButtonBusinessComponents.Name = "radioButtonBusinessComponents";
            this.radioButtonBusinessComponents.SetHandleValueDataChange = false;
            this.radioButtonBusinessComponents.Size = new System.Drawing.Size(150, 14);
            this.radioButtonBusinessComponents.Style = System.Windows.Forms.FlatStyle.Standard;
            this.radioButtonBusinessComponents.TabIndex = 3;
            this.radioButtonBusinessComponents.TabStop = true;
            this.radioButtonBusinessComponents.Text = "Attribute_ShowBusinessComponent";
            this.radioButtonBusinessComponents.UseVisualStyleBackColor = true;
            // 
            // radioButtonAll
            // 
            this.radioButtonAll.Location = new System.Drawing.Point(10, 85);
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.SetHandleValueDataChange = false;
            this.radioButtonAll.Size = new System.Drawing.Size(250, 14);
            this.radioButtonAll.Style = System.Windows.Forms.FlatStyle.Standard;
            this.radioButtonAll.TabIndex = 6;
            this.radioButtonAll.Text = "Attribute_ShowAll";
            this.radioButtonAll.UseVisualStyleBackColor = true;
            // 
            // radioButtonUserDefined
            // 
            this.radioButtonUserDefined.Checked = true;
            this.radioButtonUserDefined.Location = new System.Drawing.Point(10, 65);
            this.radioButtonUserDefined.Name = "radioButtonUserDefined";
            this.radioButtonUserDefined.SetHandleValueDataChange = false;
            this.radioButtonUserDefined.Size = new System.Drawing.Size(85, 14);
            this.radioButtonUserDefined.Style = System.Windows.Forms.FlatStyle.Standard;
            this.radioButtonUserDefined.TabIndex = 2;
            this.radioButtonUserDefined.TabStop = true;
            this.radioButtonUserDefined.Text = "Attribute_UserDefined";
            this.radioButtonUserDefined.UseVisualStyleBackColor = true;
            this.radioButtonUserDefined.CheckedChanged += new System.EventHandler(this.radioButtonUserDefined_CheckedChanged);
            // 
            // radioButtonPredefined
            // 
            this.radioButtonPredefined.Location = new System.Drawing.Point(10, 105);
            this.radioButtonPredefined.Name = "radioButtonPredefined";
            this.radioButtonPredefined.SetHandleValueDataChange = false;
            this.radioButtonPredefined.Size = new System.Drawing.Size(250, 14);
            this.radioButtonPredefined.Style = System.Windows.Forms.FlatStyle.Standard;
            this.radioButtonPredefined.TabIndex = 7;
            this.radioButtonPredefined.Text = "Attribute_ShowPredefined";
            this.radioButtonPredefined.UseVisualStyleBackColor = true;
            // 
            // linkLabelUserDefined
            // 
            this.linkLabelUserDefined.AutoSize = true;
            this.linkLabelUserDefined.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(11)))), ((int)(((byte)(75)))), ((int)(((byte)(189)))));
            this.linkLabelUserDefined.Location = new System.Drawing.Point(270, 66);
            this.linkLabelUserDefined.Name = "linkLabelUserDefined";
            this.linkLabelUserDefined.Size = new System.Drawing.Size(101, 13);
            this.linkLabelUserDefined.TabIndex = 10;
            this.linkLabelUserDefined.TabStop = true;
            this.linkLabelUserDefined.Text = "Attribute_NewObject";
            this.linkLabelUserDefined.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelUserDefined_LinkClicked);
            // 
            // linkLabelPredefined
            // 
            this.linkLabelPredefined.AutoSize = true;
            this.linkLabelPredefined.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(11)))), ((int)(((byte)(75)))), ((int)(((byte)(189)))));
            this.linkLabelPredefined.Location = new System.Drawing.Point(270, 106);
            this.linkLabelPredefined.Name = "linkLabelPredefined";
            this.linkLabelPredefined.Size = new System.Drawing.Size(100, 13);
            this.linkLabelPredefined.TabIndex = 11;
            this.linkLabelPredefined.TabStop = true;
            this.linkLabelPredefined.Text = "Attribute_NewObject";
            this.linkLabelPredefined.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelPredefined_LinkClicked);
            // 
            // labelDataProvider
            // 
            this.labelDataProvider.AutoEllipsis = true;
            this.labelDataProvider.AutoSize = true;
            this.labelDataProvider.Location = new System.Drawing.Point(7, 15);
            this.labelDataProvider.Name = "labelDataProvider";
            this.labelDataProvider.Size = new System.Drawing.Size(86, 13);
            this.labelDataProvider.TabIndex = 0;
            this.labelDataProvider.Text = "Attribute_DataProvider";
            // 
            // DataProviderSearchUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScaleSize = new System.Drawing.Size(5, 13);
            this.Controls.Add(this.customTextBox);
            this.Controls.Add(this.labelDataProvider);
            this.Controls.Add(this.linkLabelPredefined);
            this.Controls.Add(this.linkLabelUserDefined);
            this.Controls.Add(this.labelAvailableBusinessComponents);
            this.Controls.Add(this.listStructureDataProvider);
            this.Controls.Add(this.textBoxSearch);
            this.Controls.Add(this.labelSearch);
            this.Controls.Add(this.radioButtonBusinessComponents);
            this.Controls.Add(this.radioButtonAll);
            this.Controls.Add(this.radioButtonUserDefined);
            this.Controls.Add(this.radioButtonPredefined);
            this.Name = "DataProviderSearchUserControl";
            this.Size = new System.Drawing.Size(381, 322);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelSearch;
        private Jalnora.UIController.Helpers.WrapperRadioButton radioButtonBusinessComponents;
        private Jalnora.UIController.Helpers.WrapperRadioButton radioButtonAll;
        private Jalnora.UIController.Helpers.WrapperRadioButton radioButtonUserDefined;
        private Jalnora.UIController.Helpers.WrapperRadioButton radioButtonPredefined;
        private Jalnora.UIController.Helpers.WrapperTextbox textBoxSearch;
        private Artech.Core.UI.Components.CustomStructureList.CustomStructureList listStructureDataProvider;
        private System.Windows.Forms.Label labelAvailableBusinessComponents;
        private System.Windows.Forms.LinkLabel linkLabelUserDefined;
        private System.Windows.Forms.LinkLabel linkLabelPredefined;
        private Jalnora.UIController.Helpers.WrapperTextbox customTextBox;
        private System.Windows.Forms.Label labelDataProvider;
    }
}
