/*
 * Represents one attribute field in a panel designer tree and turns it into layout XML. Its
 * properties live in the node's property bag; GetDefaultValue supplies defaults for them from the
 * referenced Attribute object and from the enclosing AttributesNode, and IsVisibleProperty hides
 * InviteMessage when Description already serves that purpose. GetLayout copies the template table
 * named FieldDefinitionTable out of a layout root and edits the copy. It fills or removes the left
 * and right texts, fills the data field, and sets or removes the descriptive image. It then trims
 * the table's columnsStyle to the columns that remain and gives the table this node's container
 * control name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Objects;
using Artech.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The first argument of each ControlDef below is a control id; the ControlsId constants and
    /// the private name constants reuse these same strings when calling GetControlNameFromId.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Attribute", false, "Attribute", CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition:Visible:Required", InternalNameVisible = true, InternalNameDescription = "Name")]
    [IconDef("Attribute")]
    [IconDef("InvisibleAtt")]
    [IconDef("NoSkipAtt")]
    [ControlDef("FieldContainer", ControlType_Enum.Grid, ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}", false)]
    [ControlDef("DescriptiveImage", ControlType_Enum.Grid, ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}", false)]
    [ControlDef("LeftText", ControlType_Enum.Grid, ControlVisibilityType_Enum.Always, "LeftText_{InternalName}", false)]
    [ControlDef("RightText", ControlType_Enum.Grid, ControlVisibilityType_Enum.Always, "RightText_{InternalName}", false)]
    [ControlDef("Attribute", ControlType_Enum.Grid, ControlVisibilityType_Enum.Always, "Att_{InternalName}", false)]
    public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, INoSkip, ISDLayoutGenerator, IGridAttributeNode, IDescriptiveImageNode
    {
        /// <summary>
        /// Control name the template table must carry; GetLayout throws SDPanelDesignerException if
        /// no table under the layout root has it.
        /// </summary>
        private const string _fieldDefinitionTableLayoutControlName = "FieldDefinitionTable";
        /// <summary>
        /// The LeftText, RightText and DescriptiveImage strings serve three roles: property-bag
        /// key, the controlName looked up in the template XML, and the control id.
        /// </summary>
        private const string _fieldDefinitionLeftTextLayoutControlName = "LeftText";
        private const string _fieldDefinitionRightTextLayoutControlName = "RightText";
        private const string _descriptiveImage = "DescriptiveImage";

        internal static class ControlsId
        {
            public const string Attribute = "Attribute";
            public const string LeftText = "LeftText";
            public const string RightText = "RightText";
            public const string FieldContainer = "FieldContainer";
            public const string DescriptiveImage = "DescriptiveImage";
        }

        public AttributeNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        #region ImageName

        /// <summary>
        /// The icon depends only on Visible and NoSkip; the other two arguments are fixed.
        /// </summary>
        public override string ImageName
        {
            get
            {
                return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
            }
        }

        #endregion

        #region InternalCaption

        /// <summary>
        /// Falls back to the base caption until an attribute is referenced, then shows that
        /// attribute's name in the model.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (Attribute == null)
                {
                    return base.InternalCaption;
                }
                else
                {
                    return Attribute.GetName(FormDesignerPart.Model);
                }
            }
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Required reference to a KB Attribute; UpdateFieldContent calls GetName on it without a
        /// null check, so layout generation needs it set.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// When not set explicitly, GetDefaultValue takes the referenced attribute's
        /// ContextualTitleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// When null, GetLayout removes the image element from the template; sibling nodes also
        /// read this through IDescriptiveImageNode to decide whether the shared image column stays.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DescriptiveImage
        {
            get { return GetPropertyValue<KBObjectReference>(_descriptiveImage); }
            set { SetPropertyValue(_descriptiveImage, value); }
        }

        /// <summary>
        /// Default comes from the AttributesNode found by GetParent, via its DescriptionsLayout.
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

        /// <summary>
        /// Hidden in the property grid when DescriptionLayout is InviteMessage, because
        /// GetInviteMessage then uses Description instead.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [Category("Form")]
        [DefaultValue("")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

        /// <summary>
        /// An empty value removes the left textblock, its containing element and its column width
        /// from the generated layout.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public string LeftText
        {
            get { return GetPropertyValue<string>(_fieldDefinitionLeftTextLayoutControlName); }
            set { SetPropertyValue(_fieldDefinitionLeftTextLayoutControlName, value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public string RightText
        {
            get { return GetPropertyValue<string>(_fieldDefinitionRightTextLayoutControlName); }
            set { SetPropertyValue(_fieldDefinitionRightTextLayoutControlName, value); }
        }

        /// <summary>
        /// Default comes from the direct parent's DefaultAttributeClass; when the value is null the
        /// field gets no class entry.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [Category("Appearance")]
        public ObjectDesigner.Types.ClassType Class
        {
            get { return GetPropertyValue<ObjectDesigner.Types.ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }
        #endregion

        #region Interface INodeGetDefaultValue Members

        /// <summary>
        /// Returns true only when a default was found. Description needs the reference to resolve
        /// to an Attribute, and otherwise falls out of the switch with false. Class only looks at
        /// the immediate Parent, while DescriptionLayout uses GetParent. When an AttributesNode is
        /// found, the boxed enum is never null, so the result is true.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Description":
                    Attribute attr = GetAttribute();
                    if (attr != null)
                    {
                        value = attr.ContextualTitleProperty;
                        return true;
                    }
                    break;
                case "Class":
                    value = null;
                    if (Parent is AttributesNode)
                    {
                        value = (Parent as AttributesNode).DefaultAttributeClass;
                    }
                    return (value != null);
                case "DescriptionLayout":
                    value = null;
                    AttributesNode attsNode = GetParent<AttributesNode>();
                    if (attsNode != null)
                    {
                        value = attsNode.DescriptionsLayout;
                    }
                    return (value != null);
            }

            value = null;
            return false;
        }

        #endregion

        #region Interface INodeIsVisibleProperty

        /// <summary>
        /// Every property except InviteMessage is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "InviteMessage":
                    return (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage);
                default:
                    return true;
            }
        }

        #endregion

        #region Interface ISDLayoutGenerator

        /// <summary>
        /// ImportNode into a new XmlDocument gives a deep copy, so every edit below touches only
        /// the copy and the caller's layout tree stays unchanged; the result is the copy's outer
        /// XML.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Takes the first matching table anywhere below layoutRoot.
            XmlNode fieldNodeTable = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", _fieldDefinitionTableLayoutControlName));
            if (fieldNodeTable == null)
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, _fieldDefinitionTableLayoutControlName));
        
            XmlNode node = new XmlDocument().ImportNode(fieldNodeTable, true);

            // The template textblocks are found by the fixed names LeftText and RightText and then
            // renamed to this node's control names.
            UpdateSideTextContent(node, _fieldDefinitionLeftTextLayoutControlName, LeftText, GetControlNameFromId(_fieldDefinitionLeftTextLayoutControlName));

            UpdateSideTextContent(node, _fieldDefinitionRightTextLayoutControlName, RightText, GetControlNameFromId(_fieldDefinitionRightTextLayoutControlName));

            // Throws if the template has no data element bound to &Variable.
            UpdateFieldContent(node);

            UpdateDescriptiveImage(node);

            // Column trimming reads the node's properties and its siblings' images, not the XML
            // edits made above, so it must stay consistent with the removal rules in
            // UpdateSideTextContent and UpdateDescriptiveImage.
            UpdateColumnsProperty(node);

            SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId(ControlsId.FieldContainer));

            return node.OuterXml;
        }

        /// <summary>
        /// Needs a columnsStyle with at least four semicolon-separated entries, read as image, left
        /// text, field and right text. For example, with "a;b;c;d", a sibling that has an image,
        /// LeftText "Name" and no RightText, the result is "a;b;c". Tables without columnsStyle are
        /// left alone.
        /// </summary>
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] != null)
            {
                string[] columnWidths = tableNode.Attributes["columnsStyle"].Value.Split(';');

                List<string> properties = new List<string>();
                // The image width is kept whenever any child of the parent has a descriptive
                // image, matching the case where UpdateDescriptiveImage keeps the image column.
                if (AnySiblingContainsImage())
                {
                    properties.Add(columnWidths[0]);
                }

                if (!string.IsNullOrEmpty(LeftText))
                {
                    properties.Add(columnWidths[1]);
                }

                // The field column is always kept.
                properties.Add(columnWidths[2]);

                if (!string.IsNullOrEmpty(RightText))
                {
                    properties.Add(columnWidths[3]);
                }

                string newColumnsStyle = string.Join(";", properties.ToArray());
                tableNode.Attributes["columnsStyle"].Value = newColumnsStyle;
            }
        }

        /// <summary>
        /// With an image set, the template must contain an image element named DescriptiveImage, or
        /// an exception is thrown; the element gets the image and this node's control name.
        /// </summary>
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            XmlNode descpImageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", _descriptiveImage));

            if (DescriptiveImage != null)
            {
                if (descpImageNode == null)
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, _descriptiveImage));
                SDLayoutHelper.SetProperty(descpImageNode, "image", DescriptiveImage);
                SDLayoutHelper.SetProperty(descpImageNode, "controlName", GetControlNameFromId(_descriptiveImage));
            }
            else if (descpImageNode != null)
            {
                // All attribute layouts are generated with a column with image. If I don't set a descriptive image,
                // but the original XML I copy from had one, I need to delete it.
                XmlNode columnNode = descpImageNode.ParentNode;
                columnNode.RemoveChild(descpImageNode);

                // Check if there are any siblings that need this column for image in order to remove it alltogether
                if (!AnySiblingContainsImage())
                {
                    // Removes the now-empty column from its parent so it no longer takes space in
                    // the row.
                    columnNode.ParentNode.RemoveChild(columnNode);
                }
            }
        }

        /// <summary>
        /// The ControlInfoNode child, if there is one, writes its entries first; the fixed entries
        /// in UpdateFieldContent are set after them.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfo = base.GetChildByType<ControlInfoNode>();
            if (controlInfo != null)
            {
                controlInfo.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// Collects all field settings in a dictionary, then writes each one onto the template's
        /// data element whose attribute is &amp;Variable; the "attribute" entry replaces that
        /// placeholder with the real attribute name.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> fieldPropertiesDictionary = new Dictionary<string, object>();
            AddControlInfoToProperties(fieldPropertiesDictionary);

            SDLayoutHelper.SetProperty(ref fieldPropertiesDictionary, "attribute", Attribute.GetName(FormDesignerPart.Model));
            SDLayoutHelper.SetProperty(ref fieldPropertiesDictionary, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref fieldPropertiesDictionary, "labelCaption", Description);
            // The generated field is always read-only.
            SDLayoutHelper.SetProperty(ref fieldPropertiesDictionary, "readonly", true);
            if (Class != null)
            {
                SDLayoutHelper.SetProperty(ref fieldPropertiesDictionary, "class", Class);
            }
            SDLayoutHelper.SetProperty(ref fieldPropertiesDictionary, "visible", Visible);
            SDLayoutHelper.SetProperty(ref fieldPropertiesDictionary, "invisibleMode", this.InvisibleMode);
            // The invite message depends on DescriptionLayout; see GetInviteMessage.
            SDLayoutHelper.SetProperty(ref fieldPropertiesDictionary, "inviteMessage", GetInviteMessage());

            XmlNode fieldNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (fieldNode == null)
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

            // Entries are applied in the dictionary's enumeration order.
            foreach (KeyValuePair<string, object> kvp in fieldPropertiesDictionary)
            {
                SDLayoutHelper.SetProperty(fieldNode, kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// Non-empty content requires the textblock to exist, or an exception is thrown, and sets
        /// its caption and control name. Empty content removes the textblock if present; a missing
        /// textblock with empty content does nothing.
        /// </summary>
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode sideTextLeft = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

            if (!string.IsNullOrEmpty(content))
            {
                if (sideTextLeft == null)
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
                SDLayoutHelper.SetProperty(sideTextLeft, "caption", content);
                SDLayoutHelper.SetProperty(sideTextLeft, "controlName", controlName);
            }
            else if (sideTextLeft != null)
            {
                // The textblock's parent node is removed along with it
                XmlNode requiredParent = sideTextLeft.ParentNode;
                requiredParent.RemoveChild(sideTextLeft);
                // Assumes the textblock's parent has its own parent.
                requiredParent.ParentNode.RemoveChild(requiredParent);
            }
        }

        /// <summary>
        /// For example, with DescriptionLayout InviteMessage and Description "Customer name", the
        /// invite message is "Customer name" and InviteMessage is ignored.
        /// </summary>
        private string GetInviteMessage()
        {
            if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
            {
                return Description;
            }
            else
            {
                return InviteMessage;
            }
        }

        /// <summary>
        /// An empty Description always gives None, whatever the layout. InviteMessage also maps to
        /// None, because the description appears as the invite text instead of a label. Any layout
        /// value not listed throws, naming the layout and InternalName.
        /// </summary>
        private LabelPositionEnum GetLabelPosition()
        {
            if (!string.IsNullOrEmpty(this.Description))
            {
                switch (this.DescriptionLayout)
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
                        // Unsupported layout: falls through to the exception below
                        break;
                }
            }
            else
            {
                return LabelPositionEnum.None;
            }
            // Reached only through the default branch of the switch above.
            throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
        }
        #endregion

        /// <summary>
        /// Filters the parent's children to IDescriptiveImageNode and reports whether any has a
        /// non-null DescriptiveImage; Parent must not be null.
        /// </summary>
        private bool AnySiblingContainsImage()
        {
            return this.Parent.Children.Where(
                a => (a is IDescriptiveImageNode)).Any(
                a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        /// <summary>
        /// Returns null when no reference is set, when it does not resolve in the model, or when it
        /// resolves to something other than an Attribute.
        /// </summary>
        private Attribute GetAttribute()
        {
            if (this.Attribute != null)
            {
                KBObject kbOb = this.Attribute.GetKBObject(this.FormDesignerPart.Model);
                if (kbOb != null && (kbOb is Attribute))
                {
                    return (Attribute)kbOb;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the same constant help page id for every attribute node.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19988;
        }
    }
}
