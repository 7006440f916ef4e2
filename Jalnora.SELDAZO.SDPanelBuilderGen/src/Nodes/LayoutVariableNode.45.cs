/*
 * Defines the designer node that fills one variable slot of a dynamic layout from a variable, an
 * SDT field or an attribute. Its settings live in the node's property bag, and the designer's
 * attribute resolvers call IsVisibleProperty and GetDefaultValue to decide which settings show and
 * what their defaults are. The node finds its slot definition by matching LayoutSlotName against
 * the InternalName of a LayoutDefinitionVariableNode. The generation steps use that definition to
 * rewrite the layout XML in ApplyTransformation, to map variable names in
 * AddControlsToTransformationMap, and to emit the backing variable and grid load code.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Helpers.Guid;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using System;
using Jalnora.SELDAZO.SDPanelBuilderGen.HtmlLayout;
using GX;
using Artech.Genexus.Common.Objects;
using System.Xml.Serialization;
using Jalnora.SELDAZO.ObjectDesigner.Tools;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.TransformationMaps;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Text;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.TransformationMaps.Tools;
using Artech.Common.Helpers.Language;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two IconDef entries register NOT_INCLUDED_VAR and NOT_INCLUDED_ATT, which ImageName
	/// returns for attribute and variable slots that will be left out.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties="LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.Local, "{InternalName}", true)]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty,
		 INodeGetDefaultValue,IGridVariableNode,IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
		#region Interop Properties

        /// <summary>
        /// For an included node the caption depends on Source, and the slot name is appended in
        /// parentheses. For example, an attribute named CustomerName in slot Title gives
        /// "CustomerName (Title)", and an excluded node in that slot gives "Not Included (Title)".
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
                    DynamicLayoutVariableSourceEnum source = Source;
                    switch (source)
                    {
						case DynamicLayoutVariableSourceEnum.Attribute :
							if (Attribute != null)
								caption = Attribute.GetName(FormDesignerPart.Model);
							else
								caption = "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.SDT :
							// An SDT caption needs both a named SDT and a non-empty
							// FieldSpecifier, as in "Customers.Name"; otherwise the base caption
							// is used.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
								caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							else
								caption = base.InternalCaption;
							break;
						default :
							caption = this.InternalName;
							break;
					}
				}
				if (string.IsNullOrEmpty(LayoutSlotName))
					return caption;
				return caption + " (" + LayoutSlotName + ")";
			}
		}

        /// <summary>
        /// SDT sources always show the SDT icon, whether or not they are included; the other
        /// sources switch to the not-included icons when WillBeIncluded is false.
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch (Source)
                {
					case DynamicLayoutVariableSourceEnum.Attribute :
						if (WillBeIncluded())
							return "Attribute";
						return "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.SDT :
						return "SDTVariable";
					default :
						if (WillBeIncluded())
							return "Variable";
						return "NOT_INCLUDED_VAR";
				}
			}
		}

		/// <summary>
		/// Read-only link to the slot definition; every lookup of the LayoutDefinitionVariableNode
		/// compares this value with the definition children's InternalName.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this switch only for optional slots, or when no matching slot
		/// definition exists.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue, built from the Attribute or BasedOn reference;
		/// an SDT source produces no default.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Defaults to the parent LayoutContentNode's DefaultSource; most other properties'
		/// visibility and meaning depend on this value.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Shown only when the node sits under a BaseGridNode; InferPropertiesFromDatasource sets
		/// it when the slot prefers the primary key.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}


		[NodePropertyDefinition(NotNull=true)]
        [KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver(@"Source")]
        [Category(@"SDT Definition")]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver(@"Source")]
        [Category(@"SDT Definition")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		
		}

		/// <summary>
		/// The default joins the SDT helper's field path and Field with a dot, e.g. path "Items"
		/// and Field "Name" give "Items.Name"; with an empty path it is just Field.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver(@"Source")]
		[BaseDesignerNodeDefaultValueResolver(@"Field")]
        [Category(@"SDT Definition")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(@"Source")]
        [Category(@"Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}
		

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(@"OnParentChange")]
		[BaseDesignerNodeVisibleResolver(@"Source")]
        [Category(@"Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(@"OnParentChange")]
		[BaseDesignerNodeVisibleResolver(@"Source")]
        [Category(@"Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(@"Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [Category(@"Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// Names not handled below are always visible. The grid parent is looked up once, because
		/// SelectedKey and the two Load flags depend on it.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			var parent = GetParent<BaseGridNode>();

			if (propertyName == "SelectedKey")
				return parent != null;

			if (propertyName == "SDT" || propertyName == "Field" || propertyName == "FieldSpecifier")
				return Source == DynamicLayoutVariableSourceEnum.SDT;

			if (propertyName == "Attribute")
				return Source == DynamicLayoutVariableSourceEnum.Attribute;

			if (propertyName == "VariableName" || propertyName == "BasedOn")
				return Source == DynamicLayoutVariableSourceEnum.Variable;

			// Include is offered only for optional slots; a slot with no matching definition also
			// shows it.
			if (propertyName == "Include")
			{
				LayoutDefinitionVariableNode varDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
				if (varDefinition == null)
					return true;

				return varDefinition.Optional;
			}

			// LoadFromAttribute is offered only for a Variable source based on an attribute inside
			// a grid without a DataProvider. BasedOn is read from the property bag being edited
			// rather than from this node.
			if (propertyName == "LoadFromAttribute")
			{
				if (Source != DynamicLayoutVariableSourceEnum.Variable)
					return false;

				BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOn == null)
					return false;

				if (basedOn.BasedOn != BasedOnType.Attribute)
					return false;

				if (parent == null)
					return false;

				return parent.DataProvider == null;
			}

			// LoadFromDataProvider is the counterpart and is offered only when the enclosing grid
			// has a DataProvider.
			if (propertyName == "LoadFromDataProvider")
			{
                if (Source != DynamicLayoutVariableSourceEnum.Variable)
                    return false;

                if (parent == null)
                    return false;

                return parent.DataProvider != null;
			}

			return true;
		}

		/// <summary>
		/// Returns true only when a default was produced. The Load flags always produce a boxed
		/// bool, while Description for an SDT source, or FieldSpecifier with an empty path and no
		/// Field, yields null and returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			string fieldSpecifier;
            KBObjectReference sdtReference;
			value = null;

			if (propertyName == "Description")
			{
				DynamicLayoutVariableSourceEnum source =this.Source;
				if (source == DynamicLayoutVariableSourceEnum.Attribute)
					value = GetDefaultDescriptionForAttribute(properties);
				else if (source == DynamicLayoutVariableSourceEnum.Variable)
					value = GetDefaultDescriptionForVariable(properties);
			}
			else if (propertyName == "Source")
			{
				value = (this.Parent as LayoutContentNode).DefaultSource;
			}
			else if (propertyName == "SDT")
            {
				SDTHandlingHelper.GetSDTReference(this, out sdtReference, out fieldSpecifier);
                value = sdtReference;
			}
			else if (propertyName == "FieldSpecifier")
			{
				SDTHandlingHelper.GetSDTReference(this, out sdtReference, out fieldSpecifier);
				if (string.IsNullOrEmpty(fieldSpecifier))
					value = properties.GetPropertyValue<string>("Field");
				else
					value = fieldSpecifier + "." + properties.GetPropertyValue<string>("Field");
			}
			else if (propertyName == "LoadFromDataProvider")
			{
				BaseGridNode parent = this.GetParent<BaseGridNode>();
				value = parent != null && parent.DataProvider != null;
			}
			else if (propertyName == "LoadFromAttribute")
			{
				// This default follows the grid's BaseTrn, whereas visibility of the same property
				// follows its DataProvider.
				BaseGridNode parent = this.GetParent<BaseGridNode>();
				value = parent != null && parent.BaseTrn != null;
			}

			return value != null;
		}

		/// <summary>
		/// Prefers the referenced attribute's contextual title; without a reference it falls back
		/// to the singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attRef != null)
				return (attRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;

			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// A variable based on an attribute takes that attribute's contextual title. Otherwise the
		/// singular InternalName is split at each lowercase-to-uppercase boundary, so if ToSingular
		/// returns "CustomerName" the description becomes "Customer Name".
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object description;
            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null
                && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
                description = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(
                    FormDesignerPart.Model,
                    (properties.GetPropertyValue<BasedOnReference>("BasedOn")).ObjKey)).ContextualTitleProperty;
            else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                description = string.Empty;
            else
                description = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			return description;
		}

		/// <summary>
		/// Optional slots that are excluded skip validation entirely. Otherwise only the first
		/// failing check for the current Source is reported, as a single error naming the slot and
		/// the parent's caption, and false is returned.
		/// </summary>
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
            bool mustValidate = true;
            if (!Include)
            {
                LayoutDefinitionVariableNode varDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
                mustValidate = !varDefinition.Optional;
            }
            if (!mustValidate)
                return true;

            DynamicLayoutVariableSourceEnum source = Source;
            switch (source)
			{
				case DynamicLayoutVariableSourceEnum.Variable :
					if (BasedOn == null)
					{
						output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), 
							MessageLevel.Error,
							new FormDesignerPosition(this)));
						return false;
					}
                    // The name must be one or more ASCII letters, digits or underscores, so
                    // "my-var" or an empty name fails.
                    if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
                             MessageLevel.Error,
                             new FormDesignerPosition(this)));
                        return false;
                    }
					break;
				case DynamicLayoutVariableSourceEnum.SDT :
					if (string.IsNullOrEmpty(FieldSpecifier))
                    {
						output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error,
							new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Attribute :
					if (Attribute == null)
					{
						output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error,
							new FormDesignerPosition(this)));
						return false;
					}
					break;
				}
				return true;
		}

        /// <summary>
        /// Rewrites every XML node matched by the slot definition's XPath expression. An optional
        /// slot that is excluded has its matches removed. Otherwise each match gets this node's
        /// attribute reference, label caption and, for SDT sources, field specifier, and is
        /// recorded in modifiedNodes.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, 
			XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
			if (varDefinition.Optional && !Include)
			{
                // Matches are copied to a list first so the document isn't changed while the XPath
                // result is still being enumerated.
                List<XmlNode> removeNodes = new List<XmlNode>();
				foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					removeNodes.Add(node);
				}
                foreach (var node in removeNodes)
                {
					node.ParentNode.RemoveChild(node);
                }				
			}
			else
			{
				foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					node.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(node, "labelCaption", Description);
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
						SDLayoutHelper.SetProperty(node, "fieldSpecifier", 
							SDTHandlingHelper.GetFieldSpecifier(base.FormDesignerPart.Model, SDT, FieldSpecifier));
					modifiedNodes.Add(node);
				}
			}
		}

		/// <summary>
		/// Requires an enclosing SDT-defining node and throws SDPanelDesignerException, naming
		/// Field, if there is none. The name itself is resolved recursively by the helper.
		/// </summary>
		public string GetSDTVariableName()
		{
			var parentSDT = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (parentSDT == null )
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection,this.Field));
			return SDTHandlingHelper.GetSDTVariableName_recursive(parentSDT);
		}

		/// <summary>
		/// Variable and SDT sources yield a "&amp;"-prefixed variable reference, such as
		/// "&amp;CustomerName", while an Attribute source yields the bare attribute name. Any other
		/// source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string att ;
			DynamicLayoutVariableSourceEnum source = Source;
			switch (source)
			{
				case DynamicLayoutVariableSourceEnum.Variable :
					att = "&" + this.GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT :
					att= "&" + GetSDTVariableName();
					break;
				case DynamicLayoutVariableSourceEnum.Attribute :
					att = Attribute.GetName(FormDesignerPart.Model);
					break;
				default :
					throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, (this as BaseDesignerNode).Name));
				}
				return att;
		}

        /// <summary>
        /// Maps the slot definition's placeholder variable, "&amp;" plus its generated name, to the
        /// expression this node supplies; excluded optional slots add no entry. An SDT source also
        /// appends FieldSpecifier, passing through CurrentItem when the grandparent is a grid. For
        /// example, SDT variable Customers with specifier Name gives
        /// "&amp;Customers.CurrentItem.Name" in a grid and "&amp;Customers.Name" outside one.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
            if (!varDefinition.Optional || Include)
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute || this.Source == DynamicLayoutVariableSourceEnum.Variable)
                    variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue();
                else
                {
                    if(base.Parent.Parent is BaseGridNode)
                        variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + ".CurrentItem." + this.FieldSpecifier;
                    else
                        variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + "." + this.FieldSpecifier;
                }
            }
        }


        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// Returns the variables that will be generated for this LayoutNode 
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Only a Variable source yields a variable, registered under id "Variable", the same
            // id VariableName and GetAttributeValue resolve. BasedOn is dereferenced directly;
            // validation reports a missing BasedOn for this source.
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
                if (this.BasedOn.BasedOn != BasedOnType.Domain)
                    variable.AttributeBasedOn = (KBObject.Get(base.FormDesignerPart.Model, this.BasedOn.ObjKey)) as Jalnora.Genexus.Common.Objects.Attribute;              
                else
                    variable.DomainBasedOn = (KBObject.Get(base.FormDesignerPart.Model, this.BasedOn.ObjKey)) as Domain; 

                yield return new FormVariable(variable, "Variable");
            }
        }

        #endregion

        #region Business Logic

        /// <summary>
        /// Picks one attribute in a fixed order of preference: primary key, description attribute,
        /// image attribute, a candidate based directly on the preferred domain, then a candidate
        /// whose own base object is itself based on that domain. Each later step runs only while
        /// nothing has been chosen yet.
        /// </summary>
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt,
            List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute att = null;
            if (varDefinition.PreferPrimaryKey)
            {
                att = pkAtt;
                // SelectedKey is set whenever the primary key is preferred, even if pkAtt is null.
                this.SelectedKey = true;
            }
            if (att == null && varDefinition.PreferDescriptionAttribute)
                att = datt;

            if (att == null && varDefinition.PreferImageAttribute)
                att = iatt;

            if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
                att = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);

            // This second pass resolves each candidate's BasedOn object and compares that object's
            // DomainBasedOn key with the preferred domain.
            if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
                foreach (AbstractAttribute t in candidateAttributes)
                {
                    Jalnora.Genexus.Common.IDomainTypedObject domainObj = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as Jalnora.Genexus.Common.IDomainTypedObject;
                    if (domainObj != null && domainObj.DomainBasedOn != null && domainObj.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey)
                    {
                        att = t;
                        break;
                    }
                }

            // A match fills the candidate name, Field, BasedOn and Attribute from the chosen
            // attribute; with no match the candidate name falls back to the Source name, e.g.
            // "Variable".
            if (att != null)
            {
                this.CandidateInternalName = att.Name;
				this.Field = att.Name;
				this.BasedOn = att.BasedOn;
				this.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
            }
            else
                this.CandidateInternalName = Source.ToString();
        }


		#endregion

		/// <summary>
		/// A node counts as included when Include is set or its slot definition is not optional.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode).Optional;
		}

		#region Grid implementation

        /// <summary>
        /// This node never contributes selection or grid-key variables to a grid, so these members
        /// return false or null.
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
        /// Resolves the generated name for id "Variable", the variable yielded by GetVariables.
        /// </summary>
        public string VariableName
        {
            get { return this.GetVariableNameFromId("Variable"); }
        }        

        /// <summary>
        /// Returns generated assignment code, or an empty string when nothing applies. In an
        /// attributes grid an attribute-based variable with LoadFromAttribute gets "&amp;X =
        /// AttName". In a data provider grid with LoadFromDataProvider it reads the same-named
        /// member of the grid's DataProviderSdtItem variable, e.g. "&amp;X = &amp;Item.X".
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder result = new StringBuilder();

            if (GridType == GridType_Enum.AttributesGrid)
            {
                if (BasedOn == null || BasedOn.BasedOn != BasedOnType.Attribute)
                    return result.ToString();

                if (LoadFromAttribute)
                {                
                    KBObjectReference parentAttRef = new KBObjectReference(this.BasedOn.ObjKey);
                    result.AppendLine(string.Format("&{0} = {1}", VariableName, parentAttRef.GetName(FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (LoadFromDataProvider)
                    result.AppendLine(string.Format("&{0} = &{1}.{0}",this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
            }

            return result.ToString();
        }        

        #endregion

        public override int GetHelpPageId()
		{
			return 20899;
        }

        /// <summary>
        /// Explicit IGridVariableNode implementation exposing the node's own InternalName.
        /// </summary>
        string IGridVariableNode.InternalName
        {
            get { return this.InternalName; }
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
