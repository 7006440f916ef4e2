// Part 010 (the menu pattern).
using System;
using System.IO;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Patterns.FendaVio;
using Xunit;

namespace Tests
{
    public class FendaVioTests
    {
        // The menu pattern as the start registers it: its definition file beside the built part names its class (in the start's
        // domain the start has registered it).
        static PatternDefinition Pattern() => PatternEngine.GetPatternDefinition(FendaVioMakerPattern.Id) ??
            PatternEngine.LoadPatterns(new[] { typeof(FendaVioMakerPattern).Assembly }, AppDomain.CurrentDomain.BaseDirectory).Single();

        // A model with three web panels, the security procedure the menu calls and the pattern's settings.
        static KBModel Model(string config = "<Config />", string version = "1.0", bool securityProcedure = true)
        {
            PatternDefinition pattern = Pattern();
            KBModel model = new KnowledgeBase("MenuKB", Path.GetTempPath()).DesignModel;
            foreach (string name in new[] { "CustomerList", "OrderList", "ProductList" })
                Create(model, Artech.Genexus.Common.ObjClass.WebPanel, name);
            if (securityProcedure)
                Create(model, Artech.Genexus.Common.ObjClass.Procedure, "K2BIsAuthorizedActivityList");
            var patternSettings = new PatternSettings(model) { Name = "FendaVioSettings" };
            patternSettings.PatternPart.SerializedContent = $"<Instance pattern='{pattern.Id}' version='{version}'>{config}</Instance>";
            patternSettings.Save();
            return model;
        }

        static void Create(KBModel model, Guid type, string name)
        {
            KBObject obj = KBObject.Create(model, type);
            obj.Name = name;
            obj.Save();
        }

        static string Web(KBModel model, string name, string more = "") => $"<webObject gxobjectReference='{new KBObjectReference(model.Objects.GetByName(name).Single())}' {more}/>";

        // A menu with a web panel and a submenu of two: one shown on a condition, one whose activity is checked.
        static PatternInstance Menu(KBModel model, string subMenus = null)
        {
            var instance = new PatternInstance(model, FendaVioMakerPattern.Id) { Name = "MainMenu" };
            instance.PatternPart.SerializedContent = $"<Instance pattern='{FendaVioMakerPattern.Id}'><instance><menu>{Web(model, "CustomerList")}" +
                (subMenus ?? $"<subMenu code='SalesOrders'>{Web(model, "OrderList", "condition='&amp;IsManager'")}{Web(model, "ProductList", "entityName='Product'")}</subMenu>") +
                "</menu></instance></Instance>";
            instance.Save();
            return instance;
        }

        static string Source(KBModel model, string name) => model.Objects.GetByName(name).OfType<Procedure>().Single().Parts.Get<ProcedurePart>().Source;

        // The build writes the menu's procedures: at the start the validator's licence check refuses the pattern; behind it,
        // in the start's domain (the part's web panels are 006's, which this domain does not load), a menu instance is built.
        [Fact]
        public void Build_WritesTheMenuProcedures()
        {
            string output = StartDomain.Run(null, "", typeof(MenuBuild), out _, "apply-pattern", "FendaVio", "CustomerList");
            Assert.Contains("FendaVio not applied to CustomerList", output);

            string load = Between(output, "== MainMenuStaticMenuLoad", "== ");
            Assert.Contains("K2BIsAuthorizedActivityList.Call(&activityList)", load);
            Assert.Contains("&MenuLevel0.Add(&MenuItem)", load);
            Assert.Contains("Sub 'AddSalesOrders'", load);
            Assert.Contains("If &IsManager", load);
            Assert.Contains("If &ActivityList.Item(1).IsAuthorized", load);
            Assert.Contains("&MenuItem.Link = ProductList.Link()", load);
            Assert.Contains("&MenuLevel0.Add(&MenuLevel1)", load);
            Assert.Contains("rules: parm(out:&MenuLevel0);", load);
            Assert.Contains("variables: ActivityItem ActivityList MenuItem MenuLevel0 MenuLevel1", load);

            // The initialization procedure builds the whole menu: no authorization call, no program left out.
            string initialization = Between(output, "== MainMenuGetMenuInitialization", "== ");
            Assert.DoesNotContain("K2BIsAuthorizedActivityList", initialization);
            Assert.DoesNotContain("IsAuthorized", initialization);
            Assert.Contains("&MenuItem.Link = ProductList.Link()", initialization);

            // Settings of version 0.9 spelt the attribute GenerateInitializationProcedrue: it is read as GenerateInitializationProcedure.
            Assert.Contains("0.9 settings: MainMenuStaticMenuLoad", output);
            Assert.Contains("1.0 settings: MainMenuGetMenuInitialization MainMenuStaticMenuLoad", output);
        }

