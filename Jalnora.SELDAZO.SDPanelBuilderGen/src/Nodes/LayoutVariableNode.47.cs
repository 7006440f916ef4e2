/*
 * Fills one variable slot of a dynamic layout. The slot is matched by LayoutSlotName to a
 * LayoutDefinitionVariableNode among the children of the parent LayoutContentNode's layout
 * definition. Source chooses whether the slot shows an attribute, a variable the node declares
 * itself, or a field of an SDT, and captions, icons, visible properties, defaults and validation
 * all branch on that choice. Every property is stored in the base node's property bag through
 * GetPropertyValue/SetPropertyValue. At generation, AddControlsToTransformationMap and
 * ApplyTransformation rewrite the name maps and the layout XML using GetAttributeValue,
 * GetVariables declares the node's own variable, and InitializeGridVariable emits assignment lines
 * for grid loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Diagnostics;
using System.ComponentModel;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Services.UIServices;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Location;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Artech.Common.Controls.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Language;
using Artech.Architecture.Common.Services;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Helpers.Errors;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[VariableDef("Variable", VariableVisibilityType_Enum.ApplicationObject, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true,
		CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode
	, IGridSDTVariableNode, IValidateNode
	{

		/// <summary>
		/// Builds the caption in two steps. First it picks a base text: "Not Included" when Include
		/// is false, otherwise the attribute name, "SDT.FieldSpecifier", or the internal name,
		/// depending on Source. Then it appends the slot name in parentheses. For example, an
		/// attribute named CustomerName in slot "Title" shows "CustomerName (Title)".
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
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
							{
								ret = Attribute.GetName(FormDesignerPart.Model);
							}
							else
							{
								ret = DynamicLayoutVariableSourceEnum.Attribute.ToString();
							}

							break;
						case DynamicLayoutVariableSourceEnum.SDT:

							// The SDT form is used only when the SDT resolves to a non-empty name
							// and FieldSpecifier is set; otherwise the base caption is shown.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && string.IsNullOrEmpty(FieldSpecifier) == false)
							{
								ret = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							}
							else
							{
								ret = base.InternalCaption;
							}

							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							ret = this.InternalName;
							break;
						default:
							// An unexpected Source value trips the assertion in debug builds, and
							// in release builds falls back to the internal name.
							Debug.Assert(false);
							ret = this.InternalName;
							break;
					}
				}
				else
				{
					ret = "Not Included";
				}

				// The slot name is appended to "Not Included" as well, so an excluded node still
				// shows which slot it belongs to.
				if (!string.IsNullOrEmpty(this.LayoutSlotName))
				{
					ret = string.Format("{0} ({1})", ret, this.LayoutSlotName);
				}

				return ret;
			}
		}

		/// <summary>
		/// The SDT source keeps its icon whatever Include says. The attribute and variable sources
		/// switch to the NOT_INCLUDED_* icons, declared by the IconDef attributes on the class,
		/// when WillBeIncluded is false. Any unlisted source shares the variable icons.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded())
						{
							return "Attribute";
						}
						else
						{
							return "NOT_INCLUDED_ATT";
						}
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (WillBeIncluded())
						{
							return "Variable";
						}
						else
						{
							return "NOT_INCLUDED_VAR";
						}
				}
			}
		}

		/// <summary>
		/// Key that ties this node to its definition entry. IsVisibleProperty, validation,
		/// WillBeIncluded and both transformation methods all look the definition up by this name.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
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
		/// Defaults to true. IsVisibleProperty shows it only when the slot's definition is
		/// Optional, and excluding a required slot has no effect on validation or transformation.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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

		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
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

		/// <summary>
		/// Read-only in the designer. Its default comes from SDTHandlingHelper.GetSDTReference
		/// through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(NotNull = true), KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT)), Category("SDT Definition"), BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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

		[NodePropertyDefinition(NotNull = true), Category("SDT Definition"), BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			get
			{
				return GetPropertyValue<string>("Field");
			}
			set
			{
				SetPropertyValue("Field", value);
			}
		}

		/// <summary>
		/// Derived from Field. When an SDT definer node is found, its name is prefixed: a definer
		/// "Items" and Field "Name" give "Items.Name".
		/// </summary>
		[NodePropertyDefinition(NotNull = true), Category("SDT Definition"), BaseDesignerNodeDefaultValueResolver("Field"), BaseDesignerNodeVisibleResolver("Source"), ReadOnly(true)]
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

		[BaseDesignerNodeVisibleResolver("Source"), Category("Variable Definition")]
		[NodePropertyDefinition]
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

		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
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

		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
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

		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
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

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// dpNode is resolved once up front because the SelectedKey and LoadFrom* cases all
			// depend on whether the node sits under a grid.
			BaseGridNode dpNode = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Include":
					{
						// Include is shown only for optional slots. If no definition child matches
						// the slot name, it stays visible.
						LayoutDefinitionVariableNode defNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => (n.InternalName == this.LayoutSlotName));
						if (defNode != null)
						{
							return defNode.Optional;
						}

						return true;
					}
				case "SelectedKey":
					return dpNode != null;
				case "VariableName":
				case "BasedOn":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				// Shown only for a Variable source based on an attribute, inside a grid that has
				// no data provider. LoadFromDataProvider requires a data provider, so the two are
				// never visible together.
				case "LoadFromAttribute":
					{
						if (Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// Reads BasedOn from the supplied property bag rather than from this
							// node.
							BasedOnReference b = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
							if (b != null && b.BasedOn == BasedOnType.Attribute && dpNode != null)
							{
								return dpNode.DataProvider == null;
							}

							return false;
						}
						else
						{
							return false;
						}
					}
				case "LoadFromDataProvider":
					{
						if (Source == DynamicLayoutVariableSourceEnum.Variable && dpNode != null)
						{
							return dpNode.DataProvider != null;
						}

						return false;
					}
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. Description under the SDT source
		/// has no case in the inner switch, so it yields null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			KBObjectReference definerSDT;
			string definerNode;
			DynamicLayoutVariableSourceEnum src;
			BaseGridNode gridNode;
			value = null;
			switch (propertyName)
			{
				case "Description":
					{
						src = this.Source;
						switch (src)
						{
							case DynamicLayoutVariableSourceEnum.Attribute:
								value = GetDefaultDescriptionForAttribute(properties);
								break;
							case DynamicLayoutVariableSourceEnum.Variable:
								value = GetDefaultDescriptionForVariable(properties);
								break;
						}
						break;
					}
				case "Source":
					{
						// New nodes take their Source from the parent LayoutContentNode's
						// DefaultSource.
						value = (this.Parent as LayoutContentNode).DefaultSource;
						break;
					}
				case "SDT":
					{
						//People migh manually remove the value from the design so I call the SDTHandlingHelper method to get a correct value if a referenced SDT exists in the layout.
						SDTHandlingHelper.GetSDTReference(this, out definerSDT, out definerNode);
						value = definerSDT;
						break;
					}
				case "FieldSpecifier":
					{
						// Same lookup as the SDT default. The definer node name becomes the prefix
						// of the specifier.
						SDTHandlingHelper.GetSDTReference(this, out definerSDT, out definerNode);
						if (!string.IsNullOrEmpty(definerNode))
						{
							value = string.Format("{0}.{1}", definerNode, properties.GetPropertyValue<string>("Field"));
						}
						else
						{
							value = properties.GetPropertyValue<string>("Field");
						}
						break;
					}
				case "LoadFromDataProvider":
					{
						gridNode = GetParent<BaseGridNode>();
						// The boxed bool is never null, so these two cases report a default even
						// when it is false.
						value = gridNode != null && gridNode.DataProvider != null;
						break;
					}
				case "LoadFromAttribute":
					{
						gridNode = GetParent<BaseGridNode>();
						value = gridNode != null && gridNode.BaseTrn != null;
						break;
					}
				default:
					value = null;
					break;
			}
			return value != null;
		}

		/// <summary>
		/// Uses the referenced attribute's ContextualTitleProperty. With no attribute, it falls
		/// back to the singular that Pluralizer.ToSingular gives for InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attRef != null)
			{
				return (attRef.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			else
			{
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
		}

		/// <summary>
		/// Checks in order: a variable based on an attribute takes that attribute's
		/// ContextualTitleProperty. Otherwise a named variable gets its singularized name split by
		/// the regex. With no name it gets an empty string.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object result;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				result = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				//Default description for variables is the name with a space insertd before each
				//word, with each word made singular	
				result = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				result = string.Empty;
			}

			return result;
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "its a big switch and its ok!")]
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool validate = true;
			if (this.Include == false)
			{
				LayoutDefinitionVariableNode definitionNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => (n.InternalName == this.LayoutSlotName));
				validate = definitionNode != null && !definitionNode.Optional;
			}

			if (!validate)
			{
				return true;
			}

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (this.Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					} if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(this.FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Looks up the slot's definition and applies its VariableXpathSearchExpression to the
		/// layout XML. An optional, excluded slot has every matching element removed. Otherwise
		/// each match gets its "attribute" value, its labelCaption and, for SDT, its fieldSpecifier
		/// rewritten, and is added to modifiedNodes.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s)
		{
			LayoutDefinitionVariableNode definitionNode = layoutNode.Children.Where((BaseDesignerNode n) => (n.InternalName == this.LayoutSlotName)).FirstOrDefault() as LayoutDefinitionVariableNode;
			if (definitionNode.Optional && this.Include == false)
			{
				// Matches are collected first and removed in a second pass, so the node list
				// returned by SelectNodes is not altered while it is being enumerated.
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode node in xml.SelectNodes(definitionNode.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(node);
				}

				foreach (XmlNode node in nodesToRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
			}
			else
			{
				foreach (XmlNode node in xml.SelectNodes(definitionNode.VariableXpathSearchExpression))
				{
					node.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(node, "labelCaption", this.Description);

					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						SDLayoutHelper.SetProperty(node, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
					}

					modifiedNodes.Add(node);
				}
			}
		}

		public string GetSDTVariableName()
		{
			// Throws SDPanelDesignerException when no SDT definer node is found. Callers such as
			// GetAttributeValue therefore fail for an SDT-sourced node placed outside an SDT
			// section.
			BaseDesignerNode definerNode = SDTHandlingHelper.GetSDTDefinerNode(this) as BaseDesignerNode;
			if (definerNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			}
			return SDTHandlingHelper.GetSDTVariableName_recursive(definerNode) as string;
		}

		// Returns how attributes should be specified in <value> properties
		private string GetAttributeValue()
		{
			string ret;
			// Variables and SDT variables get the "&" prefix that marks a variable reference, so a
			// variable named Price yields "&Price". Attributes use their bare name.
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
					Debug.Assert(false);
					throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}
			return ret;
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode definitionNode = layoutNode.Children.Where((BaseDesignerNode n) => (n.InternalName == this.LayoutSlotName)).FirstOrDefault() as LayoutDefinitionVariableNode;

			// This condition is the exact complement of ApplyTransformation's removal test, so
			// removed slots get no map entry.
			if (definitionNode.Optional == false || this.Include == true)
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute || this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					// The key is the definition's own variable name, and the value is what this
					// node resolves to, so references to the template variable are redirected.
					variableNameMap["&" + definitionNode.GetVariableNameFromId("Variable")] = GetAttributeValue();
				}
				else
				{
					// Only the direct grandparent is tested here. For SDT variable "&Items" and
					// FieldSpecifier "Name", the value is "&Items.CurrentItem.Name" inside a grid
					// and "&Items.Name" otherwise.
					if (this.Parent.Parent is BaseGridNode)
					{
						variableNameMap["&" + definitionNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + FieldSpecifier;
					}
					else
					{
						variableNameMap["&" + definitionNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
					}
				}
			}
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{

			LayoutVariableNode Bnode = this;
			// Only the Variable source declares a variable, exactly one, named "Variable". A
			// domain base sets the domain; any other base is taken as an attribute. With no base
			// the variable is left untyped.
			if (Bnode.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
				if (Bnode.BasedOn?.BasedOn == BasedOnType.Domain)
				{
					var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, Bnode.BasedOn.ObjKey) as Domain;
				}
				else if (Bnode.BasedOn != null)
				{
					var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, Bnode.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				// Because this is an iterator, nothing runs, Source included, until the result is
				// enumerated.
				yield return new FormVariable(var, "Variable");
			}
		}

		/// <summary>
		/// Picks the first non-null attribute from a preference chain: primary key, description
		/// attribute, image attribute, then an attribute whose BasedOn is the preferred domain. The
		/// last step falls back to an attribute whose BasedOn object is itself typed by that
		/// domain. PreferPrimaryKey sets SelectedKey to true even when pkAtt is null.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute selectedAttribute = null;
			if (varDefinition.PreferPrimaryKey)
			{
				selectedAttribute = pkAtt;
				this.SelectedKey = true;
			}

			if (selectedAttribute == null && varDefinition.PreferDescriptionAttribute)
			{
				selectedAttribute = datt;
			}

			if (selectedAttribute == null && varDefinition.PreferImageAttribute)
			{
				selectedAttribute = iatt;
			}

			if (selectedAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				selectedAttribute = (from t in candidateAttributes
									 where t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey
									 select t).FirstOrDefault();
			}

			if (selectedAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				selectedAttribute = (from t in candidateAttributes
									 let typed = KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as Jalnora.Genexus.Common.IDomainTypedObject
									 where typed != null && typed.DomainBasedOn != null && typed.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey
									 select t).FirstOrDefault();
			}

			if (selectedAttribute != null)
			{
				// A match fills the candidate name, Field, BasedOn and Attribute from the chosen
				// attribute. Without a match, the candidate name becomes the Source member name,
				// for example "Attribute".
				this.CandidateInternalName = selectedAttribute.Name;
				this.Field = selectedAttribute.Name;
				this.BasedOn = selectedAttribute.BasedOn;
				this.Attribute = new KBObjectReference(selectedAttribute.BasedOn.ObjKey);
			}
			else
			{
				this.CandidateInternalName = this.Source.ToString();
			}
		}

		/// <summary>
		/// A node is included if Include is set or its slot is not Optional. Include is tested
		/// first, so the definition is only dereferenced when Include is false.
		/// </summary>
		private bool WillBeIncluded()
		{
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => (n.InternalName == this.LayoutSlotName));
			return Include || varDefinition.Optional == false;
		}

		#region IGridNode Members

		/// <summary>
		/// Grid interface members with fixed answers: this node is never shown in the selected grid
		/// and has no selection or key variable.
		/// </summary>
		public bool ShowInSelectedGrid
		{
			get { return false; }
		}

		#endregion

		#region IGridVariableNode Members

		public string SelectedVariableName
		{
			get { return null; }
		}

		public string GridKeyVariableName
		{
			get { return null; }
		}

		/// <summary>
		/// Uses the same "Variable" id that GetVariables declares, so this is the name of the
		/// variable the node contributes.
		/// </summary>
		public string VariableName
		{
			get
			{
				return GetVariableNameFromId("Variable");
			}
		}

		/// <summary>
		/// Returns a single assignment line or an empty string. In a TransactionGrid, an
		/// attribute-based variable with LoadFromAttribute gets "&amp;Var = Attribute". In a
		/// DataProviderGrid with LoadFromDataProvider, VariableName "Price" and item variable
		/// "Item" give "&amp;Price = &amp;Item.Price". Other grid types produce nothing.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();
			if (GridType == GridType_Enum.TransactionGrid)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					KBObjectReference attRef = new KBObjectReference(this.BasedOn.ObjKey);
					sb.AppendLine(string.Format("&{0} = {1}", VariableName, attRef.GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider)
				{
					sb.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}

			return sb.ToString();
		}

		string IGridVariableNode.InternalName
		{
			get
			{
				return this.InternalName;
			}
		}
		#endregion

		/// <summary>
		/// Fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// Explicit IValidateNode implementation that delegates to the node's own IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}
	}
}
