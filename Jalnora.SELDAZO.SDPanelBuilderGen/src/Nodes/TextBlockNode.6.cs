/*
 * Defines a text block control node that renders its own layout markup and can also fill a named
 * text block slot of a layout definition. Which properties are shown depends on whether the parent
 * is a LayoutContentNode. When filling a slot, it finds the definition child named by
 * LayoutSlotName and rewrites the matching text block elements with its own control name and
 * caption. It also records the mapping from the old control name to the new one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;
using System.Xml;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Patterns;
using Jalnora.Core.UI.Properties;
using Jalnora.SELDAZO.Common.Nodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition(
		nodeName: "TextBlock",
		isFolder: false,
		imageName: "LanviRa.Resources.Icons, Textblock",
		resourcesType: typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "ControlName",
		CaptionProperties = "InternalName"
		)]
	[ControlDef(
		controlId: "Textblock",
		controlType: ControlType_Enum.Undefined,
		controlVisibility: ControlVisibilityType_Enum.Conditionally,
		namingPattern: "{InternalName}",
		generateController: false)]
	public class TextBlockNode : BaseDesignerNode, INodeIsVisibleProperty, INoSkip, ISDLayoutGenerator, IDynamicLayoutContentNode
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back to InternalInternalName when InternalName is null or empty, so a
				// blank name does not become the caption unless both are blank.
				if (string.IsNullOrEmpty(InternalName))
				{
					return InternalInternalName;
				}
				else
				{
					return InternalName;
				}
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.BaseComponent)]
		public ClassType Class
		{
			get
			{
				return base.GetPropertyValue<ClassType>("Class");
			}
			set
			{
				SetPropertyValue("Class", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Caption
		{
			get
			{
				return base.GetPropertyValue<string>("Caption");
			}
			set
			{
				SetPropertyValue("Caption", value);
			}
		}

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool NoSkip
        {
            get
            {
                return base.GetPropertyValue<bool>("NoSkip");
            }
            set
            {
                SetPropertyValue("NoSkip", value);
            }
        }
        [Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]		
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				SetPropertyValue("InvisibleMode", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get
			{
				return base.GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				SetPropertyValue("LayoutSlotName", value);
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Under a LayoutContentNode parent these five properties are hidden; under any other
			// parent they are shown.
			if (propertyName == "Visible" || propertyName == "Enabled" || propertyName == "InvisibleMode" || propertyName == "Class" || propertyName == "NoSkip")
			{
				return !(Parent is LayoutContentNode);
			}
			else if (propertyName == "LayoutSlotName")
			{
				// LayoutSlotName is shown only under a LayoutContentNode, the opposite of the
				// group above; every other property is always shown.
				return Parent is LayoutContentNode;
			}

			return true;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The markup is built from the resolved control name, Caption, InvisibleMode and
			// Class.
			return SDLayoutHelper.TextBlock(GetControlNameFromId("Textblock"), Caption, true, InvisibleMode, true, Class);
		}
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
            // Finds the slot by comparing LayoutSlotName with each child's InternalName, and the
            // first match wins. The match must be a LayoutDefinitionTextblockNode or the cast
            // throws. With no match, textBlockNode is null and the next line throws.
            LayoutDefinitionTextblockNode textBlockNode = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n=>n.InternalName == this.LayoutSlotName);
            foreach (XmlNode node in xml.SelectNodes(textBlockNode.TextblockXpathSearchExpression))
                {
                    // Each matching element gets this node's control name and caption and is added
                    // to modifiedNodes; a slot that appears several times is rewritten at every
                    // occurrence.
                    SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("Textblock"));
                    SDLayoutHelper.SetProperty(node, "caption", Caption);
                    
                    modifiedNodes.Add(node);
                }
		}
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionTextblockNode textBlockNode = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                // Maps the slot's control name to this node's control name; the indexer overwrites
                // any entry already stored under the same key.
                controlNameMap[textBlockNode.GetControlNameFromId("Textblock")] =   GetControlNameFromId("Textblock");        

        }

        public override int GetHelpPageId() { return 20182; }
    }
}
