/*
 * Represents one attribute field of a panel in the designer and turns it into layout XML. Each
 * property reads and writes a named value through GetPropertyValue/SetPropertyValue, and several
 * defaults come from GetDefaultValue, mostly from the parent AttributesNode. GetLayout copies the
 * "FieldDefinitionTable" template table, removes or fills the left and right text blocks, writes
 * the field settings onto the data element, handles the descriptive image, trims the column styles
 * and renames the container. The image and column steps both check the sibling nodes, so every
 * attribute under one parent keeps the same image column.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef ids FieldContainer, DescriptiveImage, LeftText and RightText are the same ids
	/// GetLayout passes to GetControlNameFromId when it renames controls in the copied template.
	/// </summary>
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
		InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="Attribute", ImageProperties="NoSkip:Visible:Required")]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("FieldContainer", ControlType_Enum.Tab, ControlVisibilityType_Enum.NotVisible, "FieldContainer_{InternalName}")]
	[ControlDef("DescriptiveImage", ControlType_Enum.Tab, ControlVisibilityType_Enum.NotVisible, "DescriptiveImage_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.Tab, ControlVisibilityType_Enum.NotVisible, "LeftText_{InternalName}")]
	[ControlDef("RightText", ControlType_Enum.Tab, ControlVisibilityType_Enum.NotVisible, "RightText_{InternalName}")]
	[ControlDef("Attribute", ControlType_Enum.Tab, ControlVisibilityType_Enum.NotVisible, "Att_{InternalName}")]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
	{
		public override string ImageName
		{
			get
			{
				// Only Visible and NoSkip vary the icon; the first and last flags are fixed for
				// this node type.
				return IconHelper.GetIconNameFromProperties(true, this.Visible, this.NoSkip, false);
			}
		}

        public override string InternalCaption
        {
            get
            {
                // With no attribute referenced yet, there is no name to show, so the base caption
                // is used.
                if (this.Attribute == null)
                {
                    return base.InternalCaption;
                }
                return this.Attribute.GetName(base.FormDesignerPart.Model);
            }
        }

		[NodePropertyDefinition(NotNull=true), KBObjectReferenceSettings(typeof(Attribute), AllowNone=false, AllowMissingObject=false)]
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
		/// When no value is set, the default comes from the "Description" case of GetDefaultValue:
		/// the ContextualTitleProperty of the referenced attribute.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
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

		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(Image))]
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

        /// <summary>
        /// The default is the DescriptionsLayout of the nearest AttributesNode found by GetParent,
        /// through GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
		[Category("Form"), BaseDesignerNodeDefaultValueResolver()]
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
		
		[NodePropertyDefinition, DefaultValue(true), Category("Form")]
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

        [NodePropertyDefinition, DefaultValue(false), Category("Form")]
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
		/// IsVisibleProperty hides this property when DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description in its place.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(""), Category("Form"), BaseDesignerNodeVisibleResolver("DescriptionLayout")]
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

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange")]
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

        /// <summary>
        /// The default is the parent's DefaultAttributeClass; a null Class later leaves the "class"
        /// key out of the layout.
        /// </summary>
        [NodePropertyDefinition, Category("Appearance"), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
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

        [NodePropertyDefinition, DefaultValue(InvisibleModeEnum.KeepSpace), Category("Appearance")]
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
		/// Returns true only when a default was found, with value set; every other path returns
		/// false with value null, so the caller keeps its own fallback.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
            {
                case "Description":
                    // GetAttribute returns null both when nothing is referenced and when the
                    // reference does not resolve to an Attribute; either case gives no default.
                    Attribute att = this.GetAttribute();
                    if (att != null)
                    {
						value = att.ContextualTitleProperty;
						return true;
					}
					value = null;
					return false;
				case "DescriptionLayout":
					AttributesNode attsNode = this.GetParent<AttributesNode>();
					if (attsNode != null)
					{
						value = attsNode.DescriptionsLayout;
						return true;
					}
					value = null;
					return false;
				case "Class":
					// Unlike the DescriptionLayout case, only the direct Parent is checked, and a
					// null DefaultAttributeClass counts as no default.
					if (this.Parent is AttributesNode)
					{
						value = ((AttributesNode)this.Parent).DefaultAttributeClass;
						return value != null;
					}
					value = null;
					return false;
				default:
					value = null;
					return false;
			}
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "InviteMessage")
			{
				// For example, with DescriptionLayout Top the invite message property is shown;
				// with InviteMessage it is hidden.
				return (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
			}
			return true;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
            // The template must hold a table whose controlName is "FieldDefinitionTable"; without
            // it no layout can be built.
            XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

            if (tableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

			// ImportNode makes a deep copy in a new document, so the edits below never change
			// layoutRoot and each call starts from the unchanged template.
			XmlNode containerNode = new XmlDocument().ImportNode(tableNode, true);
			this.UpdateSideTextContent(containerNode, "LeftText", this.LeftText, this.GetControlNameFromId("LeftText"));
			this.UpdateSideTextContent(containerNode, "RightText", this.RightText, this.GetControlNameFromId("RightText"));
			this.UpdateFieldContent(containerNode);
            this.UpdateDescriptiveImage(containerNode);

			// UpdateColumnsProperty reads LeftText, RightText and the siblings' images, so the
			// column blocks it keeps match the cells the side-text and image steps leave in place.
			this.UpdateColumnsProperty(containerNode);
			containerNode.SetProperty("controlName", this.GetControlNameFromId("FieldContainer"));
			return containerNode.OuterXml;
		}

        /// <summary>
        /// columnsStyle is read as ';'-separated blocks for image, left text, field and right text.
        /// Block 2 is always read, and block 3 only when RightText is set. For example,
        /// "10%;20%;50%;20%" with no image on any sibling, empty LeftText and RightText "kg"
        /// becomes "50%;20%". A table without columnsStyle is left as it is.
        /// </summary>
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] == null)
            {
                return;
            }
            string columnsStyleAttributeValue = tableNode.Attributes["columnsStyle"].Value;
            string[] blocks = columnsStyleAttributeValue.Split(new char[] { ';' });
            List<string> columnsBlocks = new List<string>();
            // The image column is kept when any sibling has an image, even if this node has none,
            // so fields under the same parent line up.
            if (this.AnySiblingContainsImage())
            {
                columnsBlocks.Add(blocks[0]);
            }
            if (!string.IsNullOrEmpty(this.LeftText))
            {
                columnsBlocks.Add(blocks[1]);
            }
            columnsBlocks.Add(blocks[2]);
            if (!string.IsNullOrEmpty(this.RightText))
            {
                columnsBlocks.Add(blocks[3]);
            }
            columnsStyleAttributeValue = string.Join(";", columnsBlocks.ToArray());
            tableNode.Attributes["columnsStyle"].Value = columnsStyleAttributeValue;
        }
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            // The template's image control is found by the id "DescriptiveImage", before it is
            // renamed with this node's control name.
            XmlNode imageControlNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
            // With an image set, the template must hold the image control, or an exception is
            // thrown.
            if (this.DescriptiveImage != null)
            {
                if (imageControlNode == null)
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
                imageControlNode.SetProperty("image", this.DescriptiveImage);
                imageControlNode.SetProperty("controlName", this.GetControlNameFromId("DescriptiveImage"));
            }
            else if (imageControlNode != null)
            {
                XmlNode parentNode = imageControlNode.ParentNode;
                parentNode.RemoveChild(imageControlNode);
                // The image's parent element is also removed, but only when no sibling has an
                // image. This matches dropping block 0 in UpdateColumnsProperty.
                if (!AnySiblingContainsImage())
                {
                    parentNode.ParentNode.RemoveChild(parentNode);
                }
            }

        }
        /// <summary>
        /// Copies the settings of the ControlInfoNode child into props, when that child exists,
        /// before UpdateFieldContent adds its own keys.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				controlInfoNode.SetControlInfoProperties(props);
			}
		}

		private void UpdateFieldContent(XmlNode tableNode)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			this.AddControlInfoToProperties(props);
			// Attribute is declared NotNull, and GetName is called here without a null check.
			SDLayoutHelper.SetProperty(ref props, "attribute", this.Attribute.GetName(this.FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
			// The field is always emitted read-only.
			SDLayoutHelper.SetProperty(ref props, "readonly", true);

            if (this.Class != null)
            {
                SDLayoutHelper.SetProperty(ref props, "class", this.Class);
            }

			SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
			// When DescriptionLayout is InviteMessage, the invite message shown is the Description
			// text; otherwise it is the InviteMessage property.
			SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

			// The template marks the field with a data element bound to "&Variable", and every
			// collected property is written onto that element.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
			if (dataNode == null)
				throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
			foreach (KeyValuePair<string, object> kvp in props)
			{
				dataNode.SetProperty(kvp.Key, kvp.Value);
			}
		}
            /// <summary>
            /// Handles one side text. Empty content removes the textblock and its parent element,
            /// which would otherwise leave an empty cell. Non-empty content requires the textblock
            /// to exist, then sets its caption and gives it this node's control name.
            /// </summary>
            private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
		{
            XmlNode textNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
			if (string.IsNullOrEmpty(content))
			{
				if (textNode != null)
				{
					XmlNode parentNode = textNode.ParentNode;
					parentNode.RemoveChild(textNode);
					parentNode.ParentNode.RemoveChild(parentNode);
				}
			}
			else 
			{
				if (textNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
				textNode.SetProperty("caption", content);
				textNode.SetProperty("controlName", controlName);
			}
		}

		private string GetInviteMessage()
		{
			if (this.DescriptionLayout != Helpers.DescriptionLayoutEnum.InviteMessage)
				return this.InviteMessage;
			return this.Description;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// An empty Description gives no label, whatever the layout. Otherwise each
			// DescriptionLayout value maps to the label position of the same name, and
			// InviteMessage maps to None because its text goes into the field instead.
			if (string.IsNullOrEmpty(this.Description))
			{
				return LabelPositionEnum.None;
			}

			DescriptionLayoutEnum layout = this.DescriptionLayout;

			switch (layout)
			{
				case DescriptionLayoutEnum.Bottom:
					return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left:
					return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.None:
				case DescriptionLayoutEnum.InviteMessage:
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Right:
					return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top:
					return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;
				default:
					// The exception message names the layout value and this node's InternalName.
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		private bool AnySiblingContainsImage()
		{
			// Checks every child of Parent that is an IDescriptiveImageNode and returns true when
			// any has a DescriptiveImage set. Parent must not be null.
			return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
		}

		private Attribute GetAttribute()
		{
			if (Attribute == null)
			{
				return null;
			}
			KBObject ret;
            // The reference is resolved against the designer model, and the result is accepted
            // only if it is an Attribute.
            ret = (KBObject)Attribute.GetKBObject(FormDesignerPart.Model);
			if (ret is Attribute)
			{
				return ret as Attribute;
			}
			return null;
		}

		public override int GetHelpPageId()
		{
            return 19988;
		}
	}
}
