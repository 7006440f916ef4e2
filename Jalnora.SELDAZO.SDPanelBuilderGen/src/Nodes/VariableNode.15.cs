/*
 * Represents one variable field on a panel as a designer node, keeping its settings in the node's
 * property bag. The designer uses it to decide which properties to show and what their defaults
 * are, and it reads the enclosing AttributesNode or grid node for those answers. GetLayout copies
 * the template table whose controlName is FieldDefinitionTable. It then fills in or removes the
 * side texts, the data element and the descriptive image, trims the columns to match, and returns
 * the copy's XML. GetVariables declares one form variable typed from the BasedOn reference, and
 * InitializeGridVariable emits the assignment that loads it in a grid row.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.ComponentModel;
    using Generator = Jalnora.SELDAZO.ObjectDesigner.Generator;
    using ObjectDesigner = Jalnora.SELDAZO.ObjectDesigner;
    using Exceptions = Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using LanviRa.Resources;
    using Artech.Genexus.Common.Parts;
    using System.Text;
    using Artech.Common.Helpers.Language;

    // The ids named in these ControlDef and VariableDef attributes ("FieldContainer", "LeftText",
    // "Variable", "RightText", "DescriptiveImage") are the ones this class passes to
    // GetControlNameFromId and GetVariableNameFromId, so renaming one here means renaming it in
    // those calls too; each name pattern embeds InternalName.
    [ObjectDesigner.Interop.NodeDefinitionAttribute("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons),
    InternalNameVisible = true, InternalNameDescription = "Name",
    CaptionProperties = "InternalName", ImageProperties = "ElementRelativePosition:Visible:Required")]
    [Generator.IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(Icons))]
    [Generator.ControlDef("FieldContainer", Generator.ControlType_Enum.UserControl, Generator.ControlVisibilityType_Enum.Default, "FieldContainer_{InternalName}", false)]
    [Generator.IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Icons))]
    [Generator.IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
    [Generator.VariableDef("Variable", Generator.VariableVisibilityType_Enum.Default, "{InternalName}", true)]
    [Generator.ControlDef("LeftText", Generator.ControlType_Enum.UserControl, Generator.ControlVisibilityType_Enum.Default, "LeftText_{InternalName}", false)]
    [Generator.ControlDef("Variable", Generator.ControlType_Enum.UserControl, Generator.ControlVisibilityType_Enum.Default, "Var_{InternalName}", false)]
    [Generator.ControlDef("RightText", Generator.ControlType_Enum.UserControl, Generator.ControlVisibilityType_Enum.Default, "RightText_{InternalName}", false)]
    [Generator.ControlDef("DescriptiveImage", Generator.ControlType_Enum.UserControl, Generator.ControlVisibilityType_Enum.Default, "DescriptiveImage_{InternalName}", false)]
    public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator
        ,Helpers.INoSkip
        , IGridVariableNode, IDescriptiveImageNode
    {
        #region RegionVariableNodeProp

        // Builds the tree icon from the Visible and NoSkip flags, so the icon changes when either
        // property is toggled.
        public override string ImageName
        {
            get
            {
                return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
            }
        }

        // Shows the base caption until the node has a name, then shows the name itself.
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                return InternalName;
            }
        }

        // When no candidate name has been set and the variable is based on an attribute, the
        // attribute's name is looked up in the model and proposed as the node name.
        public override string CandidateInternalName
        {
            get
            {
                if (string.IsNullOrEmpty(_candidateInternalName)
                    && BasedOn != null
                    && BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey).Name;
                }
                return base.CandidateInternalName;
            }
        }

        #endregion

        #region PropertiesRegion

        // Marked NotNull because GetVariables and InitializeGridVariable read BasedOn.BasedOn and
        // BasedOn.ObjKey without a null check.
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        // Whether this appears in the property grid is decided by IsVisibleProperty: only for
        // attribute-based variables inside a grid that has no data provider.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn"), DefaultValue(true)]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        // Shown by IsVisibleProperty only when the enclosing grid has a data provider;
        // InitializeGridVariable then uses it to emit the load from the provider's item.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }
        // With no explicit value, the default comes from GetDefaultValue and is worked out from
        // BasedOn and InternalName.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        // When set, GetLayout fills the template's DescriptiveImage element; when null, that
        // element is removed and its cell may be dropped.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference DescriptiveImage
        {
            get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
            set { SetPropertyValue("DescriptiveImage", value); }
        }

        // Default taken by GetDefaultValue from the nearest enclosing AttributesNode;
        // GetLabelPosition maps it to the layout's label position.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver(null)]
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

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Readonly
        {
            get { return GetPropertyValue<bool>("Readonly"); }
            set { SetPropertyValue("Readonly", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Enabled
        {
            get { return GetPropertyValue<bool>("Enabled"); }
            set { SetPropertyValue("Enabled", value); }
        }

        // Hidden by IsVisibleProperty when DescriptionLayout is InviteMessage, because in that
        // case GetInviteMessage emits Description instead.
        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(""), BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

        // An empty value removes the left text block and its container from the layout, and drops
        // the matching column.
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
        #endregion

        #region Interfaces methods

        #region INodeIsVisibleProperty

        /// <summary>
        /// INodeIsVisibleProperty members
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Nearest grid ancestor, or null when the variable is not inside a grid; both load
            // flags are hidden outside a grid.
            BaseGridNode parentNode = this.GetParent<BaseGridNode>();

            if (propertyName == "LoadFromAttribute")
            {
                // Read from the property bag rather than this.BasedOn, so the answer follows the
                // value being edited.
                BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");

                if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute || parentNode == null) return false;

                // Inside a grid exactly one of the two load flags is visible: this one when the
                // grid has no data provider, LoadFromDataProvider when it has one.
                return parentNode.DataProvider == null;
            }
            if (propertyName == "LoadFromDataProvider")
            {
                if (parentNode == null) return false;

                return parentNode.DataProvider != null;
            }

            if (propertyName == "InviteMessage")
            {
                // Unlike the load flags, this reads the node's own DescriptionLayout, not the
                // property bag.
                return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
            }

            return true;
        }

        #endregion

        #region INodeGetDefaultValue
        // Returns true when a default is supplied in value and false when the designer should fall
        // back to its own default.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "DescriptionLayout":
                    // Looks for an AttributesNode anywhere above this node; with none, or with a
                    // null layout, no default is reported.
                    AttributesNode attributesNode = GetParent<AttributesNode>();
                    if (attributesNode != null)
                    {
                        value = attributesNode.DescriptionsLayout;
                    }
                    return value != null;
                case "Class":
                    // Unlike DescriptionLayout, Class only inherits from a direct AttributesNode
                    // parent.
                    if (Parent is AttributesNode)
                    {
                        value = (Parent as AttributesNode).DefaultAttributeClass;
                    }
                    return value != null;
                case "Readonly":
                    if (Parent is AttributesNode)
                    {
                        value = (Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
                    }
                    else
                    {
                        // Outside an AttributesNode, the variable defaults to read-only when its
                        // grandparent is a grid and to editable otherwise.
                        value = Parent.Parent is BaseGridNode;
                    }
                    // Readonly and Enabled break to the final return true, so they always report a
                    // default, whatever value was computed.
                    break;
                case "Enabled":
                    if (Parent is AttributesNode)
                    {
                        value = (Parent as AttributesNode).GetDefaultAttributeEnabledValue();
                    }
                    else
                    {
                        value = true;
                    }
                    break;
                case "Description":
                    BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (basedOn != null)
                    {
                        switch (basedOn.BasedOn)
                        {
                            case BasedOnType.Attribute:
                                // The as cast yields null if the key resolves to something other
                                // than an attribute.
                                Genexus.Common.Objects.Attribute fireAttribute = (KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey) as Genexus.Common.Objects.Attribute);
                                value = fireAttribute.ContextualTitleProperty;
                                break;
                            case BasedOnType.VariableSDT:
                                string variableName = properties.GetPropertyValue<string>("InternalName");
                                // Inserts a space at each lower-to-upper case boundary of the
                                // singular form, so a singular of "CustomerName" becomes "Customer
                                // Name".
                                value = System.Text.RegularExpressions.Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(variableName), "([a-z])([A-Z])", "$1 $2");
                                break;
                            default:
                                // Other BasedOn kinds give no default, so the designer keeps its
                                // own.
                                value = null;
                                return false;
                        }
                        return true;
                    }
                    // With no BasedOn at all, the description defaults to an empty string rather
                    // than to no default.
                    value = string.Empty;
                    return true;
                default:
                    return false;
            }

            return true;
        }
        #endregion

        #region ISDLayoutGenerator

        /// <summary>
        /// Generates the Layout of this node.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The template must contain a table whose controlName is FieldDefinitionTable; layouts
            // without it cannot produce this field, so an exception is thrown.
            XmlNode parentNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
            if (parentNode == null) throw new Exceptions.SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

            // ImportNode with deep set to true copies the table into a fresh document. Every later
            // edit and removal then works on the copy and leaves layoutRoot's template intact for
            // the next node.
            XmlNode fieldContainer = new XmlDocument().ImportNode(parentNode, true);

            // The Update calls that follow look up elements by the template's placeholder names,
            // such as controlName "LeftText" or attribute "&Variable", and rename them as they go.
            // Each placeholder is therefore looked up exactly once.
            UpdateSideTextContent(fieldContainer, "LeftText", LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(fieldContainer, "RightText", RightText, GetControlNameFromId("RightText"));
            UpdateFieldContent(fieldContainer);
            UpdateDescriptiveImage(fieldContainer);
            UpdateColumnsProperty(fieldContainer);
            // The copied table is renamed last, so this instance gets its own control name instead
            // of the template's.
            SDLayoutHelper.SetProperty(fieldContainer, "controlName", GetControlNameFromId("FieldContainer"));

            return fieldContainer.OuterXml;
        }

        // The template's columnsStyle is expected to hold four ';'-separated entries in the order
        // image, left text, field, right text. Indexing assumes at least four are present.
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] != null)
            {
                string[] currentColumnsStyle = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });
                List<string> columns = new List<string>();
                // The image column is kept when any child of the same parent has an image, even if
                // this node has none, so fields under that parent share the same columns.
                if (AnySiblingContainsImage())
                {
                    columns.Add(currentColumnsStyle[0]);
                }
                if (string.IsNullOrEmpty(LeftText) == false)
                {
                    columns.Add(currentColumnsStyle[1]);
                }
                // The field column is always kept. For example, "a;b;c;d" with no images, a left
                // text and no right text becomes "b;c".
                columns.Add(currentColumnsStyle[2]);
                if (string.IsNullOrEmpty(RightText) == false)
                {
                    columns.Add(currentColumnsStyle[3]);
                }
                string columnsStyle = String.Join(";", columns.ToArray());

                tableNode.Attributes["columnsStyle"].Value = columnsStyle;
            }
        }

        // The cell removal here agrees with UpdateColumnsProperty, which drops the image column
        // under the same AnySiblingContainsImage condition.
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

            #region Add image
            if (DescriptiveImage != null)
            {
                // An image is configured but the template has no image element to hold it, so the
                // layout cannot be built.
                if (imageNode == null) throw new Exceptions.SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

                SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
                SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
            }
            #endregion

            #region Remove image
            else if (imageNode != null)
            {
                XmlNode cell = imageNode.ParentNode;
                cell.RemoveChild(imageNode);

                // The emptied cell is kept while any sibling has an image, so the image column
                // still has a cell in this row.
                if (AnySiblingContainsImage() == false)
                {
                    cell.ParentNode.RemoveChild(cell);
                }
            }
            #endregion
        }

        private bool AnySiblingContainsImage()
        {
            // Checks every child of this node's parent that implements IDescriptiveImageNode, not
            // only nodes of this class.
            return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> props = null;

            props = new Dictionary<string, object>();

            // Properties from a child ControlInfoNode, when present, are added to the dictionary
            // before the field's own settings.
            AddControlInfoToProperties(props);

            // Points the data element at this node's generated variable, using the "&" prefix that
            // marks a variable reference.
            SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));

            SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
            SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);

            // The class is only written when one is set, so the template's own class stays
            // otherwise.
            if (Class != null) SDLayoutHelper.SetProperty(ref props, "class", Class);

            SDLayoutHelper.SetProperty(ref props, "visible", Visible);
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
            SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

            // The data element is found by its template placeholder "&Variable". This works
            // because the collected properties, including the new attribute value, are applied
            // only after the lookup.
            XmlNode attributeNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (attributeNode == null) throw new Exceptions.SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

            foreach (KeyValuePair<string, object> item in props)
            {
                SDLayoutHelper.SetProperty(attributeNode, item.Key, item.Value);
            }
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode nodeControlInfo = this.GetChildByType<ControlInfoNode>();
            if (nodeControlInfo != null)
            {
                nodeControlInfo.SetControlInfoProperties(props);
            }
        }

        // A non-empty text fills and renames the block. An empty text removes the block and its
        // container, matching the column that UpdateColumnsProperty drops.
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode textBlock = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

            if (string.IsNullOrEmpty(content) == false)
            {
                // Text was given but the template has no matching textblock to hold it.
                if (textBlock == null) throw new Exceptions.SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

                SDLayoutHelper.SetProperty(textBlock, "caption", content);
                SDLayoutHelper.SetProperty(textBlock, "controlName", controlName);
            }
            else if (textBlock != null)
            {
                XmlNode textBlockContainer = textBlock.ParentNode;
                textBlockContainer.RemoveChild(textBlock);
                // Removes the container as well as the block, so an empty side text leaves no
                // empty cell behind.
                textBlockContainer.ParentNode.RemoveChild(textBlockContainer);
            }
        }

        // In InviteMessage layout the description is shown as the invite message; otherwise the
        // separate InviteMessage property is used.
        private string GetInviteMessage()
        {
            if (DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
                return InviteMessage;

            return Description;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            switch (DescriptionLayout)
            {
                // InviteMessage maps to no label because the description is already shown inside
                // the field by GetInviteMessage.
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
                    // Any layout value not listed above stops generation with an error naming the
                    // value and the node.
                    throw new Exceptions.SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
            }
        }
        #endregion

        #region IVariablesGenerator

        /// <summary>
        /// IVariablesGenerator members.
        /// Variables in the object are declared here.
        /// </summary>
        public IEnumerable<Generator.FormVariable> GetVariables(VariablesPart varPart)
        {
            // Yields exactly one variable; as an iterator, this body runs only when the result is
            // enumerated.
            Genexus.Common.Variable var = new Genexus.Common.Variable(varPart);
            var _Description = "Variable";

            // Only VariableSDT is typed by a domain; every other BasedOn kind is treated as an
            // attribute. An as cast gives null when the object has a different type.
            if (BasedOn.BasedOn == BasedOnType.VariableSDT)
            {
                var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Domain;
            }
            else
            {
                var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
            }

            yield return new Generator.FormVariable(var, _Description);
        }

        #endregion
        #endregion

        #region Grid Variable Methods Region
        
        // Returns source lines that load the variable for one grid row, or an empty string when
        // nothing needs to be assigned.
        public string InitializeGridVariable(GridType_Enum GridType,BaseGridNode baseGridNode)
        {
            StringBuilder sb = new StringBuilder();

            // default(GridType_Enum) is the enum's zero value. For that grid type with an
            // attribute basis the method returns here, even when LoadFromAttribute is false and
            // nothing was written.
            if (GridType == default(GridType_Enum) && BasedOn.BasedOn == BasedOnType.Attribute)
            {
                if (LoadFromAttribute)
                {
                    KBObjectReference attribute = new KBObjectReference(BasedOn.ObjKey);

                    // Emits an assignment from the attribute, such as "&Price = Price" for a
                    // variable and attribute both named Price.
                    sb.AppendLine(string.Format("&{0} = {1}",
                                                GetVariableNameFromId("Variable"),
                                                attribute.GetName(this.FormDesignerPart.Model)));
                }
                return sb.ToString();
            }

            if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (LoadFromDataProvider)
                {
                    // {0} is used twice, so the item member has the variable's name; a variable
                    // Price and item variable Item give "&Price = &Item.Price".
                    sb.AppendLine(string.Format("&{0} = &{1}.{0}",
                                                GetVariableNameFromId("Variable"),
                                                baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
            }
            // Any other combination of grid type and basis produces no code.
            return sb.ToString();
        }
        #endregion

        #region IHelpSupport implementation
        public override int GetHelpPageId()
        {
            return 19986;
        }
        #endregion

        // Exposes the node's InternalName through IGridVariableNode for code that only holds the
        // interface.
        string IGridVariableNode.InternalName
        {
            get
            {
                return this.InternalName;
            }
        }
    }
}
