/*
 * A designer node binds one knowledge-base attribute into a panel layout. Its settings live in a
 * property bag behind typed accessors, and GetDefaultValue fills unset ones from the attribute or
 * from an enclosing AttributesNode. GetLayout renders the node by deep-copying the
 * FieldDefinitionTable template from the layout root. It then fills or strips the side textblocks,
 * writes the field's data properties, sets or strips the descriptive image, and trims columnsStyle
 * to the columns that remain. Image and column decisions consult sibling nodes, so fields under
 * one parent keep matching column structures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef ids FieldContainer, DescriptiveImage, LeftText and RightText are the ids
	/// GetLayout passes to GetControlNameFromId when naming the copied template elements.
	/// </summary>
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required")]
    [ControlDef("FieldContainer", ControlType_Enum.Layout, ControlVisibilityType_Enum.Visible, "FieldContainer_{InternalName}", false)]
    [ControlDef("DescriptiveImage", ControlType_Enum.Layout, ControlVisibilityType_Enum.Visible, "DescriptiveImage_{InternalName}", false)]
    [ControlDef("LeftText", ControlType_Enum.Layout, ControlVisibilityType_Enum.Visible, "LeftText_{InternalName}", false)]
    [ControlDef("RightText", ControlType_Enum.Layout, ControlVisibilityType_Enum.Visible, "RightText_{InternalName}", false)]
    [ControlDef("Attribute", ControlType_Enum.Layout, ControlVisibilityType_Enum.Visible, "Att_{InternalName}", false)]
    [IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(Icons))]
    [IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		/// <summary>
		/// The icon depends only on Visible and NoSkip; the required flag is always passed as
		/// false.
		/// </summary>
		public override string ImageName => IconHelper.GetIconNameFromProperties(isAttribute: true, Visible, NoSkip, requiredProperty: false);

		/// <summary>
		/// Falls back to the base caption while no attribute reference is set, so a new node still
		/// shows a caption.
		/// </summary>
		public override string InternalCaption => (Attribute == null) ? base.InternalCaption : Attribute.GetName((KBModel)base.FormDesignerPart.Model);

		/// <summary>
		/// Declared not-null, and UpdateFieldContent calls GetName on it without a null check.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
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
		/// An unset Description is filled by GetDefaultValue from the resolved attribute's
		/// ContextualTitleProperty.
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

		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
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
		/// An unset value comes from an enclosing AttributesNode's DescriptionsLayout through
		/// GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
		[NodePropertyDefinition]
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

		[Category("Form")]
		[NodePropertyDefinition]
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

		[DefaultValue(false)]
		[Category("Form")]
		[NodePropertyDefinition]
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
		/// Whether this appears is decided by IsVisibleProperty, which checks DescriptionLayout.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		[NodePropertyDefinition]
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

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		[NodePropertyDefinition]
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

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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
		/// An unset Class takes the DefaultAttributeClass of the direct parent, when that parent is
		/// an AttributesNode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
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
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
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
		/// Returns true only when it produced a non-null value; for unknown names and unresolved
		/// sources, value is null and the result is false.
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
				// Only the immediate parent is checked here, while DescriptionLayout below looks
				// it up through GetParent.
				if (Parent is AttributesNode)
				{
					value = (Parent as AttributesNode).DefaultAttributeClass;
				}
				// A null DefaultAttributeClass also yields false, leaving Class unset.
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
			// With the InviteMessage layout the Description itself becomes the invite message (see
			// GetInviteMessage), so a separate InviteMessage setting is hidden.
			if (propertyName == "InviteMessage" && DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
			{
				return false;
			}
			return true;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Takes the first table anywhere under the layout root whose controlName is
			// FieldDefinitionTable; without one no layout can be built.
			XmlNode xmlNode = layoutRoot.SelectSingleNode($".//table[@controlName=\"{"FieldDefinitionTable"}\"]");
			if (xmlNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}
			// Importing into a fresh XmlDocument makes a deep copy, so the removals and edits
			// below never touch the shared template.
			XmlNode xmlNode2 = new XmlDocument().ImportNode(xmlNode, deep: true);
			UpdateSideTextContent(xmlNode2, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(xmlNode2, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(xmlNode2);
			UpdateDescriptiveImage(xmlNode2);
			// Runs after the side texts and image are settled; it reads the node's properties and
			// siblings, not the edited XML.
			UpdateColumnsProperty(xmlNode2);
			// The container is renamed last, and the result is the copy serialized as an XML
			// string.
			SDLayoutHelper.SetProperty(xmlNode2, "controlName", GetControlNameFromId("FieldContainer"));
			return xmlNode2.OuterXml;
		}

		/// <summary>
		/// Expects columnsStyle to hold at least four semicolon-separated entries in the order
		/// image, left text, field, right text. For example, "10%;20%;50%;20%" with no image on any
		/// sibling, empty LeftText and RightText "kg" becomes "50%;20%".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				string[] array = tableNode.Attributes["columnsStyle"].Value.Split(';');
				List<string> list = new List<string>();
				// The image column is kept when any sibling has an image, not just this node, so
				// columns line up across the parent's fields.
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
				tableNode.Attributes["columnsStyle"].Value = string.Join(";", list.ToArray());
			}
		}

		/// <summary>
		/// When DescriptiveImage is set the template must contain the image, which gets the image
		/// and a unique control name; otherwise the image is removed.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode xmlNode = tableNode.SelectSingleNode($".//image[@controlName=\"{"DescriptiveImage"}\"]");
			if (DescriptiveImage != null)
			{
				if (xmlNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				SDLayoutHelper.SetProperty(xmlNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(xmlNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (xmlNode != null)
			{
				XmlNode parentNode = xmlNode.ParentNode;
				parentNode.RemoveChild(xmlNode);
				// The image's container is dropped only if no sibling shows an image, matching the
				// column kept or removed in UpdateColumnsProperty.
				if (!AnySiblingContainsImage())
				{
					parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
		}

		/// <summary>
		/// A ControlInfoNode child is optional; without one no control-info entries are added.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode childByType = GetChildByType<ControlInfoNode>();
			childByType?.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Collects the field's settings in a dictionary and then writes each one onto the
		/// template's data element.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);
			SDLayoutHelper.SetProperty(ref props, "attribute", Attribute.GetName((KBModel)base.FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			// The rendered field is always marked read-only.
			SDLayoutHelper.SetProperty(ref props, "readonly", true);
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", Class);
			}
			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());
			// The template marks the field slot with the placeholder attribute "&Variable"; the
			// "attribute" entry set above replaces it.
			XmlNode xmlNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (xmlNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}
			foreach (KeyValuePair<string, object> item in props)
			{
				SDLayoutHelper.SetProperty(xmlNode, item.Key, item.Value);
			}
		}

		/// <summary>
		/// With content, the named textblock must exist and gets the caption and a unique control
		/// name. Without content, the textblock and its parent element are removed unconditionally,
		/// unlike the image, which checks siblings.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode xmlNode = tableNode.SelectSingleNode($".//textblock[@controlName=\"{textblockControlName}\"]");
			if (!string.IsNullOrEmpty(content))
			{
				if (xmlNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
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

		private string GetInviteMessage()
		{
			// For the InviteMessage layout the Description is shown inside the field, and
			// GetLabelPosition returns None so it is not also shown as a label.
			return (DescriptionLayout != DescriptionLayoutEnum.InviteMessage) ? InviteMessage : Description;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// An empty description means no label, whatever the layout says.
			if (string.IsNullOrEmpty(Description))
			{
				return LabelPositionEnum.None;
			}
			DescriptionLayoutEnum descriptionLayoutEnum = DescriptionLayout;
			switch (descriptionLayoutEnum)
			{
			case DescriptionLayoutEnum.None:
			case DescriptionLayoutEnum.InviteMessage:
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
			// DescriptionLayout values not listed above are rejected with the node's internal name
			// in the message.
			default:
				throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, base.InternalName));
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Reads Parent.Children, so the node must be attached to a parent; a sibling counts
			// only if it implements IDescriptiveImageNode and has a non-null image.
			return (from a in Parent.Children.Where((BaseDesignerNode a) => a is IDescriptiveImageNode)
				where (a as IDescriptiveImageNode).DescriptiveImage != null
				select a).Any();
		}

		/// <summary>
		/// Returns null when the reference is unset, does not resolve in the model, or resolves to
		/// an object that is not an attribute.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			if (Attribute != null)
			{
				KBObject kbObject = Attribute.GetKBObject((KBModel)base.FormDesignerPart.Model);
				if (kbObject != null && kbObject is Jalnora.Genexus.Common.Objects.Attribute)
				{
					return (Jalnora.Genexus.Common.Objects.Attribute)kbObject;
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
