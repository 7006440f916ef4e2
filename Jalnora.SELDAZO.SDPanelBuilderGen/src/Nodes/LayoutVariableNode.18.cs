/*
 * Represents one named slot of a layout definition, filled with a variable, an attribute or an SDT
 * field, and keeps its settings as node properties in the base property bag. Which properties are
 * shown and what defaults they take depend on Source and on the enclosing grid node's data
 * provider or base transaction. Validation checks the one property required by the chosen source,
 * unless the slot is optional and left out. During generation, ApplyTransformation rewrites or
 * removes the layout XML nodes for the slot, and AddControlsToTransformationMap maps the slot's
 * placeholder variable to this node's expression. GetVariables and InitializeGridVariable supply
 * the variable declaration and its grid loading code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The NOT_INCLUDED icons are the names ImageName returns for excluded optional slots, and the
	/// "Variable" id in VariableDef is the same id passed to GetVariableNameFromId and FormVariable
	/// below.
	/// </summary>
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[VariableDef("Variable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
	[NodeDefinitionAttribute("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons),
		InternalNameVisible = true,
		CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
		ImageProperties = "Source:Include")]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
		IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Include is checked before Source, so an excluded node reads "Not Included" whatever its
		/// source. A non-empty slot name is appended in parentheses: an SDT named Customer with
		/// FieldSpecifier "Item.Name" in slot "Title" gives "Customer.Item.Name (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string userCaption = null;

				if (!Include)
					userCaption = "Not Included";
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.SDT:
							// Falls back to the base caption unless the SDT reference, its
							// resolved name and the field specifier are all present.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
								userCaption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							else
								userCaption = base.InternalCaption;
							break;
						case DynamicLayoutVariableSourceEnum.Attribute:
							// "Attribute" is a placeholder caption until an attribute is chosen.
							userCaption = Attribute != null ? Attribute.GetName(FormDesignerPart.Model) : "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							userCaption = InternalName;
							break;
						default:
							userCaption = InternalName;
							break;
					}
				}

				if (!string.IsNullOrEmpty(LayoutSlotName))
					return userCaption + " (" + LayoutSlotName + ")";
				else
					return userCaption;
			}
		}

		/// <summary>
		/// SDT sources keep the same icon whether or not they are included; the other sources
		/// switch to the NOT_INCLUDED icons when WillBeIncluded is false.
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

					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (WillBeIncluded())
							return "Variable";
						else
							return "NOT_INCLUDED_VAR";
				}
			}
		}

		/// <summary>
		/// Ties this node to a slot definition: every lookup of the definition matches this value
		/// against the InternalName of the definition's children.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName { get { return GetPropertyValue<string>("LayoutSlotName"); } set { this.SetPropertyValue("LayoutSlotName", value); } }

		/// <summary>
		/// Only matters for optional slots; IsVisibleProperty hides it when the matching slot
		/// definition is not optional.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include { get { return GetPropertyValue<bool>("Include"); } set { this.SetPropertyValue("Include", value); } }

		/// <summary>
		/// Written to the layout node's labelCaption property in ApplyTransformation; its default
		/// comes from GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description { get { return GetPropertyValue<string>("Description"); } set { this.SetPropertyValue("Description", value); } }

		/// <summary>
		/// Defaults to the parent LayoutContentNode's DefaultSource and selects the branch taken by
		/// nearly every method here.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source { get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); } set { this.SetPropertyValue("Source", value); } }

		/// <summary>
		/// Shown only inside a grid, and set to true by InferPropertiesFromDatasource when the slot
		/// definition prefers the primary key.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Description("Include In Selection Key")]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool SelectedKey { get { return GetPropertyValue<bool>("SelectedKey"); } set { this.SetPropertyValue("SelectedKey", value); } }

		/// <summary>
		/// Read-only; its default is the SDT reference that SDTHandlingHelper.GetSDTReference finds
		/// for this node's position.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.SDT))]
		[ReadOnly(true)]
		[Category("SDT Definition")]
		public KBObjectReference SDT
		{
			get
			{
				return this.GetPropertyValue<KBObjectReference>("SDT");
			}
			set
			{
				this.SetPropertyValue("SDT", value);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string Field
		{
			get
			{
				return this.GetPropertyValue<string>("Field");
			}
			set
			{
				this.SetPropertyValue("Field", value);
			}
		}

		/// <summary>
		/// Defaults to the SDT reference path joined to Field: a path "Items" and Field "Name" give
		/// "Items.Name", an empty path gives just "Name".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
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
				this.SetPropertyValue("FieldSpecifier", value);
			}
		}

		/// <summary>
		/// Required for the Variable source; GetVariables types the variable from a domain when it
		/// is a data type and from an attribute otherwise.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn { get { return GetPropertyValue<BasedOnReference>("BasedOn"); } set { this.SetPropertyValue("BasedOn", value); } }

		/// <summary>
		/// Defaults to true when the enclosing grid has a base transaction; InitializeGridVariable
		/// reads it for transaction grids.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute { get { return GetPropertyValue<bool>("LoadFromAttribute"); } set { this.SetPropertyValue("LoadFromAttribute", value); } }

		/// <summary>
		/// Defaults to true when the enclosing grid has a data provider; InitializeGridVariable
		/// reads it for data provider grids.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider { get { return GetPropertyValue<bool>("LoadFromDataProvider"); } set { this.SetPropertyValue("LoadFromDataProvider", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute { get { return GetPropertyValue<KBObjectReference>("Attribute"); } set { this.SetPropertyValue("Attribute", value); } }

		/// <summary>
		/// Only the LoadFromAttribute case reads BasedOn from propertyBag rather than from the
		/// node; every other case reads this node's own state. Names not listed are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;

				// This and LoadFromAttribute are both limited to the Variable source inside a
				// grid, and they exclude each other: this one needs a grid data provider, the
				// other needs none.
				case "LoadFromDataProvider":
					if (Source != DynamicLayoutVariableSourceEnum.Variable)
						return false;

					if (gridNode != null)
						return gridNode.DataProvider != null;
					return false;

				case "SDT":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;

				case "Field":
					return Source == DynamicLayoutVariableSourceEnum.SDT;

				case "Include":
					// Include is offered only when the matching slot definition is optional; when
					// no definition matches the slot name, it stays visible.
					LayoutDefinitionVariableNode node = (LayoutDefinitionVariableNode)(from n in (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children where n.InternalName == this.LayoutSlotName select n).FirstOrDefault();
					if (node != null)
						return node.Optional;
					else
						return true;

				case "BasedOn":
					return Source == DynamicLayoutVariableSourceEnum.Variable;

				case "LoadFromAttribute":
					if (Source != DynamicLayoutVariableSourceEnum.Variable)
						return false;

					var basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null)
						return false;

					if (basedOn.BasedOn != BasedOnType.Attribute)
						return false;

					if (gridNode != null)
						return gridNode.DataProvider == null;
					return false;

				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;

				case "SelectedKey":
					return gridNode != null;

				default:
					return true;

			}
		}

		/// <summary>
		/// Returns true only when a value was produced, so a Description default exists just for
		/// the Variable and Attribute sources. Both SDT and FieldSpecifier come from a single
		/// GetSDTReference call.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Description":
					switch (this.Source)
					{
						case DynamicLayoutVariableSourceEnum.Variable:
							value = GetDefaultDescriptionForVariable(properties);
							break;

						case DynamicLayoutVariableSourceEnum.Attribute:
							value = GetDefaultDescriptionForAttribute(properties);
							break;
					}
					break;
				case "SDT":
				case "FieldSpecifier":
					string sdtRef;
					KBObjectReference sdtPart;
					SDTHandlingHelper.GetSDTReference(this, out sdtPart, out sdtRef);

					switch (propertyName)
					{
						case "SDT":
							value = sdtPart;
							break;
						case "FieldSpecifier":
							if (!string.IsNullOrEmpty(sdtRef))
								value = sdtRef + "." + this.Field;
							else
								value = this.Field;
							break;
					}
					break;
				case "Source":
					// Assumes the parent is a LayoutContentNode.
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					BaseGridNode grid = this.GetParent<BaseGridNode>();
					switch (propertyName)
					{
						case "LoadFromAttribute":
							// The boxed bool is never null, so for these two properties the method
							// reports a default even when the value is false.
							value = (grid != null && grid.BaseTrn != null);
							break;
						case "LoadFromDataProvider":
							value = (grid != null && grid.DataProvider != null);
							break;
					}
					break;
				default:
					//We don't have a suitable value for that property.
					break;
			}

			return value != null;
		}

		/// <summary>
		/// With an attribute chosen, uses its contextual title; otherwise the singular form of the
		/// node's InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference att = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (att != null)
				return (att.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			else
				return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			// An attribute-based variable takes the attribute's contextual title; any other name
			// is singularized and split at each lowercase-to-uppercase pair, so if ToSingular
			// returns "CustomerName" the result is "Customer Name", while "URLName" stays
			// unchanged.
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				value = ((Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, (EntityKey)properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// An empty string is still non-null, so GetDefaultValue reports it as a default.
				value = string.Empty;
			}
			else
			{
				value = System.Text.RegularExpressions.Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}

			return value;
		}

		/// <summary>
		/// Stops at the first problem found: it adds one error positioned at this node and returns
		/// false.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			#region Check if node is optional and should not be included

			// Skips all further checks when the slot is optional and left out; nothing is
			// generated for it, so missing SDT, attribute or based-on values are not errors. A
			// slot name with no matching definition is treated as not optional here.
			LayoutDefinitionVariableNode slotDefinition = Include ? null : (LayoutDefinitionVariableNode)(from n in (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children where n.InternalName == this.LayoutSlotName select n).FirstOrDefault();
			if (!Include && slotDefinition != null && slotDefinition.Optional)
			{
				return true;
			}

			#endregion


			// Each source checks only its own required property; values left over from another
			// source are ignored.
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// The variable name must be one or more ASCII letters, digits or underscores:
					// "Order_2" passes, "Order-2" fails.
					if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}
			return true;
		}

		/// <summary>
		/// An optional, excluded slot has every XML node matched by the definition's search
		/// expression removed; otherwise each match is rewritten in place and added to
		/// modifiedNodes.
		/// </summary>
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, System.Collections.Generic.List<System.Xml.XmlNode> modifiedNodes, System.Xml.XmlNode layoutRoot, LayoutSize s)
		{
			var variableNode = (LayoutDefinitionVariableNode)(from n in layoutNode.Children where n.InternalName == this.LayoutSlotName select n).FirstOrDefault();

			if (variableNode.Optional && !this.Include)
			{
				//Remove this variable and all its definitions
				var removeNodes = new List<System.Xml.XmlNode>();
				// Matches are gathered into a separate list before any removal, so removing them
				// does not change the node list being enumerated.
				foreach (System.Xml.XmlNode varNode in xml.SelectNodes(variableNode.VariableXpathSearchExpression))
				{
					removeNodes.Add(varNode);
				}
				foreach (System.Xml.XmlNode varNode in removeNodes)
				{
					varNode.ParentNode.RemoveChild(varNode);
				}
			}
			else
			{
				foreach (System.Xml.XmlNode varNode in xml.SelectNodes(variableNode.VariableXpathSearchExpression))
				{
					// Sets the "attribute" XML attribute to "&" plus the variable name for
					// variable and SDT sources, or to the bare attribute name for the Attribute
					// source.
					varNode.Attributes["attribute"].Value = this.GetAttributeValue();
					SDLayoutHelper.SetProperty(varNode, "labelCaption", this.Description);

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						// Only SDT sources write fieldSpecifier, resolved through
						// SDTHandlingHelper from the SDT reference and FieldSpecifier.
						SDLayoutHelper.SetProperty(varNode, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
					}
					modifiedNodes.Add(varNode);
				}
			}
		}

		/// <summary>
		/// Finds the node that defines the SDT above this one and builds the variable name from it;
		/// without such a node it throws, naming Field in the message.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode parent = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
			if (parent == null)
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, Field));
			else
				return SDTHandlingHelper.GetSDTVariableName_recursive(parent);
		}

		/// <summary>
		/// A variable named CustomerName gives "&amp;CustomerName"; an attribute gives its name
		/// with no prefix. A source outside the three handled cases throws.
		/// </summary>
		string GetAttributeValue()
		{
			string attributeValue;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					attributeValue = "&" + GetSDTVariableName();
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					attributeValue = Attribute.GetName(this.FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					attributeValue = "&" + GetVariableNameFromId("Variable");
					break;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}

			return attributeValue;
		}

		/// <summary>
		/// The key is "&amp;" plus the slot definition's own placeholder variable name, so the
		/// generator can swap it for this node's expression. Optional, excluded slots add nothing,
		/// matching the removal branch of ApplyTransformation.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			var variableNode = (LayoutDefinitionVariableNode)(from n in layoutNode.Children where n.InternalName == this.LayoutSlotName select n).FirstOrDefault();

			if (!variableNode.Optional || Include)
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap["&" + variableNode.GetVariableNameFromId("Variable")] = GetAttributeValue();
				}
				else if (this.Parent.Parent is BaseGridNode)
				{
					// Inside a grid the grandparent is the grid node, and the SDT expression must
					// point at the grid's current item, so GetCurrentItemExpression builds it from
					// the SDT and FieldSpecifier.
					Genexus.Common.Objects.SDT sdt = SDT.GetKBObject(this.Model) as Genexus.Common.Objects.SDT;
					variableNameMap["&" + variableNode.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(), sdt, FieldSpecifier);
				}
				else
				{
					// Outside a grid the field is reached directly: SDT variable Customer and
					// FieldSpecifier "Name" give "&Customer.Name".
					variableNameMap["&" + variableNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
				}
			}
		}

		/// <summary>
		/// Yields at most one variable, and only for the Variable source; the SDT and Attribute
		/// sources declare nothing here.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				// A data type BasedOn sets the domain; any other kind is loaded as an attribute,
				// so the key must refer to the matching object type.
				var varEnumerator = this.BasedOn.BasedOn == BasedOnType.DataType ? new Genexus.Common.Variable(varPart) { DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.BasedOn.ObjKey) as Genexus.Common.Objects.Domain }
															: new Genexus.Common.Variable(varPart) { AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, (EntityKey)this.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute };
				yield return new FormVariable(varEnumerator, "Variable");
			}
		}

		/// <summary>
		/// Tries preferences in order: primary key, description attribute, image attribute, a
		/// candidate whose BasedOn key equals the preferred domain, then a candidate whose BasedOn
		/// object is domain-typed with that domain; the first non-null match wins.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute preferedAttribute = null;
			if (varDefinition.PreferPrimaryKey)
			{
				preferedAttribute = pkAtt;
				// SelectedKey is set whenever the definition prefers the primary key, even if
				// pkAtt is null and a later preference is chosen.
				this.SelectedKey = true;
			}
			if (preferedAttribute == null && varDefinition.PreferDescriptionAttribute)
				preferedAttribute = datt;
			if (preferedAttribute == null && varDefinition.PreferImageAttribute)
				preferedAttribute = iatt;
			if (preferedAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
				preferedAttribute = (from t in candidateAttributes where ((t.BasedOn == null) ? null : t.BasedOn.ObjKey) == varDefinition.PreferAttributesBasedOnDomain.ObjKey select t).FirstOrDefault<AbstractAttribute>();
			if (preferedAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
				preferedAttribute = (from t in candidateAttributes
									 let domainTyped = (t.BasedOn == null) ? null : KBObject.Get(this.FormDesignerPart.Model, (EntityKey)t.BasedOn.ObjKey) as Genexus.Common.IDomainTypedObject
									 where domainTyped != null && domainTyped.DomainBasedOn != null && domainTyped.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey
									 select t).FirstOrDefault<AbstractAttribute>();
			if (preferedAttribute != null)
			{
				this.CandidateInternalName = preferedAttribute.Name;
				this.Field = preferedAttribute.Name;
				this.BasedOn = preferedAttribute.BasedOn;
				// When the chosen attribute has a BasedOn reference, its key becomes the
				// Attribute property, so all three sources are filled in from one choice.
				if (preferedAttribute.BasedOn != null)
					this.Attribute = new KBObjectReference(preferedAttribute.BasedOn.ObjKey);
			}
			else
			{
				// With no match, the candidate name is the source name, such as "Attribute" or
				// "Variable".
				this.CandidateInternalName = this.Source.ToString();
			}
		}




		/// <summary>
		/// True when Include is set or the matching slot definition is not optional.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((LayoutDefinitionVariableNode)(from n in (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children where n.InternalName == this.LayoutSlotName select n).FirstOrDefault()).Optional;
		}


		#region IGridSDTVariableNode members

		/// <summary>
		/// Fixed values for the grid SDT interface: this node is never shown in a selected grid and
		/// has no selected or key variable names.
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
		/// Resolves the name of the variable declared with the "Variable" id; validation and
		/// InitializeGridVariable both use it.
		/// </summary>
		public string VariableName { get { return this.GetVariableNameFromId("Variable") as string; } }

		/// <summary>
		/// Returns generated assignment code, or an empty string when no condition matches.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();
			if (GridType == GridType_Enum.TransactionGrid)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
				{
					// For a transaction grid, a variable BasedOn an attribute is assigned from
					// that attribute: "&CustomerName = CustomerName".
					KBObjectReference attRef = new KBObjectReference((EntityKey)this.BasedOn.ObjKey);
					sb.AppendLine(string.Format("&{0} = {1}", this.VariableName, attRef.GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				// The variable name is used twice, also as the item field name: VariableName
				// "Total" and item variable "SdtItem" give "&Total = &SdtItem.Total".
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			return sb.ToString();
		}

		#endregion

		#region Implementation of IDocumentationHelpRef

		/// <summary>
		/// Fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20899;
		}

		#endregion
		/// <summary>
		/// Explicit interface member that returns the node's InternalName.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get
			{
				return this.InternalName;
			}
		}

		/// <summary>
		/// Explicit interface member that forwards to the base IsValid.
		/// </summary>
		bool Jalnora.SELDAZO.ObjectDesigner.Interop.IValidateNode.IsValid()
		{
			return IsValid();
		}
	}
}
