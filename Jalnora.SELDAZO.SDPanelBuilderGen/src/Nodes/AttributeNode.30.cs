/*
 * A designer tree node that binds one knowledge-base attribute to a smart-device panel. It keeps
 * its settings in the base property bag. It supplies defaults from the referenced attribute and
 * its AttributesNode parent, and it hides InviteMessage in the property grid when the description
 * already serves as the invite text. GetLayout deep-copies the "FieldDefinitionTable" template
 * table and fills in or removes its side texts, data element and descriptive image. It then trims
 * the table's columnsStyle to the columns that remain, renames the container, and returns the
 * resulting XML string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef ids "FieldContainer", "DescriptiveImage", "LeftText" and "RightText" are the
	/// ids that GetLayout and its helpers pass to GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("FieldContainer", ControlType_Enum.Element, ControlVisibilityType_Enum.LAYOUT, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Element, ControlVisibilityType_Enum.LAYOUT, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Element, ControlVisibilityType_Enum.LAYOUT, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Element, ControlVisibilityType_Enum.LAYOUT, "RightText_{InternalName}", false)]
	[ControlDef("Attribute", ControlType_Enum.Element, ControlVisibilityType_Enum.LAYOUT, "Att_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		// Image on Treeview
		public override string ImageName { get { return IconHelper.GetIconNameFromProperties(isAttribute: true, visibleProperty: Visible, noSkipProperty: NoSkip, requiredProperty: false); } }
		/// <summary>
		/// With no attribute referenced, the base caption is shown; otherwise the name is resolved
		/// against the designer part's model.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (Attribute == null)
					return base.InternalCaption;

				return Attribute.GetName(this.FormDesignerPart.Model);
			}
		}


		#region Properties
		// Common collection of Properties
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get
			{
				// Each property reads and writes the base property bag under a key equal to its
				// own name, and GetDefaultValue and IsVisibleProperty compare against those same
				// key strings.
				return base.GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				base.SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// For this key, GetDefaultValue supplies the referenced attribute's
		/// ContextualTitleProperty.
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
				base.SetPropertyValue("Description", value);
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
				base.SetPropertyValue("DescriptiveImage", value);
			}
		}

		/// <summary>
		/// GetDefaultValue takes this value from the AttributesNode ancestor's DescriptionsLayout;
		/// when it is InviteMessage, the description becomes the invite text and no label is
		/// emitted.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[System.ComponentModel.Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get
			{
				return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
			}
			set
			{
				base.SetPropertyValue("DescriptionLayout", value);
			}

		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[System.ComponentModel.DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return base.GetPropertyValue<bool>("Visible");
			}
			set
			{
				base.SetPropertyValue("Visible", value);
			}

		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[System.ComponentModel.DefaultValue(false)]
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

		/// <summary>
		/// This is hidden by IsVisibleProperty while DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then emits Description instead.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Form")]
		public string InviteMessage
		{
			get
			{
				return base.GetPropertyValue<string>("InviteMessage");
			}
			set
			{
				base.SetPropertyValue("InviteMessage", value);
			}
		}

		/// <summary>
		/// When this is empty, GetLayout removes the textblock and its parent element and drops
		/// column 1 from columnsStyle; RightText does the same for column 3.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Form")]
		public string LeftText
		{
			get
			{
				return base.GetPropertyValue<string>("LeftText");
			}
			set
			{
				base.SetPropertyValue("LeftText", value);
			}

		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Form")]
		public string RightText
		{
			get
			{
				return base.GetPropertyValue<string>("RightText");
			}
			set
			{
				base.SetPropertyValue("RightText", value);
			}

		}

		/// <summary>
		/// GetDefaultValue takes this from the direct parent's DefaultAttributeClass, and
		/// UpdateFieldContent writes it only when it is non-null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[System.ComponentModel.Category("Appearance")]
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

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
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
		#endregion Properties

		/// <summary>
		/// Returns true only when a default was found, and value is null on every false path.
		/// Description fails when no reference is set or the object is not an Attribute. The Class
		/// branch checks only the direct Parent, and it treats a null DefaultAttributeClass as not
		/// found.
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
				value = null;
			}
			else if (propertyName == "DescriptionLayout")
			{
				AttributesNode attributesNode = base.GetParent<AttributesNode>();
				if (attributesNode != null)
				{
					value = attributesNode.DescriptionsLayout;
					return true;
				}
				value = null;
			}
			else if (propertyName == "Class")
			{
				value = null;
				if ((Parent as AttributesNode) != null)
					value = (Parent as AttributesNode).DefaultAttributeClass;
				return value != null;
			}
			else
			{
				value = null;
			}

			return false;
		}

		/// <summary>
		/// Every property other than InviteMessage is visible; InviteMessage is visible unless the
		/// layout is InviteMessage.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return (propertyName != "InviteMessage") || (DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
		}

		/// <summary>
		/// The template lookup happens before any renaming, and the container's controlName is
		/// replaced last. A missing template table throws SDPanelDesignerException.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode table = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (table == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// ImportNode with deep set to true copies the table into a fresh document, so the
			// edits below leave layoutRoot untouched.
			XmlNode tableNode = new XmlDocument().ImportNode(table, true);

			UpdateSideTextContent(tableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));

			UpdateSideTextContent(tableNode, "RightText", RightText, GetControlNameFromId("RightText"));

			UpdateFieldContent(tableNode);

			UpdateDescriptiveImage(tableNode);

			UpdateColumnsProperty(tableNode);

			SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("FieldContainer"));

			return tableNode.OuterXml;
		}

		/// <summary>
		/// Expects at least four semicolon-separated entries, in the order image, left text, field
		/// and right text. Column 2 is always kept. Example: "20%;10%;60%;10%" with no image
		/// anywhere among the siblings, LeftText "Qty" and an empty RightText gives "10%;60%".
		/// Without a columnsStyle attribute, the table is left unchanged.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			var tableNodeAttributes = tableNode.Attributes;
			if (tableNodeAttributes["columnsStyle"] == null)
			{
				return;
			}
			var columnsValue = tableNodeAttributes["columnsStyle"].Value;
			var columns = columnsValue.Split(new[] { ';' });
			var columnsList = new List<string>();
			// Column 0 follows all siblings rather than this node alone, matching
			// UpdateDescriptiveImage, which keeps the image's container while any sibling has an
			// image.
			if (AnySiblingContainsImage())
			{
				columnsList.Add(columns[0]);
			}
			if (!string.IsNullOrEmpty(LeftText))
			{
				columnsList.Add(columns[1]);
			}
			columnsList.Add(columns[2]);
			if (!string.IsNullOrEmpty(RightText))
			{
				columnsList.Add(columns[3]);
			}
			var updatedColumnsValue = string.Join(";", columnsList.ToArray());
			tableNodeAttributes["columnsStyle"].Value = updatedColumnsValue;
		}

		/// <summary>
		/// With an image set, the template image element must exist and gets the image and the
		/// control name. Without one, the element is removed, and its parent is removed too when no
		/// sibling has an image.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			var imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (DescriptiveImage != null)
			{
				if (imageNode == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (imageNode != null)
			{
				XmlNode parent = imageNode.ParentNode;
				parent.RemoveChild(imageNode);
				if (!AnySiblingContainsImage())
					parent.ParentNode.RemoveChild(parent);
			}
		}

		/// <summary>
		/// Values from an optional ControlInfoNode child go into the dictionary before the node's
		/// own values are added.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = base.GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
				controlInfo.SetControlInfoProperties(props);
		}

		/// <summary>
		/// The properties are collected first and then written onto the template's data element
		/// whose attribute is "&amp;Variable", so the "attribute" key replaces that placeholder.
		/// readonly is always true. A missing data element throws. Attribute is dereferenced
		/// without a check, which relies on its NotNull definition.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);
			SDLayoutHelper.SetProperty(ref props, "attribute", Attribute.GetName(this.FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref props, "readonly", true);
			if (Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", Class);
			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (var prop in props)
			{
				SDLayoutHelper.SetProperty(dataNode, prop.Key, prop.Value);
			}
		}

		/// <summary>
		/// Non-empty content sets the caption and control name and throws if the template lacks the
		/// textblock; empty content removes the textblock and its parent element.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode leftText = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (!string.IsNullOrEmpty(content))
			{
				if (leftText == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				SDLayoutHelper.SetProperty(leftText, "caption", content);
				SDLayoutHelper.SetProperty(leftText, "controlName", controlName);
			}
			else if (leftText != null)
			{
				XmlNode parent = leftText.ParentNode;
				parent.RemoveChild(leftText);
				parent.ParentNode.RemoveChild(parent);
			}
		}

		/// <summary>
		/// In InviteMessage layout, the description text doubles as the invite; otherwise the
		/// InviteMessage property is used.
		/// </summary>
		private string GetInviteMessage()
		{
			if (DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
				return InviteMessage;

			return Description;
		}

		/// <summary>
		/// An empty Description forces None. Example: Left with Description "" gives None, while
		/// Top with "Price" gives Top. Values outside the listed cases throw, reporting the layout
		/// and the internal name.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			var layout = DescriptionLayout;
			if (String.IsNullOrEmpty(Description))
				layout = DescriptionLayoutEnum.None;
			switch (layout)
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
					return LabelPositionEnum.PlatformDefault; ;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}

		/// <summary>
		/// Scans every child of Parent that implements IDescriptiveImageNode, this node included,
		/// and needs a non-null Parent.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Returns null when no reference is set or the resolved object is not an Attribute.
		/// </summary>
		private Attribute GetAttribute()
		{
			KBObject resultObject = null;
			if (Attribute != null)
				resultObject = Attribute.GetKBObject(this.FormDesignerPart.Model);

			return resultObject as Attribute;
		}

		#region Base Members Implementation

		public override int GetHelpPageId()
		{
			return 19988;
		}
		#endregion Base Members Implementation
	}
}
