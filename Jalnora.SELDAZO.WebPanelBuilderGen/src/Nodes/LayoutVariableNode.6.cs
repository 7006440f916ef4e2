/*
 * Binds one named slot of a layout definition to a data source, which is an attribute, a variable
 * or a field of an SDT, chosen by the Source property. Properties are stored in the base node's
 * property bag, and GetDefaultValue fills their defaults, mostly from the parent layout content
 * node or the enclosing grid node. At generation time GetVariables yields the form variables the
 * slot needs. AddControlsToTransformationMap maps the layout's own variable names to real
 * expressions. ApplyTransformation and ApplyTransformationToHtmlForm then rewrite or remove the
 * matching XML nodes. Many members first find the slot definition whose InternalName equals
 * LayoutSlotName, then combine its Optional flag with Include to decide whether the slot is
 * emitted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Language;
using Jalnora.Udm.Framework;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The control and variable definitions pair an id with a name template, and the code later
	/// resolves those ids through GetControlNameFromId and GetVariableNameFromId. With InternalName
	/// CustomerId, the templates read CustomerId for Variable, S_CustomerId for
	/// RowSelectionVariable, SelectionSummary_CustomerId for SelectionSummaryVariable and
	/// SDTLayoutVariable_CustomerId for SDTControlName. The two icon definitions supply the
	/// NOT_INCLUDED names that ImageName returns.
	/// </summary>
	[ControlDef("SDTControlName", ControlType_Enum.SDTControl, ControlVisibilityType_Enum.Always, "SDTLayoutVariable_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true)]

    [VariableDef("Variable", VariableVisibilityType_Enum.Always, "{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]
	
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
					CaptionProperties = "LayoutSlotName:InternalName", 
					ImageProperties = "Source:Include")]
		
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region D&D

		/// <summary>
		/// Caption is the source-specific text followed by the slot name in parentheses, or by
		/// (Invisible) when no slot is assigned. For example, an SDT named Customers with
		/// FieldSpecifier Address.City in slot Street shows Customers.Address.City (Street). A node
		/// with Include off and no slot shows Not Included (Invisible).
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string content = "";

                if (!Include)
                    content = "Not Included";
                else
                {
                    // Variable sources, and any value not listed, fall to the default branch and
                    // show InternalName.
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // Both the SDT name and the field specifier must be non-empty;
                            // otherwise the caption falls back to the base caption.
                            if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
                                content = String.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                            else
                                content = base.InternalCaption;
                            break;

                        case DynamicLayoutVariableSourceEnum.Attribute:
                            // An attribute source with no attribute chosen yet shows the literal
                            // text Attribute.
                            if (this.Attribute != null)
                                content = Attribute.GetName(FormDesignerPart.Model);
                            else
                                content = "Attribute";
                            break;

                        default:
                            content = InternalName;
                            break;
                    }
                }

                // The suffix is added in every case, including Not Included, so the slot name
                // stays visible in the tree.
                if (!string.IsNullOrEmpty(LayoutSlotName))
					return (content + " (" + LayoutSlotName + ")");
				else
					return (content + " (Invisible)");
			}
		}

		/// <summary>
		/// SDT sources always use the SDTVariable icon. Attribute and variable sources use their
		/// normal icon only when the node will be emitted (Include on, or a mandatory slot) and a
		/// slot name is set. In every other case they get the matching NOT_INCLUDED icon declared
		/// on the class.
		/// </summary>
		public override string ImageName
		{
			get
			{
                DynamicLayoutVariableSourceEnum source = this.Source;
                switch (source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        // WillBeIncluded looks up the slot definition through the parent content
                        // node, so this branch depends on the parent being a LayoutContentNode.
                        if(WillBeIncluded())
                        {
                            if (!string.IsNullOrEmpty(this.LayoutSlotName))
                                return "Attribute";
                            else
                                return "NOT_INCLUDED_ATT";
                        }
                        else
                        {
                            return "NOT_INCLUDED_ATT";
                        }                        
                    default:
                        if(WillBeIncluded())
                        {
                            if (!string.IsNullOrEmpty(this.LayoutSlotName))
						        return "Variable";
                            else
                                return "NOT_INCLUDED_VAR";
                        }
                        else
                        {
                            return "NOT_INCLUDED_VAR";
                        }
                }
			}
		}

		/// <summary>
		/// Name of the layout definition slot this node fills, compared with the InternalName of
		/// the definition's children throughout the class. When it is empty, the transformation and
		/// mapping methods do nothing.
		/// </summary>
		[ReadOnly(true)]
        [NodePropertyDefinition()]
        [DefaultValue("")]
		public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

		/// <summary>
		/// When false, the XML nodes of an optional slot are removed and validation is skipped. For
		/// a slot that is not optional, the transformation methods ignore Include, and
		/// IsVisibleProperty hides it.
		/// </summary>
		[NodePropertyDefinition()]
        [DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public bool Include
        {
            get { return GetPropertyValue<bool>("Include"); }
            set { this.SetPropertyValue("Include", value); }
        }

		/// <summary>
		/// Label caption written into labelCaption by ApplyTransformation. Its default is derived
		/// from the attribute or the based-on attribute, or from InternalName.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

		/// <summary>
		/// Selects which property group applies: SDT with Field and FieldSpecifier, Variable with
		/// BasedOn, or Attribute. The default comes from the parent content node's DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { this.SetPropertyValue("Source", value); }
        }

        /// <summary>
        /// Defaults to true when the related attribute is part of the primary key of the grid's
        /// base transaction. InferPropertiesFromDatasource also sets it for foreign key matches.
        /// The property is shown only when the node sits under a grid.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Include In Selection Key")]
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { this.SetPropertyValue("SelectedKey", value); }
        }
		#endregion // D&D

		#region SDT

		/// <summary>
		/// The default is the parent content node's BasedOnSDT or, failing that, the enclosing
		/// grid's SDT (see GetParentSDTAndLevel).
		/// </summary>
		[NodePropertyDefinition(NotNull=true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[Category("SDT Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        public KBObjectReference SDT
        {
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { this.SetPropertyValue("SDT", value); }
        }

		/// <summary>
		/// Name of the field inside the SDT; the default of FieldSpecifier is built from it.
		/// </summary>
		[NodePropertyDefinition(NotNull=true)]
		[BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        public string Field
        {
			get { return GetPropertyValue<string>("Field"); }
            set { this.SetPropertyValue("Field", value); }
        }

		/// <summary>
		/// Dot-separated path from the SDT root to the field. The default joins the grid's level
		/// path with Field, so level Orders.Lines and Field Quantity give Orders.Lines.Quantity.
		/// With no level it is just Field.
		/// </summary>
		[ReadOnly(true)]
		[NodePropertyDefinition(NotNull=true)]
		[BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [Category("SDT Definition")]
        public string FieldSpecifier
		{
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { this.SetPropertyValue("FieldSpecifier", value); }
        }
		#endregion // SDT

		#region Variable
		/// <summary>
		/// Type source of the generated variable when Source is Variable. It may point at a domain
		/// or an attribute, and DefineVariableBasedOnBasedOnReference sets the variable's type from
		/// it.
		/// </summary>
		[Category("Variable Definition")]
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { this.SetPropertyValue("BasedOn", value); }
        }
		#endregion // Variable
		
		#region Attribute
		/// <summary>
		/// Defaults to true when the enclosing grid has a base transaction. ShouldLoadFromAttribute
		/// needs it, together with an attribute-based BasedOn, before load code assigns the
		/// variable from the attribute.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool LoadFromAttribute
        {
			get { return this.GetPropertyValue<bool>("LoadFromAttribute"); }
            set { this.SetPropertyValue("LoadFromAttribute", value); }
        }

		/// <summary>
		/// Defaults to true when the enclosing grid has a data provider. Data provider grids then
		/// copy the value from the provider's item in the load code.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromDataProvider
        {
			get { return this.GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { this.SetPropertyValue("LoadFromDataProvider", value); }
        }

		/// <summary>
		/// The attribute shown when Source is Attribute. Its name becomes the attribute value in
		/// the layout XML, and it also drives the type of the selection variables.
		/// </summary>
		[NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [Category("Attribute Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference Attribute
        {
            get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
            set { this.SetPropertyValue("Attribute", value); }
        }
		#endregion // Attribute

		#region IGridAttributeNode Members

        /// <summary>
        /// The node adds no extra properties to the grid control, so an empty dictionary is
        /// returned on each call.
        /// </summary>
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return new Dictionary<string,object>();
        }

        #endregion

		#region IVariablesGenerator

		/// <summary>
		/// True only when the enclosing grid asks for row selection and DataType is not flagged as
		/// unsupported for selection. DataType resolves TypeInfo, so the source reference must
		/// already be set when this is read inside a grid.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
                BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                if (gridNode != null && gridNode.ShouldGenerateNewRowSelection())
                {
                    return !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);
                }
                return false;
			}
		}
		
		/// <summary>
		/// Name from the RowSelectionVariable template, the S_ prefixed form of InternalName.
		/// </summary>
		public string GridRowSelectionVariableName
		{
			get { return GetVariableNameFromId("RowSelectionVariable"); }
		}

		public string SelectionSummaryVariableName
		{
			get { return GetVariableNameFromId("SelectionSummaryVariable"); }
		}
		#endregion // IVariablesGenerator

		#region INodeIsVisibleProperty
        /// <summary>
        /// Hides the properties that do not apply to the current Source. Names are compared with
        /// ordinal String.Equals, and any name not listed here is visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			// The grid lookup is used only by the SelectedKey case below.
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();

			if (String.Equals(propertyName, "SDT")
				|| String.Equals(propertyName, "Field")
                || String.Equals(propertyName, "FieldSpecifier"))
				return (this.Source == DynamicLayoutVariableSourceEnum.SDT);
	
			if (String.Equals(propertyName, "BasedOn"))
				return (Source == DynamicLayoutVariableSourceEnum.Variable);
            
			if (String.Equals(propertyName, "Attribute"))
                return (this.Source == DynamicLayoutVariableSourceEnum.Attribute);

			// VariableName is grouped with the loading flags, so it shows only for Variable
			// sources.
			if (String.Equals(propertyName, "LoadFromAttribute") 
				|| String.Equals(propertyName, "LoadFromDataProvider")
				|| String.Equals(propertyName, "VariableName"))
				return (Source == DynamicLayoutVariableSourceEnum.Variable);

			if (String.Equals(propertyName, "Include"))
			{
                // Include is visible only when the matching slot definition is optional. If no
                // definition has this slot name, it stays visible.
                LayoutDefinitionVariableNode varDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
				return varDefinition != null ? varDefinition.Optional : true;
			}

			if (String.Equals(propertyName, "SelectedKey"))
			{
				return (gridNode != null);
			}

			return true;
        }
		#endregion // INodeIsVisibleProperty

		#region INodeGetDefaultValue
		/// <summary>
		/// Returns the default for one property name and reports whether one was produced. The
		/// method returns false, with value still null, for names not listed, for Description when
		/// Source is SDT, and for SelectedKey when the attribute is not a primary key member.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            value = null;
            BaseGridNode gridNode;
            string levelSdt;
            switch (propertyName)
            {    
                case "SDT":
                    // The level output is not needed for the SDT default and is discarded.
                    value = GetParentSDTAndLevel(this, out levelSdt);
                    break;

				case "LoadFromAttribute":
                    gridNode = GetParent<BaseGridNode>();
                    value = gridNode != null && gridNode.BaseTrn != (KBObjectReference)null;
                    break;
				
				case "LoadFromDataProvider":
                    gridNode = GetParent<BaseGridNode>();
                    value = gridNode != null && gridNode.DataProvider != (KBObjectReference)null;
                    break;
				
				case "FieldSpecifier":
                    // Only the level path is used here; the returned SDT reference is discarded.
                    GetParentSDTAndLevel(this, out levelSdt);
                    if (!string.IsNullOrEmpty(levelSdt))
                        value = string.Concat(levelSdt, ".", Field);
                    else
                        value = Field;
                    break;

                case "Source":
                    value = (this.Parent as LayoutContentNode).DefaultSource;
                    break;

                // The description depends on Source as stored now, while the attribute or BasedOn
                // value is read from the supplied property bag.
                case "Description":
                    if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                        value = GetDefaultDescriptionForAttribute(properties);
                    else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                        value = GetDefaultDescriptionForVariable(properties);
                    break;

                // Produces true only when the related attribute matches, by name, an attribute in
                // the primary key of the root level of the grid's base transaction. In every other
                // case no default is produced.
                case "SelectedKey":
                    Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
                    Transaction relatedTrn = GetRelatedTransaction();
                    if (relatedAtt != null && relatedTrn != null
                        && ((TransactionLevel)relatedTrn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
                    {
                        value = true;
                    }
                    break;
			}

			return value != null;
            
		}
		#endregion INodeGetDefaultValue

        /// <summary>
        /// Resolves the base transaction of the nearest LayoutGridNode ancestor. The result is null
        /// when there is no such grid, when the grid has no base transaction, or when the reference
        /// resolves to an object that is not a Transaction.
        /// </summary>
        public Transaction GetRelatedTransaction()
        {
            LayoutGridNode layoutGridNode = GetParent<LayoutGridNode>();
            if (layoutGridNode != null && layoutGridNode.BaseTrn != (KBObjectReference)null)
            {
                return ((KBObjectReference)layoutGridNode.BaseTrn).GetKBObject(this.FormDesignerPart.Model) as Transaction;
            }
            return null;
        }


		#region Private methods
        /// <summary>
        /// For an attribute source this returns the chosen attribute, and for a variable source the
        /// attribute it is based on. SDT sources, domain-based variables and unset references give
        /// null.
        /// </summary>
        private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
        {
            Jalnora.Genexus.Common.Objects.Attribute relatedAttribute = null;

            if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
            {
                if (Attribute != null)
                    relatedAttribute = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            else if ((this.Source == DynamicLayoutVariableSourceEnum.Variable) &&
                (BasedOn != null) && (this.BasedOn.BasedOn == BasedOnType.Attribute))
            {
                relatedAttribute = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
 
            return relatedAttribute;
        }
		
		/// <summary>
		/// Reads Attribute from the supplied property bag, not from this node's own property.
		/// Without an attribute, the default is the singular form of InternalName taken from the
		/// same bag.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference kboRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (kboRef != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute relatedAttribute = kboRef.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), relatedAttribute, true);
			}
			else
			{
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
		}
		
        /// <summary>
        /// A variable based on an attribute takes that attribute's description. Otherwise the
        /// singular form of InternalName is split into words at each lowercase-to-uppercase
        /// boundary: if the singular of CustomerNames is CustomerName, the result is Customer Name.
        /// A missing or empty name gives an empty string.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if(basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
			{
				// A direct cast is used here, unlike the as casts elsewhere, so a key that
				// resolves to another object type throws InvalidCastException.
				Jalnora.Genexus.Common.Objects.Attribute relatedAttribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
                return DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), relatedAttribute, true);
			}

            string internalName = properties.GetPropertyValue<string>("InternalName");
            if (!string.IsNullOrEmpty(internalName))
            {
				// The pattern inserts one space between a lowercase letter and the next uppercase
				// letter, so OrderTotalAmount becomes Order Total Amount.
				return Regex.Replace(Pluralizer.ToSingular(internalName), "([a-z])([A-Z])", "$1 $2");
            }
            return string.Empty;
		}
		#endregion

		#region Validations
        /// <summary>
        /// Validation of this node consists only of checking that its data source is specified.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
		{
            return ValidateDataSource(output);
		}

		/// <summary>
		/// Adds a warning and returns false when the chosen source is incomplete. Despite its name,
		/// validDataSource first decides whether checking happens at all. With Include off, checks
		/// run only for a slot definition that exists and is not optional. Otherwise the method
		/// returns true at once.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
            bool validDataSource = true;
            if (!Include)
            {
                LayoutDefinitionVariableNode varDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
                validDataSource = varDefinition != null && !varDefinition.Optional;
            }

            if (!validDataSource)
                return true;

            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, this.Parent.InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
                    return true;
                case DynamicLayoutVariableSourceEnum.Variable:
					if(BasedOn == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, this.Parent.InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					// VariableName must be one or more ASCII letters, digits or underscores.
					// Customer_Id passes, while Customer-Id and an empty name fail.
					if(!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, this.Parent.InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
                        return false;
                    }
                    return true;
                case DynamicLayoutVariableSourceEnum.SDT:
					// SDT sources need a field specifier; the SDT reference itself is not checked
					// here.
					if(string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, this.Parent.InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
                    return true;
                default:
                    return true;
            }
		}


		#endregion Validations

        /// <summary>
        /// Rewrites the layout XML nodes selected by the slot definition's XPath expression. Each
        /// node gets the source expression in attribute and Description in labelCaption, plus
        /// readonly when the node sits in a grid. SDT sources also get the control name and field
        /// specifier. When the slot is optional and Include is off, the selected nodes are removed
        /// instead.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
            if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

				if (!varDefinition.Optional || Include)
				{
					foreach (XmlNode n in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
					{
                        // GetAttributeValue gives the attribute name for attributes, &CustomerId
                        // for a variable named CustomerId, or the & prefixed SDT variable for SDT
                        // sources.
                        n.Attributes["attribute"].Value = GetAttributeValue();

                        // The XmlAttributeCollection indexer returns null for a missing attribute,
                        // so labelCaption is created before its value is set.
                        if (n.Attributes["labelCaption"] == null)
                            n.Attributes.Append(xml.OwnerDocument.CreateAttribute("labelCaption"));
                        n.Attributes["labelCaption"].Value = Description;

                        // Parent.Parent being a grid means this node's content node sits directly
                        // inside a grid, where the generated control is made read-only.
                        if (this.Parent.Parent is BaseGridNode)
                            WebLayoutHelper.SetProperty(n, "readonly", true.ToString());

                        if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            WebLayoutHelper.SetProperty(n, "controlName", GetControlNameFromId("SDTControlName"));
                            // Inside a grid the specifier comes from GetFieldSpecifier, which
                            // inserts Item(0) for collection levels. Outside a grid the stored
                            // FieldSpecifier is written as is.
                            if (this.Parent.Parent is BaseGridNode)
                                WebLayoutHelper.SetProperty(n, "fieldSpecifier", GetFieldSpecifier());
                            else
                                WebLayoutHelper.SetProperty(n, "fieldSpecifier", FieldSpecifier);
                        }
					}
				}
				else
				{
					// Matches are collected before any is removed, so the list returned by
					// SelectNodes is not changed while it is being enumerated.
					List<XmlNode> nodesToRemove = new List<XmlNode>();
                    foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                    {
                        nodesToRemove.Add(node);
                    }
                    foreach (XmlNode node in nodesToRemove)
                    {
                        node.ParentNode.RemoveChild(node);
                    }
				}
			}
        }

        /// <summary>
        /// Same decision as ApplyTransformation, applied to the HTML form through the definition's
        /// HTML XPath. It writes AttID, ReadOnly, ControlName and FieldSpecifier instead, and sets
        /// no label caption.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

                if (!varDefinition.Optional || Include)
                {
					foreach (XmlNode n in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
					{
                        n.Attributes["AttID"].Value = GetAttributeValue();

                        if (this.Parent.Parent is BaseGridNode)
                            WebLayoutHelper.SetProperty(n, "ReadOnly", "True");

                        if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            WebLayoutHelper.SetProperty(n, "ControlName", GetControlNameFromId("SDTControlName"));
                            if (this.Parent.Parent is BaseGridNode)
                                WebLayoutHelper.SetProperty(n, "FieldSpecifier", GetFieldSpecifier());
                            else
                                WebLayoutHelper.SetProperty(n, "FieldSpecifier", FieldSpecifier);
                        }
					}
				}
				else
				{
					List<XmlNode> nodesToRemove = new List<XmlNode>();
                    foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
                    {
                        nodesToRemove.Add(node);
                    }
                    foreach (XmlNode node in nodesToRemove)
                    {
                        node.ParentNode.RemoveChild(node);
                    }
				}
			}
        }

		/// <summary>
		/// Builds the expression a layout control is bound to: the attribute name, &amp; followed
		/// by the variable name, or &amp; followed by the SDT variable of the nearest SDT node. Any
		/// other source value throws NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
            string attValue;
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					attValue = this.Attribute.GetName(this.FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					attValue = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
                    // The SDT node may be a grid or a layout content node; GetVariableSDT handles
                    // both.
                    BaseDesignerNode node = CommonHelpers.GetParentSDTNode(this);
					attValue = "&" + GetVariableSDT(node);
					break;
				default:
					throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
			}
			return attValue;
		}

        /// <summary>
        /// A grid node gives its grid SDT variable name. Any other node is cast to
        /// LayoutContentNode, so other node types throw InvalidCastException.
        /// </summary>
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
            {
                return ((BaseGridNode)baseDesignerNode).GridSDTVariableName();
            }
            else
            {
                return ((LayoutContentNode)baseDesignerNode).GetSDTVariableName();
            }
        }

        #region IDynamicLayoutContentNode Members

        /// <summary>
        /// Records what each layout definition variable must become, keyed by the definition's own
        /// variable name with an &amp; prefix. Variable and attribute sources map to
        /// GetAttributeValue. SDT sources map to the SDT variable plus the field specifier, and the
        /// SDT control name also goes into varAsControlNameMap. Dictionary.Add throws
        /// ArgumentException when the same key is added twice.
        /// </summary>
        public void AddControlsToTransformationMap(Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

                if (!varDefinition.Optional || Include)
                {
                    if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
                    }
                    else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        BaseDesignerNode sdtNode = CommonHelpers.GetParentSDTNode(this);
                        string sdtVariable = "&" + this.GetVariableSDT(sdtNode);
                        // Inside a grid the field is reached through the current item. With SDT
                        // variable GridSdt and FieldSpecifier Name the value is
                        // &GridSdt.CurrentItem.Name, and outside a grid it is &GridSdt.Name.
                        if(this.Parent.Parent is BaseGridNode)
                            variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtVariable + ".CurrentItem." + this.FieldSpecifier);
                        else
                            variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtVariable + "." + this.FieldSpecifier);
                        varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
                    }
                }
            }
        }

        /// <summary>
        /// Iterator method, so nothing runs until the caller enumerates it. It yields up to three
        /// variables, each tagged with a class variable id: the main variable for Variable sources,
        /// a row selection variable when GenerateRowSelectionVariable holds, and a selection
        /// summary variable when the enclosing grid includes this item in its summary.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Variable variable = new Variable(varPart);
                this.DefineVariableBasedOnBasedOnReference(variable);
                yield return new FormVariable(variable, "Variable");
            }

            if (this.GenerateRowSelectionVariable)
            {
                Variable rowSelectionVariable = new Variable(varPart);
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    // The row selection variable takes its type from the chosen attribute,
                    // resolved through the reference's EntityKey.
                    rowSelectionVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    this.DefineVariableBasedOnBasedOnReference(rowSelectionVariable);
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    this.DefineVariableBasedOnBasedOnSDTITem(rowSelectionVariable);
                }
                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
            {
                // The summary variable is typed the same way as the row selection variable,
                // according to Source.
                Variable selectionSummarySdtVariable = new Variable(varPart);
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    selectionSummarySdtVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    this.DefineVariableBasedOnBasedOnReference(selectionSummarySdtVariable);
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    this.DefineVariableBasedOnBasedOnSDTITem(selectionSummarySdtVariable);
                }
                yield return new FormVariable(selectionSummarySdtVariable, "SelectionSummaryVariable");
            }
        }

        #region Variable methods
        /// <summary>
        /// A domain BasedOn sets DomainBasedOn; any other kind is looked up as an attribute.
        /// Because of the as cast, a key that resolves to another object type assigns null.
        /// </summary>
        public void DefineVariableBasedOnBasedOnReference(Variable var)
        {
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
            {
                var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            }
            else
            {
                var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
        }

        /// <summary>
        /// Finds the item at FieldSpecifier in the referenced SDT and lets the type helper copy its
        /// type onto the variable.
        /// </summary>
        public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
        {
            SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);

            EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
        }
        #endregion

        #region Datagridview methods
        /// <summary>
        /// Fills the node's source from a datasource. The slot definition chooses one attribute
        /// from pkAtts, datt, iatt and the candidates, and reports whether it is a foreign key. The
        /// choice sets CandidateInternalName and, according to Source, Field, BasedOn or Attribute.
        /// </summary>
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt,
            AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute att;
            bool isForeignKeyAttribute;
            varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out att, out isForeignKeyAttribute);
            if (att != null)
            {
                this.CandidateInternalName = att.Name;
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        this.Field = att.Name;
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        this.BasedOn = att.BasedOn;
                        break;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        this.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                        break;
                }
				if (isForeignKeyAttribute)
				{
					this.SelectedKey = true;
				}
            }

            // The grid loading flags are set whether or not an attribute was chosen above. They
            // are only ever turned on here, never off.
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            if (gridNode != null)
            {
                if (gridNode.BaseTrn != (KBObjectReference)null)
                {
                    this.LoadFromAttribute = true;
                }
                if (gridNode.DataProvider != (KBObjectReference)null)
                {
                    this.LoadFromDataProvider = true;
                }
            }
        }

        #endregion

        #region IGridVariableNode

        /// <summary>
        /// Name from the ColumnsFilterSection control template declared on the class.
        /// </summary>
        public string GetColumnFiltersSectionControlName()
        {
            return GetControlNameFromId("ColumnsFilterSection");
        }

        #endregion

		#region HelperMethods

        public string GetEffectiveVariableName()
        {
            return this.VariableName;
        }

		/// <summary>
		/// True when Include is on or the slot definition is not optional.
		/// </summary>
		private bool WillBeIncluded()
        {
			return this.Include || !((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode).Optional;
        }

        /// <summary>
        /// Returns the SDT the node's data comes from and, through levelSDT, the grid's level path.
        /// A BasedOnSDT on the parent content node wins, with an empty level. Otherwise the
        /// grandparent grid's GridSDT and LevelGridSDT are used. With no grid, both are null. A
        /// node without a parent also gets null.
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            levelSDT = string.Empty;

            if (node.Parent == null)
                return null;

            LayoutContentNode lcNode = node.Parent as LayoutContentNode;

            if (lcNode.BasedOnSDT != null)
            {
                return (KBObjectReference)lcNode.BasedOnSDT;
            }
            else
            {
                BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;

                levelSDT = gridNode != null ? gridNode.LevelGridSDT : null;
                return gridNode != null ? gridNode.GridSDT : null;
            }
        }

        /// <summary>
        /// Resolves the reference in the current model and returns it only when the object is an
        /// SDT; otherwise it returns null.
        /// </summary>
        public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref != null)
            {
                KBObject objectReferenced = objref.GetKBObject(FormDesignerPart.Model);
                if (objectReferenced != null && objectReferenced is Jalnora.Genexus.Common.Objects.SDT)
                {
                    return (Jalnora.Genexus.Common.Objects.SDT)objectReferenced;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks FieldSpecifier segment by segment through the SDT structure, matching item names
        /// without regard to case. Item(0). is inserted before each segment whose containing level
        /// is a collection. For example, Lines.Quantity, where Lines is a collection level, becomes
        /// Lines.Item(0).Quantity. A segment that is not found throws WebPanelDesignerException.
        /// </summary>
        private string GetFieldSpecifier()
        {
            Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);
            SDTStructurePart sdtPart = sdt.Parts.Get<SDTStructurePart>();
            string[] fieldSpecifierHierarchy = FieldSpecifier.Split(new char[] { '.' });
            StringBuilder fieldSpecifier = new StringBuilder();
            int idxFound = 0;
            ISDTStructureItem currentItem = (ISDTStructureItem)sdtPart.Root;

            for (int idx = 0; idx < fieldSpecifierHierarchy.Length; idx++)
            {
                // If an earlier segment already reached a plain item, the walk stops here, and the
                // index check below then returns null.
                SDTLevel level = currentItem as SDTLevel;
                if (level == null)
                    break;

                string field = fieldSpecifierHierarchy[idx];

                if (idx > 0)
                    fieldSpecifier.Append(".");

                if (level.IsCollection)
                    fieldSpecifier.Append("Item(0)." + field);
                else
                    fieldSpecifier.Append(field);

                // Names are compared after ToLowerInvariant, so quantity matches an item named
                // Quantity; the first match is taken.
                var items = ((StructureItem<SDTLevelEntity>)level).Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
                if (items.Count() <= 0)
                {
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, field, sdt.Name));
                }

                currentItem = (ISDTStructureItem)items.ElementAt(0);
                idxFound = idx;
            }

            // A path that ends on a level rather than a field yields null.
            if (currentItem is SDTLevel)
                return null;

            // Only a walk that consumed every segment returns the built path; a walk that stopped
            // early returns null.
            if (idxFound == fieldSpecifierHierarchy.Length - 1)
                return fieldSpecifier.ToString();

            return null;
        }

        #endregion

        #region ISelectColumnNode Members

        /// <summary>
        /// The selection key flag reported to grid code is the stored SelectedKey property.
        /// </summary>
        public bool IsSelectedKey()
        {
			return SelectedKey;
        }

        #endregion

        #region IGridItem Members

        string IGridItem.InternalName
        {
            get { return this.InternalName; }
        }

        /// <summary>
        /// The theme is always the Attribute_Grid class of the current model.
        /// </summary>
        public ClassType Theme
        {
            get
            {
                return new ClassType(FormDesignerPart.Model,"Attribute_Grid");
            }
        }

        /// <summary>
        /// This item is always visible at every screen size; the following size flags are fixed to
        /// true.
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
        /// This item is never shown in the selected-items grid and provides no selected or key
        /// variable names.
        /// </summary>
        public bool ShouldShowInSelectedGrid()
        {
			return false;
        }
		
		public string SelectedVariableName
		{
			get { return null; }
		}

		public string GridKeyVariableName
		{
			get { return null;}
		}

		/// <summary>
		/// True only for a variable based on an attribute with LoadFromAttribute set. Attribute and
		/// SDT sources therefore never load this way.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute;
		}

        public string VariableName
        {
            get { return GetVariableNameFromId("Variable"); }
        }

        #endregion


        /// <summary>
        /// Data provider grids never load from the attribute, even when ShouldLoadFromAttribute
        /// holds.
        /// </summary>
        public bool EffectiveShouldLoadFromAttribute(BaseGridNode.GridType_Enum gridType)
        {
            return this.ShouldLoadFromAttribute() 
				&& gridType != BaseGridNode.GridType_Enum.DataProviderGrid;
        }

        #region IGridAttributeNode Members

        /// <summary>
        /// Appends load code lines that set this node's variable. Base table grids, including the
        /// inferred for-each kind, assign from the based-on attribute, for example
        /// &amp;CustomerName = CustomerName. Data provider grids with LoadFromDataProvider copy the
        /// same-named member from the grid's DataProviderSdtItem variable. Other grid types add
        /// nothing at this step.
        /// </summary>
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            bool valueLoaded = false;
            KBObjectReference attRef;

			switch (grid_type)
			{
                case BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered:
				case BaseGridNode.GridType_Enum.WithBaseTable:
					if (EffectiveShouldLoadFromAttribute(grid_type))
					{
                        attRef = new KBObjectReference(this.BasedOn.ObjKey);
                        sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = " + attRef.GetName(this.FormDesignerPart.Model));
                        valueLoaded = true;
					}
					break;

                case BaseGridNode.GridType_Enum.DataProviderGrid:
					if (this.LoadFromDataProvider)
					{
						sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = &" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + GetVariableNameFromId("Variable"));
                        valueLoaded = true;
					}
					break;

                default:
                    break;
            }

			// The reset below applies only to Variable sources that were not loaded above;
			// attribute and SDT sources return with no line added.
			if (valueLoaded || Source != DynamicLayoutVariableSourceEnum.Variable)
				return;

			// A Boolean variable is reset with an explicit False assignment, and every other type
			// is reset with SetEmpty().
			if (this.DataType == eDBType.Boolean)
				sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = False");
			else
				sb.AppendLine("&" + GetVariableNameFromId("Variable") + ".SetEmpty()");
        }

        #endregion

        #region IGridItem Members


        /// <summary>
        /// True only for a Variable-style BasedOn pointing at an attribute. The Attribute property
        /// is not consulted here.
        /// </summary>
        public bool IsBasedOnAttribute()
        {
            return this.AttributeBasedOn() != null;
        }

        public EntityKey AttributeBasedOn()
        {
            BasedOnReference basedOnRef = this.BasedOn;
            if (basedOnRef == null || basedOnRef.BasedOn != BasedOnType.Attribute)
                return null;
            return this.BasedOn.ObjKey;
        }

        /// <summary>
        /// The type is read through TypeInfo, so it needs the source reference for the current
        /// Source to be set.
        /// </summary>
        public eDBType DataType
        {
            get { return TypeInfo.Type; }
        }

        /// <summary>
        /// Attribute sources resolve the chosen attribute and variable sources the BasedOn typed
        /// object. SDT and any other value resolve the SDT item at FieldSpecifier.
        /// </summary>
        public ITypedObject TypeInfo
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
                    default:
                        return (ITypedObject)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
                }
            }
        }

        /// <summary>
        /// The SDT case uses the resolved item's own name after CurrentItem, not the full
        /// FieldSpecifier path. Outside a grid it gives an empty string.
        /// </summary>
        public string ValueExpression
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return "&" + this.VariableName;
                    default:
                        SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
                        BaseGridNode node = this.GetParent<BaseGridNode>();
                        if (node != null)
                        {
                            return "&" + node.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
                        }
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Name of the attribute or of the generated variable, without the &amp; prefix; SDT
        /// sources give an empty string.
        /// </summary>
        public string EffectiveVarAttName
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return this.VariableName;
                    default:
                        return string.Empty;
                }
            }
        }

		/// <summary>
		/// The grid item is always read-only, matching the readonly property set by the
		/// transformations inside grids.
		/// </summary>
		public bool Readonly
		{
			get {return true;}
		}

        #endregion

        #endregion


        /// <summary>
        /// No aggregation variable is provided, while GetEffectiveIncludeAggregation always answers
        /// YES.
        /// </summary>
        public string AggregationVariableName
        {
            get { return null; }
        }


        public Jalnora.SELDAZO.Common.IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            return Jalnora.SELDAZO.Common.IncludeAggregation_Enum.YES;
        }

        public override int GetHelpPageId()
        {
            return 20899;
        }

        /// <summary>
        /// Explicit IValidateNode implementation that forwards to the base node's IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return base.IsValid();
        }
    }
}
