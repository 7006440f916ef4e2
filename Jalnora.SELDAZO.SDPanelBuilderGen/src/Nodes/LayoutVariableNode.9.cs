/*
 * Defines a designer tree node that fills one named variable slot of a layout definition with an
 * attribute, a variable or an SDT field, as chosen by Source. Most properties live in the base
 * node's property bag, and IsVisibleProperty and GetDefaultValue decide per property which are
 * shown and what they default to. Several members locate the matching slot definition by comparing
 * its InternalName with LayoutSlotName, and its Optional flag together with Include decides
 * whether the node counts. During generation, ApplyTransformation rewrites or removes the slot's
 * XML nodes, AddControlsToTransformationMap records variable renames, and GetVariables and
 * InitializeGridVariable supply variable declarations and grid load code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Artech.Genexus.Common;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.BL.Framework.DataLinking;
using GarmeLin.WorkWithDevices.Layout;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.UI;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.Common.IO;
using LanviRa.Utils.Mapper;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Node that binds a single layout slot; the two extra icon keys give the images ImageName
	/// returns for attributes or variables that will not be included.
	/// </summary>
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		ImageProperties = "Source:Include",
		CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include"
	)]
	[VariableDef("Variable", VariableVisibilityType_Enum.NotVisible, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Caption shown in the tree, built from the source kind and then suffixed with the slot
		/// name; for example SDT "Order", FieldSpecifier "Lines.Amount" and slot "Price" give
		/// "Order.Lines.Amount (Price)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption;

				// An excluded node reads "Not Included" whatever its source, but the slot suffix
				// is still appended below.
				if (!Include)
				{
					caption = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute == null)
							{
								caption = "Attribute";
							}
							else
							{
								caption = Attribute.GetName(FormDesignerPart.Model);
							}
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							caption = InternalName;
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// The SDT caption is used only when both the SDT name and the field
							// specifier are non-empty; otherwise the base caption is used.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
							{
								caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							}
							else
							{
								caption = base.InternalCaption;
							}
							break;
						default:
							caption = InternalName;
							break;
					}
				}

				if (!string.IsNullOrEmpty(this.LayoutSlotName))
					return caption + " (" + LayoutSlotName + ")";
				else
					return caption;
			}
		}

		/// <summary>
		/// Chooses the icon key; for attribute and variable sources an excluded slot gets its
		/// greyed key, while an SDT source always shows the same icon.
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

					// Variable and any unknown source share the variable icons.
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (WillBeIncluded())
							return "Variable";
						return "NOT_INCLUDED_VAR";
				}
			}
		}

		[NodePropertyDefinition()]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Whether the slot is filled; visibility is resolved through IsVisibleProperty, which
		/// shows it only for optional slots.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Marks this value as part of the grid's selection key; InferPropertiesFromDatasource sets
		/// it when the slot prefers the primary key.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[Description("Include In Selection Key")]
		[DefaultValue(false)]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[Category("SDT Definition")]
		[ReadOnly(true)]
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
		/// Defaults from Field through GetDefaultValue, which prefixes the SDT's qualified name
		/// when there is one.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition()]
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
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// Decides per property name whether the designer shows it; most follow Source, and any
		/// name not listed here is shown.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "BasedOn":
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Field":
				case "SDT":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				// Loading from an attribute is offered only for variables based on an attribute,
				// inside a grid that has no data provider.
				case "LoadFromAttribute":
					{
						if (Source != DynamicLayoutVariableSourceEnum.Variable)
							return false;
						BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
							return false;
						return grid != null && grid.DataProvider == null;
					}

				// Offered only for variables inside a grid that has a data provider, so it and
				// LoadFromAttribute are never shown together.
				case "LoadFromDataProvider":
					{
						if (Source != DynamicLayoutVariableSourceEnum.Variable)
							return false;
						return grid != null && grid.DataProvider != null;
					}
				case "SelectedKey":
					{
						return grid != null;
					}
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Include":
					// Include is shown only when the slot definition is optional; if no definition
					// has this slot name, it is shown anyway.
					LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault<BaseDesignerNode>(n => string.Equals(n.InternalName, LayoutSlotName));
					return varDefinition != null ? varDefinition.Optional : true;
			}
			return true;
		}

		/// <summary>
		/// Supplies defaults for properties that carry a default value resolver; the return value
		/// is true only when a value was produced, so a boxed false for the bool properties still
		/// counts as a default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Description":
					{
						DynamicLayoutVariableSourceEnum source = Source;
						// SDT sources get no description default, so false is returned for them.
						if (source == DynamicLayoutVariableSourceEnum.Attribute)
							value = GetDefaultDescriptionForAttribute(properties);
						else if (source == DynamicLayoutVariableSourceEnum.Variable)
							value = GetDefaultDescriptionForVariable(properties);
						else
							value = null;
						break;
					}
				case "Source":
					{
						value = (this.Parent as LayoutContentNode).DefaultSource;
						break;
					}
				case "SDT":
					{
						KBObjectReference sdtReference;
						string qualifiedName;
						SDTHandlingHelper.GetSDTReference(this, out sdtReference, out qualifiedName);
						value = sdtReference;
						break;
					}
				// For example qualified name "Order.Lines" and Field "Amount" give
				// "Order.Lines.Amount"; with an empty qualified name the result is just "Amount".
				case "FieldSpecifier":
					{
						KBObjectReference sdtReference;
						string qualifiedName;
						SDTHandlingHelper.GetSDTReference(this, out sdtReference, out qualifiedName);
						if (!string.IsNullOrEmpty(qualifiedName))
							value = qualifiedName + "." + Field;
						else
							value = Field;
						break;
					}
				case "LoadFromAttribute":
					{
						BaseGridNode grid = this.GetParent<BaseGridNode>();
						// Defaults to true only inside a grid that has a base transaction.
						value = grid != null && grid.BaseTrn != null;
						break;
					}
				case "LoadFromDataProvider":
					{
						BaseGridNode grid = this.GetParent<BaseGridNode>();
						value = grid != null && grid.DataProvider != null;
						break;
					}
				default:
					{
						value = null;
						break;
					}
			}
			return value != null;
		}

		/// <summary>
		/// Uses the referenced attribute's contextual title, or falls back to the singular form of
		/// the node's internal name when no attribute is set.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if(attribute != null)
				return (attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// Description for variables: the based-on attribute's contextual title, an empty string
		/// for an unnamed node, or the singularized name split at case changes.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				value = string.Empty;
			}
			else
			{
				// The pattern inserts a space between a lowercase letter and the next uppercase
				// one, so a singular name "CustomerName" becomes "Customer Name".
				value = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			return value;
		}

		/// <summary>
		/// Reports at most one error per node and stops at the first one found; excluded optional
		/// slots are not checked at all.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool mustValidate = true;

			// An excluded slot still has to be validated when its definition is mandatory.
			if (!Include)
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault<BaseDesignerNode>(n => string.Equals(n.InternalName, LayoutSlotName));
				mustValidate = !varDefinition.Optional;
			}

			if (!mustValidate)
				return true;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, ((LayoutContentNode)Parent).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					else if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, ((LayoutContentNode)this.Parent).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, ((LayoutContentNode)this.Parent).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					// SDT sources need a field specifier; the SDT reference itself is not checked
					// here.
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, ((LayoutContentNode)this.Parent).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Rewrites the generated layout XML for this slot, found through the slot definition's
		/// XPath expression, either removing its nodes or binding them to this node's value.
		/// </summary>
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<System.Xml.XmlNode> modifiedNodes, System.Xml.XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => string.Equals(n.InternalName, LayoutSlotName));

			// If the variable is optional and is not included, remove the variable from the layout (if any).
			if (varDefinition.Optional && !this.Include)
			{
				// Remove variable node marked as optional if it's not selected for inclusion.
				// We must remove the node from the collection before modifying it's parent
				List<System.Xml.XmlNode> toRemove = new List<System.Xml.XmlNode>();
				foreach (System.Xml.XmlNode n in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					toRemove.Add(n);
				}

				foreach (System.Xml.XmlNode n in toRemove)
					n.ParentNode.RemoveChild(n);
			}
			else
			{
				// Not optional, or optional with Include selected
				foreach (System.Xml.XmlNode n in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					// Each matching node gets the bound expression, the description as its label
					// caption and, for SDT sources, the resolved field specifier, and is recorded
					// in modifiedNodes.
					n.Attributes["attribute"].Value = this.GetAttributeValue();
					SDLayoutHelper.SetProperty(n, "labelCaption", Description);
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						SDLayoutHelper.SetProperty(n, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(base.FormDesignerPart.Model, SDT, FieldSpecifier));
					}
					modifiedNodes.Add(n);
				}
			}
		}

		/// <summary>
		/// Resolves the SDT variable name from the enclosing node that defines the SDT; a node
		/// outside any SDT section raises a designer exception naming Field.
		/// </summary>
		public string GetSDTVariableName()
		{
			string sdtVariableName;

			BaseDesignerNode sdtNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtNode == null)
				throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, Field));

			sdtVariableName = SDTHandlingHelper.GetSDTVariableName_recursive(sdtNode);

			return sdtVariableName;
		}

		/// <summary>
		/// Expression used to bind the slot: the bare attribute name, or "&amp;" plus the variable
		/// or SDT variable name; any other source raises a designer exception.
		/// </summary>
		private string GetAttributeValue()
		{
			string value;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					value = this.Attribute.GetName(this.FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					value = "&" + this.GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					value = "&" + this.GetSDTVariableName();
					break;
				default:
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}
			return value;
		}

		/// <summary>
		/// Maps the slot definition's own variable, written as "&amp;name", to the expression this
		/// node supplies, so later renaming can substitute it; excluded optional slots add nothing.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => string.Equals(n.InternalName, LayoutSlotName));
			if (!varDefinition.Optional || this.Include)
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
					variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue();
				else
				{
					// When the grandparent is a grid, the SDT expression is built by the helper
					// for the current item; otherwise it is the SDT variable followed by "." and
					// the field specifier.
					if (this.Parent.Parent is BaseGridNode)
					{
						Jalnora.Genexus.Common.Objects.SDT sdt = SDT.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.SDT;
						variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(this.GetAttributeValue(), sdt, FieldSpecifier);
					}
					else
					{
						variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + "." + FieldSpecifier;
					}
				}
			}
		}

		/// <summary>
		/// Declares one variable named "Variable" for variable sources only; it is typed from
		/// BasedOn, as a domain when BasedOn is a domain and otherwise as an attribute.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Jalnora.Genexus.Common.Variable v = new Jalnora.Genexus.Common.Variable(varPart);

				if (this.BasedOn.BasedOn == BasedOnType.Domain)
					v.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
				else
					v.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

				yield return new FormVariable(v, "Variable");
			}
		}

		/// <summary>
		/// Fills the node from a data source by picking one preferred attribute; checks run in
		/// order primary key, description attribute, image attribute, then domain matches, and the
		/// first non-null choice wins.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute preferredAttribute = null;
			if (varDefinition.PreferPrimaryKey)
			{
				preferredAttribute = pkAtt;
				// SelectedKey is set whenever the primary key is preferred, even if pkAtt is null
				// and a later preference supplies the attribute.
				this.SelectedKey = true;
			}

			if (preferredAttribute == null && varDefinition.PreferDescriptionAttribute)
				preferredAttribute = datt;

			if (preferredAttribute == null && varDefinition.PreferImageAttribute)
				preferredAttribute = iatt;

			// First domain pass: an attribute whose own BasedOn key equals the preferred domain
			// key.
			if (preferredAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				preferredAttribute = candidateAttributes.FirstOrDefault(t => (t.BasedOn == null ? null : t.BasedOn.ObjKey) == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}

			// Second domain pass: resolve each attribute's BasedOn object and match its domain
			// key.
			if (preferredAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				preferredAttribute = candidateAttributes.FirstOrDefault(t =>
				{
					IDomainTypedObject attDef = t.BasedOn != null ? KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject : null;
					return attDef != null && attDef.DomainBasedOn != null && attDef.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}

			if (preferredAttribute != null)
			{
				// The chosen attribute supplies the name, field, BasedOn and attribute reference;
				// with no match only the candidate name is set, to the source's enum name.
				this.CandidateInternalName = preferredAttribute.Name;
				this.Field = preferredAttribute.Name;
				this.BasedOn = preferredAttribute.BasedOn;
				this.Attribute = new KBObjectReference(preferredAttribute.BasedOn.ObjKey);
			}
			else
			{ this.CandidateInternalName = Source.ToString(); }
		}

		/// <summary>
		/// A node counts as included when Include is set or its slot definition is not optional.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((LayoutDefinitionVariableNode)(((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault<BaseDesignerNode>(n => string.Equals(n.InternalName, LayoutSlotName)))).Optional;
		}
		#region IGridVariableNode Members

		/// <summary>
		/// This node never adds columns for selection in a grid.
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
		/// Name of the variable this node declares under the identifier "Variable".
		/// </summary>
		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Returns grid load code for this variable, or an empty string when nothing applies.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sbuilder = new StringBuilder();
			if (GridType == GridType_Enum.AttributesGrid)
			{
				if (BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
				{
					KBObjectReference objAttributeReference = new KBObjectReference(BasedOn.ObjKey);
					// For example variable "Price" based on attribute "ProductPrice" gives the
					// line "&Price = ProductPrice".
					sbuilder.AppendLine(string.Format("&{0} = {1}", VariableName, objAttributeReference.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider)
				{
					// Copies the same-named member of the grid's data provider item variable, for
					// example "&Price = &Item.Price" when that variable is named "Item".
					sbuilder.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}
			return sbuilder.ToString();
		}

		string IGridVariableNode.InternalName
		{
			get
			{
				return this.InternalName;
			}
		}

		#endregion

		#region IValidateNode Members

		/// <summary>
		/// Explicit interface member that forwards to the node's own IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}

		#endregion

		/// <summary>
		/// Help topic identifier for this node type.
		/// </summary>
		public override int GetHelpPageId ()
		{
				return 20899;
		}

	}
}
