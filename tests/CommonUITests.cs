// Part 004 (the common UI package): its commands, run by name as the start runs them, through the package the start
// creates.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Xunit;
using static Tests.WizardPages;

namespace Tests
{
    public class CommonUITests
    {
        // "command StartLanviRa" at the start runs in the package's command target and turns the tool on in the open model;
        // StopLanviRa, dispatched afterwards, turns it off.
        [Fact]
        public void StartAndStop_SetTheToolStatusOfTheModel()
        {
            string output = StartDomain.Run(null, "", typeof(StopAfterStart), out _, "command", "StartLanviRa");
            Assert.Contains("Created and initialized package LanviRaCommonUI", output);
            Assert.Contains("Ran StartLanviRa", output);
            Assert.Contains("started Active, stopped Inactive", output);
        }

        // The licence manager is the licence library's own program; the licence stand-in has none, so the command is refused.
        // A reapply whose build program (msbuild) is missing fails as a command, and the start goes on.
        [Fact]
        public void LicenceManagerAndReapply_WithoutTheirProgram_AreNotRun()
        {
            Assert.Contains("LanviRaLicenceManager was not run", StartDomain.Run(null, "", out _, "command", "LanviRaLicenceManager"));
            Assert.Contains("ReapplyLanviRa was not run", StartDomain.Run(null, "", out _, "command", "ReapplyLanviRa"));
        }

        // The theme commands: the find dialog (the sample's theme, its one version against itself) hands the themes and the
        // file typed in to its thread, which writes the comparison; the apply dialog hands the theme and that file to its
        // thread, which applies it to the theme.
        [Fact]
        public void ThemeChanges_FindWritesTheComparisonAndApplyReadsIt()
        {
            File.Delete(ThemeAnswers.ChangesFile);
            string found = StartDomain.Run(typeof(ThemeAnswers), "", typeof(ThemeWork), out _, "command", "AnalyzeThemeChanges");
            Assert.Contains("Ran AnalyzeThemeChanges", found);
            Assert.Contains("theme=\"SampleTheme\" version=\"1\" oldTheme=\"SampleTheme\" oldVersion=\"1\"", File.ReadAllText(ThemeAnswers.ChangesFile));
            string applied = StartDomain.Run(typeof(ThemeAnswers), "", typeof(ThemeWork), out _, "command", "ApplyThemeChanges");
            Assert.Contains($"Apply changes from '{ThemeAnswers.ChangesFile}' to theme 'SampleTheme' version 1.", applied);
        }

        public static class ThemeAnswers
        {
            public static readonly string ChangesFile = Path.Combine(Path.GetTempPath(), "CommonUITests_ThemeChanges.xml");

            public static void Answer(Form dialog)
            {
                foreach (TextBox path in dialog.Controls.OfType<TextBox>())
                    path.Text = ChangesFile;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Confirm").PerformClick();
            }
        }

        /// <summary>Run in the start's domain after the start (which waits for the command's thread): the output's lines.</summary>
        public static class ThemeWork
        {
            public static string Run()
            {
                return string.Join("\n", ((Artech.Architecture.Common.Services.OutputService)Artech.Architecture.Common.Services.CommonServices.Output).GetLines(LanviRa.Utils.SELDAZOOutput.DefaultWindow));
            }
        }

        // Saving through the start's save (the document manager) an object the entity services pattern generated, after its
        // events were changed by hand, asks first: No cancels the save, Yes saves. ForceLanviRa then applies the instance again.
        [Fact]
        public void SaveOfAGeneratedObjectChangedByHand_AsksFirst()
        {
            string output = StartDomain.Run(typeof(NoThenYes), "", typeof(HandChangedSave), out _).Replace("\r\n", "\n");
            Assert.Contains("Answered No\nSave of WWCustomer cancelled\nAnswered Yes\nSaved WWCustomer\n", output);
            Assert.Contains("forced: True, Pattern instance will be updated. Previous instance will be removed<br />Instance code: Customer_GarroTix", output);
        }

        public static class NoThenYes
        {
            static int asked;

            public static void Answer(Form dialog)
            {
                string answer = asked++ == 0 ? "No" : "Yes";
                Console.WriteLine("Answered " + answer);
                dialog.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == answer).PerformClick();
            }
        }

