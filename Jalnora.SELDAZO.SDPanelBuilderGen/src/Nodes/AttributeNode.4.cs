/*
 * Represents one attribute field in a panel designer tree and renders it into layout XML.
 * GetLayout copies the "FieldDefinitionTable" template table out of the layout and fills its data
 * node with the attribute, caption, class and visibility settings. It then drops the side text and
 * image controls, with their cells, when they are not used, and trims columnsStyle so its entries
 * match the cells that remain. Property defaults for Description, Class and DescriptionLayout come
 * from GetDefaultValue, using the referenced Attribute object or the parent AttributesNode.
 * Whether a shared image column is kept depends on every DescriptiveImage node under the same
 * parent, not only this one.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each ControlDef id declared here is one of the ids later passed to GetControlNameFromId when
    /// GetLayout names the container, side text and image controls.
    /// </summary>
    [IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "Attribute",
        ImageProperties = "ElementRelativePosition:Visible:Required")]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [ControlDef("FieldContainer", ControlType_Enum.Field, ControlVisibilityType_Enum.Rightmost, "FieldContainer_{InternalName}", false)]
    [ControlDef("RightText", ControlType_Enum.Field, ControlVisibilityType_Enum.Rightmost, "RightText_{InternalName}", false)]
    [ControlDef("Attribute", ControlType_Enum.Field, ControlVisibilityType_Enum.Rightmost, "Att_{InternalName}", false)]
    [ControlDef("DescriptiveImage", ControlType_Enum.Field, ControlVisibilityType_Enum.Rightmost, "DescriptiveImage_{InternalName}", false)]
    [ControlDef("LeftText", ControlType_Enum.Field, ControlVisibilityType_Enum.Rightmost, "LeftText_{InternalName}", false)]
    public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, INoSkip, ISDLayoutGenerator, IGridAttributeNode, IDescriptiveImageNode
    {
        public override string ImageName
        {
            // The icon reflects the Visible and NoSkip flags, so toggling either property changes
            // the tree icon.
            get { return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false); }
        }

        public override string InternalCaption
        {
            get
            {
                // With no attribute referenced yet, the node falls back to the base caption
                // instead of dereferencing a null reference.
                if (Attribute == null)
                    return (base.InternalCaption);

                return Attribute.GetName(this.FormDesignerPart.Model);
            }
        }

        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false), NodePropertyDefinition(NotNull = true)]
        public KBObjectReference Attribute
        {
            get { return base.GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// When no value has been set, the default comes from GetDefaultValue, which reads the
        /// referenced attribute's contextual title.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
        public string Description
        {
            get { return base.GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [NodePropertyDefinition]
        public KBObjectReference DescriptiveImage
        {
            get { return base.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
            set { SetPropertyValue("DescriptiveImage", value); }
        }

        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver((string)null)]
        [NodePropertyDefinition]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { SetPropertyValue("DescriptionLayout", value);
            }
        }
 
        [Category("Form")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool Visible
        {
            get { return base.GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value); }
        }

        [Category("Form")]
        [DefaultValue(false)]
        [NodePropertyDefinition]
        public bool NoSkip
        {
            get { return base.GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }



        /// <summary>
        /// Hidden in the property grid by IsVisibleProperty while DescriptionLayout is
        /// InviteMessage, because in that mode GetInviteMessage uses Description instead.
        /// </summary>
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        public string InviteMessage
        {
            get { return base.GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LeftText
        {
            get { return base.GetPropertyValue<string>("LeftText"); }
            set { SetPropertyValue("LeftText", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string RightText
        {
            get { return base.GetPropertyValue<string>("RightText"); }
            set { SetPropertyValue("RightText", value); }
        }

        [Category("Appearance")] 
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ClassType Class
        {
            get { return base.GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [NodePropertyDefinition]
        public InvisibleModeEnum InvisibleMode
        {
            get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }


        /// <summary>
        /// Returns true only when a default was actually produced, and always assigns value, null
        /// on the false paths. Description comes from the referenced attribute, Class from a direct
        /// AttributesNode parent, and DescriptionLayout from the AttributesNode found by GetParent.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Description")
            { 
                Attribute att = GetAttribute(); 
                // A missing or unresolvable attribute yields no default, so Description stays
                // unset.
                value = (att != null) ? att.ContextualTitleProperty : null;
                return (att != null);
            }            
            else if (propertyName == "Class")
            {
                value = null;
                // Only a direct AttributesNode parent supplies a default class; any other parent
                // type gives none.
                if (!(this.Parent is AttributesNode))
                {
                    return false;
                }                
                value = (this.Parent as AttributesNode).DefaultAttributeClass;
                // A parent whose DefaultAttributeClass is null also counts as "no default".
                return (value != null);
            }
            else if (propertyName == "DescriptionLayout")
            {
                AttributesNode attNode = base.GetParent<AttributesNode>();
                if(attNode == null)
                {
                    value = null;
                    return false;
                }
                value = attNode.DescriptionsLayout;
                return true;
            }
            value = null;
            return false;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property other than InviteMessage is always visible.
            if(propertyName == "InviteMessage" && this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
            {
                return false;
            }

            return true;
        }

        public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
            if (tableNode == null)
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

            // Importing into a new XmlDocument gives a deep copy, so the edits below leave the
            // caller's layoutRoot untouched and each call starts from the unmodified template.
            XmlNode retNode = (XmlNode)new XmlDocument().ImportNode(tableNode, true);

            // Side texts and the image run before UpdateColumnsProperty, and each decides whether
            // to keep a cell with the same test that UpdateColumnsProperty uses to keep a column
            // entry. This keeps the cell count and the style count equal.
            this.UpdateSideTextContent(retNode, "LeftText", this.LeftText, GetControlNameFromId("LeftText"));
            this.UpdateSideTextContent(retNode, "RightText", this.RightText, GetControlNameFromId("RightText"));
            this.UpdateFieldContent(retNode);
            this.UpdateDescriptiveImage(retNode);
            this.UpdateColumnsProperty(retNode);

            SDLayoutHelper.SetProperty(retNode, "controlName", this.GetControlNameFromId("FieldContainer"));
            return retNode.OuterXml;
        }
        
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            // Templates without a columnsStyle attribute are left as they are.
            if (tableNode.Attributes["columnsStyle"] == null)
                return;

            // The style is expected to hold four entries in the order image;left text;field;right
            // text. Index 2, the field, is always kept.
            string[] columnsStyle = tableNode.Attributes["columnsStyle"].Value.Split(';');
            List<string> newColumnsStyle = new List<string>();

            // For example, "10%;20%;50%;20%" with LeftText set, RightText empty and no image under
            // the parent becomes "20%;50%".
            if(this.AnySiblingContainsImage())
            {
                newColumnsStyle.Add(columnsStyle[0]);
            }

            if(!string.IsNullOrEmpty(this.LeftText))
            {
                newColumnsStyle.Add(columnsStyle[1]);
            }

            newColumnsStyle.Add(columnsStyle[2]);

            if(!string.IsNullOrEmpty(this.RightText))
            {
                newColumnsStyle.Add(columnsStyle[3]);
            }

            tableNode.Attributes["columnsStyle"].Value = string.Join(";", newColumnsStyle.ToArray());
        }

        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            // The template's image control is found by its fixed control name "DescriptiveImage"
            // and renamed further down once it is filled in.
            XmlNode descriptiveImageControlNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"))
            ;

            XmlNode setnNode;

            //remove descriptive image if not assigned, and its cell when no sibling shows one
            if (this.DescriptiveImage == null)
            {
                // With no image assigned and no image control in the template, there is nothing to
                // remove.
                if (descriptiveImageControlNode == null)
                    return;

                setnNode = descriptiveImageControlNode.ParentNode;
                setnNode.RemoveChild(descriptiveImageControlNode);
                // The now empty cell is kept if any child of the parent has an image, matching
                // UpdateColumnsProperty, which keeps column 0 under the same condition.
                if (!this.AnySiblingContainsImage())
                {
                    setnNode.ParentNode.RemoveChild(setnNode);
                }
                return;
            }

            // Once an image is assigned, the template must contain the image control; a missing
            // one is reported as a designer exception.
            if (descriptiveImageControlNode == null)
                throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

            SDLayoutHelper.SetProperty(descriptiveImageControlNode, "image", this.DescriptiveImage);
            SDLayoutHelper.SetProperty(descriptiveImageControlNode, "controlName", this.GetControlNameFromId("DescriptiveImage"));
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            // Copies the settings of an optional ControlInfoNode child into props; without such a
            // child props stays unchanged.
            var cInfoNode = this.GetChildByType<ControlInfoNode>();
            if (cInfoNode != null)
                cInfoNode.SetControlInfoProperties(props);
        }

        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> props = new Dictionary<string, object>();

            // Control info entries go into props before the field's own values are added.
            AddControlInfoToProperties(props);

            // Attribute is dereferenced without a null check, so layout generation expects the
            // required Attribute property to be set.
            SDLayoutHelper.SetProperty(ref props, "attribute", this.Attribute.GetName(this.FormDesignerPart.Model));
            SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
            SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
            // The field is always emitted as read-only.
            SDLayoutHelper.SetProperty(ref props, "readonly", true);
            // The class is written only when one is set or resolved, so a null Class leaves the
            // template's class value as it is.
            if (Class != null)
            {                                                               
                SDLayoutHelper.SetProperty(ref props, "class", this.Class); 
            }

            SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

            // The template marks the field to fill with the placeholder attribute value
            // "&Variable"; that same attribute is then overwritten with the real attribute name
            // from props.
            XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (dataNode == null)
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

            foreach (KeyValuePair<string, object> prop in props)
            {
                SDLayoutHelper.SetProperty(dataNode, prop.Key, prop.Value);
            }

        }

        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode controlLabelTextblockNode =
                tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

            //remove control and its cell
            if (string.IsNullOrEmpty(content))
            {
                // A template without this textblock needs no removal.
                if (controlLabelTextblockNode == null)
                    return;

                XmlNode setnNode = controlLabelTextblockNode.ParentNode;
                setnNode.RemoveChild(controlLabelTextblockNode);
                setnNode.ParentNode.RemoveChild(setnNode);
                return;
            }

            // Non-empty text requires the textblock to exist in the template, otherwise generation
            // fails with a designer exception.
            if (controlLabelTextblockNode == null)
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

            SDLayoutHelper.SetProperty(controlLabelTextblockNode, "caption", content);
            SDLayoutHelper.SetProperty(controlLabelTextblockNode, "controlName", controlName);
        }

        private string GetInviteMessage()
        {
            // In InviteMessage layout the description text becomes the invite message, and
            // GetLabelPosition then returns None so the text is not also shown as a label.
            if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                return this.Description;

            return this.InviteMessage;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            // An empty description always gives no label, whatever the layout.
            if (string.IsNullOrEmpty(this.Description)){
                return LabelPositionEnum.None;
            }

            DescriptionLayoutEnum layoutEnum = this.DescriptionLayout;

            switch (layoutEnum)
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
            }
            // Any DescriptionLayout value not handled above throws, and the message names the
            // value and this node's internal name.
            throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
        }

        private bool AnySiblingContainsImage()
        {
            // Looks at every child of the parent, this node included, that implements
            // IDescriptiveImageNode, and returns true if any of them has an image assigned.
            return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        private Attribute GetAttribute()
        {
            // Returns null when no reference is set or when the reference resolves to something
            // other than an Attribute, so callers only need a null check.
            if (this.Attribute == null)
                return null;

            KBObject att = Attribute.GetKBObject(this.FormDesignerPart.Model);
            if (att is Attribute)
                return (Attribute)att;

            return null;
        }

        public override int GetHelpPageId()
        {
            // Fixed help page id for this node type.
            return 19988;
        }
    }
}
