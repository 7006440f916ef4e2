/*
 * Models one variable field on a panel designer. It keeps every setting in the base node's
 * property bag, and the property grid asks IsVisibleProperty and GetDefaultValue which settings to
 * show and what to prefill, often by looking at the parent node or the BasedOn reference.
 * GetLayout copies the "FieldDefinitionTable" template out of the layout XML, removes the side
 * text and image cells that are not used, writes the field's settings into the data element, and
 * trims the column styles to match. GetVariables builds the backing variable from the domain or
 * attribute in BasedOn, and InitializeGridVariable produces the assignment that loads it inside a
 * grid.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Linq;

using LanviRa.Resources;

using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The control and variable ids declared here ("FieldContainer", "LeftText", "RightText",
    /// "Variable", "DescriptiveImage") are the ones passed to GetControlNameFromId and
    /// GetVariableNameFromId below. The icons match the Visible and NoSkip combinations chosen by
    /// ImageName.
    /// </summary>
    [NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName"
    , ImageProperties = "NoSkip:Visible:Required")]
    [VariableDef("Variable", VariableVisibilityType_Enum.Generated, "{InternalName}", true)]
    [IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
    [ControlDef("FieldContainer", ControlType_Enum.Generated, ControlVisibilityType_Enum.Generated, "FieldContainer_{InternalName}")]
    [IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
    [ControlDef("RightText", ControlType_Enum.Generated, ControlVisibilityType_Enum.Generated, "RightText_{InternalName}")]
    [ControlDef("Variable", ControlType_Enum.Generated, ControlVisibilityType_Enum.Generated, "Var_{InternalName}")]
    [ControlDef("DescriptiveImage", ControlType_Enum.Generated, ControlVisibilityType_Enum.Generated, "DescriptiveImage_{InternalName}")]
    [ControlDef("LeftText", ControlType_Enum.Generated, ControlVisibilityType_Enum.Generated, "LeftText_{InternalName}")]
    public class VariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode,
        INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, 
        IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
    {
        public override string ImageName
        {
            get
            {
                // Only Visible and NoSkip change the icon. The two false arguments are fixed for
                // this node type.
                return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
            }
        }

        public override string InternalCaption
        {
            get
            {
                // An unnamed node keeps the base caption, so the tree never shows an empty label.
                if (string.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                else
                {
                    return InternalName;
                }
            }
        }

        public override string CandidateInternalName
        {
            get
            {
                // A name is proposed from BasedOn only when none has been stored yet. Both the
                // stored-name case and the non-attribute case fall through to the base
                // implementation.
                if (string.IsNullOrEmpty(_candidateInternalName))
                {
                    if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        // The attribute is loaded from the model by key, so the proposed variable
                        // name equals the attribute's name.
                        return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
                    }
                    else
                    {
                        return base.CandidateInternalName;
                    }
                }
                else
                {
                    return base.CandidateInternalName;
                }
            }
        }

        // Marked NotNull. GetVariables and InitializeGridVariable read BasedOn.BasedOn and ObjKey
        // without a null check.
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get
            {
                return base.GetPropertyValue<BasedOnReference>("BasedOn");
            }
            set
            {
                SetPropertyValue("BasedOn", value);
            }
        }

        // Visibility is recomputed when the parent or BasedOn changes. IsVisibleProperty shows
        // this flag only for attribute-based variables in a grid that has no data provider.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
        public bool LoadFromAttribute
        {
            get
            {
                return base.GetPropertyValue<bool>("LoadFromAttribute");
            }
            set
            {
                SetPropertyValue("LoadFromAttribute", value);
            }
        }

        // Shown only inside a grid with a data provider. InitializeGridVariable reads it for
        // DataProviderGrid.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool LoadFromDataProvider
        {
            get
            {
                return base.GetPropertyValue<bool>("LoadFromDataProvider");
            }
            set
            {
                SetPropertyValue("LoadFromDataProvider", value);
            }
        }

        // The default is recomputed when InternalName, the parent or BasedOn changes, because
        // GetDefaultValue derives it from those.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get
            {
                return base.GetPropertyValue<string>("Description");
            }
            set
            {
                SetPropertyValue("Description", value);
            }
        }

        // Only Image objects can be picked. A non-null value keeps the image cell in GetLayout and
        // keeps the first column in UpdateColumnsProperty for every sibling.
        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
        public KBObjectReference DescriptiveImage
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("DescriptiveImage");
            }
            set
            {
                SetPropertyValue("DescriptiveImage", value);
            }
        }

        // The default comes from an enclosing AttributesNode's DescriptionsLayout. With no such
        // ancestor, no default is supplied.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get
            {
                return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
            }
            set
            {
                SetPropertyValue("DescriptionLayout", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return base.GetPropertyValue<bool>("Visible");
            }
            set
            {
                SetPropertyValue("Visible", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get
            {
                return base.GetPropertyValue<bool>("NoSkip");
            }
            set
            {
                SetPropertyValue("NoSkip", value);
            }
        }

        // Readonly, Enabled and Class take their defaults from the parent, so they are recomputed
        // when the node is added or removed.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Readonly
        {
            get
            {
                return base.GetPropertyValue<bool>("Readonly");
            }
            set
            {
                SetPropertyValue("Readonly", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Enabled
        {
            get
            {
                return base.GetPropertyValue<bool>("Enabled");
            }
            set
            {
                SetPropertyValue("Enabled", value);
            }
        }

        // Hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then uses
        // Description instead of this value.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        public string InviteMessage
        {
            get
            {
                return base.GetPropertyValue<string>("InviteMessage");
            }
            set
            {
                SetPropertyValue("InviteMessage", value);
            }
        }

        // A non-empty LeftText keeps the left textblock and its column. An empty one removes both
        // from the generated layout.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LeftText
        {
            get
            {
                return base.GetPropertyValue<string>("LeftText");
            }
            set
            {
                SetPropertyValue("LeftText", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string RightText
        {
            get
            {
                return base.GetPropertyValue<string>("RightText");
            }
            set
            {
                SetPropertyValue("RightText", value);
            }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ClassType Class
        {
            get
            {
                return base.GetPropertyValue<ClassType>("Class");
            }
            set
            {
                SetPropertyValue("Class", value);
            }
        }

        // Written to the data element's "invisibleMode" property together with Visible.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get
            {
                return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
            }
            set
            {
                SetPropertyValue("InvisibleMode", value);
            }
        }       

        #region public methods required by other designers

        // BasedOn is read from the passed bag, not from this node, so the answer follows values
        // that are still being edited. For example, an attribute-based variable in a grid with a
        // DataProvider hides LoadFromAttribute and shows LoadFromDataProvider. Outside any grid,
        // both are hidden.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "LoadFromAttribute")
            {
                BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
                {
                    BaseGridNode grid = GetParent<BaseGridNode>();
                    if (grid != null)
                    {
                        return grid.DataProvider == null;
                    }
                }
                return false;
            }
            if (propertyName == "LoadFromDataProvider")
            {
                BaseGridNode grid = GetParent<BaseGridNode>();
                if (grid != null)
                {
                    return grid.DataProvider != null;
                }
                return false;
            }
            // InviteMessage is hidden when the description is itself used as the invite message.
            // Every property not named above stays visible.
            if (propertyName == "InviteMessage")
            {
                return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
            }
            return true;
        }

        // Returns true when value holds a default to apply. Returns false, with value set to null,
        // when nothing should be prefilled.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Description":
                    BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");                    

                    // With no BasedOn the default is an empty string, which still counts as a
                    // default.
                    if (basedOn == null)
                    {
                        value = string.Empty;
                    }
                    else if (basedOn.BasedOn == BasedOnType.Attribute)
                    {
                        // The cast assumes an attribute-based reference points to an Attribute.
                        // Its contextual title becomes the label.
                        Attribute attribute = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
                        value = attribute.ContextualTitleProperty;
                    }
                    else if (basedOn.BasedOn == BasedOnType.Domain)
                    {
                        // The internal name is singularized, and then a space is placed between
                        // each lowercase letter and a following uppercase one. For example,
                        // "CustomerName" becomes "Customer Name".
                        value = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")),
                            "([a-z])([A-Z])", "$1 $2");
                    }
                    else
                    {
                        value = null;
                        return false;
                    }
                    
                    break;
                case "Readonly":
                    // Inside an AttributesNode the parent decides. Elsewhere the field defaults to
                    // read-only only when its grandparent is a grid.
                    if (this.Parent is AttributesNode)
                    {
                        value = ((AttributesNode)this.Parent).GetDefaultAttributeReadonlyValue();
                    }
                    else
                    {
                        value = this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
                    }
                    break;
                case "Enabled":
                    if (this.Parent is AttributesNode)
                    {
                        value = ((AttributesNode)this.Parent).GetDefaultAttributeEnabledValue();
                    }
                    else
                    {
                        value = true;
                    }
                    break;
                // Returning value != null means a null class leaves the property without a
                // default, instead of forcing null.
                case "Class":
                    if (this.Parent is AttributesNode)
                    {
                        value = ((AttributesNode)this.Parent).DefaultAttributeClass;
                    }
                    else
                    {
                        value = null;
                    }
                    return value != null;
                case "DescriptionLayout":
                    // Unlike the cases above, this uses GetParent instead of checking the direct
                    // parent's type.
                    AttributesNode attributes = this.GetParent<AttributesNode>();
                    if (attributes != null)
                    {
                        value = attributes.DescriptionsLayout;
                    }
                    else
                    {
                        value = null;
                    }
                    return value != null;
                default:
                    value = null;
                    return false;
            }

            // Reached only by the Description, Readonly and Enabled cases, which break after
            // assigning value.
            return true;
        }

        // Fails with SDPanelDesignerException when the layout has no table named
        // "FieldDefinitionTable", or when a required textblock, image or data element is missing
        // from it. The side texts are handled first, then the data field, then the image, then the
        // column styles, and finally the container name.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "FieldDefinitionTable"));

            if (tableNode == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
            }

            // The deep copy goes into a new XmlDocument, so the edits below never change
            // layoutRoot. Each call starts again from the unmodified template.
            XmlNode tableNodeCopy = new XmlDocument().ImportNode(tableNode, true);

            UpdateSideTextContent(tableNodeCopy, "LeftText", LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(tableNodeCopy, "RightText", RightText, GetControlNameFromId("RightText"));
            UpdateFieldContent(tableNodeCopy);
            UpdateDescriptiveImage(tableNodeCopy);
            UpdateColumnsProperty(tableNodeCopy);

            // Renames the copied table from the template name to this node's "FieldContainer"
            // control name, so each variable's container is named separately.
            SDLayoutHelper.SetProperty(tableNodeCopy, "controlName", GetControlNameFromId("FieldContainer"));

            return tableNodeCopy.OuterXml;
        }

        // Rebuilds columnsStyle from node state, not from the cells still left in the XML. Indexes
        // 0 to 3 are read, so the template value is expected to hold four ';'-separated entries:
        // image, left text, field, right text.
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] == null)
            {
                return;
            }

            string[] columsStyles = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });
            List<string> columnsStylesList = new List<string>();

            // For example, take "a;b;c;d" where no sibling has an image, LeftText is set and
            // RightText is empty. The result is "b;c". The field column "c" is always kept.
            if (AnySiblingContainsImage())
            {
                columnsStylesList.Add(columsStyles[0]);
            }
            if (!String.IsNullOrEmpty(LeftText))
            {
                columnsStylesList.Add(columsStyles[1]);
            }
            columnsStylesList.Add(columsStyles[2]);
            if (!String.IsNullOrEmpty(RightText))
            {
                columnsStylesList.Add(columsStyles[3]);
            }

            string columns = string.Join(";", columnsStylesList.ToArray());
            tableNode.Attributes["columnsStyle"].Value = columns;

        }

        // When an image is set, the template's image element must exist; it gets the image
        // reference and a per-node control name. When no image is set, the element is removed.
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            XmlNode image = tableNode.SelectSingleNode(string.Format(@".//image[@controlName=""{0}""]", "DescriptiveImage"));
            if (DescriptiveImage != null)
            {
                if (image == null)
                {
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
                }                     
                SDLayoutHelper.SetProperty(image, "image", DescriptiveImage);
                SDLayoutHelper.SetProperty(image, "controlName", GetControlNameFromId("DescriptiveImage"));
            }
            else
            {
                if (image != null)
                {
                    XmlNode parentNode = image.ParentNode;
                    parentNode.RemoveChild(image);
                    // The image's container is also dropped, but only when no sibling has an
                    // image. This is the same condition under which UpdateColumnsProperty keeps
                    // the first column.
                    if (!AnySiblingContainsImage())
                    {
                        parentNode.ParentNode.RemoveChild(parentNode);
                    }
                }
            }
        }

        // Parent.Children includes this node. In the removal branch above, this node's own image
        // is null, so only the other siblings can make this true.
        private bool AnySiblingContainsImage()
        {
            return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        // Collects the settings in a dictionary and then writes each one onto the data element
        // whose attribute is "&Variable". If that element is missing, an exception is thrown after
        // the dictionary is built.
        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> props = new Dictionary<string, object>();

            XmlNode dataNode = tableNode.SelectSingleNode(@".//data[@attribute=""&Variable""]");

            // Control-info properties go in first, and the field settings below are set after
            // them.
            AddControlInfoToProperties(props);
            // The "&" prefix forms a variable reference, the same form as the "&Variable"
            // placeholder this replaces.
            SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
            SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
            SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);
            // With no class, nothing is written, and the template's own class attribute, if any,
            // stays.
            if (Class != null)
            {                
                SDLayoutHelper.SetProperty(ref props, "class", Class);
            }
            SDLayoutHelper.SetProperty(ref props, "visible", Visible);
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);            
            SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

            if (dataNode != null)
            {
                foreach (KeyValuePair<string, object> pair in props)
                {
                    SDLayoutHelper.SetProperty(dataNode, pair.Key, pair.Value);
                }
            }
            else
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }
        }

        // Without a ControlInfoNode child, no control-specific properties are added.
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode node = this.GetChildByType<ControlInfoNode>();
            if (node != null)
            {
                node.SetControlInfoProperties(props);
            }
        }

        // Non-empty content requires the named textblock, which gets the caption and a per-node
        // control name.
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode textblock = tableNode.SelectSingleNode(string.Format(@".//textblock[@controlName=""{0}""]", textblockControlName));
            if (!string.IsNullOrEmpty(content))
            {
                if (textblock != null)
                {
                    SDLayoutHelper.SetProperty(textblock, "caption", content);
                    SDLayoutHelper.SetProperty(textblock, "controlName", controlName);
                }
                else
                {
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
                }
            }
            else if (textblock != null)
            {
                // Empty content removes the textblock together with its parent cell, which matches
                // the left or right column that UpdateColumnsProperty drops for empty text.
                XmlNode parentNode = textblock.ParentNode;
                parentNode.RemoveChild(textblock);
                parentNode.ParentNode.RemoveChild(parentNode);
            }
        }

        private string GetInviteMessage()
        {
            // In InviteMessage layout the description moves into the field as its invite text, and
            // GetLabelPosition hides the label.
            if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
            {
                return Description;
            }
            else
            {
                return InviteMessage;
            }
        }

        private LabelPositionEnum GetLabelPosition()
        {
            // Maps each description layout to the matching label position. InviteMessage and None
            // both give no label.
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

                default:
                    {
                        // Any layout not listed fails the whole layout generation, naming the
                        // layout value and this node.
                        throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
                    }
            }
        }

        // An iterator. The variable is built only when the result is enumerated, and exactly one
        // FormVariable with the "Variable" id is yielded.
        public System.Collections.Generic.IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            VariableNode my_node = this;

            Variable variable = new Variable(varPart);
            if (my_node.BasedOn.BasedOn == BasedOnType.Domain)
            {
                // Only Domain takes this branch. Every other BasedOn kind is treated as an
                // attribute, and the "as" casts give null if the loaded object has a different
                // type.
                variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, my_node.BasedOn.ObjKey) as Domain;
            }
            else
            {
                variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, my_node.BasedOn.ObjKey) as Attribute;
            }
            FormVariable new_form_variable = new FormVariable(variable, "Variable");
            yield return new_form_variable;
        }

        // Exposes the node's name through the grid interface without adding a public member.
        string IGridVariableNode.InternalName
        {
            get { return InternalName; }
        }

        // Returns one line of assignment source, or an empty string when nothing applies. For
        // example, if the variable name resolves to "Price", a base-table grid over attribute
        // "ProductPrice" yields "&Price = ProductPrice". A data-provider grid whose item variable
        // is "Item" yields "&Price = &Item.Price".
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder builder = new StringBuilder();            

            switch (GridType)
            {
                case GridType_Enum.BaseTableGrid:
                    // Only attribute-based variables with LoadFromAttribute set are loaded from
                    // the base table. Domain-based ones produce no line.
                    if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                    {
                        KBObjectReference field = new KBObjectReference(BasedOn.ObjKey);
                        builder.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), field.GetName(FormDesignerPart.Model)));
                    }
                    break;

                case GridType_Enum.DataProviderGrid:
                    if (LoadFromDataProvider)
                    {
                        // The {0} placeholder is used twice, so the item member read has the same
                        // name as this variable.
                        builder.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                    }
                    break;

                // Other grid types leave the builder empty.
                default:
                    break;
            }
            return builder.ToString();
        }

        // Returns a fixed help page id, whatever the node's state.
        public override int GetHelpPageId()
        {
            return 19986;
        }
        #endregion

    }
}