        static string Between(string text, string from, string to)
        {
            int start = text.IndexOf(from) + from.Length;
            int end = text.IndexOf(to, start);
            return text.Substring(start, (end < 0 ? text.Length : end) - start);
        }

        /// <summary>Run in the start's domain after the start: menus built there, each procedure written out.</summary>
        public static class MenuBuild
        {
            public static string Run()
            {
                var text = new System.Text.StringBuilder();
                KBModel model = Model();
                foreach (KBObject generated in PatternEngine.Build(Menu(model)).GeneratedObjects)
                {
                    var procedure = (Procedure)generated;
                    text.AppendLine("== " + procedure.Name).AppendLine(procedure.Parts.Get<ProcedurePart>().Source);
                    text.AppendLine("rules: " + procedure.Rules.Source);
                    text.AppendLine("variables: " + string.Join(" ", procedure.Variables.Variables.Select(v => v.Name).OrderBy(n => n)));
                }
                text.AppendLine("== ");
                foreach (string version in new[] { "0.9", "1.0" })
                {
                    KBModel settings = Model("<Config GenerateInitializationProcedrue='False' />", version);
                    text.AppendLine(version + " settings: " + string.Join(" ", PatternEngine.Build(Menu(settings)).GeneratedObjects.Select(o => o.Name).OrderBy(n => n)));
                }
                return text.ToString();
            }
        }

        // The scan, run on the menu as the editor runs it, adds the work with that the transaction's entity services include in
        // menus (009's instance cache gives them) and drops an entry it added before that is no longer included.
        [Fact]
        public void ScanMenu_AddsTheIncludedWorkWith()
        {
            string output = StartDomain.Run(null, "", typeof(MenuScan), out _);
            Assert.Contains("Removing from LOV WP: 'CustomerSelection' and related ES: \n", output);
            Assert.Contains("Adding WP: 'WWCustomer', within menus: 'MainMenu', panel title: 'Work with customers' and printblock: ''\n", output);
            // The sample's designed CustomerEntry is flagged for menus too.
            Assert.Contains("WP removed from LOV: '1' (MainMenu)\nES added to KB: '1'\nSubmenu: 'MainMenu' PELRETEC added: '1'\n", output);
            Assert.Contains("menu: CustomerList WWCustomer CustomerEntry\n", output);
            // Scanned, the submenu Sales adds the work with of the module Sales.Orders under a new submenu Orders.
            Assert.Contains("Sales: Orders(Sales.Orders.WWCustomer)\n", output);
            // Scanned, the menu of Purchases drops the entry of a deleted panel, adds the work with of Purchases/Suppliers,
            // designed too, once, and creates no second submenu Suppliers.
            Assert.Contains("Purchases: CustomerList | Suppliers(Purchases.Suppliers.WWCustomer) codes unique: True\n", output);
        }

