/*
 * Lets a designer fill one variable slot of a layout template from an attribute, a variable or a
 * field of an SDT, and generates the matching code and markup for it. Node properties live in the
 * base property bag, and IsVisibleProperty and GetDefaultValue decide which of them show and what
 * defaults they get, based on Source and on whether the node sits inside a grid. Most work starts
 * by finding the slot definition among the layout definition's children whose InternalName equals
 * LayoutSlotName. ApplyTransformation and ApplyTransformationToHtmlForm rewrite the XML layout and
 * HTML form nodes found by that definition's XPath expressions. AddControlsToTransformationMap
 * records how template variable names map to this node's real expressions, and GetVariables and
 * AppendLoadEventInitializationCode produce the variables and load-event code lines the generated
 * panel needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Framework;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.IO;
using System.Xml;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Diagnostics;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Templates;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The string ids given here ("SDTControlName", "Variable", "SelectionSummaryVariable",
	/// "RowSelectionVariable", "ColumnsFilterSection") match the ids passed to GetControlNameFromId
	/// and GetVariableNameFromId further down. The two IconDef keys match the not-included names
	/// that ImageName returns.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
	 InternalNameVisible = true,
	 CaptionProperties = "LayoutSlotName:InternalName",
	 ImageProperties = "Source:Include")]
    [ControlDef("SDTControlName", ControlType_Enum.ChangeEventControlExtender, ControlVisibilityType_Enum.NotVisible, "SDTLayoutVariable_{InternalName}", true)]
    [VariableDef("Variable", VariableVisibilityType_Enum.NotVisible, "{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NotVisible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NotVisible, "S_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.GridColumnSectionControlExtender, ControlVisibilityType_Enum.NotVisible, "{InternalName}_ColumnsFilterSection", true)]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode,
    IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem,
    IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        #region Properties

        #region Computed properties

        /// <summary>
        /// The caption joins a source-dependent label with the slot in brackets. For example, an
        /// included Attribute source named CustomerName in slot Title gives "CustomerName (Title)".
        /// An excluded node in the same slot gives "Not Included (Title)", and an empty slot name
        /// gives "... (Invisible)".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string dfttxt = null;

                if (this.Include)
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            // An unset attribute reference still yields a readable caption instead
                            // of failing on a null reference.
                            if (Attribute != null)
                                dfttxt = Attribute.GetName(FormDesignerPart.Model);
                            else
                                dfttxt = "Attribute";
                            break;
                        case DynamicLayoutVariableSourceEnum.SDT:
                            // Both the SDT name and FieldSpecifier must be non-empty to build
                            // "Sdt.Field". For example, SDT Orders with FieldSpecifier "Lines.Qty"
                            // gives "Orders.Lines.Qty"; otherwise the base caption is used.
                            if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
                                dfttxt = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                            else
                                dfttxt = base.InternalCaption;
                            break;
                        // Variable source, and any other value, falls back to the node's
                        // InternalName.
                        default:
                            dfttxt = this.InternalName;
                            break;
                    }
                }
                else
                    dfttxt = "Not Included";

                if (string.IsNullOrEmpty(this.LayoutSlotName))
                    return dfttxt + " (Invisible)";
                else
                    return dfttxt + " (" + this.LayoutSlotName + ")";
            }
        }

        /// <summary>
        /// SDT sources always show the SDT icon, whether or not they are included. Attribute and
        /// Variable sources only show their normal icon when WillBeIncluded holds and a slot name
        /// is set; otherwise they get the NOT_INCLUDED icon keys declared on the class.
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";

                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (this.WillBeIncluded() && !string.IsNullOrEmpty(this.LayoutSlotName))
                            return "Attribute";
                        return "NOT_INCLUDED_ATT";

                    default:
                        if (this.WillBeIncluded() && !string.IsNullOrEmpty(this.LayoutSlotName))
                            return "Variable";
                        return "NOT_INCLUDED_VAR";
                }
            }
        }

        #endregion

        /// <summary>
        /// Key used to find this node's slot definition among the layout definition children; it is
        /// read-only in the property grid. When it is empty, the transformation methods skip the
        /// node and the caption shows "(Invisible)".
        /// </summary>
        [NodePropertyDefinition()]
		[ReadOnly(true),
		DefaultValue("")]
		public string LayoutSlotName
		{
			get { return base.GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this flag only when the slot definition is optional or missing.
		/// For required slots, the validation and the transformations treat the node as included no
		/// matter what this flag says.
		/// </summary>
		[NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolverAttribute("LayoutSlotName")]
        [DefaultValue(true)]
		public bool Include
		{
			get { return base.GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue and depends on Source. ApplyTransformation writes
		/// this value into the labelCaption attribute of the layout node.
		/// </summary>
		[NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        public string Description
		{
			get { return base.GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

        /// <summary>
        /// The default comes from the parent LayoutContentNode's DefaultSource. The value picks
        /// which of the SDT, Variable and Attribute property groups are visible, validated and used
        /// for generation.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return base.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { SetPropertyValue("Source", value); }
        }

        /// <summary>
        /// GetDefaultValue makes this true only when the related attribute is part of the primary
        /// key of the base transaction's root level. Otherwise it supplies no default.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        [Description("Include In Selection Key")]
        public bool SelectedKey
        {
            get { return base.GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        #region SDT Definition

        /// <summary>
        /// The default is the SDT found by GetParentSDTAndLevel: the parent layout's BasedOnSDT, or
        /// else the grandparent grid's GridSDT.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        [BaseDesignerNodeVisibleResolverAttribute("Source")]
        [ReadOnly(true)]
        [NodePropertyDefinition(NotNull = true)]
        [Category("SDT Definition")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference SDT
        {
            get { return base.GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        /// <summary>
        /// Name of the SDT item. FieldSpecifier's default is built from it.
        /// </summary>
        [BaseDesignerNodeVisibleResolverAttribute("Source")]
        [NodePropertyDefinition(NotNull = true)]
        [Category("SDT Definition")]
        public string Field
        {
            get { return base.GetPropertyValue<string>("Field"); }
            set { SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// Dot path of the field within the SDT. Its default prefixes Field with the grid level, so
        /// level "Lines" and Field "Qty" give "Lines.Qty".
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolverAttribute("Field")]
        [BaseDesignerNodeVisibleResolverAttribute("Source")]
        [ReadOnly(true)]
        [Category("SDT Definition")]
        public string FieldSpecifier
        {
            get { return base.GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
        }

        #endregion

        #region Variable Definition

        /// <summary>
        /// Type reference for the generated variable. DefineVariableBasedOnBasedOnReference treats
        /// a Domain value as a domain and anything else as an attribute.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolverAttribute("Source")]
        [Category("Variable Definition")]
        public BasedOnReference BasedOn
        {
            get { return base.GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// Defaults to true only inside a grid that has a DataProvider. It only affects load code
        /// when BasedOn refers to an attribute (see ShouldLoadFromAttribute and
        /// AppendLoadEventInitializationCode).
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolverAttribute("Source")]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        [Category("Variable Definition")]
        public bool LoadFromAttribute
        {
            get { return base.GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        /// <summary>
        /// Same default rule as LoadFromAttribute. When set inside a DataProviderGrid, the load
        /// event copies the value from the data provider item.
        /// </summary>
        [BaseDesignerNodeVisibleResolverAttribute("Source")]
		[NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        [Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return base.GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

        #endregion

        #region Attribute Definition

        /// <summary>
        /// Must point to an existing attribute, because the reference settings allow neither a
        /// missing object nor none.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolverAttribute("Source")]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowMissingObject = false, AllowNone = false)]
        [Category("Attribute Definition")]
        public KBObjectReference Attribute
        {
            get { return base.GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        } 

        #endregion

		#endregion

        #region IGridVariableNode Members

        /// <summary>
        /// A new empty dictionary is returned on every call, so the grid control gets no extra
        /// properties from this node.
        /// </summary>
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            return dictionary;
        }

        /// <summary>
        /// True only when the enclosing grid asks for new row selection and this node's data type
        /// supports selection. Reading DataType resolves TypeInfo, which loads the attribute,
        /// BasedOn type or SDT item.
        /// </summary>
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode pgn = GetParent<BaseGridNode>();

                if (pgn != null && pgn.ShouldGenerateNewRowSelection())
                    return false == Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType);

                return false;
            }
        }

        /// <summary>
        /// Resolves the "RowSelectionVariable" id, whose template is S_{InternalName}.
        /// </summary>
        public string GridRowSelectionVariableName
        {
            get
            {
                return (string)(this.GetVariableNameFromId("RowSelectionVariable"));
            }
        }

        /// <summary>
        /// Resolves the "SelectionSummaryVariable" id, whose template is
        /// SelectionSummary_{InternalName}.
        /// </summary>
        public string SelectionSummaryVariableName
        {
            get
            {
                return (string)(this.GetVariableNameFromId("SelectionSummaryVariable"));
            }
        }


        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Property names not listed in the switch are always visible. Each source-specific group
        /// is shown only for its own Source, so switching Source hides the other groups without
        /// clearing their values.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "LoadFromDataProvider":
                case "LoadFromAttribute":
                case "VariableName":
                case "BasedOn":
                    {
                        return Source == DynamicLayoutVariableSourceEnum.Variable;
                    }
                case "Attribute":
                    {
                        return Source == DynamicLayoutVariableSourceEnum.Attribute;
                    }
                case "SDT":
                case "Field":
                case "FieldSpecifier":
                    {
                        return Source == DynamicLayoutVariableSourceEnum.SDT;
                    }
                case "Include":
                    {
                        // Include is shown only for optional slots. When no slot definition
                        // matches LayoutSlotName, the property stays visible so the user can still
                        // change it.
                        LayoutDefinitionVariableNode varDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
                           .Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName)
                            as LayoutDefinitionVariableNode;
                        
                        if (varDefinition != null)
                            return varDefinition.Optional;
                        else
                            return true;
                    }
                case "SelectedKey":
                    {
                        // A selection key only makes sense inside a grid, so the property is
                        // hidden everywhere else.
                        BaseGridNode grid = this.GetParent<BaseGridNode>();

                        return grid != null;
                    }
            }

            return true;
        }

        #endregion

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Returns true only when a non-null default was produced. Boolean defaults are boxed, so
        /// false still counts as a default; SelectedKey and Description use null to mean that no
        /// default is supplied.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "LoadFromDataProvider":
                    {
                        BaseGridNode grid = this.GetParent<BaseGridNode>();

                        value = grid != null && grid.DataProvider != null;

                        break; 
                    }
                case "FieldSpecifier":
                    {
                        // Example: a grid level "Lines" and Field "Qty" give "Lines.Qty". With no
                        // level, meaning a BasedOnSDT parent or no grid at all, the value is Field
                        // on its own.
                        GetParentSDTAndLevel(this, out string levelSDT);

                        if (!string.IsNullOrEmpty(levelSDT))
                            value = $"{levelSDT}.{Field}";
                        else
                            value = Field;

                        break;
                    }
                case "SDT":
                    {
                        // Only the SDT reference is used here; the level output is discarded.
                        value = GetParentSDTAndLevel(this, out string levelSDT);
                        break;
                    }
                case "Description":
                    {
                        // SDT sources get no Description default, because the switch leaves the
                        // value null.
                        switch (this.Source)
                        {
                            case DynamicLayoutVariableSourceEnum.Attribute:
                                value = GetDefaultDescriptionForAttribute(properties);
                                break;
                            case DynamicLayoutVariableSourceEnum.Variable:
                                value = GetDefaultDescriptionForVariable(properties);
                                break;
                            default:
                                value = null;
                                break;
                        }
                        break;
                    }
                case "LoadFromAttribute":
                    {
                        BaseGridNode grid = this.GetParent<BaseGridNode>();

                        value = grid != null && grid.DataProvider != null;
                        break;
                    }
                case "Source":
                    {
                        // The parent is expected to be a LayoutContentNode, so the default source
                        // comes from the content block that holds this node.
                        value = (this.Parent as LayoutContentNode).DefaultSource;
                        break;
                    }
                case "SelectedKey":
                    {
                        // Attributes are matched to the transaction's root-level primary key by
                        // name. Without a related attribute or transaction, no default is given
                        // and SelectedKey keeps its stored value.
                        Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
                        Transaction trn = GetRelatedTransaction();

                        if (relatedAtt != null && trn != null &&
                            ((Jalnora.Genexus.Common.Parts.TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
                            value = true;
                        else
                            value = null;
                        break;
                    }
                default:
                    {
                        value = null;

                        break;
                    }
            }

            return value != null;
        }

		/// <summary>
		/// Uses the nearest LayoutGridNode ancestor's BaseTrn. Returns null when there is no such
		/// grid, no base transaction, or the reference resolves to something other than a
		/// Transaction.
		/// </summary>
		public Transaction GetRelatedTransaction()
        {
            LayoutGridNode layoutGrid = this.GetParent<LayoutGridNode>();

            if (layoutGrid != null && layoutGrid.BaseTrn != null)
                return layoutGrid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;

            return null;
        }

        /// <summary>
        /// Attribute sources resolve their own reference. Variable sources resolve BasedOn only
        /// when it points to an attribute; SDT sources and domain-based variables give null.
        /// </summary>
        private Genexus.Common.Objects.Attribute GetRelatedAttribute()
        {
            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute)
                        return Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
                    else
                        break;
            }

            return null;
        }

		/// <summary>
		/// Reads from the property bag passed in rather than from this node's stored properties, so
		/// the default reflects the values currently being edited. Without an attribute, the
		/// singular form of InternalName is used.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(Jalnora.Common.Properties.IPropertyBag properties)
		{
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");

			if (attRef != null)
			{
				Genexus.Common.Objects.Attribute att = attRef.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;

				// The description is resolved against the related transaction, which may be null
				// outside a LayoutGridNode.
				return LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
            }

            return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        /// <summary>
        /// Attribute-based variables take the attribute's description. Otherwise InternalName is
        /// made singular and split where a lowercase letter meets an uppercase one. For example,
        /// "CustomerName" becomes "Customer Name", while "URLPath" stays unchanged because no
        /// lowercase letter comes before an uppercase one.
        /// </summary>
        private object GetDefaultDescriptionForVariable(Jalnora.Common.Properties.IPropertyBag properties)
        {
            object value = null;
            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

            if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
            {
                // This is a direct cast, so a key that resolves to some other object type throws
                // InvalidCastException instead of giving null.
                Genexus.Common.Objects.Attribute varAsAtt = (Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
                value = LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), varAsAtt, true);
            }
            else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                value = System.Text.RegularExpressions.Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", "$1 $2");
            }
            else
            {
                value = string.Empty;
            }

            return value;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            return ValidateDataSource(output);
        }

        /// <summary>
        /// Stops at the first problem, adds a single OutputError that names the slot and the
        /// parent's caption, and returns false. SDT, Variable and Attribute sources each check only
        /// their own required property.
        /// </summary>
        private bool ValidateDataSource(OutputMessages output)
        {
            bool mustValidate = true;

            if (!this.Include)
            {
                LayoutDefinitionVariableNode varDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
                        .Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName)
                        as LayoutDefinitionVariableNode;

                // A missing slot definition counts as optional, as in IsVisibleProperty; this is
                // only reached when Include is false.
                mustValidate = varDefinition != null && !varDefinition.Optional;
            }

            if (mustValidate)
            {
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (Attribute == null)
                        {
                            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;

                    case DynamicLayoutVariableSourceEnum.Variable:
                        if (BasedOn == null)
                        {
                            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }

                        // The name must be non-empty and made only of ASCII letters, digits and
                        // underscores. For example, "Order_Total2" passes and "Order-Total" fails.
                        if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
                        {
                            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;

                    case DynamicLayoutVariableSourceEnum.SDT:
                        // Only FieldSpecifier is checked here; the SDT reference itself is not.
                        if (string.IsNullOrEmpty(FieldSpecifier))
                        {
                            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                }
            }

            return true;
        } 

		#endregion

        #region IDynamicLayoutContentNode Members

        /// <summary>
        /// Does nothing for nodes without a slot. Otherwise the slot definition's
        /// VariableXpathSearchExpression selects the template's layout nodes, which are either all
        /// removed or all rewritten.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
                return;

            LayoutDefinitionVariableNode varDefinition = layoutNode.Children
                .FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName)
                as LayoutDefinitionVariableNode;

            // Removal only happens when the slot is optional and excluded. A required slot is
            // always rewritten, even if Include is false.
            if (varDefinition.Optional && !this.Include)
            {
                // The matches are copied into a list first, so that removing nodes does not
                // disturb the node list while it is being enumerated.
                var nodes = new List<XmlNode>();

                foreach (XmlNode it in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                {
                    nodes.Add(it);
                }

                foreach (var node in nodes)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
            else
            {
                foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                {
                    // The template's attribute reference is replaced with this node's expression:
                    // an attribute name such as "CustomerName", "&" plus the variable name, or "&"
                    // plus the SDT variable name.
                    node.Attributes["attribute"].Value = this.GetAttributeValue();

                    // Setting Label Caption
                    if (node.Attributes["labelCaption"] == null)
                    {
                        XmlAttribute neww = xml.OwnerDocument.CreateAttribute("labelCaption");
                        node.Attributes.Append(neww);
                    }

                    node.Attributes["labelCaption"].Value = this.Description;

                    // The parent is the layout content, so a grid grandparent means the slot is a
                    // grid column; those are forced read-only.
                    if (this.Parent.Parent is BaseGridNode)
                    {
                        WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
                    }

                    if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("SDTControlName"));

                        // Inside a grid, the path gets Item(0) segments for collection levels from
                        // GetFieldSpecifier; outside a grid, FieldSpecifier is used as typed.
                        if (this.Parent.Parent is BaseGridNode)
                            WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.GetFieldSpecifier());
                        else
                            WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.FieldSpecifier);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same remove-or-rewrite rule to the HTML form, using
        /// VariableHTMLXpathSearchExpression. It writes the AttID attribute and the capitalised
        /// HTML property names, and it does not set a label caption.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
                return;

            LayoutDefinitionVariableNode varDefinition = layoutNode.Children
                .FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName)
                as LayoutDefinitionVariableNode;

            if (varDefinition.Optional && !this.Include)
            {
                var nodes = new List<XmlNode>();

                foreach (XmlNode it in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
                {
                    nodes.Add(it);
                }

                foreach (var node in nodes)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
            else
            {
                foreach (XmlNode layoutSlotHtmlNode in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
                {
                    layoutSlotHtmlNode.Attributes["AttID"].Value = this.GetAttributeValue();

                    if (this.Parent.Parent is BaseGridNode)
                    {
                        WebLayoutHelper.SetProperty(layoutSlotHtmlNode, "ReadOnly", "True");
                    }

                    if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        WebLayoutHelper.SetProperty(layoutSlotHtmlNode, "ControlName", this.GetControlNameFromId("SDTControlName"));

                        if (this.Parent.Parent is BaseGridNode)
                            WebLayoutHelper.SetProperty(layoutSlotHtmlNode, "FieldSpecifier", this.GetFieldSpecifier());
                        else
                            WebLayoutHelper.SetProperty(layoutSlotHtmlNode, "FieldSpecifier", this.FieldSpecifier);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the expression that replaces the template slot: a plain attribute name, or an
        /// "&amp;"-prefixed variable or SDT variable name. Any other Source value throws
        /// NotImplementedException.
        /// </summary>
        private string GetAttributeValue()
        {
            string fullAttName;

            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    fullAttName = Attribute.GetName(this.FormDesignerPart.Model);
                    break;

                case DynamicLayoutVariableSourceEnum.Variable:
                    fullAttName = "&" + this.GetVariableNameFromId("Variable");
                    break;

                case DynamicLayoutVariableSourceEnum.SDT:
                    // The SDT variable belongs to the nearest SDT-bearing ancestor found by
                    // CommonHelpers, either a grid or a layout content node.
                    BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
                    fullAttName = "&" + GetVariableSDT(parentSDTNode);
                    break;
                default:
                    throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
            }

            return fullAttName;
        }

        /// <summary>
        /// Grids supply their grid SDT variable name; any other node is treated as a
        /// LayoutContentNode.
        /// </summary>
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
                return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
            
            return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
        }


        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Maps the template's "&amp;"-prefixed variable name to this node's real expression. For
        /// example, for an SDT source in a grid, "&amp;Template" maps to
        /// "&amp;Sdt.CurrentItem.Qty". Dictionary.Add throws on a duplicate key, so each template
        /// variable may be added only once per map.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode varDefinition = layoutNode.Children
                    .FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName)
                    as LayoutDefinitionVariableNode;

                // Same inclusion rule as the rewrite branch of ApplyTransformation. Optional,
                // excluded slots add no mapping, which matches their nodes being removed.
                if (!varDefinition.Optional || this.Include)
                {
                    // Variable and Attribute sources map straight to GetAttributeValue, which is
                    // "&Var" or an attribute name.
                    if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), this.GetAttributeValue());
                    }
                    else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
                        string sdtName = "&" + this.GetVariableSDT(parentSDTNode);

                        // Grid columns read the current row through CurrentItem, while a
                        // standalone layout addresses the SDT field directly.
                        if (this.Parent.Parent is BaseGridNode)
                            variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtName + ".CurrentItem." + this.FieldSpecifier);
                        else
                            variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtName + "." + this.FieldSpecifier);

                        // SDT sources also map the template variable to the change-event control
                        // declared by the "SDTControlName" ControlDef.
                        varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
                    }
                }
            }
        }

        /// <summary>
        /// A lazy iterator that yields up to three variables: the main variable (Variable source
        /// only), the S_ row selection variable, and the SelectionSummary_ variable. The second
        /// argument of each FormVariable matches the VariableDef ids; the enum's ToString gives
        /// "Variable".
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                // Variable
                Variable varVariable = new Variable(varPart);
                // BasedOn must be set for this to work, and validation requires it for Variable
                // sources.
                this.DefineVariableBasedOnBasedOnReference(varVariable);
                yield return new FormVariable(varVariable, DynamicLayoutVariableSourceEnum.Variable.ToString());
            }

            if (this.GenerateRowSelectionVariable)
            {
                // S_MyVar
                Variable varRowSelector = new Variable(varPart);

                // The row selector copies the type of the source it selects: the attribute, the
                // BasedOn reference, or the SDT item.
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        varRowSelector.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Genexus.Common.Objects.Attribute;
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        this.DefineVariableBasedOnBasedOnReference(varRowSelector);
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        this.DefineVariableBasedOnBasedOnSDTITem(varRowSelector);
                        break;
                }

                yield return new FormVariable(varRowSelector, "RowSelectionVariable");
            }

            BaseGridNode grid = this.GetParent<BaseGridNode>();

            // The summary variable is created only when the enclosing grid lists this node in its
            // selection summary.
            if (grid != null && grid.ContainsGridItemInSummary(this))
            {
                // SelectionSummary_MyVar
                Variable selectionSummaryVariable = new Variable(varPart);

                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        selectionSummaryVariable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Genexus.Common.Objects.Attribute;
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        this.DefineVariableBasedOnBasedOnReference(selectionSummaryVariable);
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        this.DefineVariableBasedOnBasedOnSDTITem(selectionSummaryVariable);
                        break;
                }

                yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
            }
        }

        /// <summary>
        /// A Domain BasedOn sets DomainBasedOn; every other kind is resolved as an attribute, and
        /// becomes null if the key is not an attribute.
        /// </summary>
        public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
        {
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
                var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Domain;
            else
                var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
        }

        public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
        {
            // Looks up the SDT item at FieldSpecifier in the referenced SDT and lets EDBTypeHelper
            // copy its type onto the variable.
            SDTItem item = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);

            Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.DefineVariableBasedOnSDTITem(var, item);
        }

        #endregion

        #region IGridItem Members

        string IGridItem.InternalName
        {
			get { return this.InternalName; }
        }

		/// <summary>
		/// The slot definition chooses the best attribute from the data source candidates. That
		/// attribute becomes the candidate name and fills the property that belongs to the current
		/// Source. The SelectedKey and grid load flags are only ever set to true here, never
		/// cleared.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute att;
			bool selectionKey;

			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out att, out selectionKey);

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
						// A new reference is built from the inferred attribute's BasedOn key.
						this.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						break;
					default:
						break; 
				}

				if (selectionKey)
				{
					this.SelectedKey = true;
				}
			}

			BaseGridNode grid = this.GetParent<BaseGridNode>();

			// A grid with a base transaction enables loading from the attribute, and a grid with a
			// data provider enables loading from it; both can be set together.
			if (grid != null)
			{
				if (grid.BaseTrn != null)
					this.LoadFromAttribute = true;

				if (grid.DataProvider != null)
					this.LoadFromDataProvider = true;
			}
		}

        #endregion

		/// <summary>
		/// Resolves the control declared by the "ColumnsFilterSection" ControlDef.
		/// </summary>
		public string GetColumnFiltersSectionControlName()
		{
			return (string)this.GetControlNameFromId("ColumnsFilterSection");
		}

		/// <summary>
		/// Gives the same value as VariableName: the resolved "Variable" id.
		/// </summary>
		public string GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		/// <summary>
		/// A slot is included when Include is set or its definition is not optional; a missing
		/// definition counts as not included.
		/// </summary>
		private bool WillBeIncluded()
		{
			LayoutDefinitionVariableNode varDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
				.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
			return this.Include || (varDefinition != null && !varDefinition.Optional);
        }

        /// <summary>
        /// The node's parent's BasedOnSDT takes priority, with an empty level. Otherwise the
        /// grandparent grid supplies GridSDT and LevelGridSDT. The level is null when there is no
        /// grid, and everything is empty or null when the node has no parent.
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            LayoutContentNode layoutContent = node.Parent as LayoutContentNode;

            if (layoutContent.BasedOnSDT != null)
            {
                levelSDT = string.Empty;
                return layoutContent.BasedOnSDT;
            }

            BaseGridNode grid = node.Parent.Parent as BaseGridNode;

            levelSDT = grid?.LevelGridSDT;

            if (grid != null)
                return grid.GridSDT;

            return null;
        }

        /// <summary>
        /// Returns null both for a null reference and for a reference that resolves to an object
        /// that is not an SDT.
        /// </summary>
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref == null)
                return null;

            var obj = objref.GetKBObject(this.FormDesignerPart.Model);

            if (obj is SDT)
                return obj as SDT;

            return null;
        }

        /// <summary>
        /// Walks the dotted FieldSpecifier through the SDT structure and inserts Item(0) before
        /// each segment whose containing level is a collection. For example, "Lines.Qty" with a
        /// non-collection root and a collection Lines gives "Lines.Item(0).Qty".
        /// </summary>
        private string GetFieldSpecifier()
        {
            SDT sdt = this.GetSDTFromReference(this.SDT);

            Jalnora.Genexus.Common.Parts.SDTStructurePart sdtPart = sdt.Parts.Get<Jalnora.Genexus.Common.Parts.SDTStructurePart>();
            ISDTStructureItem root = sdtPart.Root as ISDTStructureItem;

            string[] sFieldSearch = this.FieldSpecifier.Split('.');
            StringBuilder fieldSpecifier = new StringBuilder();
            int lastMatched = 0;

            // Check composition string against SDT parts starting at top level
            for (int sdtSearchItem = 0; sdtSearchItem < sFieldSearch.Length; sdtSearchItem++)
            {
                // The walk stops once the current item is no longer a level, such as a leaf
                // reached before the path ends.
                SDTLevel lvl = root as SDTLevel;

                if (lvl == null)
                    break;

                string field = sFieldSearch[sdtSearchItem];

                if (sdtSearchItem > 0)
                    fieldSpecifier.Append(".");

                if (lvl.IsCollection)
                    fieldSpecifier.Append("Item(0)." + field);
                else
                    fieldSpecifier.Append(field);

                // Item names are compared case-insensitively. A segment that matches no item
                // throws WebPanelDesignerException, naming the field and the SDT.
                var items = lvl.Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());

                if (items.Count() <= 0)
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, field, sdt.Name));

                root = items.ElementAt(0) as ISDTStructureItem;
                lastMatched = sdtSearchItem;
            }

            // The result is returned only when every segment matched and the path ends on a leaf
            // item. A path that ends on a level, or that stopped early, gives null.
            if (!(root is SDTLevel) && lastMatched == sFieldSearch.Length - 1)
                return fieldSpecifier.ToString();

            return null;
        }

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		/// <summary>
		/// Every call builds a new ClassType for the "Attribute_Grid" class in the current model.
		/// </summary>
		public ClassType Theme
		{
			get
			{
				return new ClassType((KBModel)FormDesignerPart.Model, "Attribute_Grid");
			}
		}

		/// <summary>
		/// As an IGridItem, this node is always visible at every screen size; it does not take part
		/// in the selected grid and has no selected or key variables.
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
			get { return null; }
		}

		/// <summary>
		/// True only for variables based on an attribute that have LoadFromAttribute set; Attribute
		/// and SDT sources without such a BasedOn give false.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute;
		}

		public string VariableName
		{
			get
			{
				return (string)this.GetVariableNameFromId("Variable");
			}
		}

		/// <summary>
		/// Writes at most one assignment line. In a DataProviderGrid with LoadFromDataProvider it
		/// writes "&amp;MyVar = &amp;DpItem.MyVar". Otherwise, for an attribute-based source with
		/// LoadFromAttribute in a non-DataProvider grid, it writes "&amp;MyVar = CustomerName".
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
            {
                sb.AppendLine("&" + (string)this.GetVariableNameFromId("Variable") + " = &" + (string)gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + (string)this.GetVariableNameFromId("Variable"));
                return;
            }

            // SDT sources return before BasedOn is read, so they never depend on BasedOn being
            // set.
            if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
            {
                return;
            }

            if (this.BasedOn.BasedOn != BasedOnType.Attribute)
            {
                return;
            }

            // Data provider grids never load from the attribute, even when LoadFromAttribute is
            // set.
            if (!this.LoadFromAttribute || grid_type == BaseGridNode.GridType_Enum.DataProviderGrid)
            {
                return;
            }

            // The BasedOn key is wrapped in a reference only so that its name can be resolved in
            // the model.
            KBObjectReference basedOn = new KBObjectReference(this.BasedOn.ObjKey);

            sb.AppendLine($"&{(string)this.GetVariableNameFromId("Variable")} = {basedOn.GetName(this.FormDesignerPart.Model)}");
        }

        public Jalnora.Genexus.Common.eDBType DataType
        {
            get
            {
                return this.TypeInfo.Type;
            }
        }

        /// <summary>
        /// The type comes from the attribute, from BasedOn's typed object, or, for any other
        /// source, from the SDT item at FieldSpecifier.
        /// </summary>
        public ITypedObject TypeInfo
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    return Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                    return BasedOn.GetTypedObject(FormDesignerPart.Model);
                else
                    return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            }
        }

        /// <summary>
        /// SDT sources read the grid's "SDTVariable" through CurrentItem using only the item's own
        /// name, for example "&amp;GridSdt.CurrentItem.Qty". Outside a grid they give an empty
        /// string.
        /// </summary>
        public string ValueExpression
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Name;
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                    return "&" + this.VariableName;

                SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier);
                BaseGridNode g = this.GetParent<BaseGridNode>();

                if (g != null)
                    return "&" + (string)g.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gives the attribute name for Attribute sources and the plain variable name, without
        /// "&amp;", for Variable sources; SDT sources give an empty string.
        /// </summary>
        public string EffectiveVarAttName
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Name;
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                    return VariableName;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// As a grid item this node is always read-only, has no aggregation variable and never
        /// includes aggregation.
        /// </summary>
        public bool Readonly
        {
            get { return true; }
        }

        public string AggregationVariableName
        {
            get
            {
                return null;
            }
        }

        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            return IncludeAggregation_Enum.None;
        }

		public override int GetHelpPageId()
        {
			return 20899;
        }

        #region IValidateNode Members

        /// <summary>
        /// The cast makes the call bind to the IsValid member exposed by BaseDesignerNode, instead
        /// of calling this explicit interface implementation again.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return ((BaseDesignerNode)this).IsValid();
        } 

        #endregion
    }
}
