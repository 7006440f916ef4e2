/*
 * Represents one attribute field in a panel designer. Its settings are stored as node properties,
 * and defaults come from the parent AttributesNode or from the referenced attribute. GetLayout
 * copies the FieldDefinitionTable template and fills or removes the left and right text blocks. It
 * writes the field's properties onto the data element, handles the descriptive image and trims
 * columnsStyle to the columns kept. Column trimming and image-cell removal both check whether any
 * sibling has a descriptive image, so a field without its own image keeps the image column when a
 * sibling has one.
 */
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
using LanviRa.Resources;
using IconDefAttribute = Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("FieldContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.InLayout, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Text, ControlVisibilityType_Enum.InLayout, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.InLayout, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.InLayout, "RightText_{InternalName}", false)]
	[ControlDef("Attribute", ControlType_Enum.Text, ControlVisibilityType_Enum.InLayout, "Att_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip,
		IGridAttributeNode, IDescriptiveImageNode
	{
		/// <summary>
		/// The icon name depends only on Visible and NoSkip; the other two arguments are fixed.
		/// </summary>
		public override string ImageName => IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);

		public override string InternalCaption
		{
			get
			{
				// When a reference is set, the caption is the attribute's name resolved against
				// the current model; otherwise the base caption is used.
				if (Attribute != null)
					return Attribute.GetName(FormDesignerPart.Model);

				return base.InternalCaption;
			}
		}

		/// <summary>
		/// Marked required (NotNull, AllowNone = false). UpdateFieldContent calls Attribute.GetName
		/// without a null check and relies on this.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>(nameof(Attribute)); }
			set { SetPropertyValue(nameof(Attribute), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			get { return GetPropertyValue<string>(nameof(Description)); }
			set { SetPropertyValue(nameof(Description), value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>(nameof(DescriptiveImage)); }
			set { SetPropertyValue(nameof(DescriptiveImage), value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>(nameof(DescriptionLayout)); }
			set { SetPropertyValue(nameof(DescriptionLayout), value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>(nameof(Visible)); }
			set { SetPropertyValue(nameof(Visible), value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>(nameof(NoSkip)); }
			set { SetPropertyValue(nameof(NoSkip), value); }
		}

		/// <summary>
		/// IsVisibleProperty hides this property while DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description instead.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(DescriptionLayout))]
		[Category("Form")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>(nameof(InviteMessage)); }
			set { SetPropertyValue(nameof(InviteMessage), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
			get { return GetPropertyValue<string>(nameof(LeftText)); }
			set { SetPropertyValue(nameof(LeftText), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>(nameof(RightText)); }
			set { SetPropertyValue(nameof(RightText), value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>(nameof(Class)); }
			set { SetPropertyValue(nameof(Class), value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>(nameof(InvisibleMode)); }
			set { SetPropertyValue(nameof(InvisibleMode), value); }
		}

		/// <summary>
		/// Returns true only when a default was produced. DescriptionLayout is taken from the
		/// nearest AttributesNode ancestor, but Class only from a direct AttributesNode parent.
		/// Unknown property names give false with value null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case nameof(DescriptionLayout):
					var attributes = this.GetParent<AttributesNode>();
					if (attributes != null)
						value = attributes.DescriptionsLayout;
					break;
				case nameof(Description):
					var imageAttr = GetAttribute();
					value = imageAttr?.ContextualTitleProperty;
					// Unlike the other cases, this returns true whenever the attribute resolves,
					// even if its ContextualTitleProperty is null.
					return imageAttr != null;
				case nameof(Class):
					if (this.Parent is AttributesNode)
						value = (this.Parent as AttributesNode).DefaultAttributeClass;
					break;
				default:
					return false;
			}

			return value != null;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is visible except InviteMessage while the layout is InviteMessage.
			return propertyName != nameof(InviteMessage) || DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The layout root must contain the template table; if it does not, an
			// SDPanelDesignerException is thrown.
			var table = layoutRoot.SelectSingleNode(".//table[@controlName=\"FieldDefinitionTable\"]");

			if (table == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// The template is deep-copied into a fresh XmlDocument, so the edits below never
			// change the shared layout root and each call starts from the untouched template.
			var newTable = new XmlDocument().ImportNode(table, true);

			UpdateSideTextContent(newTable, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(newTable, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(newTable);
			UpdateDescriptiveImage(newTable);
			UpdateColumnsProperty(newTable);

			// The container table is renamed last, after all inner elements are updated.
			SDLayoutHelper.SetProperty(newTable, "controlName", GetControlNameFromId("FieldContainer"));

			return newTable.OuterXml;
		}

		/// <summary>
		/// Does nothing when the table has no columnsStyle. Otherwise it expects four
		/// semicolon-separated entries in the order image, left, content, right. The content column
		/// is always kept. For example, "10%;20%;50%;20%" with no sibling image, empty LeftText and
		/// RightText "kg" becomes "50%;20%".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			// items[0] = Image Column
			// items[1] = Left Column
			// items[2] = Content Column
			// items[3] = Right Column
			var items = tableNode.Attributes["columnsStyle"].Value.Split(';');
			var newItems = new List<string>();

			// Parent.Children includes this node. The image column is therefore kept if this field
			// or any sibling has an image, which keeps the columns aligned across fields under the
			// same parent.
			if (AnySiblingContainsImage())
				newItems.Add(items[0]);

			if (!string.IsNullOrEmpty(LeftText))
				newItems.Add(items[1]);

			newItems.Add(items[2]);

			if (!string.IsNullOrEmpty(RightText))
				newItems.Add(items[3]);

			var newValue = string.Join(";", newItems.ToArray());

			tableNode.Attributes["columnsStyle"].Value = newValue;
		}

		/// <summary>
		/// With an image set, the template must contain the DescriptiveImage element, which gets
		/// the image and a node-specific name. Without an image, the element is removed, and its
		/// container is removed too when no sibling has an image.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			var imageNode = tableNode.SelectSingleNode(".//image[@controlName=\"DescriptiveImage\"]");

			if (DescriptiveImage != null)
			{
				if (imageNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
				return;
			}

			if (imageNode != null)
			{
				var parent = imageNode.ParentNode;
				parent.RemoveChild(imageNode);
				// If a sibling has an image, the emptied container stays, so this row still has a
				// cell for the image column kept by UpdateColumnsProperty.
				if (!AnySiblingContainsImage())
					parent.ParentNode.RemoveChild(parent);
			}
		}

		/// <summary>
		/// Copies control settings from an optional ControlInfoNode child; when there is no such
		/// child, the dictionary is left as it was.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			var childInfo = GetChildByType<ControlInfoNode>();
			childInfo?.SetControlInfoProperties(props);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			var atts = new Dictionary<string, object>();

			// Control-info values are collected before the field's own properties.
			AddControlInfoToProperties(atts);

			// The referenced attribute's name replaces the template's "&Variable" placeholder on
			// the data element.
			SDLayoutHelper.SetProperty(ref atts, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref atts, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref atts, "labelCaption", Description);
			// The generated field is always read-only.
			SDLayoutHelper.SetProperty(ref atts, "readonly", true);

			// The class is only written when one is set, so the template's value stays otherwise.
			if (Class != null)
				SDLayoutHelper.SetProperty(ref atts, "class", Class);

			SDLayoutHelper.SetProperty(ref atts, "visible", Visible);
			SDLayoutHelper.SetProperty(ref atts, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref atts, "inviteMessage", GetInviteMessage());

			// The template's data element bound to "&Variable" receives every collected property;
			// if it is missing, an exception is thrown.
			var attributeNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

			if (attributeNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (var att in atts)
			{
				SDLayoutHelper.SetProperty(attributeNode, att.Key, att.Value);
			}
		}

		/// <summary>
		/// Empty content removes the textblock and its parent cell, matching the column dropped by
		/// UpdateColumnsProperty. Non-empty content requires the textblock, which then gets the
		/// caption and the node-specific control name.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName,
			string content, string controlName)
		{
			var textNode = tableNode.SelectSingleNode($".//textblock[@controlName=\"{textblockControlName}\"]");

			if (string.IsNullOrEmpty(content))
			{
				if (textNode != null)
				{
					var parent = textNode.ParentNode;
					parent.RemoveChild(textNode);
					parent.ParentNode.RemoveChild(parent);
				}
				return;
			}

			if (textNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists,
					textblockControlName));

			SDLayoutHelper.SetProperty(textNode, "caption", content);
			SDLayoutHelper.SetProperty(textNode, "controlName", controlName);
		}

		private string GetInviteMessage()
		{
			// With the InviteMessage layout, the Description text becomes the invite message;
			// otherwise the InviteMessage property is used.
			return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// Without a description there is no label, whatever the layout.
			if (string.IsNullOrEmpty(Description))
				return LabelPositionEnum.None;

			DescriptionLayoutEnum layout;
			layout = DescriptionLayout;

			switch (layout)
			{
				// The InviteMessage layout shows the description inside the field, so no separate
				// label is placed.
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
			}

			// Any layout value not handled above throws, naming the value and this node's internal
			// name.
			throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
		}

		private bool AnySiblingContainsImage()
		{
			// Parent must be non-null. Only children implementing IDescriptiveImageNode are
			// checked, this node included.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => ((IDescriptiveImageNode)a).DescriptiveImage != null);
		}

		/// <summary>
		/// Resolves the reference in the current model; returns null when no reference is set or
		/// when the object is not an Attribute.
		/// </summary>
		private Attribute GetAttribute()
		{
			KBObject obj = null;
			if (Attribute != null)
				obj = Attribute.GetKBObject(FormDesignerPart.Model);

			return obj as Attribute;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
