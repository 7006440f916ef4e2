/*
 * Describes one attribute field of a panel and renders it as layout XML. GetLayout takes the table
 * whose controlName is FieldDefinitionTable from the given layout and works on a deep copy, so the
 * source layout is left untouched. It fills in or removes the left and right text blocks, writes
 * the field's properties onto the placeholder data element, keeps or drops the descriptive image,
 * trims the columnsStyle list to match, and renames the container. Sibling nodes under the same
 * parent affect the result, because an image on any sibling keeps the image column. Default values
 * and property visibility are resolved through GetDefaultValue and IsVisibleProperty, which match
 * on property names.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Reflection;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids passed to GetControlNameFromId in this class ("FieldContainer", "DescriptiveImage",
    /// "LeftText", "RightText") are the names declared here.
    /// </summary>
    [ControlDef("FieldContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.FirstPhase, "FieldContainer_{InternalName}")]
    [ControlDef("DescriptiveImage", ControlType_Enum.Table, ControlVisibilityType_Enum.FirstPhase, "DescriptiveImage_{InternalName}")]
    [ControlDef("Attribute", ControlType_Enum.Table, ControlVisibilityType_Enum.FirstPhase, "Att_{InternalName}")]
    [ControlDef("RightText", ControlType_Enum.Table, ControlVisibilityType_Enum.FirstPhase, "RightText_{InternalName}")]
    [ControlDef("LeftText", ControlType_Enum.Table, ControlVisibilityType_Enum.FirstPhase, "LeftText_{InternalName}")]
    [IconDef("Attribute", "LanviRa.Resources.Icons, Attribute", typeof(Icons))]
    [IconDef("InvisibleAtt", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), ImageProperties = "ElementRelativePosition:Visible:Required", CaptionProperties = "Attribute", InternalNameVisible = true, InternalNameDescription = "Name")]
    public class AttributeNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, INoSkip, IGridAttributeNode, IDescriptiveImageNode
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // value starts as null so every path that returns false leaves the out parameter null.
            value = null;
            if (propertyName == "Class")
            {
                // Only an immediate parent of type AttributesNode supplies the class. The result
                // is true only if that parent has a non-null DefaultAttributeClass.
                if (Parent is AttributesNode)
                {
                    value = ((AttributesNode)Parent).DefaultAttributeClass;
                }
                return value != null;
            }
            if (propertyName == "Description")
            {
                // If the reference does not resolve to an Attribute, control falls through to
                // return false and value stays null.
                Jalnora.Genexus.Common.Objects.Attribute att = GetAttribute();
                if (att != null)
                {
                    value = att.ContextualTitleProperty;
                    return true;
                }
            }
            else if (propertyName == "DescriptionLayout")
            {
                // DescriptionLayout looks up its parent with GetParent<AttributesNode>, while
                // Class above tests Parent directly.
                AttributesNode att = base.GetParent<AttributesNode>();
                if (att != null)
                {
                    value = att.DescriptionsLayout;
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "InviteMessage")
            {
                // With the InviteMessage layout, the Description text is used as the invite
                // message (see GetInviteMessage), so the separate InviteMessage property is
                // hidden.
                return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
            }
            return true;
        }

        public override string ImageName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The icon depends only on the Visible and NoSkip flags. The other two arguments
                // are fixed.
                return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The template table must carry controlName FieldDefinitionTable. Without it no layout
            // can be built and an exception is thrown.
            XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

            if (tableNode == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
            }

            // ImportNode into a new XmlDocument makes a detached deep copy. All later edits touch
            // only the copy, so the same template can be rendered for each field.
            XmlNode tableNodeClone = new XmlDocument().ImportNode(tableNode, true);
            //Side text fields
            UpdateSideTextContent(tableNodeClone, "LeftText", LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(tableNodeClone, "RightText", RightText, GetControlNameFromId("RightText"));

            // The side text blocks are handled before the field data and the image. Each step
            // searches the clone independently by controlName or attribute.
            UpdateFieldContent(tableNodeClone);

            UpdateDescriptiveImage(tableNodeClone);
            UpdateColumnsProperty(tableNodeClone);
            // The container is renamed last, after the inner elements have been found by their
            // template names.
            SDLayoutHelper.SetProperty(tableNodeClone, "controlName", GetControlNameFromId("FieldContainer"));

            return tableNodeClone.OuterXml;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"]!=null)
            {
                // Positions 0 to 3 of the semicolon list are treated as the image, left text,
                // field and right text columns. The field column is always kept.
                string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });
                List<string> columnsStyle = new List<string>();
                
                // The image column is kept if any sibling has an image, matching
                // UpdateDescriptiveImage, which keeps the image's container in that case. Example:
                // "a;b;c;d" with no image anywhere, an empty LeftText and RightText "kg" gives
                // "c;d".
                if (AnySiblingContainsImage())
                {
                    columnsStyle.Add(columns[0]);
                }
                if(!string.IsNullOrEmpty(LeftText))
                {
                    columnsStyle.Add(columns[1]);
                }
                columnsStyle.Add(columns[2]); 
                if (!string.IsNullOrEmpty(RightText))
                {
                    columnsStyle.Add(columns[3]);
                }
                
                tableNode.Attributes["columnsStyle"].Value = string.Join(";",columnsStyle.ToArray());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            // The template image is located by its template controlName "DescriptiveImage" before
            // it is renamed at the end of this method.
            XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
            if (DescriptiveImage== null)
            {  
                if (imageNode != null)
                {
                    // The image element is always removed when this node has no image. Its
                    // container is removed only when no sibling has an image either, so the image
                    // column kept by UpdateColumnsProperty still has a cell.
                    var parent =imageNode.ParentNode;
                    parent.RemoveChild(imageNode);
                    if (!AnySiblingContainsImage())
                    {
                        parent.ParentNode.RemoveChild(parent);
                    }
                }
                return;
            }
            // With an image set, the template must contain the image element, otherwise an
            // exception is thrown.
            if (imageNode == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
            }
            SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
            SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            // Control info is optional. Without a ControlInfoNode child, only the fixed properties
            // below are written.
            ControlInfoNode controlInfo = base.GetChildByType<ControlInfoNode>();
            if (controlInfo != null)
            {
                controlInfo.SetControlInfoProperties(props);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            // Control info entries go into the dictionary first, and the fixed field properties
            // are added after them.
            AddControlInfoToProperties(properties);

            SDLayoutHelper.SetProperty(ref properties, "attribute", this.Attribute.GetName(this.FormDesignerPart.Model));
            SDLayoutHelper.SetProperty(ref properties, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref properties, "labelCaption", Description);
            // The field is always rendered read-only.
            SDLayoutHelper.SetProperty(ref properties, "readonly", true);
            // The class is written only when one is set, so a null Class adds no class property.
            if (this.Class != null)
            {
                SDLayoutHelper.SetProperty(ref properties, "class", (ClassType)this.Class);
            }
            SDLayoutHelper.SetProperty(ref properties, "visible", this.Visible);
            SDLayoutHelper.SetProperty(ref properties, "invisibleMode", this.InvisibleMode);
            // The invite message is either the Description or the InviteMessage property,
            // depending on DescriptionLayout.
            SDLayoutHelper.SetProperty(ref properties, "inviteMessage", this.GetInviteMessage());

            // The placeholder data element is found by the template value "&Variable" of its
            // attribute property. The loop below overwrites that value with the real attribute
            // name, which is why the search runs on a fresh clone each time.
            XmlNode n = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (n == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }

            // Every collected property, including the control info entries, is applied to the
            // single data element.
            foreach (KeyValuePair<string, object> c in properties)
            {
                SDLayoutHelper.SetProperty(n, c.Key, c.Value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode txtNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

            if (string.IsNullOrEmpty(content))
            {
                // If there's no text to add, we remove the text block and its container altogether
                if (txtNode != null)
                {
                    // The container is the text block's parent, and it is detached from its own
                    // parent along with the block.
                    XmlNode n = txtNode.ParentNode;
                    n.RemoveChild(txtNode);
                    n.ParentNode.RemoveChild(n);
                }
            }
            else
            {            
                // A missing text block is tolerated when the text is empty, but not when there is
                // text to show.
                if (txtNode == null)
                {
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
                }

                // Sets the text block caption
                SDLayoutHelper.SetProperty(txtNode, "caption", content);
                
                // Sets the control name
                SDLayoutHelper.SetProperty(txtNode, "controlName", controlName);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetInviteMessage()
        {
            // Example: with layout InviteMessage and Description "Name", the invite message is
            // "Name" and GetLabelPosition returns None, so the text is not shown twice.
            if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
            {
                return Description;
            }
            return InviteMessage;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private LabelPositionEnum GetLabelPosition()
        {
            // An empty or null Description always yields no label, whatever the layout.
            if (!string.IsNullOrEmpty(Description))
            {
                DescriptionLayoutEnum layout = DescriptionLayout;
                switch (layout)
                {
                    case DescriptionLayoutEnum.Top:
                        return LabelPositionEnum.Top;
                    case DescriptionLayoutEnum.Bottom:
                        return LabelPositionEnum.Bottom;
                    case DescriptionLayoutEnum.Left:
                        return LabelPositionEnum.Left;
                    case DescriptionLayoutEnum.Right:
                        return LabelPositionEnum.Right;
                    case DescriptionLayoutEnum.InviteMessage:
                    case DescriptionLayoutEnum.None:
                        return LabelPositionEnum.None;
                    case DescriptionLayoutEnum.PlatformDefault:
                        return LabelPositionEnum.PlatformDefault;
                    // Any layout value not listed above raises an error naming the value and this
                    // node's InternalName.
                    default:
                        throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
                }
            }
            return LabelPositionEnum.None;
        }

        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // When an attribute is referenced, its name in the model is shown as the caption.
                // Otherwise the base caption is used.
                if (Attribute != null)
                {
                    return Attribute.GetName(this.FormDesignerPart.Model);
                }
                return base.InternalCaption;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AnySiblingContainsImage()
        {
            // Parent.Children includes this node itself. Only children implementing
            // IDescriptiveImageNode are checked for a non-null DescriptiveImage.
            return Parent.Children.Where(a => (a is IDescriptiveImageNode)).Any(a => ((IDescriptiveImageNode)a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
        {
            KBObject att = null;
            if (Attribute != null)
            {
                // Null is returned if the reference is unset, does not resolve, or resolves to an
                // object that is not an Attribute.
                att = Attribute.GetKBObject(this.FormDesignerPart.Model);
                if (att!= null && att is Jalnora.Genexus.Common.Objects.Attribute)
                {
                    return (Jalnora.Genexus.Common.Objects.Attribute)att;
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 19988;
        }

        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [NodePropertyDefinition(NotNull = true)]
        public KBObjectReference Attribute
        {
            // Every property is stored in the node's property bag under a key equal to its name.
            // GetDefaultValue and IsVisibleProperty match on those same strings.
            get { return base.GetPropertyValue<KBObjectReference>("Attribute"); }
            set { base.SetPropertyValue("Attribute", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DescriptiveImage 
        {
            // A null value means this field has no descriptive image, which removes the image
            // element in GetLayout.
            get { return base.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
            set { base.SetPropertyValue("DescriptiveImage", value); }
        }

        #region Properties

        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ClassType Class
        {
            // When unset, the default comes from the parent AttributesNode's DefaultAttributeClass
            // via GetDefaultValue.
            get { return base.GetPropertyValue<ClassType>("Class"); }
            set { base.SetPropertyValue("Class", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { base.SetPropertyValue("InvisibleMode", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange:Attribute")]
        public string Description
        {
            // The default is the referenced attribute's ContextualTitleProperty. An empty value
            // suppresses the label in GetLabelPosition.
            get { return base.GetPropertyValue<string>("Description"); }
            set { base.SetPropertyValue("Description", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            // The default comes from the parent AttributesNode's DescriptionsLayout. This value
            // decides the label position, the invite message source, and whether InviteMessage is
            // visible.
            get { return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { base.SetPropertyValue("DescriptionLayout", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool Visible
        {
            // Passed into the layout as "visible", and also used to choose the node icon.
            get { return base.GetPropertyValue<bool>("Visible"); }
            set { base.SetPropertyValue("Visible", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool NoSkip
        {
            // Affects only the node icon in this class.
            get { return base.GetPropertyValue<bool>("NoSkip"); }
            set { base.SetPropertyValue("NoSkip", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        public string InviteMessage
        {
            // Used only when DescriptionLayout is not InviteMessage, which is also the only case
            // in which IsVisibleProperty shows it.
            get { return base.GetPropertyValue<string>("InviteMessage"); }
            set { base.SetPropertyValue("InviteMessage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public string LeftText
        {
            // When empty, the left text block, its container and its column are all dropped from
            // the layout.
            get { return base.GetPropertyValue<string>("LeftText"); }
            set { base.SetPropertyValue("LeftText", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public string RightText
        {
            // When empty, the right text block, its container and its column are all dropped from
            // the layout.
            get { return base.GetPropertyValue<string>("RightText"); }
            set { base.SetPropertyValue("RightText", value); }
        }
        #endregion
    }
}
