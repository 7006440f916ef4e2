/*
 * Represents one attribute field in a panel designer and renders it as layout XML. GetLayout
 * copies a template table named "FieldDefinitionTable" from the supplied layout root. It then
 * fills in or removes the table's side text blocks, its data element, its descriptive image and
 * its column styles, based on this node's properties. Defaults for Description, DescriptionLayout
 * and Class come from the referenced attribute or from a parent AttributesNode. Image and column
 * pruning also look at the parent's other children, so one node's output can change when a
 * sibling's DescriptiveImage changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Validation;
using LanviRa.Resources;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{

	[IconDef("InvisibleAtt")]
	[IconDef("NoSkipAtt")]
	[IconDef("Attribute")]

	[ControlDef("FieldContainer", ControlType_Enum.Web, ControlVisibilityType_Enum.Used, "FieldContainer_{InternalName}")]
	[ControlDef("Attribute", ControlType_Enum.Web, ControlVisibilityType_Enum.Used, "Att_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.Web, ControlVisibilityType_Enum.Used, "LeftText_{InternalName}")]
	[ControlDef("RightText", ControlType_Enum.Web, ControlVisibilityType_Enum.Used, "RightText_{InternalName}")]
	[ControlDef("DescriptiveImage", ControlType_Enum.Web, ControlVisibilityType_Enum.Used, "DescriptiveImage_{InternalName}")]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Attribute", false, "Attribute", 
		CaptionProperties = "Attribute", 
		ImageProperties = "ElementRelativePosition:Visible:Required", 
		InternalNameVisible = true, 
		InternalNameDescription = "Name")]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, INoSkip, ISDLayoutGenerator, IGridAttributeNode, IDescriptiveImageNode
	{
		#region Properties

		/// <summary>
		/// The icon depends only on Visible and NoSkip, because the other two arguments are fixed.
		/// </summary>
		public override string ImageName
		{
			get
			{
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}

		/// <summary>
		/// Falls back to the base caption while no attribute is referenced. Otherwise it shows the
		/// attribute's name as resolved against the designer model.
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

		/// <summary>
		/// GetAttribute resolves this reference to the KB object, and UpdateFieldContent writes its
		/// name onto the template's data element.
		/// </summary>
		[NodePropertyDefinition(NotNull=true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}
		/// <summary>
		/// When no value is set, GetDefaultValue supplies the resolved attribute's
		/// ContextualTitleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}
		/// <summary>
		/// When no value is set, GetDefaultValue takes this from the parent AttributesNode's
		/// DescriptionsLayout.
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[DefaultValue(true)]
		[Category("Form")]
		[NodePropertyDefinition]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}
		[DefaultValue(false)]
		[Category("Form")]
		[NodePropertyDefinition]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}
		/// <summary>
		/// IsVisibleProperty hides this property while DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description instead.
		/// </summary>
		[DefaultValue("")]
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(DescriptionLayout))]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		/// <summary>
		/// GetDefaultValue supplies the parent AttributesNode's DefaultAttributeClass when this
		/// node is directly under one.
		/// </summary>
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
		#endregion

		#region Methods

		/// <summary>
		/// Returns true only when it produced a non-null value. For example, Description with an
		/// unresolvable attribute reference gives false, and any property name other than the three
		/// handled ones also gives false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Description")
			{
				Attribute a = GetAttribute();
				if (a != null)
				{
					value = a.ContextualTitleProperty;
					return true;
				}
				return false;
			}
			if (propertyName == "DescriptionLayout")
			{
				AttributesNode parent = GetParent<AttributesNode>();
				if (parent != null)
					value = parent.DescriptionsLayout;
				return value != null;
			}

			if (propertyName == "Class")
			{
				// This checks only the direct Parent, unlike DescriptionLayout, which uses
				// GetParent to find the nearest AttributesNode.
				value = Parent as AttributesNode == null ? null : ((AttributesNode)Parent).DefaultAttributeClass;
				return value != null;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Only InviteMessage can be hidden; every other property is always reported visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{

			if (propertyName == nameof(InviteMessage))
			{
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			return true;
		}
		/// <summary>
		/// The order is: side texts, data element, image, columns, and finally the table's own
		/// controlName. Throws when the layout root has no template table, and returns the edited
		/// copy as an XML string.
		/// </summary>
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			XmlNode tableNode = tableNode = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "FieldDefinitionTable"));

			if(tableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// ImportNode with deep set to true copies the template into a new document, so the
			// edits below never alter layoutRoot and each call starts from the same template.
			XmlNode newNode = tableNode = new XmlDocument().ImportNode(tableNode, true);

			UpdateSideTextContent(newNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));

			UpdateSideTextContent(newNode, "RightText", RightText, GetControlNameFromId("RightText"));

			UpdateFieldContent(newNode);

			UpdateDescriptiveImage(newNode);

			UpdateColumnsProperty(newNode);
			newNode.SetProperty("controlName", GetControlNameFromId("FieldContainer"));
			return newNode.OuterXml;
		}
		/// <summary>
		/// Expects columnsStyle to hold at least four semicolon-separated entries, ordered image,
		/// left text, main, right text. For example, "a;b;c;d" with no sibling image, LeftText "x"
		/// and an empty RightText becomes "b;c". The main column is always kept.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;
			string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(';');
			List<string> newColumnStyle = new List<string>();
			// This test is the same one UpdateDescriptiveImage uses to keep the image container,
			// so the image column survives exactly when that cell does.
			if (AnySiblingContainsImage())
				newColumnStyle.Add(columns[0]); //image
			if (!String.IsNullOrEmpty(LeftText))
				newColumnStyle.Add(columns[1]); //left text
			newColumnStyle.Add(columns[2]); //main content
			if (!String.IsNullOrEmpty(RightText))
				newColumnStyle.Add(columns[3]); //right text
			string val = String.Join(";", newColumnStyle.ToArray());
			tableNode.Attributes["columnsStyle"].Value = val;
		}

		/// <summary>
		/// Without an image on this node, removes the image element. Its container is removed too,
		/// but only if no sibling shows an image, which keeps the layout aligned with the column
		/// pruning. With an image, the template must contain the element or this throws.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(@".//image[@controlName=""{0}""]", "DescriptiveImage"));

			if (DescriptiveImage == null)
			{
				if (imageNode != null)
				{
					XmlNode imageContainer = imageNode.ParentNode;
					imageContainer.RemoveChild(imageNode);
					// Parent.Children includes this node, but this node's image is null on this
					// branch, so only the other siblings decide.
					if (!AnySiblingContainsImage())
						imageContainer.ParentNode.RemoveChild(imageContainer);
				}
			}
			else
			{
				if (imageNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				imageNode.SetProperty("controlName", GetControlNameFromId("DescriptiveImage"));
				imageNode.SetProperty("image", DescriptiveImage);
			}
		}
		/// <summary>
		/// Does nothing when the node has no ControlInfoNode child.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}
		/// <summary>
		/// Control info is gathered first; then this node's own values are set into the same
		/// dictionary and copied onto the template's data element bound to "&amp;Variable". Throws
		/// if that element is absent. The readonly flag is always true, and class is written only
		/// when Class is set.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();

			AddControlInfoToProperties(props);

			SDLayoutHelper.SetProperty(ref props, "attribute", Attribute.GetName(FormDesignerPart.Model));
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
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (KeyValuePair<string, object> kvp in props)
			{
				dataNode.SetProperty(kvp.Key, kvp.Value);
			}
		}
		/// <summary>
		/// With empty or null content, removes the text block and then its parent element, so the
		/// text's whole cell disappears. Otherwise, the block must exist or this throws. It then
		/// receives the caption and the renamed controlName.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = tableNode.SelectSingleNode(string.Format(@".//textblock[@controlName=""{0}""]", textblockControlName));

			if (string.IsNullOrEmpty(content))
			{
				if (textblockNode != null)
				{
					XmlNode parent = textblockNode.ParentNode;
					parent.RemoveChild(textblockNode);
					parent.ParentNode.RemoveChild(parent);
				}
			}
			else
			{
				if (textblockNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				textblockNode.SetProperty("caption", content);
				textblockNode.SetProperty("controlName", controlName);
			}
		}
		/// <summary>
		/// When the description layout is InviteMessage, the description text is sent as the invite
		/// message and the explicit InviteMessage is ignored.
		/// </summary>
		private string GetInviteMessage()
		{
			if (DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
				return InviteMessage;

			return Description;
		}

		/// <summary>
		/// An empty description always yields no label, whatever the layout. The InviteMessage
		/// layout also yields no label, since the text goes to the invite message. Layout values
		/// not listed below throw with the node's internal name.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			if (string.IsNullOrEmpty(Description))
				return LabelPositionEnum.None;

			DescriptionLayoutEnum descrLayout = DescriptionLayout;
			switch (descrLayout)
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
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}
		/// <summary>
		/// Looks at every child of the parent that implements IDescriptiveImageNode, this node
		/// included, and reports whether any has an image set.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => ((IDescriptiveImageNode)a as IDescriptiveImageNode).DescriptiveImage != null);
		}
		/// <summary>
		/// Returns null when no reference is set, or when the reference resolves to something other
		/// than an Attribute.
		/// </summary>
		private Attribute GetAttribute()
		{
			if (Attribute == null)
				return null;
			KBObject obj = Attribute.GetKBObject(FormDesignerPart.Model);
			if (obj is Attribute)
				return (Attribute)obj;
			return null;
		}
		public override int GetHelpPageId()
		{
			return 19988;
		}
		#endregion
	}
}
