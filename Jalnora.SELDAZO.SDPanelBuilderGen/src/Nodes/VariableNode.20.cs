/*
 * A designer node for one variable field on a panel. It stores its settings as named properties
 * and supplies default values and property-grid visibility, many of them taken from an enclosing
 * AttributesNode or grid. GetLayout copies the template table named FieldDefinitionTable out of a
 * layout document. It then fills or strips that copy's side texts, data field and descriptive
 * image, and trims columnsStyle to the cells that remain. GetVariables declares the single backing
 * variable, typed from the domain or attribute in BasedOn, and InitializeGridVariable emits the
 * assignment that loads it inside a grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Icons = LanviRa.Resources.Icons;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids in these definitions ("Variable", "FieldContainer", "LeftText", "RightText",
    /// "DescriptiveImage") are the ones this class passes to GetVariableNameFromId and
    /// GetControlNameFromId, and each name pattern embeds the node's InternalName.
    /// </summary>
    [NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof (Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName",
        ImageProperties = "ElementRelativePosition:Visible:Required")]
    [VariableDef("Variable", VariableVisibilityType_Enum.Visible, "{InternalName}", true)]
    [ControlDef("FieldContainer", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible,
        "FieldContainer_{InternalName}", false)]
    [ControlDef("LeftText", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible,
        "LeftText_{InternalName}", false)]
    [ControlDef("Variable", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible, "Var_{InternalName}", false)]
    [ControlDef("RightText", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible,
        "RightText_{InternalName}", false)]
    [ControlDef("DescriptiveImage", ControlType_Enum.Panel, ControlVisibilityType_Enum.Visible,
        "DescriptiveImage_{InternalName}", false)]
    [IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof (Icons))]
    [IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof (Icons))]
    [IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof (Icons))]
    public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue,
        IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
    {
        /// <summary>
        /// The tree icon is chosen from only two flags, Visible and NoSkip, so the icon for a
        /// hidden or no-skip variable changes as soon as either property changes.
        /// </summary>
        public override string ImageName => (string)IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
        /// <summary>
        /// Falls back to the base caption only while no internal name has been set.
        /// </summary>
        public override string InternalCaption => String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;

        public override string CandidateInternalName
        {
            get
            {
                // A suggested name from the attribute is offered only while no candidate name is
                // stored; once one exists, the base value wins.
                if (String.IsNullOrEmpty(_candidateInternalName))
                {
                    // Domain-based variables, and a null BasedOn, fall through to the base
                    // suggestion; only an attribute lends its own name.
                    if ((BasedOn != null) && (BasedOn.BasedOn == BasedOnType.Attribute))
                    {
                        var att =
                            KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey);
                        return att.Name;
                    }
                }
                return base.CandidateInternalName;
            }
        }

        /// <summary>
        /// NotNull is relied on by GetVariables and InitializeGridVariable, which read
        /// BasedOn.BasedOn without a null check.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>(nameof(BasedOn)); }
            set { SetPropertyValue(nameof(BasedOn), value); }
        }

        /// <summary>
        /// Shown only for attribute-based variables in a grid without a data provider (see
        /// IsVisibleProperty); InitializeGridVariable reads it only for BC grids.
        /// </summary>
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>(nameof(LoadFromAttribute)); }
            set { SetPropertyValue(nameof(LoadFromAttribute), value); }
        }

        /// <summary>
        /// Shown only inside a grid that has a data provider; read by InitializeGridVariable for
        /// data-provider grids.
        /// </summary>
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>(nameof(LoadFromDataProvider)); }
            set { SetPropertyValue(nameof(LoadFromDataProvider), value); }
        }

        /// <summary>
        /// With no stored value, the default comes from GetDefaultValue, which depends on BasedOn
        /// and InternalName, the properties named in the resolver.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get { return GetPropertyValue<string>(nameof(Description)); }
            set { SetPropertyValue(nameof(Description), value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof (Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference DescriptiveImage
        {
            get { return GetPropertyValue<KBObjectReference>(nameof(DescriptiveImage)); }
            set { SetPropertyValue(nameof(DescriptiveImage), value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>(nameof(DescriptionLayout)); }
            set { SetPropertyValue(nameof(DescriptionLayout), value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return GetPropertyValue<bool>(nameof(Visible)); }
            set { SetPropertyValue(nameof(Visible), value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>(nameof(NoSkip)); }
            set { SetPropertyValue(nameof(NoSkip), value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Readonly
        {
            get { return GetPropertyValue<bool>(nameof(Readonly)); }
            set { SetPropertyValue(nameof(Readonly), value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Enabled
        {
            get { return GetPropertyValue<bool>(nameof(Enabled)); }
            set { SetPropertyValue(nameof(Enabled), value); }
        }

        /// <summary>
        /// Hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then shows
        /// Description in its place.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>(nameof(InviteMessage)); }
            set { SetPropertyValue(nameof(InviteMessage), value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LeftText
        {
            get { return GetPropertyValue<string>(nameof(LeftText)); }
            set { SetPropertyValue(nameof(LeftText), value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string RightText
        {
            get { return GetPropertyValue<string>(nameof(RightText)); }
            set { SetPropertyValue(nameof(RightText), value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>(nameof(Class)); }
            set { SetPropertyValue(nameof(Class), value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>(nameof(InvisibleMode)); }
            set { SetPropertyValue(nameof(InvisibleMode), value); }
        }

        /// <summary>
        /// Decides which properties appear in the property grid. BasedOn is read from the supplied
        /// property bag, but DescriptionLayout is read from this node itself.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Null when the variable is not inside a grid, which hides both load options.
            BaseGridNode grid = GetParent<BaseGridNode>();
            if (propertyName == nameof(LoadFromAttribute))
            {
                var basedOn = propertyBag.GetPropertyValue<BasedOnReference>(nameof(BasedOn));
                if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
                {
                    // Example: an attribute-based variable in a grid whose DataProvider is set
                    // returns false here, and true for LoadFromDataProvider below, so at most one
                    // of the two load options shows.
                    return grid != null && grid.DataProvider == null;
                }
                return false;
            }
            else if (propertyName == nameof(LoadFromDataProvider))
            {
                if (grid != null)
                {
                    return grid.DataProvider != null;
                }
                return false;
            }
            else if (propertyName == nameof(InviteMessage))
            {
                return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when it supplied a default in value; false tells the caller there is
        /// no computed default for that property.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
        {
            value = null;
            if (propertyName == nameof(Description))
            {
                var bo = properties.GetPropertyValue<BasedOnReference>(nameof(BasedOn));
                // No BasedOn yields an empty description rather than no default.
                if (bo == null)
                {
                    value = "";
                    return true;
                }
                if (bo.BasedOn == BasedOnType.Attribute)
                {
                    Attribute att =
                        (Attribute) KBObject.Get(FormDesignerPart.Model, bo.ObjKey);
                    // Attribute-based variables take the attribute's contextual title as their
                    // label text.
                    value = att.ContextualTitleProperty;
                    return true;
                }
                if (bo.BasedOn == BasedOnType.Domain)
                {
                    // Domain-based variables derive a label from the internal name: it is
                    // singularized, then a space is put at each lowercase-to-uppercase boundary.
                    // If ToSingular returns "CustomerName", the regex gives "Customer Name".
                    value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>(nameof(InternalName))), "([a-z])([A-Z])", "$1 $2");
                    return true;
                }
                value = null;
                return false;
            }
            else if (propertyName == nameof(Class))
            {
                // Only an AttributesNode parent supplies a default class; under any other parent
                // the result is false and no class default applies.
                value = Parent is AttributesNode
                    ? ((AttributesNode) Parent).DefaultAttributeClass
                    : null;
                return (value != null);
            }
            else if (propertyName == nameof(Enabled))
            {
                // Outside an AttributesNode, variables default to enabled.
                value = Parent is AttributesNode ? Parent is AttributesNode && ((AttributesNode) Parent).GetDefaultAttributeEnabledValue() : true;
                return true;
            }
            else if (propertyName == nameof(Readonly))
            {
                // Outside an AttributesNode, a variable defaults to read-only exactly when its
                // grandparent is a grid node.
                value = Parent is AttributesNode
                    ? ((AttributesNode) Parent).GetDefaultAttributeReadonlyValue()
                    : Parent.Parent is BaseGridNode;
                return true;
            }
            else if (propertyName == nameof(DescriptionLayout))
            {
                // Uses the AttributesNode ancestor found by GetParent rather than the direct
                // parent, so nested containers still inherit its DescriptionsLayout.
                var parent = GetParent<AttributesNode>();
                value = parent?.DescriptionsLayout;
                return (value != null);
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Builds this variable's layout fragment as an XML string. Each step rewrites or removes
        /// parts of a copied template table. Column styles are adjusted after the side-text and
        /// image cells have been handled, and the container gets its final control name last.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The layout root must contain this template table; without it the layout cannot be
            // built and a designer exception is raised.
            XmlNode tableNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
            if (tableNode == null)
            {
                throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
            }

            // The table is deep-copied into a fresh document, so the removals and renames below
            // never touch the shared template in layoutRoot.
            var table = new XmlDocument().ImportNode(tableNode, true);

            UpdateSideTextContent(table, "LeftText", LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(table, "RightText", RightText, GetControlNameFromId("RightText"));
            UpdateFieldContent(table);
            UpdateDescriptiveImage(table);
            UpdateColumnsProperty(table);
            SDLayoutHelper.SetProperty(table, "controlName", GetControlNameFromId("FieldContainer"));

            return table.OuterXml;
        }

        /// <summary>
        /// columnsStyle is read as four ';'-separated slots in the order image, left text, field,
        /// right text, so the value must have at least four entries. Only the slots whose cells
        /// survive are kept. Example: "a;b;c;d" with no images among the siblings, LeftText "Qty"
        /// and no RightText becomes "b;c".
        /// </summary>
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] == null)
            {
                return;
            }

            var info = tableNode.Attributes["columnsStyle"].Value.Split(';');
            List<string> styles = new List<string>();

            // The image slot is kept whenever any sibling has an image, matching
            // UpdateDescriptiveImage, which keeps the image cell in that case so fields in one
            // container stay aligned.
            if (AnySiblingContainsImage())
            {
                styles.Add(info[0]);
            }

            if (!string.IsNullOrEmpty(LeftText))
            {
                styles.Add(info[1]);
            }

            // The field column is always kept.
            styles.Add(info[2]);

            if (!string.IsNullOrEmpty(RightText))
            {
                styles.Add(info[3]);
            }

            var newValue = string.Join(";", styles.ToArray());

            tableNode.Attributes["columnsStyle"].Value = newValue;
        }

        /// <summary>
        /// With an image set, the template must provide the image control, which receives the image
        /// and its final control name. Without one, the image control is dropped.
        /// </summary>
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            XmlNode descriptiveImageNode = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

            if (DescriptiveImage != null)
            {
                if (descriptiveImageNode == null)
                {
                    throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists,
                        "DescriptiveImage"));
                }
                SDLayoutHelper.SetProperty(descriptiveImageNode, "image", DescriptiveImage);
                SDLayoutHelper.SetProperty(descriptiveImageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
                return;
            }

            if (descriptiveImageNode != null)
            {
                XmlNode cellNode = descriptiveImageNode.ParentNode;
                cellNode.RemoveChild(descriptiveImageNode);
                // The emptied cell is removed only when no sibling has an image either; otherwise
                // it stays as a blank cell so the column lines up with siblings that do show one.
                if (!AnySiblingContainsImage())
                {
                    cellNode.ParentNode.RemoveChild(cellNode);
                }
            }
        }

        /// <summary>
        /// Parent.Children includes this node too, so its own DescriptiveImage counts as well.
        /// Callers reach this only when it is null or when the result affects only column styles.
        /// </summary>
        private bool AnySiblingContainsImage()
        {
            return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => ((IDescriptiveImageNode)a).DescriptiveImage != null);
        }

        /// <summary>
        /// Gathers the data control's properties in a dictionary, then writes them onto the
        /// template's data element. Control-info entries are gathered first and the node's own
        /// settings after them.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> props = new Dictionary<string, object>();

            AddControlInfoToProperties(props);

            // The placeholder "&Variable" is replaced by the generated variable name. The lookup
            // below still finds the node because props are applied only after the search.
            SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
            SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
            SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);
            // A null Class is left out, so the template's own class attribute is not overwritten.
            if (Class != null)
            {
                SDLayoutHelper.SetProperty(ref props, "class", Class);
            }
            SDLayoutHelper.SetProperty(ref props, "visible", Visible);
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
            SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

            // The template marks the field with this placeholder attribute; a template without it
            // cannot be completed and throws.
            XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (dataNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }

            foreach (var item in props)
            {
                SDLayoutHelper.SetProperty(dataNode, item.Key, item.Value);
            }
        }

        /// <summary>
        /// Optional: a ControlInfoNode child, when present, adds control-specific entries to props.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            var controlInfoNode = GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
            {
                controlInfoNode.SetControlInfoProperties(props);
            }
        }

        /// <param name="controlName">After calling this method, the textblock is going to have controlName="controlName" property</param>
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            // An empty caption removes the text block together with its containing cell, which is
            // why UpdateColumnsProperty drops that side's column too.
            var textblockNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
            if (String.IsNullOrEmpty(content))
            {
                if (textblockNode != null)
                {
                    XmlNode newNode = textblockNode.ParentNode;
                    newNode.RemoveChild(textblockNode);
                    newNode.ParentNode.RemoveChild(newNode);
                }
               return;
            }
            // Non-empty text requires the template to contain the named text block.
            if (textblockNode == null)
            {
                throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists,
                    textblockControlName));
            }
            SDLayoutHelper.SetProperty(textblockNode, "caption", content);
            SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
        }

        /// <summary>
        /// In InviteMessage layout the description itself becomes the hint text, and the separate
        /// InviteMessage property is ignored.
        /// </summary>
        private string GetInviteMessage()
        {
            return (DescriptionLayout == DescriptionLayoutEnum.InviteMessage) ? Description : InviteMessage;
        }

        /// <summary>
        /// Maps the description layout to a label position. InviteMessage and None both hide the
        /// label, since in InviteMessage layout the description is shown as the hint instead.
        /// </summary>
        private LabelPositionEnum GetLabelPosition()
        {
            switch (DescriptionLayout)
            {
                case DescriptionLayoutEnum.Bottom:
                    return LabelPositionEnum.Bottom;
                case DescriptionLayoutEnum.InviteMessage:
                case DescriptionLayoutEnum.None:
                    return LabelPositionEnum.None;
                case DescriptionLayoutEnum.Left:
                    return LabelPositionEnum.Left;
                case DescriptionLayoutEnum.Right:
                    return LabelPositionEnum.Right;
                case DescriptionLayoutEnum.Top:
                    return LabelPositionEnum.Top;
                case DescriptionLayoutEnum.PlatformDefault:
                    return LabelPositionEnum.PlatformDefault;
                // Any layout value not listed above stops generation with an error naming the
                // value and this node.
                default:
                    throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
            }
        }

        #region Variable methods
        #region IVariablesGenerator Members
        /// <summary>
        /// Yields exactly one variable, with the id "Variable". It is typed from the domain when
        /// BasedOn is a domain, and from the attribute in every other case.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);

            if (BasedOn.BasedOn == BasedOnType.Domain)
            {
                // The 'as' casts leave the reference null when the loaded object is not of the
                // expected kind.
                variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            }
            else
            {
                variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }

            yield return new FormVariable(variable, "Variable");
        }
        #endregion

        /// <summary>
        /// Returns the code that loads the variable inside a grid, or an empty string when nothing
        /// applies, including grid types other than the two handled here.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder builder = new StringBuilder();

            if (GridType == GridType_Enum.BcGrid)
            {
                // In a BC grid only attribute-based variables with LoadFromAttribute set are
                // assigned. Example: variable "CustomerName" based on attribute CustomerName gives
                // "&CustomerName = CustomerName".
                if (BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    if (this.LoadFromAttribute)
                    {
                        var memberAttributeReference = new KBObjectReference(this.BasedOn.ObjKey);
                        builder.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), memberAttributeReference.GetName(this.FormDesignerPart.Model)));
                    }
                }

            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (LoadFromDataProvider)
                {
                    // The same {0} is used for the variable and the item member, so the data
                    // provider's item must have a member with the variable's name. Example:
                    // variable "CustomerName" with item variable "DPItem" gives "&CustomerName =
                    // &DPItem.CustomerName".
                    builder.AppendLine(String.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
            }

            return builder.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19986;
        }

        /// <summary>
        /// Exposes the node's InternalName through the IGridVariableNode interface.
        /// </summary>
        string IGridVariableNode.InternalName 
        {
            get
            {
                return this.InternalName;
            }
        }
        #endregion
    }
}
