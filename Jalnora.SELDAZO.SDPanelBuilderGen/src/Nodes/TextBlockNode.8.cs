/*
 * Defines a text block control that works in one of two modes, chosen by whether its parent is a
 * LayoutContentNode. When standalone, GetLayout renders its own text block markup from Caption,
 * InvisibleMode and Class. Inside a LayoutContentNode, it fills a slot whose Textblock child is
 * found by matching LayoutSlotName against child InternalNames. ApplyTransformation rewrites each
 * matching textblock element in the layout XML. AddControlsToTransformationMap records the rename
 * from the slot's control name to this node's. IsVisibleProperty shows only the properties that
 * fit the current mode.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using System.ComponentModel;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("TextBlock", false, "LanviRa.Resources.Icons, Textblock", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("Textblock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Always, "{InternalName}", false)]
	public class TextBlockNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INoSkip, IDynamicLayoutContentNode
	{
		/// <summary>
		/// Falls back to the base caption when the internal name is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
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
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}
		
		/// <summary>
		/// Read-only here; it must equal the InternalName of a Textblock child of the layout node
		/// for the transformation methods to find their slot.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}
		
		/// <summary>
		/// Appearance and state properties are hidden when the node sits in a LayoutContentNode,
		/// where the slot's layout defines them. LayoutSlotName is shown only in that case.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Class":
				case "NoSkip":
				case "Visible":
				case "Enabled":
				case "InvisibleMode":
					return !(Parent is LayoutContentNode);
				case "LayoutSlotName":
					return this.Parent != null && Parent is LayoutContentNode;
				default:
					return true;
			}
		}

		/// <summary>
		/// Both the size and the layout root are ignored, so every layout size gets the same
		/// markup.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			return SDLayoutHelper.TextBlock(this.GetControlNameFromId("Textblock"), Caption, true, InvisibleMode, true, Class);
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			// If no child has the slot name, FirstOrDefault gives null and the next line throws. A
			// matching child of another node type makes the cast throw.
			var layoutTextblockNode = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			// Every matching element, not just the first, gets its controlName and caption
			// overwritten and is appended to modifiedNodes.
			foreach (XmlNode textblockNode in xml.SelectNodes(layoutTextblockNode.TextblockXpathSearchExpression))
			{
				SDLayoutHelper.SetProperty(textblockNode, "controlName", this.GetControlNameFromId("Textblock"));
				SDLayoutHelper.SetProperty(textblockNode, "caption", this.Caption);
				modifiedNodes.Add(textblockNode);
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			// The same slot lookup as ApplyTransformation, with the same exceptions when the slot
			// is missing or of another type.
			LayoutDefinitionTextblockNode layoutTextblockNode = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			// Keyed by the slot's control name; the indexer overwrites any earlier entry for that
			// key. variableNameMap is left untouched.
			controlNameMap[layoutTextblockNode.GetControlNameFromId("Textblock")] = this.GetControlNameFromId("Textblock");
		}

        /// <summary>
        /// Returns a fixed help page id.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20182;
        }
	}
}
