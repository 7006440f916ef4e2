/*
 * Represents one variable slot of a dynamic layout and fills it with a model attribute, a plain
 * variable or a field of an SDT, as chosen by Source. Settings live in the node's property bag
 * through GetPropertyValue and SetPropertyValue. IsVisibleProperty and GetDefaultValue decide, per
 * Source, which settings are shown and what they default to. The node is tied to its slot
 * definition by matching LayoutSlotName against the InternalName of the layout definition's
 * children. During generation, ApplyTransformation and ApplyTransformationToHtmlForm rewrite the
 * template elements found by the slot's XPath, AddControlsToTransformationMap records name
 * substitutions, and GetVariables yields the variables to declare. When the content node sits
 * directly inside a grid, controls become read-only and SDT references go through CurrentItem or
 * Item(0).
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using LanviRa.Utils;
using Artech.Common.Helpers.Language;
using Artech.Common.Diagnostics;
using System.Reflection;
using Artech.Genexus.Common.Parts.Indexes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares the ids used below with GetVariableNameFromId and GetControlNameFromId ("Variable",
	/// "RowSelectionVariable", "SelectionSummaryVariable", "SDTControlName",
	/// "ColumnsFilterSection") together with their name patterns. It also declares the two
	/// not-included icons that ImageName returns.
	/// </summary>
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.GridSelectionVariable, "SelectionSummary_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.GridSelectionVariable, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("SDTControlName", ControlType_Enum.WebText, ControlVisibilityType_Enum.GridSelectionControl, "SDTLayoutVariable_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.GridFilterSectionControl, ControlVisibilityType_Enum.GridSelectionControl, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.GridSelectionVariable, "S_{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties="LayoutSlotName:InternalName", ImageProperties="Source:Include")]

	class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the caption from the Source, then adds the slot in parentheses. For example, an
		/// attribute source referencing CustomerName in slot Title gives "CustomerName (Title)".
		/// With an empty slot the suffix is " (Invisible)". An excluded node reads "Not Included
		/// (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				// Stays "Attribute" when the source is Attribute but no attribute is referenced
				// yet.
				string nodeCaption = "Attribute";

				if (!Include)
				{
					 nodeCaption ="Not Included";
				}
				else
				{
					
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:					
							if (Attribute != null)
							{
								nodeCaption = Attribute.GetName(this.FormDesignerPart.Model);
							}
							break;

						case DynamicLayoutVariableSourceEnum.SDT:
							// Needs both a named SDT and a FieldSpecifier to show "Sdt.Field". If
							// either is missing, the caption falls back to InternalName.
							if (this.SDT == null || string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
							{
								nodeCaption = this.InternalName;
							}
							else
							{
								nodeCaption = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier);
							}
							break;

						// Covers the Variable source, which is captioned by its InternalName.
						default:
							nodeCaption = this.InternalName;
							break;
					}
				};

				if (string.IsNullOrEmpty(LayoutSlotName))
				{
					return nodeCaption + " (Invisible)";
				}
				else
				{
					return nodeCaption + " (" + this.LayoutSlotName + ")";
				}
			}
		}

		/// <summary>
		/// SDT nodes always use the SDT icon, whether or not they are included. Attribute and
		/// variable nodes get their normal icon only when they will be included and are bound to a
		/// slot.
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
						if (this.WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
						{
							return "Attribute";
						}
						return "NOT_INCLUDED_ATT";

					default:
						if (this.WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
						{
							return "Variable";
						}
						return "NOT_INCLUDED_VAR";
				}
			}
		}

		/// <summary>
		/// Read-only link to a slot in the layout definition, matched by InternalName. When it is
		/// empty, the node is captioned "(Invisible)" and both transformations and the
		/// transformation map skip it.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get
			{
				return GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				this.SetPropertyValue("LayoutSlotName", value);
			}
		}

		/// <summary>
		/// Only meaningful for optional slots; IsVisibleProperty hides it when the slot definition
		/// is found and not optional. When it is false on an optional slot, the matching template
		/// elements are removed during transformation.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("LayoutSlotName")]
		[DefaultValue(true)]
		public bool Include
		{
			get
			{
				return GetPropertyValue<bool>("Include");
			}
			set
			{
				this.SetPropertyValue("Include", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public string Description
		{
			get
			{
				return GetPropertyValue<string>("Description");
			}
			set
			{
				this.SetPropertyValue("Description", value);
			}
		}

		/// <summary>
		/// Its default comes from the parent LayoutContentNode's DefaultSource, through
		/// GetDefaultValue. Almost every other member branches on this value.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get
			{
				return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
			}
			set
			{
				this.SetPropertyValue("Source", value);
			}
		}

		/// <summary>
		/// Defaults to true only when the related attribute is part of the root-level primary key
		/// of the grid's base transaction. InferPropertiesFromDatasource can also set it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get
			{
				return GetPropertyValue<bool>("SelectedKey");
			}
			set
			{
				this.SetPropertyValue("SelectedKey", value);
			}
		}
		#region SDT Definition

		/// <summary>
		/// Defaults to the SDT that GetParentSDTAndLevel finds: the parent content node's
		/// BasedOnSDT, otherwise the enclosing grid's GridSDT.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[Category("SDT Definition")]
		public KBObjectReference SDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("SDT");
			}
			set
			{
				this.SetPropertyValue("SDT", value);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[Category("SDT Definition")]
		public string Field
		{
			get
			{
				return GetPropertyValue<string>("Field");
			}
			set
			{
				this.SetPropertyValue("Field", value);
			}
		}

		/// <summary>
		/// Dotted path to the SDT item, walked level by level by GetFieldSpecifier and
		/// CommonHelpers.GetSDTItem. Its default joins the grid's SDT level and Field, e.g. level
		/// "Lines" with Field "Price" gives "Lines.Price".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolverAttribute("Field")]
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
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

		#endregion

		#region Variable Definition
		/// <summary>
		/// Domain or attribute reference that types the generated variable through
		/// DefineVariableBasedOnBasedOnReference.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get
			{
				return GetPropertyValue<BasedOnReference>("BasedOn");
			}
			set
			{
				this.SetPropertyValue("BasedOn", value);
			}
		}

		/// <summary>
		/// Defaults to true when the enclosing grid has a base transaction. Together with an
		/// attribute-based BasedOn, it makes AppendLoadEventInitializationCode assign the attribute
		/// to the variable.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		public bool LoadFromAttribute
		{
			get
			{
				return GetPropertyValue<bool>("LoadFromAttribute");
			}
			set
			{
				this.SetPropertyValue("LoadFromAttribute", value);
			}
		}

		/// <summary>
		/// Defaults to true when the enclosing grid has a data provider. In a data-provider grid,
		/// it makes the load code copy the value from the provider's SDT item.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get
			{
				return GetPropertyValue<bool>("LoadFromDataProvider");
			}
			set
			{
				this.SetPropertyValue("LoadFromDataProvider", value);
			}
		}
		#endregion

		#region Attribute Definition

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				this.SetPropertyValue("Attribute", value);
			}
		}

		#endregion

		#region IGridColumnNode implementation

		/// <summary>
		/// No extra grid control properties; a new empty dictionary is returned on each call.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		#endregion

		#region IGridVariableNode Members

		/// <summary>
		/// True only inside a BaseGridNode whose grid asks for new row selection, and only when the
		/// node's data type supports selection. Reading DataType resolves the referenced object
		/// through TypeInfo.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode gridNode = this.GetParent<BaseGridNode>();

				if (gridNode != null)
				{
					return gridNode.ShouldGenerateNewRowSelection() && (!EDBTypeHelper.IsSelectionUnsupportedDataType(DataType));
				}

				return false;
			}
		}

		public string GridRowSelectionVariableName
		{
			get
			{
				return this.GetVariableNameFromId("RowSelectionVariable");
			}
		}

		public string SelectionSummaryVariableName
		{
			get
			{
				return this.GetVariableNameFromId("SelectionSummaryVariable");
			}
		}
		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Each source-specific property is visible only for its own Source. SelectedKey is visible
		/// only inside a grid. Any property not listed here is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "SDT":
					return this.Source == DynamicLayoutVariableSourceEnum.SDT;

				case "FieldSpecifier":
					return this.Source == DynamicLayoutVariableSourceEnum.SDT;

				case "BasedOn":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;

				case "LoadFromAttribute":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;

				case "Attribute":
					return this.Source == DynamicLayoutVariableSourceEnum.Attribute;

				case "LoadFromDataProvider":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;

				case "Field":
					return this.Source == DynamicLayoutVariableSourceEnum.SDT;

				case "Include":
					// Looks up the slot definition by name. An unbound or unknown slot leaves
					// Include visible; a found slot shows it only when the slot is optional.
					LayoutDefinitionVariableNode varDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((n) => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
					if (varDefinition == null)
					{
						return true;
					}
					else
					{
						return varDefinition.Optional;
					}

				case "SelectedKey":
					return this.GetParent<BaseGridNode>() != null;

				case "VariableName":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;
			}

			return true;
		}

		#endregion

		#region INodeDefaultValue Members

		/// <summary>
		/// Returns true only when a non-null value was produced. Cases that leave value null, such
		/// as Description for an SDT source or SelectedKey for a non-key attribute, report no
		/// default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;

				case "SDT":
					string sdtLevel;
					// Only the SDT reference is needed here; the level output is discarded.
					value = GetParentSDTAndLevel(this, out sdtLevel);
					break;

				case "FieldSpecifier":
					string levelSDT = string.Empty;
					// A null or empty level yields just Field. Otherwise the level is prefixed,
					// e.g. "Lines" + "." + "Price".
					GetParentSDTAndLevel(this, out levelSDT);

					if (!string.IsNullOrEmpty(levelSDT))
						value = levelSDT + "." + this.Field;
					else
						value = this.Field;
					break;

				case "LoadFromAttribute":
					BaseGridNode gridNode = GetParent<BaseGridNode>();
					// The value is a boxed bool and so is never null: a default is reported even
					// when it is false.
					value = (gridNode != null && gridNode.BaseTrn != null);
					break;

				case "LoadFromDataProvider":
					gridNode = GetParent<BaseGridNode>();
					value = (gridNode != null && gridNode.DataProvider != null);
					break;

				case "Description":
					// The branch uses this node's current Source, while the helpers read the
					// Attribute or BasedOn value from the supplied property bag.
					DynamicLayoutVariableSourceEnum source = this.Source;
					if (source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						value = GetDefaultDescriptionForAttribute(properties);
					}
					else if (source == DynamicLayoutVariableSourceEnum.Variable)
					{
						value = GetDefaultDescriptionForVariable(properties);
					}
					break;

				// SelectedKey defaults to true or to nothing; a false default is never produced.
				case "SelectedKey":
					Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
					Transaction transaction = GetRelatedTransaction();
					if (relatedAtt != null && transaction != null)
					{
						// Compares by name against the primary key of the root level only; keys of
						// nested levels are not considered.
						TransactionLevel transactionLevel = transaction.Structure.Root;
						if (transactionLevel.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
						{
							value = true;
						}
					}
					break;
			}

			return value != null;
		}



		/// <summary>
		/// Resolves the base transaction of the enclosing LayoutGridNode. Returns null when there
		/// is no such grid, when its BaseTrn is not set, or when the object is not a Transaction.
		/// </summary>
		public Transaction GetRelatedTransaction()
		{
			LayoutGridNode gridNode = this.GetParent<LayoutGridNode>();

			if (gridNode == null || gridNode.BaseTrn == null)
			{
				return null;
			}

			return gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
		}

		/// <summary>
		/// Resolves the attribute behind this node: the Attribute reference for attribute sources,
		/// or an attribute-based BasedOn for variable sources. Any other case returns null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			DynamicLayoutVariableSourceEnum source = this.Source;

			if (source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				return Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			}

			if (source == DynamicLayoutVariableSourceEnum.Variable && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
			{
				return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}

			return null;
		}

		/// <summary>
		/// With an Attribute set in the bag, the description comes from DynamicDescriptionResolver,
		/// in the context of the related transaction, which may be null. Otherwise it is the
		/// singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference propertyValue = properties.GetPropertyValue<KBObjectReference>("Attribute");

			if (propertyValue != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = propertyValue.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), attribute, true);
			}

			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}


		/// <summary>
		/// An attribute-based BasedOn uses the resolver. Other cases use the singular InternalName,
		/// with a space inserted at each lower-to-upper case boundary, so "customerName" becomes
		/// "customer Name". An empty InternalName gives an empty string.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			BasedOnReference propertyValue = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			if (propertyValue != null && propertyValue.BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, propertyValue.ObjKey);
				return DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), attribute, true);
			}

			if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				return string.Empty;
			}

			return Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
		}

		#endregion

		#region IValidate node Members

		/// <summary>
		/// Validation for this node consists only of the data-source checks below.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			return this.ValidateDataSource(output);
		}

		/// <summary>
		/// Stops at the first missing setting. It adds one error, positioned at this node and
		/// naming the slot and the parent's caption, then returns false.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool mustValidate = true;

			if (!this.Include)
			{
				// Validation is skipped only for an excluded node in an optional slot; an excluded
				// node in a mandatory slot is still checked.
				mustValidate = !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional;
			}

			if (!mustValidate)
			{
				return true;
			}

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (this.Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[]
						{
							new FormDesignerPosition(this)
						}));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[]
						{
							new FormDesignerPosition(this)
						}));
						return false;
					}

					// The generated variable name must consist only of ASCII letters, digits and
					// underscores, e.g. "Total_2" passes and "Total-2" fails.
					if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[]
						{
							new FormDesignerPosition(this)
						}));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(this.FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[]
						{
							new FormDesignerPosition(this)
						}));
						return false;
					}
					break;
			}

			return true;
		}
		#endregion

		#region IDynamicLayoutContentNode members

		/// <summary>
		/// Rewrites the template elements selected by the slot definition's
		/// VariableXpathSearchExpression. An included or mandatory slot gets its attribute, label
		/// and control settings filled in; an excluded optional slot has those elements removed.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode layoutDefVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			IEnumerator iEnumerator;
			if (this.Include || !layoutDefVariableNode.Optional)
			{
				iEnumerator = xml.SelectNodes((layoutDefVariableNode).VariableXpathSearchExpression).GetEnumerator();
			}
			else
			{
				// get nodes that depend on this (attribute/sdt)
				iEnumerator = xml.SelectNodes((layoutDefVariableNode).VariableXpathSearchExpression).GetEnumerator();

				// The selected nodes are copied into a list first, so the removal loop does not
				// iterate over the node list it is changing.
				List<XmlNode> xmlNodes = new List<XmlNode>();

				try
				{
					while (iEnumerator.MoveNext())
					{
						XmlNode node = (XmlNode)(iEnumerator.Current);
						xmlNodes.Add(node);
					}
				}
				finally
				{
					IDisposable disposable = iEnumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}

				// remove the nodes that depend on the variable
				IEnumerator enumerator = xmlNodes.GetEnumerator();

				try
				{
					while (enumerator.MoveNext())
					{
						XmlNode node = (XmlNode)(enumerator.Current);
						node.ParentNode.RemoveChild(node);
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}

				return;
			}

			try
			{
				while (iEnumerator.MoveNext())
				{
					XmlNode node = (XmlNode)(iEnumerator.Current);

					// Each matched element is expected to carry an "attribute" attribute. It is
					// overwritten with "&Variable", "&SdtVariable" or the attribute name,
					// depending on Source.
					node.Attributes["attribute"].Value = this.GetAttributeValue();

					// A labelCaption attribute is created when it is absent, so the Description
					// can always be written to it.
					if (node.Attributes["labelCaption"] == null)
					{
						XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
						node.Attributes.Append(labelCaption);
					}

					node.Attributes["labelCaption"].Value = this.Description;

					// The grandparent is checked because this node's parent is the content node
					// placed in the grid; values shown in grid rows are made read-only.
					if (this.Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(node, "readonly", true.ToString());

					// Only SDT sources need a control name and a field specifier; the loop moves
					// on for the others.
					if (this.Source != DynamicLayoutVariableSourceEnum.SDT)
						continue;

					WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("SDTControlName"));

					// Inside a grid, the field path is rewritten by GetFieldSpecifier, with
					// Item(0) for collection levels. Elsewhere the raw FieldSpecifier is used.
					if (this.Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.GetFieldSpecifier());
					else
						WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.FieldSpecifier);
				}
			}
			finally
			{
				IDisposable disposable = iEnumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Counterpart of ApplyTransformation for the HTML form. It uses
		/// VariableHTMLXpathSearchExpression and the AttID, ReadOnly, ControlName and
		/// FieldSpecifier names, and sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode layoutDefVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			IEnumerator enumerator;

			if (this.Include || !layoutDefVariableNode.Optional)
			{
				enumerator = htmlForm.SelectNodes((layoutDefVariableNode).VariableHTMLXpathSearchExpression).GetEnumerator();
			}
			else
			{
				enumerator = htmlForm.SelectNodes((layoutDefVariableNode).VariableHTMLXpathSearchExpression).GetEnumerator();

				List<XmlNode> xmlNodes = new List<XmlNode>();

				try
				{
					while (enumerator.MoveNext())
					{
						XmlNode node = (XmlNode)(enumerator.Current);
						xmlNodes.Add(node);
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}

				// remove the nodes that depend on the variable
				IEnumerator xmlEnumerator = xmlNodes.GetEnumerator();

				try
				{
					while (xmlEnumerator.MoveNext())
					{
						XmlNode node = (XmlNode)(xmlEnumerator.Current);
						node.ParentNode.RemoveChild(node);
					}
				}
				finally
				{
					IDisposable disposable = xmlEnumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}

				return;
			}

			try
			{
				while (enumerator.MoveNext())
				{
					XmlNode node = (XmlNode)(enumerator.Current);

					node.Attributes["AttID"].Value = this.GetAttributeValue();

					if (this.Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(node, "ReadOnly", "True");

					if (this.Source != DynamicLayoutVariableSourceEnum.SDT)
						continue;

					WebLayoutHelper.SetProperty(node, "ControlName", this.GetControlNameFromId("SDTControlName"));

					if (this.Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.GetFieldSpecifier());
					else
						WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.FieldSpecifier);
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}

		/// <summary>
		/// Gives the value placed in generated templates. For a Variable source it is "&amp;" plus
		/// this node's variable name. For an SDT source it is "&amp;" plus the SDT variable of the
		/// nearest SDT-bearing parent, without the field. For an Attribute source it is the
		/// attribute name. Any other source throws NotSupportedException.
		/// </summary>
		private string GetAttributeValue()
		{
			string value;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					value = "&" + this.GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					value = "&" + this.GetVariableSDT(CommonHelpers.GetParentSDTNode(this));
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					value = Attribute.GetName(this.FormDesignerPart.Model);
					break;
				default:
					throw new NotSupportedException(Messages.LayoutVariableSourceNotSupported);
			}
			return value;
		}

		/// <summary>
		/// A grid supplies its grid SDT variable name; any other node is treated as a
		/// LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
			}
			else
			{
				return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
			}
		}

		/// <summary>
		/// Maps the slot definition's variable, "&amp;" plus its name, to what replaces it. For
		/// example, a definition variable Title bound to field Total of grid SDT variable Orders
		/// maps "&amp;Title" to "&amp;Orders.CurrentItem.Total". Dictionary.Add throws if the same
		/// key is mapped twice.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode layoutDefVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);


				// Equivalent to Include || !Optional: excluded nodes in optional slots add
				// nothing.
				if ((layoutDefVariableNode.Optional && this.Include) || (!layoutDefVariableNode.Optional))
				{
					if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + layoutDefVariableNode.GetVariableNameFromId("Variable"), this.GetAttributeValue());
						return;
					}

					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode sdtNode = CommonHelpers.GetParentSDTNode(this);
						var sdtVariableName = "&" + this.GetVariableSDT(sdtNode);

						if (base.Parent.Parent is BaseGridNode)
						{
							variableNameMap.Add("&" + layoutDefVariableNode.GetVariableNameFromId("Variable"), sdtVariableName + ".CurrentItem." + this.FieldSpecifier);

						}
						else
						{
							variableNameMap.Add("&" + layoutDefVariableNode.GetVariableNameFromId("Variable"), sdtVariableName + "." + this.FieldSpecifier);

						}
						// SDT fields also map the definition variable to this node's SDT control
						// name, so references to it can be replaced by that control.
						varAsControlNameMap.Add("&" + layoutDefVariableNode.GetVariableNameFromId("Variable"), base.GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}
		#endregion

		#region Generator Variables
		/// <summary>
		/// Lazy iterator that yields up to three variables: the main "Variable" (Variable source
		/// only), the row-selection variable when GenerateRowSelectionVariable is true, and the
		/// selection-summary variable when the grid includes this item in its summary. Each is
		/// typed from the attribute, the BasedOn reference or the SDT item.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			LayoutVariableNode layoutDesignerVariableNode = this;

			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);

				DefineVariableBasedOnBasedOnReference(variable);
				yield return new FormVariable(variable, "Variable");
			}

			if (GenerateRowSelectionVariable)
			{

				Jalnora.Genexus.Common.Variable variable2 = new Jalnora.Genexus.Common.Variable(varPart);

				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					variable2.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(variable2);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(variable2);
				}

				yield return new FormVariable(variable2, "RowSelectionVariable");
			}

			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid != null && grid.ContainsGridItemInSummary(layoutDesignerVariableNode))
			{
				Jalnora.Genexus.Common.Variable variable3 = new Jalnora.Genexus.Common.Variable(varPart);

				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					variable3.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(variable3);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(variable3);
				}

				yield return new FormVariable(variable3, "SelectionSummaryVariable");
			}
			yield break;
		}

		/// <summary>
		/// A domain reference sets DomainBasedOn. Any other kind is looked up as an attribute, and
		/// the "as" cast leaves null when the object is not one.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
		{
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = (KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain);
				return;
			}
			var.AttributeBasedOn = (KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute);
		}

		/// <summary>
		/// Finds the SDT item by walking FieldSpecifier through the referenced SDT, and types the
		/// variable from it.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
        {
			SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);

			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);			
		}
		#endregion
		
		#region Infer properties from datasource.

		/// <summary>
		/// The slot definition picks an attribute from the primary key, description, image and
		/// candidate attributes. That attribute is copied into the setting that matches Source and
		/// into CandidateInternalName. SelectedKey is only ever set to true here, never cleared.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts,
			AbstractAttribute datt,
			AbstractAttribute iatt,
			List<AbstractAttribute> candidateAttributes,
			LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute selectedAttribute;
			bool makesPk;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out selectedAttribute, out makesPk);

			if (selectedAttribute != null)
			{
				this.CandidateInternalName = selectedAttribute.Name;

				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						this.Field = selectedAttribute.Name;
						break;

					case DynamicLayoutVariableSourceEnum.Variable:
						this.BasedOn = selectedAttribute.BasedOn;
						break;

					case DynamicLayoutVariableSourceEnum.Attribute:
						this.Attribute = new KBObjectReference(selectedAttribute.BasedOn.ObjKey);
						break;
				}

				if (makesPk)
				{
					this.SelectedKey = true;
				}
			}

			// Runs whether or not an attribute was selected. It turns the load flags on to match
			// the grid's data sources; it never turns them off.
			var parent = this.GetParent<BaseGridNode>();
			if (parent != null)
			{
				if (parent.BaseTrn != null)
					this.LoadFromAttribute = true;

				if (parent.DataProvider != null)
					this.LoadFromDataProvider = true;
			}
		}
		#endregion

		#region IGridRowActionsNode members.
		public string GetColumnFiltersSectionControlName()
		{
			return this.GetControlNameFromId("ColumnsFilterSection");
		}
		#endregion

		public string GetEffectiveVariableName()
		{
			return this.VariableName;	
		}

		#region Private helper members.
		/// <summary>
		/// True when the node is included or its slot is mandatory.
		/// </summary>
		private bool WillBeIncluded()
		{
			return this.Include ||
				!((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional;
		}

		/// <summary>
		/// The parent content node's BasedOnSDT takes priority, with an empty level. Otherwise the
		/// grandparent grid supplies GridSDT and LevelGridSDT. With no such grid, both the result
		/// and levelSDT are null.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			LayoutContentNode parentNode = node.Parent as LayoutContentNode;

			if (parentNode.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return parentNode.BasedOnSDT;
			}

			BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;

			levelSDT = gridNode?.LevelGridSDT;

			if (gridNode == null)
				return null;

			return gridNode.GridSDT;
		}

		/// <summary>
		/// Returns null for a null reference, or when the referenced object is not an SDT.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			KBObject sdtObject;

			if (objref == null)
				return null;

			sdtObject = objref.GetKBObject(this.FormDesignerPart.Model);

			if (!(sdtObject is Jalnora.Genexus.Common.Objects.SDT))
				return null;

			return (Jalnora.Genexus.Common.Objects.SDT)sdtObject;
		}

		/// <summary>
		/// Walks the dotted FieldSpecifier from the SDT root, matching each segment without regard
		/// to case and prefixing collection levels with "Item(0).". For example, "Lines.Price" with
		/// a non-collection root and a collection Lines gives "Lines.Item(0).Price". An unknown
		/// segment throws WebPanelDesignerException.
		/// </summary>
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = this.GetSDTFromReference(this.SDT);

			SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();

			string[] fieldSpecifiers = this.FieldSpecifier.Split('.');

			StringBuilder builder = new StringBuilder();

			int levelIndex = 0;

			ISDTStructureItem currentStructureItem = structurePart.Root as ISDTStructureItem;

			for (int i = 0; i < fieldSpecifiers.Length; i++)
			{
				if (!(currentStructureItem is SDTLevel))
				{
					break;
				}

				SDTLevel currentLevel = currentStructureItem as SDTLevel;
				string field = fieldSpecifiers[i];

				if (i > 0)
				{
					builder.Append(".");
				}

				if (currentLevel.IsCollection)
				{
					builder.Append("Item(0)." + field);
				}
				else
				{
					builder.Append(field);
				}

				var items = currentLevel.Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
				if (items.Count() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));
				}

				currentStructureItem = items.ElementAt(0) as ISDTStructureItem;

				levelIndex = i;
			}

			// A path that ends on a level rather than an item yields null.
			if (currentStructureItem is SDTLevel)
			{
				return null;
			}

			// If an item is reached before the last segment, the loop stops early and null is
			// returned. For example, "Price.Extra" stops at index 0 of 2.
			if (levelIndex != fieldSpecifiers.Length - 1)
			{
				return null;
			}

			return builder.ToString();
		}
		#endregion

		#region Theme

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		/// <summary>
		/// A new class reference is built on each read.
		/// </summary>
		public ClassType Theme
		{
			get { return new ClassType(this.FormDesignerPart.Model, "Attribute_Grid"); }
		}

		public bool Visible
		{
			get { return true; }
		}

		public bool ShowInExtraSmall
		{
			get { return true; }
		}

		public bool ShowInSmall
		{
			get { return true; }
		}

		public bool ShowInMedium
		{
			get { return true; }
		}

		public bool ShowInLarge
		{
			get { return true; }
		}

		public bool ShouldShowInSelectedGrid()
		{
			return false;
		}

		public string SelectedVariableName => null;

		public string GridKeyVariableName => null;

		/// <summary>
		/// True only for an attribute-based variable with LoadFromAttribute set.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			bool shouldLoadAttribute = this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute;

			return shouldLoadAttribute;
		}

		public string VariableName
		{
			get
			{
				return this.GetVariableNameFromId("Variable");
			}
		}

		/// <summary>
		/// In a data-provider grid with LoadFromDataProvider, it emits "&amp;Var = &amp;Item.Var"
		/// and returns, whatever the Source. Otherwise only variable sources continue.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{ 
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine("&" + this.GetVariableNameFromId("Variable") + " = &" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + this.GetVariableNameFromId("Variable"));
				return;
			}

			if (Source != DynamicLayoutVariableSourceEnum.Variable)
			{
				return;
			}

			// Emits an assignment such as "&CustomerName = CustomerName" from the BasedOn
			// attribute. It is skipped for data-provider grids and when LoadFromAttribute is off.
			if (this.BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference attributeReference;
				attributeReference = new KBObjectReference(this.BasedOn.ObjKey);		
				sb.AppendLine("&" + this.GetVariableNameFromId("Variable") + " = " + attributeReference.GetName(this.FormDesignerPart.Model));
			}
		}

		public eDBType DataType => TypeInfo.Type;

		/// <summary>
		/// Resolves the typed object per Source: the referenced attribute, the BasedOn target, or
		/// the SDT item reached through FieldSpecifier.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;	
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
				}
				else
				{
					return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// Expression for the current value. For an SDT, the grid's "SDTVariable" is followed by
		/// CurrentItem and the resolved item's name; outside a grid the result is empty.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + this.VariableName;
				}
				else
				{
					SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
					BaseGridNode gridNode = this.GetParent<BaseGridNode>();

					if (gridNode != null)
					{
						return "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
					}

					return string.Empty;
				}
			}
		}

		/// <summary>
		/// The attribute name or the variable name, without "&amp;"; SDT sources give an empty
		/// string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				string value;

				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					value = (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					value = VariableName;
				}
				else
				{
					value = string.Empty;
				}

				return value;
			}
		}

		public bool Readonly => true;

		public string AggregationVariableName => null;

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.doNotIncludeInAggregation;
		}
		#endregion

		#region Help
		public override int GetHelpPageId()
		{
			return 20899;
		}
		#endregion

		/// <summary>
		/// Explicit interface members that forward to the base designer node's InternalName and
		/// IsValid.
		/// </summary>
		string IGridItem.InternalName => (this as BaseDesignerNode).InternalName;

		bool IValidateNode.IsValid()
		{
			return (this as BaseDesignerNode).IsValid();
		}
	}
}
