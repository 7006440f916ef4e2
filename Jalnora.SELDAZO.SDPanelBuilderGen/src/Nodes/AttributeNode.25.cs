/*
 * Represents one attribute field of a panel design and turns it into a layout fragment. GetLayout
 * copies the template table named FieldDefinitionTable from the given layout XML into a new
 * document. It fills in the side texts, the field's data node and the descriptive image, then
 * trims the columnsStyle list so it matches the cells that remain. Property values live in the
 * node's property bag, and GetDefaultValue supplies fallbacks from the referenced attribute or
 * from the parent AttributesNode. Several layout decisions depend on sibling nodes under the same
 * parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using System.Drawing;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Forms;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Help;
using Artech.Common.Services;

using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Resources;



namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]

	[ControlDef("FieldContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Both, "FieldContainer_{InternalName}")]
	[ControlDef("DescriptiveImage", ControlType_Enum.Container, ControlVisibilityType_Enum.Both, "DescriptiveImage_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.Container, ControlVisibilityType_Enum.Both, "LeftText_{InternalName}")]
	[ControlDef("RightText", ControlType_Enum.Container, ControlVisibilityType_Enum.Both, "RightText_{InternalName}")]

	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), CaptionProperties="Attribute", ImageProperties="NoSkip:Visible:Required",
		InternalNameVisible=true, InternalNameDescription = "Name")]
	[ControlDef("Attribute", ControlType_Enum.Container, ControlVisibilityType_Enum.Both, "Att_{InternalName}")]

	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		/// <summary>
		/// The icon name is derived from the current Visible and NoSkip values, so it changes
		/// whenever those properties change.
		/// </summary>
		public override string ImageName { get { return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false); } }
		/// <summary>
		/// Falls back to the base caption while no attribute is referenced yet.
		/// </summary>
		public override string InternalCaption { get { return Attribute == null ? base.InternalCaption : Attribute.GetName(FormDesignerPart.Model); } }

		/// <summary>
		/// Must reference an existing attribute: UpdateFieldContent dereferences this reference
		/// without a null check when building the layout.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute { get { return GetPropertyValue<KBObjectReference>("Attribute"); } set { SetPropertyValue("Attribute", value); } }

		/// <summary>
		/// When no value is set, GetDefaultValue supplies the referenced attribute's contextual
		/// title.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description { get { return GetPropertyValue<string>("Description"); } set { SetPropertyValue("Description", value); } }

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage { get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); } set { SetPropertyValue("DescriptiveImage", value); } }

		/// <summary>
		/// The default comes from the parent AttributesNode's DescriptionsLayout, through
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout { get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); } set { SetPropertyValue("DescriptionLayout", value); } }

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible { get { return GetPropertyValue<bool>("Visible"); } set { SetPropertyValue("Visible", value); } }

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip { get { return GetPropertyValue<bool>("NoSkip"); } set { SetPropertyValue("NoSkip", value); } }

		/// <summary>
		/// IsVisibleProperty hides this property while DescriptionLayout is InviteMessage, because
		/// Description is then used as the invite message.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage { get { return GetPropertyValue<string>("InviteMessage"); } set { SetPropertyValue("InviteMessage", value); } }

		/// <summary>
		/// When empty, GetLayout removes the left textblock and its cell, and UpdateColumnsProperty
		/// drops the matching column style.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText { get { return GetPropertyValue<string>("LeftText"); } set { SetPropertyValue("LeftText", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string RightText { get { return GetPropertyValue<string>("RightText"); } set { SetPropertyValue("RightText", value); } }

		/// <summary>
		/// The default is the parent AttributesNode's DefaultAttributeClass; a null class is not
		/// written to the field.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class { get { return GetPropertyValue<ClassType>("Class"); } set { SetPropertyValue("Class", value); } }

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode { get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { SetPropertyValue("InvisibleMode", value); } }

		/// <summary>
		/// Returns true only when a value was found; otherwise value is null. Property names other
		/// than the three handled here always yield false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value) 
		{
			if(propertyName == "Description")
			{
				Genexus.Common.Objects.Attribute att = GetAttribute();
				if(att != null)
				{
					value = att.ContextualTitleProperty;
					return true;
				}
				value = null;
				return false;
			}
			if (propertyName == "DescriptionLayout")
			{
				value = null;
				AttributesNode parent = GetParent<AttributesNode>();
				if( parent != null)
					value = parent.DescriptionsLayout;
				return value != null;
			}
			if (propertyName == "Class")
			{
				value = null;
				// Only the immediate Parent is checked here, and only when it is an
				// AttributesNode.
				if (Parent is AttributesNode)
					value = ((AttributesNode)Parent).DefaultAttributeClass;

				return value != null;
			}
			value = null;
			return false;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is visible except InviteMessage, which is hidden while the layout is
			// InviteMessage.
			return (propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template table may sit at any depth under layoutRoot; if it is missing, no
			// layout can be built and an exception is thrown.
			XmlNode columnDefinitionTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (columnDefinitionTable == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			XmlDocument document = new XmlDocument();
			// ImportNode makes a deep copy owned by the new document, so the edits below leave
			// layoutRoot untouched.
			XmlNode table = document.ImportNode(columnDefinitionTable, true);

			// Side texts and the image are handled before UpdateColumnsProperty, because removing
			// their cells must be matched by removing their column styles.
			UpdateSideTextContent(table, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(table, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(table);
			UpdateDescriptiveImage(table);
			UpdateColumnsProperty(table);
			table.SetProperty("controlName", GetControlNameFromId("FieldContainer")); // Change the column definition table into a table that represents each control instance
			return table.OuterXml;
		}

		/// <summary>
		/// Expects at least four style entries, in this order: image, left text, field, right text.
		/// Example: with "a;b;c;d", no sibling image, LeftText "x" and an empty RightText, the
		/// result is "b;c". The image column is kept whenever any sibling has an image, matching
		/// the cell that UpdateDescriptiveImage keeps.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(';');
				List<string> values = new List<string>();
				if (AnySiblingContainsImage())
					values.Add(columns[0]);
				if (!string.IsNullOrEmpty(LeftText))
					values.Add(columns[1]);
				values.Add(columns[2]);
				if (!string.IsNullOrEmpty(RightText))
					values.Add(columns[3]);
				string newVal = string.Join(";", values.ToArray());
				tableNode.Attributes["columnsStyle"].Value = newVal;
			}
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			// The template's image control is found by its template name and then renamed to a
			// per-instance name.
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (DescriptiveImage != null)
			{
				if (imageNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}

				imageNode.SetProperty("image", DescriptiveImage);
				imageNode.SetProperty("controlName", GetControlNameFromId("DescriptiveImage"));
				return;
			}

			if (imageNode != null)
			{
				XmlNode parent = imageNode.ParentNode;
				parent.RemoveChild(imageNode);
				// This node itself is among the siblings, but its DescriptiveImage is null on this
				// path, so only other nodes can keep the cell.
				if (!AnySiblingContainsImage())
				{
					// None of the siblings of this node define a descriptive image.
					// In this scenario we must remove the image cell placeholder, or the layout will break because it expects a given number of columns
					parent.ParentNode.RemoveChild(parent);
				}
			}
		}

		/// <summary>
		/// Copies the settings of a child ControlInfoNode, if one exists, into props; without such
		/// a child, props is left unchanged.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
				controlInfo.SetControlInfoProperties(props);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> controlProperties = new Dictionary<string, object>();
			// The control info properties go in first, and this node's own settings are written
			// into the same dictionary afterwards.
			AddControlInfoToProperties(controlProperties);
			controlProperties.SetProperty("attribute", Attribute.GetName(FormDesignerPart.Model));
			controlProperties.SetProperty("labelPosition", GetLabelPosition());
			controlProperties.SetProperty("labelCaption", Description);
			// The generated field is always read-only.
			controlProperties.SetProperty("readonly", true);
			if (Class != null)
				controlProperties.SetProperty("class", Class);
			controlProperties.SetProperty("visible", Visible);
			controlProperties.SetProperty("invisibleMode", InvisibleMode);
			controlProperties.SetProperty("inviteMessage", GetInviteMessage());

			// The template marks the field's data node with the placeholder attribute value
			// "&Variable". Each collected property, including "attribute", is then written onto
			// that node.
			XmlNode attributeDataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (attributeDataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			foreach (KeyValuePair<string, object> kpv in controlProperties)
				attributeDataNode.SetProperty(kpv.Key, kpv.Value);
		}

		/// <summary>
		/// With content, the textblock must exist and gets its caption and per-instance name.
		/// Without content, both the textblock and its parent cell are removed, which keeps the
		/// cells in line with the styles dropped in UpdateColumnsProperty.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode sideTextNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (!string.IsNullOrEmpty(content))
			{
				if (sideTextNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				sideTextNode.SetProperty("caption", content);
				sideTextNode.SetProperty("controlName", controlName);
			}
			else if (sideTextNode != null)
			{
				XmlNode parent = sideTextNode.ParentNode;
				parent.RemoveChild(sideTextNode);
				parent.ParentNode.RemoveChild(parent);
			}
		}
		
		/// <summary>
		/// With the InviteMessage layout, the description is shown as the field's invite text
		/// instead of as a label.
		/// </summary>
		private string GetInviteMessage()
		{
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;
			return InviteMessage;
		}
		/// <summary>
		/// An empty Description gives no label whatever the layout. InviteMessage also maps to
		/// None, because that text goes into the field instead. An unrecognized layout value
		/// throws, naming this node's InternalName.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			if (string.IsNullOrEmpty(Description))
				return LabelPositionEnum.None;

			switch (DescriptionLayout)
			{
				case DescriptionLayoutEnum.None: return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Left: return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Top: return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.Right: return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Bottom: return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.InviteMessage:
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}			
		}

		private bool AnySiblingContainsImage()
		{
			// Counts every child of Parent that implements IDescriptiveImageNode, this node
			// included, and is true if any of them has a non-null image.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private Genexus.Common.Objects.Attribute GetAttribute()
		{
			// Returns null when no reference is set or when the referenced object is not an
			// attribute.
			if (Attribute != null && Attribute.GetKBObject(FormDesignerPart.Model) is Genexus.Common.Objects.Attribute)
				return Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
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
