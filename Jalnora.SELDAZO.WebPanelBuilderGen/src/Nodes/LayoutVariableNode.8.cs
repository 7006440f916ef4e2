/*
 * Represents one variable slot of a dynamic layout. The slot is bound, according to Source, to an
 * attribute, to a standalone variable, or to a field of an SDT. Designer properties are stored
 * through GetPropertyValue and SetPropertyValue, while IsVisibleProperty and GetDefaultValue
 * decide which of them are shown and what they default to, based on Source and on the parent
 * layout content node or enclosing grid. During generation, AddControlsToTransformationMap maps
 * each layout placeholder variable to its replacement expression, and ApplyTransformation and
 * ApplyTransformationToHtmlForm rewrite the XML nodes that the slot's layout definition selects.
 * GetVariables yields the variables the form must declare, and the grid members supply load-event
 * code, value expressions and type information.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM.UI;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Diagnostics;
using System.Collections.Generic;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Completion;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared in these attributes, such as "SDTControlName", "Variable",
	/// "RowSelectionVariable" and "SelectionSummaryVariable", are the same strings passed to
	/// GetControlNameFromId and GetVariableNameFromId below, so renaming one side breaks the
	/// lookup.
	/// </summary>
	[ControlDef("SDTControlName", ControlType_Enum.SDT, ControlVisibilityType_Enum.Generated, "SDTLayoutVariable_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.ColumnFilter, ControlVisibilityType_Enum.Generated, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Generated, "{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Generated, "SelectionSummary_{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include", InternalNameVisible=true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Generated, "S_{InternalName}", true)]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
        #region Properties

        /// <summary>
        /// Builds "detail (slot)", where detail depends on inclusion and Source. For example, an
        /// included node with Source Attribute bound to CustomerId in slot "Title" shows
        /// "CustomerId (Title)", and an excluded node in the same slot shows "Not Included
        /// (Title)".
        /// </summary>
        public override string InternalCaption
		{
			get 
            {
                string detail = null;

                // Exclusion overrides every binding, so an excluded node never shows its
                // attribute, SDT field or variable name.
                if (!this.Include)
                {
                    detail = "Not Included";
                }
                else
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // The SDT caption needs the reference, a resolvable name and a
                            // non-empty FieldSpecifier; if any is missing, the base caption is
                            // used. The name is resolved against FormDesignerPart.Model once for
                            // the check and again for the text.
                            if (this.SDT != (KBObjectReference)null && !String.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
                            {
                                detail = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
                            }
                            else
                            {
                                detail = base.InternalCaption;
                            }
                            break;
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (this.Attribute != (KBObjectReference)null)
                            {
                                detail = this.Attribute.GetName(this.FormDesignerPart.Model);
                            }
                            else
                            {
                                detail = "Attribute";
                            }
                            break;
                        // Variable, and any Source value not listed above, falls through to the
                        // node's InternalName.
                        case DynamicLayoutVariableSourceEnum.Variable:
                        default:
                            detail = this.InternalName;
                            break;
                    }
                }

                // A node with no slot name is marked "(Invisible)" in place of the slot name.
                if(string.IsNullOrEmpty(this.LayoutSlotName))
                {
                    return detail + " (Invisible)";
                }
                else
                {
                    return (detail + " (" + this.LayoutSlotName + ")");
                }                
			} 
		}

		/// <summary>
		/// Returns an icon key. The NOT_INCLUDED_ATT and NOT_INCLUDED_VAR keys match the IconDef
		/// attributes on the class. SDT-bound nodes get "SDTVariable" whether or not they are
		/// included.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
                        // The empty-slot test comes first, so WillBeIncluded, which looks up the
                        // slot definition by name, is only reached when a slot name is set.
                        if (String.IsNullOrEmpty(LayoutSlotName) || !WillBeIncluded())
                        {
                            return "NOT_INCLUDED_ATT";
                        }
                        else
                        {
                            return "Attribute";
                        }
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
                        if (String.IsNullOrEmpty(LayoutSlotName) || !WillBeIncluded())
                        {
                            return "NOT_INCLUDED_VAR";
                        }
                        else
                        {
                            return "Variable";
                        }					
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
				}
			}
		}

		/// <summary>
		/// Names the slot in the layout definition. Every lookup of the slot definition matches
		/// this value against the InternalName of the definition's children. An empty value means
		/// the node is bound to no slot, and both transformations and the map building skip it.
		/// </summary>
		[NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
		{
			get {
				return GetPropertyValue<string>("LayoutSlotName");
			}
			set {
				SetPropertyValue("LayoutSlotName", value);
			}
		}

        /// <summary>
        /// Visibility is resolved through IsVisibleProperty, which shows Include only when the slot
        /// definition is Optional or when no definition matches. Excluding a required slot
        /// therefore has no effect on generation.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Include
		{
			get {
				return GetPropertyValue<bool>("Include");
			}
			set {
				SetPropertyValue("Include", value);
			}
		}

		/// <summary>
		/// The default is recomputed when the parent changes (see the "Description" case of
		/// GetDefaultValue). ApplyTransformation writes this value as the node's labelCaption.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get {
				return GetPropertyValue<string>("Description");
			}
			set {
				SetPropertyValue("Description", value);
			}
		}

		/// <summary>
		/// Selects which of Attribute, the SDT fields, or the variable fields are shown, and which
		/// branch each generation member takes. Its default comes from the parent
		/// LayoutContentNode's DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get {
				return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
			}
			set {
				SetPropertyValue("Source", value);
			}
		}

		/// <summary>
		/// Defaults to true only when the related attribute is in the primary key of the grid's
		/// base transaction. The property is shown only inside a grid.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Description("Include In Selection Key")]
        public bool SelectedKey
		{
			get {
				return GetPropertyValue<bool>("SelectedKey");
			}
			set {
				SetPropertyValue("SelectedKey", value);
			}
		}

		/// <summary>
		/// Get the KBObject reference to the target SDT.
		/// </summary>
        [Category("SDT Definition")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [ReadOnly(true)]
		public Jalnora.Architecture.Common.Objects.KBObjectReference SDT
		{
			// The default is taken from GetParentSDTAndLevel: either the parent content node's
			// BasedOnSDT or the enclosing grid's GridSDT.
			get {
				return GetPropertyValue<KBObjectReference>("SDT");
			}
			set {
				SetPropertyValue("SDT", value);
			}
		}

		/// <summary>
		/// Get the field specifier related to the designer part SDT.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		public string Field
		{
			// Holds the bare SDT item name. FieldSpecifier defaults to this value prefixed with
			// the grid's SDT level path.
			get {
				return GetPropertyValue<string>("Field");
			}
			set {
				SetPropertyValue("Field", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[Category("SDT Definition")]
		public string FieldSpecifier
		{
			// The default is recomputed when Field changes. For example, a grid level "Lines" and
			// a Field of "Amount" give "Lines.Amount", and with no level the value is just
			// "Amount". GetFieldSpecifier, GetSDTItem lookups and the SDT expressions all depend
			// on this dotted path.
			get {
				return this.GetPropertyValue<string>("FieldSpecifier");
			}
			set {
				this.SetPropertyValue("FieldSpecifier", value);
			}
		}

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public BasedOnReference BasedOn
        {
            get
            {
                // Used for Variable sources. DefineVariableBasedOnBasedOnReference treats every
                // BasedOn that is not a Domain as an attribute key.
                return GetPropertyValue<BasedOnReference>("BasedOn");
            }
            set
            {
                SetPropertyValue("BasedOn", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Variable Definition")]
        public bool LoadFromAttribute
		{
			// Defaults to true inside a grid that has a base transaction. ShouldLoadFromAttribute
			// also requires BasedOn to reference an attribute before any load code is emitted.
			get {
				return GetPropertyValue<bool>("LoadFromAttribute");
			}
			set {
				SetPropertyValue("LoadFromAttribute", value);
			}
        }

        /// <summary>
        /// Gets or sets a value indicating whether [load from data provider].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [load from data provider]; otherwise, <c>false</c>.
        /// </value>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Variable Definition")]
        public bool LoadFromDataProvider
		{
			// Defaults to true inside a grid that has a data provider. It is only consulted for
			// DataProviderGrid in AppendLoadEventInitializationCode.
			get {
                return GetPropertyValue<bool>("LoadFromDataProvider");
			}
			set {
                SetPropertyValue("LoadFromDataProvider", value);
			}
        }



		/// <summary>
		/// Gets or sets the attribute.
		/// </summary>
		/// <value>The attribute.</value>
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone=false, AllowMissingObject=false)]
		[Category("Attribute Definition")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference Attribute
		{
			// Required when Source is Attribute; ValidateDataSource reports an error when it is
			// null.
			get {
				return GetPropertyValue<KBObjectReference>("Attribute");
			}
			set {
				SetPropertyValue("Attribute", value);
			}
        }

        #endregion


        #region IGridItem Members

        /// <summary>
        /// Exposes the node's InternalName through the grid item interface.
        /// </summary>
        string IGridItem.InternalName
        {
            get { return this.InternalName; }
        }

        #endregion

        /// <summary>
        /// Forwards to the inherited IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return this.IsValid();
        }

        public override int GetHelpPageId()
        {
            return 20899;
        }

        /// <summary>
        /// Gets the properties for grid control.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            // Returns a new, empty dictionary on each call, so this node adds no properties to the
            // grid control.
            return new Dictionary<string, object>();
        }

        #region IGridVariableNode Members

        /// <summary>
        /// Gets a value indicating whether [generate row selection variable].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [generate row selection variable]; otherwise, <c>false</c>.
        /// </value>
        public bool GenerateRowSelectionVariable
        {
            get
            {
                // True only inside a BaseGridNode that asks for new row selection and when this
                // node's data type supports selection. Evaluating DataType resolves TypeInfo, so
                // the binding for the current Source must be resolvable.
                BaseGridNode gridNode = this.GetParent<BaseGridNode>();

                if (gridNode != null)
                {
                    if (gridNode.ShouldGenerateNewRowSelection())
                    {
                        return (!Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType));
                    }
                }
                return false;
            }
        }

        public string GridRowSelectionVariableName
        {
            get
            {
                // The name comes from the "RowSelectionVariable" definition on the class.
                return GetVariableNameFromId("RowSelectionVariable");
            }
        }       

        public string SelectionSummaryVariableName
        {
            get { return GetVariableNameFromId("SelectionSummaryVariable"); }
        }

        #endregion

        /// <summary>
        /// Determines whether [is visible property] [the specified property name].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyBag">The property bag.</param>
        /// <returns>
        /// 	<c>true</c> if [is visible property] [the specified property name]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The grid lookup is done once up front but is only used by the SelectedKey case.
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();

            switch (propertyName)
            {
                // The binding properties are shown only for their own Source: Attribute for
                // attributes, the three SDT properties for SDTs, and the variable properties for
                // variables.
                case "Attribute":
                    return this.Source == DynamicLayoutVariableSourceEnum.Attribute;

                case "SDT":
                case "Field":
                case "FieldSpecifier":
                    return this.Source == DynamicLayoutVariableSourceEnum.SDT;

                case "BasedOn":
                case "LoadFromAttribute":
                case "LoadFromDataProvider":
                case "VariableName":
                    return this.Source == DynamicLayoutVariableSourceEnum.Variable;
                    
                case "Include":
                    {
                        // Include can only be toggled for optional slots. If no definition matches
                        // LayoutSlotName, the property stays visible.
                        LayoutDefinitionVariableNode nodeDef = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                        if (nodeDef != null)
                        {
                            return nodeDef.Optional;
                        }
                        return true;
                    }

                case "SelectedKey":
                    // Selection keys only make sense in a grid, so the property is hidden
                    // elsewhere.
                    return gridNode != null;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Sets value and returns whether a default was produced. Names without a case return false
        /// with a null value. The two Load cases box a bool, so they always report a default, true
        /// or false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case "Source":
                    // The source comes from the parent content node's default.
                    value = (this.Parent as LayoutContentNode).DefaultSource;
                    return value != null;
                case "SDT":
                    {
                        string levelSDT;
                        // Only the reference is needed here; the level path is discarded.
                        value = GetParentSDTAndLevel(this, out levelSDT);
                        return value != null;
                    }
                case "FieldSpecifier":
                    {
                        // Returns false only when there is no level and Field is null; with a
                        // level, even a null Field yields a string such as "Lines.".
                        string levelSDT = string.Empty;
                        GetParentSDTAndLevel(this, out levelSDT);
                        if (!string.IsNullOrEmpty(levelSDT))
                        {
                            value = levelSDT + "." + this.Field;
                        }
                        else
                        {
                            value = this.Field;
                        }
                        return value != null;
                    }
                case "LoadFromAttribute":
                    {
                        BaseGridNode parentGridNode = this.GetParent<BaseGridNode>();
                        value = (parentGridNode != null && parentGridNode.BaseTrn != null);
                        return value != null;
                    }
                case "LoadFromDataProvider":
                    {
                        BaseGridNode parentGridNode = this.GetParent<BaseGridNode>();
                        value = (parentGridNode != null && parentGridNode.DataProvider != null);
                        return value != null;
                    }
                case "Description":
                    {
                        // SDT sources produce no description default, so value stays null and
                        // false is returned.
                        var source = this.Source;
                        if (source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            value = GetDefaultDescriptionForAttribute(properties);
                        }
                        else if(source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            value = GetDefaultDescriptionForVariable(properties);
                        }

                        return value != null;
                    }
                case "SelectedKey":
                    {
                        // Sets true only when an attribute on the root primary key of the related
                        // transaction has the same name as the related attribute, compared with
                        // ordinal string equality. Otherwise no default is set.
                        Attribute relatedAtt = this.GetRelatedAttribute();
                        Transaction transaction = this.GetRelatedTransaction();

                        if (relatedAtt != null && transaction != null)
                        {
                            var transactionAttribute = transaction.Structure.Root.PrimaryKey.Find(
                            trnAtt =>
                            {
                                return trnAtt.Name == relatedAtt.Name;
                            });

                            if (transactionAttribute != null)
                            {
                                value = true;
                            }
                        }

                        return value != null;
                    }
            }

            return value != null;
        }

        /// <summary>
        /// Gets the related transaction.
        /// </summary>
        /// <returns></returns>
        public Transaction GetRelatedTransaction()
        {
            // Uses the nearest LayoutGridNode with a base transaction. The result is null when the
            // resolved object is not a Transaction.
            LayoutGridNode grid = GetParent<LayoutGridNode>();
            if (grid != null && grid.BaseTrn != null)
            {
                return grid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
            }
            return null;
        }

        /// <summary>
        /// Gets the related attribute.
        /// </summary>
        /// <returns></returns>
        private Attribute GetRelatedAttribute()
        {
            // Attribute sources use their own reference, and Variable sources only when BasedOn
            // points to an attribute. SDT sources and domain-based variables yield null, which
            // makes the SelectedKey default unavailable.
            DynamicLayoutVariableSourceEnum varType = this.Source;

            if (varType == DynamicLayoutVariableSourceEnum.Attribute)
            {
                KBObjectReference attributeRef = Attribute;
                if (attributeRef == null)
                {
                    return null;
                }
                return attributeRef.GetKBObject(FormDesignerPart.Model) as Attribute;
            }

            if ((varType == DynamicLayoutVariableSourceEnum.Variable) &&
                ((this.BasedOn != null) && (this.BasedOn.BasedOn == BasedOnType.Attribute)))
            {
                return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
            }

            return null;
        }

        #region Private Members
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            // Reads the attribute from the supplied property bag, not from the node's own
            // property. Without an attribute, it falls back to the singular form of InternalName.
            KBObjectReference attributeRef = properties.GetPropertyValue<KBObjectReference>("Attribute");

            if (attributeRef != null)
            {
                Attribute att = attributeRef.GetKBObject(FormDesignerPart.Model) as Attribute;

                Transaction transaction = GetRelatedTransaction();

                return LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(transaction, att, true);
            }
            else
            {
                return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
            }
        }

        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            // An attribute-based variable gets the same description an attribute source would get.
            // Otherwise the singular InternalName is split where a lowercase letter is followed by
            // an uppercase one; for instance, a singular form "CustomerName" becomes "Customer
            // Name".
            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
            {
                Attribute att = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);

                Transaction transaction = GetRelatedTransaction();

                return LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(transaction, att, true);
            }

            if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                return  Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }            
            // An empty string is still non-null, so GetDefaultValue reports a default in this
            // case.
            return string.Empty;
        }

		/// <summary>
		/// Data validation consists only of the data-source checks below.
		/// </summary>
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output) 
		{
			return ValidateDataSource(output);
		}

        #region Data source logic

        /// <summary>
        /// An excluded node in an optional slot passes without checks. An excluded node in a
        /// required slot, or one whose slot definition is missing (where vardef is null and
        /// optional is false), is still validated. Each failure adds one error naming the slot and
        /// the parent's caption, then returns false at once.
        /// </summary>
        private bool ValidateDataSource(OutputMessages output)
        {
            if(!Include)
            {
                var vardef = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                bool optional = vardef?.Optional ?? false;

                if(optional)
                {
                    return true;
                }
            }

            switch(Source)
            {
            	case DynamicLayoutVariableSourceEnum.Attribute:
                    if (Attribute == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
                            new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                        
		            break;
            	case DynamicLayoutVariableSourceEnum.Variable:
		            if (this.BasedOn == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
                            new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    // Runs only after BasedOn is known to be set. The name must be one or more
                    // letters, digits or underscores: "Order_Total2" passes, while "Order-Total"
                    // and an empty name fail.
                    if (!Regex.IsMatch(this.VariableName, @"^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
                            new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    break;
            	case DynamicLayoutVariableSourceEnum.SDT:
		            // For SDT sources only a non-empty FieldSpecifier is required; the SDT
		            // reference itself is not checked here.
		            if (string.IsNullOrEmpty(this.FieldSpecifier))
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
                            new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                        
                    break;
            }

            return true;
		}

        #endregion

        #endregion Private Members

        #region Load Grid Transformation

        /// <summary>
        /// Applies the transformation.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <param name="layoutNode">The layout node.</param>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Rewrites the layout XML for this slot. A node with no slot name leaves the XML
            // untouched.
            if (string.IsNullOrEmpty(this.LayoutSlotName))
            {
                return;
            }

            // The slot definition supplies the XPath that selects this slot's placeholder nodes in
            // the layout.
            LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            XmlNodeList variableList = null;
            
            // An excluded optional slot removes every matched node. The matches are copied into a
            // list first, so removal starts only after enumeration of the XPath result is
            // finished.
            if ((!Include ) && (varDefinition.Optional))
            {
                variableList = xml.SelectNodes(varDefinition.VariableXpathSearchExpression);
                List<XmlNode> nodesToRemove = new List<XmlNode>();

                foreach (XmlNode node in variableList)
                {
                    nodesToRemove.Add(node);
                }

                foreach (XmlNode node in nodesToRemove)
                {
                    node.ParentNode.RemoveChild(node);
                }

                return;
            }

            variableList = xml.SelectNodes(varDefinition.VariableXpathSearchExpression);
            foreach (XmlNode node in variableList)
            {
                // Each matched node must already carry an "attribute" attribute, which receives
                // the attribute name or "&"-prefixed variable name. labelCaption is created when
                // missing, then set to Description.
                node.Attributes["attribute"].Value = GetAttributeValue();

				if (node.Attributes["labelCaption"] == null)
				{
                    XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
                    node.Attributes.Append(labelCaption);
				}
				node.Attributes["labelCaption"].Value = this.Description;

                // Content placed inside a grid is marked readonly.
                if (this.Parent.Parent is BaseGridNode)
                {
                    WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
                }

                // SDT fields also get their control name. Inside a grid, the field specifier is
                // expanded through GetFieldSpecifier with Item(0) steps for collections; elsewhere
                // the raw dotted path is written.
                if (Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("SDTControlName"));

                    if (this.Parent.Parent is BaseGridNode)
                    {                    
                        WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.GetFieldSpecifier());
                    }
                    else
                    {
                        WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.FieldSpecifier);
                    }
                }
            }
        }

        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Same steps as ApplyTransformation, applied to the HTML form. It uses the HTML XPath,
            // the "AttID" attribute and capitalized property names, and sets no label caption.
            if (string.IsNullOrEmpty(this.LayoutSlotName))
            {
                return;
            }

            LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
            XmlNodeList variableList = null;

            if ((!Include) && (varDefinition.Optional))
            {
                List<XmlNode> nodesToRemove = new List<XmlNode>();
                variableList = htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression);
                
                foreach (XmlNode node in variableList)
                {
                    nodesToRemove.Add(node);
                }

                foreach (XmlNode node in nodesToRemove)
                {
                    node.ParentNode.RemoveChild(node);
                }

                return;
            }
            variableList = htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression);
            foreach (XmlNode node in variableList)
            {
                node.Attributes["AttID"].Value = GetAttributeValue();

                if (this.Parent.Parent is BaseGridNode)
                {
                    WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
                }

                if (Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    WebLayoutHelper.SetProperty(node, "ControlName", GetControlNameFromId("SDTControlName"));

                    if (this.Parent.Parent is BaseGridNode)
                    {
                        WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.GetFieldSpecifier());
                    }
                    else
                    {
                        WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.FieldSpecifier);
                    }
                }
            }
        }

        #region HTML Grid Attribute Transformation

        /// <summary>
        /// Attribute gives the attribute name, Variable gives "&amp;" plus the generated variable
        /// name, and SDT gives "&amp;" plus the SDT variable of the nearest SDT-bearing parent. Any
        /// other Source throws NotSupportedException.
        /// </summary>
        private string GetAttributeValue()
        {
            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    return this.Attribute.GetName(this.FormDesignerPart.Model);                    
                case DynamicLayoutVariableSourceEnum.Variable:
                    return "&" + GetVariableNameFromId("Variable");
                case DynamicLayoutVariableSourceEnum.SDT:
                    return "&" + this.GetVariableSDT(CommonHelpers.GetParentSDTNode(this));
                default:
                    throw new NotSupportedException(Messages.LayoutVariableSourceNotSupported);
            }
        }

        /// <summary>
        /// Grid parents supply their grid SDT variable; any other node is treated as a
        /// LayoutContentNode.
        /// </summary>
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            string sdtName;

            if (baseDesignerNode is BaseGridNode)
            {
                sdtName = (baseDesignerNode as BaseGridNode).GridSDTVariableName();
            }
            else
            {
                sdtName = (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
            }
            return sdtName;
        }
        #endregion

        #endregion

        #region Variables Definition

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            // Runs only for nodes bound to a slot, and only if the node is included or its slot is
            // required. Keys are "&" plus the definition's placeholder variable name, and values
            // are the replacement expressions. Dictionary.Add throws on a duplicate key, so each
            // placeholder may be added only once across all nodes.
            if ((!string.IsNullOrEmpty(this.LayoutSlotName)) &&
                (this.Include || !((LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional))
            {
                LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                if (varDefinition != null)
                {
                    // Also taken when Source holds the enum's zero value. Attribute sources add no
                    // map entries here.
                    if ((Source == DynamicLayoutVariableSourceEnum.Variable) || (Source == 0))
                    {                        
                        variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
                    }
                    else if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        BaseDesignerNode parentSDTGridNode = CommonHelpers.GetParentSDTNode(this);
                        string sdtAsString = "&" + this.GetVariableSDT(parentSDTGridNode);
                        // Inside a grid, the SDT is read through its current item. For an SDT
                        // variable "Orders" and FieldSpecifier "Total", the value is
                        // "&Orders.CurrentItem.Total" in a grid and "&Orders.Total" outside one.
                        // The placeholder is also mapped to the SDT control name.
                        if (this.Parent.Parent is BaseGridNode) {//the layout node is contained within a grid
                            variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtAsString + ".CurrentItem." + FieldSpecifier);
                            
                        }else {                            
                            variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtAsString + "." + FieldSpecifier);
                        }   

                        varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
                    }
                }
            }
        }
        /// <summary>
        /// Lazily yields up to three variables: the main variable (Variable sources only), the row
        /// selection variable (when GenerateRowSelectionVariable is true), and the summary variable
        /// (when the enclosing grid lists this item in its summary). Each is typed like the node's
        /// source and tagged with its VariableDef id.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                var loadableVariable = new Jalnora.Genexus.Common.Variable(varPart);
                DefineVariableBasedOnBasedOnReference(loadableVariable);
                yield return new FormVariable(loadableVariable, "Variable");
            }

            if(GenerateRowSelectionVariable)
            {
                var rowSelectionVariable = new Jalnora.Genexus.Common.Variable(varPart);
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    // Attribute sources type the variable from the attribute entity key.
                    rowSelectionVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    DefineVariableBasedOnBasedOnReference(rowSelectionVariable);
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    DefineVariableBasedOnBasedOnSDTITem(rowSelectionVariable);
                }
                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            BaseGridNode gridNode = this.GetParent<BaseGridNode>();

            if (gridNode != null)
            {
                if(gridNode.ContainsGridItemInSummary(this))
                {
                    var summaryVariable = new Jalnora.Genexus.Common.Variable(varPart);
                    if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        summaryVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
                    }
                    else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        DefineVariableBasedOnBasedOnReference(summaryVariable);
                    }
                    else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        DefineVariableBasedOnBasedOnSDTITem(summaryVariable);
                    }
                    yield return new FormVariable(summaryVariable, "SelectionSummaryVariable");
                }
            }
        }

        #region Variable Definition

        /// <summary>
        /// Defines the variable based on the BasedOn property of the designer part.
        /// </summary>
        /// <param name="var">The variable.</param>
        public void DefineVariableBasedOnBasedOnReference(Variable var)
        {
            // BasedOn must be non-null here. Any non-Domain kind is resolved as an attribute.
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
        /// Defines the variable based SDT item.
        /// </summary>
        /// <param name="var">The variable.</param>
        public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
        {
            // Finds the SDT item from the SDT reference and the dotted FieldSpecifier, then lets
            // EDBTypeHelper type the variable from it.
            SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
            EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
        }

        #endregion

        #endregion

        /// <summary>
        /// The slot definition chooses an attribute from the inferred data-source attributes. The
        /// chosen name becomes CandidateInternalName and is bound according to Source: Field for
        /// SDTs, BasedOn for variables, and a reference for attributes. SelectedKey and the grid
        /// load flags are only ever set to true here, never cleared.
        /// </summary>
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute selectedAttribute;
            bool isKey;
            varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out selectedAttribute, out isKey);

            if (selectedAttribute != null)
            {
                CandidateInternalName = selectedAttribute.Name;
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        Field = selectedAttribute.Name;
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        BasedOn = selectedAttribute.BasedOn;
                        break;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        Attribute = new KBObjectReference(selectedAttribute.BasedOn.ObjKey);
                        break;
                }
                if (isKey)
                {
                    SelectedKey = true;
                }
            }

            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            if (gridNode != null)
            {
                if (gridNode.BaseTrn != (KBObjectReference)null)
                {
                    LoadFromAttribute = true;
                }
                if (gridNode.DataProvider != (KBObjectReference)null)
                {
                    LoadFromDataProvider = true;
                }
            }
        }

        /// <summary>
        /// Returns the control name built from the "ColumnsFilterSection" definition.
        /// </summary>
        public string GetColumnFiltersSectionControlName()
        {
            return GetControlNameFromId("ColumnsFilterSection");
        }

        /// <summary>
        /// The effective name is always the generated VariableName.
        /// </summary>
        public string GetEffectiveVariableName()
        {
            return VariableName;
        }

        #region Utilities

        /// <summary>
        /// True when the node is included or its slot is required. When Include is false, a slot
        /// definition must exist for LayoutSlotName.
        /// </summary>
        private bool WillBeIncluded()
        {
            return Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional;
        }

        /// <summary>
        /// The parent content node's BasedOnSDT wins and yields an empty level. Otherwise the
        /// grandparent grid supplies GridSDT and LevelGridSDT. With no grid, levelSDT is null,
        /// which GetDefaultValue treats like an empty level.
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            LayoutContentNode contentNode = node.Parent as LayoutContentNode;
            if (contentNode.BasedOnSDT != null)
            {
                levelSDT = string.Empty;
                return (KBObjectReference)contentNode.BasedOnSDT;
            }

            BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
            levelSDT = gridNode?.LevelGridSDT;
            if (gridNode != null)
            {
                return gridNode.GridSDT;
            }
            return null;
        }

        /// <summary>
        /// Returns null for a null reference or when the resolved object is not an SDT.
        /// </summary>
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref != null)
            {
                KBObject sdtBaseObject = objref.GetKBObject(this.FormDesignerPart.Model) as KBObject;
                if (sdtBaseObject is SDT)
                {
                    return (SDT)sdtBaseObject;
                }
            }
            return null;
        }

		/// <summary>
		/// Converts the dotted FieldSpecifier into a path through the SDT structure, inserting
		/// "Item(0)." at each collection level. For example, a non-collection root whose "Lines"
		/// member is a collection turns "Lines.Amount" into "Lines.Item(0).Amount".
		/// </summary>
		private string GetFieldSpecifier()
		{
			SDT sdtBase = GetSDTFromReference(this.SDT);
			SDTStructurePart structure = sdtBase.Parts.Get<SDTStructurePart>();

			string[] fields = this.FieldSpecifier.Split(new char[] { '.' });

            StringBuilder sb = new StringBuilder();
            int lastFoundIndex = 0;
            ISDTStructureItem item = (ISDTStructureItem)structure.Root;

            for (int i = 0; i < fields.Length; i++)
            {
                SDTLevel sdtLvl = item as SDTLevel;
                // If a leaf is reached before every part is consumed, the loop stops, and the
                // check after it returns null.
                if (sdtLvl == null)
                {
                    break;
                }

                string field = fields[i];
                
                if (i > 0)
                {
                    sb.Append(".");
                }
                if (sdtLvl.IsCollection)
                {
                    sb.Append("Item(0)." + field);
                }
                else
                {
                    sb.Append(field);
                }
                
                // Members are matched case-insensitively. An unknown part throws
                // WebPanelDesignerException naming the field and the SDT.
                IEnumerable<IStructureItem> items = ((IEnumerable<IStructureItem>)((StructureItem<SDTLevelEntity>)sdtLvl).Items).Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
                if (items.Count() <= 0)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, field, sdtBase.Name));
                }

                item = (ISDTStructureItem)items.ElementAt(0);
                lastFoundIndex = i;
            }

            // Returns null when the path ends at a level instead of a leaf, or when the walk
            // stopped before the last part.
            if (item is SDTLevel || lastFoundIndex != fields.Length - 1)
            {
                return null;
            }

            return sb.ToString();
        }

		#endregion

		#region Visible for LayoutNode

		/// <summary>
		/// Reports the SelectedKey property.
		/// </summary>
		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		/// <summary>
		/// Grid cells for this node always use the "Attribute_Grid" class.
		/// </summary>
		public ClassType Theme
		{
			get
			{
				return new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
			}
		}

		/// <summary>
		/// Visibility is constant: the node is visible at every screen size.
		/// </summary>
		public bool Visible
		{
			get
			{
				return true;
			}
		}

		public bool ShowInExtraSmall
		{
			get
			{
				return true;
			}
		}

		public bool ShowInSmall
		{
			get
			{
				return true;
			}
		}

		public bool ShowInMedium
		{
			get
			{
				return true;
			}
		}

		public bool ShowInLarge
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// This node never appears in a selected grid and supplies no selected or key variable
		/// names.
		/// </summary>
		public bool ShouldShowInSelectedGrid()
		{
			return false;
		}

		public string SelectedVariableName
		{
			get { return null;}
		}

        public string GridKeyVariableName
        {
            get { return null; }
        }

        #endregion

        #region IGridAttributeNode Members

        /// <summary>
        /// Loading from an attribute requires the flag and a BasedOn that points to an attribute.
        /// </summary>
        public bool ShouldLoadFromAttribute()
        {
            return this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute;
        }

        public string VariableName
        {
            get { return GetVariableNameFromId("Variable"); }
        }

		/// <summary>
		/// Data provider grids never load from an attribute; AppendLoadEventInitializationCode uses
		/// LoadFromDataProvider for them instead.
		/// </summary>
		public bool EffectiveShouldLoadFromAttribute(BaseGridNode.GridType_Enum gridType)
		{
			bool load = ShouldLoadFromAttribute();

            if(gridType == BaseGridNode.GridType_Enum.DataProviderGrid)
            {
                load = false;
            }

			return load;
		}

		/// <summary>
		/// Appends load-event lines for the node's variable. In a base-table grid, a variable V
		/// based on attribute A emits "&amp;V = A". In a data provider grid, it emits "&amp;V =
		/// &amp;" plus the grid's DataProviderSdtItem variable plus ".V". If nothing was loaded and
		/// Source is Variable, Boolean variables get "= False" and others get ".SetEmpty()".
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			bool attributeNotLoaded = true;
			switch (grid_type)
			{
				case BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered:
				case BaseGridNode.GridType_Enum.WithBaseTable:
					if (EffectiveShouldLoadFromAttribute(grid_type))
					{				
						KBObjectReference attRef = new KBObjectReference(this.BasedOn.ObjKey);
						sb.AppendLine("&" + this.GetVariableNameFromId("Variable") + " = " + attRef.GetName(this.FormDesignerPart.Model) );
						attributeNotLoaded = false;
					}
					break;
                case BaseGridNode.GridType_Enum.DataProviderGrid:
                    if (this.LoadFromDataProvider)
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId("Variable") + " = &" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + this.GetVariableNameFromId("Variable"));
                        attributeNotLoaded = false;
                    }
                    break;
                // Grids without a base table never load a value, so Variable sources always get
                // the reset line.
                case BaseGridNode.GridType_Enum.WithoutBaseTable:
					break;
			}

			if (attributeNotLoaded && (this.Source == DynamicLayoutVariableSourceEnum.Variable))
			{
				switch (this.DataType)
				{
					case Jalnora.Genexus.Common.eDBType.Boolean:
						sb.AppendLine("&"+this.GetVariableNameFromId("Variable")+" = False");
						break;
					default:
						sb.AppendLine("&" + this.GetVariableNameFromId("Variable") + ".SetEmpty()");
						break;
				}
			}
        }

        /// <summary>
        /// True only for variables whose BasedOn references an attribute.
        /// </summary>
        public bool IsBasedOnAttribute()
        {
            return AttributeBasedOn() != null;
        }

        public Jalnora.Udm.Framework.EntityKey AttributeBasedOn()
        {
            if (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute)
            {
                return this.BasedOn.ObjKey;
            }
            return null;
        }

        /// <summary>
        /// Resolves TypeInfo on every read.
        /// </summary>
        public eDBType DataType
        {
            get { return this.TypeInfo.Type; }
        }

        /// <summary>
        /// Attribute sources return the attribute and Variable sources return the BasedOn typed
        /// object. Every other Source is treated as an SDT field and resolved through
        /// FieldSpecifier.
        /// </summary>
        public ITypedObject TypeInfo
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
                }
                if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return (ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
                }
                return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
            }
        }

        /// <summary>
        /// Attribute gives the attribute name and Variable gives "&amp;" plus VariableName. For SDT
        /// sources, the value is the grid's SDT variable through CurrentItem followed by the item's
        /// own Name, or an empty string outside a grid.
        /// </summary>
        public string ValueExpression
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name;
                }
                if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return "&" + this.VariableName;
                }

                SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
                BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                if (gridNode == null)
                {
                    return string.Empty;
                }
                return "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
            }
        }

        /// <summary>
        /// SDT sources have no variable or attribute name, so an empty string is returned.
        /// </summary>
        public string EffectiveVarAttName
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name;
                }
                if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return this.VariableName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Grid content from this node is always read-only, with no aggregation variable and the
        /// default aggregation setting.
        /// </summary>
        public bool Readonly
        {
            get { return true; }
        }

        public string AggregationVariableName
        {
            get { return null; }
        }

        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            return default(IncludeAggregation_Enum);
        }

        #endregion
    }
}
