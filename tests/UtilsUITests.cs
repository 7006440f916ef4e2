using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Artech.FrameworkDE.Text;
using CefSharp.WinForms;
using LanviRa.Utils.PredefinedOptionsWizard;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.InteractionSelection;
using LanviRa.Utils.UI.HtmlWizard.PredefinedOptions;
using Xunit;
using WebBrowser = LanviRa.Utils.UI.Controls.WebBrowser;

namespace Tests
{
    public class UtilsUITests
    {
        // Each test stores its form under a name of its own in the user settings file.
        static string FormName() => "UtilsUITests_" + Guid.NewGuid().ToString("N");

        [Fact]
        public void FormSizeAndPositionSettingsRestoresTheSavedBoundsOfAResizableForm()
        {
            string name = FormName();
            using (Form saved = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(30, 40), Size = new Size(320, 240) })
            {
                new FormSizeAndPositionSettings(name).Save(saved);
            }
            using (Form restored = new Form())
            {
                new FormSizeAndPositionSettings(name).Restore(restored);

                Assert.Equal(FormStartPosition.Manual, restored.StartPosition);
                Assert.Equal(new Point(30, 40), restored.Location);
                Assert.Equal(new Size(320, 240), restored.Size);
                Assert.Equal(FormWindowState.Normal, restored.WindowState);
            }
        }

