/*
 * Defines a designer node for one variable slot of a layout definition, which can be filled from
 * an attribute, a variable or an SDT field depending on Source. Each property is stored in the
 * node's property bag, and IsVisibleProperty and GetDefaultValue decide which properties are shown
 * and what they default to for the chosen source. The node finds its slot definition by looking
 * among the layout definition's children for the one whose InternalName equals LayoutSlotName.
 * ApplyTransformation and AddControlsToTransformationMap use that definition to rewrite layout XML
 * and fill a variable-name map. GetVariables and InitializeGridVariable produce the form variable
 * and its grid initialization code for the Variable source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.ComponentModel;
using LanviRa.Resources;
using Jalnora.Common.Helpers.Language;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", 
		ImageProperties = "Source:Include"), 
	 IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons)),
	 IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons)),
	 VariableDef("Variable")]
	class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region INodeDesign
		/// <summary>
		/// Caption comes from the source: the attribute name, "SdtName.FieldSpecifier", or the
		/// internal name. When a slot name is set it is appended, so an attribute CustomerName in
		/// slot Title reads "CustomerName (Title)" and an excluded node in slot Image reads "Not
		/// Included (Image)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string result = null;
				if (Include)
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute == null)
								result = "Attribute";
							else
								result = Attribute.GetName(FormDesignerPart.Model);
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Falls back to the base caption when the SDT reference, its resolved
							// name or the field specifier is missing, so the caption never shows a
							// half-built "Name." form.
							if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
								result = base.InternalCaption;
							else
								result = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
						// Any source value not listed above is captioned like a Variable, by
						// internal name.
						default:
							result = InternalName;
							break;
					}
				}
				else
					result = "Not Included";

				if (!string.IsNullOrEmpty(LayoutSlotName))
					return result + " (" + LayoutSlotName + ")";
				return result;
			}
		}
		#endregion

		/// <summary>
		/// Returns an icon key; the NOT_INCLUDED_ATT and NOT_INCLUDED_VAR keys are declared by the
		/// IconDef attributes on the class. The SDT source shows the same icon whether or not the
		/// slot is included.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						// Uses WillBeIncluded rather than Include, so a mandatory slot still shows
						// the included icon when Include is false.
						if (WillBeIncluded())
							return "Attribute";

						return "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (WillBeIncluded())
							return "Variable";

						return "NOT_INCLUDED_VAR";
				}
			}
		}

		#region ConfigurationProperties

		/// <summary>
		/// Read-only key that links this node to its slot definition by internal name; the
		/// visibility of Include and SelectedKey is resolved through it.
		/// </summary>
		[NodePropertyDefinition, ReadOnly(true), DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Only takes effect for optional slots: IsVisibleProperty hides it for mandatory ones, and
		/// WillBeIncluded ignores it there.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("LayoutSlotName"), DefaultValue(true)]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// Default is recomputed by GetDefaultValue from Attribute or BasedOn; the value is written
		/// as the label caption in ApplyTransformation.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Default comes from the parent LayoutContentNode's DefaultSource, and the value selects
		/// which of the source-specific properties below are visible.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Set to true by InferPropertiesFromDatasource when the slot prefers the primary key; only
		/// visible inside a grid.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("LayoutSlotName"), DefaultValue(false)]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		[NodePropertyDefinition(NotNull = true), KBObjectReferenceSettingsAttribute(typeof(global::Jalnora.Genexus.Common.Objects.SDT)),
		ReadOnly(true), BaseDesignerNodeVisibleResolver("Source"), Category("SDT Definition"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true), BaseDesignerNodeVisibleResolver("Source"), Category("SDT Definition")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Default is built from Field by GetDefaultValue, prefixed by the specifier the SDT helper
		/// finds for this node.
		/// </summary>
		[NodePropertyDefinition(NotNull = true), ReadOnly(true), Category("SDT Definition"), 
			BaseDesignerNodeVisibleResolver("Source"), BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Source"), Category("Variable Definition")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference BasedOn
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Read by InitializeGridVariable for BaseGrid grids; offered only for attribute-based
		/// variables in a grid without a data provider.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Source"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Read by InitializeGridVariable for DataProviderGrid grids; offered only when the
		/// enclosing grid has a data provider.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Source"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		#region Data Provider
		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(global::Jalnora.Genexus.Common.Objects.Attribute), AllowMissingObject = false, AllowNone = false), 
		BaseDesignerNodeVisibleResolver("Source"), Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}
		#endregion

		#endregion

		/// <summary>
		/// grid is the nearest BaseGridNode ancestor and is null outside a grid. Any property name
		/// not listed stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "Include":
					{
						// Include is offered only when the matching slot definition is optional;
						// if no definition matches the slot name it is shown.
						LayoutDefinitionVariableNode slotDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => (n as BaseDesignerNode).InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
						if (slotDefinition != null)
							return slotDefinition.Optional;
						return true;
					}
				case "LoadFromAttribute":
					{
						if (Source != DynamicLayoutVariableSourceEnum.Variable)
							return false;
						// BasedOn is read from the supplied property bag rather than from this
						// node's own property.
						Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOn = propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
						if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
							return false;
						// Mutually exclusive with LoadFromDataProvider: this one needs a grid
						// without a data provider, that one a grid with one.
						return grid != null && grid.DataProvider == null;
					}
				case "LoadFromDataProvider":
					return Source == DynamicLayoutVariableSourceEnum.Variable && grid != null && grid.DataProvider != null;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "BasedOn":
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "SelectedKey":
					return grid != null;
			}

			return true;
		}

		/// <summary>
		/// Returns true only when a non-null value was produced; unknown property names return
		/// false. Description for the SDT source leaves value null and so also returns false.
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
				case "LoadFromAttribute":
					{
						BaseGridNode grid = GetParent<BaseGridNode>();
						// Defaults to loading from the attribute when the enclosing grid has a
						// base transaction.
						value = grid != null && grid.BaseTrn != null;
					}
					break;
				case "LoadFromDataProvider":
					{
						// Only applies when grid has data provider
						BaseGridNode grid = GetParent<BaseGridNode>();
						value = grid != null && grid.DataProvider != null;
					}
					break;
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "SDT":
					{
						string fieldSpecifier = string.Empty;
						KBObjectReference sdtReference = null;
						// The helper supplies both the SDT reference and a field specifier; only
						// the reference is used here.
						SDTHandlingHelper.GetSDTReference(this, out sdtReference, out fieldSpecifier);
						value = sdtReference;
					}
					break;
				case "FieldSpecifier":
					{
						string fieldSpecifier = string.Empty;
						KBObjectReference sdtReference = null;
						SDTHandlingHelper.GetSDTReference(this, out sdtReference, out fieldSpecifier);
						// If the helper returns "Items" and Field is "Name", the default is
						// "Items.Name"; with an empty helper specifier it is just "Name".
						if (!string.IsNullOrEmpty(fieldSpecifier))
							value = fieldSpecifier + "." + properties.GetPropertyValue<string>("Field");
						else
							value = properties.GetPropertyValue<string>("Field");
					}
					break;
				default:
					return false;
			}
			return value != null;
		}
		
		/// <summary>
		/// Uses the attribute's contextual title when an attribute is set, otherwise the singular
		/// form of the internal name.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attRef != null)
				return (attRef.GetKBObject(this.FormDesignerPart.Model) as global::Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			else
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// An attribute-based variable takes the attribute's contextual title. Otherwise the
		/// singular internal name is split at each lower-to-upper case change, so "CustomerName"
		/// becomes "Customer Name"; an empty name gives an empty description.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object result = string.Empty;
			if (properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") != null &&
				properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
				result = ((global::Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				result = string.Empty;
			else
				result = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");

			return result;
		}

		/// <summary>
		/// Excluded slots are not checked. Only the first failing check is reported, as one error
		/// that names the slot and the parent's caption, and validation then returns false.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!WillBeIncluded())
				return true;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (this.Attribute == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// The pattern needs at least one character, all of them ASCII letters, digits
					// or underscores, so an empty name also fails.
					if (!System.Text.RegularExpressions.Regex.IsMatch(this.VariableName,"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}
			return true;
		}

		#region IDynamicLayoutContentNode
		/// <summary>
		/// Rewrites the layout XML nodes selected by the slot definition's XPath: an excluded
		/// optional slot has them removed, otherwise each one is bound to this node's source.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => (n as BaseDesignerNode).InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
			if (varDefinition.Optional && !Include)
			{
				// Instead of getting the iterator and trying to remove the child while doing so,
				// just add all the nodes in the selected xml paths to a list. Then remove them
				// all from the XML.
				List<XmlNode> directNodesToRemove = new List<XmlNode>();
				foreach (XmlNode parentLabelNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					directNodesToRemove.Add(parentLabelNode);
				}
				foreach (XmlNode nodeToRemove in directNodesToRemove)
				{
					nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
				}
			}
			else
			{
				foreach (XmlNode parentLabelNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					// The "attribute" XML attribute receives the source reference, for example
					// "&Name" for a variable or the bare attribute name for an attribute.
					parentLabelNode.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(parentLabelNode, "labelCaption", Description);
					// Add the SDT's references when needed
					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						SDLayoutHelper.SetProperty(parentLabelNode, "fieldSpecifier", Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
					// Each rewritten node is recorded in modifiedNodes for the caller.
					modifiedNodes.Add(parentLabelNode);
				}
			}
		}

		/// <summary>
		/// Finds the node that defines the SDT and takes its variable name recursively; throws
		/// SDPanelDesignerException when this node is not under such a definer.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode sdtDef = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtDef == null)
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			
			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDef);
		}

		/// <summary>
		/// Attributes are referenced by name, while variables and SDTs are prefixed with "&amp;";
		/// any other source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string att;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					att = Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					att = "&" + this.GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					att = "&" + this.GetSDTVariableName();
					break;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}
			return att;
		}

		/// <summary>
		/// Maps the slot definition's variable (key "&amp;" plus its Variable id name) to this
		/// node's reference, under the same inclusion rule as ApplyTransformation.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => (n as BaseDesignerNode).InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
			if (!varDefinition.Optional || Include)
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute || this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue();
				}
				else
				{
					// Inside a grid the SDT field goes through the current item, e.g.
					// "&Sdt.CurrentItem.Name"; outside a grid it is "&Sdt.Name".
					if (this.Parent.Parent is BaseGridNode)
					{
						variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] =
							GetAttributeValue() + ".CurrentItem." + this.FieldSpecifier;
					}
					else
					{
						variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] =
							GetAttributeValue() + "." + this.FieldSpecifier;
					}
				}
			}
		}
		#endregion

		#region IVariablesGenerator
		/// <summary>
		/// Lazy iterator: yields one variable for the Variable source and nothing for the others.
		/// Any BasedOn kind other than Domain is treated as an attribute.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(global::Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			LayoutVariableNode variable = this;
			if (variable.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Jalnora.Genexus.Common.Variable result = new global::Jalnora.Genexus.Common.Variable(varPart);
				if (variable.BasedOn.BasedOn != BasedOnType.Domain)
					result.AttributeBasedOn = (KBObject.Get(this.FormDesignerPart.Model, variable.BasedOn.ObjKey) as global::Jalnora.Genexus.Common.Objects.Attribute);
				else
					result.DomainBasedOn = (KBObject.Get(this.FormDesignerPart.Model, variable.BasedOn.ObjKey) as global::Jalnora.Genexus.Common.Objects.Domain);
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(result, "Variable");
			}
		}
		#endregion

		/// <summary>
		/// Chooses the first available candidate in this order: primary key, description attribute,
		/// image attribute, a candidate whose BasedOn key equals the preferred domain, then one
		/// whose based-on object's domain matches it. SelectedKey is set whenever the primary key
		/// is preferred, even if pkAtt is null.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute candidate = null;
			if (varDefinition.PreferPrimaryKey)
			{
				candidate = pkAtt;
				this.SelectedKey = true;
			}
			if (candidate == null && varDefinition.PreferDescriptionAttribute)
				candidate = datt;
			if (candidate == null && varDefinition.PreferImageAttribute)
				candidate = iatt;
			if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
				candidate = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			// Same condition as the previous step on purpose: this second pass is the indirect
			// match, through the domain of the object each candidate is based on.
			if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
				candidate = candidateAttributes.FirstOrDefault(t =>
				{
					global::Jalnora.Genexus.Common.IDomainTypedObject typedObject = KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as global::Jalnora.Genexus.Common.IDomainTypedObject;
					if (typedObject == null || typedObject.DomainBasedOn == null)
						return false;
					return typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});

			if (candidate != null)
			{
				this.CandidateInternalName = candidate.Name;
				this.Field = candidate.Name;
				this.BasedOn = candidate.BasedOn;
				// The attribute reference is set only from a candidate based on an attribute; one
				// based on a domain sets none.
				if (candidate.BasedOn.BasedOn == BasedOnType.Attribute)
					this.Attribute = new KBObjectReference(candidate.BasedOn.ObjKey);
			}
			else
				this.CandidateInternalName = this.Source.ToString();
		}

		/// <summary>
		/// True when Include is set or when the slot definition is not optional.
		/// </summary>
		private bool WillBeIncluded()
		{
			return this.Include || (!(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => (n as BaseDesignerNode).InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode).Optional;
		}
		#region IGridVariableNode/IGridAttributeNode
		/// <summary>
		/// This node never shows in the selected grid and supplies no selection or key variable
		/// names.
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
		/// Name of the variable registered under id "Variable"; validation checks it and grid
		/// initialization assigns it.
		/// </summary>
		public string VariableName
		{
			get { return this.GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// For a BaseGrid with variable Name based on attribute CustomerName, returns "&amp;Name =
		/// CustomerName"; for a DataProviderGrid with item variable Item, "&amp;Name =
		/// &amp;Item.Name". In every other case it returns an empty string.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder variableValue = new StringBuilder();
			KBObjectReference variable;
			switch (GridType)
			{
				case GridType_Enum.BaseGrid:
					if (this.BasedOn.BasedOn != BasedOnType.Attribute || !this.LoadFromAttribute)
						break;
					variable = new KBObjectReference(this.BasedOn.ObjKey);
					variableValue.AppendLine(string.Format("&{0} = {1}", this.VariableName, variable.GetName(base.FormDesignerPart.Model)));
					break;
				case GridType_Enum.DataProviderGrid:
					if (!this.LoadFromDataProvider)
						break;
					variableValue.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
					break;
			}
			return variableValue.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}
		#endregion
		
		#region IGridAttributeNode
		
		/// <summary>
		/// Explicit implementation that forwards to the base node's InternalName.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return (this as BaseDesignerNode).InternalName; }
		}
		
		#endregion
		
		#region IValidateNode Members

		/// <summary>
		/// Explicit interface member that forwards to this node's own IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}

		#endregion
	}
}
