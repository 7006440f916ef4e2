using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Xunit;

namespace Tests
{
    // The designer package with the test generator is created while no other test runs, and stays the loaded one.
    [CollectionDefinition("Designer", DisableParallelization = true)]
    public class DesignerCollection : ICollectionFixture<DesignerFixture> { }

    public class DesignerFixture
    {
        public Package Package { get; } = WebPanelDesignerEntryPoint.CreatePackage();
    }

    // The designer operations as the editor joins them: each node change raises OnMetadataChange with its
    // operation (recorded by 003's command manager); undo is Unexecute, redo is Execute.
    [Collection("Designer")]
    public class DesignerOperationsTests
    {
        readonly KBModel m_model;
        readonly FormDesignerPart m_part;
        readonly List<IFormDesignerOperation> m_ops = new List<IFormDesignerOperation>();

        public DesignerOperationsTests(DesignerFixture fixture)
        {
            m_model = new KnowledgeBase("DesignerKB", Path.GetTempPath()).DesignModel;
            m_part = WebPanelDesignerEntryPoint.Designed(NewPanelPart(m_model));
            m_part.OnMetadataChange += (s, e) => m_ops.Add(e.ChangeOperation);
        }

        static FormDesignerPart NewPanelPart(KBModel model) => WebPanelDesignerEntryPoint.NewPanelPart(model);

        BaseDesignerRootNode Root => m_part.RootElement;
        string[] Names => Root.Children.Select(n => n.InternalName).ToArray();

        BaseDesignerNode AddItem() => m_part.GeneratorManager.CreateNode(Root, typeof(TestItemNode), true, out int _);

        IFormDesignerOperation Last(string kind)
        {
            Assert.Equal(kind, m_ops.Last().GetType().Name);
            return m_ops.Last();
        }

        // 002 refuses with its own (internal) designer exception.
        static void Refused(Action action) => Assert.Equal("SELDAZOObjectDesignerException", Assert.ThrowsAny<ApplicationException>(action).GetType().Name);

        [Fact]
        public void AddingNode_UndoRemovesIt_RedoAppendsItAgain()
        {
            AddItem();
            AddItem();
            IFormDesignerOperation add = Last("AddNodeCommand");
            Assert.Equal(new[] { "Header", "Item", "Item1" }, Names);

            add.Unexecute();
            Assert.Equal(new[] { "Header", "Item" }, Names);
            add.Execute();
            Assert.Equal(new[] { "Header", "Item", "Item1" }, Names);
        }

        [Fact]
        public void InsertingNodeAtIndex_UndoRemovesIt_RedoPutsItAtThatIndex()
        {
            AddItem();
            BaseDesignerNode orphan = m_part.GeneratorManager.CreateOrphanNode(typeof(TestItemNode), Root);
            orphan.InternalName = "Inserted";
            Root.InsertNode(orphan, 1);
            IFormDesignerOperation insert = Last("InsertNodeCommand");
            Assert.Equal(new[] { "Header", "Inserted", "Item" }, Names);

            insert.Unexecute();
            Assert.Equal(new[] { "Header", "Item" }, Names);
            insert.Execute();
            Assert.Equal(new[] { "Header", "Inserted", "Item" }, Names);
        }

        [Fact]
        public void RemovingNode_UndoPutsItBackAtItsFormerIndex()
        {
            AddItem();
            BaseDesignerNode middle = AddItem();
            AddItem();
            Root.RemoveChild(middle);
            IFormDesignerOperation remove = Last("RemoveNodeCommand");
            Assert.Equal(new[] { "Header", "Item", "Item2" }, Names);

            remove.Unexecute();
            Assert.Equal(new[] { "Header", "Item", "Item1", "Item2" }, Names);
            Assert.Same(Root, middle.Parent);
            remove.Execute();
            Assert.Equal(new[] { "Header", "Item", "Item2" }, Names);
        }

        [Fact]
        public void MovingNode_UndoRestoresTheOrder_RedoMovesItAgain()
        {
            AddItem();
            AddItem();
            Root.Children[2].MoveToIndex(1);
            IFormDesignerOperation move = Last("ChangeNodeIndexCommand");
            Assert.Equal(new[] { "Header", "Item1", "Item" }, Names);

            move.Unexecute();
            Assert.Equal(new[] { "Header", "Item", "Item1" }, Names);
            move.Execute();
            Assert.Equal(new[] { "Header", "Item1", "Item" }, Names);
        }

        [Fact]
        public void ChangingAttribute_UndoRestoresTheFormerValue_RedoSetsTheNewOne()
        {
            var header = (TestHeaderNode)Root.Children[0];
            header.Title = "First";
            header.Title = "Second";
            IFormDesignerOperation change = Last("ChangeAttributeValueCommand");

            change.Unexecute();
            Assert.Equal("First", header.Title);
            change.Execute();
            Assert.Equal("Second", header.Title);
        }

