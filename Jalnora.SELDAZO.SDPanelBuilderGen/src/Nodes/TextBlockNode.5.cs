/*
 * Represents a text block control on a panel, holding its caption, class, invisible mode and skip
 * flag in the property bag. GetLayout renders it as standalone textblock markup. Under a layout
 * content node it instead fills a named slot: LayoutSlotName selects the
 * LayoutDefinitionTextblockNode with that internal name, ApplyTransformation rewrites that slot's
 * textblock elements with this control's name and caption, and AddControlsToTransformationMap
 * records the slot-to-control name pair. IsVisibleProperty switches the editable properties
 * between these two uses.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Apps.UDMImportFromX;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types.SmartDevices;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Textblock", ControlType_Enum.Abstract, ControlVisibilityType_Enum.Both, "{InternalName}")]
	[NodeDefinition("TextBlock", false,
						 "LanviRa.Resources.Icons, Textblock",
						 typeof(Icons),
						InternalNameVisible = true,
						InternalNameDescription = "ControlName",
						CaptionProperties = "InternalName"
						)]
    public class TextBlockNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INodeIsVisibleProperty, INoSkip, ISDLayoutGenerator, IDynamicLayoutContentNode
	{
		#region Properties
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when InternalName is null or empty.
				return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;
			}
		}

		[Category("Appearance")]
		[DefaultValue("")]
		[DefaultResolver(typeof(Jalnora.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
		[BaseClassType(BaseClassTypesEnum.TextLabel)]
		[NodePropertyDefinition]
		public ClassType Class
		{
			get
			{
				return this.GetPropertyValue<ClassType>("Class");
			}
			set
			{
				this.SetPropertyValue("Class", value);
			}
		}

		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Caption
		{
			get { return this.GetPropertyValue<string>("Caption"); }
			set { this.SetPropertyValue("Caption", value); }
		}

		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get
			{
				return this.GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}

		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				this.SetPropertyValue("InvisibleMode", value);
			}
		}

		/// <summary>
		/// Read-only in the property grid, and shown only when the parent is a LayoutContentNode,
		/// as decided in IsVisibleProperty.
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return this.GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}
		#endregion

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			if (propertyName == "Enabled" ||
				propertyName == "Class" ||
				propertyName == "Visible" ||
				propertyName == "NoSkip" ||
				propertyName == "InvisibleMode"
				)
			{
				// With no parent these properties are shown; under a LayoutContentNode they are
				// hidden, and under any other parent they are shown.
				return this.Parent != null ? !(this.Parent is LayoutContentNode) : true;
			}
			else if (propertyName == "LayoutSlotName")
			{
				// The slot name is the reverse case: shown only under a LayoutContentNode and
				// hidden when there is no parent.
				return this.Parent != null ? (this.Parent is LayoutContentNode) : false;
			}

			return true;
		}

		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// Both parameters are ignored; the markup depends only on this node's control name,
			// caption, invisible mode and class.
			return SDLayoutHelper.TextBlock(this.GetControlNameFromId("Textblock"), this.Caption, true, this.InvisibleMode, true, this.Class);
		}

		#region Layout Transformation 
		public void ApplyTransformation(System.Xml.XmlNode xml, Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, System.Xml.XmlNode layoutRoot, Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s)
		{
			// The slot is matched by exact, case-sensitive internal name; the first child with
			// that name is taken and cast to the textblock slot type.
			LayoutDefinitionTextblockNode layoutDefinitionTextblockNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == (LayoutSlotName)) as LayoutDefinitionTextblockNode;

			// Every matching textblock element is renamed to this control and given its caption,
			// and each is added to modifiedNodes, so a slot matched twice yields two entries.
			foreach (XmlNode tb in xml.SelectNodes(layoutDefinitionTextblockNode.TextblockXpathSearchExpression))
			{
				SDLayoutHelper.SetProperty(tb, "controlName", this.GetControlNameFromId("Textblock"));
				SDLayoutHelper.SetProperty(tb, "caption", this.Caption);
				modifiedNodes.Add(tb);
			}
		}

		public void AddControlsToTransformationMap(Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionTextblockNode layoutDefinitionTextblockNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == (LayoutSlotName)) as LayoutDefinitionTextblockNode;
			// The indexer overwrites any earlier entry for the same slot control name, so the last
			// text block mapped to a slot wins.
			controlNameMap[layoutDefinitionTextblockNode.GetControlNameFromId("Textblock")] = this.GetControlNameFromId("Textblock");
		}
		#endregion

        public override int GetHelpPageId()
        {
            return 20182;
        }
    }
}