        /// <summary>Run in the start's domain after the start: the scan of a menu in the model of the transaction's entity services.</summary>
        public static class MenuScan
        {
            public static string Run()
            {
                PatternInstance entityServices = GarroTixTests.Generated(out _);
                entityServices.PatternPart.SelectSingleElement("//workWith").Attributes.SetPropertyValue("includeInMenu", true);
                entityServices.Save();
                KBModel model = entityServices.Model;
                KBObject workWith = KBObject.Create(model, Artech.Genexus.Common.ObjClass.WebPanel);
                workWith.Name = "WWCustomer";
                workWith.Description = "Work with customers";
                workWith.Module = model.RootModule; // the stand-in puts a new object in no module; the IDE, in the root module
                workWith.Save();
                PatternInstance menu = Menu(model, Web(model, "CustomerSelection", "generatedByScanMenu='True'"));
                menu.Module = model.RootModule;
                Pattern().Implementation.GetInstanceEditorHelper().GetCommands(menu.PatternPart.SelectSingleElement("instance/menu")).First().Exec(new CommandData());
                string output = string.Join("\n", ((OutputService)CommonServices.Output).GetLines(OutputService.DefaultOutputId)) + "\nmenu: " +
                    string.Join(" ", FendaVioInstance.Load(menu).Menu.WebObjects.Select(w => w.GxobjectName)) + "\n";

                // A submenu whose code names a module is scanned below that module: the transaction and its work with in
                // Sales/Orders go into a new submenu Orders of Sales.
                var sales = new Module(model) { Name = "Sales", Module = model.RootModule };
                sales.Save();
                var orders = new Module(model) { Name = "Orders", Module = sales };
                orders.Save();
                entityServices.KBObject.Module = orders;
                KBObject ordersWorkWith = KBObject.Create(model, Artech.Genexus.Common.ObjClass.WebPanel);
                ordersWorkWith.Name = "WWCustomer";
                ordersWorkWith.Module = orders;
                ordersWorkWith.Save();
                PatternInstanceElement subMenu = menu.PatternPart.SelectSingleElement("instance/menu").Children.AddNewElement("subMenu");
                subMenu.Attributes.SetPropertyValue("code", "Sales");
                Pattern().Implementation.GetInstanceEditorHelper().GetCommands(subMenu).First().Exec(new CommandData());
                output += "Sales: " + string.Join(" ", FendaVioInstance.FastLoad(menu).Menu.SubMenus.Single(s => s.Code == "Sales").SubMenus.Select(s =>
                    s.Code + "(" + string.Join(" ", s.WebObjects.Select(w => w.Gxobject.QualifiedNameString)) + ")")) + "\n";

                // A menu of the module Purchases, holding an entry the scan added for a panel since deleted. The work with,
                // now in Purchases/Suppliers, is designed and flagged for menus too; a designed panel of Purchases/Archive/Suppliers
                // would need a second submenu Suppliers. The scan drops the entry, adds the work with once and keeps codes unique.
                var purchases = new Module(model) { Name = "Purchases", Module = model.RootModule };
                purchases.Save();
                var suppliers = new Module(model) { Name = "Suppliers", Module = purchases };
                suppliers.Save();
                var archive = new Module(model) { Name = "Archive", Module = purchases };
                archive.Save();
                var archivedSuppliers = new Module(model) { Name = "Suppliers", Module = archive };
                archivedSuppliers.Save();
                string designed = model.Objects.GetByName("CustomerEntry").Single().Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().SerializedContent;
                entityServices.KBObject.Module = suppliers;
                KBObject suppliersWorkWith = KBObject.Create(model, Artech.Genexus.Common.ObjClass.WebPanel);
                suppliersWorkWith.Name = "WWCustomer";
                suppliersWorkWith.Module = suppliers;
                suppliersWorkWith.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().SerializedContent = designed;
                suppliersWorkWith.Save();
                KBObject archived = KBObject.Create(model, Artech.Genexus.Common.ObjClass.WebPanel);
                archived.Name = "SupplierEntry";
                archived.Module = archivedSuppliers;
                archived.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().SerializedContent = designed;
                archived.Save();
                Create(model, Artech.Genexus.Common.ObjClass.WebPanel, "SupplierList");
                PatternInstance purchasesMenu = Menu(model, Web(model, "SupplierList", "generatedByScanMenu='True'"));
                purchasesMenu.Module = purchases;
                model.Objects.GetByName("SupplierList").Single().Delete();
                Pattern().Implementation.GetInstanceEditorHelper().GetCommands(purchasesMenu.PatternPart.SelectSingleElement("instance/menu")).First().Exec(new CommandData());
                FendaVioInstance scanned = FendaVioInstance.FastLoad(purchasesMenu);
                return output + "Purchases: " + string.Join(" ", scanned.Menu.WebObjects.Select(w => w.GxobjectName)) + " | Suppliers(" +
                    string.Join(" ", scanned.Menu.SubMenus.Single(s => s.Code == "Suppliers").WebObjects.Select(w => w.Gxobject.QualifiedNameString)) +
                    ") codes unique: " + scanned.ValidateCode(out _, out _) + "\n";
            }
        }

