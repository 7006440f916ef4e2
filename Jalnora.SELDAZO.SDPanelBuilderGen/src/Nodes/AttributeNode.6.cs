/*
 * Models one attribute field of a panel design and turns it into layout XML. Its settings live in
 * the node's property bag. Defaults come from the referenced attribute and the parent
 * AttributesNode through GetDefaultValue. GetLayout copies the "FieldDefinitionTable" template out
 * of the layout, then fills or removes the side texts, field data element and descriptive image.
 * It then trims the column styles to match and returns the copy as an XML string.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Properties;
	using Artech.Genexus.Common.Exceptions;
	using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using LanviRa.Resources;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Xml;
	using Attribute = Artech.Genexus.Common.Objects.Attribute;
	/// <summary>
	/// The ControlDef ids "LeftText", "RightText", "DescriptiveImage" and "FieldContainer" are the
	/// ids that GetLayout passes to GetControlNameFromId. Each pattern embeds {InternalName}, so
	/// sibling nodes get distinct control names.
	/// </summary>
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.Grid, ControlVisibilityType_Enum.InternalUse, "FieldContainer_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Grid, ControlVisibilityType_Enum.InternalUse, "RightText_{InternalName}", false)]
	[ControlDef("Attribute", ControlType_Enum.Grid, ControlVisibilityType_Enum.InternalUse, "Att_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Grid, ControlVisibilityType_Enum.InternalUse, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Grid, ControlVisibilityType_Enum.InternalUse, "LeftText_{InternalName}", false)]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, INoSkip, ISDLayoutGenerator, IGridAttributeNode, IDescriptiveImageNode
	{
		/// <summary>
		/// The icon depends only on Visible and NoSkip, because the required flag is passed as a
		/// constant false.
		/// </summary>
		public override string ImageName => IconHelper.GetIconNameFromProperties(isAttribute: true, visibleProperty: Visible, noSkipProperty: NoSkip, requiredProperty: false);

		public override string InternalCaption
		{
			get
			{
				// Before an attribute reference is set, the caption falls back to the base caption
				// instead of a resolved attribute name.
				if (Attribute == null)
				{
					return base.InternalCaption;
				}
				return Attribute.GetName(base.FormDesignerPart.Model);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// When no explicit value is set, GetDefaultValue supplies the referenced attribute's
		/// contextual title.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			get
			{
				return base.GetPropertyValue<string>("Description");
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
				return base.GetPropertyValue<KBObjectReference>("DescriptiveImage");
			}
			set
			{
				SetPropertyValue("DescriptiveImage", value);
			}
		}

		/// <summary>
		/// The default is copied from the parent AttributesNode's DescriptionsLayout (see
		/// GetDefaultValue).
		/// </summary>
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver]
		[NodePropertyDefinition]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get
			{
				return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
			}
			set
			{
				SetPropertyValue("DescriptionLayout", value);
			}
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return base.GetPropertyValue<bool>("Visible");
			}
			set
			{
				SetPropertyValue("Visible", value);
			}
		}

		[Category("Form")]
		[DefaultValue(false)]
		[NodePropertyDefinition]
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

		/// <summary>
		/// IsVisibleProperty hides this property while DescriptionLayout is InviteMessage. In that
		/// mode GetInviteMessage uses Description instead.
		/// </summary>
		[Category("Form")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[NodePropertyDefinition]
		public string InviteMessage
		{
			get
			{
				return base.GetPropertyValue<string>("InviteMessage");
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
				return base.GetPropertyValue<string>("LeftText");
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
				return base.GetPropertyValue<string>("RightText");
			}
			set
			{
				SetPropertyValue("RightText", value);
			}
		}

		/// <summary>
		/// The default comes from the parent's DefaultAttributeClass when the immediate parent is
		/// an AttributesNode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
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
		[Category("Appearance")]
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

		/// <summary>
		/// Returns true only when it supplies a value. A Description whose reference is missing or
		/// resolves to a non-attribute falls through to the final false with a null value.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				Attribute attribute = GetAttribute();
				if (attribute != null)
				{
					value = attribute.ContextualTitleProperty;
					return true;
				}
			}
			if (propertyName == "DescriptionLayout")
			{
				AttributesNode attributesNode = base.GetParent<AttributesNode>();
				if (attributesNode != null)
				{
					value = attributesNode.DescriptionsLayout;
					return true;
				}
			}
			if (propertyName == "Class")
			{
				// This uses the immediate Parent, not GetParent. A non-AttributesNode parent or a
				// null DefaultAttributeClass yields null, so the method reports no default.
				value = ((base.Parent as AttributesNode)?.DefaultAttributeClass);
				return value != null;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Every property is visible except InviteMessage, and that one is hidden only while the
		/// description itself acts as the invite message.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
			{
				return true;
			}
			return false;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template table is located by controlName. If the layout lacks it, a designer
			// exception is thrown rather than returning partial XML.
			XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (xmlNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}
			// ImportNode with deep copying produces an independent copy in a new document, so
			// every edit below leaves the template in layoutRoot unchanged.
			XmlNode xmlNode2 = new XmlDocument().ImportNode(xmlNode, deep: true);
			UpdateSideTextContent(xmlNode2, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(xmlNode2, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(xmlNode2);
			UpdateDescriptiveImage(xmlNode2);
			// The column styles are rebuilt after the cells are filled or removed, from the same
			// LeftText, RightText and sibling-image conditions that decide which cells remain.
			UpdateColumnsProperty(xmlNode2);
			SDLayoutHelper.SetProperty(xmlNode2, "controlName", GetControlNameFromId("FieldContainer"));
			return xmlNode2.OuterXml;
		}

		/// <summary>
		/// Assumes columnsStyle holds four ';'-separated entries in the order image, left text,
		/// field, right text, and keeps only the columns that will exist. For example, "a;b;c;d"
		/// with no sibling image, LeftText "Name:" and an empty RightText becomes "b;c". The field
		/// column is always kept.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
			{
				return;
			}
			string[] array = tableNode.Attributes["columnsStyle"].Value.Split(';');
			List<string> list = new List<string>();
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
			string value = string.Join(";", list.ToArray());
			tableNode.Attributes["columnsStyle"].Value = value;
		}

		/// <summary>
		/// With no image set, the image element is removed. Its enclosing element goes too unless
		/// some sibling still has an image, which matches the image column kept in
		/// UpdateColumnsProperty.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode xmlNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (DescriptiveImage == null)
			{
				if (xmlNode == null)
				{
					return;
				}
				XmlNode parentNode = xmlNode.ParentNode;
				parentNode.RemoveChild(xmlNode);
				// This node's own DescriptiveImage is null here, so only other siblings can keep
				// the enclosing element alive.
				if (!AnySiblingContainsImage())
				{
					parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
			else
			{
				if (xmlNode == null)
				{
					// When an image is set, the template must contain the image element, otherwise
					// generation fails.
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				SDLayoutHelper.SetProperty(xmlNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(xmlNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
		}

		/// <summary>
		/// The ControlInfoNode child is optional; when it is absent, the dictionary is left
		/// unchanged.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode childByType = GetChildByType<ControlInfoNode>();
			if (childByType != null)
			{
				childByType.SetControlInfoProperties(props);
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			// Control-info entries are added first, before the attribute, label and visibility
			// entries that follow.
			AddControlInfoToProperties(dictionary);
			SDLayoutHelper.SetProperty(ref dictionary, "attribute", Attribute.GetName(base.FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref dictionary, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref dictionary, "labelCaption", Description);
			// The field is always written as read-only.
			SDLayoutHelper.SetProperty(ref dictionary, "readonly", true);
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref dictionary, "class", Class);
			}
			SDLayoutHelper.SetProperty(ref dictionary, "visible", Visible);
			SDLayoutHelper.SetProperty(ref dictionary, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref dictionary, "inviteMessage", GetInviteMessage());
			// The template's data element is found by its "&Variable" attribute value, and every
			// collected entry is then written onto that single element.
			XmlNode xmlNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (xmlNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}
			foreach (KeyValuePair<string, object> item in dictionary)
			{
				SDLayoutHelper.SetProperty(xmlNode, item.Key, item.Value);
			}
		}

		/// <summary>
		/// An empty or null text removes both the textblock and its parent element, so no empty
		/// side cell remains. A non-empty text requires the textblock to exist and sets its caption
		/// and control name.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode xmlNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (string.IsNullOrEmpty(content))
			{
				if (xmlNode == null)
				{
					return;
				}
				XmlNode parentNode = xmlNode.ParentNode;
				parentNode.RemoveChild(xmlNode);
				parentNode.ParentNode.RemoveChild(parentNode);
				return;
			}
			if (xmlNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
			}
			SDLayoutHelper.SetProperty(xmlNode, "caption", content);
			SDLayoutHelper.SetProperty(xmlNode, "controlName", controlName);
		}

		/// <summary>
		/// In InviteMessage layout the Description doubles as the invite message; in any other
		/// layout the explicit InviteMessage is used.
		/// </summary>
		private string GetInviteMessage()
		{
			if (DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
			{
				return InviteMessage;
			}
			return Description;
		}

		/// <summary>
		/// An empty Description always yields None, whatever the layout. For example, Description
		/// "Customer" with layout Left gives Left, while Description "" with layout Top gives None.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			DescriptionLayoutEnum descriptionLayoutEnum = default(DescriptionLayoutEnum);
			if (!string.IsNullOrEmpty(Description))
			{
				descriptionLayoutEnum = DescriptionLayout;
				switch (descriptionLayoutEnum)
				{
				case DescriptionLayoutEnum.Bottom:
					return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left:
					return LabelPositionEnum.Left;
				// In InviteMessage layout no separate label is drawn, because the description is
				// shown as the invite message instead.
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None:
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Right:
					return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top:
					return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;
				// Any DescriptionLayout value without a mapping aborts generation, naming the
				// value and this node.
				default:
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, base.InternalName));
				}
			}
			return LabelPositionEnum.None;
		}

		/// <summary>
		/// Scans all children of the parent, including this node, and is true when any
		/// IDescriptiveImageNode among them has a non-null DescriptiveImage.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			return base.Parent.Children.Where((BaseDesignerNode a) => a is IDescriptiveImageNode).Any((BaseDesignerNode a) => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Resolves the reference through the form designer's model. It returns null when no
		/// reference is set or when the resolved object is not an Attribute.
		/// </summary>
		private Attribute GetAttribute()
		{
			if (Attribute != null)
			{
				KBObject kBObject = Attribute.GetKBObject(base.FormDesignerPart.Model);
				if (kBObject is Attribute)
				{
					return (Attribute)kBObject;
				}
			}
			return null;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
