/*
 * Represents one attribute field on a panel. Its settings live in the node's property bag through
 * GetPropertyValue and SetPropertyValue. GetDefaultValue fills Class, Description and
 * DescriptionLayout from the parent AttributesNode or from the referenced attribute. GetLayout
 * copies the FieldDefinitionTable template out of the supplied layout root and fills or strips the
 * left text, right text, data element and descriptive image cells. It then trims columnsStyle to
 * match the cells that remain and finally renames the container.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.ComponentModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Properties;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The FieldContainer, DescriptiveImage, LeftText and RightText ids declared here are the ids
    /// that GetLayout and its helpers pass to GetControlNameFromId when they rename template
    /// controls.
    /// </summary>
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute",
        typeof(LanviRa.Resources.Icons), CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required",
        InternalNameVisible = true, InternalNameDescription = "Name")]
    [ControlDef("FieldContainer", ControlType_Enum.Field, ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}")]
    [ControlDef("DescriptiveImage", ControlType_Enum.Field, ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}")]
    [ControlDef("LeftText", ControlType_Enum.Field, ControlVisibilityType_Enum.Always, "LeftText_{InternalName}")]
    [ControlDef("RightText", ControlType_Enum.Field, ControlVisibilityType_Enum.Always, "RightText_{InternalName}")]
    [ControlDef("Attribute", ControlType_Enum.Field, ControlVisibilityType_Enum.Always, "Att_{InternalName}")]
	[IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
    {
        public override string ImageName
        {
            // The icon name depends only on the Visible and NoSkip flags; the first and last
            // arguments are fixed for this node type.
            get { return IconHelper.GetIconNameFromProperties(true, this.Visible, this.NoSkip, false); }
        }

        public override string InternalCaption
        {
            get
            {
                // Without a referenced attribute the base caption is used; otherwise the caption
                // is the attribute's name resolved against the designer part's model.
                if (this.Attribute == null)
                    return base.InternalCaption;

                return this.Attribute.GetName(this.FormDesignerPart.Model);
            }
        }

        /// <summary>
        /// UpdateFieldContent dereferences this reference without a null check, so GetLayout needs
        /// it to be set, which NotNull and AllowNone = false require.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
            set { this.SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// When no value is stored, GetDefaultValue supplies the referenced attribute's
        /// ContextualTitleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange:Attribute")]
        public string Description
        {
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DescriptiveImage
        {
            get { return this.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
            set { this.SetPropertyValue("DescriptiveImage", value); }
        }

        /// <summary>
        /// When no value is stored, GetDefaultValue takes DescriptionsLayout from the
        /// AttributesNode returned by GetParent.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolverAttribute(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return this.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { this.SetPropertyValue("DescriptionLayout", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return this.GetPropertyValue<bool>("Visible"); }
            set { this.SetPropertyValue("Visible", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return this.GetPropertyValue<bool>("NoSkip"); }
            set { this.SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// IsVisibleProperty hides this property while DescriptionLayout is InviteMessage, because
        /// GetInviteMessage then uses Description instead.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        public string InviteMessage
        {
            get { return this.GetPropertyValue<string>("InviteMessage"); }
            set { this.SetPropertyValue("InviteMessage", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LeftText
        {
            get { return this.GetPropertyValue<string>("LeftText"); }
            set { this.SetPropertyValue("LeftText", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        public string RightText
        {
            get { return this.GetPropertyValue<string>("RightText"); }
            set { this.SetPropertyValue("RightText", value); }
        }

        /// <summary>
        /// When no value is stored, GetDefaultValue takes the DefaultAttributeClass of the direct
        /// parent, if that parent is an AttributesNode.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnAddOrRemoveNode")]
        public ClassType Class
        {
            get { return this.GetPropertyValue<ClassType>("Class"); }
            set { this.SetPropertyValue("Class", value); }
        }
        
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { this.SetPropertyValue("InvisibleMode", value); }
        }

        /// <summary>
        /// Returns true only when a non-null default was produced. Only Class, Description and
        /// DescriptionLayout are handled; any other name yields null and false, so the caller falls
        /// back to its own default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "Class")
            {
                // Only the immediate Parent is checked here, while the DescriptionLayout case goes
                // through GetParent<AttributesNode>.
                if (this.Parent is AttributesNode)
                {
                    value = ((AttributesNode)this.Parent).DefaultAttributeClass;
                }
                else
                {
                    value = null;
                }
                // A parent with no default class gives null, so the method reports that no default
                // exists.
                return value != null;
            }
			if (propertyName == "Description")
			{
				// If the reference is missing or does not resolve to an Attribute, no description
				// default is offered.
				Attribute att = GetAttribute();
				if (att != null)
				{
					value = att.ContextualTitleProperty;
					return true;
				}
				value = null;
				return false;
			}
			if (propertyName == "DescriptionLayout")
			{
				AttributesNode parent = this.GetParent<AttributesNode>();
				if (parent != null)
				{
					value = parent.DescriptionsLayout;
				}
				else
				{
					value = null;
				}
				return value != null;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Every property except InviteMessage stays visible. InviteMessage is shown only while the
		/// description is not being used as the invite message.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            if (propertyName == "InviteMessage")
                return (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
            return true;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The template table must exist in the layout root; otherwise an
            // SDPanelDesignerException names the missing control.
            XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
            if (tableNode == null)
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

            // ImportNode makes a deep copy owned by a new XmlDocument, so the edits below leave
            // layoutRoot untouched and the copy's OuterXml is returned.
            XmlNode control = new XmlDocument().ImportNode(tableNode, true);
            // The side text and image cells are filled or removed before UpdateColumnsProperty
            // runs, because the column trimming assumes the same keep-or-remove choices.
            UpdateSideTextContent(control, "LeftText", this.LeftText, this.GetControlNameFromId("LeftText"));
            UpdateSideTextContent(control, "RightText", this.RightText, this.GetControlNameFromId("RightText"));
            UpdateFieldContent(control);
            UpdateDescriptiveImage(control);
            UpdateColumnsProperty(control);
            control.SetProperty("controlName", this.GetControlNameFromId("FieldContainer"));

            return control.OuterXml;
        }

        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            // columnsStyle is read as entries for image, left text, field and right text. For
            // example, "10%;20%;50%;20%" with no image on any sibling, LeftText "Name" and no
            // RightText becomes "20%;50%". Entry 2 is always read, so the style needs at least
            // three entries, and a fourth when RightText is set.
            var columnsProp = tableNode.Attributes["columnsStyle"];
            if (columnsProp != null)
            {
                string[] spl = columnsProp.Value.Split(';');
                List<string> spls = new List<string>();
                // The image column is kept whenever any sibling has an image, matching
                // UpdateDescriptiveImage, which keeps the empty image cell in that case.
                if (AnySiblingContainsImage())
                    spls.Add(spl[0]);
                if (!string.IsNullOrEmpty(LeftText))
                    spls.Add(spl[1]);
                spls.Add(spl[2]);
                if (!string.IsNullOrEmpty(RightText))
                    spls.Add(spl[3]);
                columnsProp.Value = string.Join(";", spls.ToArray());
            }
        }

		private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            // With an image set, the template must contain the DescriptiveImage element, which
            // then gets the image and a per-node control name.
            XmlNode imgNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
            if (this.DescriptiveImage != null)
            {
                if (imgNode == null)
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
                imgNode.SetProperty("image", this.DescriptiveImage);
                imgNode.SetProperty("controlName", this.GetControlNameFromId("DescriptiveImage"));
            }
            else if (imgNode != null)//REMOVING
            {
                // The element is removed first. Its cell is removed only when no sibling has an
                // image; this node's own image is null in this branch, so only other children
                // count.
                XmlNode imgTd = imgNode.ParentNode;
                imgTd.RemoveChild(imgNode);
                if (!AnySiblingContainsImage())
                    imgTd.ParentNode.RemoveChild(imgTd);
            }
        }


        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            // Properties from a ControlInfoNode child, if one exists, go into the dictionary
            // before the node's own entries are added.
            ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
            {
                controlInfoNode.SetControlInfoProperties(props);
            }
        }

        private void UpdateFieldContent(XmlNode tableNode)
        {
            var dateTimeParsedProperty = new Dictionary<string, object>();
            AddControlInfoToProperties(dateTimeParsedProperty);

			// The attribute name is resolved against the designer part's model, so Attribute must
			// be non-null here.
			SDLayoutHelper.SetProperty(ref dateTimeParsedProperty, "attribute", this.Attribute.GetName(this.FormDesignerPart.Model));
			SDLayoutHelper.SetProperty(ref dateTimeParsedProperty, "labelPosition", this.GetLabelPosition());
			SDLayoutHelper.SetProperty(ref dateTimeParsedProperty, "labelCaption", this.Description);
			SDLayoutHelper.SetProperty(ref dateTimeParsedProperty, "readonly", true);
			// The class entry is added only when Class is set; otherwise the template's data
			// element keeps whatever class it already has.
			if (this.Class != null)
			{
				SDLayoutHelper.SetProperty(ref dateTimeParsedProperty, "class", this.Class);
			}
            SDLayoutHelper.SetProperty(ref dateTimeParsedProperty, "visible", this.Visible);
            SDLayoutHelper.SetProperty(ref dateTimeParsedProperty, "invisibleMode", this.InvisibleMode);
			SDLayoutHelper.SetProperty(ref dateTimeParsedProperty, "inviteMessage", this.GetInviteMessage());

			// The template's data element is found by its attribute value &Variable. The loop then
			// writes every collected entry, including the attribute name, onto that element.
			XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (dataNode == null)
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

			foreach (var item in dateTimeParsedProperty)
            {
                dataNode.SetProperty(item.Key, item.Value);
            }
        }

        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            // Non-empty text fills the textblock's caption and control name. Empty text removes
            // both the textblock and its cell, with no sibling check, unlike the image cell.
            XmlNode labelNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
            if (!string.IsNullOrEmpty(content))
            {
                if (labelNode == null)
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

                labelNode.SetProperty("caption", content);
                labelNode.SetProperty("controlName", controlName);
            }
            else if (labelNode != null)//REMOVING
            {
                // The textblock's parent is taken as its cell, and that cell's parent as the row
                // the cell is removed from.
                XmlNode labelTd = labelNode.ParentNode;
                labelTd.RemoveChild(labelNode);
                labelTd.ParentNode.RemoveChild(labelTd);
            }
        }

        private string GetInviteMessage()
        {
            // Under the InviteMessage layout the description becomes the invite message. For
            // example, with Description "Email" and layout InviteMessage the result is "Email";
            // with layout Top the result is the InviteMessage property.
            return this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage ? this.InviteMessage : this.Description;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            // An empty description gives no label whatever the layout is.
            if (string.IsNullOrEmpty(this.Description))
                return LabelPositionEnum.None;
            DescriptionLayoutEnum layout = this.DescriptionLayout;
            switch (layout)
            {
                // In the InviteMessage layout the description appears through inviteMessage, so no
                // separate label is placed.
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
                // A layout value outside the listed cases throws, naming the value and this node's
                // InternalName.
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
            }
        }


		private bool AnySiblingContainsImage()
        {
            // Parent.Children includes this node itself, and Parent must be non-null. Children
            // that do not implement IDescriptiveImageNode are ignored.
            return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        private Attribute GetAttribute()
        {
            // Returns null when there is no reference or when the referenced object is not an
            // Attribute.
            if (this.Attribute != null)
            {
                KBObject obj = this.Attribute.GetKBObject(this.FormDesignerPart.Model);
                if (obj is Attribute)
                {
                    return obj as Attribute;
                }
            }
            return null;
        }

        public override int GetHelpPageId()
        {
            return 19988;
        }
    }
}