        /// <summary>Run in the start's domain after the start: the sample's transaction's instance built, its work with's events changed and saved twice.</summary>
        public static class HandChangedSave
        {
            public static string Run()
            {
                // As the entity services build test prepares it: the sample opened as the IDE opens it, the instance as the editor sets it.
                PatternInstance instance = GarroTixTests.Prepared(out _);
                PatternEngine.Build(instance);
                ((Artech.Genexus.Common.Objects.WebPanel)instance.Model.Objects.GetByName("WWCustomer").First()).Events.Source += "\n// changed by hand";
                Host.Program.RunCommand(instance.Model.KB, "save", new[] { "WWCustomer" });
                Host.Program.RunCommand(instance.Model.KB, "save", new[] { "WWCustomer" });
                bool forced = AbstractPackageUI.Exec(new CommandKey(new Guid("EAC2F8AA-8590-11E2-9EA1-176D6188709B"), "ForceLanviRa"), new CommandData(), null);
                return $"forced: {forced}, " + ((Artech.Architecture.Common.Services.OutputService)Artech.Architecture.Common.Services.CommonServices.Output).GetLines(Artech.Architecture.Common.Services.OutputService.DefaultOutputId).Last(l => l.Contains("Instance code"));
            }
        }

        // InitializeEventTypes builds and runs the event type initialization procedure that GenerateEventTypeInitializationProcedure
        // wrote.
        [Fact]
        public void InitializeEventTypes_BuildsAndRunsTheProcedure()
        {
            Assert.Contains("builds: Build LanviRa.InitializeEventTypes", StartDomain.Run(null, "", typeof(EventTypes), out _, "command", "GenerateEventTypeInitializationProcedure"));
        }

        public static class EventTypes
        {
            public static string Run()
            {
                AbstractPackageUI.Exec(new CommandKey(new Guid("EAC2F8AA-8590-11E2-9EA1-176D6188709B"), "InitializeEventTypes"), new CommandData(), null);
                KBModel model = UIServices.KB.CurrentModel;
                return "builds: " + string.Join(", ", ((Artech.Genexus.Common.Services.BuildService)Artech.Genexus.Common.Services.GenexusUIServices.Build).Requests.Select(r => r.Replace(model.Objects.GetByName("InitializeEventTypes").First().Key.ToString(), "LanviRa.InitializeEventTypes")));
            }
        }

        // The package's preferences node holds the general settings node, which saves the settings changed in it.
        [Fact]
        public void PreferencesGeneralSettingsNode_SavesTheSettings()
        {
            Assert.Contains("LanviRa - Preview > General: saved SELDAZOOrion", StartDomain.Run(null, "", typeof(PreferencesSave), out _));
        }

        public static class PreferencesSave
        {
            public static string Run()
            {
                KBModel model = UIServices.KB.CurrentModel;
                LanviRa.Utils.Context.ForceChangeCurrentModel(model);
                var root = (Artech.Architecture.UI.Framework.ModelExplorer.Nodes.VirtualNode)((AbstractPackageUI)Artech.Architecture.Common.Packages.AbstractPackage.Packages.First(p => p.Name == "LanviRaCommonUI")).GetPreferencesNodes().Single();
                var general = (Artech.Architecture.UI.Framework.ModelExplorer.Nodes.VirtualNode)root.Nodes.First();
                ((Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings)general.Data).DesignSystemFamily = LanviRa.Utils.PropertiesDefinition.DesignSystemFamily.SELDAZOOrion;
                general.DataToSave.Save();
                // Read back from the model, as the settings are read afresh.
                Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.ResetCache(model);
                return $"{root.Text} > {general.Text}: saved {Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(model).DesignSystemFamily}";
            }
        }

        // The instance generator wizard the package registers, run by the entity services editor's command on the work with
        // of the sample's transaction's instance: the option chosen (the only one its options file offers) sets the edit mode.
        [Fact]
        public void InstanceGeneratorWizard_AppliesTheChosenOption()
        {
            Assert.Contains("edit mode: Standard, then PopUp", StartDomain.Run(typeof(FirstOption), "", typeof(WorkWithWizard), out _));
        }

        public static class FirstOption
        {
            public static void Answer(Form dialog)
            {
                var wizard = ContainerOf(dialog);
                Js(wizard.Pages[0], "ClickPredefinedOption", 1);
                Js(wizard, "NavigationButtonClick", "finish");
            }
        }