        static bool Validate(PatternInstance instance, OutputMessages output) => Pattern().Implementation.GetInstanceValidator().Validate(instance, output);

        [Fact]
        public void Validator_RefusesWhatTheMenuCannotBuild()
        {
            Assert.True(Validate(Menu(Model()), new OutputMessages()));

            // Without the security procedure the menu calls.
            Assert.False(Validate(Menu(Model(securityProcedure: false)), new OutputMessages()));

            // A submenu code used twice: the error points at the second.
            KBModel model = Model();
            var output = new OutputMessages();
            Assert.False(Validate(Menu(model, "<subMenu code='Sales' /><subMenu code='Sales' />"), output));
            BaseMessage repeated = output.Single();
            Assert.Equal("instance/menu/subMenu[2]", ((PatternElementPosition)((OutputError)repeated).Positions.Single()).Element.InternalPath);

            // A menu that includes itself: the error points at the included menu.
            PatternInstance self = Menu(Model(), "<subMenu code='Sales' /><includedMenu />");
            self.PatternPart.SelectSingleElement("//includedMenu").Attributes.SetPropertyValue("objectReference", new KBObjectReference(self));
            output = new OutputMessages();
            Assert.False(Validate(self, output));
            Assert.Equal("includedMenu", ((PatternElementPosition)((OutputError)output.Single()).Positions.Single()).Element.Name);
        }

        // The licence check stays in force: where the process presents itself as the IDE (as the start does), the
        // licence stand-in refuses and the menu is not validated.
        [Fact]
        public void Validator_InTheIDE_IsRefusedByTheLicence()
        {
            AppDomain ide = AppDomain.CreateDomain("genexus.exe", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                ide.DoCallBack(ValidateInIDE);
                Assert.Equal(false, ide.GetData("valid"));
                Assert.Equal(true, ide.GetData("reasons"));
            }
            finally { AppDomain.Unload(ide); }
        }

        static void ValidateInIDE()
        {
            var output = new OutputMessages();
            AppDomain.CurrentDomain.SetData("valid", Validate(Menu(Model()), output));
            AppDomain.CurrentDomain.SetData("reasons", output.HasErrors);
        }

        [Fact]
        public void EditorHelper_OffersTheCommandsOfEachElement()
        {
            PatternInstance menu = Menu(Model());
            IPatternEditorHelper helper = Pattern().Implementation.GetInstanceEditorHelper();
            PatternInstanceElement webObject = menu.PatternPart.SelectSingleElement("instance/menu/webObject");

            IPatternEditorCommand[] onWebObject = helper.GetCommands(webObject).ToArray();
            Assert.Equal(new[] { "Open Object", "Help" }, onWebObject.Select(c => c.Text));
            onWebObject[0].Exec(new CommandData());
            Assert.True(UIServices.DocumentManager.IsOpenDocument(menu.Model.Objects.GetByName("CustomerList").Single(), out _));

            Assert.Equal(2, helper.GetCommands(menu.PatternPart.SelectSingleElement("instance/menu/subMenu")).Count());
            var status = new CommandStatus(CommandState.Disabled);
            ((PatternEditorCommand)helper.GetCommands(webObject).Last()).Query(new CommandData(), status);
            Assert.Equal(CommandState.Enabled, status.State);
            ((PatternEditorCommand)helper.GetCommands(menu.PatternPart.RootElement).Single()).Query(new CommandData(), status);
            Assert.Equal(CommandState.Disabled, status.State);
        }
    }
}
