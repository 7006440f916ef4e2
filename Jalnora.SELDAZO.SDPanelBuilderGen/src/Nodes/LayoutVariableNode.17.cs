/*
 * Models one variable slot of a dynamic layout in the panel designer, filled from an attribute, a
 * plain variable or an SDT field according to Source. All of its settings live in the node's
 * property bag. IsVisibleProperty and GetDefaultValue drive the property grid from those settings,
 * and InternalValidateData checks them. Several methods find the matching
 * LayoutDefinitionVariableNode by comparing each definition child's InternalName with
 * LayoutSlotName. That definition's Optional flag, together with Include, decides whether the slot
 * is dropped. GetAttributeValue turns Source into the text written into layout XML and into the
 * variable name map, and GetVariables declares the backing variable for the Variable source.
 */
using LanviRa.Resources;
using System;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Common.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.ComponentModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Serializer;
using System.Text;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Traverse;
using Artech.Common.Properties;
using Artech.Common.Helpers.Language;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Factories;
using Jalnora.SELDAZO.SDPanelBuilderGen.Model;
using Artech.Architecture.UI.Framework;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two icon keys declared here are the ones ImageName returns for attribute and variable
	/// slots that will not be included.
	/// </summary>
	[IconDefAttribute("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDefAttribute("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[VariableDefAttribute("Variable", VariableVisibilityType_Enum.DefaultDefinitionOrDefault, "{InternalName}", true)]
	[NodeDefinitionAttribute("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	class LayoutVariableNode: BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the tree caption from Source. An excluded node shows "Not Included". An attribute
		/// slot shows the attribute's name, or "Attribute" when none is set. An SDT slot shows
		/// "SdtName.FieldSpecifier" when both parts are present, otherwise the base caption. Any
		/// other source shows InternalName. A non-empty slot name is appended in parentheses, so
		/// "CustomerName" in slot "Title" gives "CustomerName (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string name;
				
				if (!this.Include)
					name = "Not Included";
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute == null)
							{ name =  "Attribute"; }
							else
							{ name = Attribute.GetName(this.FormDesignerPart.Model); }
							break;
							
						case DynamicLayoutVariableSourceEnum.SDT:
							if (SDT == null || string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) || string.IsNullOrEmpty(this.FieldSpecifier))
							{ name = base.InternalCaption; }
							else
							{ name = string.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier); }
							break;
							
						default:
							name = this.InternalName;
							break;
					}
				}
					
				if (!string.IsNullOrEmpty(this.LayoutSlotName))
					return name + " (" + this.LayoutSlotName +")";
				else
					return name;
			}
		}
		
		/// <summary>
		/// Attribute and variable slots switch to their NOT_INCLUDED icon keys when WillBeIncluded
		/// is false, while SDT slots always show "SDTVariable". Sources outside the three listed
		/// fall through to the variable icons.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (this.WillBeIncluded())
							return "Attribute";
						else
							return "NOT_INCLUDED_ATT";
						
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
						
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (this.WillBeIncluded())
							return "Variable";
						else
							return "NOT_INCLUDED_VAR";
				}
			}
		}
		
		// Property exposed in the Properties Window.

		[ReadOnly(true), NodePropertyDefinitionAttribute, DefaultValue("")]
		public string LayoutSlotName
		{
			// Each property reads and writes the bag under a string key, which must match the
			// names used in the class attributes, the resolver attributes and the switch
			// statements below.
			get { return this.GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}
				
		// Property exposed in the Properties Window.

		[NodePropertyDefinitionAttribute, DefaultValue(true), BaseDesignerNodeVisibleResolverAttribute("LayoutSlotName")]
		public bool Include
		{
			// Include only takes effect when the slot's definition is Optional; WillBeIncluded,
			// validation and both transformation methods treat a required slot as included
			// whatever this holds.
			get { return this.GetPropertyValue<bool>("Include"); }
			set { this.SetPropertyValue("Include", value); }
		}
		
		// Property exposed in the Properties Window.

		[NodePropertyDefinitionAttribute, BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public string Description
		{
			get { return this.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}
		
		// Property exposed in the Properties Window.

		[NodePropertyDefinitionAttribute, BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			// Source selects which of the SDT, Field, FieldSpecifier, BasedOn, LoadFrom and
			// Attribute properties are shown and used; its default comes from the parent
			// LayoutContentNode's DefaultSource.
			get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { this.SetPropertyValue("Source", value); }
		}
		
		[NodePropertyDefinitionAttribute, DefaultValue(false), BaseDesignerNodeVisibleResolverAttribute("LayoutSlotName"), Description("Include In Selection Key")]
		public bool SelectedKey
		{
			// InferPropertiesFromDatasource sets this when the slot definition prefers the primary
			// key; IsVisibleProperty shows it only when the node sits under a BaseGridNode.
			get { return this.GetPropertyValue<bool>("SelectedKey"); }
			set { this.SetPropertyValue("SelectedKey", value); }
		}

		[NodePropertyDefinitionAttribute(NotNull = true), BaseDesignerNodeVisibleResolverAttribute("Source"), Category("SDT Definition"), ReadOnly(true), BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange"), KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		public KBObjectReference SDT
		{
			// Read-only; its default is the SDT reference that SDTHandlingHelper.GetSDTReference
			// finds for this node.
			get { return this.GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinitionAttribute(NotNull = true), Category("SDT Definition"), BaseDesignerNodeVisibleResolverAttribute("Source")]
		public string Field
		{
			get { return this.GetPropertyValue<string>("Field"); }
			set { this.SetPropertyValue("Field", value); }
		}
		
		[NodePropertyDefinitionAttribute(NotNull = true), Category("SDT Definition"), ReadOnly(true), BaseDesignerNodeVisibleResolverAttribute("Source"), BaseDesignerNodeDefaultValueResolverAttribute("Field")]
		public string FieldSpecifier
		{
			// Defaults from Field, prefixed with the field path from GetSDTReference when there is
			// one, so prefix "Items" and Field "Name" give "Items.Name".
			get { return this.GetPropertyValue<string>("FieldSpecifier"); }
			set { this.SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinitionAttribute, Category("Variable Definition"), BaseDesignerNodeVisibleResolverAttribute("Source")]
		public BasedOnReference BasedOn
		{
			get { return this.GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}
		
		[NodePropertyDefinitionAttribute, Category("Variable Definition"), BaseDesignerNodeVisibleResolverAttribute("Source"), BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public bool LoadFromAttribute
		{
			// Used by InitializeGridVariable in transaction grids to copy the attribute into the
			// variable.
			get { return this.GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}
		
		[NodePropertyDefinitionAttribute, Category("Variable Definition"), BaseDesignerNodeVisibleResolverAttribute("Source"), BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return this.GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}
		
		[NodePropertyDefinitionAttribute, Category("Attribute Definition"), BaseDesignerNodeVisibleResolverAttribute("Source"), KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		#region INodeIsVisibleProperty Members

			/// <summary>
			/// Unknown property names are visible. The BasedOn check reads the property bag passed
			/// in rather than this node's own value, so visibility follows the bag being edited.
			/// </summary>
			public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
			{
				BaseGridNode gridNode = base.GetParent<BaseGridNode>();
				
				switch (propertyName)
				{
					case "Field":
						return (this.Source == DynamicLayoutVariableSourceEnum.SDT);
						
					case "SDT":
						return (this.Source == DynamicLayoutVariableSourceEnum.SDT);
						
					case "Attribute":
						return (this.Source == DynamicLayoutVariableSourceEnum.Attribute);
						
					case "SelectedKey":
				        	return (gridNode != null);
						
					case "VariableName":
					case "BasedOn":
						return (this.Source == DynamicLayoutVariableSourceEnum.Variable);
						
					// Visible only for a variable based on an attribute inside a grid without a
					// data provider. LoadFromDataProvider needs a grid with one, so the two never
					// show together.
					case "LoadFromAttribute":
						
						if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
							return false;
						
						BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						
						if (basedOn == null)
							return false;

						if (basedOn.BasedOn != BasedOnType.Attribute)
							return false;
												
						if (gridNode == null)
							return false;
						else
							return (gridNode.DataProvider == null);
						
					case "LoadFromDataProvider":
						
						if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
							return false;
						
						if (gridNode == null)
							return false;
						else
							return (gridNode.DataProvider != null);
						
					case "FieldSpecifier":
						return (this.Source == DynamicLayoutVariableSourceEnum.SDT);
					
					// Include is offered only when the slot's definition is optional; it stays
					// visible when no definition matches LayoutSlotName.
					case "Include":
						LayoutDefinitionVariableNode varDef = (LayoutDefinitionVariableNode)((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName));
						
						if (varDef == null)
							return true;
						
						return varDef.Optional;
				}
				
				return true;
			}
			
		#endregion
		
		#region INodeGetDefaultValue

			/// <summary>
			/// Returns true when a default was produced. value starts as null, so property names
			/// not handled here report no default.
			/// </summary>
			public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
			{
				value = null;
				
				switch (propertyName)
				{
					// Only the Attribute and Variable sources get a description default; an SDT
					// source leaves value null and returns false.
					case "Description":
						switch (this.Source)
						{
							case DynamicLayoutVariableSourceEnum.Attribute:
								value = GetDefaultDescriptionForAttribute(properties);
								break;
								
							case DynamicLayoutVariableSourceEnum.Variable:
								value = GetDefaultDescriptionForVariable(properties);
								break;
						}
						return value != null;
					   	
					case "Source":
						
						var parent = this.Parent as LayoutContentNode;
						value = parent.DefaultSource;
						   
						return value != null;
						
					case "SDT":
						string name;
						KBObjectReference sdt;
						// Only the SDT reference is needed here, so the name returned alongside it
						// is ignored.
						SDTHandlingHelper.GetSDTReference(this, out sdt, out name);
						value = sdt;
						return value != null;
						
					case "FieldSpecifier":
						
						string field;
						KBObjectReference fieldSdt;
						SDTHandlingHelper.GetSDTReference(this, out fieldSdt, out field);
					   	
					   	if (!string.IsNullOrEmpty(field))
					   		value = field + "." + this.Field;
					   	else
					   		value = this.Field;
					   
					   	return value != null;
						
					// value holds a boxed bool, which is never null, so this case reports a
					// default even when that default is false. The default is true only inside a
					// grid whose BaseTrn is set.
					case "LoadFromAttribute":
						
						var gridNode = base.GetParent<BaseGridNode>();
						value = (gridNode != null) && (gridNode.BaseTrn != null);
						return value != null;
						
					case "LoadFromDataProvider":
						
						// Likewise always reports a default: true only when the enclosing grid has
						// a data provider.
						gridNode = base.GetParent<BaseGridNode>();
						value = (gridNode != null) && (gridNode.DataProvider != null);
						return value != null;
				}
				
				return value != null;
			}

		#endregion
		
		/// <summary>
		/// Uses the attribute's ContextualTitleProperty; with no attribute chosen, the Pluralizer's
		/// singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attribute != null)
				return (attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			else
				return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}
		
		/// <summary>
		/// A variable based on an attribute takes that attribute's contextual title. Otherwise the
		/// description is the singular form of InternalName, split into words. Domain-based
		/// variables also take the name path.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
				return ((Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			
			if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				return Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			
			// An empty InternalName yields an empty string, which GetDefaultValue still accepts as
			// a default.
			return string.Empty;
		}
		
		#region IValidateNode Members
		
			/// <summary>
			/// An excluded node skips validation only when its slot definition exists and is
			/// optional. Each source then needs one property set. The first failure adds an error
			/// positioned at this node and returns false.
			/// </summary>
			protected override bool InternalValidateData(OutputMessages output)
			{
				bool mustValidate = true;
				
				// This lookup expects a definition matching LayoutSlotName; without one the slot
				// is validated.
				if (!this.Include)
				{
					LayoutDefinitionVariableNode slotDef = (LayoutDefinitionVariableNode)((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName));
					mustValidate = (slotDef == null) || !slotDef.Optional;
				}
				
				if (!mustValidate)
					return true;
				
				switch(this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (this.Attribute == null)
						{
							output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}
						break;
						
					case DynamicLayoutVariableSourceEnum.Variable:
						if (this.BasedOn == null)
						{
							output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}
						
						// Variable names may hold only ASCII letters, digits and underscores:
						// "Cust_Name1" passes, "Cust-Name" fails.
						if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
						{
							output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers,
							                           this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}
						break;
						
					// Only FieldSpecifier is required for an SDT slot; the SDT reference itself is
					// not checked here.
					case DynamicLayoutVariableSourceEnum.SDT:
						if (string.IsNullOrEmpty(this.FieldSpecifier))
						{
							output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}
						break;
				}
					
				return true;
			}
			
		#endregion
		
		#region ILayoutTransformable Members

			/// <summary>
			/// Selects layout XML elements with the definition's XPath expression. For an optional,
			/// excluded slot every match is removed. The matches are gathered into a list first so
			/// the document is not changed while the selection is being enumerated.
			/// </summary>
			public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
			{
				LayoutDefinitionVariableNode varDef = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);
				
				if (varDef.Optional && !Include)				
				{				
					List<XmlNode> toRemove = new List<XmlNode>();
					
					foreach (XmlNode node in xml.SelectNodes(varDef.VariableXpathSearchExpression))
						toRemove.Add(node);
					
					foreach (XmlNode node in toRemove)
						node.ParentNode.RemoveChild(node);
				}
				else
				{
					// Each match must already carry an XML attribute named "attribute", which
					// receives GetAttributeValue. Description becomes labelCaption, SDT slots also
					// get a fieldSpecifier, and the node is recorded in modifiedNodes for the
					// caller.
					foreach (XmlNode node in xml.SelectNodes(varDef.VariableXpathSearchExpression))
					{
						node.Attributes["attribute"].Value = GetAttributeValue();
						
						node.SetProperty("labelCaption", this.Description);
						
						if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
							node.SetProperty("fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
						
						modifiedNodes.Add(node);
					}
				}
			}
			
			/// <summary>
			/// An SDT-source node must sit within a section that defines an SDT; otherwise this
			/// throws an SDPanelDesignerException naming Field. The variable name is resolved
			/// recursively from that defining node.
			/// </summary>
			public string GetSDTVariableName()
			{
				BaseDesignerNode sdtDefiner = SDTHandlingHelper.GetSDTDefinerNode(this);
				
				if (sdtDefiner == null)
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, this.Field));
				
				return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefiner);
			}
			
		#endregion
		
		/// <summary>
		/// An attribute source yields the bare attribute name, a variable source "&amp;" plus
		/// VariableName (say "&amp;Customer"), and an SDT source "&amp;" plus the SDT variable
		/// name. Any other enum value throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string value;
			
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute: 
					value = this.Attribute.GetName(this.FormDesignerPart.Model);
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

		#region Dynamic Grid Controls

		/// <summary>
		/// These grid members return fixed values: the slot never appears in a selection grid and
		/// supplies no selected or key variable name.
		/// </summary>
		public bool ShowInSelectedGrid { get { return false; }}

		public string SelectedVariableName { get { return null; }}

		public string GridKeyVariableName { get { return null; } }
		
		/// <summary>
		/// Resolved from the id "Variable", the same id GetVariables gives the FormVariable it
		/// declares.
		/// </summary>
		public string VariableName
		{
			get { return this.GetVariableNameFromId("Variable"); }
		}
		
		#endregion
		
		/// <summary>
		/// Maps the definition's own placeholder, "&amp;" plus its variable for id "Variable", to
		/// the expression that replaces it. Optional excluded slots are skipped, matching their
		/// removal in ApplyTransformation, and a repeated key overwrites the earlier entry.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode varDef = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);
			
			// Don't add variables if Optional && !Include
			if (!varDef.Optional || this.Include)
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute || this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap["&" + varDef.GetVariableNameFromId("Variable")] = this.GetAttributeValue();
				}
				else
				{
					// When the grandparent is a grid, the SDT value comes from SDTHandlingHelper's
					// current-item expression. Otherwise it is the plain member path, so
					// "&Product" with "Price" gives "&Product.Price".
					if (this.Parent.Parent is BaseGridNode)
					{
						var sdt = this.SDT.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.SDT;
						variableNameMap["&" + varDef.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(this.GetAttributeValue(), sdt, this.FieldSpecifier);
					}
					else
					{
						variableNameMap["&" + varDef.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + "." + this.FieldSpecifier;
					}
				}
			}
		}

		/// <summary>
		/// An iterator, so nothing runs until it is enumerated. It yields at most one FormVariable,
		/// and only for the Variable source.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			LayoutVariableNode iterator = this;
			
			if (iterator.Source != DynamicLayoutVariableSourceEnum.Variable)
				yield break;
			
			Variable variable;
			variable = new Variable(varPart);
			
			// A domain base sets DomainBasedOn. Every other base type goes to AttributeBasedOn
			// through an as-cast, which leaves it null when the object is not an attribute.
			if (iterator.BasedOn.BasedOn == BasedOnType.Domain)
				variable.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, iterator.BasedOn.ObjKey) as Domain;
			else
				variable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, iterator.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

			yield return new FormVariable(variable, "Variable");
			
			yield break;
		}

		/// <summary>
		/// Tries preferences in a fixed order: primary key, description attribute, image attribute,
		/// then domain matches. The first non-null candidate wins. When the primary key is
		/// preferred, SelectedKey is set to true even if pkAtt is null.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute preferredProperty = null;
			
			if (varDefinition.PreferPrimaryKey)
			{
				preferredProperty = pkAtt;
				SelectedKey = true;
			}
			
			if (preferredProperty == null && varDefinition.PreferDescriptionAttribute)
				preferredProperty = datt;
			
			if (preferredProperty == null && varDefinition.PreferImageAttribute)
				preferredProperty = iatt;
			
			// First domain pass: a candidate whose own BasedOn key equals the preferred domain
			// key.
			if (preferredProperty == null && varDefinition.PreferAttributesBasedOnDomain != null)
				preferredProperty = candidateAttributes.FirstOrDefault(t => (t.BasedOn != null ? t.BasedOn.ObjKey : null) == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
				
			// Second domain pass: a candidate based on another object whose DomainBasedOn key is
			// the preferred domain.
			if (preferredProperty == null && varDefinition.PreferAttributesBasedOnDomain != null)
				preferredProperty = candidateAttributes.FirstOrDefault(t => {

					   IDomainTypedObject attribute = (t.BasedOn != null) ? Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject : null;
					   if (attribute != null && attribute.DomainBasedOn != null)
						   return attribute.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
					   else
						   return false;
				});

			// A chosen attribute supplies the candidate name and Field, its BasedOn, and an
			// Attribute reference built from the BasedOn key. With no choice, the candidate name
			// is the Source enum name, such as "Variable".
			if (preferredProperty != null)
			{
				this.CandidateInternalName = preferredProperty.Name;
				this.Field = preferredProperty.Name;
				this.BasedOn = preferredProperty.BasedOn;
				this.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(preferredProperty.BasedOn.ObjKey);
			}
			else
				this.CandidateInternalName = this.Source.ToString();
		}

		/// <summary>
		/// A slot is left out only when its definition exists, is Optional and Include is false;
		/// the same rule gates validation.
		/// </summary>
		private bool WillBeIncluded()
		{
			LayoutDefinitionVariableNode varDef = (LayoutDefinitionVariableNode)((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName));
							
			return (this.Include || varDef == null || !varDef.Optional);
		}
	

		/// <summary>
		/// Returns newline-terminated assignment lines, or an empty string for other grid types. A
		/// data provider grid with LoadFromDataProvider, variable "Price" and item variable "Item"
		/// gives "&amp;Price = &amp;Item.Price". A transaction grid with an attribute-based
		/// variable and LoadFromAttribute assigns the attribute, as in "&amp;Price = ProductPrice".
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
		   StringBuilder sb = new StringBuilder();
		   
		   if (GridType == GridType_Enum.DataProviderGrid)
		   {
			   if (LoadFromDataProvider)
				   sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
		   }
		   else if (GridType == GridType_Enum.TransactionGrid)
		   {
			   if (BasedOn.BasedOn == BasedOnType.Attribute)
				   if (LoadFromAttribute)
				   {
					   KBObjectReference att = new KBObjectReference((EntityKey)BasedOn.ObjKey);
					   sb.AppendLine(string.Format("&{0} = {1}", this.VariableName, att.GetName(this.FormDesignerPart.Model)));
				   }
		   }
		   
		   return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		#region IGridVariableNode Members

		/// <summary>
		/// Explicit interface members that forward to the node's own InternalName and IsValid.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}

		#endregion


		#region IValidateNode Members

		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}

		#endregion
	}	
}
