/*
 * Defines the designer node for one form variable and produces three outputs from it: a variable
 * declaration built from its BasedOn reference, a layout fragment copied from a template table and
 * filled from the node's properties, and assignment code used when a grid loads its rows. Property
 * defaults and property visibility come from GetDefaultValue and IsVisibleProperty, which read the
 * parent chain (an attributes node or a grid) and the BasedOn value. GetLayout copies the
 * template, rewrites or drops the side texts and the descriptive image, fills the data element,
 * then trims columnsStyle from the same properties that decided what was dropped.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Common.Helpers.Language;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers;
using BasedOnReference = Jalnora.SELDAZO.Common.Types.BasedOnReference;
using BasedOnType = Jalnora.SELDAZO.Common.Types.BasedOnType;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each ControlDef id and the VariableDef id below must match the ids passed to
    /// GetControlNameFromId and GetVariableNameFromId in this class, because those calls turn an id
    /// such as "LeftText" into the per-node name built from the pattern, for example
    /// "LeftText_{InternalName}".
    /// </summary>
    [NodeDefinition("Variable", false, "Variable", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "ElementRelativePosition:Visible:Required")]
    [ControlDef("FieldContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.BuiltIn, "FieldContainer_{InternalName}", false)]
    [ControlDef("DescriptiveImage", ControlType_Enum.Container, ControlVisibilityType_Enum.BuiltIn, "DescriptiveImage_{InternalName}", false)]
    [ControlDef("LeftText", ControlType_Enum.Container, ControlVisibilityType_Enum.BuiltIn, "LeftText_{InternalName}", false)]
    [ControlDef("RightText", ControlType_Enum.Container, ControlVisibilityType_Enum.BuiltIn, "RightText_{InternalName}", false)]
    [ControlDef("Variable", ControlType_Enum.Container, ControlVisibilityType_Enum.BuiltIn, "Var_{InternalName}", false)]
    [VariableDef("Variable", VariableVisibilityType_Enum.BuiltIn, "{InternalName}", true)]
    [ChildDefinition(typeof(ControlInfoNode), false, true)]
    [IconDef("NoSkipVar")]
    [IconDef("InvisibleVar")]
    [IconDef("Variable")]
    public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, INoSkip, ISDLayoutGenerator, IGridVariableNode, IDescriptiveImageNode
    {
        /// <summary>
        /// The template table that GetLayout copies has this controlName; if the layout root has no
        /// such table, GetLayout throws.
        /// </summary>
        const string _fieldDefinitionTableLayoutControlName = "FieldDefinitionTable";
        /// <summary>
        /// This value is used in three ways: as the controlName of the textblock in the template,
        /// as the control id for the generated name, and as the property key under which LeftText
        /// is stored.
        /// </summary>
        const string _fieldDefinitionLeftTextLayoutControlName = "LeftText";
        const string _fieldDefinitionRightTextLayoutControlName = "RightText";
        /// <summary>
        /// This value is shared in the same way by the template image's controlName, the control id
        /// and the storage key of the DescriptiveImage property.
        /// </summary>
        const string _descriptiveImage = "DescriptiveImage";

        /// <summary>
        /// These are the control ids used when asking for generated control names; LeftText,
        /// RightText and DescriptiveImage reuse the constants above so that template lookup and
        /// naming stay in step.
        /// </summary>
        internal static class ControlsId
        {
            public const string Variable = "Variable";
            public const string DescriptiveImage = _descriptiveImage;
            public const string LeftText = _fieldDefinitionLeftTextLayoutControlName;
            public const string RightText = _fieldDefinitionRightTextLayoutControlName;
            public const string FieldContainer = "FieldContainer";
        }

        /// <summary>
        /// Only one variable is generated per node, and this is its internal id; GetVariables and
        /// InitializeGridVariable both resolve the real name through it.
        /// </summary>
        internal static class VariablesInternalId
        {
            public const string Variable = "Variable";
        }

        public VariableNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {            
        }

        public override string ImageName
        {
            get
            {
                // The icon depends only on Visible and NoSkip; the other two arguments are fixed
                // at false.
                return IconHelper.GetIconNameFromProperties(false, this.Visible, this.NoSkip, false);
            }
        }

        public override string InternalCaption
        {
            get
            {
                // Before a name is assigned, the caption falls back to the base caption rather
                // than showing an empty string.
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                return InternalName;
            }
        }

        public override string CandidateInternalName
        {
            get
            {
                // While no name has been chosen explicitly, a variable based on an attribute
                // proposes that attribute's name; a domain-based variable or an explicit choice
                // falls through to the base behaviour.
                if (!IsCandidateInternalNameSet && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
                    return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey).Name;
                return base.CandidateInternalName;
            }
        }

        /// <summary>
        /// NotNull matters here because GetVariables and InitializeGridVariable read
        /// BasedOn.BasedOn without a null check.
        /// </summary>
        [NodePropertyDefinition(NotNull=true)]
        public BasedOnReference BasedOn
        {
            get { return base.GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { base.SetPropertyValue("BasedOn", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
        public bool LoadFromAttribute
        {
            get { return base.GetPropertyValue<bool>("LoadFromAttribute"); }
            set { base.SetPropertyValue("LoadFromAttribute", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool LoadFromDataProvider
        {
            get { return base.GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { base.SetPropertyValue("LoadFromDataProvider", value); }
        }

        /// <summary>
        /// The default comes from GetDefaultValue, and the resolver argument lists the changes
        /// (name, parent, BasedOn) after which that default is looked up again.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get { return base.GetPropertyValue<string>("Description"); }
            set { base.SetPropertyValue("Description", value); }
        }

        [KBObjectReferenceSettings(typeof(Image))]
        [NodePropertyDefinition]
        public KBObjectReference DescriptiveImage
        {
            get { return base.GetPropertyValue<KBObjectReference>(_descriptiveImage); }
            set { base.SetPropertyValue(_descriptiveImage, value); }
        }

        /// <summary>
        /// When this is InviteMessage, the label is hidden and Description is shown as the invite
        /// text instead; see GetInviteMessage and GetLabelPosition.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver]
        [Category("Form")]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { base.SetPropertyValue("DescriptionLayout", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Visible
        {
            get { return base.GetPropertyValue<bool>("Visible"); }
            set { base.SetPropertyValue("Visible", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Form")]
        public bool NoSkip
        {
            get { return base.GetPropertyValue<bool>("NoSkip"); }
            set { base.SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// The default depends on where the node sits: it comes from an attributes parent if there
        /// is one, or otherwise from whether the grandparent is a grid.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [Category("Form")]
        public bool Readonly
        {
            get { return base.GetPropertyValue<bool>("Readonly"); }
            set { base.SetPropertyValue("Readonly", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [Category("Form")]
        public bool Enabled
        {
            get { return base.GetPropertyValue<bool>("Enabled"); }
            set { base.SetPropertyValue("Enabled", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        [Category("Form")]
        public string InviteMessage
        {
            get { return base.GetPropertyValue<string>("InviteMessage"); }
            set { base.SetPropertyValue("InviteMessage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public string LeftText
        {
            get { return base.GetPropertyValue<string>(_fieldDefinitionLeftTextLayoutControlName); }
            set { base.SetPropertyValue(_fieldDefinitionLeftTextLayoutControlName, value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public string RightText
        {
            get { return base.GetPropertyValue<string>(_fieldDefinitionRightTextLayoutControlName); }
            set { base.SetPropertyValue(_fieldDefinitionRightTextLayoutControlName, value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [Category("Appearance")]
        public ClassType Class
        {
            get { return base.GetPropertyValue<ClassType>("Class"); }
            set { base.SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { base.SetPropertyValue("InvisibleMode", value); }
        }

        /// <summary>
        /// Each property is resolved against the enclosing grid found by GetParent; any property
        /// not listed is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            var grid = this.GetParent<BaseGridNode>();
            
            switch (propertyName)
            {
                // Loading from an attribute is offered only for attribute-based variables inside a
                // grid that has no data provider; for example, a domain-based variable or a
                // variable outside any grid hides it.
                case "LoadFromAttribute":
                    // BasedOn is read from the property bag, not from this node, so the answer
                    // follows the values being edited.
                    var basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
                        return false;

                    if (grid != null)
                        return grid.DataProvider == null;

                    return false;
                case "LoadFromDataProvider":
                    // This is the other side of the grid case above: inside a grid with a data
                    // provider, this option is shown instead of LoadFromAttribute.
                    if (grid != null)
                        return grid.DataProvider != null;
                    return false;
                case "InviteMessage":
                    // When the description already serves as the invite message, a separate
                    // InviteMessage value would be ignored by GetInviteMessage, so it is hidden.
                    return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
                default:
                    return true;
            }
        }

        /// <summary>
        /// The method returns true when it supplies a default in value; false tells the caller that
        /// no default is available for this property.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case "Description":
                    // With no BasedOn the default description is an empty string; with a BasedOn
                    // that is neither an attribute nor a domain, the break leads to returning
                    // false.
                    var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (basedOn != null)
                    {
                        if (basedOn.BasedOn == BasedOnType.Attribute)
                        {
                            var attr = (Artech.Genexus.Common.Objects.Attribute) KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
                            // Attribute-based variables take the attribute's contextual title as
                            // their label.
                            value = attr.ContextualTitleProperty;
                            return true;
                        }
                        if (basedOn.BasedOn == BasedOnType.Domain)
                        {
                            // The regex puts a space at every lower-to-upper case boundary, so a
                            // singular form such as "FirstName" becomes "First Name".
                            value = Regex.Replace(properties.GetPropertyValue<string>("InternalName").ToSingular(), "([a-z])([A-Z])", "$1 $2");
                            return true;
                        }
                        break;
                    }
                    value = string.Empty;
                    return true;
                case "Class":
                    // A class default exists only under a direct AttributesNode parent whose
                    // default class is not null; in every other case false is returned.
                    if (Parent is AttributesNode)
                        value = (Parent as AttributesNode).DefaultAttributeClass;
                    return (value != null);
                case "Enabled":
                    if (Parent is AttributesNode)
                        value = (Parent as AttributesNode).GetDefaultAttributeEnabledValue();
                    else
                        value = true;
                    return true;
                case "Readonly":
                    if (Parent is AttributesNode)
                        value = (Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
                    else
                        value = Parent.Parent != null ? Parent.Parent is BaseGridNode : false;
                    return true;
                case "DescriptionLayout":
                    // Unlike the cases above, this looks up an AttributesNode through GetParent
                    // instead of testing the direct parent.
                    var parentAttributesNode = this.GetParent<AttributesNode>();
                    if (parentAttributesNode != null)
                        value = parentAttributesNode.DescriptionsLayout;
                    return (value != null);
            }
            
            value = null;
            return false;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The template table is located anywhere under the layout root by its controlName.
            XmlNode tableNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", _fieldDefinitionTableLayoutControlName));
            if (tableNode == null)
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, _fieldDefinitionTableLayoutControlName));

            // ImportNode makes a deep copy owned by a new document, so the edits below change only
            // the copy and leave the template intact.
            XmlNode res = new XmlDocument().ImportNode(tableNode, true);

            // Side texts are rewritten with this node's captions and names, or removed together
            // with their containers when their text is empty.
            this.UpdateSideTextContent(res, _fieldDefinitionLeftTextLayoutControlName, this.LeftText, this.GetControlNameFromId(_fieldDefinitionLeftTextLayoutControlName));
            this.UpdateSideTextContent(res, _fieldDefinitionRightTextLayoutControlName, this.RightText, this.GetControlNameFromId(_fieldDefinitionRightTextLayoutControlName));
            UpdateFieldContent(res);
            UpdateDescriptiveImage(res);
            // Columns are trimmed last, after the texts and the image have been handled; the
            // column choice rests on the same properties that decided those removals.
            UpdateColumnsProperty(res);
            // The copied table itself is renamed so that each variable's container gets its own
            // control name.
            SDLayoutHelper.SetProperty(res, "controlName", this.GetControlNameFromId(VariableNode.ControlsId.FieldContainer));

            return res.OuterXml;
        }

        /// <summary>
        /// The four entries of columnsStyle are read by position as image, left text, field and
        /// right text, and the field column is always kept. For example, "a;b;c;d" with no image on
        /// any sibling, a left text and no right text becomes "b;c".
        /// </summary>
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] != null)
            {
                string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(';');
                List<string> newColumnsStyle = new List<string>();
                // The image column stays while any sibling has an image, even when this node has
                // none, so that fields under the same parent keep aligned columns.
                if (this.AnySiblingContainsImage())
                {
                    newColumnsStyle.Add(columns[0]);
                }
                if (!string.IsNullOrEmpty(this.LeftText))
                {
                    newColumnsStyle.Add(columns[1]);
                }
                newColumnsStyle.Add(columns[2]);
                if (!string.IsNullOrEmpty(this.RightText))
                {
                    newColumnsStyle.Add(columns[3]);
                }
                string newValue = string.Join(";", newColumnsStyle.ToArray());
                tableNode.Attributes["columnsStyle"].Value = newValue;
            }
        }

        /// <summary>
        /// A set DescriptiveImage requires an image element in the template and fills in its image
        /// and control name; an unset one removes the element if the template has it.
        /// </summary>
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            XmlNode imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", _descriptiveImage));
            if (DescriptiveImage != null)
            {
                if (imageNode == null)
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, _descriptiveImage));

                SDLayoutHelper.SetProperty(imageNode, "image", this.DescriptiveImage);
                SDLayoutHelper.SetProperty(imageNode, "controlName", this.GetControlNameFromId(_descriptiveImage));
            }
            else if (imageNode != null)
            {
                XmlNode descriptiveImageContainer = imageNode.ParentNode;
                descriptiveImageContainer.RemoveChild(imageNode);
                // The image's container is also dropped, but only when no sibling shows an image;
                // this matches the column kept by UpdateColumnsProperty. This node itself does not
                // count here because its DescriptiveImage is null in this branch.
                if (!AnySiblingContainsImage())
                    descriptiveImageContainer.ParentNode.RemoveChild(descriptiveImageContainer);
            }
        }

        private bool AnySiblingContainsImage()
        {
            // The search covers every child of the parent, this node included, that implements
            // IDescriptiveImageNode.
            return (this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null));
        }

        private void UpdateFieldContent(XmlNode tableNode)
        {
            #region Prepare control properties
            // All data-element settings are gathered in this dictionary first and then written
            // onto the data node in a single loop.
            Dictionary<string, object> controlProps = new Dictionary<string, object>();

            // Settings from a child ControlInfoNode, if there is one, go into the dictionary
            // before this node's own values.
            AddControlInfoToProperties(controlProps);

            // The data element is bound to the generated variable name, with the "&" prefix added
            // to the name.
            SDLayoutHelper.SetProperty(ref controlProps, "attribute", "&" + this.GetVariableNameFromId(VariableNode.VariablesInternalId.Variable));
            SDLayoutHelper.SetProperty(ref controlProps, "labelPosition", this.GetLabelPosition());
            SDLayoutHelper.SetProperty(ref controlProps, "labelCaption", this.Description);
            SDLayoutHelper.SetProperty(ref controlProps, "readonly", this.Readonly);
            // The class is written only when one is set, so the template's value stays in place
            // otherwise.
            if (this.Class != null)
                SDLayoutHelper.SetProperty(ref controlProps, "class", this.Class);
            SDLayoutHelper.SetProperty(ref controlProps, "visible", this.Visible);
            SDLayoutHelper.SetProperty(ref controlProps, "invisibleMode", this.InvisibleMode);
            SDLayoutHelper.SetProperty(ref controlProps, "enabled", this.Enabled);
            SDLayoutHelper.SetProperty(ref controlProps, "inviteMessage", this.GetInviteMessage());
            #endregion
            #region Setting data properties
            // The template marks the field with the placeholder attribute "&Variable", which the
            // attribute setting above then replaces with the real variable.
            XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (dataNode == null)
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            
            foreach (KeyValuePair<string, object> item in controlProps)
                SDLayoutHelper.SetProperty(dataNode, item.Key, item.Value);
            #endregion
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
            if (null != controlInfoNode)
            {
                controlInfoNode.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// textblockControlName is the controlName used in the template, and controlName is the
        /// generated name written into the copy.
        /// </summary>
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode textblockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
            if (!string.IsNullOrEmpty(content))
            {
                if (textblockNode == null)
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

                SDLayoutHelper.SetProperty(textblockNode, "caption", content);
                SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
            }
            else if (textblockNode != null)
            {
                XmlNode sideTextContainer = textblockNode.ParentNode;
                sideTextContainer.RemoveChild(textblockNode);
                // Both the textblock and its container are removed, so an empty side text leaves
                // no empty cell behind.
                sideTextContainer.ParentNode.RemoveChild(sideTextContainer);
            }
        }

        private string GetInviteMessage()
        {
            // In InviteMessage layout the description serves as the invite text and InviteMessage
            // is ignored.
            if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                return Description;
            return InviteMessage;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            // Each description layout maps to the label position with the same name, except
            // InviteMessage, which maps to None because its text goes to the invite message
            // instead; any unlisted value throws, naming the layout and the node.
            switch (DescriptionLayout)
            {
                case DescriptionLayoutEnum.Bottom:
                    return LabelPositionEnum.Bottom;
                case DescriptionLayoutEnum.Left:
                    return LabelPositionEnum.Left;
                case DescriptionLayoutEnum.None:
                case DescriptionLayoutEnum.InviteMessage:
                    return LabelPositionEnum.None;
                case DescriptionLayoutEnum.Right:
                    return LabelPositionEnum.Right;
                case DescriptionLayoutEnum.Top:
                    return LabelPositionEnum.Top;
                case DescriptionLayoutEnum.PlatformDefault:
                    return LabelPositionEnum.PlatformDefault;
                default:
                    throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
            }
        }

        /// <summary>
        /// Exactly one variable is yielded. Its type comes from the domain or the attribute named
        /// by BasedOn, and it is registered under the internal id that GetVariableNameFromId
        /// resolves.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            #region Create variable
            Variable var = new Variable(varPart);
            // The "as" casts give null when the referenced object is not of that kind, and that
            // null is then assigned to the based-on property.
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
                var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Artech.Genexus.Common.Objects.Domain;
            else
                var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Artech.Genexus.Common.Objects.Attribute;            
            #endregion

            yield return new FormVariable(var, VariableNode.VariablesInternalId.Variable);
        }

        /// <summary>
        /// The method returns assignment lines for the grid's load code, or an empty string for
        /// grid types not handled here or when loading is turned off.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder sb = new StringBuilder();
            switch (GridType)
            {
                case GridType_Enum.DataProviderGrid:
                    if (this.LoadFromDataProvider)
                        sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId(VariableNode.VariablesInternalId.Variable), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                    break;
                case GridType_Enum.WithoutBaseTableForEachInfered:
                    // Without a data provider, the variable takes the value of its based-on
                    // attribute, for example "&Price = Price", but only when LoadFromAttribute is
                    // set.
                    if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
                    {
                        KBObjectReference kbr = new KBObjectReference(this.BasedOn.ObjKey);
                        sb.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId(VariableNode.VariablesInternalId.Variable), kbr.GetName(this.FormDesignerPart.Model)));
                    }
                    break;
            }
            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19986;
        }

        /// <summary>
        /// The explicit interface implementation exposes the node's InternalName through
        /// IGridVariableNode.
        /// </summary>
        string IGridVariableNode.InternalName
        {
            get { return this.InternalName; }
        }
    }
}
