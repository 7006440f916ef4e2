using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using CefSharp.WinForms;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Pills;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils.PropertiesDefinition;
using SELDAZO.Packages.Editors.UI;
using Xunit;

namespace Tests
{
    // 016's package is created once, as the start creates it (it registers globally). Dialogs are closed from an
    // Application.Idle hook, so the class runs in the non-parallel "Designer" collection.
    [Collection("Designer")]
    public class EditorsUITests
    {
        static readonly LanviRaEditorsUIPackage s_package;

        // A static constructor, so the package exists before the first test runs.
        static EditorsUITests() => s_package = Start.CreatePackage<LanviRaEditorsUIPackage>();

        static KBModel NewModel() => new KnowledgeBase("EditorsKB", Path.GetTempPath()).DesignModel;

        static Control Find(Control c, string name) => c.Name == name ? c : c.Controls.Cast<Control>().Select(x => Find(x, name)).FirstOrDefault(x => x != null);

        static string Html(Control window) => ((ChromiumFrame)ControlTree.Find<ChromiumWebBrowser>(window).GetBrowser().MainFrame).Html;

        [Fact]
        public void EnumValuesPillsEditor_OkGivesTheGridsRows_CancelKeepsTheOld()
        {
            var editor = (UITypeEditor)TypeDescriptor.GetEditor(typeof(EnumValuesPills), typeof(UITypeEditor));
            Assert.IsType<SELDAZO.Packages.Editors.UI.Editor.EnumValuesPillsEditor>(editor);
            var old = new EnumValuesPills(new List<EnumValuePill> { new EnumValuePill("Open", "Open", "Green") });

            Assert.Same(old, ModalDialog.Edit<Form>(() => editor.EditValue(null, null, old), f => f.DialogResult = DialogResult.Cancel));
            var edited = (EnumValuesPills)ModalDialog.Edit<Form>(() => editor.EditValue(null, null, old), f =>
            {
                ((BindingList<EnumValuePill>)f.Controls.OfType<DataGridView>().Single().DataSource)[0].Text = "Opened";
                ((Button)f.AcceptButton).PerformClick();
            });
            Assert.Equal("Opened", Assert.Single(edited.Pills).Text);
            Assert.Equal("Open", old.Pills[0].Text);
        }

        [Fact]
        public void ActivityLogItems_AreEditedWithTheActivityLogEditor()
        {
            Assert.IsType<LanviRa.Utils.UI.ActivityLogEditor>(new PropertySpecDescriptor(ActivityLogItemsProperty.PropertyDefinition, new PropertiesObject()).GetEditor(typeof(UITypeEditor)));
        }

        // Refuses every save, as the IDE's validations do.
        class Refuser
        {
            [Microsoft.Practices.CompositeUI.EventBroker.EventSubscription("event://KnowledgeBase/BeforeSaveKBObject")]
            public void OnBeforeSave(object sender, Artech.Architecture.Common.Events.KBObjectEventArgs e) => throw new Artech.Common.Diagnostics.ValidationException("refused");
        }

        [Fact]
        public void FailedSave_ReopensTheObjectDirty_OnlyWhenOpenFailedSaveObjectIsOn()
        {
            KBModel model = NewModel();
            model.KB.Events.Participate(new Refuser());
            KBObject obj = KBObject.Create(model, Artech.Genexus.Common.ObjClass.WebPanel);

            Assert.False(LanviRa.Utils.KBObjectUtils.Save(obj));
            Assert.False(UIServices.DocumentManager.IsOpenDocument(obj, out _));

            OpenFailedSaveObjectProperty.Instance.SetValue(model, true);
            IGxDocument before = UIServices.DocumentManager.OpenDocument(obj, new OpenDocumentOptions());
            Assert.False(LanviRa.Utils.KBObjectUtils.Save(obj));
            Assert.True(UIServices.DocumentManager.IsOpenDocument(obj, out IGxDocument doc));
            Assert.NotSame(before, doc);
            Assert.True(doc.Dirty);
        }

