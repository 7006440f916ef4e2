/*
 * Fills one variable slot of a layout definition inside a web panel designer tree. The slot can be
 * filled from a plain variable (typed by BasedOn), a knowledge base attribute, or a field of an
 * SDT, and Source selects among them. Most members switch on that value. Persisted properties are
 * stored through GetPropertyValue and SetPropertyValue under string keys, while IsVisibleProperty
 * and GetDefaultValue decide which of them the designer shows and what they start as. During
 * generation, AddControlsToTransformationMap maps the layout's placeholder variables to concrete
 * expressions, the two ApplyTransformation methods rewrite or remove the slot's controls in the
 * layout XML and HTML form, and GetVariables yields the variables the panel must declare.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using OutputError = Artech.Common.Diagnostics.OutputError;
using Messages = LanviRa.Resources.Messages;
using BasedOnReference = Jalnora.SELDAZO.Common.Types.BasedOnReference;
using BasedOnType = Jalnora.SELDAZO.Common.Types.BasedOnType;
using EDBTypeHelper = Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The first argument of each ControlDef and VariableDef is an id repeated in ControlsId and
	/// VariablesId below. Those constants are what GetControlNameFromId and GetVariableNameFromId
	/// receive, so a renamed id must change in both places. The two IconDef names match
	/// NOT_INCLUDED_ATT and NOT_INCLUDED_VAR.
	/// </summary>
	[IconDef("InvisibleAtt")]
	[IconDef("InvisibleVar")]
	[ControlDef("SDTControlName", ControlType_Enum.NormalControl, ControlVisibilityType_Enum.DependsOnKeyControls, "SDTLayoutVariable_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Section, ControlVisibilityType_Enum.DependsOnKeyControls, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.DependsOnKeyControls, "{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DependsOnKeyControls, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DependsOnKeyControls, "SelectionSummary_{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "Variable", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "LayoutSlotName", ImageProperties = "Source:Include")]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
		IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Constants

		/// <summary>
		/// Control ids passed to GetControlNameFromId; each must equal the id of a ControlDef
		/// attribute on the class.
		/// </summary>
		internal static class ControlsId
		{
			public const string SDTControlName = "SDTControlName";
			public const string ColumnsFilterSection = "ColumnsFilterSection";
		}

		/// <summary>
		/// Variable ids passed to GetVariableNameFromId; each must equal the id of a VariableDef
		/// attribute on the class.
		/// </summary>
		internal static class VariablesId
		{
			public const string Variable = "Variable";
			public const string RowSelectionVariable = "RowSelectionVariable";
			public const string SelectionSummaryVariable = "SelectionSummaryVariable";
		}
		
		/// <summary>
		/// Icon names that ImageName returns when an attribute or variable slot will not appear in
		/// the generated layout.
		/// </summary>
		public const string NOT_INCLUDED_ATT = "InvisibleAtt";
		public const string NOT_INCLUDED_VAR = "InvisibleVar";

		/// <summary>
		/// Property keys serve both as storage keys and as case labels in IsVisibleProperty and
		/// GetDefaultValue, so a key must stay equal to its property's name. BasedOn is keyed by a
		/// literal instead.
		/// </summary>
		private const string IncludePropertyName = "Include";
		private const string SourcePropertyName = "Source";
		private const string SdtPropertyName = "SDT";
		private const string FieldPropertyName = "Field";
		private const string FieldSpecifierPropertyName = "FieldSpecifier";
		private const string LoadFromAttributePropertyName = "LoadFromAttribute";
		private const string LoadFromDataProviderPropertyName = "LoadFromDataProvider";
		private const string AttributePropertyName = "Attribute";
		private const string DescriptionPropertyName = "Description";
		private const string SelectedKeyPropertyName = "SelectedKey";
        private const string LayoutSlotNameProperty = "LayoutSlotName";
        #endregion


        public LayoutVariableNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }


        #region Overrides

        /// <summary>
        /// Picks the displayed name by Source: the attribute's name (empty when no attribute is
        /// set), the SDT Field, or InternalName for any other source. Whenever a slot name exists
        /// it is prefixed, so slot Title with attribute CustomerName reads "Title - CustomerName".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string varName;
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        varName = Attribute?.GetName(Model) ?? string.Empty;
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        varName = Field;
                        break;
                    default:
                        varName = InternalName;
                        break;
                }

                if (!string.IsNullOrWhiteSpace(LayoutSlotName))
                    return LayoutSlotName + " - " + varName;

                return varName;
            }
        }

        /// <summary>
        /// SDT slots always show the SDT icon. Attribute and variable slots show their normal icon
        /// only when WillBeIncluded holds and a slot name is set; otherwise they show the
        /// not-included icon.
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return SdtPropertyName;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName)) ? AttributePropertyName : NOT_INCLUDED_ATT;
                    default:
                        return (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName)) ? "Variable" : NOT_INCLUDED_VAR;
                }
            }
        }
        #endregion

        #region Persistent properties

        /// <summary>
        /// Whether an optional slot is filled. When false on an optional slot, both transformations
        /// delete the slot's controls, the mapping skips it, and GetVariables yields nothing.
        /// </summary>
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [NodePropertyDefinition]
        public bool Include
        {
            get { return GetPropertyValue<bool>(IncludePropertyName); }
            set { SetPropertyValue(IncludePropertyName, value); }
        }

        /// <summary>
        /// The default comes from the parent LayoutContentNode's DefaultSource, through
        /// GetDefaultValue.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Include")]
        [NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>(SourcePropertyName); }
            set { SetPropertyValue(SourcePropertyName, value); }
        }

        /// <summary>
        /// Type of the generated variable when Source is Variable. It can be a domain or an
        /// attribute, and GetVariables, TypeInfo and the load code read it.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Source:Include")]
        [NodePropertyDefinition]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// Read-only and hidden. Its default is the structure found by GetParentSDTAndLevel: the
        /// content node's own SDT, or else the enclosing grid's.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.SDT))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [ReadOnly(true)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>(SdtPropertyName); }
            set { SetPropertyValue(SdtPropertyName, value); }
        }

        /// <summary>
        /// Name of the SDT field shown when Source is SDT. FieldSpecifier is derived from it.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Source:Include")]
        [NodePropertyDefinition(NotNull = true)]
        public string Field
        {
            get { return GetPropertyValue<string>(FieldPropertyName); }
            set { SetPropertyValue(FieldPropertyName, value); }
        }

        /// <summary>
        /// Field qualified by the SDT level name when there is one. For example, level Items and
        /// Field Price give "Items.Price"; with no level it equals Field.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [NodePropertyDefinition(NotNull = true)]
        [ReadOnly(true)]
        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>(FieldSpecifierPropertyName); }
            set { SetPropertyValue(FieldSpecifierPropertyName, value); }
        }

        /// <summary>
        /// Read by ShouldLoadFromAttribute so that the grid's load code assigns the variable from
        /// its base attribute.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source:Include")]
        [NodePropertyDefinition]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>(LoadFromAttributePropertyName); }
            set { SetPropertyValue(LoadFromAttributePropertyName, value); }
        }

        /// <summary>
        /// Read by AppendLoadEventInitializationCode for data provider grids, where the variable is
        /// copied from the provider's item.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source:Include")]
        [NodePropertyDefinition]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>(LoadFromDataProviderPropertyName); }
            set { SetPropertyValue(LoadFromDataProviderPropertyName, value); }
        }

        /// <summary>
        /// Attribute shown directly when Source is Attribute. Validation requires it for that
        /// source, and ValueExpression and TypeInfo dereference it.
        /// </summary>
        [KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.Attribute), AllowNone=false, AllowMissingObject=false)]
        [BaseDesignerNodeVisibleResolver("Source:Include")]
        [NodePropertyDefinition]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>(AttributePropertyName); }
            set { SetPropertyValue(AttributePropertyName, value); }
        }

        /// <summary>
        /// Returns a new empty dictionary on each call, so this node adds no extra properties to
        /// the grid control.
        /// </summary>
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return new Dictionary<string, object>();
        }

        /// <summary>
        /// True only under a BaseGridNode ancestor that asks for new row selection. DataType, which
        /// resolves the type from the source reference, is evaluated only after both grid checks
        /// pass, because &amp;&amp; short-circuits.
        /// </summary>
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode grid = GetParent<BaseGridNode>();
                return grid != null && grid.ShouldGenerateNewRowSelection() 
                    && !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);
            }
        }
        public string GridRowSelectionVariableName
        {
            get { return GetVariableNameFromId(VariablesId.RowSelectionVariable); }
        }

        public string SelectionSummaryVariableName
        {
            get { return GetVariableNameFromId(VariablesId.SelectionSummaryVariable); }
        }

        /// <summary>
        /// Becomes the labelCaption of the slot's control in ApplyTransformation. Its default is
        /// computed per source in GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Include")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get { return GetPropertyValue<string>(DescriptionPropertyName); }
            set { SetPropertyValue(DescriptionPropertyName, value); }
        }

        /// <summary>
        /// Defaults to true when the related attribute belongs to the primary key of the grid's
        /// base transaction; see GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Include")]
        [Description("Include In Selection Key")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>(SelectedKeyPropertyName); }
            set { SetPropertyValue(SelectedKeyPropertyName, value); }
        }

        /// <summary>
        /// Links this node to the child of the layout definition whose InternalName equals this
        /// value. When it is empty, both transformations and the mapping leave the layout
        /// untouched.
        /// </summary>
        [DefaultValue("")]
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>(LayoutSlotNameProperty); }
            set { SetPropertyValue(LayoutSlotNameProperty, value); }
        }
        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Tells the property grid which properties to show. Most depend on Include, so excluding
        /// an optional slot hides everything except Include itself. Source-specific properties
        /// appear only for their own source.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            var gridnode = GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case DescriptionPropertyName:
                case SourcePropertyName:
					return Include;
                case "VariableName":
                case "BasedOn":
                case LoadFromAttributePropertyName:
                case LoadFromDataProviderPropertyName:
                    return Source == DynamicLayoutVariableSourceEnum.Variable && Include;
                case AttributePropertyName:
                    return Source == DynamicLayoutVariableSourceEnum.Attribute && Include;
                case SdtPropertyName:
                case FieldSpecifierPropertyName:
				case LayoutSlotNameProperty:
                    return false;
                case FieldPropertyName:
                    return Source == DynamicLayoutVariableSourceEnum.SDT && Include;
                case IncludePropertyName:
                    {
                        // Include can be changed only for a slot that the definition marks
                        // Optional. When no matching slot is found it stays visible, because the
                        // null result falls back to true.
                        var contentNode = Parent as LayoutContentNode;
                        var definitionNode = contentNode.GetLayoutDefinitionUIElements();
                        var relatedSlotInDefinition = definitionNode?.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                        return (relatedSlotInDefinition as LayoutDefinitionVariableNode)?.Optional ?? true;
                    }

                case SelectedKeyPropertyName:
                    return gridnode != null && Include;

                default:
                    return true;
            }
        }

        #endregion


        #region INodeGetDefaultValue Members

        /// <summary>
        /// Returns true only when a default was produced, and value stays null otherwise.
        /// Description has defaults only for attribute and variable sources, and SDT gets none.
        /// SelectedKey can only default to true; when its test fails, value stays null and the
        /// method returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case DescriptionPropertyName:
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            {
                                return (value = GetDefaultDescriptionForAttribute(properties)) != null;
                            }
                        case DynamicLayoutVariableSourceEnum.Variable:
                            {
                                return (value = GetDefaultDescriptionForVariable(properties)) != null;
                            }
                        default:
                            {
                                return false;
                            }
                    }

                case SourcePropertyName:
                    {
                        var content = Parent as LayoutContentNode;
                        // Casts Parent to LayoutContentNode and dereferences it, so this default
                        // needs the node to sit directly under a content node.
                        return (value = content.DefaultSource) != null;
                    }
                // Each loading flag defaults to true inside a grid that has its source: a data
                // provider for LoadFromDataProvider, a base transaction for LoadFromAttribute.
                case LoadFromDataProviderPropertyName:
                    {
                        BaseGridNode grid = GetParent<BaseGridNode>();
                        value = (grid != null && grid.DataProvider != null);
                        return true;
                    }
                case LoadFromAttributePropertyName:
                    {
                        BaseGridNode grid = GetParent<BaseGridNode>();
                        value = (grid != null && grid.BaseTrn != null);
                        return true;
                    }
                case SdtPropertyName:
                    {
                        string sdtLevel;
                        // The level name is discarded here; only the structure reference becomes
                        // the default.
                        return (value = GetParentSDTAndLevel(this, out sdtLevel)) != null;
                    }
                case FieldSpecifierPropertyName:
                    {
                        // The level output can be null when the grandparent is not a grid, which
                        // IsNullOrEmpty also treats as no level.
                        string sdtLevelName = string.Empty;
                        var parentSDT = GetParentSDTAndLevel(this, out sdtLevelName);
                        if (string.IsNullOrEmpty(sdtLevelName))
                            value = Field;
                        else
                            value = sdtLevelName + '.' + Field;

                        return true;
                    }
                case SelectedKeyPropertyName:
                    {
                        // Primary key attributes are matched by name, so an attribute whose name
                        // equals one of the base transaction's key attributes makes the default
                        // true.
                        Artech.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
                        Artech.Genexus.Common.Objects.Transaction relatedTrn = GetRelatedTransaction();
                        if (relatedAtt != null && relatedTrn != null && relatedTrn.Structure.Root.PrimaryKey.Find(
                             trnAtt => trnAtt.Name == relatedAtt.Name) != null)
						{
							value = true;
						}
						break;
					}
            }

            // Reached by SelectedKey and by any property without a case, which leaves value null
            // and returns false.
            return value != null;
        }

        /// <summary>
        /// Only a LayoutGridNode ancestor with a base transaction is considered, while other
        /// members search for any BaseGridNode. Outside such a grid the result is null.
        /// </summary>
        public Artech.Genexus.Common.Objects.Transaction GetRelatedTransaction()
        {
            LayoutGridNode gridnode = GetParent<LayoutGridNode>();
            if (gridnode != null && gridnode.BaseTrn != null)
                return gridnode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Transaction;

            return null;
        }

        /// <summary>
        /// For an attribute source, resolves the chosen attribute. For a variable source, resolves
        /// the attribute it is based on, if any. SDT and other sources give null.
        /// </summary>
        private Artech.Genexus.Common.Objects.Attribute GetRelatedAttribute()
        {
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    return Attribute?.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
                        return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Artech.Genexus.Common.Objects.Attribute;
                    break;
            }
            return null;
        }

        /// <summary>
        /// Reads the attribute from the property bag being edited rather than from this node, so
        /// the default follows a value not yet stored. Without an attribute it falls back to the
        /// singular of the bag's InternalName.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            KBObjectReference attr = properties.GetPropertyValue<KBObjectReference>(AttributePropertyName);
            if (attr != null)
            {
                Artech.Genexus.Common.Objects.Attribute att = attr.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;
                var relatedTransaction = GetRelatedTransaction();
                return Common.Helpers.Helpers.GetAttributeDescriptionExpression(relatedTransaction, att, true, false);
            }

            return Artech.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        /// <summary>
        /// An attribute-based variable takes the same description expression as an attribute
        /// source. Any other variable uses its singularized InternalName with a space inserted
        /// wherever a lowercase letter precedes an uppercase one: CustomerName becomes "Customer
        /// Name", while ABCDef is left unchanged. An empty name gives an empty description.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object descriptionValue;

            var basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOn?.BasedOn == BasedOnType.Attribute)
            {
                Artech.Genexus.Common.Objects.Attribute bAtt = (Artech.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
                var relatedTransaction = GetRelatedTransaction();
                descriptionValue = Common.Helpers.Helpers.GetAttributeDescriptionExpression(relatedTransaction, bAtt, true, false);
            }
            else
            {
                if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                {
                    descriptionValue = string.Empty;
                }
                else
                {
                    descriptionValue = Regex.Replace(Artech.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                }
            }
            return descriptionValue;
        }

        #endregion

        #region Validations

        /// <summary>
        /// Validation of this node consists only of the data source checks below.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            return ValidateDataSource(output);
        }

        /// <summary>
        /// isValid here means "check the source", not the final verdict. An excluded slot is
        /// checked only if the definition marks it mandatory; an optional slot, or a slot with no
        /// match, skips the checks. The method returns false only after adding an error naming the
        /// slot and the parent's caption.
        /// </summary>
        private bool ValidateDataSource(OutputMessages output)
        {
            bool isValid = true;

            if (!Include)
            {
                var contentNode = Parent as LayoutContentNode;
                var definitionNode = contentNode.GetLayoutDefinitionUIElements();
                var relatedSlotInDefinition = definitionNode?.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
                isValid = relatedSlotInDefinition?.Optional == false;
            }

            if (isValid)
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (Attribute == null)
                        {
                            output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        if (BasedOn == null)
                        {
                            output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        // The variable name must be non-empty and contain only ASCII letters,
                        // digits and underscores. For example, Cust_Name1 passes and Cust-Name
                        // fails.
                        if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                        {
                            output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers,LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;

                    case DynamicLayoutVariableSourceEnum.SDT:
                        if (string.IsNullOrEmpty(FieldSpecifier))
                        {
                            output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                }
            }

            return true;
        }
        #endregion

        #region Transformation

        /// <summary>
        /// Rewrites the layout XML for this slot using the definition's XPath. The definition is
        /// dereferenced without a null check, so a non-empty LayoutSlotName must match a
        /// LayoutDefinitionVariableNode among the layout's children.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode variableDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

                if (variableDefinition.Optional && !this.Include)
                {
                    // Matches are collected first and removed afterwards, so the document does not
                    // change while the SelectNodes result is still being enumerated.
                    List<XmlNode> toRemove = new List<XmlNode>();
                    foreach (System.Xml.XmlNode controlConditional in xml.SelectNodes(variableDefinition.VariableXpathSearchExpression))
                    {
                        toRemove.Add(controlConditional);
                    }
                    foreach (var item in toRemove)
                    {
                        item.ParentNode.RemoveChild(item);
                    }
                }
                else
                {
                    foreach (System.Xml.XmlNode variableControl in xml.SelectNodes(variableDefinition.VariableXpathSearchExpression))
                    {
                        // Gets "&" plus the variable name, the attribute's name, or "&" plus the
                        // SDT variable, depending on Source.
                        variableControl.Attributes["attribute"].Value = GetAttributeValue();
                        // The XmlAttributeCollection indexer returns null for an absent attribute,
                        // so the attribute is created before its Value is set.
                        if (variableControl.Attributes["labelCaption"] == null)
                        {
                            var labelCaptionAtt = xml.OwnerDocument.CreateAttribute("labelCaption");
                            variableControl.Attributes.Append(labelCaptionAtt);
                        }
                        variableControl.Attributes["labelCaption"].Value = Description;

                        // A grandparent grid means this content node lives inside a grid, where
                        // the slot's control is made read-only.
                        if (Parent.Parent is BaseGridNode)
                        {
                            WebLayoutHelper.SetProperty(variableControl, "readonly", true.ToString());
                        }

                        if (Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            WebLayoutHelper.SetProperty(variableControl, "controlName", GetControlNameFromId(ControlsId.SDTControlName));

                            if (Parent.Parent is BaseGridNode)
                            {
                                // Inside a grid, the specifier is resolved against the SDT's
                                // structure. Outside one, FieldSpecifier is written as stored.
                                WebLayoutHelper.SetProperty(variableControl, "fieldSpecifier", KBObjectUtils.StructureObject.GetFieldSpecifier(GetStructuredObject(SDT), this.FieldSpecifier));
                            }
                            else
                            {
                                WebLayoutHelper.SetProperty(variableControl, "fieldSpecifier", this.FieldSpecifier);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as ApplyTransformation, applied to the HTML form with its own XPath and
        /// property names: AttID, ReadOnly, ControlName and FieldSpecifier. No label caption is
        /// written here.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName))
            {
                LayoutDefinitionVariableNode variableDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

                if (variableDefinition.Optional && !this.Include)
                {
                    List<XmlNode> toRemove = new List<XmlNode>();
                    foreach (System.Xml.XmlNode controlConditional in htmlForm.SelectNodes(variableDefinition.VariableHTMLXpathSearchExpression))
                    {
                        toRemove.Add(controlConditional);
                    }
                    foreach (var item in toRemove)
                    {
                        item.ParentNode.RemoveChild(item);
                    }
                }
                else
                {
                    foreach (System.Xml.XmlNode variableControl in htmlForm.SelectNodes(variableDefinition.VariableHTMLXpathSearchExpression))
                    {
                        variableControl.Attributes["AttID"].Value = GetAttributeValue();

                        if (Parent.Parent is BaseGridNode)
                        {
                            WebLayoutHelper.SetProperty(variableControl, "ReadOnly", "True");
                        }

                        if (Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            WebLayoutHelper.SetProperty(variableControl, "ControlName", GetControlNameFromId(ControlsId.SDTControlName));

                            if (Parent.Parent is BaseGridNode)
                            {
                                WebLayoutHelper.SetProperty(variableControl, FieldSpecifierPropertyName, KBObjectUtils.StructureObject.GetFieldSpecifier(GetStructuredObject(SDT), this.FieldSpecifier));
                            }
                            else
                            {   
                                WebLayoutHelper.SetProperty(variableControl, FieldSpecifierPropertyName, this.FieldSpecifier);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the expression bound to the slot's control. A variable named Price gives
        /// "&amp;Price", an attribute source gives the attribute's bare name, and an SDT source
        /// gives "&amp;" plus the enclosing SDT variable. Any other Source throws.
        /// </summary>
        private string GetAttributeValue()
        {
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    return "&" + GetVariableNameFromId(VariablesId.Variable);
                case DynamicLayoutVariableSourceEnum.Attribute:
                    return Attribute.GetName(FormDesignerPart.Model);
                case DynamicLayoutVariableSourceEnum.SDT:
                    BaseDesignerNode parentSDT = SDTHandlingHelper.GetParentSDTNode(this);
                    return "&" + GetVariableSDT(parentSDT);
                default:
                    throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
            }
        }

        /// <summary>
        /// A grid supplies its SDT or business component variable. Any other node is cast to
        /// LayoutContentNode and asked for its SDT variable.
        /// </summary>
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
            {
                return (baseDesignerNode as BaseGridNode).SdtOrBcVariableName;
            }
            else
            {
                return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
            }
        }

        /// <summary>
        /// Keys are the placeholder variable names taken from the slot definition node, not from
        /// this node, and values are the concrete expressions that replace them. Dictionary.Add
        /// throws on a duplicate key, so each slot can be added to the same maps only once.
        /// Excluded optional slots add nothing.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode,
            Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap,
            Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(this.LayoutSlotName))
            {
                LayoutDefinitionVariableNode varDefinitionNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
                if (!varDefinitionNode.Optional || this.Include)
                {
                    if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        variableNameMap.Add("&" + varDefinitionNode.GetVariableNameFromId(VariablesId.Variable), GetAttributeValue());
                    }
                    else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        BaseDesignerNode parentSDT = SDTHandlingHelper.GetParentSDTNode(this);
                        var sdtNameVar = "&" + this.GetVariableSDT(parentSDT);
                        if (this.Parent.Parent is BaseGridNode)
                        {
                            // Inside a grid, the field is read from the current item. With SDT
                            // variable Orders and FieldSpecifier Total this gives
                            // "&Orders.CurrentItem.Total"; outside a grid it gives
                            // "&Orders.Total".
                            variableNameMap.Add("&" + varDefinitionNode.GetVariableNameFromId(VariablesId.Variable), sdtNameVar + ".CurrentItem." + this.FieldSpecifier);
                        }
                        else
                        {
                            variableNameMap.Add("&" + varDefinitionNode.GetVariableNameFromId(VariablesId.Variable), sdtNameVar + "." + this.FieldSpecifier);
                        }
                        // Only SDT slots record a control name, so the placeholder can also be
                        // referenced as the SDTControlName control.
                        varAsControlNameMap.Add("&" + varDefinitionNode.GetVariableNameFromId(VariablesId.Variable), GetControlNameFromId(ControlsId.SDTControlName));
                    }
                }
            }
        }

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Lazy iterator yielding up to three variables: the slot variable for a Variable source, a
        /// row selection variable, and a selection summary variable. When Include is false it
        /// yields none.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (!Include)
                yield break;

            if (Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                var var = new Variable(varPart);
                DefineVariableBasedOnBasedOnReference(var);
                yield return new FormVariable(var, VariablesId.Variable);
            }

            // The row selection variable takes the same type as the slot's value: the attribute,
            // the BasedOn reference, or the SDT field's type.
            if (GenerateRowSelectionVariable)
            {
                var rowSelVar = new Variable(varPart);
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    rowSelVar.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Artech.Genexus.Common.Objects.Attribute;
                }
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    DefineVariableBasedOnBasedOnReference(rowSelVar);
                }
                else if (Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    DefineVariableBasedOnBasedOnSDTITem(rowSelVar);
                }
                yield return new FormVariable(rowSelVar, VariablesId.RowSelectionVariable);
            }

            // A summary variable is added only when the enclosing grid lists this item in its
            // selection summary.
            var grid = GetParent<BaseGridNode>();
            if (grid != null)
            {
                if (grid.ContainsGridItemInSummary(this))
                {
                    var summaryVar = new Variable(varPart);
                    if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        summaryVar.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Artech.Genexus.Common.Objects.Attribute;
                    }
                    else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        DefineVariableBasedOnBasedOnReference(summaryVar);
                    }
                    else if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        DefineVariableBasedOnBasedOnSDTITem(summaryVar);
                    }
                    yield return new FormVariable(summaryVar, VariablesId.SelectionSummaryVariable);
                }
            }
        }

        /// <summary>
        /// A Domain reference sets DomainBasedOn, and every other BasedOnType is treated as an
        /// attribute. BasedOn must be set, which validation requires for variable sources.
        /// </summary>
        public void DefineVariableBasedOnBasedOnReference(Artech.Genexus.Common.Variable var)
        {
            if (BasedOn.BasedOn == BasedOnType.Domain)
                var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
            else
                var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Artech.Genexus.Common.Objects.Attribute;
        }
        /// <summary>
        /// Types the variable after the SDT field named by FieldSpecifier, resolved against the
        /// SDT's structure.
        /// </summary>
        public void DefineVariableBasedOnBasedOnSDTITem(Artech.Genexus.Common.Variable var)
        {
            EDBTypeHelper.DefineVariable(var, KBObjectUtils.StructureObject.GetFieldType(GetStructuredObject(SDT), FieldSpecifier));
        }
        #endregion

        #region Inference

        /// <summary>
        /// The slot definition picks the candidate attribute and whether it is a key. The result is
        /// then stored in the property that matches the current Source. SelectedKey,
        /// LoadFromAttribute and LoadFromDataProvider are only ever switched on here, never off, so
        /// earlier true values survive.
        /// </summary>
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute candidateAttribute;
            bool selectedKey;
            varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out candidateAttribute, out selectedKey);

            if (candidateAttribute != null)
            {
                CandidateInternalName = candidateAttribute.Name;
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        Field = candidateAttribute.Name;
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        BasedOn = candidateAttribute.BasedOn;
                        break;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
                        break;
                }

                if (selectedKey)
                    SelectedKey = true;
            }

            BaseGridNode grid = GetParent<BaseGridNode>();
            if (grid != null)
            {
                if (grid.BaseTrn != null)
                {
                    LoadFromAttribute = true;
                }

                if (grid.DataProvider != null)
                {
                    LoadFromDataProvider = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Name of the section control generated for column filters, built from the
        /// ColumnsFilterSection id.
        /// </summary>
        public string GetColumnFiltersSectionControlName()
        {
            return GetControlNameFromId(ControlsId.ColumnsFilterSection);
        }

        #region Implementation of IGridVariableNode

        /// <summary>
        /// Same as VariableName, which derives from the Variable id whatever the Source is.
        /// </summary>
        public string GetEffectiveVariableName()
        {
            return VariableName;
        }
        /// <summary>
        /// A slot appears when Include is set or when its definition marks it mandatory. If no
        /// matching slot is found and Include is false, the result is false.
        /// </summary>
        private bool WillBeIncluded()
        {
            var contentNode = Parent as LayoutContentNode;
            var definitionNode = contentNode.GetLayoutDefinitionUIElements();
            var relatedSlotInDefinition = definitionNode?.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
            return Include || (relatedSlotInDefinition as LayoutDefinitionVariableNode)?.Optional == false;
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Returns the structure an SDT slot reads from and its level name. At the root it returns
        /// null with an empty level. If the parent content node has its own SDT, that SDT is used
        /// with no level. Otherwise the grandparent grid's SdtOrBC and level are used, both null
        /// when the grandparent is not a grid.
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }
            LayoutContentNode layoutContentNode = node.Parent as LayoutContentNode;
            if (layoutContentNode.BasedOnSDT == null)
            {
                var gridNode = node.Parent.Parent as BaseGridNode;
                levelSDT = gridNode?.SdtOrBcLevel;
                return gridNode?.SdtOrBC;
            }
            else
            {
                levelSDT = string.Empty;
                return layoutContentNode.BasedOnSDT;
            }
        }

        /// <summary>
        /// Returns null for a null reference instead of throwing.
        /// </summary>
        public Artech.Architecture.Common.Objects.KBObject GetStructuredObject(Artech.Architecture.Common.Objects.KBObjectReference objref)
        {
            return objref?.GetKBObject(FormDesignerPart.Model);
        }
        #endregion

        #region IDynamicLayoutContentNode Members

        public bool IsSelectedKey()
        {
            return SelectedKey;
        }

        #endregion

        #region Implementation of Interfaces

        #region Implementation of IGridItem

        /// <summary>
        /// Builds a new ClassType named Attribute_Grid on each access.
        /// </summary>
        public ClassType Theme
        {
            get { return new ClassType(FormDesignerPart.Model, "Attribute_Grid"); }
        }

        #region Implementation of IGridAttributeNode

        /// <summary>
        /// Grid columns for this node are always visible at every screen size.
        /// </summary>
        public bool Visible
        {
            get { return true; }
        }

        public bool ShowInExtraSmall
        {
            get { return true; }
        }

        public bool ShowInSmall
        {
            get { return true; }
        }

        public bool ShowInMedium
        {
            get { return true; }
        }

        public bool ShowInLarge
        {
            get { return true; }
        }

        /// <summary>
        /// The node never appears in the selected-items grid.
        /// </summary>
        public bool ShouldShowInSelectedGrid()
        {
            return false;
        }

        #region Implementation of IGridVariableNode

        /// <summary>
        /// This node supplies neither a selected variable nor a grid key variable.
        /// </summary>
        public string SelectedVariableName
        {
            get { return null; }
        }

        public string GridKeyVariableName
        {
            get { return null; }
        }

        /// <summary>
        /// Requires a variable based on an attribute with the flag set. Source itself is not
        /// checked.
        /// </summary>
        public bool ShouldLoadFromAttribute()
        {
            return (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute);
        }

        public string VariableName
        {
            get { return this.GetVariableNameFromId(VariablesId.Variable); }
        }

        /// <summary>
        /// Data provider grids are excluded because they load through LoadFromDataProvider instead.
        /// </summary>
        public bool EffectiveShouldLoadFromAttribute(BaseGridNode.GridType_Enum gridType)
        {
            return ShouldLoadFromAttribute() && (gridType != BaseGridNode.GridType_Enum.DataProviderGrid);
        }

        /// <summary>
        /// Emits at most one line initializing the slot variable in the grid's load event. For a
        /// variable Price, a data provider item DPItem gives "&amp;Price = &amp;DPItem.Price", and
        /// a base table grid gives "&amp;Price = " plus the attribute's name. When nothing was
        /// emitted and Source is Variable, the variable is reset instead. Other grid types reach
        /// only that reset.
        /// </summary>
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            bool bRetVal = false;

            switch (grid_type)
            {
                case BaseGridNode.GridType_Enum.DataProviderGrid:
                    if (LoadFromDataProvider)
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId(VariablesId.Variable) + " = &" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + this.GetVariableNameFromId(VariablesId.Variable));
                        bRetVal = true;
                    }
                    break;
                case BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered: //bascically same code generation as gridwithbasetable
                case BaseGridNode.GridType_Enum.WithBaseTable:
                    if (EffectiveShouldLoadFromAttribute(grid_type))
                    {
                        // EffectiveShouldLoadFromAttribute already guarantees that BasedOn points
                        // to an attribute, so its key names the attribute to read.
                        var attr = new KBObjectReference(this.BasedOn.ObjKey);
                        sb.AppendLine("&" + this.GetVariableNameFromId(VariablesId.Variable) + " = " + attr.GetName(FormDesignerPart.Model));
                        bRetVal = true;
                    }
                    break;
            }

            if (!bRetVal && this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                // Boolean variables get False assigned; all other types call SetEmpty.
                if (this.DataType == eDBType.BOOLEAN)
                    sb.AppendLine("&" + this.GetVariableNameFromId(VariablesId.Variable) + " = False");
                else
                    sb.AppendLine("&" + this.GetVariableNameFromId(VariablesId.Variable) + ".SetEmpty()");
            }
        }

        /// <summary>
        /// True when BasedOn refers to an attribute.
        /// </summary>
        public bool IsBasedOnAttribute()
        {
            return AttributeBasedOn() != null;
        }

        #endregion

        #endregion

        /// <summary>
        /// Yields the key only when BasedOn refers to an attribute; otherwise null, including when
        /// BasedOn is unset.
        /// </summary>
        public Artech.Udm.Framework.EntityKey AttributeBasedOn()
        {
            if (BasedOn?.BasedOn != BasedOnType.Attribute)
                return null;

            return this.BasedOn.ObjKey;
        }

        #region Implementation of IGridAttributeNode

        /// <summary>
        /// Resolves the type anew on each read through TypeInfo, so the reference for the current
        /// Source must be set.
        /// </summary>
        public eDBType DataType
        {
            get { return TypeInfo.Type; }
        }

        /// <summary>
        /// Attribute sources use the attribute, and variable sources use the object BasedOn
        /// resolves to. SDT and any other Source use the SDT field's type.
        /// </summary>
        public ITypedObject TypeInfo
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                            return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return this.BasedOn.GetTypedObject(this.FormDesignerPart.Model) as ITypedObject;
                }
                else
                {
                    return KBObjectUtils.StructureObject.GetFieldType(GetStructuredObject(this.SDT), this.FieldSpecifier);
                }
            }

        }

        /// <summary>
        /// SDT sources use Field, not FieldSpecifier, on the grid's current item, for example
        /// "&amp;Orders.CurrentItem.Price". With no enclosing grid the result is an empty string.
        /// </summary>
        public string ValueExpression
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    var att = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;
                    return att.Name;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return "&" + this.VariableName;
                }
                else
                {
                    var gridnode = GetParent<BaseGridNode>();
                    if (gridnode == null) return string.Empty; 

                    return "&" + gridnode.SdtOrBcVariableName + ".CurrentItem." + this.Field;
                }
            }
        }

        /// <summary>
        /// Gives the attribute's name or the variable name without "&amp;"; SDT sources have none
        /// and return an empty string.
        /// </summary>
        public string EffectiveVarAttName
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    var att = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;
                    return att.Name;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return this.VariableName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Grid columns from this node are read-only and carry no aggregation.
        /// </summary>
        public bool Readonly
        {
            get { return true; }
        }

        public string AggregationVariableName
        {
            get { return null; }
        }

        public string AggregationCollectionVariableName
        {
            get { return null; }
        }

        public string AggregationRelatedAttribute
        {
            get { return null; }
        }

        public IncludeAggregation_Enum IncludeAggregation
        {
            get { return IncludeAggregation_Enum.NoneAggregation; }
        }

        public Artech.Genexus.Common.Objects.Attribute AggregateBy
        {
            get { return null; }
        }

        #endregion

        #endregion
        
        public override int GetHelpPageId()
        {
            return 20899;
        }

        /// <summary>
        /// Explicit implementation exposing the base InternalName to IGridItem.
        /// </summary>
        string IGridItem.InternalName => base.InternalName;
        #endregion

        /// <summary>
        /// Validity comes entirely from the base node's IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return base.IsValid();
        }
    }
}
