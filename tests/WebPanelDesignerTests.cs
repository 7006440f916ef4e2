using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    // The web panel designer (006) as the start runs it: the sample's web panel opens in the designer editor and a node added
    // from the command line is saved in its designer part; releasing the designer drops that part.
    public class WebPanelDesignerTests
    {
        internal static string RunStart(string kbFile, params string[] arguments)
        {
            var info = new ProcessStartInfo("mono", $"genexus.exe {kbFile} {string.Join(" ", arguments)}")
            {
                WorkingDirectory = StartDomain.HostDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, output);
                return output;
            }
        }

        internal static string CopyOfSample()
        {
            string kbFile = Path.Combine(Path.GetTempPath(), $"WebPanelDesignerTests_{Guid.NewGuid():N}.kb.xml");
            File.Copy(Path.Combine(StartDomain.HostDir, "sample.kb.xml"), kbFile);
            return kbFile;
        }

        // An object's entry in the knowledge base file, up to its end.
        internal static string ObjectText(string kbFile, string name) =>
            System.Text.RegularExpressions.Regex.Match(File.ReadAllText(kbFile), $"name=\"{name}\"(?:(?!</Object>).)*", System.Text.RegularExpressions.RegexOptions.Singleline).Value;

        [Fact]
        public void AddingANode_ToTheSampleWebPanel_IsSavedInItsDesignerPart()
        {
            string kbFile = CopyOfSample();

            // UpdateRelatedPanels reads every node's properties: the web form's activity log class defaults to its panel's.
            string output = RunStart(kbFile, "open", "CustomerList", "AddTreeNode:Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GroupNode", "UpdateRelatedPanels");

            // 006's web dynamic layout designer is a dynamic layout generator, so 002 declares the web layout object kind.
            Assert.Contains("object kind DynamicLayoutWeb (WebPanel)", output);
            // 003 loads both UI entry points of the web panel designers (007).
            Assert.DoesNotContain("Could not load Jalnora.SELDAZO.WebPanelBuilderGen.UI", output);
            Assert.Contains("Opened FormDesignerPart of CustomerList in Jalnora.SELDAZO.ObjectDesigner.UI.Editors.FormDesignerEditor", output);
            Assert.Contains("Ran UpdateRelatedPanels", output);
            Assert.Contains("Saved CustomerList", output);
            string saved = File.ReadAllText(kbFile);
            Assert.Contains("Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode", saved);
            Assert.Contains("Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GroupNode", saved);
        }

        [Fact]
        public void ReleasingTheDesigner_OfTheSampleWebPanel_LeavesItsDesignerPartOut()
        {
            string kbFile = CopyOfSample();

            Assert.Contains("Ran ReleaseFormDesignerObject", RunStart(kbFile, "open", "CustomerList", "ReleaseFormDesignerObject"));

            Assert.DoesNotContain("Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode", ObjectText(kbFile, "CustomerList"));
            Assert.Contains("FormDesignerPart of CustomerList is left out", RunStart(kbFile, "open", "CustomerList"));
        }
    }
}
