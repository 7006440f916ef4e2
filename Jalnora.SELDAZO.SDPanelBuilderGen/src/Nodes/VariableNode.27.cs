/*
 * Defines the designer node for one variable field in a panel layout. Each property is kept in the
 * node's property bag, and the resolver attributes route its visibility and defaults through
 * IsVisibleProperty and GetDefaultValue. GetLayout copies the "FieldDefinitionTable" template and
 * edits the copy in a fixed order: side texts, the data element, the descriptive image, column
 * styles and the container name. GetVariables yields the one form variable, based on the attribute
 * or domain that BasedOn points to. InitializeGridVariable writes the assignment that loads the
 * variable in a grid. Many results depend on the parent, grandparent and sibling nodes, so they
 * change with the node's place in the tree.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Entities;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Helpers.Language;
    using Artech.Common.Properties;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Entities;
    using Jalnora.SELDAZO.Common.ExternalReferences;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
    using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Grid;
    using Artech.Packages.Patterns;
    using LanviRa.Resources;
    using Attribute = Artech.Genexus.Common.Objects.Attribute;

    /// <summary>
    /// The ids that the code below passes to GetControlNameFromId ("FieldContainer", "LeftText",
    /// "RightText", "DescriptiveImage") and to GetVariableNameFromId ("Variable") match the names
    /// declared in these attributes.
    /// </summary>
    [ControlDef("FieldContainer", ControlType_Enum.Cell, ControlVisibilityType_Enum.VisibleInLayout, "FieldContainer_{InternalName}", false), NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
    [IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons)), IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(LanviRa.Resources.Icons)), IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [ControlDef("LeftText", ControlType_Enum.Cell, ControlVisibilityType_Enum.VisibleInLayout, "LeftText_{InternalName}", false), ControlDef("RightText", ControlType_Enum.Cell, ControlVisibilityType_Enum.VisibleInLayout, "RightText_{InternalName}", false), ControlDef("DescriptiveImage", ControlType_Enum.Cell, ControlVisibilityType_Enum.VisibleInLayout, "DescriptiveImage_{InternalName}", false), ControlDef("Variable", ControlType_Enum.Cell, ControlVisibilityType_Enum.VisibleInLayout, "Var_{InternalName}", false)]
    [VariableDef("Variable", VariableVisibilityType_Enum.Visible, "{InternalName}", true)]
    public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
    {
        /// <summary>
        /// GetVariables and InitializeGridVariable read BasedOn.BasedOn with no null check, so they
        /// rely on this NotNull rule. IsVisibleProperty and GetDefaultValue still handle a null
        /// BasedOn read from the property bag.
        /// </summary>
        [NodePropertyDefinition(NotNull=true)]
        public BasedOnReference BasedOn
        {
            get
            {
                return GetPropertyValue<BasedOnReference>("BasedOn");
            }
            set
            {
                SetPropertyValue("BasedOn", value);
            }
        }

        /// <summary>
        /// Shown only for an attribute-based variable inside a grid that has no DataProvider (see
        /// IsVisibleProperty). It is read by InitializeGridVariable for BcGrid grids.
        /// </summary>
        [NodePropertyDefinition, DefaultValue(true), BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
        public bool LoadFromAttribute
        {
            get
            {
                return GetPropertyValue<bool>("LoadFromAttribute");
            }
            set
            {
                SetPropertyValue("LoadFromAttribute", value);
            }
        }

        /// <summary>
        /// Shown only inside a grid that has a DataProvider, which makes it the counterpart of
        /// LoadFromAttribute. It is read by InitializeGridVariable for DataProviderGrid grids.
        /// </summary>
        [DefaultValue(true), BaseDesignerNodeVisibleResolver("OnParentChange"), NodePropertyDefinition]
        public bool LoadFromDataProvider
        {
            get
            {
                return GetPropertyValue<bool>("LoadFromDataProvider");
            }
            set
            {
                SetPropertyValue("LoadFromDataProvider", value);
            }
        }

        /// <summary>
        /// The default comes from GetDefaultValue and is recomputed when InternalName, the parent
        /// or BasedOn changes. The value becomes the label caption, or the invite message when
        /// DescriptionLayout is InviteMessage.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get
            {
                return GetPropertyValue<String>("Description");
            }
            set
            {
                SetPropertyValue("Description", value);
            }
        }

        /// <summary>
        /// When this is null, GetLayout removes the image element from the copied template, and may
        /// remove its cell as well.
        /// </summary>
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DescriptiveImage
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("DescriptiveImage");
            }
            set
            {
                SetPropertyValue("DescriptiveImage", value);
            }
        }
        
        /// <summary>
        /// The default is inherited from the AttributesNode ancestor's DescriptionsLayout.
        /// GetLabelPosition turns it into the label position, and GetInviteMessage checks it for
        /// the InviteMessage case.
        /// </summary>
        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get
            {
                return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout");
            }
            set
            {
                SetPropertyValue("DescriptionLayout", value);
            }
        }

        [NodePropertyDefinition, Category("Form"), DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return GetPropertyValue<bool>("Visible");
            }
            set
            {
                SetPropertyValue("Visible", value);
            }
        }

        /// <summary>
        /// NoSkip and Visible are the two inputs that vary the node's icon in ImageName.
        /// </summary>
        [Category("Form"), DefaultValue(false), NodePropertyDefinition]
        public bool NoSkip
        {
            get
            {
                return GetPropertyValue<bool>("NoSkip");
            }
            set
            {
                SetPropertyValue("NoSkip", value);
            }
        }

        /// <summary>
        /// The default is the parent AttributesNode's readonly default. Outside an AttributesNode,
        /// it is true exactly when the grandparent is a grid.
        /// </summary>
        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Readonly
        {
            get
            {
                return GetPropertyValue<bool>("Readonly");
            }
            set
            {
                SetPropertyValue("Readonly", value);
            }
        }

        [Category("Form"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Enabled
        {
            get
            {
                return GetPropertyValue<bool>("Enabled");
            }
            set
            {
                SetPropertyValue("Enabled", value);
            }
        }

        /// <summary>
        /// Hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then uses
        /// Description and ignores this value.
        /// </summary>
        [Category("Form"), DefaultValue(""), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        public string InviteMessage
        {
            get
            {
                return GetPropertyValue<string>("InviteMessage");
            }
            set
            {
                SetPropertyValue("InviteMessage", value);
            }
        }

        /// <summary>
        /// An empty value removes the left text block and its cell from the layout, and drops the
        /// matching entry from columnsStyle.
        /// </summary>
        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LeftText
        {
            get
            {
                return GetPropertyValue<String>("LeftText");
            }
            set
            {
                SetPropertyValue("LeftText", value);
            }
        }

        [NodePropertyDefinition, Category("Form"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string RightText
        {
            get
            {
                return GetPropertyValue<String>("RightText");
            }
            set
            {
                SetPropertyValue("RightText", value);
            }
        }

        /// <summary>
        /// The default comes from the direct parent AttributesNode. A null class leaves the "class"
        /// property off the data element.
        /// </summary>
        [Category("Appearance"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ClassType Class
        {
            get
            {
                return GetPropertyValue<ClassType>("Class");
            }
            set
            {
                SetPropertyValue("Class", value);
            }
        }

        [Category("Appearance"), NodePropertyDefinition, DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get
            {
                return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
            }
            set
            {
                SetPropertyValue("InvisibleMode", value);
            }
        }

        #region Overrides of BaseDesignerNode

        public override string ImageName
        {
            // Only Visible and NoSkip vary the icon here; the other two flags are fixed at false.
            get { return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false); }
        }

        public override string InternalCaption
        {
            get
            {
                // A node with no internal name yet shows the base caption instead.
                return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        public override string CandidateInternalName
        {
            get
            {
                // A candidate name that is already set wins. Otherwise an attribute-based variable
                // takes its attribute's name: a variable based on attribute CustomerName gets the
                // candidate "CustomerName". Domain-based variables use the base rule.
                if (!String.IsNullOrEmpty(_candidateInternalName))
                    return base.CandidateInternalName;

                if ((BasedOn != null) && (BasedOn.BasedOn == BasedOnType.Attribute))
                    return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;
                else
                    return base.CandidateInternalName;
            }
        }

        #endregion

        /// <summary>
        /// BasedOn is read from the given propertyBag, so pending edits count. The parent grid and
        /// DescriptionLayout are read from the node itself. Property names not listed here are
        /// always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The enclosing grid decides which load option is shown. Outside a grid, neither
            // option is visible.
            BaseGridNode parentGrid = GetParent<BaseGridNode>();
            switch(propertyName)
            {
                case "LoadFromAttribute":
                    BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                    if(basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
                        return false;
                    if (parentGrid == null)
                        return false;
                    // A grid with a DataProvider hides LoadFromAttribute and shows
                    // LoadFromDataProvider. A grid without one does the opposite.
                    return parentGrid.DataProvider == null;
                case "LoadFromDataProvider":
                    if (parentGrid == null)
                        return false;
                    return parentGrid.DataProvider != null;
                case "InviteMessage":
                    return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
            }

            return true;
        }

        /// <summary>
        /// Returns true, with the default in value, when a default can be computed. Returns false
        /// with value null otherwise. Unlisted property names reach the final false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Class":
                    // Only a direct AttributesNode parent supplies the class. A null
                    // DefaultAttributeClass reports no default.
                    if (this.Parent is AttributesNode)
                    {
                        value = (this.Parent as AttributesNode).DefaultAttributeClass;
                        return value != null;
                    }
                    break;
                case "Description":
                    BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    // A variable with no BasedOn yet gets an empty description.
                    if (basedOn == null)
                    {
                        value = "";
                        return true;
                    }

                    switch (basedOn.BasedOn)
                    {
                        case BasedOnType.Attribute:
                            // The object is cast directly, so the key must refer to an Attribute.
                            // The description is that attribute's contextual title.
                            value = ((Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey)).ContextualTitleProperty;
                            return true;
                        case BasedOnType.Domain:
                            // The name is turned into a label: make it singular, then put a space
                            // at each lowercase-to-uppercase boundary. If ToSingular turns
                            // "CustomerNames" into "CustomerName", the result is "Customer Name".
                            // "URLValue" has no such boundary and stays unchanged.
                            String pluralizedInternalName = properties.GetPropertyValue<string>("InternalName");
                            String internalName = Pluralizer.ToSingular(pluralizedInternalName);
                            value = System.Text.RegularExpressions.Regex.Replace(internalName, "([a-z])([A-Z])", "$1 $2");
                            return true;
                    }

                    // BasedOn kinds other than Attribute and Domain give no description default.
                    value = null;
                    return false;
                case "DescriptionLayout":
                    // Unlike Class, Readonly and Enabled, which check only the direct Parent, this
                    // uses GetParent to find the AttributesNode.
                    AttributesNode parentAttributes = base.GetParent<AttributesNode>();
                    if (parentAttributes != null)
                    {
                        value = parentAttributes.DescriptionsLayout;
                        return true;
                    }

                    value = null;
                    return false;
                case "Readonly":
                    AttributesNode parent = base.Parent as AttributesNode;
                    if (parent != null)
                    {
                        value = parent.GetDefaultAttributeReadonlyValue();
                        return true;
                    }
                    else
                    {
                        // Outside an AttributesNode, the default is read-only exactly when the
                        // grandparent is a grid.
                        value = base.Parent.Parent is BaseGridNode;
                        return true;
                    }
                case "Enabled":
                    AttributesNode attrParent = base.Parent as AttributesNode;
                    if (attrParent != null)
                    {
                        value = attrParent.GetDefaultAttributeEnabledValue();
                        return true;
                    }
                    else
                    {
                        // Outside an AttributesNode, the variable defaults to enabled.
                        value = true;
                        return true;
                    }
            }
            value = null;
            return false;
        }

        /// <summary>
        /// The template table is searched for anywhere under layoutRoot, and a missing table
        /// throws. UpdateColumnsProperty decides from LeftText, RightText and sibling images, not
        /// from which nodes the earlier steps removed. The control name is set last, on the copied
        /// table itself.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            XmlNode fieldTableNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

            if (fieldTableNode == null)
                throw new SDPanelDesignerException(String.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

            // The deep copy belongs to a new XmlDocument. Removals and property edits therefore
            // never touch layoutRoot, and each call starts from the unchanged template.
            XmlNode resultNode = new XmlDocument().ImportNode(fieldTableNode, true);
            UpdateSideTextContent(resultNode, "LeftText", this.LeftText, this.GetControlNameFromId("LeftText"));
            UpdateSideTextContent(resultNode, "RightText", this.RightText, this.GetControlNameFromId("RightText"));
            UpdateFieldContent(resultNode);
            UpdateDescriptiveImage(resultNode); 
            UpdateColumnsProperty(resultNode);
            SDLayoutHelper.SetProperty(resultNode, "controlName", this.GetControlNameFromId("FieldContainer"));
            return resultNode.OuterXml;
        }

        /// <summary>
        /// Expects columnsStyle to hold entries in the order image, left text, field, right text,
        /// and keeps only the entries whose column survives. For example, "10%;20%;50%;20%" with no
        /// sibling image, LeftText "Qty" and an empty RightText becomes "20%;50%". A table without
        /// columnsStyle is left as is.
        /// </summary>
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] == null)
                return;

            string[] styles = tableNode.Attributes["columnsStyle"].Value.Split(';');
            List<string> newStyle = new List<string>();
            // The image column is kept when any sibling has an image, not only this node. This
            // matches UpdateDescriptiveImage, which keeps the image cell under the same condition.
            if (AnySiblingContainsImage())
            {
                newStyle.Add(styles[0]);
            }
            if (!String.IsNullOrEmpty(LeftText))
            {
                newStyle.Add(styles[1]);
            }
            newStyle.Add(styles[2]);
            if (!String.IsNullOrEmpty(RightText))
            {
                newStyle.Add(styles[3]);
            }
            string columnStyle = string.Join(";", newStyle.ToArray());
            tableNode.Attributes["columnsStyle"].Value = columnStyle;
        }

        /// <summary>
        /// With an image set, the template must contain an image element named "DescriptiveImage",
        /// or the call throws; that element gets the image and its final control name. Without an
        /// image, the element is removed, and its cell goes too unless some sibling has an image.
        /// </summary>
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            XmlNode imageNode = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
            
            if (this.DescriptiveImage != null)
            {
                if (imageNode == null)
                    throw new SDPanelDesignerException(String.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));

                SDLayoutHelper.SetProperty(imageNode, "image", this.DescriptiveImage);
                SDLayoutHelper.SetProperty(imageNode, "controlName", this.GetControlNameFromId("DescriptiveImage"));
            } else
            {
                if (imageNode != null)
                {
                    XmlNode imageParentNode = imageNode.ParentNode;
                    imageParentNode.RemoveChild(imageNode);

                    if (!AnySiblingContainsImage())
                    {
                        imageParentNode.ParentNode.RemoveChild(imageParentNode);
                    }
                }
            }

            
        }

        /// <summary>
        /// The scan covers every child of the parent that implements IDescriptiveImageNode, so this
        /// node's own image counts as well.
        /// </summary>
        private bool AnySiblingContainsImage()
        {
            return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        /// <summary>
        /// Control info properties are collected first, then the field properties, into one
        /// dictionary. All of them are then written onto the template's data element. If
        /// GetVariableNameFromId returns "Quantity", the "attribute" property becomes
        /// "&amp;Quantity".
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> props;

            props = new Dictionary<string, object>();

            AddControlInfoToProperties(props);
            SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));
            SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
            SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);

            if (this.Class != null)
            {
                SDLayoutHelper.SetProperty(ref props, "class", this.Class);
            }

            SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
            SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

            // The template's data element is found by its placeholder attribute "&Variable", which
            // the loop below then replaces with the real variable name.
            XmlNode data = tableNode.SelectSingleNode(@".//data[@attribute=""&Variable""]");

            if (data == null)
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);

            foreach (KeyValuePair<string, object> kvp in props)
            {
                SDLayoutHelper.SetProperty(data, kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// An optional ControlInfoNode child adds its own properties. Without one, nothing is
        /// added.
        /// </summary>
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
                controlInfoNode.SetControlInfoProperties(props);
        }

        /// <summary>
        /// Empty content removes the text block and its parent cell, so no empty column is left.
        /// Empty content with no text block in the template is a no-op. Non-empty content requires
        /// the text block, or the call throws; it then sets the caption and control name.
        /// </summary>
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            if (String.IsNullOrEmpty(content))
            {
                XmlNode sideTextNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
                if (sideTextNode != null)
                {
                    XmlNode sideTextParentNode = sideTextNode.ParentNode;
                    sideTextParentNode.RemoveChild(sideTextNode);
                    sideTextParentNode.ParentNode.RemoveChild(sideTextParentNode);
                }
            } else
            {
                XmlNode sideTextNode = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

                if (sideTextNode == null)
                {
                    throw new SDPanelDesignerException(String.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
                }

                SDLayoutHelper.SetProperty(sideTextNode, "caption", content);
                SDLayoutHelper.SetProperty(sideTextNode, "controlName", controlName);
            }
        }

        /// <summary>
        /// In InviteMessage layout, the description becomes the invite text. GetLabelPosition then
        /// returns None, so the description is not also shown as a label.
        /// </summary>
        private string GetInviteMessage()
        {
            if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                return this.Description;
            return InviteMessage;
        }

        /// <summary>
        /// None and InviteMessage both map to no label. Any value not listed throws, naming the
        /// layout and the node.
        /// </summary>
        private LabelPositionEnum GetLabelPosition()
        {
            switch (this.DescriptionLayout)
            {
                case DescriptionLayoutEnum.Left:
                    return LabelPositionEnum.Left;
                case DescriptionLayoutEnum.Top:
                    return LabelPositionEnum.Top;
                case DescriptionLayoutEnum.Bottom:
                    return LabelPositionEnum.Bottom;
                case DescriptionLayoutEnum.Right:
                    return LabelPositionEnum.Right;
                case DescriptionLayoutEnum.None:
                case DescriptionLayoutEnum.InviteMessage:
                    return LabelPositionEnum.None;
                case DescriptionLayoutEnum.PlatformDefault:
                    return LabelPositionEnum.PlatformDefault;
                default:
                    throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
            }
        }

        /// <summary>
        /// Yields exactly one variable under the id "Variable", and runs only when enumerated.
        /// Every BasedOn kind other than Domain is treated as an attribute. If the object is not an
        /// Attribute, the "as" cast passes null as AttributeBasedOn.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            BasedOnReference reference = BasedOn;
            if (reference.BasedOn != BasedOnType.Domain)
            {
                Attribute parameter = KBObject.Get(FormDesignerPart.Model, reference.ObjKey) as Attribute;
                yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { AttributeBasedOn = parameter }, "Variable");
            }
            else
            {
                Domain domain = KBObject.Get(FormDesignerPart.Model, reference.ObjKey) as Domain;
                yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { DomainBasedOn = domain }, "Variable");
            }
        }
        /// <summary>
        /// Returns the code lines that load this variable for the given grid kind, or an empty
        /// string. For BcGrid: a variable Quantity based on attribute OrderQty gives "&amp;Quantity
        /// = OrderQty". For DataProviderGrid with item variable Item, it gives "&amp;Quantity =
        /// &amp;Item.Quantity", so the item member must share the variable's name. Other grid kinds
        /// give an empty string.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder variables = new StringBuilder();
            switch (GridType)
            {
                case GridType_Enum.BcGrid:
                    if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
                    {
                        KBObjectReference BasedOnReference = new KBObjectReference(this.BasedOn.ObjKey);
                        variables.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), BasedOnReference.GetName(FormDesignerPart.Model)));
                    }
                    break;
                case GridType_Enum.DataProviderGrid:
                    if (this.LoadFromDataProvider)
                    {
                        variables.AppendLine(String.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                    }
                    break;
            }
            return variables.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19986;
        }

        /// <summary>
        /// The explicit interface member gives IGridVariableNode callers the node's own
        /// InternalName.
        /// </summary>
        string IGridVariableNode.InternalName
        {
            get
            {
                return (string)InternalName;
            }
        }
    }
}
