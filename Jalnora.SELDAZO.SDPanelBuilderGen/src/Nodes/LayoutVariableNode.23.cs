/*
 * Binds one variable slot of a dynamic layout to an attribute, a plain variable or an SDT field,
 * chosen by Source, and keeps every setting in the node's property bag. IsVisibleProperty and
 * GetDefaultValue decide which settings are shown and what they default to, based on Source and on
 * whether a BaseGridNode encloses the node. The slot is tied to its layout definition by matching
 * LayoutSlotName against the InternalName of the definition's children, and that definition's
 * Optional flag, together with Include, controls validation, the icon and whether layout XML is
 * rewritten or removed. During generation the node rewrites the matching layout XML nodes, records
 * a name substitution for the slot's variable, declares that variable when Source is Variable, and
 * emits assignment lines that load grid variables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Diagnostics;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Common.Helpers.Language;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
		ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.AlwaysInclude, "{InternalName}", true)]
	internal class LayoutVariableNode : BaseDesignerNode,
		IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the tree caption from Source, or "Not Included" when Include is false, then
		/// appends the slot name in parentheses; for example, an SDT named Customer with
		/// FieldSpecifier Name in slot Title gives "Customer.Name (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption;
				if (!Include)
				{
					caption = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
							{
								caption = Attribute.GetName(FormDesignerPart.Model);
							}
							else
							{
								caption = "Attribute";
							}
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Falls back to the base caption if the SDT reference is missing,
							// resolves to an empty name, or has no field specifier, so a
							// half-configured SDT slot never shows a dangling dot.
							if (SDT == null || String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || String.IsNullOrEmpty(FieldSpecifier))
							{
								caption = base.InternalCaption;
							}
							else
							{
								caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							}
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
						default:
							caption = InternalName;
							break;
					}
				}
				if (String.IsNullOrEmpty(LayoutSlotName))
				{
					return caption;
				}
				else
				{
					return caption + " (" + LayoutSlotName + ")";
				}
			}
		}
		/// <summary>
		/// SDT slots always use the SDT icon, while attribute and variable slots switch to the
		/// not-included icons declared on the class when WillBeIncluded is false.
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
						{
							return "Attribute";
						}
						else
						{
							return "NOT_INCLUDED_ATT";
						}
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

		// ==== Properties ====
		[ReadOnly(true)]
		[NodePropertyDefinitionAttribute]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(false)]
		[Description("Include In Selection Key")]
		[NodePropertyDefinition]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// Read-only in the grid; its value comes from GetDefaultValue, which asks
		/// SDTHandlingHelper for the reference.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.SDT))]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Also read-only; GetDefaultValue builds it from Field and the application reference
		/// returned by SDTHandlingHelper.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowMissingObject = false, AllowNone = false)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		// ==== Overriden Methods ====
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Null when the node has no enclosing grid, which hides SelectedKey and both load
			// flags.
			BaseGridNode grid = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "Attribute":
					return (this.Source == DynamicLayoutVariableSourceEnum.Attribute);
				case "BasedOn":
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "SelectedKey":
					return grid != null;
				case "Include":
					{
						// Include is offered only when the matching slot definition is optional; a
						// slot name with no matching definition also shows it.
						LayoutDefinitionVariableNode layoutDefinitionNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == LayoutSlotName);
						return (layoutDefinitionNode == null ? true : layoutDefinitionNode.Optional);
					}
				case "LoadFromAttribute":
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						// BasedOn is read from the supplied property bag rather than from the
						// node's own property.
						BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
						{
							return false;
						}
						// LoadFromAttribute is shown only for an attribute-based variable inside a
						// grid that has no data provider, so it never appears together with
						// LoadFromDataProvider.
						return (grid != null) && (grid.DataProvider == null);
					}
					return false;
				case "LoadFromDataProvider":
					return (Source == DynamicLayoutVariableSourceEnum.Variable) && (grid != null) && (grid.DataProvider != null);
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true only when a value was produced; unknown property names, and Description
		/// when Source is SDT, leave value null and return false. The two load flags are boxed
		/// booleans, so they always report a value, even when it is false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			BaseGridNode grid;
			KBObjectReference sdtRef;
			string appRef;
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
					// Source defaults to whatever the parent content node declares as its
					// DefaultSource.
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "SDT":
					appRef = string.Empty;
					sdtRef = null;
					SDTHandlingHelper.GetSDTReference(this, out sdtRef, out appRef);
					value = sdtRef;
					break;
				case "FieldSpecifier":
					appRef = string.Empty;
					sdtRef = null;
					SDTHandlingHelper.GetSDTReference(this, out sdtRef, out appRef);
					// Prefixes the field with the application reference when there is one: appRef
					// "Items" and Field "Price" give "Items.Price", while an empty appRef gives
					// "Price".
					if (!string.IsNullOrEmpty(appRef))
					{
						value = appRef + "." + Field;
					}
					else
					{
						value = Field;
					}
					break;
				case "LoadFromDataProvider":
					grid = GetParent<BaseGridNode>();
					value = (grid != null) && (grid.DataProvider != null);
					break;
				case "LoadFromAttribute":
					grid = GetParent<BaseGridNode>();
					// LoadFromAttribute defaults to true only inside a grid that has a base
					// transaction.
					value = (grid != null) && (grid.BaseTrn != null);
					break;
			}
			return value != null;
		}

		/// <summary>
		/// Uses the referenced attribute's contextual title; with no attribute chosen, falls back
		/// to the singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attRef != null)
			{
				return (attRef.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// An attribute-based variable takes the attribute's contextual title. Otherwise the name
		/// is singularized and split at each lowercase-uppercase boundary: if ToSingular returns
		/// "CustomerName", the regex gives "Customer Name". An empty name yields an empty string.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOnRef != null && basedOnRef.BasedOn == BasedOnType.Attribute)
			{
				return ((Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOnRef.ObjKey)).ContextualTitleProperty;
			}
			string internalName = properties.GetPropertyValue<string>("InternalName");
			if (!String.IsNullOrEmpty(internalName))
			{
				return Regex.Replace(Pluralizer.ToSingular(internalName), "([a-z])([A-Z])", "$1 $2");
			}
			return string.Empty;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			bool validate = true;
			// An excluded slot is validated only when its definition is not optional; excluding an
			// optional slot skips every check below.
			if (!Include)
			{
				// A LayoutSlotName with no matching definition in the parent's layout is treated as
				// a required slot, so the checks below still run.
				LayoutDefinitionVariableNode slotDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => { return n.InternalName == LayoutSlotName; });
				bool optional = slotDefinition != null && slotDefinition.Optional;
				validate = !optional;
			}
			if (!validate)
			{
				return true;
			}

			// Stops at the first problem found, adds it as a warning positioned at this node, and
			// returns false.
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Warning,
							new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Warning,
							new FormDesignerPosition(this)));
						return false;
					}
					// VariableName comes from the "Variable" id; only ASCII letters, digits and
					// underscores pass, and an empty name fails because the pattern needs at least
					// one character.
					if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Warning,
							new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Warning,
							new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}

		// ====== Transformation ======
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			// The slot definition is found by LayoutSlotName. When the slot is optional and
			// excluded, every node matched by its XPath is removed, and nothing else is rewritten.
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => { return n.InternalName == LayoutSlotName; });
			if (varDefinition.Optional && Include == false)
			{
				// Matches are copied to a list first so the document is not modified while the
				// XPath selection is still being enumerated.
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(node);
				}
				foreach (XmlNode node in nodesToRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}

			// Each matching node is rebound to this slot's source, gets Description as its label
			// caption and, for SDT sources, a resolved field specifier, and is reported through
			// modifiedNodes.
			foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
			{
				node.Attributes["attribute"].Value = GetAttributeValue();
				SDLayoutHelper.SetProperty(node, "labelCaption", Description);
				if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					SDLayoutHelper.SetProperty(node, "fieldSpecifier",
						SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier));
				}
				modifiedNodes.Add(node);
			}
		}

		public string GetSDTVariableName()
		{
			// SDT slots must sit inside an SDT-defining section; otherwise generation stops with
			// an exception naming Field.
			var parentSDTDefiner = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (parentSDTDefiner == null)
			{
				throw new SDPanelDesignerException(String.Format(Messages.VariableNodeMustExistWithinSDTSection, Field));
			}
			return SDTHandlingHelper.GetSDTVariableName_recursive(parentSDTDefiner);
		}

		/// <summary>
		/// Variables and SDT variables get the "&amp;" prefix and attributes use their bare name;
		/// for example, a variable named Total gives "&amp;Total".
		/// </summary>
		private string GetAttributeValue()
		{
			string val;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					val = "&" + GetSDTVariableName();
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					val = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					val = Attribute.GetName(FormDesignerPart.Model);
					break;
				default:
					throw new SDPanelDesignerException(String.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}
			return val;
		}

		/// <summary>
		/// Maps the definition's placeholder variable, such as "&amp;Var", to the expression that
		/// replaces it, unless the slot is optional and excluded. Attribute and variable slots map
		/// straight to GetAttributeValue; SDT slots inside a grid use the helper's current-item
		/// expression; other SDT slots append the specifier, so "&amp;Sdt" with "Items.Price" gives
		/// "&amp;Sdt.Items.Price".
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => { return n.InternalName == LayoutSlotName; });
			if (!varDefinition.Optional || Include == true)
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue();
				}
				else if (Parent.Parent is BaseGridNode)
				{
					SDT sdt = SDT.GetKBObject(Model) as SDT;
					variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] =
						SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(), sdt, FieldSpecifier);
				}
				else
				{
					variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] =
						GetAttributeValue() + "." + FieldSpecifier;
				}
			}
		}

		// ==== Variable Definition ====
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Only Variable sources declare a variable. Any BasedOn kind other than Domain is
			// looked up as an attribute, and the variable is registered under the "Variable" id
			// that VariableName and GetAttributeValue read back.
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable v = new Variable(varPart);
				BasedOnReference basedOn = BasedOn;
				if (basedOn.BasedOn == BasedOnType.Domain)
				{
					v.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey) as Domain;
				}
				else
				{
					v.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey) as Genexus.Common.Objects.Attribute;
				}
				yield return new FormVariable(v, "Variable");
			}
		}

		// ==== Infer Properties ====
		internal void InferPropertiesFromDatasource(
			AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt,
			List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			// Picks an attribute for the slot in the definition's order of preference: primary
			// key, description attribute, image attribute, then a candidate based directly on the
			// preferred domain, then one whose BasedOn object carries that domain. Preferring the
			// primary key marks the slot as a selection key even when pkAtt is null.
			AbstractAttribute suggestedAtt = null;
			if (varDefinition.PreferPrimaryKey)
			{
				suggestedAtt = pkAtt;
				SelectedKey = true;
			}
			if (suggestedAtt == null && varDefinition.PreferDescriptionAttribute)
			{
				suggestedAtt = datt;
			}
			if (suggestedAtt == null && varDefinition.PreferImageAttribute)
			{
				suggestedAtt = iatt;
			}
			if (suggestedAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// Matches candidates whose own BasedOn key equals the preferred domain's key.
				suggestedAtt = candidateAttributes.FirstOrDefault(t => t.BasedOn != null && t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}
			if (suggestedAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				suggestedAtt = candidateAttributes.FirstOrDefault(t =>
				{
					// Falls back to candidates whose BasedOn object, once loaded, is typed by the
					// preferred domain.
					IDomainTypedObject typedObject = t.BasedOn != null ? KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject : null;
					return typedObject != null && typedObject.DomainBasedOn != null && typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}
			if (suggestedAtt != null)
			{
				// The chosen attribute's name becomes both the candidate internal name and the SDT
				// field, and its BasedOn is copied to the variable definition.
				CandidateInternalName = suggestedAtt.Name;
				Field = suggestedAtt.Name;
				BasedOn = suggestedAtt.BasedOn;
				// The Attribute reference is built from the candidate's BasedOn key, only when that
				// BasedOn refers to an attribute.
				if (suggestedAtt.BasedOn != null && suggestedAtt.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					Attribute = new KBObjectReference(suggestedAtt.BasedOn.ObjKey);
				}
			}
			else
			{
				// With no match, the candidate internal name is the Source name, for example
				// "Attribute".
				CandidateInternalName = this.Source.ToString();
			}
		}

		private bool WillBeIncluded()
		{
			// A slot counts as included when Include is true or when its definition is mandatory.
			bool optional = ((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => { return n.InternalName == LayoutSlotName; })).Optional;
			return Include || !optional;
		}

		// ==== IGridDefiner interface ====
		#region IGridDefiner interface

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
		#region IGridVariableNode interface

		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}

		/// <summary>
		/// Returns the assignment lines that load the grid variable, or an empty string when
		/// neither case applies. In a collection grid an attribute-based variable with
		/// LoadFromAttribute gives "&amp;Price = ProductPrice". In a data provider grid with item
		/// variable Item it gives "&amp;Price = &amp;Item.Price".
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();
			if (GridType == GridType_Enum.CollectionGrid)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					KBObjectReference kboRef = new KBObjectReference(this.BasedOn.ObjKey);
					sb.AppendLine(string.Format("&{0} = {1}", VariableName, kboRef.GetName(FormDesignerPart.Model)));
				}
			} else if (GridType == GridType_Enum.DataProviderGrid
				&& this.LoadFromDataProvider)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			return sb.ToString();
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20899;
		}

		#region IValidateNode Implementation

		bool IValidateNode.IsValid()
		{
			// Forwards the interface call to the node's own IsValid.
			return this.IsValid();
		}

		#endregion
	}
}
