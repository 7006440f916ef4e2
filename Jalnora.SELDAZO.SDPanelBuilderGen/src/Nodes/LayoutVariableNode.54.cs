/*
 * Represents one variable slot of a dynamic layout and turns it into panel output: it holds the
 * slot's properties, decides which of them the property grid shows and what their defaults are,
 * and validates them. Most members find the layout definition child whose InternalName equals
 * LayoutSlotName and use that entry's Optional flag, variable name and XPath expression.
 * ApplyTransformation rewrites or removes the matching layout XML nodes.
 * AddControlsToTransformationMap records the variable renaming, and GetVariables and
 * InitializeGridVariable declare the variable and emit the code that loads it.
 * InferPropertiesFromDatasource fills the attribute-related properties from the attributes of a
 * data source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The icon keys declared here are the same strings that ImageName returns for excluded
	/// attribute and variable slots.
	/// </summary>
	[IconDefAttribute("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[VariableDefAttribute("Variable", VariableVisibilityType_Enum.ExportedAndDefined, "{InternalName}", true)]
	[IconDefAttribute("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[NodeDefinitionAttribute("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Properties

		/// <summary>
		/// Builds the tree caption from the source-specific name and appends the slot name in
		/// parentheses. For example, an SDT named Customer with FieldSpecifier Name in slot Title
		/// gives "Customer.Name (Title)". This getter checks only Include and not WillBeIncluded,
		/// so a required slot with Include false still shows "Not Included".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string baseCaption; 
				if (!Include)
				{
					baseCaption = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute == null)
								baseCaption = "Attribute";
							else
								baseCaption = Attribute.GetName(((KBObjectPart)FormDesignerPart).Model);
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Uses the SDT and field form only when the SDT reference exists, its
							// name is non-empty and FieldSpecifier is set. In any other case it
							// falls back to the base caption.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(((KBObjectPart)FormDesignerPart).Model)) && !string.IsNullOrEmpty(FieldSpecifier))
								baseCaption = String.Format("{0}.{1}", SDT.GetName(((KBObjectPart)FormDesignerPart).Model), FieldSpecifier);
							else
								baseCaption = base.InternalCaption;
							break;
						// Covers the Variable source and any other enum value, which show the
						// node's InternalName.
						default:
							baseCaption = InternalName;
							break;
					}
				}

				return (string.IsNullOrEmpty(LayoutSlotName)) ? baseCaption : baseCaption + " (" + LayoutSlotName + ")";
			}  
		}

		/// <summary>
		/// SDT slots always use the SDT icon. Attribute and variable slots switch to the excluded
		/// icons only when WillBeIncluded is false, that is, when the slot is optional and Include
		/// is off.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded())
							return "Attribute";
						else
							return "NOT_INCLUDED_ATT";
					default:
						if (WillBeIncluded())
							return "Variable";
						else
							return "NOT_INCLUDED_VAR";
				}
			}
		}

		/// <summary>
		/// Key that links this node to its slot in the layout definition: a definition child
		/// matches when its InternalName equals this value. Include visibility, inclusion checks,
		/// XML transformation and the name map all depend on that match.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.ReadOnly(true)]
		public string LayoutSlotName { get { return GetPropertyValue<string>("LayoutSlotName"); } set { SetPropertyValue("LayoutSlotName", value); } }

		/// <summary>
		/// Takes effect only when the matched slot is Optional. For a required slot, WillBeIncluded
		/// and ApplyTransformation treat the node as included even when this is false.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[System.ComponentModel.DefaultValue(true)]
		public bool Include { get { return GetPropertyValue<bool>("Include"); } set { SetPropertyValue("Include", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description { get { return GetPropertyValue<string>("Description"); } set { SetPropertyValue("Description", value); } }

		/// <summary>
		/// Chooses which property group is visible and used: SDT/Field/FieldSpecifier, Attribute,
		/// or BasedOn. Its default comes from the parent LayoutContentNode's DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source { get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); } set { SetPropertyValue("Source", value); } }

		[NodePropertyDefinition]
		[System.ComponentModel.Description("Include In Selection Key")]
		[System.ComponentModel.DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool SelectedKey { get { return GetPropertyValue<bool>("SelectedKey"); } set { SetPropertyValue("SelectedKey", value); } }

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[System.ComponentModel.Category("SDT Definition")]
		[System.ComponentModel.ReadOnly(true)]
		public KBObjectReference SDT { get { return GetPropertyValue<KBObjectReference>("SDT"); } set { SetPropertyValue("SDT", value); } }

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[System.ComponentModel.Category("SDT Definition")]
		public string Field { get { return GetPropertyValue<string>("Field"); } set { SetPropertyValue("Field", value); } }

		/// <summary>
		/// When not set, GetDefaultValue derives it from the SDT name and Field, for example
		/// "Order.Total", or just Field when no SDT name is found.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[System.ComponentModel.Category("SDT Definition")]
		[System.ComponentModel.ReadOnly(true)]
		public string FieldSpecifier { get { return GetPropertyValue<string>("FieldSpecifier"); } set { SetPropertyValue("FieldSpecifier", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[System.ComponentModel.Category("Variable Definition")]
        public BasedOnReference BasedOn { get { return GetPropertyValue<BasedOnReference>("BasedOn"); } set { SetPropertyValue("BasedOn", value); } }

		/// <summary>
		/// Read by InitializeGridVariable for the default grid type, where it adds an assignment
		/// from the based-on attribute.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[System.ComponentModel.Category("Variable Definition")]
		public bool LoadFromAttribute { get { return GetPropertyValue<bool>("LoadFromAttribute"); } set { SetPropertyValue("LoadFromAttribute", value); } }

		/// <summary>
		/// Read by InitializeGridVariable for data provider grids, where it adds an assignment from
		/// the data provider item.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[System.ComponentModel.Category("Variable Definition")]
		public bool LoadFromDataProvider { get { return GetPropertyValue<bool>("LoadFromDataProvider"); } set { SetPropertyValue("LoadFromDataProvider", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[System.ComponentModel.Category("Attribute Definition")]
		public KBObjectReference Attribute { get { return GetPropertyValue<KBObjectReference>("Attribute"); } set { SetPropertyValue("Attribute", value); } }

		#endregion
		#region Visible/default resolvers

		/// <summary>
		/// The enclosing grid is looked up once before the switch because several cases depend on
		/// it. Property names not listed in the switch are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;

				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;

				case "BasedOn":
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;

				case "Include":
					// Include is shown only when the matched slot definition is optional. If no
					// definition matches LayoutSlotName, it stays visible.
					LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)System.Linq.Enumerable.FirstOrDefault<BaseDesignerNode>((IEnumerable<BaseDesignerNode>)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children, (Func<BaseDesignerNode, bool>)(n => n.InternalName == LayoutSlotName));
					if (varDefinition != null)
						return varDefinition.Optional;
					return true;

				case "SelectedKey":
					return grid != null;

				// Shown only for Variable sources that sit inside a grid with a data provider.
				case "LoadFromDataProvider":
					if (Source != DynamicLayoutVariableSourceEnum.Variable)
						return false;
					return grid != null && grid.DataProvider != null;

				case "LoadFromAttribute":
					if (Source != DynamicLayoutVariableSourceEnum.Variable)
						return false;
					// BasedOn is read from the property bag, so a value still being edited is
					// used, while Source comes from the node itself. The property is shown only
					// for a variable based on an attribute inside a grid that has no data
					// provider.
					BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
					{
						if (grid == null)
							return false;
						return grid.DataProvider == null;
					}
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true only when a default was produced. A Description with an SDT source leaves
		/// value null and returns false. The LoadFrom cases box a bool, so they always report a
		/// default, even when that default is false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "Description":
					DynamicLayoutVariableSourceEnum source = Source;
					if (source == DynamicLayoutVariableSourceEnum.Attribute)
						value = GetDefaultDescriptionForAttribute(properties);
					else if (source == DynamicLayoutVariableSourceEnum.Variable)
						value = GetDefaultDescriptionForVariable(properties);
					break;
				case "FieldSpecifier":
					// Only the SDT name is needed here, so the reference is discarded. For
					// example, sdtName "Order" and Field "Total" give "Order.Total". An empty name
					// gives just "Total".
					SDTHandlingHelper.GetSDTReference((BaseDesignerNode)this, out KBObjectReference _, out string sdtName);
					if (string.IsNullOrEmpty(sdtName))
						value = properties.GetPropertyValue<string>("Field");
					else
						value = sdtName + "." + properties.GetPropertyValue<string>("Field");
					break;
				case "SDT":
					// The reverse of the FieldSpecifier case: this keeps the reference and
					// discards the name.
					SDTHandlingHelper.GetSDTReference((BaseDesignerNode)this, out KBObjectReference sdtReference, out string _);
					value = sdtReference;
					break;
				case "LoadFromDataProvider":
					BaseGridNode parent = this.GetParent<BaseGridNode>();
					value = (object) (parent != null && parent.DataProvider != null);
					break;
				case "LoadFromAttribute":
					BaseGridNode parent1 = this.GetParent<BaseGridNode>();
					value = (object) (parent1 != null && parent1.BaseTrn != null);
					break;
			}
			return value != null;
		}

		#region Default value

		/// <summary>
		/// Uses the referenced attribute's contextual title when an Attribute is set. Otherwise it
		/// uses the singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attReference = properties.GetPropertyValue<KBObjectReference>("Attribute");

			if (attReference != null)
				return (attReference.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// A variable based on an attribute takes that attribute's contextual title. Without an
		/// attribute basis, the singular form of InternalName gets a space at each
		/// lowercase-to-uppercase boundary, so a singular "CustomerName" becomes "Customer Name".
		/// An empty name gives an empty description.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object defaultValue;

			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
				defaultValue = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				defaultValue = string.Empty;
			else
				defaultValue = System.Text.RegularExpressions.Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");

			return defaultValue;
		}
		#endregion
		#endregion
		#region Validation
		/// <summary>
		/// Slots that will not be included pass without checks. Otherwise the first problem found
		/// adds a warning positioned at this node and returns false, so at most one message is
		/// added per call.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!WillBeIncluded())
				return true;

			string parentCaption = (this.Parent as LayoutContentNode).InternalCaption;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, parentCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition((BaseDesignerNode)this) }));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, parentCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition((BaseDesignerNode)this) }));
						return false;
					}
					// The name must be one or more ASCII letters, digits or underscores. For
					// example, "Qty_2" passes and "my-var" fails.
					if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, parentCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition((BaseDesignerNode)this) }));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, parentCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition((BaseDesignerNode)this) }));
						return false;
					}
					break;
			}

			return true;
		} 
		#endregion

		/// <summary>
		/// Finds this node's slot definition and applies it to every layout XML node matched by the
		/// definition's XPath expression. An optional slot that is excluded has all its matches
		/// removed, and the method returns without rewriting anything.
		/// </summary>
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<System.Xml.XmlNode> modifiedNodes, System.Xml.XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)System.Linq.Enumerable.FirstOrDefault<BaseDesignerNode>((IEnumerable<BaseDesignerNode>)layoutNode.Children, (Func<BaseDesignerNode, bool>)(n => n.InternalName == LayoutSlotName));

			if (varDefinition.Optional && !Include)
			{
				// The matches are copied into a list before removal so that deleting nodes does
				// not change the node list being enumerated.
				List<System.Xml.XmlNode> nodesToRemove = new List<System.Xml.XmlNode>();
				foreach (System.Xml.XmlNode varNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(varNode);
				}

				foreach (System.Xml.XmlNode varNode in nodesToRemove)
				{
					varNode.ParentNode.RemoveChild(varNode);
				}

				return;

			}

			foreach(System.Xml.XmlNode varNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
			{
				// Points the layout control at this slot's data: an attribute name, or "&"
				// followed by a variable name. The label caption is set from Description.
				varNode.Attributes["attribute"].Value = GetAttributeValue();

				SDLayoutHelper.SetProperty(varNode, "labelCaption", Description);

				// Only SDT slots carry a field specifier, resolved through the helper from the SDT
				// and FieldSpecifier. Each rewritten node is reported to the caller through
				// modifiedNodes.
				if (Source == DynamicLayoutVariableSourceEnum.SDT)
					SDLayoutHelper.SetProperty(varNode, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(((KBObjectPart)FormDesignerPart).Model, SDT, FieldSpecifier));

				modifiedNodes.Add(varNode);
			}
		}

		/// <summary>
		/// Walks up to the node that defines the SDT and asks the helper for that SDT's variable
		/// name. It throws when the node is not inside an SDT section.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode sdt = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdt == null)
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, Field));
			else
				return SDTHandlingHelper.GetSDTVariableName_recursive(sdt);
		}

		/// <summary>
		/// Produces the value written into the layout and the name map. For example, a Variable
		/// source whose variable is named Qty gives "&amp;Qty". An unsupported source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string attValue;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					attValue = Attribute.GetName(((KBObjectPart)FormDesignerPart).Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					attValue = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					attValue = "&" + GetSDTVariableName();
					break;
				default:
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}

			return attValue;
		}

		/// <summary>
		/// Maps the slot definition's own variable, "&amp;" plus its name, to this node's value,
		/// and overwrites any earlier entry with the same key. Excluded optional slots add nothing.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)System.Linq.Enumerable.FirstOrDefault<BaseDesignerNode>((IEnumerable<BaseDesignerNode>)layoutNode.Children, (Func<BaseDesignerNode, bool>)(n => n.InternalName == LayoutSlotName));

			if (varDefinition.Optional && !Include)
			{
				// Nothing
			}
			else if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue();
			}
			else
			{
				// An SDT field is addressed through the collection's current item when the
				// grandparent is a grid. For example, "&Sdt.CurrentItem.Name" inside a grid and
				// "&Sdt.Name" outside one.
				if (this.Parent.Parent is BaseGridNode)
					variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + FieldSpecifier;
				else
					variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
			}
		}

		/// <summary>
		/// Lazy iterator that yields one variable named "Variable" only for Variable sources. Other
		/// sources declare no variable.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			LayoutVariableNode varNode = this;

			if (varNode.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable var = new Variable(varPart);

				// A domain basis sets DomainBasedOn. Any other non-null basis is loaded as an
				// attribute, and the "as" cast leaves AttributeBasedOn null if the object is not
				// an attribute.
				if (varNode.BasedOn != null && varNode.BasedOn.BasedOn == BasedOnType.Domain)
					var.DomainBasedOn = KBObject.Get(((KBObjectPart)varNode.FormDesignerPart).Model, varNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
				else if (varNode.BasedOn != null)
					var.AttributeBasedOn = KBObject.Get(((KBObjectPart)varNode.FormDesignerPart).Model, varNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

				yield return new FormVariable(var, "Variable");
			}
		}

		/// <summary>
		/// Picks an attribute by the slot definition's preferences in a fixed order: primary key,
		/// description, image, an attribute based directly on the preferred domain, then an
		/// attribute whose base object's domain matches. The first non-null candidate wins.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute candidateAtt = null;

			if (varDefinition.PreferPrimaryKey)
			{
				candidateAtt = pkAtt;
				// SelectedKey becomes true whenever the primary key is preferred, even if pkAtt is
				// null and a later preference supplies the candidate.
				SelectedKey = true;
			}

			if (candidateAtt == null && varDefinition.PreferDescriptionAttribute)
				candidateAtt = datt;

			if (candidateAtt == null && varDefinition.PreferImageAttribute)
				candidateAtt = iatt;

			if (candidateAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
				candidateAtt = System.Linq.Enumerable.FirstOrDefault<AbstractAttribute>((IEnumerable<AbstractAttribute>)candidateAttributes, (Func<AbstractAttribute, bool>)(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey));

			// The second domain pass matches indirectly. It loads each candidate's base object and
			// compares that object's DomainBasedOn key, skipping objects that are not domain-typed
			// or have no domain.
			if (candidateAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
				candidateAtt = System.Linq.Enumerable.FirstOrDefault<AbstractAttribute>((IEnumerable<AbstractAttribute>)candidateAttributes, (Func<AbstractAttribute, bool>)(t =>
				{
					IDomainTypedObject typedObject = KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, t.BasedOn.ObjKey) as IDomainTypedObject;

					if (typedObject == null || typedObject.DomainBasedOn == null)
						return false;
					return typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				}));

			// A found candidate fills the name, Field, BasedOn and Attribute from one attribute.
			// Without a candidate, only the internal name is set, to the Source enum's name.
			if (candidateAtt != null)
			{
				CandidateInternalName = candidateAtt.Name;
				Field = candidateAtt.Name;
				BasedOn = candidateAtt.BasedOn;
				Attribute = new KBObjectReference(candidateAtt.BasedOn.ObjKey);
			}
			else
			{
				CandidateInternalName = Source.ToString();
			}
		}

		/// <summary>
		/// True when Include is set or the matched slot is not optional. For example, Include false
		/// on a required slot still yields true.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((LayoutDefinitionVariableNode)System.Linq.Enumerable.FirstOrDefault<BaseDesignerNode>((IEnumerable<BaseDesignerNode>)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children, (Func<BaseDesignerNode, bool>)(n => n.InternalName == LayoutSlotName))).Optional;
		}

		#region IGridVariableNode Members

		/// <summary>
		/// These slots never appear in a selection grid and expose no selection or key variable.
		/// </summary>
		public bool ShowInSelectedGrid { get { return false; } }
		public string SelectedVariableName { get { return null; } }
		public string GridKeyVariableName { get { return null; } }
		public string VariableName
		{ 
			get 
			{ 
				return GetVariableNameFromId("Variable"); 
			}		
		}
		string IGridVariableNode.InternalName { get { return InternalName; } }

		/// <summary>
		/// Returns generated assignment lines, each ending with a line break, or an empty string
		/// when nothing applies. The default grid type loads a variable based on an attribute from
		/// that attribute. A data provider grid copies the same-named member of the item variable,
		/// for example "&amp;Price = &amp;Item.Price".
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();

			if (GridType == default(GridType_Enum))
			{
				if (Source == DynamicLayoutVariableSourceEnum.Variable && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					KBObjectReference att = new KBObjectReference(BasedOn.ObjKey);

					sb.AppendLine(string.Format("&{0} = {1}", VariableName, att.GetName(((KBObjectPart)FormDesignerPart).Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (LoadFromDataProvider)
					sb.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		#endregion

		#region IValidateNode implementation

		/// <summary>
		/// The explicit interface member forwards to the inherited IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return IsValid();
		}

		#endregion
	}
}
