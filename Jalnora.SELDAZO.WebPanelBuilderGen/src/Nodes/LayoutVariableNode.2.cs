/*
 * Fills one named slot of a layout definition with a value taken from an attribute, a variable or
 * a field of an SDT, as chosen by the Source property. The stored properties live in the node's
 * property bag. IsVisibleProperty and GetDefaultValue decide which of them the editor shows and
 * what they default to, mostly keyed on Source and Include. At generation time the node finds its
 * matching LayoutDefinitionVariableNode through LayoutSlotName. It then rewrites or removes the
 * template's XML and HTML elements, fills the name maps that rename template variables, and yields
 * the variables that the slot, row selection and selection summary need. Under a grid it also
 * supplies the grid-item members, including load-event code that assigns its variable from an
 * attribute or a data provider item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CoreServices;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils.KBObjectUtils;
using System.Text.RegularExpressions;
using System.Xml;
using System.ComponentModel;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef and VariableDef attributes register the ids that GetControlNameFromId and
    /// GetVariableNameFromId resolve further down: SDTControlName, RowSelectionVariable,
    /// SelectionSummaryVariable, ColumnsFilterSection and Variable. Each id comes with a name
    /// template built on {InternalName}; for an internal name Price the variable templates read
    /// Price, S_Price and SelectionSummary_Price. The two IconDef entries match the invisible icon
    /// names that ImageName returns.
    /// </summary>
    [ControlDef("SDTControlName", ControlType_Enum.Splitter, ControlVisibilityType_Enum.DontReuse, "SDTLayoutVariable_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DontReuse, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DontReuse, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Reference, ControlVisibilityType_Enum.DontReuse, "{InternalName}_ColumnsFilterSection", true)]
	[IconDef("InvisibleAtt")]
	[NodeDefinition("LayoutVariableNode", false, "Variable", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "LayoutSlotName", ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.DontReuse, "{InternalName}", true)]
	[IconDef("InvisibleVar")]
    class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// Builds the tree caption from the part that identifies the value: the attribute name for
        /// Attribute, the Field for SDT, and the internal name otherwise. When a slot name is set
        /// it is put in front, so slot Title with attribute CustomerName reads "Title -
        /// CustomerName".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string attDescription;
                DynamicLayoutVariableSourceEnum variableSource = Source;

                switch (variableSource)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        attDescription = Attribute.GetName(Model);
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        attDescription = InternalName;
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        attDescription = Field;
                        break;
                    default:
                        attDescription = InternalName;
                        break;

                }

                if (!String.IsNullOrWhiteSpace(LayoutSlotName))
                {
                    return LayoutSlotName + " - " + attDescription;
                }
                return attDescription;
            }
        }

        /// <summary>
        /// SDT-sourced nodes always show the SDT icon. Attribute and variable nodes get their
        /// visible icon only when WillBeIncluded is true and a slot name is set; in every other
        /// case they fall back to the matching invisible icon.
        /// </summary>
        public override string ImageName
        {
            get
            {
                DynamicLayoutVariableSourceEnum source = Source;

                switch (source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDT";
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (WillBeIncluded())
                        {
                            if (String.IsNullOrEmpty(LayoutSlotName))
                            {
                                return "InvisibleAtt";
                            }
                            else
                            {
                                return "Attribute";
                            }
                        }
                        else
                        {
                            return "InvisibleAtt";
                        }
                    case DynamicLayoutVariableSourceEnum.Variable:
                    default:
                        if (WillBeIncluded())
                        {
                            if (String.IsNullOrEmpty(LayoutSlotName))
                            {
                                return "InvisibleVar";
                            }
                            else
                            {
                                return "Variable";
                            }
                        }
                        else
                        {
                            return "InvisibleVar";
                        }
                }
            }
        }

	    /// <summary>
	    /// Whether the slot gets filled. IsVisibleProperty shows this flag only when the slot
	    /// definition is optional. An excluded optional slot passes validation, has its template
	    /// elements removed, and is left out of the name maps. GetVariables yields nothing whenever
	    /// Include is false, whether or not the slot is optional.
	    /// </summary>
	    [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [DefaultValue(true)]
        [NodePropertyDefinition]
        public bool Include
        {
            get
            {
                return GetPropertyValue<bool>("Include");
            }
            set
            {
                SetPropertyValue("Include", value);
            }
        }

        /// <summary>
        /// Its default is the parent LayoutContentNode's DefaultSource, supplied by
        /// GetDefaultValue. Most other properties check Source to decide whether they are shown and
        /// how the value is generated.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Include")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get
            {
                return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
            }
            set
            {
                SetPropertyValue("Source", value);
            }
        }

        /// <summary>
        /// Used when Source is Variable. It types the generated variables (as a domain or an
        /// attribute), and when it refers to an attribute it enables ShouldLoadFromAttribute and
        /// gives the variable a related attribute.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Source:Include")]
        [NodePropertyDefinition]
        public BasedOnReference BasedOn
        {
            get
            {
                return GetPropertyValue<BasedOnReference>("BasedOn");
            }
            set
            {
                SetPropertyValue("BasedOn", value);
            }
        }

        /// <summary>
        /// Hidden and read-only. Its default comes from GetParentSDTAndLevel: the parent content
        /// node's BasedOnSDT if it has one, otherwise the enclosing grid's SdtOrBC. The SDT
        /// structure it names is used to resolve FieldSpecifier into field types and specifiers.
        /// </summary>
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition(NotNull = true)]
        public KBObjectReference SDT
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("SDT");
            }
            set
            {
                SetPropertyValue("SDT", value);
            }
        }

        /// <summary>
        /// Name of the SDT field used when Source is SDT. It is also the last segment of the
        /// default FieldSpecifier and of the grid ValueExpression.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Source:Include")]
        [NodePropertyDefinition(NotNull = true)]
        public string Field
        {
            get
            {
                return GetPropertyValue<string>("Field");
            }
            set
            {
                SetPropertyValue("Field", value);
            }
        }

        /// <summary>
        /// Hidden and read-only. Its default is Field, prefixed by the SDT level when
        /// GetParentSDTAndLevel reports one: level Items and Field Price give Items.Price, and an
        /// empty level gives just Price.
        /// </summary>
        [ReadOnly(true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [NodePropertyDefinition(NotNull = true)]
        public string FieldSpecifier
        {
            get
            {
                return GetPropertyValue<string>("FieldSpecifier");
            }
            set
            {
                SetPropertyValue("FieldSpecifier", value);
            }
        }

        
        /// <summary>
        /// Its default, like LoadFromDataProvider's, is whether an enclosing grid has a data
        /// provider. InferPropertiesFromDatasource sets it instead when the grid has a base
        /// transaction. It takes effect in ShouldLoadFromAttribute only if BasedOn also refers to
        /// an attribute.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source:Include")]
        [NodePropertyDefinition]
        public bool LoadFromAttribute
        {
            get
            {
                return GetPropertyValue<bool>("LoadFromAttribute");
            }
            set
            {
                SetPropertyValue("LoadFromAttribute", value);
            }
        }
	
        /// <summary>
        /// Read by AppendLoadEventInitializationCode for data provider grids, where it copies the
        /// value from the data provider item into the slot variable.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source:Include")]
        [NodePropertyDefinition]
        public bool LoadFromDataProvider
        {
            get
            {
                return GetPropertyValue<bool>("LoadFromDataProvider");
            }
            set
            {
                SetPropertyValue("LoadFromDataProvider", value);
            }
        }

        /// <summary>
        /// The attribute shown when Source is Attribute. It is read with FormDesignerPart.Model to
        /// get the name, the type and the related attribute for selection-key defaults.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Source:Include")]
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone=false, AllowMissingObject=false)]
        public KBObjectReference Attribute
        {
            get
            {
                return GetPropertyValue<KBObjectReference>("Attribute");
            }
            set
            {
                SetPropertyValue("Attribute", value);
            }
        }




        /// <summary>
        /// No extra grid control properties; each call returns a new, empty dictionary.
        /// </summary>
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return new Dictionary<string,object>();
        }
	
	/// <summary>
	/// True only when an enclosing grid asks for a new row selection and the node's DataType can be
	/// used for selection. DataType is evaluated only after the grid check passes, and it depends
	/// on Source through TypeInfo.
	/// </summary>
	public bool GenerateRowSelectionVariable
	{
		get
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.ShouldGenerateNewRowSelection())
			{
				return !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);
			}
			return false;
		}
	}

	/// <summary>
	/// Resolved from the RowSelectionVariable id declared on the class.
	/// </summary>
	public string GridRowSelectionVariableName
	{
		get
		{
			return GetVariableNameFromId("RowSelectionVariable");
		}
	}

	/// <summary>
	/// Resolved from the SelectionSummaryVariable id declared on the class.
	/// </summary>
	public string SelectionSummaryVariableName
	{
		get
		{
			return GetVariableNameFromId("SelectionSummaryVariable");
		}
	}

        /// <summary>
        /// Becomes the labelCaption written by ApplyTransformation. Its default is computed for the
        /// Attribute and Variable sources only, so an SDT slot has no default description.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Include")]
        [NodePropertyDefinition]
        public string Description
        {
            get
            {
                return GetPropertyValue<string>("Description");
            }
            set
            {
                SetPropertyValue("Description", value);
            }
        }

        /// <summary>
        /// Its default is true when the related attribute is among the primary-key attributes of
        /// the grid's base transaction. It is shown only when the node sits under a grid.
        /// </summary>
        [Description("Include In Selection Key")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("Include")]
        [NodePropertyDefinition]
        public bool SelectedKey
        {
            get
            {
                return GetPropertyValue<bool>("SelectedKey");
            }
            set
            {
                SetPropertyValue("SelectedKey", value);
            }
        }

        /// <summary>
        /// Hidden and read-only. It is matched against the InternalName of the layout definition's
        /// children to find this slot's LayoutDefinitionVariableNode. An empty value makes both
        /// transformations and AddControlsToTransformationMap do nothing.
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("")]
        public string LayoutSlotName
        {
            get
            {
                return GetPropertyValue<string>("LayoutSlotName");
            }
            set
            {
                SetPropertyValue("LayoutSlotName", value);
            }
        }


        /// <summary>
        /// Editor visibility rules. Most source-specific properties are shown only when Source
        /// matches and the slot is included, so excluding a slot also hides its configuration.
        /// Unknown property names stay visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode gridNode = GetParent<BaseGridNode>();

            switch (propertyName)
            {
                case "LoadFromAttribute":
                case "BasedOn":
                case "VariableName":
                case "LoadFromDataProvider":
                    return Source == DynamicLayoutVariableSourceEnum.Variable && Include;

                // Include can be switched only for optional slots. If the layout definition or the
                // matching definition child cannot be found, the flag stays visible.
                case "Include":
                    {
                        BaseDesignerNode baseNode = null;
                        var layoutDefinition = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements();
                        if (layoutDefinition != null)
                        {
                            baseNode = layoutDefinition.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                        }

                        LayoutDefinitionVariableNode varDef = (LayoutDefinitionVariableNode)baseNode;

                        if (varDef != null)
                        {
                            return varDef.Optional;
                        }
                    }
                    return true;

                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute && Include;

                // These three are always derived or fixed, so they are never shown.
                case "SDT":
                case "FieldSpecifier":
                case "LayoutSlotName":
                    return false;

                case "Field":
                    return Source == DynamicLayoutVariableSourceEnum.SDT && Include;

                case "Source":
                case "Description":
                    return Include;

                // SelectedKey only matters for a selection key, so it is shown only under a grid.
                case "SelectedKey":
                    return gridNode != null && Include;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns true only when a non-null default was produced. The boolean cases are boxed, so
        /// LoadFromAttribute and LoadFromDataProvider always report a default. SelectedKey reports
        /// one only when it is true; otherwise it stays null and no default is given.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            BaseGridNode gridNode;
            string levelSDT;

            switch (propertyName)
            {
                // SDT-sourced nodes get no description default here.
                case "Description":
                    DynamicLayoutVariableSourceEnum variableType = Source;

                    if (variableType == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        value = GetDefaultDescriptionForAttribute(properties);
                    }
                    else if (variableType == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        value = GetDefaultDescriptionForVariable(properties);
                    }
                    break;

                case "SelectedKey":
                    Attribute relatedAtt = GetRelatedAttribute();
                    Transaction relatedTransaction = GetRelatedTransaction();

                    if (relatedAtt != null && relatedTransaction != null)
                    {
                        // Matches by attribute name against the primary key of the transaction's
                        // root level only; attributes of nested levels are not considered.
                        TransactionAttribute trnAtt = relatedTransaction.Structure.Root.PrimaryKey.Find(pkAtt => pkAtt.Name == relatedAtt.Name);

                        if (trnAtt != null)
                        {
                            value = true;
                        }
                    }
                    break;

                case "LoadFromAttribute":
                case "LoadFromDataProvider":
                    gridNode = GetParent<BaseGridNode>();
                    value = (gridNode != null && gridNode.DataProvider != null);
                    break;

                // The SDT reference may be null when there is no parent or no SDT is found, in
                // which case no default is reported.
                case "SDT":
                    value = GetParentSDTAndLevel(this, out levelSDT);
                    break;

                case "Source":
                    value = (Parent as LayoutContentNode).DefaultSource;
                    break;

                // The out level is discarded for the SDT case but used here. For example, a grid
                // level Lines with Field Amount yields Lines.Amount.
                case "FieldSpecifier":
                    GetParentSDTAndLevel(this, out levelSDT);
                    if (String.IsNullOrEmpty(levelSDT))
                    {
                        value = Field;
                    }
                    else
                    {
                        value = string.Format("{0}.{1}", levelSDT, Field);
                    }
                    break;

                default:
                    value = null;
                    break;
            }

            return value != null;
        }

        /// <summary>
        /// Uses the nearest enclosing LayoutGridNode's base transaction. It returns null outside
        /// such a grid or when the reference does not resolve to a Transaction.
        /// </summary>
        public Transaction GetRelatedTransaction()
        {
            LayoutGridNode gridNode = GetParent<LayoutGridNode>();

            if (gridNode != null && gridNode.BaseTrn != null)
            {
                return gridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
            }

            return null;
        }

        /// <summary>
        /// Attribute source gives the referenced attribute. Variable source gives the attribute in
        /// its BasedOn when BasedOn is attribute-based. SDT and other sources give null, and so
        /// does an unresolved reference, through the as cast.
        /// </summary>
        private Attribute GetRelatedAttribute()
        {


            KBObjectReference att;
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    att = Attribute;
                    if (att == null)
                    {
                        return null;
                    }
                    return att.GetKBObject(FormDesignerPart.Model) as Attribute;
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
                    {
                        return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
                    }
                    else
                    {
                        return null;
                    }

            }
            return null;
        }

        /// <summary>
        /// Reads Attribute and InternalName from the given property bag. With an attribute, it asks
        /// the shared helper for a description expression in the context of the related
        /// transaction. Without one, it falls back to the singular form of the internal name.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            object descriptionObject;

            KBObjectReference attReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attReference != null)
            {
                Attribute att = attReference.GetKBObject(FormDesignerPart.Model) as Attribute;
                descriptionObject = Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(GetRelatedTransaction(), att, true, false);
            }
            else
            {
                descriptionObject = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
            }

            return descriptionObject;
        }

        /// <summary>
        /// Reads BasedOn from the given property bag. An attribute-based variable uses the
        /// attribute's description expression. Otherwise the singular internal name is split at
        /// each lower-to-upper case change: if ToSingular yields CustomerName, the result is
        /// "Customer Name". An empty name gives an empty description, never null.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object descriptionObject;
            
            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
            {
				Attribute att = (Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				descriptionObject = Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(GetRelatedTransaction(), att, true, false);
            }
            else if (!String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                descriptionObject = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }
            else
            {
                descriptionObject = string.Empty;
            }
            return descriptionObject;
        }

        /// <summary>
        /// Node validation consists only of the data-source check below.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
	        return ValidateDataSource(output);
        }

        /// <summary>
        /// An excluded slot whose definition is optional passes with no further checks, while an
        /// excluded mandatory slot is still checked. Each failure adds one OutputError positioned
        /// on this node and returns at once, so at most one error is reported per node.
        /// </summary>
        private bool ValidateDataSource(OutputMessages output)
        {
            if (!Include)
            {
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

				if (varDefinition.Optional)
				{
					return true;
				}
            }

            switch(Source)
            {
            
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (Attribute == null)
                    {
                        output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    if (String.IsNullOrEmpty(FieldSpecifier))
                    {
                        output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    } 
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (BasedOn == null)
                    {
                        output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }

                    // VariableName is resolved from the Variable id. The pattern requires at least
                    // one character and allows only ASCII letters, digits and underscore, so
                    // Total_2 passes and Total-2 fails.
                    if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
	                {
		                output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
		                return false;
	                } 
                    break;
                // Any other Source value is accepted without checks.
                default:
                    return true;
            }


            return true;
        }

        /// <summary>
        /// Rewrites the template XML for this slot, using the definition's XPath expression to find
        /// every element that represents it.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
	        if (String.IsNullOrEmpty(LayoutSlotName))
	        {
		        return;
	        }

	        LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

	        IEnumerator xmlNodesEnum;
	        // An excluded optional slot removes every matching element. The matches are collected
	        // first and removed afterwards, so the document does not change while the selected
	        // node list is still being enumerated.
	        if (varDefinition.Optional && !Include)
	        {
		        List<XmlNode> nodesToRemove = new List<XmlNode>();
		        xmlNodesEnum = xml.SelectNodes(varDefinition.VariableXpathSearchExpression).GetEnumerator();

		        while (xmlNodesEnum.MoveNext())
		        {
			        XmlNode nodeToRemove = (XmlNode)xmlNodesEnum.Current;
			        nodesToRemove.Add(nodeToRemove);
		        }

		        foreach (XmlNode n in nodesToRemove)
		        {
			        n.ParentNode.RemoveChild(n);
		        }
	        }
	        else
	        {
		        foreach (XmlNode n in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
		        {
			        // Points the element at this node's value, for example "&Price" for a variable
			        // or the bare attribute name for an attribute.
			        n.Attributes["attribute"].Value = GetAttributeValue();

			        // The labelCaption attribute is created when the template lacks it, so the
			        // assignment below always has a target.
			        if (n.Attributes["labelCaption"] == null)
			        {
				        XmlAttribute labelCaptionAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
                        n.Attributes.Append(labelCaptionAttribute); 
			        }

			        n.Attributes["labelCaption"].Value = Description;

			        // The grandparent is checked because the direct parent is the layout content
			        // node; values shown inside a grid are made read-only.
			        if (this.Parent.Parent is BaseGridNode)
			        {
				        WebLayoutHelper.SetProperty(n, "readonly", true.ToString());
			        }

			        // SDT values also get the SDT control name. Inside a grid the field specifier
			        // is resolved against the SDT structure through StructureObject; outside a
			        // grid the stored FieldSpecifier is written as is.
			        if (Source == DynamicLayoutVariableSourceEnum.SDT)
			        {
				        WebLayoutHelper.SetProperty(n, "controlName", GetControlNameFromId("SDTControlName"));

				        if (this.Parent.Parent is BaseGridNode)
				        {
					        WebLayoutHelper.SetProperty(n, "fieldSpecifier", StructureObject.GetFieldSpecifier(GetStructuredObject(SDT), FieldSpecifier));
				        }
				        else
				        {
					        WebLayoutHelper.SetProperty(n, "fieldSpecifier", FieldSpecifier);
				        }
			        }
		        }
	        }
        }

        /// <summary>
        /// Applies the same slot rules to the HTML form, with the definition's HTML XPath, the
        /// AttID attribute and capitalised property names. No label caption is written here.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
	        if (String.IsNullOrEmpty(LayoutSlotName))
	        {
		        return;
	        }

            LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

	        IEnumerator xmlNodesEnum;
	        if (varDefinition.Optional && !Include)
            {
	            List<XmlNode> nodesToRemove = new List<XmlNode>();
	            xmlNodesEnum = htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression).GetEnumerator();

	            while (xmlNodesEnum.MoveNext())
	            {
		            XmlNode nodeToRemove = (XmlNode)xmlNodesEnum.Current;
		            nodesToRemove.Add(nodeToRemove);
	            }

                foreach (XmlNode n in nodesToRemove)
                {
                    n.ParentNode.RemoveChild(n);
                }
	        }
            else
            {
                // Elements are only changed in place in this branch, none are removed, so
                // iterating the live enumerator directly is enough.
                xmlNodesEnum = htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression).GetEnumerator();
			    while (xmlNodesEnum.MoveNext())
			    {
			        XmlNode n = (XmlNode)xmlNodesEnum.Current;

                    n.Attributes["AttID"].Value = GetAttributeValue();

                    if (this.Parent.Parent is BaseGridNode)
                    {
                        WebLayoutHelper.SetProperty(n, "ReadOnly", "True");
                    }

                    if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        WebLayoutHelper.SetProperty(n, "ControlName", GetControlNameFromId("SDTControlName"));

                        if (this.Parent.Parent is BaseGridNode)
                        {
                            WebLayoutHelper.SetProperty(n, "FieldSpecifier", StructureObject.GetFieldSpecifier(GetStructuredObject(SDT), FieldSpecifier));
                        }
				        else
				        {
                            WebLayoutHelper.SetProperty(n, "FieldSpecifier", FieldSpecifier);
				        }
                    }
			    }
            }
        }

        /// <summary>
        /// Produces the reference written into templates: "&amp;" plus the parent SDT variable name
        /// for SDT, the attribute name for Attribute, and "&amp;" plus the slot variable name for
        /// Variable. Any other Source throws NotImplementedException.
        /// </summary>
        private string GetAttributeValue()
        {
            string attID = "";

            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.SDT:
                    BaseDesignerNode sdtVar = (BaseDesignerNode)SDTHandlingHelper.GetParentSDTNode(this);

                    attID = "&" + GetVariableSDT(sdtVar);
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    attID = Attribute.GetName(FormDesignerPart.Model);
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    attID = "&" + GetVariableNameFromId("Variable");
                    break;
                default:
                    throw new System.NotImplementedException(Messages.LayoutVariableSourceNotSupported);
            }
            return attID;
        }

		/// <summary>
		/// A grid node supplies its SDT or business-component variable name; any other node is
		/// treated as a LayoutContentNode.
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
		/// Maps the template's own variable names to the names this node supplies, so generated
		/// code written against the template can be renamed. Keys are "&amp;" plus the definition's
		/// variable name. The maps must not already hold that key, because Dictionary.Add throws on
		/// a duplicate.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

				// Mandatory slots are always mapped; optional ones only when included.
				if (!varDefinition.Optional || Include)
				{
	                if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
	                {
	                    variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
	                }
	                else if (Source == DynamicLayoutVariableSourceEnum.SDT)
	                {
	                    BaseDesignerNode sdtVar = SDTHandlingHelper.GetParentSDTNode(this);

	                    string sdtName = "&" + GetVariableSDT(sdtVar);

	                    
	                    // Inside a grid the field is read through the current collection item, for
	                    // example "&Orders.CurrentItem.Total" instead of "&Order.Total".
	                    if (Parent.Parent is BaseGridNode)
	                    {
	                        variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtName+ ".CurrentItem." + FieldSpecifier);
	                    }
	                    else
	                    {
	                        variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtName + "." + FieldSpecifier);
	                    }

	                    // SDT slots also map the template variable to this node's SDT control
	                    // name.
	                    varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"),  GetControlNameFromId("SDTControlName"));
	                }
				}
            }
        }
		
		/// <summary>
		/// Lazy iterator: nothing runs until a caller enumerates it. It yields up to three
		/// variables, each tagged with the id that names it: the slot variable for the Variable
		/// source, a row-selection variable, and a selection-summary variable.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (!Include)
			{
				yield break;
			}

			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable var = new Variable(varPart);
				DefineVariableBasedOnBasedOnReference(var);
				yield return new FormVariable(var, "Variable");
			}

			// The row-selection variable takes the slot's type: the attribute itself, the BasedOn
			// reference, or the SDT field type.
			if (GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					rowSelectionVariable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(rowSelectionVariable);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(rowSelectionVariable);
				}
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			// The summary variable exists only when the enclosing grid lists this item in its
			// selection summary; it is typed the same way as the row-selection variable.
			BaseGridNode gridNode = GetParent<BaseGridNode>();
            if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
			{
				Variable selectionSummaryVar = new Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					selectionSummaryVar.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(selectionSummaryVar);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(selectionSummaryVar);
				}
                yield return new FormVariable(selectionSummaryVar, "SelectionSummaryVariable");
			}
		}

        /// <summary>
        /// A domain reference sets DomainBasedOn; any other kind is treated as an attribute.
        /// BasedOn must be non-null here.
        /// </summary>
        public void DefineVariableBasedOnBasedOnReference(Variable var)
        {
            if (BasedOn.BasedOn == BasedOnType.Domain)
            {
                var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
            }
            else
            {
                var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
            }
        }
        
        /// <summary>
        /// Types the variable from the SDT field that FieldSpecifier names within the SDT
        /// structure.
        /// </summary>
        public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
        {
            TypeDefinition td = StructureObject.GetFieldType(GetStructuredObject(SDT), FieldSpecifier);
            EDBTypeHelper.DefineVariable(var, td); 
        }

	    /// <summary>
	    /// The slot definition picks an attribute from the primary key, description, image and
	    /// candidate attributes. The chosen attribute sets the candidate internal name and the
	    /// Source-specific property, plus SelectedKey when it is a selection key. Then the load
	    /// flags are set from the enclosing grid's base transaction and data provider, even when no
	    /// attribute was picked.
	    /// </summary>
	    internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
	    {
            AbstractAttribute selectedAttribute;
            bool isSelectionKey;
            varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out selectedAttribute, out isSelectionKey);
            if (selectedAttribute != null)
            {
                this.CandidateInternalName = selectedAttribute.Name;
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        this.Field = selectedAttribute.Name;
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        this.BasedOn = selectedAttribute.BasedOn;
                        break;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        this.Attribute = new KBObjectReference((selectedAttribute.BasedOn).ObjKey);
                        break;
                    default:
                        break;
                }

                if (isSelectionKey)
                {
                    this.SelectedKey = true;
                }
            }
            BaseGridNode node = this.GetParent<BaseGridNode>();
            if (node != null)
            {
                if (node.BaseTrn != null)
                {
                    this.LoadFromAttribute = true;

                }
                if (node.DataProvider != null)
                {
                    this.LoadFromDataProvider = true;
                }
            }
        }
	    public string GetColumnFiltersSectionControlName()
	    {
		    return GetControlNameFromId("ColumnsFilterSection");
	    }

        /// <summary>
        /// Same value as VariableName, the name resolved from the Variable id.
        /// </summary>
        public string GetEffectiveVariableName()
        {
            return this.VariableName;
        }

        /// <summary>
        /// A slot takes part in the output when it is included or when its definition is not
        /// optional.
        /// </summary>
        private bool WillBeIncluded()
        {
            return Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
        }

		/// <summary>
		/// Checks run in a fixed order: no parent gives null and an empty level. Next, the parent
		/// content node's own BasedOnSDT wins with an empty level. Otherwise the grandparent grid's
		/// SDT is used with its SdtOrBcLevel as the level, which is null when there is no grid.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			var contentNode = node.Parent as LayoutContentNode;
			if (contentNode.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return contentNode.BasedOnSDT;
			}

			BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
			levelSDT = gridNode?.SdtOrBcLevel;
			if (gridNode != null)
			{
				return gridNode.SdtOrBC;
			}
			return null;
		}

	    /// <summary>
	    /// A null reference gives null; otherwise the reference is resolved in the designer's
	    /// model.
	    /// </summary>
	    public KBObject GetStructuredObject(Jalnora.Architecture.Common.Objects.KBObjectReference objref)
        {
            if (objref == null)
            {
                return null;
            }
            return objref.GetKBObject(FormDesignerPart.Model);
        }

        public bool IsSelectedKey()
        {
            return SelectedKey;
        }
        
	
	    #region IGridItem Members
	
	/// <summary>
	/// A fixed theme class, created anew on each read.
	/// </summary>
	public ObjectDesigner.Types.ClassType Theme
	{
		get
		{
			return new ObjectDesigner.Types.ClassType(FormDesignerPart.Model, "Attribute_Grid");
		}
	}

	/// <summary>
	/// Grid items of this kind are always visible, at every screen size.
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
        /// Never listed in a selected-items grid, so it has no selected or key variable names.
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
            get { return null; }
        }

        /// <summary>
        /// Requires both an attribute-based BasedOn and the LoadFromAttribute flag. It is false for
        /// Attribute-sourced nodes unless BasedOn also happens to be set.
        /// </summary>
        public bool ShouldLoadFromAttribute()
        {
            bool basedOnAttribute = BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute;


            return basedOnAttribute && LoadFromAttribute;
        }


	public string VariableName
	{
		get
		{
			return this.GetVariableNameFromId("Variable");
		}
	}

	/// <summary>
	/// Data provider grids never load from the attribute; they use LoadFromDataProvider instead.
	/// </summary>
	public bool EffectiveShouldLoadFromAttribute(BaseGridNode.GridType_Enum gridType)
	{
		return ShouldLoadFromAttribute() && gridType != BaseGridNode.GridType_Enum.DataProviderGrid;
	}

        /// <summary>
        /// Appends load-event lines for this grid column to sb. With variable Price based on
        /// attribute CustomerPrice in a base-table grid, it writes "&amp;Price = CustomerPrice". In
        /// a data provider grid it copies from the provider item variable, using this node's
        /// variable name as the field name, for example "&amp;Price = &amp;Item.Price".
        /// </summary>
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, System.Text.StringBuilder sb)
	{
        // Variable-source slots are also reset, before any load line below: booleans to False and
        // other types via SetEmpty().
        if (Source == DynamicLayoutVariableSourceEnum.Variable)
        {
			if (DataType == eDBType.Boolean)
			{
                sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = False");
			}
			else
			{ 
                sb.AppendLine("&" + GetVariableNameFromId("Variable") + ".SetEmpty()");
			}
        }

		switch (grid_type)
		{
			case BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered:
			case BaseGridNode.GridType_Enum.WithBaseTable:
				if (EffectiveShouldLoadFromAttribute(grid_type))
				{
					KBObjectReference destAtt = new KBObjectReference(BasedOn.ObjKey);
                    sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = " + destAtt.GetName(FormDesignerPart.Model));
				}
				break;
			case BaseGridNode.GridType_Enum.DataProviderGrid:
				if (LoadFromDataProvider)
				{
                    sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = &" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + GetVariableNameFromId("Variable"));
				}
				break;
			default:
				break;
		}
	}

        public bool IsBasedOnAttribute()
        {
            return AttributeBasedOn() != null;
        }


        /// <summary>
        /// Returns the key of the attribute BasedOn refers to, or null when BasedOn is missing or
        /// refers to a domain.
        /// </summary>
        public EntityKey AttributeBasedOn()
        {
            if (BasedOn == null || BasedOn.BasedOn != BasedOnType.Attribute)
            {
                return null;
            }

            return BasedOn.ObjKey;
        }
        /// <summary>
        /// Taken from TypeInfo, so it follows Source.
        /// </summary>
        public eDBType DataType
        {
            get
            {
                
                return TypeInfo.Type;

            }
        }
	/// <summary>
	/// Attribute source types by the attribute object and Variable source by BasedOn. SDT and any
	/// other source fall through to the type of the SDT field named by FieldSpecifier.
	/// </summary>
	public ITypedObject TypeInfo
	{
		get
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				case DynamicLayoutVariableSourceEnum.Variable:
					return BasedOn.GetTypedObject(FormDesignerPart.Model);
				default:
					break;
			}
			return (ITypedObject)StructureObject.GetFieldType(GetStructuredObject(SDT), FieldSpecifier);
		}
	}	
        /// <summary>
        /// Expression that reads the value: the attribute name, "&amp;" plus the variable name, or,
        /// for SDT inside a grid, "&amp;Orders.CurrentItem.Total" for grid variable Orders and
        /// Field Total. An SDT slot outside a grid gives an empty string.
        /// </summary>
        public string ValueExpression
        {

            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return "&" + VariableName;
                    case DynamicLayoutVariableSourceEnum.SDT:
                    default:

                        BaseGridNode gridNode = GetParent<BaseGridNode>();

                        if (gridNode != null)
                        {
                            return "&" + gridNode.SdtOrBcVariableName + ".CurrentItem." + Field;
                        }
                        else
                        {
                            return "";
                        }
                }
            }
        }

        /// <summary>
        /// Same as ValueExpression for attributes, but the variable name has no "&amp;" prefix, and
        /// SDT slots give an empty string.
        /// </summary>
        public string EffectiveVarAttName
        {
            get
            {

                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return VariableName;
                    default:
                        break;
                }

                return "";
            }
        }
        
        /// <summary>
        /// Grid columns built from this node are always read-only.
        /// </summary>
        public bool Readonly
        {
            get
            {
                return true;
            }
        }



        #endregion





        /// <summary>
        /// These nodes take no part in aggregation, so every aggregation member reports null or
        /// None.
        /// </summary>
        public string AggregationVariableName => null;

        public string AggregationCollectionVariableName => null;

        public string AggregationRelatedAttribute => null;

        public Common.IncludeAggregation_Enum IncludeAggregation
        {
            get
            {
                return Common.IncludeAggregation_Enum.None;
            }
        }

        public Attribute GetEffectiveAggregateBy()
        {
            return null;
        }

        public override int GetHelpPageId()
        {
            return 20899;
        }

        /// <summary>
        /// The explicit interface member forwards to the node's own InternalName.
        /// </summary>
        string IGridItem.InternalName
        {
            get
            {
                return InternalName;
            }
        }

        /// <summary>
        /// Forwards to the base node's IsValid.
        /// </summary>
        bool IValidateNode.IsValid()
        {
           return IsValid();
        }



    }
}
