/*
 * Binds one slot of a layout definition to a data source (a plain variable, an attribute, or a
 * field of a structured data type) and uses that binding to drive the node's caption, icon,
 * property visibility and defaults, validation, generated variables and the rewriting of layout
 * XML. The slot is found by matching LayoutSlotName against the InternalName of the children of
 * the parent LayoutContentNode's layout definition. Include and that definition child's Optional
 * flag together decide whether the slot is filled or removed. Defaults and visibility are answered
 * per property name by GetDefaultValue and IsVisibleProperty. Generation goes through
 * AddControlsToTransformationMap, ApplyTransformation and ApplyTransformationToHtmlForm, which all
 * return early when no slot name is set, and through GetVariables, which yields up to three
 * variables depending on Source and the enclosing grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Language;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Properties;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System.Xml;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Generator;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.Udm.Framework;
using Jalnora.Common.Framework.Variables;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here ("Variable", "RowSelectionVariable", "SelectionSummaryVariable",
	/// "SDTControlName", "ColumnsFilterSection") are the ones the members below pass to
	/// GetVariableNameFromId and GetControlNameFromId, and each name pattern embeds the node's
	/// InternalName. The two icon names are the values ImageName returns for bindings that will not
	/// be placed.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, @"LanviRa.Resources.Icons, Variable", typeof (Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.Hide, "{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Panel, ControlVisibilityType_Enum.Hide, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hide, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hide, "S_{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.Field, ControlVisibilityType_Enum.Hide, "SDTLayoutVariable_{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", @"LanviRa.Resources.Icons, InvisibleVar",typeof(Icons))]
	[IconDef("NOT_INCLUDED_ATT", @"LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// The caption is built in two steps: a base text chosen by Include and Source, then the
		/// slot name in parentheses. For example, SDT "Orders" with FieldSpecifier "Line.Amount"
		/// and slot "Total" gives "Orders.Line.Amount (Total)". An excluded node gives "Not
		/// Included (Total)", and an empty slot name gives "... (Invisible)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string baseCaption;
				if (!this.Include)
				{
					baseCaption = "Not Included";
				}
				else
				{
					DynamicLayoutVariableSourceEnum source = this.Source;
					if (source == DynamicLayoutVariableSourceEnum.SDT)
					{
						// Falls back to the base caption whenever the SDT reference, its resolved
						// name or the field specifier is missing, so a half-configured SDT binding
						// still shows a caption.
						if (this.SDT == null || string.IsNullOrEmpty(this.SDT.GetName(base.FormDesignerPart.Model)) || string.IsNullOrEmpty(this.FieldSpecifier))
						{
							baseCaption = base.InternalCaption;
						}
						else
						{
							baseCaption = string.Format("{0}.{1}", this.SDT.GetName(base.FormDesignerPart.Model), this.FieldSpecifier);
						}
					}
					else if (source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						// The literal "Attribute" is kept only while no attribute reference has
						// been chosen.
						baseCaption = "Attribute";
						if (this.Attribute != null)
						{
							baseCaption = this.Attribute.GetName(base.FormDesignerPart.Model);
						}
					}
					else
					{
						baseCaption = base.InternalName;
					}
				}
				if (string.IsNullOrEmpty(this.LayoutSlotName))
				{
					return (string)(baseCaption + " (Invisible)");
				}
				return string.Format("{0} ({1})", baseCaption, this.LayoutSlotName);
			}
		}

		/// <summary>
		/// The SDT source always shows the SDT icon, whatever its inclusion state. Attribute and
		/// variable sources switch to the not-included icons when the node has no slot or its slot
		/// will be removed.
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
					// WillBeIncluded is also true for a non-optional slot with Include false, so a
					// required slot keeps its normal icon.
					if (!this.WillBeIncluded() || string.IsNullOrEmpty(this.LayoutSlotName))
					{
						return "NOT_INCLUDED_ATT";
					}
					return "Attribute";
				}
				if (!this.WillBeIncluded() || string.IsNullOrEmpty(this.LayoutSlotName))
				{
					return "NOT_INCLUDED_VAR";
				}
				return "Variable";
			}
		}

		/// <summary>
		/// An empty slot name (the default) leaves the node unbound, and every transformation
		/// method then skips it.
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
		/// Include only removes output when the referenced slot is optional. With Include false on
		/// a required slot, the slot is still filled and still validated.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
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

		/// <summary>
		/// The default depends on Source and comes from GetDefaultValue. ApplyTransformation writes
		/// this value into each matched node's labelCaption.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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
		/// Selects which of the Variable, Attribute and SDT definition groups apply. Most
		/// visibility, validation and generation branches switch on it, and its default comes from
		/// the parent LayoutContentNode's DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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
		/// The default is true only when the related attribute is in the root primary key of the
		/// related transaction. InferPropertiesFromDatasource can also set it, but never clears it.
		/// </summary>
		[Description("Include In Selection Key")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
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

		/// <summary>
		/// The default comes from GetParentSDTAndLevel: the parent content node's BasedOnSDT if it
		/// has one, otherwise the grandparent grid's GridSDT.
		/// </summary>
		[NodePropertyDefinition(NotNull=true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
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

		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull=true)]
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
		/// The default is Field prefixed with the enclosing grid's level path. For example, level
		/// "Lines" and Field "Amount" give "Lines.Amount", and no level gives just "Amount".
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull=true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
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

		/// <summary>
		/// For the Variable source this domain or attribute reference types the generated variables
		/// and feeds the default description and the load code.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		[Category("Variable Definition")]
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

		/// <summary>
		/// The default is true when the enclosing grid has a base transaction. Its value only
		/// matters together with an attribute-based BasedOn (see ShouldLoadFromAttribute and
		/// AppendLoadEventInitializationCode).
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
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

		/// <summary>
		/// The default is true when the enclosing grid has a data provider.
		/// AppendLoadEventInitializationCode uses it only for data-provider grids.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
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
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone=false, AllowMissingObject=false)]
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
		/// Returns a fresh empty dictionary on each call, so this item adds no extra grid-control
		/// properties.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// Both conditions must hold: the enclosing grid asks for row selection, and the data type
		/// is not one EDBTypeHelper marks as unsupported for selection. DataType is resolved
		/// through TypeInfo, so the data source is looked up on every read.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode parent = base.GetParent<BaseGridNode>();
				if (parent == null || !parent.ShouldGenerateNewRowSelection())
				{
					return false;
				}
				if (!EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType))
				{
					return true;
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
		/// Source-specific properties are shown only for their matching Source. Any property name
		/// not listed here is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();

			switch(propertyName)
			{
				case "VariableName":
					return (this.Source == DynamicLayoutVariableSourceEnum.Variable);
				case "Attribute":
					return (this.Source == DynamicLayoutVariableSourceEnum.Attribute);
				case "Field":
					return (this.Source == DynamicLayoutVariableSourceEnum.SDT);
				case "FieldSpecifier":
					return (this.Source == DynamicLayoutVariableSourceEnum.SDT);
				case "LoadFromDataProvider":
					return (this.Source == DynamicLayoutVariableSourceEnum.Variable);
				// Include is offered only when the referenced slot is optional. It is also shown
				// when no definition child matches the slot name.
				case "Include":
				{
					LayoutDefinitionVariableNode refVar = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(delegate(BaseDesignerNode n)
					{
						return (n.InternalName == this.LayoutSlotName);
					});
					if (refVar == null)
					{
						return (true);
					}
					return (refVar.Optional);
				}
				case "LoadFromAttribute":
					return (this.Source == DynamicLayoutVariableSourceEnum.Variable);
				case "SDT":
					return (this.Source == DynamicLayoutVariableSourceEnum.SDT);
				case "BasedOn":
					return (this.Source == DynamicLayoutVariableSourceEnum.Variable);
				// SelectedKey is shown only when GetParent finds an enclosing BaseGridNode.
				case "SelectedKey":
					return (gridNode != null);
			}
			return (true);
		}

		/// <summary>
		/// Reports true only when a non-null default was computed. For example, SelectedKey on a
		/// non-key attribute, or Description for the SDT source, leaves value null and returns
		/// false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch(propertyName)
			{
				case "LoadFromAttribute":
				{
					BaseGridNode gridNode = this.GetParent<BaseGridNode>();
					// The boxed bool is never null, so this case always reports a default, even
					// when that default is false.
					value = gridNode != null && gridNode.BaseTrn != null;
					break;
				}

				case "FieldSpecifier":
				{
					string levelSDT = string.Empty;
					this.GetParentSDTAndLevel(this, out levelSDT);
					// The level is null when there is no grid and empty when the parent content
					// node has its own SDT. In both cases the bare Field is used.
					if (string.IsNullOrEmpty(levelSDT))
					{
						value = this.Field;
					}
					else
					{
						value = levelSDT + "." + this.Field;
					}
					break;
				}

				case "SDT":
				{
					string levelSDT;
					value = this.GetParentSDTAndLevel(this, out levelSDT);
					break;
				}

				case "SelectedKey":
				{
					Jalnora.Genexus.Common.Objects.Attribute relatedAtt = this.GetRelatedAttribute();
					Jalnora.Genexus.Common.Objects.Transaction relatedTrn = this.GetRelatedTransaction();
					// The primary key is matched by attribute name against the root level of the
					// transaction structure only.
					if (relatedAtt != null && relatedTrn != null && ((TransactionLevel)relatedTrn.Structure.Root).PrimaryKey.Find(delegate(TransactionAttribute trnAtt)
					{
						return (trnAtt.Name == relatedAtt.Name);
					}) != null)
					{
						value = true;
					}
					break;
				}

				case "Source":
				{
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				}

				case "LoadFromDataProvider":
				{
					BaseGridNode gridNode = this.GetParent<BaseGridNode>();
					value = gridNode != null && gridNode.DataProvider != null;
					break;
				}

				case "Description":
				{
					// Source is read from this node, while the attribute, BasedOn and InternalName
					// values come from the supplied property bag.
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
				}
			}
			return (value != null);
		}

		/// <summary>
		/// Looks specifically for a LayoutGridNode ancestor, not any BaseGridNode. Returns null
		/// when there is no such grid, no base transaction, or the reference resolves to something
		/// other than a transaction.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.Transaction GetRelatedTransaction()
		{
			LayoutGridNode gridNode = base.GetParent<LayoutGridNode>();
			if (gridNode != null && gridNode.BaseTrn != null)
			{
				return (gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model)) as Jalnora.Genexus.Common.Objects.Transaction;
			}
			return (null);
		}

		/// <summary>
		/// Only the Attribute source and a Variable source based on an attribute yield an
		/// attribute. Domain-based variables and the SDT source return null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			DynamicLayoutVariableSourceEnum source = this.Source;
			if (source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				return (this.Attribute.GetKBObject(this.FormDesignerPart.Model)) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			if (source == DynamicLayoutVariableSourceEnum.Variable)
			{ 
				if (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					return (KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey)) as Jalnora.Genexus.Common.Objects.Attribute;
				}
			}
			return (null);
		}

		/// <summary>
		/// Without an attribute reference, the singular form of the node's internal name is the
		/// fallback. Otherwise the shared resolver builds the description in the context of the
		/// related transaction.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			Jalnora.Architecture.Common.Objects.KBObjectReference att = properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute");
			if (att == null)
			{
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
			Jalnora.Genexus.Common.Objects.Attribute currAtt = (att.GetKBObject(this.FormDesignerPart.Model)) as Jalnora.Genexus.Common.Objects.Attribute;
			return DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), currAtt, true);
		}

		/// <summary>
		/// An attribute-based variable uses the attribute description. Any other variable uses its
		/// singularized internal name, split with a space at each lowercase-to-uppercase boundary:
		/// "CustomerName" becomes "Customer Name", while an uppercase run such as "HTMLCode" is not
		/// split. An empty name gives an empty string.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			Jalnora.Genexus.Common.Objects.Attribute currAtt = null;
			object result = null;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				currAtt = (Jalnora.Genexus.Common.Objects.Attribute) KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				result = DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), currAtt, true);
			}
			else
			{
				if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				{
					result = string.Empty;
				}
				else
				{
					result = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
					result = Regex.Replace(result.ToString(), "([a-z])([A-Z])", "$1 $2");
				}
			}
			return (result);
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			return (this.ValidateDataSource(output));
		}

		/// <summary>
		/// Stops at the first failing check, adding exactly one error that points to this node and
		/// returning false.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			// An excluded node bound to an optional slot is accepted without checking its source,
			// because its slot will be removed from the output.
			if (!this.Include)
			{
				LayoutDefinitionVariableNode refVar = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(delegate(BaseDesignerNode n)
				{
					return (n.InternalName == this.LayoutSlotName);
				});
				if (refVar.Optional)
				{
					return (true);
				}
			}
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return (false);
					}
					// The resolved variable name may contain only ASCII letters, digits and
					// underscores, so "Total_2" passes and "Total-2" fails.
					if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return (false);
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					// For the SDT source only a non-empty FieldSpecifier is required here. Whether
					// the path exists in the SDT is checked later, in GetFieldSpecifier.
					if (string.IsNullOrEmpty(this.FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return (false);
					}
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (this.Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return (false);
					}
					break;
			}
			return (true);
		}

		/// <summary>
		/// Rewrites every layout XML node that the slot's XPath expression selects. It either
		/// removes the slot or fills it with this binding's reference, caption and SDT control
		/// details.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}
			LayoutDefinitionVariableNode refNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(delegate(BaseDesignerNode n)
			{
				return (n.InternalName == this.LayoutSlotName);
			});
			if (refNode.Optional && !this.Include)
			{
				// Matches are collected before removal so the document is not changed while the
				// XPath result is still being enumerated.
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode node in xml.SelectNodes(refNode.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(node);
				}
				foreach (XmlNode node in nodesToRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}
			foreach (XmlNode node in xml.SelectNodes(refNode.VariableXpathSearchExpression))
			{
				// The "attribute" value is an "&"-prefixed variable or SDT variable, or a bare
				// attribute name (see GetAttributeValue).
				node.Attributes["attribute"].Value = GetAttributeValue();
				if (node.Attributes["labelCaption"] == null)
				{
					// A labelCaption attribute is created when missing so that Description can
					// always be written.
					XmlAttribute captionValue = xml.OwnerDocument.CreateAttribute("labelCaption");
					node.Attributes.Append(captionValue);
				}
				node.Attributes["labelCaption"].Value = this.Description;
				// Only the grandparent is checked, so the node counts as being in a grid only when
				// its content node sits directly under one.
				if (this.Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
				}
				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("SDTControlName"));
					if (this.Parent.Parent is BaseGridNode)
					{
						// Inside a grid the field specifier is rewritten with "Item(0)." steps for
						// collection levels. Outside a grid it is used as entered.
						WebLayoutHelper.SetProperty(node, "fieldSpecifier", GetFieldSpecifier());
					}
					else
					{
						WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.FieldSpecifier);
					}
				}
			}
		}

		/// <summary>
		/// Mirrors ApplyTransformation for the HTML form. It uses the slot's HTML XPath expression,
		/// the "AttID" attribute and capitalized property names, and sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}
			LayoutDefinitionVariableNode refNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(delegate(BaseDesignerNode n)
			{
				return (n.InternalName == this.LayoutSlotName);
			});
			if (refNode.Optional && !this.Include)
			{
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode node in htmlForm.SelectNodes(refNode.VariableHTMLXpathSearchExpression))
				{
					nodesToRemove.Add(node);
				}
				foreach (XmlNode node in nodesToRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}
			foreach (XmlNode node in htmlForm.SelectNodes(refNode.VariableHTMLXpathSearchExpression))
			{
				node.Attributes["AttID"].Value = GetAttributeValue();
				if (this.Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
				}
				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(node, "ControlName", this.GetControlNameFromId("SDTControlName"));
					if (this.Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(node, "FieldSpecifier", GetFieldSpecifier());
					}
					else
					{
						WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.FieldSpecifier);
					}
				}
			}
		}

		/// <summary>
		/// Variable gives "&amp;" plus the generated variable name, for example
		/// "&amp;CustomerName". Attribute gives the attribute's name without "&amp;". SDT gives
		/// "&amp;" plus the SDT variable of the nearest SDT-holding parent. Any other Source value
		/// throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string varAttValue = string.Empty;
			DynamicLayoutVariableSourceEnum source = this.Source;
			switch (source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					varAttValue = "&" + this.GetVariableNameFromId("Variable");
					break;

				case DynamicLayoutVariableSourceEnum.Attribute:
					varAttValue = this.Attribute.GetName(this.FormDesignerPart.Model);
					break;

				case DynamicLayoutVariableSourceEnum.SDT:
					BaseDesignerNode item = CommonHelpers.GetParentSDTNode(this);
					varAttValue = "&" + this.GetVariableSDT(item);
					break;

				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}
			return varAttValue;
		}

		/// <summary>
		/// A grid supplies its grid SDT variable name. Any other node is treated as a
		/// LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			BaseGridNode gridNode = baseDesignerNode as BaseGridNode;
			if (gridNode != null)
			{
				return gridNode.GridSDTVariableName();
			}
			else
			{
				return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
			}
		}

		/// <summary>
		/// Maps the slot's own variable (named from the definition node refNode) to this binding's
		/// value. Dictionary.Add throws on a repeated key, so each slot variable can appear only
		/// once in each map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode refNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(delegate(BaseDesignerNode n)
				{
					return (n.InternalName == this.LayoutSlotName);
				});
				// Skips only slots that will be removed (optional and excluded). A required slot
				// with Include false is still mapped.
				if ((!(refNode.Optional && !this.Include)))
				{
					if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + refNode.GetVariableNameFromId("Variable"), GetAttributeValue());
					}
					else
					{
						if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
							string sdtVar = "&" + GetVariableSDT(parentSDTNode);
							if (this.Parent.Parent is BaseGridNode)
							{
								// Inside a grid the slot variable maps to the current item, for
								// example "&Orders.CurrentItem.Amount". Outside a grid it maps to
								// the direct member, for example "&Order.Amount".
								variableNameMap.Add("&" + refNode.GetVariableNameFromId("Variable"), sdtVar + ".CurrentItem." + this.FieldSpecifier);
							}
							else
							{
								variableNameMap.Add("&" + refNode.GetVariableNameFromId("Variable"), sdtVar + "." + this.FieldSpecifier);
							}
							// The SDT source also records the generated SDT control name, so the
							// slot variable is also mapped to that control.
							varAsControlNameMap.Add("&" + refNode.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
						}
					}
				}
			}
		}

		/// <summary>
		/// An iterator, so nothing is created until enumeration. It yields the main variable only
		/// for the Variable source, a row-selection variable when GenerateRowSelectionVariable
		/// holds, and a summary variable when the grid includes this item in its summary. Each
		/// extra variable is typed from the same source as the node.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Jalnora.Genexus.Common.Variable baseVar = new Jalnora.Genexus.Common.Variable(varPart);
				DefineVariableBasedOnBasedOnReference(baseVar);
				yield return new FormVariable(baseVar, "Variable");
			}
			if (GenerateRowSelectionVariable)
			{
				Jalnora.Genexus.Common.Variable selectionVar = new Jalnora.Genexus.Common.Variable(varPart);
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					// The attribute reference's entity key is resolved with "as", so a key for a
					// non-attribute object leaves AttributeBasedOn null.
					selectionVar.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(selectionVar);
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(selectionVar);
				}
				yield return new FormVariable(selectionVar, "RowSelectionVariable");
			}
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
			{
				Jalnora.Genexus.Common.Variable selectionSummaryVar = new Jalnora.Genexus.Common.Variable(varPart);
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					selectionSummaryVar.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(selectionSummaryVar);
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(selectionSummaryVar);
				}
				yield return new FormVariable(selectionSummaryVar, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Reads BasedOn.BasedOn directly, so BasedOn must be set, which validation requires for
		/// the Variable source. Every BasedOn type other than Domain is resolved as an attribute
		/// key.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
		{
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
		}

		/// <summary>
		/// Resolves the SDT item at the FieldSpecifier path inside the SDT referenced by this node,
		/// then copies its type onto the variable.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			Jalnora.Genexus.Common.Parts.SDT.SDTItem item = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, item);
		}

		/// <summary>
		/// The definition node picks the attribute and reports whether it is a key. That attribute
		/// fills whichever property the current Source uses. The flags set here (SelectedKey and
		/// the two load flags) are only ever switched on, never cleared.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute att;
			bool isKey;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out att, out isKey);
			if (att != null)
			{
				this.CandidateInternalName = att.Name;
				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					this.Field = att.Name;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					this.BasedOn = att.BasedOn;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					this.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				}
				if (isKey)
				{
					this.SelectedKey = true;
				}
			}
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode != null)
			{
				if (gridNode.BaseTrn != null)
				{
					this.LoadFromAttribute = true;
				}
				if (gridNode.DataProvider != null)
				{
					this.LoadFromDataProvider = true;
				}
			}
		}

		public string GetColumnFiltersSectionControlName()
		{
			return base.GetControlNameFromId("ColumnsFilterSection");
		}

		/// <summary>
		/// Same value as VariableName: the name generated from the "Variable" id.
		/// </summary>
		public string GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		/// <summary>
		/// True when Include is set, or when the matching definition child is not optional.
		/// </summary>
		private bool WillBeIncluded()
		{
			if (this.Include)
			{
				return true;
			}
			LayoutDefinitionVariableNode refNode = (LayoutDefinitionVariableNode) (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(delegate(BaseDesignerNode n)
			{
				return (n.InternalName == this.LayoutSlotName);
			});
			return(!refNode.Optional);
		}

		/// <summary>
		/// Checks two places in order: the parent content node's BasedOnSDT, which gives an empty
		/// level, then the grandparent grid's GridSDT and LevelGridSDT. With no grid, the result
		/// and the level are both null. A root node gets null and an empty level.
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
				return (KBObjectReference)parentNode.BasedOnSDT;
			}
			BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
			levelSDT = gridNode?.LevelGridSDT;
			if (gridNode == null)
			{
				return null;
			}
			return gridNode.GridSDT;
		}

		/// <summary>
		/// Returns null when the reference is null or resolves to an object that is not an SDT.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject sdtObj = objref.GetKBObject(this.FormDesignerPart.Model);
				if (sdtObj is Jalnora.Genexus.Common.Objects.SDT)
				{
					return (Jalnora.Genexus.Common.Objects.SDT)sdtObj;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks the dot-separated FieldSpecifier through the SDT structure, matching segment names
		/// without regard to case. It inserts "Item(0)." before each segment whose containing level
		/// is a collection. For example, "Lines.Amount", where Lines is a collection level, becomes
		/// "Lines.Item(0).Amount".
		/// </summary>
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT level1Sdt = this.GetSDTFromReference(this.SDT);
			string[] levelSDTs = this.FieldSpecifier.Split('.');
			Jalnora.Genexus.Common.Parts.SDTStructurePart sdtStructurePart = level1Sdt.Parts.Get<Jalnora.Genexus.Common.Parts.SDTStructurePart>();
			Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem levelItem = sdtStructurePart.Root;
			int count = 0;
			StringBuilder calculatedFieldSpecifier = new StringBuilder();
			for (int i = 0; i < levelSDTs.Length && levelItem is Jalnora.Genexus.Common.Parts.SDT.SDTLevel; i++)
			{
				Jalnora.Genexus.Common.Parts.SDT.SDTLevel level = (levelItem as Jalnora.Genexus.Common.Parts.SDT.SDTLevel);
				string field = levelSDTs[i];
				if (i > 0)
				{
					calculatedFieldSpecifier.Append(".");
				}
				if (level.IsCollection)
				{
					calculatedFieldSpecifier.Append("Item(0)." + field);
				}
				else
				{
					calculatedFieldSpecifier.Append(field);
				}
				
				IEnumerable<IStructureItem> result = level.Items.Where(delegate(IStructureItem it)
				 {
					 return (it.Name.ToLowerInvariant() == field.ToLowerInvariant());
				 });
				// A segment not found in its level stops generation with an exception naming the
				// field and the SDT.
				if (result.Count() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, field, level1Sdt.Name));
				}
				levelItem = (ISDTStructureItem)(result.ElementAt(0));
				count = i;
			}
			// A path ending on a level rather than on a leaf item yields null.
			if (levelItem is Jalnora.Genexus.Common.Parts.SDT.SDTLevel)
			{
				return null;
			}
			// count holds the last walked index. It falls short when a leaf was reached before the
			// final segment, as with "Amount.Extra" where Amount is a leaf, and then null is
			// returned.
			if (levelSDTs.Length - 1 == count)
			{
				return calculatedFieldSpecifier.ToString();
			}
			return null;
		}

		/// <summary>
		/// Fixed grid-item answers: always visible, shown at every size flag below, and never shown
		/// in the selected grid.
		/// </summary>
		public bool Visible
		{
			get
			{
				return true;
			}
		}

		public bool IsSelectedKey() => this.SelectedKey;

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
			return (false);
		}

		/// <summary>
		/// A new ClassType for the "Attribute_Grid" class is built on every read.
		/// </summary>
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			get
			{
				return (new ClassType(this.FormDesignerPart.Model, "Attribute_Grid"));
			}
		}

		/// <summary>
		/// This item supplies no selected-value or key variable names.
		/// </summary>
		public string SelectedVariableName => null;

		public string GridKeyVariableName => null;

		/// <summary>
		/// Source is not checked here. The result depends only on an attribute-based BasedOn and
		/// the LoadFromAttribute flag.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute;
		}

		public string VariableName => base.GetVariableNameFromId("Variable");

		/// <summary>
		/// Emits at most one assignment line. In a data-provider grid with LoadFromDataProvider,
		/// the variable is copied from the same-named field of the grid's data-provider item.
		/// Otherwise a non-SDT binding based on an attribute with LoadFromAttribute set is assigned
		/// from that attribute, for example "&amp;CustomerName = CustomerName".
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				sb.AppendLine("&" + base.GetVariableNameFromId("Variable") + " = &" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + base.GetVariableNameFromId("Variable"));
				return;
			}
			// An Attribute-source node emits this line only if its BasedOn is also
			// attribute-based, because IsBasedOnAttribute looks only at BasedOn.
			if (this.Source != DynamicLayoutVariableSourceEnum.SDT && this.IsBasedOnAttribute() && this.LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference att = new KBObjectReference((Jalnora.Udm.Framework.EntityKey)this.BasedOn.ObjKey);
				sb.AppendLine("&" + base.GetVariableNameFromId("Variable") + " = " + att.GetName(this.FormDesignerPart.Model));
			}
		}

		public bool IsBasedOnAttribute() => this.AttributeBasedOn() != null;

		/// <summary>
		/// A null BasedOn makes the null-conditional comparison differ from Attribute, so the
		/// method returns null instead of failing.
		/// </summary>
		public Jalnora.Udm.Framework.EntityKey AttributeBasedOn()
		{
			if (this.BasedOn?.BasedOn != BasedOnType.Attribute)
				return null;
			return (Jalnora.Udm.Framework.EntityKey)BasedOn.ObjKey;
		}

        public Jalnora.Genexus.Common.eDBType DataType => TypeInfo.Type;

        /// <summary>
        /// Attribute resolves the attribute object, and Variable asks BasedOn for its typed object.
        /// Any other Source, SDT included, is typed from the SDT item at FieldSpecifier.
        /// </summary>
        public Jalnora.Genexus.Common.ITypedObject TypeInfo
        {
            get
            {
				if (this.Source==DynamicLayoutVariableSourceEnum.Attribute)
				{
					return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return BasedOn.GetTypedObject(this.FormDesignerPart.Model);
				}
				return (Jalnora.Genexus.Common.ITypedObject)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);

            }
        }

        /// <summary>
        /// Gives the expression that reads this item's value: the attribute name, "&amp;" plus the
        /// variable name, or, for the SDT source inside a grid, "&amp;" plus the grid SDT variable,
        /// ".CurrentItem." and the item's own name, for example "&amp;GridData.CurrentItem.Amount".
        /// Outside a grid the SDT case gives an empty string.
        /// </summary>
        public string ValueExpression
		{
            get
            {
				switch(this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
					case DynamicLayoutVariableSourceEnum.Variable:
						return "&" + this.VariableName;
					default:
						// Only the resolved item's own Name is used, not the full FieldSpecifier
						// path.
						var item = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
						BaseGridNode grid = base.GetParent<BaseGridNode>();
						if (grid != null)
						{
							return $"&{grid.GetVariableNameFromId("SDTVariable")}.CurrentItem.{item.Name}";
						}
						break;
				}
				return string.Empty;
            }
        }

		/// <summary>
		/// Like ValueExpression but without the "&amp;" prefix. The SDT source always gives an
		/// empty string here.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
					case DynamicLayoutVariableSourceEnum.Variable:
						return this.VariableName;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Fixed grid-item answers: the item is read-only and takes part in no aggregation.
		/// </summary>
		public bool Readonly => true;

		public string AggregationVariableName => null;

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation() => IncludeAggregation_Enum.None;

		public override int GetHelpPageId() => 20899;

		/// <summary>
		/// Explicit interface members forward to this node's own InternalName and to the base
		/// IsValid.
		/// </summary>
		string IGridItem.InternalName
		{
			get
			{
				return this.InternalName;
			}
		}

        bool IValidateNode.IsValid() => base.IsValid();
    }
}
