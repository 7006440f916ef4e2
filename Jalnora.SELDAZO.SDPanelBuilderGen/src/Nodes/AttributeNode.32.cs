/*
 * Represents one attribute field on an SD panel in the designer and turns it into layout XML. Its
 * properties live in the base node's property bag. Missing values for Description,
 * DescriptionLayout and Class come from the referenced attribute or the parent AttributesNode
 * through GetDefaultValue. GetLayout deep-copies the template table named FieldDefinitionTable and
 * edits the copy in several steps: it fills or removes the side text cells, fills the field data
 * node, fills or removes the image, trims columnsStyle to match the cells that remain, and then
 * renames the table. Column trimming and cell removal follow the same rules, so each row's columns
 * line up with its cells.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Types;
using LanviRa.Resources.Entities;
using LanviRa.Utils;
using Resources = LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// These attributes register the node, its named controls and its icons; the ControlDef ids
    /// FieldContainer, DescriptiveImage, LeftText and RightText are the ids that GetLayout later
    /// passes to GetControlNameFromId.
    /// </summary>
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Resources.Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute",
        ImageProperties = "NoSkip:Visible:Required")]
    [ControlDef("FieldContainer", ControlType_Enum.Neutral, ControlVisibilityType_Enum.VisibleProperty, "FieldContainer_{InternalName}", false)]
    [ControlDef("DescriptiveImage", ControlType_Enum.Neutral, ControlVisibilityType_Enum.VisibleProperty, "DescriptiveImage_{InternalName}", false)]
    [ControlDef("LeftText", ControlType_Enum.Neutral, ControlVisibilityType_Enum.VisibleProperty, "LeftText_{InternalName}", false)]
    [ControlDef("RightText", ControlType_Enum.Neutral, ControlVisibilityType_Enum.VisibleProperty, "RightText_{InternalName}", false)]
    [ControlDef("Attribute", ControlType_Enum.Neutral, ControlVisibilityType_Enum.VisibleProperty, "Att_{InternalName}", false)]
    [IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Resources.Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAttribute", typeof(Resources.Icons))]
    [IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Resources.Icons))]
    public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
    {
        /// <summary>
        /// The icon name is recomputed from the current Visible and NoSkip values on each read, so
        /// toggling either property changes the icon.
        /// </summary>
        public override string ImageName { get => IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false); }

        public override string InternalCaption
        {
            get
            {
                // With no attribute chosen, the base caption is used; otherwise the attribute's
                // name is resolved against the designer model.
                if (Attribute == null)
                    return base.InternalCaption;
                return Attribute.GetName(FormDesignerPart.Model);
            }
        }

        #region Properties

        /// <summary>
        /// Required reference: UpdateFieldContent calls GetName on it without a null check, so
        /// GetLayout depends on it being set.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute),
            AllowNone = false,
            AllowMissingObject = false)]
        [NodePropertyDefinition(NotNull = true)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// When unset, GetDefaultValue supplies the referenced attribute's ContextualTitleProperty;
        /// if that is empty, GetLabelPosition yields None.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }


        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
        public KBObjectReference DescriptiveImage
        {
            get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
            set { SetPropertyValue("DescriptiveImage", value); }
        }

        /// <summary>
        /// When unset, GetDefaultValue takes the parent AttributesNode's DescriptionsLayout.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [Category("Form")]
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

        /// <summary>
        /// IsVisibleProperty hides this property when DescriptionLayout is InviteMessage, because
        /// GetInviteMessage then uses Description instead.
        /// </summary>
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

        /// <summary>
        /// When unset, GetDefaultValue takes DefaultAttributeClass from a direct AttributesNode
        /// parent; a null class is left out of the field properties.
        /// </summary>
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
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }


        #endregion Properties

        /// <summary>
        /// Returns true only when it produced a value, and false with a null value for any other
        /// property name. DescriptionLayout looks up an AttributesNode through GetParent, while
        /// Class requires the immediate Parent to be an AttributesNode; a node placed elsewhere
        /// gets no Class default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Description")
            {
                // GetAttribute returns null both for an empty reference and for one that does not
                // resolve to an Attribute, and in either case there is no default.
                var attribute = GetAttribute();
                if (attribute == null)
                {
                    value = null;
                    return false;
                }
                else
                {
                    value = attribute.ContextualTitleProperty;
                    return true;
                }
            }
            else if (propertyName == "DescriptionLayout")
            {
                AttributesNode attributesNode = GetParent<AttributesNode>();
                if (attributesNode != null)
                {
                    value = attributesNode.DescriptionsLayout;
                    return value != null;
                }
                else
                {
                    value = null;
                    return false;
                }
            }
            else if(propertyName == "Class")
            {
                if (this.Parent is AttributesNode)
                {
                    value = (this.Parent as AttributesNode).DefaultAttributeClass;
                    return value != null;
                }
                else
                {
                    value = null;
                    return false;
                }
            }

            value = null;
            return false;
        }


        /// <summary>
        /// Every property stays visible except InviteMessage when the description itself is shown
        /// as the invite message.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return !(propertyName == "InviteMessage" && DescriptionLayout == DescriptionLayoutEnum.InviteMessage);
        }

        /// <summary>
        /// Throws when the template has no FieldDefinitionTable. The copy's controlName is set last
        /// so it replaces the template name with this node's FieldContainer name, and the returned
        /// XML is the copy's OuterXml.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
            if (tableNode == null)
                throw new SDPanelDesignerException(string.Format(Resources.Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
            // Importing into a fresh XmlDocument leaves layoutRoot untouched, so the same template
            // can be reused for each attribute node.
            XmlNode newTable = new XmlDocument().ImportNode(tableNode, true);
            UpdateSideTextContent(newTable, "LeftText", LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(newTable, "RightText", RightText, GetControlNameFromId("RightText"));
            UpdateFieldContent(newTable);
            UpdateDescriptiveImage(newTable);
            UpdateColumnsProperty(newTable);
            SDLayoutHelper.SetProperty(newTable, "controlName", GetControlNameFromId("FieldContainer"));
            return newTable.OuterXml;
        }

        /// <summary>
        /// columnsStyle holds four ';'-separated entries: image, left text, field and right text.
        /// Only the entries whose cells survive are kept. For example, "a;b;c;d" with no sibling
        /// image, LeftText "X" and an empty RightText becomes "b;c". A template without
        /// columnsStyle is left as it is.
        /// </summary>
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] == null)
                return;

            // Indexes 0 to 3 are read, so the template value must have at least four entries.
            string[] styleAndImageColumnRestrictions = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });
            List<string> restrictions = new List<string>();
            // The image column is kept when any child of the parent has an image, even if this
            // node has none, because UpdateDescriptiveImage keeps an empty image cell in that case
            // so the rows stay aligned.
            if (AnySiblingContainsImage())
                restrictions.Add(styleAndImageColumnRestrictions[0]); // Image column, only if some sibling has a descriptive image
            if (!string.IsNullOrEmpty(LeftText))
                restrictions.Add(styleAndImageColumnRestrictions[1]); // Left text column, only if LeftText is specified
            restrictions.Add(styleAndImageColumnRestrictions[2]); // Field column

            if (!string.IsNullOrEmpty(RightText))
                restrictions.Add(styleAndImageColumnRestrictions[3]); // Right text column, only if RightText is specified
            string completeStr = string.Join(";", restrictions.ToArray());
            tableNode.Attributes["columnsStyle"].Value = completeStr;

        }

        /// <summary>
        /// Without an image, the image element is removed, and its cell is removed only when no
        /// child of the parent has an image; with an image, the template must contain the
        /// DescriptiveImage element or an exception is thrown.
        /// </summary>
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

            if (DescriptiveImage == null)
            {
                if (imageNode != null)
                {
                    XmlNode cellNode = imageNode.ParentNode; //Element td.
                    cellNode.RemoveChild(imageNode);
                    // This node's own DescriptiveImage is null here, so only the other children
                    // decide whether the cell stays.
                    if (!AnySiblingContainsImage())
                        cellNode.ParentNode.RemoveChild(cellNode);
                }
            }
            else
            {
                if (imageNode == null)
                    throw new SDPanelDesignerException(string.Format(Resources.Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
                SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
                SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
            }
        }

        /// <summary>
        /// The ControlInfoNode child is optional; when present, it adds its properties to the same
        /// dictionary that UpdateFieldContent fills.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
                controlInfoNode.SetControlInfoProperties(props);
        }

        /// <summary>
        /// Collects every field setting into one dictionary and writes them all onto the template's
        /// placeholder data element; the field is always marked readonly, and its attribute value
        /// replaces the "&amp;Variable" placeholder.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> props = new Dictionary<string, object>();

            AddControlInfoToProperties(props);
            SDLayoutHelper.SetProperty(ref props, "attribute", Attribute.GetName(this.FormDesignerPart.Model));
            SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
            SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
            SDLayoutHelper.SetProperty(ref props, "readonly", true);
            if (this.Class != null)
                SDLayoutHelper.SetProperty(ref props, "class", Class);
            SDLayoutHelper.SetProperty(ref props, "visible", Visible);
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

            // The template must contain a data element bound to "&Variable"; without it the layout
            // cannot be produced and an exception is thrown.
            XmlNode attNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (attNode == null)
                throw new SDPanelDesignerException(Resources.Messages.SDVariableNotFoundInLayout);

            foreach (KeyValuePair<string, object> prop in props)
            {
                SDLayoutHelper.SetProperty(attNode, prop.Key, prop.Value);
            }
        }

        /// <summary>
        /// Empty content removes both the textblock and its enclosing cell, with no sibling check,
        /// matching UpdateColumnsProperty, which drops that column based only on this node's own
        /// text. Non-empty content requires the template textblock and sets its caption and
        /// controlName.
        /// </summary>
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode textblockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
            if (string.IsNullOrEmpty(content))
            {
                if (textblockNode != null)
                {
                    XmlNode cellNode = textblockNode.ParentNode; //Element td.
                    cellNode.RemoveChild(textblockNode);
                    cellNode.ParentNode.RemoveChild(cellNode);
                }
            }
            else
            {
                if (textblockNode == null)
                    throw new SDPanelDesignerException(string.Format(Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));
                SDLayoutHelper.SetProperty(textblockNode, "caption", content);
                SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
            }

        }

        /// <summary>
        /// When DescriptionLayout is InviteMessage, Description becomes the invite message. For
        /// example, Description "Name" with that layout yields "Name", while with Left it yields
        /// the InviteMessage property.
        /// </summary>
        private string GetInviteMessage()
        {
            if (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
                return this.InviteMessage;
            else
            {
                return this.Description;
            }
        }

        /// <summary>
        /// An empty Description gives None whatever the layout. The InviteMessage layout also gives
        /// None, since the description is shown through inviteMessage instead. Any enum value
        /// without a case throws, naming the layout and the node.
        /// </summary>
        private LabelPositionEnum GetLabelPosition()
        {
            if (string.IsNullOrEmpty(this.Description))
                return LabelPositionEnum.None;

            DescriptionLayoutEnum descLayout = this.DescriptionLayout;
            switch (descLayout)
            {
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
                case DescriptionLayoutEnum.InviteMessage:
                case DescriptionLayoutEnum.None:
                    return LabelPositionEnum.None;
                default:
                    throw new SDPanelDesignerException(string.Format(Resources.Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
            }
        }

        /// <summary>
        /// Scans all children of the parent that implement IDescriptiveImageNode, including this
        /// node, and is true if any of them has a non-null DescriptiveImage.
        /// </summary>
        private bool AnySiblingContainsImage()
        {
            return Parent.Children.Where(a => a is IDescriptiveImageNode)
                .Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        /// <summary>
        /// Resolves the reference through the model and returns null for an empty reference or for
        /// a resolved object that is not an Attribute.
        /// </summary>
        private Genexus.Common.Objects.Attribute GetAttribute()
        {
            if (Attribute == null)
                return null;
            KBObject obj = Attribute.GetKBObject(FormDesignerPart.Model);
            if (obj is Genexus.Common.Objects.Attribute)
                return (Genexus.Common.Objects.Attribute)obj;
            return null;

        }

        /// <summary>
        /// Returns the fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19988;
        }
    }
}
