/*
 * Builds and configures one attribute field inside a panel designer, keeping every setting in the
 * node's property bag through GetPropertyValue and SetPropertyValue. Defaults come from
 * GetDefaultValue, which reads the parent AttributesNode or the referenced attribute. GetLayout
 * deep-copies the layout's "FieldDefinitionTable" template and edits the copy in a fixed sequence:
 * it fills or strips the left and right side texts, writes the field data, fills or strips the
 * descriptive image, rewrites the column styles, and finally renames the container. Several steps
 * read sibling nodes through Parent, so the node must be attached to a parent before a layout is
 * generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using System.ComponentModel;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control ids declared here ("FieldContainer", "DescriptiveImage", "LeftText",
	/// "RightText") are the same ids that GetLayout passes to GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties="Attribute",
		ImageProperties="NoSkip:Visible:Required")]
	 [ControlDef("FieldContainer", ControlType_Enum.ControlContainer, ControlVisibilityType_Enum.ShowControlNameInProps, "FieldContainer_{InternalName}" )]
	 [ControlDef("DescriptiveImage", ControlType_Enum.ControlContainer, ControlVisibilityType_Enum.ShowControlNameInProps, "DescriptiveImage_{InternalName}" )]
	 [ControlDef("LeftText", ControlType_Enum.ControlContainer, ControlVisibilityType_Enum.ShowControlNameInProps, "LeftText_{InternalName}" )]
	 [ControlDef("RightText", ControlType_Enum.ControlContainer, ControlVisibilityType_Enum.ShowControlNameInProps, "RightText_{InternalName}" )]
	 [ControlDef("Attribute", ControlType_Enum.ControlContainer, ControlVisibilityType_Enum.ShowControlNameInProps, "Att_{InternalName}" )]
	 [IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	 [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(LanviRa.Resources.Icons))]
	 [IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}

		/// <summary>
		/// With no attribute referenced, the caption falls back to the base caption; otherwise it
		/// is the attribute's name as resolved against the designer model.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (this.Attribute == null)
				{
					return base.InternalCaption;
				}
				else
				{
					return Attribute.GetName(this.FormDesignerPart.Model);
				}
			}
		}

		/// <summary>
		/// The reference is declared non-null with no "none" option, and UpdateFieldContent calls
		/// GetName on it without a null check.
		/// </summary>
		[NodePropertyDefinition(NotNull=true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone=false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// The default is recomputed when the parent changes; GetDefaultValue supplies the
		/// referenced attribute's ContextualTitleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			get
			{
				return GetPropertyValue<string>("Description");
			}
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DescriptiveImage");
			}
			set
			{
				SetPropertyValue("DescriptiveImage", value);
			}
		}

		/// <summary>
		/// The default comes from GetDefaultValue, which copies the parent AttributesNode's
		/// DescriptionsLayout.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get
			{
				return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
			}
			set
			{
				SetPropertyValue("DescriptionLayout", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return GetPropertyValue<bool>("Visible");
			}
			set
			{
				SetPropertyValue("Visible", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get
			{
				return GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				SetPropertyValue("NoSkip", value);
			}
		}

		/// <summary>
		/// The visibility of this property follows DescriptionLayout: IsVisibleProperty hides it
		/// while the layout is InviteMessage, because GetInviteMessage then uses Description
		/// instead.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage
		{
			get
			{
				return GetPropertyValue<string>("InviteMessage");
			}
			set
			{
				SetPropertyValue("InviteMessage", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
			get
			{
				return GetPropertyValue<string>("LeftText");
			}
			set
			{
				SetPropertyValue("LeftText", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get
			{
				return GetPropertyValue<string>("RightText");
			}
			set
			{
				SetPropertyValue("RightText", value);
			}
		}

		/// <summary>
		/// The default is re-resolved when nodes are added or removed, and is taken from the
		/// parent's DefaultAttributeClass.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		public ClassType Class
		{
			get
			{
				return GetPropertyValue<ClassType>("Class");
			}
			set
			{
				SetPropertyValue("Class", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				SetPropertyValue("InvisibleMode", value);
			}
		}

		/// <summary>
		/// Returns true only when a default was found, with the value in the out parameter; any
		/// other property name yields null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "DescriptionLayout")
			{				
				value = null;
				// DescriptionLayout looks up its AttributesNode through GetParent, while Class
				// below accepts only a direct Parent of that type.
				AttributesNode parent = this.GetParent<AttributesNode>();
				if (parent != null)
				{
					value = parent.DescriptionsLayout;
				}
				return value != null;
			}

			if (propertyName == "Class")
			{
				value = null;
				if (!(this.Parent is AttributesNode))
				{
					return false;
				}
				value = ((AttributesNode) this.Parent).DefaultAttributeClass;
				return value!=null;
			}
			else if (propertyName == "Description")
			{
				// For Description, the result is true whenever the reference resolves to an
				// Attribute, whatever the title holds.
				Attribute attribute = GetAttribute();
				if (attribute == null)
				{
					value = null;
					return false;
				}
				value = attribute.ContextualTitleProperty;
				return true;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// InviteMessage is the only property that can be hidden. For example, with
		/// DescriptionLayout set to InviteMessage the field is hidden, and a Description of "Name"
		/// becomes the invite message.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return (propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template is looked up anywhere under layoutRoot by its controlName; if no such
			// table exists, generation fails with an exception.
			XmlNode node = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

			if (node == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			// ImportNode with deep set to true copies the whole subtree into a new document, so
			// the edits below never modify layoutRoot.
			XmlNode attNode = new XmlDocument().ImportNode(node, true);

			UpdateSideTextContent(attNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(attNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(attNode);
			UpdateDescriptiveImage(attNode);
			UpdateColumnsProperty(attNode);
			// The container's controlName is set on the copied table root itself, after its
			// contents have been updated.
			SDLayoutHelper.SetProperty(attNode, "controlName", GetControlNameFromId("FieldContainer"));

			return attNode.OuterXml;
		}

		/// <summary>
		/// The template's columnsStyle holds semicolon-separated entries at fixed indexes: 0 image,
		/// 1 left text, 2 field, 3 right text. For example, "20;30;40;10" with no images, empty
		/// LeftText and RightText "kg" becomes "40;10". Only the indexes of kept columns are read,
		/// so the template must supply those.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
			{
				return;
			}

			string[] styles = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });
			List<string> columnStyles = new List<string>();

			// The image column is kept when any child of the parent, this node included, has a
			// descriptive image; this matches the test UpdateDescriptiveImage uses to keep the
			// image cell.
			if (AnySiblingContainsImage())
			{
				columnStyles.Add(styles[0]);
			}

			if (!string.IsNullOrEmpty(LeftText))
			{
				columnStyles.Add(styles[1]);
			}

			columnStyles.Add(styles[2]);

			if (!string.IsNullOrEmpty(RightText))
			{
				columnStyles.Add(styles[3]);
			}
			
			tableNode.Attributes["columnsStyle"].Value = string.Join(";", columnStyles.ToArray());
		}
		/// <summary>
		/// When an image is set, its placeholder must exist and receives the image and control
		/// name. Otherwise the placeholder is removed, and its container goes too unless some child
		/// of the parent still shows an image.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode node = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			if (DescriptiveImage != null)
			{
				if (node == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}

				SDLayoutHelper.SetProperty(node, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (node != null)
			{
				XmlNode textNode = node.ParentNode;

				textNode.RemoveChild(node);

				if (!(AnySiblingContainsImage()))
				{
					textNode.ParentNode.RemoveChild(textNode);
				}
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Properties from an optional ControlInfoNode child are added first, before the field
			// settings below.
			ControlInfoNode node = this.GetChildByType<ControlInfoNode>();
			if (node != null)
			{
				node.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// Builds the field's settings in a dictionary, then writes each entry onto the template's
		/// data element marked with attribute "&amp;Variable"; the element must exist or an
		/// exception is thrown.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();

			AddControlInfoToProperties(dict);
			SDLayoutHelper.SetProperty(ref dict, "attribute", Attribute.GetName(this.FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref dict, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref dict, "labelCaption", Description);
			// The field is always emitted read-only, and the class is written only when one is
			// set.
			SDLayoutHelper.SetProperty(ref dict, "readonly", true);
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref dict, "class", Class);
			}
			SDLayoutHelper.SetProperty(ref dict, "visible", Visible);
			SDLayoutHelper.SetProperty(ref dict, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref dict, "inviteMessage", GetInviteMessage());

			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

			if (dataNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (KeyValuePair<string, object> item in dict)
			{
				SDLayoutHelper.SetProperty(dataNode, item.Key, item.Value);
			}
		}

		/// <summary>
		/// Empty content removes the textblock together with its enclosing element, and a missing
		/// textblock is tolerated in that case. Non-empty content requires the textblock to exist,
		/// and sets its caption and control name.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode node = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (string.IsNullOrEmpty(content))
			{
				if (node == null)
				{
					return;
				}

				// The textblock's parent is removed from its own parent, so the whole cell that
				// held the text disappears, not just the text.
				XmlNode parent = node.ParentNode;	
				parent.RemoveChild(node);
				parent.ParentNode.RemoveChild(parent);
			}
			else
			{
				if (node == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}

				SDLayoutHelper.SetProperty(node, "caption", content);
				SDLayoutHelper.SetProperty(node, "controlName", controlName);
			}
		}

		/// <summary>
		/// In InviteMessage layout the description doubles as the invite text; in every other
		/// layout the separate InviteMessage property is used.
		/// </summary>
		private string GetInviteMessage()
		{
			return (DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage);
		}

		/// <summary>
		/// An empty Description forces no label whatever the layout. InviteMessage also maps to no
		/// label, because that text appears inside the field. For example, Description "Price" with
		/// layout Left gives Left, and an unlisted enum value throws.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			DescriptionLayoutEnum layout;
			if (string.IsNullOrEmpty(Description))
			{
				return LabelPositionEnum.None;
			}
			else
			{
				layout = DescriptionLayout;
			}

			switch (layout)
			{
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None:
					return LabelPositionEnum.None;

				case DescriptionLayoutEnum.Bottom:
					return LabelPositionEnum.Bottom;

				case DescriptionLayoutEnum.Left:
					return LabelPositionEnum.Left;

				case DescriptionLayoutEnum.Right:
					return LabelPositionEnum.Right;

				case DescriptionLayoutEnum.Top:
					return LabelPositionEnum.Top;

				case DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;

				default:
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node, so its own DescriptiveImage counts too.
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Resolves the reference against the model and returns null when there is no reference or
		/// when it resolves to something other than an Attribute.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			KBObject attribute = null;

			if (this.Attribute != null)
			{
				attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model);
			}

			if (attribute != null && attribute is Attribute)
			{
				return (Attribute)attribute;
			}

			return null;
		}

		public override int GetHelpPageId()
		{
			return 19988; //AttributeNode
		}
	}
}
