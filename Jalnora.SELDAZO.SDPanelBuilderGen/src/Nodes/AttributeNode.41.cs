/*
 * Represents one attribute field in a panel designer tree, keeps its settings in the node's
 * property bag, and turns them into layout XML. GetLayout finds the table named
 * FieldDefinitionTable under the given layout root and deep-copies it into a new document. It then
 * fills or strips the side text blocks, writes the data control's properties, and sets or removes
 * the descriptive image. Finally it trims the column styles to the cells that remain and renames
 * the table. Defaults for DescriptionLayout and Class come from an AttributesNode parent, and the
 * Description default comes from the referenced attribute's contextual title.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Xml;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Interop;
using System.Windows.Forms;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The ControlDef ids FieldContainer, DescriptiveImage, LeftText and RightText are the same ids
	// passed to GetControlNameFromId when the layout is generated, and each name pattern embeds
	// the node's InternalName.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("FieldContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Panel, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("DescriptiveImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Image, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LeftText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Textblock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Always, "LeftText_{InternalName}")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RightText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Textblock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Always, "RightText_{InternalName}")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Attribute", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Data, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Always, "Att_{InternalName}")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			// Only Visible and NoSkip vary the icon name; the other two flags are passed as fixed
			// values.
			get { return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false); }
		}

		public override string InternalCaption
		{
			// With no attribute reference set, the caption falls back to the base caption instead
			// of an attribute name.
			get { return (Attribute == null) ? base.InternalCaption : Attribute.GetName(FormDesignerPart.Model); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			// Marked NotNull because UpdateFieldContent reads the attribute name from this
			// reference without checking it for null.
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		public string Description
		{
			// When unset, GetDefaultValue supplies the referenced attribute's
			// ContextualTitleProperty.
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

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			// When unset, GetDefaultValue takes DescriptionsLayout from the nearest AttributesNode
			// found by GetParent.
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
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage
		{
			// Hidden by IsVisibleProperty when DescriptionLayout is InviteMessage, because
			// GetInviteMessage then uses Description instead of this value.
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
			// A non-empty value keeps the LeftText text block and its column style; an empty one
			// removes both the text block and its enclosing cell.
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

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[Category("Appearance")]
		public ClassType Class
		{
			// The default is the direct parent's DefaultAttributeClass; when the class is null, no
			// "class" property is written to the data control.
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

		// Returns true only when a default was produced; unknown property names leave value null
		// and return false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "DescriptionLayout")
			{
				AttributesNode parentNode = GetParent<AttributesNode>();
				if (parentNode != null)
				{
					value = parentNode.DescriptionsLayout;
				}
				return value != null;
			}
			if (propertyName == "Class")
			{
				// Unlike DescriptionLayout, which uses GetParent, Class only consults the
				// immediate Parent.
				if (Parent is AttributesNode)
				{
					value = (Parent as AttributesNode).DefaultAttributeClass;
				}
				return value != null;
			}
			if (propertyName == "Description")
			{
				var attribute = GetAttribute();
				if (attribute != null)
				{
					// Returns true once the attribute resolves, even if its contextual title is
					// itself null.
					value = attribute.ContextualTitleProperty;
					return true;
				}
			}
			return false;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The body returns on its first pass, so the loop never repeats; every property except
			// InviteMessage is always visible.
			while (true)
			{
				if (propertyName == "InviteMessage")
				{
					if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
					{
						return false;
					}
					return true;
				}
				return true;
			}
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template table is located by its template control name, and the method throws if
			// it is missing.
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (tableNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			}
			// ImportNode makes a deep copy in a fresh document, so the removals below never alter
			// the layoutRoot template.
			XmlNode tableClone = new XmlDocument().ImportNode(tableNode, true);
			UpdateSideTextContent(tableClone, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tableClone, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(tableClone);
			UpdateDescriptiveImage(tableClone);
			UpdateColumnsProperty(tableClone);
			// Renaming happens last because the table was found by its template name
			// FieldDefinitionTable.
			tableClone.SetProperty("controlName", GetControlNameFromId("FieldContainer"));

			return tableClone.OuterXml;
		}


		// Expects columnsStyle to hold at least four ';'-separated entries in the order image,
		// left text, field, right text, and keeps only those whose cells survive. For example,
		// "a;b;c;d" with no sibling image, LeftText "Qty" and an empty RightText becomes "b;c".
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			string[] columnStyles;
			List<string> columns;
			string columnsStyleProperty;
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				columnsStyleProperty = tableNode.Attributes["columnsStyle"].Value;
				columnStyles = columnsStyleProperty.Split(';');
				columns = new List<string>();
				// This test matches the rule in UpdateDescriptiveImage, which keeps the image cell
				// whenever any node under the parent, this one included, has an image. The column
				// count therefore stays in step with the cells.
				if (AnySiblingContainsImage())
				{
					columns.Add(columnStyles[0]);
				}
				if (!string.IsNullOrEmpty(LeftText))
				{
					columns.Add(columnStyles[1]);
				}
				// The field column is always kept, because the data control is never removed.
				columns.Add(columnStyles[2]);
				if (!string.IsNullOrEmpty(RightText))
				{
					columns.Add(columnStyles[3]);
				}
				columnsStyleProperty = string.Join(";", columns.ToArray());
				tableNode.Attributes["columnsStyle"].Value = columnsStyleProperty;
			}
		}

		// With an image set, the template's image control must exist; it receives the image and
		// its final name. Without one, the control is removed, and its cell is removed only when
		// no node under the parent has an image.
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode descriptiveImageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (DescriptiveImage != (KBObjectReference)null)
			{
				if (descriptiveImageNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				else
				{
					descriptiveImageNode.SetProperty("image", DescriptiveImage);
				}
				descriptiveImageNode.SetProperty("controlName", GetControlNameFromId("DescriptiveImage"));
			}
			else if (descriptiveImageNode != null)
			{
				XmlNode cellNode = descriptiveImageNode.ParentNode;
				cellNode.RemoveChild(descriptiveImageNode);
				if (!AnySiblingContainsImage())
				{
					cellNode.ParentNode.RemoveChild(cellNode);
				}
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Control info properties go into the dictionary first, before this node's own values
			// are set into the same dictionary.
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			var props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);
			// This dereferences Attribute directly, so an unset reference fails here.
			SDLayoutHelper.SetProperty(ref props, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
			// The generated data control is always read-only.
			SDLayoutHelper.SetProperty(ref props, "readonly", true);
			if (Class != null)
			{
				SDLayoutHelper.SetProperty(ref props, "class", Class);
			}
			SDLayoutHelper.SetProperty(ref props, "visible", Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

			// The template's data control is found by its "&Variable" placeholder; the "attribute"
			// entry in props then replaces that placeholder with the attribute's name.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}
			foreach (var item in props)
			{
				dataNode.SetProperty(item.Key, item.Value);
			}
		}

		// Requires the named text block when content is non-empty. When content is empty, it
		// removes the text block and then its parent cell, so the parent must itself have a
		// parent.
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (!string.IsNullOrEmpty(content))
			{
				if (textblockNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				textblockNode.SetProperty("caption", content);
				textblockNode.SetProperty("controlName", controlName);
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
			// For example, with DescriptionLayout InviteMessage and Description "Amount", the
			// invite message is "Amount", and any InviteMessage value is ignored.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
			{
				return Description;
			}
			return InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// An empty Description yields no label whatever the layout. InviteMessage also yields
			// none, because the description is shown as the invite message instead.
			if (string.IsNullOrEmpty(Description))
            {
                return LabelPositionEnum.None;
            }
			var descriptionLayout = DescriptionLayout;
			switch (descriptionLayout)
			{
				case DescriptionLayoutEnum.InviteMessage: return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Top:           return LabelPositionEnum.Top; 
				case DescriptionLayoutEnum.Bottom:        return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left:          return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right:         return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.None:          return LabelPositionEnum.None;
				case DescriptionLayoutEnum.PlatformDefault: return LabelPositionEnum.PlatformDefault;
				default:
					// Any DescriptionLayout value not listed above throws, naming the value and
					// this node.
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}



		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node itself, so this node's own image also counts.
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => ((a as IDescriptiveImageNode).DescriptiveImage != null));
		}
		private Attribute GetAttribute()
		{
			// Returns null when the reference is unset, does not resolve in the model, or resolves
			// to an object that is not an Attribute.
			KBObject attributeFromSettedProperty = null;
			if (Attribute != null )
			{
				attributeFromSettedProperty = Attribute.GetKBObject(FormDesignerPart.Model);
			}
			if (attributeFromSettedProperty != null)
				return attributeFromSettedProperty as Attribute;
			return null;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
