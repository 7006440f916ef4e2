/*
 * A text block control in a panel, used in one of two ways. As a free control, GetLayout emits its
 * markup from Caption, InvisibleMode and Class. Under a LayoutContentNode, it instead fills a
 * textblock slot of a layout definition. LayoutSlotName selects the LayoutDefinitionTextblockNode
 * child of the given layout node whose InternalName matches. ApplyTransformation then rewrites
 * that slot's textblock elements with this node's control name and caption.
 * AddControlsToTransformationMap records the same renaming in a map. IsVisibleProperty shows
 * either the free-control properties or LayoutSlotName, depending on the parent.
 */
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("TextBlock", false, "LanviRa.Resources.Icons, Textblock", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("Textblock", ControlType_Enum.Common, ControlVisibilityType_Enum.Visible, "{InternalName}", false)]
    public class TextBlockNode : BaseDesignerNode, INodeIsVisibleProperty, INoSkip, ISDLayoutGenerator, IDynamicLayoutContentNode
    {
        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue("")]
        [BaseClassType(BaseClassTypesEnum.ControlBaseClass)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue("")]
        public string Caption
        {
            get
            {
                return GetPropertyValue<string>("Caption");
            }
            set
            {
                SetPropertyValue("Caption", value);
            }
        }
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(false)]
        [Category("Appearance")]
        public bool NoSkip
        {
            get
            {
                return GetPropertyValue<bool>("NoSkip");
            }
            set { SetPropertyValue("NoSkip", value); }
        }
        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        /// <summary>
        /// This value must equal the InternalName of a LayoutDefinitionTextblockNode among the
        /// layout node's children for both slot methods to find their target.
        /// </summary>
        [DefaultValue("")]
        [NodePropertyDefinition]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// For example, under a LayoutContentNode parent, "Class" is hidden and "LayoutSlotName" is
        /// shown. With no parent, "Class" is shown and "LayoutSlotName" falls through to false.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Enabled":
                case "Visible":
                case "Class":
                case "InvisibleMode":
                case "NoSkip":
                    // A node not yet attached to a parent shows these properties.
                    if (this.Parent == null)
                        return true;
                    return !(Parent is LayoutContentNode);

                case "LayoutSlotName":
                    if (Parent != null)
                        return (Parent is LayoutContentNode);
                    // Reached only when there is no parent; control leaves the switch and returns
                    // false.
                    break;

                default:
                    return true;
            }

            return false;
        }
        public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            // The control name comes from the "Textblock" control id in this class's ControlDef.
            return SDLayoutHelper.TextBlock(GetControlNameFromId("Textblock"), Caption, true, InvisibleMode, true, Class);
        }
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            // If no child has a matching name, FirstOrDefault gives null and the next line throws
            // NullReferenceException. If a matching child is another node type, the cast throws
            // InvalidCastException.
            LayoutDefinitionTextblockNode textBlockDefNode = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            // The search uses the slot's control name. Each matching element is renamed to this
            // node's control name and given its caption.
            foreach (XmlNode controlNode in xml.SelectNodes(textBlockDefNode.TextblockXpathSearchExpression))
            {
                SDLayoutHelper.SetProperty(controlNode, "controlName", GetControlNameFromId("Textblock"));
                SDLayoutHelper.SetProperty(controlNode, "caption", this.Caption);
                // Nodes are appended without a duplicate check, so the caller's list grows with
                // each match on every call.
                modifiedNodes.Add(controlNode);
            }
        }
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionTextblockNode textBlockDefNode = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            // The key is the slot's control name and the value is this node's. The indexer
            // overwrites an existing key, where Add would throw.
            controlNameMap[textBlockDefNode.GetControlNameFromId("Textblock")] = GetControlNameFromId("Textblock");
        }
        public override int GetHelpPageId() { return 20182; }
    }
}
