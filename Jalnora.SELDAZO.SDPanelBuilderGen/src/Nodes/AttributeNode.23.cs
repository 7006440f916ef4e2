/*
 * Represents one attribute in a panel designer tree and turns it into layout XML. Each property is
 * kept in the node's property bag through GetPropertyValue and SetPropertyValue. Some defaults
 * come from the parent AttributesNode, and the default Description comes from the referenced
 * attribute's contextual title. GetLayout copies the "FieldDefinitionTable" template out of the
 * layout root and then fills it in a fixed order: the side texts, the data field and the
 * descriptive image. It then trims columnsStyle so that it matches the cells that remain, names
 * the table and returns it as an XML string. Whether the image column is kept depends on every
 * sibling under the same parent, not only on this node.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml;

    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Common.Properties;
    using Artech.Genexus.Common.CoreServices;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

    using LanviRa.Resources;


    // The ids declared by the ControlDef attributes ("FieldContainer", "DescriptiveImage",
    // "LeftText", "RightText") are the same ids that GetLayout and its helpers pass to
    // GetControlNameFromId. Each pattern embeds {InternalName}, so every generated control name is
    // tied to this node's internal name.
    [IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
    [IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [ControlDef(
        "FieldContainer", 
        ControlType_Enum.SimpleComboControl, 
        ControlVisibilityType_Enum.AlwaysVisible, 
        "FieldContainer_{InternalName}", 
        false)]
    [ControlDef(
        "DescriptiveImage", 
        ControlType_Enum.SimpleComboControl, 
        ControlVisibilityType_Enum.AlwaysVisible, 
        "DescriptiveImage_{InternalName}", 
        false)]
    [ControlDef(
        "LeftText", 
        ControlType_Enum.SimpleComboControl, 
        ControlVisibilityType_Enum.AlwaysVisible, 
        "LeftText_{InternalName}", 
        false)]
    [ControlDef(
        "RightText", 
        ControlType_Enum.SimpleComboControl, 
        ControlVisibilityType_Enum.AlwaysVisible, 
        "RightText_{InternalName}", 
        false)]
    [NodeDefinitionAttribute(
        "Attribute",
        false,
        "LanviRa.Resources.Icons, Attribute",
        typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name", 
        CaptionProperties = "Attribute", 
        ImageProperties = "NoSkip:Visible:Required")]
    [ControlDef(
        "Attribute",
        ControlType_Enum.SimpleComboControl, 
        ControlVisibilityType_Enum.AlwaysVisible, 
        "Att_{InternalName}", 
        false)]
    public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, 
        Helpers.INoSkip, IGridAttributeNode, IDescriptiveImageNode
    {
        public override string ImageName
        {
            // The icon depends only on Visible and NoSkip. The first and last arguments are fixed,
            // so changing either of these two properties changes the tree icon.
            get { return IconHelper.GetIconNameFromProperties(true, this.Visible, this.NoSkip, false); }
        }

        public override string InternalCaption
        {
            get 
            {
                // When no attribute is referenced, the caption falls back to the base caption.
                // Otherwise the reference is resolved to a name against the designer part's model.
                if (this.Attribute == null)
                {
                    return base.InternalCaption;
                }

                return this.Attribute.GetName(this.FormDesignerPart.Model);
            }
        }

        // The reference must point to an Attribute object, and both "none" and a missing object
        // are rejected. UpdateFieldContent reads its name directly when it builds the data
        // element.
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute 
        { 
            get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
            set { this.SetPropertyValue("Attribute", value); } 
        }

        // When Description has no explicit value, its default is resolved by GetDefaultValue,
        // which returns the referenced attribute's ContextualTitleProperty.
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
        public string Description
        {
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        [NodePropertyDefinition()]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference DescriptiveImage
        {
            get { return this.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
            set { this.SetPropertyValue("DescriptiveImage", value); }
        }

        // The default is resolved by GetDefaultValue from the parent AttributesNode's
        // DescriptionsLayout. GetLabelPosition and GetInviteMessage both branch on this value.
        [BaseDesignerNodeDefaultValueResolver()]
        [NodePropertyDefinition]
        [Category("Form")]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return this.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { this.SetPropertyValue("DescriptionLayout", value); }
        }

        [DefaultValue(true)]
        [NodePropertyDefinition]
        [Category("Form")]
        public bool Visible
        {
            get { return this.GetPropertyValue<bool>("Visible"); }
            set { this.SetPropertyValue("Visible", value); }
        }

        [DefaultValue(false)]
        [NodePropertyDefinition]
        [Category("Form")]
        public bool NoSkip
        {
            get { return this.GetPropertyValue<bool>("NoSkip"); }
            set { this.SetPropertyValue("NoSkip", value); }
        }

        // IsVisibleProperty hides this property when DescriptionLayout is InviteMessage, because
        // GetInviteMessage then uses Description in its place.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        [Category("Form")]
        public string InviteMessage
        {
            get { return this.GetPropertyValue<string>("InviteMessage"); }
            set { this.SetPropertyValue("InviteMessage", value); }
        }

        // When LeftText is null or empty, GetLayout removes the left textblock, its cell and its
        // column width from the template.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public string LeftText
        {
            get { return this.GetPropertyValue<string>("LeftText"); }
            set { this.SetPropertyValue("LeftText", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Form")]
        public string RightText
        {
            get { return this.GetPropertyValue<string>("RightText"); }
            set { this.SetPropertyValue("RightText", value); }
        }

        // The default comes from the parent's DefaultAttributeClass. When Class is null,
        // UpdateFieldContent leaves "class" out of the data element.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ClassType Class
        {
            get { return this.GetPropertyValue<ClassType>("Class"); }
            set { this.SetPropertyValue("Class", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { this.SetPropertyValue("InvisibleMode", value); }
        }

        // Supplies defaults for the properties that carry a default-value resolver. It returns
        // true only when this method produced the value. For DescriptionLayout and Class, a parent
        // that yields null still gives false. For Description, it returns true whenever the
        // attribute resolves, even if the title itself is null.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "DescriptionLayout")
            {
                value = null;
                AttributesNode parentNode = this.GetParent<AttributesNode>();
                if (parentNode != null)
                {
                    value = parentNode.DescriptionsLayout;
                    return value != null;
                }
            }
            else if (propertyName == "Class")
            {
                value = null;
                // Unlike the DescriptionLayout branch, this branch checks only the immediate
                // Parent.
                if (this.Parent is AttributesNode)
                {
                    value = (this.Parent as AttributesNode).DefaultAttributeClass;
                    return value != null;
                }
            }
            else if (propertyName == "Description")
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = this.GetAttribute();
                if (attribute != null)
                {
                    value = attribute.ContextualTitleProperty;
                    return true;
                }
            }

            // This point covers every name not handled above, as well as the branches whose parent
            // or attribute lookup found nothing.
            value = null;
            return false;
        }

        // InviteMessage is the only property this method ever hides. Every other property is
        // always reported as visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "InviteMessage" && this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
            {
                return false;
            }
            return true;
        }

        // The s argument is not read. The output depends only on this node's properties, its
        // siblings and the template table found under layoutRoot. Any missing template element
        // raises SDPanelDesignerException with the control name that was expected.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode tableNode;
            const string errorXpathMessage = ".//table[@controlName=\"{0}\"]";
            const string controlName = "FieldDefinitionTable";
            XmlNode fieldTableNode = layoutRoot.SelectSingleNode(string.Format(errorXpathMessage, controlName));            

            if (fieldTableNode != null)
            {
                // ImportNode deep-copies the template into a new document without inserting it
                // there. The edits below therefore never touch layoutRoot, and only the copy's
                // OuterXml is returned.
                tableNode = new XmlDocument().ImportNode(fieldTableNode, true);
            }
            else
            {
                throw new SDPanelDesignerException(
                    string.Format(Messages.SDNoTableWithControlNameExists, controlName));
            }

            // The side texts are filled before the columns are trimmed. Both steps decide on the
            // same IsNullOrEmpty test, so removed cells and removed widths stay in step.
            UpdateSideTextContent(tableNode, "LeftText", LeftText, this.GetControlNameFromId("LeftText"));

            UpdateSideTextContent(tableNode, "RightText", RightText, this.GetControlNameFromId("RightText"));

            UpdateFieldContent(tableNode);

            UpdateDescriptiveImage(tableNode);

            UpdateColumnsProperty(tableNode);

            // Set last, this renames the copied table from the template name to this node's
            // "FieldContainer" control name.
            SDLayoutHelper.SetProperty(tableNode, "controlName", this.GetControlNameFromId("FieldContainer"));

            return tableNode.OuterXml;
        }

        // This method assumes the columnsStyle positions are 0 for the image, 1 for the left text,
        // 2 for the field and 3 for the right text. Example: for "10%;20%;50%;20%", with no
        // sibling image, an empty LeftText and a RightText of "kg", the image and left widths are
        // skipped and the result is "50%;20%".
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] != null)
            {
                string[] columnWidths = tableNode.Attributes["columnsStyle"].Value.Split(';');
                List<string> newColumnWidths = new List<string>();

                // The image column stays whenever any sibling, this node included, has an image.
                // This matches UpdateDescriptiveImage, which keeps an empty image cell in that
                // case so that rows line up.
                if (this.AnySiblingContainsImage())
                {
                    newColumnWidths.Add(columnWidths[0]);
                }

                if (!string.IsNullOrEmpty(this.LeftText))
                {
                    newColumnWidths.Add(columnWidths[1]);
                }

                // The field column is always kept.
                newColumnWidths.Add(columnWidths[2]);

                if (!string.IsNullOrEmpty(this.RightText))
                {
                    newColumnWidths.Add(columnWidths[3]);
                }

                var newColumns = string.Join(";", newColumnWidths.ToArray());
                tableNode.Attributes["columnsStyle"].Value = newColumns;
            }
        }

        // This method fills the image element when DescriptiveImage is set and throws if the
        // template lacks that element. When DescriptiveImage is null, it removes the element
        // instead and a missing element is ignored.
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            const string errorXpathMessage = ".//image[@controlName=\"{0}\"]";
            const string imageControlName = "DescriptiveImage";
            XmlNode imageNode = tableNode.SelectSingleNode(
                string.Format(errorXpathMessage, imageControlName));

            if (this.DescriptiveImage != null)
            {
                if (imageNode == null)
                {
                    throw new SDPanelDesignerException(
                        string.Format(Messages.SDNoImageWithControlNameExists, imageControlName));
                }

                SDLayoutHelper.SetProperty(imageNode, "image", this.DescriptiveImage);
                SDLayoutHelper.SetProperty(imageNode, "controlName", this.GetControlNameFromId(imageControlName));
            }
            else
            {
                // The image element is always removed, but its cell is removed only when no
                // sibling shows an image. The empty cell holds the place of the column that
                // UpdateColumnsProperty keeps.
                if (imageNode != null)
                {
                    XmlNode cellNode = imageNode.ParentNode;
                    cellNode.RemoveChild(imageNode);
                    if (!this.AnySiblingContainsImage())
                    {
                        cellNode.ParentNode.RemoveChild(cellNode);
                    }
                }
            }
        }

        // Copies the settings of an optional child ControlInfoNode into props. It runs before this
        // node adds its own entries.
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode node = this.GetChildByType<ControlInfoNode>();
            if (node != null)
            {
                node.SetControlInfoProperties(props);
            }
        }
        
        // This method first collects every property into a dictionary and then writes the
        // properties onto the template's data element, which is found by its "&Variable"
        // placeholder attribute. The placeholder is replaced by the real attribute name in the
        // same pass.
        private void UpdateFieldContent(XmlNode tableNode)
        {
            const string VariablePlaceholder = "&Variable";
            const string xPath = ".//data[@attribute=\"" + VariablePlaceholder + "\"]";

            Dictionary<string, object> setProps = new Dictionary<string, object>();

            AddControlInfoToProperties(setProps);
            SDLayoutHelper.SetProperty(ref setProps, "attribute", this.Attribute.GetName(this.FormDesignerPart.Model));
            SDLayoutHelper.SetProperty(ref setProps, "labelPosition", this.GetLabelPosition());
            SDLayoutHelper.SetProperty(ref setProps, "labelCaption", this.Description);
            // The generated field is always marked read-only, whatever the other settings are.
            SDLayoutHelper.SetProperty(ref setProps, "readonly", true);
            if (this.Class != null)
            {
                SDLayoutHelper.SetProperty(ref setProps, "class", this.Class);
            } 
            SDLayoutHelper.SetProperty(ref setProps, "visible", this.Visible);
            SDLayoutHelper.SetProperty(ref setProps, "invisibleMode", this.InvisibleMode);
            SDLayoutHelper.SetProperty(ref setProps, "inviteMessage", this.GetInviteMessage());

            // The dictionary is built before this lookup, so a template without the placeholder
            // fails only after all values have been computed, including GetLabelPosition, which
            // can throw on its own.
            XmlNode fieldNode = tableNode.SelectSingleNode(xPath);
            if (fieldNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }

            foreach (KeyValuePair<string,object> kvp in setProps)
            {
                SDLayoutHelper.SetProperty(fieldNode, kvp.Key, kvp.Value);
            }
        }

        // When content is empty, this method removes the textblock together with its parent cell,
        // or does nothing if the textblock is absent. Non-empty content requires the textblock; it
        // then sets the caption and renames the textblock to the node-specific control name.
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode textblockNode = 
                        tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
            if (string.IsNullOrEmpty(content))
            {
                if (textblockNode != null)
                {
                    XmlNode cellNode = textblockNode.ParentNode;
                    cellNode.RemoveChild(textblockNode);
                    cellNode.ParentNode.RemoveChild(cellNode);
                }
                return;
            }
            if (textblockNode == null)
            {
                throw new SDPanelDesignerException(
                    string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
            }

            SDLayoutHelper.SetProperty(textblockNode, "caption", content);
            SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
        }

        // When the layout is InviteMessage, Description becomes the invite text. Example: with
        // Description "Weight", the field shows "Weight" as its invite text and, through
        // GetLabelPosition, gets no label.
        private string GetInviteMessage()
        {
            return this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? this.Description
                : this.InviteMessage;
        }

        // An empty Description always gives None, whatever the layout. Otherwise the layout maps
        // one to one onto a label position, except InviteMessage, which maps to None because the
        // description is shown as the invite message. Example: Description "Weight" with layout
        // Top gives Top.
        private LabelPositionEnum GetLabelPosition()
        {
            if (string.IsNullOrEmpty(this.Description))
            {
                return LabelPositionEnum.None;
            }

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
                // Any layout value not listed above raises an exception that names both the value
                // and the node's InternalName.
                default:
                    throw new SDPanelDesignerException(
                        string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
            }
        }

        // Parent.Children includes this node, so the result also reflects this node's own
        // DescriptiveImage. Siblings that do not implement IDescriptiveImageNode are ignored.
        private bool AnySiblingContainsImage()
        {
            return this.Parent.Children.Where((a) => a is IDescriptiveImageNode).Any
                ((a) => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        // This method returns null when no reference is set, when the reference does not resolve
        // in the model, or when it resolves to an object that is not an Attribute. GetDefaultValue
        // relies on this null to fall through to "no default".
        private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
        {
            Jalnora.Architecture.Common.Objects.KBObject attribute = null;
            if (this.Attribute != null)
            {
                attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model);
            }
            if (attribute != null && attribute is Jalnora.Genexus.Common.Objects.Attribute)
            {
                return attribute as Jalnora.Genexus.Common.Objects.Attribute;
            }
            return null;
        }

        public override int GetHelpPageId()
        {
            return 19988;
        }
    }
}