        [Fact]
        public void FormSizeAndPositionSettingsKeepsTheDesignedSizeOfAFixedDialog()
        {
            string name = FormName();
            using (Form saved = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(50, 60), Size = new Size(500, 400) })
            {
                new FormSizeAndPositionSettings(name).Save(saved);
            }
            using (Form dialog = new Form { FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, Size = new Size(200, 100) })
            {
                new FormSizeAndPositionSettings(name).Restore(dialog);

                Assert.Equal(new Point(50, 60), dialog.Location);
                Assert.Equal(new Size(200, 100), dialog.Size);
            }
        }

        [Fact]
        public void FormSizeAndPositionSettingsLeavesPlacementToTheSystemWhenTheSavedBoundsAreOffScreen()
        {
            string name = FormName();
            using (Form saved = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(-20000, -20000), Size = new Size(300, 200) })
            {
                new FormSizeAndPositionSettings(name).Save(saved);
            }
            using (Form restored = new Form())
            {
                new FormSizeAndPositionSettings(name).Restore(restored);

                Assert.Equal(FormStartPosition.WindowsDefaultLocation, restored.StartPosition);
                Assert.Equal(new Size(300, 200), restored.Size);
            }
        }

        [Fact]
        public void FormSizeAndPositionSettingsLeavesAFormAloneWhenNothingWasSaved()
        {
            using (Form form = new Form { StartPosition = FormStartPosition.CenterScreen, Size = new Size(250, 150) })
            {
                new FormSizeAndPositionSettings(FormName()).Restore(form);

                Assert.Equal(FormStartPosition.CenterScreen, form.StartPosition);
                Assert.Equal(new Size(250, 150), form.Size);
            }
        }

        [Fact]
        public void TextEditorConfigurationFollowsTheEditorsHighlightingStyles()
        {
            TextEditorConfigManager.GeneralConfiguration.SetHighlightingStyle(new HighlightingStyle("KeyWordStyle") { ForeColor = Color.Blue });
            // The styles are read with the configuration, which editors load first through Font.
            Assert.Equal(TextEditorConfigManager.GeneralConfiguration.Font, LanviRa.Utils.UI.TextEditorConfiguration.Font);
            Assert.Equal(Color.Blue, LanviRa.Utils.UI.TextEditorConfiguration.KeywordTextStyle.ForeColor);

            // A change made while editors are open reaches the style through the update event.
            TextEditorConfigManager.GeneralConfiguration.SetHighlightingStyle(new HighlightingStyle("KeyWordStyle") { ForeColor = Color.Red });
            Assert.Equal(Color.Red, LanviRa.Utils.UI.TextEditorConfiguration.KeywordTextStyle.ForeColor);

            // Keys other than the seven known ones are ignored.
            Color comment = LanviRa.Utils.UI.TextEditorConfiguration.CommentTextStyle.ForeColor;
            TextEditorConfigManager.GeneralConfiguration.SetHighlightingStyle(new HighlightingStyle("commentdefaultstyle") { ForeColor = Color.Green });
            Assert.Equal(comment, LanviRa.Utils.UI.TextEditorConfiguration.CommentTextStyle.ForeColor);

        }

        class TestResult : Result
        {
        }

        /// <summary>
        /// A controller with no base object: it counts 4 fields, with an image and a date.
        /// </summary>
        class TestController : PredefinedOptionsController
        {
            public List<GenericPredefinedOptionMetadata> Options = new List<GenericPredefinedOptionMetadata>();
            public string Selected;

            public TestController() : base(null) { }
            public override string Namespace() => "Test";
            public override LanviRa.Utils.StyleObject GetStyleObject() => null;
            public override string GetSelectedOption(Result result) => Selected;
            public override IEnumerable<GenericPredefinedOptionMetadata> GetAllPredefinedOptionsFromMetadata(Result result) => Options;
            public override void SetSelectedOption(Result result, string selectedOption) => Selected = selectedOption;
            public override string GetPreviewHtml(Result result, string selectedOption) => "<p>" + selectedOption + "</p>";
            public override string GetDesignSystemFamily() => "Unanimo";
        }

        static GenericPredefinedOptionMetadata Option(string name) => new GenericPredefinedOptionMetadata { Name = name, Description = name, PreviewImageName = name + ".png" };

        [Fact]
        public void PredefinedOptionsAreOfferedOnlyWhenTheBaseObjectMeetsTheirConditions()
        {
            TestController controller = new TestController();
            controller.Options.Add(Option("Always"));
            controller.Options.Add(Option("OtherFamily"));
            controller.Options.Last().DesignSystemFamily = "Carmine";
            controller.Options.Add(Option("SameFamily"));
            controller.Options.Last().DesignSystemFamily = "Unanimo";
            controller.Options.Add(Option("MoreThan3"));
            controller.Options.Last().ShowOnlyIfHasMoreThanXFields = 3;
            controller.Options.Add(Option("MoreThan4"));
            controller.Options.Last().ShowOnlyIfHasMoreThanXFields = 4;
            controller.Options.Add(Option("AtMost4"));
            controller.Options.Last().ShowOnlyIfHasLessThanXFields = 4;
            controller.Options.Add(Option("AtMost3"));
            controller.Options.Last().ShowOnlyIfHasLessThanXFields = 3;

            IEnumerable<string> offered = controller.GetWizardPredefinedOptions(new TestResult()).Select(o => o.Code);

            Assert.Equal(new[] { "Always", "SameFamily", "MoreThan3", "AtMost4" }, offered);
        }

        [Fact]
        public void TheSupportedBaseObjectsDependOnTheInteraction()
        {
            TestController controller = new TestController();

            Assert.Equal(new[] { Artech.Genexus.Common.ObjClass.SDT }, controller.GetSupportedBaseObjects(new TestResult { Interaction = InteractionType.Wizard }));
            Assert.Equal(3, controller.GetSupportedBaseObjects(new TestResult { Interaction = InteractionType.List }).Count());
            Assert.Empty(controller.GetSupportedBaseObjects(new TestResult { Interaction = InteractionType.NoneSelected }));
        }

        [Fact]
        public void TheInteractionStepIsValidOnlyWithAnInteractionAndABaseObjectItSupports()
        {
            TestResult result = new TestResult();
            InteractionSelectionPage page = new InteractionSelectionPage("Panel type", new WizardPredefinedOption[0], new TestController(), result);
            Assert.False(page.IsValid());

            page.SetInteraction(InteractionType.Wizard);
            Assert.False(page.IsValid());

            Artech.Genexus.Common.Objects.Transaction customer = new Artech.Genexus.Common.Objects.Transaction(new Artech.Architecture.Common.Objects.KnowledgeBase("Tests", ".").DesignModel) { Name = "Customer" };
            customer.Save();
            page.SetSelectedObject(customer);
            // A wizard is built on a structured data type, not on a transaction.
            Assert.False(page.IsValid());

            page.SetInteraction(InteractionType.List);
            Assert.True(page.IsValid());
            Assert.False(page.AllowFinishWizard());
        }

        [Fact]
        public void AWizardInTabsDisablesTheLaterStepsWhileTheFirstIsNotValid()
        {
            using (Form form = new Form())
            {
                WebBrowser browser = new WebBrowser(form);
                Container wizard = new Container("Template Selection", browser, true, false);
                TestResult result = new TestResult();
                TestController controller = new TestController();
                InteractionSelectionPage interactions = new InteractionSelectionPage("Panel type", new WizardPredefinedOption[0], controller, result);
                PredefinedOptionsPage templates = new PredefinedOptionsPage("Template", controller, result, true);
                wizard.AddPage(interactions);
                wizard.AddPage(templates);

                string html = wizard.Html;

                Assert.Contains("id=\"" + interactions.Identifier + "\" key=\"" + interactions.Identifier + "\" tab=\"" + interactions.Identifier + "\"  tab-label=\"Panel type\"   onClick=\"optionClick(this.id);\"  is-selected", html);
                Assert.Contains("tab-label=\"Template\"   disabled onClick", html);
                Assert.Contains("<iframe id=\"InteractionSelection\" name=\"InteractionSelection\"", html);
                Assert.Contains("<iframe id=\"content_Test\" name=\"content_Test\"", html);
                Assert.Contains("Template Selection", html);
            }
        }

        [Fact]
        public void RaisingAPageEventRunsItInThePageWithJavascriptArguments()
        {
            WebBrowser browser = new WebBrowser(null);
            ChromiumFrame mainFrame = (ChromiumFrame)((ChromiumWebBrowser)browser.Control).GetBrowser().MainFrame;

            browser.RaiseEvent("selected", new object[] { true, 2.5m, 7, null });

            Assert.Equal("executeJavascriptCode('selected(true, 2.5, 7, null)');", mainFrame.ExecutedScripts.Last());
            Assert.Throws<ArgumentOutOfRangeException>(() => browser.RaiseEvent("selected", new object[] { DateTime.Now }));
        }

        [Fact]
        public void FramesShownTogetherEachLoadTheirOwnHtml()
        {
            WebBrowser browser = new WebBrowser(null);
            var chromium = (ChromiumWebBrowser)browser.Control;
            chromium.LoadHtml("<iframe name=\"first\" id=\"first\"></iframe><iframe name=\"second\" id=\"second\"></iframe>", WebBrowser.FileProtocol);
            var page = chromium.GetBrowser();
            browser.SetHtml("<p>one</p>", page.GetFrame("first"));
            browser.SetHtml("<p>two</p>", page.GetFrame("second"));

            // The page points each iframe at the file holding its html.
            var scripts = ((ChromiumFrame)page.MainFrame).ExecutedScripts;
            string FileOf(string frame) => new Uri(System.Text.RegularExpressions.Regex.Match(scripts.Last(c => c.Contains("'" + frame + "'")), "src = '([^']*)'").Groups[1].Value).LocalPath;
            Assert.Equal("<p>one</p>", System.IO.File.ReadAllText(FileOf("first")));
            Assert.Equal("<p>two</p>", System.IO.File.ReadAllText(FileOf("second")));
        }
    }
}
