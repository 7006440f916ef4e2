/*
 * Represents one variable slot of a layout definition in the panel designer, filled from a plain
 * variable, an attribute or an SDT field as chosen by Source. The node's properties live in a
 * property bag. IsVisibleProperty and GetDefaultValue decide from Source and the enclosing grid
 * which properties are shown and what defaults they get. During generation, InternalValidateData
 * checks the chosen source, and GetVariables declares a variable only for the Variable source.
 * ApplyTransformation rewrites, or removes, the placeholder XML elements of the slot.
 * AddControlsToTransformationMap maps the placeholder's variable to this node's expression. Each
 * slot lookup finds the definition among the parent layout's definition children whose
 * InternalName equals LayoutSlotName.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Packages;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// VariableDef registers the id Variable, which VariableName and AddControlsToTransformationMap
	/// resolve through GetVariableNameFromId and which GetVariables uses for the declared
	/// FormVariable.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "Variable", InternalNameVisible=true,CaptionProperties="LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",ImageProperties="Source:Include")]
	[IconDef("SDT")]
	[IconDef("InvisibleAtt")]
	[IconDef("InvisibleVar")]
	[VariableDef("Variable",VariableVisibilityType_Enum.Invisible,"{InternalName}",true)]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Child Class

		/// <summary>
		/// Holds the id under which the node's own variable is declared and looked up, matching the
		/// VariableDef string on the class.
		/// </summary>
		internal static class VariablesId
		{
			public const string Variable = "Variable";
		}

		#endregion

		/// <summary>
		/// Image names returned by ImageName for attribute and variable slots that will not be
		/// included; they match two of the IconDef names on the class.
		/// </summary>
		public const string NOT_INCLUDED_ATT = "InvisibleAtt";
		public const string NOT_INCLUDED_VAR = "InvisibleVar";

		public LayoutVariableNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#region Overrides

		/// <summary>
		/// Caption for the designer tree, built from Source. An SDT gives name.FieldSpecifier, an
		/// attribute gives its name, and anything else gives InternalName. The slot name is
		/// appended in parentheses, so attribute CustomerName in slot Title shows as CustomerName
		/// (Title). A node with Include false shows Not Included.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string ret;
				if (Include)
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.SDT:
							// Falls back to the base caption when the SDT reference, its name or
							// the field specifier is missing, so a half-filled SDT slot still gets
							// a caption.
							if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
								ret = SDT.GetName(FormDesignerPart.Model) + "." + FieldSpecifier;
							else
								ret = base.InternalCaption;
							break;
						case DynamicLayoutVariableSourceEnum.Attribute:
							// A missing attribute reference yields an empty caption part instead
							// of throwing.
							ret = Attribute?.GetName(FormDesignerPart.Model) ?? String.Empty;
							break;
						default:
							ret = this.InternalName;
							break;
					}
				}
				else
				{
					ret = "Not Included";
				}


				if (!string.IsNullOrEmpty(LayoutSlotName))
				{
					return ret + " (" + LayoutSlotName + ")";
				}
				else
				{
					return ret;
				}
			}
		}

		/// <summary>
		/// SDT sources always use the SDT icon. Attribute and variable sources switch to the
		/// invisible icons when WillBeIncluded is false.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{

					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDT";
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded())
							return "Attribute";
						else
							return NOT_INCLUDED_ATT;
					default:
						if (WillBeIncluded())
							return "Variable";
						else
							return NOT_INCLUDED_VAR;
				}
			}
		}

		#endregion

		#region Node Properties

		/// <summary>
		/// Name of the layout definition slot this node fills; every lookup of the slot definition
		/// matches it against a child's InternalName.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Consulted only when the slot definition is optional or missing; a mandatory slot is
		/// included regardless (see WillBeIncluded).
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// Default comes from GetDefaultValue, derived from the attribute or the BasedOn reference.
		/// ApplyTransformation writes it as labelCaption on each placeholder.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}


		/// <summary>
		/// Chooses which property group (SDT, Variable or Attribute) is visible, validated and used
		/// to build the control expression. Its default is the parent's DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// InferPropertiesFromDatasource sets this to true when the slot definition prefers the
		/// primary key; it is shown only inside a grid.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Description("Include In Selection Key")]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		#region SDT Variable

		/// <summary>
		/// Default is resolved by SDTHandlingHelper.GetSDTReference from this node's position;
		/// GetDefaultValue reports no default when that yields null.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ReadOnly(true)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}



		/// <summary>
		/// SDT field name; FieldSpecifier's default is built from it.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Field optionally prefixed by the helper's field specifier prefix: prefix Items with
		/// field Name gives Items.Name, and no prefix gives Name.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		#endregion

		#region Variable variable

		/// <summary>
		/// Type of the generated variable, either a domain or (otherwise) an attribute. Validation
		/// requires it for an included Variable slot.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// When true and BasedOn is an attribute, InitializeGridVariable emits an assignment from
		/// that attribute for inferred for-each grids.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// When true, InitializeGridVariable copies the same-named field from the grid's data
		/// provider item.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		#endregion

		#region Attribute variable

		/// <summary>
		/// Attribute bound directly for the Attribute source; InferPropertiesFromDatasource also
		/// sets it for an attribute-based candidate.
		/// </summary>
		[NodePropertyDefinition()]

		[KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		#endregion

		#endregion

		#region Property Bag Events

		/// <summary>
		/// Visibility for the property grid; property names not listed stay visible. BasedOn is
		/// read from the bag passed in, not from the node.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Null outside a grid, which hides SelectedKey and both load options.
			BaseGridNode parent = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "VariableName":
				case "BasedOn":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "LoadFromAttribute":
					if (Source != DynamicLayoutVariableSourceEnum.Variable)
						return false;
					BasedOnReference based = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					if (based == null || based.BasedOn != BasedOnType.Attribute)
						return false;
					// Loading from the attribute is offered only in grids without a data provider;
					// with one, LoadFromDataProvider is offered instead.
					return parent != null && parent.DataProvider == null;
				case "LoadFromDataProvider":
					if (Source != DynamicLayoutVariableSourceEnum.Variable)
						return false;
					return parent != null && parent.DataProvider != null;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "Field":
				case "SDT":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				// A slot with no matching definition gives null here and falls back to visible.
				case "Include":
					//Only displayed when the variable is optional (and therefore may be excluded)
					return ((LayoutDefinitionVariableNode)((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName))?.Optional ?? true;
				case "SelectedKey":
					return parent != null;
				default:
					return true;

			}
		}

		/// <summary>
		/// Returns true only when it supplies a value; names not handled, and Description for the
		/// SDT source, report no default.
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
							value = GetDefaultDescriptionForAttribute(properties);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							value = GetDefaultDescriptionForVariable(properties);
							break;
					}
					break;
				case "Source":
					value = ((LayoutContentNode)Parent).DefaultSource;
					break;
				case "SDT":
					// The helper yields both the SDT reference and a field prefix; only the
					// reference is used here.
					SDTHandlingHelper.GetSDTReference(this, out var sdt, out var _);
					value = sdt;
					return value != null;
				case "FieldSpecifier":
					SDTHandlingHelper.GetSDTReference(this, out var _, out var fieldspecifierprefix);
					if (string.IsNullOrEmpty(fieldspecifierprefix))
					{
						value = Field;
					}
					else
					{
						value = fieldspecifierprefix + "." + Field;
					}

					return value != null;
				case "LoadFromDataProvider":
					// Both load flags default from the enclosing grid: LoadFromDataProvider when
					// the grid has a data provider, LoadFromAttribute when it has a base
					// transaction. The boxed bool is never null, so these cases always report a
					// default.
					var parent = GetParent<BaseGridNode>();
					value = parent != null && parent.DataProvider != null;
					return value != null;
				case "LoadFromAttribute":
					parent = GetParent<BaseGridNode>();
					value = parent != null && parent.BaseTrn != null;
					return value != null;
			}
			return value != null;
		}

		/// <summary>
		/// Uses the attribute's contextual title, or the singular form of InternalName when no
		/// attribute is set.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
			{
				return ((Artech.Genexus.Common.Objects.Attribute)properties.GetPropertyValue<KBObjectReference>("Attribute").GetKBObject(FormDesignerPart.Model)).ContextualTitleProperty;
			}
			else
			{
				return Artech.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
		}

		/// <summary>
		/// For an attribute-based variable, uses that attribute's contextual title. Otherwise
		/// singularizes InternalName and splits lower-to-upper case boundaries, so a singular
		/// CustomerName becomes Customer Name. An empty name gives an empty description.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				return ((Artech.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else
			{
				if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
					return Regex.Replace(Artech.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
				else
					return string.Empty;
			}


		}

		#endregion

		#region Generation Events

		/// <summary>
		/// Stops at the first failure, adding one error that names the slot and the parent's
		/// caption, and returns false. Slots with other sources pass.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Only a slot that will be included gets the source checks below: an excluded optional
			// slot produces no control. As in IsVisibleProperty, a slot with no matching definition
			// counts as optional.
			bool valid = WillBeIncluded();
			if (valid)
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (Attribute == null)
						{
							output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, ((LayoutContentNode)Parent).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						if (BasedOn == null)
						{
							output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, ((LayoutContentNode)Parent).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						// The generated variable name may hold only letters, digits and
						// underscores: Customer_Id passes, Customer Id fails.
						if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
						{
							output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, ((LayoutContentNode)Parent).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						// Only the field specifier is checked here; the SDT property itself is
						// declared NotNull.
						if (string.IsNullOrEmpty(FieldSpecifier))
						{
							output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, ((LayoutContentNode)Parent).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
				}
			}
			return true;
		}

		/// <summary>
		/// Uses the slot definition's XPath to select placeholder elements in the layout XML. An
		/// excluded optional slot loses them. Otherwise each element gets its attribute value,
		/// label caption and, for SDTs, the field specifier, and is added to modifiedNodes for the
		/// caller.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode variable = layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
			// A slot with no matching definition has no placeholder elements to transform.
			if (variable == null)
				return;
			if (variable.Optional && !Include)
			{
				//Dont include, remove variable
				List<XmlNode> toRemoveXml = new List<XmlNode>();
				// Matches are gathered into a list first, so removal happens only after the
				// selection has been walked.
				foreach (XmlNode n in xml.SelectNodes(variable.VariableXpathSearchExpression))
				{
					toRemoveXml.Add(n);
				}
				foreach (XmlNode r in toRemoveXml)
				{
					r.ParentNode.RemoveChild(r);
				}
			}
			else
			{
				foreach (XmlNode n in xml.SelectNodes(variable.VariableXpathSearchExpression))
				{
					// Expects each placeholder to carry an attribute named attribute; it receives
					// &name for variables and SDTs or the bare attribute name.
					n.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(n, "labelCaption", Description);
					// The field specifier is resolved against the SDT's structure rather than
					// copied verbatim.
					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						SDLayoutHelper.SetProperty(n, "fieldSpecifier", KBObjectUtils.StructureObject.GetFieldSpecifier(SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, this.SDT), this.FieldSpecifier));
					modifiedNodes.Add(n);
				}
			}
		}

		/// <summary>
		/// Finds the node that defines the enclosing SDT and asks the helper for its variable name.
		/// A node outside any SDT section throws, naming Field.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode sdtDefiner = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtDefiner == null)
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, Field));
			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefiner);
		}

		/// <summary>
		/// Builds the expression bound to the control: &amp;SdtVariable for SDT, &amp;OwnVariable
		/// for Variable, or the plain attribute name for Attribute. Any other source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string ret;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					ret = "&" + GetSDTVariableName();
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					ret = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					ret = Attribute.GetName(FormDesignerPart.Model);
					break;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, InternalName));
			}
			return ret;
		}

		/// <summary>
		/// For an included slot, maps the definition's own placeholder variable to the expression
		/// this node supplies. Variable and attribute sources map directly. An SDT slot whose
		/// grandparent is a grid uses the helper's current-item expression. Elsewhere it maps to
		/// &amp;SdtVar plus the field specifier, e.g. &amp;Sdt.Items.Name.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode variable = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
			if (variable != null && (!variable.Optional || Include))
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute) // Load definitions are for attributes too
					variableNameMap["&" + variable.GetVariableNameFromId("Variable")] = GetAttributeValue();
				else if (this.Parent.Parent is BaseGridNode)
				{
					SDT sdt = this.SDT.GetKBObject(this.Model) as SDT;
					variableNameMap["&" + variable.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(this.GetAttributeValue(), sdt, this.FieldSpecifier);
				}
				else
					variableNameMap["&" + variable.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
			}
		}

		/// <summary>
		/// Declares the node's variable only for the Variable source, under the same id that
		/// GetVariableNameFromId resolves; other sources declare nothing.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable kbvar = new Variable(varPart);
				// A BasedOn that is not a domain is treated as an attribute. An excluded optional
				// slot, which validation skips, may have none; its variable is then left untyped.
				if (BasedOn?.BasedOn==BasedOnType.Domain)
					kbvar.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Artech.Genexus.Common.Objects.Domain;
				else if (BasedOn != null)
					kbvar.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Artech.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(kbvar, "Variable");
			}
		}
		#endregion

		/// <summary>
		/// Picks a candidate in order: primary key, description attribute, image attribute, an
		/// attribute based on the preferred domain, then one whose based-on object is itself typed
		/// by that domain. The first non-null choice wins. SelectedKey is set as soon as the
		/// definition prefers the primary key.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			//Infers some properties of this layout node based on the table it is linked to
			AbstractAttribute candidate = null;
			if (varDefinition.PreferPrimaryKey)
			{
				candidate = pkAtt;
				SelectedKey = true;
			}
			if (candidate == null && varDefinition.PreferDescriptionAttribute)
				candidate = datt;
			if (candidate == null && varDefinition.PreferImageAttribute)
				candidate = iatt;
			//Attribute
			if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
				candidate = candidateAttributes.FirstOrDefault(t => t.BasedOn?.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			//Variable
			if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
				candidate = candidateAttributes.FirstOrDefault(t => (t.BasedOn != null ? KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject : null) is IDomainTypedObject a && a.DomainBasedOn != null && a.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			if (candidate != null)
			{
				// The attribute reference is built from candidate.BasedOn, so a chosen candidate
				// needs a non-null BasedOn; a candidate based on a domain (an SDT item) sets none.
				this.CandidateInternalName = candidate.Name;
				this.Field = candidate.Name;
				this.BasedOn = candidate.BasedOn;
				if (candidate.BasedOn.BasedOn == BasedOnType.Attribute)
					this.Attribute = new KBObjectReference(candidate.BasedOn.ObjKey);
			}
			else
				this.CandidateInternalName = this.Source.ToString();
		}

		/// <summary>
		/// A mandatory slot is always included; Include matters only for optional slots, and for a
		/// slot with no matching definition, as in IsVisibleProperty.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || ((LayoutDefinitionVariableNode)((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName))?.Optional == false;
		}

		#region IGridSelectedVariableNode Members
		/// <summary>
		/// Never shown in a selected grid; the selected and key variable names below are null.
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

		#endregion

		#region IGridVariableNode Members

		/// <summary>
		/// Name registered under the Variable id; validation checks it and InitializeGridVariable
		/// writes it.
		/// </summary>
		public string VariableName
		{
			get { return GetVariableNameFromId(VariablesId.Variable); }
		}

		/// <summary>
		/// Returns grid load code for the variable, or an empty string. Only two cases emit a line.
		/// An inferred for-each grid with an attribute-based variable and LoadFromAttribute gives
		/// &amp;Name = CustomerName. A data provider grid with LoadFromDataProvider gives &amp;Name
		/// = &amp;Item.Name.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();
			switch (GridType)
			{
				case GridType_Enum.WithBaseTable:
					break;
				case GridType_Enum.WithoutBaseTable:
					break;
				case GridType_Enum.WithoutBaseTableForEachInfered:
					if (BasedOn?.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
					{
						KBObjectReference attRef = new KBObjectReference(BasedOn.ObjKey);
						sb.AppendLine(string.Format("&{0} = {1}", VariableName, attRef.GetName(this.FormDesignerPart.Model)));
					}
					break;
				case GridType_Enum.DataProviderGrid:
					if (LoadFromDataProvider)
					{
						// Relies on the data provider item having a field named exactly like this
						// variable.
						sb.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
					}
					break;
			}
			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}
		#endregion

		#region IGridAttributeNode Members


		/// <summary>
		/// Code reaching this node through IGridVariableNode gets the base class's InternalName.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get
			{
				return base.InternalName;
			}
		}
		#endregion

		#region IValidateNode Members

		/// <summary>
		/// Through IValidateNode, validity is whatever the base node's IsValid reports.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}

		#endregion
	}
}
