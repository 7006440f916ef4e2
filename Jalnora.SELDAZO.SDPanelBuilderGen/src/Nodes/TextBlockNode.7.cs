/*
 * Defines a text block control node whose caption, class, no-skip and invisible-mode settings live
 * in the node's property bag. On its own it renders its text block through GetLayout. Placed under
 * a LayoutContentNode, it is bound instead to the layout slot named by LayoutSlotName. In that
 * case ApplyTransformation rewrites the slot's textblock elements with this node's control name
 * and caption, and AddControlsToTransformationMap maps the slot's control name to this node's.
 * IsVisibleProperty changes which properties the designer shows depending on the parent.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Reference;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.MultiResolution;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using GarmeLin.WorkWithDevices.SDPanel;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Traits;
using Jalnora.SELDAZO.ObjectDesigner.Object;
using System.Linq;
using System.Xml;
using Artech.Genexus.Common.Resolvers;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Converters;
using Jalnora.SELDAZO.ObjectDesigner.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("TextBlock", false, "LanviRa.Resources.Icons, Textblock", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("Textblock", ControlType_Enum.TableCell, ControlVisibilityType_Enum.Invisible, "{InternalName}", false)]
    public class TextBlockNode : BaseDesignerNode, INodeIsVisibleProperty, INoSkip, ISDLayoutGenerator, IDynamicLayoutContentNode
    {
        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty.
        /// </summary>
        public override string InternalCaption { get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; } }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [DefaultValue("")]
        [BaseClassType(BaseClassTypesEnum.WorkPanelFullItemCaption)]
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


        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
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
        /// Must equal the InternalName of a LayoutDefinitionTextblockNode child of the layout node
        /// passed to the transformation methods, because they dereference the looked-up child
        /// without a null check.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Styling properties and the slot name are never shown together: with a null parent,
            // Class and the others show while LayoutSlotName is hidden, and under a
            // LayoutContentNode it is the reverse; any other parent behaves like a null parent.
            switch (propertyName)
            {
                case "Class":
                case "Visible":
                case "NoSkip":
                case "Enabled":
                case "InvisibleMode":
                    return Parent == null ? true : !(Parent is LayoutContentNode);
                case "LayoutSlotName":
                    return Parent == null ? false : Parent is LayoutContentNode;
                default:
                    return true;
            }
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {        
            // The size and layout root arguments are not used; the markup depends only on the
            // control name, Caption, InvisibleMode and Class.
            return SDLayoutHelper.TextBlock(GetControlNameFromId("Textblock"), Caption, true, InvisibleMode, true, Class);
        }

        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            //set controlName and caption properties to xml layout nodes.
            LayoutDefinitionTextblockNode textblockNode = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            // SelectNodes returns every match, so each copy of the slot's textblock in the layout
            // gets this node's control name and caption and is added to modifiedNodes.
            foreach (XmlNode node in xml.SelectNodes(textblockNode.TextblockXpathSearchExpression))
            {
                SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("Textblock"));
                SDLayoutHelper.SetProperty(node, "caption", Caption);
                modifiedNodes.Add(node);
            }
        }

        public void AddControlsToTransformationMap(Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionTextblockNode textblockNode = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            // The indexer overwrites an existing key instead of throwing, so a repeated slot
            // control name keeps the last mapping written.
            controlNameMap[textblockNode.GetControlNameFromId("Textblock")] = GetControlNameFromId("Textblock");
        }

        public override int GetHelpPageId() { return 20182; }
    }

}
