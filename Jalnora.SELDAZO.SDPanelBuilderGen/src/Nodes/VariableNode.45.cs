/*
 * Represents one variable field of a panel designer: its settings live in a property bag that the
 * accessors read and write through GetPropertyValue and SetPropertyValue, and IsVisibleProperty
 * and GetDefaultValue answer the designer's questions about which settings to show and what their
 * defaults are, mostly by looking at the parent AttributesNode or enclosing BaseGridNode.
 * GetLayout takes the "FieldDefinitionTable" template from the layout XML, works on a copy, fills
 * in the side texts, the data element and the image, and deletes the cells that stay empty.
 * GetVariables declares the backing variable from the domain or attribute in BasedOn.
 * InitializeGridVariable emits the assignment text that loads that variable inside a grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Language;
using System.Text.RegularExpressions;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here ("LeftText", "RightText", "Variable", "DescriptiveImage",
    /// "FieldContainer") are the same strings this class passes to GetControlNameFromId and
    /// GetVariableNameFromId, and each name pattern embeds {InternalName}.
    /// </summary>
    [ControlDef("RightText", default(ControlType_Enum), ControlVisibilityType_Enum.ReadOnly, "RightText_{InternalName}", false)]
    [ControlDef("LeftText", default(ControlType_Enum), ControlVisibilityType_Enum.ReadOnly, "LeftText_{InternalName}", false)]
    [VariableDef("Variable", VariableVisibilityType_Enum.ReadOnly, "{InternalName}", true)]
    [ControlDef("Variable", default(ControlType_Enum), ControlVisibilityType_Enum.ReadOnly, "Var_{InternalName}", false)]
    [ControlDef("DescriptiveImage", default(ControlType_Enum), ControlVisibilityType_Enum.ReadOnly, "DescriptiveImage_{InternalName}", false)]
    [IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
    [IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]

    [NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
         InternalNameVisible = true,
         InternalNameDescription = "Name",
         CaptionProperties = "InternalName",
         ImageProperties = "NoSkip:Visible:Required")]
    [ControlDef("FieldContainer", default(ControlType_Enum), ControlVisibilityType_Enum.ReadOnly, "FieldContainer_{InternalName}", false)]
    public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
    {
        // The icon depends only on the Visible and NoSkip flags, which matches ImageProperties
        // "NoSkip:Visible:Required" in the node definition; the other two flags are passed as
        // false.
        public override string ImageName
        {
            get
            {
                return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
            }
        }

        public override string InternalCaption
        {
            get
            {
                // An unnamed node falls back to the base caption, so the tree never shows an empty
                // label.
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        public override string CandidateInternalName
        {
            get
            {
                // An explicitly set candidate name takes priority over everything else.
                if (!string.IsNullOrEmpty(_candidateInternalName))
                    return base.CandidateInternalName;

                // Only attribute-based nodes take their candidate name from the knowledge base;
                // domain-based and unset nodes keep the base behaviour.
                if (BasedOn == null || BasedOn.BasedOn != BasedOnType.Attribute)
                    return base.CandidateInternalName;

                // The attribute's own name becomes the proposed name, so a node based on attribute
                // CustomerName is proposed as CustomerName.
                return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
            }
        }

        #region Properties

        /// <summary>
        /// Domain or attribute
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            // GetVariables and InitializeGridVariable read BasedOn.BasedOn and BasedOn.ObjKey
            // directly, so they depend on this value having been set.
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// Load fields from value of the designated attributes
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
        public bool LoadFromAttribute
        {
            // Read by InitializeGridVariable for the default grid type; IsVisibleProperty shows it
            // only for attribute-based variables in a grid without a data provider.
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        /// <summary>
        /// Load fields from the data provider's SDT 
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool LoadFromDataProvider
        {
            // Read by InitializeGridVariable for DataProviderGrid; IsVisibleProperty shows it only
            // inside a grid that has a DataProvider.
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }

        // The resolver names InternalName and BasedOn, which are exactly the inputs
        // GetDefaultValue reads to compute this default.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
        public KBObjectReference DescriptiveImage
        {
            // When this is null, GetLayout deletes the image control from the template, and
            // deletes its cell as well unless a sibling still shows an image.
            get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
            set { SetPropertyValue("DescriptiveImage", value); }
        }

        [BaseDesignerNodeDefaultValueResolver(null)]
        [Category("Form")]
        [NodePropertyDefinition]
        public DescriptionLayoutEnum DescriptionLayout
        {
            // The default is taken from the nearest AttributesNode; the InviteMessage value turns
            // Description into the invite text and hides the label.
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { SetPropertyValue("DescriptionLayout", value); }
        }

        [DefaultValue(true)]
        [NodePropertyDefinition]
        [Category("Form")]
        public bool Visible
        {
            get { return GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value); }
        }

        [DefaultValue(false)]
        [NodePropertyDefinition]
        [Category("Form")]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [Category("Form")]
        [NodePropertyDefinition]
        public bool Readonly
        {
            // The default depends on where the node sits: see the "Readonly" case in
            // GetDefaultValue.
            get { return GetPropertyValue<bool>("Readonly"); }
            set { SetPropertyValue("Readonly", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [Category("Form")]
        [NodePropertyDefinition]
        public bool Enabled
        {
            get { return GetPropertyValue<bool>("Enabled"); }
            set { SetPropertyValue("Enabled", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        public string InviteMessage
        {
            // Hidden while DescriptionLayout is InviteMessage, because in that mode
            // GetInviteMessage returns Description instead of this value.
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LeftText
        {
            // An empty value removes the left textblock and its cell from the layout and drops
            // that column's entry from columnsStyle.
            get { return GetPropertyValue<string>("LeftText"); }
            set { SetPropertyValue("LeftText", value); }
        }

        [Category("Form")]
        [NodePropertyDefinition]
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
            // Written to the layout only when not null; the default comes from a parent
            // AttributesNode, if there is one.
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

        // Explicit interface member that exposes the node's InternalName to grid code through
        // IGridVariableNode.
        string IGridVariableNode.InternalName
        {
            get { return InternalName; }
        }
        #endregion Properties

        // Any property not handled below is visible. The two Load flags depend on whether the grid
        // has a DataProvider, so at most one of them is shown at a time.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "InviteMessage")
                return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;

            if (propertyName == "LoadFromDataProvider")
            {
                BaseGridNode parent = base.GetParent<BaseGridNode>();
                return (parent == null) ? false : (parent.DataProvider != null);
            }

            if (propertyName == "LoadFromAttribute")
            {
                // BasedOn is read from the bag being edited rather than from this node, so
                // visibility follows a value that has not been committed yet.
                BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                if ((basedOn == null) || (basedOn.BasedOn != BasedOnType.Attribute))
                    return false;

                BaseGridNode parent = base.GetParent<BaseGridNode>();
                // Outside a grid, or in a grid that has a data provider, the attribute-loading
                // option does not apply.
                return (parent == null) ? false : (parent.DataProvider == null);
            }

            return true;
        }

        // Returns true only when it supplies a default in value; false leaves the property to its
        // other default sources.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "Description")
            {
                BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                // With nothing to base on, the description is an empty string rather than no
                // default.
                if (basedOn == null)
                {
                    value = "";
                    return true;
                }

                if (basedOn.BasedOn == BasedOnType.Attribute)
                {
                    // For an attribute, the attribute's contextual title becomes the description.
                    Attribute attribute = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
                    value = attribute.ContextualTitleProperty;
                    return true;
                }

                if (basedOn.BasedOn == BasedOnType.Domain)
                {
                    // For a domain, the singular of the variable name is split at each
                    // lower-to-upper case change, for example "CustomerName" becomes "Customer
                    // Name". A run of capitals such as "ID" is not split.
                    value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                    return true;
                }

                // Any other BasedOn kind gives no description default.
                return false;
            }
            else if (propertyName == "Enabled")
            {
                if (Parent is AttributesNode)
                    value = ((AttributesNode)Parent).GetDefaultAttributeEnabledValue();
                else
                    value = true;

                // Outside an AttributesNode this is always true; inside one, a null from the
                // parent means no default.
                return value != null;
            }
            else if (propertyName == "DescriptionLayout")
            {
                // This case uses GetParent<AttributesNode>() rather than the direct Parent type
                // check that the other cases use.
                AttributesNode ancestorNode = base.GetParent<AttributesNode>();
                value = (ancestorNode != null) ? (object)ancestorNode.DescriptionsLayout : (object)null;
                return value != null;
            }
            else if (propertyName == "Class")
            {
                // Without an AttributesNode parent, value stays null, so no class default is
                // given.
                if (Parent is AttributesNode)
                    value = ((AttributesNode)Parent).DefaultAttributeClass;

                return value != null;
            }
            else if (propertyName == "Readonly")
            {
                // Outside an AttributesNode, the variable defaults to read-only when its
                // grandparent is a grid. This case always reports a default.
                if (Parent is AttributesNode)
                    value = ((AttributesNode)Parent).GetDefaultAttributeReadonlyValue();
                else
                    value = Parent.Parent != null && Parent.Parent is BaseGridNode;

                return true;
            }
            else
            {
                return false;
            }
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The template table is looked up by its controlName; without it no layout can be
            // built.
            XmlNode tableNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
            if (tableNode == null)
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

            // ImportNode into a new document makes a deep copy, so the removals and edits below
            // change the copy and leave layoutRoot as it was.
            tableNode = (XmlNode)new XmlDocument().ImportNode(tableNode, true);

            // Each update below either fills a template control or removes it together with its
            // cell; UpdateColumnsProperty runs after them and keeps the column styles that match
            // the cells that remain.
            UpdateSideTextContent(tableNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(tableNode, "RightText", RightText, GetControlNameFromId("RightText"));
            UpdateFieldContent(tableNode);
            UpdateDescriptiveImage(tableNode);
            UpdateColumnsProperty(tableNode);

            // Update field container control
            SDLayoutHelper.SetProperty(tableNode, "controlName", GetControlNameFromId("FieldContainer"));

            // The node's layout is the serialised copy, including the table renamed to this node's
            // FieldContainer control name.
            return tableNode.OuterXml;
        }

        // columnsStyle is read as four ';'-separated entries in the order image, left text, field,
        // right text. Fewer than four entries makes the indexing throw IndexOutOfRangeException.
        // For example, "a;b;c;d" with no sibling image, an empty LeftText and RightText "kg"
        // becomes "c;d".
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] == null)
                return;

            string controlStyle = tableNode.Attributes["columnsStyle"].Value;
            string[] style = controlStyle.Split(';');

            List<string> columnsCharArray = new List<string>();

            // The image column depends on the siblings rather than on this node alone, the same
            // test UpdateDescriptiveImage uses to decide whether to keep the empty image cell.
            if (AnySiblingContainsImage())
                columnsCharArray.Add(style[0]);

            if (!string.IsNullOrEmpty(LeftText))
                columnsCharArray.Add(style[1]);

            // The field column is always kept.
            columnsCharArray.Add(style[2]);

            if (!string.IsNullOrEmpty(RightText))
                columnsCharArray.Add(style[3]);


            controlStyle = string.Join(";", columnsCharArray.ToArray());
            tableNode.Attributes["columnsStyle"].Value = controlStyle;
        }

        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            // The template image control is found by its template name, "DescriptiveImage", before
            // it is renamed below.
            XmlNode imageControlNode = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

            if (DescriptiveImage != null)
            {
                // A configured image with no matching template control is reported as a layout
                // error rather than silently dropped.
                if (imageControlNode == null)
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

                SDLayoutHelper.SetProperty(imageControlNode, "image", DescriptiveImage);
                SDLayoutHelper.SetProperty(imageControlNode, "controlName", GetControlNameFromId("DescriptiveImage"));
            }
            else if (imageControlNode != null)
            {
                // Removing the control leaves its parent cell in place; that cell is removed only
                // when no sibling needs an image column.
                XmlNode parent = imageControlNode.ParentNode;
                parent.RemoveChild(imageControlNode);

                //When no sibling shows an image, the cell that held the image control is removed as well.
                if (!AnySiblingContainsImage())
                    parent.ParentNode.RemoveChild(parent);
            }

        }

        private bool AnySiblingContainsImage()
        {
            // Children that do not implement IDescriptiveImageNode are ignored; a parent with no
            // such children gives false.
            return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        private void UpdateFieldContent(XmlNode tableNode)
        {
            // The properties are gathered into a dictionary first and copied onto the data element
            // only after that element is found.
            Dictionary<string, object> dataNodeAttributes = new Dictionary<string, object>();

            // Settings from an optional ControlInfoNode child go in first, followed by the field
            // properties.
            AddControlInfoToProperties(dataNodeAttributes);

            // The data element is bound to the generated variable, for example "&" + "Price" gives
            // "&Price".
            SDLayoutHelper.SetProperty(ref dataNodeAttributes, "attribute", string.Concat("&", GetVariableNameFromId("Variable")));
            SDLayoutHelper.SetProperty(ref dataNodeAttributes, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref dataNodeAttributes, "labelCaption", Description);
            SDLayoutHelper.SetProperty(ref dataNodeAttributes, "readonly", Readonly);

            if (Class != null)
                SDLayoutHelper.SetProperty(ref dataNodeAttributes, "class", Class);

            SDLayoutHelper.SetProperty(ref dataNodeAttributes, "visible", Visible);
            SDLayoutHelper.SetProperty(ref dataNodeAttributes, "invisibleMode", InvisibleMode);
            SDLayoutHelper.SetProperty(ref dataNodeAttributes, "enabled", Enabled);
            SDLayoutHelper.SetProperty(ref dataNodeAttributes, "inviteMessage", GetInviteMessage());

            // The template's placeholder data element is identified by attribute "&Variable"; the
            // loop below overwrites that attribute with the real variable name.
            XmlNode variableDataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

            if (variableDataNode == null)
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

            foreach (KeyValuePair<string, object> item in dataNodeAttributes)
            {
                SDLayoutHelper.SetProperty(variableDataNode, item.Key, item.Value);
            }
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            // The ControlInfoNode child is optional; without it no extra properties are added.
            ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
                controlInfoNode.SetControlInfoProperties(props);
        }

        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            // The textblock is found by its template name ("LeftText" or "RightText"), and the
            // controlName argument is the generated name it is renamed to.
            XmlNode textNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

            if (!String.IsNullOrEmpty(content))
            {
                if (textNode == null)
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

                SDLayoutHelper.SetProperty(textNode, "caption", content);
                SDLayoutHelper.SetProperty(textNode, "controlName", controlName);
            }
            else if (textNode != null)
            {
                XmlNode parent = textNode.ParentNode;
                parent.RemoveChild(textNode);
                parent.ParentNode.RemoveChild(parent);
            }
        }

        private string GetInviteMessage()
        {
            // In InviteMessage layout the description becomes the invite text, which pairs with
            // GetLabelPosition returning None for that layout.
            return (DescriptionLayout == DescriptionLayoutEnum.InviteMessage) ? Description : InviteMessage;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            // Maps each description layout to the matching label position; InviteMessage and None
            // both hide the label.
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
                    // A layout value without a mapping stops generation, and the error names both
                    // the value and the node.
                    throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
            }
        }

        // Yields exactly one variable, keyed "Variable". It is an iterator, so nothing runs until
        // the result is enumerated.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable variable = new Variable(varPart);

            // Anything other than Domain is treated as an attribute. Because of the "as" casts, an
            // object of the wrong type leaves that reference null.
            if (BasedOn.BasedOn == BasedOnType.Domain)
                variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
            else
                variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;

            yield return new FormVariable(variable, "Variable");
        }


        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            // Returns an empty string when no assignment applies, and at most one line otherwise.
            StringBuilder gridVariableInitializationStatement = new StringBuilder();

            if (GridType == default(GridType_Enum))
            {
                // In the default grid type, an attribute-based variable loads from its attribute,
                // for example "&Price = ProductPrice".
                if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                {
                    KBObjectReference attributeReference = new KBObjectReference(BasedOn.ObjKey);
                    gridVariableInitializationStatement.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"), attributeReference.GetName(FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (LoadFromDataProvider)
                {
                    // In a data-provider grid, the variable is filled from the same-named field of
                    // the grid's SDT item variable, for example "&Price = &Item.Price" when that
                    // item variable is named Item.
                    gridVariableInitializationStatement.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
            }
            // Other grid types, and options switched off, give an empty string.
            return gridVariableInitializationStatement.ToString();
        }

        public override int GetHelpPageId()
        {
            // Returns a fixed help page id for this node type.
            return 19986;
        }
    }
}
