/*
 * Represents one attribute field on an SD panel designer and turns it into panel layout XML. Its
 * properties are stored through GetPropertyValue and SetPropertyValue, and GetDefaultValue fills
 * in missing values from a parent AttributesNode or from the referenced attribute. GetLayout
 * copies the "FieldDefinitionTable" template out of the layout document and then fills in or
 * removes the side texts, the data field and the descriptive image. It then trims the columnsStyle
 * list so the column count matches the cells that remain, and finally renames the container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition:Visible:Required"
		)]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("RightText", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Always, "RightText_{InternalName}", false)]
	[ControlDef("Attribute", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Always, "Att_{InternalName}", false)]
	[ControlDef("DescriptiveImage", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}", false)]
	[ControlDef("LeftText", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Always, "LeftText_{InternalName}", false)]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			// The first and last arguments are fixed; only the Visible and NoSkip flags vary the
			// icon shown for this node.
			get { return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false); }
		}

		public override string InternalCaption
		{
			get {
				// Without an attribute reference the base caption is used; otherwise the caption
				// is the attribute's name, resolved in the model of the designer part.
				if (Attribute == null)
					return base.InternalCaption;

				return Attribute.GetName((this.FormDesignerPart as KBObjectPart).Model); 
			}
		}
		
		#region Properties

		#region Appearance

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode {
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}
		#endregion

		#region Data

		/// <summary>
		/// NotNull is declared here, and GetLayout reads Attribute.GetName without a null check, so
		/// layout generation expects this reference to be set.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}
		#endregion

		#region Form

		[BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}
		
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver]
		[NodePropertyDefinition]
		public DescriptionLayoutEnum DescriptionLayout
		{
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

		[Category("Form")]
		[DefaultValue(false)]
		[NodePropertyDefinition]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[BaseDesignerNodeVisibleResolver("DescriptionLayout"), NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public string LeftText
		{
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
		#endregion

		#endregion

		/// <summary>
		/// Returns true only when a default was produced. For "Class" and "DescriptionLayout" that
		/// means the parent supplied a non-null value. For "Description" it returns true whenever
		/// the attribute resolves, even if its ContextualTitleProperty is null. Any other property
		/// name yields null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Class":
					value = null;
					// Class is taken only from the direct Parent, while DescriptionLayout below is
					// looked up through GetParent<AttributesNode>().
					if (this.Parent is AttributesNode)
						value = (this.Parent as AttributesNode).DefaultAttributeClass;
					
					return value != null;

				case "DescriptionLayout":
					value = null;
					if (this.GetParent<AttributesNode>() is AttributesNode parentNode)
						value = parentNode.DescriptionsLayout;
					
					return value != null;
				
				case "Description":
					var attribute = GetAttribute();
					if (attribute != null)
						value = attribute.ContextualTitleProperty;
					else
						value = null;
					return attribute != null;
				default:
					value = null;
					return false;
			}
		}
		
		/// <summary>
		/// InviteMessage is hidden only while DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description as the invite text. Every other property stays
		/// visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
		}

		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			// Throws if the layout has no table whose controlName is "FieldDefinitionTable", since
			// every later step edits that table.
			XmlNode section = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (section == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// ImportNode with deep set to true makes a copy owned by a new document, so the
			// removals and edits below leave layoutRoot unchanged for other nodes that use the
			// same template.
			XmlNode node = new XmlDocument().ImportNode(section, true);
			UpdateSideTextContent(node, "LeftText", LeftText, this.GetControlNameFromId("LeftText"));
			UpdateSideTextContent(node, "RightText", RightText, this.GetControlNameFromId("RightText"));
			UpdateFieldContent(node);
			UpdateDescriptiveImage(node);
			UpdateColumnsProperty(node);
			SDLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("FieldContainer"));
			return node.OuterXml;
		}

		/// <summary>
		/// Expects columnsStyle to hold at least four semicolon-separated entries in this order:
		/// image, left text, field, right text. The field column is always kept, and the others
		/// only when their content exists. For example, "10%;20%;50%;20%" with no image among the
		/// siblings, an empty LeftText and RightText "kg" becomes "50%;20%". A list with fewer than
		/// four entries throws an index error.
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			var currentValue = tableNode.Attributes["columnsStyle"]?.Value;
			if (currentValue != null)
			{
				var columnValues = currentValue.Split(';');
				var parts = new List<string>();
				// The image column is kept when any sibling has an image, not just this node, so
				// the columns stay the same across the fields under one parent.
				if (AnySiblingContainsImage())
					parts.Add(columnValues[0]);
				if (!string.IsNullOrEmpty(LeftText))
					parts.Add(columnValues[1]);
				parts.Add(columnValues[2]);
				if(!string.IsNullOrEmpty(RightText))
					parts.Add(columnValues[3]);
				currentValue = string.Join(";", parts.ToArray());
				tableNode.Attributes["columnsStyle"].Value = currentValue;
			}
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			var image = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if ( image != null)
			{
				// With no image set, the image element is removed. Its container is removed too
				// when no sibling uses an image, which matches the image column dropped in
				// UpdateColumnsProperty.
				if (DescriptiveImage == null)
				{
					var container = image.ParentNode;
					container.RemoveChild(image);
					if (!AnySiblingContainsImage())
						container.ParentNode.RemoveChild(container);
					return;
				}
				SDLayoutHelper.SetProperty(image, "image", DescriptiveImage);
				SDLayoutHelper.SetProperty(image, "controlName", this.GetControlNameFromId("DescriptiveImage"));
			}
			else
			{
				// A template without the image element is accepted only when no image is set.
				if (DescriptiveImage != null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
			}
		}
		/// <summary>
		/// Values from a child ControlInfoNode, if there is one, go into the map before the fixed
		/// values that UpdateFieldContent adds.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			var controlNode = this.GetChildByType<ControlInfoNode>();
			if (controlNode != null)
			{
				controlNode.SetControlInfoProperties(props);
			}
		}
		/// <summary>
		/// Gathers every value for the field in a map, then writes each one onto the template's
		/// data element bound to "&amp;Variable". The field is always written as read-only, and
		/// class is written only when a Class is set.
		/// </summary>
		private void UpdateFieldContent(XmlNode tableNode)
		{
			var valueMap = new Dictionary<string, object>();
			AddControlInfoToProperties(valueMap);
			SDLayoutHelper.SetProperty(ref valueMap, "attribute", Attribute.GetName((this.FormDesignerPart as KBObjectPart).Model));
			SDLayoutHelper.SetProperty(ref valueMap, "labelPosition", GetLabelPosition());
			SDLayoutHelper.SetProperty(ref valueMap, "labelCaption", Description);
			SDLayoutHelper.SetProperty(ref valueMap, "readonly", true);
			if (Class != null)
				SDLayoutHelper.SetProperty(ref valueMap, "class", Class);
			SDLayoutHelper.SetProperty(ref valueMap, "visible", Visible);
			SDLayoutHelper.SetProperty(ref valueMap, "invisibleMode", InvisibleMode);
			SDLayoutHelper.SetProperty(ref valueMap, "inviteMessage", GetInviteMessage());

			var data = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if(data == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach(var pair in valueMap)
				SDLayoutHelper.SetProperty(data, pair.Key, pair.Value);
		}

		/// <summary>
		/// If the template lacks the textblock, that is an error only when content is given. Empty
		/// content removes both the textblock and its parent element, so the cell disappears along
		/// with the column that UpdateColumnsProperty drops. Otherwise the caption and the
		/// node-specific control name are set.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			var blockNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (blockNode == null)
			{
				if (!String.IsNullOrEmpty(content))
					throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
			}
			else if (String.IsNullOrEmpty(content))
			{
				var root = blockNode.ParentNode;
				blockNode = root.RemoveChild(blockNode);
				root.ParentNode.RemoveChild(root);
			}
			else
			{
				SDLayoutHelper.SetProperty(blockNode, "caption", content);
				SDLayoutHelper.SetProperty(blockNode, "controlName", controlName);
			}
		}

		/// <summary>
		/// In InviteMessage layout the Description is shown as the invite text inside the field;
		/// otherwise the separate InviteMessage property is used.
		/// </summary>
		private string GetInviteMessage()
		{ 
			return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage;
		}

		/// <summary>
		/// An empty Description always gives LabelPositionEnum.None, whatever the layout. The
		/// InviteMessage layout also gives None because its text moves into the field. Any value
		/// not listed throws, and the message names the layout and this node's InternalName.
		/// </summary>
		private LabelPositionEnum GetLabelPosition()
		{
			if (String.IsNullOrEmpty(Description))
				return LabelPositionEnum.None;

			switch (DescriptionLayout)
			{
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None: return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Bottom: return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left: return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right: return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top: return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.PlatformDefault: return LabelPositionEnum.PlatformDefault;
				default:
					throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}

		/// <summary>
		/// Parent.Children includes this node itself, so its own DescriptiveImage counts as well.
		/// </summary>
		private bool AnySiblingContainsImage()
		{
			return (from a in this.Parent.Children
					where a is IDescriptiveImageNode
					where (a as IDescriptiveImageNode).DescriptiveImage != null
					select a).Any();
		}

		/// <summary>
		/// Returns null when there is no reference or when the resolved object is not an Attribute,
		/// for example when the reference does not resolve in the current model.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			KBObject attribute = null;
			var model = (this.FormDesignerPart as KBObjectPart).Model;

			if (Attribute != null)
				attribute = Attribute.GetKBObject(model);
		
			if (attribute is Jalnora.Genexus.Common.Objects.Attribute)
				return (Jalnora.Genexus.Common.Objects.Attribute)attribute;

			return null;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
	}
}
