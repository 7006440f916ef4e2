/*
 * Represents one attribute field in a smart-device panel designer tree and turns it into layout
 * XML. Property values live in the node's property bag, and GetDefaultValue fills an unset Class,
 * Description or DescriptionLayout from the parent attributes node or from the referenced
 * attribute. GetLayout copies the FieldDefinitionTable template out of the given layout and fills
 * or strips the left and right text blocks. It then writes the field's data cell, fills or strips
 * the descriptive image, trims columnsStyle to the cells that remain and renames the container.
 * Image and column decisions also look at sibling nodes, so every field under one parent keeps the
 * image column while any of them shows an image.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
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

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[IconDefAttribute("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[ControlDefAttribute("FieldContainer", ControlType_Enum.FormSmartDevicesAPI, ControlVisibilityType_Enum.HiddenInDesignTime, "FieldContainer_{InternalName}", false)]
	[IconDefAttribute("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDefAttribute("DescriptiveImage", ControlType_Enum.FormSmartDevicesAPI, ControlVisibilityType_Enum.HiddenInDesignTime, "DescriptiveImage_{InternalName}", false)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, 
		InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDefAttribute("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDefAttribute("Attribute", ControlType_Enum.FormSmartDevicesAPI, ControlVisibilityType_Enum.HiddenInDesignTime, "Att_{InternalName}", false)]
	[ControlDefAttribute("LeftText", ControlType_Enum.FormSmartDevicesAPI, ControlVisibilityType_Enum.HiddenInDesignTime, "LeftText_{InternalName}", false)]
	[ControlDefAttribute("RightText", ControlType_Enum.FormSmartDevicesAPI, ControlVisibilityType_Enum.HiddenInDesignTime, "RightText_{InternalName}", false)]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, INoSkip, ISDLayoutGenerator, IGridAttributeNode, IDescriptiveImageNode
	{
		#region Overrides

		// The icon is chosen from Visible and NoSkip only; the required flag is always passed as
		// false.
		public override string ImageName
		{
			get
			{
				return IconHelper.GetIconNameFromProperties(isAttribute: true, visibleProperty: Visible, noSkipProperty: NoSkip, requiredProperty: false);
			}
		}

		// Shows the referenced attribute's name once one is set, and otherwise falls back to the
		// base caption.
		public override string InternalCaption
		{
			get
			{
				return (Attribute != null) ? Attribute.GetName(FormDesignerPart.Model) : base.InternalCaption;
			}
		}

		#region Properties

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		// When unset, GetDefaultValue supplies the referenced attribute's contextual title;
		// GetLabelPosition and GetInviteMessage both depend on this value.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver()]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		// An empty LeftText or RightText makes GetLayout remove the matching text block and its
		// column instead of filling them.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		// Returns true only when a default was found and stored in value. Class is read from the
		// direct parent only, while DescriptionLayout comes through GetParent, so the two lookups
		// can differ in which node they reach.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Class")
			{
				value = null;
				AttributesNode parent = Parent as AttributesNode;
				if (parent != null)
				{
					value = parent.DefaultAttributeClass;
				}
				return value != null;
			}

			// If the reference does not resolve to an attribute, control falls through to the
			// final return with value null and false.
			if (propertyName == "Description")
			{
				Jalnora.Genexus.Common.Objects.Attribute a = GetAttribute();
				if (a != null)
				{
					value = a.ContextualTitleProperty;
					return true;
				}
			}

			if (propertyName == "DescriptionLayout")
			{
				value = null;
				AttributesNode parent = base.GetParent<AttributesNode>();
				if (parent != null)
				{
					value = parent.DescriptionsLayout;
				}
				return value != null;
			}

			value = null;
			return false;
		}
		#endregion

		#endregion

		#region INodeIsVisibleProperty Members

		// InviteMessage is hidden while DescriptionLayout is InviteMessage, because
		// GetInviteMessage then uses Description instead; every other property stays visible.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "InviteMessage" && this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
			{
				return false;
			}

			return true;
		}

		#endregion

		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			XmlNode fieldContainerNode = null;

			if (tableNode != null)
			{
				// Working on a deep copy imported into a new document leaves the template under
				// layoutRoot untouched, so each call starts from the same table.
				fieldContainerNode = new XmlDocument().ImportNode(tableNode, true);

				// The side texts are handled before UpdateColumnsProperty, which drops columns by
				// the same emptiness test on LeftText and RightText, so cells and column styles
				// stay matched.
				UpdateSideTextContent(fieldContainerNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
				UpdateSideTextContent(fieldContainerNode, "RightText", RightText, GetControlNameFromId("RightText"));

				UpdateFieldContent(fieldContainerNode);
				UpdateDescriptiveImage(fieldContainerNode);
				UpdateColumnsProperty(fieldContainerNode);

				SDLayoutHelper.SetProperty(fieldContainerNode, "controlName", GetControlNameFromId("FieldContainer"));

				return fieldContainerNode.OuterXml;
			}
			else
			{
				// Thrown when the layout holds no table named FieldDefinitionTable, so no partial
				// XML is returned.
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}
		}

		// Reads columnsStyle as the image, left-text, field and right-text columns in that order.
		// It needs at least three entries, and four when RightText is set. For example, with
		// "a;b;c;d", no sibling image, LeftText "Code" and an empty RightText, the result is
		// "b;c".
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(';');
				List<string> columnsList = new List<string>();

				if (AnySiblingContainsImage())
				{
					columnsList.Add(columns[0]);
				}
				if (!string.IsNullOrEmpty(this.LeftText))
				{
					columnsList.Add(columns[1]);
				}
				columnsList.Add(columns[2]);
				if (!string.IsNullOrEmpty(this.RightText))
				{
					columnsList.Add(columns[3]);
				}

				string newColumnSize = string.Join(";", columnsList.ToArray());
				tableNode.Attributes["columnsStyle"].Value = newColumnSize;
			}
		}

		// With an image set, the template must hold a DescriptiveImage node, which gets the image
		// and this node's control name. Without one, the node is removed.
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode existingImageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			if (DescriptiveImage != null)
			{
				if (existingImageNode == null)
				{
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}

				SDLayoutHelper.SetProperty(existingImageNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(existingImageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else
			{
				if (existingImageNode != null)
				{
					XmlNode layoutGroupNode = existingImageNode.ParentNode; // Image is contained in a Layout Group
					layoutGroupNode.RemoveChild(existingImageNode);
					// This node's image is null here, so only siblings count. The group stays when
					// another sibling shows an image, which matches UpdateColumnsProperty keeping
					// the first column in that case.
					if (!AnySiblingContainsImage())
					{
						layoutGroupNode.ParentNode.RemoveChild(layoutGroupNode);
					}
				}
			}
		}

		// Lets a child ControlInfoNode add its settings to props; without such a child props is
		// left as it was.
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();

			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		// Control-info settings are gathered first and this node's own values are set after them.
		// The whole set is then written onto the template's placeholder data cell.
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();

			AddControlInfoToProperties(props);

			SDLayoutHelper.SetProperty(ref props, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			// The field is always written as read-only, whatever the other settings are.
			SDLayoutHelper.SetProperty(ref props, "readonly", true);

			// Class is only written when it resolves to a value, so a null class adds no class
			// property to the cell.
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", Class);
			}

			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The placeholder cell is found by its "&Variable" attribute value; a template without
			// it raises an exception instead of producing a field with no data cell.
			XmlNode dataCell = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataCell == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (KeyValuePair<string, object> pair in props)
			{
				SDLayoutHelper.SetProperty(dataCell, pair.Key, pair.Value);
			}
		}

		// Empty content removes both the text block and its enclosing container from the
		// grandparent. Non-empty content requires the text block to exist and sets its caption and
		// control name.
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textBlockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (string.IsNullOrEmpty(content))
			{
				if (textBlockNode != null)
				{
					XmlNode containerNode = textBlockNode.ParentNode;
					containerNode.RemoveChild(textBlockNode);
					containerNode.ParentNode.RemoveChild(containerNode);
				}
				return;
			}

			if (textBlockNode != null)
			{
				SDLayoutHelper.SetProperty(textBlockNode, "caption", content);
				SDLayoutHelper.SetProperty(textBlockNode, "controlName", controlName);
			}
			else
			{
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
			}
		}

		// With the InviteMessage layout, Description becomes the invite text; any other layout
		// uses the InviteMessage property as it is.
		private string GetInviteMessage()
		{
			if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
			{
				return Description;
			}
			return InviteMessage;
		}

		// An empty Description always gives None. Otherwise each layout maps to the same-named
		// position, for example Left to Left.
		private LabelPositionEnum GetLabelPosition()
		{
			if(String.IsNullOrEmpty(Description))
			{
				return LabelPositionEnum.None;
			}

			DescriptionLayoutEnum descriptionLayout = DescriptionLayout;
			
			switch (descriptionLayout)
			{
				case DescriptionLayoutEnum.Bottom:
					return LabelPositionEnum.Bottom;
				// Here the description is shown as the invite message, so no label is placed.
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None:
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Left:
					return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right:
					return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top:
					return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;

				default:
					// Any layout value not listed above raises an exception that names the value
					// and this node.
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}

		// Parent.Children includes this node, so its own image counts too; only children that
		// implement IDescriptiveImageNode are checked.
		private bool AnySiblingContainsImage()
		{
			List<BaseDesignerNode> ascendants = Parent.Children;

			return ascendants.Where(a => a as IDescriptiveImageNode != null).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		#endregion

		#region IR Used

		// Resolves the reference in the designer's model and returns null when it is unset or
		// resolves to something other than an attribute.
		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			if (Attribute != null)
			{
				Jalnora.Architecture.Common.Objects.KBObject kbObj = Attribute.GetKBObject(this.FormDesignerPart.Model);
				if (kbObj is Jalnora.Genexus.Common.Objects.Attribute)
					return (Jalnora.Genexus.Common.Objects.Attribute)kbObj;
			}
			return null;
		}
		#endregion

		// Returns a fixed help page id for this node type.
		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
