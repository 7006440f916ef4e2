/*
 * Represents one attribute field of a panel and turns its settings into a layout XML fragment.
 * Settings are kept as node properties, and GetDefaultValue fills gaps from the attribute's
 * contextual title or from the parent AttributesNode. GetLayout copies a template table from the
 * layout root, then sets or removes the left and right texts, fills the field's data element, sets
 * or removes the descriptive image, and trims the column styles to the cells that remain. Both
 * image handling and column trimming look at the other children of the same parent, so the
 * fragment also depends on those nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Architecture.Common.Descriptors;
using System.Xml;
using Jalnora.Architecture.BL.Framework.Model.Layout;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Collections;
using System.ComponentModel;
using Jalnora.Common.Helpers;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef ids FieldContainer, DescriptiveImage, LeftText and RightText are the ids
	/// GetLayout passes to GetControlNameFromId when it renames the copied template's controls.
	/// </summary>
	[ControlDef(SDDesignerTypes.FieldContainer, ControlType_Enum.CONTROL, ControlVisibilityType_Enum.Hidden, "FieldContainer_{InternalName}", false)]
	[ControlDef(SDDesignerTypes.DescriptiveImage, ControlType_Enum.CONTROL, ControlVisibilityType_Enum.Hidden, "DescriptiveImage_{InternalName}", false)]
	[NodeDefinition(SDDesignerTypes.Attribute, false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties= "Attribute", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef(SDDesignerTypes.Attribute, "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[IconDef(SDDesignerTypes.NoSkipAttribute, "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef(SDDesignerTypes.Attribute, ControlType_Enum.CONTROL, ControlVisibilityType_Enum.Hidden, "Att_{InternalName}", false)]
	[ControlDef(SDDesignerTypes.LeftText, ControlType_Enum.CONTROL, ControlVisibilityType_Enum.Hidden, "LeftText_{InternalName}", false)]
	[ControlDef(SDDesignerTypes.RightText, ControlType_Enum.CONTROL, ControlVisibilityType_Enum.Hidden, "RightText_{InternalName}", false)]
	public class AttributeNode: BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, INoSkip, ISDLayoutGenerator, IGridAttributeNode, IDescriptiveImageNode
	{
		#region IconDef
		public override string ImageName
		{
			get
			{
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}
		#endregion

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption while no attribute reference is set; otherwise
				// the name is resolved through the form designer's model.
				return (Attribute == null) ? base.InternalCaption : Attribute.GetName(this.FormDesignerPart.Model);
			}
		}

		#region Properties
		/// <summary>
		/// UpdateFieldContent reads this reference's name for the data element's "attribute" value,
		/// so layout generation needs it set.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>(NodeProperties.ATTRIBUTE); }
			set { SetPropertyValue(NodeProperties.ATTRIBUTE, value); }
		}

		/// <summary>
		/// When not set explicitly, GetDefaultValue supplies the attribute's
		/// ContextualTitleProperty.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>(NodeProperties.DESCRIPTION); }
			set { SetPropertyValue(NodeProperties.DESCRIPTION, value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>(NodeProperties.DESCRIPTIVE_IMAGE); }
			set { SetPropertyValue(NodeProperties.DESCRIPTIVE_IMAGE, value); }
		}

		/// <summary>
		/// When not set explicitly, GetDefaultValue copies the enclosing AttributesNode's
		/// DescriptionsLayout.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category(CategoryAttributes.Form)]
		[NodePropertyDefinition]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>(NodeProperties.DESCRIPTION_LAYOUT); }
			set { SetPropertyValue(NodeProperties.DESCRIPTION_LAYOUT, value); }
		}

		[DefaultValue(true)]
		[Category(CategoryAttributes.Form)]
		[NodePropertyDefinition]
		public bool Visible
		{
			get { return GetPropertyValue<bool>(NodeProperties.VISIBLE); }
			set { SetPropertyValue(NodeProperties.VISIBLE, value); }
		}

		[DefaultValue(false)]
		[Category(CategoryAttributes.Form)]
		[NodePropertyDefinition]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>(NodeProperties.NO_SKIP); }
			set { SetPropertyValue(NodeProperties.NO_SKIP, value); }
		}

		/// <summary>
		/// Shown or hidden according to DescriptionLayout, through IsVisibleProperty.
		/// </summary>
		[BaseDesignerNodeVisibleResolver(NodeProperties.DESCRIPTION_LAYOUT)]
		[DefaultValue("")]
		[Category(CategoryAttributes.Form)]
		[NodePropertyDefinition]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>(NodeProperties.INVITE_MESSAGE); }
			set { SetPropertyValue(NodeProperties.INVITE_MESSAGE, value); }
		}

		[Category(CategoryAttributes.Form)]
		[BaseDesignerNodeVisibleResolver(NodeMethods.OnParentChange)]
		[NodePropertyDefinition]
		public string LeftText
		{
			get { return GetPropertyValue<string>(NodeProperties.LEFT_TEXT); }
			set { SetPropertyValue(NodeProperties.LEFT_TEXT, value); }
		}

		[Category(CategoryAttributes.Form)]
		[BaseDesignerNodeVisibleResolver(NodeMethods.OnParentChange)]
		[NodePropertyDefinition]
		public string RightText
		{
			get { return GetPropertyValue<string>(NodeProperties.RIGHT_TEXT); }
			set { SetPropertyValue(NodeProperties.RIGHT_TEXT, value); }
		}

		/// <summary>
		/// When not set explicitly, GetDefaultValue takes DefaultAttributeClass from a direct
		/// AttributesNode parent.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolverAttribute(NodeMethods.OnAddOrRemoveNode)]
		[Category(CategoryAttributes.Appearance)]
		[NodePropertyDefinition]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>(NodeProperties.CLASS); }
			set { SetPropertyValue(NodeProperties.CLASS, value); }
		}

		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category(CategoryAttributes.Appearance)]
		[NodePropertyDefinition]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}
		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Returns true only when a default was found and put in value. Each case that finds
		/// nothing breaks out to the shared tail. Description needs the reference to resolve to an
		/// Attribute. DescriptionLayout needs an AttributesNode found through GetParent. Class
		/// checks only the direct Parent, and it reports false when that parent's class is null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case NodeProperties.DESCRIPTION:
				{
					Attribute att = GetAttribute();

					if (att != null)
					{
						value = att.ContextualTitleProperty;
						return true;
					}
				}
				break;
				case NodeProperties.DESCRIPTION_LAYOUT:
				{
					AttributesNode parent = this.GetParent<AttributesNode>();
					if (parent != null)
					{
						value = parent.DescriptionsLayout;
						return true;
					}
				}
				break;
				case NodeProperties.CLASS:
					{
						if (this.Parent is AttributesNode)
						{
							value = ((AttributesNode)this.Parent).DefaultAttributeClass;
							return value != null;
						}
					}
					break;
				default:
					break;
			}

			value = null;
			// value is null here, so this always returns false.
			return value != null;
		}

		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// InviteMessage is hidden in the property grid when the InviteMessage description
		/// layout is chosen; all other properties are always shown.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if ((propertyName == NodeProperties.INVITE_MESSAGE) && (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage))
				return false;
			else
				return true;
		}
		#endregion

		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template table is found by controlName anywhere under layoutRoot; if it is
			// missing, an exception is thrown instead of returning partial XML.
			XmlNode fieldContainerNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (fieldContainerNode == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// Deep import into a new XmlDocument, so the removals and edits below change the copy
			// and leave layoutRoot untouched.
			XmlNode node = new XmlDocument().ImportNode(fieldContainerNode, true);
			// The template textblocks are looked up by the property ids LEFT_TEXT and RIGHT_TEXT,
			// then renamed to this node's control names.
			UpdateSideTextContent(node, NodeProperties.LEFT_TEXT, LeftText, GetControlNameFromId(NodeProperties.LEFT_TEXT));
			UpdateSideTextContent(node, NodeProperties.RIGHT_TEXT, RightText, GetControlNameFromId(NodeProperties.RIGHT_TEXT));
			UpdateFieldContent(node);
			UpdateDescriptiveImage(node); 
			UpdateColumnsProperty(node);
			// The container itself is renamed last, after its inner cells have been edited or
			// removed.
			SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId(SDDesignerTypes.FieldContainer));
			return node.OuterXml;
		}

		/// <summary>
		/// Reads columnsStyle as ";"-separated entries in the order image, left text, field, right
		/// text, and keeps only the entries for cells that stay. For example, "a;b;c;d" with no
		/// image on any sibling, LeftText "Name:" and an empty RightText becomes "b;c". Indexes 0
		/// to 3 are read, so a column style needs four entries. The image column is kept when any
		/// sibling has an image, which matches the cell kept by UpdateDescriptiveImage.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				string[] styles = tableNode.Attributes["columnsStyle"].Value.Split(';');
				List<string> stylesToUse = new List<string>();
				if (this.AnySiblingContainsImage())
				{
					stylesToUse.Add(styles[0]);
				}
				if (!String.IsNullOrEmpty(LeftText))
				{
					stylesToUse.Add(styles[1]);
				}
				stylesToUse.Add(styles[2]);
				if (!String.IsNullOrEmpty(RightText))
				{
					stylesToUse.Add(styles[3]);
				}

				string colString = String.Join(";", stylesToUse.ToArray());
				tableNode.Attributes["columnsStyle"].Value = colString;

			}


		}

		/// <summary>
		/// With an image set, the template image element must exist; it gets the image and this
		/// node's control name. Without one, the image element is removed. Its containing element
		/// is removed too only when no sibling has an image, so siblings that share a layout keep
		/// the same column.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode node = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", SDDesignerTypes.DescriptiveImage));
			if (DescriptiveImage != null)
			{
				if (node == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists,SDDesignerTypes.DescriptiveImage));

				SDLayoutHelper.SetProperty(node, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId(SDDesignerTypes.DescriptiveImage));
			}
			else if (node != null)
			{
				XmlNode parentNode = node.ParentNode;
				parentNode.RemoveChild(node);
				if (!AnySiblingContainsImage())
				{
					parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Control info entries go into the dictionary before the field's own settings below.
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> properties = null;
			// Create dictionary with field data
			properties = new Dictionary<string, object>();

			// add control info to the properties
			AddControlInfoToProperties(properties);

			// Overwrites the template's "&Variable" placeholder with the real attribute name.
			SDLayoutHelper.SetProperty(ref properties, "attribute", Attribute.GetName(this.FormDesignerPart.Model));

			SDLayoutHelper.SetProperty(ref properties, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref properties, "labelCaption", Description);
			// The field is always written as read-only.
			SDLayoutHelper.SetProperty(ref properties, "readonly", true);
			// The "class" key is added only when a class is set.
			if (Class != null)
				SDLayoutHelper.SetProperty(ref properties, "class", Class);
			SDLayoutHelper.SetProperty(ref properties, "visible", Visible);
			SDLayoutHelper.SetProperty(ref properties, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref properties, "inviteMessage", GetInviteMessage());
			// The template data element is identified by its placeholder attribute value; without
			// it there is nowhere to write the field, so an exception is thrown.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> entry in properties)
			{
				SDLayoutHelper.SetProperty(dataNode, entry.Key, entry.Value);
			}
		}

		/// <summary>
		/// textblockControlName is the control name in the template; controlName is the name
		/// written into the output. If content is empty, the textblock and its containing element
		/// are both removed. Unlike the image cell, this does not depend on siblings.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode,string textblockControlName, string content, string controlName)
		{
			XmlNode node = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (!String.IsNullOrEmpty(content))
			{
				if (node == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists,textblockControlName));
				SDLayoutHelper.SetProperty(node, "caption", content);
				SDLayoutHelper.SetProperty(node, "controlName", controlName);
			}			
			else if (node != null)
			{
				XmlNode parentNode = node.ParentNode;
				parentNode.RemoveChild(node);
				parentNode.ParentNode.RemoveChild(parentNode);
			}
		}

		/// <summary>
		/// With the InviteMessage layout, the Description text becomes the invite message and the
		/// InviteMessage property is ignored.
		/// </summary>
		private string GetInviteMessage()
		{
			if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return this.Description;
			else
				return this.InviteMessage;
		}
		/// <summary>
		/// An empty Description forces None whatever the layout is. For example, Description ""
		/// with layout Left gives LabelPositionEnum.None. With Description "Name" and layout Top,
		/// it gives Top. InviteMessage also gives no label, because the text goes into the invite
		/// message instead. Any other enum value throws.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			DescriptionLayoutEnum layout = DescriptionLayoutEnum.None;

			if (!String.IsNullOrEmpty(this.Description))
				layout = this.DescriptionLayout;

			switch (layout)
			{
				case DescriptionLayoutEnum.None:
				case DescriptionLayoutEnum.InviteMessage:
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Left:
					return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right:
					return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top:
					return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.Bottom:
					return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;
				default:
					break;
			}

			throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, InternalName));
		}

		private bool AnySiblingContainsImage()
		{

			// Counts only children that implement IDescriptiveImageNode and have an image set.
			// AttributeNode itself implements it, so this node can count as well.
			return Parent.Children.Where((BaseDesignerNode a) =>a is IDescriptiveImageNode).Any((BaseDesignerNode a) => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private Attribute GetAttribute()
		{
			// Returns null when the reference is unset or resolves to a KBObject that is not an
			// Attribute.
			KBObject obj = (Attribute != null) ? Attribute.GetKBObject(this.FormDesignerPart.Model) : null;
			if(obj is Attribute)
				return obj as Attribute;
			else
				return null;
		}
		#endregion

		#region Overrides of BaseDesignerNode

		public override int GetHelpPageId()
		{
			return 19988;
		}

		#endregion
	}
}
