/*
 * Defines a panel-designer node that groups attribute, variable or SDT-field child nodes and
 * renders them as a responsive table. Its properties are kept through GetPropertyValue and
 * SetPropertyValue. When the node sits under a LayoutContentNode, LayoutSlotName picks the
 * LayoutDefinitionAttributesNode with the same InternalName, and that slot supplies defaults for
 * descriptions layout, attribute class, readonly and enabled values. GetLayout and
 * ApplyTransformation both build the table XML through SDLayoutHelper for one LayoutSize. When
 * BasedOnSDT is set, GetVariables contributes an SDT-typed variable and
 * InferAttributesContentFromAttributes creates SDT field children instead of attribute or variable
 * children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using System.Xml;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("MainAttributesTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Dynamic, "AttributesTable_{InternalName}", false)]
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("SDTVariable", VariableVisibilityType_Enum.Dynamic, "{InternalName}_SDT", true)]
    public class AttributesNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, INodeGetDefaultValue, IDynamicLayoutContentNode, IVariablesGenerator, IGetCommands
    {
        /// <summary>
        /// Uses the user-given InternalName as the caption and falls back to the base caption only
        /// when that name is null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get { return String.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
        }

        /// <summary>
        /// Read-only in the property grid; IsVisibleProperty shows it only under a
        /// LayoutContentNode. Its value is the key used to find the matching
        /// LayoutDefinitionAttributesNode in every slot lookup below.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), System.ComponentModel.DefaultValue(""), System.ComponentModel.ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// When no value is stored, GetDefaultValue supplies it: PlatformDefault with no slot name,
        /// otherwise the slot's DefaultDescriptionsLayout.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("LayoutSlotName")]
        public DescriptionLayoutEnum DescriptionsLayout
        {
            get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionsLayout"); }
            set { SetPropertyValue("DescriptionsLayout", value); }
        }

        [NodePropertyDefinition,BaseDesignerNodeVisibleResolver("OnParentChange") , BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        [NodePropertyDefinition, System.ComponentModel.Category("SDT"), KBObjectReferenceSettings(typeof(SDT)), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public KBObjectReference BasedOnSDT
        {
            get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// Resolves the stored reference against the form's model. Yields null when BasedOnSDT is
        /// null or the resolved object is not this SDT type.
        /// </summary>
        public Jalnora.Genexus.Common.Objects.SDT BasedOnSdtObject
        {
            get { return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT; }
        }

        [NodePropertyDefinition, System.ComponentModel.Category("SDT"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public String BasedOnSDTLevel
        {
            get { return GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { SetPropertyValue("BasedOnSDTLevel", value); }
        }

        /// <summary>
        /// Returns true only when a default was produced. For property names other than the two
        /// handled here, value stays null and the result is false, so the caller gets no default.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            if (propertyName == "DescriptionsLayout")
            {
                if (String.IsNullOrEmpty(this.LayoutSlotName))
                {
                    value = DescriptionLayoutEnum.PlatformDefault;
                }
                else
                {
                    // A slot name is set, so the default comes from the matching slot in the
                    // parent's layout definition.
                    value = this.GetDescriptionsLayoutFromLayoutObject();
                }
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            return value != null;
        }

        private DescriptionLayoutEnum GetDescriptionsLayoutFromLayoutObject()
        {
            // Takes the first slot whose InternalName equals LayoutSlotName, so with duplicate
            // slot names only the first one counts.
            LayoutDefinitionAttributesNode atts =
                ((LayoutContentNode)this.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().
                GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(node => node.InternalName == this.LayoutSlotName);
            // A slot name that matches no slot in the layout definition falls back to
            // PlatformDefault, the same as having no slot name.
            if (atts == null)
            {
                return DescriptionLayoutEnum.PlatformDefault;
            }
            else
            {
                return atts.DefaultDescriptionsLayout;
            }
        }

        /// <summary>
        /// Hides LayoutSlotName unless the direct parent is a LayoutContentNode. Every other
        /// property stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "LayoutSlotName")
            {
                return this.Parent != null && Parent is LayoutContentNode;
            }
            return true;
        }

        /// <summary>
        /// Yields the six add-grid and add-attributes commands lazily, creating new command
        /// instances on each enumeration.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromTransaction();
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromDataProvider();
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddGridFromSDT();
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromTransaction();
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromSDT();
            yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandAddAttributesFromDataProvider();
        }

        /// <summary>
        /// Under a grid, passes the grid's GridSummary control name to the table builder as the
        /// layoutName variable. Otherwise the variables dictionary stays empty.
        /// </summary>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            Dictionary<string, object> variables = new Dictionary<string, object>();
            if (this.Parent is BaseGridNode)
            {
                variables.Add("layoutName", (this.Parent as BaseGridNode).GetControlNameFromId("GridSummary"));
            }

            // The table builder also gets this node's MainAttributesTable control name and the
            // grid scroll height map taken from the form's root SDForm.
            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("MainAttributesTable"), variables, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        /// <summary>
        /// Builds the same table XML that GetLayout does, without the layoutName variable. It then
        /// injects that XML into every node that the slot's XPath selects in the layout XML.
        /// </summary>
        public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, System.Collections.Generic.List<System.Xml.XmlNode> modifiedNodes,
                    System.Xml.XmlNode layoutRoot, LayoutSize s)
        {
            XmlDocument table = new XmlDocument();
            table.LoadXml(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, base.GetControlNameFromId("MainAttributesTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
            // Only the inner XML is kept, so the wrapping root element of the generated table is
            // dropped and each matched node keeps its own element.
            string inner = table.DocumentElement.InnerXml;

            // Finds the slot by name among the direct children of the layout node. Its XPath
            // expression decides which nodes get replaced.
            LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            foreach (XmlNode node in xml.SelectNodes(attributesNode.AttributesTableXpathSearchExpression))
            {
                // Sets the controlName property before overwriting the content, so each matched
                // node carries this node's table name.
                SDLayoutHelper.SetProperty(node, "controlName", base.GetControlNameFromId("MainAttributesTable"));
                node.InnerXml = inner;
            }
        }
        /// <summary>
        /// Maps the slot's AttributesTable control name to this node's MainAttributesTable name. An
        /// existing entry for that key is overwritten.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, System.Collections.Generic.Dictionary<string, string> controlNameMap, System.Collections.Generic.Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionAttributesNode attributesNode = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            controlNameMap[attributesNode.GetControlNameFromId("AttributesTable")] = base.GetControlNameFromId("MainAttributesTable");
        }

        /// <summary>
        /// Returns the slot's DefaultAttributeClass, or null when the parent is not a
        /// LayoutContentNode or no slot matches LayoutSlotName.
        /// </summary>
        public ClassType DefaultAttributeClass
        {
            get
            {
                if (this.Parent is LayoutContentNode)
                {
                    LayoutDefinitionAttributesNode atts = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().
                          GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(node => node.InternalName == this.LayoutSlotName);
                    if (atts != null)
                    {
                        return atts.DefaultAttributeClass;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the slot's readonly default. With no layout-content parent or no matching slot
        /// it returns true.
        /// </summary>
        public bool GetDefaultAttributeReadonlyValue()
        {
            if (this.Parent is LayoutContentNode)
            {
                LayoutDefinitionAttributesNode atts = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().
                     GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(node => node.InternalName == this.LayoutSlotName);
                if (atts != null)
                {
                    return atts.DefaultAttributeReadonlyValue;
                }
            }
            return true;
        }


        /// <summary>
        /// Same lookup as the readonly default; it returns the slot's enabled default and true when
        /// there is no slot.
        /// </summary>
        public bool GetDefaultAttributeEnabledValue()
        {
            if (this.Parent is LayoutContentNode)
            {
                LayoutDefinitionAttributesNode atts = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().
                     GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(node => node.InternalName == this.LayoutSlotName);
                if (atts != null)
                {
                    return atts.DefaultAttributeEnabledValue;
                }
            }
            return true;
        }


        /// <summary>
        /// Yields at most one variable, and only when BasedOnSDT is set. Its custom type is built
        /// from the resolved SDT object, and it is tagged "SDTVariable", the id declared in the
        /// class's VariableDef.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.BasedOnSDT != null)
            {
                Variable variable = new Variable(varPart);
                variable.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.BasedOnSdtObject, eDBType.GX_SDT));
                yield return new FormVariable(variable, "SDTVariable");
            }
        }

        #region Helper methods

        /// <summary>
        /// Returns the variable name generated for the "SDTVariable" id, the variable that
        /// GetVariables declares.
        /// </summary>
        internal string BasedOnSDTVariableName()
        {
            return this.GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// When the node is based on an SDT with no level, it returns its own SDT variable name. In
        /// every other case the helper finds the node that defines the SDT. A grid returns its main
        /// SDT and another AttributesNode is asked recursively, so the chain ends at a grid or at a
        /// node based directly on an SDT. Any other definer throws.
        /// </summary>
        internal string GetLevelSDT()
        {
            BaseDesignerNode BasedOnSDTDefinerNode;
            if (this.BasedOnSDT != null && string.IsNullOrEmpty(BasedOnSDTLevel))
            {
                return BasedOnSDTVariableName();
            }
            else
            {
                BasedOnSDTDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
            }
            
            if (BasedOnSDTDefinerNode is BaseGridNode)
            {
                return (string)((BaseGridNode)BasedOnSDTDefinerNode).GetMainSDT();
            }
            else if (BasedOnSDTDefinerNode is AttributesNode)
            {
                return (string)((AttributesNode)BasedOnSDTDefinerNode).GetLevelSDT();
            }
            else
            {
                // The message names this node and the SDT element built from BasedOnSdtObject and
                // BasedOnSDTLevel.
                throw new Exception.SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, BaseDesignerNode.GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
            }
        }
        #endregion

        /// <summary>
        /// Adds one child per candidate attribute, each one visible by the attribute's
        /// VisibleDefault. The child's kind depends on BasedOnSDT and, without an SDT, on
        /// useAttributes.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, Boolean useAttributes)
        {
            BaseDesignerNode node;
            foreach (AbstractAttribute att in candidateAttributes)
            {
                if (BasedOnSDT == null) //Attributes are based on attributes
                {
                    if (useAttributes)
                    {
                        // The AttributeNode references the KB object behind att.BasedOn through
                        // its key, and att.Name becomes its candidate name.
                        node = new AttributeNode(this, FormDesignerPart);
                        ((AttributeNode)node).CandidateInternalName = att.Name;
                        ((AttributeNode)node).Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                        ((AttributeNode)node).Visible = att.VisibleDefault;

                        this.AddNewChild(node);
                    }
                    else
                    {
                        // With useAttributes false, a VariableNode is based on the same object as
                        // the candidate, so it takes that attribute's definition without binding
                        // to the attribute.
                        node = new VariableNode(this, FormDesignerPart);
                        ((VariableNode)node).CandidateInternalName = att.Name;
                        ((VariableNode)node).BasedOn = att.BasedOn;
                        ((VariableNode)node).Visible = att.VisibleDefault;

                        this.AddNewChild(node);
                    }
                }
                else if (BasedOnSDT != null) //Attributes are based on an SDT
                {
                    // The candidate name is prefixed with the SDT name, for example SDT "Customer"
                    // and field "Name" give "Customer_Name". The field is matched by att.Name.
                    node = new SDTVariableNode(this, FormDesignerPart);
                    ((SDTVariableNode)node).CandidateInternalName = BasedOnSDT.GetName(FormDesignerPart.Model) + "_" + att.Name;
                    ((SDTVariableNode)node).Field = att.Name;
                    ((SDTVariableNode)node).Visible = att.VisibleDefault;

                    this.AddNewChild(node);
                }
            }
        }

        public override int GetHelpPageId()
        {
            return 19925;
        }
    }

}
