using System;
using System.Collections.Generic;
using System.IO;
using Artech.Architecture.BL.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Xunit;
using HelperPol = Jalnora.SELDAZO.ObjectDesigner.HelperPol;
using Messages = LanviRa.Resources.Messages;

namespace Tests
{
    // 002's package handles the KB events once a KB is opened as the start opens one; they are raised here as the start raises them.
    [Collection("Designer")]
    public class ObjectDesignerEventsTests : IDisposable
    {
        readonly KnowledgeBase m_kb;
        readonly List<string> m_output = new List<string>();
        readonly Action<string, string> m_listen;

        public ObjectDesignerEventsTests(DesignerFixture fixture)
        {
            string dir = Path.Combine(Path.GetTempPath(), "DesignerEvents_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            m_kb = new KnowledgeBase("DesignerEventsKB", dir);
            new Module(m_kb.DesignModel) { Name = Module.RootName }.Save();
            AbstractPackage.RaiseAfterOpenKB(m_kb);
            m_listen = (window, line) => m_output.Add(line);
            ((OutputService)CommonServices.Output).LineWritten += m_listen;
        }

        public void Dispose() => ((OutputService)CommonServices.Output).LineWritten -= m_listen;

        // A web panel with its designer part on the test generator, its required header filled in.
        FormDesignerPart NewDesignerPanel(string name)
        {
            FormDesignerPart part = WebPanelDesignerEntryPoint.NewPanelPart(m_kb.DesignModel);
            part.KBObject.Name = name;
            return Design(part);
        }

        static FormDesignerPart Design(FormDesignerPart part)
        {
            WebPanelDesignerEntryPoint.Designed(part);
            var header = (TestHeaderNode)part.RootElement.Children[0];
            header.Title = "Title";
            header.Sizes = new ResponsiveSizes();
            return part;
        }

        string Updating(FormDesignerPart part) => string.Format(Messages.ObjectDesignerUpdatingObject, part.KBObject.QualifiedName);

        [Fact]
        public void SavingDesignerPanel_RegeneratesItAndReportsIt()
        {
            FormDesignerPart part = NewDesignerPanel("Orders");
            part.KBObject.Save();
            Assert.Contains(Updating(part), m_output);
            Assert.Contains(part.KBObject, m_kb.DesignModel.Objects.GetByName("Orders"));
        }

        [Fact]
        public void AfterSave_QueuedObjectsAreDeletedOrGivenThePanelAsParent()
        {
            FormDesignerPart part = NewDesignerPanel("Customers");
            var stale = new Procedure(m_kb.DesignModel) { Name = "StaleProc" };
            stale.Save();
            var kept = new Procedure(m_kb.DesignModel) { Name = "KeptProc" };
            kept.Save();
            part.AddObjectToRemove(stale);
            part.AddObjectToUpdateAfterSave(kept);

            part.KBObject.Save();

            Assert.Empty(m_kb.DesignModel.Objects.GetByName("StaleProc"));
            Assert.Contains(m_output, l => l.Contains(string.Format(Messages.DesignerGeneratedObjectDeleting, stale.TypeName, "StaleProc")));
            Assert.Same(part.KBObject, kept.Parent);
            Assert.Empty(part.ObjectsToRemove);
        }

        // An import that brings a panel without designer data drops the designer of the panel in the KB;
        // once the import is over, a designer panel saved again is regenerated.
        [Fact]
        public void Import_ReleasesTheDesignerOfImportedPanels_UntilTheImportEnds()
        {
            FormDesignerPart part = NewDesignerPanel("Imported");
            part.KBObject.Save();
            string file = Path.Combine(m_kb.Location, "import.xml");
            File.WriteAllText(file, $"<ExportFile><Objects><Object type='{ObjClass.WebPanel}' guid='{part.KBObject.Guid}' name='Imported' fullyQualifiedName='Imported' /></Objects></ExportFile>");

            Assert.True(BLServices.KnowledgeManager.ImportFile(file, m_kb.DesignModel, new ImportOptions()));
            Assert.Null(part.GeneratorManager);
            Assert.True(part.ShouldIgnorePart());

            m_output.Clear();
            Design(part).KBObject.Save();
            Assert.NotNull(part.GeneratorManager);
            Assert.Contains(Updating(part), m_output);
        }

        // ---- the rules the save rests on ----

        [Fact]
        public void Save_RegeneratesOnlyAPanelWithAGeneratorAndAChange()
        {
            var plain = (WebPanel)KBObject.Create(m_kb.DesignModel, ObjClass.WebPanel);
            plain.Name = "NoDesigner";
            plain.Save();
            Assert.DoesNotContain(m_output, l => l.Contains("NoDesigner"));

            FormDesignerPart part = NewDesignerPanel("Changes");
            part.KBObject.Save();
            m_output.Clear();
            part.KBObject.Save();
            Assert.DoesNotContain(Updating(part), m_output);

            part.KBObject.Parts.Get<WebFormPart>().Dirty = true;
            part.KBObject.Save();
            Assert.Contains(Updating(part), m_output);
        }

        // The licence gate stays in force: where the process presents itself as the IDE (as the start does), the licence
        // stand-in refuses the web panel designer's generator (the test generator stands for it under its id).
        [Fact]
        public void LicenceGate_RefusesTheWebPanelDesignerInTheIDE()
        {
            AppDomain ide = AppDomain.CreateDomain("genexus.exe", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                ide.DoCallBack(CheckAuthorizationInIDE);
                Assert.Equal(true, ide.GetData("inIDE"));
                Assert.Equal(false, ide.GetData("web"));
                Assert.Equal((byte)222, ide.GetData("code"));
                Assert.Equal(-1, ide.GetData("days"));
            }
            finally { AppDomain.Unload(ide); }
        }

        // The designer's save of the sample's web panel, in a domain of the start's folder as GenerationTests runs 006: the
        // action's subroutine 'U_Action', called by an event of the user, is renamed with the action; the event calls it by its new name.
        [Fact]
        public void RenamingAnAction_RenamesItsSubroutineInTheUsersDoCalls()
        {
            var start = (RenameDomain)AppDomain.CreateDomain("Rename", null, new AppDomainSetup { ApplicationBase = StartDomain.HostDir })
                .CreateInstanceFromAndUnwrap(StartDomain.CopyOfTests(), typeof(RenameDomain).FullName);
            string events = start.RenameActionCalledByAUserEvent();
            Assert.Contains("Sub 'U_Approve'", events);
            Assert.Matches(@"Event 'Mine'\s+Do 'U_Approve'", events);
        }

        static void CheckAuthorizationInIDE()
        {
            AppDomain d = AppDomain.CurrentDomain;
            d.SetData("inIDE", LanviRa.Utils.Context.IsRunningInGeneXus);
            d.SetData("web", HelperPol.CheckAuthorization(LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID, null, out int days, out _, out byte code));
            d.SetData("code", code);
            d.SetData("days", days);
        }
    }

    /// <summary>GenerationTests' domain of the start's folder (its packages created by the start's code), with a rename.</summary>
    public class RenameDomain : GenerationDomain
    {
        // The sample opened as the start opens it; its web panel given an action and saved by the designer, then an event of
        // the user that calls the action's subroutine; the action renamed and the panel saved again. Returns its events.
        public string RenameActionCalledByAUserEvent()
        {
            OpenSample();
            var panel = (WebPanel)Get("CustomerList");
            FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
            BaseDesignerNode action = Add(part.RootElement, typeof(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionNode));
            Save(part);
            panel.Events.Source += "\r\nEvent 'Mine'\r\n\tDo 'U_Action'\r\nEndEvent\r\n";
            action.InternalName = "Approve";
            Save(part);
            return panel.Events.Source;
        }
    }
}
