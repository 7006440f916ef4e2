// Part 004's design system wizard (DscHtmlWizard), opened by "command ChangeInteraction" in the start, run in this
// process (StartDomain). The wizard is a page shown in the browser stand-in, which runs no script: the answer plays
// the browser, loading each page's frame as the page's script would and calling the pages' script methods.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CefSharp.WinForms;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using Xunit;
using static Tests.WizardPages;

namespace Tests
{
    public class DscWizardTests
    {
        // The current page's frame loads the page the wizard sent it (the url its parent's script set), and the page's
        // script calls back: its OnActivate runs.
        static Page Load(Container wizard)
        {
            Page page = wizard.Pages[wizard.CurrentPage - 1];
            var frame = (ChromiumFrame)wizard.ContentPage(page);
            string script = ((ChromiumFrame)frame.Parent).ExecutedScripts.Last(s => s.Contains("getElementById('" + frame.Name + "').src"));
            frame.LoadUrl(Regex.Match(script, "src = '([^']*)'").Groups[1].Value);
            Console.WriteLine("Page " + page.Description);
            return page;
        }

        // Steps through the wizard: the first theme, its color scheme, then on the options page a master page of its
        // own set as the default, with the theme; then the button given (finish: and waits for the changes to be applied).
        static void StepThroughAnd(Form dialog, string button)
        {
            Console.WriteLine("Answered " + dialog.GetType().Name);
            Container wizard = ContainerOf(dialog);
            Js(Load(wizard), "ClickTheme", 1);
            for (int last = 0; wizard.CurrentPage != last; )
            {
                last = wizard.CurrentPage;
                Js(wizard, "NavigationButtonClick", "next");
                if (wizard.CurrentPage == last)
                    break;
                Page page = Load(wizard);
                if (page.Description == "Colors")
                    Js(page, "ColorSchemeClicked", "Default");
                if (page.Description == "Options")
                {
                    Js(page, "masterpageNameChanged", "DscMasterPage");
                    Js(page, "masterpageDescriptionChanged", "Master page of the wizard");
                    Js(page, "masterpageSetAsDefaultChecked", true);
                    Js(page, "themeSetAsDefaultChecked", true);
                }
            }
            Js(wizard, "NavigationButtonClick", button);
            for (int i = 0; i < 6000 && LanviRa.Utils.Threading.IsWorking; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            var window = (Artech.Architecture.Common.Services.OutputService)Artech.Architecture.Common.Services.CommonServices.Output;
            Console.WriteLine(string.Join("\n", window.GetLines(window.SelectedOutput)));
            Console.WriteLine("Finished " + dialog.DialogResult + (LanviRa.Utils.Threading.IsWorking ? ", still applying" : ", done"));
        }

        public static class StepThrough
        {
            public static void Answer(Form dialog) => StepThroughAnd(dialog, "finish");
        }

        public static class CancelAtTheEnd
        {
            public static void Answer(Form dialog) => StepThroughAnd(dialog, "candel");
        }

        [Fact]
        public void ChangeInteraction_StepsThroughTheWizard_AndWritesTheChosenMasterPage()
        {
            string output = StartDomain.Run(typeof(StepThrough), "", out string kb, "command", "ChangeInteraction");
            Assert.True(output.Contains("Applying changes to the design system succeeded") && output.Contains("Finished OK, done") && output.Contains("Ran ChangeInteraction"), output);
            Assert.True(kb.Contains("name=\"DscMasterPage\" fullyQualifiedName=\"DscMasterPage\" description=\"Master page of the wizard\""), output);
            // The theme's master page, which the preview read into a temporary object, is not written.
            Assert.DoesNotContain("name=\"K2BWWMasterPageFlat\"", kb);
            // The designer's settings take it as their master page, and the theme as their style.
            Assert.Matches("name=\"WebPanelDesignerSettings\"[^>]*>\\s*<Properties>\\s*<Property>\\s*<Name>MasterPage</Name>", kb);
        }

        // Cancelled at its end, the wizard applies none of the choices made on its way.
        [Fact]
        public void ChangeInteraction_Cancelled_WritesNoneOfTheChoices()
        {
            string output = StartDomain.Run(typeof(CancelAtTheEnd), "", out string kb, "command", "ChangeInteraction");
            Assert.True(output.Contains("Finished Cancel, done") && output.Contains("Ran ChangeInteraction"), output);
            Assert.DoesNotContain("DscMasterPage", kb);
            Assert.DoesNotMatch("name=\"WebPanelDesignerSettings\"[^>]*>\\s*<Properties>\\s*<Property>\\s*<Name>MasterPage</Name>", kb);
        }

        // A theme's package that is a plain export (not zipped) is read as is, and let go: the wizard's apply opens it
        // again while it imports the theme.
        [Fact]
        public void ExportFile_NotZipped_IsReadAsIs_AndLetGo()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"DscWizard_{Guid.NewGuid():N}.xpz");
            System.IO.File.WriteAllText(file, "<ExportFile />");
            Assert.Equal(file, LanviRa.Utils.ExportHelper.GetExportFile(file));
            using (new System.IO.FileStream(file, System.IO.FileMode.Open)) { }
            System.IO.File.Delete(file);
        }

        // A theme whose layout set names no non-grid sample, with a headers group: the Headers and footers page is shown
        // with no object in the preview's content placeholder, and the wizard goes on to its end.
        public static class NoNonGridSample
        {
            public static void Answer(Form dialog)
            {
                foreach (var theme in LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Instance.Themes)
                {
                    theme.ItemsGroups.Add(new LanviRa.Utils.DesignSystemCfg.ItemsGroup { Category = LanviRa.Utils.DesignSystemCfg.ItemCategory.Headers, Title = "Headers" });
                    theme.ActualWebLayoutSets.ForEach(set => set.NonGridSampleObjectName = null);
                }
                StepThroughAnd(dialog, "finish");
            }
        }

        [Fact]
        public void ChangeInteraction_LayoutSetWithNoNonGridSample_ShowsHeadersAndFooters()
        {
            string output = StartDomain.Run(typeof(NoNonGridSample), "", out string kb, "command", "ChangeInteraction");
            Assert.True(output.Contains("Page Headers and footers\nPage Options") && output.Contains("Finished OK, done"), output);
        }
    }

    // The sizes pages' script: the items-changed event, given a font item, fills each of the font's hidden fields from
    // the font's own property of that name (the text transform field from the text transform, not the weight).
    public class DscWizardSpacingScriptTests
    {
        public static class ReadSpacingScript
        {
            public static void Answer(Form dialog)
            {
                Container wizard = ContainerOf(dialog);
                Js(wizard.Pages[0], "ClickTheme", 1);
                var page = wizard.Pages.First(p => p.GetType().BaseType.Name == "SpacingPage");
                foreach (Match field in Regex.Matches(page.Html, @"\+ (\w+)_SUFFIX\)\.value = element\.font\.(\w+)\.value"))
                    Console.WriteLine("Font field " + field.Groups[1].Value + " <- " + field.Groups[2].Value);
                dialog.DialogResult = DialogResult.Cancel;
            }
        }

        [Fact]
        public void FontItemChanged_FillsEachFieldFromItsOwnProperty()
        {
            string output = StartDomain.Run(typeof(ReadSpacingScript), "", out _, "command", "ChangeInteraction");
            Assert.True(output.Contains("Font field WEIGHT <- weight") && output.Contains("Font field TT <- textTransform"), output);
        }
    }
}
