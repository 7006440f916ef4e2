/*
 * Defines a designer node for one variable field in a panel layout. Its settings live in the
 * node's property bag, read and written through GetPropertyValue and SetPropertyValue. The
 * designer asks GetDefaultValue for derived defaults and IsVisibleProperty for which properties to
 * show, both based on the parent node (attribute group or grid) and the BasedOn reference.
 * GetLayout deep-copies the "FieldDefinitionTable" template and edits its side texts, data
 * element, descriptive image and column styles, in that order. The node also declares one form
 * variable typed from a domain or attribute, and for grids it emits an assignment line that loads
 * that variable.
 */
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System;
using System.ComponentModel;
using Artech.Common.Helpers.Language;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using Artech.Common;
using Artech.Common.Properties;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Text;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here ("Variable", "FieldContainer", "LeftText", "RightText",
    /// "DescriptiveImage") are the same ids that GetLayout and InitializeGridVariable pass to
    /// GetControlNameFromId and GetVariableNameFromId, so renaming one side alone breaks the
    /// lookup.
    /// </summary>
    [ControlDef("Variable", ControlType_Enum.Container, ControlVisibilityType_Enum.Generated, "Var_{InternalName}")]
    [ControlDef("FieldContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.Generated, "FieldContainer_{InternalName}")]
    [ControlDef("LeftText", ControlType_Enum.Container, ControlVisibilityType_Enum.Generated, "LeftText_{InternalName}")]
    [ControlDef("RightText", ControlType_Enum.Container, ControlVisibilityType_Enum.Generated, "RightText_{InternalName}")]
    [ControlDef("DescriptiveImage", ControlType_Enum.Container, ControlVisibilityType_Enum.Generated, "DescriptiveImage_{InternalName}")]
    [NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
    [VariableDef("Variable", VariableVisibilityType_Enum.Generated, "{InternalName}", true)]
    [IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
    [IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
	{

        // Boolean Properties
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
        /// <summary>
        /// No fixed default: the value comes from GetDefaultValue("Readonly"), resolved when the
        /// node is added or removed.
        /// </summary>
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

        // String Properties
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>("InviteMessage"); }
            set { SetPropertyValue("InviteMessage", value); }
        }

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

        /// <summary>
        /// The default is recomputed from GetDefaultValue when InternalName, the parent or BasedOn
        /// changes.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Marked NotNull because GetVariables and InitializeGridVariable dereference BasedOn
        /// without checking it.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// Its default is copied from the enclosing AttributesNode's DescriptionsLayout when there
        /// is one, and is otherwise left unset.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { SetPropertyValue("DescriptionLayout", value); }
        }

        /// <summary>
        /// Only shown for attribute-based variables inside a grid that has no DataProvider; see
        /// IsVisibleProperty.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
        [DefaultValue(true)]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DescriptiveImage
        {
            get { return GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
            set { SetPropertyValue("DescriptiveImage", value); }
        }

        public override string ImageName
        {
            get
            {
                // The icon reflects only Visible and NoSkip; the other two flags are always passed
                // as false.
                return IconHelper.GetIconNameFromProperties(false, this.Visible, this.NoSkip, false);
            }
        }

        public override string InternalCaption
        {
            get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }

        public override string CandidateInternalName
        {
            get
            {
                // A name already chosen for the node wins. Otherwise an attribute-based variable
                // proposes the attribute's own name, and a domain-based one falls back to the base
                // behaviour.
                if (!string.IsNullOrEmpty(this._candidateInternalName))
                    return base.CandidateInternalName;
                if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
                {
                    return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey).Name;
                }
                
                return base.CandidateInternalName;
            }
        }

        /// <summary>
        /// Returns whether the designer should show the named property; any property not listed
        /// stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "InviteMessage":
                    return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
                case "LoadFromAttribute":
                {
                    BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                    // For an attribute-based variable, the option is shown only when the node sits
                    // in a grid whose DataProvider is null; outside a grid, or when not
                    // attribute-based, it is hidden.
                    if (basedOn != null && basedOn.BasedOn==BasedOnType.Attribute)
                    {
                        //If linked to attribute, hide it if the grid has the DataProvider property defined
                        BaseGridNode parent = GetParent<BaseGridNode>();
                        return parent != null ? parent.DataProvider == null : false;
                    }
                    return false;
                }
                case "LoadFromDataProvider":
                {
                    // Loading from the data provider only makes sense inside a grid that has a
                    // DataProvider, so the option is hidden in every other case.
                    BaseGridNode parent = GetParent<BaseGridNode>();
                    return parent != null ? parent.DataProvider != null : false;
                }
                default:
                    return true;
            }
        }
        /// <summary>
        /// Supplies derived defaults for properties whose resolver attributes point here. Returning
        /// true means value holds the default; returning false means there is no default and value
        /// is null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Readonly":
                    if (this.Parent is AttributesNode)
                    {
                        //If linked to attribute, set the value accordingly to the variable
                        value = ((AttributesNode)this.Parent).GetDefaultAttributeReadonlyValue();
                        return true;
                    }
                    else
                    {
                        // Outside an AttributesNode, the field defaults to read-only only when its
                        // grandparent is a grid. This assumes Parent itself is not null.
                        value = this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
                        return true;
                    }
                case "Enabled":
                    if (this.Parent is AttributesNode)
                    {
                        //If linked to attribute, set the value accordingly to the variable
                        value = ((AttributesNode)this.Parent).GetDefaultAttributeEnabledValue();
                        return true;
                    }
                    else
                    {
                        value = true;
                        return true;
                    }
                case "Class":
                    if (this.Parent is AttributesNode)
                    {
                        //If linked to attribute, set the value accordingly to the variable
                        value = ((AttributesNode)this.Parent).DefaultAttributeClass;
                        // The attribute group's class is used only when it has one; a null class
                        // yields false, so no default is applied.
                        return value != null;
                    }
                    else
                    {
                        value = null;
                        return false;
                    }
                case "Description":
                {
                    BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    // Without a BasedOn reference the description defaults to an empty string
                    // rather than to no default.
                    if (basedOn == null)
                    {
                        value = "";
                        return true;
                    }
                    if (basedOn.BasedOn == BasedOnType.Attribute)
                    {
                        Attribute attribute = (Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
                        value = attribute.ContextualTitleProperty;
                        return true;
                    }
                    if (basedOn.BasedOn == BasedOnType.Domain)
                    {
                        // For a domain-based variable, the label is built from the singularized
                        // InternalName, with a space inserted between each lowercase letter and
                        // the uppercase letter after it. For example, a singular "CustomerName"
                        // becomes "Customer Name". Runs of capitals such as "ID" are not split.
                        value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                        return true;
                    }
                    value = null;
                    return false;
                }
                case "DescriptionLayout":
                {
                    AttributesNode attributesNode = GetParent<AttributesNode>();
                    if (attributesNode != null)
                    {
                        value = attributesNode.DescriptionsLayout;
                        return true;
                    }
                    else
                    {
                        value = null;
                        return false;
                    }
                }
                default:
                    value = null;
                    return false;
            }
        }

        /// <summary>
        /// Works on a deep copy of the template table so the shared layoutRoot is never changed;
        /// the returned string is the edited copy's XML. Column styles are updated last because
        /// they depend on which side texts are set and which sibling images exist.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			XmlNode root = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));

            if(root == null)
            {
                // The layout template must contain a table whose controlName is
                // "FieldDefinitionTable"; without it no field can be produced.
                throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
            }

            // ImportNode with deep=true copies the whole subtree into a new document, so the edits
            // below stay local to this field.
            XmlNode newFieldPartDef = new XmlDocument().ImportNode(root, true);

            UpdateSideTextContent(newFieldPartDef, "LeftText", LeftText, GetControlNameFromId("LeftText"));
            UpdateSideTextContent(newFieldPartDef, "RightText", RightText, GetControlNameFromId("RightText"));
            UpdateFieldContent(newFieldPartDef);
            UpdateDescriptiveImage(newFieldPartDef);

            UpdateColumnsProperty(newFieldPartDef);

            // The copied table's template controlName is replaced by this node's own container
            // name, so each field gets a distinct control name.
            SDLayoutHelper.SetProperty(newFieldPartDef, "controlName", GetControlNameFromId("FieldContainer"));

            return newFieldPartDef.OuterXml;                       
        }

        /// <summary>
        /// Keeps only the column styles for the cells that survive the edits. columnsStyle must
        /// hold at least four entries: image, left text, content and right text. For example,
        /// "a;b;c;d" with no sibling image, LeftText "Name:" and an empty RightText becomes "b;c".
        /// A table without columnsStyle is left as is.
        /// </summary>
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] == null)
                return;

            string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(new char[] { ';' });

            List<string> styles = new List<string>();
            
            // The image column is kept whenever any sibling, this node included, has an image.
            // Fields in the same parent then keep aligned columns, matching the cell that
            // UpdateDescriptiveImage keeps.
            if (AnySiblingContainsImage())
                styles.Add(columns[0]); //Descriptive image column style
            if (!string.IsNullOrEmpty(LeftText))
                styles.Add(columns[1]); //LeftText column style
            styles.Add(columns[2]); //Content column style
            if (!string.IsNullOrEmpty(RightText))
                styles.Add(columns[3]); //RightText column style

            string columnsStyles = string.Join(";", styles.ToArray());

            tableNode.Attributes["columnsStyle"].Value = columnsStyles;
        }

        /// <summary>
        /// With an image set, the template's "DescriptiveImage" element must exist and receives the
        /// image and this node's control name. Without one, the element is removed, and its
        /// containing cell is removed only if no sibling shows an image.
        /// </summary>
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            XmlNode image = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

            if (DescriptiveImage != null)
            {
                if (image == null)
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
                
                SDLayoutHelper.SetProperty(image,"image", DescriptiveImage);
                SDLayoutHelper.SetProperty(image, "controlName", GetControlNameFromId("DescriptiveImage"));
            }
            else
            {
                if (image != null)
                {
                    XmlNode imageParent = image.ParentNode;
                    imageParent.RemoveChild(image);
                    if (!AnySiblingContainsImage())
                        imageParent.ParentNode.RemoveChild(imageParent);
                }
            }
        }

        private bool AnySiblingContainsImage()
        {
            // Parent.Children includes this node, so its own DescriptiveImage counts too.
            return Parent.Children
                    .Where(a => a is IDescriptiveImageNode)
                    .Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        /// <summary>
        /// Collects the field's settings in a dictionary, starting with any ControlInfo child's
        /// settings, then writes them all onto the template's data element.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> props = new Dictionary<string,object>();

            AddControlInfoToProperties(props);
            // The template's placeholder "&Variable" is replaced by "&" plus this node's generated
            // variable name.
            SDLayoutHelper.SetProperty(ref props, "attribute", "&" + GetVariableNameFromId("Variable"));
            SDLayoutHelper.SetProperty(ref props, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref props, "labelCaption", Description);
            SDLayoutHelper.SetProperty(ref props, "readonly", Readonly);
            if (Class != null)
                SDLayoutHelper.SetProperty(ref props, "class", Class);
            SDLayoutHelper.SetProperty(ref props, "visible", Visible);
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", InvisibleMode);
            SDLayoutHelper.SetProperty(ref props, "enabled", Enabled);
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", GetInviteMessage());

            // The lookup relies on the template's unedited placeholder attribute value, so it must
            // run before the properties are written.
            XmlNode dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");

            if (dataNode == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
            }

            foreach (KeyValuePair<string, object> kvp in props)
                SDLayoutHelper.SetProperty(dataNode, kvp.Key, kvp.Value);

        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode ci = GetChildByType<ControlInfoNode>();
            if (ci != null)
                ci.SetControlInfoProperties(props);
        }
        /// <summary>
        /// With content, the named textblock must exist and gets the caption and this node's
        /// control name. Without content, the textblock and its containing cell are removed, so the
        /// matching column style must also be dropped in UpdateColumnsProperty.
        /// </summary>
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode textNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
      
            if (!string.IsNullOrEmpty(content))
            {

                if (textNode == null)
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));

                SDLayoutHelper.SetProperty(textNode, "caption", content);
                SDLayoutHelper.SetProperty(textNode, "controlName", controlName);
            }
            else
            {
                if (textNode != null)
                {
                    XmlNode textParent = textNode.ParentNode;
                    textParent.RemoveChild(textNode);
                    // Removing the parent cell as well as the textblock keeps an empty column out
                    // of the layout.
                    textParent.ParentNode.RemoveChild(textParent);
                }
            }
        }

        private string GetInviteMessage()
        {
            // When the description is shown as an invite message, Description replaces the
            // InviteMessage property. GetLabelPosition then returns None so the text is not shown
            // twice.
            if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                return Description;
            else
                return InviteMessage;
        }

        /// <summary>
        /// Maps the description layout to the label position of the data element; any value not
        /// listed throws, with a message naming the layout and the node.
        /// </summary>
        private LabelPositionEnum GetLabelPosition()
        {
            switch (DescriptionLayout)
            {
                case DescriptionLayoutEnum.Bottom:
                    return LabelPositionEnum.Bottom;
                case DescriptionLayoutEnum.Left:
                    return LabelPositionEnum.Left;
                case DescriptionLayoutEnum.None:
                    return LabelPositionEnum.None; 
                case DescriptionLayoutEnum.Right:
                    return LabelPositionEnum.Right;
                case DescriptionLayoutEnum.InviteMessage:
                    return LabelPositionEnum.None;
                case DescriptionLayoutEnum.Top:
                    return LabelPositionEnum.Top;
                case DescriptionLayoutEnum.PlatformDefault:
                    return LabelPositionEnum.PlatformDefault;
                default:
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));                
            }
        }

        #region IVariablesGenerator Members
        /// <summary>
        /// Declares exactly one variable for this node. Any BasedOn kind other than Domain is
        /// treated as an attribute, and the "as" casts leave the reference null if the stored
        /// object is of another type.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(Genexus.Common.Parts.VariablesPart varPart)
        {

            Variable var = new Variable(varPart);
            if (BasedOn.BasedOn == BasedOnType.Domain)
            {
                var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
            }
            else
            {
                var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
            }
            yield return new FormVariable(var, "Variable");
        }
        #endregion

        #region IGridVariableNode Members

        string IGridVariableNode.InternalName
        {
            get { return InternalName; }
        }

        /// <summary>
        /// Returns the line that loads this variable for each grid row, or an empty string when the
        /// option is off or the grid type is neither kind listed.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder sb = new StringBuilder();
            if (GridType == GridType_Enum.StandardGrid)
            {
                // For a standard grid the variable copies the attribute it is based on, for
                // example "&CustomerName = CustomerName".
                if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                    sb.AppendLine(String.Format("&{0} = {1}", GetVariableNameFromId("Variable"), new KBObjectReference(BasedOn.ObjKey).GetName(this.FormDesignerPart.Model)));
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (LoadFromDataProvider)
                    sb.AppendLine(String.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
            }
            return sb.ToString();
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 19986;
        }
    }
}
