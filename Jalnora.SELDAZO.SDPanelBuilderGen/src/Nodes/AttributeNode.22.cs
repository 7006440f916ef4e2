/*
 * Represents one attribute field as a designer node under an attributes list, keeping its settings
 * in the node's property bag and turning them into a panel layout fragment. GetDefaultValue fills
 * Description, Class and DescriptionLayout from the referenced attribute and the parent node, and
 * IsVisibleProperty hides InviteMessage when the description itself is used as the invite message.
 * GetLayout deep-copies the FieldDefinitionTable template and then, in order, fills or drops the
 * side texts, writes the field's data properties, fills or drops the descriptive image, and trims
 * columnsStyle to match the cells that remain. Column trimming uses the same conditions as the
 * removal steps (empty LeftText or RightText, and whether any child of the parent has an image),
 * so the two must be changed together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Context;
using Artech.Common.Properties;
using Artech.Core.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef ids declared here are the ids that GetLayout passes to GetControlNameFromId
	/// when naming the side texts, the image and the field container.
	/// </summary>
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons)
		, InternalNameDescription = "Name"
		, InternalNameVisible = true
		, CaptionProperties = "Attribute"
		, ImageProperties = "ElementRelativePosition:Visible:Required" //this is required so that this customized image is rendered in tree
	)]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[ControlDef("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Always, "RightText_{InternalName}", false)]
	[ControlDef("Attribute", ControlType_Enum.Standard, ControlVisibilityType_Enum.Always, "Att_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Always, "LeftText_{InternalName}", false)]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			// The tree icon is chosen from the Visible and NoSkip flags, so it changes whenever
			// either flag is toggled.
			get { return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false); }
		}

		public override string InternalCaption
		{
			get
			{
				// With no attribute set, the base caption is used; otherwise the caption is the
				// attribute's name as resolved in the current model.
				if (Attribute == null)
					return base.InternalCaption;
				return Attribute.GetName(FormDesignerPart.Model);
			}
		}

		/// <summary>
		/// The reference is required and cannot be None. GetLayout and UpdateFieldContent read its
		/// name without a null check.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Attribute), AllowMissingObject = false, AllowNone = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}
		
		/// <summary>
		/// When not set explicitly, the value comes from GetDefaultValue, which uses the
		/// attribute's ContextualTitleProperty.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		[NodePropertyDefinition
		, BaseDesignerNodeDefaultValueResolver((string)null)
		, System.ComponentModel.Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition
		, System.ComponentModel.Category("Form")
		, System.ComponentModel.DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition
		, System.ComponentModel.Category("Form")
		, System.ComponentModel.DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// The tree visibility of this property is decided by IsVisibleProperty, which hides it
		/// when DescriptionLayout is InviteMessage.
		/// </summary>
		[NodePropertyDefinition
		, BaseDesignerNodeVisibleResolver("DescriptionLayout")
		, System.ComponentModel.Category("Form")
		, System.ComponentModel.DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition
		, BaseDesignerNodeVisibleResolver("OnParentChange")
		, System.ComponentModel.Category("Form")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition
		, BaseDesignerNodeVisibleResolver("OnParentChange")
		, System.ComponentModel.Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		[NodePropertyDefinition
		, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")
		, System.ComponentModel.Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition
		, System.ComponentModel.Category("Appearance")
		, System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Returns true only when a non-null default was found. An unknown property name returns
		/// false straight away, and a known name whose source is missing leaves value null, so the
		/// final check also returns false.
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
			else if (propertyName == "Class")
			{
				// The Class default applies only when the direct parent is an AttributesNode;
				// under any other parent there is no default.
				if ((this.Parent as AttributesNode) is AttributesNode)
					value = (this.Parent as AttributesNode).DefaultAttributeClass;
				else
					value = null;
			}
			else if (propertyName == "DescriptionLayout")
			{
				AttributesNode parent = base.GetParent<AttributesNode>();
				if (parent != null)
					value = parent.DescriptionsLayout;
				else
					value = null;
			}
			else
			{
				value = null;
				return false;
			}
			return value != null;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only one combination is hidden: InviteMessage while the layout is InviteMessage. For
			// example, InviteMessage with layout Left stays visible, and every other property name
			// is always visible.
			return (!(propertyName == "InviteMessage") || !(DescriptionLayout == DescriptionLayoutEnum.InviteMessage));
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template must contain a table whose controlName is FieldDefinitionTable;
			// otherwise layout generation fails with an exception instead of producing partial
			// output.
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// The deep copy into a separate document lets the removals and edits below change this
			// field's fragment without touching the shared layout template.
			XmlNode fieldContainerNode = new XmlDocument().ImportNode(tableNode, true);

			UpdateSideTextContent(fieldContainerNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(fieldContainerNode, "RightText", RightText, GetControlNameFromId("RightText"));

			UpdateFieldContent(fieldContainerNode);

			UpdateDescriptiveImage(fieldContainerNode);

			// Runs after the side-text and image steps so that the kept columns line up with the
			// cells those steps left in place.
			UpdateColumnsProperty(fieldContainerNode);

			SDLayoutHelper.SetProperty(fieldContainerNode, "controlName", GetControlNameFromId("FieldContainer"));

			return fieldContainerNode.OuterXml;
		}

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			// Templates without a columnsStyle attribute are returned unchanged.
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			// Entries 0 to 3 are read positionally as image, left text, field and right text, so
			// the template must hold at least four. For example, "10%;20%;50%;20%" with LeftText
			// set, RightText empty and no image on any child becomes "20%;50%".
			string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(';');

			List<string> list = new List<string>();

			if (AnySiblingContainsImage())
				list.Add(columns[0]);

			if (!string.IsNullOrEmpty(LeftText))
				list.Add(columns[1]);

			// The field column is always kept, whatever the side texts and image are.
			list.Add(columns[2]);

			if (!string.IsNullOrEmpty(RightText))
				list.Add(columns[3]);

			string columnsStyle = string.Join(";", list.ToArray());

			tableNode.Attributes["columnsStyle"].Value = columnsStyle;
		}

		private bool AnySiblingContainsImage()
		{
			// The parent's children include this node, so its own image counts too. The result is
			// shared across all siblings, which keeps their image columns aligned.
			return Parent.Children
				.Where(a => a is IDescriptiveImageNode)
				.Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			if (DescriptiveImage != null)
			{
				// A descriptive image is set, but the template has no image control to carry it.
				if (imageNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (imageNode != null)
			{
				XmlNode parentNode = imageNode.ParentNode;

				parentNode.RemoveChild(imageNode);

				// When this field has no image, only the image control is removed if another child
				// of the parent has one. The cell stays, matching the image column kept in
				// UpdateColumnsProperty.
				if (!AnySiblingContainsImage())
					parentNode.ParentNode.RemoveChild(parentNode);
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			// Control-info settings are collected first, and the field's own settings are then
			// written into the same dictionary.
			AddControlInfoToProperties(properties);

			SDLayoutHelper.SetProperty(ref properties, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref properties, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref properties, "labelCaption", Description);
			// Every attribute field is emitted as read-only, whatever its other settings.
			SDLayoutHelper.SetProperty(ref properties, "readonly", true);
			if (Class != null)
				SDLayoutHelper.SetProperty(ref properties, "class", Class);
			SDLayoutHelper.SetProperty(ref properties, "visible", Visible);
			SDLayoutHelper.SetProperty(ref properties, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref properties, "inviteMessage", GetInviteMessage());

			// The template marks the field's data element with the placeholder attribute
			// "&Variable"; it receives every collected property.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> pair in properties)
			{
				SDLayoutHelper.SetProperty(dataNode, pair.Key, pair.Value);
			}

		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			var controlInfo = base.GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
				controlInfo.SetControlInfoProperties(props);
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			// A non-empty text requires a matching textblock in the template. An empty text
			// removes both the textblock and its enclosing cell, which matches the column dropped
			// in UpdateColumnsProperty.
			if (!string.IsNullOrEmpty(content))
			{
				if (textblockNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				SDLayoutHelper.SetProperty(textblockNode, "caption", content);
				SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
			}
			else if (textblockNode != null)
			{
				XmlNode parentNode = textblockNode.ParentNode;

				parentNode.RemoveChild(textblockNode);
				parentNode.ParentNode.RemoveChild(parentNode);
			}
		}

		private string GetInviteMessage()
		{
			// With the InviteMessage layout, the description doubles as the invite message, which
			// is also why the separate InviteMessage property is hidden then.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;
			return InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// An empty description yields no label whatever the layout, so Top with an empty
			// Description gives None.
			if (string.IsNullOrEmpty(Description))
				return LabelPositionEnum.None;

			switch (DescriptionLayout)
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
			}
			// Reached only for a DescriptionLayout value not mapped above; the message includes
			// the value and the node's internal name.
			throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
		}

		private Attribute GetAttribute()
		{
			//Return the attribute
			if (this.Attribute != null && this.Attribute is KBObjectReference)
			{
				// The reference is resolved against the current model; an unset reference, or one
				// that resolves to something other than an Attribute, yields null.
				KBObject kbObject = (this.Attribute as KBObjectReference).GetKBObject(this.FormDesignerPart.Model);
				if (kbObject != null && kbObject is Attribute)
					return (Attribute)kbObject;
			}
			return null;
		}

		public override int GetHelpPageId()
		{
			// Returns a fixed help page id for this node type.
			return 19988;
		}

		
	}
}
