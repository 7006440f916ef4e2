/*
 * Represents one attribute field in a panel designer. It keeps the attribute reference and its
 * form and appearance settings, takes default values from its parent container and from the
 * attribute itself, and produces layout XML. GetLayout copies a template table named
 * FieldDefinitionTable. It then fills in or removes the left and right text blocks, writes the
 * field settings onto the placeholder data element, and fills in or removes the descriptive image.
 * Last, it trims the columnsStyle list to match and renames the table. Image removal and column
 * trimming both check sibling nodes, so the image column stays whenever any sibling under the same
 * parent has a descriptive image.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDefAttribute("LeftText", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "LeftText_{InternalName}", false)]
	[ControlDef("FieldContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "FieldContainer_{InternalName}", false)]
	[ControlDefAttribute("Attribute", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "Att_{InternalName}", false)]
	[ControlDefAttribute("RightText", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "RightText_{InternalName}", false)]
	[ControlDefAttribute("DescriptiveImage", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "DescriptiveImage_{InternalName}", false)]
	[IconDefAttribute("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[IconDefAttribute("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(LanviRa.Resources.Icons))]
	[IconDefAttribute("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[NodeDefinitionAttribute("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties="Attribute", ImageProperties="NoSkip:Visible:Required")]	
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGridAttributeNode, INoSkip, IDescriptiveImageNode
	{
		#region Properties
		public override string ImageName
		{
			// The icon varies only with Visible and NoSkip; the first and last arguments are fixed
			// for this node type.
			get { return IconHelper.GetIconNameFromProperties(true, this.Visible, this.NoSkip, false); }
		}

		public override string InternalCaption
		{
			get
			{
				// With no attribute reference set, the base caption is used; otherwise the caption
				// is the attribute's name resolved through the designer model.
				if (this.Attribute == null)
					return base.InternalCaption;
				return this.Attribute.GetName(this.FormDesignerPart.Model);
			}
		}

		[NodePropertyDefinitionAttribute(NotNull=true)]
		[KBObjectReferenceSettingsAttribute(typeof(Attribute), AllowNone=false, AllowMissingObject=false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// When unset, the default comes from GetDefaultValue, which reads the referenced
		/// attribute's ContextualTitleProperty.
		/// </summary>
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange:Attribute")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinitionAttribute()]
		[KBObjectReferenceSettingsAttribute(typeof(Image))]
		public KBObjectReference DescriptiveImage
		{
			get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
			set { SetPropertyValue("DescriptiveImage", value); }
		}

		/// <summary>
		/// When unset, the default comes from GetDefaultValue, which reads DescriptionsLayout from
		/// the enclosing AttributesNode.
		/// </summary>
		[NodePropertyDefinitionAttribute()]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolverAttribute(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return (DescriptionLayoutEnum)GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinitionAttribute()]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}
		
		[NodePropertyDefinitionAttribute()]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// IsVisibleProperty hides this property when DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description instead.
		/// </summary>
		[NodePropertyDefinitionAttribute()]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolverAttribute("DescriptionLayout")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinitionAttribute()]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[NodePropertyDefinitionAttribute()]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		/// <summary>
		/// When unset, the default is the DefaultAttributeClass of the parent, and only when the
		/// immediate parent is an AttributesNode.
		/// </summary>
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}
		
		[NodePropertyDefinitionAttribute()]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns true only when a value was found, with value set; unknown property names and
		/// unresolved lookups give false and null. DescriptionLayout is looked up with
		/// GetParent&lt;AttributesNode&gt;, while Class checks only the immediate Parent.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "DescriptionLayout")
			{
				value = null;
				AttributesNode an = this.GetParent<AttributesNode>();
				if (an != null)
					value = an.DescriptionsLayout;
				return value != null;
			}
			else if (propertyName == "Class")
			{
				value = null;
				if (this.Parent is AttributesNode)
					value = ((AttributesNode)this.Parent).DefaultAttributeClass;
				return value != null;
			}
			else if (propertyName == "Description")
			{
				// If the reference is unset or does not resolve to an Attribute, this falls
				// through to the final null/false return.
				Attribute attribute = this.GetAttribute();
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
		/// Every property is visible except InviteMessage, and that one is hidden only while
		/// DescriptionLayout is InviteMessage.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return !(propertyName == "InviteMessage" && this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage);
		}
		#endregion

		#region Layout

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The template must contain a table whose controlName is FieldDefinitionTable;
			// otherwise generation stops with an exception.
			XmlNode table = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
			if (table == null)
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
			// ImportNode with deep=true makes a full copy owned by a new document, so the edits
			// below never change layoutRoot itself.
			XmlNode tableClone = new XmlDocument().ImportNode(table, true);

			this.UpdateSideTextContent(tableClone, "LeftText", this.LeftText, this.GetControlNameFromId("LeftText"));
			this.UpdateSideTextContent(tableClone, "RightText", this.RightText, this.GetControlNameFromId("RightText"));
			this.UpdateFieldContent(tableClone);
			this.UpdateDescriptiveImage(tableClone);
			// Columns are trimmed from this node's property values and its siblings' images, not
			// from the XML edited above.
			this.UpdateColumnsProperty(tableClone);
			tableClone.SetProperty("controlName", this.GetControlNameFromId("FieldContainer"));

			return tableClone.OuterXml;
		}

		/// <summary>
		/// columnsStyle must hold at least four semicolon-separated entries, in the order image,
		/// left text, field, right text. The field column is always kept and the others only when
		/// their content exists. Example: "a;b;c;d" with no sibling image, LeftText "Name:" and no
		/// RightText becomes "b;c".
		/// </summary>
		private void UpdateColumnsProperty(XmlNode tableNode)
		{
			if (tableNode.Attributes["columnsStyle"] != null)
			{
				string[] values = tableNode.Attributes["columnsStyle"].Value.Split(';');
				List<string> columns = new List<string>();
				if (this.AnySiblingContainsImage())
				{
					columns.Add(values[0]); // Descriptive Image column
				}
				if (!string.IsNullOrEmpty(this.LeftText))
				{
					columns.Add(values[1]); // LeftText column
				}
				columns.Add(values[2]); // Field column
				if (!string.IsNullOrEmpty(this.RightText))
				{
					columns.Add(values[3]); // RightText column
				}
				tableNode.Attributes["columnsStyle"].Value = string.Join(";", columns.ToArray());
			}
		}
		
		/// <summary>
		/// With an image set, the template must provide an image element named DescriptiveImage,
		/// which gets the image and this node's control name. Without one, the element is removed,
		/// and its container is removed only if no sibling has an image. This keeps the cell in
		/// step with the image column that UpdateColumnsProperty keeps.
		/// </summary>
		private void UpdateDescriptiveImage(XmlNode tableNode)
		{
			XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
			if (this.DescriptiveImage != null)
			{
				if (imageNode == null)
				{
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
				}
				imageNode.SetProperty("image", this.DescriptiveImage);
				imageNode.SetProperty("controlName", this.GetControlNameFromId("DescriptiveImage"));
			}
			else if (imageNode != null)
			{
				XmlNode imageContainer = imageNode.ParentNode;
				imageContainer.RemoveChild(imageNode);
				if (!this.AnySiblingContainsImage())
				{
					imageContainer.ParentNode.RemoveChild(imageContainer);
				}
			}
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// Control-info settings are added to the dictionary before the field's own values
			// below.
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);

			// Attribute is dereferenced without a null check, so it must be set (the property is
			// declared NotNull).
			SDLayoutHelper.SetProperty(ref props, "attribute", this.Attribute.GetName(this.FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			// The field is always emitted as read-only.
			SDLayoutHelper.SetProperty(ref props, "readonly", true);
			if (this.Class != null)
				SDLayoutHelper.SetProperty(ref props, "class", this.Class);
			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
			SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// The template's placeholder is the data element whose attribute is "&Variable"; the
			// "attribute" key written in the loop replaces that placeholder value.
			XmlNode varXmlNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (varXmlNode == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);

			foreach (var prop in props)
			{
				varXmlNode.SetProperty(prop.Key, prop.Value);
			}
		}

		/// <summary>
		/// Non-empty content requires the named textblock, which gets the caption and a control
		/// name derived from this node. Empty content removes both the textblock and its parent
		/// container, unlike the image case, which can keep the container.
		/// </summary>
		private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
			XmlNode textblockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

			if (!string.IsNullOrEmpty(content))
			{
				if (textblockNode == null)
				{
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				}
				textblockNode.SetProperty("caption", content);
				textblockNode.SetProperty("controlName", controlName);
			}
			else if (textblockNode != null)
			{
				XmlNode textContainer = textblockNode.ParentNode;
				textContainer.RemoveChild(textblockNode);
				textContainer.ParentNode.RemoveChild(textContainer);
			}
		}

		private string GetInviteMessage()
		{
			// In InviteMessage layout the description is shown as the invite message, and
			// GetLabelPosition returns None, so no separate label appears.
			if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return this.Description;
			else
				return this.InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			DescriptionLayoutEnum descriptionLayout;
			// An empty Description gives no label whatever the layout, so the layout is read only
			// when there is text to show.
			if(string.IsNullOrEmpty(this.Description))
			{
				return LabelPositionEnum.None;
			}
			else
			{
				descriptionLayout = this.DescriptionLayout;
			}
			switch (descriptionLayout)
			{
				case DescriptionLayoutEnum.None:
				case DescriptionLayoutEnum.InviteMessage:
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
				// Any layout value not listed raises an exception naming the layout and this
				// node's InternalName.
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
			
		}

		/// <summary>
		/// Scans all children of Parent, this node included, and counts only IDescriptiveImageNode
		/// children with a non-null DescriptiveImage. It needs a parent.
		/// </summary>
		private bool AnySiblingContainsImage(){
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode)
				.Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		/// <summary>
		/// Returns null when the reference is unset or resolves to an object that is not an
		/// Attribute.
		/// </summary>
		private Attribute GetAttribute()
		{
			if(this.Attribute != null)
			{
				KBObject attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model);
				if (attribute is Attribute)
					return (Attribute)attribute;
			}
			return null;
		}

		public override int GetHelpPageId()
		{
			return 19988;
		}
		#endregion
	}
}
