/*
 * Builds one attribute field of a panel layout and holds its designer settings. Each setting is
 * stored through the base property bag, and GetDefaultValue fills unset values from the referenced
 * KB attribute or the parent AttributesNode. GetLayout copies the "FieldDefinitionTable" template
 * out of the given layout XML and fills the copy's side texts, data element and descriptive image.
 * It then cuts the template's columnsStyle down to the columns still in use and returns the result
 * as an XML string. The column trimming looks at this node's LeftText and RightText and at whether
 * any sibling has a descriptive image, so the output depends on the sibling nodes as well as on
 * this one.
 */
using System;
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
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Utilities;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute",
				typeof (Icons), InternalNameDescription = "Name", InternalNameVisible = true,
				CaptionProperties = "Attribute",
				ImageProperties = "NoSkip:Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(Icons))]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("Attribute", ControlType_Enum.None, ControlVisibilityType_Enum.Always, "Att_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.None, ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.None, ControlVisibilityType_Enum.Always, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.None, ControlVisibilityType_Enum.Always, "RightText_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.None, ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}", false)]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// Only Visible and NoSkip change the icon name; the first and last arguments are
				// fixed.
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// If Attribute is not set yet, use the base caption.
				if (Attribute == null)
					return base.InternalCaption;
				else
					return Attribute.GetName(this.FormDesignerPart.Model);
			}
		}

		/// <summary>
		/// Returns true only when a default was found, and then value holds it; on false, value is
		/// always null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Description":
					// Null when the Attribute reference is unset or does not resolve to an
					// Attribute object, so Description gets no default in either case.
					Genexus.Common.Objects.Attribute att = GetAttribute();
					if (att != null)
					{
						value = att.ContextualTitleProperty;
						return true;
					}
					else
					{
						value = null;
						return false;
					}

				case "DescriptionLayout":
					{
						value = null;
						// DescriptionLayout comes from the node that GetParent<AttributesNode>
						// returns, while Class below only checks the immediate Parent.
						AttributesNode parent = this.GetParent<AttributesNode>();
						if (parent != null)
							value = parent.DescriptionsLayout;
						// False when no AttributesNode was found, so the property keeps its own
						// value.
						return value != null;
					}

				case "Class":
					{
						value = null;
						var parentAttributesNode = this.Parent as AttributesNode;
						if (parentAttributesNode != null)
							value = parentAttributesNode.DefaultAttributeClass;
						// A parent that is not an AttributesNode, or one with no
						// DefaultAttributeClass, gives no default class.
						return value != null;
					}

				default:
					value = null;
					return false;
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// InviteMessage is hidden only under the InviteMessage layout, because
			// GetInviteMessage then uses Description as the invite text instead.
			return (propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject =false)]
		public KBObjectReference Attribute
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				base.SetPropertyValue("Attribute", value);
			}
		}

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
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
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

		[System.ComponentModel.DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Form")]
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

		[System.ComponentModel.DefaultValue(false)]
		[Category("Form")]
		[NodePropertyDefinition]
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

		[System.ComponentModel.DefaultValue("")]
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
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

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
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
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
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

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template table must carry controlName "FieldDefinitionTable"; without it no
			// layout can be produced, so this throws.
			var table = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (table == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// Import the FieldDefinitionTable into a new document
			var fieldDefTable = (XmlNode) new XmlDocument().ImportNode(table, true);

			// The steps below edit only the imported copy, so layoutRoot stays unchanged for other
			// nodes. Side texts go first because each empty text removes its textblock and that
			// textblock's container.
			UpdateSideTextContent(fieldDefTable, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(fieldDefTable, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(fieldDefTable);
			UpdateDescriptiveImage(fieldDefTable);
			UpdateColumnsProperty(fieldDefTable);
			// The table is named with this node's FieldContainer control name only after its
			// contents are filled, and the copy is returned as a string.
			SDLayoutHelper.SetProperty(fieldDefTable, "controlName", GetControlNameFromId("FieldContainer"));
			return fieldDefTable.OuterXml;
		}

		/// <summary>
		/// Requires columnsStyle to hold at least three ';'-separated parts, in the order image,
		/// left text, field, right text; the fourth is read only when RightText is set. For
		/// example, "10%;20%;50%;20%" with no sibling image, no LeftText and RightText "kg" becomes
		/// "50%;20%".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			//We cannot let the layout model to calculate the columns distribution, as we will lose the information if the calculation
			//is based in the Left/Right texts.
			//The idea is to update the column size style of the table if some sibling attribute has an image or a left/right label.
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			var controlNameSplits = tableNode.Attributes["columnsStyle"].Value.Split(';');

			var columsPercent = new List<string>();

			//first position is the images section column's percentage
			if (AnySiblingContainsImage())
			{
				// The image column follows the siblings, not this node, so every field in the
				// group keeps the same column set.
				columsPercent.Add(controlNameSplits[0]);
			}

			//second position is the left text
			if (!string.IsNullOrEmpty(LeftText))
				columsPercent.Add(controlNameSplits[1]);

			//third position is the attribute info column's percentage
			columsPercent.Add(controlNameSplits[2]);

			if (!string.IsNullOrEmpty(RightText))
				columsPercent.Add(controlNameSplits[3]);

			//update the attribute
			tableNode.Attributes["columnsStyle"].Value = string.Join(";", columsPercent.ToArray());
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			// The template's image element, found by controlName "DescriptiveImage", is kept or
			// removed depending on DescriptiveImage.
			XmlNode imageElement = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			// With an image set, the template must contain the image element, and the element gets
			// the image reference and this node's control name.
			if (DescriptiveImage != null)
			{
				if (imageElement == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(imageElement, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(imageElement, "controlName", GetControlNameFromId("DescriptiveImage"));
				return;
			}

			// remove the images if attributes has no image
			if (imageElement == null)
				return;

			// remove image element
			XmlNode imageContainer = imageElement.ParentNode;
			// Only this node's image is removed when it has none. The container stays while a
			// sibling still has an image, which matches the image column kept by
			// UpdateColumnsProperty.
			imageContainer.RemoveChild(imageElement);
			// remove image container if not siblings with images
			if (!AnySiblingContainsImage())
			{
				imageContainer.ParentNode.RemoveChild(imageContainer);
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// The ControlInfoNode child is optional; when present, its properties are written into
			// props before the field's own settings.
			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);
			// Builds the full set of properties for the field's data element, starting with the
			// attribute name resolved through the model.
			SDLayoutHelper.SetProperty(ref props, "attribute", this.Attribute.GetName(this.FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			// The field is always written as read-only.
			SDLayoutHelper.SetProperty(ref props, "readonly", true);
			// The class key is written only when a Class is set.
			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// The data element whose attribute is "&Variable" is the template slot that receives
			// every property collected above.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, object> entry in props) //So that the attributes are sorted if serializing the property bag produces a sorted list
			{
				SDLayoutHelper.SetProperty(dataNode, entry.Key, entry.Value);
			}
		}

		/// <summary>
		/// An empty content removes the textblock and its container, which is the same condition
		/// UpdateColumnsProperty uses to drop that text's column. Non-empty content requires the
		/// textblock to exist and sets its caption and control name.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockElement = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (string.IsNullOrEmpty(content))
			{
				if (textblockElement == null)
					return;

				//remove the textblock, label will not be visible
				//then remove its container
				XmlNode textblockContainer = textblockElement.ParentNode;
				textblockContainer.RemoveChild(textblockElement);
				// Removing the container as well leaves no empty cell behind for the missing
				// label.
				textblockContainer.ParentNode.RemoveChild(textblockContainer);
			}
			else
			{
				if (textblockElement == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

				SDLayoutHelper.SetProperty(textblockElement, "caption", content);
				SDLayoutHelper.SetProperty(textblockElement, "controlName", controlName);
			}
		}

		public override int GetHelpPageId()
		{
			// A fixed help page number for this node type.
			return 19988;
		}

		#region Private members
		/// <summary>
		/// Under the InviteMessage layout, the description is shown as the invite text; under any
		/// other layout, the InviteMessage property is used.
		/// </summary>
		private string GetInviteMessage()
		{
			if (DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
				return InviteMessage;
			return Description;
		}

		/// <summary>
		/// An empty Description gives None whatever the layout; for example, Description "Name"
		/// with layout Top gives Top. A layout value not listed in the switch throws.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			if (String.IsNullOrEmpty(Description))
				return LabelPositionEnum.None;

			switch (DescriptionLayout)
			{
				case DescriptionLayoutEnum.Bottom:
					return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Top:
					return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.Left:
					return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right:
					return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.None:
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
			// Parent.Children also contains this node, so the result is true when this node itself
			// has an image. In UpdateDescriptiveImage it is called only after this node is known
			// to have none, so there it checks the other children only.
			return base.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);		
		}

		private Genexus.Common.Objects.Attribute GetAttribute()
		{
			KBObject att;
			// Resolves the reference through the designer model and returns the object only when
			// it is an Attribute; otherwise it returns null.
			if (this.Attribute != null && (att = this.Attribute.GetKBObject(this.FormDesignerPart.Model)) is Genexus.Common.Objects.Attribute)
				return (Genexus.Common.Objects.Attribute)att;
			return null;
		}
		#endregion
	}
}
