/*
 * A layout-slot node that binds one variable slot of a layout definition to a KB attribute, a
 * declared variable or an SDT field. Its settings live in the node's property bag, and the
 * designer uses IsVisibleProperty and GetDefaultValue to decide which settings to show and how to
 * fill them in. During layout transformation, ApplyTransformation rewrites or removes the XML
 * controls matched by the slot's XPath, and AddControlsToTransformationMap records the slot's "&"
 * variable name against the expression it now maps to. Both of these build that expression through
 * GetAttributeValue. Several members find the slot's LayoutDefinitionVariableNode by matching its
 * InternalName against LayoutSlotName, and they expect the parent to be a LayoutContentNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two IconDef keys below are the image names ImageName returns for attribute and variable
	/// slots that will not be included.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.VisibleWithDescription, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		string IGridVariableNode.InternalName { get { return InternalName; } }
		/// <summary>
		/// Builds the tree caption. It is "Not Included" when Include is false; otherwise it
		/// depends on Source, and the slot name is appended in parentheses when set. For example,
		/// an attribute named CustomerName in slot Title gives "CustomerName (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string source;
				if (!Include)
					source = "Not Included";
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
								source = Attribute.GetName(FormDesignerPart.Model);
							else
								source = "Attribute";
							break;

						case DynamicLayoutVariableSourceEnum.Variable:
							source = InternalName;
							break;

						case DynamicLayoutVariableSourceEnum.SDT:
							// The SDT caption is "SdtName.FieldSpecifier" only when the SDT
							// resolves to a non-empty name and FieldSpecifier is set; every other
							// SDT case falls back to the base caption.
							if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)))
							{
								if (String.IsNullOrEmpty(FieldSpecifier))
									source = base.InternalCaption;
								else
									source = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							}
							else
								source = base.InternalCaption;
							break;

						default:
							source = InternalName;
							break;
					}
				}

				if (!string.IsNullOrEmpty(LayoutSlotName))
					return source + " (" + LayoutSlotName + ")";
				else
					return source;
			}
		}

		/// <summary>
		/// SDT slots always show "SDTVariable" whatever their inclusion; Variable and any unknown
		/// source share the variable icons.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (!WillBeIncluded())
							return "NOT_INCLUDED_ATT";
						return  "Attribute";

					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (!WillBeIncluded())
							return "NOT_INCLUDED_VAR";
						return "Variable";

					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
				}
			}
		}

	#region Properties

		/// <summary>
		/// Read-only key linking this node to its LayoutDefinitionVariableNode, whose InternalName
		/// must equal it for the lookups in this class to succeed.
		/// </summary>
		[NodePropertyDefinition(), ReadOnly(true), DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Shown only when the slot's definition is optional or cannot be found, as resolved in
		/// IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolverAttribute("LayoutSlotName")]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// With no explicit value this comes from GetDefaultValue; ApplyTransformation writes it
		/// into each control's labelCaption.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Defaults to the parent LayoutContentNode's DefaultSource through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Visible only inside a grid; InferPropertiesFromDatasource sets it to true when the slot
		/// prefers the primary key.
		/// </summary>
		[NodePropertyDefinition()]
		[Description("Include In Selection Key")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolverAttribute("LayoutSlotName")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		#region SDT Extended Properties

		/// <summary>
		/// Defaults to the reference found by SDTHandlingHelper.GetSDTReference.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Defaults to the SDT name, a dot and Field, or to Field alone when no SDT name is found.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		#endregion

		#region Variable Extended Properties

		/// <summary>
		/// Validation requires this for the Variable source, and GetVariables and
		/// InitializeGridVariable read its BasedOn and ObjKey without a null check.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Offered only for variables based on an attribute inside a grid without a data provider;
		/// it defaults to true when the grid has a base transaction.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition()]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		#endregion

		#region Attribute Extended Properties

		/// <summary>
		/// Validation requires this for the Attribute source; GetAttributeValue emits its bare
		/// name.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Attribute Definition")]
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}
#endregion

	#endregion

		/// <summary>
		/// Any property name not listed here is visible. LoadFromAttribute and LoadFromDataProvider
		/// exclude each other through the parent grid's DataProvider, so at most one of them is
		/// offered.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				#region Containers

				case "VariableName":
				case "BasedOn":
					return Source == DynamicLayoutVariableSourceEnum.Variable;

				case "LoadFromAttribute":
				{
					if (Source != DynamicLayoutVariableSourceEnum.Variable)
						return false;
					// BasedOn is read from the bag passed in, so the check follows the value being
					// edited.
					BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
						return false;
					if (grid == null)
						return false;
					return grid.DataProvider == null;
				}

				case "LoadFromDataProvider":
				{
					if (Source != DynamicLayoutVariableSourceEnum.Variable)
						return false;
					if (grid == null)
						return false;
					return grid.DataProvider != null;
				}

				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;

				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;

				case "Include":
				{
					// Include can be toggled only for optional slots; if no definition matches
					// LayoutSlotName, it is shown anyway.
					LayoutDefinitionVariableNode node = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
					if (node == null) return true;
					return node.Optional;
				}

				case "SelectedKey":
					return grid != null;

				#endregion
			}

			return true;
		}

		/// <summary>
		/// Reports a default only when the resolved value is non-null, so SDT-sourced descriptions
		/// and unknown property names get none. The two Load flags return true directly, and
		/// outside a grid their default is false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Description":
				{
					DynamicLayoutVariableSourceEnum source = Source;
					switch (source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							value = GetDefaultDescriptionForAttribute(properties);
							break;

						case DynamicLayoutVariableSourceEnum.Variable:
							value = GetDefaultDescriptionForVariable(properties);
							break;

						case DynamicLayoutVariableSourceEnum.SDT:
							value = null;
							break;

						default:
							value = null;
							break;
					}

				}
				break;

				case "Source":
				{
					LayoutContentNode n = this.Parent as LayoutContentNode;
					// The parent is assumed to be a LayoutContentNode; any other parent makes this
					// dereference fail.
					value = n.DefaultSource;
				}
				break;

				case "LoadFromAttribute":
				{
					BaseGridNode grid = GetParent<BaseGridNode>();
					// Example: inside a grid whose BaseTrn is set, the default is true; with no
					// grid ancestor, it is false.
					value = (grid != null) ? grid.BaseTrn != null : false;
				}
				return true;

				case "LoadFromDataProvider":
				{
					BaseGridNode grid = GetParent<BaseGridNode>();
					value = (grid != null) ? grid.DataProvider != null : false;
				}
				return true;

				case "SDT":
				{
					KBObjectReference sdtReference = null;
					String sdtName = string.Empty;
					// Only the reference is used here; the name output is discarded.
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtName);
					value = sdtReference;
				}
				break;

				case "FieldSpecifier":
				{
					KBObjectReference sdtReference = null;
					String sdtName = string.Empty;
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtName);
					// Example: an SDT name of "Customer" and a Field of "Name" give
					// "Customer.Name"; an empty SDT name gives "Name".
					if (!String.IsNullOrEmpty(sdtName))
						value = sdtName + "." + this.Field;
					else
						value = this.Field;
				}
				break;

				default:
					value = null;
					break;
			}
			return value != null;
		}

		/// <summary>
		/// Uses the attribute's contextual title when an Attribute is set, otherwise the singular
		/// form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");

			if (attribute != null)
			{
				return (attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			else
			{
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
		}

		/// <summary>
		/// Variables based on an attribute take that attribute's contextual title. Other variables
		/// singularize InternalName and insert a space at each lower-to-upper case boundary, so
		/// "CustomerName" becomes "Customer Name". An empty name gives an empty string, which still
		/// counts as a default.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			
			if (properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn") == null || properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn").BasedOn != BasedOnType.Attribute)
			{
				if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				{
					value = string.Empty;
				}
				else
				{
					value = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
				}
			}
			else
			{
				value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			return value;
		}
		
		/// <summary>
		/// An excluded slot that is optional skips all checks. An excluded slot that is not
		/// optional is validated like an included one. The checks run in order, and the first
		/// failure adds one error and returns false.
		/// </summary>
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			if (!this.Include)
			{
				bool optional = ((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional;
				if (optional)
				{
					return true;
				}
			}

			if (this.Source == DynamicLayoutVariableSourceEnum.Attribute && Attribute == null)
			{
				output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			if (Source == DynamicLayoutVariableSourceEnum.Variable && this.BasedOn == null)
			{
				output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				// The variable name may contain only ASCII letters, digits and underscores, so
				// "Cust_1" passes and "Cust-1" fails.
				if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
				{
					output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}

			if (Source == DynamicLayoutVariableSourceEnum.SDT && string.IsNullOrEmpty(FieldSpecifier))
			{
				output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		#region IDynamicLayoutContentNode Members

		/// <summary>
		/// Matches the slot's controls in the layout XML with the definition's XPath expression. An
		/// optional, excluded slot has them removed; otherwise each one is rebound and added to
		/// modifiedNodes.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode definitionNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (definitionNode.Optional && !this.Include)
			{
				// The matches are collected first so the document is not changed while the
				// selected node list is being enumerated.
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
					// The "attribute" XML attribute must already exist on each matched node, since
					// it is indexed and assigned directly.
					node.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(node, "labelCaption", Description);
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						SDLayoutHelper.SetProperty(node, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(base.FormDesignerPart.Model, SDT, FieldSpecifier));
					}
					modifiedNodes.Add(node);
				}
			}
		}

		/// <summary>
		/// Throws when the helper finds no SDT definer node for this slot; otherwise the helper
		/// resolves the variable name from that node.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtDefinerNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			}			
			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
		}		

		/// <summary>
		/// Builds the binding expression. An attribute gives its bare name, a variable gives
		/// "&amp;" plus its generated name (for example "&amp;Price"), and an SDT gives "&amp;"
		/// plus the SDT variable name. Any other source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string attributeValueExpression;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					attributeValueExpression = Attribute.GetName(FormDesignerPart.Model);
					break;

				case DynamicLayoutVariableSourceEnum.Variable:
					attributeValueExpression = "&" + GetVariableNameFromId("Variable");
					break;

				case DynamicLayoutVariableSourceEnum.SDT:
					attributeValueExpression = "&" + GetSDTVariableName();
					break;

				default:
					throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}

			return attributeValueExpression;
		}

		/// <summary>
		/// Records the mapping only for slots that are kept, matching what ApplyTransformation
		/// leaves in the XML. The key is "&amp;" plus the definition's own variable name.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (!varDefinition.Optional || this.Include)
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue();
					return;
				}

				// For an SDT slot whose grandparent is a grid, the value is the helper's
				// current-item expression. Outside a grid it is the plain member access, so
				// "&Customer" with FieldSpecifier "Name" gives "&Customer.Name".
				if (this.Parent.Parent is BaseGridNode)
				{
					SDT sdt = this.SDT.GetKBObject(this.Model) as SDT;
					variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(), sdt, this.FieldSpecifier);
					return;
				}

				variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
			}
		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Yields at most one variable, and only for the Variable source. It is typed by the domain
		/// or by the attribute that BasedOn points to, under the id "Variable" that VariableName
		/// and GetAttributeValue look up.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			LayoutVariableNode n = this;
			if (n.Source != DynamicLayoutVariableSourceEnum.Variable)
				yield break;

			Variable variable = new Variable(varPart);
			if (n.BasedOn.BasedOn == BasedOnType.Domain)
				variable.DomainBasedOn = KBObject.Get(n.FormDesignerPart.Model, n.BasedOn.ObjKey) as Domain;
			else
				variable.AttributeBasedOn = KBObject.Get(n.FormDesignerPart.Model, n.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			yield return new FormVariable(variable, "Variable");
		}

		#endregion

		/// <summary>
		/// Picks an attribute by the definition's preferences in a fixed order: primary key,
		/// description attribute, image attribute, an attribute whose BasedOn key equals the
		/// preferred domain, then one whose based-on object has that domain. Each later step runs
		/// only while no attribute has been chosen.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute att = null;
			if (varDefinition.PreferPrimaryKey)
			{
				att = pkAtt;
				// Only the primary-key preference marks the slot as part of the selection key,
				// even if pkAtt turns out to be null.
				this.SelectedKey = true;
			}

			if (att == null && varDefinition.PreferDescriptionAttribute)
				att = datt;

			if (att == null && varDefinition.PreferImageAttribute)
				att = iatt;

			if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
				att = candidateAttributes.FirstOrDefault(t => t.BasedOn?.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);

			if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
				att = candidateAttributes.FirstOrDefault(t =>
				{
					IDomainTypedObject typedObject = t.BasedOn != null ? KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject : null;
					return typedObject != null && typedObject.DomainBasedOn != null && typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});

			if (att != null)
			{
				CandidateInternalName = att.Name;
				Field = att.Name;
				BasedOn = att.BasedOn;
				// Attribute is taken from the chosen attribute's BasedOn key, only when that key is
				// set and refers to an attribute.
				if (att.BasedOn != null && att.BasedOn.BasedOn == BasedOnType.Attribute)
					Attribute = new KBObjectReference(att.BasedOn.ObjKey);
			}
			else
				CandidateInternalName = this.Source.ToString();
		}

		/// <summary>
		/// A slot counts as included when Include is set or when its definition is not optional;
		/// the definition lookup must succeed.
		/// </summary>
		private bool WillBeIncluded()
		{
			if (Include)
				return true;
			return !(((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children
				.FirstOrDefault(n => n.InternalName == LayoutSlotName))
				.Optional);
		}

		#region IGridVariableNode
		/// <summary>
		/// These grid members return fixed values: the slot is never shown in the selected grid and
		/// has no selected or key variable name.
		/// </summary>
		public bool ShowInSelectedGrid { get { return false; } }
		public string SelectedVariableName { get { return null; } }
		public string GridKeyVariableName { get { return null; } }
		public string VariableName { get { return (string)GetVariableNameFromId("Variable"); } }
		#endregion

		#region IGridSDTVariableNode
		/// <summary>
		/// Returns the assignment lines for grid loading. A NodeGrid with an attribute-based
		/// variable and LoadFromAttribute emits "&amp;Price = ProductPrice". A DataProviderGrid
		/// with LoadFromDataProvider emits "&amp;Price = &amp;Item.Price", where Item is the grid's
		/// data-provider item variable. Any other case returns an empty string.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();
			if (GridType == GridType_Enum.NodeGrid)
			{
				if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					KBObjectReference reference = new KBObjectReference(BasedOn.ObjKey);
					sb.AppendLine(string.Format("&{0} = {1}", VariableName, reference.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (LoadFromDataProvider)
				{
					sb.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}
			return sb.ToString();
		}
		#endregion

		/// <summary>
		/// The interface check delegates to the base node's validity.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}
	}
}
