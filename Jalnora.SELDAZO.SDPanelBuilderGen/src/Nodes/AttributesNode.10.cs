/*
 * Defines a designer node that groups attribute, variable or SDT-field children into a table of a
 * panel layout, and keeps its properties in the node's property bag. When the node sits under a
 * layout content node, LayoutSlotName selects the matching attributes slot of the layout
 * definition. That slot supplies defaults for descriptions layout, attribute class, readonly and
 * enabled values, and the XPath used when applying layout transformations. Layout XML comes from
 * SDLayoutHelper, built from ResponsiveSizes and the form's grid scroll-height map, and is either
 * returned as a string or spliced into matching table nodes. When BasedOnSDT is set, the node
 * declares one SDT variable, fills itself with SDT field children, and GetLevelSDT resolves which
 * SDT expression those fields belong to.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Common.Util;
using Artech.Common.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids declared here, SDTVariable and MainAttributesTable, are the same ids later passed to
    /// GetVariableNameFromId, GetControlNameFromId and FormVariable, so both sides must be renamed
    /// together.
    /// </summary>
    [VariableDef(name:"SDTVariable", vis:VariableVisibilityType_Enum.Private, value:"{InternalName}_SDT", initialized:true)]
    [ControlDef(name:"MainAttributesTable", type:ControlType_Enum.Table, value:"AttributesTable_{InternalName}", vis:ControlVisibilityType_Enum.Private)]
    [NodeDefinition("Attributes", false, "LanviRa.Resources.Icons, Attributes", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class AttributesNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, IGetRowsCells, INodeGetDefaultValue, IDynamicLayoutContentNode, IVariablesGenerator, IGetCommands
    {
        /// <summary>
        /// Shows the user-given InternalName as the caption, and falls back to the base caption
        /// while that name is null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }

                return InternalName;
            }
        }

        [NodePropertyDefinition()]
        [DefaultValue("")]
        public string Title
        {
            get
            {
                return (this.GetPropertyValue<string>("Title"));
            }
            set
            {
                this.SetPropertyValue("Title", value);
            }
        }

        /// <summary>
        /// The slot lookups below compare each layout definition slot's InternalName against this
        /// value, while GetDefaultValue skips the lookup entirely when it is empty.
        /// IsVisibleProperty hides it unless the direct parent is a LayoutContentNode.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver( "OnParentChange" )]
        [ReadOnly(true)]
        [DefaultValue("")]      
        public string LayoutSlotName
        {
            get
            {
                return (this.GetPropertyValue<string>("LayoutSlotName"));
            }
            set
            {
                this.SetPropertyValue("LayoutSlotName", value);
            }
        }

        /// <summary>
        /// GetDefaultValue computes its default from the slot named by LayoutSlotName, falling back
        /// to PlatformDefault.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("LayoutSlotName")]
        public DescriptionLayoutEnum DescriptionsLayout
        {
            get
            {
                return (this.GetPropertyValue<DescriptionLayoutEnum>("DescriptionsLayout"));
            }
            set
            {
                this.SetPropertyValue("DescriptionsLayout", value);
            }
        }

        /// <summary>
        /// GetDefaultValue obtains its default from SDLayoutHelper, and the value feeds both
        /// GetLayout and ApplyTransformation.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return this.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                this.SetPropertyValue("ResponsiveSizes", value);
            }
        }

        [NodePropertyDefinition()]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference BasedOnSDT
        {
            get { return this.GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
            set { this.SetPropertyValue("BasedOnSDT", value); }
        }

        /// <summary>
        /// Resolves the reference against the form's model, and is null when no reference is set or
        /// when the referenced object is not an SDT.
        /// </summary>
        public SDT BasedOnSdtObject
        {
            get
            {
                return BasedOnSDT?.GetKBObject(FormDesignerPart.Model) as SDT;
            }
        }

        /// <summary>
        /// When BasedOnSDT is set and this level is left empty, GetLevelSDT uses this node's own
        /// SDT variable; any non-empty level routes the lookup through SDTHandlingHelper instead.
        /// </summary>
        [NodePropertyDefinition()]
        [Category("SDT")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string BasedOnSDTLevel
        {
            get { return this.GetPropertyValue<string>("BasedOnSDTLevel"); }
            set { this.SetPropertyValue("BasedOnSDTLevel", value); }
        }

        /// <summary>
        /// Returns true only when a default was produced. DescriptionsLayout always yields an enum
        /// value and so returns true, ResponsiveSizes returns false only if the helper gives null,
        /// and every other property name gives null and false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "DescriptionsLayout")
            {
                if (String.IsNullOrEmpty(this.LayoutSlotName))
                {
                    value = DescriptionLayoutEnum.PlatformDefault;
                }
                else
                {
                    value = this.GetDescriptionsLayoutFromLayoutObject();
                }
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
            }
            else
            {
                value = null;
            }

            return (value != null);
        }

        /// <summary>
        /// Takes the LayoutContentNode returned by GetParent and finds the first attributes slot in
        /// its layout definition whose InternalName equals LayoutSlotName. It returns that slot's
        /// default, or PlatformDefault when no slot matches.
        /// </summary>
        DescriptionLayoutEnum GetDescriptionsLayoutFromLayoutObject()
        {
            LayoutDefinitionAttributesNode parentObject = ((LayoutContentNode)this.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(
                delegate(LayoutDefinitionAttributesNode atts)
                {
                    return (atts.InternalName == this.LayoutSlotName);
                });
            if (parentObject == null)
            {
                return DescriptionLayoutEnum.PlatformDefault;
            }

            return parentObject.DefaultDescriptionsLayout;
        }

        /// <summary>
        /// Only LayoutSlotName is ever hidden, and only when the node has no parent or its direct
        /// parent is not a LayoutContentNode; every other property stays visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "LayoutSlotName" && (this.Parent == null || !(this.Parent is LayoutContentNode)))
            {
                return false;
            }

            return true;
        }

        #region IGetCommand Members

        /// <summary>
        /// Each enumeration creates six new command objects: three that add grids and three that
        /// add attributes, each from a transaction, a data provider or an SDT.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddAttributesFromDataProvider();
        }

        #endregion

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            Dictionary<string, object> values;

            // When nested in a grid, the grid's GridSummary control name goes to the helper under
            // the layoutName key; otherwise the value map is empty.
            if (this.Parent is BaseGridNode)
            {
                values = new Dictionary<string, object>() { { "layoutName", (this.Parent as BaseGridNode).GetControlNameFromId("GridSummary") } };
            }
            else
            {
                values = new Dictionary<string, object>();
            }

            return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, this.GetControlNameFromId("MainAttributesTable"), values, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        #region INodeGetCells Members

        /// <summary>
        /// Row and cell computation is delegated entirely to SDLayoutHelper, with this node as
        /// input.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        #endregion

        /// <summary>
        /// Builds this node's table XML for the given size, then copies its children into every
        /// table node that the matching slot's XPath expression finds in xml. Unlike GetLayout, no
        /// value map is passed, so a grid parent's layoutName is not supplied, and modifiedNodes is
        /// not touched.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, System.Collections.Generic.List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(this.ResponsiveSizes, s, layoutRoot, this, base.GetControlNameFromId("MainAttributesTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));

            // Only the children of the generated root are kept; the root element itself is
            // discarded and each existing table node in xml stays in place.
            string innerXml = xdoc.DocumentElement.InnerXml;

            //Avoid the switch of each use of "controlName" at the format code by setting it in the original one

            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(delegate(BaseDesignerNode n) { return n.InternalName == this.LayoutSlotName; });

            // Each matched node first gets controlName set and then has its whole content replaced
            // by the generated inner XML, so its previous children are lost.
            foreach (XmlNode attTable in xml.SelectNodes(atts.AttributesTableXpathSearchExpression))
            {
                SDLayoutHelper.SetProperty(attTable, "controlName", base.GetControlNameFromId("MainAttributesTable"));
                attTable.InnerXml = innerXml;
            }
        }

        /// <summary>
        /// Records that the slot's AttributesTable control is renamed to this node's
        /// MainAttributesTable control. The indexer overwrites any earlier entry with the same key,
        /// and variableNameMap is left unchanged.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionAttributesNode atts = (LayoutDefinitionAttributesNode)layoutNode.Children.FirstOrDefault(delegate(BaseDesignerNode n) { return n.InternalName == this.LayoutSlotName; });
            controlNameMap[atts.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("MainAttributesTable");
        }

        
        /// <summary>
        /// Reads the slot matching LayoutSlotName under the direct parent, and is null when the
        /// parent is not a LayoutContentNode or no slot matches.
        /// </summary>
        public ClassType DefaultAttributeClass
        {
            get
            {
                if (this.Parent is LayoutContentNode)
                {
                    LayoutDefinitionAttributesNode atts = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(delegate(LayoutDefinitionAttributesNode slot) {
                        return slot.InternalName == this.LayoutSlotName;
                    });

                    if (atts != null)
                    {
                        return atts.DefaultAttributeClass;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Uses the same slot lookup as DefaultAttributeClass; without a matching slot, attributes
        /// default to readonly, so true is returned.
        /// </summary>
        public bool GetDefaultAttributeReadonlyValue()
        {
            if (this.Parent is LayoutContentNode)
            {
                LayoutDefinitionAttributesNode atts = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(delegate(LayoutDefinitionAttributesNode slot) {
                    return slot.InternalName == this.LayoutSlotName;
                });

                if (atts != null)
                {
                    return atts.DefaultAttributeReadonlyValue;
                }
            }

            return true;
        }

        /// <summary>
        /// Uses the same slot lookup again; enabled defaults to true when no slot applies.
        /// </summary>
        public bool GetDefaultAttributeEnabledValue()
        {
            if (this.Parent is LayoutContentNode)
            {
                LayoutDefinitionAttributesNode atts = ((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionAttributesNode>().FirstOrDefault(delegate(LayoutDefinitionAttributesNode slot) {
                    return slot.InternalName == this.LayoutSlotName;
                });

                if (atts != null)
                {
                    return atts.DefaultAttributeEnabledValue;
                }
            }

            return true;
        }

        /// <summary>
        /// Yields a single variable only while BasedOnSDT is set, and nothing otherwise. The
        /// variable is typed as the referenced SDT and bound to the SDTVariable id, which
        /// BasedOnSDTVariableName later resolves to a name.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
        {
            if (this.BasedOnSDT != null)
            {
                var vars = new Variable(varsPart);
                vars.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(this.BasedOnSdtObject, eDBType.GX_SDT));
                yield return new FormVariable(vars, "SDTVariable");
            }
        }


        /// <summary>
        /// Maps the SDTVariable id to the variable name actually assigned in the form.
        /// </summary>
        internal String BasedOnSDTVariableName() {
            
            return (string)this.GetVariableNameFromId("SDTVariable");
        }

        /// <summary>
        /// Returns the SDT expression that child fields read from. A node with its own SDT and no
        /// level answers directly. Otherwise SDTHandlingHelper picks the defining node: a grid
        /// answers with its main SDT, another AttributesNode is asked recursively, and anything
        /// else throws SDPanelDesignerException naming this node and its SDT element.
        /// </summary>
        internal string GetLevelSDT()
        {
            BaseDesignerNode nodeToInspect;

            if (this.BasedOnSDT != null && String.IsNullOrEmpty(BasedOnSDTLevel))
            {
                return BasedOnSDTVariableName();
            }
            else
            {
                nodeToInspect = SDTHandlingHelper.GetSDTDefinerNode(this);
            }

			if (nodeToInspect is BaseGridNode)
			{
				return ((BaseGridNode)nodeToInspect).GetMainSDT();
			} 
			else if (nodeToInspect is AttributesNode)
			{
				return ((AttributesNode)nodeToInspect).GetLevelSDT(); 
			} 
			else
			{
				throw new SDPanelDesignerException(String.Format(Messages.PELRETECCannotFindFreeStyleGridBasedOnSDT, InternalName, GetBasedOnSdtElementName(BasedOnSdtObject, BasedOnSDTLevel)));
			}
        }

        /// <summary>
        /// Adds one child per candidate, in list order, and an empty list adds nothing. Without an
        /// SDT, useAttributes chooses between attribute children referencing attDef.BasedOn and
        /// variable children based on it. With an SDT, useAttributes is ignored and each child
        /// becomes an SDT field. Visibility always copies VisibleDefault.
        /// </summary>
        public void InferAttributesContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
        {
            foreach (AbstractAttribute attDef in candidateAttributes)
            {
                if (this.BasedOnSDT == null)
                {
                    if (useAttributes)
                    {
                        var att = new AttributeNode(this, this.FormDesignerPart);
                        att.CandidateInternalName = attDef.Name;
                        att.Attribute = new KBObjectReference(attDef.BasedOn.ObjKey);
                        att.Visible = attDef.VisibleDefault;
                        base.AddNewChild(att);
                    }
                    else
                    {
                        var att = new VariableNode(this, this.FormDesignerPart);
                        att.CandidateInternalName = attDef.Name;
                        att.BasedOn = attDef.BasedOn;
                        att.Visible = attDef.VisibleDefault;
                        base.AddNewChild(att);
                    }
                }
                else
                {
                    var att = new SDTVariableNode(this, this.FormDesignerPart);
                    // Example: with an SDT named Product and a field Price, the candidate name is
                    // Product_Price, while Field keeps just Price.
                    att.CandidateInternalName = this.BasedOnSDT.GetName(FormDesignerPart.Model) + "_" + attDef.Name;
                    att.Field = attDef.Name;
                    att.Visible = attDef.VisibleDefault;
                    base.AddNewChild(att);
                }
            }
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19925;
        }
    }
}
