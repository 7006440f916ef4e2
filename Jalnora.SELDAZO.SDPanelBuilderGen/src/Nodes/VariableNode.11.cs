/*
 * Models one variable on a panel designer as a node whose settings live in a property bag, keyed
 * by each property's name string. The node picks which settings to show and their defaults from
 * its ancestor nodes and from the BasedOn reference. GetLayout takes a deep copy of the
 * "FieldDefinitionTable" template found in a supplied layout and edits that copy in place: the
 * side texts, the bound data control and the descriptive image, then the columnsStyle list, which
 * it rebuilds from the same conditions so it matches the cells that remain. GetVariables yields a
 * single variable typed from the attribute or domain that BasedOn names. InitializeGridVariable
 * emits an assignment line chosen by the grid kind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The first argument of each ControlDef and VariableDef ("LeftText", "RightText",
    /// "FieldContainer", "DescriptiveImage", "Variable") is the same string later passed to
    /// GetControlNameFromId or GetVariableNameFromId, so renaming an id here means changing those
    /// calls too.
    /// </summary>
    [ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.Custom, "LeftText_{InternalName}",false)]
    [ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.Custom, "RightText_{InternalName}",false)]
    [ControlDef("FieldContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Custom, "FieldContainer_{InternalName}",false)]
    [ControlDef("DescriptiveImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Custom, "DescriptiveImage_{InternalName}", false)]
    [VariableDef("Variable", VariableVisibilityType_Enum.Custom, "{InternalName}",true)]
    [ControlDef("Variable", ControlType_Enum.Text, ControlVisibilityType_Enum.Custom, "Var_{InternalName}",false)]
    [NodeDefinitionAttribute("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name",
        CaptionProperties = "InternalName", ImageProperties = "ElementRelativePosition:Visible:Required")]
    [IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
    [IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, INoSkip,
                                                                            ISDLayoutGenerator, IGridVariableNode, IDescriptiveImageNode
    {
        #region UDM

        public override string ImageName
        {
            // Only Visible and NoSkip choose the icon; the other two flags are always passed as
            // false.
            get { return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false); }
        }

        public override string InternalCaption
        {
            // Falls back to the base caption until an internal name has been set.
            get { return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }

        public override string CandidateInternalName
        {
            get
            {
                // A candidate name that was set explicitly wins. Otherwise an attribute-based
                // variable proposes the attribute's own name, so a variable based on attribute
                // CustomerName suggests "CustomerName".
                if (!String.IsNullOrEmpty(_candidateInternalName))
                    return base.CandidateInternalName;
                if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
                }
                return base.CandidateInternalName;
            }
        }

        // GetVariables and InitializeGridVariable read BasedOn.BasedOn directly, so both expect
        // this value to be set.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(NotNull = true)]
        public Jalnora.SELDAZO.Common.Types.BasedOnReference BasedOn
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        // IsVisibleProperty decides visibility; it reads BasedOn and the enclosing grid, the two
        // inputs named in the resolver string.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
        [DefaultValue(true)]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }

        // The default comes from the Description case of GetDefaultValue, which reads BasedOn and
        // InternalName.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DescriptiveImage
        {
            get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
            set { SetPropertyValue("DescriptiveImage", value); }
        }

        // The default comes from the DescriptionLayout case of GetDefaultValue, which takes it
        // from the nearest AttributesNode ancestor.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver(null)]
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

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [Category("Form")]
        public bool Readonly
        {
            get { return GetPropertyValue<bool>("Readonly"); }
            set { SetPropertyValue("Readonly", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [Category("Form")]
        public bool Enabled
        {
            get { return GetPropertyValue<bool>("Enabled"); }
            set { SetPropertyValue("Enabled", value); }
        }

        // Hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then uses
        // Description as the invite text.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [Category("Form")]
        [DefaultValue("")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

        // An empty value removes the left textblock, its cell and its column from the generated
        // layout.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public string LeftText
        {
            get { return GetPropertyValue<string>("LeftText"); }
            set { SetPropertyValue("LeftText", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public string RightText
        {
            get { return GetPropertyValue<string>("RightText"); }
            set { SetPropertyValue("RightText", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [Category("Appearance")]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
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

        // Uses the nearest BaseGridNode ancestor. LoadFromAttribute shows only for an
        // attribute-based variable inside a grid that has no DataProvider, and
        // LoadFromDataProvider shows only inside a grid that has one, so at most one of the two is
        // ever visible. BasedOn is read from the incoming propertyBag, but DescriptionLayout is
        // read from this node. Any other property is visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode parent = GetParent<BaseGridNode>();
            BasedOnReference basedOn;

            switch (propertyName)
            {
                case "LoadFromAttribute":
                    basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                    return (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && parent != null && parent.DataProvider == null);
                case "LoadFromDataProvider":
                    return (parent != null && parent.DataProvider != null);
                case "InviteMessage":
                    return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
            }
            return true;
        }

        // Returns true only when it supplies a default in value; a false result means no default,
        // and value is null.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Description":
                    BasedOnReference b = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    // With no BasedOn, the description defaults to an empty string.
                    if (b == null)
                    {
                        value = "";
                        return true;
                    }

                    switch (b.BasedOn)
                    {
                        case BasedOnType.Attribute:
                            Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, b.ObjKey);
                            value = att.ContextualTitleProperty;
                            return true;
                        case BasedOnType.Domain:
                            // For a domain-based variable, the internal name is made singular and
                            // a space goes between each lowercase-uppercase pair. If ToSingular
                            // returns "CustomerName", the result is "Customer Name".
                            value = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                            return true;
                    }
                    // BasedOn kinds other than Attribute and Domain fall through and end as "no
                    // default".
                    break;
                // A default class exists only when the immediate parent is an AttributesNode;
                // elsewhere value stays null and false is returned.
                case "Class":
                    if (this.Parent is AttributesNode)
                        value = (Parent as AttributesNode).DefaultAttributeClass;
                    return value != null;
                case "Enabled":
                    if (this.Parent is AttributesNode)
                        value = (Parent as AttributesNode).GetDefaultAttributeEnabledValue();
                    else
                        value = true;
                    return true;
                // Outside an AttributesNode, Readonly defaults to true only when the grandparent
                // is a BaseGridNode.
                case "Readonly":
                    if (this.Parent is AttributesNode)
                        value = (Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
                    else
                        value = this.Parent.Parent is BaseGridNode;
                    return true;
                case "DescriptionLayout":
                    // Unlike the Class, Enabled and Readonly cases, which check only the immediate
                    // parent, this searches ancestors for an AttributesNode.
                    AttributesNode attributesNode = GetParent<AttributesNode>();
                    if (attributesNode != null)
                        value = attributesNode.DescriptionsLayout;
                    return value != null;
            }

            // Reached by unhandled property names and by the Description case's break.
            value = null;
            return false;
        }

        // Throws SDPanelDesignerException when layoutRoot has no table whose controlName is
        // "FieldDefinitionTable". Returns only the edited copy's XML, and layoutRoot itself is not
        // changed.
        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            XmlNode sourceControlsXml = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

            if (sourceControlsXml == null)
            {
                throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
            }

            // A deep import into a new document, so the edits below change the copy and not the
            // caller's layout.
            XmlNode variableControlXml = new XmlDocument().ImportNode(sourceControlsXml, true);

            // The cell removals here and in UpdateDescriptiveImage are decided by the same
            // conditions UpdateColumnsProperty checks, which keeps the number of columnsStyle
            // entries equal to the number of cells left.
            UpdateSideTextContent(variableControlXml, "LeftText", LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(variableControlXml, "RightText", RightText, GetControlNameFromId("RightText"));
            UpdateFieldContent(variableControlXml);
            UpdateDescriptiveImage(variableControlXml);
            UpdateColumnsProperty(variableControlXml);

            // Gives the copied table this node's own container name in place of the template name.
            SDLayoutHelper.SetProperty(variableControlXml, "controlName", GetControlNameFromId("FieldContainer"));

            return variableControlXml.OuterXml;
        }

        // Expects columnsStyle to hold at least four semicolon-separated entries, in the order
        // image, left text, field, right text. For "10%;20%;50%;20%" with no images on any
        // sibling, LeftText "Qty" and an empty RightText, the result is "20%;50%". A table with no
        // columnsStyle is left as is.
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            XmlAttribute columnsStyleAttribute = tableNode.Attributes["columnsStyle"];

            if (columnsStyleAttribute == null)
                return;

            string[] columns = columnsStyleAttribute.Value.Split(';');

            List<string> newColumnsStyle = new List<string>();

            // Keyed on any sibling having an image, not just this node, matching
            // UpdateDescriptiveImage, which keeps the image cell under the same condition.
            if (AnySiblingContainsImage())
                newColumnsStyle.Add(columns[0]);

            if (!String.IsNullOrEmpty(LeftText))
                newColumnsStyle.Add(columns[1]);

            // The field column is always kept.
            newColumnsStyle.Add(columns[2]);

            if (!String.IsNullOrEmpty(RightText))
                newColumnsStyle.Add(columns[3]);

            string columnsValue = String.Join(";", newColumnsStyle.ToArray());
            columnsStyleAttribute.Value = columnsValue;
        }

        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            XmlNode imageNode = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

            // With no image on this node, the image control is removed. Its cell is removed as
            // well only when no child of the parent has an image; otherwise an empty cell keeps
            // the column.
            if (DescriptiveImage == null)
            {
                if (imageNode != null)
                {
                    XmlNode parentNode = imageNode.ParentNode;
                    parentNode.RemoveChild(imageNode);

                    if (!AnySiblingContainsImage())
                        parentNode.ParentNode.RemoveChild(parentNode);
                }

                return;
            }

            if (imageNode == null)
            {
                // With an image set, the template must contain the "DescriptiveImage" image
                // control, or this throws.
                throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
            }

            SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
            SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
        }

        // Looks at every child of the parent, this node included, that implements
        // IDescriptiveImageNode.
        private bool AnySiblingContainsImage()
        {
            return this.Parent.Children.Where(a =>
               a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        // Builds all settings into a dictionary first, starting with any ControlInfoNode child's
        // settings. It then finds the template's data control bound to "&Variable" and writes each
        // entry onto it.
        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> props = new Dictionary<string, object>();

            AddControlInfoToProperties(props);

            // The binding uses the generated variable name with the "&" prefix, the same form as
            // the template placeholder it replaces.
            SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
            SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
            SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);
            // When Class is null, the template's own class is left in place.
            if (Class != null)
                SDLayoutHelper.SetProperty(ref props, "class", Class);
            SDLayoutHelper.SetProperty(ref props, "visible", Visible);
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
            SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

            XmlNode dataControl = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

            // A template without a data control bound to "&Variable" cannot be filled, so
            // generation stops here.
            if (dataControl == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }

            foreach (KeyValuePair<string, object> prop in props)
            {
                SDLayoutHelper.SetProperty(dataControl, prop.Key, prop.Value);
            }
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();

            if (controlInfoNode != null)
                controlInfoNode.SetControlInfoProperties(props);
        }

        // controlName is the generated name written onto the textblock, while textblockControlName
        // is the template name used to find it.
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode node = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

            // With empty content, the textblock and its enclosing cell are both removed, so the
            // column disappears, matching UpdateColumnsProperty.
            if (String.IsNullOrEmpty(content))
            {
                if (node != null)
                {
                    XmlNode cellNode = node.ParentNode;
                    cellNode.RemoveChild(node);
                    cellNode.ParentNode.RemoveChild(cellNode);
                }

                return;
            }

            // Non-empty text requires the template textblock to exist.
            if (node == null)
            {
                throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
            }

            SDLayoutHelper.SetProperty(node, "caption", content);
            SDLayoutHelper.SetProperty(node, "controlName", controlName);
        }

        private string GetInviteMessage()
        {
            // When the layout is InviteMessage, the description is shown as the invite text in
            // place of a label.
            return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            // InviteMessage gives no label, like None, because the description goes into the
            // invite message instead. Enum values that are not listed throw, naming the node.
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

        #region Variable Generation

        // Yields exactly one FormVariable, with id "Variable". Any BasedOn kind other than Domain
        // is looked up as an attribute, and the "as" casts leave the type unset when the object is
        // of another type.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable v = new Variable(varPart);
            if (BasedOn.BasedOn != BasedOnType.Domain)
                v.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            else
                v.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
            yield return new FormVariable(v, "Variable");
        }

        #endregion

        #region Grid Variable generation

        // Explicit interface member that returns the node's own InternalName.
        string IGridVariableNode.InternalName => InternalName;

        // Returns one assignment line, or an empty string when no case applies. In an attributes
        // grid, an attribute-based variable with LoadFromAttribute gets "&Var = AttributeName". In
        // a data-provider grid with LoadFromDataProvider, the same generated name is used as the
        // SDT item's field name; a variable "Price" and item "DPItem" give "&Price =
        // &DPItem.Price".
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {

            StringBuilder initMethod = new StringBuilder();

            if (GridType == GridType_Enum.AttributesGrid)
            {
                if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                {
                    KBObjectReference basedOnReference = new KBObjectReference(BasedOn.ObjKey);
                    initMethod.AppendLine(String.Format("&{0} = {1}",
                            GetVariableNameFromId("Variable"),
                            basedOnReference.GetName(FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (LoadFromDataProvider)
                {
                    initMethod.AppendLine(String.Format("&{0} = &{1}.{0}",
                            GetVariableNameFromId("Variable"),
                            baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
            }
            return initMethod.ToString();
        }

        #endregion

        #region Custom HyperLink

        // Returns a fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 19986;
        }

        #endregion
    }
}
