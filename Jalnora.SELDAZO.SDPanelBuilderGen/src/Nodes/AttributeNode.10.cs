/*
 * Represents one attribute field in a panel designer and turns it into layout XML. Each setting is
 * kept in the base node's property bag. GetDefaultValue fills defaults from the referenced
 * attribute or from the parent AttributesNode. GetLayout deep-copies the template table named
 * "FieldDefinitionTable" from the layout root, then edits the copy: it fills or removes the side
 * texts, writes the field's data properties, keeps or prunes the descriptive image, trims the
 * column styles and names the container. The image cell and the image column are kept whenever any
 * child of the same parent has a descriptive image, so this node's output depends on its siblings
 * as well as its own settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Xml;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef ids LeftText, RightText, DescriptiveImage and FieldContainer are the ones
	/// GetLayout passes to GetControlNameFromId to name the controls it writes; each pattern embeds
	/// the node's InternalName.
	/// </summary>
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}", false)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[ControlDef("DescriptiveImage", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}", false)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true,
		InternalNameDescription = "Name", CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("Attribute", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "Att_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "RightText_{InternalName}", false)]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, INoSkip, ISDLayoutGenerator, IGridAttributeNode, IDescriptiveImageNode
	{
		#region Overrides
		public override string ImageName
		{
			// The icon is recomputed on every read from the current Visible and NoSkip values, so
			// it follows property edits.
			get { return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false); }
		}
		public override string InternalCaption
		{
			get
			{
				if (Attribute == null)
				{
					// This happens when the BaseDesignerNode construction is performed during the load of the form part.
					return base.InternalCaption;
				}
				// Once the reference is set, the caption is the referenced attribute's name as
				// resolved in the form part's model.
				return this.Attribute.GetName(this.FormDesignerPart.Model);
			}
		}
		#endregion

		#region BaseDesignerNode
		/// <summary>
		/// The attribute is required and must point to an existing Attribute object; GetLayout and
		/// InternalCaption read its name.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return base.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// When no value is set, GetDefaultValue supplies the referenced attribute's contextual
		/// title.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return base.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return base.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { this.SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// When no value is set, GetDefaultValue takes DescriptionsLayout from the AttributesNode
		/// returned by GetParent.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { this.SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible
		{
			get { return base.GetPropertyValue<bool>("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip
		{
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// IsVisibleProperty hides this property when DescriptionLayout is InviteMessage, because
		/// Description then serves as the invite message.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		[Category("Form")]
		public string InviteMessage
		{
			get { return base.GetPropertyValue<string>("InviteMessage"); }
			set { this.SetPropertyValue("InviteMessage", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return base.GetPropertyValue<string>("LeftText"); }
			set { this.SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get { return base.GetPropertyValue<string>("RightText"); }
			set { this.SetPropertyValue("RightText", value); }
		}

		/// <summary>
		/// When no value is set, the default comes from DefaultAttributeClass of the direct parent,
		/// and only if that parent is an AttributesNode.
		/// </summary>
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[NodePropertyDefinition]
		public ClassType Class
		{
			get { return base.GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Returns true only when a default was found. If it returns false, the caller has no value
		/// from this node. For Description, an unset or unresolvable attribute falls through to the
		/// final false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				Attribute attribute = this.GetAttribute();
				if (attribute != null)
				{
					value = attribute.ContextualTitleProperty;
					return true;
				}
			}
			else if (propertyName == "Class")
			{
				value = null;
				AttributesNode attNode = this.Parent as AttributesNode;
				if (attNode != null)
				{
					value = attNode.DefaultAttributeClass;
				}
				// The result is false when the parent is not an AttributesNode or when its default
				// class is null.
				return value != null;
			}
			else if (propertyName == "DescriptionLayout")
			{
				value = null;
				AttributesNode attNode = this.GetParent<AttributesNode>() as AttributesNode;
				if (attNode != null)
				{
					value = attNode.DescriptionsLayout;
				}
				return value != null;
			}
			// Any property name other than these three has no default here.
			value = null;
			return false;
		}
		#endregion
		
		#region INodeIsVisibleProperty Members
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "InviteMessage")
			{
				// Returns false only for the InviteMessage layout; every other property and layout
				// stays visible.
				return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? false : true;
			}

			return true;
		}

		#endregion
		#region ISDLayoutGenerator Members

		/// <summary>
		/// Throws when the layout root has no table with controlName FieldDefinitionTable. The copy
		/// is edited and returned, and the template under layoutRoot is not touched.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if(tableNode == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// Importing with deep=true into a new XmlDocument gives a full, detached copy of the
			// template, so the removals below do not change layoutRoot.
			XmlNode tableLayoutNode = new XmlDocument().ImportNode(tableNode, true) as XmlNode;
			UpdateSideTextContent(tableLayoutNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tableLayoutNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(tableLayoutNode);
			UpdateDescriptiveImage(tableLayoutNode);
			UpdateColumnsProperty(tableLayoutNode);
			SDLayoutHelper.SetProperty(tableLayoutNode, "controlName", GetControlNameFromId("FieldContainer"));
			return tableLayoutNode.OuterXml;			
		}
		#endregion

		#region Auxiliary Methods

		/// <summary>
		/// Trims columnsStyle to match the cells that remain. It expects at least four entries in
		/// the order image;left;field;right. For example, "a;b;c;d" with no image among the
		/// siblings, LeftText "x" and RightText empty becomes "b;c".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			XmlAttribute columnsStyleAttr = tableNode.Attributes["columnsStyle"];
			// When the template has no columnsStyle, the column widths are left unchanged.
			if(columnsStyleAttr == null)
				return;
			
			string[] columns = columnsStyleAttr.Value.Split(';');
			IList<string> definedColumns = new List<string>();
			// The image column depends on all of the parent's children, not just this node, so
			// attributes under one parent keep an image column even when their own image is empty.
			if(AnySiblingContainsImage())
				definedColumns.Add(columns[0]);
			if(!string.IsNullOrEmpty(LeftText))
				definedColumns.Add(columns[1]);
			definedColumns.Add(columns[2]);
			if(!string.IsNullOrEmpty(RightText))
				definedColumns.Add(columns[3]);
			string newColumnsProperty = String.Join(";", definedColumns.ToArray());
			tableNode.Attributes["columnsStyle"].Value = newColumnsProperty;
		}

		/// <summary>
		/// With an image set, the template's image control must exist; it gets the image and its
		/// control name. Without one, the image control is removed. Its enclosing cell is removed
		/// too unless another child of the parent has an image, which matches the column kept in
		/// UpdateColumnsProperty.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode	descriptiveImageNodeOriginal = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage")),
					descriptiveImageNode;

			if(DescriptiveImage != null)
			{
				if(descriptiveImageNodeOriginal == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(descriptiveImageNodeOriginal, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(descriptiveImageNodeOriginal, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if(descriptiveImageNodeOriginal != null)
			{
				// The parent of the image control is the cell that is removed when no sibling
				// needs it.
				descriptiveImageNode = descriptiveImageNodeOriginal.ParentNode;
				//remove the descriptive image node definition
				descriptiveImageNode.RemoveChild(descriptiveImageNodeOriginal);
				
				//no sibling attribute has a descriptive image, so the image cell is removed too
				if(!AnySiblingContainsImage())
				{
					descriptiveImageNode.ParentNode.RemoveChild(descriptiveImageNode);
				}
			}
		}

		/// <summary>
		/// Lets a ControlInfoNode child, if there is one, add its properties to the dictionary
		/// before UpdateFieldContent adds the fixed field properties.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
			{
				controlInfo.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Gathers the field's properties in a dictionary and then writes each one onto the
		/// template's data placeholder. readonly is always written as true, and class is written
		/// only when Class is set.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string,object> SDDataAttributes = new Dictionary<string,object>();
			
			AddControlInfoToProperties(SDDataAttributes);
			
			SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(ref SDDataAttributes, "attribute", this.Attribute.GetName(this.FormDesignerPart.Model));
			SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(ref SDDataAttributes, "labelPosition", GetLabelPosition());
			SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(ref SDDataAttributes, "labelCaption", this.Description);
			SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(ref SDDataAttributes, "readonly", true);
			
			if (Class != null)
				SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(ref SDDataAttributes, "class", Class);
						
			SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(ref SDDataAttributes, "visible", Visible);
			SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(ref SDDataAttributes, "invisibleMode", InvisibleMode);
			SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(ref SDDataAttributes, "inviteMessage", GetInviteMessage());

			// The placeholder is the data element whose attribute is "&Variable"; if it is
			// missing, an exception is thrown.
			XmlNode dataVariableNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if(dataVariableNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			
			foreach(KeyValuePair<string, object> attribute in SDDataAttributes)
			{
				SDLayoutHelper.SetProperty(dataVariableNode, attribute.Key, attribute.Value);
			}
		}

		/// <summary>
		/// With empty or null content, the textblock and its wrapping element are both removed,
		/// which matches UpdateColumnsProperty dropping that side's column. With content, the
		/// template must contain the textblock, which gets the caption and the final control name.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (string.IsNullOrEmpty(content))
			{
				if (textblockNode != null)
				{
					XmlNode textblockLayoutNode = textblockNode.ParentNode as XmlNode;
					textblockLayoutNode.RemoveChild(textblockNode);
					// The wrapping element must itself have a parent for this removal to work.
					textblockLayoutNode.ParentNode.RemoveChild(textblockLayoutNode);
				}
				return;
			}

			if (textblockNode == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

			SDLayoutHelper.SetProperty(textblockNode, "caption", content);
			SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
		}

		private string GetInviteMessage()
		{
			// With DescriptionLayout InviteMessage and Description "Name", the invite message is
			// "Name" and GetLabelPosition returns None, so the description appears only as the
			// invite.
			return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? this.Description : this.InviteMessage;
		}
		/// <summary>
		/// An empty Description forces None whatever layout is chosen; for example, Left with an
		/// empty description gives no label. A layout value not listed here throws, and the message
		/// names the layout and InternalName.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			DescriptionLayoutEnum descriptionLayoutEnum = DescriptionLayoutEnum.None;
			if(!String.IsNullOrEmpty(this.Description))
				descriptionLayoutEnum = this.DescriptionLayout;

			switch(descriptionLayoutEnum)
			{
				case DescriptionLayoutEnum.InviteMessage :
				case DescriptionLayoutEnum.None:
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Bottom :
					return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left :
					return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right :
					return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top :
					return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.PlatformDefault :
					return LabelPositionEnum.PlatformDefault;
				default :
					throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Checks every child of Parent that implements IDescriptiveImageNode, whatever its
			// concrete node type.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Returns null when the reference is unset or when it resolves to an object that is not an
		/// Attribute, so callers such as GetDefaultValue must check for null.
		/// </summary>
		private Attribute GetAttribute()
		{
			if(this.Attribute == null)
				return null;
			KBObject att = this.Attribute.GetKBObject(this.FormDesignerPart.Model);
			return att is Attribute ? att as Attribute : null;
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
