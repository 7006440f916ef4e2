/*
 * Configures one named slot of a dynamic layout to show a variable, an attribute or a field of an
 * SDT, and generates what that choice needs. The Source property decides which other properties
 * are shown, which defaults are computed, which checks run and what text replaces the slot's
 * placeholder. The node's settings for its slot are found by matching LayoutSlotName against the
 * InternalName of the children of the layout definition's UI elements. ApplyTransformation
 * rewrites or removes the XML nodes matched by that definition's XPath, and
 * AddControlsToTransformationMap records the replacement for the slot's variable name.
 * GetVariables declares the private variable under the id "Variable" when Source is Variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The caption is built from the listed properties and the icon from Source and Include;
	/// VariableDef declares a private variable, named by the {InternalName} template, under the id
	/// "Variable" that VariableName, GetAttributeValue and GetVariables all use.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, 
		CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", 
		ImageProperties = "Source:Include")]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[VariableDef("Variable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
	class LayoutVariableNode : BaseDesignerNode, 
		IDynamicLayoutContentNode, 
		IVariablesGenerator,
		INodeIsVisibleProperty,
		INodeGetDefaultValue,
		IGridVariableNode,
		IGridAttributeNode,
		IGridSDTVariableNode, 
		IValidateNode
	{
		/// <summary>
		/// The text is chosen first by Include and then by Source, and the slot name is appended in
		/// parentheses; for example an SDT named Customer with FieldSpecifier Name in slot Title
		/// gives "Customer.Name (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption;

				// An excluded node reads "Not Included" whatever its source, though the slot name
				// is still appended below.
				if (!Include)
				{
					caption = "Not Included";
				}
				else
				{
					switch(Source)
					{
					case DynamicLayoutVariableSourceEnum.SDT:

						// The SDT name and FieldSpecifier must both be non-empty; otherwise the
						// base caption is used so the node never shows a bare dot.
						if(SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
						{
							caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
						}
						else
						{
							caption = base.InternalCaption;
						}

						break;
					case DynamicLayoutVariableSourceEnum.Attribute:

						if (Attribute != null)
							caption = Attribute.GetName (FormDesignerPart.Model);
						else
							caption = "Attribute";

						break;
					// Variable and any unrecognised source show the node's InternalName.
					case DynamicLayoutVariableSourceEnum.Variable:
					default:

						caption = InternalName;

						break;
					}
				}

				if (!string.IsNullOrEmpty(LayoutSlotName))
				{
					return string.Format("{0} ({1})", caption, LayoutSlotName);
				}
				else
				{
					return caption;
				}
			}
		}

		/// <summary>
		/// The keys NOT_INCLUDED_ATT and NOT_INCLUDED_VAR map to the IconDef attributes on the
		/// class; SDT nodes always get the same icon, because inclusion is not checked for them.
		/// </summary>
		public override string ImageName
		{
			get
			{
				DynamicLayoutVariableSourceEnum source = Source;

				switch (source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";

					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded())
							return "Attribute";
						else
							return "NOT_INCLUDED_ATT";

					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (WillBeIncluded())
							return "Variable";
						else
							return "NOT_INCLUDED_VAR";
				}
			}
		}

		/// <summary>
		/// Every lookup of this node's slot definition matches this value against the InternalName
		/// of the definition's children, so it must name an existing slot.
		/// </summary>
		[ReadOnly(true)]
        [DefaultValue("")]
		[NodePropertyDefinition]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

        /// <summary>
        /// IsVisibleProperty shows this only for optional slots; on a required slot a false value
        /// is ignored by WillBeIncluded, ApplyTransformation, AddControlsToTransformationMap and
        /// validation.
        /// </summary>
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [NodePropertyDefinition]
        public bool Include
        {
            get { return GetPropertyValue<bool>("Include"); }
            set { SetPropertyValue("Include", value); }
        }

        /// <summary>
        /// The default is computed in GetDefaultValue, and the value is written as labelCaption on
        /// each layout node in ApplyTransformation.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// The default comes from the parent LayoutContentNode's DefaultSource.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum Source
		{
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// InferPropertiesFromDatasource sets this to true when the slot prefers the primary key;
		/// it is shown only inside a grid.
		/// </summary>
		[DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [NodePropertyDefinition]
        [Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// The default comes from SDTHandlingHelper.GetSDTReference, and the value is read-only in
		/// the grid.
		/// </summary>
		[ReadOnly(true)]
		[Category("SDT Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
        [KBObjectReferenceSettings(typeof(SDT))]
        public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
            set { SetPropertyValue("Field", value); }
		}
		
		/// <summary>
		/// The default joins the SDT name and Field with a dot; validation of SDT nodes requires it
		/// to be non-empty.
		/// </summary>
		[Category("SDT Definition")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[NodePropertyDefinition(NotNull = true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
		}

		/// <summary>
		/// Validation requires this for Variable nodes, and GetVariables reads it to type the
		/// generated variable.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]		
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// This is shown only for a Variable based on an attribute inside a grid without a data
		/// provider; InitializeGridVariable reads it for transaction grids.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// This is shown only for Variable nodes in a grid with a data provider;
		/// InitializeGridVariable reads it for data provider grids.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Attribute Definition")]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone=false, AllowMissingObject=false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

        /// <summary>
        /// Source is read from the node itself, but BasedOn is read from the property bag passed
        /// in, so LoadFromAttribute follows a BasedOn value that is still being edited.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode parentGridNode = GetParent<BaseGridNode>();

            switch (propertyName)
            {
                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;

                case "LoadFromAttribute":
                    if (Source != DynamicLayoutVariableSourceEnum.Variable)
                        return false;
                    else
                    {
                        BasedOnReference d = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");

                        // All four conditions must hold: a BasedOn exists, it is an attribute, the
                        // node is inside a grid, and that grid has no data provider.
                        return d != null && d.BasedOn == BasedOnType.Attribute && parentGridNode != null && parentGridNode.DataProvider == null;
                    }

                case "FieldSpecifier":
                case "SDT":
                case "Field":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;

                case "VariableName":
                case "BasedOn":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;

                case "LoadFromDataProvider":
                    if (Source != DynamicLayoutVariableSourceEnum.Variable)
                        return false;
                    else
                        return (parentGridNode != null && parentGridNode.DataProvider != null);

                case "Include":
                    // Include is offered only when the slot definition is optional; when no
                    // definition matches LayoutSlotName it stays visible.
                    LayoutDefinitionVariableNode def = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

                    if (def == null)
                        return true;

                    return def.Optional;

                case "SelectedKey":
                    return parentGridNode != null;
            }

            // Every property not listed above is visible.
            return true;
        }

        #region INodeGetDefaultValue Implementation

        /// <summary>
        /// It returns true only when a non-null value was computed, so Description for an SDT
        /// source and unknown property names report no default; the two boolean cases always box a
        /// value and therefore always return true.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            string sdtName;
            KBObjectReference sdtRef;
            BaseGridNode parentGridNode;
            DynamicLayoutVariableSourceEnum source;

            switch (propertyName)
            {
                case "Description":
                    source = Source;

                    if (source == DynamicLayoutVariableSourceEnum.Attribute)
                        value = GetDefaultDescriptionForAttribute(properties); 
                    else if (source == DynamicLayoutVariableSourceEnum.Variable)
                        value = GetDefaultDescriptionForVariable(properties); 
                    else
                        value = null;
                    break;
                case "Source":
                    value = (this.Parent as LayoutContentNode).DefaultSource;
                    break;

                case "SDT":
                    SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtName);

                    value = sdtRef;
                    break;

                case "FieldSpecifier":
                    SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtName);

                    // With SDT name "Customer" and Field "Name" the result is "Customer.Name";
                    // with no SDT name it is just "Name".
                    if (string.IsNullOrEmpty(sdtName))
                        value = Field;
                    else
                        value = sdtName + "." + Field; 
                    break;

                case "LoadFromDataProvider":
                    parentGridNode = GetParent<BaseGridNode>();

                    value = (parentGridNode != null && parentGridNode.DataProvider != null);
                    break;

                case "LoadFromAttribute":
                    parentGridNode = GetParent<BaseGridNode>();

                    // Loading from the attribute defaults to true when the enclosing grid has a
                    // base transaction.
                    value = (parentGridNode != null && parentGridNode.BaseTrn != null);
                    break;
                default:
                    value = null;
                    break;
            }

            return value != null;
        }

        /// <summary>
        /// With an Attribute reference it returns that attribute's contextual title; otherwise it
        /// falls back to the singular form of InternalName.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            KBObjectReference objRef = properties.GetPropertyValue<KBObjectReference>("Attribute");

            if (objRef != null)
            {
                Attribute att = objRef.GetKBObject(FormDesignerPart.Model) as Attribute;

                return att.ContextualTitleProperty;
            }
            else
                return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }


        /// <summary>
        /// It takes the title of the attribute when BasedOn is an attribute, an empty string when
        /// InternalName is empty, and otherwise the singular InternalName split into words.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object defaultDescription;

            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
                defaultDescription = ((Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
            else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                defaultDescription = string.Empty;
            else
                defaultDescription = Regex.Replace(
                    Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")),
                    "([a-z])([A-Z])", "$1 $2");

            return defaultDescription;
        }

        #endregion

        /// <summary>
        /// The flag is true when the node must be checked: either it is included, or it is excluded
        /// but its slot is required. Excluded optional slots pass without any checks.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool flag;

            if(Include)
            {
                flag = true;
            }
            else
            {
                flag = !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
            }

            if (flag == false)
                return true;

            // Only the first failing check is reported, and it returns false; an SDT node is
            // checked only for FieldSpecifier.
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (Attribute == null)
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

                    // The pattern requires at least one character, so an empty variable name also
                    // fails.
                    if (Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$") == false)
                    {
                        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }

                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    if (String.IsNullOrEmpty(FieldSpecifier))
                    {
                        output.Add(new OutputError(string.Format (LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
            }

            return true;
        }

        #region IDynamicLayoutNode Implementation

		/// <summary>
		/// It edits the layout XML in place: an excluded optional slot has all its matching nodes
		/// deleted, and otherwise each match is rewritten and added to modifiedNodes.
		/// </summary>
		public void ApplyTransformation(XmlNode xml,
												LayoutDefinitionUIElementsNode layoutNode,
												List<XmlNode> modifiedNodes,
												XmlNode layoutRoot,
												LayoutSize s
												)
		{
            LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            if (varNode.Optional && Include == false)
			{
				// The matches are collected first and removed afterwards, so the document is not
				// changed while the selection is being enumerated.
				List<XmlNode> toRemove = new List<XmlNode>();

                foreach (XmlNode node in xml.SelectNodes(varNode.VariableXpathSearchExpression))
				{
					toRemove.Add(node);
				}
				
				foreach(XmlNode node in toRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
			}
			else
			{
                foreach (XmlNode node in xml.SelectNodes(varNode.VariableXpathSearchExpression))
				{
					// The node's "attribute" value becomes the text from GetAttributeValue, such
					// as "&Price" for a variable or the bare attribute name for an attribute.
					node.Attributes["attribute"].Value = GetAttributeValue();

					SDLayoutHelper.SetProperty(node, "labelCaption", Description);

					// Only SDT nodes get a fieldSpecifier, which is resolved from the SDT
					// reference and this node's FieldSpecifier.
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
                        SDLayoutHelper.SetProperty(node, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier));

					modifiedNodes.Add(node);
				}
			}
		}

		/// <summary>
		/// The name comes from the enclosing node that defines the SDT; if there is none, an
		/// SDPanelDesignerException naming Field is thrown.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode sdtNode = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdtNode == null)
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, Field));

			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtNode);
		}

		/// <summary>
		/// Variable and SDT sources get a leading "&amp;" in front of the variable name, while an
		/// attribute source yields the attribute's name alone; any other source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string textValue;

			switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.SDT:
                    textValue = "&" + GetSDTVariableName();
                    break;

                case DynamicLayoutVariableSourceEnum.Variable:
                    textValue = "&" + GetVariableNameFromId("Variable");
                    break;

                case DynamicLayoutVariableSourceEnum.Attribute:
                    textValue = Attribute.GetName(this.FormDesignerPart.Model);
                    break;

                default:
                    throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}

			return textValue;
		}

		/// <summary>
		/// The key is the slot definition's own variable name with "&amp;" in front, and the value
		/// is the text that replaces it. Nothing is recorded for an excluded optional slot.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode,
														Dictionary<string, string> controlNameMap,
														Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

            if (varNode.Optional == false || Include == true)
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
				{
                    variableNameMap["&" + varNode.GetVariableNameFromId("Variable")] = GetAttributeValue();
				}
				else
				{
                    // When the grandparent is a grid, the SDT field is wrapped by
                    // GetCurrentItemExpression; otherwise it is plain member access, so
                    // "&Customer" with FieldSpecifier "Name" maps to "&Customer.Name".
                    if (Parent.Parent is BaseGridNode)
					{
						SDT sdt = SDT.GetKBObject(Model) as SDT;
                        variableNameMap["&" + varNode.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(), sdt, FieldSpecifier);
					}
					else
					{
                        variableNameMap["&" + varNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
					}
				}
			}
		}


        #endregion

        #region IVariablesGenerator Implementation

        /// <summary>
        /// It yields at most one variable, and only for the Variable source, registered under the
        /// id "Variable" that the class's VariableDef declares.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Jalnora.Genexus.Common.Variable varDef = new Genexus.Common.Variable(varPart);

                // Every BasedOn kind other than Domain is loaded as an attribute, and the as-cast
                // leaves the type unset if the object is of another kind.
                if(BasedOn.BasedOn == BasedOnType.Domain)
                    varDef.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                else
				    varDef.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

                yield return new FormVariable(varDef, "Variable");
			}
		}
		#endregion

		#region WorkWithForWebBuilder Methods
		/// <summary>
		/// An attribute is picked by the slot's preferences in a fixed order: primary key,
		/// description attribute, image attribute, then domain matches; the first non-null result
		/// wins.
		/// </summary>
		internal void InferPropertiesFromDatasource(ObjectDesigner.AbstractAttribute pkAtt, ObjectDesigner.AbstractAttribute datt, ObjectDesigner.AbstractAttribute iatt, List<ObjectDesigner.AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			ObjectDesigner.AbstractAttribute att = null;

            if (varDefinition.PreferPrimaryKey)
			{
				att = pkAtt;
				// SelectedKey is set whenever the primary key is preferred, even when pkAtt is
				// null and a later preference supplies the attribute.
				this.SelectedKey = true;
			}

            if (att == null && varDefinition.PreferDescriptionAttribute)
                att = datt;

            if (att == null && varDefinition.PreferImageAttribute)
				att = iatt;

            if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
                // The first domain pass matches attributes whose own BasedOn key equals the
                // preferred domain.
                att = candidateAttributes.FirstOrDefault(t => t.BasedOn?.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}
            if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                // The second pass looks one level deeper, loading each attribute's BasedOn object
                // and comparing the domain that object is based on.
                att = candidateAttributes.FirstOrDefault(t =>
                {
                    Jalnora.Genexus.Common.IDomainTypedObject typedObject = t.BasedOn != null ? KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as Jalnora.Genexus.Common.IDomainTypedObject : null;

                    return typedObject != null && typedObject.DomainBasedOn != null && typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                });
            }
            

			if (att != null)
			{
				// The chosen attribute fills the name, field, BasedOn and Attribute reference;
				// without a match only the candidate name is set, to the source's enum name such
				// as "Variable".
				CandidateInternalName = att.Name;
                Field = att.Name;
				BasedOn = att.BasedOn;
                Attribute = new KBObjectReference(att.BasedOn.ObjKey);
			}
			else
			{
				CandidateInternalName = Source.ToString();
			}
		}
		#endregion

		/// <summary>
		/// It returns false only when Include is false and the slot is optional, which is the same
		/// rule validation and the transformations use.
		/// </summary>
		private bool WillBeIncluded()
		{
			if (this.Include == false)
			{
                if (((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional == true)
				{
					return false;
				}
			}

			return true;
		}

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
		/// This is the name of the variable registered under the id "Variable", and validation
		/// requires it to match ^[A-Za-z0-9_]+$.
		/// </summary>
		public string VariableName
		{
			get
			{
				return this.GetVariableNameFromId("Variable");
			}
		}

        #region IGridVariableNode Members

        string IGridVariableNode.InternalName
        {
            get { return InternalName; }
        }

        /// <summary>
        /// It builds initialization lines for the enclosing grid. With VariableName "Price", a data
        /// provider grid whose item variable is "Item" gives "&amp;Price = &amp;Item.Price", and a
        /// transaction grid based on attribute ProductPrice gives "&amp;Price = ProductPrice".
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder text = new StringBuilder();

            if (GridType == GridType_Enum.DataProviderGrid)
            {
                if(this.LoadFromDataProvider)
                    text.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
            }
            else if (GridType == GridType_Enum.TransactionGrid)
            {
                // The assignment is emitted only for a BasedOn attribute with LoadFromAttribute
                // on; any other grid type yields an empty string.
                if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                    text.AppendLine(string.Format("&{0} = {1}", VariableName, new KBObjectReference(BasedOn.ObjKey).GetName(FormDesignerPart.Model)));
            }

            return text.ToString();
        }

        #endregion

        bool IValidateNode.IsValid()
        {
            return base.IsValid();
        }

        public override int GetHelpPageId()
        {
            return 20899;
        }
	}
}
