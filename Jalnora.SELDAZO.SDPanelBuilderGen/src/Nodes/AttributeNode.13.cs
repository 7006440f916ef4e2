/*
 * Models one attribute field on a panel designer and renders it into panel layout XML. Its
 * properties are read from and written to a property bag through GetPropertyValue and
 * SetPropertyValue. Defaults for Class, DescriptionLayout and Description come from
 * GetDefaultValue, drawing on the parent AttributesNode and on the referenced attribute object.
 * GetLayout copies the "FieldDefinitionTable" template table and fills in the side texts, the data
 * element and the descriptive image. It then trims the column styles to the cells that remain and
 * returns the table as an XML string.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using System.Collections.Generic;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Linq;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids "FieldContainer", "LeftText", "RightText" and "DescriptiveImage" here are the
    /// strings GetLayout and its helpers pass to GetControlNameFromId when naming the generated
    /// controls.
    /// </summary>
    [ControlDef("FieldContainer", ControlType_Enum.Panel, ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}")]
    [ControlDef("Attribute", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Always, "Att_{InternalName}")]
    [ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.Always, "LeftText_{InternalName}")]
    [ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.Always, "RightText_{InternalName}")]
    [ControlDef("DescriptiveImage", ControlType_Enum.Image, ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}")]
    [NodeDefinition("Attribute", false, typeof(LanviRa.Resources.Icons), "Attribute", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition:Visible:Required")]
    [IconDef("Attribute", typeof(LanviRa.Resources.Icons), "Attribute")]
    [IconDef("InvisibleAtt", typeof(LanviRa.Resources.Icons), "InvisibleAtt")]
    [IconDef("NoSkipAttribute", typeof(LanviRa.Resources.Icons), "NoSkipAtt")]
    public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, INoSkip, ISDLayoutGenerator, IGridAttributeNode, IDescriptiveImageNode
    {
        public override string ImageName
        {
            // The icon depends only on the Visible and NoSkip flags; the other two arguments are
            // fixed.
            get { return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false); }
        }

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption until an attribute is referenced, so a node
                // without a reference still shows a caption.
                if (Attribute == null)
                {
                    return base.InternalCaption;
                }

                return Attribute.GetName(FormDesignerPart.Model);
            }
        }

        /// <summary>
        /// The reference is required (NotNull, AllowNone = false), and UpdateFieldContent relies on
        /// this by calling Attribute.GetName without a null check.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("Attribute");
            }
            set
            {
                this.SetPropertyValue("Attribute", value);
            }
        }

        /// <summary>
        /// When no value is set, the "Description" branch of GetDefaultValue supplies the
        /// referenced attribute's ContextualTitleProperty.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
        [NodePropertyDefinition]
        public string Description
        {
            get
            {
                return GetPropertyValue<string>("Description");
            }
            set
            {
                this.SetPropertyValue("Description", value);
            }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DescriptiveImage
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("DescriptiveImage");
            }
            set
            {
                this.SetPropertyValue("DescriptiveImage", value);
            }
        }

        /// <summary>
        /// When no value is set, the "DescriptionLayout" branch of GetDefaultValue supplies the
        /// DescriptionsLayout of the AttributesNode returned by GetParent.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver(null)]
        [NodePropertyDefinition]
        [Category("Form")]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get
            {
                return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
            }
            set
            {
                this.SetPropertyValue("DescriptionLayout", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Visible
        {
            get
            {
                return GetPropertyValue<bool>("Visible");
            }
            set
            {
                this.SetPropertyValue("Visible", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Form")]
        public bool NoSkip
        {
            get
            {
                return GetPropertyValue<bool>("NoSkip");
            }
            set
            {
                this.SetPropertyValue("NoSkip", value);
            }
        }
        
        /// <summary>
        /// IsVisibleProperty hides this property when DescriptionLayout is InviteMessage, because
        /// GetInviteMessage then uses Description instead.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        [Category("Form")]
        public string InviteMessage
        {
            get
            {
                return GetPropertyValue<string>("InviteMessage");
            }
            set
            {
                this.SetPropertyValue("InviteMessage", value);
            }
        }
        
        /// <summary>
        /// A non-empty value keeps the left textblock and its column in the layout; an empty value
        /// removes both.
        /// </summary>
        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LeftText
        {
            get
            {
                return GetPropertyValue<string>("LeftText");
            }
            set
            {
                this.SetPropertyValue("LeftText", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public string RightText
        {
            get
            {
                return GetPropertyValue<string>("RightText");
            }
            set
            {
                this.SetPropertyValue("RightText", value);
            }
        }

        /// <summary>
        /// When no value is set, the default is the DefaultAttributeClass of the direct parent, but
        /// only if that parent is an AttributesNode.
        /// </summary>
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        public ClassType Class
        {
            get
            {
                return GetPropertyValue<ClassType>("Class");
            }
            set
            {
                this.SetPropertyValue("Class", value);
            }
        }

        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get
            {
                return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
            }
            set
            {
                this.SetPropertyValue("InvisibleMode", value);
            }
        }

        /// <summary>
        /// Returns true only when a default was found, and value is then that default. Any other
        /// property name yields false with a null value, so the caller keeps its own default. Class
        /// looks only at the direct Parent, while DescriptionLayout goes through
        /// GetParent&lt;AttributesNode&gt;().
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Class")
            {
                value = null;
                if (this.Parent is AttributesNode)
                {
                    value = ((AttributesNode)this.Parent).DefaultAttributeClass;
                }

                // Yields false both when the parent is not an AttributesNode and when its
                // DefaultAttributeClass is null.
                return value != null;
            }

            if (propertyName == "DescriptionLayout")
            {
                value = null;
                var attributesNode = GetParent<AttributesNode>();
                if (attributesNode != null)
                {
                    value = attributesNode.DescriptionsLayout;
                }

                return value != null;
            }

            if (propertyName == "Description")
            {
                // GetAttribute returns null when no reference is set or the object is not an
                // Attribute, and in both cases no description default is given.
                Attribute att = GetAttribute();

                if (att != null)
                {
                    value = att.ContextualTitleProperty;
                    return true;
                }

                value = null;
                return false;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Only InviteMessage has a condition; every other property is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "InviteMessage")
            {
                return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
            }

            return true;
        }

        /// <summary>
        /// The template must contain a table whose controlName is "FieldDefinitionTable", or an
        /// SDPanelDesignerException is raised. ImportNode deep-copies that table into a new
        /// document, so the edits below never touch layoutRoot and each call starts from a fresh
        /// copy.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            var template = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

            if (template == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
            }

            var controlDefinitionNode = new XmlDocument().ImportNode(template, true);

            // Side texts and the image are handled before UpdateColumnsProperty, but the column
            // trimming tests the same LeftText, RightText and sibling-image conditions. The
            // remaining cells and the column styles therefore stay in step.
            UpdateSideTextContent(controlDefinitionNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));

            UpdateSideTextContent(controlDefinitionNode, "RightText", RightText, GetControlNameFromId("RightText"));

            UpdateFieldContent(controlDefinitionNode);

            UpdateDescriptiveImage(controlDefinitionNode);

            // Example: columnsStyle "a;b;c;d" with no sibling image, LeftText "Name:" and an empty
            // RightText becomes "b;c".
            UpdateColumnsProperty(controlDefinitionNode);

            controlDefinitionNode.SetProperty("controlName", GetControlNameFromId("FieldContainer"));

            return controlDefinitionNode.OuterXml;
        }

        /// <summary>
        /// Expects columnsStyle to hold at least four ';'-separated entries, in the order image,
        /// left text, field, right text. The field entry at index 2 is always kept. The image entry
        /// is kept whenever any sibling has an image, which matches UpdateDescriptiveImage leaving
        /// the image cell in place in that case. Without a columnsStyle attribute nothing changes.
        /// </summary>
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] != null)
            {
                var columnsArray = tableNode.Attributes["columnsStyle"].Value.Split(';');

                var columns = new List<string>();

                if (AnySiblingContainsImage())
                {
                    columns.Add(columnsArray[0]);
                }
                
                if (!string.IsNullOrEmpty(LeftText))
                {
                    columns.Add(columnsArray[1]);
                }

                columns.Add(columnsArray[2]);

                if (!string.IsNullOrEmpty(RightText))
                {
                    columns.Add(columnsArray[3]);
                }

                tableNode.Attributes["columnsStyle"].Value = string.Join(";", columns.ToArray());        
            }
        }

        /// <summary>
        /// With a DescriptiveImage set, the template must contain an image whose controlName is
        /// "DescriptiveImage"; it receives the image reference and its generated control name.
        /// </summary>
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            var imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

            if (DescriptiveImage != null)
            {
                if (imageNode == null)
                {
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
                }

                imageNode.SetProperty("image", DescriptiveImage);
                imageNode.SetProperty("controlName", GetControlNameFromId("DescriptiveImage"));
            }
            else
            {
                if (imageNode != null)
                {
                    // The image element is always removed. Its parent cell is also removed only
                    // when no sibling has an image, so the image column stays aligned with
                    // siblings that do show one.
                    var parentNode = imageNode.ParentNode;
                    parentNode.RemoveChild(imageNode);

                    if (!AnySiblingContainsImage())
                    {
                        parentNode.ParentNode.RemoveChild(parentNode);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the ControlInfoNode child's properties, if that child exists, before
        /// UpdateFieldContent adds its own fixed ones.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            var controlInfoNode = GetChildByType<ControlInfoNode>();

            if (controlInfoNode != null)
            {
                controlInfoNode.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// Collects every data property in a dictionary first, then writes them in one pass onto
        /// the template's data element that is bound to "&amp;Variable". The "attribute" entry
        /// rebinds that element to the referenced attribute's name. "readonly" is always true, and
        /// "class" is written only when Class is non-null.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> props;

            props = new Dictionary<string, object>();

            AddControlInfoToProperties(props);

            SDLayoutHelper.SetProperty(ref props, "attribute", Attribute.GetName(FormDesignerPart.Model));
            SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);

            SDLayoutHelper.SetProperty(ref props, "readonly", true);

            if (Class != null)
            {
                SDLayoutHelper.SetProperty(ref props, "class", Class);
            }

            SDLayoutHelper.SetProperty(ref props, "visible", Visible);
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

            // A template without a data element bound to "&Variable" cannot be rendered, so an
            // SDPanelDesignerException is raised.
            var dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

            if (dataNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }

            foreach (KeyValuePair<string, object> kvp in props)
            {
                dataNode.SetProperty(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// With content, the textblock named textblockControlName must exist and receives the
        /// caption and its generated control name. Without content, the textblock and its parent
        /// element are both removed unconditionally, which differs from the image case that checks
        /// siblings first.
        /// </summary>
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            var textblockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

            if (!string.IsNullOrEmpty(content))
            {
                if (textblockNode == null)
                {
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
                }
                textblockNode.SetProperty("caption", content);
                textblockNode.SetProperty("controlName", controlName);
            }
            else
            {
                if (textblockNode != null)
                {
                    var parentNode = textblockNode.ParentNode;
                    parentNode.RemoveChild(textblockNode);
                    parentNode.ParentNode.RemoveChild(parentNode);
                }
            }
        }
        /// <summary>
        /// Example: with DescriptionLayout InviteMessage and Description "Customer name", the
        /// invite message is "Customer name", and GetLabelPosition returns None so the text is not
        /// also shown as a label.
        /// </summary>
        private string GetInviteMessage()
        {
            if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
            {
                return Description;
            }

            return InviteMessage;
        }
        
        /// <summary>
        /// An empty or null Description always gives None, whatever the layout. Otherwise each
        /// layout maps to the label position of the same name, and InviteMessage and None both map
        /// to None.
        /// </summary>
        private LabelPositionEnum GetLabelPosition()
        {
            if (string.IsNullOrEmpty(Description))
            {
                return LabelPositionEnum.None;
            }

            var descriptionLayout = DescriptionLayout;

            switch (descriptionLayout)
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
            }

            // Reached only for a DescriptionLayout value outside the cases above; the message
            // names that value and this node's InternalName.
            throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
        }

        /// <summary>
        /// Parent.Children includes this node, so the result is also true when this node itself has
        /// a DescriptiveImage. Children that do not implement IDescriptiveImageNode are ignored.
        /// </summary>
        private bool AnySiblingContainsImage()
        {
            return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => ((IDescriptiveImageNode)a).DescriptiveImage != null);
        }

        /// <summary>
        /// Resolves the reference against the designer model. It returns null when no reference is
        /// set or the resolved object is not an Attribute.
        /// </summary>
        private Attribute GetAttribute()
        {
            KBObject attribute;

            if (Attribute != null)
            {
                attribute = Attribute.GetKBObject(FormDesignerPart.Model);
            }
            else return null;

            if (attribute is Attribute)
            {
                return (Attribute)attribute;
            }

            return null;
        }

        /// <summary>
        /// Fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19988;
        }
    }
}
