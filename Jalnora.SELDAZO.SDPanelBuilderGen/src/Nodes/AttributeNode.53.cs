/*
 * Builds the panel layout for a single attribute field by copying a "FieldDefinitionTable"
 * template out of a layout XML tree and trimming and filling that copy from the node's properties.
 * GetLayout drives the work: it fills or removes the left and right text blocks, writes the
 * field's data element, handles the descriptive image, rebuilds columnsStyle to match the columns
 * that remain, and renames the container. Default values for DescriptionLayout and Class come from
 * the parent AttributesNode, and the default Description comes from the referenced attribute's
 * contextual title. Sibling nodes that implement IDescriptiveImageNode decide whether the image
 * column is kept.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;

using Artech.Architecture.UI.Framework.Services;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetLayout passes these same ids ("LeftText", "RightText", "FieldContainer",
	/// "DescriptiveImage") to GetControlNameFromId, so a renamed id here must also be renamed
	/// there.
	/// </summary>
	[ControlDef(nameof(ControlValues.RightText), ControlType_Enum.Label, ControlVisibilityType_Enum.RuntimeProperties, "RightText_{InternalName}", false)]
	[ControlDef(nameof(ControlValues.DescriptiveImage), ControlType_Enum.Image, ControlVisibilityType_Enum.RuntimeProperties, "DescriptiveImage_{InternalName}", false)]
	[ControlDef(nameof(ControlValues.FieldContainer), ControlType_Enum.Container, ControlVisibilityType_Enum.RuntimeProperties, "FieldContainer_{InternalName}", false)]
	[ControlDef(nameof(ControlValues.Attribute), ControlType_Enum.Attribute, ControlVisibilityType_Enum.RuntimeProperties, "Att_{InternalName}", false)]
	[ControlDef(nameof(ControlValues.LeftText), ControlType_Enum.Label, ControlVisibilityType_Enum.RuntimeProperties, "LeftText_{InternalName}", false)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = nameof(ControlValues.NoSkip) + ":" + nameof(ControlValues.Visible) + ":" + nameof(ControlValues.Required))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(Icons))]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		// The icon depends only on Visible and NoSkip; the first and last flags are passed as
		// fixed values.
		public override string ImageName => (string)IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
		// With no attribute reference yet, the caption falls back to the base caption instead of
		// an attribute name.
		public override string InternalCaption => Attribute == null ? (string)base.InternalCaption : (string)Attribute.GetName(FormDesignerPart.Model);

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute { get => GetPropertyValue<KBObjectReference>(); set => SetPropertyValue(nameof(this.Attribute), value); }

		// The default is resolved through GetDefaultValue from the attribute's contextual title,
		// and it is looked up again when the Attribute property changes.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description { get => GetPropertyValue<string>(); set => SetPropertyValue(nameof(Description), value); }

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage { get => GetPropertyValue<KBObjectReference>(); set => SetPropertyValue(nameof(DescriptiveImage), value); }

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout { get => GetPropertyValue<DescriptionLayoutEnum>(); set=>SetPropertyValue(nameof(DescriptionLayout), value); }

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool Visible { get => GetPropertyValue<bool>(); set =>SetPropertyValue(nameof(Visible), value); }

		[DefaultValue(false)]
		[Category("Form")]
		[NodePropertyDefinition]
		public bool NoSkip { get => GetPropertyValue<bool>(); set => SetPropertyValue(nameof(NoSkip), value); }

		// IsVisibleProperty hides this property when DescriptionLayout is InviteMessage, because
		// GetInviteMessage then uses Description in its place.
		[DefaultValue("")]
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(nameof(DescriptionLayout))]
		public string InviteMessage { get => GetPropertyValue<string>(); set => SetPropertyValue(nameof(InviteMessage), value); }

		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string LeftText { get => GetPropertyValue<string>(); set => SetPropertyValue(nameof(LeftText), value); }

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string RightText { get => GetPropertyValue<string>(); set => SetPropertyValue(nameof(RightText), value); }

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class { get => GetPropertyValue<ClassType>(); set => SetPropertyValue(nameof(Class), value); }

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode { get => GetPropertyValue<InvisibleModeEnum>(); set => SetPropertyValue(nameof(InvisibleMode), value); }

		// Returns true only when a default was found; any property not handled here yields false
		// with a null value.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (nameof(DescriptionLayout) == propertyName)
			{
				value = null;
				// DescriptionLayout takes the AttributesNode returned by GetParent, whereas Class
				// below looks only at the direct Parent.
				AttributesNode attributesNode = this.GetParent<AttributesNode>();
				if (attributesNode != null)
					value = attributesNode.DescriptionsLayout;
				// A found AttributesNode always gives a non-null boxed enum, so this is true
				// exactly when a parent exists.
				return value != null;
			}
			else if (nameof(Description) == propertyName)
			{
				Attribute attr = this.GetAttribute();
				if (attr != null)
				{
					value = attr.ContextualTitleProperty;
					return true;
				}

				value = null;
				return false;
			}
			else if (nameof(Class) == propertyName)
			{
				value = ((this.Parent as AttributesNode)?.DefaultAttributeClass);
				return value != null;
			}

			value = null;
			return false;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) => propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
		// Throws when the template table is missing; otherwise returns the XML of the edited copy,
		// and layoutRoot is left unchanged.
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// Importing into a new document gives a deep, separate copy, so the removals below
			// don't touch the shared template.
			tableNode = new XmlDocument().ImportNode(tableNode, deep: true);

			this.UpdateSideTextContent(tableNode, "LeftText", LeftText, this.GetControlNameFromId("LeftText"));
			this.UpdateSideTextContent(tableNode, "RightText", RightText, this.GetControlNameFromId("RightText"));
			this.UpdateFieldContent(tableNode);
			this.UpdateDescriptiveImage(tableNode);
			this.UpdateColumnsProperty(tableNode);

			SDLayoutHelper.SetProperty(tableNode, "controlName", this.GetControlNameFromId("FieldContainer"));

			return tableNode.OuterXml;
		}

		// The template's columnsStyle must list image, left text, field and right text columns in
		// that order. For example, "10%;20%;50%;20%" with no sibling image, LeftText "Name" and
		// empty RightText becomes "20%;50%". It needs at least three entries, and a fourth when
		// RightText is set.
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] splittedColumnsStyles = tableNode.Attributes["columnsStyle"].Value.Split(';');
			List<string> columnsStylesList = new List<string>();

			if (this.AnySiblingContainsImage())
				columnsStylesList.Add(splittedColumnsStyles[0]);

			if (!String.IsNullOrEmpty(this.LeftText))
				columnsStylesList.Add(splittedColumnsStyles[1]);

			columnsStylesList.Add(splittedColumnsStyles[2]);

			if (!String.IsNullOrEmpty(this.RightText))
				columnsStylesList.Add(splittedColumnsStyles[3]);

			tableNode.Attributes["columnsStyle"].Value = string.Join(";", columnsStylesList.ToArray());
		}

		// Keeps the image column when the image is set or when any sibling has one, matching the
		// column rule in UpdateColumnsProperty.
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode node = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (this.DescriptiveImage != null)
			{
				// With an image set, the template must provide the "DescriptiveImage" image
				// element, or an exception is thrown.
				if (node == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(node, "image", this.DescriptiveImage);
				SDLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("DescriptiveImage"));
			}
			else if (node != null)
			{
				XmlNode parent = node.ParentNode;
				parent.RemoveChild(node);
				// The parent cell is removed only when no sibling shows an image; otherwise the
				// empty cell keeps the column aligned.
				if (!this.AnySiblingContainsImage())
					parent.ParentNode.RemoveChild(parent);
			}
		}

		// A node without a ControlInfoNode child adds nothing here.
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
			controlInfo?.SetControlInfoProperties(props);
		}
		// Collects every property into a dictionary first, then writes them all onto the
		// template's data element that is bound to "&Variable". The field is always written as
		// readonly, and class is written only when one is set.
		private void UpdateFieldContent(XmlNode tableNode)
		{
			var propertyValue = new Dictionary<string, object>();

			AddControlInfoToProperties(propertyValue);

			// Attribute is marked NotNull, so GetName is called on it without a null check.
			SDLayoutHelper.SetProperty(ref propertyValue, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref propertyValue, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref propertyValue, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref propertyValue, "readonly", true);

			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref propertyValue, "class", Class);

			SDLayoutHelper.SetProperty(ref propertyValue, "visible", Visible);
			SDLayoutHelper.SetProperty(ref propertyValue, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref propertyValue, "inviteMessage", GetInviteMessage());

			XmlNode node = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

			// The template must contain the "&Variable" data element; without it, no properties
			// are written and an exception is thrown.
			if (node == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (var prop in propertyValue)
			{
				SDLayoutHelper.SetProperty(node, prop.Key, prop.Value);
			}
		}

		// Non-empty content sets the caption and control name. Empty content removes both the text
		// block and its enclosing cell, which matches UpdateColumnsProperty dropping that column.
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (!String.IsNullOrEmpty(content))
			{
				if (textblockNode == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				SDLayoutHelper.SetProperty(textblockNode, "caption", content);
				SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
			}
			else if (textblockNode != null)
			{
				XmlNode parent = textblockNode.ParentNode;
				parent.RemoveChild(textblockNode);
				parent.ParentNode.RemoveChild(parent);
			}
		}

		private string GetInviteMessage()
		{
			// With DescriptionLayout InviteMessage and Description "Customer", the invite message
			// is "Customer"; any other layout uses the InviteMessage property.
			return (DescriptionLayout == DescriptionLayoutEnum.InviteMessage) ? Description : InviteMessage;
		}

		// An empty Description always gives None, whatever the layout. InviteMessage also maps to
		// None, since the description is then shown as the invite message instead of a label.
		private LabelPositionEnum GetLabelPosition()
		{
			DescriptionLayoutEnum descriptionLayout;

			if (!String.IsNullOrEmpty(this.Description))
			{
				descriptionLayout = this.DescriptionLayout;
			}
			else
			{
				return LabelPositionEnum.None;
			}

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
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None:
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;
				default:
					// Reached only for enum values not listed above; the message reports both the
					// layout and the node's InternalName.
					throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		// Parent.Children includes this node, so its own DescriptiveImage counts too.
		private bool AnySiblingContainsImage()
		{
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).
				Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		// Returns null when no reference is set or when the referenced object is not an Attribute.
		private Attribute GetAttribute()
		{
			KBObject obj = null;

			if (this.Attribute != null)
				obj = this.Attribute.GetKBObject(this.FormDesignerPart.Model);
			else
				return null;

			return obj as Attribute;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
