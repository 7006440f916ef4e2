/*
 * Represents one attribute field in a panel design and turns its settings into a layout XML
 * fragment. Each property is read and written through the node's property bag, and the parent
 * AttributesNode supplies the defaults for Class and DescriptionLayout. GetLayout deep-copies the
 * template table whose controlName is FieldDefinitionTable and then fills it in a fixed order: it
 * keeps or removes the left and right text blocks, writes the field settings onto the &Variable
 * data element, keeps or removes the descriptive image, trims columnsStyle to the columns kept,
 * and finally renames the container. The image column is kept whenever any sibling node has a
 * descriptive image, not only when this node has one.
 */
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [
        NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition:Visible:Required"),
        IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons)),
        IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons)),
        IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons)),
        ControlDef("FieldContainer", ControlType_Enum.JSonType, ControlVisibilityType_Enum.NoControl, "FieldContainer_{InternalName}"),
        ControlDef("RightText", ControlType_Enum.JSonType, ControlVisibilityType_Enum.NoControl, "RightText_{InternalName}"),
        ControlDef("Attribute", ControlType_Enum.JSonType, ControlVisibilityType_Enum.NoControl, "Att_{InternalName}"),
        ControlDef("DescriptiveImage", ControlType_Enum.JSonType, ControlVisibilityType_Enum.NoControl, "DescriptiveImage_{InternalName}"),
        ControlDef("LeftText", ControlType_Enum.JSonType, ControlVisibilityType_Enum.NoControl, "LeftText_{InternalName}"),
    ]
    public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
    {
        /// <summary>
        /// The icon depends only on the Visible and NoSkip flags, because the other two arguments
        /// are fixed.
        /// </summary>
        public override string ImageName { get { return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false); } }

        public override string InternalCaption
        {
            get
            {
                // Uses the base caption until an attribute reference is set. After that, the
                // caption follows the attribute's name in the model.
                if (Attribute == null)
                    return base.InternalCaption;
                else
                    return Attribute.GetName(FormDesignerPart.Model);
            }
        }

        [NodePropertyDefinition(NotNull = true),
        KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// The default comes from GetDefaultValue, which uses the referenced attribute's
        /// ContextualTitleProperty.
        /// </summary>
        [NodePropertyDefinition,
        BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        [NodePropertyDefinition,
        KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DescriptiveImage
        {
            get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
            set { SetPropertyValue("DescriptiveImage", value); }
        }

        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { SetPropertyValue("DescriptionLayout", value); }
        }

        [NodePropertyDefinition, Category("Form"), DefaultValue(true)]
        public bool Visible
        {
            get { return GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value); }
        }

        [NodePropertyDefinition, Category("Form"), DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// IsVisibleProperty hides this property while DescriptionLayout is InviteMessage, because
        /// GetInviteMessage then uses Description instead.
        /// </summary>
        [NodePropertyDefinition, Category("Form"), DefaultValue(""), BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LeftText
        {
            get { return GetPropertyValue<string>("LeftText"); }
            set { SetPropertyValue("LeftText", value); }
        }

        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string RightText
        {
            get { return GetPropertyValue<string>("RightText"); }
            set { SetPropertyValue("RightText", value); }
        }

        [NodePropertyDefinition, Category("Appearance"), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition, Category("Appearance"), DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        /// <summary>
        /// Returns true only when it produced a default for the named property. Names it does not
        /// handle yield null and false. Class reads the direct Parent cast to AttributesNode, while
        /// DescriptionLayout looks the node up through GetParent.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Class")
            {
                value = null;
                AttributesNode a = Parent as AttributesNode;
                if (a != null)
                    value = a.DefaultAttributeClass;
                return value != null;
            }
            if (propertyName == "Description")
            {
                Attribute a = GetAttribute();
                if (a != null)
                {
                    // Returns true even when ContextualTitleProperty is itself null, as long as
                    // the attribute resolved.
                    value = a.ContextualTitleProperty;
                    return true;
                }
                value = null;
                return false;
            }
            if (propertyName == "DescriptionLayout")
            {
                AttributesNode a = GetParent<AttributesNode>();
                if (a == null)
                    value = null;
                else
                    value = a.DescriptionsLayout;
                return value != null;
            }
            value = null;
            return false;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only InviteMessage can be hidden. For example, with DescriptionLayout Left or Top
            // every property stays visible.
            return propertyName != "InviteMessage" || DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The template must contain a table named FieldDefinitionTable; otherwise layout
            // generation stops with an exception.
            XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
            if (tableNode == null)
                throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
            // ImportNode makes a deep copy owned by a new document, so the removals below never
            // change layoutRoot itself.
            XmlNode newNode = new XmlDocument().ImportNode(tableNode, true);
            // Each side text is either filled and renamed or removed along with its containing
            // element. UpdateColumnsProperty later checks the same LeftText and RightText values,
            // so the cells and the column widths stay consistent.
            UpdateSideTextContent(newNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(newNode, "RightText", RightText, GetControlNameFromId("RightText"));
            UpdateFieldContent(newNode);
            UpdateDescriptiveImage(newNode);
            UpdateColumnsProperty(newNode);
            // Runs last, so the FieldContainer name is set on the copied table root after all
            // inner changes.
            SDLayoutHelper.SetProperty(newNode, "controlName", GetControlNameFromId("FieldContainer"));
            return newNode.OuterXml;
        }

        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            // Templates without columnsStyle keep their table exactly as built.
            if (tableNode.Attributes["columnsStyle"] == null)
                return;

            // Reads the widths by position in the order image, left text, field, right text, so
            // the template needs at least four entries. Example: "10%;20%;50%;20%" with no sibling
            // image, LeftText "Name" and an empty RightText becomes "20%;50%".
            string[] columnWidths = (tableNode.Attributes["columnsStyle"].Value).Split(new char[] { ';' });
            var columsPropertyArray = new List<string>();
            // Uses the same sibling test as UpdateDescriptiveImage, which keeps the image cell
            // under that same condition.
            if (AnySiblingContainsImage())
                columsPropertyArray.Add(columnWidths[0]);

            if (!string.IsNullOrEmpty(LeftText))
                columsPropertyArray.Add(columnWidths[1]);

            // The field column is always kept.
            columsPropertyArray.Add(columnWidths[2]);

            if (!string.IsNullOrEmpty(RightText))
                columsPropertyArray.Add(columnWidths[3]);

            string columnsPropertyValue = string.Join(";", columsPropertyArray.ToArray());
            tableNode.Attributes["columnsStyle"].Value = columnsPropertyValue;
        }

        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            // Looks up the image by the template name DescriptiveImage, before it is renamed.
            XmlNode node = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
            if (DescriptiveImage != null)
            {
                // If an image is set but the template has no DescriptiveImage element, generation
                // fails instead of dropping the image silently.
                if (node == null)
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
                SDLayoutHelper.SetProperty(node, "image", DescriptiveImage);
                SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("DescriptiveImage"));
                return;
            }
            if (node != null)
            {
                // Removes the image element. Its enclosing element is also removed unless some
                // sibling has an image, which matches whether UpdateColumnsProperty keeps the
                // first width.
                XmlNode parentNode = node.ParentNode;
                parentNode.RemoveChild(node);
                if (!AnySiblingContainsImage())
                    parentNode.ParentNode.RemoveChild(parentNode);
                return;
            }
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            // Settings from a ControlInfoNode child are added first, before the node's own values
            // below.
            ControlInfoNode ciNode = GetChildByType<ControlInfoNode>();
            if (ciNode != null)
            {
                ciNode.SetControlInfoProperties(props);
            }
        }

        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            AddControlInfoToProperties(properties);
            // Depends on Attribute being set, which its NotNull property definition requires.
            SDLayoutHelper.SetProperty(ref properties, "attribute", Attribute.GetName(FormDesignerPart.Model));
            SDLayoutHelper.SetProperty(ref properties, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref properties, "labelCaption", Description);
            // The field is always written as read-only.
            SDLayoutHelper.SetProperty(ref properties, "readonly", true);
            // Class is written only when one is set or resolved from the parent.
            if (Class != null)
                SDLayoutHelper.SetProperty(ref properties, "class", Class);
            SDLayoutHelper.SetProperty(ref properties, "visible", Visible);
            SDLayoutHelper.SetProperty(ref properties, "invisibleMode", InvisibleMode);
            SDLayoutHelper.SetProperty(ref properties, "inviteMessage", GetInviteMessage());

            // The &Variable data element is a placeholder. Every collected setting is written onto
            // it, including the attribute name that replaces its placeholder value.
            XmlNode variableNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (variableNode == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);

            foreach (var item in properties)
            {
                SDLayoutHelper.SetProperty(variableNode, item.Key, item.Value);
            }
        }

        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode node = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
            // Empty text removes both the textblock and its parent element, leaving no empty cell
            // behind.
            if (string.IsNullOrEmpty(content))
            {
                if (node != null)
                {
                    XmlNode textblockParent = node.ParentNode;
                    textblockParent.RemoveChild(node);
                    textblockParent.ParentNode.RemoveChild(textblockParent);
                }
                return;
            }
            if (node != null)
            {
                SDLayoutHelper.SetProperty(node, "caption", content);
                SDLayoutHelper.SetProperty(node, "controlName", controlName);
            }
            else
            {
                // Non-empty text with no matching textblock in the template is an error.
                throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));
            }
        }

        private string GetInviteMessage()
        {
            // Example: with DescriptionLayout InviteMessage and Description "Customer name", the
            // invite message is "Customer name" and GetLabelPosition returns None.
            return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            // With no description there is no label to place, whatever DescriptionLayout says.
            if (string.IsNullOrEmpty(Description))
                return LabelPositionEnum.None;

            switch (DescriptionLayout)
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
            }
            // Any DescriptionLayout value not listed above ends here, and the message names both
            // the layout and this node.
            throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
        }

        private bool AnySiblingContainsImage()
        {
            // Checks every child of Parent that implements IDescriptiveImageNode and returns true
            // when at least one has an image set.
            var nodes = Parent.Children;
            return nodes.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }


        private Attribute GetAttribute()
        {
            // Returns null both when the reference is unset and when it resolves to an object that
            // is not an Attribute.
            if (Attribute == null)
                return null;

            KBObject obj = Attribute.GetKBObject(FormDesignerPart.Model);
            if (obj is Attribute)
                return (Attribute)obj;

            return null;
        }

        public override int GetHelpPageId()
        {
            return 19988;
        }
    }
}
