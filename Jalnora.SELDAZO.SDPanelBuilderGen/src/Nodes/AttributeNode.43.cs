/*
 * Models one attribute row in a panel designer and turns it into layout XML. Its properties live
 * in a named property bag; GetDefaultValue and IsVisibleProperty switch on the same name strings
 * to supply defaults and hide fields. GetLayout finds the FieldDefinitionTable template and
 * deep-copies it into a new document. It then fills in or removes the side text blocks, writes the
 * collected properties onto the data element, and fills in or removes the descriptive image.
 * Finally it trims columnsStyle to match and renames the container. Both the image cell and the
 * image column depend on whether any sibling under the same parent has a DescriptiveImage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.ComponentModel;


using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Configuration;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Structures;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// GetLayout passes four of these ControlDef ids (FieldContainer, DescriptiveImage, LeftText,
	/// RightText) to GetControlNameFromId to rename the template's controls for this node.
	/// </summary>
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[NodeDefinitionAttribute("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name" , CaptionProperties = "Attribute",
		ImageProperties = "NoSkip:Visible:Required")]
	[ControlDef("FieldContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Indifferent, "FieldContainer_{InternalName}")]
	[ControlDef("DescriptiveImage", ControlType_Enum.Container, ControlVisibilityType_Enum.Indifferent, "DescriptiveImage_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.Container, ControlVisibilityType_Enum.Indifferent, "LeftText_{InternalName}")]
	[ControlDef("RightText", ControlType_Enum.Container, ControlVisibilityType_Enum.Indifferent, "RightText_{InternalName}")]
	[ControlDef("Attribute", ControlType_Enum.Container, ControlVisibilityType_Enum.Indifferent, "Att_{InternalName}")]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
    {
        public override string ImageName
        {
			// Only Visible and NoSkip vary here, so changing either one changes the node's icon.
			get { return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false); }
		}

		public override string InternalCaption
		{
			// Falls back to the base caption when no attribute is referenced; otherwise the name
			// is resolved against the designer model.
			get { return Attribute == null ? base.InternalCaption : Attribute.GetName(this.FormDesignerPart.Model); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			// Property names are plain strings; they must match the case labels in GetDefaultValue
			// and IsVisibleProperty or defaults and visibility stop applying.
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
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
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

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Returns true only when a default was produced. The one exception is "Description":
			// it returns true whenever the attribute resolves, even if ContextualTitleProperty is
			// null.
			switch (propertyName)
			{
				case "Class":
					// Only the immediate Parent is checked here, whereas DescriptionLayout uses
					// GetParent<AttributesNode>(); a non-AttributesNode parent yields null and
					// false.
					value = this.Parent as AttributesNode != null ? ((AttributesNode)this.Parent).DefaultAttributeClass : default(object);
					return value != null;
				case "Description":
					{
						var attr = GetAttribute();
						if (attr != null)
						{
							value = attr.ContextualTitleProperty;
							return true;
						}
						value = null;
						return value != null;
					}
				case "DescriptionLayout":
					{
						var attributesNode = this.GetParent<AttributesNode>();
						if (attributesNode != null)
						{
							value = attributesNode.DescriptionsLayout;
							return value != null;
						}
						value = null;
						return value != null;
					}
				default:
					value = null;
					return false;
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property except InviteMessage is always visible.
			return propertyName == "InviteMessage" ? (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage) : true;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template may be anywhere below layoutRoot; without it no layout can be built, so
			// the call fails with an exception.
			XmlNode tableNode = layoutRoot.SelectSingleNode(@".//table[@controlName=""FieldDefinitionTable""]");
			if (tableNode == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// ImportNode makes a deep, unattached copy in a fresh document, so the edits below
			// never touch layoutRoot and each call starts from the unchanged template.
			XmlNode tableNodeClon = new XmlDocument().ImportNode(tableNode, true) as XmlNode;

			UpdateSideTextContent(tableNodeClon, "LeftText", this.LeftText, base.GetControlNameFromId("LeftText"));
			UpdateSideTextContent(tableNodeClon, "RightText", this.RightText, base.GetControlNameFromId("RightText"));

			UpdateFieldContent(tableNodeClon);
			UpdateDescriptiveImage(tableNodeClon);
			UpdateColumnsProperty(tableNodeClon);

			// The container is renamed last, after its inner controls have been filled in or
			// removed.
			SDLayoutHelper.SetProperty(tableNodeClon, @"controlName", base.GetControlNameFromId("FieldContainer"));

			return tableNodeClon.OuterXml;
		}

		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			// Without columnsStyle nothing is trimmed. Otherwise at least four widths are
			// expected, ordered image, left text, field, right text. Example: "10%;20%;50%;20%"
			// with no sibling image, empty LeftText and RightText "kg" becomes "50%;20%".
			if (tableNode.Attributes["columnsStyle"] == null)
				return;

			string[] columnWidths = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });

			List<String> columns = new List<string>();

			// The image column is kept when any sibling has an image, not just this node, so all
			// rows under one parent keep the same column count.
			if (AnySiblingContainsImage())
				columns.Add(columnWidths[0]);

			if (!String.IsNullOrEmpty(this.LeftText))
				columns.Add(columnWidths[1]);

			columns.Add(columnWidths[2]);

			if (!String.IsNullOrEmpty(this.RightText))
				columns.Add(columnWidths[3]);

			tableNode.Attributes["columnsStyle"].Value = String.Join(";", columns.ToArray());
		}

		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			var n_descriptiveImage = tableNode.SelectSingleNode(@".//image[@controlName=""DescriptiveImage""]");

			// A set image requires the template's image element; an unset one removes that
			// element.
			if (DescriptiveImage != null)
			{
				if (n_descriptiveImage == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				else
				{
					SDLayoutHelper.SetProperty(n_descriptiveImage, @"image", this.DescriptiveImage);
					SDLayoutHelper.SetProperty(n_descriptiveImage, @"controlName", base.GetControlNameFromId("DescriptiveImage"));
				}
			}
			else
				if (n_descriptiveImage != null)
				{
					var p_descriptiveImage = n_descriptiveImage.ParentNode;
					p_descriptiveImage.RemoveChild(n_descriptiveImage);
					// The cell holding the image is removed under the same condition that makes
					// UpdateColumnsProperty drop the first width, so cells and columns stay in
					// step.
					if (!AnySiblingContainsImage())
						p_descriptiveImage.ParentNode.RemoveChild(p_descriptiveImage);
				}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Properties from a ControlInfoNode child, if one exists, enter the dictionary first;
			// the fixed properties are added after them.
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();

			if (controlInfoNode != null)
				controlInfoNode.SetControlInfoProperties(props);
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			var props = new Dictionary<string, object>();

			AddControlInfoToProperties(props);
			SDLayoutHelper.SetProperty(ref props, @"attribute", this.Attribute.GetName(this.FormDesignerPart.Model));

			SDLayoutHelper.SetProperty(ref props, @"labelPosition", this.GetLabelPosition());

			SDLayoutHelper.SetProperty(ref props, @"labelCaption", this.Description);
			// The rendered field is always marked read-only, whatever the other settings.
			SDLayoutHelper.SetProperty(ref props, @"readonly", true);
			// A class is written only when one is set, so the template's own class stays
			// otherwise.
			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref props, @"class", this.Class);
			SDLayoutHelper.SetProperty(ref props, @"visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, @"invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, @"inviteMessage", this.GetInviteMessage());

			// The template marks the field with the placeholder attribute "&Variable". Every
			// collected property is written onto that element, and the "attribute" key replaces
			// the placeholder with the real attribute name.
			var n_fo = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (n_fo == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);

			foreach (var p in props)
				SDLayoutHelper.SetProperty(n_fo, p.Key, p.Value);
		}

		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			// Non-empty content sets the caption and the per-node control name. Empty content
			// removes the textblock and its parent, matching the column that UpdateColumnsProperty
			// drops for an empty side text.
			var n_textblock = tableNode.SelectSingleNode($@".//textblock[@controlName=""{textblockControlName}""]");

			if (!String.IsNullOrEmpty(content))
			{
				if (n_textblock == null)
					throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				SDLayoutHelper.SetProperty(n_textblock, @"caption", content);
				SDLayoutHelper.SetProperty(n_textblock, @"controlName", controlName);
			}
			else
				if (n_textblock != null)
				{
					XmlNode n_parent = n_textblock.ParentNode;
					n_parent.RemoveChild(n_textblock);
					n_parent.ParentNode.RemoveChild(n_parent);
				}
		}

		private string GetInviteMessage()
		{
			// With the InviteMessage layout, the description becomes the invite message, while
			// GetLabelPosition returns None so no separate label appears.
			return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? this.Description : this.InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// An empty description means no label, whatever layout is chosen.
			if (String.IsNullOrEmpty(this.Description))
				return LabelPositionEnum.None;

			switch (this.DescriptionLayout)
			{
				case DescriptionLayoutEnum.Bottom:		return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left:		return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.None:
				case DescriptionLayoutEnum.InviteMessage: return LabelPositionEnum.None;
				case DescriptionLayoutEnum.PlatformDefault:	return LabelPositionEnum.PlatformDefault;
				case DescriptionLayoutEnum.Right:		return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top:			return LabelPositionEnum.Top;
			}

			// Reached only for a layout value not listed above; the message includes that value
			// and the node's internal name.
			throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
		}

		private bool AnySiblingContainsImage()
		{
			// Parent.Children includes this node, but only children implementing
			// IDescriptiveImageNode are counted. Example: three siblings, with one image set on
			// another row, gives true even when this node has none.
			return this.Parent.Children.Where((BaseDesignerNode a) => a as IDescriptiveImageNode != null).Any((BaseDesignerNode a) => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			// Returns null when no reference is set or when it resolves to an object that is not
			// an Attribute.
			if (this.Attribute != null)
			{
				KBObject attr = this.Attribute.GetKBObject(this.FormDesignerPart.Model);
				if (attr is Jalnora.Genexus.Common.Objects.Attribute)
					return attr as Jalnora.Genexus.Common.Objects.Attribute;
			}

			return null;
		}

		public override Int32 GetHelpPageId()
		{
			return 19988;
		}


	}
}
