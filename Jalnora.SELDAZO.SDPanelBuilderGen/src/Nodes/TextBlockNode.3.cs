/*
 * Defines a textblock control whose properties are stored in the node's property bag. Placed
 * outside a LayoutContentNode, it shows appearance properties and GetLayout emits a standalone
 * textblock with its caption, invisible mode and class. Placed inside a LayoutContentNode, it
 * shows only LayoutSlotName, which names a LayoutDefinitionTextblockNode child of the layout
 * definition. ApplyTransformation then gives that slot's matching textblock elements this
 * control's name and caption. AddControlsToTransformationMap records the slot's control name
 * mapped to this control's name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Controls.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Services;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("TextBlock", false, typeof(Icons), "Textblock", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("Textblock", ControlType_Enum.Textblock, ControlVisibilityType_Enum.Default, "{InternalName}", false)]
	public class TextBlockNode : BaseDesignerNode, INodeIsVisibleProperty, INoSkip, ISDLayoutGenerator, IDynamicLayoutContentNode
	{
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty.
		/// </summary>
		public override string InternalCaption { get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; } }

		[Category("Appearance")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseClassType(BaseClassTypesEnum.Control)]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Caption
		{
			get { return GetPropertyValue<string>("Caption"); }
			set { SetPropertyValue("Caption", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// The two groups of cases are exclusive: appearance-related properties appear only
			// when the parent is absent or not a LayoutContentNode, and LayoutSlotName appears
			// only when it is one.
			switch (propertyName)
			{
				case "Enabled":
				case "InvisibleMode":
				case "Class":
				case "NoSkip":
				case "Visible":
					return Parent == null || !(Parent is LayoutContentNode);
				case "LayoutSlotName":
					return Parent != null && Parent is LayoutContentNode;
                default: return true;
			}
        }

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			return SDLayoutHelper.TextBlock(GetControlNameFromId("Textblock"), this.Caption, true, InvisibleMode, true, Class);
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			// Precondition: layoutNode must have a child whose InternalName equals LayoutSlotName,
			// and that child must be a LayoutDefinitionTextblockNode. Otherwise the cast throws,
			// or ltn is null and the next line fails.
			var ltn = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			// SelectNodes returns its matches before the loop starts, so renaming controlName
			// inside the loop does not change which nodes are visited.
			foreach (XmlNode xn in xml.SelectNodes(ltn.TextblockXpathSearchExpression))
			{
				SDLayoutHelper.SetProperty(xn, "controlName", GetControlNameFromId("Textblock"));
				SDLayoutHelper.SetProperty(xn, "caption", Caption);

				// Each rewritten element is added to modifiedNodes so the caller knows which nodes
				// this transformation touched.
				modifiedNodes.Add(xn);
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			// Same slot lookup and precondition as in ApplyTransformation.
			var ltn = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			// The indexer assigns rather than adds, so a key already in the map is overwritten
			// instead of throwing. The key is the slot's control name and the value is this node's
			// control name.
			controlNameMap[ltn.GetControlNameFromId("Textblock")] = GetControlNameFromId("Textblock");
		}

		public override int GetHelpPageId()
		{
			return 20182;
		}
    }
}
