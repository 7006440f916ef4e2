/*
 * Fills one named slot of a layout definition with a variable, a structured data type field or an
 * attribute, chosen by Source. Its settings live in the node's property bag, and the resolver
 * attributes route visibility and default questions to IsVisibleProperty and GetDefaultValue. Most
 * generation steps first find the matching slot definition among the layout definition's children
 * by InternalName equal to LayoutSlotName. ApplyTransformation then removes or rewrites the slot's
 * XML nodes, and AddControlsToTransformationMap maps the slot's placeholder variable to the real
 * name. GetVariables declares the backing variable, and InitializeGridVariable emits the
 * assignment lines that load it inside a grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Language;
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
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two IconDef keys are the image names ImageName returns for attribute and variable slots
	/// that WillBeIncluded reports as left out, and the VariableDef id "Variable" is the id later
	/// passed to GetVariableNameFromId.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include"),
	IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons)),
	IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons)),
	VariableDef("Variable", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}", true)]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{

		#region Properties
		/// <summary>
		/// Shows "Not Included" when Include is false, otherwise a text chosen by Source, with the
		/// slot name appended; for example an SDT named Products with FieldSpecifier Items.Price in
		/// slot Title gives "Products.Items.Price (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string val;
				if (!Include)
					val = "Not Included";
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.SDT:
							// Falls back to the base caption unless both the SDT name and the
							// field specifier are present.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
								val = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							else
								val = base.InternalCaption;
							break;
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
								val = Attribute.GetName(FormDesignerPart.Model);
							else
								val = "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
						default:
							val = InternalName;
							break;
					}
				}

				if (!string.IsNullOrEmpty(LayoutSlotName))
					return val + " (" + LayoutSlotName + ")";
				else
					return val;
			}
		}

		/// <summary>
		/// SDT slots always get the same image; for the other sources an excluded slot that is
		/// still mandatory keeps its normal icon, because WillBeIncluded is true for it.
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
						return WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						return WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
				}
			}
		}

		/// <summary>
		/// Every slot-definition lookup in this class matches on this value, so it must equal the
		/// InternalName of a child of the layout definition's UI elements.
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition()]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get
			{ return GetPropertyValue<string>("LayoutSlotName"); }
			set
			{ SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Clearing this only affects generation when the slot is optional; for a mandatory slot
		/// the node is still validated, rewritten and mapped.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		public bool Include
		{
			get
			{ return GetPropertyValue<bool>("Include"); }
			set
			{ SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// Becomes the labelCaption property of each rewritten layout node; its default comes from
		/// GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public string Description
		{
			get
			{ return GetPropertyValue<string>("Description"); }
			set
			{ SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Selects which property group (SDT, Variable or Attribute) is shown, validated and used
		/// to build the attribute value; the default is the parent LayoutContentNode's
		/// DefaultSource.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public DynamicLayoutVariableSourceEnum Source
		{
			get
			{ return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set
			{ SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Shown only when the node sits inside a grid; InferPropertiesFromDatasource sets it when
		/// the slot prefers the primary key.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[Description("Include In Selection Key"), DefaultValue(false), NodePropertyDefinition()]
		public bool SelectedKey
		{
			get
			{ return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// Read-only, so its value normally comes from the default obtained through
		/// SDTHandlingHelper.GetSDTReference.
		/// </summary>
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		public KBObjectReference SDT
		{
			get
			{ return GetPropertyValue<KBObjectReference>("SDT"); }
			set
			{ SetPropertyValue("SDT", value); }
		}
		

		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		public string Field
		{
			get
			{ return GetPropertyValue<string>("Field"); }
			set
			{ SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Defaults from Field joined to the helper's field-specifier prefix, e.g. prefix Items and
		/// Field Price give Items.Price; with no prefix it is just the Field value.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}



		/// <summary>
		/// Required when Source is Variable; GetVariables treats its ObjKey as a domain when the
		/// kind is Domain and as an attribute for every other kind.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition()]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get
			{ return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set
			{ SetPropertyValue("BasedOn", value); }
		}


		/// <summary>
		/// Used only for transaction grids, where InitializeGridVariable copies the based-on
		/// attribute into the variable.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get
			{ return GetPropertyValue<bool>("LoadFromAttribute"); }
			set
			{ SetPropertyValue("LoadFromAttribute", value); }
		}
		

		/// <summary>
		/// Used only for data provider grids, where InitializeGridVariable copies the same-named
		/// field of the data provider item.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get
			{ return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set
			{ SetPropertyValue("LoadFromDataProvider", value); }
		}
		

		/// <summary>
		/// Filled by InferPropertiesFromDatasource from the best-matching attribute's BasedOn key.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
		[NodePropertyDefinition()]
		public KBObjectReference Attribute
		{
			get
			{ return GetPropertyValue<KBObjectReference>("Attribute"); }
			set
			{ SetPropertyValue("Attribute", value); }
		}
		

		#endregion

		#region Visible and Default Value logic
		
		/// <summary>
		/// Names not handled below are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return (Source == DynamicLayoutVariableSourceEnum.SDT);
				case "Attribute":
					return (Source == DynamicLayoutVariableSourceEnum.Attribute);
				case "VariableName":
				case "BasedOn":
					return (Source == DynamicLayoutVariableSourceEnum.Variable);
				case "LoadFromDataProvider":
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
						return (grid != null && grid.DataProvider != null);
					else
						return false;
				// Offered only for a variable based on an attribute inside a grid without a data
				// provider, so it and LoadFromDataProvider are never visible at the same time.
				case "LoadFromAttribute":
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						// BasedOn is read from the supplied bag rather than from the node's own
						// property.
						BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
						{
							if (grid != null)
								return grid.DataProvider == null;
							else
								return false;
						}
						else
							return false;
					}
					else
						return false;
				case "SelectedKey":
					return (grid != null);
				// Include is offered only for optional slots; when no slot definition matches
				// LayoutSlotName it stays visible.
				case "Include":
					LayoutDefinitionVariableNode vNode = (LayoutDefinitionVariableNode)Enumerable.FirstOrDefault<BaseDesignerNode>((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children, (n => n.InternalName == LayoutSlotName));
					if (vNode == null)
						return true;
					return vNode.Optional;
			}
			return true;
		}


		/// <summary>
		/// Returns false whenever value stays null, meaning no default is supplied; SDT-source
		/// descriptions and unlisted property names take that path.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			KBObjectReference sdt = null;
			string fieldSpecifier = string.Empty;
			BaseGridNode grid = null;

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
					// The parent is expected to be a LayoutContentNode, which supplies the source
					// for new nodes.
					value = (Parent as LayoutContentNode).DefaultSource;
					break;
				case "SDT":
					SDTHandlingHelper.GetSDTReference(this, out sdt, out fieldSpecifier);
					value = sdt;
					break;
				case "FieldSpecifier":
					SDTHandlingHelper.GetSDTReference(this, out sdt, out fieldSpecifier);
					if (!string.IsNullOrEmpty(fieldSpecifier))
						value = fieldSpecifier + "." + properties.GetPropertyValue<string>("Field");
					else
						value = properties.GetPropertyValue<string>("Field");
					break;
				case "LoadFromDataProvider":
					grid = GetParent<BaseGridNode>();
					value = (grid != null && grid.DataProvider != null);
					break;
				case "LoadFromAttribute":
					grid = GetParent<BaseGridNode>();
					value = (grid != null && grid.BaseTrn != null);
					break;
			}
			return value != null;
		}
		
		/// <summary>
		/// Prefers the selected attribute's contextual title; without an attribute it uses the
		/// singular form of the node's internal name.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference a = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (a != null)
				return (a.GetKBObject(FormDesignerPart.Model) as Attribute).ContextualTitleProperty;

			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}
		
		/// <summary>
		/// An attribute-based variable takes the attribute's contextual title; otherwise the
		/// singular internal name is split at each lowercase-to-uppercase boundary, e.g.
		/// CustomerName becomes "Customer Name", while runs of capitals such as URLAddress are not
		/// split.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object propValue;

			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
				propValue = (KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey) as Attribute).ContextualTitleProperty;
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				propValue = string.Empty;
			else
				propValue = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			return propValue;
		}

		#endregion


		/// <summary>
		/// Reports only the first failing check, as a single error positioned on this node, and
		/// returns false; excluded nodes in mandatory slots are still checked.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool mustValidate = true;
			if (!Include)
			{
				// An excluded node is validated only when its slot is not optional.
				LayoutDefinitionVariableNode v = (LayoutDefinitionVariableNode)Enumerable.FirstOrDefault<BaseDesignerNode>((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children, (n => n.InternalName == LayoutSlotName));
				mustValidate = !v.Optional;
			}
			if (mustValidate)
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						if (string.IsNullOrEmpty(FieldSpecifier))
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						if (BasedOn == null)
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						// The pattern needs at least one letter, digit or underscore, so an empty
						// variable name also fails.
						if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (Attribute == null)
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
				}
			}
			return true;
		}

		/// <summary>
		/// An excluded optional slot loses every XML node its search expression matches; otherwise
		/// each match gets the real attribute value, the description as label and, for SDTs, the
		/// field specifier, and is recorded in modifiedNodes.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode vNode = (LayoutDefinitionVariableNode)Enumerable.FirstOrDefault<BaseDesignerNode>(layoutNode.Children, (n => n.InternalName == LayoutSlotName));
			if (vNode.Optional && !Include)
			{
				// Matches are gathered first so the node list is not changed while it is being
				// walked.
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode n in xml.SelectNodes(vNode.VariableXpathSearchExpression))
					nodesToRemove.Add(n);
				foreach (XmlNode n in nodesToRemove)
					n.ParentNode.RemoveChild(n);
				return;
			}
			else
			{
				foreach (XmlNode n in xml.SelectNodes(vNode.VariableXpathSearchExpression))
				{
					// Every matched node must already carry an attribute named "attribute", since
					// its value is assigned directly.
					n.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(n, "labelCaption", this.Description);
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
						SDLayoutHelper.SetProperty(n, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier));
					modifiedNodes.Add(n);
				}
			}
			
		}


		/// <summary>
		/// Throws when the node has no SDT-defining ancestor, naming Field in the message.
		/// </summary>
		public string GetSDTVariableName()
		{
			var definer = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (definer == null)
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, Field));
			return SDTHandlingHelper.GetSDTVariableName_recursive(definer) as string;
		}

		/// <summary>
		/// Variables and SDTs get an ampersand prefix, e.g. "&amp;CustomerName", while attributes
		/// use the bare attribute name; any other source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string attributeValue;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					attributeValue = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					attributeValue = "&" + GetSDTVariableName();
					break;

				case DynamicLayoutVariableSourceEnum.Attribute:
					attributeValue = (Attribute.GetName(FormDesignerPart.Model) as string);
					break;

				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, Name));
			}
			return attributeValue;
		}

		/// <summary>
		/// The key is always the slot's placeholder variable, e.g. "&amp;Var1"; assigning through
		/// the indexer means a repeated key keeps the last value.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode vNode = (LayoutDefinitionVariableNode)Enumerable.FirstOrDefault<BaseDesignerNode>(layoutNode.Children, (n => n.InternalName == LayoutSlotName));
			// Excluded optional slots add no entry, so their placeholder is left unmapped.
			if (vNode.Optional && !Include)
				//Do not include
				return;
				
			else if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				variableNameMap["&" + vNode.GetVariableNameFromId("Variable")] = GetAttributeValue();
				return;
			}
			else
			{
				// SDT fields in a grid (the grandparent is a BaseGridNode) go through the current
				// item, e.g. "&Products.CurrentItem.Items.Price"; outside a grid the result is
				// "&Products.Items.Price".
				if (Parent.Parent is BaseGridNode)
					variableNameMap["&" + vNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + FieldSpecifier;
				else
					variableNameMap["&" + vNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
			}
		}

		/// <summary>
		/// Yields at most one variable, and only for the Variable source, registered under the id
		/// "Variable" that VariableName resolves.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				var variable = new Variable(varPart);
				if (this.BasedOn.BasedOn != BasedOnType.Domain)
					variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
				else
					variable.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
				yield return new FormVariable(variable, "Variable");
			}
		}

		/// <summary>
		/// Picks an attribute by the slot's preferences in a fixed order: primary key, description
		/// attribute, image attribute, then domain matches; the first non-null match wins and fills
		/// the name, Field, BasedOn and Attribute properties.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute bestMatch = null;
			if (varDefinition.PreferPrimaryKey)
			{
				bestMatch = pkAtt;
				// SelectedKey is set whenever the primary key is preferred, even if pkAtt turns
				// out null.
				SelectedKey = true;
			}
			if (bestMatch == null && varDefinition.PreferDescriptionAttribute)
				bestMatch = datt;
			if (bestMatch == null && varDefinition.PreferImageAttribute)
				bestMatch = iatt;
			// This pass matches candidates whose own BasedOn key is the preferred domain.
			if (bestMatch == null && varDefinition.PreferAttributesBasedOnDomain != null)
				bestMatch = Enumerable.FirstOrDefault<AbstractAttribute>(candidateAttributes, (t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey));
			// This second pass loads the object each candidate is based on and matches when that
			// object's domain is the preferred one.
			if (bestMatch == null && varDefinition.PreferAttributesBasedOnDomain != null)
				bestMatch = Enumerable.FirstOrDefault<AbstractAttribute>(candidateAttributes, (t =>
				{
					IDomainTypedObject typedObject = KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject;
					if (typedObject == null || typedObject.DomainBasedOn == null)
						return false;
					return typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				}));
			
			if (bestMatch != null)
			{
				CandidateInternalName = bestMatch.Name;
				Field = bestMatch.Name;
				BasedOn = bestMatch.BasedOn;
				Attribute = new KBObjectReference(bestMatch.BasedOn.ObjKey);
			}
			else
				CandidateInternalName = this.Source.ToString();
		}

		/// <summary>
		/// True when Include is set or when the slot is mandatory, since a mandatory slot is
		/// generated either way.
		/// </summary>
		private bool WillBeIncluded()
		{
			if (Include)
				return true;
			else
			{
				LayoutDefinitionVariableNode v = (LayoutDefinitionVariableNode)Enumerable.FirstOrDefault<BaseDesignerNode>((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children, (n => n.InternalName == LayoutSlotName));
				return !v.Optional;
			}
		}


		#region IGridVariableNode interface implementation

		/// <summary>
		/// These grid members report that the node takes no part in selection and has no selection
		/// or key variable.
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
		/// Returns one assignment line or an empty string; for example a transaction grid with
		/// BasedOn CustomerName gives "&amp;CustomerName = CustomerName", and a data provider grid
		/// gives "&amp;Name = &amp;Item.Name" when the item variable is Item.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder b = new StringBuilder();
			if (GridType == GridType_Enum.TransactionGrid)
			{
				if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					KBObjectReference attribute = new KBObjectReference(BasedOn.ObjKey);
					b.AppendLine(string.Format("&{0} = {1}", VariableName, attribute.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (LoadFromDataProvider)
					b.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			return b.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}
		#endregion

		/// <summary>
		/// Forwards the interface call to the inherited validation.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return IsValid();
		}
	}
}
