using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Xunit;
using CommonPackage = SELDAZO.Packages.SELDAZOCommonProperties.Package;
using PropertiesConstants = SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants;

namespace Tests
{
    // The package is created once, as the start creates it (packages register themselves statically).
    public class CommonPackageFixture
    {
        public CommonPackage Package { get; } = Start.CreatePackage<CommonPackage>();
    }

    public class CommonTests : IClassFixture<CommonPackageFixture>
    {
        readonly CommonPackage m_package;

        public CommonTests(CommonPackageFixture fixture)
        {
            m_package = fixture.Package;
        }

        // A knowledge base of its own with its root module, opened as the start opens one.
        static KnowledgeBase OpenKB()
        {
            string dir = Path.Combine(Path.GetTempPath(), "CommonTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var kb = new KnowledgeBase("CommonKB", dir);
            new Module(kb.DesignModel) { Name = Module.RootName }.Save();
            Artech.Architecture.Common.Packages.AbstractPackage.RaiseAfterOpenKB(kb);
            return kb;
        }

        static T NewObject<T>(KnowledgeBase kb, string name) where T : KBObject
        {
            var obj = (T)KBObject.Create(kb.DesignModel, KBObjectDescriptor.Get<T>().Id);
            obj.Name = name;
            return obj;
        }

        [Fact]
        public void Initialize_RegistersGeneralSettingsObjectType()
        {
            Assert.Contains(m_package.GetKBObjectDescriptors(), d => d.ObjectType == typeof(SELDAZOGeneralSettings));
            Assert.NotNull(KBObjectDescriptor.Get(typeof(SELDAZOGeneralSettings).GUID));
        }

        [Fact]
        public void PostInitialize_AddsExtendedPropertyDefinitions()
        {
            PropertiesDefinition webPanel = PropertiesDefinition.GetRegistered(DefinitionsHelper.GetPropertiesDefinitionKey<WebPanel>());
            PropertiesDefinition transaction = PropertiesDefinition.GetRegistered(DefinitionsHelper.GetPropertiesDefinitionKey<Transaction>());
            Assert.NotNull(webPanel);
            Assert.True(webPanel.Contains(PropertiesConstants.IsLayout));
            Assert.True(webPanel.Contains("LanviRa_LayoutType"));
            Assert.NotNull(transaction);
            Assert.True(transaction.Contains(PropertiesConstants.DisplayTitle));
            Assert.NotNull(PropertiesDefinition.GetRegistered(DefinitionsHelper.GetPropertiesDefinitionKey<KBModel>()));
        }

        [Fact]
        public void DerivedDescriptors_DeclareBasicLayoutWebAsLayoutWebPanel()
        {
            KBObjectDerivedDescriptor layout = Assert.Single(m_package.GetKBObjectDerivedDescriptors());
            Assert.Equal("BasicLayoutWeb", layout.Name);
            Assert.Equal(KBObjectDescriptor.Get<WebPanel>().Id, layout.BaseDescriptor.Id);
            Assert.Equal(true, layout.Properties[PropertiesConstants.IsLayout]);
        }

        [Fact]
        public void SavingBadLayoutWebPanel_IsRefusedWithMessages()
        {
            KnowledgeBase kb = OpenKB();
            WebPanel layout = NewObject<WebPanel>(kb, "BadLayout");
            layout.SetPropertyValue(PropertiesConstants.IsLayout, true);
            layout.WebForm.EditableContent = "<Form />";

            var ex = Assert.Throws<ValidationException>(() => layout.Save());
            Assert.NotNull(ex.Messages);
            Assert.NotEmpty(ex.Messages);
            Assert.Contains("BadLayout", ex.Message);
            Assert.Contains(ex.Messages, m => m.Text.Contains("with control name K2BSectionGridContainer"));
            Assert.All(ex.Messages, m => Assert.DoesNotContain("'BadLayout'", m.Text));
        }

        [Fact]
        public void SavingPlainWebPanel_IsNotValidatedAsLayout()
        {
            KnowledgeBase kb = OpenKB();
            WebPanel panel = NewObject<WebPanel>(kb, "PlainPanel");
            panel.Save();
            Assert.Contains(kb.DesignModel.Objects.GetByName("PlainPanel"), o => o == panel);
        }

        [Fact]
        public void LicenceStandIn_Refuses()
        {
            HelperPol.InicializeHelperPol();
            Assert.Equal(0, HelperPol.StartProtBatch(222, 24, 1, out byte handle));
            Assert.True(HelperPol.GetRemaindDaysBatch(handle) <= 0);
            HelperPol.CloseProtBatch(handle);
        }

        [Fact]
        public void ExtendedWebPanelProperty_GivesDefaultThenValueSet()
        {
            KnowledgeBase kb = OpenKB();
            WebPanel panel = NewObject<WebPanel>(kb, "Props");
            Assert.False(panel.GetPropertyValue<bool>(PropertiesConstants.IsLayout));
            Assert.True(panel.GetPropertyValue<bool>(PropertiesConstants.LayoutHasEventsCode));
            panel.SetPropertyValue(PropertiesConstants.LayoutHasEventsCode, false);
            Assert.False(panel.GetPropertyValue<bool>(PropertiesConstants.LayoutHasEventsCode));
        }

        [Fact]
        public void ExtendedTransactionProperty_GivesResolverDefaultThenValueSet()
        {
            KnowledgeBase kb = OpenKB();
            Transaction trn = NewObject<Transaction>(kb, "Customer");
            // Without general settings the pop-up width resolver gives its own 650.
            Assert.Equal(650, trn.GetPropertyValue<int>(PropertiesConstants.PopUpWidth));
            trn.SetPropertyValue(PropertiesConstants.PopUpWidth, 800);
            Assert.Equal(800, trn.GetPropertyValue<int>(PropertiesConstants.PopUpWidth));
        }

        // Layout properties show only on a layout; the grid-settings reference only on a layout type with a grid.
        [Theory]
        [InlineData(false, LanviRa.Utils.Constants.LayoutType_Enum.WorkWith, false, false)]
        [InlineData(true, LanviRa.Utils.Constants.LayoutType_Enum.WorkWith, true, true)]
        [InlineData(true, LanviRa.Utils.Constants.LayoutType_Enum.General, true, false)]
        public void LayoutProperties_VisibleByIsLayoutAndLayoutType(bool isLayout, LanviRa.Utils.Constants.LayoutType_Enum type, bool eventsCodeVisible, bool gridSettingsVisible)
        {
            KnowledgeBase kb = OpenKB();
            WebPanel panel = NewObject<WebPanel>(kb, "Visibility");
            panel.SetPropertyValue(PropertiesConstants.IsLayout, isLayout);
            panel.SetPropertyValue("LanviRa_LayoutType", type);
            Assert.Equal(eventsCodeVisible, panel.GetPropertyDefinition(PropertiesConstants.LayoutHasEventsCode).Resolvers.Visible.IsVisible(panel));
            Assert.Equal(gridSettingsVisible, panel.GetPropertyDefinition(PropertiesConstants.GridSettingsLayoutObject).Resolvers.Visible.IsVisible(panel));
        }

        // A grid of a layout and a business analysis view, no field list: the layout's container, which the
        // switch events show and hide, is rendered among the secondary views.
        [Fact]
        public void GridWithoutFields_RendersTheLayoutContainerItsSwitchEventsName()
        {
            var layout = Fake.Of<IGridElementContent>(new() { ["GetCode"] = "Layout", ["GetContainerControlName"] = "LayoutContainer", ["GetControlsRelatedToGridView"] = new string[0] });
            var analysis = Fake.Of<IGridElementContent>(new() { ["GetCode"] = "Analysis", ["GetContainerControlName"] = "AnalysisContainer", ["GetControlsRelatedToGridView"] = new string[0], ["WebComponentControlName"] = "AnalysisComponent" });
            var grid = Fake.Of<IGrid>(new() { ["ControlName"] = "Grid1", ["LayoutContent"] = layout, ["BusinessAnalysisView"] = analysis });

            var events = new StringBuilder();
            Grid.AlternateGridViewsEvents(grid, "SelectedContentView", events);
            Assert.Contains("LayoutContainer.Visible = True", events.ToString());
            string views = Grid.AbstractBusinessAnalysisViewContent(grid, new XmlDocument()).OuterXml;
            Assert.Contains("\"AnalysisContainer\"", views);
            Assert.Contains("\"LayoutContainer\"", views);
        }

        // The query code's not-empty check is run again when the query chosen changes.
        [Fact]
        public void QueryCode_IsValidatedAgainWhenTheQueryChanges()
        {
            var valid = QueryCodeProperty.PropertyDefinition.Resolvers.Get<Artech.Common.Properties.IValidResolver>();
            Assert.Equal(new[] { QueryObjectProperty.Instance.Name }, valid.GetDependencies());
        }

        // An object of any interface for the code under test: each member gives the value named for it, else its type's default.
        class Fake : RealProxy, IRemotingTypeInfo
        {
            readonly Dictionary<string, object> m_values;
            Fake(Type type, Dictionary<string, object> values) : base(type) { m_values = values; }
            public static T Of<T>(Dictionary<string, object> values) => (T)new Fake(typeof(T), values).GetTransparentProxy();
            public string TypeName { get; set; }
            public bool CanCastTo(Type type, object o) => type.IsInterface;
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = (System.Reflection.MethodInfo)call.MethodBase;
                string name = method.Name.StartsWith("get_") ? method.Name.Substring(4) : method.Name;
                Type type = method.ReturnType;
                object value = m_values.TryGetValue(name, out object v) ? v : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
