/*
 * Defines a designer node for one variable field on a panel. Its settings are kept in the node's
 * property bag and drive three outputs. GetLayout deep-copies the "FieldDefinitionTable" template
 * out of a layout and edits the copy to fit the field. GetVariables declares the backing variable
 * from the attribute or domain the node is based on. InitializeGridVariable emits an assignment
 * line when the node sits in a grid. IsVisibleProperty and GetDefaultValue hide properties or
 * supply their defaults based on BasedOn and on the parent or grid the node sits in.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.ComponentModel;
using System.Xml;
using System;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef ids (Variable, DescriptiveImage, LeftText, RightText, FieldContainer) are the
    /// ids later passed to GetControlNameFromId. The VariableDef id "Variable" is the one used by
    /// GetVariableNameFromId and GetVariables.
    /// </summary>
    [NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
        CaptionProperties = "InternalName", InternalNameDescription = "Name", InternalNameVisible = true,
        ImageProperties = "NoSkip:Visible:Required")]
    [VariableDef("Variable", VariableVisibilityType_Enum.Public, "{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.None,
        ControlVisibilityType_Enum.Public, "Var_{InternalName}", false)]
    [ControlDef("DescriptiveImage", ControlType_Enum.None,
        ControlVisibilityType_Enum.Public, "DescriptiveImage_{InternalName}", false)]
    [ControlDef("LeftText", ControlType_Enum.None,
        ControlVisibilityType_Enum.Public, "LeftText_{InternalName}", false)]
    [ControlDef("RightText", ControlType_Enum.None,
        ControlVisibilityType_Enum.Public, "RightText_{InternalName}", false)]
    [ControlDef("FieldContainer", ControlType_Enum.None,
        ControlVisibilityType_Enum.Public, "FieldContainer_{InternalName}", false)]
    [IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
    public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator,
        INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
    {
        // The icon is picked from the Visible and NoSkip flags, so toggling either one changes the
        // tree image.
        public override string ImageName => IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);

        // Falls back to the base caption until a name has been set.
        public override string InternalCaption => string.IsNullOrEmpty(InternalName)
            ? base.InternalCaption
            : InternalName;

        public override string CandidateInternalName
        {
            get
            {
                // With no explicit candidate and an attribute as the base, the attribute's own
                // name is proposed. Any other base kind defers to the base class.
                if (string.IsNullOrEmpty(_candidateInternalName) && BasedOn != null &&
                    BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
                {
                    return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
                }

                return base.CandidateInternalName;
            }
        }

        // Marked NotNull, and GetVariables and InitializeGridVariable read BasedOn.BasedOn without
        // a null check.
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get => GetPropertyValue<BasedOnReference>("BasedOn");
            set => SetPropertyValue("BasedOn", value);
        }

        // Shown only under the rule in IsVisibleProperty: an attribute-based variable in a grid
        // with no DataProvider.
        [NodePropertyDefinition, DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
        public bool LoadFromAttribute
        {
            get => GetPropertyValue<bool>("LoadFromAttribute");
            set => SetPropertyValue("LoadFromAttribute", value);
        }

        // Shown only when the parent grid has a DataProvider. InitializeGridVariable reads it only
        // for DataProvider grids.
        [NodePropertyDefinition, DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool LoadFromDataProvider
        {
            get => GetPropertyValue<bool>("LoadFromDataProvider");
            set => SetPropertyValue("LoadFromDataProvider", value);
        }


        // When unset, the default comes from GetDefaultValue and depends on BasedOn and
        // InternalName.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get => GetPropertyValue<string>("Description");
            set => SetPropertyValue("Description", value);
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
        public KBObjectReference DescriptiveImage
        {
            get => GetPropertyValue<KBObjectReference>("DescriptiveImage");
            set => SetPropertyValue("DescriptiveImage", value);
        }
        // The default comes from the nearest AttributesNode ancestor, if there is one.
        [BaseDesignerNodeDefaultValueResolver(null)]
        [Category("Form")]
        [NodePropertyDefinition]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get => GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
            set => SetPropertyValue("DescriptionLayout", value);
        }

        [NodePropertyDefinition, DefaultValue(true),
        Category("Form")]
        public bool Visible
        {
            get => GetPropertyValue<bool>("Visible");
            set => SetPropertyValue("Visible", value);
        }

        [NodePropertyDefinition, DefaultValue(false), Category("Form")]
        public bool NoSkip
        {
            get => GetPropertyValue<bool>("NoSkip");
            set => SetPropertyValue("NoSkip", value);
        }

        // The default comes from GetDefaultValue, and is true inside a grid when there is no
        // AttributesNode parent.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Readonly
        {
            get => GetPropertyValue<bool>("Readonly");
            set => SetPropertyValue("Readonly", value);
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Enabled
        {
            get => GetPropertyValue<bool>("Enabled");
            set => SetPropertyValue("Enabled", value);
        }

        // Hidden when DescriptionLayout is InviteMessage, because then Description itself is used
        // as the invite text.
        [NodePropertyDefinition, DefaultValue(""), Category("Form")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        public string InviteMessage
        {
            get => GetPropertyValue<string>("InviteMessage");
            set => SetPropertyValue("InviteMessage", value);
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public string LeftText
        {
            get => GetPropertyValue<string>("LeftText");
            set => SetPropertyValue("LeftText", value);
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public string RightText
        {
            get => GetPropertyValue<string>("RightText");
            set => SetPropertyValue("RightText", value);
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ClassType Class
        {
            get => GetPropertyValue<ClassType>("Class");
            set => SetPropertyValue("Class", value);
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get => GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
            set => SetPropertyValue("InvisibleMode", value);
        }

        // Answers per property name. Any name not listed here stays visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode baseGridNode = GetParent<BaseGridNode>();

            if (propertyName == "LoadFromAttribute")
            {
                // BasedOn is read from the bag being edited, not from this node's stored value.
                var basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                if (basedOn != null && basedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
                {
                    // The parent is a BaseGrid and that Grid has no DataProvider
                    return baseGridNode != null && baseGridNode.DataProvider == null;
                }

                return false;
            }

            if (propertyName == "LoadFromDataProvider")
            {
                // The parent is a BaseGrid and that Grid has a DataProvider
                return baseGridNode?.DataProvider != null;
            }

            if (propertyName == "InviteMessage")
            {
                // Reads this node's DescriptionLayout rather than the property bag's.
                return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
            }

            return true;
        }

        // Returns true only when a default was produced. False lets the caller fall back to its
        // own default, and value stays null.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case "Description":
                    var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    // No base yet gives an empty description instead of no default.
                    if (basedOn == null)
                    {
                        value = "";
                        return true;
                    }

                    if (basedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attribute =
                            (Jalnora.Genexus.Common.Objects.Attribute) KBObject.Get(this.FormDesignerPart.Model,
                                basedOn.ObjKey);

                        // An attribute base takes the attribute's contextual title as the
                        // description.
                        value = attribute.ContextualTitleProperty;
                        return true;
                    }

                    // Only attribute and domain bases produce a description. Any other kind
                    // reports no default.
                    if (basedOn.BasedOn != Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Domain)
                    {
                        return false;
                    }

                    // A domain base builds a caption from the internal name: it is singularized,
                    // then a space goes between each lowercase letter followed by an uppercase
                    // letter. For example, if ToSingular yields "CustomerName", the result is
                    // "Customer Name".
                    value =
                        Regex.Replace(
                            Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")),
                            "([a-z])([A-Z])",
                            "$1 $2");
                    return true;
                case "Class":
                    // Only a direct AttributesNode parent supplies a class. Otherwise value stays
                    // null and the method reports no default.
                    if (this.Parent is AttributesNode)
                        value = (this.Parent as AttributesNode).DefaultAttributeClass;
                    return value != null;
                case "Enabled":
                    if (this.Parent is AttributesNode)
                        value = (object) (this.Parent as AttributesNode).GetDefaultAttributeEnabledValue();
                    else
                        value = (object) true;
                    return true;
                case "Readonly":
                    if (this.Parent is AttributesNode)
                        value = (object) (this.Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
                    else
                        value = (object) (this.Parent.Parent is BaseGridNode);
                    return true;
                case "DescriptionLayout":
                    // Unlike the cases above, this searches ancestors, not just the direct parent.
                    AttributesNode attributesNode = this.GetParent<AttributesNode>();
                    if (attributesNode != null)
                        value = attributesNode.DescriptionsLayout;
                    return value != null;
                default:
                    return false;
            }
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The template must contain a table whose controlName is FieldDefinitionTable.
            // Otherwise generation stops with an exception.
            XmlNode controlsNode = layoutRoot.SelectSingleNode(
                string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
            if (controlsNode == null)
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists,
                    "FieldDefinitionTable"));

            // ImportNode with deep=true copies the table into a fresh document, so the edits below
            // never change layoutRoot itself.
            XmlNode xnodeVar = new XmlDocument().ImportNode(controlsNode, true);

            // An empty LeftText or RightText removes that text cell. A non-empty one fills in its
            // caption and control name.
            UpdateSideTextContent(xnodeVar, "LeftText", LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(xnodeVar, "RightText", RightText, GetControlNameFromId("RightText"));
            UpdateFieldContent(xnodeVar);
            UpdateDescriptiveImage(xnodeVar);
            // The columns are trimmed using the same conditions that decided which cells were
            // kept.
            UpdateColumnsProperty(xnodeVar);
            SDLayoutHelper.SetProperty(xnodeVar, "controlName", GetControlNameFromId("FieldContainer"));

            return xnodeVar.OuterXml;
        }

        // A table without columnsStyle is left as it is.
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] == null)
                return;

            // Entries 0 to 3 stand for the image, left text, field and right text columns, so the
            // template's columnsStyle needs at least four entries.
            string[] columnsSplitted = tableNode.Attributes["columnsStyle"].Value.Split(';');
            List<string> validGridColumnsList = new List<string>();

            // The image column is kept if any sibling has an image, even when this node has none,
            // so fields stay aligned with each other.
            if (AnySiblingContainsImage())
            {
                validGridColumnsList.Add(columnsSplitted[0]);
            }

            if (!string.IsNullOrEmpty(LeftText))
            {
                validGridColumnsList.Add(columnsSplitted[1]);
            }

            // The field column is always kept.
            validGridColumnsList.Add(columnsSplitted[2]);

            if (!string.IsNullOrEmpty(RightText))
            {
                validGridColumnsList.Add(columnsSplitted[3]);
            }
            // For example, "a;b;c;d" with no sibling image, LeftText "Qty" and an empty RightText
            // becomes "b;c".
            string newColumnsWstyle = string.Join(";", validGridColumnsList.ToArray());

            tableNode.Attributes["columnsStyle"].Value = newColumnsWstyle;
        }

        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            XmlNode descriptiveImageGroup = tableNode.SelectSingleNode(
                string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
            // With an image set, the template must provide the DescriptiveImage control, which
            // then gets the image and its control name.
            if (DescriptiveImage != null)
            {
                if (descriptiveImageGroup == null)
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists,
                        "DescriptiveImage"));
                SDLayoutHelper.SetProperty(descriptiveImageGroup, "image", DescriptiveImage);
                SDLayoutHelper.SetProperty(descriptiveImageGroup, "controlName",
                    GetControlNameFromId("DescriptiveImage"));
            }
            else if (descriptiveImageGroup != null)
            {
                // With no image, the image element is removed. Its container cell is dropped too,
                // but only when no sibling has an image, which matches how column 0 is handled in
                // UpdateColumnsProperty.
                XmlNode parentNode = descriptiveImageGroup.ParentNode;
                parentNode.RemoveChild(descriptiveImageGroup);
                if (!AnySiblingContainsImage())
                {
                    XmlNode cellnode = parentNode.ParentNode;
                    cellnode.RemoveChild(parentNode);
                }
            }
        }

        // Checks every child of the parent that can carry an image, including this node itself.
        private bool AnySiblingContainsImage()
        {
            return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a =>
                (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        private void UpdateFieldContent(XmlNode tableNode)
        {
            // Properties are collected in a dictionary first and then written onto the data
            // element in one pass.
            Dictionary<string, object> props = new Dictionary<string, object>();
            // Control info settings from a ControlInfoNode child, if there is one, are added
            // before the field's own settings.
            AddControlInfoToProperties(props);
            // The template's placeholder "&Variable" is bound to this node's real variable name.
            SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
            SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
            SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);
            // Class is written only when set, so the template's own class stays when there is
            // none.
            if (Class != null)
            {
                SDLayoutHelper.SetProperty(ref props, "class", Class);
            }
            SDLayoutHelper.SetProperty(ref props, "visible", Visible);
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
            SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

            // The template must contain a data element bound to "&Variable". The lookup runs on
            // the copy before any rename.
            XmlNode varFieldNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (varFieldNode == null)
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

            foreach (KeyValuePair<string, object> pair in props)
            {
                SDLayoutHelper.SetProperty(varFieldNode, pair.Key, pair.Value);
            }
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
            controlInfoNode?.SetControlInfoProperties(props);
        }

        // Fills in or removes one side text block. The template's controlName is used to find the
        // block, and the generated controlName replaces it.
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content,
            string controlName)
        {
            XmlNode textContentNode =
                tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
            if (string.IsNullOrEmpty(content))
            {
                if (textContentNode != null)
                {
                    XmlNode parentNode = textContentNode.ParentNode;
                    parentNode.RemoveChild(textContentNode);
                    // The textblock's parent cell is removed as well, so no empty cell is left
                    // behind. This matches the column dropped in UpdateColumnsProperty.
                    parentNode.ParentNode.RemoveChild(parentNode);
                }
            }
            else
            {
                if (textContentNode == null)
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists,
                        textblockControlName));
                SDLayoutHelper.SetProperty(textContentNode, "caption", content);
                SDLayoutHelper.SetProperty(textContentNode, "controlName", controlName);
            }
        }

        private string GetInviteMessage()
        {
            // In InviteMessage layout the description becomes the invite text. Otherwise the
            // separate InviteMessage property is used.
            return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            switch (DescriptionLayout)
            {
                // InviteMessage and None both hide the label, since in InviteMessage layout the
                // description appears as the invite text instead.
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
                    // Any other layout value fails and names both the layout and the node.
                    throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout,
                        DescriptionLayout, InternalName));
            }
        }

        // Yields exactly one variable, with id "Variable", matching the VariableDef on the class.
        public IEnumerable<FormVariable> GetVariables(Genexus.Common.Parts.VariablesPart varPart)
        {
            Variable var = new Variable(varPart);

            // A domain base sets DomainBasedOn. Any other kind is treated as an attribute, and the
            // "as" cast leaves AttributeBasedOn null if the object is not an attribute.
            if (this.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Domain)
            {
                var.DomainBasedOn =
                    KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            }
            else
            {
                var.AttributeBasedOn =
                    KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }

            yield return new FormVariable(var, "Variable");
        }

        string IGridVariableNode.InternalName => InternalName;

        // Returns an empty string when neither grid case applies or when the matching Load flag is
        // off.
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder sb = new StringBuilder();
            if (GridType == GridType_Enum.AttributesGrid)
            {
                // In an attributes grid, the variable is loaded from its attribute only when it is
                // attribute-based and LoadFromAttribute is on. For example, variable Qty based on
                // attribute ItemQty gives "&Qty = ItemQty".
                if (BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute && LoadFromAttribute)
                {
                    var attref = new Architecture.Common.Objects.KBObjectReference(BasedOn.ObjKey);
                    sb.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"),
                        attref.GetName(this.FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
            {
                // The variable name is used twice, so the DataProvider item must have a member
                // with the same name. For example, variable Qty and item variable Item give "&Qty
                // = &Item.Qty".
                sb.AppendLine(String.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
            }

            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19986;
        }
    }
}
