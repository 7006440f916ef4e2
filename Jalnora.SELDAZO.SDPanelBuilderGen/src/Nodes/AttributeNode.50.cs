/*
 * Turns one attribute entry of a panel designer tree into a layout XML fragment, and supplies the
 * designer with its caption, icon, defaults and which properties are visible. GetLayout copies the
 * "FieldDefinitionTable" template and trims or fills its side-text, image and field cells from the
 * node's properties. It then rewrites the columnsStyle list so the remaining columns line up with
 * the remaining cells. Defaults for Description, Class and DescriptionLayout come from the
 * referenced attribute object or from an enclosing AttributesNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("LeftText", default(ControlType_Enum), ControlVisibilityType_Enum.VisibleWhenNotEmpty, "LeftText_{InternalName}", false)]
	[ControlDef("Attribute", default(ControlType_Enum), ControlVisibilityType_Enum.VisibleWhenNotEmpty, "Att_{InternalName}", false)]
	[ControlDef("FieldContainer", default(ControlType_Enum), ControlVisibilityType_Enum.VisibleWhenNotEmpty, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", default(ControlType_Enum), ControlVisibilityType_Enum.VisibleWhenNotEmpty, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("RightText", default(ControlType_Enum), ControlVisibilityType_Enum.VisibleWhenNotEmpty, "RightText_{InternalName}", false)]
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
		/// Falls back to the base caption until an attribute is referenced; otherwise shows the
		/// attribute's name as resolved in the designer model.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (Attribute == null) 
					return base.InternalCaption;
				return Attribute.GetName(FormDesignerPart.Model);
			}
		}

		[NodePropertyDefinition(NotNull=true), KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone=false, AllowMissingObject=false)]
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
		/// With no explicit value, GetDefaultValue fills this from the referenced attribute's
		/// contextual title.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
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

		[NodePropertyDefinition(), KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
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
		/// Left unset, this takes the DescriptionsLayout of the enclosing AttributesNode through
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition, Category("Form"), BaseDesignerNodeDefaultValueResolver((string)null)]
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

		[System.ComponentModel.DefaultValue(true), NodePropertyDefinition, Category("Form")]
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

		[System.ComponentModel.DefaultValue(false), Category("Form"), NodePropertyDefinition]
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
		/// Hidden in the grid while DescriptionLayout is InviteMessage, because the Description
		/// text is then used as the invite message instead.
		/// </summary>
		[System.ComponentModel.DefaultValue(""), Category("Form"), NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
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

		[Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange"), NodePropertyDefinition]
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

		[Category("Form"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		[NodePropertyDefinition, Category("Appearance"), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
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

		[System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace), NodePropertyDefinition, Category("Appearance")]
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
		/// Returns true only when a non-null default was found. Class looks only at the direct
		/// parent, whereas DescriptionLayout asks GetParent for an AttributesNode. Any other
		/// property name yields false with a null value.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
				if (attribute != null)
				{
					value = attribute.ContextualTitleProperty;
					return true;
				}
				value = null;
				return false;
			}
			if (propertyName == "Class")
			{
				value = null;
				if (Parent is AttributesNode)
				{
					value = (Parent as AttributesNode).DefaultAttributeClass;
				}
				return value != null;
			}
			if (propertyName == "DescriptionLayout")
			{
				value = null;
				AttributesNode attributesNode = GetParent<AttributesNode>();
				if (attributesNode != null)
				{
					value = attributesNode.DescriptionsLayout;
				}
				return value != null;
			}
			value = null;
			return false;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "InviteMessage")
			{
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			return true;
		}

		/// <summary>
		/// Works on a deep copy imported into a fresh XmlDocument, so the shared template under
		/// layoutRoot is never changed. The side texts are handled before the field, and the field
		/// before the image. The column styles are rewritten last and only read node properties, so
		/// they match whichever cells the earlier steps removed.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode xmlNode = layoutRoot.SelectSingleNode(".//table[@controlName=\"FieldDefinitionTable\"]");
			if (xmlNode == null)
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}
			XmlNode xmlNode2 = new XmlDocument().ImportNode(xmlNode, true);
			UpdateSideTextContent(xmlNode2, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(xmlNode2, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(xmlNode2);
			UpdateDescriptiveImage(xmlNode2);
			UpdateColumnsProperty(xmlNode2);
			SDLayoutHelper.SetProperty(xmlNode2, "controlName", GetControlNameFromId("FieldContainer"));
			return xmlNode2.OuterXml;
		}

		/// <summary>
		/// Segments 0 to 3 of columnsStyle are read as image, left text, field and right text, so
		/// the template must hold at least four of them. Example: "a;b;c;d" with no sibling image,
		/// LeftText "Name" and an empty RightText becomes "b;c". A table without columnsStyle is
		/// left unchanged.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			XmlAttributeCollection attributes = tableNode.Attributes;
			if (attributes["columnsStyle"] == null)
			{
				return;
			}
			string[] array = attributes["columnsStyle"].Value.Split(';');
			List<string> list = new List<string>();
			// The image column is kept whenever any sibling has an image, even if this node has
			// none, so fields in the same group stay aligned.
			if (AnySiblingContainsImage())
			{
				list.Add(array[0]);
			}
			if (!string.IsNullOrEmpty(LeftText))
			{
				list.Add(array[1]);
			}
			list.Add(array[2]);
			if (!string.IsNullOrEmpty(RightText))
			{
				list.Add(array[3]);
			}
			attributes["columnsStyle"].Value = string.Join(";", list.ToArray());
		}

		/// <summary>
		/// With no image set, the image element is removed, and its parent cell goes too when no
		/// sibling needs the image column. This matches segment 0 being dropped in
		/// UpdateColumnsProperty. With an image set, the template must contain the image element,
		/// otherwise generation stops with an exception.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode xmlNode = tableNode.SelectSingleNode(".//image[@controlName=\"DescriptiveImage\"]");
			if (DescriptiveImage == null)
			{
				if (xmlNode == null)
				{
					return;
				}
				XmlNode parentNode = xmlNode.ParentNode;
				parentNode.RemoveChild(xmlNode);
				if (!AnySiblingContainsImage())
				{
					parentNode.ParentNode.RemoveChild(parentNode);
				}
				return;
			}
			if (xmlNode == null)
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
			}
			SDLayoutHelper.SetProperty(xmlNode, "image", DescriptiveImage);
			SDLayoutHelper.SetProperty(xmlNode, "controlName", GetControlNameFromId("DescriptiveImage"));
		}

		/// <summary>
		/// Nothing is added when the node has no ControlInfoNode child.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode childByType = GetChildByType<ControlInfoNode>();
			if (childByType != null)
			{
				childByType.SetControlInfoProperties(props);
			}
		}

		/// <summary>
		/// The properties are gathered into a dictionary first, starting with any ControlInfoNode
		/// values, and then written onto the template's data element. Attribute is marked NotNull,
		/// and its name is read here without a null check.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			AddControlInfoToProperties(dictionary);
			SDLayoutHelper.SetProperty(ref dictionary, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref dictionary, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref dictionary, "labelCaption", Description);
			// The generated field is always emitted as read-only.
			SDLayoutHelper.SetProperty(ref dictionary, "readonly", true);
			// The class property is written only when one is set or inherited, leaving the
			// template's own class otherwise.
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref dictionary, "class", Class);
			}
			SDLayoutHelper.SetProperty(ref dictionary, "visible", Visible);
			SDLayoutHelper.SetProperty(ref dictionary, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref dictionary, "inviteMessage", GetInviteMessage());
			// The template marks the field cell with a data element whose attribute is
			// "&Variable"; that element is the one rewritten here.
			XmlNode xmlNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (xmlNode == null)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
			}
			foreach (KeyValuePair<string, object> item in dictionary)
			{
				SDLayoutHelper.SetProperty(xmlNode, item.Key, item.Value);
			}
		}

		/// <summary>
		/// Non-empty content fills the textblock's caption and renames it, and requires the
		/// textblock to exist. Empty content removes the textblock together with its parent cell,
		/// which pairs with segment 1 or 3 being dropped from columnsStyle.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode xmlNode = tableNode.SelectSingleNode($".//textblock[@controlName=\"{textblockControlName}\"]");
			if (!string.IsNullOrEmpty(content))
			{
				if (xmlNode == null)
				{
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				SDLayoutHelper.SetProperty(xmlNode, "caption", content);
				SDLayoutHelper.SetProperty(xmlNode, "controlName", controlName);
			}
			else if (xmlNode != null)
			{
				XmlNode parentNode = xmlNode.ParentNode;
				parentNode.RemoveChild(xmlNode);
				parentNode.ParentNode.RemoveChild(parentNode);
			}
		}

		/// <summary>
		/// In InviteMessage layout the description becomes the invite text; otherwise the separate
		/// InviteMessage property is used.
		/// </summary>
		private string GetInviteMessage()
		{
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
			{
				return Description;
			}
			return InviteMessage;
		}

		/// <summary>
		/// An empty Description always gives None, whatever the layout. The InviteMessage and None
		/// layouts also give None, since no label is shown. Any layout outside the listed cases
		/// throws an exception naming the layout and the node.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			if (!string.IsNullOrEmpty(Description))
			{
				DescriptionLayoutEnum descriptionLayout = DescriptionLayout;
				switch (descriptionLayout)
				{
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
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None:
					break;
				}
			}
			return LabelPositionEnum.None;
		}

		/// <summary>
		/// Scans every child of the parent that implements IDescriptiveImageNode and reports
		/// whether any of them has an image set.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			return Parent.Children.Where((BaseDesignerNode a) => a is IDescriptiveImageNode).Any((BaseDesignerNode a) => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Returns null when no reference is set, when it resolves to nothing in the model, or when
		/// the object is not an attribute.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			KBObject kBObject = ((Attribute != null) ? Attribute.GetKBObject(FormDesignerPart.Model) : null);
			if (kBObject != null && kBObject is Jalnora.Genexus.Common.Objects.Attribute)
			{
				return (Jalnora.Genexus.Common.Objects.Attribute)kBObject;
			}
			return null;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
