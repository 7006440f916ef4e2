/*
 * Represents one variable slot of a layout in the panel designer. The slot takes its value from a
 * plain variable, a knowledge-base attribute or an SDT field, as chosen by Source. Property values
 * live in the base node's property bag. IsVisibleProperty and GetDefaultValue tell the designer
 * which properties to show and how to fill them. During generation, the node finds its slot
 * definition by matching LayoutSlotName against the InternalName of the layout definition's
 * children. AddControlsToTransformationMap then records the variable-name mapping, and
 * ApplyTransformation rewrites or deletes the XML elements that the definition's XPath selects.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Location;
using Artech.Common;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two IconDef keys registered here are the image names that ImageName returns when the
	/// slot will not be included.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.Visible, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// The caption is built in two steps: base text chosen by Include and Source, then the slot
		/// name appended in parentheses. For example, attribute CustomerName in slot "Title" gives
		/// "CustomerName (Title)", and an excluded slot gives "Not Included (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption;

				// This tests Include directly rather than WillBeIncluded. A mandatory slot with
				// Include false therefore reads "Not Included" here, while ImageName still shows
				// its normal icon.
				if (!Include)
					caption = "Not Included";
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
								caption = Attribute.GetName(FormDesignerPart.Model);
							else
								caption = "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Both a named SDT and a non-empty field specifier are required.
							// Otherwise the base caption is used. SDT "Orders" with FieldSpecifier
							// "Item.Date" gives "Orders.Item.Date".
							if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
								caption = base.InternalCaption;
							else
								caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							break;
						default:
							// The Variable source, and any other value, is captioned by
							// InternalName.
							caption = InternalName;
							break;
					}
				}

				return string.IsNullOrEmpty(LayoutSlotName) ? caption : caption + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// Inclusion here is decided by WillBeIncluded, so mandatory slots keep the normal icon.
		/// The SDT icon does not change with inclusion.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded())
							return "Attribute";
						else
							return "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					default:
						if (WillBeIncluded())
							return "Variable";
						else
							return "NOT_INCLUDED_VAR";
				}
			}
		}

		#region Properties
		/// <summary>
		/// Names the slot definition this node fills. Every lookup of that definition compares this
		/// value with the InternalName of the definition's children.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Visibility is decided in IsVisibleProperty under the "Include" case. The property is
		/// hidden when the matching slot definition is mandatory.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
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
		/// GetDefaultValue takes the default from the parent LayoutContentNode's DefaultSource.
		/// Most other properties are shown or hidden according to this value.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Shown only inside a grid. InferPropertiesFromDatasource sets it to true whenever the
		/// slot definition prefers the primary key.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(false)]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// Read only for the Variable source: GetVariables and InitializeGridVariable dereference
		/// it without a null check, and validation rejects a null value.
		/// </summary>
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Defaults to true when the enclosing grid has a base transaction.
		/// </summary>
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Defaults to true when the enclosing grid has a data provider.
		/// </summary>
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[Category("Attribute Definition")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowMissingObject = false, AllowNone = false)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}
		#region SDT
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// The default is Field, prefixed with the SDT source attribute id when the helper returns
		/// one (see GetDefaultValue).
		/// </summary>
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}
		#endregion
		#endregion

		/// <summary>
		/// Source is read from this node, but BasedOn is read from the property bag passed in, so
		/// the check follows the values being edited.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "VariableName":
				case "BasedOn":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				// The two load options never show together. LoadFromAttribute needs an
				// attribute-based variable in a grid without a data provider. LoadFromDataProvider
				// needs a variable in a grid that has one.
				case "LoadFromAttribute":
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
						{
							BaseGridNode parent = GetParent<BaseGridNode>();
							return parent == null ? false : (parent.DataProvider == null);
						}
					}
					return false;
				}
				case "LoadFromDataProvider":
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						BaseGridNode parent = GetParent<BaseGridNode>();
						return parent == null ? false : (parent.DataProvider != null);
					}
					return false;
				}
				case "SelectedKey":
				{
					BaseGridNode parent = GetParent<BaseGridNode>();
					return parent != null;
				}
				// Shown when no definition matches LayoutSlotName or when the matching definition
				// is optional.
				case "Include":
				{
					var d = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
					return (d == null) ? true : d.Optional;
				}
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. Description stays null for the
		/// SDT source, so it reports no default. The LoadFrom cases always box a bool and so always
		/// return true.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			string sourceAttributeId;
			KBObjectReference source;
			BaseGridNode baseGridNode;

			value = null;

			switch (propertyName)
			{
				case "Description":
					if (Source == DynamicLayoutVariableSourceEnum.Attribute)
						value = GetDefaultDescriptionForAttribute(properties);
					else if (Source == DynamicLayoutVariableSourceEnum.Variable)
						value = GetDefaultDescriptionForVariable(properties);
					break;
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "SDT":
				{
					SDTHandlingHelper.GetSDTReference(this, out source, out sourceAttributeId);
					value = source;
					break;
				}
				case "FieldSpecifier":
				{
					SDTHandlingHelper.GetSDTReference(this, out source, out sourceAttributeId);

					// Source attribute id "Items" with Field "Date" gives "Items.Date". With no id
					// it gives just "Date".
					if (!String.IsNullOrEmpty(sourceAttributeId))
						value = sourceAttributeId + "." + properties.GetPropertyValue<string>("Field");
					else
						value = properties.GetPropertyValue<string>("Field");

					break;
				}
				case "LoadFromDataProvider":
					baseGridNode = this.GetParent<BaseGridNode>();
					value = baseGridNode != null && baseGridNode.DataProvider != null;
					break;
				case "LoadFromAttribute":
					baseGridNode = this.GetParent<BaseGridNode>();
					value = baseGridNode != null && baseGridNode.BaseTrn != null;
					break;
				default:
					value = null;
					break;
			}

			return value != null;
		}

		/// <summary>
		/// Prefers the referenced attribute's contextual title. Without a reference, it falls back
		/// to the singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			var attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attribute != null)
			{
				var a = attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
				return a.ContextualTitleProperty;
			}
			else
			{
				string attrName = properties.GetPropertyValue<string>("InternalName");
				return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(attrName);
			}
		}

		/// <summary>
		/// An attribute-based variable uses the attribute's contextual title, and an empty
		/// InternalName yields an empty string. Otherwise InternalName is singularized and split at
		/// each lowercase-to-uppercase boundary, so "CustomerName" becomes "Customer Name", while
		/// "HTTPCode" stays unchanged.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;

			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				value = ((Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				value = string.Empty;
			}
			else
			{
				string attrName = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
				value = System.Text.RegularExpressions.Regex.Replace(attrName, "([a-z])([A-Z])", "$1 $2");
			}

			return value;
		}

		/// <summary>
		/// Checks run only when the slot will be included. The first problem found is reported as a
		/// warning that carries the slot name and the parent's caption, and the method returns
		/// false.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (WillBeIncluded())
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (Attribute == null)
						{
							output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
							return false;
						}

						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						if (BasedOn == null)
						{
							output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
							return false;
						}

						// Requires at least one letter, digit or underscore and nothing else.
						// "Order_2" passes, "Order-2" fails.
						if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
						{
							output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
							return false;
						}

						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						if (String.IsNullOrEmpty(FieldSpecifier))
						{
							output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
							return false;
						}

						break;
				}
			}

			return true;
		}

		/// <summary>
		/// An optional slot that is excluded has its matching XML elements deleted. Otherwise each
		/// match gets its attribute value, label caption and, for SDT, field specifier, and is
		/// added to modifiedNodes.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

			if (varDefinition.Optional && !Include)
			{
				// Matches are copied to a list first, so the document is not changed while the
				// SelectNodes result is still being enumerated.
				List<XmlNode> toRemove = new List<XmlNode>();
				foreach (XmlNode variable in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
					toRemove.Add(variable);

				foreach (XmlNode variable in toRemove)
				{
					variable.ParentNode.RemoveChild(variable);
				}
			}
			else
			{
				foreach (XmlNode variable in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					// The value comes from GetAttributeValue: "&" plus a variable name for the
					// Variable and SDT sources, or the bare attribute name for the Attribute
					// source.
					variable.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(variable, "labelCaption", Description);

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
						SDLayoutHelper.SetProperty(variable, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier));

					modifiedNodes.Add(variable);
				}
			}
		}

		/// <summary>
		/// Throws when no SDT definer node is found for this node. Otherwise the name is resolved
		/// recursively from that definer.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode sdtVariableNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtVariableNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, Field));

			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtVariableNode);
		}

		/// <summary>
		/// For example, the Variable source gives "&amp;Name", the SDT source gives "&amp;" plus
		/// the resolved SDT variable, and the Attribute source gives "CustomerName". Any other
		/// source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string attributeValue;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					attributeValue = "&" + GetSDTVariableName();
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					attributeValue = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					attributeValue = Attribute.GetName(FormDesignerPart.Model);
					break;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}

			return attributeValue;
		}

		/// <summary>
		/// The key is the layout definition's own variable name, and the value is what this node
		/// supplies for it. Entries are written only when the definition is mandatory or Include is
		/// set.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

			if (!varDefinition.Optional || Include)
			{
				if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue();
				else
				{
					// Inside a grid, SDT fields are addressed through the current item. "&Orders"
					// with FieldSpecifier "Date" maps to "&Orders.CurrentItem.Date" in a grid and
					// "&Orders.Date" outside one.
					if (base.Parent.Parent is BaseGridNode)
						variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + FieldSpecifier;
					else
						variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
				}
			}
		}

		/// <summary>
		/// Yields at most one variable, and only for the Variable source. Its id "Variable" matches
		/// the id that VariableName and GetAttributeValue resolve.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Add Variable taking the value from the Attribute/Domain.
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable basedOnVariable = new Variable(varPart);

				if (BasedOn.BasedOn == BasedOnType.Domain)
					basedOnVariable.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Genexus.Common.Objects.Domain;
				else
					basedOnVariable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;

				yield return new FormVariable(basedOnVariable, "Variable");
			}
		}

		/// <summary>
		/// Preferences are tried in a fixed order: primary key, description attribute, image
		/// attribute, then an attribute based directly on the preferred domain, then one whose base
		/// object is itself typed by that domain. The first non-null candidate wins. SelectedKey is
		/// set whenever the primary key is preferred, even if pkAtt is null.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute candidate = null;

			if (varDefinition.PreferPrimaryKey)
			{
				candidate = pkAtt;
				SelectedKey = true;
			}

			if (candidate == null && varDefinition.PreferDescriptionAttribute)
				candidate = datt;

			if (candidate == null && varDefinition.PreferImageAttribute)
				candidate = iatt;

			if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
				candidate = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);

			if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
				candidate = candidateAttributes.FirstOrDefault(t =>
				{
					IDomainTypedObject typedObject = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject;
					return typedObject != null && typedObject.DomainBasedOn != null && typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});

			// Assign the attribute if found.
			if (candidate != null)
			{
				CandidateInternalName = candidate.Name;
				Field = candidate.Name;
				BasedOn = candidate.BasedOn;
				Attribute = new KBObjectReference(candidate.BasedOn.ObjKey);
			}
			else
				CandidateInternalName = Source.ToString();
		}

		/// <summary>
		/// A slot is included when Include is set or when a matching definition exists and is not
		/// optional. With no matching definition, only Include decides.
		/// </summary>
		private bool WillBeIncluded()
		{
			var d = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
			return Include || (d != null && !d.Optional);
		}

		#region IGridVariableNode Members

		/// <summary>
		/// These grid-variable members return fixed values: no selection or key variable, and the
		/// node is never shown in the selected grid.
		/// </summary>
		public bool ShowInSelectedGrid
		{
			get { return false; }
		}

		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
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

		/// <summary>
		/// A transaction grid with LoadFromAttribute emits, for example, "&amp;Price =
		/// ProductPrice". A data provider grid emits "&amp;Price = &amp;Item.Price", where Item is
		/// the grid's data provider item variable, so the item field must share this variable's
		/// name. Any other case emits an empty string.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();

			if (GridType == GridType_Enum.TransactionGrid)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
				{
					KBObjectReference reference = new KBObjectReference(this.BasedOn.ObjKey);
					sb.AppendLine(string.Format("&{0} = {1}", this.VariableName, reference.GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}

			return sb.ToString();
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20899;
		}

		#region IValidateNode Members

		/// <summary>
		/// Forwards to the node's inherited IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}

		#endregion
	}
}
