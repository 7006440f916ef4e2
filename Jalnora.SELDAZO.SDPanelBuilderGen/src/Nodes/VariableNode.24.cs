/*
 * Represents one variable in a panel designer tree and turns it into layout XML, variable
 * definitions and grid initialization code. Each property is kept in the node's property bag.
 * Default values and property visibility come from the nearest AttributesNode or BaseGridNode
 * ancestor. GetLayout deep-copies the "FieldDefinitionTable" template from the layout root and
 * then edits the copy: it fills in or removes the side texts, sets up the data field, sets or
 * removes the descriptive image, and trims the columnsStyle entries to the cells that remain.
 * GetVariables and InitializeGridVariable both read BasedOn, so that reference must be set before
 * either is called.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Packages.Patterns.Index;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef and VariableDef attributes declare the controls and the variable this node
    /// produces, each named by a pattern that contains {InternalName}; the IconDef entries are the
    /// images that ImageName chooses from.
    /// </summary>
    [ControlDef("FieldContainer", ControlType_Enum.Normal, ControlVisibilityType_Enum.Always, "FieldContainer_{InternalName}", false)]
    [IconDef("Variable", "LanviRa.Resources.Icons, Variable", typeof(Icons))]
    [ControlDef("RightText", ControlType_Enum.Normal, ControlVisibilityType_Enum.Always, "RightText_{InternalName}", false)]
    [IconDef("InvisibleVar", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
    [IconDef("NoSkipVariable", "LanviRa.Resources.Icons, NoSkipVar", typeof(Icons))]
    [ControlDef("LeftText", ControlType_Enum.Normal, ControlVisibilityType_Enum.Always, "LeftText_{InternalName}", false)]
    [ControlDef("DescriptiveImage", ControlType_Enum.Normal, ControlVisibilityType_Enum.Always, "DescriptiveImage_{InternalName}", false)]
    [NodeDefinition("Variable", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ImageProperties = "NoSkip:Visible:Required")]
    [ControlDef("Variable", ControlType_Enum.Normal, ControlVisibilityType_Enum.Always, "Var_{InternalName}", false)]
    [VariableDef("Variable", VariableVisibilityType_Enum.Always, "{InternalName}", true)]
    public class VariableNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IVariablesGenerator, INoSkip, IGridVariableNode,IDescriptiveImageNode
    {
        /// <summary>
        /// The icon depends only on the Visible and NoSkip flags; the other two arguments are fixed
        /// to false.
        /// </summary>
        public override string ImageName => (string)IconHelper.GetIconNameFromProperties(false, Visible, NoSkip, false);

        /// <summary>
        /// An empty or null InternalName falls back to the base caption, so the tree always shows
        /// some label.
        /// </summary>
        public override string InternalCaption => string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;

        /// <summary>
        /// Uses the referenced attribute's name only when no candidate name has been set yet and
        /// BasedOn points to an attribute; in every other case the base rule decides.
        /// </summary>
        public override string CandidateInternalName => !string.IsNullOrEmpty(_candidateInternalName) || BasedOn == null || BasedOn.BasedOn != BasedOnType.Attribute ?
                                               base.CandidateInternalName :
                                               KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey).Name;

        /// <summary>
        /// Explicit interface member, so grid code that holds the node as IGridVariableNode reads
        /// the same InternalName.
        /// </summary>
        string IGridVariableNode.InternalName => InternalName;

        /// <summary>
        /// Declared NotNull because GetVariables and InitializeGridVariable read BasedOn.BasedOn
        /// without a null check.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>(nameof(BasedOn)); }
            set { this.SetPropertyValue(nameof(BasedOn), value); }
        }

        /// <summary>
        /// Visibility is re-evaluated when the parent or BasedOn changes, because IsVisibleProperty
        /// depends on both.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange:BasedOn")]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>(nameof(LoadFromAttribute)); }
            set { this.SetPropertyValue(nameof(LoadFromAttribute), value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>(nameof(LoadFromDataProvider)); }
            set { this.SetPropertyValue(nameof(LoadFromDataProvider), value); }
        }

        /// <summary>
        /// The default is recomputed when InternalName, the parent or BasedOn changes; each of
        /// these feeds the Description branch of GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
        public string Description
        {
            get { return GetPropertyValue<string>(nameof(Description)); }
            set { this.SetPropertyValue(nameof(Description), value); }
        }

        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Image))]
        public KBObjectReference DescriptiveImage
        {
            get { return GetPropertyValue<KBObjectReference>(nameof(DescriptiveImage)); }
            set { this.SetPropertyValue(nameof(DescriptiveImage), value); }
        }

        /// <summary>
        /// The default comes from the nearest AttributesNode's DescriptionsLayout; outside one, no
        /// default is supplied.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver]
        public DescriptionLayoutEnum DescriptionLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>(nameof(DescriptionLayout)); }
            set { this.SetPropertyValue(nameof(DescriptionLayout), value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Form")]
        public bool Visible
        {
            get { return GetPropertyValue<bool>(nameof(Visible)); }
            set { this.SetPropertyValue(nameof(Visible), value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(false)]
        [Category("Form")]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>(nameof(NoSkip)); }
            set { this.SetPropertyValue(nameof(NoSkip), value); }
        }

        /// <summary>
        /// The default is re-evaluated when nodes are added or removed, because it depends on the
        /// parent or grandparent type.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Readonly
        {
            get { return GetPropertyValue<bool>(nameof(Readonly)); }
            set { this.SetPropertyValue(nameof(Readonly), value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public bool Enabled
        {
            get { return GetPropertyValue<bool>(nameof(Enabled)); }
            set { this.SetPropertyValue(nameof(Enabled), value); }
        }

        /// <summary>
        /// Hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then uses
        /// Description and ignores this value.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Form")]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("DescriptionLayout")]
        public string InviteMessage
        {
            get { return GetPropertyValue<string>(nameof(InviteMessage)); }
            set { this.SetPropertyValue(nameof(InviteMessage), value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string LeftText
        {
            get { return GetPropertyValue<string>(nameof(LeftText)); }
            set { this.SetPropertyValue(nameof(LeftText), value); }
        }

        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string RightText
        {
            get { return GetPropertyValue<string>(nameof(RightText)); }
            set { this.SetPropertyValue(nameof(RightText), value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>(nameof(Class)); }
            set { this.SetPropertyValue(nameof(Class), value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>(nameof(InvisibleMode)); }
            set { this.SetPropertyValue(nameof(InvisibleMode), value); }
        }

        /// <summary>
        /// propertyBag holds the values being edited, so BasedOn is read from it rather than from
        /// this node's stored property; the grid and its DataProvider are still taken from this
        /// node's ancestors.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode grid = GetParent<BaseGridNode>();
            if (propertyName == nameof(LoadFromAttribute))
            {
                BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                // LoadFromAttribute is shown only for attribute-based variables inside a grid that
                // has no data provider, which is the case InitializeGridVariable handles for
                // CustomGrid.
                return basedOn?.BasedOn == BasedOnType.Attribute && grid != null && grid.DataProvider == null;
            }
            if (propertyName == nameof(InviteMessage))
            {
                return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
            }
            if (propertyName == nameof(LoadFromDataProvider))
            {
                // Shown only when an ancestor grid exists and has a data provider, matching the
                // DataProviderGrid case of InitializeGridVariable.
                return grid?.DataProvider != null;
            }
            return true;
        }

        /// <summary>
        /// Returns true when it supplies a default in value; false means no default applies, and
        /// value is then null.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {

            if (propertyName == nameof(Description))
            {
                BasedOnReference basedOnReference = properties.GetPropertyValue<BasedOnReference>("BasedOn");
                if (basedOnReference != null)
                {
                    switch (basedOnReference.BasedOn)
                    {
                        case BasedOnType.Attribute:
                            // BasedOn points to an attribute here, so the object found by ObjKey
                            // is cast directly and its contextual title becomes the description.
                            Attribute att = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOnReference.ObjKey);
                            value = att.ContextualTitleProperty;
                            break;
                        case BasedOnType.Domain:
                            // For a domain, the variable's own name is made singular and then
                            // split at lower-to-upper case boundaries. Consecutive capitals are
                            // not split, so "customerID" becomes "customer ID".
                            value = Pluralizer.ToSingular(properties.GetPropertyValue<string>(nameof(InternalName)));
                            value = Regex.Replace(value.ToString(), "([a-z])([A-Z])", "$1 $2"); //From camelCase to space lower case and upper case; eg "myCustomer" => "my Customer"
                            break;
                        // Any other BasedOn kind gives no default.
                        default:
                            value = null;
                            return false;
                    }
                    return true;
                }
                // With no BasedOn reference the default is an empty description, and it is still
                // reported as supplied.
                value = "";
                return true;
            }
            if (propertyName == nameof(Class))
            {
                // A null class from the AttributesNode, or any other kind of parent, returns false
                // so that no default is applied.
                value = (Parent is AttributesNode) ? ((AttributesNode)Parent).DefaultAttributeClass : null;
                return value != null;
            }
            if (propertyName == nameof(Enabled))
            {
                // Outside an AttributesNode the variable is enabled by default.
                value = (Parent is AttributesNode) ? ((AttributesNode)Parent).GetDefaultAttributeEnabledValue() : true;
                return true;
            }
            if (propertyName == nameof(Readonly))
            {
                // Outside an AttributesNode, the variable is read-only by default only when its
                // grandparent is a grid. This branch needs Parent to be non-null.
                value = (Parent is AttributesNode) ? ((AttributesNode)Parent).GetDefaultAttributeReadonlyValue() : (Parent.Parent != null && Parent.Parent is BaseGridNode);
                return true;
            }
            if (propertyName == nameof(DescriptionLayout))
            {
                // Takes the layout from the nearest AttributesNode ancestor, not only from the
                // direct parent.
                AttributesNode attributesNode = GetParent<AttributesNode>();
                if (attributesNode != null)
                {
                    value = attributesNode.DescriptionsLayout;
                    return true;
                }
                value = null;
                return false;
            }
            value = null;
            return false;
        }

        /// <summary>
        /// Returns the XML of one field container for this variable, built from the template table
        /// found in layoutRoot.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The layout must contain a table whose controlName is "FieldDefinitionTable";
            // otherwise an SDPanelDesignerException names the missing control.
            XmlNode fieldContainerTableNode = layoutRoot.SelectSingleNode(".//table[@controlName=\"FieldDefinitionTable\"]");
            if (fieldContainerTableNode == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTableWithControlNameExists, "FieldDefinitionTable"));
            }

            // ImportNode with deep set to true copies the whole subtree into a new document, so
            // the edits below never change layoutRoot and the template stays reusable for other
            // nodes.
            XmlNode clonedNode = new XmlDocument().ImportNode(fieldContainerTableNode, true);
            UpdateSideTextContent(clonedNode, textblockControlName: "LeftText", content: LeftText, controlName: GetControlNameFromId("LeftText"));
            UpdateSideTextContent(clonedNode, textblockControlName: "RightText", content: RightText, controlName: GetControlNameFromId("RightText"));
            UpdateFieldContent(clonedNode);
            UpdateDescriptiveImage(clonedNode);
            UpdateColumnsProperty(clonedNode);
            // The outer table is renamed last, from the template's name to this node's container
            // control name.
            SDLayoutHelper.SetProperty(clonedNode, "controlName", GetControlNameFromId("FieldContainer"));
            return clonedNode.OuterXml;
        }

        /// <summary>
        /// columnsStyle holds ';'-separated widths in template order: image, left text, field,
        /// right text. The template value must have at least four entries. With "a;b;c;d", a
        /// non-empty LeftText, an empty RightText and no images among the siblings, the result is
        /// "b;c".
        /// </summary>
        private void UpdateColumnsProperty(XmlNode tableNode)
        {
            // Templates without columnsStyle are left as they are.
            if (tableNode.Attributes["columnsStyle"] == null)
            {
                return;
            }
            string[] splittedCurrentValue = tableNode.Attributes["columnsStyle"].Value.Split(';');
            List<string> splittedInitialValue = new List<string>();
            // The image column is kept when any node under the same parent has an image, so the
            // columns stay aligned across siblings even when this node has none.
            if (AnySiblingContainsImage())
            {
                splittedInitialValue.Add(splittedCurrentValue[0]);
            }
            if (!string.IsNullOrEmpty(LeftText))
            {
                splittedInitialValue.Add(splittedCurrentValue[1]);
            }
            // The field column is always kept.
            splittedInitialValue.Add(splittedCurrentValue[2]);
            if (!string.IsNullOrEmpty(RightText))
            {
                splittedInitialValue.Add(splittedCurrentValue[3]);
            }
            string columnsToReplace = string.Join(";", splittedInitialValue.ToArray());
            tableNode.Attributes["columnsStyle"].Value = columnsToReplace;
        }

        /// <summary>
        /// Sets the image attribute in the layout. Needed to store the picture into the current node if using a <see cref="Image"/>
        /// </summary>
        /// <param name="tableNode">The layout <see cref="XmlNode"/> table container.</param>
        private void UpdateDescriptiveImage(XmlNode tableNode)
        {
            // The image placeholder is required only when DescriptiveImage is set; without one, a
            // missing placeholder is not an error.
            XmlNode imageNode = tableNode.SelectSingleNode(".//image[@controlName=\"DescriptiveImage\"]");
            if (DescriptiveImage != null)
            {
                if (imageNode == null)
                {
                    throw new SDPanelDesignerException(string.Format(Messages.SDNoImageWithControlNameExists, "DescriptiveImage"));
                }

                SDLayoutHelper.SetProperty(imageNode, "image", DescriptiveImage);
                SDLayoutHelper.SetProperty(imageNode, "controlName", GetControlNameFromId("DescriptiveImage"));
                return;
            }
            if (imageNode == null)
            {
                return;
            }
            //The node has no descriptive image, so the image is removed from the table
            XmlNode oldParent = imageNode.ParentNode;
            oldParent.RemoveChild(imageNode);
            //If no sibling shows an image either, the image cell is removed too
            if (!AnySiblingContainsImage())
            {
                // The cell is dropped only when no sibling needs it. This matches
                // UpdateColumnsProperty, which keeps the first column under the same condition.
                oldParent.ParentNode.RemoveChild(oldParent);
            }
        }

        /// <summary>
        /// Parent.Children includes this node, so the result also reflects this node's own
        /// DescriptiveImage.
        /// </summary>
        private bool AnySiblingContainsImage()
        {
            return Parent.Children
                                  .Where(a => a is IDescriptiveImageNode)
                                  .Any(a => (a as IDescriptiveImageNode)?.DescriptiveImage != null);

        }

        /// <summary>
        /// Collects the data field's properties in a dictionary and then writes each one onto the
        /// template's data element. Entries from a ControlInfoNode child go in first.
        /// </summary>
        private void UpdateFieldContent(XmlNode tableNode)
        {
            Dictionary<string, object> properites = new Dictionary<string, object>();
            AddControlInfoToProperties(properites);
            // Binds the field to this node's generated variable, prefixed with '&' as in the
            // template placeholder.
            SDLayoutHelper.SetProperty(ref properites, "attribute", "&" + GetVariableNameFromId("Variable"));
            SDLayoutHelper.SetProperty(ref properites, "labelPosition", GetLabelPosition());
            SDLayoutHelper.SetProperty(ref properites, "labelCaption", Description);
            SDLayoutHelper.SetProperty(ref properites, "readonly", Readonly);
            // The class is written only when set, so otherwise the template's own value stays.
            if (Class != null)
            {
                SDLayoutHelper.SetProperty(ref properites, "class", Class);
            }
            SDLayoutHelper.SetProperty(ref properites, "visible", Visible);
            SDLayoutHelper.SetProperty(ref properites, "invisibleMode", InvisibleMode);
            SDLayoutHelper.SetProperty(ref properites, "enabled", Enabled);
            // The label position and invite message both come from DescriptionLayout; with
            // InviteMessage the label is hidden and Description shows as the invite text.
            SDLayoutHelper.SetProperty(ref properites, "inviteMessage", GetInviteMessage());

            // The template marks the field with the placeholder attribute "&Variable"; the loop
            // below overwrites that attribute with the real variable name.
            XmlNode variableNode = tableNode.SelectSingleNode(".//data[@attribute=\"&Variable\"]");
            if (variableNode == null)
            {
                throw new SDPanelDesignerException(Messages.SDVariableNotFoundInLayout);
            }

            foreach (KeyValuePair<string, object> item in properites)
            {
                SDLayoutHelper.SetProperty(variableNode, item.Key, item.Value);
            }
        }

        private void AddControlInfoToProperties(Dictionary<string, object> props)
        {
            // The ControlInfoNode child is optional; without one, only the properties set in
            // UpdateFieldContent are written.
            ControlInfoNode child = GetChildByType<ControlInfoNode>();
            if (child != null)
            {
                child.SetControlInfoProperties(props);
            }
        }

        /// <summary>
        /// Fills in one side text cell or removes it. An empty content removes both the textblock
        /// and its enclosing cell, and a missing textblock is then ignored. Non-empty content
        /// requires the textblock to exist.
        /// </summary>
        private void UpdateSideTextContent(XmlNode tableNode, string textblockControlName, string content, string controlName)
        {
            XmlNode textblockNode = tableNode.SelectSingleNode($".//textblock[@controlName=\"{textblockControlName}\"]");

            if (string.IsNullOrEmpty(content))
            {
                //Don´t show empty side texts
                if (textblockNode != null)
                {
                    XmlNode parent = textblockNode.ParentNode;
                    parent.RemoveChild(textblockNode);
                    parent.ParentNode.RemoveChild(parent);
                }
                return;
            }

            if (textblockNode == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.SDNoTextblockWithControlNameExists, textblockControlName));
            }

            SDLayoutHelper.SetProperty(textblockNode, "caption", content);
            SDLayoutHelper.SetProperty(textblockNode, "controlName", controlName);
        }

        /// <summary>
        /// With the InviteMessage layout, Description is shown inside the field in place of the
        /// separate InviteMessage text.
        /// </summary>
        private string GetInviteMessage()
        {
            return DescriptionLayout switch
            {
                DescriptionLayoutEnum.InviteMessage => Description,
                _ => InviteMessage,
            };
        }

        /// <summary>
        /// Maps DescriptionLayout to a label position. Both InviteMessage and None give no label.
        /// Any other value throws, and the message names the layout and the node.
        /// </summary>
        private LabelPositionEnum GetLabelPosition()
        {
            return DescriptionLayout switch
            {
                DescriptionLayoutEnum.InviteMessage or DescriptionLayoutEnum.None => LabelPositionEnum.None,
                DescriptionLayoutEnum.Bottom => LabelPositionEnum.Bottom,
                DescriptionLayoutEnum.Left => LabelPositionEnum.Left,
                DescriptionLayoutEnum.Right => LabelPositionEnum.Right,
                DescriptionLayoutEnum.Top => LabelPositionEnum.Top,
                DescriptionLayoutEnum.PlatformDefault => LabelPositionEnum.PlatformDefault,
                _ => throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName))
            };
        }

        /// <summary>
        /// Yields a single variable, named "Variable" in the form, typed after its BasedOn object.
        /// Because this is an iterator, the lookups run only when the result is enumerated.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            VariableNode currentVariable = this;
            Variable variable = new Variable(varPart);
            switch (currentVariable.BasedOn.BasedOn)
            {
                // Domain-based variables take their type from the domain; every other BasedOn
                // kind, attribute included, is looked up as an attribute. The as cast leaves the
                // property null if the object found is of another type.
                case BasedOnType.Domain:
                    variable.DomainBasedOn = KBObject.Get(currentVariable.FormDesignerPart.Model, currentVariable.BasedOn.ObjKey) as Domain;
                    break;
                default:
                    variable.AttributeBasedOn = KBObject.Get(currentVariable.FormDesignerPart.Model, currentVariable.BasedOn.ObjKey) as Attribute;
                    break;
            }

            yield return new FormVariable(variable, "Variable");
        }

        /// <summary>
        /// Builds the statement that loads this variable for each grid row. For a custom grid with
        /// an attribute and LoadFromAttribute set, a variable Price based on attribute ProductPrice
        /// gives "&amp;Price = ProductPrice". For a data provider grid whose item variable is Item,
        /// it gives "&amp;Price = &amp;Item.Price". Every other case returns an empty string.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder gridVariableStatement = new StringBuilder();

            switch (GridType)
            {
                case GridType_Enum.CustomGrid:
                    if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                    {
                        KBObjectReference selectedAttribute = new KBObjectReference(BasedOn.ObjKey);
                        gridVariableStatement.AppendLine("&" + GetVariableNameFromId("Variable") + " = " + selectedAttribute.GetName(FormDesignerPart.Model));
                    }
                    break;
                case GridType_Enum.DataProviderGrid:
                    if (LoadFromDataProvider)
                    {
                        gridVariableStatement.AppendLine("&" + GetVariableNameFromId("Variable") + " = &" + baseGridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + GetVariableNameFromId("Variable"));
                    }
                    break;
                default:
                    break;
            }

            return gridVariableStatement.ToString();
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19986;
        }

    }
}
