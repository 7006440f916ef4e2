/*
 * Represents one variable field in a panel designer and turns its settings into layout XML, a
 * variable declaration and grid initialization code. Most settings live in a property bag through
 * GetPropertyValue and SetPropertyValue. IsVisibleProperty and GetDefaultValue decide which of
 * them are shown and what they default to, based on BasedOn and on the enclosing AttributesNode or
 * BaseGridNode. GetLayout deep-copies the "FieldDefinitionTable" template and strips or fills its
 * side text, field, image and column entries. GetVariables declares the variable, and
 * InitializeGridVariable emits the assignment that loads it inside a grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Linq;

using LanviRa;

using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using K2BRes = LanviRa.Resources;
using Artech.Common.Properties;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{

	// The ids declared here ("Variable", "FieldContainer", "LeftText", "RightText",
	// "DescriptiveImage") are the ones later passed to GetVariableNameFromId and
	// GetControlNameFromId, so renaming an id here breaks those lookups.
	[VariableDef("Variable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Visible, "{InternalName}", true)]
    [ControlDef("Variable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TableCell, ControlVisibilityType_Enum.Visible, "Var_{InternalName}", createRelation: false)]
    [ControlDef("FieldContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TableCell, ControlVisibilityType_Enum.Visible, "FieldContainer_{InternalName}", createRelation: false)]
    [ControlDef("LeftText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TableCell, ControlVisibilityType_Enum.Visible, "LeftText_{InternalName}", createRelation: false)]
    [ControlDef("RightText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TableCell, ControlVisibilityType_Enum.Visible, "RightText_{InternalName}", createRelation: false)]
    [ControlDef("DescriptiveImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TableCell, ControlVisibilityType_Enum.Visible, "DescriptiveImage_{InternalName}", createRelation: false)]
    [IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVariable", typeof(LanviRa.Resources.Icons))]
    [IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons))]
    [NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
       InternalNameVisible = true,
	   InternalNameDescription = "Name",
	   CaptionProperties = "InternalName",
	   ImageProperties = "NoSkip:Visible:Required"
     )]
    public class VariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode
        , INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode, IDescriptiveImageNode
    {
        // The icon depends only on Visible and NoSkip; the other two arguments are fixed at false.
        override public string ImageName 
        { 
            get 
            { 
                return IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false); 
            } 
        }

        // Falls back to the base caption while InternalName is null or empty.
        override public string InternalCaption 
        {
            get 
            {
                if (string.IsNullOrEmpty(this.InternalName))
                    return base.InternalCaption;
                return this.InternalName; 
            }
        }

        // A name already set in _candidateInternalName takes precedence through the base.
        // Otherwise an attribute-based node proposes the referenced attribute's name, and a null
        // BasedOn falls through to the base via the ?. check.
        override public string CandidateInternalName
        {
            get
            {
                if (!string.IsNullOrEmpty(this._candidateInternalName))
                    return base.CandidateInternalName;
                else if (this.BasedOn?.BasedOn == BasedOnType.Attribute)
                    return KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.BasedOn.ObjKey).Name;
                else
                    return base.CandidateInternalName;
            }
        }

        // GetVariables reads BasedOn.BasedOn and BasedOn.ObjKey with no null check, unlike
        // CandidateInternalName and InitializeGridVariable.
        [NodePropertyDefinition(NotNull = true)]
        public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference BasedOn
        {
            get { return this.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn"); }
            set { this.SetPropertyValue("BasedOn", value); }
        }

        // IsVisibleProperty shows this only for attribute-based variables inside a grid without a
        // DataProvider. It is read only by InitializeGridVariable for BaseTableGrid grids.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
        [DefaultValue(true)]
        public bool LoadFromAttribute
        {
            get { return this.GetPropertyValue<bool>("LoadFromAttribute"); }
            set { this.SetPropertyValue("LoadFromAttribute", value); }
        }

        // IsVisibleProperty shows this only inside a grid that has a DataProvider.
        // InitializeGridVariable reads it only for DataProviderGrid grids.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool LoadFromDataProvider
        {
            get { return this.GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { this.SetPropertyValue("LoadFromDataProvider", value); }
        }

        // Without an explicit value, GetDefaultValue derives it from the attribute's contextual
        // title or, for domains, from InternalName. GetLayout uses it as the label caption, and as
        // the invite message when DescriptionLayout is InviteMessage.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        // When set, GetLayout fills the template's image control with it. When null, the image is
        // removed from the layout, and so is its cell unless a sibling field has an image.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
        public KBObjectReference DescriptiveImage
        {
            get { return this.GetPropertyValue<KBObjectReference>("DescriptiveImage"); }
            set { this.SetPropertyValue("DescriptiveImage", value); }
        }
               
        // Defaults to the DescriptionsLayout of an enclosing AttributesNode. It drives both
        // GetLabelPosition and GetInviteMessage.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [Category("Form")]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return this.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
            set { this.SetPropertyValue("DescriptionLayout", value); }
        }
        
        [NodePropertyDefinition]
        [Category ("Form")]
        [DefaultValue(true)]
        public bool Visible
        {
            get { return this.GetPropertyValue<bool>("Visible"); }
            set { this.SetPropertyValue("Visible", value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return this.GetPropertyValue<bool>("NoSkip"); }
            set { this.SetPropertyValue("NoSkip", value); }
        }

        // Defaults to the parent AttributesNode's readonly setting; otherwise it defaults to true
        // only when the grandparent is a BaseGridNode.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Readonly
        {
            get { return this.GetPropertyValue<bool>("Readonly"); }
            set { this.SetPropertyValue("Readonly", value); }
        }

        // Defaults to the parent AttributesNode's enabled setting; otherwise it defaults to true.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Enabled
        {
            get { return this.GetPropertyValue<bool>("Enabled"); }
            set { this.SetPropertyValue("Enabled", value); }
        }

        // Hidden when DescriptionLayout is InviteMessage, because in that case GetInviteMessage
        // uses Description instead of this value.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        [DefaultValue("")]
        public string InviteMessage
        {
            get { return this.GetPropertyValue<string>("InviteMessage"); }
            set { this.SetPropertyValue("InviteMessage", value); }
        }

        // An empty value removes the left textblock and its cell from the layout and drops the
        // second columnsStyle entry.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LeftText
        {
            get { return this.GetPropertyValue<string>("LeftText"); }
            set { this.SetPropertyValue("LeftText", value); }
        }

        // An empty value removes the right textblock and its cell and drops the fourth
        // columnsStyle entry.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string RightText
        {
            get { return this.GetPropertyValue<string>("RightText"); }
            set { this.SetPropertyValue("RightText", value); }
        }

        // Defaults to the parent AttributesNode's DefaultAttributeClass. It is written to the
        // layout only when not null.
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ClassType Class
        {
            get { return this.GetPropertyValue<ClassType>("Class"); }
            set { this.SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(typeof(InvisibleModeEnum), "KeepSpace")]
        public InvisibleModeEnum InvisibleMode
        {
            get => this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
            set => this.SetPropertyValue("InvisibleMode", value);
        }

        // Reads BasedOn from the supplied property bag, which holds the values being edited, but
        // reads DescriptionLayout from the node itself. gridRoot is the BaseGridNode found by
        // GetParent, or null outside a grid.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BasedOnReference basedOn;
            BaseGridNode gridRoot = this.GetParent<BaseGridNode>();

            switch (propertyName)
            {
                case "InviteMessage":
                    return this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage;

                // True only for an attribute-based variable inside a grid whose DataProvider is
                // null. A null BasedOn, a domain-based variable or a node outside any grid all
                // give false.
                case "LoadFromAttribute":
                    basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (basedOn != null)
                        switch (basedOn.BasedOn)
                        {
                            case BasedOnType.Attribute:
                                if (gridRoot != null)
                                    return gridRoot.DataProvider == null;
                                return false;
                        }
                    return false;

                case "LoadFromDataProvider":
                    if (gridRoot != null)
                        return gridRoot.DataProvider != null;
                    return false;

                default:
                    return true;
            }
        }


        // Returns true when it supplies a default in value. Otherwise it returns false, and value
        // is null in every false case.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            switch (propertyName)
            {
                // Without a BasedOn the default description is an empty string. Other BasedOn
                // kinds besides Attribute and Domain return false.
                case "Description":
                    BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                    if (basedOn == null)
                    {
                        value = "";
                        return true;
                    }
                    switch (basedOn.BasedOn)
                    {
                        case BasedOnType.Attribute:
                            Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, (EntityKey)basedOn.ObjKey);
                            value = attribute.ContextualTitleProperty;
                            return true;

                        // Singularizes InternalName, then puts a space between each lowercase
                        // letter followed by an uppercase one. If ToSingular returns
                        // "CustomerName", the result is "Customer Name". Runs of capitals such as
                        // "ABCode" are left unchanged.
                        case BasedOnType.Domain:
                            string internalName = properties.GetPropertyValue<string>("InternalName");
                            value = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(internalName), "([a-z])([A-Z])", "$1 $2");
                            return true;
                    }
                    value = null;
                    return false;

                // Under an AttributesNode parent the value comes from that node. Anywhere else
                // Enabled defaults to true.
                case "Enabled":
                    if (this.Parent is AttributesNode)
                    {
                        value = (this.Parent as AttributesNode).GetDefaultAttributeEnabledValue();
                        return true;
                    }
                    else
                    {
                        value = true;
                    }
                    return true;

                // Outside an AttributesNode, a variable whose parent sits directly in a
                // BaseGridNode defaults to readonly, and any other placement defaults to editable.
                case "Readonly":
                    if (this.Parent is AttributesNode)
                    {
                        value = (this.Parent as AttributesNode).GetDefaultAttributeReadonlyValue();
                        return true;
                    }
                    else
                    {
                        value = this.Parent.Parent != null && this.Parent.Parent is BaseGridNode;
                    }
                    return true;

                // Only an AttributesNode parent supplies a class. A null class, or any other
                // parent, reports no default.
                case "Class":
                    if (this.Parent is AttributesNode)
                    {
                        value = (this.Parent as AttributesNode).DefaultAttributeClass;
                    }
                    return value != null;

                // Uses GetParent rather than the direct Parent checked in the cases above. Because
                // value holds a boxed enum, it is non-null whenever an AttributesNode is found.
                case "DescriptionLayout":
                    AttributesNode attRoot = this.GetParent<AttributesNode>();
                    if (attRoot != null)
                        value = attRoot.DescriptionsLayout;
                    return value != null;

                default:
                    value = null;
                    return false;
            }
        }

        // The layout size argument s is not read. Side texts are handled first, then the field,
        // image and column styles. The container's controlName is renamed last, and the copy's XML
        // is returned.
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Finds the first table anywhere under layoutRoot whose controlName is
            // "FieldDefinitionTable", and throws if the template has none.
            var mainNode = layoutRoot.SelectSingleNode(string.Format(".//table[@controlName=\"{0}\"]", "FieldDefinitionTable"));
            if (mainNode == null)
                throw new SDPanelDesignerException(string.Format(K2BRes.Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));

            // ImportNode with deep = true copies the template into a fresh document. The edits
            // below therefore never change layoutRoot, and each call starts from the unmodified
            // template.
            XmlNode tableNode = new XmlDocument().ImportNode(mainNode, true);

            UpdateSideTextContent(tableNode, "LeftText", LeftText, this.GetControlNameFromId("LeftText"));
            UpdateSideTextContent(tableNode, "RightText", RightText, this.GetControlNameFromId("RightText"));
            UpdateFieldContent(tableNode);
            UpdateDescriptiveImage(tableNode);
            UpdateColumnsProperty(tableNode);

            tableNode.SetProperty("controlName",this.GetControlNameFromId("FieldContainer"));
            return tableNode.OuterXml;
        }

        // The columnsStyle entries are read positionally as image, left text, field and right
        // text, and only the entries whose cells survive are kept. For "10%;20%;50%;20%" with no
        // sibling image, LeftText "Name" and an empty RightText, the result is "20%;50%". The
        // entry at index 3 is read only when RightText is set.
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            if (tableNode.Attributes["columnsStyle"] != null)
            {
                string[] columns = tableNode.Attributes["columnsStyle"].Value.Split(';');
                List<string> newColumns = new List<string>();

                // Keeps the image column whenever any sibling has an image, matching
                // UpdateDescriptiveImage, which keeps the empty image cell in that same case.
                if (AnySiblingContainsImage())
                    newColumns.Add(columns[0]);

                if (!String.IsNullOrEmpty(LeftText))
                    newColumns.Add(columns[1]);

                newColumns.Add(columns[2]);

                if (!String.IsNullOrEmpty(RightText))
                    newColumns.Add(columns[3]);

                var cols = string.Join(";", newColumns.ToArray());
                tableNode.Attributes["columnsStyle"].Value = cols;
            }
        }

        // A set image requires an image control named "DescriptiveImage" in the template, or the
        // method throws. With no image, the image element is removed, and its parent cell is
        // removed too unless a sibling still has an image.
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            var imageNode = tableNode.SelectSingleNode(string.Format(".//image[@controlName=\"{0}\"]", "DescriptiveImage"));

            if (this.DescriptiveImage != null)
            {
                if (imageNode == null)
                    throw new SDPanelDesignerException(string.Format(K2BRes.Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
                imageNode.SetProperty("image", this.DescriptiveImage);
                imageNode.SetProperty("controlName", this.GetControlNameFromId("DescriptiveImage"));
            }
            else if (imageNode != null)
            {
                var parent = imageNode.ParentNode;
                parent.RemoveChild(imageNode);
                if (!AnySiblingContainsImage())
                    parent.ParentNode.RemoveChild(parent);
            }
        }

        // Checks every child of Parent that implements IDescriptiveImageNode, this node included,
        // and returns false when none has an image.
        private bool AnySiblingContainsImage()
        {
            return this.Parent.Children.Where(a => a is IDescriptiveImageNode).Any(a => (a as IDescriptiveImageNode).DescriptiveImage != null);
        }

        // Collects every field setting into one dictionary and then writes it onto the data
        // element. The element is located by its template attribute "&Variable" and then rewritten
        // to the real variable name.
        private void UpdateFieldContent(XmlNode tableNode)
        {

            Dictionary<string, object> props = new Dictionary<string, object>();

            // Control info entries are added first, and the explicit settings below are added
            // after them.
            AddControlInfoToProperties(props);
            // The layout refers to the variable with a leading "&" on the name resolved from the
            // "Variable" id.
            SDLayoutHelper.SetProperty(ref props, "attribute", "&" + this.GetVariableNameFromId("Variable"));
            SDLayoutHelper.SetProperty(ref props, "labelPosition", this.GetLabelPosition());
            SDLayoutHelper.SetProperty(ref props, "labelCaption", this.Description);
            SDLayoutHelper.SetProperty(ref props, "readonly", this.Readonly);
            // A null Class adds no "class" key, so the template's existing value, if any, is left
            // as it is.
            if (this.Class != null)
                SDLayoutHelper.SetProperty(ref props, "class", this.Class);
            SDLayoutHelper.SetProperty(ref props, "visible", this.Visible);
            SDLayoutHelper.SetProperty(ref props, "invisibleMode", this.InvisibleMode);
            SDLayoutHelper.SetProperty(ref props, "enabled", this.Enabled);
            SDLayoutHelper.SetProperty(ref props, "inviteMessage", this.GetInviteMessage());

            var dataNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (dataNode == null)
                throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDVariableNotFoundInLayout);

            foreach (var prop in props)
                dataNode.SetProperty(prop.Key, prop.Value);
        }

        // A node without a ControlInfoNode child adds nothing to the dictionary.
        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            var controlInfoNode = base.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
                controlInfoNode.SetControlInfoProperties(props);
        }

        // Empty content removes the textblock together with its parent cell, and does nothing when
        // the template lacks the textblock. Non-empty content requires the textblock; it sets the
        // caption and renames the control to controlName.
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            var textNode = tableNode.SelectSingleNode(string.Format(".//textblock[@controlName=\"{0}\"]", textblockControlName));

            if (string.IsNullOrEmpty(content))
            {
                if (textNode != null)
                {
                    var parent = textNode.ParentNode;
                    parent.RemoveChild(textNode);
                    parent.ParentNode.RemoveChild(parent);
                }
            }
            else
            {
                if (textNode == null)
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDNoTextblockWithControlNameExists, textblockControlName));
                textNode.SetProperty("caption", content);
                textNode.SetProperty("controlName", controlName);
            }
        }

        // With the InviteMessage layout the Description serves as the invite message.
        // GetLabelPosition then returns None, so the text does not also appear as a label.
        private string GetInviteMessage()
        {
            
            if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
                return this.Description;
            else
                return this.InviteMessage;
        }

        // Each layout maps to the label position of the same name, except that None and
        // InviteMessage both map to None. Any other value throws with the layout and InternalName
        // in the message.
        private LabelPositionEnum GetLabelPosition()
        {
            switch (this.DescriptionLayout)
            {
                case DescriptionLayoutEnum.None:
                case DescriptionLayoutEnum.InviteMessage:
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

            }
            throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
        }

        // Being an iterator, the body runs only when the result is enumerated, and it yields
        // exactly one variable under the id "Variable". A Domain basis sets DomainBasedOn. Every
        // other basis sets AttributeBasedOn through "as", which gives null when the key is not an
        // attribute.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            var variable = new Jalnora.Genexus.Common.Variable(varPart);
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
                variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.BasedOn.ObjKey) as Domain;
            else
                variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

            yield return new FormVariable(variable, "Variable");
        }

        // Returns one assignment line or an empty string. A base table grid assigns the attribute
        // to an attribute-based variable when LoadFromAttribute is on. A data provider grid copies
        // the member of the same name from the grid's item variable: for variable CustomerName and
        // item variable Item this gives "&CustomerName = &Item.CustomerName".
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            if (GridType == GridType_Enum.BaseTableGrid)
            {
                if (this.BasedOn?.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
                {
                    var bo = new KBObjectReference((EntityKey)this.BasedOn.ObjKey);
                    builder.AppendLine(string.Format("&{0} = {1}", this.GetVariableNameFromId("Variable"), bo.GetName(this.FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
                builder.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
            return builder.ToString();
        }

        public override int GetHelpPageId()
        {
            return 19986;
        }

        // Exposes the inherited InternalName through the explicit IGridVariableNode
        // implementation.
        string IGridVariableNode.InternalName => this.InternalName;
    }
}
