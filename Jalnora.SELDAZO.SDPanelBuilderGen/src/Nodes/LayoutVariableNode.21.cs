/*
 * Models one variable slot of a dynamic SD panel layout, filled from an attribute, a generated
 * variable or an SDT field according to Source. Accessors read and write the node's property bag,
 * while IsVisibleProperty and GetDefaultValue derive visibility and defaults from Source, the
 * parent LayoutContentNode and any enclosing BaseGridNode. Most members first find the
 * LayoutDefinitionVariableNode whose InternalName equals LayoutSlotName, and that slot's Optional
 * flag with Include decides whether the slot is kept. At generation, InternalValidateData checks
 * the source, ApplyTransformation rewrites or removes layout XML, AddControlsToTransformationMap
 * maps template variables, and GetVariables and InitializeGridVariable declare and load the
 * variable.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Xml;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Diagnostics;
	using Artech.Common.Helpers.Language;
	using Artech.Common.Properties;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;

	using LanviRa.Resources;

	/// <summary>
	/// The NOT_INCLUDED_VAR and NOT_INCLUDED_ATT keys are the names ImageName returns for excluded
	/// slots. The "Variable" id declared below is the one that GetVariableNameFromId and
	/// GetVariables use.
	/// </summary>
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Variable", VariableVisibilityType_Enum.Public, "{InternalName}", true)]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		public override string InternalCaption
		{
			get
			{
				// Builds the tree caption from the active source and appends the slot name. For
				// example, attribute CustomerName in slot Title shows as "CustomerName (Title)",
				// and an excluded slot shows as "Not Included (Title)".
				string v;
				DynamicLayoutVariableSourceEnum source;
				if (this.Include)
				{
					switch (source = this.Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:	v = this.Attribute != null ? this.Attribute.GetName(this.FormDesignerPart.Model) : "Attribute";	break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Falls back to the base caption unless both an SDT name and a field
							// specifier exist, so a half-configured SDT slot never shows a
							// dangling "Name." caption.
							if (this.SDT == null || string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) || string.IsNullOrEmpty(this.FieldSpecifier))
								v = base.InternalCaption;
							else
								v = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
						default:									v = this.InternalName;				break;
					}
				}
				else
				{
    				v = "Not Included";
				}

				if (!string.IsNullOrEmpty(this.LayoutSlotName)) return v + " (" + this.LayoutSlotName + ")";

				return v;
			}
		}

		public override string ImageName
		{
			get
			{
				// SDT slots always use one icon, whether or not they are included; only attribute
				// and variable slots switch to the "not included" icons.
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:	return this.WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.SDT:		return "SDTVariable";
				}

	    		return this.WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
			}
		}

		/// <summary>
		/// Matched against LayoutDefinitionVariableNode.InternalName to find the slot definition.
		/// An empty or unmatched name leaves most slot lookups in this class with no definition.
		/// </summary>
		[ReadOnly(true)]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return this.GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// When false, the slot's XML is removed during transformation, but only if the slot
		/// definition is optional; required slots are still filled.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get { return this.GetPropertyValue<bool>("Include"); }
			set { this.SetPropertyValue("Include", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return this.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { this.SetPropertyValue("Source", value); }
		}

		[System.ComponentModel.Description("Include In Selection Key")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[NodePropertyDefinition]
		public bool SelectedKey
		{
			get { return this.GetPropertyValue<bool>("SelectedKey"); }
			set { this.SetPropertyValue("SelectedKey", value); }
		}

		[Category("SDT Definition")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference SDT
		{
			get { return this.GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		public string Field
		{
			get { return this.GetPropertyValue<string>("Field"); }
			set { this.SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Holds the dotted path inside the SDT that is used in captions, validation and the
		/// layout's fieldSpecifier property. Its default is built from Field by GetDefaultValue.
		/// </summary>
		[ReadOnly(true)]
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			get { return this.GetPropertyValue<string>("FieldSpecifier"); }
			set { this.SetPropertyValue("FieldSpecifier", value); }
		}

                [NodePropertyDefinition()]
                [Category("Variable Definition")]
                [BaseDesignerNodeVisibleResolver("Source")]
		public BasedOnReference BasedOn
		{
			get { return this.GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		public bool LoadFromAttribute
		{
			get { return this.GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromDataProvider
		{
			get { return this.GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}

		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		public KBObjectReference Attribute
		{
			get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Looked up once, because the grid-related cases below depend on whether the node sits
			// inside a grid and on that grid's data provider.
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "Attribute":
					return this.Source == DynamicLayoutVariableSourceEnum.Attribute;

				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return this.Source == DynamicLayoutVariableSourceEnum.SDT;

				case "BasedOn":
				case "VariableName":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;

				case "LoadFromAttribute":
					if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
						return false;

					// BasedOn is read from the supplied property bag rather than from this node,
					// so the check reflects the values being edited.
					BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute) return false;

					// Loading from the attribute and loading from the data provider are mutually
					// exclusive in the grid: only one of them is shown, depending on whether the
					// grid has a DataProvider.
					return gridNode != null && gridNode.DataProvider == null;

				case "LoadFromDataProvider":
					if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
                        return false;

					if (gridNode == null) return false;

					return gridNode.DataProvider != null;

				case "SelectedKey":
					return gridNode != null;

				case "Include":
					// Include is editable only for optional slots; if no slot definition matches
					// LayoutSlotName, the property stays visible.
					var layoutDefinitionVariable = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
						n => string.Equals(n.InternalName, this.LayoutSlotName));

					if (layoutDefinitionVariable == null) return true;

					return layoutDefinitionVariable.Optional;
			}

			return true;
		}


		/// <summary>
		/// Returns true only when value holds a usable default; unknown property names leave value
		/// null and return false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			string internalName;
			KBObjectReference sdtRef;
			value = null;
			switch (propertyName)
			{
				case "Description":
					// The enum's zero value takes the attribute-based description and Variable
					// takes the variable-based one; an SDT source gets no default description.
					if (this.Source == 0)
						value = this.GetDefaultDescriptionForAttribute(properties);
					else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
						value = this.GetDefaultDescriptionForVariable(properties);
					return value != null;

				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					return value != null;

				case "SDT":
					// Only the SDT reference is used here; the internal name is discarded.
					SDTHandlingHelper.GetSDTReference(this, out sdtRef, out internalName);
					value = sdtRef;
					return value != null;

				case "FieldSpecifier":
					SDTHandlingHelper.GetSDTReference(this, out sdtRef, out internalName);
					// Prefixes Field with the SDT internal name when there is one. For example,
					// internal name "Items" with Field "Name" gives "Items.Name", while an empty
					// internal name gives just "Name".
					if (string.IsNullOrEmpty(internalName))
						value = this.Field;
					else
						value = string.Format("{0}.{1}", internalName, this.Field);
					return value != null;

				case "LoadFromDataProvider":
				{
					BaseGridNode gridNode = this.GetParent<BaseGridNode>();
					// The boxed bool is never null, so this case always reports a default: true
					// only inside a grid with a data provider.
					value = gridNode != null && gridNode.DataProvider != null;
                    return value != null;
				}

				case "LoadFromAttribute":
                {
                    BaseGridNode gridNode = this.GetParent<BaseGridNode>();
					// As above, always reports a default: true only inside a grid that has a base
					// transaction.
					value = gridNode != null && gridNode.BaseTrn != null;
                    return value != null;
				}
			}

			return false;
		}

		/// <summary>
		/// Uses the referenced attribute's contextual title when an attribute is set, otherwise the
		/// singular form of the node's InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference basedOnRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (basedOnRef != null)
				return (basedOnRef.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;

			// Default:
			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value = null;

			// An attribute-based variable takes the attribute's contextual title. Otherwise
			// InternalName is singularized and split at each lowercase-to-uppercase boundary, so a
			// singular form "CustomerName" becomes "Customer Name". With no name, the result is an
			// empty string, never null.
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", @"$1 $2");
			}
			else
			{
				value = string.Empty;
			}

			return value;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// An excluded slot is still validated when its definition is required; an excluded
			// optional slot, or one with no matching definition, skips all checks.
			bool mustValidate = true;
			if (!this.Include)
			{
				var slotDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => string.Equals(n.InternalName, this.LayoutSlotName));
				mustValidate = slotDefinition != null && !slotDefinition.Optional;
			}

			if (mustValidate)
			{
				DynamicLayoutVariableSourceEnum elementSource;
				// Each source has a single required setting, and the method returns at the first
				// failure, so one call adds at most one error.
				switch (elementSource = this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (this.Attribute == null)
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;

					case DynamicLayoutVariableSourceEnum.Variable:
						if (this.BasedOn == null)
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}

						// The generated variable name must be nonempty and use only ASCII letters,
						// digits and underscores. For example, "Customer_Id2" passes and "Customer
						// Id" fails.
						if (!Regex.IsMatch(this.VariableName, @"^[A-Za-z0-9_]+$"))
						{
						        output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
 							return false;
						}
						break;

					case DynamicLayoutVariableSourceEnum.SDT:
						if (string.IsNullOrEmpty(this.FieldSpecifier))
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
				}
			}

			return true;
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			// The slot definition's VariableXpathSearchExpression selects every layout XML node
			// that belongs to this slot.
			LayoutDefinitionVariableNode definerVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => string.Equals(n.InternalName, this.LayoutSlotName));
			if (definerVariableNode.Optional && !this.Include)
			{
				// Matches are collected first so that the document is not changed while the XPath
				// result is still being enumerated.
				List<XmlNode> toRemove = new List<XmlNode>();
				foreach (XmlNode x in xml.SelectNodes(definerVariableNode.VariableXpathSearchExpression))
				{
					toRemove.Add(x);
				}

				foreach (XmlNode x in toRemove)
				{
					x.ParentNode.RemoveChild(x);
				}
			}
			else
			{
				// Required slots and included optional slots are filled in: the "attribute" XML
				// attribute gets the bound name or variable, and labelCaption gets Description.
				// Every rewritten node is added to modifiedNodes for the caller.
				foreach (XmlNode varNode in xml.SelectNodes(definerVariableNode.VariableXpathSearchExpression))
				{
					varNode.Attributes["attribute"].Value = this.GetAttributeValue();

					SDLayoutHelper.SetProperty(varNode, "labelCaption", this.Description);

					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						// Only SDT slots need a fieldSpecifier, resolved against the referenced
						// SDT.
						SDLayoutHelper.SetProperty(varNode, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
					}

					modifiedNodes.Add(varNode);
				}
			}
		}

		/// <summary>
		/// Resolves the enclosing SDT definer node and derives the variable name from it. A node
		/// outside an SDT section throws, naming this node's Field.
		/// </summary>
		public string GetSDTVariableName()
		{
			var sdt = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdt == null)
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			}

			return SDTHandlingHelper.GetSDTVariableName_recursive(sdt);
		}

		/// <summary>
		/// Produces the value written into the layout: a plain attribute name, or "&amp;" plus a
		/// variable name. For example, a variable named Customer gives "&amp;Customer". Any other
		/// Source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string variableName;
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					variableName = this.Attribute.GetName(this.FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					variableName = "&" + this.GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					variableName = "&" + this.GetSDTVariableName();
					break;
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}

			return variableName;
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			var definerVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => string.Equals(n.InternalName, this.LayoutSlotName));
			// Only kept slots contribute to the map. The key is the template's variable, "&" plus
			// the definer's generated name, and assigning through the indexer overwrites any
			// earlier entry for the same key.
			if (!definerVariableNode.Optional || this.Include)
			{
				if (this.Source == 0 || this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap["&" + definerVariableNode.GetVariableNameFromId("Variable")] = this.GetAttributeValue();
				}
				else
				{
					// Inside a grid, the SDT value is expressed through the current-item
					// expression. Elsewhere it is the variable plus the specifier, so "&Items"
					// with specifier "Item.Name" maps to "&Items.Item.Name".
					if (this.Parent.Parent is BaseGridNode)
					{
						Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.SDT;
						variableNameMap["&" + definerVariableNode.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(this.GetAttributeValue(), sdt, this.FieldSpecifier);
					}
					else
					{
        					variableNameMap["&" + definerVariableNode.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + "." + this.FieldSpecifier;
					}
				}
			}
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Only Variable slots declare a variable: exactly one, under the "Variable" id. It is
			// typed from BasedOn as either a domain or an attribute.
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
					variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
				else
					variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

				yield return new FormVariable(variable, "Variable");
			}
		}

		/// <summary>
		/// Picks an attribute for the slot by the definition's preferences, in fixed order: primary
		/// key, description attribute, image attribute, an attribute whose BasedOn key equals the
		/// preferred domain, then one whose BasedOn object is itself based on that domain. The
		/// first non-null choice wins.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute selectedAtt = null;
			if (varDefinition.PreferPrimaryKey)
			{
				selectedAtt = pkAtt;
				// SelectedKey is set whenever the definition prefers the primary key, even if
				// pkAtt is null and a later preference supplies the attribute.
				this.SelectedKey = true;
			}

			if (selectedAtt == null && varDefinition.PreferDescriptionAttribute)
				selectedAtt = datt;

			if (selectedAtt == null && varDefinition.PreferImageAttribute)
				selectedAtt = iatt;

			if (selectedAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				selectedAtt = candidateAttributes.FirstOrDefault(t => (t.BasedOn != null ? t.BasedOn.ObjKey : null) == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}

			if (selectedAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				selectedAtt = candidateAttributes.FirstOrDefault(t =>
				{
					Jalnora.Genexus.Common.IDomainTypedObject typedObject = t.BasedOn != null ? KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as Jalnora.Genexus.Common.IDomainTypedObject : null;
					if (typedObject == null || typedObject.DomainBasedOn == null)
						return false;

					return typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}

			// A chosen attribute sets the candidate name, Field, BasedOn and an Attribute
			// reference to BasedOn's key (null when it has no BasedOn).
			if (selectedAtt != null)
			{
				this.CandidateInternalName = selectedAtt.Name;
				this.Field = selectedAtt.Name;
				this.BasedOn = selectedAtt.BasedOn;
				this.Attribute = selectedAtt.BasedOn != null ? new KBObjectReference(selectedAtt.BasedOn.ObjKey) : null;
				return;
			}

			// With no match, the candidate name falls back to the Source enum's name, for example
			// "Variable".
			this.CandidateInternalName = this.Source.ToString();
		}

		/// <summary>
		/// True when the slot is included or its definition is required; used to choose between the
		/// normal and "not included" icons.
		/// </summary>
		private bool WillBeIncluded()
		{
			return this.Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => string.Equals(n.InternalName, this.LayoutSlotName))).Optional;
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
		/// The generated name of the variable declared under the "Variable" id, without the leading
		/// "&amp;".
		/// </summary>
		public string VariableName
		{
			get { return this.GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Emits at most one assignment line. For the zero grid type, it assigns the attribute to
		/// an attribute-based variable when LoadFromAttribute is set. For a data provider grid, it
		/// copies the same-named member of the provider item, so Price with item variable DPItem
		/// gives "&amp;Price = &amp;DPItem.Price". Every other grid type returns an empty string.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder code = new StringBuilder();
			if (GridType == 0)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
				{
					KBObjectReference attRef = new KBObjectReference(this.BasedOn.ObjKey);
					code.AppendLine(string.Format("&{0} = {1}", this.VariableName, attRef.GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider)
				{
					code.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}

			return code.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}

		/// <summary>
		/// The explicit interface implementation forwards to the base node's IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}
	}
}
