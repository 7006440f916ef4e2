/*
 * Fills one variable slot of a dynamic layout from an attribute, a variable or an SDT field, as
 * chosen by Source. Its properties are kept through GetPropertyValue/SetPropertyValue.
 * IsVisibleProperty and GetDefaultValue drive the properties window: they show only what fits the
 * current Source and derive defaults from the parent LayoutContentNode, the nearest BaseGridNode
 * ancestor and SDTHandlingHelper. At generation time the slot's LayoutDefinitionVariableNode is
 * found by matching its InternalName to LayoutSlotName. ApplyTransformation then removes or fills
 * that slot's XML nodes, and AddControlsToTransformationMap maps the slot's variable name to this
 * node's source expression. GetVariables declares the form variable for Variable sources,
 * InitializeGridVariable emits grid assignment lines, and InferPropertiesFromDatasource picks an
 * attribute by the slot's preferences.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.V2.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The icon keys NOT_INCLUDED_ATT and NOT_INCLUDED_VAR declared here are the names ImageName
	/// returns for attribute and variable slots that will be left out.
	/// </summary>
	[IconDef("NOT_INCLUDED_ATT", typeof(Icons), "InvisibleAtt")]
	[VariableDef("Variable", VariableVisibilityType_Enum.Variable, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", typeof(Icons), "InvisibleVar")]
	[NodeDefinition("LayoutVariableNode", false, typeof(Icons), "Variable",
		InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Node Overrides
		/// <summary>
		/// Builds the tree caption per Source: an Attribute source gives the attribute name, or
		/// "Attribute" while unset. An SDT source gives "SdtName.FieldSpecifier" once both parts
		/// are known. Any other source gives InternalName. It tests only the Include flag, unlike
		/// ImageName, which goes through WillBeIncluded.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string ret ;
				
				if (Include)
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute == null)
							{
								ret = "Attribute";
							}
							else
							{
								ret = Attribute.GetName(FormDesignerPart.Model);
							}
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Falls back to the base caption until the SDT reference resolves to a
							// name and FieldSpecifier is filled.
							if (SDT == null || String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || String.IsNullOrEmpty(FieldSpecifier))
							{
								ret = base.InternalCaption;
							}
							else
							{
								ret = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							}
							break;
						default:
							ret = InternalName;
							break;
					}
				}
				else
				{
					ret = "Not Included";
				}

				// Appends the slot name, so attribute CustomerName in slot Title is shown as
				// "CustomerName (Title)".
				if (!String.IsNullOrEmpty(this.LayoutSlotName)) { return ret + " (" + this.LayoutSlotName + ")"; }
				return ret;
			}
		}

		/// <summary>
		/// Attribute and variable icons go through WillBeIncluded, so a slot that is not optional
		/// keeps its normal icon even with Include false; SDT slots have a single icon.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded()) { return "Attribute"; }
						return "NOT_INCLUDED_ATT" ;
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					default:
						if (WillBeIncluded()) { return "Variable"; }
						return "NOT_INCLUDED_VAR" ;
				}
			}
		}
		#endregion

		#region Properties Window Properties

		/// <summary>
		/// Read-only in the properties window; every lookup of the slot definition compares this
		/// value with the InternalName of the layout definition's children.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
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
		/// Defaults to true; IsVisibleProperty shows it only when the matching slot definition is
		/// optional or cannot be found.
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

		/// <summary>
		/// Default comes from GetDefaultValue according to Source; ApplyTransformation writes it as
		/// the labelCaption of each slot node.
		/// </summary>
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

		/// <summary>
		/// Default is the parent LayoutContentNode's DefaultSource; the value selects which
		/// property group is visible, what is validated and how GetAttributeValue builds its
		/// expression.
		/// </summary>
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

		/// <summary>
		/// Visible only inside a grid; InferPropertiesFromDatasource sets it to true whenever the
		/// slot prefers the primary key.
		/// </summary>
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
		#endregion

		#region	"SDT" Properties

		/// <summary>
		/// Shown only for SDT sources; its default is the SDT reference
		/// SDTHandlingHelper.GetSDTReference finds for this node.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ReadOnly(true)]
		[Category("SDT Definition")]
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

		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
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
		/// Default is the helper's field path joined to Field: path "Items" and Field "Name" give
		/// "Items.Name", while an empty path gives just "Name".
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		[Category("SDT Definition")]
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

		#endregion

		#region	"Variable" Properties

		/// <summary>
		/// For a Variable source, InternalValidateData reports an error while this is null.
		/// GetVariables uses its ObjKey to attach either a domain or an attribute to the generated
		/// variable.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference BasedOn
		{
			get
			{
				return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
			}
			set
			{
				SetPropertyValue("BasedOn", value);
			}
		}

		/// <summary>
		/// Default is true when the enclosing grid has a BaseTrn. IsVisibleProperty shows it only
		/// for attribute-based variables in a grid without a data provider.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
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

		/// <summary>
		/// Default is true when the enclosing grid has a DataProvider; IsVisibleProperty shows it
		/// only for Variable sources in such a grid.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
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

		#endregion

		#region "Attribute" Properties

		/// <summary>
		/// Shown only for Attribute sources; GetAttributeValue uses its name as the slot's
		/// attribute value.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowMissingObject = false, AllowNone = false)]
		[Category("Attribute Definition")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference Attribute
		{
			get
			{
				return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute");
			}
			set
			{
				SetPropertyValue("Attribute", value);
			}
		}
		#endregion

		#region Properties Window methods
		/// <summary>
		/// Answers, for the properties window, whether a property is visible. Names not listed here
		/// are always visible. grid is the nearest BaseGridNode ancestor and is null outside a
		/// grid.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "Field":
				case "FieldSpecifier":
				case "SDT":
					return Source == DynamicLayoutVariableSourceEnum.SDT;

				case "BasedOn":
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;

				case "LoadFromAttribute":
					if (Source != DynamicLayoutVariableSourceEnum.Variable) { return false; }
					// BasedOn is read from the passed property bag, while Source is read from the
					// node itself.
					Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOn = propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
					if (basedOn == null) { return false; }
					if (basedOn.BasedOn != Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute) { return false; }
					if (grid == null) { return false; }

					// LoadFromAttribute and LoadFromDataProvider are never visible together, since
					// one needs the grid's DataProvider to be null and the other needs it set.
					return (grid.DataProvider == null);

				case "LoadFromDataProvider":
					if (Source != DynamicLayoutVariableSourceEnum.Variable) { return false; }
					if (grid == null) { return false; }
					return (grid.DataProvider != null);

				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;

				case "Include":
					// Include is editable only for optional slots; when no definition matches
					// LayoutSlotName, it stays visible.
					LayoutDefinitionVariableNode optionControlNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));
					if (optionControlNode == null) { return true; }
					return optionControlNode.Optional;

				case "SelectedKey":
					return grid != null;
			}
			
			return true;
		}

		/// <summary>
		/// Reports whether a default was produced, which happens exactly when value is non-null.
		/// Unknown properties, and Description for an SDT source, give false. The two Load flags
		/// are boxed booleans, so they always give true, even when the value is false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			string field;
			KBObjectReference sdt;

			switch (propertyName)
			{
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;

				case "Description":
					// The choice follows the node's current Source, while the description itself
					// is built from the property bag.
					DynamicLayoutVariableSourceEnum source = this.Source;
					if (source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						value = GetDefaultDescriptionForAttribute(properties);
						break;
					}
					if (source == DynamicLayoutVariableSourceEnum.Variable)
					{
						value = GetDefaultDescriptionForVariable(properties);
						break;
					}

					value = null;
					break;

				case "SDT":
					SDTHandlingHelper.GetSDTReference(this, out sdt, out field);
					value = sdt;
					break;
					
				case "FieldSpecifier":
					SDTHandlingHelper.GetSDTReference(this, out sdt, out field);
					if (String.IsNullOrEmpty(field))
					{
						value = properties.GetPropertyValue<string>("Field");
					}
					else
					{
						value = field + "." + properties.GetPropertyValue<string>("Field");
					}
					break;

				case "LoadFromAttribute":
					BaseGridNode grid = this.GetParent<BaseGridNode>();
					// Outside a grid, or in a grid with no BaseTrn, the default is false.
					value = (grid != null) && (grid.BaseTrn != null);
					break;

				case "LoadFromDataProvider":
					grid = this.GetParent<BaseGridNode>();
					value = (grid != null) && (grid.DataProvider != null);
					break;

				default:
					value = null;
					break;
			}

			return (value != null);
		}

		/// <summary>
		/// Uses the referenced attribute's contextual title; without an attribute reference, it
		/// uses the singular form Language.Pluralizer gives for InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attRef != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = attRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return att.ContextualTitleProperty;
			}
			else
			{
				string internalName = (string)properties.GetPropertyValue<string>("InternalName");

				return Language.Pluralizer.ToSingular(internalName);
			}
		}

		/// <summary>
		/// Picks the description of a Variable slot: the contextual title of the attribute the
		/// variable is based on, or an empty string when there is no InternalName, or else a spaced
		/// singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOn = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
			if (basedOn != null && basedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
			{
				value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey)).ContextualTitleProperty;
			}
			else if (String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				value = string.Empty;
			}
			else
			{
				// The regex inserts a space between each lowercase letter and a following
				// uppercase letter, so "CustomerName" becomes "Customer Name" and "firstName"
				// becomes "first Name".
				value = Regex.Replace(Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			return value;
		}
		#endregion

		#region IDynamicLayoutContentNode Members
		/// <summary>
		/// Skips all checks, returning true, when Include is false and the slot is optional.
		/// Otherwise it checks what the Source requires and stops at the first failure. That
		/// failure adds one error naming the slot and the parent's caption, and the method returns
		/// false.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool included = true;
			if (!Include)
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));
				included = !varDefinition.Optional;
			}
			if (!included) { return true; }

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (this.Attribute == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// The name must be non-empty and made only of letters, digits and underscores:
					// "Cust_1" passes, while "Cust-1" and "" fail.
					if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (this.FieldSpecifier == null || string.IsNullOrEmpty(this.FieldSpecifier))
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}
			return true;
		}

		/// <summary>
		/// Edits the layout XML for this slot. If the slot is optional and not included, all nodes
		/// matched by the slot's XPath expression are removed. Otherwise each matched node gets
		/// this node's source expression, label caption and, for SDT sources, field specifier, and
		/// is added to modifiedNodes.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s)
		{
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));

			if (varDefinition.Optional && ! Include)
			{
				// Matches are copied into a list first, so the removals happen only after the
				// XPath result has been fully read.
				List <XmlNode> tempVarDefinitionList = new List<XmlNode>();
				foreach (XmlNode varDefinitionNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					tempVarDefinitionList.Add(varDefinitionNode);
				}
				foreach (XmlNode varDefinitionNode in tempVarDefinitionList)
				{
					varDefinitionNode.ParentNode.RemoveChild(varDefinitionNode);
				}
			}
			else
			{
				foreach (XmlNode varDefinitionNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					// Overwrites the node's "attribute" XML attribute with GetAttributeValue, for
					// example an attribute name or "&" followed by a variable name.
					varDefinitionNode.Attributes["attribute"].Value = this.GetAttributeValue();
					SDLayoutHelper.SetProperty(varDefinitionNode, "labelCaption", Description);
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						SDLayoutHelper.SetProperty(varDefinitionNode, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
					}
					modifiedNodes.Add(varDefinitionNode);
				}
			}
			
		}
		#endregion

		#region IGridSDTVariableNode Members

		/// <summary>
		/// Finds the enclosing node that defines the SDT and builds the variable name from it
		/// recursively. With no such ancestor, it throws an SDPanelDesignerException that names
		/// Field.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode parentSDTDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this as IGridSDTVariableNode);

			if (parentSDTDefinerNode == null)
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			}

			return SDTHandlingHelper.GetSDTVariableName_recursive(parentSDTDefinerNode);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Turns Source into the expression the generated layout binds to. An attribute gives its
		/// plain name, a variable gives "&amp;" plus this node's variable name, and an SDT gives
		/// "&amp;" plus the SDT variable name. Any other Source value throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string attName;

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					attName = Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					attName = "&" + this.GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					attName = "&" + this.GetSDTVariableName();
					break;
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}

			return attName;
		}
		#endregion

		#region Transformation map

		/// <summary>
		/// Records how the slot's template variable is renamed. The key is "&amp;" plus the
		/// variable name of the slot definition, and the value is this node's expression. It
		/// applies the same inclusion rule as ApplyTransformation. The indexer assignment
		/// overwrites any earlier entry with the same key.
		/// </summary>
		public void AddControlsToTransformationMap(Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, System.Collections.Generic.Dictionary<string, string> controlNameMap, System.Collections.Generic.Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));

			if (!varDefinition.Optional || Include)
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue();
				}
				else if (this.Parent.Parent is BaseGridNode)
				{
					// Only the grandparent is tested: with SDT variable Sdt and FieldSpecifier
					// Name, a slot in a grid maps to "&Sdt.CurrentItem.Name", and one elsewhere
					// maps to "&Sdt.Name".
					variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + ".CurrentItem." + this.FieldSpecifier;
				}
				else
				{
					variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + "." + this.FieldSpecifier;
				}
			}

		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Iterator that yields at most one FormVariable, with id "Variable", and only for Variable
		/// sources. A domain-based BasedOn sets DomainBasedOn; every other kind sets
		/// AttributeBasedOn. Nothing runs until the result is enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable variable = new Variable(varPart);

				if (this.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Domain)
				{
					variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
				}
				else
				{
					variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				yield return new FormVariable(variable, "Variable");
			}
		}

		#endregion

		#region Dynamic layout inference methods
		/// <summary>
		/// Chooses an attribute from the data source by the slot's preferences, tried in this
		/// order: primary key, description attribute, image attribute, then a candidate based
		/// directly on the preferred domain, then one whose base object is itself based on that
		/// domain. The first non-null choice wins. With no choice, CandidateInternalName becomes
		/// the Source name, such as "Attribute".
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute selected = null;
			if (varDefinition.PreferPrimaryKey)
			{
				selected = pkAtt;
				this.SelectedKey = true;
			}
			if (selected == null && varDefinition.PreferDescriptionAttribute)
			{
				selected = datt;
			}
			if (selected == null && varDefinition.PreferImageAttribute)
			{
				selected = iatt;
			}
			if ((selected == null) && (varDefinition.PreferAttributesBasedOnDomain != null))
			{
				selected = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}
			if ((selected == null) && (varDefinition.PreferAttributesBasedOnDomain != null))
			{
				selected = candidateAttributes.FirstOrDefault(t =>
				{
					// This second pass looks one level deeper, at the domain of the object each
					// candidate is based on.
					IDomainTypedObject typedObject = KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject;
					return (typedObject != null) && (typedObject.DomainBasedOn != null) && (typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
				});
			}
			if (selected != null)
			{
				// One chosen attribute fills the candidate name, Field, BasedOn and the Attribute
				// reference, so every Source sees the same choice.
				this.CandidateInternalName = selected.Name;
				this.Field = selected.Name;
				this.BasedOn = selected.BasedOn;
				this.Attribute = new KBObjectReference(selected.BasedOn.ObjKey);
			}
			else
			{
				this.CandidateInternalName = this.Source.ToString();
			}
		}
		#endregion

		#region Utilitarian methods

		/// <summary>
		/// True when Include is set or the matching slot definition is not optional, the same rule
		/// ApplyTransformation and AddControlsToTransformationMap use to keep a slot.
		/// </summary>
		private bool WillBeIncluded()
		{
			if (Include) { return true; }
			LayoutDefinitionVariableNode optionControlNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));
			return !optionControlNode.Optional;
		}
		#endregion

		#region IGridVariableNode, IGridAttributeNode Members

		/// <summary>
		/// Fixed answers for the grid interfaces: this node never shows in the selected grid and
		/// has no selection or key variable.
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
		/// Name of this node's variable for id "Variable"; validation, grid initialization and
		/// GetAttributeValue all read it.
		/// </summary>
		public string VariableName
		{
			get { return this.GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Returns assignment lines for the grid's load code, or an empty string. In an attributes
		/// grid, with LoadFromAttribute set and an attribute-based variable Total on attribute
		/// InvoiceTotal, the result is "&amp;Total = InvoiceTotal".
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			System.Text.StringBuilder ret = new System.Text.StringBuilder();

			if (GridType == GridType_Enum.AttributesGrid)
			{
				if ((BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute) && (LoadFromAttribute))
				{
					KBObjectReference att = new KBObjectReference(BasedOn.ObjKey);
					ret.AppendLine(string.Format("&{0} = {1}", this.VariableName, att.GetName(FormDesignerPart.Model)));
				}
			}
			else if ((GridType == GridType_Enum.DataProviderGrid) && LoadFromDataProvider)
			{
				// {0} appears twice, so the data provider item member is assumed to share the
				// variable's name: variable Total and item variable Item give "&Total =
				// &Item.Total".
				ret.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			return ret.ToString();
		}

		#endregion
		
		#region Help support
		public override int GetHelpPageId()
		{
			return 20899;
		}
		#endregion

		#region IGridVariableNode Members


		/// <summary>
		/// Explicit implementation that gives IGridVariableNode callers the node's InternalName.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return InternalName; }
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
