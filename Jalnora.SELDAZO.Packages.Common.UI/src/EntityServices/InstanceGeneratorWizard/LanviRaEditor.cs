/*
 * The control hosts a pattern instance editor and, when it is initialized, chooses between two
 * views: the embedded InstanceEditorControl, or an empty-designer panel that offers two ways to
 * create the instance. Initialize stores the site, instance and factory, which every later action
 * reads, so it must run before any link or picture is clicked. Both creation paths try to tick the
 * "cbApplyPattern" checkbox in the site's active editor and then load the editor view. The
 * creation paths differ in that one uses the default template directly and the other runs a
 * template wizard. Until the view is loaded, CommandTarget, Icon and Caption return null, and
 * RefreshView and Release do nothing.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ThemesManagment;

namespace Jalnora.SELDAZO.Packages.Common.UI.EntityServices.InstanceGeneratorWizard
{
    using Artech.Architecture.UI.Framework.Editors;
    using Artech.Common.Framework.Commands;
    using Artech.Genexus.Common.Objects;
    using Artech.Packages.Patterns.Custom;
    using Artech.Packages.Patterns.Objects;
    using Artech.Packages.Patterns.UI.Editor;
    using Artech.Architecture.BL.Framework.Services;
    using Artech.Architecture.UI.Framework.Helper;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.UI.Framework.Services;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using LanviRa.Resources;
    using LanviRa.Utils;
    using GarmeLin.GarroTix.Helpers;
    using GarmeLin.GarroTix.Editor;
    using Messages = LanviRa.Resources.Messages;

    /// <summary>
    /// This class hosts the Pattern Instance Editor
    /// </summary>
    public class LanviRaEditor : EditorContainerDynamic, IPatternEditor
    {
        /// <summary>
        /// Set to true only by LoadPatternEditorView and never reset, so after the first load every
        /// delegating member forwards to _instanceEditorControl.
        /// </summary>
        private bool _instanceLoaded = false;
        private System.ComponentModel.IContainer components = null;
        private BaseEditor m_Site;
        private PatternBaseData m_Instance;
        private IPatternElementFactory m_Factory;
        /// <summary>
        /// Created in InitializeComponent only outside design mode, so it is null in the designer;
        /// it is docked to fill this control, beside PanelEmptyDesigner.
        /// </summary>
        private InstanceEditorControl _instanceEditorControl;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel CreateInstance;
        private System.Windows.Forms.LinkLabel CreateDefaultInstance;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.Panel PanelEmptyDesigner;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.TextBox textBox1;
        public LanviRaEditor()
        {
            InitializeComponent();
        }
        public Artech.Common.Framework.Commands.ICommandTarget CommandTarget
        {
            get
            {
                if (_instanceLoaded)
                {
                    return _instanceEditorControl.CommandTarget;
                }
                else
                {
                    return null;
                }
            }
        }
        public Control EditorControl
        {
            get
            {
                return this;
            }
        }
        public Icon Icon
        {
            get
            {
                if (!_instanceLoaded)
                {
                    return null;
                }
                else
                {
                    return _instanceEditorControl.Icon;
                }
            }
        }
        public string Caption
        {
            get
            {
                if (!_instanceLoaded)
                {
                    return null;
                }
                else
                {
                    return _instanceEditorControl.Caption;
                }
            }
        }
        /// <summary>
        /// Before the instance is loaded, the panel, both link labels and the label are disposed
        /// one by one; after loading, only the components container is disposed, and then the base
        /// class runs in either case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_instanceLoaded)
                {
                    components?.Dispose();
                }
                else
                {
                    this.PanelEmptyDesigner.Dispose();
                    this.CreateDefaultInstance.Dispose();
                    this.CreateInstance.Dispose();
                    this.label1.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public bool IsDefaultWebFormsResponsive(KBModel model)
        {
            return WebFormDefaultsResolver.IsResponsive(model);
        }

        public void ShowHideControls()
        {
            // Both views are hidden first, so that only the one chosen below ends up visible.
            this.PanelEmptyDesigner.Visible = false;
            this._instanceEditorControl.Visible = false;
            // For example, a Transaction with no instance for Constants.GarroTixGUID and
            // responsive default web forms gets the creation panel, while any non-Transaction
            // parent goes straight to the editor view.
            if (m_Instance.Parent is Transaction && Artech.Packages.Patterns.Objects.PatternInstance.Get(m_Instance.Parent, Constants.GarroTixGUID) == null && IsDefaultWebFormsResponsive(m_Instance.Model))
            {
                this.PanelEmptyDesigner.Visible = true;
                return;
            }
            else
            {
                this._instanceEditorControl.Visible = true;
                LoadPatternEditorView();
            }
        }
        public void Initialize(System.Windows.Forms.Control site, PatternBaseData patternBase, IPatternElementFactory factory)
        {
            // The cast throws if the site is not a BaseEditor.
            m_Site = (BaseEditor)site;
            m_Instance = patternBase;
            m_Factory = factory;
            ShowHideControls();
        }

        public void RefreshView(PatternInstanceElement from)
        {
            if (_instanceLoaded)
            {
                _instanceEditorControl.RefreshView(from);
            }
        }

        public void Release()
        {
            if (_instanceLoaded)
            {
                _instanceEditorControl.Release();
            }
        }

        private void LanviRaEditor_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The document is loaded into the editor control before Initialize is called on it, and
        /// the flag is set only after both calls succeed, so a throw leaves the members returning
        /// null.
        /// </summary>
        private void LoadPatternEditorView()
        {
            this.PanelEmptyDesigner.Visible = false;
            _instanceEditorControl.LoadDocument(m_Instance);
            this._instanceEditorControl.Visible = true;
            _instanceEditorControl.Initialize(m_Site, m_Instance, m_Factory);
            _instanceLoaded = true;
        }

        public void CreateDefaultInstance_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CreateDefaultInstance_Action();
        }
        private void CreateDefaultInstance_Action()
        {
            // The as-cast yields null when m_Instance is not a PatternInstance, and that null is
            // passed on unchanged.
            SetApplyThisPatternOnSave(m_Instance as Artech.Packages.Patterns.Objects.PatternInstance);
            LoadPatternEditorView();
        }

        private void SetApplyThisPatternOnSave(Artech.Packages.Patterns.Objects.PatternInstance patternInstance)
        {
            // The checkbox is looked up in the site's active control. Each of the four failed
            // checks below logs to the event viewer and falls back to the dirty-flag path.
            var cont = m_Site.ActiveControl as PatternVirtualPartItemEditor;
            const string patternCheckboxName = "cbApplyPattern";
            if (cont == null)
            {
                ErrorHandler.ErrorToEventViewer("SetApplyThisPatternOnSave Editor is null", null, patternInstance?.Model);
                SetApplyThisPatternOnSaveOldCode(patternInstance);
                return;
            }
            if (cont.Controls == null)
            {
                ErrorHandler.ErrorToEventViewer("SetApplyThisPatternOnSave Controls is null", null, patternInstance?.Model);
                SetApplyThisPatternOnSaveOldCode(patternInstance);
                return;
            }
            // Passing true to Find searches nested child controls too, and only the first match is
            // used.
            if (cont.Controls.Find(patternCheckboxName, true).Length == 0)
            {
                ErrorHandler.ErrorToEventViewer("SetApplyThisPatternOnSave Controls.Length = 0", null, patternInstance?.Model);
                SetApplyThisPatternOnSaveOldCode(patternInstance);
                return;
            }
            if (!(cont.Controls.Find(patternCheckboxName, true)[0] is CheckBox))
            {
                ErrorHandler.ErrorToEventViewer("SetApplyThisPatternOnSave " + patternCheckboxName + " is not a checkbox", null, patternInstance?.Model);
                SetApplyThisPatternOnSaveOldCode(patternInstance);
                return;
            }
            (cont.Controls.Find(patternCheckboxName, true)[0] as CheckBox).Checked = true;
        }

        private void SetApplyThisPatternOnSaveOldCode(Artech.Packages.Patterns.Objects.PatternInstance patternInstance)
        {
            // The fallback marks the site's document part dirty only when the parent's virtual
            // part already holds an item whose pattern id is the EntityServices GUID; otherwise
            // nothing changes.
            if (patternInstance.Parent.Parts.Get<PatternVirtualPart>().Items.FirstOrDefault(pv => pv.Pattern.Id == K2BPattern.EntityServices.Guid) != null)
            {
                m_Site.DocumentPart.Dirty = true;
            }
        }
        private void CreateInstanceBasedOn()
        {
            // Without an available theme in the KB, no instance is created. The user is only
            // offered the design system configuration command.
            var designSystemExists = ThemeImportHelper.HasAvailableThemeInKB(m_Instance.Model);
            if (!designSystemExists)
            {
                DialogResult pressed = MessageBox.Show(Messages.NoDesignSystemPatternMessage, Messages.NoDesignSystemCaption, MessageBoxButtons.YesNo);
                if (pressed == DialogResult.Yes)
                {
                    RunDesingSystemConfugrationWizard();
                }
            }
            else
            {
                Artech.Packages.Patterns.Objects.PatternInstance patternInstance = m_Instance as Artech.Packages.Patterns.Objects.PatternInstance;
                InstanceGeneratorWizardForm instanceGeneratorWizardForm = new InstanceGeneratorWizardForm(patternInstance);
                // The size and position stored under "PatternInstanceTemplateEditor" are restored
                // before the dialog opens and saved after it closes, whatever the result.
                var fsz = new LanviRa.Utils.UI.FormSizeAndPositionSettings("PatternInstanceTemplateEditor");
                fsz.Restore(instanceGeneratorWizardForm);
                DialogResult result = instanceGeneratorWizardForm.ShowDialog(UIServices.Environment.MainWindow);
                fsz.Save(instanceGeneratorWizardForm);
                // Only OK applies the chosen option, ticks the apply checkbox and switches to the
                // editor view. Cancel leaves the creation panel showing.
                if (result == DialogResult.OK)
                {
                    instanceGeneratorWizardForm.ApplyOption();
                    SetApplyThisPatternOnSave(patternInstance);
                    LoadPatternEditorView();
                }
            }
        }

        private void CreateInstanceBasedOn_Click(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CreateInstanceBasedOn();
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {

        }

        private void pictureBox2_Click(object sender, EventArgs e)
        {
            // Clicking the picture gives focus to the matching link label and then runs the same
            // action as that link.
            CreateDefaultInstance.Focus();
            CreateDefaultInstance_Action();
        }

        private void pictureBox3_Click(object sender, EventArgs e)
        {
            // Clicking the picture gives focus to the matching link label and then runs the same
            // template-wizard path as that link.
            CreateInstance.Focus();
            CreateInstanceBasedOn();
        }

        private void label2_Click(object sender, EventArgs e)
        {

        }
        private void RunDesingSystemConfugrationWizard()
        {
            // A CommandKey is built from this fixed GUID and the name "ChangeInteraction" and
            // dispatched. Nothing is returned or checked here.
            var wizardGuid = new Guid("EAC2F8AA-8590-11E2-9EA1-176D6188709B");
            UIServices.CommandDispatcher.Dispatch(new CommandKey(wizardGuid, "ChangeInteraction"));
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The creation panel and the editor control are both added to this control's Controls.
        /// Which one shows is decided later by ShowHideControls.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LanviRaEditor));
            this.label1 = new System.Windows.Forms.Label();
            this.CreateInstance = new System.Windows.Forms.LinkLabel();
            this.CreateDefaultInstance = new System.Windows.Forms.LinkLabel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.PanelEmptyDesigner = new System.Windows.Forms.Panel();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.PanelEmptyDesigner.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(19, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(744, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Entity Services pattern is not applied to this transaction. Please select one of " +
    "the following options:";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // CreateInstance
            // 
            this.CreateInstance.AutoSize = true;
            this.CreateInstance.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CreateInstance.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(86)))), ((int)(((byte)(136)))));
            this.CreateInstance.Location = new System.Drawing.Point(472, 36);
            this.CreateInstance.Margin = new System.Windows.Forms.Padding(0);
            this.CreateInstance.Name = "CreateInstance";
            this.CreateInstance.Size = new System.Drawing.Size(201, 20);
            this.CreateInstance.TabIndex = 1;
            this.CreateInstance.TabStop = true;
            this.CreateInstance.Text = "Create based on template";
            this.CreateInstance.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.CreateInstanceBasedOn_Click);
            // 
            // CreateDefaultInstance
            // 
            this.CreateDefaultInstance.AutoSize = true;
            this.CreateDefaultInstance.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CreateDefaultInstance.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(86)))), ((int)(((byte)(136)))));
            this.CreateDefaultInstance.Location = new System.Drawing.Point(117, 36);
            this.CreateDefaultInstance.Margin = new System.Windows.Forms.Padding(0);
            this.CreateDefaultInstance.Name = "CreateDefaultInstance";
            this.CreateDefaultInstance.Size = new System.Drawing.Size(246, 20);
            this.CreateDefaultInstance.TabIndex = 2;
            this.CreateDefaultInstance.TabStop = true;
            this.CreateDefaultInstance.Text = "Create with the default template";
            this.CreateDefaultInstance.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.CreateDefaultInstance_LinkClicked);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(27, 30);
            this.pictureBox2.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(89, 89);
            this.pictureBox2.TabIndex = 4;
            this.pictureBox2.TabStop = false;
            this.pictureBox2.Click += new System.EventHandler(this.pictureBox2_Click);
            // 
            // pictureBox3
            // 
            this.pictureBox3.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
            this.pictureBox3.Location = new System.Drawing.Point(382, 30);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(89, 89);
            this.pictureBox3.TabIndex = 5;
            this.pictureBox3.TabStop = false;
            this.pictureBox3.Click += new System.EventHandler(this.pictureBox3_Click);
            // 
            // PanelEmptyDesigner
            // 
            this.PanelEmptyDesigner.Controls.Add(this.textBox2);
            this.PanelEmptyDesigner.Controls.Add(this.textBox1);
            this.PanelEmptyDesigner.Controls.Add(this.pictureBox3);
            this.PanelEmptyDesigner.Controls.Add(this.pictureBox2);
            this.PanelEmptyDesigner.Controls.Add(this.CreateDefaultInstance);
            this.PanelEmptyDesigner.Controls.Add(this.CreateInstance);
            this.PanelEmptyDesigner.Controls.Add(this.label1);
            this.PanelEmptyDesigner.Location = new System.Drawing.Point(3, 3);
            this.PanelEmptyDesigner.Name = "PanelEmptyDesigner";
            this.PanelEmptyDesigner.Size = new System.Drawing.Size(854, 149);
            this.PanelEmptyDesigner.TabIndex = 1;
            // 
            // textBox2
            // 
            this.textBox2.BackColor = System.Drawing.Color.White;
            this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox2.Location = new System.Drawing.Point(472, 56);
            this.textBox2.Multiline = true;
            this.textBox2.Name = "textBox2";
            this.textBox2.ReadOnly = true;
            this.textBox2.Size = new System.Drawing.Size(197, 50);
            this.textBox2.TabIndex = 7;
            this.textBox2.Text = "Choose the template that best suits your scenario.";
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.Color.White;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Location = new System.Drawing.Point(117, 56);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(207, 63);
            this.textBox1.TabIndex = 6;
            this.textBox1.Text = "Create the instance using a general purpose template.\r\n";
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // LanviRaEditor
            // 
            this.Controls.Add(this.PanelEmptyDesigner);
            this.Name = "LanviRaEditor";
            if (!this.DesignMode)
            {
                _instanceEditorControl = new InstanceEditorControl();
                _instanceEditorControl.Dock = DockStyle.Fill;
                this.Controls.Add(_instanceEditorControl);

            }
            this.Size = new System.Drawing.Size(1122, 803);
            this.Load += new System.EventHandler(this.LanviRaEditor_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.PanelEmptyDesigner.ResumeLayout(false);
            this.PanelEmptyDesigner.PerformLayout();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Asks EditorServicesHelper to update the editor services for this control when the
        /// selection changes.
        /// </summary>
        private void Tree_SelectionChanged(object sender, EventArgs e)
        {
            EditorServicesHelper.UpdateServices(this);
        }
    }
}
