/*
 * Represents one attribute field in a panel designer and turns it into layout XML. Each property
 * is read and written by name through GetPropertyValue and SetPropertyValue. GetDefaultValue fills
 * Class, DescriptionLayout and Description from the parent AttributesNode or the referenced
 * attribute, and IsVisibleProperty hides InviteMessage in one layout. GetLayout copies the
 * "FieldDefinitionTable" template and then edits the copy in a set order: side texts, data field,
 * descriptive image, column sizes, container name. The column sizes come last because they must
 * match the cells left after the earlier steps removed some.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef ids ("FieldContainer", "LeftText", "RightText", "DescriptiveImage") are the
	/// ones GetLayout passes to GetControlNameFromId. Each name pattern carries an {InternalName}
	/// placeholder.
	/// </summary>
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("FieldContainer", ControlType_Enum.Structure, ControlVisibilityType_Enum.WhenAdded, "FieldContainer_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.Structure, ControlVisibilityType_Enum.WhenAdded, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.Structure, ControlVisibilityType_Enum.WhenAdded, "LeftText_{InternalName}", false)]
	[ControlDef("RightText", ControlType_Enum.Structure, ControlVisibilityType_Enum.WhenAdded, "RightText_{InternalName}", false)]
	[ControlDef("Attribute", ControlType_Enum.Structure, ControlVisibilityType_Enum.WhenAdded, "Att_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public class AttributeNode: BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			// The icon depends only on Visible and NoSkip, because the required flag is always
			// passed as false.
			get { return IconHelper.GetIconNameFromProperties(isAttribute: true, visibleProperty: Visible, noSkipProperty: NoSkip, requiredProperty: false); }
		}

		public override string InternalCaption
		{
			get
			{
				// With no attribute referenced, the base caption is used. Otherwise the caption is
				// the attribute's name as resolved against the designer model.
				if (Attribute == null) return base.InternalCaption;
				return Attribute.GetName(FormDesignerPart.Model);
			}
		}

		/// <summary>
		/// The reference must point to an existing Attribute. Empty or missing objects are
		/// disallowed, which UpdateFieldContent depends on when it calls Attribute.GetName without
		/// a null check.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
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

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[System.ComponentModel.Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");}
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[System.ComponentModel.DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible");}
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Form")]
		[System.ComponentModel.DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Form")]
		public string InviteMessage
		{			
			get { return GetPropertyValue<string>("InviteMessage");}
			set { SetPropertyValue("InviteMessage", value);}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Form")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText");}
			set { SetPropertyValue("LeftText", value);}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Form")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value);}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		[System.ComponentModel.Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Returns true only when a non-null value was found. Class looks only at the direct
		/// parent, while DescriptionLayout searches ancestors. If Description has no resolvable
		/// Attribute, it falls through to the final branch, which returns null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Class")
			{
				value = (Parent as AttributesNode)?.DefaultAttributeClass;
				return (value != null);
			}
			if (propertyName == "DescriptionLayout")
			{
				value = GetParent<AttributesNode>()?.DescriptionsLayout;
				return (value != null);
			}
			if (propertyName == "Description")
			{
				var attribute = GetAttribute();
				if (attribute != null)
				{
					value = attribute.ContextualTitleProperty;
					return true;
				}
			}
			value = null;
			return false;
		}

		/// <summary>
		/// When the description is shown as the invite message, GetInviteMessage uses Description
		/// instead, so the InviteMessage property is hidden as having no effect.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "InviteMessage")
				return (DescriptionLayout != DescriptionLayoutEnum.InviteMessage);

			return true;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "FieldDefinitionTable"));

			if (tableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// ImportNode deep-copies the template into a fresh document, so the removals and
			// renames below leave layoutRoot unchanged.
			XmlNode newTableNode = new XmlDocument().ImportNode(tableNode, true);
			UpdateSideTextContent(newTableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(newTableNode, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(newTableNode);
			UpdateDescriptiveImage(newTableNode);
			UpdateColumnsProperty(newTableNode);

			newTableNode.SetProperty("controlName", GetControlNameFromId("FieldContainer"));
			return newTableNode.OuterXml;
		}
		
		/// <summary>
		/// columnsStyle is expected to hold at least four semicolon-separated sizes, in the order
		/// image, left text, field, right text. Fewer entries cause an index exception. For
		/// example, "10%;20%;50%;20%" with no image on any sibling, LeftText empty and RightText
		/// "kg" becomes "50%;20%".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			XmlNode tableNodeColumnsStyle = tableNode.Attributes["columnsStyle"];
			if (tableNodeColumnsStyle == null) return;
			string[] definedColumnsSizes = tableNodeColumnsStyle.Value.Split(';');
			var newSizes = new List<string>();

			// The image column is kept whenever any node under the same parent has an image. This
			// matches UpdateDescriptiveImage, which keeps the image cell in that same case.
			if (AnySiblingContainsImage())
			{
				newSizes.Add(definedColumnsSizes[0]);
			}

			if (!String.IsNullOrEmpty(LeftText)) newSizes.Add(definedColumnsSizes[1]);
			newSizes.Add(definedColumnsSizes[2]);
			if (!String.IsNullOrEmpty(RightText)) newSizes.Add(definedColumnsSizes[3]);

			tableNodeColumnsStyle.Value = String.Join(";", newSizes.ToArray());
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			var imageNode = tableNode.SelectSingleNode(string.Format(@".//image[@controlName=""{0}""]", "DescriptiveImage"));
			// With no image set, only the image element is removed. Its enclosing cell is also
			// removed when no sibling has an image. This node's own DescriptiveImage is null here,
			// so only the other siblings count.
			if (DescriptiveImage == null)
			{
				if (imageNode == null) return;
				var imageNodeParent = imageNode.ParentNode;
				imageNodeParent.RemoveChild(imageNode);
				if (!AnySiblingContainsImage())
					imageNodeParent.ParentNode.RemoveChild(imageNodeParent);
				return;
			}

			// With an image set, the template must contain the DescriptiveImage element, or the
			// layout cannot be built.
			if (imageNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
			}

			imageNode.SetProperty("image", DescriptiveImage);
			imageNode.SetProperty("controlName", GetControlNameFromId("DescriptiveImage"));
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			var controlInfoNode = GetChildByType<ControlInfoNode>();
			controlInfoNode?.SetControlInfoProperties(props);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			// ControlInfoNode settings, when that child exists, are written into the dictionary
			// first. The field's own settings are written after them.
			Dictionary<string, object> fieldProperties = new Dictionary<string, object>();

			AddControlInfoToProperties(fieldProperties);
			SDLayoutHelper.SetProperty(ref fieldProperties, "attribute", Attribute.GetName(FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref fieldProperties, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref fieldProperties, "labelCaption", Description);
			// The field is always emitted as read-only, whatever the node's other properties are.
			SDLayoutHelper.SetProperty(ref fieldProperties, "readonly", true);

			// When Class is null, no class entry is written, so the template's own value stays.
			if (Class != null)
				SDLayoutHelper.SetProperty(ref fieldProperties, "class", Class);

			SDLayoutHelper.SetProperty(ref fieldProperties, "visible", Visible);
			SDLayoutHelper.SetProperty(ref fieldProperties, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref fieldProperties, "inviteMessage", GetInviteMessage());

			// Only the first data element bound to "&Variable" receives the properties. Any later
			// matches are left as in the template.
			var dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]"); //only changes in first var
			if (dataNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			}

			foreach (var prop in fieldProperties)
			{
				dataNode.SetProperty(prop.Key, prop.Value);
			}
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			// When content is empty, the textblock and its enclosing element are both removed,
			// unconditionally, unlike the image cell. When content is non-empty, the template must
			// contain the named textblock.
			XmlNode textBlockNode = tableNode.SelectSingleNode(string.Format(@".//textblock[@controlName=""{0}""]", textblockControlName));

			if (String.IsNullOrEmpty(content))
			{
				if (textBlockNode == null) return;
				var textBlockNodeParent = textBlockNode.ParentNode;
				textBlockNodeParent.RemoveChild(textBlockNode);
				textBlockNodeParent.ParentNode.RemoveChild(textBlockNodeParent);
				return;
			}

			if (textBlockNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

			textBlockNode.SetProperty("caption", content);
			textBlockNode.SetProperty("controlName", controlName);
		}

		private string GetInviteMessage()
		{
			// In the InviteMessage layout the Description text becomes the invite message. In
			// every other layout the InviteMessage property is used.
			return (DescriptionLayout == DescriptionLayoutEnum.InviteMessage) ? Description : InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{			
			// An empty Description always gives no label, whatever the layout is. When there is a
			// description, each supported layout maps one-to-one to a label position.
			// InviteMessage maps to None because the text moves into the field. Any other enum
			// value throws an exception that names the layout and the node.
			if (String.IsNullOrEmpty(Description)) return LabelPositionEnum.None;
			DescriptionLayoutEnum descLayout = DescriptionLayout;
			
			switch (descLayout)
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
				default:
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout,
						InternalName));
			}
		}
		
		private bool AnySiblingContainsImage()
		{
			// Parent must be non-null. The scan includes this node itself, so the result is true
			// whenever this node has an image.
			return this.Parent.Children.Where(a => (a is IDescriptiveImageNode)).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private Attribute GetAttribute()
		{
			// Returns null both when there is no reference and when the resolved object is not an
			// Attribute.
			KBObject obj = Attribute?.GetKBObject(FormDesignerPart.Model);
			if (obj is Attribute) return (Attribute) obj;
			return null;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
