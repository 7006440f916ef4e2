/*
 * Designer node that fills one variable slot of a dynamic layout definition, taking the value from
 * an attribute, a plain variable or a field of an SDT, as chosen by Source. Its settings live in
 * the node's property bag, and the designer queries IsVisibleProperty and GetDefaultValue by
 * property name to decide which settings to show and how to prefill them. InternalValidateData
 * checks that the chosen source has the data it needs. ApplyTransformation then rewrites or
 * removes the XML elements that the slot's XPath selects, and AddControlsToTransformationMap
 * records the expression that replaces the slot's own variable. Most paths find the slot
 * definition by matching LayoutSlotName against the InternalName of the layout definition's
 * children. GetVariables declares a form variable only for the Variable source.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Xml;
using System.Text.RegularExpressions;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using GarmeLin.WorkWithDevices.GenexusSD.UI;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The two IconDef entries provide NOT_INCLUDED_ATT and NOT_INCLUDED_VAR, the image names that
    /// ImageName returns for excluded slots. The VariableDef declares the id "Variable", which
    /// GetVariableNameFromId("Variable") resolves later.
    /// </summary>
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), CaptionProperties="LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", InternalNameVisible=true, ImageProperties="Source:Include")]
    [VariableDef("Variable", VariableVisibilityType_Enum.Auto, "{InternalName}", true)]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        public override string InternalCaption
        {
            get
            {
                // The caption is built per source, and LayoutSlotName is appended in parentheses
                // when it is set. For example, attribute CustomerName in slot "Title" gives
                // "CustomerName (Title)". This getter tests only Include, not WillBeIncluded.
                string caption;
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:	
                        // When the slot is included but no attribute is chosen yet, the caption is
                        // the literal "Attribute".
                        caption = Include ? (Attribute != null) ? Attribute.GetName(FormDesignerPart.Model) : @"Attribute" : @"Not Included";
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        // An SDT caption needs both an SDT with a non-empty name and a
                        // FieldSpecifier. Otherwise the base caption is used. For example, SDT
                        // Order with FieldSpecifier Lines.Amount shows "Order.Lines.Amount".
                        caption = Include ? (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier)) ? string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier) : base.InternalCaption : @"Not Included";
                        break;
                    default:
                        caption = Include ? this.InternalName : @"Not Included";
                        break;
                }
                return (!string.IsNullOrEmpty(LayoutSlotName)) ? string.Concat(caption, @" (", LayoutSlotName, @")") : caption;
			}
        }

        public override string ImageName
        {
            get
            {
				// WillBeIncluded makes a mandatory slot keep its normal icon even when Include is
				// false. The SDT source always gets the SDTVariable icon, whatever its inclusion.
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:	
						return WillBeIncluded() ? @"Attribute" : @"NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.SDT:
						return @"SDTVariable";
					default:
						return WillBeIncluded() ? @"Variable" : @"NOT_INCLUDED_VAR";
				}
			}
        }

        [ReadOnly(true), NodePropertyDefinition, DefaultValue("")]
        public string LayoutSlotName
        {
            // The slot name ties this node to the layout definition child that has the same
            // InternalName. IsVisibleProperty, ApplyTransformation, AddControlsToTransformationMap
            // and WillBeIncluded all look up the slot by this value.
            get { return this.GetPropertyValue<string>("LayoutSlotName"); }
            set { this.SetPropertyValue("LayoutSlotName", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("LayoutSlotName"), DefaultValue(true)]
        public bool Include
        {
            // IsVisibleProperty shows this flag only for optional slots or slots whose definition
            // can't be found.
            get { return this.GetPropertyValue<bool>("Include"); }
            set { this.SetPropertyValue("Include", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get { return this.GetPropertyValue<string>("Description"); }
            set { this.SetPropertyValue("Description", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            // When no value is set, the default comes from the parent LayoutContentNode's
            // DefaultSource (see GetDefaultValue).
            get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { this.SetPropertyValue("Source", value); }
        }

        [NodePropertyDefinition, Description("Include In Selection Key"), BaseDesignerNodeVisibleResolver("LayoutSlotName"), DefaultValue(false)]
        public bool SelectedKey
        {
            // InferPropertiesFromDatasource sets this when the slot definition prefers the primary
            // key. It is visible only when the node sits under a grid.
            get { return this.GetPropertyValue<bool>("SelectedKey"); }
            set { this.SetPropertyValue("SelectedKey", value); }
        }

        [NodePropertyDefinition(NotNull = true), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("Source"), ReadOnly(true), Category("SDT Definition")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        public KBObjectReference SDT
        {
            get { return this.GetPropertyValue<KBObjectReference>("SDT"); }
            set { this.SetPropertyValue("SDT", value); }
        }

        [NodePropertyDefinition(NotNull = true), BaseDesignerNodeVisibleResolver("Source"), Category("SDT Definition")]
        public string Field
        {
            get { return this.GetPropertyValue<string>("Field"); }
            set { this.SetPropertyValue("Field", value); }
        }

        [NodePropertyDefinition(NotNull = true), BaseDesignerNodeDefaultValueResolver("Field"), BaseDesignerNodeVisibleResolver("Source"), ReadOnly(true), Category("SDT Definition")]
        public string FieldSpecifier
        {
            // The default is derived from Field and prefixed with the enclosing SDT field path
            // when there is one (see the "FieldSpecifier" case in GetDefaultValue).
            get { return this.GetPropertyValue<string>("FieldSpecifier"); }
            set { this.SetPropertyValue("FieldSpecifier", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Source"), Category("Variable Definition")]
        public BasedOnReference BasedOn
        {
            get { return this.GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { this.SetPropertyValue("BasedOn", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("Source"), Category("Variable Definition")]
        public bool LoadFromAttribute
        {
            // The default is true when the enclosing grid has a base transaction.
            // InitializeGridVariable reads this flag for transaction grids.
            get { return (bool)this.GetPropertyValue<bool>("LoadFromAttribute"); }
            set { this.SetPropertyValue("LoadFromAttribute", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("Source"), Category("Variable Definition")]
        public bool LoadFromDataProvider
        {
            // The default is true when the enclosing grid has a data provider.
            // InitializeGridVariable reads this flag for data provider grids.
            get { return (bool)this.GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { this.SetPropertyValue("LoadFromDataProvider", value); }
        }

        [NodePropertyDefinition, KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone=false, AllowMissingObject=false), BaseDesignerNodeVisibleResolver("Source"), Category("Attribute Definition")]
        public KBObjectReference Attribute
        {
            get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
            set { this.SetPropertyValue("Attribute", value); }
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The enclosing grid is looked up once, and several cases use it. It is null when the
            // node is not inside a grid.
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
                case "BasedOn":
                case "VariableName":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;
                // LoadFromAttribute needs a grid without a data provider, and LoadFromDataProvider
                // needs a grid with one. So the two flags are never visible together. BasedOn is
                // read from the property bag being edited, while Source is read from the node.
                case "LoadFromAttribute":
                    if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                        if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
                            return gridNode != null && gridNode.DataProvider == null;
                        else
                            return false;
                    }
                    else
                        return false;
                case "LoadFromDataProvider":
                    if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        if (gridNode != null)
                            return gridNode.DataProvider != null;
                        else
                            return false;
                    }
                    else
                        return false;
                // The selection key only makes sense inside a grid.
                case "SelectedKey":
                    return gridNode != null;
                case "Include":
                    {
                        // This relies on the parent being a LayoutContentNode. A mandatory slot
                        // hides Include because it is always emitted. A slot whose definition is
                        // missing shows it.
                        LayoutDefinitionVariableNode varDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
                        if (varDefinition != null)
                            return varDefinition.Optional;
                        else
                            return true;
                    }
                // Any property name not listed here is visible.
                default:
                    return true;
            }
        }

        /// <summary>
        /// The method returns whether it supplied a default. Names that are not handled leave value
        /// null and return false. The two grid flags box a bool, so they always report a value,
        /// even when it is false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
              case "Description":
                    // Only the Attribute and Variable sources get a default description. The SDT
                    // source gets null, so it has no default.
                    switch ((DynamicLayoutVariableSourceEnum)this.Source)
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
                    return value != null;
                case "Source":
                    value = (this.Parent as LayoutContentNode).DefaultSource;
                    return value != null;
                case "LoadFromDataProvider":
                    {
                        BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                        value = (gridNode != null && gridNode.DataProvider != null);
                        return value != null;
                    }
                case "LoadFromAttribute":
                    {
                        BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                        value = (gridNode != null && gridNode.BaseTrn != null);
                        return value != null;
                    }
                case "SDT":
                    {
                        KBObjectReference sdtRef;
                        string fieldName;
                        // The helper resolves the SDT reference and field path from the enclosing
                        // SDT definition. Only the reference is used here.
                        SDTHandlingHelper.GetSDTReference(this, out sdtRef, out fieldName);
                        value = sdtRef;
                        return value != null;
                    }
                case "FieldSpecifier":
                    {
                        KBObjectReference sdtRef;
                        string fieldName;
                        SDTHandlingHelper.GetSDTReference(this, out sdtRef, out fieldName);
                        // A path of "Items" with Field "Name" gives "Items.Name". Without a path,
                        // Field is used alone.
                        if (!string.IsNullOrEmpty(fieldName))
                            value = fieldName + "." + Field;
                        else
                            value = Field;
                        return value != null;
                    }
            }

            value = null;
            return false;
        }

        /// <summary>
        /// The description is the attribute's contextual title. When no attribute is chosen, it is
        /// the singular form of InternalName.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            KBObjectReference attributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attributeReference != null)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = attributeReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return attribute.ContextualTitleProperty;
            }
            else
            {
                // Use variable name as a description.
                return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
            }
        }

        /// <summary>
        /// The description is the attribute's title for an attribute-based variable, and an empty
        /// string when the variable has no name. Otherwise it is the singular name split into
        /// words.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object description;
            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
                description = attribute.ContextualTitleProperty;
            }
            else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                // Use empty.
                description = string.Empty;
            }
            else
            {
                // A space is inserted wherever a lowercase ASCII letter is followed by an
                // uppercase one. For example, "CustomerName" becomes "Customer Name" and "myHTTP"
                // becomes "my HTTP". Runs of capitals such as "HTMLPage" are not split.
                description = Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", "$1 $2");
            }

            return description;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // This starts as true, so the slot definition lookup runs only when Include is false.
            // A mandatory slot with Include false is still validated.
            bool willBeIncluded = true;

            if (!Include)
            {
                willBeIncluded = WillBeIncluded();
            }

            // Slots that will be left out are not checked at all.
            if (!willBeIncluded)
                return true;

            // Validation stops at the first problem, so each node reports at most one error. Each
            // message names the slot and the parent's caption and points the designer at this
            // node.
            switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
                    if ( Attribute == null )
                    {
                        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (BasedOn == null)
                    {
                        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    else if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
				case DynamicLayoutVariableSourceEnum.SDT:
					// Only FieldSpecifier is checked for the SDT source. The SDT itself is
					// resolved later through GetSDTVariableName.
					if ( String.IsNullOrEmpty(FieldSpecifier) )
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
            }

            return true;
        }

        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            // The slot definition must exist under layoutNode, because it is used without a null
            // check.
            LayoutDefinitionVariableNode varInUISection = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
            // An excluded optional slot has every matching element removed. Any other slot,
            // including a mandatory slot with Include false, has its elements rewritten.
            if (varInUISection.Optional && !Include)
            {
                // The matches are copied into a list first, so elements are not removed while the
                // selected node list is being enumerated.
                List<XmlNode> varNodes = new List<XmlNode>();
                foreach (XmlNode varNode in xml.SelectNodes(varInUISection.VariableXpathSearchExpression))
                    varNodes.Add(varNode);
                foreach (XmlNode varNode in varNodes)
                    varNode.ParentNode.RemoveChild(varNode);
            }
            else
            {
                XmlNodeList varNodes = xml.SelectNodes(varInUISection.VariableXpathSearchExpression);
                foreach (XmlNode varNode in varNodes)
                {
                    // Each matched element must carry an "attribute" XML attribute. It receives an
                    // attribute name or an "&variable" from GetAttributeValue.
                    varNode.Attributes["attribute"].Value = GetAttributeValue();
                    SDLayoutHelper.SetProperty(varNode, "labelCaption", Description);
                    if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        SDLayoutHelper.SetProperty(varNode, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier));
                    }
                    // Only rewritten elements are reported back through modifiedNodes. Removed
                    // ones are not.
                    modifiedNodes.Add(varNode);
                }
            }
        }

		public string GetSDTVariableName()
		{
			// An SDT-sourced slot must sit inside a node that defines the SDT. Otherwise an
			// exception naming Field is thrown. The variable name is then resolved recursively
			// from that definer node.
			BaseDesignerNode sdtDefinerNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtDefinerNode == null)
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, Field));
			}
			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
		}

		/// <summary>
		/// For example, attribute CustomerId gives "CustomerId", a variable named Total gives
		/// "&amp;Total", and an SDT gives "&amp;" plus the SDT variable's name. Any other source
		/// throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string value;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					value = (string)Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					value = "&" + this.GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					value = "&" + GetSDTVariableName();
					break;
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}
			return value;
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			// The same inclusion rule as in ApplyTransformation applies. The map key is "&" plus
			// the slot definition's own variable name, and the value is the expression that
			// replaces it. An existing key is overwritten.
			LayoutDefinitionVariableNode varInUISection = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
			if (!varInUISection.Optional || Include)
			{
				switch (Source)
				{
					// For attributes and plain variables, the replacement is exactly the value
					// written into the XML.
					case DynamicLayoutVariableSourceEnum.Attribute:
					case DynamicLayoutVariableSourceEnum.Variable:
						variableNameMap["&" + varInUISection.GetVariableNameFromId("Variable")] = GetAttributeValue();
						break;
					default:
						// Inside a grid (when the grandparent is a BaseGridNode), the helper
						// builds an expression for the grid's current SDT item. Outside a grid,
						// the field is appended directly. For example, SDT variable Order with
						// FieldSpecifier Lines.Amount gives "&Order.Lines.Amount".
						if (this.Parent.Parent is BaseGridNode)
						{
							SDT objSDT = SDT.GetKBObject(Model) as SDT;
							variableNameMap["&" + varInUISection.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(), objSDT, FieldSpecifier);
						}
						else
						{
							variableNameMap["&" + varInUISection.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
						}
						break;
				}
			}
		}

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // This is a lazy iterator that yields at most one variable, and only for the Variable
            // source. BasedOn must be set, as validation requires.
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Jalnora.Genexus.Common.Variable variableNode = new Jalnora.Genexus.Common.Variable(varPart);
                // A domain reference sets DomainBasedOn. Any other kind of reference is treated as
                // an attribute and sets AttributeBasedOn.
                if (this.BasedOn.BasedOn == BasedOnType.Domain)
                {
                    variableNode.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                }
                else
                {
                    variableNode.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }
                yield return new FormVariable(variableNode, "Variable");
            }
        }

		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute att = null;

			// Preferences are tried in order: primary key, description attribute, image attribute,
			// then domain matches. The first non-null attribute wins. SelectedKey is set whenever
			// the primary key is preferred, even if pkAtt is null and a later rule picks the
			// attribute.
			if (varDefinition.PreferPrimaryKey)
			{
				att = pkAtt;
				this.SelectedKey = true;
			}
			if (att == null)
			{
				if (varDefinition.PreferDescriptionAttribute)
					att = datt;
			}
			if (att == null)
			{
				if (varDefinition.PreferImageAttribute)
					att = iatt;
			}
			// The first pass picks the first candidate whose BasedOn key equals the preferred
			// domain key.
			if ((att == null) && (varDefinition.PreferAttributesBasedOnDomain != null))
			{
				att = candidateAttributes.FirstOrDefault(t => ((t.BasedOn != null) ? t.BasedOn.ObjKey : null) == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}
            // The second pass looks one step further. It picks a candidate based on an object that
            // is itself typed on the preferred domain, for example an attribute based on another
            // attribute whose domain is the preferred one.
            if ((att == null) && (varDefinition.PreferAttributesBasedOnDomain != null))
            {
                att = candidateAttributes.FirstOrDefault(t =>
                {
                    IDomainTypedObject typedObject = (t.BasedOn != null) ? KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject : null;
                    return (typedObject != null) && (typedObject.DomainBasedOn != null) && (typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
                });
            }

			if (att != null)
			{
				// The chosen attribute supplies the candidate name and Field. The attribute
				// reference is rebuilt from its BasedOn key.
				this.CandidateInternalName = att.Name;
				this.Field = att.Name;
				this.BasedOn = att.BasedOn;
				this.Attribute = new KBObjectReference(((BasedOnReference)(att.BasedOn)).ObjKey);
			}
			else
			{
				// When no attribute matches, the candidate name is the source's enum name, for
				// example "Variable".
				this.CandidateInternalName = Source.ToString();
			}
        }

        private bool WillBeIncluded()
        {
            // A slot is included when Include is set or when its definition exists and is not
            // optional. A missing definition with Include false counts as excluded.
            LayoutDefinitionVariableNode varDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
            return Include || (varDefinition != null && !varDefinition.Optional);
        }

        #region Grid designer

        /// <summary>
        /// These are constant answers for the grid interfaces. The node reports that it is not
        /// shown in the selected grid and has no selection variable and no grid key variable.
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
        /// This is the name behind the "Variable" id. Validation and InitializeGridVariable both
        /// use it.
        /// </summary>
        public string VariableName
        {
            get
            {
                return this.GetVariableNameFromId("Variable") as string;
            }
        }

        /// <summary>
        /// The explicit implementation gives IGridVariableNode the base InternalName.
        /// </summary>
        string IGridVariableNode.InternalName { get { return base.InternalName; } }

        /// <summary>
        /// For a transaction grid, an attribute-based variable with LoadFromAttribute produces, for
        /// example, "&amp;Price = ProductPrice". For a data provider grid with LoadFromDataProvider
        /// and item variable DPItem, it produces "&amp;Price = &amp;DPItem.Price", so the SDT field
        /// must share the variable's name. Every other case returns an empty string. BasedOn must
        /// be set for transaction grids.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder initializeGridVariableCodeBlock = new StringBuilder();
            if (GridType == GridType_Enum.TransactionGrid)
            {
                if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                {
                    var attributeReference = new KBObjectReference(BasedOn.ObjKey);
                    initializeGridVariableCodeBlock.AppendLine(string.Format("&{0} = {1}", VariableName, attributeReference.GetName(this.FormDesignerPart.Model)));
                }
            }
            else if ((GridType == GridType_Enum.DataProviderGrid) && (LoadFromDataProvider))
            {
                initializeGridVariableCodeBlock.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
            }

            return initializeGridVariableCodeBlock.ToString();
        }

        #endregion

        public override int GetHelpPageId()
        {
            // This is a fixed help page id for this node type.
            return 20899;
        }

        #region IValidateNode Members

        /// <summary>
        /// The explicit interface member forwards to the IsValid inherited from the base node.
        /// </summary>
        bool IValidateNode.IsValid()
        {
            return this.IsValid();
        }

        #endregion
    }
}
