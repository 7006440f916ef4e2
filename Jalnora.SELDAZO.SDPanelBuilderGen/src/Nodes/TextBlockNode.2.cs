/*
 * Represents a text block control in the panel designer and produces its layout output. Most
 * settings are read and written by name through the base node's property store, while AutoGrow
 * goes through a shared property object over the node's Attributes. Which settings the designer
 * shows depends on whether the parent is a LayoutContentNode. Inside such a parent, the node fills
 * a named slot of a layout definition: it rewrites the XML that the slot matches and maps the
 * slot's control name to its own.
 */
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions;
using Jalnora.Packages.Patterns;
using LanviRa.Utils;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("TextBlock", false, "Textblock", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("Textblock", ControlType_Enum.StaticContent, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}", false)]
	public class TextBlockNode : BaseDesignerNode, INodeIsVisibleProperty, INoSkip, ISDLayoutGenerator, IDynamicLayoutContentNode
	{
		/// <summary>
		/// Shows InternalName as the caption and falls back to the base caption when InternalName
		/// is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return (!string.IsNullOrEmpty(InternalName) ? InternalName : base.InternalCaption);
			}
		}

		#region Properties
		[BaseClassType(BaseClassTypesEnum.Control)]
		[DefaultResolver(typeof(Jalnora.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public ClassType Class
		{
			get
			{
				return base.GetPropertyValue<ClassType>("Class");
			}
			set
			{
				base.SetPropertyValue("Class", value);
			}
		}
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Caption
		{
			get
			{
				return base.GetPropertyValue<string>("Caption");
			}
			set
			{
				base.SetPropertyValue("Caption", value);
			}
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Appearance")]
		public bool NoSkip
		{
			get
			{
				return base.GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				base.SetPropertyValue("NoSkip", value);
			}
		}
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				base.SetPropertyValue("InvisibleMode", value);
			}
		}
		[ReadOnly(true)]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get
			{
				return base.GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				base.SetPropertyValue("LayoutSlotName", value);
			}
		}
		/// <summary>
		/// Unlike the other properties, AutoGrow is kept in Attributes through
		/// TextblockAutoGrowProperty.Instance instead of by name in the property store.
		/// </summary>
		public bool AutoGrow
		{
			get
			{
				return TextblockAutoGrowProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				TextblockAutoGrowProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		#endregion

		/// <summary>
		/// Defines which property controls visibility (while at design time)
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// These appearance settings are hidden only when the node sits directly under a
			// LayoutContentNode; with no parent they stay visible.
			if (propertyName == "Class" || propertyName == "Enabled" || propertyName == "InvisibleMode" || propertyName == "NoSkip" || propertyName == "Visible")
			{
				if (this.Parent == null)
					return true;
				return !(this.Parent is LayoutContentNode);
			}
			// LayoutSlotName follows the opposite rule: it is shown only under a
			// LayoutContentNode, and a null parent hides it.
			if (propertyName == "LayoutSlotName")
				return this.Parent != null && this.Parent is LayoutContentNode;
			// Any property not named above is always visible.
			return true;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The layout depends only on the node's own settings; the size and layout root
			// arguments are not used.
			return SDLayoutHelper.TextBlock(GetControlNameFromId("Textblock"), Caption, true, InvisibleMode, true, Class, AutoGrow);
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			// The slot is the first child of the layout definition whose InternalName equals this
			// node's LayoutSlotName.
			LayoutDefinitionTextblockNode node = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			// Each XML node matched by the slot's XPath expression gets this node's control name
			// and caption and is added to modifiedNodes, so the caller can see which nodes
			// changed.
			foreach (XmlNode child in xml.SelectNodes(node.TextblockXpathSearchExpression))
			{
                SDLayoutHelper.SetProperty(child, "controlName", base.GetControlNameFromId("Textblock"));
                SDLayoutHelper.SetProperty(child, "caption", Caption);
				modifiedNodes.Add(child);
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionTextblockNode node = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			// Maps the slot's own control name to this node's control name, replacing any earlier
			// entry with the same key.
			controlNameMap[node.GetControlNameFromId("Textblock")] = base.GetControlNameFromId("Textblock");
		}

		public override int GetHelpPageId()
		{
			return 20182;
		}
	}
}
