// Part 004's mobile design system wizard, opened by the command MobileDSC as the start runs it (StartDomain), driven
// through its pages as its page scripts call their methods, and finished: its changes are applied to the knowledge base.
using System;
using System.IO;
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
    public class MobileDscWizardTests
    {
        // The first preset, its primary color changed, its menu, and a main program named MobileMain; finish.
        public static class MainProgramMobileMain
        {
            // The stand-in browser runs no script: as a browser does, the content frame loads the page the wizard's script
            // points it at (the wizard then activates the page); its html is printed.
            static void PageLoads(Container wizard)
            {
                var content = (ChromiumFrame)wizard.Browser.GetFrame(Container.ContentFrameName);
                string url = ((ChromiumFrame)content.Parent).ExecutedScripts.Select(s => Regex.Match(s, "src = '([^']*)'").Groups[1].Value).Last(u => u != "");
                Console.WriteLine($"Page {wizard.CurrentPage}: {File.ReadAllText(new Uri(url).LocalPath)}");
                content.LoadUrl(url);
            }

            public static void Answer(Form dialog) => Drive(dialog, false);

            public static void Drive(Form dialog, bool backToColors)
            {
                var wizard = (Container)dialog.Tag;
                PageLoads(wizard);
                Js(wizard.Pages[0], "SelectPreset", "Default");
                Js(wizard, "NavigationButtonClick", "next");
                PageLoads(wizard);
                Js(wizard.Pages[1], "ColorItemChanged", "Primary", "#CC3300");
                Js(wizard, "NavigationButtonClick", "next");
                PageLoads(wizard);
                if (backToColors)
                {
                    Js(wizard, "NavigationButtonClick", "back");
                    PageLoads(wizard);
                    Js(wizard, "NavigationButtonClick", "next");
                    PageLoads(wizard);
                }
                Js(wizard.Pages[2], "SelectMenu", "MobileMenu");
                Js(wizard, "NavigationButtonClick", "next");
                PageLoads(wizard);
                Js(wizard.Pages[3], "mainProgramNameChanged", "MobileMain");
                Js(wizard.Pages[3], "mainProgramDescriptionChanged", "Mobile main");
                Js(wizard, "NavigationButtonClick", "finish");
            }
        }

        [Fact]
        public void MobileDSC_Finished_AppliesTheOptionsToTheKnowledgeBase()
        {
            string output = StartDomain.Run(typeof(MainProgramMobileMain), "", out string kb, "command", "MobileDSC");

            Assert.True(output.Contains("Page 4: ") && output.Contains("opts.mainProgramNameChanged(this.value)") && output.Contains("Ran MobileDSC"), output);
            // The options are saved in the SD panel designer's settings; the theme's export is imported, the main program made
            // from its menu, and the platform given the theme and the slide navigation.
            Assert.True(kb.Contains("MainObjectName=\"MobileMain\"") && kb.Contains("&lt;Value&gt;#CC3300&lt;/Value&gt;"), output + kb);
            Assert.Contains("name=\"MobileMain\" fullyQualifiedName=\"MobileMain\" description=\"Mobile main\"", kb);
            Assert.Contains("NavigationStyle=\"Slide\" Theme=\"MobileAndroid\"", kb);
        }

        // As MainProgramMobileMain, going back to the colors page from the menu page before going on.
        public static class BackToColors
        {
            public static void Answer(Form dialog) => MainProgramMobileMain.Drive(dialog, true);
        }

        // The colors edited by hand stay when their page is shown again.
        [Fact]
        public void MobileDSC_ColorsPageShownAgain_KeepsTheEditedColors()
        {
            string output = StartDomain.Run(typeof(BackToColors), "", out string kb, "command", "MobileDSC");

            Assert.True(kb.Contains("&lt;Value&gt;#CC3300&lt;/Value&gt;"), output);
        }
    }
}
