/*
 * Fills one named slot of a layout definition with a value taken from an attribute, a generated
 * variable or a field of an SDT, as chosen by Source. Property values are kept in the node's
 * property bag, and IsVisibleProperty and GetDefaultValue decide per property name whether each is
 * shown and what it starts as. Most members find the slot definition by matching its InternalName
 * against LayoutSlotName among the parent LayoutContentNode's layout definition elements, and
 * whether that slot is optional governs inclusion, validation and generation. During generation,
 * ApplyTransformation rewrites or removes the slot's XML controls, AddControlsToTransformationMap
 * records how the slot's placeholder variable is renamed, GetVariables declares the generated
 * variable, and InitializeGridVariable emits assignment code for grids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Language;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The "Variable" id declared here is the id passed to GetVariableNameFromId by VariableName
	/// and GetAttributeValue and to FormVariable by GetVariables, and the two icon ids are the ones
	/// ImageName returns for excluded slots.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true ,                  
		CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
		ImageProperties =  "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.GENERATED, "{InternalName}", true)]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
        /// <summary>
        /// Builds the caption by source, then appends the slot name in parentheses. For example, an
        /// SDT reference named Customers with FieldSpecifier "Item.Name" in slot "Title" gives
        /// "Customers.Item.Name (Title)". An SDT with no name or no field specifier falls back to
        /// the base caption, and a missing attribute shows the placeholder "Attribute".
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string caption;

                if (!Include)
                    caption = "Not Included";
                else
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            caption = Attribute != null ? Attribute.GetName(FormDesignerPart.Model) : "Attribute";
                            break;

                        case DynamicLayoutVariableSourceEnum.SDT:
                            if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
                                caption = String.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                            else
                                caption = base.InternalCaption;
                            break;

                        case DynamicLayoutVariableSourceEnum.Variable:
                        default:
                            caption = InternalName;
                            break;
                    }
                }

                return !String.IsNullOrEmpty(LayoutSlotName) ? caption + " (" + LayoutSlotName + ")" : caption;
            }
        }


        /// <summary>
        /// SDT sources get one image whether or not they are included. The other sources use
        /// WillBeIncluded, so a mandatory slot keeps its normal image even when Include is false.
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return !WillBeIncluded() ? "NOT_INCLUDED_ATT" : "Attribute";
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    case DynamicLayoutVariableSourceEnum.Variable:
                    default:
                        return !WillBeIncluded() ? "NOT_INCLUDED_VAR" : "Variable";
                }
            }
        }

        /// <summary>
        /// Links this node to its slot definition. Include handling, validation,
        /// ApplyTransformation and AddControlsToTransformationMap all find the slot by comparing
        /// this value with the definition's InternalName.
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>(nameof(LayoutSlotName)); }
            set { SetPropertyValue(nameof(LayoutSlotName), value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this only when the slot is optional or no matching slot is
        /// found. Clearing it on a mandatory slot has no effect on generation or validation.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver(nameof(LayoutSlotName))]
        public bool Include
        {
            get { return GetPropertyValue<bool>(nameof(Include)); }
            set { SetPropertyValue(nameof(Include), value); }
        }

        /// <summary>
        /// Its default is computed by GetDefaultValue from the attribute or variable; an SDT source
        /// gets no default.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public string Description
        {
            get { return GetPropertyValue<string>(nameof(Description)); }
            set { SetPropertyValue(nameof(Description), value); }
        }

        /// <summary>
        /// Defaults to the parent LayoutContentNode's DefaultSource.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { SetPropertyValue("Source", value); }
        }

        /// <summary>
        /// Shown only when the node sits inside a grid. InferPropertiesFromDatasource sets it when
        /// the slot prefers the primary key.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(LayoutSlotName))]
        [DefaultValue(false)]
        [Description("Include In Selection Key")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>(nameof(SelectedKey)); }
            set { SetPropertyValue(nameof(SelectedKey), value); }
        }

        /// <summary>
        /// Defaults to the SDT reference that SDTHandlingHelper.GetSDTReference resolves for this
        /// node.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver(nameof(Source))]
        [KBObjectReferenceSettings(typeof(SDT))]
        [Category("SDT Definition")]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>(nameof(SDT)); }
            set { SetPropertyValue(nameof(SDT), value); }
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver(nameof(Source))]
        [Category("SDT Definition")]
        public string Field
        {
            get { return GetPropertyValue<string>(nameof(Field)); }
            set { SetPropertyValue(nameof(Field), value); }
        }

        /// <summary>
        /// Defaults to the SDT variable name joined to Field, e.g. "Items" and "Name" give
        /// "Items.Name", or to Field alone when no variable name is found.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver(nameof(Field))]
        [BaseDesignerNodeVisibleResolver(nameof(Source))]
        [Category("SDT Definition")]
        [ReadOnly(true)]
        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>(nameof(FieldSpecifier)); }
            set { SetPropertyValue(nameof(FieldSpecifier), value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(Source))]
        [Category("Variable Definition")]
        public BasedOnReference BasedOn
        {
            get{ return GetPropertyValue<BasedOnReference>(nameof(BasedOn)); }
            set { SetPropertyValue(nameof(BasedOn), value); }
        }

        /// <summary>
        /// Read by InitializeGridVariable for grids of the default type; its default is true when
        /// the enclosing grid has a base transaction.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(Source))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Variable Definition")]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>(nameof(LoadFromAttribute)); }
            set { SetPropertyValue(nameof(LoadFromAttribute), value); }
        }

        /// <summary>
        /// Read by InitializeGridVariable for data provider grids; its default is true when the
        /// enclosing grid has a data provider.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(Source))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Variable Definition")]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>(nameof(LoadFromDataProvider)); }
            set { SetPropertyValue(nameof(LoadFromDataProvider), value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver(nameof(Source))]
        [Category("Attribute Definition")]
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>(nameof(Attribute)); }
            set { SetPropertyValue(nameof(Attribute), value); }
        }

        /// <summary>
        /// Only the LoadFromAttribute case reads the pending values in propertyBag; the other cases
        /// read the node's current properties. The grid is the nearest BaseGridNode ancestor and is
        /// null outside a grid.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();

            switch (propertyName)
            {
                case (nameof(Field)):
                    return Source == DynamicLayoutVariableSourceEnum.SDT;

                case (nameof(FieldSpecifier)):
                    return Source == DynamicLayoutVariableSourceEnum.SDT;

                case (nameof(SDT)):
                    return Source == DynamicLayoutVariableSourceEnum.SDT;

                case (nameof(Attribute)):
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;

                case (nameof(SelectedKey)):
                    return gridNode != null;

                case (nameof(VariableName)):
                    return Source == DynamicLayoutVariableSourceEnum.Variable;

                case (nameof(BasedOn)):
                    return Source == DynamicLayoutVariableSourceEnum.Variable;

                case (nameof(Include)):
                    // The parent is cast to LayoutContentNode to reach the layout definition, and
                    // the property is shown when no slot matches the name.
                    LayoutDefinitionVariableNode slotDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                    return slotDefinition == null || slotDefinition.Optional;

                case (nameof(LoadFromAttribute)):
                    if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>(nameof(BasedOn));
                        // Shown only for a variable based on an attribute inside a grid that has
                        // no data provider, because that is the case InitializeGridVariable loads
                        // from the attribute.
                        return basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && gridNode != null && gridNode.DataProvider == null;
                    }
                    return false;

                case (nameof(LoadFromDataProvider)):
                    if (Source == DynamicLayoutVariableSourceEnum.Variable)
                        return gridNode != null && gridNode.DataProvider != null;
                    return true;

                default:
                    return true;
            }
        }

		/// <summary>
		/// Returns true only when a default was produced. The two Load flags are boxed booleans, so
		/// they report a default even when it is false. A Description with an SDT source leaves
		/// value null and reports none.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case (nameof(Description)):
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							value = GetDefaultDescriptionForAttribute(properties);
							break;

						case DynamicLayoutVariableSourceEnum.Variable:
							value = GetDefaultDescriptionForVariable(properties);
							break;
					}
					break;

				case (nameof(Source)):
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;

				case (nameof(SDT)):
					{
						SDTHandlingHelper.GetSDTReference(this, out KBObjectReference sdtReference, out string sdtVariableName);

						value = sdtReference;
					}
					break;

				case (nameof(FieldSpecifier)):
					{
						SDTHandlingHelper.GetSDTReference(this, out KBObjectReference sdtReference, out string sdtVariableName);

						if (!String.IsNullOrEmpty(sdtVariableName))
							value = sdtVariableName + '.' + Field;
						else
							value = Field;
					}
					break;

				case (nameof(LoadFromDataProvider)):
					{
						BaseGridNode gridNode = this.GetParent<BaseGridNode>();

						value = gridNode != null && gridNode.DataProvider != null;
					}
					break;

				case (nameof(LoadFromAttribute)):
					{
						BaseGridNode gridNode = this.GetParent<BaseGridNode>();

						value = gridNode != null && gridNode.BaseTrn != null;
					}
					break;
			}

			return value != null;
		}

		/// <summary>
		/// Reads from the property bag so that values not yet committed are used. It takes the
		/// attribute's contextual title, or else the singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference att = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (att != null)
				return (att.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).ContextualTitleProperty;

			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// An attribute-based variable takes the referenced attribute's contextual title, and an
		/// empty name gives an empty description. Otherwise the regex puts a space between each
		/// lowercase letter and the uppercase letter after it, so if ToSingular returns
		/// "CustomerName" the result is "Customer Name".
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
				value = ((Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;

			else if (String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				value = String.Empty;

			else
				value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", "$1 $2");

			return value;
		}

		/// <summary>
		/// Checks the configuration needed by the chosen source. Only the first failing check is
		/// reported, as a Warning, and the result is false.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool value = true;

			// When not included, value becomes true only if the slot is mandatory. An excluded
			// optional slot skips every check, while an excluded mandatory slot is still
			// validated.
			if (!Include)
				value = !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;

			if (!value)
				return true;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					// The generated name may contain only ASCII letters, digits and underscores;
					// "Cust Name" is rejected.
					if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.SDT:
					if (String.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// An excluded optional slot has every matching control removed from the layout. Otherwise
		/// each matching control is pointed at this node's source, given the description as its
		/// label, and, for SDT sources, given a field specifier.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode node = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (node.Optional && !Include)
			{
				// The matches are collected before any are removed so the document is not changed
				// while the query results are still being enumerated.
				List<XmlNode> toRemove = new List<XmlNode>();
				foreach (XmlNode possible in xml.SelectNodes(node.VariableXpathSearchExpression))
					toRemove.Add(possible);

				foreach (XmlNode possible in toRemove)
					possible.ParentNode.RemoveChild(possible);
			}
			else
			{
				foreach (XmlNode possible in xml.SelectNodes(node.VariableXpathSearchExpression))
				{
					possible.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(possible, "labelCaption", Description);

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
						SDLayoutHelper.SetProperty(possible, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier));

					// Only rewritten controls are reported back to the caller; removed ones are
					// not.
					modifiedNodes.Add(possible);
				}
			}
		}

		/// <summary>
		/// Gets the name of the variable to be used. 
		/// </summary>
		public string GetSDTVariableName()
		{
			// The variable name is resolved from the node that defines the SDT, and an exception
			// naming Field is thrown when the node has no such node.
			BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdtDefinerNode == null)
				throw new SDPanelDesignerException(String.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));


			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
		}

		/// <summary>
		/// Produces the value written into a control: attribute names are bare, while variables
		/// carry the "&amp;" prefix. For example, a variable named CustomerName gives
		/// "&amp;CustomerName".
		/// </summary>
		private string GetAttributeValue()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return Attribute.GetName(FormDesignerPart.Model);

				case DynamicLayoutVariableSourceEnum.Variable:
					return "&" + GetVariableNameFromId("Variable");

				case DynamicLayoutVariableSourceEnum.SDT:
					return "&" + this.GetSDTVariableName();

				default:
					throw new SDPanelDesignerException(String.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}
		}

		/// <summary>
		/// Maps the slot definition's own placeholder variable, as "&amp;" plus its name, to this
		/// node's value, so later code that uses the placeholder is redirected. An excluded
		/// optional slot adds nothing.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode node = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			if (node.Optional && !Include)
				return;

			if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				variableNameMap["&" + node.GetVariableNameFromId("Variable")] = GetAttributeValue();
			}
            else
            {
				// When the grandparent is a grid, the SDT field is reached through the
				// current-item expression built by the helper. Otherwise the field specifier is
				// appended directly, e.g. "&Customers" and "Name" give "&Customers.Name".
				if (this.Parent.Parent is BaseGridNode)
				{
					SDT sdt = SDT.GetKBObject(Model) as SDT;
					variableNameMap["&" + node.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(), sdt, FieldSpecifier);
				}
				else
				{
					variableNameMap["&" + node.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
				}
			}
        }

		/// <summary>
		/// Yields one variable for a Variable source and none for the others. Any BasedOn kind
		/// other than Domain is treated as an attribute.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable varDef;

			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				varDef = new Variable(varPart);

				if (BasedOn.BasedOn != BasedOnType.Domain)
					varDef.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
				else
					varDef.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Genexus.Common.Objects.Domain;

				yield return new FormVariable(varDef, "Variable");
			}
		}

		/// <summary>
		/// Chooses an attribute for the slot in the slot's order of preference: primary key,
		/// description attribute, image attribute, an attribute based directly on the preferred
		/// domain, then one whose base object is itself based on that domain. Each step runs only
		/// while nothing has been chosen yet.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute att = null;

			// SelectedKey is set even when pkAtt is null and a later preference supplies the
			// attribute.
			if (varDefinition.PreferPrimaryKey)
			{
				att = pkAtt;
				SelectedKey = true;
			}

			if (att == null && varDefinition.PreferDescriptionAttribute)
				att = datt;

			if (att == null && varDefinition.PreferImageAttribute)
				att = iatt;

			if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
				att = candidateAttributes.FirstOrDefault(t => t.BasedOn?.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);

			if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
				att = candidateAttributes.FirstOrDefault(t =>
				{
					IDomainTypedObject typedObject = t.BasedOn != null ? KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject : null;
					return typedObject != null && typedObject.DomainBasedOn != null && typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});


			// With no match, the candidate name falls back to the source's enum name, e.g.
			// "Variable".
			if (att == null)
				CandidateInternalName = Source.ToString();
			else
			{
				CandidateInternalName = att.Name;
				Field = att.Name;
				BasedOn = att.BasedOn;
				// Attribute is built from the BasedOn key of the chosen attribute, which is non-null
				// on this path, and only when that key is an attribute; one based on a domain sets
				// none.
				if (att.BasedOn.BasedOn == BasedOnType.Attribute)
					Attribute = new KBObjectReference(att.BasedOn.ObjKey);
			}
		}

		/// <summary>
		/// A slot counts as included when Include is set or when the slot definition is not
		/// optional.
		/// </summary>
		private bool WillBeIncluded()
		{
			LayoutDefinitionVariableNode slotDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			return Include || !(slotDefinition.Optional);
		}

		/// <summary>
		/// These grid members report fixed values: not shown in the selected grid and no selection
		/// or key variable names.
		/// </summary>
		public bool ShowInSelectedGrid
		{
			get { return false; }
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
		/// The generated variable's name. Validation checks its characters, and
		/// InitializeGridVariable and GetAttributeValue use it in emitted code.
		/// </summary>
		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Emits assignment code for the variable according to the grid type; any other grid type,
		/// or a case whose flag is off, gives an empty string.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder code = new StringBuilder();

			if (GridType == default(GridType_Enum))
			{
				// Grids of the default type copy the attribute into the variable. For example,
				// variable CustName based on attribute CustomerName gives "&CustName =
				// CustomerName".
				if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					KBObjectReference attributeReference = new KBObjectReference(BasedOn.ObjKey);
					code.AppendLine(String.Format("&{0} = {1}", VariableName, attributeReference.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				// The same name is used on both sides, so the data provider's SDT item must have a
				// field named like the variable. For example, with item variable DPItem this gives
				// "&CustName = &DPItem.CustName".
				if (LoadFromDataProvider)
					code.AppendLine(String.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}

			return code.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// Explicit interface members forward to the node's own InternalName and IsValid.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return InternalName; }
		}

		bool IValidateNode.IsValid()
		{
			return IsValid();
		}
	}
}
