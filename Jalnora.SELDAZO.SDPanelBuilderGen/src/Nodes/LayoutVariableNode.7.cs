/*
 * Represents one variable slot of a layout definition in the panel designer and fills it from an
 * attribute, a plain variable or an SDT field, chosen by Source. Its properties are kept in the
 * node's property bag, and IsVisibleProperty and GetDefaultValue decide which ones show and how
 * they start. During generation, AddControlsToTransformationMap maps the slot's placeholder
 * variable to this node's expression, ApplyTransformation rewrites or removes the matching layout
 * XML, and GetVariables emits a form variable when the source is Variable. Several members find
 * the slot's LayoutDefinitionVariableNode by matching a child's InternalName to LayoutSlotName;
 * those that dereference the result need a match to exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[VariableDef("Variable", VariableVisibilityType_Enum.Variable, "{InternalName}", true)]
	[NodeDefinitionAttribute("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
			InternalNameVisible = true,
			CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
			ImageProperties="Source:Include")]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	internal class LayoutVariableNode: BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the tree caption from the source and then appends the slot name in parentheses,
		/// so an attribute source named CustomerName in slot Title shows as "CustomerName (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string captionString;

				// Include is tested before Source, so an excluded node reads "Not Included"
				// whatever it is bound to.
				if (!Include)
				{
					captionString = "Not Included";
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					captionString = (Attribute != null) ? Attribute.GetName(FormDesignerPart.Model) : "Attribute";
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					// An SDT caption needs both a named SDT and a field specifier, giving
					// "Sdt.Field"; otherwise the base caption is used.
					if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
					{
						captionString = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
					}
					else
					{
						captionString = base.InternalCaption;
					}
				}
				else
				{
					captionString = InternalName;
				}
				if (string.IsNullOrEmpty(LayoutSlotName))
				{
					return captionString;
				}
				return captionString + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// SDT sources always use the SDTVariable icon; attribute and variable sources switch to
		/// the NOT_INCLUDED icons declared on the class when WillBeIncluded is false.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					default:
						return WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
				}

			}
		}

		/// <summary>
		/// Joins this node to its slot definition, whose InternalName must equal this value; it is
		/// read-only in the property grid.
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Has effect only for optional slots: WillBeIncluded, validation and the transformation
		/// treat a mandatory slot as present even when this is false.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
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

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum	Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Description("Include In Selection Key")]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool	SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(SDT))]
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
		/// Defaults from Field, prefixed with the SDT name when GetSDTReference finds one; see
		/// GetDefaultValue.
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
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false,AllowMissingObject=false)]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// Shows each property group only for the matching Source; names not listed here are always
		/// visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parentGrid = GetParent<BaseGridNode>();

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
				case "LoadFromAttribute":
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						// BasedOn is read from the supplied property bag rather than this node, so
						// the value being edited is the one tested.
						BasedOnReference variableBasedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						if (variableBasedOn != null && variableBasedOn.BasedOn == BasedOnType.AttributeOrSDTItem)
						{
							// LoadFromAttribute needs a grid with no data provider and
							// LoadFromDataProvider needs a grid with one, so inside a grid at most
							// one of the two is shown.
							return parentGrid != null && parentGrid.DataProvider == null;
						}
					}
					return false;
				case "LoadFromDataProvider":
					if (Source == DynamicLayoutVariableSourceEnum.Variable && parentGrid != null)
					{
						return parentGrid.DataProvider != null;
					}
					return false;
				case "Include":
				{
					// Include is offered only for optional slots; when no slot definition matches,
					// it stays visible.
					LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));
					if (varDefinition != null)
					{
						return varDefinition.Optional;
					}
					return true;
				}
				case "SelectedKey":
					return parentGrid != null;
			}

			return true;
		}

		/// <summary>
		/// Returns true only when a default was produced, leaving it in value; unlisted property
		/// names return false with value null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			BaseGridNode parent;
			string name;
			KBObjectReference type;

			value = null;
			switch (propertyName)
			{
				case "Description":
				{
					// An SDT source gets no Description default, so this case returns false for
					// it.
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							value = GetDefaultDescriptionForAttribute(properties);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							value = GetDefaultDescriptionForVariable(properties);
							break;
					}
					return (value != null);
				}

				case "Source":
				{
					value = (Parent as LayoutContentNode).DefaultSource;
					return (value != null);
				}

				case "SDT":
				{
					SDTHandlingHelper.GetSDTReference(this, out type, out name);
					value = type;
					return (value != null);
				}

				case "FieldSpecifier":
				{
					SDTHandlingHelper.GetSDTReference(this, out type, out name);
					if (!string.IsNullOrEmpty(name))
					{
						// With an SDT name "Customers" and Field "Name" the default is
						// "Customers.Name"; with no name it is just "Name".
						value = name + "." + Field;
					}
					else
					{
						value = Field;
					}
					return (value != null);
				}

				case "LoadFromDataProvider":
				{
					parent = GetParent<BaseGridNode>();
					// The boxed bool is never null, so this case and the next always report a
					// default, true or false.
					value = (parent != null && parent.DataProvider != null);
					return (value != null);
				}

				case "LoadFromAttribute":
				{
					parent = GetParent<BaseGridNode>();
					value = (parent != null && parent.BaseTrn != null);
					return (value != null);
				}
			}
			return (value != null);
		}

		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference reference = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (reference != null)
			{
				// The cast result is used without a null check, so the reference must resolve to
				// an attribute in the model.
				Genexus.Common.Objects.Attribute att = reference.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
				return att.ContextualTitleProperty;
			}
			// With no attribute chosen, the description falls back to the singular form of the
			// internal name.
			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object candidateInternalCaption;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.AttributeOrSDTItem)
			{
				// For variables based on an attribute or SDT item, the BasedOn key is cast
				// straight to an attribute to take its contextual title.
				candidateInternalCaption = ((Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model,
																				 properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// The regex puts a space between a lowercase letter and a following capital, so if
				// ToSingular yields "CustomerName" the description becomes "Customer Name".
				candidateInternalCaption = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				// An empty string rather than null, so GetDefaultValue still reports a Description
				// default.
				candidateInternalCaption = string.Empty;
			}
			return candidateInternalCaption;
		}

		/// <summary>
		/// Checks that the chosen source has its required setting and adds one error at this node's
		/// position, stopping at the first failure.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isIncluded = true;
			// Only an optional slot may be skipped; a mandatory slot is validated even when
			// Include is false.
			if (!Include)
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));
				isIncluded = !varDefinition.Optional;
			}
			if (!isIncluded)
			{
				return true;
			}
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// Only letters, digits and underscores pass, so "Order_2" is accepted and
					// "Order-2" is rejected.
					if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}

					break;
			}
			return true;
		}

		/// <summary>
		/// Applies this node to the layout XML for one size: an excluded optional slot has every
		/// node found by its XPath removed, otherwise each found node is rebound.
		/// </summary>
		public void ApplyTransformation(XmlNode xml,
			LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes,
			XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));
			if (varDefinition.Optional && !Include)
			{
				// Matches are gathered first and removed afterwards, so the selected list is not
				// changed while it is being enumerated.
				List<XmlNode> toRemove = new List<XmlNode>();
				foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					toRemove.Add(node);
				}

				foreach (XmlNode node in toRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
			}
			else
			{
				foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					// Each matched node must already carry an "attribute" XML attribute, which
					// receives the expression from GetAttributeValue.
					node.Attributes["attribute"].Value = GetAttributeValue();

					SDLayoutHelper.SetProperty(node, "labelCaption", Description);

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						SDLayoutHelper.SetProperty(node, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier));
					}

					// Every rewritten node is added to modifiedNodes for the caller; removed nodes
					// are not.
					modifiedNodes.Add(node);
				}
			}
		}

		/// <summary>
		/// Resolves the SDT variable that defines this field and throws SDPanelDesignerException,
		/// naming Field, when none is found.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode varNode = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
			if (varNode == null)
			{
				throw new SDPanelDesignerException(String.Format(Messages.VariableNodeMustExistWithinSDTSection, Field));
			}

			return (string)SDTHandlingHelper.GetSDTVariableName_recursive(varNode);
		}

		/// <summary>
		/// Gives the name a layout binds to: the bare attribute name, or "&amp;" plus the variable
		/// name, so a variable named Customer yields "&amp;Customer"; any other Source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string attributeName;
			switch (Source)
			{
				default:
					throw new SDPanelDesignerException(String.Format(Messages.ErrorUnsupportedSourceForLayoutVariable,Name));

				case DynamicLayoutVariableSourceEnum.Attribute:
					attributeName = Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					attributeName = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					attributeName = "&" + GetSDTVariableName();
					break;
			}
			return attributeName;
		}

		/// <summary>
		/// Records, keyed by "&amp;" plus the slot definition's own variable name, the expression
		/// that replaces it; an excluded optional slot adds nothing.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode,
			Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName));
			if (!varDefinition.Optional || Include) // If Optional, only map when present
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source==DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue();
				}
				else
				{
					// Inside a grid, which is this node's grandparent, the SDT field is reached
					// through the current-item expression; otherwise it is the variable plus
					// ".FieldSpecifier", such as "&Items.Name".
					if (Parent.Parent is BaseGridNode)
					{
						SDT sdt = SDT.GetKBObject(Model) as SDT;
						variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(), sdt, FieldSpecifier);
					}
					else
					{
						variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + "."+ FieldSpecifier;
					}
				}
			}
		}


		#region Implementation of IVariablesGenerator

		/// <summary>
		/// Lazily yields one variable for the Variable source and none for the others; BasedOn must
		/// be set, which validation enforces.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			LayoutVariableNode node = this;
			if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Genexus.Common.Variable tgtVariable = new Genexus.Common.Variable(varPart);
				// Any BasedOn kind other than Domain is treated as an attribute reference.
				if (node.BasedOn.BasedOn == BasedOnType.Domain)
				{
					tgtVariable.DomainBasedOn = KBObject.Get(node.FormDesignerPart.Model, node.BasedOn.ObjKey) as Domain;
				}
				else
				{
					tgtVariable.AttributeBasedOn = KBObject.Get(node.FormDesignerPart.Model, node.BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
				}
				yield return new FormVariable(tgtVariable, "Variable");
			}
			yield break;
		}

		#endregion

		/// <summary>
		/// Picks an attribute for the slot in the definition's preference order: primary key,
		/// description, image, then a candidate whose BasedOn key equals the preferred domain, then
		/// one whose BasedOn object is itself based on that domain.
		/// </summary>
		internal void InferPropertiesFromDatasource(
			AbstractAttribute pkAtt,
			AbstractAttribute datt,
			AbstractAttribute iatt,
			List<AbstractAttribute> candidateAttributes,
			LayoutDefinitionVariableNode varDefinition
		)
		{
			AbstractAttribute att = null;
			if (varDefinition.PreferPrimaryKey)
			{
				att = pkAtt;
				// SelectedKey is set whenever the definition prefers the primary key, even if
				// pkAtt is null and a later rule supplies the attribute.
				SelectedKey = true;
			}
			if (att == null && varDefinition.PreferDescriptionAttribute)
			{
				att = datt;
			}
			if (att == null && varDefinition.PreferImageAttribute)
			{
				att = iatt;
			}
			if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				att = candidateAttributes.FirstOrDefault(t => (t.BasedOn == null ? null : t.BasedOn.ObjKey) == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}
			if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				att = candidateAttributes.FirstOrDefault(t =>
					{
						// This second search looks one level deeper, through the BasedOn object's
						// own DomainBasedOn.
						IDomainTypedObject typedObject = (t.BasedOn != null) ? KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject : null;
						return typedObject != null &&
							typedObject.DomainBasedOn != null &&
							typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
					});
			}
			if (att != null)
			{
				CandidateInternalName = att.Name;
				Field = att.Name;
				BasedOn = att.BasedOn;
				// The attribute reference is built from att.BasedOn, which must not be null when a
				// match is found.
				Attribute = new KBObjectReference(att.BasedOn.ObjKey);
			}
			else
			{
				// With no match the candidate name is the source's enum name, such as "Attribute".
				CandidateInternalName = Source.ToString();
			}
		}

		/// <summary>
		/// True when Include is set or the slot is not optional, the same rule used by validation
		/// and the transformation.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName))).Optional;
		}

		#region IGridVariableNode Members

		/// <summary>
		/// A layout variable never joins the selected-items grid, so it has no selection or key
		/// variable names.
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
		/// Named from the "Variable" id, the same id used by GetAttributeValue and GetVariables.
		/// </summary>
		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Returns assignment lines for grid load code, or an empty string; a base-grid variable
		/// named CustomerId loading from attribute CustomerId gives "&amp;CustomerId = CustomerId",
		/// and a data provider grid with item variable DPItem gives "&amp;CustomerId =
		/// &amp;DPItem.CustomerId".
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder ret = new StringBuilder();
			if (GridType == GridType_Enum.BaseGrid)
			{
				if (BasedOn.BasedOn == BasedOnType.AttributeOrSDTItem && LoadFromAttribute)
				{
					KBObjectReference reference = new KBObjectReference(BasedOn.ObjKey);
					ret.AppendLine(string.Format("&{0} = {1}", VariableName, reference.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				ret.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			return ret.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		string IGridVariableNode.InternalName
		{
			get { return InternalName; }
		}

		/// <summary>
		/// Forwards the interface check to the node's inherited IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return IsValid();
		}
		#endregion

	}
}