        public static class WorkWithWizard
        {
            public static string Run()
            {
                PatternInstance instance = GarroTixTests.Generated(out _);
                // The pages take their accent color from the theme the general settings name: the sample's.
                Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(instance.Model).SetPropertyValue(LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.Instance.Name, new KBObjectReference(instance.Model.Objects.GetByName("SampleTheme").First()));
                PatternInstanceElement workWith = instance.PatternPart.SelectSingleElement("//workWith");
                string before = workWith.Attributes.GetPropertyValueString("EditMode");
                new GarmeLin.GarroTix.Editor.CommandRunInstanceGeneratorWizard(workWith).Exec(new CommandData());
                return $"edit mode: {before}, then {workWith.Attributes.GetPropertyValueString("EditMode")}";
            }
        }

        /// <summary>Run in the start's domain after the start: the tool's status, then StopLanviRa through the command targets.</summary>
        public static class StopAfterStart
        {
            public static string Run()
            {
                KBModel model = UIServices.KB.CurrentModel;
                LanviRaStatus started = LanviRaInstallationStatusProperty.Instance.GetValue(model);
                AbstractPackageUI.Exec(new CommandKey(new Guid("EAC2F8AA-8590-11E2-9EA1-176D6188709B"), "StopLanviRa"), new CommandData(), null);
                return $"started {started}, stopped {LanviRaInstallationStatusProperty.Instance.GetValue(model)}";
            }
        }

        // The find dialog's Select button opens the file picker (cancelled here) and does not close the dialog: the path typed
        // in afterwards is confirmed and the comparison written.
        [Fact]
        public void ThemeChanges_FindAfterTheFilePicker_StillConfirms()
        {
            File.Delete(ThemeAnswers.ChangesFile);
            StartDomain.Run(typeof(SelectThenConfirm), "", out _, "command", "AnalyzeThemeChanges");
            Assert.True(File.Exists(ThemeAnswers.ChangesFile));
        }

        public static class SelectThenConfirm
        {
            public static void Answer(Form dialog)
            {
                if (dialog.Name != "FindDialog")
                {
                    dialog.DialogResult = DialogResult.Cancel;
                    return;
                }
                bool closed = false;
                dialog.FormClosed += (s, e) => closed = true;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Select").PerformClick();
                if (!closed)
                    ThemeAnswers.Answer(dialog);
            }
        }

        // The entity services editor the package registers for the pattern, closed as the IDE closes an editor, is disposed.
        [Fact]
        public void EntityServicesEditor_WhenClosed_IsDisposed()
        {
            Assert.Contains("disposed: True", StartDomain.Run(null, "", typeof(EditorClosed), out _));
        }

        public static class EditorClosed
        {
            public static string Run()
            {
                var editor = (Control)PatternEngine.GetPatternDefinition("GarroTix").Implementation.GetInstanceEditorHelper().CreateEditors().First();
                editor.Dispose();
                return $"disposed: {editor.IsDisposed}";
            }
        }
    }

    // The design system's layouts kept in the designers' settings (018's PropertyHelpers, as its wizard's state and
    // changes store them).
    public class DesignSystemLayoutSettingsTests
    {
        // A web panel of the web panel designer's layout kind, stored as the design system's layout, is the one read back.
        [Fact]
        public void MasterPageLayout_StoredInTheDesignerSettings_IsReadBack()
        {
            Assert.Contains("stored True, read back MasterLayout", StartDomain.Run(null, "", typeof(MasterPageLayoutStored), out _));
        }

        public static class MasterPageLayoutStored
        {
            public static string Run()
            {
                KBModel model = UIServices.KB.CurrentModel;
                var layout = (Artech.Genexus.Common.Objects.WebPanel)KBObject.Create(model, Artech.Architecture.Common.Descriptors.KBObjectDescriptor.Get<Artech.Genexus.Common.Objects.WebPanel>().Id);
                layout.Name = "MasterLayout";
                layout.SetPropertyValue("LanviRa_LayoutType", LanviRa.Utils.Constants.LayoutType_Enum.WebPanelDesigner);
                layout.Save();
                bool stored = LanviRa.KBUtilities.DesignSystemConfiguration.PropertyHelpers.SetLayoutPropertyValue(layout);
                return $"stored {stored}, read back {LanviRa.KBUtilities.DesignSystemConfiguration.PropertyHelpers.GetLayoutPropertyValue(layout)?.Name}";
            }
        }
    }
}
