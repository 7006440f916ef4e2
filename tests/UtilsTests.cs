using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Xunit;
using HStrings = LanviRa.Utils.Helpers.Strings;
using UStrings = LanviRa.Utils.Strings;

namespace Tests
{
    public class UtilsTests
    {
        static readonly string NL = Environment.NewLine;

        // A knowledge base in a folder of its own, with its root module.
        static (KBModel model, Module root) NewModel()
        {
            string dir = Path.Combine(Path.GetTempPath(), "UtilsTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            KBModel model = new Artech.Architecture.Common.Objects.KnowledgeBase("UtilsKB", dir).DesignModel;
            var root = new Module(model) { Name = Module.RootName };
            root.Save();
            return (model, root);
        }

        static HtmlColorMap.ColorState State(string variant, string baseColor, string html = "#000000") =>
            new HtmlColorMap.ColorState { ColorVariant = variant, BaseColor = baseColor, DefaultHtmlColor = html, StoredHtmlColor = html, SelectedHtmlColor = html };

        // ---- text helpers ----

        [Theory]
        [InlineData(" ", 3, "   ")]
        [InlineData("-", 0, "")]
        public void Repeat_BuildsIndentation(string text, int n, string expected) =>
            Assert.Equal(expected, text.Repeat(n));

        [Theory]
        [InlineData("Say \"hi\"", "\"Say \" + '\"' + \"hi\" + '\"' + \"\"")]
        [InlineData(null, "\"\"")]
        public void DelimitText_QuotesTextForGeneratedCode(string text, string expected) =>
            Assert.Equal(expected, text.DelimitText());

        [Fact]
        public void ReplaceKeyword_FillsANameStructure_IgnoringCase()
        {
            Assert.Equal("WWCustomerComponent", UStrings.ReplaceKeyword("WW<objectname>Component", "<ObjectName>", "Customer"));
            Assert.Null(UStrings.ReplaceKeyword(null, "<ObjectName>", "Customer"));
        }

        [Theory]
        [InlineData("Table", "K2BT_NGA", "K2BT_NGA Table")]
        [InlineData(" ", "K2BT_NGA", "K2BT_NGA")]
        [InlineData("Table", "", "Table")]
        public void Prepend_SkipsBlankSides(string current, string value, string expected) =>
            Assert.Equal(expected, HStrings.Prepend(current, value));

        [Fact]
        public void RemoveComments_KeepsSlashesInsideStrings()
        {
            string source = "&Url = \"http://host\" // the site" + NL + "/* block" + NL + "comment */Do 'Load'";
            Assert.Equal("&Url = \"http://host\" " + NL + "Do 'Load'" + NL, HStrings.RemoveComments(source));
        }

        // ---- word lists and css classes ----

        [Fact]
        public void AddUniqueWord_AddsAClassOnlyOnce()
        {
            Assert.Equal("Button K2BT_TextAction", UniqueWordList.AddUniqueWord("Button  K2BT_TextAction", "K2BT_TextAction"));
            Assert.Equal("Button K2BT_TextAction", UniqueWordList.AddUniqueWord("Button", "K2BT_TextAction"));
        }

        [Fact]
        public void CssClasses_GiveThePropertyValueAndTheEventCodeAssignment()
        {
            var classes = new CssClasses("ColumnA");
            classes.AddClass("ColumnB");
            classes.AddClass("ColumnA");
            classes.AddClass(" ");

            Assert.Equal("ColumnA ColumnB", classes.GetValueForWebFormProperty());
            Assert.Equal("StyleClass:ColumnA + !\" \" + StyleClass:ColumnB", classes.GetValueForEventCodeAssignment());

            var none = new CssClasses();
            Assert.Null(none.GetValueForWebFormProperty());
            Assert.Equal("", none.GetValueForEventCodeAssignment());
        }

        // ---- enums ----

        static class LayoutValue
        {
            public const string Left = "Left";
            public const string Top = "Top";
            public const int Count = 2;
            public static readonly string NotAConst = "NotAConst";
        }

        [Fact]
        public void InStringClass_ListsOnlyConstStrings() =>
            Assert.Equal(new[] { "Left", "Top" }, EnumUtils.InStringClass(typeof(LayoutValue)).OrderBy(s => s));

        // ---- colours ----

        [Theory]
        [InlineData("#f0a", 255, 255, 0, 170)]
        [InlineData("ff00aa80", 128, 255, 0, 170)]
        [InlineData("Red", 255, 255, 0, 0)]
        [InlineData("", 0, 255, 255, 255)]
        public void ColorFromRGBA_ReadsShorthandAlphaAndNames(string text, int a, int r, int g, int b)
        {
            Color c = HtmlColorMap.ColorFromRGBA(text);
            Assert.Equal((a, r, g, b), (c.A, c.R, c.G, c.B));
        }

        [Theory]
        [InlineData("light", "green", 1)]
        [InlineData("light", "", 0)]
        [InlineData("dark", "red", 2)]
        [InlineData("contrast", "violet", 0)]
        public void GetColorState_FallsBackToTheVariantThenTheFirstState(string variant, string baseColor, int expected)
        {
            var map = new HtmlColorMap("Primary");
            map.ColorStates.AddRange(new[] { State("light", "violet"), State("light", "green"), State("dark", "violet") });
            Assert.Same(map.ColorStates[expected], map.GetColorState(variant, baseColor));
        }

        [Theory]
        [InlineData("#ff0000", true)]
        [InlineData("#000000", false)]
        public void FixReadValues_SavesAStoredColourOnlyWhenItIsNotTheDefault(string stored, bool needsSaving)
        {
            var read = new HtmlColorMap("Primary", "#000000", stored, null).FixReadValues();
            Assert.Equal(stored, read.ColorStates[0].SelectedHtmlColor);
            Assert.Equal(needsSaving, read.NeedsToBeSaved);
        }

        [Theory]
        [InlineData(200, 40, 90)]
        [InlineData(128, 128, 128)]
        public void HSLColor_RoundTripsAnRgbColour(int r, int g, int b)
        {
            HSLColor hsl = Color.FromArgb(r, g, b);
            Color back = hsl;
            Assert.Equal((r, g, b), (back.R, back.G, back.B));
        }

        // ---- identifiers and variable definitions ----

        [Fact]
        public void IdentifierSolve_FindsTheAttributeInTheModule()
        {
            var (model, root) = NewModel();
            var att = new Artech.Genexus.Common.Objects.Attribute(model) { Name = "CustomerName", Module = root };
            att.Save();

            var found = new Identifier.Attribute("customername", TokenPosition.Empty);
            var missing = new Identifier.Attribute("CustomerAge", TokenPosition.Empty);
            Assert.True(found.Solve(root, null));
            Assert.Same(att, found.KBObject);
            Assert.False(missing.Solve(root, null));
            // A variable is looked up by its name without the '&'.
            Assert.True(new Identifier.Variable("&CustomerName", TokenPosition.Empty).Solve(root, null));
        }

        [Theory]
        [InlineData(false, "Item", "Customer.Item, Sales")]
        [InlineData(true, "Item", "Customer.Item")]
        [InlineData(false, null, "Customer, Sales")]
        [InlineData(true, "", "Customer")]
        public void GetSerializedSDTName_AddsTheLevelAndANonRootModule(bool inRoot, string level, string expected)
        {
            var (model, root) = NewModel();
            var sales = new Module(model) { Name = "Sales", Parent = root };
            var sdt = new SDT(model) { Name = "Customer", Module = inRoot ? root : sales };
            Assert.Equal(expected, KMWVariableDefinitionHelper.GetSerializedSDTName(sdt, level));
        }

        // ---- web form (HTML) building ----

        [Fact]
        public void NewWebForm_WritesTheResponsiveSkeleton() =>
            Assert.Equal(
                "<GxMultiForm rootId=\"1\" version=\"layout:10.3.8\"><Form id=\"1\" type=\"layout\"><detail><layout>" +
                "<table controlName=\"MainTable\" tableType=\"Responsive\"></table></layout></detail></Form></GxMultiForm>",
                new WebForm().GetHTML());

        [Fact]
        public void WebForm_ParsedLayout_FindsControlsAndKeepsCustomProperties()
        {
            var xml = new XmlDocument();
            xml.LoadXml(
                "<GxMultiForm rootId=\"1\"><Form id=\"1\" type=\"layout\"><detail><layout>" +
                "<table tableType=\"Responsive\" controlName=\"MainTable\"><row><cell>" +
                "<data attribute=\"&amp;Name\" controlName=\"vNAME\" PATTERN_ELEMENT_CUSTOM_PROPERTIES=\"&lt;Properties&gt;&lt;Property&gt;&lt;Name&gt;Caption&lt;/Name&gt;&lt;Value&gt;a&amp;amp;lt;b&lt;/Value&gt;&lt;/Property&gt;&lt;/Properties&gt;\" />" +
                "</cell></row></table></layout></detail></Form></GxMultiForm>");
            var form = new WebForm(xml.DocumentElement);

            Assert.True(form.IsResponsiveForm);
            var variable = Assert.IsType<WebForm.Variable>(form.FindByControlName("vname"));
            Assert.Equal("a<b", variable.GetCustomProperty<string>("Caption"));
            Assert.IsType<WebForm.ResponsiveTable>(form.FindByControlName("MainTable"));
            Assert.Null(form.FindByControlName("vMissing"));

            // Written back out, the custom properties travel in one encoded attribute that reads back the same.
            var sb = new StringBuilder();
            variable.GetHTML(ref sb);
            var again = new XmlDocument();
            again.LoadXml(sb.ToString());
            Assert.Equal("a<b", new HTMLTag(again.DocumentElement, null).GetCustomProperty<string>("Caption"));
        }

        // ---- file cache ----

        [Fact]
        public void CacheToFile_ReturnsTheValueOnlyWhileNotOlderThanTheObject()
        {
            var (model, root) = NewModel();
            var proc = new Procedure(model) { Name = "Sum", Module = root, Timestamp = DateTime.UtcNow.AddMinutes(-1) };
            var cache = new CacheToFile("txt");

            Assert.False(cache.GetValue(proc, out _));
            cache.SetValue(proc, "cached text");
            Assert.True(cache.GetValue(proc, out string value));
            Assert.Equal("cached text", value);

            proc.Timestamp = DateTime.UtcNow.AddMinutes(1);
            Assert.False(cache.IsUpdated(proc));
        }

        [Theory]
        [InlineData(true, "Carmine\\logo.png", "Carmine_logo.png")]
        [InlineData(false, "logo.png", "logo.png")]
        public void StyleImageNameFromFileName_JoinsStyleFolderAndImage(bool inCache, string relative, string expected)
        {
            var (model, _) = NewModel();
            string cacheDir = Path.Combine(model.KB.Location, "LanviRa-" + model.KB.DesignModel.Id.ToString("D3"));
            Assert.Equal(expected, CacheToFile.StyleImageNameFromFileName(model, inCache ? cacheDir + "\\" + relative : relative));
        }

        // ---- colour maps and recoloured images ----

        [Theory]
        [InlineData(0x8F, "#8F8F8F")]
        [InlineData(0x88, "#888")]
        public void ToHtml_ShortensAGreyOnlyWhenBothNibblesMatch(int grey, string expected) =>
            Assert.Equal(expected, LanviRa.Utils.ColorHandling.Helpers.ToHtml(new Artech.Genexus.Common.Objects.Themes.CustomTypes.ColorType2(Color.FromArgb(grey, grey, grey))));

        [Fact]
        public void UpdateData_AddsTheStatesAMapLacks()
        {
            var scheme = new SchemeColor { Name = "Primary" };
            scheme.ColorVersions.Add(new SchemeColor.ColorVersion { ColorVariant = "light", BaseColor = "violet", HtmlColor = "#111111" });
            scheme.ColorVersions.Add(new SchemeColor.ColorVersion { ColorVariant = "light", BaseColor = "green", HtmlColor = "#222222" });
            var map = new HtmlColorMap("Primary");
            map.UpdateData(scheme, false);
            Assert.Equal(new[] { "#111111", "#222222" }, map.ColorStates.Select(s => s.SelectedHtmlColor));
        }

        [Fact]
        public void ChangeImageItemColor_KeepsTheDensityOfThePicture()
        {
            var (model, _) = NewModel();
            byte[] png;
            using (var bm = new Bitmap(2, 2))
            using (var ms = new MemoryStream())
            {
                bm.SetPixel(0, 0, Color.Red);
                bm.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                png = ms.ToArray();
            }
            var item = new Artech.Genexus.Common.ImageItem(model) { Image = new Artech.Genexus.Common.Objects.SingleImage(model, png), Density = "xhdpi" };
            Assert.Equal("xhdpi", LanviRa.Utils.ImageUtils.ChangeImageItemColor(item, Color.Red, Color.Blue, null, null, "Logo", model).Density);
            Assert.Equal("xhdpi", LanviRa.Utils.ImageHandling.ImageUtils.ChangeImageItemColor(item, Color.Red, Color.Blue, null, null, "Logo", model).Density);
        }

        // ---- output ----

        [Fact]
        public void Output_ErrorInANestedSectionFailsItsParent()
        {
            const string window = "UtilsTests.Output";
            SELDAZOOutput.StartSection("Outer", window);
            SELDAZOOutput.StartNestedSection("Inner");
            SELDAZOOutput.Warning("careful");
            SELDAZOOutput.Error("broken");
            Assert.False(SELDAZOOutput.EndSection());
            Assert.False(SELDAZOOutput.EndSection());

            var lines = ((OutputService)CommonServices.Output).GetLines(window);
            Assert.Contains("warning: careful", lines);
            Assert.Contains("error: broken", lines);
            Assert.Contains("========== Outer failed ==========", lines);
        }

        // ---- variables, expressions, files, sources, import, output capture and context ----

        [Fact]
        public void VariablesCopy_GivesTheTargetItsOwnVariable()
        {
            var (model, _) = NewModel();
            var source = new WebPanel(model) { Name = "Source" };
            var target = new WebPanel(model) { Name = "Target" };
            var original = new Artech.Genexus.Common.Variable("Total", source.Variables) { Length = 8 };
            source.Variables.Add(original);

            LanviRa.Utils.Variables.Copy(source.Variables, target.Variables);
            var copy = target.Variables.Variables.Single(v => v.Name == "Total");
            copy.Length = 12;

            Assert.Same(target.Variables, copy.Part);
            Assert.Equal(8, original.Length);
        }

        [Fact]
        public void ExpressionNode_WritesBalancedMethodCallsAndReferencesItsAttributes()
        {
            var (model, root) = NewModel();
            var att = new Artech.Genexus.Common.Objects.Attribute(model) { Name = "CustomerName", Module = root };
            att.Save();
            var call = new ExpressionNode("Trim", ExpressionNode.TokenType.methodName);
            Assert.Equal(".Trim()", call.ToString());

            var sum = new ExpressionNode("+", ExpressionNode.TokenType.arithmeticOperator);
            sum.AddChild(new ExpressionNode(att));
            sum.AddChild(new ExpressionNode("1", ExpressionNode.TokenType.constant));
            Assert.Equal(new[] { att.Key }, sum.GetReferences(att).Select(r => r.To));
        }

        [Fact]
        public void UrlToFile_ReadsBackThePlusSignsOfFileToUrl()
        {
            const string file = @"C:\Work\C++ notes\a+b.txt";
            Assert.Equal(file, FileUtils.UrlToFile(FileUtils.FileToUrl(file)));
        }

        [Fact]
        public void AssignStringConstant_KeepsASingleLineAndItsQuotes()
        {
            const string expected = "&Msg = \"Say \" + '\"' + \"hi\" + '\"' + \"\"\n";
            var part = new LanviRa.Utils.ObjectParts.Source();
            part.AssignStringConstant(new VariableDefinition("Msg"), "Say \"hi\"");
            var source = new LanviRa.Utils.Source();
            source.AssignStringConstant(new VariableDefinition("Msg"), "Say \"hi\"");

            Assert.Equal(expected, part.Content);
            Assert.Equal(expected, source.Content);
        }

        [Fact]
        public void ImportXPZ_ACorruptPackageFailsTheImportAndItsSection()
        {
            var (model, _) = NewModel();
            string dir = Path.Combine(Path.GetTempPath(), "UtilsTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "broken.xml"), "<ExportFile><Objects>");

            SELDAZOOutput.StartSection("Import", "UtilsTests.Import");
            bool imported = ImportExport.ImportXPZ("broken.xml", dir, model, ImportExport.DoNotUpdateToolsImportOptions, "Package");
            bool sectionSucceeded = SELDAZOOutput.EndSection();

            Assert.False(imported);
            Assert.False(sectionSucceeded);
        }

        [Fact]
        public void Output_Capture_CollectsTheMessagesOfAWindow()
        {
            const string window = "UtilsTests.Capture";
            SELDAZOOutput.StartCapture(window);
            SELDAZOOutput.Warning("captured", window);
            var captured = SELDAZOOutput.EndCapture();
            SELDAZOOutput.Warning("not captured", window);

            Assert.Equal(new[] { "captured" }, captured.Select(m => m.Text));
            Assert.Empty(SELDAZOOutput.EndCapture());
        }

        [Fact]
        public void Context_IsNotRunningInGeneXusInTheTestHost()
        {
            Assert.False(LanviRa.Utils.Context.IsRunningInGeneXus);
            Assert.False(LanviRa.Utils.Context.IsRunningWithUI);
        }

        // ---- background jobs ----

        class Job : LanviRa.Utils.Threading
        {
            public Func<bool> Work;
            public override bool Task(params object[] parameters) => Work();
        }

        static void WaitForJobs()
        {
            for (int i = 0; i < 1000 && LanviRa.Utils.Threading.IsWorking; i++)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        [Fact]
        public void Threading_AJobThatThrowsEndsItsSectionsAndCompletesFailedWithItsError()
        {
            const string window = "UtilsTests.Job";
            bool? returned = true;
            var job = new Job { Work = () => { SELDAZOOutput.StartSection("Job", window); throw new InvalidOperationException("job broke"); } };
            job.WorkComplete += (sender, parameters) => returned = sender.ReturnValue;

            SELDAZOOutput.StartSection("Jobs", window);
            job.Enqueue();
            WaitForJobs();
            bool succeeded = SELDAZOOutput.EndSection();

            Assert.False(returned);
            Assert.False(succeeded);
            var lines = ((OutputService)CommonServices.Output).GetLines(window);
            Assert.Contains("========== Job succeeded ==========", lines);
            Assert.Contains("error: job broke", lines);
            Assert.Equal("========== Jobs failed ==========", lines.Last());
        }

        [Fact]
        public void Threading_CancelAllCancelsTheQueuedJobsNotTheRunningOnes()
        {
            using (var release = new System.Threading.ManualResetEventSlim())
            {
                var running = Enumerable.Range(0, 4).Select(i => new Job { Work = () => release.Wait(10000) }).ToList();
                running.ForEach(j => j.Enqueue());
                // Every slot is taken, so this one waits in the queue.
                var queued = new Job { Work = () => true };
                queued.Enqueue();

                LanviRa.Utils.Threading.CancelAll();
                release.Set();
                WaitForJobs();

                Assert.True(queued.CancelRequested);
                Assert.All(running, j => Assert.False(j.CancelRequested));
                Assert.Null(queued.ReturnValue);
            }
        }
    }
}
