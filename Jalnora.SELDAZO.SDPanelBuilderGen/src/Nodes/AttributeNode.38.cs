/*
 * Represents one attribute field on a panel in the designer and turns it into a layout XML
 * fragment. GetLayout copies a template table named FieldDefinitionTable out of the layout root
 * and then changes the copy in a fixed order: side texts, the data field, the descriptive image,
 * the column styles, and finally the container name. Each editable property is read and written
 * through the base class's named property accessors. Defaults come from GetDefaultValue, which
 * reads the parent AttributesNode or the referenced attribute. Whether InviteMessage is shown
 * depends on DescriptionLayout, through IsVisibleProperty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.BaseDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef ids FieldContainer, DescriptiveImage, LeftText and RightText are the ids
    /// passed to GetControlNameFromId in the layout code below. Each one carries a name pattern
    /// built from InternalName.
    /// </summary>
    [NodeDefinitionAttribute("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "NoSkip:Visible:Required")]
    [ControlDefAttribute("FieldContainer", ControlType.None, ControlVisibilityType.RequiredIfNotMultiline, "FieldContainer_{InternalName}", false)]
    [ControlDefAttribute("DescriptiveImage", ControlType.None, ControlVisibilityType.RequiredIfNotMultiline, "DescriptiveImage_{InternalName}", false)]
    [ControlDefAttribute("LeftText", ControlType.None, ControlVisibilityType.RequiredIfNotMultiline, "LeftText_{InternalName}", false)]
    [ControlDefAttribute("RightText", ControlType.None, ControlVisibilityType.RequiredIfNotMultiline, "RightText_{InternalName}", false)]
    [ControlDefAttribute("Attribute", ControlType.None, ControlVisibilityType.RequiredIfNotMultiline, "Att_{InternalName}", false)]
    [IconDefAttribute("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons))]
    [IconDefAttribute("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(LanviRa.Resources.Icons))]
    [IconDefAttribute("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    public class AttributeNode : BaseDesignerNode,
                                 INodeIsVisibleProperty,
                                 ISDLayoutGenerator,
                                 INodeGetDefaultValue,
                                 INoSkip,
                                 IGridAttributeNode,
                                 IDescriptiveImageNode
    {
        public override string ImageName
        {
            get
            {
                // The icon depends only on the Visible and NoSkip flags; the other two arguments
                // are fixed.
                return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
            }
        }

        public override string InternalCaption
        {
            get
            {
                // With no attribute referenced, the caption falls back to the base caption;
                // otherwise it is the attribute's name resolved against the designer part's model.
                if (Attribute == null)
                {
                    return base.InternalCaption;
                }

                return Attribute.GetName(this.FormDesignerPart.Model);
            }
        }

        // The reference is required: None is not allowed and neither is a missing object.
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [NodePropertyDefinition(NotNull = true)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        // Its default comes from GetDefaultValue, which uses the referenced attribute's
        // ContextualTitleProperty.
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

        // Its default comes from GetDefaultValue, which reads DescriptionsLayout from an
        // AttributesNode parent.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver]
        [Category(@"Form")]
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
            get { return GetPropertyValue<bool>("Visible"); ; }
            set { SetPropertyValue("Visible", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); ; }
            set { SetPropertyValue("NoSkip", value); }
        }

        // IsVisibleProperty hides this property while DescriptionLayout is InviteMessage, because
        // the Description text is then used as the invite message.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        [Category("Form")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category(@"Form")]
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

        // Its default comes from the direct parent's DefaultAttributeClass when the parent is an
        // AttributesNode.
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

        // Returns true only when a default was found and value holds it. DescriptionLayout and
        // Class return true only if the parent lookup supplies a non-null value. Description
        // returns true whenever the attribute resolves, even if its title is null. Any other name,
        // or an unresolved attribute, gives false with value null.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "DescriptionLayout")
            {
                value = null;
                AttributesNode table = GetParent<AttributesNode>();
                if (table != null)
                    value = table.DescriptionsLayout;
                return value != null;
            }

            if (propertyName == "Class")
            {
                value = null;
                // Unlike DescriptionLayout, which uses GetParent, this branch checks only the
                // immediate Parent.
                if (Parent is AttributesNode)
                    value = (Parent as AttributesNode).DefaultAttributeClass;
                return value != null;
            }
            if (propertyName == "Description")
            {
                // If the attribute cannot be resolved, control falls through to the shared false
                // result below.
                Jalnora.Genexus.Common.Objects.Attribute att = GetAttribute();
                if (att != null)
                {
                    value = att.ContextualTitleProperty;
                    return true;
                }
            }

            value = null;
            return false;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is visible except InviteMessage while DescriptionLayout equals
            // InviteMessage.
            return (propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The template table is searched for anywhere beneath layoutRoot; a layout without it
            // makes generation fail with an exception.
            XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", @"FieldDefinitionTable"));
            if (tableNode == null)
                throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTableWithControlNameExists, @"FieldDefinitionTable"));
            // ImportNode deep-copies the table into a new document, so the removals and edits
            // below never touch layoutRoot itself.
            tableNode = new XmlDocument().ImportNode(tableNode, true);

            UpdateSideTextContent(tableNode, @"LeftText", LeftText, GetControlNameFromId("LeftText"));

            UpdateSideTextContent(tableNode, @"RightText", RightText, GetControlNameFromId("RightText"));

            UpdateFieldContent(tableNode);

            UpdateDescriptiveImage(tableNode);

            UpdateColumnsProperty(tableNode);

            // The container is renamed last, after all inner controls are filled or removed, and
            // the copy is returned as serialized XML.
            SDLayoutHelper.SetProperty(tableNode, @"controlName", GetControlNameFromId("FieldContainer"));

            return tableNode.OuterXml;
        }

        // columnsStyle is split on ';' and expected to hold at least four entries: image, left
        // text, field and right text. The field column is always kept. Example: "a;b;c;d" where no
        // sibling has an image, LeftText is "x" and RightText is empty gives "b;c".
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] != null)
            {
                string[] defloadedColumns = tableNode.Attributes["columnsStyle"].Value.Split(';');
                var allNodeColumns = new List<string>();
                // The image column depends on the siblings, not on this node alone, so rows that
                // share a parent keep the same column layout.
                if (AnySiblingContainsImage())
                {
                    allNodeColumns.Add(defloadedColumns[0]);
                }
                if (!String.IsNullOrEmpty(LeftText))
                {
                    allNodeColumns.Add(defloadedColumns[1]);
                }
                allNodeColumns.Add(defloadedColumns[2]);
                if (!String.IsNullOrEmpty(RightText))
                {
                    allNodeColumns.Add(defloadedColumns[3]);
                }
                tableNode.Attributes["columnsStyle"].Value = String.Join(";", allNodeColumns.ToArray());

            }

        }
        // With an image set, the template must contain an image control named DescriptiveImage, or
        // an exception is thrown. The image is assigned and the control renamed. Without an image,
        // the control is removed, and its container is removed too unless some sibling has an
        // image. Keeping the empty container in that case matches the image column kept by
        // UpdateColumnsProperty.
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            XmlNode currentNode = tableNode.SelectSingleNode(string.Format(@".//image[@controlName=""{0}""]", "DescriptiveImage"));

            if (DescriptiveImage != null)
            {
                if (currentNode == null)
                    throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

                SDLayoutHelper.SetProperty(currentNode, @"image", this.DescriptiveImage);
                SDLayoutHelper.SetProperty(currentNode, @"controlName", this.GetControlNameFromId(@"DescriptiveImage"));
            }
            else if (currentNode != null)
            {
                XmlNode imageContainer = currentNode.ParentNode;
                imageContainer.RemoveChild(currentNode);
                if (!AnySiblingContainsImage())
                    imageContainer.ParentNode.RemoveChild(imageContainer);
            }
        }

        // Copies properties from a ControlInfoNode child, when there is one, into the dictionary
        // that is later applied to the data element.
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            var controlInfoNode = this.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
            {
                controlInfoNode.SetControlInfoProperties(props);
            }
        }

        private void UpdateFieldContent(XmlNode tableNode)
        {
            var fieldProperties = new Dictionary<string, object>();

            // Control info properties are gathered first, before the field's own settings are
            // added to the same dictionary.
            AddControlInfoToProperties(fieldProperties);

            // This relies on Attribute being set; it is called directly with no null check, unlike
            // InternalCaption.
            SDLayoutHelper.SetProperty(ref fieldProperties, @"attribute", Attribute.GetName(this.FormDesignerPart.Model));
            SDLayoutHelper.SetProperty(ref fieldProperties, @"labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref fieldProperties, @"labelCaption", Description);
            // The generated field is always marked read-only.
            SDLayoutHelper.SetProperty(ref fieldProperties, @"readonly", true);
            if (Class != null)
                SDLayoutHelper.SetProperty(ref fieldProperties, @"class", Class);
            SDLayoutHelper.SetProperty(ref fieldProperties, @"visible", Visible);
            SDLayoutHelper.SetProperty(ref fieldProperties, @"invisibleMode", InvisibleMode);
            SDLayoutHelper.SetProperty(ref fieldProperties, @"inviteMessage", GetInviteMessage());

            // The template marks the field placeholder with a data element whose attribute is
            // "&Variable"; a template without it is rejected.
            XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (dataNode == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);

            // Every collected property is written onto the placeholder, so the data element ends
            // up bound to this node's attribute.
            foreach (KeyValuePair<string, object> lProp in fieldProperties)
                SDLayoutHelper.SetProperty(dataNode, lProp.Key, lProp.Value);
        }

        // With non-empty content, the textblock must exist; it gets the caption and the generated
        // control name. With empty content, the textblock and its parent element are both removed,
        // which drops the whole cell rather than leaving it empty. Empty content and a missing
        // textblock leave the table unchanged.
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode textblockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

            if (!String.IsNullOrEmpty(content))
            {
                if (textblockNode == null)
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));

                SDLayoutHelper.SetProperty(textblockNode, @"caption", content);

                SDLayoutHelper.SetProperty(textblockNode, @"controlName", controlName);
            }
            else if (textblockNode != null)
            {
                XmlNode dataNode = textblockNode.ParentNode;
                dataNode.RemoveChild(textblockNode);
                dataNode.ParentNode.RemoveChild(dataNode);
            }
        }

        // In InviteMessage layout the description text becomes the invite message; otherwise the
        // separate InviteMessage property is used.
        private string GetInviteMessage()
        {
            if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
            {
                return this.Description;
            }
            else
            {
                return this.InviteMessage;
            }
        }

        // An empty Description gives no label whatever the layout. InviteMessage also gives no
        // label, because the description is shown inside the field instead. A DescriptionLayout
        // value outside these cases throws an exception naming the layout and InternalName.
        private LabelPositionEnum GetLabelPosition()
        {
            if (String.IsNullOrEmpty(this.Description))
                return LabelPositionEnum.None;

            switch (this.DescriptionLayout)
            {
                case DescriptionLayoutEnum.None:
                    return LabelPositionEnum.None;

                case DescriptionLayoutEnum.Top:
                    return LabelPositionEnum.Top;

                case DescriptionLayoutEnum.Left:
                    return LabelPositionEnum.Left;

                case DescriptionLayoutEnum.Right:
                    return LabelPositionEnum.Right;

                case DescriptionLayoutEnum.Bottom:
                    return LabelPositionEnum.Bottom;

                case DescriptionLayoutEnum.InviteMessage:
                    return LabelPositionEnum.None;

                case DescriptionLayoutEnum.PlatformDefault:
                    return LabelPositionEnum.PlatformDefault;
            }

            throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
        }

        // Checks every child of the parent that implements IDescriptiveImageNode for a non-null
        // DescriptiveImage; this needs Parent to be set.
        private bool AnySiblingContainsImage()
        {
            return Parent.Children
                .Where(a => a is IDescriptiveImageNode)
                .Any((a) => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }
        // Returns null when no reference is set, or when the resolved object is not an Attribute.
        private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
        {
            if (Attribute == null)
                return null;
            Jalnora.Architecture.Common.Objects.KBObject obj = Attribute.GetKBObject(this.FormDesignerPart.Model);
            return obj as Jalnora.Genexus.Common.Objects.Attribute;
        }
        public override int GetHelpPageId()
        {
            return 19988;
        }
    }
}
