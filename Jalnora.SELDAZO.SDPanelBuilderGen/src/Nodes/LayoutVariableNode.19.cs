/*
 * Represents a designer node that fills one named slot of a layout definition with a variable, an
 * attribute or a field of an SDT, keeping its settings in the node's property bag. The parent
 * LayoutContentNode supplies the layout definition. Most methods find the slot's
 * LayoutDefinitionVariableNode by matching its InternalName against LayoutSlotName, then combine
 * that definition's Optional flag with Include to decide whether the slot appears.
 * IsVisibleProperty and GetDefaultValue drive the property grid, so that only the properties for
 * the chosen Source are shown and defaults follow the parent grid. InternalValidateData,
 * AddControlsToTransformationMap and ApplyTransformation check the slot, map its placeholder
 * variable to the bound expression, and rewrite or delete the matching XML nodes. GetVariables and
 * InitializeGridVariable contribute the declared variable and its grid load statement.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.NodeProperties;
using Artech.Common.Helpers.Language;
using System.Text;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [VariableDef("Variable", VariableVisibilityType_Enum.Promptable, "{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable",
		typeof(Icons),
		InternalNameVisible = true,
		CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
		ImageProperties = "Source:Include")]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
		/// <summary>
		/// When Include is off the caption is "Not Included". Otherwise an attribute shows its
		/// model name, or "Attribute" when none is set. An SDT shows "Name.FieldSpecifier" only
		/// when both parts are non-empty, else the base caption. Any other source shows
		/// InternalName. A non-empty LayoutSlotName is appended in parentheses, so "CustomerName"
		/// in slot "Title" reads "CustomerName (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				DynamicLayoutVariableSourceEnum source;
				string caption;

                if (Include == false)
					caption = "Not Included";
				else
				{
					source = Source;

					if (source == DynamicLayoutVariableSourceEnum.Attribute)
						caption = Attribute != null ? Attribute.GetName(((KBObjectPart)this.FormDesignerPart).Model) : "Attribute";
					else if (source == DynamicLayoutVariableSourceEnum.SDT)
					{
						if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(((KBObjectPart)this.FormDesignerPart).Model)) && !String.IsNullOrEmpty(FieldSpecifier))
							caption = String.Format("{0}.{1}", SDT.GetName(((KBObjectPart)this.FormDesignerPart).Model), FieldSpecifier);
						else
							caption = base.InternalCaption;
					}
					else
						caption = (string)this.InternalName;
				}

				if (String.IsNullOrEmpty(this.LayoutSlotName))
					return caption;

				return caption + " (" + this.LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// Attribute and variable sources switch to the NOT_INCLUDED icons declared on the class
		/// only when WillBeIncluded is false. SDT fields keep one icon whatever Include says.
		/// </summary>
		public override string ImageName
		{
			get
			{
				DynamicLayoutVariableSourceEnum source = this.Source;

				switch (source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return this.WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					default:
						return this.WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
				}
			}
		}

		/// <summary>
		/// Every lookup of this slot's definition compares this value with the InternalName of the
		/// layout definition's children.
		/// </summary>
		[ReadOnly(true)]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Has effect only for optional slots: WillBeIncluded, validation and both transformation
		/// methods treat a mandatory slot as included even when this is false.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public bool Include
		{
			get { return GetPropertyValue<bool>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Written to the generated node's labelCaption property. Its default comes from
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Selects which property group applies. The default is the parent LayoutContentNode's
		/// DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Visible only inside a grid. InferPropertiesFromDatasource sets it whenever the slot
		/// definition prefers the primary key.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>(); }
			set { SetPropertyValue(value); }
		}

		#region SDT
		/// <summary>
		/// Defaulted by GetSDTReference from the enclosing SDT definition and read-only in the
		/// grid.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ReadOnly(true)]
		[Category("SDT Definition")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>(); }
			set { SetPropertyValue(value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string Field
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Defaults to the SDT internal name, a dot and Field, or to Field alone when there is no
		/// internal name. For example, "Item" and "Price" give "Item.Price".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>(); }
			set { SetPropertyValue(value); }
		}
		#endregion

		#region Variables
		/// <summary>
		/// GetVariables types the declared variable from this: a Domain reference sets the domain,
		/// and any other kind sets the attribute.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Defaults to true when the parent grid has a base transaction. InitializeGridVariable
		/// reads it for transaction grids.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>(); }
			set { SetPropertyValue(value); }
		}

		/// <summary>
		/// Defaults to true when the parent grid has a data provider. InitializeGridVariable reads
		/// it for data provider grids.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>(); }
			set { SetPropertyValue(value); }
		}
		#endregion

		#region Attribute
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Attribute Definition")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>(); }
			set { SetPropertyValue(value); }
		}
		#endregion

		#region IsVisibleProperty
		/// <summary>
		/// Each source-specific property group is shown only for its Source. Inside a grid,
		/// LoadFromAttribute and LoadFromDataProvider never show together: the first needs an
		/// attribute-based variable and a grid without a data provider, and the second needs a grid
		/// with one. Names not listed stay visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			BasedOnReference basedOn;
			LayoutDefinitionVariableNode varDefinition;

			switch (propertyName)
			{
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "BasedOn":
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "LoadFromAttribute":
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						// BasedOn is read from the supplied property bag, not from this node's
						// BasedOn property.
						basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");

						if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && parentGrid != null)
						{
							return parentGrid.DataProvider == null;
						}
					}
					return false;
				case "LoadFromDataProvider":
					if (Source == DynamicLayoutVariableSourceEnum.Variable && parentGrid != null)
					{
						return parentGrid.DataProvider != null;
					}
					return false;
				case "Include":
					// Include is offered only when the matching slot definition is optional. If no
					// definition matches LayoutSlotName, it stays visible.
					varDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
						.Children
						.FirstOrDefault(n => (string)n.InternalName == this.LayoutSlotName);
					if (varDefinition != null)
						return varDefinition.Optional;
					return true;
				case "SelectedKey":
					return parentGrid != null;
				default:
					return true;
			}
		}
		#endregion;

		#region GetDefaultValue
		/// <summary>
		/// Sets value for the handled names and returns true only when that value is non-null.
		/// Unknown names, and Description for an SDT source, return false. The two boolean cases
		/// always box a value, so a grid-less node still returns true with value false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			BaseGridNode grid;
			KBObjectReference sdt;
			string sdtInternalName;
			DynamicLayoutVariableSourceEnum source;

			value = null;

			switch (propertyName)
			{
				case "Description":
					source = Source;
					if (source == DynamicLayoutVariableSourceEnum.Attribute)
						value = this.GetDefaultDescriptionForAttribute(properties);
					else if (source == DynamicLayoutVariableSourceEnum.Variable)
						value = this.GetDefaultDescriptionForVariable(properties);
					break;
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "SDT":
					// Both SDT and FieldSpecifier take their default from the same lookup, which
					// yields the reference and its internal name together.
					this.GetSDTReference(out sdt, out sdtInternalName);
					value = sdt;
					break;
				case "FieldSpecifier":
					this.GetSDTReference(out sdt, out sdtInternalName);
					value = !String.IsNullOrEmpty(sdtInternalName) ? sdtInternalName + "." + Field : Field;
					break;
				case "LoadFromDataProvider":
					grid = this.GetParent<BaseGridNode>();
					value = grid != null && grid.DataProvider != null;
					break;
				case "LoadFromAttribute":
					grid = this.GetParent<BaseGridNode>();
					value = grid != null && grid.BaseTrn != null;
					break;
			}

			return value != null;
		}

		/// <summary>
		/// Prefers the referenced attribute's contextual title, resolved through the model of the
		/// owning part. With no attribute, it falls back to the singular form of InternalName from
		/// the bag.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attr = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attr != null)
				return (attr.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;

			return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// An attribute-based variable takes the attribute's contextual title. Otherwise the
		/// singular form of InternalName is used, split into words. A missing name gives an empty
		/// string rather than null, so GetDefaultValue still reports a default.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
            object value;
            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
            {
                value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, basedOn.ObjKey)).ContextualTitleProperty;
            }
            else if (!String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                // A space is inserted at each lower-to-upper case boundary, so a singular form
                // "OrderDate" becomes "Order Date".
                value = System.Text.RegularExpressions.Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }
            else
            {
                value = String.Empty;
            }

            return value;
        }
        #endregion

        /// <summary>
        /// An excluded optional slot skips validation entirely. Otherwise each source checks its
        /// one required input and returns false at the first error. The message names the slot and
        /// the parent's caption, and its position points at this node.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
		{
            bool mustValidate;
            DynamicLayoutVariableSourceEnum source;

            mustValidate = true;

            // With Include off, validation still runs when the slot definition is not optional.
            if (!Include)
                mustValidate = !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => (string)n.InternalName == this.LayoutSlotName)).Optional;

			if (!mustValidate)
			{
                return true;
			}

			source = Source;

            switch (source)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (BasedOn == null)
                    {
                        output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    // VariableName must be non-empty and contain only ASCII letters, digits and
                    // underscores. "Order_2" passes, while "Order-2" and "" fail.
                    if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    if (String.IsNullOrEmpty(FieldSpecifier))
                    {
                        output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (Attribute == null)
                    {
                        output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    break;
            }

            return true;
		}

		/// <summary>
		/// Applies the slot definition's VariableXpathSearchExpression to xml. For an optional slot
		/// with Include off, every match is deleted. Otherwise each match is rewritten and recorded
		/// in modifiedNodes for the caller.
		/// </summary>
		public void ApplyTransformation(
			XmlNode xml,
			LayoutDefinitionUIElementsNode layoutNode,
			List<XmlNode> modifiedNodes,
			XmlNode layoutRoot,
			LayoutSize s)
		{
            LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => (string)n.InternalName == this.LayoutSlotName);
            if (varDefinition.Optional && !Include)
            {
                // Delete this node. Do not include it in the SD
                List<XmlNode> variablesNodes = new List<XmlNode>();

                // Matches are collected first, so no node is removed while the SelectNodes result
                // is still being enumerated.
                foreach (XmlNode variableNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                {
                    variablesNodes.Add(variableNode);
                }
                foreach (XmlNode variableNode in variablesNodes)
                {
                    variableNode.ParentNode.RemoveChild(variableNode);
                }
            }
            else
            {

                XmlNodeList variableNodes = xml.SelectNodes(varDefinition.VariableXpathSearchExpression);

                foreach (XmlNode variableNode in variableNodes)
                {
                    // Overwrites the existing "attribute" XML attribute with the bound expression.
                    // Only SDT sources also receive a fieldSpecifier built from the SDT and
                    // FieldSpecifier.
                    variableNode.Attributes["attribute"].Value = GetAttributeValue();
                    variableNode.SetProperty("labelCaption", Description);
                    if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        variableNode.SetProperty("fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(((KBObjectPart)FormDesignerPart).Model, SDT, FieldSpecifier));
                    }
                    modifiedNodes.Add(variableNode);
                }
            }
		}

		/// <summary>
		/// Throws SDPanelDesignerException naming Field when no enclosing SDT definer exists.
		/// Otherwise it delegates the name lookup to that definer.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode sdtNode = this.GetSDTDefinerNode();

			if (sdtNode == null)
				throw new SDPanelDesignerException(String.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));

			return sdtNode.GetSDTVariableName_recursive();
		}

		/// <summary>
		/// Variables and SDTs are referenced with a "&amp;" prefix, so a variable named "Price"
		/// gives "&amp;Price". Attributes use their bare model name. Any other Source throws with
		/// this node's name.
		/// </summary>
		private string GetAttributeValue()
		{
            string attributeValue;

            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    attributeValue = "&" + this.GetVariableNameFromId("Variable");
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    attributeValue = Attribute.GetName(((KBObjectPart)this.FormDesignerPart).Model);
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    attributeValue = "&" + this.GetSDTVariableName();
                    break;
                default:
                    throw new SDPanelDesignerException(String.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
            }
            return attributeValue;
        }

        /// <summary>
        /// Skipped for excluded optional slots. The key is "&amp;" plus the slot definition's own
        /// variable name, and it is mapped to the expression this node binds. Attribute and
        /// variable sources map directly. An SDT under a grid (grandparent BaseGridNode) maps to
        /// GetCurrentItemExpression. Elsewhere it maps to the SDT variable joined to
        /// FieldSpecifier, so "&amp;Order" and "Total" give "&amp;Order.Total".
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
            LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => (string)n.InternalName == this.LayoutSlotName);
            if (!varDefinition.Optional || Include)
            {
                if (Source == DynamicLayoutVariableSourceEnum.Attribute ||
                    Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue();
                }
                else
                {
                    if (this.Parent.Parent is BaseGridNode)
                    {
                        SDT sdt = this.SDT.GetKBObject(this.Model) as SDT;
                        variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(), sdt, FieldSpecifier);
                    }
                    else
                    {
                        variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
                    }
                }
            }
		}

		/// <summary>
		/// Only a Variable source declares anything. It is exposed under id "Variable", the same id
		/// that VariableName and GetAttributeValue resolve. Other sources yield an empty sequence.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable variable = new Variable(varPart);
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
					variable.DomainBasedOn = KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
				else
					variable.AttributeBasedOn = KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

				yield return new FormVariable(variable, "Variable");
			}
			yield break;
		}

		/// <summary>
		/// Picks one datasource attribute by the slot definition's preferences in fixed order:
		/// primary key, description attribute, image attribute, then the preferred domain. Each
		/// later step runs only while nothing has been chosen. For example, PreferPrimaryKey with a
		/// null pkAtt falls through to datt, but SelectedKey is already true.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute candidateAtt = null;
			if (varDefinition.PreferPrimaryKey)
			{
				candidateAtt = pkAtt;
				this.SelectedKey = true;
			}
			if (candidateAtt == null && varDefinition.PreferDescriptionAttribute)
			{
				candidateAtt = datt;
			}
			if (candidateAtt == null && varDefinition.PreferImageAttribute)
			{
				candidateAtt = iatt;
			}
			if (candidateAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// First domain pass: the first candidate whose BasedOn key equals the preferred
				// domain's key.
				candidateAtt = candidateAttributes.FirstOrDefault(t => t.BasedOn?.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}
			if (candidateAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// Second domain pass: the object each candidate is based on is resolved, and its
				// DomainBasedOn key is compared with the preferred domain.
				candidateAtt = candidateAttributes.FirstOrDefault(t =>
				{
					IDomainTypedObject typedObject = t.BasedOn != null ? KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, t.BasedOn.ObjKey) as IDomainTypedObject : null;
					return typedObject != null && typedObject.DomainBasedOn != null && typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}
			if (candidateAtt != null)
			{
				// The chosen attribute fills both the variable and the SDT properties, so the
				// result holds whichever Source is in use. The Attribute reference is built from
				// the attribute's BasedOn key.
				this.CandidateInternalName = candidateAtt.Name;
				this.Field = candidateAtt.Name;
				this.BasedOn = candidateAtt.BasedOn;
				this.Attribute = new KBObjectReference(candidateAtt.BasedOn.ObjKey);
			}
			else
			{
				// With no match, the candidate name becomes the enum member name, such as
				// "Variable" or "SDT".
				this.CandidateInternalName = this.Source.ToString();
			}
		}

		/// <summary>
		/// True when Include is on or the slot definition is not optional.
		/// </summary>
		private bool WillBeIncluded()
		{
            return Include || 
                !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => (string)n.InternalName == this.LayoutSlotName)).Optional;
		}

		#region IGridVariableNode
		/// <summary>
		/// As a grid variable, this node never appears in a selected grid and supplies no selection
		/// or key variable name.
		/// </summary>
		public bool ShowInSelectedGrid
		{
			get { return false; }
		}

		public string SelectedVariableName
		{
			get { return null; }
		}

        #endregion
        #region IGridAttributeNode

        public string GridKeyVariableName
		{
			get { return null; }
		}

		/// <summary>
		/// Explicit implementation returning InternalName as a string for grid consumers.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return (string)this.InternalName; }
		}
		#endregion
		#region IGridSDTVariableNode

		/// <summary>
		/// Resolved from the id "Variable". Validation, GetAttributeValue and
		/// InitializeGridVariable all rely on the same name.
		/// </summary>
		public string VariableName
		{
			get { return this.GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Builds grid initialization code. In a transaction grid, an attribute-based variable with
		/// LoadFromAttribute gets "&amp;Var = AttName". In a data provider grid with
		/// LoadFromDataProvider, it gets "&amp;Var = &amp;Item.Var", where Item is the grid's
		/// DataProviderSdtItem variable; "Price" and "GridItem" give "&amp;Price =
		/// &amp;GridItem.Price". Any other case returns an empty string.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder lines;

			lines = new StringBuilder();

			if (GridType == GridType_Enum.TransactionGrid)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					KBObjectReference att = new KBObjectReference(this.BasedOn.ObjKey);

					lines.AppendLine(String.Format("&{0} = {1}", this.VariableName, att.GetName(((KBObjectPart)this.FormDesignerPart).Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
				lines.AppendLine(String.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));

			return lines.ToString();
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// The cast binds the call to BaseDesignerNode's IsValid rather than to this explicit
		/// interface member.
		/// </summary>
		bool IValidateNode.IsValid()
		{
            return (this as BaseDesignerNode).IsValid();
		}
	}
}
