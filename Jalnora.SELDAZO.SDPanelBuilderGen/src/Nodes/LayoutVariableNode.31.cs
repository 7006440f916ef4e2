/*
 * Represents one slot of a dynamic layout, filled from a variable, an attribute or an SDT field
 * depending on Source. Designer properties are stored in the node's property bag, and their
 * visibility and defaults are worked out from Source and from the enclosing grid. The slot's
 * definition is found by matching LayoutSlotName against the InternalName of the layout
 * definition's children, and that definition's Optional flag decides how Include is honoured. At
 * generation time ApplyTransformation rewrites the layout XML, AddControlsToTransformationMap
 * records name replacements, and GetVariables declares the variable a Variable-sourced slot needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using System.ComponentModel;
using Artech.Common.Helpers.Language;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Packages.Patterns;
using Artech.Architecture.UI.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[VariableDef("Variable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the tree caption from Include and Source, then appends the slot name. For
		/// example, an included Attribute slot referencing CustomerName in slot Title shows
		/// "CustomerName (Title)", and an excluded node in the same slot shows "Not Included
		/// (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get 
			{
				string includedInfo = "";
				// The do/while(false) lets the Include check leave early with break; the breaks
				// inside the switch only leave the switch, and the loop ends after one pass
				// anyway.
				do
				{
					if (!Include)
					{
						includedInfo = "Not Included";
						break;
					}

					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute == null)
							{
								includedInfo = "Attribute";
								break;
							}

							includedInfo = Attribute.GetName(FormDesignerPart.Model);
							break;

						case DynamicLayoutVariableSourceEnum.Variable:
						// Variable and any Source value not listed here both show the node's
						// InternalName.
						default:
							includedInfo = InternalName;
							break;

						case DynamicLayoutVariableSourceEnum.SDT:
							// Without a named SDT reference and a non-empty field specifier there
							// is nothing to compose, so the base caption is used.
							if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
							{
								includedInfo = base.InternalCaption;
							}
							else
							{
								includedInfo = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							}
							break;
					}

				} while (false);

				if (string.IsNullOrEmpty(LayoutSlotName))
					return includedInfo;

				return (string)(string.Concat(includedInfo, " (", LayoutSlotName, ")"));
			}
		}

		public override string ImageName
		{
			get 
			{
				// SDT slots always get the SDT icon, even when excluded; the other sources switch
				// to the icon names declared by the IconDef attributes when WillBeIncluded is
				// false.
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Attribute:
						return WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
					default:
						return WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
				}
			}
		}

		#region Node Properties

		/// <summary>
		/// Read-only key that ties this node to its slot definition; every lookup of the definition
		/// compares it with the definition children's InternalName.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue((String)"")]
		public string LayoutSlotName
		{
			get { return base.GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Shown only when the slot definition is optional (see IsVisibleProperty); a false value
		/// matters only for optional slots.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get { return base.GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return base.GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return base.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }

		}

		/// <summary>
		/// InferPropertiesFromDatasource sets this when the slot prefers a primary key;
		/// IsVisibleProperty shows it only inside a grid.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[DefaultValue((bool)false)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool SelectedKey
		{
			get { return base.GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }

		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference SDT
		{
			get { return base.GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			get { return base.GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Default is recomputed from Field; see GetDefaultValue for how the path prefix is joined.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string FieldSpecifier
		{
			get { return base.GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}
		
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public BasedOnReference BasedOn
		{
			get { return base.GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromAttribute
		{
			get { return base.GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromDataProvider
		{
			get { return base.GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinition]
		[Category("Attribute Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowMissingObject = false, AllowNone = false)]
		public KBObjectReference Attribute
		{
			get { return base.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		#endregion

		#region INodeIsVisibleProperty implementation

		/// <summary>
		/// Returns whether the designer shows a property; any name not handled below, and Include
		/// when no slot definition matches, stays visible. LoadFromDataProvider needs a parent grid
		/// with a data provider and LoadFromAttribute needs a parent grid without one, so at most
		/// one of the two is visible at a time.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parent = this.GetParent<BaseGridNode>();
			switch (propertyName)
			{
				// source-dependent properties
				case "VariableName":
				case "BasedOn": return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Attribute": return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SDT":
				case "Field":
				case "FieldSpecifier": return Source == DynamicLayoutVariableSourceEnum.SDT;

				case "LoadFromDataProvider":
					return Source == DynamicLayoutVariableSourceEnum.Variable && parent != null && parent.DataProvider != null;
				case "LoadFromAttribute":
				{
					if (Source != DynamicLayoutVariableSourceEnum.Variable)
						return false;
					// BasedOn is read from the property bag passed in, so visibility follows the
					// value held there.
					BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					return basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && parent != null && parent.DataProvider == null;
				}

				// other properties
				case "SelectedKey":
					return parent != null;
					
				// Optional property
				case "Include":
				{
					// The parent is expected to be a LayoutContentNode; the slot definition is the
					// first child whose InternalName equals this node's slot name.
					LayoutDefinitionVariableNode varDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
					if (varDefinition != null)
						return varDefinition.Optional;
					break;
				}
			}
			return true;		
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Supplies defaults for properties marked with a default-value resolver and returns true
		/// only when a value was produced. Description for an SDT source leaves value null, so it
		/// reports no default; the two Load flags are boxed bools and always count as produced,
		/// even when false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			KBObjectReference basedOn;
			string fieldSpecifier;
			BaseGridNode parentGrid;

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
					// Takes the parent content node's default source; a null there reports no
					// default.
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "SDT":
					SDTHandlingHelper.GetSDTReference(this, out basedOn, out fieldSpecifier);
					value = basedOn;
					break;
				case "FieldSpecifier":
				{
					SDTHandlingHelper.GetSDTReference(this, out basedOn, out fieldSpecifier);
					// The helper's path is prefixed to Field: a path of "Items" with Field "Name"
					// gives "Items.Name", while an empty path gives just "Name".
					value = String.IsNullOrEmpty(fieldSpecifier) ? properties.GetPropertyValue<string>("Field") : string.Concat(fieldSpecifier, ".", properties.GetPropertyValue<string>("Field"));
					break;
				}
				case "LoadFromDataProvider":
					parentGrid = this.GetParent<BaseGridNode>();
					value = (parentGrid != null && parentGrid.DataProvider != null);
					break;
				case "LoadFromAttribute":
					parentGrid = this.GetParent<BaseGridNode>();
					// Defaults on when the enclosing grid has a base transaction, even though
					// IsVisibleProperty hides the flag when the grid has a data provider.
					value = (parentGrid != null && parentGrid.BaseTrn != null);
					break;
			}

			return value != null;
		}

		/// <summary>
		/// Uses the referenced attribute's contextual title; without a reference it falls back to
		/// the singular form of the node's InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference basedOn = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (basedOn != null)
				return (basedOn.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			else
				return (Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")));
		}

		/// <summary>
		/// For an attribute-based variable the attribute's contextual title is used. Otherwise the
		/// singularised InternalName is split at each lower-to-upper case change, so if the
		/// pluralizer turns "CustomerNames" into "CustomerName", the result is "Customer Name". An
		/// empty name gives an empty description.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object description;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				description = ((Jalnora.Genexus.Common.Objects.Attribute) Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else
			{
				if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
					description = string.Empty;
				else
					description = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			return description;
		}

		#endregion

		#region IValidateNode Members

		/// <summary>
		/// An excluded node is validated only when its slot is mandatory. Each Source then checks
		/// one required value, adds an error positioned at this node and returns false at the first
		/// failure; a Source not listed passes.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool mustValidate = true;

			if (!Include)
			{
				LayoutDefinitionVariableNode varDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
				mustValidate = !varDefinition.Optional;
			}

			if (!mustValidate)
				return true;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// The generated variable name may contain only ASCII letters, digits and
					// underscores: "Cust_Name1" passes, "Cust Name" fails.
					if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Maps the interface's IsValid onto the base node's implementation.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}

		#endregion

		#region IDynamicLayoutContentNode

		/// <summary>
		/// For an optional slot the user excluded, every XML element matched by the slot's XPath is
		/// removed from the layout. Otherwise each match is pointed at this node's value, given the
		/// description as label caption and, for SDT sources, a field specifier, and is then
		/// recorded in modifiedNodes.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
			if (varDefinition.Optional && Include == false)
			{
				// Matches are gathered before any removal so the node list is not changed while it
				// is being walked.
				List<XmlNode> toDelete = new List<XmlNode>();
				foreach (XmlNode xmlNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					toDelete.Add(xmlNode);
				}

				foreach (var item in toDelete)
				{
					item.ParentNode.RemoveChild(item);
				}
			}
			else
			{
				foreach (XmlNode xmlNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					// Each matched element must already carry an XML attribute named attribute;
					// its value is replaced with the reference built by GetAttributeValue.
					xmlNode.Attributes["attribute"].Value = this.GetAttributeValue();

					SDLayoutHelper.SetProperty(xmlNode, "labelCaption", this.Description);
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						SDLayoutHelper.SetProperty(xmlNode, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
					}

					modifiedNodes.Add(xmlNode);
				}
			}
		}

		/// <summary>
		/// Resolves the name of the variable that holds the SDT by walking up to the node that
		/// defines it; a node outside any SDT section raises a designer exception naming the Field.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode sdtSection = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtSection == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			}
			return (string)SDTHandlingHelper.GetSDTVariableName_recursive(sdtSection);
		}

		/// <summary>
		/// Variables and SDTs are referenced with a leading "&amp;" (for example
		/// "&amp;CustomerName"), while attributes use their bare name; any other Source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string value;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					value = "&" + this.GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					value = Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					value = "&" + this.GetSDTVariableName();
					break;
				default:
					throw new SDPanelDesignerException(String.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}

			return value;
		}

		/// <summary>
		/// Maps the slot definition's own variable name, prefixed with "&amp;", to the reference
		/// this node supplies. Mandatory slots and included optional ones are mapped; excluded
		/// optional slots add nothing. The indexer overwrites an existing key.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

			if (varDefinition.Optional == false || Include == true)
			{
				// Attribute and Variable sources map straight to GetAttributeValue; SDT sources
				// also need the field path.
				if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue();
				}
				else
				{
					// Inside a grid the field is reached through the current collection item: SDT
					// variable "&Customers" with FieldSpecifier "Name" maps to
					// "&Customers.CurrentItem.Name" in a grid and to "&Customers.Name" elsewhere.
					if (this.Parent.Parent is BaseGridNode)
					{
						variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + ".CurrentItem." + FieldSpecifier;
					}
					else
					{
						variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + "." + FieldSpecifier;
					}
				}
			}
		}

		/// <summary>
		/// Iterator, so nothing runs until it is enumerated. Only a Variable source yields one
		/// FormVariable, typed from BasedOn; BasedOn must be set, which validation requires for
		/// Variable sources it checks.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
				{
					Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);

					// Every kind other than Domain is treated as attribute-based; the as-cast
					// yields null when the referenced object is not of the expected type.
					if (this.BasedOn.BasedOn == BasedOnType.Domain)
					{
						variable.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
					}
					else
					{
						variable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
					}

					yield return new FormVariable(variable, "Variable");
				}
				break;

				default:
					yield break;
			}
		}

		/// <summary>
		/// Picks an attribute for the slot by the definition's preferences in fixed order: primary
		/// key, description attribute, image attribute, a candidate based directly on the preferred
		/// domain, then one whose base object uses that domain. Each later rule runs only when the
		/// earlier ones found nothing. SelectedKey is set whenever the slot prefers a primary key,
		/// even if pkAtt is null and a later rule supplies the attribute.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute att = null;

			// Check if the field should be primary key
			if (varDefinition.PreferPrimaryKey)
			{
				att = pkAtt;
				this.SelectedKey = true;
			}

			// Check if the field should be description
			if (att == null && varDefinition.PreferDescriptionAttribute)
			{
				att = datt;
			}

			// Check if the field should be image
			if (att == null && varDefinition.PreferImageAttribute)
			{
				att = iatt;
			}

			// Check if the first attribute based on domain matches
			if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// Direct match: the candidate's own BasedOn key equals the preferred domain's key.
				att = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}

			// Check first attribute whose base object is based on the domain
			if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// Indirect match: the object the candidate is based on is loaded and its domain
				// compared; objects that are not domain-typed are skipped.
				att = candidateAttributes.FirstOrDefault(t =>
				{
					Jalnora.Genexus.Common.IDomainTypedObject basedOnObject = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as Jalnora.Genexus.Common.IDomainTypedObject;
					return basedOnObject != null && basedOnObject.DomainBasedOn != null && basedOnObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}

			// A found attribute fills the name, Field, BasedOn and Attribute values; otherwise the
			// candidate name is just the Source name, such as "Variable".
			if (att != null)
			{
				this.CandidateInternalName = att.Name;
				this.Field = att.Name;
				this.BasedOn = att.BasedOn;
				this.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
			}
			else
			{
				// Set a default value
				this.CandidateInternalName = this.Source.ToString();
			}
		}

		/// <summary>
		/// A node is generated when the user included it or when its slot is not optional.
		/// </summary>
		private bool WillBeIncluded()
		{
			return this.Include || !((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode).Optional;
		}

		#endregion //IDynamicLayoutContentNode
		#region IGridVariableNode members

		/// <summary>
		/// Fixed answers for the grid interface: this node adds no selection or key variable to the
		/// grid.
		/// </summary>
		public bool ShowInSelectedGrid
		{
			get { return false; }
		}

		public string SelectedVariableName
		{
			get { return null; }
		}

		public String GridKeyVariableName
		{
			get { return null; }
		}

		public string VariableName
		{
			get { return (string) this.GetVariableNameFromId("Variable"); }
		}

		string IGridVariableNode.InternalName
		{
			get { return base.InternalName; }
		}

		/// <summary>
		/// Returns generated code that loads the variable for one grid row, or an empty string. In
		/// a data provider grid with LoadFromDataProvider on, VariableName "Price" and a provider
		/// item variable "DPItem" give "&amp;Price = &amp;DPItem.Price".
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder code = new StringBuilder();
			KBObjectReference SDT = null;
			switch (GridType)
			{
				case GridType_Enum.DataProviderGrid:
					if (LoadFromDataProvider)
					{
						code.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
					}
					break;

				default:
					// Outside data provider grids, code is produced only for the enum's default
					// grid type and an attribute-based variable.
					if (GridType != default(GridType_Enum) || this.BasedOn.BasedOn != BasedOnType.Attribute)
						break;

					if (LoadFromAttribute)
					{
						// The local reference named SDT points at the BasedOn object, so the line
						// assigns that object's name, for example "&Price = Price".
						SDT = new KBObjectReference(BasedOn.ObjKey);
						code.AppendLine(string.Format("&{0} = {1}", this.VariableName, SDT.GetName(FormDesignerPart.Model)));
					}
					break;
			}
			return code.ToString();
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 20899;
		}
	}
}
