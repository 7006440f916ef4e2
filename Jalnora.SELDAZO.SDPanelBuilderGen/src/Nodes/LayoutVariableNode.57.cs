/*
 * Fills one named variable slot of a dynamic layout with an attribute, a variable or an SDT field,
 * and carries that choice into the generated panel. Its settings live in the node property bag,
 * and the resolver attributes call IsVisibleProperty and GetDefaultValue to decide which settings
 * show and what defaults they take. At generation time, AddControlsToTransformationMap maps the
 * slot's placeholder variable to the chosen source, and ApplyTransformation rewrites or removes
 * the XML nodes that the slot definition's XPath selects. Every lookup finds the slot definition
 * as the layout definition child whose InternalName equals LayoutSlotName. A slot is dropped only
 * when that definition is Optional and Include is false.
 */
using System;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Xml;
using System.Collections.Generic;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using GarmeLin.WorkWithDevices;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.NodeGenerators;
using System.Text;
using Artech.Common.Helpers.Language;
using System.Text.RegularExpressions;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.External, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// An excluded node shows "Not Included". Otherwise the caption is the attribute name (or
		/// the literal "Attribute"), "SdtName.FieldSpecifier" when both parts are non-empty (else
		/// the base caption), or the internal name. The slot name is then appended in parentheses,
		/// e.g. "CustomerName (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string str;
				if (!Include)
				{
					str = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute: str = Attribute != null ? Attribute.GetName(FormDesignerPart.Model) : "Attribute"; break;
						case DynamicLayoutVariableSourceEnum.SDT: str = (SDT == null || String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || String.IsNullOrEmpty(FieldSpecifier)) ? base.InternalCaption : string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier); break;
						case DynamicLayoutVariableSourceEnum.Variable:
						default: str = this.InternalName; break;
					}
				}
				return String.IsNullOrEmpty(LayoutSlotName) ? str : $"{str} ({LayoutSlotName})";
			}
		}

		/// <summary>
		/// SDT sources always use the SDT icon, even when excluded; attributes and variables switch
		/// to the NOT_INCLUDED icons declared above when WillBeIncluded is false.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT: return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Attribute: return WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
					default: return WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
				}
			}
		}

		/// <summary>
		/// Ties this node to its slot definition; the Include and SelectedKey visibility resolvers
		/// are keyed on it as well.
		/// </summary>
		[ReadOnly(true), NodePropertyDefinition, DefaultValue("")]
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
		/// Only consulted for optional slots: WillBeIncluded and the generation methods treat a
		/// non-optional slot as included whatever this flag says.
		/// </summary>
		[DefaultValue(true), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("LayoutSlotName")]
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

		[NodePropertyDefinition,  BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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
		/// Defaults from the parent content node's DefaultSource and decides which of the SDT,
		/// Attribute and Variable property groups IsVisibleProperty shows.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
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

		[Description("Include In Selection Key"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("LayoutSlotName"), DefaultValue(false)]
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

		[Category("SDT Definition"), ReadOnly(true), NodePropertyDefinition(NotNull = true), BaseDesignerNodeVisibleResolver("Source"), KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT)), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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

		[Category("SDT Definition"), NodePropertyDefinition(NotNull = true), BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			get
			{
				return GetPropertyValue<string>("Field");
			}
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Defaults from Field, prefixed with the SDT specifier when one exists, e.g. specifier
		/// "Items" and Field "Name" give "Items.Name".
		/// </summary>
		[Category("SDT Definition"), ReadOnly(true), NodePropertyDefinition(NotNull = true), BaseDesignerNodeVisibleResolver("Source"), BaseDesignerNodeDefaultValueResolver("Field")]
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

		[Category("Variable Definition"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Source")]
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

		[Category("Variable Definition"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Source"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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

		[Category("Variable Definition"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Source"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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

		[Category("Attribute Definition"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Source"), KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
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
		/// Any property not named in the switch stays visible. The grid ancestor may be null, which
		/// hides SelectedKey and both Load flags.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			var parent = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "Field":
				case "FieldSpecifier":
				case "SDT":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "Include":
					// Include is shown when no slot definition matches LayoutSlotName or the
					// matching one is optional; the cast assumes the parent is a
					// LayoutContentNode.
					var definitionVariableNode = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
					return definitionVariableNode == null || definitionVariableNode.Optional;
				case "SelectedKey":
					return parent != null;
				case "LoadFromAttribute":
					// LoadFromAttribute and LoadFromDataProvider are shown in opposite cases,
					// depending on whether the grid ancestor has a data provider, so at most one
					// is visible at a time.
					return Source == DynamicLayoutVariableSourceEnum.Variable && propertyBag.GetPropertyValue<BasedOnReference>("BasedOn")?.BasedOn == BasedOnType.Attribute && parent != null && parent.DataProvider == null;
				case "LoadFromDataProvider":
					return Source == DynamicLayoutVariableSourceEnum.Variable && parent != null && parent.DataProvider != null;
				case "BasedOn":
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				default:
					return true;
			}
		}
		
		/// <summary>
		/// Returns true when a default was produced. Description gets a default only for Attribute
		/// and Variable sources; an SDT source leaves value null, so the method returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Description":
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							value = this.GetDefaultDescriptionForAttribute(properties);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							value = GetDefaultDescriptionForVariable(properties);
							break;
					}
					return value != null;
				case "Source":
					value = (Parent as LayoutContentNode).DefaultSource;
					return value != null;
				case "SDT":
				{
					// The helper resolves the SDT reference from the node's position; the
					// specifier it returns is used only by the FieldSpecifier case.
					SDTHandlingHelper.GetSDTReference(this, out var sdtRef, out var sdtSpecifier);
					value = sdtRef;
					return value != null;
				}
				case "FieldSpecifier":
				{
					SDTHandlingHelper.GetSDTReference(this, out var sdtRef, out var sdtSpecifier);
					if(!string.IsNullOrEmpty(sdtSpecifier))
					{
						value = $"{sdtSpecifier}.{properties.GetPropertyValue<string>("Field")}";
					}
					else
					{
						value = properties.GetPropertyValue<string>("Field");
					}
					return value != null;
				}
				case "LoadFromDataProvider":
				{
					var parent = GetParent<BaseGridNode>();
					// A boxed bool is never null, so this case and LoadFromAttribute always return
					// true, with false as a real default.
					value = parent != null && parent.DataProvider != null;
					return value != null;
				}
				case "LoadFromAttribute":
				{
					var parent = GetParent<BaseGridNode>();
					value = parent != null && parent.BaseTrn != null;
					return value != null;
				}
				default:
					return false;
			}
		}

		/// <summary>
		/// Prefers the selected attribute's contextual title; with no attribute it falls back to
		/// the singular form of the internal name.
		/// </summary>
		object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			var att = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (att != null)
			{
				return (att.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			else
			{
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
		}
		/// <summary>
		/// An attribute-based variable takes the attribute's title. An unnamed variable yields an
		/// empty string, which still counts as a default because it is not null. Otherwise the name
		/// is made singular and then split at each lowercase-to-uppercase boundary.
		/// </summary>
		object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object retValue = null;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				var att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				retValue = att.ContextualTitleProperty;
			}
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				retValue = string.Empty; // do not set the caption if the variable has not been completed.
			}
			else
			{
				retValue = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
				// The pattern needs a lowercase letter before the uppercase one, so "CustomerName"
				// becomes "Customer Name" while "ABCDef" gets no space.
				retValue = Regex.Replace(retValue as string, "([a-z])([A-Z])", "$1 $2");
			}
			return retValue;
		}

		/// <summary>
		/// Excluded slots pass without checks. Each source has its own required field, and the
		/// first failure adds one error pointing at this node and returns false.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!WillBeIncluded())
			{
				return true;
			}

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					else if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}
			return true;
		}

		/// <summary>
		/// The slot definition is looked up again here by LayoutSlotName; the code then
		/// dereferences it directly, so it expects a definition to exist.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode definitionVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			if (definitionVariableNode.Optional && !Include)
			{
				// Matches are collected first so that no node is removed while the SelectNodes
				// result is still being enumerated; every node the slot's XPath selects is
				// deleted.
				List<XmlNode> toRemove = new List<XmlNode>();
				foreach (XmlNode slotNode in xml.SelectNodes(definitionVariableNode.VariableXpathSearchExpression))
				{
					toRemove.Add(slotNode);
				}
				foreach (XmlNode slotNode in toRemove)
				{
					slotNode.ParentNode.RemoveChild(slotNode);
				}
			}
			else
			{            
				// Runs for included slots and for non-optional ones regardless of Include. Each
				// match gets the source reference, the Description as its label caption and, for
				// SDTs, the field specifier, and is reported to the caller through modifiedNodes.
				foreach (XmlNode slotNode in xml.SelectNodes(definitionVariableNode.VariableXpathSearchExpression))
				{
					slotNode.Attributes["attribute"].Value = this.GetAttributeValue();
					SDLayoutHelper.SetProperty(slotNode, "labelCaption", this.Description);
					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						SDLayoutHelper.SetProperty(slotNode, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
					}
					modifiedNodes.Add(slotNode);
				}
			}
		}

		/// <summary>
		/// Throws when the node has no enclosing SDT definer; otherwise the variable name is worked
		/// out recursively from that definer node.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode sdtNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if(sdtNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			}
			string sdtVariableName = SDTHandlingHelper.GetSDTVariableName_recursive(sdtNode);
			return sdtVariableName;
		}

		/// <summary>
		/// Attributes are referenced by bare name, while variables and SDT variables get the
		/// "&amp;" prefix. Any other source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string retValue;
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					retValue = Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					retValue = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					retValue = "&" + GetSDTVariableName();
					break;
				default: throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}
			return retValue;
		}

		/// <summary>
		/// The key is the slot definition's own placeholder variable and the value is this node's
		/// replacement. Nothing is added for an excluded optional slot.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{                      
			LayoutDefinitionVariableNode definitionVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (!definitionVariableNode.Optional || Include)
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap["&" + definitionVariableNode.GetVariableNameFromId("Variable")] = this.GetAttributeValue();
				}
				else
				{
                    // An SDT field inside a grid is read through CurrentItem: SDT variable
                    // "Products" with FieldSpecifier "Name" maps to "&Products.CurrentItem.Name"
                    // in a grid and "&Products.Name" elsewhere.
                    if (this.Parent.Parent is BaseGridNode)
					{
						variableNameMap["&" + definitionVariableNode.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + ".CurrentItem." + FieldSpecifier;
					}
					else
					{
						variableNameMap["&" + definitionVariableNode.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + "." + FieldSpecifier;
					}
				}
			}
		}

		/// <summary>
		/// An iterator, so none of this runs until it is enumerated. It yields exactly one
		/// variable, with id "Variable", and only for the Variable source; the variable is based on
		/// a domain or otherwise on an attribute, fetched by the BasedOn key.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Genexus.Common.Parts.VariablesPart varPart)
		{
			LayoutVariableNode myself = this;
			if (myself.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				if (myself.BasedOn.BasedOn != BasedOnType.Domain)
				{
					var var = new Jalnora.Genexus.Common.Variable(varPart);
					var.AttributeBasedOn = KBObject.Get(myself.FormDesignerPart.Model, myself.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
					yield return new FormVariable(var, "Variable");
				}
				else
				{
					var var = new Jalnora.Genexus.Common.Variable(varPart);
					var.DomainBasedOn = KBObject.Get(myself.FormDesignerPart.Model, myself.BasedOn.ObjKey) as Domain;
					yield return new FormVariable(var, "Variable");
				}
			}
		}

		/// <summary>
		/// Picks an attribute in this preference order: primary key, description attribute, image
		/// attribute, a candidate whose BasedOn key equals the preferred domain, then a candidate
		/// whose based-on object is itself typed by that domain. Each later step runs only when the
		/// earlier ones found nothing.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute selectedAtt = null;
			if (varDefinition.PreferPrimaryKey)
			{
				selectedAtt = pkAtt;
				// SelectedKey is set as soon as the primary key is preferred, even if pkAtt is
				// null and a later preference wins.
				SelectedKey = true;
			}
			if (selectedAtt == null && varDefinition.PreferDescriptionAttribute)
			{
				selectedAtt = datt;
			}
			if (selectedAtt == null && varDefinition.PreferImageAttribute)
			{
				selectedAtt = iatt;
			}
			if (selectedAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				selectedAtt = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}
			if (selectedAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				selectedAtt = candidateAttributes.FirstOrDefault(t =>
				{
					var typedObject = KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject;
					if (typedObject == null || typedObject.DomainBasedOn == null)
					{
						return false;
					}
					return typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}
			// A match fills the name, Field, BasedOn and Attribute from it; with no match only the
			// candidate name is set, to the Source enum's name.
			if (selectedAtt != null)
			{
				CandidateInternalName = selectedAtt.Name;
				Field = selectedAtt.Name;
				BasedOn = selectedAtt.BasedOn;
				Attribute = new KBObjectReference(selectedAtt.BasedOn.ObjKey);
				return;
			}
			CandidateInternalName = Source.ToString();
		}

		/// <summary>
		/// True when Include is set or the matching slot definition is not optional; like the other
		/// lookups, it expects the definition to exist.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
		}

		/// <summary>
		/// ShowInSelectedGrid, SelectedVariableName and GridKeyVariableName return constants for
		/// the grid interfaces: never shown, and no variable names.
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
		/// Resolves the variable declared under id "Variable" by the VariableDef attribute;
		/// validation checks this name's characters.
		/// </summary>
		public string VariableName
		{
			get
			{
				return this.GetVariableNameFromId("Variable");
			}
		}

		/// <summary>
		/// Explicit implementation so the grid interface sees the base InternalName, not any
		/// override.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get
			{
				return base.InternalName;
			}
		}

		/// <summary>
		/// Builds source lines for grid loading and returns an empty string when no case applies.
		/// In a data provider grid, VariableName "Total" with item variable "DPItem" yields
		/// "&amp;Total = &amp;DPItem.Total".
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder expression = new StringBuilder();
			if (GridType == GridType_Enum.AttributesGrid)
			{
				// Only an attribute-based variable with LoadFromAttribute set is assigned from its
				// attribute, e.g. "&Total = OrderTotal".
				if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					var attNode = new KBObjectReference(BasedOn.ObjKey);
					expression.AppendLine(string.Format("&{0} = {1}", this.VariableName, attNode.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (LoadFromDataProvider)
				{
					expression.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}
			return expression.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// Explicit interface implementation that only forwards to the base validity check.
		/// </summary>
		bool Jalnora.SELDAZO.ObjectDesigner.Interop.IValidateNode.IsValid()
		{
			return base.IsValid();
		}

	}
}
