/*
 * Models one variable placed on a smart-device panel and turns it into layout XML, variable
 * declarations and grid-loading code. Every property is stored in the base node's property bag.
 * IsVisibleProperty and GetDefaultValue decide which properties the editor shows and what they
 * default to, based on the parent node, any enclosing grid and the BasedOn reference. GetLayout
 * deep-copies the "FieldDefinitionTable" template from the given layout root and fills its side
 * texts, data element and descriptive image. It removes the cells this node does not use and trims
 * columnsStyle so the remaining column styles still match the remaining cells. GetVariables
 * declares the variable from its domain or attribute, and InitializeGridVariable emits the
 * assignment that loads it inside a grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.Common.Helpers.Language;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using System.Text.RegularExpressions;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids passed to GetControlNameFromId and GetVariableNameFromId below ("LeftText",
    /// "RightText", "FieldContainer", "DescriptiveImage", "Variable") match the first arguments of
    /// these definitions, so renaming an id here needs the same rename in those calls.
    /// </summary>
    [VariableDefAttribute("Variable", VariableVisibilityType_Enum.ExistingVariablesOnly, "{InternalName}", true)]
    [ControlDefAttribute("DescriptiveImage", ControlType_Enum.Internal, ControlVisibilityType_Enum.ExistingVariablesOnly, "DescriptiveImage_{InternalName}", false)]
    [ControlDefAttribute("FieldContainer", ControlType_Enum.Internal, ControlVisibilityType_Enum.ExistingVariablesOnly, "FieldContainer_{InternalName}", false)]
    [ControlDefAttribute("LeftText", ControlType_Enum.Internal, ControlVisibilityType_Enum.ExistingVariablesOnly, "LeftText_{InternalName}", false)]
    [ControlDefAttribute("Variable", ControlType_Enum.Internal, ControlVisibilityType_Enum.ExistingVariablesOnly, "Var_{InternalName}", false)]
    [ControlDefAttribute("RightText", ControlType_Enum.Internal, ControlVisibilityType_Enum.ExistingVariablesOnly, "RightText_{InternalName}", false)]
    [IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Icons))]
    [IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(Icons))]
    [IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
    [NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "ElementRelativePosition:Visible:Required")]
    public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, INoSkip, ISDLayoutGenerator, IGridVariableNode, IDescriptiveImageNode
    {
        // The icon depends only on the Visible and NoSkip flags; the other two arguments are fixed
        // to false.
        public override string ImageName 
        { 
            get
            { 
                return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);                 
            } 
        }

        // Falls back to the base caption while the node has no internal name yet.
        public override string InternalCaption 
        { 
            get
            {
                return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; 
            } 
        }

        // When no candidate name was set and the node is based on an attribute, the attribute's
        // own name is proposed. For example, a variable based on attribute CustomerName gets the
        // candidate name "CustomerName".
        public override string CandidateInternalName
        {
            get
            {
                if (string.IsNullOrEmpty(_candidateInternalName) && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
                    return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey).Name;

                return base.CandidateInternalName;
            }
        }

        // NotNull matters because GetVariables and InitializeGridVariable read BasedOn.BasedOn
        // without a null check.
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn { get { return base.GetPropertyValue<BasedOnReference>("BasedOn"); } set { base.SetPropertyValue("BasedOn", value); } }

        // Re-evaluated when the parent or BasedOn changes, because IsVisibleProperty shows this
        // property only for attribute-based variables in a grid without a data provider.
        [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
        [System.ComponentModel.DefaultValue(true)]
        [NodePropertyDefinition]
        public bool LoadFromAttribute { get { return base.GetPropertyValue<bool>("LoadFromAttribute"); } set { base.SetPropertyValue("LoadFromAttribute", value); } }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue(true)]
        public bool LoadFromDataProvider { get { return base.GetPropertyValue<bool>("LoadFromDataProvider"); } set { base.SetPropertyValue("LoadFromDataProvider", value); } }
        
        // Re-defaulted when InternalName, the parent or BasedOn changes, because GetDefaultValue
        // derives the description from the based-on attribute or from the internal name.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description { get { return base.GetPropertyValue<string>("Description"); } set { base.SetPropertyValue("Description", value); } }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DescriptiveImage { get { return base.GetPropertyValue<KBObjectReference>("DescriptiveImage"); } set { base.SetPropertyValue("DescriptiveImage", value); } } 
        
        // Defaults to the DescriptionsLayout of the nearest enclosing AttributesNode, if there is
        // one.
        [System.ComponentModel.Category("Form")]
        [BaseDesignerNodeDefaultValueResolver()]
        [NodePropertyDefinition]
        public DescriptionLayoutEnum DescriptionLayout { get { return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); } set { base.SetPropertyValue("DescriptionLayout", value); } }
       
        [System.ComponentModel.DefaultValue(true)]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Form")]
        public bool Visible { get { return base.GetPropertyValue<bool>("Visible"); } set { base.SetPropertyValue("Visible", value); } }

        [System.ComponentModel.DefaultValue(false)]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Form")]
        public bool NoSkip { get { return base.GetPropertyValue<bool>("NoSkip"); } set { base.SetPropertyValue("NoSkip", value); } }

        // Readonly, Enabled and Class default from the parent node, so they are resolved again
        // whenever the node is added or removed.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [System.ComponentModel.Category("Form")]
        public bool Readonly { get { return base.GetPropertyValue<bool>("Readonly"); } set { base.SetPropertyValue("Readonly", value); } }

        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Form")]
        public bool Enabled { get { return base.GetPropertyValue<bool>("Enabled"); } set { base.SetPropertyValue("Enabled", value); } }

        // Hidden when DescriptionLayout is InviteMessage, since the Description text is then used
        // as the invite message instead.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Category("Form")]
        public string InviteMessage { get { return base.GetPropertyValue<string>("InviteMessage"); } set { base.SetPropertyValue("InviteMessage", value); } }

        [System.ComponentModel.Category("Form")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LeftText { get { return base.GetPropertyValue<string>("LeftText"); } set { base.SetPropertyValue("LeftText", value); } }

        [System.ComponentModel.Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public string RightText { get { return base.GetPropertyValue<string>("RightText"); } set { base.SetPropertyValue("RightText", value); } }

        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [NodePropertyDefinition]
        [System.ComponentModel.Category("Appearance")]
        public ClassType Class { get { return base.GetPropertyValue<ClassType>("Class"); } set { base.SetPropertyValue("Class", value); } }

        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
        [System.ComponentModel.Category("Appearance")]
        public InvisibleModeEnum InvisibleMode { get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { base.SetPropertyValue("InvisibleMode", value); } }

        // BasedOn is read from the supplied property bag, while the grid is found among this
        // node's ancestors. Within a grid the two load options are mutually exclusive:
        // LoadFromAttribute needs a grid without a data provider, and LoadFromDataProvider needs a
        // grid with one. Outside a grid, neither option is shown. Every property not handled here
        // is visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode grid = base.GetParent<BaseGridNode>();

            if (propertyName == "LoadFromAttribute")
            {
                BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
                {
                    return grid != null && grid.DataProvider == null;
                }
                else
                {
                    return false;
                }
            }
            else if (propertyName == "LoadFromDataProvider")
            {
                if (grid != null)
                {
                    return grid.DataProvider != null;
                }
                else
                {
                    return false;
                }
            }
            else if (propertyName == "InviteMessage")
            {
                return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
            }
            else
            {
                return true;               
            }
        }

        // Returns true only when a non-null value was produced. Class with a parent other than
        // AttributesNode, an unmatched property name, and a DescriptionLayout with no
        // AttributesNode ancestor all leave value null and return false. A null BasedOn yields ""
        // and returns true.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "Description")
            {
                BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

                if (basedOn == null)
                {
                    value = "";
                }
                else if (basedOn.BasedOn == BasedOnType.Attribute)
                {
                    // An attribute-based variable takes the attribute's contextual title as its
                    // description.
                    Attribute basedOnAtt = (Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
                    value = basedOnAtt.ContextualTitleProperty;
                    return true;
                }
                else if (basedOn.BasedOn == BasedOnType.Domain)
                {
                    string prefix = properties.GetPropertyValue<string>("InternalName");
                    // A domain-based variable derives its description from its internal name: the
                    // name is singularized, and a space is inserted between each lowercase letter
                    // and a following uppercase one. If ToSingular returns "OrderItem", the result
                    // is "Order Item". Runs of capitals such as "URLPath" are not split between
                    // the capitals.
                    value = Regex.Replace(Pluralizer.ToSingular(prefix), "([a-z])([A-Z])", "$1 $2");
                }
            }
            else if (propertyName == "Class")
            {
                // Class, Enabled and Readonly check only the direct parent for AttributesNode,
                // whereas DescriptionLayout looks at any ancestor.
                if (Parent is AttributesNode)
                {
                    value = (Parent as AttributesNode).DefaultAttributeClass;
                }
            }
            else if (propertyName == "Enabled")
            {
                if (Parent is AttributesNode)
                {
                    value = (Parent as AttributesNode).GetDefaultAttributeEnabledValue();
                }
                else
                {
                    value = true;
                }
            }
            else if (propertyName == "Readonly")
            {
                if (Parent is AttributesNode)
                {
                    value = (Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
                }
                else
                {
                    // Outside an AttributesNode, the variable defaults to read-only when its
                    // grandparent is a grid. An example is a variable in a container directly
                    // under a grid.
                    value = (Parent.Parent is BaseGridNode);
                }
            }
            else if (propertyName == "DescriptionLayout")
            {
                AttributesNode aatt = base.GetParent<AttributesNode>();

                if (aatt != null)
                {
                    value = aatt.DescriptionsLayout;
                }
            }

            return (value != null);
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The template table must carry controlName "FieldDefinitionTable". Its absence is
            // reported as a designer exception rather than producing partial XML.
            XmlNode table = layoutRoot.SelectSingleNode(string.Format(@".//table[@controlName=""{0}""]", "FieldDefinitionTable"));

            if (table == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
            }

            // ImportNode into a fresh XmlDocument makes a deep copy, so the removals and renames
            // below never alter the shared layoutRoot template.
            XmlNode tableNode = new XmlDocument().ImportNode(table, true);

            // The side texts, data element and image are located by their template controlName
            // values. Each one is renamed only after its own lookup, and the container is renamed
            // last.
            UpdateSideTextContent(tableNode, "LeftText", LeftText, base.GetControlNameFromId("LeftText"));
            UpdateSideTextContent(tableNode, "RightText", RightText, base.GetControlNameFromId("RightText"));

            UpdateFieldContent(tableNode);

            UpdateDescriptiveImage(tableNode);

            // The columns must be trimmed with the same emptiness tests that removed the side-text
            // and image cells above, or column styles would be misaligned with the remaining
            // cells.
            UpdateColumnsProperty(tableNode);

            SDLayoutHelper.SetProperty(tableNode, "controlName", base.GetControlNameFromId("FieldContainer"));

            return tableNode.OuterXml;
        }

        // columnsStyle is expected to hold at least three ';'-separated entries, and a fourth when
        // RightText is set. They are ordered image, left text, field, right text, and only the
        // entries for columns kept by this node are written back. Example: with "a;b;c;d", no
        // sibling image, LeftText "Name:" and an empty RightText, the result is "b;c". A table
        // without columnsStyle is left untouched.
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] != null)
            {
                String[] arrayCellStyles = tableNode.Attributes["columnsStyle"].Value.Split(';');
                List<string> newArrayCellStyles = new List<string>();

                // The image column is kept when any sibling has a descriptive image, not only this
                // node, so fields under the same parent keep aligned columns. This matches the
                // cell-removal rule in UpdateDescriptiveImage.
                if (AnySiblingContainsImage())
                {
                    newArrayCellStyles.Add(arrayCellStyles[0]);
                }

                if (String.IsNullOrEmpty(this.LeftText) == false)
                {
                    newArrayCellStyles.Add(arrayCellStyles[1]);
                }

                newArrayCellStyles.Add(arrayCellStyles[2]);

                if (String.IsNullOrEmpty(this.RightText) == false)
                {
                    newArrayCellStyles.Add(arrayCellStyles[3]);
                }

                tableNode.Attributes["columnsStyle"].Value = String.Join(";", newArrayCellStyles.ToArray());
            }
        }

        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            XmlNode imageXmlNode = tableNode.SelectSingleNode(string.Format(@".//image[@controlName=""{0}""]", "DescriptiveImage"));

            // With an image set, the template must contain the "DescriptiveImage" image element,
            // which receives the image and this node's control name.
            if (DescriptiveImage != null)
            {
                if (imageXmlNode == null)
                {
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
                }

                SDLayoutHelper.SetProperty(imageXmlNode, "image", this.DescriptiveImage);
                SDLayoutHelper.SetProperty(imageXmlNode, "controlName", base.GetControlNameFromId("DescriptiveImage"));
            }
            else if (imageXmlNode != null)
            {
                // Without an image, the element is always removed. Its enclosing cell is also
                // removed unless a sibling still shows an image, in which case the empty cell
                // stays to keep the column.
                XmlNode parent = imageXmlNode.ParentNode;
                parent.RemoveChild(imageXmlNode);

                if (!AnySiblingContainsImage())
                {
                    parent.ParentNode.RemoveChild(parent);
                }
            }
        }
        
        private bool AnySiblingContainsImage()
        {
            // Parent.Children includes this node itself, so the result also reflects this node's
            // own DescriptiveImage.
            return this.Parent.Children.Where(a => (a is IDescriptiveImageNode)).Any(a => ((a as IDescriptiveImageNode).DescriptiveImage != null));
        }

        private void UpdateFieldContent(XmlNode tableNode)
        {
            // Control-info properties from a ControlInfoNode child go into the dictionary first,
            // then the node's own properties. The whole set is written onto the data element at
            // the end.
            Dictionary<string, object> props = new Dictionary<string, object>();

            AddControlInfoToProperties(props);
            // The field is bound to this node's generated variable name, prefixed with "&" as a
            // variable reference.
            SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));
            SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
            SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
            // Class is written only when set, so a null class leaves the template's class value in
            // place.
            if (this.Class != null)
            {
                SDLayoutHelper.SetProperty(ref props, "class", this.Class);
            }
            SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
            SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
            // The label position and invite message both derive from DescriptionLayout. See
            // GetLabelPosition and GetInviteMessage.
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

            // The template's placeholder data element is located by its literal "&Variable"
            // binding. It receives the real binding only in the loop below, after this lookup.
            XmlNode data = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

            if (data == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);               
            }

            foreach (KeyValuePair<string, object> pairKey in props)
            {
                SDLayoutHelper.SetProperty(data, pairKey.Key, pairKey.Value);
            }
        }
        

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();

            if (controlInfoNode != null)
            {
                controlInfoNode.SetControlInfoProperties(props);
            }
        }

        // When content is present, the textblock must exist and gets the caption and this node's
        // control name. When content is empty, the textblock and its enclosing cell are both
        // removed unconditionally. Unlike the image column, a side-text column belongs to one node
        // only, and UpdateColumnsProperty drops its style with the same emptiness test.
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode sideText = tableNode.SelectSingleNode(string.Format(@".//textblock[@controlName=""{0}""]", textblockControlName));

            if (!String.IsNullOrEmpty(content))
            {
                if (sideText == null)
                {
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
                }

                SDLayoutHelper.SetProperty(sideText, "caption", content);
                SDLayoutHelper.SetProperty(sideText, "controlName", controlName);
            }
            else if (sideText != null)
            {
                XmlNode parent = sideText.ParentNode;
                parent.RemoveChild(sideText);
                parent.ParentNode.RemoveChild(parent);
            }
        }

        
        // With layout InviteMessage, the Description is shown as the invite message and the label
        // is hidden. For example, Description "Email" becomes the placeholder text. Any other
        // layout uses the InviteMessage property.
        private string GetInviteMessage()
        {
            if (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
            {
                return this.InviteMessage;
            }
            else
            {
                return this.Description;
            }
        }
       
        
        // InviteMessage and None both map to no label, because in the InviteMessage case the
        // description appears inside the field instead. Any unmapped layout value throws, naming
        // the layout and the node's internal name.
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
                    throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
            }
        }                      

        // Yields exactly one variable, registered under id "Variable". A Domain reference sets the
        // domain; any other kind is treated as an attribute. The "as" casts leave the base-on
        // value null if the key resolves to a different object type.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable variable = new Variable(varPart);

            if (this.BasedOn.BasedOn == BasedOnType.Domain)
            {
                variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
            }
            else
            {
                variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
            }

            yield return new FormVariable(variable, "Variable");
        }

        // For the default grid type with LoadFromAttribute on and an attribute base, this emits
        // one assignment from that attribute. For example, variable "CustomerName" based on
        // attribute CustomerName gives "&CustomerName = CustomerName". For a data-provider grid,
        // {0} is used twice, so the SDT item member must share the variable's name. Variable
        // "Price" with item "DPItem" gives "&Price = &DPItem.Price". Other grid types, or disabled
        // options, return an empty string.
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder varInit = new StringBuilder();

            if (GridType == default(GridType_Enum))
            {
                if (this.LoadFromAttribute)
                {
                    if (this.BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        KBObjectReference att = new KBObjectReference((EntityKey)this.BasedOn.ObjKey);
                        varInit.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), att.GetName(this.FormDesignerPart.Model)));
                    }
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (this.LoadFromDataProvider)
                {
                    varInit.AppendLine(String.Format("&{0} = &{1}.{0}", base.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
            }

            return varInit.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19986;
        }

        // Exposes the base InternalName through the IGridVariableNode interface.
        string IGridVariableNode.InternalName
        {
            get { return this.InternalName; }
        }
    }
}
