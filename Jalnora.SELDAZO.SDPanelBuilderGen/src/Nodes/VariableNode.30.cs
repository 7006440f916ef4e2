/*
 * Describes one variable on a designer form and turns it into three things: a layout fragment, a
 * form variable and grid initialization code. GetLayout deep-copies the "FieldDefinitionTable"
 * template. It then fills or removes the side texts, the data field and the descriptive image, and
 * trims the table's column styles to match what is left. GetVariables declares the variable from
 * the domain or attribute named in BasedOn. InitializeGridVariable emits an assignment that loads
 * the variable from that attribute or from a data provider item. Property defaults and visibility
 * come from the node's position in the tree: an attributes parent, an enclosing grid and whether
 * that grid has a data provider.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using LanviRa.Utils;

using System;

using System.Linq;

using System.Xml;

using System.Text;

using System.Text.RegularExpressions;

using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.ObjectDesigner.Types;

using Jalnora.SELDAZO.ObjectDesigner.Interop;

using System.Collections.Generic;

using Artech.Genexus.Common.Parts;

using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

using Artech.Common.Helpers.Language;

using Artech.Udm.Framework;

using GenexusAttribute = Artech.Genexus.Common.Objects.Attribute;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids in these control and variable definitions are the same strings this class passes to
    /// GetControlNameFromId and GetVariableNameFromId. Each name template inserts the node's
    /// InternalName.
    /// </summary>
    [ControlDef("RightText", default(ControlType_Enum), ControlVisibilityType_Enum.Forced, "RightText_{InternalName}", false)]
    [ControlDef("LeftText", default(ControlType_Enum), ControlVisibilityType_Enum.Forced, "LeftText_{InternalName}", false)]
    [VariableDef("Variable", VariableVisibilityType_Enum.Forced, "{InternalName}", true)]
    [ControlDef("Variable", default(ControlType_Enum), ControlVisibilityType_Enum.Forced, "Var_{InternalName}", false)]
    [ControlDef("DescriptiveImage", default(ControlType_Enum), ControlVisibilityType_Enum.Forced, "DescriptiveImage_{InternalName}", false)]
    [IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
    [IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(Icons))]
    [ControlDef("FieldContainer", default(ControlType_Enum), ControlVisibilityType_Enum.Forced, "FieldContainer_{InternalName}", false)]
    [IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Icons))]
    [NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName",
        ImageProperties = "NoSkip:Visible:Required"
        )]
    public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
    {
        #region Properties
        /// <summary>
        /// Picks the tree icon from the Visible and NoSkip flags, so hidden or no-skip variables
        /// show a different icon.
        /// </summary>
        public override string ImageName
        {
            get
            {
                return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);
            }
        }
        /// <summary>
        /// Falls back to the base caption only while InternalName is empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;

                return InternalName;
            }
        }
        /// <summary>
        /// An explicitly set candidate name wins. Otherwise, a node based on a KB object proposes
        /// that object's name, and any other case uses the base candidate.
        /// </summary>
        public override string CandidateInternalName
        {
            get
            {
                if (!string.IsNullOrEmpty(_candidateInternalName))
                    return base.CandidateInternalName;
                if (BasedOn != null && BasedOn.BasedOn == BasedOnType.KbObject)
                {
                    return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey).Name;
                }
                return base.CandidateInternalName;
            }
        }
        /// <summary>
        /// Marked NotNull. GetVariables and InitializeGridVariable read BasedOn.BasedOn without a
        /// null check.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get
            {
                return base.GetPropertyValue<BasedOnReference>("BasedOn");
            }
            set
            {
                base.SetPropertyValue("BasedOn", value);
            }
        }
        /// <summary>
        /// Shown only under the conditions tested in IsVisibleProperty: inside a grid without a
        /// data provider, and based on a KB object. InitializeGridVariable reads it only for grids
        /// of type Other.
        /// </summary>
        [NodePropertyDefinition()]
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
                base.SetPropertyValue("LoadFromAttribute", value);
            }
        }
        /// <summary>
        /// Shown only inside a grid that has a data provider. InitializeGridVariable reads it only
        /// for DataProviderGrid.
        /// </summary>
        [NodePropertyDefinition()]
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
                base.SetPropertyValue("LoadFromDataProvider", value);
            }
        }
        /// <summary>
        /// When not set, its default is computed in GetDefaultValue from BasedOn and InternalName.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get
            {
                return base.GetPropertyValue<string>("Description");
            }
            set
            {
                base.SetPropertyValue("Description", value);
            }
        }
        /// <summary>
        /// When null, UpdateDescriptiveImage removes the image control from the layout copy.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        [NodePropertyDefinition()]
        public KBObjectReference DescriptiveImage
        {
            get
            {
                return base.GetPropertyValue<KBObjectReference>("DescriptiveImage");
            }

            set
            {
                base.SetPropertyValue("DescriptiveImage", value);
            }
        }
        /// <summary>
        /// Its default comes from the enclosing attributes node in GetDefaultValue.
        /// GetLabelPosition maps it to the data field's label position.
        /// </summary>
        [Category("Form")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver()]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get
            {
                return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
            }
            set
            {
                base.SetPropertyValue("DescriptionLayout", value);
            }
        }
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Visible
        {
            get
            {
                return base.GetPropertyValue<bool>("Visible");
            }
            set
            {
                base.SetPropertyValue("Visible", value);
            }
        }
        [NodePropertyDefinition()]
        [DefaultValue(false)]
        [Category("Form")]
        public bool NoSkip
        {
            get
            {
                return base.GetPropertyValue<bool>("NoSkip");
            }
            set
            {
                base.SetPropertyValue("NoSkip", value);
            }
        }
        /// <summary>
        /// The default depends on the attributes parent, or on whether the grandparent is a grid.
        /// </summary>
        [NodePropertyDefinition()]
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
                base.SetPropertyValue("Readonly", value);
            }
        }
        [Category("Form")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Enabled
        {
            get
            {
                return base.GetPropertyValue<bool>("Enabled");
            }
            set
            {
                base.SetPropertyValue("Enabled", value);
            }
        }
        /// <summary>
        /// Hidden when DescriptionLayout is InviteMessage. In that case Description itself is used
        /// as the invite message, so this value is ignored.
        /// </summary>
        [NodePropertyDefinition()]
        [DefaultValue("")]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        public string InviteMessage
        {
            get
            {
                return base.GetPropertyValue<string>("InviteMessage");
            }
            set
            {
                base.SetPropertyValue("InviteMessage", value);
            }
        }
        /// <summary>
        /// An empty value removes the left text cell and its column from the generated layout.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Form")]
        public string LeftText
        {
            get
            {
                return base.GetPropertyValue<string>("LeftText");
            }
            set
            {
                base.SetPropertyValue("LeftText", value);
            }
        }
        /// <summary>
        /// An empty value removes the right text cell and its column from the generated layout.
        /// </summary>
        [NodePropertyDefinition()]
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
                base.SetPropertyValue("RightText", value);
            }
        }
        /// <summary>
        /// Written to the layout only when not null.
        /// </summary>
        [NodePropertyDefinition()]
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
                base.SetPropertyValue("Class", value);
            }
        }
				
        [NodePropertyDefinition()]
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
                base.SetPropertyValue("InvisibleMode", value);
            }
        }
        #endregion
        #region IIsVisibleProperty interface
        /// <summary>
        /// The grid is looked up once and shared by the grid-related cases. Any property not listed
        /// is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName,
            Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            BaseGridNode grid = base.GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "LoadFromAttribute":
                    // BasedOn is read from the property bag passed in, not from this node's stored
                    // value, so it reflects the values being edited.
                    BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (grid != null && basedOn != null && basedOn.BasedOn == BasedOnType.KbObject)
                        return grid.DataProvider == null;
                    else
                        return false;

                case "LoadFromDataProvider":
                    return grid != null && grid.DataProvider != null;
                case "InviteMessage":
                    // Returns false exactly when the description is already shown as the invite
                    // message.
                    return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;

                default:
                    return true;
            }
        }
        #endregion IIsVisibleProperty interface
        #region INodeGetDefaultValue interface methods
        /// <summary>
        /// Returns true when a default was produced into value. Returns false to leave the property
        /// without a computed default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                case "Description":
                    {
                        BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                        // A missing BasedOn gives an empty description rather than failing.
                        if (basedOn == null)
                        {
                            value = "";
                            return true;
                        }
                        if (basedOn.BasedOn == BasedOnType.KbObject)
                        {
                            // Assumes a KB-object base is an attribute, because the cast is
                            // direct, and uses its contextual title.
                            GenexusAttribute att = (GenexusAttribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
                            value = att.ContextualTitleProperty;
                            return true;
                        }
                        if (basedOn.BasedOn == BasedOnType.Domain)
                        {
                            // Builds a label from the node name: singularize, then insert a space
                            // at each lowercase-to-uppercase boundary. For example, a singular
                            // form of "CustomerName" becomes "Customer Name".
                            value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")),
                                "([a-z])([A-Z])", "$1 $2");
                            return true;
                        }
                    }
                    // Other BasedOn kinds fall through to return false.
                    break;
                case "Class":
                    {
                        // Only a direct AttributesNode parent supplies a class. Otherwise value
                        // stays null and no default is reported.
                        if (Parent is AttributesNode)
                        {
                            value = ((AttributesNode)Parent).DefaultAttributeClass;
                        }
                        return value != null;
                    }
                case "Enabled":
                    {
                        if (Parent is AttributesNode)
                        {
                            value = ((AttributesNode)Parent).GetDefaultAttributeEnabledValue();
                            return true;
                        }
                        // Outside an attributes parent, a variable is enabled by default.
                        value = true;
                    }
                    return true;
                case "Readonly":
                    {
                        if (Parent is AttributesNode)
                        {
                            value = ((AttributesNode)Parent).GetDefaultAttributeReadonlyValue();
                            return true;
                        }
                        // Outside an attributes parent, it is read-only by default only when its
                        // grandparent is a grid.
                        value = (Parent.Parent != null && (Parent.Parent is BaseGridNode));
                    }
                    return true;
                case "DescriptionLayout":
                    {
                        // Unlike Class, this uses GetParent rather than the direct Parent. A null
                        // result means no default is reported.
                        AttributesNode attributesNode = base.GetParent<AttributesNode>();
                        if (attributesNode != null)
                        {
                            value = attributesNode.DescriptionsLayout;
                        }
                        return value != null;
                    }
            }
            return false;
        }
        #endregion
        #region ISDLayoutGenerator interface methods
        /// <summary>
        /// The template table is deep-imported into a new document, so every edit below works on a
        /// copy and leaves layoutRoot untouched.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode result = null;
            XmlNode fieldContainerNode = null;

            result = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

            // The template must contain a table with controlName "FieldDefinitionTable". Otherwise
            // generation stops with a designer exception.
            if (result == null)
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

            fieldContainerNode = new XmlDocument().ImportNode(result, true);

            // Side texts and the image are removed before UpdateColumnsProperty runs. That method
            // drops the matching column styles using the same conditions, so cells and columns
            // stay aligned.
            UpdateSideTextContent(fieldContainerNode, "LeftText", LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(fieldContainerNode, "RightText", RightText, GetControlNameFromId("RightText"));
            UpdateFieldContent(fieldContainerNode);
            UpdateDescriptiveImage(fieldContainerNode);
            UpdateColumnsProperty(fieldContainerNode);

            // The copied table is renamed with this node's field-container control name before
            // being serialized.
            SDLayoutHelper.SetProperty(fieldContainerNode, "controlName", GetControlNameFromId("FieldContainer"));
            return fieldContainerNode.OuterXml;
        }
        /// <summary>
        /// Expects columnsStyle to hold four entries in the order image, left text, field, right
        /// text, and keeps only those in use. For example, "a;b;c;d" with no image on any sibling,
        /// LeftText set and RightText empty becomes "b;c".
        /// </summary>
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] == null)
                return;

            string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(';');
            List<string> newColumns = new List<string>();
            // The image column is kept whenever any sibling has an image, not just this node, so
            // fields in the same container keep the same column layout.
            if (AnySiblingContainsImage())
                newColumns.Add(columns[0]);
            if (!string.IsNullOrEmpty(LeftText))
                newColumns.Add(columns[1]);
            // The field column is always kept.
            newColumns.Add(columns[2]);
            if (!string.IsNullOrEmpty(RightText))
                newColumns.Add(columns[3]);

            string columnsStyle = string.Join(";", newColumns.ToArray());

            tableNode.Attributes["columnsStyle"].Value = columnsStyle;
        }

        /// <summary>
        /// Either removes the image control or points it at DescriptiveImage and renames it.
        /// </summary>
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            XmlNode imageNode = tableNode
                .SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

            if (DescriptiveImage == null)
            {
                if (imageNode != null)
                {
                    XmlNode imageParent = imageNode.ParentNode;
                    imageParent.RemoveChild(imageNode);
                    // The image's parent cell is removed only when no sibling has an image. This
                    // matches the image column kept by UpdateColumnsProperty.
                    if (!AnySiblingContainsImage())
                        imageParent.ParentNode.RemoveChild(imageParent);
                }
                return;
            }
            else
            {
                // With an image set, the template must contain the "DescriptiveImage" image
                // control, or a designer exception is thrown.
                if (imageNode == null)
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

                SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
                SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
            }
        }

        /// <summary>
        /// Parent.Children includes this node, so its own DescriptiveImage counts too.
        /// </summary>
        private bool AnySiblingContainsImage()
        {
            // Only children that implement IDescriptiveImageNode are considered. Any one with a
            // non-null image makes the result true.
            return Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        /// <summary>
        /// Gathers all field settings into a dictionary first, starting with any control-info
        /// child's properties. It then writes each entry onto the template's data element.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            AddControlInfoToProperties(properties);
            // Binds the field to this node's generated variable name with the "&" variable prefix.
            SDLayoutHelper.SetProperty(ref properties, "attribute", "&" + GetVariableNameFromId("Variable"));
            SDLayoutHelper.SetProperty(ref properties, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref properties, "labelCaption", Description);
            SDLayoutHelper.SetProperty(ref properties, "readonly", Readonly);
            // A null Class is skipped, so the template's class, if any, is left as it was.
            if (Class != null)
                SDLayoutHelper.SetProperty(ref properties, "class", Class);
            SDLayoutHelper.SetProperty(ref properties, "visible", Visible);
            SDLayoutHelper.SetProperty(ref properties, "invisibleMode", InvisibleMode);
            SDLayoutHelper.SetProperty(ref properties, "enabled", Enabled);
            SDLayoutHelper.SetProperty(ref properties, "inviteMessage", GetInviteMessage());

            // The template field is found by its placeholder attribute "&Variable". This must
            // happen before the attribute is overwritten with the real name.
            XmlNode fieldNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (fieldNode == null)
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

            foreach (var item in properties)
            {
                SDLayoutHelper.SetProperty(fieldNode, item.Key, item.Value);
            }

        }

        /// <summary>
        /// Does nothing when the node has no ControlInfoNode child.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
            {
                controlInfoNode.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// An empty content removes both the textblock and its parent cell. Non-empty content
        /// requires the textblock to exist, and it receives the caption and the real control name.
        /// </summary>
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode textblockNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
            XmlNode parent = null;
            if (string.IsNullOrEmpty(content))
            {
                if (textblockNode != null)
                {
                    parent = textblockNode.ParentNode;
                    parent.RemoveChild(textblockNode);
                    // Assumes the textblock's parent has a parent of its own.
                    parent.ParentNode.RemoveChild(parent);
                }
            }
            else
            {
                if (textblockNode == null)
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));

                SDLayoutHelper.SetProperty(textblockNode, "caption", content);
                SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
            }
        }

        /// <summary>
        /// With the InviteMessage layout, Description doubles as the invite message. Otherwise the
        /// explicit InviteMessage is used.
        /// </summary>
        private string GetInviteMessage()
        {
            return DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? Description : InviteMessage;
        }
        /// <summary>
        /// InviteMessage and None both give no label, since the description is either shown inside
        /// the field or not at all. An unknown layout value throws, naming the node.
        /// </summary>
        private LabelPositionEnum GetLabelPosition()
        {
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
                    throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
            }
        }
        #endregion
        #region IVariablesGenerator interface methods
        /// <summary>
        /// An iterator, so KB lookups run only when the sequence is enumerated. It yields exactly
        /// one variable with id "Variable".
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            switch (BasedOn.BasedOn)
            {
                case BasedOnType.Domain:
                    {
                        var gxVariable = new Jalnora.Genexus.Common.Variable(varPart);
                        // An as-cast, so a referenced object that is not a domain leaves
                        // DomainBasedOn null.
                        gxVariable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                        yield return new FormVariable(gxVariable, "Variable");
                        break;
                    }
                // Every BasedOn kind other than Domain is treated as an attribute reference. The
                // as-cast yields null when the object is not an attribute.
                default:
                    {
                        var gxVariable = new Jalnora.Genexus.Common.Variable(varPart);
                        gxVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as GenexusAttribute;
                        yield return new FormVariable(gxVariable, "Variable");
                        break;
                    }
            }
        }
        #endregion
        /// <summary>
        /// Returns initialization lines for this variable inside a grid, or an empty string when
        /// nothing applies.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder result = new StringBuilder();

            switch (GridType)
            {
                case GridType_Enum.Other:
                    // For a plain grid, emits "&Var = AttrName", which loads the variable from the
                    // attribute it is based on. This happens only when LoadFromAttribute is set.
                    if (BasedOn.BasedOn == BasedOnType.KbObject && LoadFromAttribute)
                    {
                        result.AppendLine(string.Format("&{0} = {1}", GetVariableNameFromId("Variable"),
                             new KBObjectReference((EntityKey)this.BasedOn.ObjKey).GetName(this.FormDesignerPart.Model)));
                    }
                    break;
                case GridType_Enum.DataProviderGrid:
                    if (LoadFromDataProvider)
                        result.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                    break;
            }

            return result.ToString();
        }
        public override int GetHelpPageId()
        {
            return 19986;
        }

        #region IGridVariableNode
        /// <summary>
        /// Explicit interface implementation that exposes the node's InternalName through
        /// IGridVariableNode.
        /// </summary>
        string IGridVariableNode.InternalName
        {
            get
            {
                return InternalName;
            }
        }
        #endregion
    }
}