        [Fact]
        public void PreviewToolWindow_IsOneWindowShowingTheNoPreviewPage()
        {
            s_package.CreateToolWindow(LanviRaPreviewWindow.guid);
            Assert.True(UIServices.ToolWindows.TryGet(LanviRaPreviewWindow.guid, out var window));
            var preview = Assert.IsType<LanviRaPreviewWindow>(window);
            Assert.Same(preview, LanviRaPreviewWindow.GetPreviewWindow(null));
            for (int i = 0; i < 300 && Html(preview).Contains("Loading"); i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
            Assert.Contains("No preview is available", Html(preview));
            Assert.DoesNotContain("\"URL\"", Html(preview));
        }

        [Fact]
        public void PreviewToolWindow_CreatedByThePackageIsTheWindowShown()
        {
            Artech.Architecture.UI.Framework.Controls.IToolWindow created = s_package.CreateToolWindow(LanviRaPreviewWindow.guid);
            Assert.True(UIServices.ToolWindows.TryGet(LanviRaPreviewWindow.guid, out var shown));
            Assert.NotNull(created);
            Assert.Same(shown, created);
        }

        // The size option fills the page's {{SIZE_CSS}} placeholder.
        [Theory]
        [InlineData(0, "width: 480px; min-width: 480px;")]
        [InlineData(1, "width: 768px; min-width: 768px;")]
        [InlineData(3, "width: 100%; min-width: 1201px;")]
        public void PreviewSize_SetsThePagesWidthCss(int option, string css)
        {
            LanviRaPreviewWindow preview = LanviRaPreviewWindow.GetPreviewWindow(null);
            string page = preview.m_html;
            var sizes = (ComboBox)Find(preview, "sizeCombobox");
            preview.m_html = "<style>{{SIZE_CSS}}</style>";
            sizes.SelectedIndex = 2;
            sizes.SelectedIndex = option;
            string html = Html(preview);
            preview.m_html = page;
            sizes.SelectedIndex = 3;
            Assert.Contains("[data-abstract-form] {" + css, html);
        }

        [Fact]
        public void FilterDateSetEditor_OffersTheModelsSets_OkStoresTheChosenOne_CancelKeepsTheOld()
        {
            KBModel model = NewModel();
            var set = new DefaultSemanticDateRangeSet("Past", new List<SemanticDateRange> { new SemanticDateRange("Today", "'Today'", "Today()", "Today()") });
            SELDAZOGeneralSettings.Get(model).SetPropertyValue("DefaultSemanticDateRanges", new DefaultSemanticDateRangeSetCollection(new List<DefaultSemanticDateRangeSet> { set }));
            var context = new TypeDescriptorContext(null, new PatternInstanceElement("filter") { Instance = new PatternInstance(model) }.Attributes);
            var editor = new FilterSemanticDateSetEditor();
            var old = new FilterSemanticDateSet();

            Assert.Same(old, ModalDialog.Edit<FilterSemanticDateSetEditorControl>(() => editor.EditValue(context, null, old), f => ((Button)Find(f, "btn_Cancel")).PerformClick()));
            // Only an offered name can be selected.
            var value = (FilterSemanticDateSet)ModalDialog.Edit<FilterSemanticDateSetEditorControl>(() => editor.EditValue(context, null, old), f =>
            {
                ((ComboBox)Find(f, "cb_DefaultRangeSet")).SelectedItem = "Past";
                ((Button)Find(f, "btn_OK")).PerformClick();
            });
            Assert.Equal("Past", value.DefaultSetName);
            Assert.Empty(value.ManuallyDefinedRanges);
        }

        // The grid edits copies of the ranges: an edit then Cancel leaves the value's own ranges, and an edit after overriding
        // the followed set leaves the model's default set.
        [Fact]
        public void FilterDateSetEditor_EditsCopiesOfTheRanges_CancelKeepsTheValuesRanges_OverridingKeepsTheDefaultSet()
        {
            KBModel model = NewModel();
            var set = new DefaultSemanticDateRangeSet("Past", new List<SemanticDateRange> { new SemanticDateRange("Today", "'Today'", "Today()", "Today()") });
            SELDAZOGeneralSettings.Get(model).SetPropertyValue("DefaultSemanticDateRanges", new DefaultSemanticDateRangeSetCollection(new List<DefaultSemanticDateRangeSet> { set }));
            var context = new TypeDescriptorContext(null, new PatternInstanceElement("filter") { Instance = new PatternInstance(model) }.Attributes);
            var editor = new FilterSemanticDateSetEditor();
            var old = new FilterSemanticDateSet("Past", new List<SemanticDateRange> { new SemanticDateRange("Week", "'Week'", "Today()-7", "Today()") }, "");

            Assert.Same(old, ModalDialog.Edit<FilterSemanticDateSetEditorControl>(() => editor.EditValue(context, null, old), f =>
            {
                ((DataGridView)Find(f, "dgv_SetRanges")).Rows[0].Cells["InternalName"].Value = "Changed";
                ((Button)Find(f, "btn_Cancel")).PerformClick();
            }));
            Assert.Equal("Week", old.ManuallyDefinedRanges[0].InternalName);

            var value = (FilterSemanticDateSet)ModalDialog.Edit<FilterSemanticDateSetEditorControl>(() => editor.EditValue(context, null, new FilterSemanticDateSet()), f =>
            {
                ((ComboBox)Find(f, "cb_DefaultRangeSet")).SelectedItem = "Past";
                ((CheckBox)Find(f, "chbx_overrideDefault")).Checked = true;
                ((DataGridView)Find(f, "dgv_SetRanges")).Rows[0].Cells["InternalName"].Value = "Changed";
                ((Button)Find(f, "btn_OK")).PerformClick();
            });
            Assert.Equal("Changed", value.ManuallyDefinedRanges[0].InternalName);
            Assert.Equal("Today", set.Ranges[0].InternalName);
        }
    }
}
