/*
 * Represents one attribute field as a node in a panel designer tree and renders it into layout
 * XML. Its properties are read and written through the base property bag. Defaults for the
 * description, description layout and class come from the referenced attribute or from a parent
 * AttributesNode. GetLayout deep-copies a template table from the layout. It then fills or removes
 * the side texts, the data field and the descriptive image in that copy, trims the column styles
 * to the cells that remain, and returns the copy as an XML string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Expressions;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef entries declare the control ids FieldContainer, LeftText, RightText and
    /// DescriptiveImage that GetLayout passes to GetControlNameFromId. Each entry's name template
    /// embeds {InternalName}, as in "Att_{InternalName}".
    /// </summary>
    [IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
    [IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(global::LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "Attribute",
        ImageProperties = "ElementRelativePosition:Visible:Required")]
    [ControlDef("FieldContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "FieldContainer_{InternalName}", false)]
    [ControlDef("Attribute", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "Att_{InternalName}", false)]
    [ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "LeftText_{InternalName}", false)]
    [ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "RightText_{InternalName}", false)]
    [ControlDef("DescriptiveImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Hidden, "DescriptiveImage_{InternalName}", false)]
    public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, INoSkip, ISDLayoutGenerator, IGridAttributeNode, IDescriptiveImageNode
    {
        public override string ImageName
        {
            get
            {
                // The icon varies only with the Visible and NoSkip flags; the first and last
                // arguments are fixed here.
                return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
            }
        }

        public override string InternalCaption
        {
            get
            {
                // With no attribute referenced yet, the caption falls back to the base one;
                // otherwise it is the attribute's name resolved against the designer model.
                if (Attribute == null)
                    return base.InternalCaption;

                return Attribute.GetName(FormDesignerPart.Model);
            }
        }

        /// <summary>
        /// This is the field's required attribute reference, and UpdateFieldContent calls GetName
        /// on it without a null check.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        [NodePropertyDefinition(NotNull = true)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// When no value is stored, GetDefaultValue supplies the attribute's
        /// ContextualTitleProperty; the resolver ties that default to parent changes.
        /// </summary>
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

        /// <summary>
        /// When unset, this defaults to the DescriptionsLayout of the AttributesNode found through
        /// GetParent, as resolved in GetDefaultValue.
        /// </summary>
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver]
        [NodePropertyDefinition]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { SetPropertyValue("DescriptionLayout", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Visible
        {
            get { return GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Form")]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        #region Display only properties.
        /// <summary>
        /// The visibility resolver is keyed on DescriptionLayout; IsVisibleProperty hides this
        /// property under the InviteMessage layout, because Description is then used as the invite
        /// text.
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

        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public string LeftText
        {
            get { return GetPropertyValue<string>("LeftText"); }
            set { SetPropertyValue("LeftText", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Form")]
        public string RightText
        {
            get { return GetPropertyValue<string>("RightText"); }
            set { SetPropertyValue("RightText", value); }
        }
        #endregion

        /// <summary>
        /// The default is the DefaultAttributeClass of the direct parent, and the resolver is tied
        /// to node addition and removal.
        /// </summary>
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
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
        

        /// <summary>
        /// Returns true only when a default was found. Description needs the reference to resolve
        /// to an Attribute object. DescriptionLayout looks up an AttributesNode through GetParent,
        /// while Class only checks whether the direct Parent is an AttributesNode. Any other
        /// property name yields null and false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            if (propertyName == "Description")
            {
                Attribute attribute = GetAttribute();
                if (attribute != null)
                {
                    value = attribute.ContextualTitleProperty;
                    return true;
                }

                value = null;
                return false;
            }

            if (propertyName == "DescriptionLayout")
            {
                value = null;
                AttributesNode attsNode = GetParent<AttributesNode>();
                if (attsNode != null)
                    value = attsNode.DescriptionsLayout;
                return value != null;
            }

            if (propertyName == "Class")
            {
                value = (this.Parent as AttributesNode)?.DefaultAttributeClass;
                return value != null;
            }

            value = null;
            return false;
        }

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Every property stays visible except InviteMessage when DescriptionLayout is
        /// InviteMessage.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "InviteMessage" && DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                return false;

            return true;
        }

        #endregion

        #region ISDLayoutGenerator Members

        /// <summary>
        /// Finds the template table whose controlName is FieldDefinitionTable anywhere under
        /// layoutRoot, and throws SDPanelDesignerException when there is none.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {  
            //Get the table node of the tabular layout.
            XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
            if (tableNode == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
            }

            // ImportNode into a new XmlDocument makes a deep copy, so the removals and property
            // changes below leave the template in layoutRoot untouched.
            XmlNode tableNodeCopy = new XmlDocument().ImportNode(tableNode, true);

            //Left text check
            UpdateSideTextContent(tableNodeCopy, "LeftText", LeftText, GetControlNameFromId("LeftText"));

            //Right text check
            UpdateSideTextContent(tableNodeCopy, "RightText", RightText, GetControlNameFromId("RightText"));

            // Cells are removed before UpdateColumnsProperty runs, and both use the same tests on
            // LeftText, RightText and the sibling images, so the style list ends up with one entry
            // per remaining column.
            UpdateFieldContent(tableNodeCopy);

            //Image descriptive check
            UpdateDescriptiveImage(tableNodeCopy);

            //Keep only the columns that are in use
            UpdateColumnsProperty(tableNodeCopy);

            // The container is renamed only after its contents have been updated, and the
            // controlName it gets comes from the FieldContainer id.
            SDLayoutHelper.SetProperty(tableNodeCopy, "controlName", GetControlNameFromId("FieldContainer"));

            // OuterXml includes the table element itself, not only its children.
            return tableNodeCopy.OuterXml;
        }

        /// <summary>
        /// Keeps the style of the image and side text columns only when they are rendered.
        /// </summary>
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            // A template without columnsStyle is left as it is.
            if (tableNode.Attributes["columnsStyle"] == null)
                return;

            // The style is expected to hold at least four semicolon-separated entries in this
            // order: image, left text, attribute, right text.
            string[] style = tableNode.Attributes["columnsStyle"].Value.Split(';');

            List<string> styleList = new List<string>();

            // The image column is kept whenever any child of the parent has a descriptive image,
            // not only when this node has one. For example, "a;b;c;d" with only RightText set and
            // no images anywhere becomes "c;d".
            if (AnySiblingContainsImage())
                styleList.Add(style[0]); //[0] : Descriptive image column

            if (!String.IsNullOrEmpty(LeftText))
                styleList.Add(style[1]);

            // The attribute column is always kept.
            styleList.Add(style[2]); //[2] : Attribute control

            if (!String.IsNullOrEmpty(RightText))
                styleList.Add(style[3]);

            tableNode.Attributes["columnsStyle"].Value = String.Join(";", styleList.ToArray());
        }

        /// <summary>
        /// Updates the visible content of the image control.
        /// </summary>
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            // The image control is looked up even when there is no image, so that its cell can be
            // removed.
            XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

            if (DescriptiveImage != null)
            {
                // When an image is set, the template must contain the DescriptiveImage control;
                // the reference and the final control name are then written onto it.
                if (imageNode == null)
                {
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
                }

                SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
                SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
            }
            else
            {
                if (imageNode != null)
                {
                    // The image's parent element is removed too, unless some sibling has an image.
                    // This matches UpdateColumnsProperty, which keeps style[0] in exactly that
                    // case.
                    XmlNode parentNode = imageNode.ParentNode;
                    parentNode.RemoveChild(imageNode);

                    if (!AnySiblingContainsImage())
                        parentNode.ParentNode.RemoveChild(parentNode);
                }
            }
        }

        /// <summary>
        /// Adds the info properties to Properties XMLNode.
        /// </summary>
        /// <param name="props">
        /// The XML node of the Properties.
        /// </param>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            // The ControlInfoNode child is optional; when present, it adds its properties to the
            // dictionary before the fixed entries below.
            ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();

            if (controlInfo != null)
                controlInfo.SetControlInfoProperties(props);
        }

        /// <summary>
        /// Updates the visible content of the attribute control.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> props = new Dictionary<string, object>();

            AddControlInfoToProperties(props);
            // The attribute name is resolved against the designer model, as in InternalCaption.
            SDLayoutHelper.SetProperty(ref props, "attribute", Attribute.GetName(FormDesignerPart.Model));
            SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
            // The field is always marked readonly.
            SDLayoutHelper.SetProperty(ref props, "readonly", true);
            // The class key is only added when Class is set.
            if (Class != null)
                SDLayoutHelper.SetProperty(ref props, "class", Class);
            SDLayoutHelper.SetProperty(ref props, "visible", Visible);
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
            // The invite text is either Description or InviteMessage, depending on the layout; see
            // GetInviteMessage.
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

            // The template's data element whose attribute is "&Variable" is the placeholder, and
            // every collected property is written onto it. A missing placeholder throws.
            XmlNode varNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (varNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }

            foreach (KeyValuePair<string, object> a in props)
            {
                SDLayoutHelper.SetProperty(varNode, a.Key, a.Value);
            }
        }

        /// <summary>
        /// Updates the visible content of the side text control. If sideText is null, the control is not rendered.
        /// </summary>
        /// <param name="textblockControlName">Control name of the textbox to get/set its type.</param>
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            // Looks for the textblock by its template control id. The final controlName, passed in
            // separately, replaces that id only when text is present.
            XmlNode textblockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

            if (!String.IsNullOrEmpty(content))
            {
                //This control must appear in the table structure when there is text.
                if (textblockNode == null)
                {
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
                }

                SDLayoutHelper.SetProperty(textblockNode, "caption", content);
                SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
            }
            else if (textblockNode != null)
            {
                // For empty text, both the textblock and its parent element are removed. This
                // matches UpdateColumnsProperty, which drops style[1] or style[3] under the same
                // IsNullOrEmpty test.
                XmlNode otherChoice = textblockNode.ParentNode;
                otherChoice.RemoveChild(textblockNode);
                otherChoice.ParentNode.RemoveChild(otherChoice);
            }
        }

        /// <summary>
        /// Gets the invite message.
        /// </summary>
        private string GetInviteMessage()
        {
            // Under the InviteMessage layout, Description becomes the invite text, and
            // GetLabelPosition returns None so that it is not also shown as a label.
            return (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)? Description: InviteMessage;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            // An empty Description gives no label, whatever the layout.
            if (string.IsNullOrEmpty(Description))
                return LabelPositionEnum.None;

            DescriptionLayoutEnum layout;
            layout = DescriptionLayout;

            // Each layout maps to the label position of the same name, and InviteMessage maps to
            // None.
            switch (layout)
            {
                case DescriptionLayoutEnum.InviteMessage:
                case DescriptionLayoutEnum.None:
                    return LabelPositionEnum.None;
                case DescriptionLayoutEnum.Bottom:
                    return LabelPositionEnum.Bottom;
                case DescriptionLayoutEnum.Left:
                    return LabelPositionEnum.Left;
                case DescriptionLayoutEnum.PlatformDefault:
                    return LabelPositionEnum.PlatformDefault;
                case DescriptionLayoutEnum.Right:
                    return LabelPositionEnum.Right;
                case DescriptionLayoutEnum.Top:
                    return LabelPositionEnum.Top;
            }

            // Any layout value not handled above throws, naming that value and this node's
            // InternalName.
            throw new SDPanelDesignerException(
                string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
        }

        /// <summary>
        /// Checks if any sibling node is an IDescriptiveImage and already
        /// contains a valid image object reference.
        /// </summary>
        /// <returns>True if there's already a descriptive image in that level node.</returns>
        private bool AnySiblingContainsImage()
        {
            // Siblings are the parent's Children, filtered to IDescriptiveImageNode instances; a
            // non-null DescriptiveImage reference counts as having an image.
            IEnumerable<BaseDesignerNode> parentChildren = Parent.Children;
            return parentChildren.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        #endregion

        /// <summary>
        /// Returns null when no reference is set or when the referenced object does not resolve to
        /// an Attribute.
        /// </summary>
        private Attribute GetAttribute()
        {
            KBObject attributeObj = null;

            if (Attribute != null)
                attributeObj = Attribute.GetKBObject(FormDesignerPart.Model);

            if ((attributeObj != null) && (attributeObj is Attribute))
                return attributeObj as Attribute;

            return null;
        }

        /// <summary>
        /// Returns a fixed help page id.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19988;
        }
    }
}
