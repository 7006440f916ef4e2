/*
 * Represents one slot of a dynamic layout and fills it with a variable, an attribute or an SDT
 * field, depending on Source. Source decides which properties are shown (IsVisibleProperty), which
 * defaults are filled in (GetDefaultValue), what validation checks and what value is written into
 * the layout XML. Most methods find the matching LayoutDefinitionVariableNode by taking the parent
 * LayoutContentNode's layout definition and picking the child whose InternalName equals
 * LayoutSlotName. At generation time, ApplyTransformation either strips the slot's XML nodes or
 * rewrites them, and AddControlsToTransformationMap records variable-name replacements.
 * GetVariables declares a backing variable only when Source is Variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Framework.Property;
using Artech.Core.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.UDM.UNodes;

using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Artech.Common.Helpers.Language;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Diagnostics;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using Genexus = Artech.Genexus.Common.Objects;

	/// <summary>
	/// The attributes register the node, its variable definition and the two icons that ImageName
	/// returns when the slot will be left out.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.AsNeeded, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
			InternalNameVisible = true,
			CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
			ImageProperties = "Source:Include")]

	class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{

		#region Caption and Image

		/// <summary>
		/// Shows "Not Included" when Include is false; otherwise the caption depends on the source,
		/// and any slot name is appended in parentheses. For example, with source SDT, an SDT named
		/// Customer, FieldSpecifier Name and slot Title, the caption is "Customer.Name (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption;

				if (!this.Include)
					caption = "Not Included";
				else
				{
					switch (this.Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
								caption = Attribute.GetName(this.FormDesignerPart.Model);
							else
								caption = "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Falls back to the base caption when the SDT, its name or the field
							// specifier is missing.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
								caption = string.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier);
							else
								caption = base.InternalCaption;
							break;
						default:
							caption = this.InternalName;
							break;
					}
				}

				if (string.IsNullOrEmpty(LayoutSlotName))
					return caption;

				return caption + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// An SDT slot always gets the SDT icon, even if it will be left out; the other sources
		/// switch to the NOT_INCLUDED icons through WillBeIncluded.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (this.Source)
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

		#endregion

		#region Node Custom Properties

		/// <summary>
		/// Links this node to the layout definition entry with the same InternalName; every
		/// definition lookup in this class depends on the two names matching.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get	{ return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Visibility comes from IsVisibleProperty: the property is shown only when the matching
		/// definition entry is optional, or when no entry is found.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// The default comes from the parent's DefaultSource, resolved in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// InferPropertiesFromDatasource sets this to true when the definition prefers the primary
		/// key; IsVisibleProperty shows it only inside a grid.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool SelectedKey	{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}
		#endregion
		#region SDT Source Custom Properties
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Genexus.SDT))]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference SDT
		{
			get	{ return GetPropertyValue<KBObjectReference>("SDT"); }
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
		/// The default is built from Field in GetDefaultValue, prefixed with any SDT field prefix.
		/// For example, prefix Items and Field Price give "Items.Price".
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[NodePropertyDefinition(NotNull = true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		#endregion

		#region Variable Custom Properties

		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		#endregion
		#region Attribute Custom Properties

		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Attribute Definition")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Genexus.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		#endregion

		#region Property Logic

		/// <summary>
		/// Answers the designer's visibility question for each property, mostly by matching the
		/// property to its Source group; unknown names are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BasedOn":
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				// Only one of LoadFromDataProvider and LoadFromAttribute can be visible at a time:
				// the first needs a parent grid with a DataProvider, the second needs a grid
				// without one.
				case "LoadFromDataProvider":
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						BaseGridNode gridNode = base.GetParent<BaseGridNode>();
						return (gridNode != null && gridNode.DataProvider != null);
					}
					else
						return false;
				case "LoadFromAttribute":
					// LoadFromAttribute also needs BasedOn to point to an attribute, because the
					// load assignment reads that attribute.
					if (Source == DynamicLayoutVariableSourceEnum.Variable && (propertyBag.GetPropertyValue<BasedOnReference>("BasedOn") != null && propertyBag.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute))
					{
						BaseGridNode gridNode = base.GetParent<BaseGridNode>();
						return (gridNode != null && gridNode.DataProvider == null);
					}
					else
						return false;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SDT":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Field":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Include":
					// Mandatory slots hide Include, since WillBeIncluded treats them as included
					// regardless.
					LayoutDefinitionVariableNode defVarNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
					if (defVarNode != null)
						return defVarNode.Optional;
					else
						return true;
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "SelectedKey":
					return base.GetParent<BaseGridNode>() != null;
				default:
					return true;
			}
		}

		#endregion
		#region GetDefaultValue
		/// <summary>
		/// Fills a property's default into value and returns true only when a non-null value was
		/// produced. For example, Description with an SDT source leaves value null and returns
		/// false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Description":
					{
						DynamicLayoutVariableSourceEnum source = Source;

						switch (source)
						{
							case DynamicLayoutVariableSourceEnum.Variable:
								value = GetDefaultDescriptionForVariable(properties);
								break;
							case DynamicLayoutVariableSourceEnum.Attribute:
								value = GetDefaultDescriptionForAttribute(properties);
								break;
						}
					}
					break;
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "LoadFromDataProvider":
					{
						BaseGridNode gridNode = base.GetParent<BaseGridNode>();
						value = gridNode != null && gridNode.DataProvider != null;
					}
					break;
				case "LoadFromAttribute":
					{
						BaseGridNode gridNode = base.GetParent<BaseGridNode>();
						value = gridNode != null && gridNode.BaseTrn != null;
					}
					break;

				// The SDT reference and field prefix come from SDTHandlingHelper; without a
				// prefix, Field is used as it is.
				case "FieldSpecifier":
					{
						KBObjectReference sdt;
						string fieldPrefix;
						SDTHandlingHelper.GetSDTReference(this, out sdt, out fieldPrefix);

						if (!string.IsNullOrEmpty(fieldPrefix))
							value = fieldPrefix + "." + properties.GetPropertyValue<string>("Field");
						else
							value = properties.GetPropertyValue<string>("Field");
					}
					break;

				// The field prefix is discarded here; only the SDT reference is used as the
				// default.
				case "SDT":
					{
						KBObjectReference sdt;
						string unused;
						SDTHandlingHelper.GetSDTReference(this, out sdt, out unused);

						value = sdt;
					}

					break;
				default:
					value = null;
					break;
			}

			return value != null;
		}

		#endregion

		#region GetDefaultDescription
		/// <summary>
		/// Uses the attribute's contextual title when an attribute is set; otherwise falls back to
		/// the singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference att = properties.GetPropertyValue<KBObjectReference>("Attribute");

			if (att != null)
				return (att.GetKBObject(FormDesignerPart.Model) as Genexus.Attribute).ContextualTitleProperty;

			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// Takes the title of the attribute that BasedOn points to; otherwise returns an empty
		/// string for an empty InternalName. Otherwise it singularizes InternalName and puts a
		/// space between each lowercase letter and the uppercase letter that follows it, so
		/// CustomerName becomes "Customer Name".
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;

			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
				value = (Genexus.Attribute.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey) as Genexus.Attribute).ContextualTitleProperty;
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				value = string.Empty;
			else
				value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", "$1 $2");

			return value;
		}

		#endregion

		#region InteranalValidation logic

		/// <summary>
		/// Slots that will be left out always pass. Each source has one required property, and the
		/// first failure adds an error positioned at this node and returns false.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!WillBeIncluded())
				return true;

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
							new FormDesignerPosition(this)));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
							new FormDesignerPosition(this)));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
							new FormDesignerPosition(this)));
						return false;
					}

					// The variable name may contain only ASCII letters, digits and underscores.
					// For example, "Cust_1" passes and "Cust-1" fails.
					if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
							new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;

		}

		#endregion
		/// <summary>
		/// Rewrites the XML nodes that the definition's XPath matches for this slot, or removes
		/// them when the slot is optional and Include is false.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode defVarNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

			if (defVarNode.Optional && !this.Include)
			{
				// The matches are copied to a list first, so removing nodes does not change the
				// node list while it is being enumerated.
				List<XmlNode> nodes = new List<XmlNode>();

				foreach (XmlNode node in xml.SelectNodes(defVarNode.VariableXpathSearchExpression))
					nodes.Add(node);

				foreach (XmlNode node in nodes)
					node.ParentNode.RemoveChild(node);

			}
			else
			{
				// Each match gets its "attribute" value, its label caption from Description and,
				// for SDT sources, a fieldSpecifier. It is then added to modifiedNodes for the
				// caller.
				foreach (XmlNode node in xml.SelectNodes(defVarNode.VariableXpathSearchExpression))
				{
					node.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(node, "labelCaption", this.Description);

					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						SDLayoutHelper.SetProperty(node, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, this.SDT, this.FieldSpecifier));

					modifiedNodes.Add(node);
				}
			}
		}

		/// <summary>
		/// Finds the node that defines the SDT and returns its variable name; throws when this node
		/// is not inside an SDT section.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode node = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (node == null)
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			return (string)SDTHandlingHelper.GetSDTVariableName_recursive(node);
		}

		/// <summary>
		/// Builds the value that the layout XML refers to: variables and SDT variables are prefixed
		/// with "&amp;", while attributes use their plain name. For example, a variable named Price
		/// gives "&amp;Price". Any other source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string paramValue;

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					paramValue = "&" + GetSDTVariableName();
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					paramValue = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					paramValue = Attribute.GetName(this.FormDesignerPart.Model);
					break;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}
			return paramValue;
		}

		/// <summary>
		/// Maps the definition's variable name, prefixed with "&amp;", to what this node supplies.
		/// Attribute and Variable sources map straight to GetAttributeValue.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode defVarNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

			if (!defVarNode.Optional || this.Include) //Safeguard
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
					variableNameMap["&" + defVarNode.GetVariableNameFromId("Variable")] = GetAttributeValue();
				else if (this.Parent.Parent is BaseGridNode)
					variableNameMap["&" + defVarNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + this.FieldSpecifier;
				else
					variableNameMap["&" + defVarNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + this.FieldSpecifier;
			}

		}

		/// <summary>
		/// This is an iterator, so nothing runs until the caller enumerates it. Only the Variable
		/// source yields a variable, typed from BasedOn as either a domain or an attribute.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
				yield break;

			Variable variable = new Variable(varPart);

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn.BasedOn == BasedOnType.Domain)
						variable.DomainBasedOn = Genexus.Domain.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Domain;
					else
						variable.AttributeBasedOn = Genexus.Attribute.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Genexus.Attribute;
					break;
			}

			yield return new FormVariable(variable, "Variable");
		}

		/// <summary>
		/// Picks the attribute that this slot is based on, trying in order: the primary key, the
		/// description attribute, the image attribute, and then the domain matches. Each step runs
		/// only if the earlier ones found nothing.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute chosenBasedOn = null;

			if (varDefinition.PreferPrimaryKey)
			{
				chosenBasedOn = pkAtt;
				// SelectedKey is set as soon as the primary key is preferred, even when pkAtt
				// turns out to be null.
				this.SelectedKey = true;
			}

			if (chosenBasedOn == null && varDefinition.PreferDescriptionAttribute)
				chosenBasedOn = datt;

			if (chosenBasedOn == null && varDefinition.PreferImageAttribute)
				chosenBasedOn = iatt;

			if (chosenBasedOn == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// The first domain pass compares each candidate's BasedOn key directly with the
				// preferred domain key.
				chosenBasedOn = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}

			if (chosenBasedOn == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// The second pass loads the object that BasedOn points to and compares its own
				// DomainBasedOn with the preferred domain.
				chosenBasedOn = candidateAttributes.FirstOrDefault(t =>
				{
					IDomainTypedObject typedObject = KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject;
					return typedObject != null && typedObject.DomainBasedOn != null && typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}

			// The chosen attribute fills the name, Field, BasedOn and Attribute together, so each
			// source finds its data; when nothing is chosen, only the candidate name is set, to
			// the source's name.
			if (chosenBasedOn != null)
			{
				this.CandidateInternalName = chosenBasedOn.Name;
				this.Field = chosenBasedOn.Name;
				this.BasedOn = chosenBasedOn.BasedOn;
				this.Attribute = new KBObjectReference(chosenBasedOn.BasedOn.ObjKey);
			}
			else
				this.CandidateInternalName = this.Source.ToString();
		}

		/// <summary>
		/// The slot is used when Include is true or when the definition entry is not optional.
		/// </summary>
		bool WillBeIncluded()
		{
			return this.Include || !((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode).Optional;
		}

		#region IGridVariableNode Add-on

		/// <summary>
		/// The grid interface members return fixed values: the node never shows in a selected grid
		/// and has no selected or key variable name.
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

		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}

		/// <summary>
		/// Produces the grid load line for this variable, or an empty string when no case applies.
		/// For example, variable Price in a data-provider grid whose item variable is Item gives
		/// "&amp;Price = &amp;Item.Price".
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder variableValue = new StringBuilder();

			if (GridType == GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
				variableValue.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			else if (GridType == GridType_Enum.InformationalGrid && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
			{
				KBObjectReference att = new KBObjectReference(this.BasedOn.ObjKey);
				variableValue.AppendLine(string.Format("&{0} = {1}", VariableName, att.GetName(this.FormDesignerPart.Model)));
			}

			return variableValue.ToString();
		}

		#endregion
		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// The explicit interface member delegates to the base node's IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return ((BaseDesignerNode)this).IsValid();
		}
	}
}
