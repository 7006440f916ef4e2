/*
 * Defines a designer node for a text block that stores its settings by name in the node's property
 * bag and turns them into layout output. Which properties the designer shows depends on whether
 * the parent is a LayoutContentNode. Outside such a parent, GetLayout builds the control through
 * SDLayoutHelper. Inside one, LayoutSlotName selects the matching slot definition.
 * ApplyTransformation then rewrites that slot's XML, and AddControlsToTransformationMap records
 * the slot's control name against this node's.
 */
using System;
using System.ComponentModel;
using System.Xml;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using System.Linq;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("TextBlock", false, "Textblock", InternalNameVisible = true, 
        InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("Textblock", ControlType_Enum.Tag, ControlVisibilityType_Enum.On, 
        "{InternalName}", 
        false)]
    public class TextBlockNode : BaseDesignerNode, INodeIsVisibleProperty, INoSkip, ISDLayoutGenerator, IDynamicLayoutContentNode
    {
        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty.
        /// </summary>
        public override string InternalCaption { get { return (!string.IsNullOrEmpty(InternalName)) ? InternalName : (string)base.InternalCaption; } }

        #region Properties
        /// <summary>
        /// The default value comes from ControlClassDefaultResolver, and choices are limited to Web
        /// or Tag base classes.
        /// </summary>
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Web | BaseClassTypesEnum.Tag)]
        [Category("Appearance")]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [DefaultValue("")]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Caption
        {
            get { return GetPropertyValue<string>("Caption"); }
            set { SetPropertyValue("Caption", value); }
        }

        /// <summary>
        /// Visibility is re-resolved when the parent changes, which matters because
        /// IsVisibleProperty hides this field under a LayoutContentNode.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }


        /// <summary>
        /// Read-only in the property grid, and used to find this node's slot in the two
        /// transformation methods below.
        /// </summary>
        [NodePropertyDefinition()]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<String>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }
        
        public bool AutoGrow
        {
            // Unlike the other properties, this one goes through a shared property definition
            // instance against Attributes rather than a name string.
            get { return PropertyDefinitions.TextblockAutoGrowProperty.Instance.GetValue(Attributes); }
            set { PropertyDefinitions.TextblockAutoGrowProperty.Instance.SetValue(Attributes, value); }
        }

        #endregion

        #region INodeIsVisibleProperty

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The two groups are mutually exclusive: LayoutSlotName shows only under a
            // LayoutContentNode, while the appearance properties show only elsewhere.
            switch (propertyName)
            {
                case "LayoutSlotName":
                    return Parent is LayoutContentNode;
                case "Enabled":
                case "Class":
                case "InvisibleMode":
                case "NoSkip":
                case "Visible":
                    return !(Parent is LayoutContentNode);
                default:
                    return true;
            }
        }

        #endregion

        #region ISDLayoutGenerator Members

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The size and layoutRoot arguments are not used, so every layout size gets the same
            // markup.
            return SDLayoutHelper.TextBlock(GetControlNameFromId("Textblock"), Caption, true, InvisibleMode, true, Class, AutoGrow);
        }

        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            // Requires a child of layoutNode whose InternalName equals LayoutSlotName and which is
            // a LayoutDefinitionTextblockNode, otherwise the cast throws.
            LayoutDefinitionTextblockNode transformationNode = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            // Every node the slot's XPath matches is renamed and given this caption, and is then
            // added to modifiedNodes so the caller can tell which nodes were touched.
            foreach (XmlNode node in xml.SelectNodes(transformationNode.TextblockXpathSearchExpression))
			{
                SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("Textblock"));
                SDLayoutHelper.SetProperty(node, "caption", Caption);
                modifiedNodes.Add(node);
            }
        }

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionTextblockNode transformationNode = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            // The indexer overwrites any earlier entry for the same slot control name, and
            // variableNameMap is left unchanged because a text block has no variable.
            controlNameMap[transformationNode.GetControlNameFromId("Textblock")] = GetControlNameFromId("Textblock");
        }

        #endregion

        public override int GetHelpPageId()
        {
            // Fixed identifier passed to the help lookup for this node type.
            return 20182;
        }
    }
}
