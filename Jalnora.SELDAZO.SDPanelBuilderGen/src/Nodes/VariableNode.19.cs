/*
 * Defines the designer node for a single variable field on a panel. Its form and appearance
 * settings are kept in the property bag. IsVisibleProperty and GetDefaultValue decide which
 * settings are shown and what they default to, based on the parent node, the enclosing grid and
 * the BasedOn reference. GetLayout deep-copies the layout's FieldDefinitionTable template, then
 * fills or strips the side-text, data and image elements. It trims the columnsStyle list to match
 * and returns the result as XML text. GetVariables declares the backing variable from the
 * referenced attribute or domain, and InitializeGridVariable emits the assignment lines that load
 * it inside a grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Udm.Framework;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here ("FieldContainer", "LeftText", "Variable", "RightText",
    /// "DescriptiveImage") are the same ids later passed to GetControlNameFromId and
    /// GetVariableNameFromId. Their name templates embed {InternalName}.
    /// </summary>
    [NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName", ImageProperties="ElementRelativePosition:Visible:Required")]
    [IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(Icons))]
    [ControlDef("FieldContainer", default(ControlType_Enum), ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}", false)]
    [IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Icons))]
    [IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
    [VariableDef("Variable", VariableVisibilityType_Enum.Always, "{InternalName}", true)]
    [ControlDef("LeftText", default(ControlType_Enum), ControlVisibilityType_Enum.Always, "LeftText_{InternalName}", false)]
    [ControlDef("Variable", default(ControlType_Enum), ControlVisibilityType_Enum.Always, "Var_{InternalName}", false)]
    [ControlDef("RightText", default(ControlType_Enum), ControlVisibilityType_Enum.Always, "RightText_{InternalName}", false)]
    [ControlDef("DescriptiveImage", default(ControlType_Enum), ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}", false)]
    public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
    {
        public override string ImageName 
        {
            get
            {
                // Only Visible and NoSkip affect the icon; the first and last flags are passed as
                // constant false.
                return IconHelper.GetIconNameFromProperties(false, this.Visible, this.NoSkip, false);
            }
        }

        public override string InternalCaption
        {
            get
            {
                // Before a name is assigned, the node shows the base caption instead of an empty
                // string.
                if(String.IsNullOrEmpty(this.InternalName))
                {
                    return base.InternalCaption;
                }
                return this.InternalName;
            }
        }

        public override string CandidateInternalName
        {
            get
            {
                // A candidate name that was already set wins. Otherwise an attribute-based node
                // proposes the referenced attribute's own name, looked up by key in the form's
                // model. Any other BasedOn kind falls back to the base value.
                if(!String.IsNullOrEmpty(this._candidateInternalName))
                {
                    return base.CandidateInternalName;
                }
                if(this.BasedOn != null)
                {
                    if(this.BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey).Name;
                    }
                }
                return base.CandidateInternalName;
            }
        }

        /// <summary>
        /// NotNull matters because GetVariables and InitializeGridVariable read BasedOn.BasedOn and
        /// BasedOn.ObjKey without checking for null.
        /// </summary>
        [NodePropertyDefinition(NotNull=true)]
        public BasedOnReference BasedOn 
        { 
            get
            { return this.GetPropertyValue<BasedOnReference>("BasedOn"); }
            set
            { this.SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// Re-evaluated when the parent or BasedOn changes, because IsVisibleProperty shows this
        /// flag only for attribute-based nodes in a grid without a data provider.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
        [DefaultValue(true)]
        public bool LoadFromAttribute
        {
            get
            { return this.GetPropertyValue<bool>("LoadFromAttribute"); }
            set
            { this.SetPropertyValue("LoadFromAttribute", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool LoadFromDataProvider
        {
            get
            { return this.GetPropertyValue<bool>("LoadFromDataProvider"); }
            set
            { this.SetPropertyValue("LoadFromDataProvider", value); }
        }

        /// <summary>
        /// The default is recomputed when InternalName, the parent or BasedOn changes, because
        /// GetDefaultValue derives it from those values.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get
            { return this.GetPropertyValue<string>("Description"); }
            set
            { this.SetPropertyValue("Description", value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DescriptiveImage
        {
            get
            { return this.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
            set
            { this.SetPropertyValue("DescriptiveImage", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [Category("Form")]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get
            { return this.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set
            { this.SetPropertyValue("DescriptionLayout", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(true)]
        public bool Visible 
        {
            get
            { return this.GetPropertyValue<bool>("Visible"); }
            set
            { this.SetPropertyValue("Visible", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get
            { return this.GetPropertyValue<bool>("NoSkip"); }
            set
            { this.SetPropertyValue("NoSkip", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Readonly
        {
            get
            { return this.GetPropertyValue<bool>("Readonly"); }
            set
            { this.SetPropertyValue("Readonly", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Enabled
        {
            get
            { return this.GetPropertyValue<bool>("Enabled"); }
            set
            { this.SetPropertyValue("Enabled", value); }
        }

        /// <summary>
        /// Hidden when DescriptionLayout is InviteMessage, because in that layout GetInviteMessage
        /// sends Description as the invite message and ignores this property.
        /// </summary>
        [Category("Form")]
        [NodePropertyDefinition]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        public string InviteMessage
        {
            get
            { return this.GetPropertyValue<string>("InviteMessage"); }
            set
            { this.SetPropertyValue("InviteMessage", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LeftText
        {
            get
            { return this.GetPropertyValue<string>("LeftText"); }
            set
            { this.SetPropertyValue("LeftText", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string RightText
        {
            get
            { return this.GetPropertyValue<string>("RightText"); }
            set
            { this.SetPropertyValue("RightText", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ClassType Class 
        {
            get
            { return this.GetPropertyValue<ClassType>("Class"); }
            set
            { this.SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        { 
            get
            { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set
            { this.SetPropertyValue("InvisibleMode", value); }
        }

        /// <summary>
        /// BasedOn is read from the supplied property bag rather than from this node, so the answer
        /// follows the values being edited. The grid is whatever BaseGridNode GetParent returns.
        /// Any property not named here is always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            if(propertyName == "LoadFromAttribute")
            {
                BasedOnReference reference = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                if(reference == null || reference.BasedOn != BasedOnType.Attribute)
                {
                    return false;
                }
                if(grid != null)
                {
                    // Inside a grid, LoadFromAttribute and LoadFromDataProvider are shown in
                    // opposite cases, so at most one of them is offered at a time. Outside a grid,
                    // neither is offered.
                    return grid.DataProvider == null;
                }
                return false;
            }
            else if(propertyName == "InviteMessage")
            {
                return this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
            }
            else if(propertyName == "LoadFromDataProvider")
            {
                if(grid != null)
                {
                    return grid.DataProvider != null;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when a default was produced in value; the out value is reset to null
        /// first, so every false return leaves it null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if(propertyName == "Description")
            {
                BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                if(basedOn != null)
                {
                    if(basedOn.BasedOn == BasedOnType.Attribute)
                    {
                        // The key is resolved in the form's model and cast to an attribute; its
                        // contextual title becomes the description.
                        Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
                        value = att.ContextualTitleProperty;
                        return true;
                    }
                    if(basedOn.BasedOn == BasedOnType.Domain)
                    {
                        // Each lowercase letter followed by an uppercase letter gets a space
                        // inserted between them. For example, a singular name "CustomerName"
                        // becomes "Customer Name", while "URLText" is unchanged because no
                        // lowercase letter precedes an uppercase one.
                        value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                        return true;
                    }
                    // A BasedOn of any other kind yields no default.
                    return false;
                }
                // Without any BasedOn reference, the description defaults to an empty string,
                // which still counts as a default.
                value = String.Empty;
                return true;
            }
            else if(propertyName == "Class")
            {
                // Only a direct AttributesNode parent supplies a class. Otherwise, or when that
                // parent's class is null, value stays null and false is returned.
                if(this.Parent is AttributesNode)
                {
                    value = (this.Parent as AttributesNode).DefaultAttributeClass;
                }
                return value != null;
            }
            else if(propertyName == "Readonly")
            {
                if(this.Parent is AttributesNode)
                {
                    value = (this.Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
                }
                else
                {
                    // Outside an AttributesNode, a variable defaults to read-only exactly when its
                    // grandparent is a grid.
                    value = this.Parent.Parent is BaseGridNode;
                }
                return true;
            }
            else if(propertyName == "Enabled")
            {
                if(this.Parent is AttributesNode)
                {
                    value = (this.Parent as AttributesNode).GetDefaultAttributeEnabledValue();
                }
                else
                {
                    value = true;
                }
                return true;
            }
            else if(propertyName == "DescriptionLayout") 
            { 
                // Unlike the Class and Readonly branches, which look only at the direct parent,
                // this branch uses GetParent to find the AttributesNode.
                AttributesNode attributesNode = this.GetParent<AttributesNode>();
                if(attributesNode != null)
                {
                    value = attributesNode.DescriptionsLayout;
                }
                return value != null;
            }
            value = null;
            return false;
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The template table is searched for anywhere below layoutRoot by its controlName. A
            // layout without it cannot produce this field, so an exception is thrown.
            XmlNode tableNode = layoutRoot.SelectSingleNode(String.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
            if(tableNode == null)
            {
                throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
            }

            // ImportNode with deep=true builds a full copy owned by a new empty document, so the
            // edits below never alter the shared template.
            XmlNode copy = new XmlDocument().ImportNode(tableNode, true);
            // An empty LeftText or RightText removes that text block together with its enclosing
            // element; a non-empty one sets the caption and the renamed control.
            UpdateSideTextContent(copy, "LeftText", this.LeftText, this.GetControlNameFromId("LeftText"));
            UpdateSideTextContent(copy, "RightText", this.RightText, this.GetControlNameFromId("RightText"));
            UpdateFieldContent(copy);
            UpdateDescriptiveImage(copy);
            // The column styles are chosen from this node's properties and its siblings' images,
            // not from what is left in the XML. Each kept column lines up with a cell that the
            // previous steps kept.
            UpdateColumnsProperty(copy);

            //Must come at the end of the method since up to this point the container has been configured
            SDLayoutHelper.SetProperty(copy, "controlName", this.GetControlNameFromId("FieldContainer"));
            return copy.OuterXml;
        }

        /// <summary>
        /// columnsStyle is read as at least four semicolon-separated entries: image, left text,
        /// field and right text. For example "10%;20%;50%;20%", with no image anywhere, LeftText
        /// set and RightText empty, becomes "20%;50%". The field column is always kept. A table
        /// without columnsStyle is left untouched.
        /// </summary>
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if(tableNode.Attributes["columnsStyle"] == null)
            {
                return;
            }

            string[] split = tableNode.Attributes["columnsStyle"].Value.Split(';');
            List<string> columns = new List<string>();

            // The image column is kept when any sibling has an image, not only this node. This
            // matches UpdateDescriptiveImage, which keeps the image's container in the same case.
            if(this.AnySiblingContainsImage())
            {
                columns.Add(split[0]);
            }

            if(!String.IsNullOrEmpty(this.LeftText))
            {
                columns.Add(split[1]);
            }

            columns.Add(split[2]);

            if(!String.IsNullOrEmpty(this.RightText))
            {
                columns.Add(split[3]);
            }

            string newValue = String.Join(";", columns.ToArray());
            tableNode.Attributes["columnsStyle"].Value = newValue;
        }

        /// <summary>
        /// With an image set, the template's image element must exist and gets the image reference
        /// and its control name. Without an image, the element is removed. Its container is removed
        /// as well, but only when no sibling has an image, which keeps the cell for alignment.
        /// </summary>
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            XmlNode node = tableNode.SelectSingleNode(String.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));
            if(this.DescriptiveImage != null)
            {
                if(node == null)
                {
                    throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
                }
                SDLayoutHelper.SetProperty(node, "image", this.DescriptiveImage);
                SDLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("DescriptiveImage"));
            }
            else if(node != null)
            {
                XmlNode parent = node.ParentNode;
                parent.RemoveChild(node);
                if(!this.AnySiblingContainsImage())
                {
                    parent.ParentNode.RemoveChild(parent);
                }
            }
        }

        private bool AnySiblingContainsImage()
        {
            // Looks at every child of the parent that implements IDescriptiveImageNode, a set that
            // includes VariableNode nodes.
            return this.Parent.Children.Where(a => a is IDescriptiveImageNode)
                        .Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        /// <summary>
        /// Settings are first gathered into a dictionary, starting with any ControlInfoNode child's
        /// properties and then this node's values by key. All of them are written onto the
        /// template's data element, which is matched by the placeholder attribute value
        /// "&amp;Variable".
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> hashtable = new Dictionary<string, object>();

            this.AddControlInfoToProperties(hashtable);

            // The placeholder "&Variable" is replaced by "&" followed by this node's generated
            // variable name, so the data element binds to the variable that GetVariables declares.
            SDLayoutHelper.SetProperty(ref hashtable, "attribute", "&" + this.GetVariableNameFromId("Variable"));
            SDLayoutHelper.SetProperty(ref hashtable, "labelPosition", this.GetLabelPosition());
            SDLayoutHelper.SetProperty(ref hashtable, "labelCaption", this.Description);
            SDLayoutHelper.SetProperty(ref hashtable, "readonly", this.Readonly);
            // Class is written only when set; otherwise whatever the template or the control info
            // gave is not touched here.
            if(this.Class != null)
            {
                SDLayoutHelper.SetProperty(ref hashtable, "class", this.Class);
            }
            SDLayoutHelper.SetProperty(ref hashtable, "visible", this.Visible);
            SDLayoutHelper.SetProperty(ref hashtable, "invisibleMode", this.InvisibleMode);
            SDLayoutHelper.SetProperty(ref hashtable, "enabled", this.Enabled);
            SDLayoutHelper.SetProperty(ref hashtable, "inviteMessage", this.GetInviteMessage());

            XmlNode dataNode = tableNode.SelectSingleNode(@".//data[@attribute=""&Variable""]");
            if(dataNode == null)
            {
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);
            }
            foreach(KeyValuePair<string, object> kp in hashtable)
            {
                SDLayoutHelper.SetProperty(dataNode, kp.Key, kp.Value);
            }
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            ControlInfoNode child = this.GetChildByType<ControlInfoNode>();
            if(child != null)
            {
                child.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// The text block is found by its template controlName, such as "LeftText". The exception
        /// is raised only when text is present but the template lacks the block. With empty text,
        /// the block and its parent element are both removed; unlike the image case, this does not
        /// depend on siblings.
        /// </summary>
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode node = tableNode.SelectSingleNode(String.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));
            if(!String.IsNullOrEmpty(content))
            {
                if(node == null)
                {
                    throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));
                }
                SDLayoutHelper.SetProperty(node, "caption", content);
                SDLayoutHelper.SetProperty(node, "controlName", controlName);
            }
            else if(node != null)
            {
                XmlNode parent = node.ParentNode;
                parent.RemoveChild(node);
                parent.ParentNode.RemoveChild(parent);
            }
        }

        private string GetInviteMessage()
        {
            // In the InviteMessage layout the description is shown inside the field as its invite
            // message. GetLabelPosition hides the label in that case, so the text is not shown
            // twice.
            return this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage ? this.Description : this.InviteMessage;
        }

        private LabelPositionEnum GetLabelPosition()
        {
            // InviteMessage and None both hide the label; the other layouts map one to one. A
            // value not listed here throws, and the message names the node.
            switch(this.DescriptionLayout)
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
                    throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
            }
        }

        /// <summary>
        /// Produces exactly one variable, under the id "Variable". Any BasedOn kind other than
        /// Domain is treated as an attribute. Because of the "as" casts, an object of an unexpected
        /// type leaves the corresponding property null.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var = new Variable(varPart);
            if(this.BasedOn.BasedOn != BasedOnType.Domain)
            {
                var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            else
            {
                var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
            }

            yield return new FormVariable(var, "Variable");
        }

        /// <summary>
        /// Returns generated assignment code, or an empty string when nothing applies. In a plain
        /// grid (the default grid type), an attribute-based variable with LoadFromAttribute gives a
        /// line like "&amp;Price = Price". In a data provider grid with LoadFromDataProvider, the
        /// line copies the same-named member from the grid's item variable, for example "&amp;Price
        /// = &amp;DPItem.Price". Placeholder {0} is used twice, so the member name always matches
        /// this variable's name.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode) 
        {
            StringBuilder stb = new StringBuilder();

            if (GridType == default(GridType_Enum))
            {
                if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
                {
                    KBObjectReference objReference = new KBObjectReference(this.BasedOn.ObjKey);
                    stb.AppendLine(String.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), objReference.GetName(this.FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (this.LoadFromDataProvider)
                {
                    stb.AppendLine(String.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
            }

            return stb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19986;
        }

        #region IGridVariableNode Members

        /// <summary>
        /// The explicit interface implementation just exposes the node's own InternalName through
        /// IGridVariableNode.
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
