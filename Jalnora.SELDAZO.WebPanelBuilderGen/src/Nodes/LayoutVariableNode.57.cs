/*
 * Binds one slot of a dynamic layout, identified by LayoutSlotName, to a data source chosen by
 * Source: a variable, a knowledge-base attribute, or a field of an SDT. Its settings live in the
 * node's property bag, and IsVisibleProperty and GetDefaultValue decide which ones the designer
 * shows and how empty ones get filled, while InferPropertiesFromDatasource can prefill them from a
 * data source. At generation time GetVariables declares the variables the node needs and
 * AddControlsToTransformationMap records how the slot's placeholder variable maps to the real
 * expression. ApplyTransformation and ApplyTransformationToHtmlForm then rewrite or delete the
 * slot's nodes in the layout XML. Most steps find the slot by matching LayoutSlotName against the
 * InternalName of the layout definition's children, so that name must stay in step with the
 * definition.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.Common.Helpers;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The Def attributes declare the ids used with GetVariableNameFromId and GetControlNameFromId
	/// below, each with a name template built from {InternalName}; for example the row selection
	/// variable uses the template S_{InternalName} and the plain variable uses {InternalName}
	/// itself.
	/// </summary>
	[ControlDef("SDTControlName", ControlType_Enum.Horizontal, ControlVisibilityType_Enum.Hidden, "SDTLayoutVariable_{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Hidden, "{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Caption in the tree is the source's name plus the slot in parentheses; for Source SDT
		/// with an SDT named Order, FieldSpecifier Lines.Qty and slot Amount it reads
		/// "Order.Lines.Qty (Amount)", and an excluded node with no slot reads "Not Included
		/// (Invisible)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string result;
				if (Include)
				{
					switch (this.Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
							{
								result = Attribute.GetName(FormDesignerPart.Model);
							}
							else
							{
								result = "Attribute";
							}
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Falls back to the base caption unless both the SDT's name and the
							// field path are known.
							if (this.SDT != null && !string.IsNullOrEmpty(this.SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(this.FieldSpecifier))
							{
								result = string.Format("{0}.{1}", this.SDT.GetName(FormDesignerPart.Model), this.FieldSpecifier);
							}
							else
							{
								result = base.InternalCaption;
							}
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
						default:
							result = base.InternalName;
							break;
					}
				}
				else
				{
					result = "Not Included";
				}
				if (!string.IsNullOrEmpty(this.LayoutSlotName))
				{
					return result + " (" + this.LayoutSlotName + ")";
				}
				return result + " (Invisible)";
			}
		}

		/// <summary>
		/// Icon keys come from the IconDef attributes; SDT nodes always use the SDT icon, while
		/// variable and attribute nodes switch to the not-included icon when the slot will be left
		/// out or no slot is set.
		/// </summary>
		public override string ImageName
		{
			get
			{
				DynamicLayoutVariableSourceEnum source = this.Source;
				if (source == DynamicLayoutVariableSourceEnum.SDT)
				{
					return "SDTVariable";
				}
				if (source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					if (this.WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
					{
						return "Attribute";
					}
					return "NOT_INCLUDED_ATT";
				}
				if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
				{
					return "Variable";
				}
				return "NOT_INCLUDED_VAR";
			}
		}

		/// <summary>
		/// Name of the layout definition slot this node fills; read-only in the designer and used
		/// as the lookup key for the slot everywhere else in this class.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get
			{
				return base.GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				base.SetPropertyValue("LayoutSlotName", value);
			}
		}

		/// <summary>
		/// Only matters when the slot is optional: IsVisibleProperty hides it for required slots,
		/// and a required slot is filled whatever its value.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Include
		{
			get
			{
				return base.GetPropertyValue<bool>("Include");
			}
			set
			{
				base.SetPropertyValue("Include", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Description
		{
			get
			{
				return base.GetPropertyValue<string>("Description");
			}
			set
			{
				base.SetPropertyValue("Description", value);
			}
		}

		/// <summary>
		/// Selects which group of the properties below is shown and used; its default comes from
		/// the parent layout content's DefaultSource.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum Source
		{
			get
			{
				return base.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
			}
			set
			{
				base.SetPropertyValue("Source", value);
			}
		}

		/// <summary>
		/// Marks this value as part of the grid's selection key; defaults to true when the related
		/// attribute is in the base transaction's primary key.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get
			{
				return base.GetPropertyValue<bool>("SelectedKey");
			}
			set
			{
				base.SetPropertyValue("SelectedKey", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		public KBObjectReference SDT
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("SDT");
			}
			set
			{
				base.SetPropertyValue("SDT", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		public string Field
		{
			get
			{
				return base.GetPropertyValue<string>("Field");
			}
			set
			{
				base.SetPropertyValue("Field", value);
			}
		}

		/// <summary>
		/// Dot-separated path into the SDT, such as Lines.Qty; its default is built in
		/// GetDefaultValue from the parent's level path and Field.
		/// </summary>
		[ReadOnly(true)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("Field")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		public string FieldSpecifier
		{
			get
			{
				return base.GetPropertyValue<string>("FieldSpecifier");
			}
			set
			{
				base.SetPropertyValue("FieldSpecifier", value);
			}
		}

		[Category("Variable Definition")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		public BasedOnReference BasedOn
		{
			get
			{
				return base.GetPropertyValue<BasedOnReference>("BasedOn");
			}
			set
			{
				base.SetPropertyValue("BasedOn", value);
			}
		}

		[Category("Variable Definition")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public bool LoadFromAttribute
		{
			get
			{
				return base.GetPropertyValue<bool>("LoadFromAttribute");
			}
			set
			{
				base.SetPropertyValue("LoadFromAttribute", value);
			}
		}

		[NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get
			{
				return base.GetPropertyValue<bool>("LoadFromDataProvider");
			}
			set
			{
				base.SetPropertyValue("LoadFromDataProvider", value);
			}
		}

		[NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Attribute), AllowMissingObject = false, AllowNone = false)]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				base.SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// Adds no grid control properties for this kind of node; the dictionary is always empty.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// True only inside a grid that asks for new row selection, for a data type that supports
		/// selection, and when the grid reports multi-row; the three out values from HasMultirrow
		/// are not used here.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode rowSelectionParentGrid = base.GetParent<BaseGridNode>();
				if (rowSelectionParentGrid != null && rowSelectionParentGrid.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType))
				{
					bool hasMultirrow;
					bool multiRowPropertiesSkipped;
					bool multiRowEditable;
					return rowSelectionParentGrid.HasMultirrow(out hasMultirrow, out multiRowPropertiesSkipped, out multiRowEditable);
				}
				return false;
			}
		}

		public string GridRowSelectionVariableName
		{
			get
			{
				return base.GetVariableNameFromId("RowSelectionVariable");
			}
		}

		public string SelectionSummaryVariableName
		{
			get
			{
				return base.GetVariableNameFromId("SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Shows each property group only for its own Source, shows Include only when the matching
		/// slot is optional (or when no slot matches), and shows SelectedKey only inside a grid.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parentGrid = base.GetParent<BaseGridNode>();
			if (propertyName == "VariableName" || propertyName == "LoadFromDataProvider" || propertyName == "BasedOn" || propertyName == "LoadFromAttribute")
			{
				return this.Source == DynamicLayoutVariableSourceEnum.Variable;
			}
			if (propertyName == "Attribute")
			{
				return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
			}
			if (propertyName == "SDT" || propertyName == "Field" || propertyName == "FieldSpecifier")
			{
				return this.Source == DynamicLayoutVariableSourceEnum.SDT;
			}
			if (propertyName == "Include")
			{
				LayoutDefinitionVariableNode layoutSlot = (LayoutDefinitionVariableNode)((LayoutContentNode)base.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
				if (layoutSlot != null)
				{
					return layoutSlot.Optional;
				}
				return true;
			}
			if (propertyName == "SelectedKey")
			{
				return parentGrid != null;
			}
			return true;
		}

		/// <summary>
		/// Fills in defaults for empty properties, computing each from the parent chain or from the
		/// values in the given property bag, and leaving value null when no default applies.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "LoadFromDataProvider" || propertyName == "LoadFromAttribute")
			{
				// Both load flags default to true when the node sits in a grid that has a data
				// provider.
				BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
				value = (parentGrid != null && parentGrid.DataProvider != null);
				return value != null;
			}
			if (propertyName == "FieldSpecifier")
			{
				// Prefixes the parent's SDT level when there is one; level Lines with Field Qty
				// gives Lines.Qty, and no level gives just Qty.
				string levelSDT = string.Empty;
				this.GetParentSDTAndLevel(this, out levelSDT);
				if (!string.IsNullOrEmpty(levelSDT))
				{
					value = levelSDT + "." + this.Field;
				}
				else
				{
					value = this.Field;
				}
				return value != null;
			}
			if (propertyName == "SDT")
			{
				string levelSDT;
				value = this.GetParentSDTAndLevel(this, out levelSDT);
				return value != null;
			}
			if (propertyName == "SelectedKey")
			{
				// Defaults SelectedKey to true only when the related attribute is found by name
				// among the primary key attributes of the root level of the grid's base
				// transaction.
				LayoutGridNode parentLayoutGrid = base.GetParent<LayoutGridNode>();
				Attribute relatedAtt = this.GetRelatedAttribute();
				if (relatedAtt != null && parentLayoutGrid != null && parentLayoutGrid.BaseTrn != null)
				{
					Transaction baseTrn = parentLayoutGrid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
					if (((TransactionLevel)baseTrn.Structure.Root).PrimaryKey.Find((TransactionAttribute trnAtt) => trnAtt.Name == relatedAtt.Name) != null)
					{
						value = true;
					}
				}
				return value != null;
			}
			if (propertyName == "Source")
			{
				// Source always comes from the parent layout content, which is assumed to be a
				// LayoutContentNode.
				value = ((LayoutContentNode)base.Parent).DefaultSource;
				return value == null;
			}
			if (propertyName == "Description")
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					value = this.GetDefaultDescriptionForAttribute(properties);
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					value = this.GetDefaultDescriptionForVariable(properties);
				}
			}
			return value == null;
		}

		/// <summary>
		/// Returns the attribute behind this node: the Attribute reference for attribute sources,
		/// the BasedOn attribute for variables based on an attribute, and null for SDT sources or
		/// variables based on a domain.
		/// </summary>
		private Attribute GetRelatedAttribute()
		{
			DynamicLayoutVariableSourceEnum source = this.Source;
			if (source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				return this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
			}
			if (source == DynamicLayoutVariableSourceEnum.Variable && this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				return KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
			}
			return null;
		}

		/// <summary>
		/// Reads the Attribute from the property bag being edited rather than from this node, so
		/// the default follows unsaved changes; without an attribute it falls back to the singular
		/// form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attributeObjectReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attributeObjectReference != null)
			{
				return (attributeObjectReference.GetKBObject(FormDesignerPart.Model) as Attribute).ContextualTitleProperty;
			}
			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// A variable based on an attribute takes the attribute's contextual title; otherwise the
		/// singular form of InternalName is split at each lower-to-upper case change, so
		/// customerFirstName would become "customer First Name".
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object result = string.Empty;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				return ((Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				string name = properties.GetPropertyValue<string>("InternalName");
				name = Pluralizer.ToSingular(name);
				name = Regex.Replace(name, "([a-z])([A-Z])", "$1 $2");
				return name;
			}
			return result;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			return this.ValidateDataSource(output);
		}

		/// <summary>
		/// Source checks run unless the node is excluded from an optional slot; each error names
		/// the slot and the parent's caption, is positioned at this node, and ends validation at
		/// the first failure.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool result = true;
			if (!this.Include)
			{
				// Expects a child of the layout definition whose InternalName equals
				// LayoutSlotName.
				result = !((LayoutDefinitionVariableNode)((LayoutContentNode)base.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName)).Optional;
			}
			if (result)
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (this.Attribute == null)
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, ((LayoutContentNode)base.Parent).InternalCaption), MessageLevel.Error, new IPosition[]
							{
								new FormDesignerPosition(this)
							}));
							return false;
						}
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						if (this.BasedOn == null)
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, ((LayoutContentNode)base.Parent).InternalCaption), MessageLevel.Error, new IPosition[]
							{
								new FormDesignerPosition(this)
							}));
							return false;
						}
						// Allows only ASCII letters, digits and underscores, so Total_2 passes and
						// Total-2 fails.
						if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, ((LayoutContentNode)base.Parent).InternalCaption), MessageLevel.Error, new IPosition[]
							{
								new FormDesignerPosition(this)
							}));
							return false;
						}
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						if (string.IsNullOrEmpty(this.FieldSpecifier))
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, ((LayoutContentNode)base.Parent).InternalCaption), MessageLevel.Error, new IPosition[]
							{
								new FormDesignerPosition(this)
							}));
							return false;
						}
						break;
				}
			}
			return true;
		}

		/// <summary>
		/// Fills every XML node the slot's XPath matches when the slot is required or included, and
		/// removes all of them otherwise; nothing happens when no slot name is set.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}
			LayoutDefinitionVariableNode layoutSlot = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
			if (!layoutSlot.Optional || this.Include)
			{
				foreach (XmlNode slotNode in xml.SelectNodes(layoutSlot.VariableXpathSearchExpression))
				{
					// The slot node is expected to carry an attribute named attribute already;
					// labelCaption, by contrast, is created when absent before Description is
					// written to it.
					slotNode.Attributes["attribute"].Value = this.GetAttributeValue();
					if (slotNode.Attributes["labelCaption"] == null)
					{
						XmlAttribute labelCaptionAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
						slotNode.Attributes.Append(labelCaptionAttribute);
					}
					slotNode.Attributes["labelCaption"].Value = this.Description;
					// Values shown inside a grid are always marked read-only.
					if (base.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(slotNode, "readonly", true.ToString());
					}
					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(slotNode, "controlName", base.GetControlNameFromId("SDTControlName"));
						if (base.Parent is BaseGridNode)
						{
							// Inside a grid the field path goes through GetFieldSpecifier, which
							// inserts Item(0) for collection levels; elsewhere the raw
							// FieldSpecifier is written.
							WebLayoutHelper.SetProperty(slotNode, "fieldSpecifier", this.GetFieldSpecifier());
						}
						else
						{
							WebLayoutHelper.SetProperty(slotNode, "fieldSpecifier", this.FieldSpecifier);
						}
					}
				}
				return;
			}
			// Matches are collected first and removed afterwards, so the removal does not change
			// the node list while it is being enumerated.
			List<XmlNode> toRemove = new List<XmlNode>();
			foreach (XmlNode slotNode2 in xml.SelectNodes(layoutSlot.VariableXpathSearchExpression))
			{
				toRemove.Add(slotNode2);
			}
			foreach (XmlNode nodeToRemove in toRemove)
			{
				nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
			}
		}

		/// <summary>
		/// Produces the expression placed in the slot: a bare attribute name, or a variable name
		/// with the &amp; prefix; for SDT sources this is the SDT variable of the nearest SDT
		/// parent, not the field itself.
		/// </summary>
		private string GetAttributeValue()
		{
			string attributeValue;
			DynamicLayoutVariableSourceEnum source = this.Source;
			if (source != DynamicLayoutVariableSourceEnum.Attribute)
			{
				if (source != DynamicLayoutVariableSourceEnum.Variable)
				{
					if (source != DynamicLayoutVariableSourceEnum.SDT)
					{
						throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
					}
					BaseDesignerNode sdtParent = CommonHelpers.GetParentSDTNode(this);
					attributeValue = "&" + this.GetVariableSDT(sdtParent);
				}
				else
				{
					attributeValue = "&" + this.GetVariableNameFromId("Variable");
				}
			}
			else
			{
				attributeValue = this.Attribute.GetName(FormDesignerPart.Model);
			}
			return attributeValue;
		}

		/// <summary>
		/// Grid parents supply their grid SDT variable; any other parent is treated as a
		/// LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				return ((BaseGridNode)baseDesignerNode).GridSDTVariableName();
			}
			return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
		}

		/// <summary>
		/// HTML form counterpart of ApplyTransformation: it writes AttID instead of attribute, uses
		/// capitalized property names, and sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}
			LayoutDefinitionVariableNode layoutSlot = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
			if (!layoutSlot.Optional || this.Include)
			{
				foreach (XmlNode slotNode2 in htmlForm.SelectNodes(layoutSlot.VariableHTMLXpathSearchExpression))
				{
					slotNode2.Attributes["AttID"].Value = this.GetAttributeValue();
					if (base.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(slotNode2, "ReadOnly", "True");
					}
					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(slotNode2, "ControlName", this.GetControlNameFromId("SDTControlName"));
						if (base.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(slotNode2, "FieldSpecifier", this.GetFieldSpecifier());
						}
						else
						{
							WebLayoutHelper.SetProperty(slotNode2, "FieldSpecifier", this.FieldSpecifier);
						}
					}
				}
				return;
			}
			List<XmlNode> toRemove = new List<XmlNode>();
			foreach (XmlNode slotNode in htmlForm.SelectNodes(layoutSlot.VariableHTMLXpathSearchExpression))
			{
				toRemove.Add(slotNode);
			}
			foreach (XmlNode nodeToRemove in toRemove)
			{
				nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
			}
		}

		/// <summary>
		/// Maps the slot definition's placeholder variable, with &amp; prefix, to the expression
		/// this node supplies, and for SDT sources also maps it to the SDT control name;
		/// Dictionary.Add throws if the same placeholder is added twice.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode layoutSlot = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
				if (!layoutSlot.Optional || this.Include)
				{
					if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + layoutSlot.GetVariableNameFromId("Variable"), this.GetAttributeValue());
						return;
					}
					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode sdtParent = CommonHelpers.GetParentSDTNode(this);
						string varToUse = "&" + this.GetVariableSDT(sdtParent);
						// Inside a grid the field is reached through the current item, so SDT
						// variable OrderSDT with FieldSpecifier Qty gives
						// &OrderSDT.CurrentItem.Qty, and &OrderSDT.Qty elsewhere.
						if (base.Parent.Parent is BaseGridNode)
						{
							variableNameMap.Add("&" + layoutSlot.GetVariableNameFromId("Variable"), varToUse + ".CurrentItem." + this.FieldSpecifier);
						}
						else
						{
							variableNameMap.Add("&" + layoutSlot.GetVariableNameFromId("Variable"), varToUse + "." + this.FieldSpecifier);
						}
						varAsControlNameMap.Add("&" + layoutSlot.GetVariableNameFromId("Variable"), base.GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		/// <summary>
		/// Lazy iterator yielding up to three variables tagged with the ids from the VariableDef
		/// attributes: the plain variable for variable sources, the row selection variable, and the
		/// selection summary variable; nothing is built until the result is enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable tempVar = new Variable(varPart);
				this.DefineVariableBasedOnBasedOnReference(tempVar);
				yield return new FormVariable(tempVar, "Variable");
			}
			// The row selection and summary variables copy the type of whatever source the node
			// uses, so they match the value they select or summarize.
			if (this.GenerateRowSelectionVariable)
			{
				Variable tempVar3 = new Variable(varPart);
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					tempVar3.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					this.DefineVariableBasedOnBasedOnReference(tempVar3);
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					this.DefineVariableBasedOnBasedOnSDTITem(tempVar3);
				}
				yield return new FormVariable(tempVar3, "RowSelectionVariable");
			}
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			if (parentGrid != null && parentGrid.ContainsGridItemInSummary(this))
			{
				Variable tempVar4 = new Variable(varPart);
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					tempVar4.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					this.DefineVariableBasedOnBasedOnReference(tempVar4);
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					this.DefineVariableBasedOnBasedOnSDTITem(tempVar4);
				}
				yield return new FormVariable(tempVar4, "SelectionSummaryVariable");
			}
			yield break;
		}

		/// <summary>
		/// Domain references set DomainBasedOn; any other kind is looked up as an attribute.
		/// BasedOn must be set before the call.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = (KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain);
				return;
			}
			var.AttributeBasedOn = (KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute);
		}

		/// <summary>
		/// Resolves the SDT item at FieldSpecifier inside the referenced SDT and lets EDBTypeHelper
		/// give the variable that item's type.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			SDTItem sdtBasedOn = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtBasedOn);
		}

		/// <summary>
		/// Lets the slot definition pick an attribute from the candidates and copies it into every
		/// source-specific property at once, so the node has data whichever Source is chosen; a
		/// primary key pick also sets SelectedKey.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute selAtt;
			bool isPk;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out selAtt, out isPk);
			if (selAtt != null)
			{
				this.CandidateInternalName = selAtt.Name;
				this.Field = selAtt.Name;
				this.BasedOn = selAtt.BasedOn;
				this.Attribute = new KBObjectReference(selAtt.BasedOn.ObjKey);
				if (isPk)
				{
					this.SelectedKey = true;
				}
			}
			// Grid flags only ever switch the load options on here; they are never cleared.
			BaseGridNode parentGrid = base.GetParent<BaseGridNode>();
			if (parentGrid != null)
			{
				if (parentGrid.BaseTrn != null)
				{
					this.LoadFromAttribute = true;
				}
				if (parentGrid.DataProvider != null)
				{
					this.LoadFromDataProvider = true;
				}
			}
		}

		public string GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		/// <summary>
		/// True when the node is included or its slot is required; expects the slot to exist among
		/// the layout definition's children.
		/// </summary>
		private bool WillBeIncluded()
		{
			return this.Include || !((LayoutDefinitionVariableNode)((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName)).Optional;
		}

		/// <summary>
		/// Returns the SDT whose fields this node can use: the parent layout content's BasedOnSDT
		/// with an empty level, or else the grandparent grid's GridSDT with its LevelGridSDT path;
		/// a node without a parent gets null.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent != null)
			{
				LayoutContentNode parentLayoutContent = node.Parent as LayoutContentNode;
				if (parentLayoutContent.BasedOnSDT != null)
				{
					levelSDT = string.Empty;
					return parentLayoutContent.BasedOnSDT;
				}
				BaseGridNode parentGrid = node.Parent.Parent as BaseGridNode;
				levelSDT = parentGrid.LevelGridSDT;
				return parentGrid.GridSDT;
			}
			levelSDT = string.Empty;
			return null;
		}

		/// <summary>
		/// Returns null for a null reference or one that does not resolve to an SDT.
		/// </summary>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject returnObject = objref.GetKBObject(FormDesignerPart.Model);
				if (returnObject != null && returnObject is SDT)
				{
					return (SDT)returnObject;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks the FieldSpecifier path through the SDT structure, matching names without regard
		/// to case and inserting Item(0) before fields read from a collection level; with Customer
		/// as a collection, Customer.Name becomes Customer.Item(0).Name.
		/// </summary>
		private string GetFieldSpecifier()
		{
			SDT sdt = this.GetSDTFromReference(this.SDT);
			SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();
			string[] fields = this.FieldSpecifier.Split(new char[]
			{
				'.'
			});
			StringBuilder sb = new StringBuilder();
			int currentLevel = 0;
			ISDTStructureItem currentItem = (ISDTStructureItem)structure.Root;
			// The walk stops as soon as it reaches a plain item, even if path segments remain.
			for (int i = 0; i < fields.Length && currentItem is SDTLevel; i++)
			{
				SDTLevel currentSdtLevel = (SDTLevel)currentItem;
				string currentField = fields[i];
				if (i > 0)
				{
					sb.Append(".");
				}
				if (currentSdtLevel.IsCollection)
				{
					sb.Append("Item(0)." + currentField);
				}
				else
				{
					sb.Append(currentField);
				}
				IEnumerable<IStructureItem> result = ((StructureItem<SDTLevelEntity>)currentSdtLevel).Items.Where((IStructureItem it) => it.Name.ToLowerInvariant() == currentField.ToLowerInvariant());
				// A segment with no matching item in the current level raises a designer exception
				// naming the field and the SDT.
				if (result.Count<IStructureItem>() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, currentField, sdt.Name));
				}
				currentItem = (ISDTStructureItem)result.ElementAt(0);
				currentLevel = i;
			}
			// Returns null when the path ends on a level instead of an item, or when it stopped
			// before using every segment, which leaves currentLevel below the last index.
			if (currentItem is SDTLevel)
			{
				return null;
			}
			if (currentLevel != fields.Length - 1)
			{
				return null;
			}
			return sb.ToString();
		}

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		/// <summary>
		/// Grid item settings: always visible at every screen size, always read-only elsewhere in
		/// this class, and never shown in the selected grid.
		/// </summary>
		public ClassType Theme
		{
			get
			{
				return new ClassType(FormDesignerPart.Model, "Attribute_Grid");
			}
		}

		public bool Visible
		{
			get
			{
				return true;
			}
		}

		public bool ShowInExtraSmall
		{
			get
			{
				return true;
			}
		}

		public bool ShowInSmall
		{
			get
			{
				return true;
			}
		}

		public bool ShowInMedium
		{
			get
			{
				return true;
			}
		}

		public bool ShowInLarge
		{
			get
			{
				return true;
			}
		}

		public bool ShouldShowInSelectedGrid()
		{
			return false;
		}

		public string SelectedVariableName
		{
			get
			{
				return null;
			}
		}

		public string GridKeyVariableName
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Loading from an attribute needs a BasedOn that is an attribute and the LoadFromAttribute
		/// flag, all three together.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute);
		}

		public string VariableName
		{
			get
			{
				return base.GetVariableNameFromId("Variable");
			}
		}

		/// <summary>
		/// Appends load code for one grid row; in a data provider grid the variable is read from
		/// the item field of the same name, so variable CustomerName and item DPItem give
		/// &amp;CustomerName = &amp;DPItem.CustomerName.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				sb.AppendLine(String.Format("&{0} = &{1}.{0}", base.GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
				return;
			}
			// Otherwise a non-SDT variable based on an attribute with LoadFromAttribute set is
			// assigned directly from that attribute, on a new line.
			if (this.Source != DynamicLayoutVariableSourceEnum.SDT && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference basedOnRef = new KBObjectReference(this.BasedOn.ObjKey);
				sb.AppendFormat("\r\n&{0} = {1}", base.GetVariableNameFromId("Variable"), basedOnRef.GetName(FormDesignerPart.Model));
			}
		}

		/// <summary>
		/// Type of the bound value, taken from the attribute, from the BasedOn object, or from the
		/// SDT item at FieldSpecifier; GenerateRowSelectionVariable reads it to decide if selection
		/// is supported.
		/// </summary>
		public eDBType DataType
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type;
				}
				if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return this.BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
				}
				return ((SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier)).Type;
			}
		}

		/// <summary>
		/// Expression reading the value; for SDT sources it uses the grid's SDTVariable current
		/// item and is empty outside a grid.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Name;
				}
				if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + this.VariableName;
				}
				SDTItem currentItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
				BaseGridNode gridNode = base.GetParent<BaseGridNode>();
				if (gridNode != null)
				{
					return "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + currentItem.Name;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Name of the attribute or variable without the &amp; prefix; SDT sources have none and
		/// give an empty string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Name;
				}
				if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return this.VariableName;
				}
				return string.Empty;
			}
		}

		public bool Readonly
		{
			get
			{
				return true;
			}
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		string IGridItem.InternalName
		{
			get
			{
				return base.InternalName;
			}
		}

		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}
	}
}
