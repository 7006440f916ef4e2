namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml;

    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;

    using LanviRa.Resources;
    using System.Text;
    using System.Text.RegularExpressions;
    using Artech.Genexus.Common.CustomTypes;
    using Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions;
    using Artech.Genexus.Common.Objects;
	using Artech.Packages.Patterns.WorkWithDevices;

    [NodeDefinition("Tab",
                    false,
                    "Tab",
                    InternalNameVisible = true,
                    InternalNameDescription = SDNames.ControlName,
                    CaptionProperties = SDNames.InternalNameProperty + ":" + SDNames.TabTitle)]
    [ControlDef(SDNames.Tab, ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, SDNames.Tab + SDNames.UnderScore + "{InternalName}")]
    [ControlDef(SDNames.TabInnerTable, ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, SDNames.TabInnerTable + SDNames.UnderScore + "{InternalName}")]
    [ChildDefinition(typeof(EmbeddedPageNode), true, true, Category = SDNames.ChildAtomic)]
    [ChildDefinition(typeof(UserRegionNode), true, true, Category = SDNames.ChildAtomic)]
    [ChildDefinition(typeof(TextBlockNode), true, true, Category = SDNames.ChildAtomic)]
    [ChildDefinition(typeof(AttributesNode), true, true, Category = SDNames.ChildComposite)]
    [ChildDefinition(typeof(GroupNode), true, true, Category = SDNames.ChildUIStructure)]
    [ChildDefinition(typeof(ActionNode), true, true, Category = SDNames.ChildAtomic)]
    [ChildDefinition(typeof(ColumnsNode), true, true, Category = SDNames.ChildUIStructure)]
    [ChildDefinition(typeof(ActionsNode), true, true, Category = SDNames.ChildComposite)]
    [ChildDefinition(typeof(VariableNode), true, true, Category = SDNames.ChildAtomic)]
    [ChildDefinition(typeof(AttributeNode), true, true, Category = SDNames.ChildAtomic)]
    [ChildDefinition(typeof(FreeStyleGridNode), true, true, Category = SDNames.ChildComposite)]
    [ChildDefinition(typeof(LayoutGridNode), true, true, Category = SDNames.ChildComposite, IncludeInDefault = false)]
    [ChildDefinition(typeof(LayoutContentNode), true, true, Category = SDNames.ChildComposite, IncludeInDefault = false)]
    [ChildDefinition(typeof(ComponentNode), true, true, Category = SDNames.ChildUIStructure)]
    public class TabNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
        #region Constants

        // These ids mirror the Category values in the ChildDefinition attributes, so code can
        // refer to categories without repeating the SDNames constants.
        internal static class ChildCategoriesId
        {
            public const string Atomic = SDNames.ChildAtomic;
            public const string Composite = SDNames.ChildComposite;
            public const string UIStructure = SDNames.ChildUIStructure;
        }

        // These ids must equal the ControlDef names on this class, because GetControlNameFromId
        // resolves them through those definitions.
        internal static class ControlsId
        {
            public const string Tab = SDNames.Tab;
            public const string TabInnerTable = SDNames.TabInnerTable;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Gets the types of the children nodes that this node supports.
        /// </summary>
        /// <returns>The child types collection.</returns>
        protected override IEnumerable<System.Type> GetSupportChildsTypes()
        {
            // This list drives which children can be added, and the order here is the order they
            // are offered. It also includes TabsNode, which the ChildDefinition attributes above
            // do not list.
            yield return typeof(EmbeddedPageNode);
            yield return typeof(AttributesNode);
            yield return typeof(ActionsNode);
            yield return typeof(UserRegionNode);
            yield return typeof(TextBlockNode);
            yield return typeof(ActionNode);
            yield return typeof(GroupNode);
            yield return typeof(ColumnsNode);
            yield return typeof(TabsNode);
            yield return typeof(FreeStyleGridNode);
            yield return typeof(LayoutGridNode);
            yield return typeof(LayoutContentNode);
            yield return typeof(VariableNode);
            yield return typeof(AttributeNode);

            // Components are not offered as children when the tab sits anywhere inside a grid.
            // Every other type is always offered.
            if (!IsInsideParentType<BaseGridNode>())
                yield return typeof(ComponentNode);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="TabNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        public TabNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Gets the internal caption for the node.
        /// </summary>
        /// <value>The internal caption.</value>
        public override string InternalCaption
        {
            get
            {
                // The caption prefers the user-visible Title, then the internal name, and only
                // then the base caption. A tab therefore shows its title in the tree once one is
                // set.
                if (!string.IsNullOrEmpty(Title))
                    return Title;
                if (!string.IsNullOrEmpty(InternalName))
                    return InternalName;
                return base.InternalCaption;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the 'Title'. Title of the tab
        /// </summary>
        /// <remarks>Property' default value: InternalName</remarks>
        [BaseDesignerNodeDefaultValueResolver(SDNames.InternalNameProperty)]
        [NodePropertyDefinition()]
        public string Title
        {
            get { return GetPropertyValue<string>(SDNames.TabTitle); }
            set { SetPropertyValue(SDNames.TabTitle, value); }
        }

        /// <summary>
        /// Gets or sets the 'Image'. Image to be displayed when the tab is selected or deselected, if they have a different one, see 'UnselectedImage'.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition()]
        public KBObjectReference Image
        {
            get { return GetPropertyValue<KBObjectReference>(SDNames.TabImage); }
            set { SetPropertyValue(SDNames.TabImage, value); }
        }

        /// <summary>
        /// Gets or sets the 'UnselectedImage'. Image to be displayed when the tab is deselected, if it has a different one, see 'Image'.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition()]
        public KBObjectReference UnselectedImage
        {
            get { return GetPropertyValue<KBObjectReference>(SDNames.TabUnselectedImage); }
            set { SetPropertyValue(SDNames.TabUnselectedImage, value); }
        }

        /// <summary>
        /// Gets or sets the 'ResponsiveSizes'. 
        /// </summary>
        /// <remarks>Property' default value: OnAddOrRemoveNode</remarks>
        [BaseDesignerNodeVisibleResolver(DependencyProperties.OnParentChange)]
        [BaseDesignerNodeDefaultValueResolver(DependencyProperties.OnAddOrRemoveNode)]
        [NodePropertyDefinition()]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>(SDNames.ResponsiveSizesProperty); }
            set { SetPropertyValue(SDNames.ResponsiveSizesProperty, value); }
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Gets the default value for the specified property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="properties">The properties bag context, used to get dependent properties values.</param>
        /// <param name="value">The default value.</param>
        /// <returns><b>true</b> if the property has a default value; otherwise, <b>false</b>.</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            // Only ResponsiveSizes and Title have computed defaults. Every other property reports
            // no default because value stays null.
            switch (propertyName)
            {
                case SDNames.ResponsiveSizesProperty:
                    {
                        // ResponsiveSizes defaults to the value used for an attributes section at
                        // this node's position, so it is recomputed when nodes are added or
                        // removed.
                        value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);                        
                    }
                    break;

                case SDNames.TabTitle:
                    {
                        // The default Title is the InternalName rewritten by the camel-case regex,
                        // matching the InternalName default declared on Title.
                        value = Regex.Replace(properties.GetPropertyValue<string>(SDNames.InternalNameProperty), SDNames.CamelCaseRegex, SDNames.CamelCaseReplace);
                    }
                    break;
			}
            // The result is true only when one of the cases produced a value. A case whose
            // computation yields null also reports no default.
            return value != null;
        }

        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Checks if the specified property is visible in the property grid.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>True if the property is visible in the property grid; False if not</returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every tab property is always shown; visibility is not context-dependent here.
            return true;
        }

        #endregion

        #region ISDLayoutGenerator Members

        /// <summary>
        /// Gets the layout.
        /// </summary>
        /// <param name="s">The layout size.</param>
        /// <param name="layoutRoot">The layout root.</param>
        /// <returns>Layout source code.</returns>
        /// <exception cref="SDPanelDesignerException">The SD layout does not content any page definition.</exception>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The template's first TabPage item is the pattern for every tab. It is cloned so that
            // filling in this tab never edits the shared layout template, and the next TabNode
            // starts from the same untouched pattern.
            XmlNode result = layoutRoot.SelectSingleNode("//item[@itemControlName=\"TabPage\"]");
            if (result != null)
            {
                result = result.Clone();

                // A new Guid on every call, so two generations of the same tab never produce the
                // same id.
                SDLayoutHelper.SetProperty(result, SDNames.IdProperty, Guid.NewGuid());
                // The item control name comes from the Tab ControlDef on this class, so it follows
                // the "{InternalName}" pattern declared there.
                SDLayoutHelper.SetProperty(result, SDNames.ItemControlNameProperty, GetControlNameFromId(ControlsId.Tab));
                SDLayoutHelper.SetProperty(result, "caption", Title);
                SDLayoutHelper.SetProperty(result, SDNames.EnabledProperty, true);
                SDLayoutHelper.SetProperty(result, SDNames.VisibleProperty, true);
                // Both image references are written as they stand, including an empty one. Image
                // and UnselectedImage are independent properties; neither falls back to the other
                // here.
                SDLayoutHelper.SetProperty(result, "image", Image);
                SDLayoutHelper.SetProperty(result, "unselectedImage", UnselectedImage);

                // The inner table must be the first child of the TabPage item. Content goes into
                // that table, not into the item itself, so a template without it is rejected
                // instead of producing a tab with nowhere to put its children.
                var tableNode = result.FirstChild;
                if (tableNode is null)
                    throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControlTables);

                // The inner table gets its own control name and id, separate from the tab item, so
                // the two generated controls stay distinct.
                SDLayoutHelper.SetProperty(tableNode, SDNames.ControlNameProperty, GetControlNameFromId(ControlsId.TabInnerTable));
                SDLayoutHelper.SetProperty(tableNode, SDNames.IdProperty, Guid.NewGuid());

                SDForm form = FormDesignerPart.RootElement as SDForm;
                // The table's whole content is replaced with this node's children laid out for
                // size s. The grid scroll height map is taken from the root form so grids inside
                // the tab are laid out with the form's scroll heights.
                tableNode.InnerXml = SDLayoutHelper.GetTableContentForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, null, form.GetGridScrollHeightMap());

                return result.OuterXml;
            }

            // Reached only when the template has no TabPage item at all. This differs from the
            // missing inner table case above, which has its own message.
            throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabPageControls);
        }

        #endregion

        /// <summary>
        /// Gets the help topic Id.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19978;
        }

    }


    [NodeDefinition("Tabs",
                    false,
                    "Tabs",
                    InternalNameVisible = true,
                    InternalNameDescription = SDNames.ControlName,
                    CaptionProperties = SDNames.InternalNameProperty)]
    [ControlDef(SDNames.TabsControl, ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, SDNames.Tabs + SDNames.UnderScore + "{InternalName}")]
    [ChildDefinition(typeof(TabNode), true, true)]
    public class TabsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
        #region Constants

        /// <summary>
        /// Must equal the ControlDef name on TabsNode for control name lookup to work.
        /// </summary>
        internal static class ControlsId
        {
            public const string TabsControl = SDNames.TabsControl;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="TabsNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        public TabsNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Gets the internal caption for the node.
        /// </summary>
        /// <value>The internal caption.</value>
        public override string InternalCaption
        {
            get
            {
                // An empty InternalName falls back to the base caption; otherwise the tree shows
                // the internal name.
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                return InternalName;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the 'InvisibleMode'. Defines the behaviour of the control when the Invisible property value of its parent or itself is set to True, for Web Panel only.
        /// </summary>
        /// <remarks>Property' default value: KeepSpace</remarks>
        [System.ComponentModel.Category(SDNames.CategoryAppearance)]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [NodePropertyDefinition()]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>(SDNames.CommonInvisibleModeProperty); }
            set { SetPropertyValue(SDNames.CommonInvisibleModeProperty, value); }
        }

        #endregion
        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Checks if the specified property is visible in the property grid.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>True if the property is visible in the property grid; False if not</returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every Tabs property is always shown.
            return true;
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Gets the default value for the specified property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="properties">The properties bag context, used to get dependent properties values.</param>
        /// <param name="value">The default value.</param>
        /// <returns><b>true</b> if the property has a default value; otherwise, <b>false</b>.</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Only the caption has a default. It is derived from InternalName with the same
            // camel-case rewrite that TabNode uses for Title.
            if (propertyName == SDNames.CaptionProperty)
            {
                value = Regex.Replace(properties.GetPropertyValue<string>(SDNames.InternalNameProperty), SDNames.CamelCaseRegex, SDNames.CamelCaseReplace);
                return true;
            }

            value = null;
            return false;
        }

        #endregion

        #region ISDLayoutGenerator Members

        /// <summary>
        /// Gets the layout.
        /// </summary>
        /// <param name="s">The layout size.</param>
        /// <param name="layoutRoot">The layout root.</param>
        /// <returns>Layout source code.</returns>
        /// <exception cref="SDPanelDesignerException">The SD layout does not content any tab control.</exception>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The tab control is found by its fixed controlName SDNames.Tabs in the template,
            // whatever this node's InternalName is. It is cloned so the template stays reusable.
            XmlNode result = layoutRoot.SelectSingleNode("//tab[@controlName=\"" + SDNames.Tabs + "\"]");
            if (result != null)
            {
                result = result.Clone();

                SDLayoutHelper.SetProperty(result, SDNames.IdProperty, Guid.NewGuid());
                // After cloning, the template's fixed control name is replaced by the one derived
                // from this node's InternalName.
                SDLayoutHelper.SetProperty(result, SDNames.ControlNameProperty, GetControlNameFromId(ControlsId.TabsControl));
                SDLayoutHelper.SetProperty(result, SDNames.VisibleProperty, true);
                SDLayoutHelper.SetProperty(result, SDNames.EnabledProperty, true);
                SDLayoutHelper.SetProperty(result, "invisibleMode", InvisibleMode);

                StringBuilder xml = new StringBuilder();
                // Only TabNode children contribute, in child order, and each tab does its own
                // template lookup against the same layoutRoot. With no tabs, the control is
                // emitted with empty content.
                IEnumerable<TabNode> layoutChildren = GetChildrenByType<TabNode>();
                foreach (TabNode child in layoutChildren)
                {
                    xml.Append(child.GetLayout(s, layoutRoot));
                }

                // Assigning InnerXml discards whatever the template tab control contained and
                // keeps only the generated tab pages.
                result.InnerXml = xml.ToString();

                return result.OuterXml;
            }
            // Thrown when the template has no tab control with the expected control name.
            throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainTabControls);
        }

        #endregion

        /// <summary>
        /// Gets the help topic Id.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19924;
        }

    }


    /// <summary>
    /// This node defines a textblock
    /// </summary>
    [NodeDefinition("TextBlock",
                    false,
                    SDNames.Textblock,
                    InternalNameVisible = true,
                    InternalNameDescription = SDNames.ControlName,
                    CaptionProperties = SDNames.InternalNameProperty)]
    [ControlDef(SDNames.Textblock, ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "{InternalName}")]
    public class TextBlockNode : BaseDesignerNode, INodeIsVisibleProperty, INoSkip, ISDLayoutGenerator, IDynamicLayoutContentNode
    {
        #region Constants
        /// <summary>
        /// Must equal the ControlDef name on TextBlockNode. The control name pattern there is the
        /// bare InternalName.
        /// </summary>
        internal static class ControlsId
        {
            public const string Textblock = SDNames.Textblock;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Initializes a new instance of the <see cref="TextBlockNode"/> class.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        public TextBlockNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Gets the internal caption for the node.
        /// </summary>
        /// <value>The internal caption.</value>
        public override string InternalCaption
        {
            get
            {
                if (!string.IsNullOrEmpty(InternalName))
                    return InternalName;
                return base.InternalCaption;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the 'Class'. Defines the style with which to display the textbox
        /// </summary>
        /// <remarks>Property' default value: empty string</remarks>
        [System.ComponentModel.Category(SDNames.CategoryAppearance)]
        [DefaultValue("")]
        [BaseClassType(BaseClassTypesEnum.ControlClass)]
        [DefaultResolver(typeof(Artech.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
        [NodePropertyDefinition()]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>(SDNames.CommonClassProperty); }
            set { SetPropertyValue(SDNames.CommonClassProperty, value); }
        }

        /// <summary>
        /// Gets or sets the 'Caption'. Shows this text in the textbox on the Web form. It is normally the label of the corresponding textbox or text view attribute.
        /// </summary>
        /// <remarks>Property' default value: empty string</remarks>
        [System.ComponentModel.DefaultValue("")]
        [NodePropertyDefinition()]
        public string Caption
        {
            get { return GetPropertyValue<string>(SDNames.CaptionProperty); }
            set { SetPropertyValue(SDNames.CaptionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the 'NoSkip'. If True, when the control appears, the previous control is not wrapped. Usually used with the InvisibleMode property when they are set to CollapseSpace.
        /// </summary>
        /// <remarks>Property' default value: False</remarks>
        [System.ComponentModel.Category(SDNames.CategoryAppearance)]
        [BaseDesignerNodeVisibleResolver(DependencyProperties.OnParentChange)]
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>(SDNames.CommonNoSkipProperty); }
            set { SetPropertyValue(SDNames.CommonNoSkipProperty, value); }
        }

        /// <summary>
        /// Gets or sets the 'InvisibleMode'. Defines the behaviour of the control when the Invisible property value of its parent or itself is set to True, for Web Panel only.
        /// </summary>
        /// <remarks>Property' default value: KeepSpace</remarks>
        [System.ComponentModel.Category(SDNames.CategoryAppearance)]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [NodePropertyDefinition()]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>(SDNames.CommonInvisibleModeProperty); }
            set { SetPropertyValue(SDNames.CommonInvisibleModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the 'LayoutSlotName'. 
        /// </summary>
        /// <remarks>Property' default value: empty string</remarks>
        [ReadOnly(true)]
        [DefaultValue("")]
        [NodePropertyDefinition()]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>(SDNames.LayoutSlotName); }
            set { SetPropertyValue(SDNames.LayoutSlotName, value); }
        }
        /// <summary>
        /// Gets or sets the 'AutoGrow'. 
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(TextblockAutoGrowProperty))]
        public bool AutoGrow
        {
            get { return TextblockAutoGrowProperty.Instance.GetValue(Attributes); }
            set { TextblockAutoGrowProperty.Instance.SetValue(Attributes, value); }
        }
        #endregion

        #region INodeIsVisibleProperty Members
        /// <summary>
        /// Checks if the specified property is visible in the property grid.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>True if the property is visible in the property grid; False if not</returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Inside a LayoutContentNode the text block only fills a slot of the layout template.
            // Appearance and state properties are hidden there, and LayoutSlotName is shown only
            // there.
            switch (propertyName)
            {
                case SDNames.CommonClassProperty:
                case SDNames.CommonInvisibleModeProperty:
                case SDNames.CommonEnabledProperty:
                case SDNames.CommonNoSkipProperty:
                case SDNames.CommonVisibleProperty:

                    // A node without a parent counts as outside layout content, so these
                    // properties stay visible.
                    return Parent == null || !(Parent is LayoutContentNode);

                case SDNames.LayoutSlotName:

                    // This is the exact opposite of the rule above. A text block shows either the
                    // appearance properties or the slot name, never both.
                    return Parent != null && Parent is LayoutContentNode;

                default:
                    return true;
            }
        }
        #endregion

        #region ISDLayoutGenerator Members
        /// <summary>
        /// Gets the layout.
        /// </summary>
        /// <param name="s">The layout size.</param>
        /// <param name="layoutRoot">The layout root.</param>
        /// <returns>Layout source code.</returns>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Generation uses this node's own caption, class, invisible mode and AutoGrow; NoSkip
            // is not passed here.
            return SDLayoutHelper.TextBlock(GetControlNameFromId(ControlsId.Textblock), Caption, true, InvisibleMode, true, Class, AutoGrow);
        }
        #endregion
        #region IDynamicLayoutContentNode Members

        /// <summary>
        /// Applies the transformation.
        /// </summary>
        /// <param name="xml">The XML of the instance of the layout being transformed.</param>
        /// <param name="layoutNode">The layout node.</param>
        /// <param name="modifiedNodes">The modified nodes.</param>
        /// <param name="layoutRoot">The layout root.</param>
        /// <param name="s">The layout size.</param>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            // The template slot is matched by InternalName against LayoutSlotName. The slot's
            // XPath expression then selects every template element this text block fills.
            LayoutDefinitionTextblockNode node = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            // A slot renamed or removed from the layout since leaves this text block out.
            if (node == null)
                return;

            // Every element that matches the XPath gets the same control name and caption, so one
            // text block can fill several places in the template.
            foreach (XmlNode xc in xml.SelectNodes(node.TextblockXpathSearchExpression))
            {
                SDLayoutHelper.SetProperty(xc, SDNames.ControlNameProperty, GetControlNameFromId(ControlsId.Textblock));
                SDLayoutHelper.SetProperty(xc, "caption", Caption);

                // Each touched element is recorded in modifiedNodes, so the caller knows which
                // template nodes this transformation changed.
                modifiedNodes.Add(xc);
            }
        }

        /// <summary>
        /// Adds the controls to transformation map.
        /// </summary>
        /// <param name="layoutNode">The layout node.</param>
        /// <param name="controlNameMap">The control name map.</param>
        /// <param name="variableNameMap">The variable name map.</param>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionTextblockNode node = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            if (node == null)
                return;
            // This maps the template slot's control name to this node's control name. An indexer
            // assignment is used, so a later mapping for the same template name replaces an
            // earlier one instead of throwing.
            controlNameMap[node.GetControlNameFromId(ControlsId.Textblock)] = GetControlNameFromId(ControlsId.Textblock);
        }

        #endregion

        /// <summary>
        /// Gets the help topic Id.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20182;
        }
    }


	/// <summary>
	///  Represents the User Region UI Pattern in the designers
	/// </summary>
	[NodeDefinition("UserRegion",
					false,
					"UserRegion",
					InternalNameDescription = "Id",
					InternalNameVisible = true)]
	[ControlDef(SDNames.UserRegionControl, ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "I_UserRegion" + SDNames.UnderScore + "{InternalName}", true)]
	[ControlDef(SDNames.PlaceHolderTextBlock, ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "I_PlaceHolderTextBlock" + SDNames.UnderScore + "{InternalName}", true)]
	public class UserRegionNode : BaseDesignerNode, ISDLayoutGenerator
	{
		/// <summary>
		/// Both ids must match the ControlDef names on UserRegionNode. The region table and its
		/// placeholder each get an "I_"-prefixed name built from InternalName.
		/// </summary>
		internal static class ControlsId
		{
			public const string UserRegion = SDNames.UserRegionControl;
			public const string PlaceHolderTextBlock = SDNames.PlaceHolderTextBlock;
		}

		/// <summary>
		/// initializes the usernode node with parent and form designer part
		/// </summary>
		/// <param name="parent"> the parent node</param>
		/// <param name="formDesignerPart"> the form designer part</param>
		public UserRegionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Gets layout
		/// </summary>
		/// <param name="s"> layout size</param>
		/// <param name="layoutRoot">the root node of the layout file</param>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The layout currently generated for the form is read so content already placed inside
			// the user region can be carried over.
			SDForm sdForm = FormDesignerPart.RootElement as SDForm;
			XmlNode layout = sdForm.GetCurrentLayoutFromXML(layoutRoot);

			StringBuilder result = new StringBuilder();

			// The same control name is used both to open the generated table and to find the
			// existing region. Renaming the node therefore stops the old content from being found.
			string controlName = GetControlNameFromId(ControlsId.UserRegion);
			result.Append(SDLayoutHelper.BeginTable(controlName, null, null));

			// The search is limited to tables whose control name equals this region's. Without a
			// current layout there is nothing to reuse.
			XmlNode userRegionTable = layout == null ? null : layout.SelectSingleNode(".//" + SDNames.TableNodeName + @"[@" + SDNames.ControlNameProperty + @"=""" + controlName + @"""]");
			if (userRegionTable != null)
			{
				// Only the inner XML is copied, because the surrounding table was already opened
				// with a fresh definition just above.
				result.Append(userRegionTable.InnerXml);
			}
			else
			{
				// A region seen for the first time gets one row and one cell with a placeholder
				// text block. That keeps the table non-empty and tells the user what to replace.
				result.Append(SDLayoutHelper.BeginTableRow());
				result.Append(SDLayoutHelper.BeginTableCell());
				// The placeholder collapses its space when invisible and is generated without the
				// enabled and visible flags that other text blocks pass as true.
				result.Append(SDLayoutHelper.TextBlock(GetControlNameFromId(ControlsId.PlaceHolderTextBlock), "User Region PlaceHolder - Replace this textblock with the section's content", false, InvisibleModeEnum.CollapseSpace, false, null));
				result.Append(SDLayoutHelper.EndTableCell());
				result.Append(SDLayoutHelper.EndTableRow());
			}

			// The table is closed in both branches, so the returned XML is always a single,
			// complete table.
			result.Append(SDLayoutHelper.EndTable());

			return result.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19931;
		}
	}
}
