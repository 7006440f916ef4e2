/*
 * Builds one attribute field of a panel in a designer tree and turns it into layout XML. Its
 * properties live in the base node's property bag. GetDefaultValue fills Description, Class and
 * DescriptionLayout from the referenced attribute or a parent AttributesNode, and
 * IsVisibleProperty hides InviteMessage when the description already serves as the invite.
 * GetLayout copies the "FieldDefinitionTable" template from the given layout and fills or strips
 * the side texts, the data element and the descriptive image. It then trims columnsStyle to match
 * and renames the container. A missing template element makes it throw SDPanelDesignerException.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("FieldContainer", default(ControlType_Enum), ControlVisibilityType_Enum.NODE_VISIBILITY, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", default(ControlType_Enum), ControlVisibilityType_Enum.NODE_VISIBILITY, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", default(ControlType_Enum), ControlVisibilityType_Enum.NODE_VISIBILITY, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", default(ControlType_Enum), ControlVisibilityType_Enum.NODE_VISIBILITY, "RightText_{InternalName}", false)]
	[ControlDef("Attribute", default(ControlType_Enum), ControlVisibilityType_Enum.NODE_VISIBILITY, "Att_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = nameof(Attribute), ImageProperties = "NoSkip:Visible:Required")]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, Helpers.INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		/// <summary>
		/// Gives a value and true for only three property names. Description takes the attribute's
		/// contextual title. Class takes the default class of the direct parent. DescriptionLayout
		/// takes the DescriptionsLayout of the AttributesNode from GetParent. Any other name, or a
		/// source that is missing or yields null, gives null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				Jalnora.Genexus.Common.Objects.Attribute a = GetAttribute();

				if (a == null)
				{
					value = null;
					return false;
				}

				value = a.ContextualTitleProperty;
				return true;
			}

			// The cast reads Parent directly, so a parent that is not an AttributesNode gives null
			// and the default is refused.
			if (propertyName == "Class")
			{
				value = (Parent as AttributesNode)?.DefaultAttributeClass;
				return value != null;
			}

			if (propertyName == "DescriptionLayout")
			{
				AttributesNode parent = GetParent<AttributesNode>();
				value = parent?.DescriptionsLayout;
				return value != null;
			}

			value = null;
			return false;
		}

		/// <summary>
		/// The icon depends only on the Visible and NoSkip flags; the other two arguments are
		/// fixed.
		/// </summary>
		public override string ImageName => IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);

		/// <summary>
		/// With no attribute referenced, the caption falls back to the base node's caption.
		/// </summary>
		public override string InternalCaption => Attribute != null ? Attribute.GetName(FormDesignerPart.Model) : base.InternalCaption;

		/// <summary>
		/// UpdateFieldContent calls GetName on this reference without a null check.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// GetDefaultValue supplies this property's default from the parent AttributesNode's
		/// DescriptionsLayout.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
		public Helpers.DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<Helpers.DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue(Helpers.InvisibleModeEnum.KeepSpace)]
		public Helpers.InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<Helpers.InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Only InviteMessage is ever hidden, and only while DescriptionLayout is InviteMessage,
		/// because then GetInviteMessage uses Description as the invite text instead.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "InviteMessage" && DescriptionLayout == Helpers.DescriptionLayoutEnum.InviteMessage)
				return false;
			return true;
		}

		/// <summary>
		/// Each Update step edits the same copied table: side texts first, then the data element,
		/// then the image, then columnsStyle, and last the container's controlName.
		/// </summary>
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			System.Xml.XmlNode tableNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

			if (tableNode == null)
			{
				throw new Exception.SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}

			// The deep import copies the template into a new document, so the edits below leave
			// layoutRoot untouched.
			System.Xml.XmlNode fieldTableNode = (System.Xml.XmlNode)new System.Xml.XmlDocument().ImportNode(tableNode, true);

			UpdateSideTextContent(fieldTableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(fieldTableNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(fieldTableNode);
			UpdateDescriptiveImage(fieldTableNode);
			UpdateColumnsProperty(fieldTableNode);
			Helpers.SDLayoutHelper.SetProperty(fieldTableNode, "controlName", GetControlNameFromId("FieldContainer"));

			return fieldTableNode.OuterXml;
		}

		/// <summary>
		/// Expects columnsStyle to hold entries in the order image, left text, field, right text.
		/// The field entry is always kept and the other three only under their conditions. For
		/// example, "10%;20%;50%;20%" with no image among the siblings, an empty LeftText and a
		/// RightText of "kg" becomes "50%;20%". If the attribute is missing, nothing changes.
		/// </summary>
		private void UpdateColumnsProperty(System.Xml.XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] columnsDefinition = tableNode.Attributes["columnsStyle"].Value.Split(';');
			List<string> newColumnsDefinition = new List<string>();

			// Tests every sibling rather than just this node, matching UpdateDescriptiveImage,
			// which keeps the image column whenever any sibling has an image.
			if (AnySiblingContainsImage())
				newColumnsDefinition.Add(columnsDefinition[0]);

			if (!String.IsNullOrEmpty(LeftText))
				newColumnsDefinition.Add(columnsDefinition[1]);

			newColumnsDefinition.Add(columnsDefinition[2]);

			if (!String.IsNullOrEmpty(RightText))
				newColumnsDefinition.Add(columnsDefinition[3]);

			string newColumnsStyle = String.Join(";", newColumnsDefinition.ToArray());
			tableNode.Attributes["columnsStyle"].Value = newColumnsStyle;
		}

		/// <summary>
		/// With an image set, the template must contain the "DescriptiveImage" image element, which
		/// gets the image and this node's control name.
		/// </summary>
		private void UpdateDescriptiveImage(System.Xml.XmlNode tableNode)
		{
			System.Xml.XmlNode imageDescriptiveNode = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			if (DescriptiveImage != null)
			{
				if (imageDescriptiveNode == null)
				{
					throw new Exception.SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}

				Helpers.SDLayoutHelper.SetProperty(imageDescriptiveNode, "image", DescriptiveImage);
				Helpers.SDLayoutHelper.SetProperty(imageDescriptiveNode, "controlName", GetControlNameFromId("DescriptiveImage"));
				return;
			}

			// Without an image, the placeholder element is removed. Its column is dropped too
			// unless a sibling under the same parent shows an image.
			if (imageDescriptiveNode == null)
				return;

			System.Xml.XmlNode columnNode = imageDescriptiveNode.ParentNode;
			columnNode.RemoveChild(imageDescriptiveNode);

			if (!AnySiblingContainsImage())
			{
				columnNode.ParentNode.RemoveChild(columnNode);
			}
		}

		/// <summary>
		/// A missing ControlInfoNode child leaves the dictionary as it was.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			controlInfo?.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Gathers the field's settings in a dictionary, then writes each one onto the template's
		/// data element. That element is found by its attribute value "&amp;Variable", and the
		/// lookup throws if there is none.
		/// </summary>
		private void UpdateFieldContent(System.Xml.XmlNode tableNode)
		{
			Dictionary<string, object> propsDict = new Dictionary<string, object>();

			AddControlInfoToProperties(propsDict);
			Helpers.SDLayoutHelper.SetProperty(ref propsDict, "attribute", Attribute.GetName(FormDesignerPart.Model));
			Helpers.SDLayoutHelper.SetProperty(ref propsDict, "labelPosition", GetLabelPosition());
			Helpers.SDLayoutHelper.SetProperty(ref propsDict, "labelCaption", Description);
			// The field is always marked read-only.
			Helpers.SDLayoutHelper.SetProperty(ref propsDict, "readonly", true);
			// The class is written only when one is set.
			if (Class != null)
				Helpers.SDLayoutHelper.SetProperty(ref propsDict, "class", Class);
			Helpers.SDLayoutHelper.SetProperty(ref propsDict, "visible", Visible);
			Helpers.SDLayoutHelper.SetProperty(ref propsDict, "invisibleMode", InvisibleMode);
			Helpers.SDLayoutHelper.SetProperty(ref propsDict, "inviteMessage", GetInviteMessage());

			System.Xml.XmlNode attributeNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

			if (attributeNode == null)
			{
				throw new Exception.SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (var keyValuePair in propsDict)
			{
				Helpers.SDLayoutHelper.SetProperty(attributeNode, keyValuePair.Key, keyValuePair.Value);
			}
		}

		/// <summary>
		/// A non-empty text fills the named textblock with caption and control name, and the
		/// textblock must exist.
		/// </summary>
		private void UpdateSideTextContent(System.Xml.XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			if (!String.IsNullOrEmpty(content))
			{
				System.Xml.XmlNode attributeNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

				if (attributeNode == null)
				{
					throw new Exception.SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}

				Helpers.SDLayoutHelper.SetProperty(attributeNode, "caption", content);
				Helpers.SDLayoutHelper.SetProperty(attributeNode, "controlName", controlName);
			}
			else
			{
				// An empty text removes the textblock together with its parent column, matching
				// the entry UpdateColumnsProperty drops for it. A template without the textblock
				// is left as it is.
				System.Xml.XmlNode attributeNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

				if (attributeNode != null)
				{
					System.Xml.XmlNode columnNode = attributeNode.ParentNode;
					columnNode.RemoveChild(attributeNode);
					columnNode.ParentNode.RemoveChild(columnNode);
				}
			}
		}

		/// <summary>
		/// With the InviteMessage layout, Description becomes the invite text and the InviteMessage
		/// property is ignored.
		/// </summary>
		private string GetInviteMessage()
		{
			if (DescriptionLayout == Helpers.DescriptionLayoutEnum.InviteMessage)
				return Description;

			return InviteMessage;
		}

		/// <summary>
		/// An empty Description always gives no label, whatever the layout. Otherwise each layout
		/// maps to the label position of the same name, except InviteMessage, which gives no label
		/// because the text goes to the invite message.
		/// </summary>
		private Helpers.LabelPositionEnum GetLabelPosition()
		{
			if (String.IsNullOrEmpty(Description))
				return Helpers.LabelPositionEnum.None;

			Helpers.DescriptionLayoutEnum descriptionLayout = DescriptionLayout;

			switch (descriptionLayout)
			{
				case Helpers.DescriptionLayoutEnum.InviteMessage:
				case Helpers.DescriptionLayoutEnum.None:
					{
						return Helpers.LabelPositionEnum.None;
					}

				case Helpers.DescriptionLayoutEnum.Bottom:
					{
						return Helpers.LabelPositionEnum.Bottom;
					}

				case Helpers.DescriptionLayoutEnum.Left:
					{
						return Helpers.LabelPositionEnum.Left;
					}

				case Helpers.DescriptionLayoutEnum.Right:
					{
						return Helpers.LabelPositionEnum.Right;
					}

				case Helpers.DescriptionLayoutEnum.Top:
					{
						return Helpers.LabelPositionEnum.Top;
					}

				case Helpers.DescriptionLayoutEnum.PlatformDefault:
					{
						return Helpers.LabelPositionEnum.PlatformDefault;
					}
			}

			// Any layout value not handled above throws, naming the value and this node's internal
			// name.
			throw new Exception.SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
		}

		/// <summary>
		/// Checks every child of Parent that carries a descriptive image, this node included.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Gives null when no reference is set or when the reference resolves to something other
		/// than an attribute.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			KBObject att = Attribute?.GetKBObject(this.FormDesignerPart.Model);
			if (att is Jalnora.Genexus.Common.Objects.Attribute)
				return (Jalnora.Genexus.Common.Objects.Attribute)att;

			return null;
		}

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19988;
		}

	}
}
