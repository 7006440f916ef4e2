/*
 * Defines three designer nodes for SD panel layouts: a TextBlock content node and two
 * layout-definition nodes, one for a text block slot and one for an actions table. The definition
 * nodes build XPath expressions that match elements by their controlName attribute. When a
 * container lacks its element, or there is no container, they append placeholder markup.
 * TextBlockNode finds its definition slot by matching LayoutSlotName to a child's InternalName. It
 * then writes its own control name and caption into every element that the slot's XPath selects.
 * It also records its control name against the slot's control name in a shared map.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	#region cs.Textblock
	[NodeDefinition("TextBlock", false, "LanviRa.Resources.Icons, Textblock", typeof(LanviRa.Resources.Icons),
					InternalNameVisible = true,
					InternalNameDescription = "ControlName",
					CaptionProperties = "InternalName"
				   )]
	[ControlDef("Textblock", ControlType_Enum.Hidden, ControlVisibilityType_Enum.MasterControl, "{InternalName}", false)]
	public class TextBlockNode : BaseDesignerNode, INodeIsVisibleProperty, INoSkip, ISDLayoutGenerator, IDynamicLayoutContentNode
	{
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed node
		/// still shows a caption in the designer.
		/// </summary>
		public override string InternalCaption { get { return string.IsNullOrEmpty((string)this.InternalName) ? base.InternalCaption : (string)this.InternalName; } }

		/// <summary>
		/// Like the other properties below, the value is held in the node's property store under
		/// the literal key "Class", so renaming the key loses values that were saved before.
		/// </summary>
		[DefaultResolver(typeof(Artech.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
		[Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.CSS)]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[System.ComponentModel.DefaultValue("")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
		{
		    get
            {
                return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class");
            }
			set
            {
                SetPropertyValue("Class", value);
            }
		}

		[NodePropertyDefinition()]
		[System.ComponentModel.DefaultValue("")]
		public string Caption
		{
			get { return this.GetPropertyValue<string>("Caption"); }
			set { this.SetPropertyValue("Caption", value); }
		}

		/// <summary>
		/// The resolver attribute names "OnParentChange", and the property's visibility depends on
		/// the parent, as IsVisibleProperty shows.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[System.ComponentModel.DefaultValue(false)]
		public bool NoSkip
		{
			get { return this.GetPropertyValue<bool>("NoSkip"); }
            set { this.SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { this.SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Read-only in the property grid. It holds the InternalName of the definition slot that
		/// this node fills, and it is the key both transformation methods use to find that slot.
		/// </summary>
		[NodePropertyDefinition()]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return this.GetPropertyValue<string>("LayoutSlotName"); }
                set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		#region INodeIsVisibleProperty Members
		/// <summary>
		/// Splits properties by parent. Under a LayoutContentNode, the styling and visibility
		/// properties are hidden and LayoutSlotName is shown; anywhere else it is the reverse. For
		/// example, "Class" under a LayoutContentNode gives false, while "Caption" gives true under
		/// any parent.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
	public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Class":
				case "Enabled":
				case "InvisibleMode":
				case "NoSkip":
				case "Visible":
					return !(this.Parent is LayoutContentNode);
				case "LayoutSlotName":
					return this.Parent is LayoutContentNode;
				default:
					return true;
			}
		}
		#endregion

		#region Info ISDLayoutGenerator Members
		/// <summary>
		/// Builds the text block markup from this node's control name, Caption, InvisibleMode and
		/// Class through SDLayoutHelper.TextBlock.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
	public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.TextBlock(this.GetControlNameFromId("Textblock"), this.Caption, true, this.InvisibleMode, true, this.Class);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
	public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			// If no child of layoutNode has an InternalName equal to LayoutSlotName, slotNode is
			// null and the node is skipped; a child of another type
			// throws InvalidCastException here.
			var slotNode = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => (string)n.InternalName == this.LayoutSlotName);
			if (slotNode == null)
				return;
			// Each element the slot's XPath selects gets this node's control name and caption. If
			// the XPath matches nothing, the list is left unchanged.
			foreach (XmlNode xmlNode in xml.SelectNodes(slotNode.TextblockXpathSearchExpression))
			{
				Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(xmlNode, "controlName", this.GetControlNameFromId("Textblock"));
				Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(xmlNode, "caption", this.Caption);
				// modifiedNodes is supplied by the caller and only grows here, so it builds up the
				// changes across all nodes that share the list.
				modifiedNodes.Add(xmlNode);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
	public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			// Same lookup as ApplyTransformation, but with no null check, so it throws when LayoutSlotName
			// matches no Textblock slot.
			var slotNode = (LayoutDefinitionTextblockNode)layoutNode.Children.FirstOrDefault(n => (string)n.InternalName == this.LayoutSlotName);
			// The map key is the slot's control name and the value is this node's control name.
			// The indexer overwrites, so if two nodes point at the same slot, the later call wins.
			controlNameMap[slotNode.GetControlNameFromId("Textblock")] = this.GetControlNameFromId("Textblock");
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
	public override int GetHelpPageId()
		{ return 20182; }
	}
	#endregion
}

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	#region cs.Actions
	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons),
				InternalNameVisible = true,
				InternalNameDescription = "Name",
				CaptionProperties = "InternalName"
			   )]
	[ControlDef("AttributesTable", ControlType_Enum.Hidden, ControlVisibilityType_Enum.OnlyForCurrentObject, "ActionsTable_{InternalName}", true)]
	internal class LayoutDefinitionActionsNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		/// <summary>
		/// The cast assumes InternalName holds a string. A null name gives a null caption, with no
		/// fallback as in TextBlockNode.
		/// </summary>
		public override string InternalCaption { get { return (string)InternalName; } }

		/// <summary>
		/// The default action type for the actions area, Button unless set. It is read and written
		/// through the property store like the other defaults.
		/// </summary>
		[NodePropertyDefinition()]
		[System.ComponentModel.DefaultValue(ActionTypeEnum.Button)]
		public ActionTypeEnum DefaultType
		{
			get
            {
                return GetPropertyValue<ActionTypeEnum>("DefaultType");
            }
            set
            {
                SetPropertyValue("DefaultType", value);
            }
		}

		/// <summary>
		/// Unlike DefaultType, it declares no DefaultValue, so the property grid shows no
		/// reset-to-default for it.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Appearance")]
		public Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionNode.ButtonTypeEnum DefaultButtonType
		{
			get
            {
                return GetPropertyValue<ActionNode.ButtonTypeEnum>("DefaultButtonType");
            }
            set
            {
                SetPropertyValue("DefaultButtonType", value);
            }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		public Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionNode.ButtonVariantEnum DefaultVariant
		{
			get
            {
                return GetPropertyValue<ActionNode.ButtonVariantEnum>("DefaultVariant");
            }
            set
            {
                SetPropertyValue("DefaultVariant", value);
            }
		}


		#region INodeIsVisibleProperty Members
		/// <summary>
		/// Every property of this node is visible in every context.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
	public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}
		#endregion

		#region cs.Layout
		public string AttributesTableXpathSearchExpression
		{
			get { return string.Format(".//table[@controlName=\"{0}\"]", this.GetControlNameFromId("AttributesTable")); }
		}
		#endregion

		#region IDynamicLayoutDefinitionNode Members

		/// <summary>
		/// Appends markup only when there is no container, or the container has no matching table;
		/// otherwise sb is left untouched. The placeholder is a cell that wraps a table with one
		/// empty row. The Begin and End calls must stay paired and in this nesting order for the
		/// appended markup to be well formed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
	public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
		{
			if (contentContainer == null || contentContainer.SelectSingleNode(this.AttributesTableXpathSearchExpression) == null)
			{
				sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTable(this.GetControlNameFromId("AttributesTable"), null, null));
				sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableRow());
				sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableRow());
				sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTable());
				sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableCell());
			}
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
	public override int GetHelpPageId()
		{ return 20793; }
	}
	#endregion

	#region cs.Layout
	/// <summary>
	/// This node is the slot type that TextBlockNode casts to when it looks up its LayoutSlotName.
	/// </summary>
	[NodeDefinition("Textblock", false, "LanviRa.Resources.Icons, Textblock", typeof(LanviRa.Resources.Icons),
				InternalNameVisible = true,
				InternalNameDescription = "Name",
				CaptionProperties = "InternalName"
			   )]
	[ControlDef("Textblock", ControlType_Enum.Hidden, ControlVisibilityType_Enum.OnlyForCurrentObject, "Textblock_{InternalName}", true)]

	internal class LayoutDefinitionTextblockNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		public override string InternalCaption { get { return (string)InternalName; } }

		#region INodeIsVisibleProperty Members
		[MethodImpl(MethodImplOptions.NoInlining)]
	public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}
		#endregion

		#region cs.Layout
		/// <summary>
		/// Used by TextBlockNode.ApplyTransformation to find the elements it rewrites, and by the
		/// method below to test whether the slot already exists.
		/// </summary>
		public string TextblockXpathSearchExpression
		{
			get { return string.Format(".//textblock[@controlName=\"{0}\"]", this.GetControlNameFromId("Textblock")); }
		}
		#endregion

		#region IDynamicLayoutDefinitionNode Members

		/// <summary>
		/// Like the actions node, it appends only when the text block is missing from the
		/// container, or there is no container. Here the placeholder is a single cell holding a
		/// text block whose caption is the slot's InternalName.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
	public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
		{
			if (contentContainer == null || contentContainer.SelectSingleNode(this.TextblockXpathSearchExpression) == null)
			{
				sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.BeginTableCell());
				sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.TextBlock(this.GetControlNameFromId("Textblock"), (string)this.InternalName));
				sb.Append(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.EndTableCell());
			}
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
	public override int GetHelpPageId()
		{ return 20795; }
	}
	#endregion
}
