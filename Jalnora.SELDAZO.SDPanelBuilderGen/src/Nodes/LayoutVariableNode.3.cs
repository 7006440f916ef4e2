/*
 * Defines a designer node that fills one named slot of a layout definition with an attribute, a
 * plain variable or a field of an SDT, chosen by Source. The node finds its slot by matching
 * LayoutSlotName against the InternalName of the layout definition children of its parent
 * LayoutContentNode. Whether the slot is Optional, together with Include, decides caption, icon,
 * validation and whether the slot's XML is rewritten or removed. The node keeps all of its state
 * in the node's property bag. IsVisibleProperty and GetDefaultValue shape the property grid from
 * Source and from the enclosing BaseGridNode. During generation, ApplyTransformation and
 * AddControlsToTransformationMap rewrite the matched layout XML and map the slot's variable name
 * to the real expression. GetVariables and InitializeGridVariable supply the variable declaration
 * and its grid load code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Text.RegularExpressions;

using LanviRa.Utils.Encodings;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Jsonfx;
using Jalnora.Common.Helpers.Language;
using Jalnora.Common.Objects.Properties;
using Jalnora.Common.Objects.Properties.StaticResources;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Nodes.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.DynamicObjects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework.Handlers.Binding;
using Jalnora.Udm.Framework.References;

using LanviRa.Utils.JsonFx;
using LanviRa.Utils.Layout;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.BL.Framework.Services;
using System.Xml;
using Jalnora.Packages.Patterns.Behaviors.CoreContract;
using Jalnora.Common.Objects.Properties.DynamicProperty;
using LanviRa.Utils.KBObjectUtils;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Every property reads and writes the property bag through GetPropertyValue/SetPropertyValue.
	/// The resolver attributes send visibility questions to IsVisibleProperty and default values to
	/// GetDefaultValue, using the property name given as the key.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "Variable", InternalNameVisible = true,
	CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", 
	ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.ComplexVariable, "{InternalName}", true)]
	[IconDef("SDT")]
	[IconDef("InvisibleAtt")]
	[IconDef("InvisibleVar")]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode,
		IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
		IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the caption from Include first and then Source, and appends the slot name in
		/// parentheses when there is one. For example, an SDT named Customer with FieldSpecifier
		/// Item.Name in slot Title gives "Customer.Item.Name (Title)", and an excluded node in the
		/// same slot gives "Not Included (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string description;
				if (!Include) description = "Not Included";
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							// With no attribute chosen yet, the caption falls back to the literal
							// word Attribute.
							if (Attribute != null) description = Attribute.GetName(this.FormDesignerPart.Model);
							else description = "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							description = InternalName;
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Both the SDT name and the FieldSpecifier must be non-empty;
							// otherwise the base caption is used.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
								description = String.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier);
							else description = base.InternalCaption;
							break;
						default:
							description = InternalName;
							break;
					}
				}

				if (string.IsNullOrEmpty(LayoutSlotName)) return description;
				return String.Format("{0} ({1})", description, LayoutSlotName);
			}
		}

		/// <summary>
		/// SDT sources always show the SDT icon. Attribute and variable sources switch to the
		/// invisible icon only when WillBeIncluded is false, that is when the slot is optional and
		/// Include is off.
		/// </summary>
		public override string ImageName
		{
			get
			{
				var source = Source; //cache
				switch (source)
				{
					case DynamicLayoutVariableSourceEnum.SDT: return "SDT";
					case DynamicLayoutVariableSourceEnum.Attribute: return !WillBeIncluded() ? "InvisibleAtt" : "Attribute";
					default: return !WillBeIncluded() ? "InvisibleVar" : "Variable";
				}
			}
		}

		/// <summary>
		/// Key that ties this node to its slot definition. An empty value matches no definition,
		/// and the slot lookups in ApplyTransformation and AddControlsToTransformationMap would
		/// then find nothing.
		/// </summary>
		[NodePropertyDefinition, ReadOnly(true), DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Include is shown in the grid only when the matched slot is Optional; see the "Include"
		/// case in IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(true), BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Shown only inside a grid. InferPropertiesFromDatasource sets it to true when the slot
		/// prefers the primary key.
		/// </summary>
		[NodePropertyDefinition, Description("Include In Selection Key"), DefaultValue(false), BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		#region SDT
		[NodePropertyDefinition(NotNull = true), KBObjectReferenceSettings(typeof(SDT)), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("Source"), Category("SDT Definition"), ReadOnly(true)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true), BaseDesignerNodeVisibleResolver("Source"),Category("SDT Definition")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue, which prefixes Field with the SDT variable name.
		/// For example, variable Items and Field Name give "Items.Name".
		/// </summary>
		[NodePropertyDefinition(NotNull = true), BaseDesignerNodeVisibleResolver("Source"), BaseDesignerNodeDefaultValueResolver("Field"), ReadOnly(true),
		Category("SDT Definition")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}
		#endregion

		#region Variable
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Source"), Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("Source"), Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("Source"), Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}
		#endregion

		#region Attribute
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Source"), Category("Attribute Definition"), KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}
		#endregion

		/// <summary>
		/// Each Source shows only its own group of properties. Load options also depend on the
		/// nearest BaseGridNode ancestor and its DataProvider.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parent = this.GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "Field": return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "FieldSpecifier": return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "SDT": return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "BasedOn": return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "VariableName": return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "LoadFromAttribute":
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						// BasedOn is read from the property bag passed in, not from this node, so
						// that visibility follows the values currently being edited.
						var basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						// LoadFromAttribute is shown only for a variable based on an attribute
						// inside a grid that has no DataProvider. LoadFromDataProvider below is
						// shown in the opposite grid case.
						if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && parent != null) return parent.DataProvider == null;
					}
					return false;
				case "LoadFromDataProvider":
					if (Source == DynamicLayoutVariableSourceEnum.Variable && parent != null) return parent.DataProvider != null;
					return false;
				case "Attribute": return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "Include":
					{
						// Include is editable only for optional slots. If no slot matches
						// LayoutSlotName, it stays visible.
						var n = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(c => c.InternalName == this.LayoutSlotName);
						if (n != null) return n.Optional;
						return true;
					}
				case "SelectedKey": return parent != null;
			}

			// Any property not listed above is always visible.
			return true;
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. Description has no default for
		/// SDT sources, so the call returns false there. The boolean cases are boxed and therefore
		/// always non-null, so they always report a default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Description":
					{
						var source = this.Source;
						if (source == DynamicLayoutVariableSourceEnum.Attribute) value = GetDefaultDescriptionForAttribute(properties);
						else if (source == DynamicLayoutVariableSourceEnum.Variable) value = GetDefaultDescriptionForVariable(properties);
						break;
					}
				// The default Source comes from the parent LayoutContentNode's DefaultSource.
				case "Source": value = (this.Parent as LayoutContentNode).DefaultSource; break;
				case "SDT":
					{
						KBObjectReference sdt;
						string variableName;
						SDTHandlingHelper.GetSDTReference(this, out sdt, out variableName);
						value = sdt;
						break;
					}
				case "FieldSpecifier":
					{
						KBObjectReference sdt;
						string variableName;
						SDTHandlingHelper.GetSDTReference(this, out sdt, out variableName);
						// When the helper finds no SDT variable name, FieldSpecifier defaults to
						// the bare Field.
						if (!string.IsNullOrEmpty(variableName)) value = variableName + "." + this.Field;
						else value = this.Field;
						break;
					}
				case "LoadFromDataProvider": value = (GetParent<BaseGridNode>() != null && GetParent<BaseGridNode>().DataProvider != null); break;
				// Loading from the attribute defaults to on only when the enclosing grid has a
				// base transaction.
				case "LoadFromAttribute": value = (GetParent<BaseGridNode>() != null && GetParent<BaseGridNode>().BaseTrn != null); break;
				default:
					value = null;
					break;
			}

			return value != null;
		}

		/// <summary>
		/// Uses the referenced attribute's contextual title. Without an attribute, it uses the
		/// singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			var attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attribute != null)
			{
				var att = attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return att.ContextualTitleProperty;
			}
			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// A variable based on an attribute borrows that attribute's contextual title. Otherwise
		/// the singular InternalName is split at each lowercase-to-uppercase boundary, so
		/// CustomerName becomes "Customer Name". An empty InternalName gives an empty string, which
		/// still counts as a default.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object candidateName;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				var att = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				candidateName = ((Jalnora.Genexus.Common.Objects.Attribute)att).ContextualTitleProperty;
			}
			else
			{
				candidateName = (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName"))) ? String.Empty :Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			return candidateName;
		}

		/// <summary>
		/// An excluded node is skipped only when its slot is Optional. An excluded node in a
		/// mandatory slot is still validated. The first error found is reported, and the method
		/// stops there.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			var mustValidate = true;
			if (!Include)
			{
				var variableDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				mustValidate = !variableDefinition.Optional;
			}
			if (!mustValidate) return true;

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					{
						if (this.BasedOn == null)
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						else if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
					}
				case DynamicLayoutVariableSourceEnum.Attribute:
					{
						if (this.Attribute == null)
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
					}
			}

			// Any Source outside the three cases passes validation.
			return true;
		}

		/// <summary>
		/// Rewrites every XML node found by the slot definition's XPath. If the slot is optional
		/// and excluded, those nodes are deleted. Otherwise each node gets its attribute value,
		/// label caption and, for SDTs, field specifier, and is added to modifiedNodes.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			var variableDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
			if (variableDefinition.Optional && !Include) //exclude the underlying html
			{
				// The matches are copied into a list before removal, so deleting nodes does not
				// change the node list that SelectNodes returned while it is being enumerated.
				var nodesToRemove = new List<XmlNode>();
				foreach (XmlNode varNodeXml in xml.SelectNodes(variableDefinition.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(varNodeXml);
				}
				foreach (var n in nodesToRemove) n.ParentNode.RemoveChild(n);
			}
			else
			{
				foreach (XmlNode varNodeXml in xml.SelectNodes(variableDefinition.VariableXpathSearchExpression))
				{
					// The node must already carry an "attribute" XML attribute; only its value is
					// replaced here.
					varNodeXml.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(varNodeXml, "labelCaption", Description);
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
						SDLayoutHelper.SetProperty(varNodeXml, "fieldSpecifier", StructureObject.GetFieldSpecifier(SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, SDT), FieldSpecifier));
					modifiedNodes.Add(varNodeXml);
				}
			}
		}

		/// <summary>
		/// Finds the node that defines the SDT and returns its variable name. Throws when this node
		/// does not sit within an SDT section.
		/// </summary>
		public string GetSDTVariableName()
		{
			var sdtNode = SDTHandlingHelper.GetSDTDefinerNode(this) as BaseDesignerNode;
			
			if (sdtNode == null) throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, Field));

			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtNode);
		}

		/// <summary>
		/// An attribute source yields the attribute's plain name. Variable and SDT sources yield an
		/// ampersand-prefixed variable name; for example, variable CustomerId gives
		/// "&amp;CustomerId". Any other Source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string attValue;
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					attValue = Attribute.GetName(this.FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					attValue = "&" + GetSDTVariableName();
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					attValue = "&" + GetVariableNameFromId("Variable");
					break;
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, InternalName));
			}

			return attValue;
		}

		/// <summary>
		/// Maps the slot definition's own variable, prefixed with "&amp;", to the expression this
		/// node supplies. This happens only when the slot is mandatory or included. For an SDT
		/// outside a grid, variable Customer with FieldSpecifier Name maps to "&amp;Customer.Name".
		/// When the grandparent is a grid, the helper builds a current-item expression instead.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap )
		{
			var variableDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
			if (!variableDefinition.Optional || Include)
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute || this.Source == DynamicLayoutVariableSourceEnum.Variable)
				variableNameMap["&" + variableDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue();
				else
				{
					if (this.Parent.Parent is BaseGridNode)
					{
						var SDT = this.SDT.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.SDT;
						variableNameMap["&" + variableDefinition.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(),SDT,FieldSpecifier);
					}
					else
					variableNameMap["&" + variableDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + this.FieldSpecifier;
				}
			}
		}

		/// <summary>
		/// Only a Variable source declares a variable, registered under the id "Variable". A
		/// Domain-based reference sets the domain; every other kind is treated as an attribute.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				var v = new Variable(varPart);
				if (BasedOn.BasedOn == BasedOnType.Domain)
					v.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
				else
					v.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

				yield return new FormVariable(v, "Variable");
			}
		}


		/// <summary>
		/// Picks the first match in a fixed order: the primary key, the description attribute, the
		/// image attribute, an attribute whose BasedOn key equals the preferred domain, and finally
		/// an attribute whose based-on object has that domain. The chosen attribute then fills the
		/// name, Field, BasedOn and Attribute. With no match, the internal name falls back to the
		/// Source name.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute candidateAttribute = null;
			if (varDefinition.PreferPrimaryKey)
			{
				candidateAttribute = pkAtt;
				// SelectedKey is set whenever the primary key is preferred, even if pkAtt is null
				// and a later preference wins.
				SelectedKey = true;
			}

			if (candidateAttribute == null && varDefinition.PreferDescriptionAttribute) candidateAttribute = datt;
			if (candidateAttribute == null && varDefinition.PreferImageAttribute) candidateAttribute = iatt;
			
			if (candidateAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
				candidateAttribute = candidateAttributes.FirstOrDefault(t => (t.BasedOn != null ? t.BasedOn.ObjKey : null) == ((BasedOnReference)varDefinition.PreferAttributesBasedOnDomain).ObjKey);
			
			// The second domain pass compares the domain of each candidate's based-on object,
			// catching attributes that reach the domain through another object.
			if (candidateAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				candidateAttribute = candidateAttributes.FirstOrDefault(t =>
				{
					IDomainTypedObject att = t.BasedOn != null ? Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject : null;
					if (att == null || att.DomainBasedOn == null) return false;
					return att.DomainBasedOn.Key == ((BasedOnReference)varDefinition.PreferAttributesBasedOnDomain).ObjKey;
				});
			}

			if (candidateAttribute != null)
			{
				this.CandidateInternalName = candidateAttribute.Name;

				this.Field = candidateAttribute.Name;
				this.BasedOn = candidateAttribute.BasedOn;
				this.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(candidateAttribute.BasedOn.ObjKey);
			}
			else this.CandidateInternalName = this.Source.ToString();
		}

		/// <summary>
		/// True when the node is included, or when its slot is mandatory and therefore cannot be
		/// excluded.
		/// </summary>
		private bool WillBeIncluded()
		{
			return this.Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional;
		}

		#region IGridVariableNode interface implementation


		/// <summary>
		/// This node offers no grid selection, so the selection and key names are null.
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

		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}

        /// <summary>
        /// Uses the same id, "Variable", under which GetVariables registers the declared variable.
        /// </summary>
        public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Returns one load statement, or an empty string. In a plain grid, variable CustomerName
		/// based on attribute CustomerName with LoadFromAttribute on gives "&amp;CustomerName =
		/// CustomerName". In a data provider grid whose item variable is Item, it gives
		/// "&amp;CustomerName = &amp;Item.CustomerName".
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType,BaseGridNode baseGridNode)
		{
			var result = new StringBuilder();

			if (GridType == GridType_Enum.PlainGrid)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
				{
					//Casting to KBObjectReference allows to create reference to any object such as Transaction, Data Providers, etc.
					KBObjectReference basedOnReference = new KBObjectReference(this.BasedOn.ObjKey);
					result.AppendLine(string.Format("&{0} = {1}", this.VariableName, basedOnReference.GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider)
				{
					result.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}
			return result.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		#endregion

		#region IValidateNode.IsValid override

		/// <summary>
		/// The explicit interface member forwards to BaseDesignerNode.IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return (this as BaseDesignerNode).IsValid();
		}
		#endregion
	}
}
