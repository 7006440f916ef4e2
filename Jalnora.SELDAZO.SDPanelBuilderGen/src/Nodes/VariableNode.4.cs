/*
 * Represents one variable field in a panel form designer and turns it into generated variables,
 * grid initialization code and an XML layout fragment. Its settings live in the node's property
 * bag and are read and written by name through GetPropertyValue and SetPropertyValue. The designer
 * calls IsVisibleProperty and GetDefaultValue to decide which settings to show and what they start
 * as. GetLayout copies the FieldDefinitionTable template and fills or strips the side texts, the
 * data cell and the descriptive image. Only then does it trim the column styles, because that step
 * depends on which cells are still present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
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
    /// The ids declared here ("Variable", "LeftText", "RightText", "FieldContainer",
    /// "DescriptiveImage") are the same strings passed to GetControlNameFromId and
    /// GetVariableNameFromId below, so renaming one side alone breaks the lookups.
    /// </summary>
    [VariableDef("Variable", VariableVisibilityType_Enum.ParentLevelAndFormVariable, "{InternalName}", true)]
    [ControlDef("DescriptiveImage", ControlType_Enum.Image, ControlVisibilityType_Enum.HiddenInLayout, "DescriptiveImage_{InternalName}")]
    [ControlDef("FieldContainer", ControlType_Enum.DynamicTable, ControlVisibilityType_Enum.HiddenInLayout, "FieldContainer_{InternalName}")]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.HiddenInLayout, "LeftText_{InternalName}")]
    [ControlDef("Variable", ControlType_Enum.Data, ControlVisibilityType_Enum.HiddenInLayout, "Var_{InternalName}")]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.HiddenInLayout, "RightText_{InternalName}")]
    [IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Icons))]
    [IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(Icons))]
    [IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
    [NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "ElementRelativePosition:Visible:Required")]
    public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, INoSkip, ISDLayoutGenerator, IGridVariableNode, IDescriptiveImageNode
    {
        #region Overriden Properties

        public override string ImageName
        {
            // The icon depends only on the Visible and NoSkip flags; the first and last arguments
            // are fixed to false for this node.
            get { return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false); }
        }

        public override string InternalCaption
        {
            get
            {
                // Until an internal name is set, the caption falls back to the base caption.
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;

                return InternalName;
            }
        }

        public override string CandidateInternalName
        {
            get 
            {
                // A candidate name that was already set explicitly takes precedence over the one
                // derived from the attribute.
                if (! string.IsNullOrEmpty(_candidateInternalName))
                    return base.CandidateInternalName;

                // Only a plain Attribute reference supplies a name here, taken from the KB object
                // found by key in the form's model; AttributeWithGridAttribute and other kinds use
                // the base behaviour.
                if (!(this.BasedOn == null) && this.BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey).Name;
                }

                return base.CandidateInternalName;
            }
        }

        #endregion

        #region Node Propterites

        /// <summary>
        /// GetVariables and InitializeGridVariable read BasedOn.BasedOn without a null check, so
        /// they depend on this property never being null.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// Visibility is recomputed when the parent or BasedOn changes; the rule itself is in
        /// IsVisibleProperty.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }

        /// <summary>
        /// The default is recomputed when InternalName, the parent or BasedOn changes, using the
        /// Description branch of GetDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        [NodePropertyDefinition]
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

        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [NodePropertyDefinition]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { SetPropertyValue("DescriptionLayout", value); }
        }
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [Category("Form")]
        public bool Visible {
            get { return GetPropertyValue<bool>("Visible"); }
            set { SetPropertyValue("Visible", value); }
        }

        [DefaultValue(false)]
        [NodePropertyDefinition]
        [Category("Form")]
        public bool NoSkip {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// Readonly, Enabled and Class take their defaults from GetDefaultValue when the node is
        /// added or removed, which lets a parent AttributesNode supply them.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        [Category("Form")]
        public bool Readonly {
            get { return GetPropertyValue<bool>("Readonly"); }
            set { SetPropertyValue("Readonly", value); }
        }
   
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        [Category("Form")]
        public bool Enabled {
            get { return GetPropertyValue<bool>("Enabled"); }
            set { SetPropertyValue("Enabled", value); }
        }
   
        /// <summary>
        /// Shown or hidden according to DescriptionLayout; see IsVisibleProperty.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        [NodePropertyDefinition]
        [Category("Form")]
        public string InviteMessage {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }
   
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Form")]
        public string LeftText
        {
            get { return GetPropertyValue<string>("LeftText"); }
            set { SetPropertyValue("LeftText", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [Category("Form")]
        public string RightText {
            get { return GetPropertyValue<string>("RightText"); }
            set { SetPropertyValue("RightText", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        public ClassType Class {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        #endregion

        #region INodeIsVisibleProperty

        /// <summary>
        /// BasedOn is read from the supplied property bag, not from this node, so the answer
        /// reflects the values being edited. LoadFromAttribute appears only for an attribute-based
        /// variable under a grid with no data provider, and LoadFromDataProvider only under a grid
        /// that has one. InviteMessage is hidden when the layout is InviteMessage, because
        /// Description then serves as the invite text. Every other property is visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode parent = GetParent<BaseGridNode>();

            if (propertyName == "LoadFromAttribute")
            {
                BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                return basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && parent != null && parent.DataProvider == null;
            }

            if (propertyName == "LoadFromDataProvider")
            {
                return parent != null && parent.DataProvider != null;
            }

            if (propertyName == "InviteMessage")
            {
                return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
            }

            return true;
        }

        #endregion

        #region INodeGetDefaultValue

        /// <summary>
        /// Returns true when value holds a default for propertyName and false when the designer
        /// should fall back to its own default. Class succeeds only when the parent AttributesNode
        /// has a non-null default class; any other case for Class falls through to the final false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Class")
            {
                if (this.Parent is AttributesNode)
                {
                    value = (this.Parent as AttributesNode).DefaultAttributeClass;
                    return (value != null);
                }
            }

            if (propertyName == "Enabled")
            {
                // Enabled always yields a default: true, unless a parent AttributesNode supplies
                // its own value.
                value = true;

                if ((this.Parent is AttributesNode))
                    value = (this.Parent as AttributesNode).GetDefaultAttributeEnabledValue();

                return true;
            }

            if (propertyName == "Readonly")
            {
                if (this.Parent is AttributesNode)
                {
                    value = (this.Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
                }
                else
                {
                    // Outside an AttributesNode, the variable defaults to read-only exactly when
                    // its grandparent is a grid node.
                    value = this.Parent.Parent is BaseGridNode;
                }

                return true;
            }

            if (propertyName == "DescriptionLayout")
            {
                // Without an AttributesNode ancestor, DescriptionLayout falls through and gets no
                // default.
                AttributesNode attNode = base.GetParent<AttributesNode>();
                if (attNode != null)
                {
                    value = attNode.DescriptionsLayout;
                    return true;
                }
            }

            if (propertyName == "Description")
            {
                BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                if (basedOnRef != null)
                {
                    if (basedOnRef.BasedOn == BasedOnType.Attribute)
                    {
                        KBModel model = this.FormDesignerPart.Model;
                        // The direct cast throws if the key does not resolve to an attribute
                        // object.
                        Genexus.Common.Objects.Attribute genexusAttribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(model, basedOnRef.ObjKey);

                        value = genexusAttribute.ContextualTitleProperty;

                        return true;
                    }

                    if (basedOnRef.BasedOn == BasedOnType.AttributeWithGridAttribute)
                    {
                        // The internal name is made singular and then split at each
                        // lowercase-to-uppercase boundary. For example, if Pluralizer yields
                        // "OrderLine", the regex turns it into "Order Line".
                        value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));

                        value = Regex.Replace((string)value, @"([a-z])([A-Z])", "$1 $2");

                        return true;
                    }

                    // Other BasedOn kinds give no Description default.
                    value = null;
                    return false;
                }

                // With no BasedOn reference at all, an empty description counts as a valid
                // default.
                value = "";

                return true;
            }

            value = null;
            return false;
        }
        #endregion

        #region Node Layouts
        /// <summary>
        /// Throws when the layout has no table named FieldDefinitionTable. The steps run in this
        /// order so that UpdateColumnsProperty sees the final choice of side texts and image, and
        /// the container is renamed last.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode tableNode = layoutRoot.SelectSingleNode(@".//table[@controlName=""FieldDefinitionTable""]");
            if (tableNode == null)
                throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

            // Importing into a fresh document makes a deep copy, so the template in layoutRoot
            // stays intact for the next node that renders from it.
            XmlNode tableNodeChild = new XmlDocument().ImportNode(tableNode, true);

            UpdateSideTextContent(tableNodeChild, "LeftText", this.LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(tableNodeChild, "RightText", this.RightText, GetControlNameFromId("RightText"));
            UpdateFieldContent(tableNodeChild);
            UpdateDescriptiveImage(tableNodeChild);
            UpdateColumnsProperty(tableNodeChild);

            SDLayoutHelper.SetProperty(tableNodeChild, "controlName", GetControlNameFromId("FieldContainer"));

            return tableNodeChild.OuterXml;
        }

        /// <summary>
        /// columnsStyle is expected to hold at least four ';'-separated entries in the order image,
        /// left text, field, right text, and only the entries for kept columns survive. For
        /// example, "10%;20%;50%;20%" with no sibling images, an empty LeftText and RightText "kg"
        /// becomes "50%;20%". A missing attribute leaves the table unchanged.
        /// </summary>
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            XmlNode columnsNode = tableNode.Attributes["columnsStyle"];
            if (columnsNode == null)
                return;

            String[] columns = columnsNode.Value.Split(';');
            List<string> newColumns = new List<string>();

            // The image column is kept whenever any sibling has an image, not only this node, so
            // fields under the same parent stay aligned; this matches UpdateDescriptiveImage
            // keeping the empty cell in that case.
            if (AnySiblingContainsImage())
            {
                newColumns.Add(columns[0]);
            }

            if (!String.IsNullOrEmpty(LeftText))
            {
                newColumns.Add(columns[1]);
            }

            newColumns.Add(columns[2]);

            if (!String.IsNullOrEmpty(RightText))
            {
                newColumns.Add(columns[3]);
            }

            columnsNode.Value = String.Join(";", newColumns.ToArray());
        }

        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            // The search uses the template's control name, before the control is renamed below.
            XmlNode imageNode = tableNode.SelectSingleNode(String.Format(@".//image[@controlName=""{0}""]", "DescriptiveImage"));

            if (DescriptiveImage != null) // Show it
            {
                if (imageNode == null)
                    throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

                SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
                SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
            }
            else if (imageNode != null) // Do not show it
            {
                // The image control is always removed. Its container cell is removed only when no
                // sibling shows an image, so the column still lines up with siblings that do.
                XmlNode controlContainerNode = imageNode.ParentNode;
                controlContainerNode.RemoveChild(imageNode);

                if (!AnySiblingContainsImage())
                    controlContainerNode.ParentNode.RemoveChild(controlContainerNode);
            }
        }

        private bool AnySiblingContainsImage()
        {
            // True when any child of the parent that implements IDescriptiveImageNode has a
            // descriptive image set.
            return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> props;

            // All settings are collected first and then copied onto the data cell in one loop.
            // Control-info properties go in before the entries set below.
            props = new Dictionary<string, object>();
            AddControlInfoToProperties(props);
            // The field binds to the generated variable name prefixed with '&'. For example, a
            // name of "Quantity" gives "&Quantity".
            SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
            SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
            SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);
            // Class is written only when one is set, so the template's own class value stays
            // otherwise.
            if (Class != null)
            {
                SDLayoutHelper.SetProperty(ref props, "class", Class);
            }
            SDLayoutHelper.SetProperty(ref props, "visible", Visible);
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
            SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

            /**
              * Get table cell for the atr field content
              */
            XmlNode dataCell = tableNode.SelectSingleNode(@".//data[@attribute=""&Variable""]");
            // The template's data cell is found by its placeholder binding "&Variable"; a template
            // without it causes an exception.
            if (dataCell == null)
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

            foreach (KeyValuePair<string, object> item in props)
            {
                SDLayoutHelper.SetProperty(dataCell, item.Key, item.Value);
            }
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
                controlInfoNode.SetControlInfoProperties(props);
        }

        /// <summary>
        /// With content, the textblock gets the caption and its final control name, and a missing
        /// textblock throws. Without content, the textblock and its container cell are both
        /// removed, without the sibling check the image uses. If neither content nor textblock
        /// exists, nothing changes.
        /// </summary>
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName) {

            XmlNode textNode = tableNode.SelectSingleNode(String.Format(@".//textblock[@controlName=""{0}""]", textblockControlName));

            if (!string.IsNullOrEmpty(content)) {
                if (textNode == null) {
                    throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
                }

                SDLayoutHelper.SetProperty(textNode, "caption", content);
                SDLayoutHelper.SetProperty(textNode, "controlName", controlName);
            }
            else if (textNode != null) {
                XmlNode controlContainerNode = textNode.ParentNode;
                controlContainerNode.RemoveChild(textNode);
                controlContainerNode.ParentNode.RemoveChild(controlContainerNode);
            }
        }

        private string GetInviteMessage()
        {
            // In InviteMessage layout, Description becomes the invite text, and GetLabelPosition
            // hides the label to match.
            if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                return Description;

            return InviteMessage;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            // InviteMessage and None both map to no label. Any layout value not listed throws, and
            // the message includes the layout and the node's internal name.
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
                    throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
            }
        }

        #endregion

        #region Variable Generator

        /// <summary>
        /// Yields exactly one variable, tied to the "Variable" control id. For
        /// AttributeWithGridAttribute the referenced key is typed as a domain, otherwise as an
        /// attribute; the 'as' cast leaves the basis null when the object is of the other type.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart) { 
            Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);

            if (BasedOn.BasedOn != BasedOnType.AttributeWithGridAttribute)
                variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            else
                variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;                

            yield return new FormVariable(variable, "Variable");
        }

        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode) {

            StringBuilder sb = new StringBuilder();
                    
            // The default grid type takes the attribute path. It emits an assignment only for an
            // attribute-based variable with LoadFromAttribute set, for example "&Price = Price".
            if (GridType == default(GridType_Enum))
            {
                if (this.BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                {
                    KBObjectReference attributeReference = new KBObjectReference(BasedOn.ObjKey);
                    sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("Variable"), attributeReference.GetName(this.FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
            {
                // For a data-provider grid, the value is copied from the same-named member of the
                // grid's SDT item variable. For example, with variable "Price" and item variable
                // "Item" the line is "&Price = &Item.Price". Any other combination returns an
                // empty string.
                sb.AppendLine(String.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
            }

            return sb.ToString();
        }

        #endregion

        #region Help ID
        public override int GetHelpPageId()
        {
            return 19986;
        }
        #endregion

        /// <summary>
        /// The explicit interface member exposes the inherited InternalName to IGridVariableNode
        /// consumers.
        /// </summary>
        string IGridVariableNode.InternalName
        {
            get { return this.InternalName; }
        }
    }
}
