/*
 * A designer node that fills one named slot of a layout definition with an attribute, a plain
 * variable or a field of an SDT, keeping every setting in the node's property bag through
 * GetPropertyValue and SetPropertyValue. The Source property steers most behaviour: which
 * properties are shown (IsVisibleProperty), which defaults are computed (GetDefaultValue), which
 * checks run (InternalValidateData) and what text GetAttributeValue produces. During generation,
 * AddControlsToTransformationMap maps the slot's placeholder variable to the chosen value, and
 * ApplyTransformation rewrites or removes the matching layout XML nodes. Each of these finds the
 * slot's LayoutDefinitionVariableNode by matching its InternalName to LayoutSlotName, and that
 * definition's Optional flag combined with Include decides whether the slot is kept. GetVariables
 * and InitializeGridVariable supply the local variable and its grid load code when Source is
 * Variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;
using System.Xml;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using System.ComponentModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Helpers.Language;
using Artech.Architecture.Common;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The icon keys NOT_INCLUDED_VAR and NOT_INCLUDED_ATT declared here are the values ImageName
	/// returns for a slot that will be left out.
	/// </summary>
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, ImageProperties = "Source:Include",
		CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.Local, "{InternalName}", true)]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty,
		INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the caption from Source, then appends the slot name in parentheses when there is
		/// one. For example, Source SDT with an SDT named Customer, FieldSpecifier "Name" and slot
		/// "Title" gives "Customer.Name (Title)", while an excluded node in the same slot shows
		/// "Not Included (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption;

				if (!Include)
				{
					caption = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							caption = Attribute != null ? Attribute.GetName(FormDesignerPart.Model) : "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							caption = InternalName;
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Falls back to the base caption when the SDT reference, its name or
							// FieldSpecifier is missing, so a partly configured node still shows a
							// caption.
							if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
								caption = base.InternalCaption;
							else
								caption = String.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							break;
						default:
							caption = InternalName;
							break;
					}
				}

				if (string.IsNullOrEmpty(LayoutSlotName))
					return caption;

                return caption + " (" + LayoutSlotName + ")";
            }
		}

		/// <summary>
		/// SDT nodes always get the SDT icon; Attribute and Variable nodes switch to the
		/// not-included icons only when WillBeIncluded is false, that is, when the slot is optional
		/// and Include is off.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return (WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT");
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						return (WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR");
				}
			}
		}

		/// <summary>
		/// Key that ties this node to its slot definition; every lookup of the
		/// LayoutDefinitionVariableNode matches this value against the definition's InternalName.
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
		/// Only meaningful for optional slots: IsVisibleProperty hides it when a matching slot
		/// definition exists and is not optional, and in that case the slot is kept whatever this
		/// holds.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public String Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// InferPropertiesFromDatasource sets this to true when the slot prefers the primary key;
		/// IsVisibleProperty shows it only when the node sits under a grid.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [Description("Include In Selection Key")]
        public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		#region Source:SDT properties
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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
		/// Its default is derived from Field in GetDefaultValue, prefixed by the path that
		/// SDTHandlingHelper reports.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}
		#endregion

		#region HarcodedValue properties

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}
		#endregion

		#region Source:Attribute
		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}
		#endregion

		#region INodePropertyIsVisible Members

		/// <summary>
		/// Decides per property name whether the property grid shows it; any name not listed is
		/// visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Include":
					// The parent is cast to LayoutContentNode to reach the slot definitions;
					// Include is shown when no definition matches the slot or the matching one is
					// optional.
					LayoutDefinitionVariableNode lNode = (LayoutDefinitionVariableNode)
						(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));
					return lNode == null || lNode.Optional;
				// LoadFromAttribute is offered only for a variable based on an attribute inside a
				// grid without a data provider; LoadFromDataProvider below needs a grid that has
				// one, so at most one of the two is visible.
				case "LoadFromAttribute":
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						// Reads BasedOn from the bag passed in rather than from the node's own
						// property.
						BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
							return false;

						BaseGridNode grid = GetParent<BaseGridNode>();
						return grid != null && grid.DataProvider == null;
					}
					return false;
				case "LoadFromDataProvider":
					if (Source != DynamicLayoutVariableSourceEnum.Variable)
						return false;
					
					BaseGridNode gridNode = GetParent<BaseGridNode>();
					return gridNode != null && gridNode.DataProvider != null;
				case "SelectedKey":
					return GetParent<BaseGridNode>() != null;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SDT":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "VariableName":
				case "BasedOn":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				default:
					return true;
			}
		}

		#endregion

		#region INodeGetDefaultValue

		/// <summary>
		/// Returns true only when a non-null default was produced; the boolean cases always return
		/// true because the boxed bool is never null, while Description for an SDT source yields
		/// null and so reports no default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Source":
					// The default source comes from the parent content node, so new nodes follow
					// their container's setting.
					value = ((LayoutContentNode)this.Parent).DefaultSource;
					break;
				case "Description":
					DynamicLayoutVariableSourceEnum source = Source;
					if (source == DynamicLayoutVariableSourceEnum.Attribute)
						value = GetDefaultDescriptionForAttribute(properties);
					else if (source == DynamicLayoutVariableSourceEnum.Variable)
						value = GetDefaultDescriptionForVariable(properties);
					else
						value = null;
					break;
				case "SDT":
					KBObjectReference objReference = null;
					string propertyString = null;
					// The helper fills both outputs; only the SDT reference is used here.
					SDTHandlingHelper.GetSDTReference(this, out objReference, out propertyString);
					value = objReference;
					break;
				case "FieldSpecifier":
					KBObjectReference sdt;
					string field;
					SDTHandlingHelper.GetSDTReference(this, out sdt, out field);
					// For example, a helper field "Items" with Field "Name" gives "Items.Name"; an
					// empty helper field gives just "Name".
					value = (!string.IsNullOrEmpty(field) ? field + "." + Field : Field);
					break;
				case "LoadFromDataProvider":
					BaseGridNode baseGridNode = GetParent<BaseGridNode>();
					value = baseGridNode != null && baseGridNode.DataProvider != null;
					break;
				// Defaults to true only under a grid that has a base transaction; visibility of
				// this property is decided separately in IsVisibleProperty from the grid's data
				// provider.
				case "LoadFromAttribute":
					BaseGridNode gridNode = GetParent<BaseGridNode>();
					value = gridNode != null && gridNode.BaseTrn != null;
					break;
				default:
					value = null;
					break;
			}

			return (value != null);
		}

		/// <summary>
		/// Uses the referenced attribute's contextual title; without an attribute it falls back to
		/// the singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attr = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attr != null)
				return (attr.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;

			string internalName = properties.GetPropertyValue<string>("InternalName");
			return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(internalName);
		}

		/// <summary>
		/// An attribute-based variable takes that attribute's contextual title. Otherwise the
		/// singular form of InternalName gets a space wherever a lowercase letter meets an
		/// uppercase one, so "CustomerName" becomes "Customer Name", and an empty name yields an
		/// empty string.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;

			if ((properties.GetPropertyValue<BasedOnReference>("BasedOn") != null) &&
				(properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute))
				value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				value = string.Empty;
			else
				value = System.Text.RegularExpressions.Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", "$1 $2");
			return value;
		}

		#endregion

		/// <summary>
		/// When the node is excluded, checks run only if the slot is not optional, so an excluded
		/// optional slot always passes. Each Source requires its own setting, and the first failure
		/// adds one error positioned at this node and returns false.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool validate = true;
			if (!Include)
			{
				LayoutDefinitionVariableNode lNode = (LayoutDefinitionVariableNode)
					(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));
				validate = !lNode.Optional;
			}

			if (validate)
			{
				DynamicLayoutVariableSourceEnum variableSource = this.Source;
				switch (variableSource)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (Attribute == null)
						{
							output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, this.Parent.InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						if (BasedOn == null)
						{
							output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, this.Parent.InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						// Only ASCII letters, digits and underscores are accepted, so "Total_2"
						// passes while "Total Amount" fails.
						if (!System.Text.RegularExpressions.Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
						{
							output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, this.Parent.InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						if (string.IsNullOrEmpty(this.FieldSpecifier))
						{
							output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, this.Parent.InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
				}
			}

            return true;
		}

        /// <summary>
        /// Either removes every XML node matched by the slot's XPath (optional slot, Include off)
        /// or rewrites each match's attribute value, label caption and, for SDT sources, field
        /// specifier, adding every rewritten node to modifiedNodes.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, System.Xml.XmlNode layoutRoot, LayoutSize s)
        {
			LayoutDefinitionVariableNode varDefinitionNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));

			if (varDefinitionNode.Optional && !this.Include)
			{
				// Matches are collected first and removed in a second pass, so no node is removed
				// while the SelectNodes result is being enumerated.
				List<XmlNode> variableNodes = new List<XmlNode>();
				foreach (XmlNode node in xml.SelectNodes(varDefinitionNode.VariableXpathSearchExpression))
				{
					variableNodes.Add(node);
				}

				foreach (XmlNode node in variableNodes)
				{
					node.ParentNode.RemoveChild(node);
				}
			}
			else
			{
				foreach (XmlNode node in xml.SelectNodes(varDefinitionNode.VariableXpathSearchExpression))
				{
					// Overwrites the existing "attribute" XML attribute, for example with "&Total"
					// for a variable or an attribute name for an attribute source.
					node.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(node, "labelCaption", this.Description);

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						SDLayoutHelper.SetProperty(node, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier));
					}
					modifiedNodes.Add(node);
				}
			}
		}

		/// <summary>
		/// Throws when no SDT-defining node is found for this node; otherwise the helper builds the
		/// SDT variable name from the defining node.
		/// </summary>
		public string GetSDTVariableName()
		{
			var lSDTDefinerNodeCandidate = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (lSDTDefinerNodeCandidate == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, Field));
			}

			string lSdtVariableName = SDTHandlingHelper.GetSDTVariableName_recursive(lSDTDefinerNodeCandidate);
			return lSdtVariableName;
		}

		/// <summary>
		/// An attribute source yields the attribute's name, a variable source "&amp;" plus the
		/// local variable name (e.g. "&amp;Total"), and an SDT source "&amp;" plus the SDT variable
		/// name; any other source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string value;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					value = Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					value = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					value = "&" + GetSDTVariableName();
					break;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}
			return value;
		}

		/// <summary>
		/// Maps the slot's placeholder variable, "&amp;" plus the definition's variable name, to
		/// this node's value; nothing is recorded for an optional slot that is excluded.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode varDefinitionNode = (LayoutDefinitionVariableNode)
				layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));

			if (!varDefinitionNode.Optional || this.Include)
			{
				if ((Source == DynamicLayoutVariableSourceEnum.Attribute) || (Source == DynamicLayoutVariableSourceEnum.Variable))
					variableNameMap["&" + varDefinitionNode.GetVariableNameFromId("Variable")] = GetAttributeValue();
				else
				{
                    // Under a grid the helper turns the SDT variable into a current-item
                    // expression; otherwise the field is appended directly, so "&Item" with
                    // FieldSpecifier "Name" maps to "&Item.Name".
                    if (Parent.Parent is BaseGridNode)
                    {
                        SDT sdt = (SDT.GetKBObject(Model) as SDT);
						variableNameMap["&" + varDefinitionNode.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(), sdt, FieldSpecifier);
                    }
                    else
						variableNameMap["&" + varDefinitionNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
                }
			}
		}

		/// <summary>
		/// Yields at most one variable and only for a Variable source, registered under the id
		/// "Variable". A domain-based BasedOn sets DomainBasedOn; any other BasedOn type is looked
		/// up as an attribute.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
        {
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
                Jalnora.Genexus.Common.Variable newVariable = new Jalnora.Genexus.Common.Variable(varPart);
                
                if (BasedOn.BasedOn == BasedOnType.Domain)
					((Jalnora.Genexus.Common.Variable)newVariable).DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                else
					((Jalnora.Genexus.Common.Variable)newVariable).AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

                yield return new FormVariable(newVariable, "Variable");
			}
			yield break;
        }

		/// <summary>
		/// Picks an attribute in a fixed order of preference: primary key, description attribute,
		/// image attribute, then an attribute matching the preferred domain; the first non-null
		/// choice wins. SelectedKey is set as soon as the primary key is preferred, even when pkAtt
		/// is null.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute attr = null;

			if (varDefinition.PreferPrimaryKey)
			{
				attr = pkAtt;
                SelectedKey = true;
			}
			if ((attr == null) && varDefinition.PreferDescriptionAttribute)
				attr = datt;
			if ((attr == null) && varDefinition.PreferImageAttribute)
				attr = iatt;
			// First domain pass compares each candidate's BasedOn key directly with the preferred
			// domain key.
			if ((attr == null) && varDefinition.PreferAttributesBasedOnDomain != null)
				attr = candidateAttributes.FirstOrDefault(t => (t.BasedOn != null ? t.BasedOn.ObjKey : null) == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			// Second domain pass loads the object each candidate is based on and compares that
			// object's own domain, catching attributes based on something typed by the domain.
			if ((attr == null) && varDefinition.PreferAttributesBasedOnDomain != null)
				attr = candidateAttributes.FirstOrDefault(t =>
				{
					IDomainTypedObject typedObject = (t.BasedOn != null ? KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject : null);
					return (typedObject != null) && (typedObject.DomainBasedOn != null) && (typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
				});

			// The chosen attribute supplies the name, Field and BasedOn, and Attribute is built
			// from its BasedOn key; with no match the candidate name is the Source name, such as
			// "Variable".
			if (attr != null)
			{
				CandidateInternalName = attr.Name;
				Field = attr.Name;
				BasedOn = attr.BasedOn;
				Attribute = new KBObjectReference(attr.BasedOn.ObjKey);
			}
			else
			{
				CandidateInternalName = Source.ToString();
			}
		}

		/// <summary>
		/// True when Include is set or the slot's definition is not optional; the same lookup by
		/// LayoutSlotName as in IsVisibleProperty.
		/// </summary>
		private bool WillBeIncluded()
		{
			return this.Include
				|| !((LayoutDefinitionVariableNode)
				(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName))).Optional;
		}

		#region IGridVariableNode implementation

		/// <summary>
		/// These grid members return fixed values: this node is never shown in the selected grid
		/// and supplies no selected or key variable names.
		/// </summary>
		public bool ShowInSelectedGrid
		{
			get
			{
				return false;
			}
		}
		public string SelectedVariableName
		{
			get
			{
				return null;
			}
		}
		public string GridKeyVariableName
		{
			get
			{
				return null;
			}
		}
		/// <summary>
		/// Name of the local variable declared under the "Variable" id.
		/// </summary>
		public string VariableName
		{
			get 
			{ 
				return GetVariableNameFromId("Variable");
			}
		}
		/// <summary>
		/// Returns at most one assignment line, otherwise an empty string. For a variable "Total"
		/// in a data-provider grid whose item variable is "Item", it yields "&amp;Total =
		/// &amp;Item.Total"; in a transaction grid with an attribute-based variable on
		/// CustomerName, "&amp;Total = CustomerName".
		/// </summary>
		public String InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sbCode = new StringBuilder();
			if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sbCode.AppendLine(String.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			else if (GridType == GridType_Enum.TransactionGrid && LoadFromAttribute && BasedOn.BasedOn == BasedOnType.Attribute)
			{
				KBObjectReference attribute = new KBObjectReference(this.BasedOn.ObjKey);
				sbCode.AppendLine(String.Format("&{0} = {1}", this.VariableName, attribute.GetName(FormDesignerPart.Model)));
			}

			return sbCode.ToString();
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// Explicit implementation so the grid interface sees the node's own InternalName.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}

		/// <summary>
		/// Forwards the validation interface to the base IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return IsValid();
		}
	}
}
