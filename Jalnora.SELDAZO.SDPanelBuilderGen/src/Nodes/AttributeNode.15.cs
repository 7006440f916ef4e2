/*
 * Binds one knowledge-base attribute to a field in a generated layout, with optional left and
 * right texts, a descriptive image, label placement and appearance settings. Every property value
 * lives in the base node's property bag through GetPropertyValue and SetPropertyValue.
 * GetDefaultValue fills Description from the attribute's contextual title, and fills Class and
 * DescriptionLayout from a parent AttributesNode. GetLayout deep-copies the "FieldDefinitionTable"
 * table out of a layout template and edits that copy in a fixed order: side texts, the field data
 * control, the descriptive image, column styles, then the container name. It returns the copy's
 * outer XML and leaves the template unchanged.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Nodes.Attributes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each ControlDef gives a generated control a name pattern built from InternalName, such as
	/// "LeftText_{InternalName}". GetLayout asks for these names by id through
	/// GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[ControlDef("RightText", ControlType_Enum.InternalNameBuilder, ControlVisibilityType_Enum.Always, "RightText_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[ControlDef("Attribute", ControlType_Enum.InternalNameBuilder, ControlVisibilityType_Enum.Always, "Att_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.InternalNameBuilder, ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.InternalNameBuilder, ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.InternalNameBuilder, ControlVisibilityType_Enum.Always, "LeftText_{InternalName}", false)]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		/// <summary>
		/// The icon follows the Visible and NoSkip flags, so the tree icon changes when either one
		/// is toggled.
		/// </summary>
		public override string ImageName { get { return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false); } }
		/// <summary>
		/// With no attribute referenced, the base caption is used. Otherwise the caption is the
		/// attribute's name resolved against the designer model.
		/// </summary>
		public override string InternalCaption { get { return Attribute == null ? base.InternalCaption : Attribute.GetName(FormDesignerPart.Model); } }

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute { get { return GetPropertyValue<KBObjectReference>("Attribute"); } set { SetPropertyValue("Attribute", value); } }
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		[NodePropertyDefinition]
		public string Description { get { return GetPropertyValue<string>("Description"); } set { SetPropertyValue("Description", value); } }

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage { set { SetPropertyValue("DescriptiveImage", value); } get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); } }
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver()]
		[NodePropertyDefinition]
		public DescriptionLayoutEnum DescriptionLayout { get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); } set { SetPropertyValue("DescriptionLayout", value); } }
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible { get { return GetPropertyValue<bool>("Visible"); } set { SetPropertyValue("Visible", value); } }
		[Category("Form")]
		[DefaultValue(false)]
		[NodePropertyDefinition]
		public bool NoSkip { get { return GetPropertyValue<bool>("NoSkip"); } set { SetPropertyValue("NoSkip", value); } }

		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
		public string InviteMessage { get { return GetPropertyValue<string>("InviteMessage"); } set { SetPropertyValue("InviteMessage", value); } }
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText { get { return GetPropertyValue<string>("LeftText"); } set { SetPropertyValue("LeftText", value); } }
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText { get { return GetPropertyValue<string>("RightText"); } set { SetPropertyValue("RightText", value); } }

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class { get { return GetPropertyValue<ClassType>("Class"); } set { SetPropertyValue("Class", value); } }
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode { get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { SetPropertyValue("InvisibleMode", value); } }
		/// <summary>
		/// Returns true and sets value only when a default could be found. When it returns false,
		/// value is null and the caller gets no default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				Genexus.Common.Objects.Attribute attribute = GetAttribute();
				if (attribute != null)
				{
					// Description defaults to the attribute's contextual title. It falls through
					// to false when the reference is missing or does not resolve to an Attribute.
					value = attribute.ContextualTitleProperty;
					return true;
				}
				value = null;
				return false;
			}
			if (propertyName == "Class")
			{
				value = null;
				// Class only looks at the direct Parent, so an AttributesNode further up the tree
				// is not consulted here.
				AttributesNode parentAttributesNode = Parent as AttributesNode;
				if (parentAttributesNode != null)
					value = parentAttributesNode.DefaultAttributeClass;
				// The result is false when the parent is not an AttributesNode or its
				// DefaultAttributeClass is null.
				return value != null;
			}
			else if (propertyName == "DescriptionLayout")
			{
				value = null;
				// Unlike Class, this lookup goes through GetParent<AttributesNode>() rather than a
				// cast of Parent.
				AttributesNode parentAttributeNode = GetParent<AttributesNode>();
				if (parentAttributeNode != null)
					value = parentAttributeNode.DescriptionsLayout;
				return value != null;
			}
			value = null;
			return false;
		}
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// InviteMessage is hidden while DescriptionLayout is InviteMessage, because in that
			// mode GetInviteMessage uses Description instead.
			return !(propertyName == "InviteMessage" && DescriptionLayout == DescriptionLayoutEnum.InviteMessage);
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template must contain a table whose controlName is "FieldDefinitionTable";
			// otherwise generation stops with a designer exception.
			XmlNode currentTableControl = (XmlNode)layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (currentTableControl == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// ImportNode with deep set to true copies the whole subtree into a new document, so
			// the removals and edits below never touch layoutRoot.
			XmlNode newNode = (XmlNode)new XmlDocument().ImportNode(currentTableControl, true);
			UpdateSideTextContent(newNode, "LeftText", LeftText, (string)GetControlNameFromId("LeftText"));
			UpdateSideTextContent(newNode, "RightText", RightText, (string)GetControlNameFromId("RightText"));
			UpdateFieldContent(newNode);
			UpdateDescriptiveImage(newNode);
			UpdateColumnsProperty(newNode);
			SDLayoutHelper.SetProperty(newNode, "controlName", GetControlNameFromId("FieldContainer"));
			return newNode.OuterXml;
		}
		/// <summary>
		/// The template's columnsStyle is read as semicolon-separated entries in the order image,
		/// left text, field, right text. Only the columns that will exist are kept. Example:
		/// "a;b;c;d" with no image on any sibling, LeftText "Qty" and an empty RightText becomes
		/// "b;c".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			string[] splittedColumnsStyle;
			List<string> columns;
			string newColumnsStyle;
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			splittedColumnsStyle = tableNode.Attributes["columnsStyle"].Value.Split(';');
			columns = new List<string>();
			// The image column is kept when any sibling has an image, even if this node has none.
			// This matches UpdateDescriptiveImage, which keeps the empty cell in that case.
			if (AnySiblingContainsImage())
				columns.Add(splittedColumnsStyle[0]);
			if (!string.IsNullOrEmpty(LeftText))
				columns.Add(splittedColumnsStyle[1]);

			columns.Add(splittedColumnsStyle[2]);
			if (!string.IsNullOrEmpty(RightText))
				columns.Add(splittedColumnsStyle[3]);

			newColumnsStyle = string.Join(";", columns.ToArray());
			tableNode.Attributes["columnsStyle"].Value = newColumnsStyle;
		}
		/// <summary>
		/// With an image set, the template must have the DescriptiveImage control, which is then
		/// filled and renamed. With no image, that control is removed from the template.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageControlNode, imageTableCell;

			imageControlNode = (XmlNode)tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (DescriptiveImage != null)
			{
				if (imageControlNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				SDLayoutHelper.SetProperty(imageControlNode, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(imageControlNode, "controlName", GetControlNameFromId("DescriptiveImage"));
				return;
			}

			if (imageControlNode == null)
				return;

			imageTableCell = (XmlNode)imageControlNode.ParentNode;
			imageTableCell.RemoveChild(imageControlNode);
			// The now-empty cell is dropped only when no sibling shows an image. That keeps the
			// cell count in step with the columns chosen in UpdateColumnsProperty.
			if (!AnySiblingContainsImage())
				imageTableCell.ParentNode.RemoveChild(imageTableCell);
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
				controlInfo.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Collects the field settings into a dictionary and then writes them all onto the
		/// template's placeholder data control. ControlInfoNode properties go in first, and the
		/// field's own settings follow under their keys.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> fieldProperties = new Dictionary<string, object>();
			AddControlInfoToProperties(fieldProperties);
			// Attribute is dereferenced directly here. NotNull on its property definition marks it
			// as required.
			SDLayoutHelper.SetProperty(ref fieldProperties, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref fieldProperties, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref fieldProperties, "labelCaption", Description);
			// The field is always emitted as read-only.
			SDLayoutHelper.SetProperty(ref fieldProperties, "readonly", true);
			if (Class != null)
				SDLayoutHelper.SetProperty(ref fieldProperties, "class", Class);
			SDLayoutHelper.SetProperty(ref fieldProperties, "visible", Visible);
			SDLayoutHelper.SetProperty(ref fieldProperties, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref fieldProperties, "inviteMessage", GetInviteMessage());
			// The placeholder is the data element bound to "&Variable". Its absence aborts
			// generation.
			XmlNode dataVariableControl = (XmlNode)tableNode.SelectSingleNode(@".//data[@attribute=""&Variable""]");
			if (dataVariableControl == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> kpv in fieldProperties)
				SDLayoutHelper.SetProperty(dataVariableControl, kpv.Key, kpv.Value);
		}
		/// <summary>
		/// When content is empty, the textblock and its enclosing cell are removed, and a missing
		/// textblock is tolerated. When content is set, the textblock must exist; its caption and
		/// controlName are then written.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textControlNode = (XmlNode)tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (string.IsNullOrEmpty(content))
			{
				if (textControlNode == null)
					return;

				XmlNode actualTableCell = (XmlNode)textControlNode.ParentNode;
				actualTableCell.RemoveChild(textControlNode);
				// The whole cell goes, not just the textblock, so the table loses that column.
				// UpdateColumnsProperty drops the matching style entry for the same empty text.
				actualTableCell.ParentNode.RemoveChild(actualTableCell);
				return;
			}

			if (textControlNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

			SDLayoutHelper.SetProperty(textControlNode, "caption", content);
			SDLayoutHelper.SetProperty(textControlNode, "controlName", controlName);
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout the description itself becomes the invite text. Any other
			// layout uses the InviteMessage property.
			return DescriptionLayout != DescriptionLayoutEnum.InviteMessage ? InviteMessage : Description;
		}
		/// <summary>
		/// Maps DescriptionLayout onto a label position. An empty Description always yields None,
		/// whatever the layout.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			if (string.IsNullOrEmpty(Description))
			{
				return LabelPositionEnum.None;
			}
			var descriptionLayout = DescriptionLayout;
			switch (descriptionLayout)
			{
				case DescriptionLayoutEnum.None:
				// With InviteMessage layout the description appears inside the field through
				// GetInviteMessage, so no separate label is placed.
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
			}
			// Reached only for a DescriptionLayout value not listed above. The message reports the
			// value and this node's InternalName.
			throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
		}

		/// <summary>
		/// True when any child of Parent that implements IDescriptiveImageNode has a
		/// DescriptiveImage set. This decides whether the image column and cell are kept.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			return Parent.Children.Where(a => a is IDescriptiveImageNode)
				.Any(a => ((IDescriptiveImageNode)a).DescriptiveImage != null);
		}

		/// <summary>
		/// Returns null when no reference is set or when the referenced object is not an Attribute.
		/// </summary>
		private Genexus.Common.Objects.Attribute GetAttribute()
		{
			KBObject attribute = null;
			if (Attribute != null)
				attribute = Attribute.GetKBObject(FormDesignerPart.Model);
			return attribute as Genexus.Common.Objects.Attribute;
		}
		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