        // Written as the start writes an object (its part as text) and read into a new web panel as the start reads it.
        [Fact]
        public void Tree_SurvivesWriteToKBXmlAndReadBack()
        {
            ((TestHeaderNode)Root.Children[0]).Title = "Orders";
            AddItem().InternalName = "Grid";
            AddItem();
            var doc = new XmlDocument();
            XmlElement written = KBObjectXml.Write(doc, m_part.KBObject);

            FormDesignerPart read = NewPanelPart(m_model);
            KBObjectXml.ReadInto(written, read.KBObject);

            Assert.Equal(WebPanelDesignerEntryPoint.TestId, read.GeneratorManager.Id);
            Assert.Equal(new[] { "Header", "Grid", "Item" }, read.RootElement.Children.Select(n => n.InternalName));
            Assert.Equal("Orders", ((TestHeaderNode)read.RootElement.Children[0]).Title);
            Assert.Equal(m_part.SerializedContent, read.SerializedContent);
        }

        // A part saved while no generator is set (e.g. released from the designer) reads back with no generator.
        [Fact]
        public void PartSavedWithoutGenerator_ReadsBackWithoutGenerator()
        {
            m_part.SerializedContent = NewPanelPart(m_model).SerializedContent;

            Assert.Null(m_part.GeneratorManager);
            Assert.True(m_part.ShouldIgnorePart());
        }

        // Stored designer data that names no generator reads back with no generator too.
        [Fact]
        public void StoredDataWithoutGeneratorId_ReadsBackWithoutGenerator()
        {
            m_part.SerializedContent = "<FormDesignerData />";

            Assert.Null(m_part.GeneratorManager);
            Assert.True(m_part.ShouldIgnorePart());
        }

        [Fact]
        public void StoredTreeNamingAnotherNodeType_IsRefused()
        {
            string xml = m_part.SerializedContent;
            FormDesignerPart read = NewPanelPart(m_model);
            Refused(() => read.SerializedContent = xml.Replace(typeof(TestFormNode).FullName, "Other.Root"));
            Refused(() => read.SerializedContent = xml.Replace(typeof(TestHeaderNode).FullName, "Other.Node"));
        }

        // A new tree holds each required child once; a single child type already present, or a type the node
        // does not declare, is not offered, while a multiple one always is.
        [Fact]
        public void ParentAcceptsOnlyDeclaredTypes_AndASingleTypeOnce()
        {
            Assert.Equal(new[] { typeof(TestHeaderNode) }, Root.Children.Select(n => n.GetType()));
            Assert.False(Root.SupportChildType(typeof(TestHeaderNode)));
            Assert.False(Root.SupportChildType(typeof(TestFormNode)));
            Assert.True(Root.SupportChildType(typeof(TestItemNode)));
            Assert.False(Root.Children[0].CanBeDeleted());
            Assert.True(AddItem().CanBeDeleted());
        }

        [Fact]
        public void InsertOutsideChildren_IsRefused_AndTreeUnchanged()
        {
            BaseDesignerNode orphan = m_part.GeneratorManager.CreateOrphanNode(typeof(TestItemNode), Root);
            Refused(() => Root.InsertNode(orphan, 2));
            Refused(() => Root.InsertNode(orphan, -1));
            Assert.Single(Root.Children);
            Assert.Empty(m_ops);
        }

        [Fact]
        public void MoveOutsideSiblings_IsIgnored()
        {
            BaseDesignerNode item = AddItem();
            m_ops.Clear();
            Assert.False(item.CanChangeNodeIndex(2));
            item.MoveToIndex(2);
            Assert.Equal(1, item.Index);
            Assert.Empty(m_ops);
        }
    }

    // The default activity-log items the designer lists for an action of the sample's web panel, in a domain of the start's
    // folder as GenerationTests runs 006: an action's log entry carries no object parameters, so they are not offered.
    [Collection("Designer")]
    public class ActionActivityLogDefaultItemsTests
    {
        [Fact]
        public void Action_OffersTheActionsDefaultItems_WithoutObjectParameters()
        {
            var start = (ActionActivityLogDomain)AppDomain.CreateDomain("ActionActivityLog", null, new AppDomainSetup { ApplicationBase = StartDomain.HostDir })
                .CreateInstanceFromAndUnwrap(StartDomain.CopyOfTests(), typeof(ActionActivityLogDomain).FullName);
            string[] offered = start.DefaultItemsOfferedForAnAction();
            Assert.Contains("Include", offered);
            Assert.DoesNotContain("ObjectParameters", offered);
        }
    }

    /// <summary>GenerationTests' domain of the start's folder, listing the values of an action's property.</summary>
    public class ActionActivityLogDomain : GenerationDomain
    {
        // The sample opened as the start opens it, an action added to its web panel: the values its activity-log default items
        // property offers, as the property's list of values gives them.
        public string[] DefaultItemsOfferedForAnAction()
        {
            OpenSample();
            FormDesignerPart part = ((Artech.Genexus.Common.Objects.WebPanel)Get("CustomerList")).Parts.Get<FormDesignerPart>();
            BaseDesignerNode action = Add(part.RootElement, typeof(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionNode));
            return action.Attributes.GetPropertyDefinition("ActivityLogDefaultItems").ValuesResolver.GetValues(action.Attributes)
                .Select(item => item.Value.ToString()).ToArray();
        }
    }
}
