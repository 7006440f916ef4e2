/*
 * Describes one attribute field for a panel designer and turns it into layout XML. Each setting
 * lives in the node's property bag, and GetDefaultValue fills gaps from the referenced attribute
 * object or from an AttributesNode parent. GetLayout deep-copies the table named
 * FieldDefinitionTable from the layout root. It then fills or removes the left and right text
 * blocks, binds the data element, and sets or removes the descriptive image. Last, it trims
 * columnsStyle to the cells that stay and names the container. The column trimming repeats the
 * conditions used for removal, so those steps must stay in step with each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids given to GetControlNameFromId in the layout code ("LeftText", "RightText",
	/// "DescriptiveImage", "FieldContainer") are the ControlDef ids declared here.
	/// </summary>
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("RightText", ControlType_Enum.FieldToLayout, ControlVisibilityType_Enum.Designer, "RightText_{InternalName}", false)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[ControlDef("Attribute", ControlType_Enum.FieldToLayout, ControlVisibilityType_Enum.Designer, "Att_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.FieldToLayout, ControlVisibilityType_Enum.Designer, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.FieldToLayout, ControlVisibilityType_Enum.Designer, "FieldContainer_{InternalName}", false)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("LeftText", ControlType_Enum.FieldToLayout, ControlVisibilityType_Enum.Designer, "LeftText_{InternalName}", false)]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// Only Visible and NoSkip vary the icon; the other two arguments are fixed.
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// With no attribute referenced, the base caption is used; otherwise the caption is
				// the attribute's name resolved against the designer model.
				if(Attribute == null)
					return base.InternalCaption;
				return Attribute.GetName(this.FormDesignerPart.Model);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				this.SetPropertyValue("Attribute", value);
			}
		}
		
		/// <summary>
		/// Its default comes from GetDefaultValue, which reads the referenced attribute's
		/// ContextualTitleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(@"OnParentChange:Attribute")]
		public string Description
		{
			get
			{
				return this.GetPropertyValue<string>("Description");
			}
			set
			{
				this.SetPropertyValue("Description", value);
			}
		}
		
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("DescriptiveImage");
			}
			set
			{
				this.SetPropertyValue("DescriptiveImage", value);
			}
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get
			{
				return this.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
			}
			set
			{
				this.SetPropertyValue("DescriptionLayout", value);
			}
		}
		
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return this.GetPropertyValue<bool>("Visible");
			}
			set
			{
				this.SetPropertyValue("Visible", value);
			}
		}
		
		[Category("Form")]
		[DefaultValue(false)]
		[NodePropertyDefinition]
		public bool NoSkip
		{
			get
			{
				return this.GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}
		
		/// <summary>
		/// IsVisibleProperty hides this when DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description instead.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(@"DescriptionLayout")]
		[Category("Form")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get
			{
				return this.GetPropertyValue<string>("InviteMessage");
			}
			set
			{
				this.SetPropertyValue("InviteMessage", value);
			}
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(@"OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
			get
			{
				return this.GetPropertyValue<string>("LeftText");
			}
			set
			{
				this.SetPropertyValue("LeftText", value);
			}
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(@"OnParentChange")]
		[Category("Form")]
		public string RightText
		{
			get
			{
				return this.GetPropertyValue<string>("RightText");
			}
			set
			{
				this.SetPropertyValue("RightText", value);
			}
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(@"OnAddOrRemoveNode")]
		[Category("Appearance")]
		public ClassType Class
		{
			get
			{
				return this.GetPropertyValue<ClassType>("Class");
			}
			set
			{
				this.SetPropertyValue("Class", value);
			}
		}
		
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				this.SetPropertyValue("InvisibleMode", value);
			}
		}
		
		/// <summary>
		/// Returns true only when a value was found, and value is null whenever it returns false.
		/// Only "Description", "Class" and "DescriptionLayout" are handled; every other name yields
		/// false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName=="Description")
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = GetAttribute();
				if (attribute != null)
				{
					value = attribute.ContextualTitleProperty;
					return true;
				}
				value = null;
				return false;
			}
			else if (propertyName=="Class")
			{
				value = null;
				// Only the immediate parent is checked here, while the DescriptionLayout branch
				// asks GetParent<AttributesNode>().
				if (this.Parent is AttributesNode)
				{
					value = (this.Parent as AttributesNode).DefaultAttributeClass;
				}
				// A parent whose DefaultAttributeClass is null gives no default, so false is
				// returned.
				return value != null;
			}
			else if (propertyName == "DescriptionLayout")
			{
				value = null;
				AttributesNode attributesNode = this.GetParent<AttributesNode>();
				if (attributesNode != null)
				{
					value = attributesNode.DescriptionsLayout;
				}
				return value != null;
			}
			value = null;
			return false;
		}
	
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// For example, "InviteMessage" with DescriptionLayout set to InviteMessage gives
			// false; any other property name always gives true.
			return (propertyName != "InviteMessage" || (DescriptionLayout != DescriptionLayoutEnum.InviteMessage));
		}
		/// <summary>
		/// Throws when the layout has no table whose controlName is FieldDefinitionTable. The copy
		/// is imported into a new XmlDocument, so every edit below changes the copy and leaves
		/// layoutRoot unchanged.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode fieldDefinitionTable = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

			if (fieldDefinitionTable == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			XmlDocument doc = new XmlDocument();
			XmlNode node = doc.ImportNode(fieldDefinitionTable, true);

			// The side texts go before the field, because an empty text removes its cell from the
			// copy.
			UpdateSideTextContent(node, "LeftText", LeftText, GetControlNameFromId("LeftText"));
			UpdateSideTextContent(node, "RightText", RightText, GetControlNameFromId("RightText"));
			UpdateFieldContent(node);

			UpdateDescriptiveImage(node);

			// This must run after the text and image steps. It recomputes which columns remain
			// using the same LeftText, RightText and sibling-image tests.
			UpdateColumnsProperty(node);

			SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("FieldContainer"));
			return node.OuterXml;
		}

		/// <summary>
		/// Expects columnsStyle entries in the order image;left text;field;right text. For example,
		/// with "a;b;c;d", no sibling image, LeftText "Name" and RightText empty, the result is
		/// "b;c". Without a columnsStyle attribute, nothing changes. Entry 2 is always read, and
		/// entries 0, 1 and 3 only when their column is kept.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if(tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(';');
			List<string> columnsList = new List<string>();

			// The image column is kept whenever any sibling has an image, even if this node has
			// none, so fields under the same parent line up.
			if(AnySiblingContainsImage())
				columnsList.Add(columns[0]);
			if(!LeftText.IsNullOrEmpty())
				columnsList.Add(columns[1]);
			columnsList.Add(columns[2]);
			if(!RightText.IsNullOrEmpty())
				columnsList.Add(columns[3]);

			string propValue = String.Join(";", columnsList.ToArray());
			tableNode.Attributes["columnsStyle"].Value = propValue;
		}
		
		/// <summary>
		/// When DescriptiveImage is set, the template must contain the DescriptiveImage image
		/// element, which then gets the image and a control name. Otherwise the element is removed.
		/// Its cell is removed too, unless a sibling has an image; in that case the empty cell
		/// stays so it still matches the kept image column.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode descriptiveImageNode;

			descriptiveImageNode = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

			if(DescriptiveImage != null)
			{
				if(descriptiveImageNode == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

				SDLayoutHelper.SetProperty(descriptiveImageNode,"image", DescriptiveImage);
				SDLayoutHelper.SetProperty(descriptiveImageNode,"controlName", GetControlNameFromId("DescriptiveImage"));
				return;
			}

			if(descriptiveImageNode == null)
				return;

			XmlNode imageCellNode = descriptiveImageNode.ParentNode;
			imageCellNode.RemoveChild(descriptiveImageNode);

			if(!AnySiblingContainsImage())
			{
				imageCellNode.ParentNode.RemoveChild(imageCellNode);
			}
		}

		/// <summary>
		/// A ControlInfoNode child is optional. When one exists, it writes its properties into the
		/// dictionary before the node's own properties are added.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, Object> props)
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>() as ControlInfoNode;
			if(controlInfoNode != null)
				controlInfoNode.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Properties are collected into a dictionary first and then written onto the template's
		/// data element. Attribute is dereferenced here without the null check used in
		/// InternalCaption and GetAttribute, so a reference must be set before layout is generated.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			XmlNode attributeNode = null;

			AddControlInfoToProperties(properties);

			SDLayoutHelper.SetProperty(ref properties, "attribute", Attribute.GetName(this.FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref properties, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref properties, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref properties, "readonly", true);

			// With no class set, the "class" key is never added, so the template's own class value
			// on the data element is left as it is.
			if(Class != null)
			{
				SDLayoutHelper.SetProperty(ref properties, "class", Class);
			}

			SDLayoutHelper.SetProperty(ref properties, "visible", Visible);
			SDLayoutHelper.SetProperty(ref properties, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref properties, "inviteMessage", GetInviteMessage());

			// The template marks the field with a data element bound to "&Variable"; the
			// "attribute" entry above overwrites that binding with the real attribute name.
			attributeNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if(attributeNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (KeyValuePair<string, Object> pair in properties)
			{
				SDLayoutHelper.SetProperty(attributeNode, pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// Empty or null content removes both the text block and its enclosing cell, and a missing
		/// block is ignored. Non-empty content requires the block, which gets the caption and the
		/// generated control name.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			if(String.IsNullOrEmpty(content))
			{
				XmlNode node = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
				if (node != null)
				{
					XmlNode cell = node.ParentNode;
					cell.RemoveChild(node);
					cell.ParentNode.RemoveChild(cell);
				}
				return;
			}

			XmlNode fieldNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if(fieldNode==null)
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

			SDLayoutHelper.SetProperty(fieldNode, "caption", content);
			SDLayoutHelper.SetProperty(fieldNode, "controlName", controlName);
		}

		/// <summary>
		/// With the InviteMessage layout, Description becomes the invite text and the InviteMessage
		/// property is ignored.
		/// </summary>
		private string GetInviteMessage()
		{
			if(DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;
			return InviteMessage;
		}

		/// <summary>
		/// An empty Description gives None whatever the layout. The InviteMessage layout also gives
		/// None because the description is shown as invite text instead. Any layout value outside
		/// the switch throws, naming the layout and the node's InternalName.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			DescriptionLayoutEnum descriptionLayout = DescriptionLayoutEnum.None;
			if(String.IsNullOrEmpty(Description))
				return LabelPositionEnum.None;

			descriptionLayout = DescriptionLayout;

			switch(descriptionLayout)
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

			throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
		}

		/// <summary>
		/// Scans Parent.Children for any IDescriptiveImageNode whose DescriptiveImage is set, so
		/// Parent must not be null here.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a =>(a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Returns null both when no reference is set and when the resolved object is not an
		/// Attribute, because of the as cast.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			if(Attribute == null)
				return null;
			KBObject o = Attribute.GetKBObject(this.FormDesignerPart.Model);
			return o as Jalnora.Genexus.Common.Objects.Attribute;
		}
		
		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
