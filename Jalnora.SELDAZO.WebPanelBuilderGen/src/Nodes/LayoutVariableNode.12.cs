/*
 * Represents one variable slot of a layout definition inside the web panel designer, bound to a
 * variable, an attribute or an SDT field depending on Source. Every property is stored in the
 * node's property bag through GetPropertyValue and SetPropertyValue. GetDefaultValue and
 * IsVisibleProperty supply defaults and property-grid visibility, and InternalValidateData checks
 * the binding. The node is tied to its slot by matching LayoutSlotName against the InternalName of
 * the layout definition's children. ApplyTransformation, ApplyTransformationToHtmlForm and
 * AddControlsToTransformationMap use that slot definition to rewrite or remove the slot's XML
 * nodes and fill the name maps. GetVariables yields the variables the panel must declare for this
 * node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Reflection;
using System.Windows.Forms;

using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Language;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Core.Objects.CodeEditor;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using System.Xml.XPath;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.NotVisible, "{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Table, ControlVisibilityType_Enum.NotVisible, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NotVisible, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NotVisible, "S_{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.Unknown, ControlVisibilityType_Enum.NotVisible, "SDTLayoutVariable_{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the tree caption from a source-dependent name and the slot. For example, Source
		/// SDT with SDT "Order", FieldSpecifier "Lines.Qty" and slot "Amount" gives
		/// "Order.Lines.Qty (Amount)". An excluded node gives "Not Included (Amount)", and an empty
		/// slot name replaces the bracket with "(Invisible)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string name;
				if (this.Include)
				{
					switch (this.Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (this.Attribute != null)
							{
								name = this.Attribute.GetName(FormDesignerPart.Model);
							}
							else
							{
								name = "Attribute";
							}
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							{
								// Falls back to the base caption when the SDT reference, its
								// resolved name or the field specifier is missing, so a
								// half-configured SDT binding still shows a caption.
								if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(this.FieldSpecifier))
								{
									name = base.InternalCaption;
								}
								else
								{
									name = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), this.FieldSpecifier);
								}
							}
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
						default:
							name = this.InternalName;
							break;
					}
				}
				else
				{
					name = "Not Included";
				}
				if (!string.IsNullOrEmpty(this.LayoutSlotName))
				{
					return string.Format("{0} ({1})", name, LayoutSlotName);
				}
				else
				{
					return string.Format("{0} (Invisible)", name);
				}
			}
		}

		/// <summary>
		/// SDT bindings always show the SDT icon. Attribute and variable bindings switch to the
		/// NOT_INCLUDED_* keys declared in the IconDef attributes when the node has no slot or will
		/// be left out of the layout.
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
						if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
						{
							return "Attribute";
						}
						else
						{
							return "NOT_INCLUDED_ATT";
						}
					default:
						if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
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
		/// <summary>
		/// Read-only link to the slot definition with the same InternalName. While it is empty, the
		/// transformation and map methods do nothing for this node.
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
		/// Only meaningful for optional slots. IsVisibleProperty hides it when the matching slot
		/// definition exists and is not optional.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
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

		/// <summary>
		/// Written into each matched layout node as its labelCaption, and its default is recomputed
		/// from the bound attribute or variable when the parent changes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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
		/// Chooses which property group is active: Attribute, the SDT/Field/FieldSpecifier trio, or
		/// BasedOn with the load flags. Most source-dependent members switch on it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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

		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver("")]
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

		/// <summary>
		/// Defaults from the enclosing content node or grid through GetParentSDTAndLevel, and is
		/// read-only, so it follows the parent rather than being picked by hand.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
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
		[BaseDesignerNodeVisibleResolver("Source")]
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
		/// Dotted path to the SDT item. It defaults from Field plus the parent's level path (see
		/// GetDefaultValue), and GetFieldSpecifier and CommonHelpers.GetSDTItem resolve items
		/// against it.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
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

		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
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

		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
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

		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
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

		/// <summary>
		/// Contributes no extra grid-control properties.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{ return new Dictionary<string, object>(); }

		/// <summary>
		/// Needs a BaseGridNode ancestor that asks for new row selection and a data type that
		/// EDBTypeHelper accepts for selection. DataType resolves through TypeInfo, so the binding
		/// must already resolve.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode gridNode = this.GetParent<BaseGridNode>();
				if (gridNode != null && gridNode.ShouldGenerateNewRowSelection())
				{
					return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType);
				}
				return false;
			}
		}

		/// <summary>
		/// Resolves the name registered under the RowSelectionVariable id in the class's
		/// VariableDef attributes.
		/// </summary>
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

		/// <summary>
		/// Decides property-grid visibility from Source: each source-specific group shows only for
		/// its own source, and any property not listed stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Attribute":
					return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "FieldSpecifier":
				case "SDT":
				case "Field":
					return this.Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Include":
					// Finds the slot definition whose InternalName equals LayoutSlotName. Include
					// stays visible when no definition matches, so an unmatched slot can still be
					// toggled.
					LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
					if (variableNode == null)
						return true;
					return variableNode.Optional ? true : false;
				case "SelectedKey":
					// The selection-key flag only makes sense inside a grid, so it is shown only
					// when a BaseGridNode ancestor exists.
					BaseGridNode parent = GetParent<BaseGridNode>();
					return parent != null ? true : false;
				case "BasedOn":
				case "VariableName":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;
			}
			return true;
		}

		/// <summary>
		/// Returns true when it supplied a default in value; unknown properties return false with
		/// value null. For LoadFromAttribute and LoadFromDataProvider the boxed bool is never null,
		/// so those cases always return true, even when the computed value is false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					return value != null;
				case "LoadFromAttribute":
					BaseGridNode gridNode = GetParent<BaseGridNode>();
					value = gridNode != null && gridNode.BaseTrn != null;
					return value != null;
				case "SDT":
					// Only the SDT reference is needed here; the level path is discarded.
					value = GetParentSDTAndLevel(this, out _);
					return value != null;
				case "FieldSpecifier":
					{
						string levelSDT;
						GetParentSDTAndLevel(this, out levelSDT);
						if (string.IsNullOrEmpty(levelSDT))
						{
							value = Field;
						}

						else
						{
							value = string.Format("{0}.{1}", levelSDT, Field);
						}
						return value != null;
					}
				case "LoadFromDataProvider":
					BaseGridNode gridNode1 = GetParent<BaseGridNode>();
					value = gridNode1 != null && gridNode1.DataProvider != null;
					return value != null;
				// SDT bindings get no description default: value stays null and the method returns
				// false.
				case "Description":
					DynamicLayoutVariableSourceEnum layoutVariableSource = this.Source;
					if (layoutVariableSource == DynamicLayoutVariableSourceEnum.Attribute)
					{
						value = GetDefaultDescriptionForAttribute(properties);
					}
					else if (layoutVariableSource == DynamicLayoutVariableSourceEnum.Variable)
					{
						value = GetDefaultDescriptionForVariable(properties);
					}
					return value != null;
				// Defaults to true only when the related attribute is found by name among the
				// primary key of the related transaction's root level. In every other case value
				// stays null and false is returned, so no default is applied.
				case "SelectedKey":
					Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
					Transaction relatedTransaction = GetRelatedTransaction();
					if (relatedAtt != null && relatedTransaction != null)
					{
						TransactionAttribute keyAttribute = relatedTransaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name);
						if (keyAttribute != null)
						{
							value = true;
						}
					}
					return value != null;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Uses the nearest LayoutGridNode ancestor's base transaction, and returns null outside
		/// such a grid or when the grid has none.
		/// </summary>
		public Transaction GetRelatedTransaction()
		{
			LayoutGridNode gridNode = GetParent<LayoutGridNode>();

			if (gridNode != null && gridNode.BaseTrn != null)
			{
				return gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
			}

			return null;
		}

		/// <summary>
		/// Gives the attribute behind the binding: the attribute itself, or the attribute a
		/// variable is based on. SDT sources and domain-based variables yield null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
					{
						return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
					}
					break;
			}
			return null;
		}

		/// <summary>
		/// Reads the Attribute value from the supplied property bag rather than from the node, so
		/// the default reflects the values being edited. Without an attribute it falls back to the
		/// singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			object desc;
			KBObjectReference reference = properties.GetPropertyValue<KBObjectReference>("Attribute");

			if (reference != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = reference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				desc = LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), attribute, true);
			}
			else
			{
				desc = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
			return desc;
		}

		/// <summary>
		/// Attribute-based variables reuse the attribute's description. Otherwise the singular
		/// InternalName is split at lower-to-upper case boundaries; for example, "OrderLine"
		/// becomes "Order Line". An empty name gives an empty description.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object desc;
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
				desc = LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), attribute, true);
			}
			else
			{
				desc = string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")) ?
					string.Empty : Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", "$1 $2");
			}
			return desc;
		}

		/// <summary>
		/// Validation of this node consists only of checking its data source binding.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			return this.ValidateDataSource(output);
		}

		/// <summary>
		/// Reports at most one error, for the first missing piece of the active source, and returns
		/// false on it.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool validateSource = true;
			// An excluded node skips validation only when its slot definition is optional; an
			// excluded mandatory slot is still checked.
			if (!this.Include)
			{
				LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				validateSource = !variableNode.Optional;
			}
			if (!validateSource)
			{
				return true;
			}
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					{
						if (this.BasedOn == null)
						{
							output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
														new FormDesignerPosition(this)));
							return false;

						}
						// The generated variable name may hold only ASCII letters, digits and
						// underscores, and the + quantifier rejects an empty name.
						if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
						{
							output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
														new FormDesignerPosition(this)));
							return false;
						}
						break;
					}
				case DynamicLayoutVariableSourceEnum.SDT:
					{
						if (string.IsNullOrEmpty(this.FieldSpecifier))
						{
							output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
														new FormDesignerPosition(this)));
							return false;

						}
						break;
					}
				case DynamicLayoutVariableSourceEnum.Attribute:
					{
						if (this.Attribute == null)
						{
							output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
														new FormDesignerPosition(this)));
							return false;

						}
						break;
					}
			}
			return true;
		}

		/// <summary>
		/// Rewrites the layout XML nodes that the slot definition's XPath matches, or removes them
		/// when the slot is optional and this node is excluded.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				if (varDefinition.Optional && !this.Include)
				{
					// Matches are copied into a list before removal so the selected node set is
					// not changed while it is being enumerated.
					List<XmlNode> nodesToAppendAfter = new List<XmlNode>();

					foreach (XmlNode currentNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
					{
						nodesToAppendAfter.Add(currentNode);
					}

					foreach (XmlNode node in nodesToAppendAfter)
					{
						node.ParentNode.RemoveChild(node);
					}

					return;
				}

				foreach (XmlNode currentNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					// Each matched node must already have an "attribute" XML attribute, because
					// the indexer result is used directly. The binding string comes from
					// GetAttributeValue.
					currentNode.Attributes["attribute"].Value = GetAttributeValue();

					// labelCaption is created when absent and overwritten when present, so the
					// caption always follows Description.
					if (currentNode.Attributes["labelCaption"] == null)
					{
						XmlAttribute attr = xml.OwnerDocument.CreateAttribute("labelCaption");
						attr.Value = Description;
						currentNode.Attributes.Append(attr);
					}
					else
					{
						currentNode.Attributes["labelCaption"].Value = Description;
					}
					// Columns inside a grid are always emitted read-only.
					if (this.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(currentNode, "readonly", true.ToString());
					}
					// SDT bindings also get the SDTControlName control name. Inside a grid the
					// field specifier is the resolved path from GetFieldSpecifier, which adds
					// Item(0) for collection levels; outside a grid the stored FieldSpecifier is
					// used as is.
					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(currentNode, "controlName", this.GetControlNameFromId("SDTControlName"));
						if (this.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(currentNode, "fieldSpecifier", this.GetFieldSpecifier());
						}
						else
						{
							WebLayoutHelper.SetProperty(currentNode, "fieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
		}

		/// <summary>
		/// Same procedure as ApplyTransformation, but it matches with the slot's HTML XPath, writes
		/// the binding to AttID, uses capitalized property names and sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				if (varDefinition.Optional && !this.Include)
				{
					List<XmlNode> nodesToAppendAfter = new List<XmlNode>();

					foreach (XmlNode currentNode in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
					{
						nodesToAppendAfter.Add(currentNode);
					}

					foreach (XmlNode node in nodesToAppendAfter)
					{
						node.ParentNode.RemoveChild(node);
					}

					return;
				}

				foreach (XmlNode currentNode in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
				{
					currentNode.Attributes["AttID"].Value = GetAttributeValue();
					if (Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(currentNode, "ReadOnly", "True");
					}
					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(currentNode, "ControlName", this.GetControlNameFromId("SDTControlName"));
						if (Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(currentNode, "FieldSpecifier", this.GetFieldSpecifier());
						}
						else
						{
							WebLayoutHelper.SetProperty(currentNode, "FieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the binding string: "&amp;" plus the variable name, the bare attribute name, or
		/// "&amp;" plus the enclosing SDT variable name. For example, a variable named Price gives
		/// "&amp;Price". Any other source throws NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{

			string sanitizedAttributeValue;

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					sanitizedAttributeValue = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					sanitizedAttributeValue = this.Attribute.GetName(this.FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					BaseDesignerNode parenSDTNode = CommonHelpers.GetParentSDTNode(this);
					sanitizedAttributeValue = "&" + GetVariableSDT(parenSDTNode);
					break;
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}
			return sanitizedAttributeValue;
		}

		/// <summary>
		/// Get the SDT variable to bind in Layout
		/// </summary>
		/// <param name="baseDesignerNode"></param>
		/// <returns></returns>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			// A BaseGridNode supplies its grid SDT variable name; any other node is cast to
			// LayoutContentNode and asked for its SDT variable name.
			if (baseDesignerNode is BaseGridNode)
				return (baseDesignerNode as BaseGridNode).GridSDTVariableName();

			return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
		}

		/// <summary>
		/// Maps the slot definition's own placeholder variable, "&amp;" plus its Variable name, to
		/// this node's real expression. Dictionary.Add throws on a duplicate key, so each slot must
		/// be added only once per map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{

				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				// Mirrors the removal rule in ApplyTransformation: optional slots that are
				// excluded contribute no mapping.
				if (!varDefinition.Optional || this.Include)
				{
					if (this.Source == DynamicLayoutVariableSourceEnum.Variable ||
						this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), this.GetAttributeValue());
					}

					else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
						string parentSdtVariableName = "&" + this.GetVariableSDT(parentSDTNode);

						// The grandparent is tested here rather than the parent. Inside a grid the
						// field is reached through the current row, for example
						// "&Orders.CurrentItem.Qty"; elsewhere it is "&Orders.Qty".
						if (this.Parent.Parent is BaseGridNode)
						{
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), parentSdtVariableName + ".CurrentItem." + this.FieldSpecifier);
						}
						else
						{
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), parentSdtVariableName + "." + this.FieldSpecifier);
						}

						// Only SDT bindings map the placeholder to a control name, the one
						// registered under SDTControlName.
						varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		/// <summary>
		/// A lazy iterator, so nothing is created until the caller enumerates it. It yields up to
		/// three variables, tagged with the VariableDef ids so the generator can name them. Only
		/// the Variable source yields the main variable, because attribute and SDT sources bind to
		/// existing objects.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			LayoutVariableNode variableNode = this;
			if (variableNode.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
				variableNode.DefineVariableBasedOnBasedOnReference(variable);
				yield return new FormVariable(variable, "Variable");
			}
			// The row-selection variable takes its type from whichever source the node uses.
			if (variableNode.GenerateRowSelectionVariable)
			{
				Genexus.Common.Variable rowSelection = new Genexus.Common.Variable(varPart);
				switch (variableNode.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						rowSelection.AttributeBasedOn = KBObject.Get(variableNode.FormDesignerPart.Model, variableNode.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						variableNode.DefineVariableBasedOnBasedOnReference(rowSelection);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						variableNode.DefineVariableBasedOnBasedOnSDTITem(rowSelection);
						break;
				}
				yield return new FormVariable(rowSelection, "RowSelectionVariable");
			}
			// A summary variable is produced only when the parent grid lists this item in its
			// summary.
			BaseGridNode grid = variableNode.GetParent<BaseGridNode>();
			if (grid != null && grid.ContainsGridItemInSummary(variableNode))
			{
				Genexus.Common.Variable aggregationVariable = new Genexus.Common.Variable(varPart);
				switch (variableNode.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						aggregationVariable.AttributeBasedOn = KBObject.Get(variableNode.FormDesignerPart.Model, variableNode.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						variableNode.DefineVariableBasedOnBasedOnReference(aggregationVariable);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						variableNode.DefineVariableBasedOnBasedOnSDTITem(aggregationVariable);
						break;
				}
				yield return new FormVariable(aggregationVariable, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// BasedOn must be non-null here. Any type other than Domain is treated as an attribute,
		/// and the as-cast leaves the base null when the fetched object is not of that type.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Genexus.Common.Variable var)
		{
			if (BasedOn.BasedOn == BasedOnType.Domain)
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			else
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
		}

		/// <summary>
		/// Types the variable from the SDT item that FieldSpecifier points to within the node's
		/// SDT.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Genexus.Common.Variable var)
		{
			var sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier) as Genexus.Common.Parts.SDT.SDTItem;
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}

		#region Grid Col Filters

		/// <summary>
		/// Lets the slot definition pick an attribute from the data source candidates, then stores
		/// it in the property that matches Source. The load flags are only ever set to true here,
		/// never cleared.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt,
											List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute selectedAttribute;
			bool isKeyAttribute;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out selectedAttribute, out isKeyAttribute);

			if (selectedAttribute != null)
			{
				// The chosen attribute name also becomes the node's candidate internal name.
				CandidateInternalName = selectedAttribute.Name;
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

				if (isKeyAttribute)
				{
					SelectedKey = true;
				}
			}

			BaseGridNode gridNode = GetParent<BaseGridNode>();

			if (gridNode != null)
			{
				if (gridNode.BaseTrn != null)
				{
					this.LoadFromAttribute = true;
				}
				if (gridNode.DataProvider != null)
				{
					LoadFromDataProvider = true;
				}
			}
		}

		/// <summary>
		/// Name of the control registered under the ColumnsFilterSection ControlDef.
		/// </summary>
		public string GetColumnFiltersSectionControlName()
		{
			return GetControlNameFromId("ColumnsFilterSection");
		}

		#endregion
		public string GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		/// <summary>
		/// True when the node is included or its slot is mandatory. The lookup expects a slot
		/// definition that matches LayoutSlotName.
		/// </summary>
		private bool WillBeIncluded()
		{
			return this.Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional;
		}

		/// <summary>
		/// A parent content node based on an SDT wins, with an empty level path. Otherwise the
		/// grandparent grid's GridSDT and LevelGridSDT are used. Without such a grid the result is
		/// null and levelSDT is null.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent != null)
			{
				LayoutContentNode contentNode = node.Parent as LayoutContentNode;
				if (contentNode.BasedOnSDT != null)
				{
					levelSDT = string.Empty;
					return contentNode.BasedOnSDT;
				}

				BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
				levelSDT = gridNode?.LevelGridSDT;
				if (gridNode != null)
				{
					return gridNode.GridSDT;
				}
				return null;
			}
			levelSDT = string.Empty;
			return null;
		}

		/// <summary>
		/// Returns null when the reference is null, does not resolve, or resolves to something
		/// other than an SDT.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject kbObject = objref.GetKBObject(this.FormDesignerPart.Model);
				if (kbObject != null && kbObject is Jalnora.Genexus.Common.Objects.SDT)
				{
					return (Jalnora.Genexus.Common.Objects.SDT)kbObject;
				}
			}

			return null;
		}

		/// <summary>
		/// Walks the SDT structure along the dotted FieldSpecifier, matching names
		/// case-insensitively and inserting "Item(0)." when entering each collection level. For
		/// example, "Lines.Qty" with a plain root and a collection "Lines" gives
		/// "Lines.Item(0).Qty". A name that is not found throws WebPanelDesignerException.
		/// </summary>
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(this.SDT);
			SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();

			string[] names = FieldSpecifier.Split('.');

			StringBuilder completeItemName = new StringBuilder();

			int j = 0;

			ISDTStructureItem item = structure.Root as ISDTStructureItem;

			for (int i = 0; i <= names.Length - 1; i++)
			{
				SDTLevel level = item as Jalnora.Genexus.Common.Parts.SDT.SDTLevel;
				if (level != null)
				{
					string name = names[i];

					if (i > 0) completeItemName.Append(".");

					if (level.IsCollection)
					{
						completeItemName.Append("Item(0)." + name);

					}
					else
					{
						completeItemName.Append(name);
					}

					IEnumerable<IStructureItem> currentLevelItems = level.Items.Where(it => it.Name.ToLowerInvariant() == name.ToLowerInvariant());

					if (currentLevelItems.Count() <= 0)
					{
						throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, name, sdt.Name));
					}

					item = currentLevelItems.ElementAt(0) as ISDTStructureItem;
					j = i;
					continue;
				}
				// Reaching a non-level item stops the walk, which leaves any remaining path names
				// unconsumed.
				break;
			}

			// A path that ends on a level rather than a field item returns null, as does a path
			// that stopped before its last name (j records the last consumed index).
			if (item is SDTLevel)
				return null;

			if (j == names.Length - 1)
				return completeItemName.ToString();

			return null;

		}

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		/// <summary>
		/// Grid columns use the "Attribute_Grid" theme class from the panel's model.
		/// </summary>
		public ClassType Theme
		{
			get 
			{
				return new ClassType(FormDesignerPart.Model, "Attribute_Grid");
			}
		}

		/// <summary>
		/// Always visible at every screen size.
		/// </summary>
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

		/// <summary>
		/// Never added to the selected-items grid, and it has no selected or key variable names.
		/// </summary>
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
		/// True only for a variable based on an attribute whose LoadFromAttribute flag is set.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute;
		}

		public string VariableName
		{
			get
			{
				return this.GetVariableNameFromId("Variable");
			}
		}

		/// <summary>
		/// Emits the Load event assignment for this column. In a data-provider grid with
		/// LoadFromDataProvider, the variable Price and a DataProviderSdtItem variable Item give
		/// "&amp;Price = &amp;Item.Price". Otherwise, a non-SDT variable based on an attribute
		/// Price with LoadFromAttribute gives "&amp;Price = Price". SDT sources emit nothing.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine("&" + this.GetVariableNameFromId("Variable") + " = &" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + this.GetVariableNameFromId("Variable"));
			}
			else if (Source != DynamicLayoutVariableSourceEnum.SDT)
			{
				if (IsBasedOnAttribute() && LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
				{
					KBObjectReference reference = new KBObjectReference(this.BasedOn.ObjKey);
					sb.AppendLine("&" + VariableName + " = " + reference.GetName(this.FormDesignerPart.Model));
				}
			}
		}

		public bool IsBasedOnAttribute()
		{
			return this.AttributeBasedOn() != null;
		}

		/// <summary>
		/// Returns the attribute key only when BasedOn exists and points at an attribute; otherwise
		/// null, which IsBasedOnAttribute relies on.
		/// </summary>
		public EntityKey AttributeBasedOn()
		{
			if (this.BasedOn?.BasedOn != BasedOnType.Attribute)
				return null;
			else
				return this.BasedOn.ObjKey;
		}

		public Jalnora.Genexus.Common.eDBType DataType
		{
			get
			{
				return this.TypeInfo.Type;
			}
		}

		/// <summary>
		/// The typed object behind the binding: the attribute, the BasedOn target, or the SDT item
		/// named by FieldSpecifier. Any source other than Attribute or Variable is resolved as an
		/// SDT item.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					case DynamicLayoutVariableSourceEnum.Variable:
						return this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
					default:
						return CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier) as Genexus.Common.Parts.SDT.SDTItem;
				}
			}
		}

		/// <summary>
		/// The expression that reads the column's value. For SDT sources it uses the grid's
		/// SDTVariable and only the item's own name, such as "&amp;Orders.CurrentItem.Qty", and it
		/// is empty outside a grid.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
					case DynamicLayoutVariableSourceEnum.Variable:
						return "&" + this.VariableName;
					default:
						Jalnora.Genexus.Common.Parts.SDT.SDTItem item = CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier) as Jalnora.Genexus.Common.Parts.SDT.SDTItem;
						BaseGridNode gridNode = this.GetParent<BaseGridNode>();
						if (gridNode == null)
						{
							return string.Empty;
						}
						var result = "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + item.Name;

						return result;
				}
			}
		}

		/// <summary>
		/// Like ValueExpression, but without the "&amp;" prefix for variables and empty for SDT
		/// sources.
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
					default:
						return string.Empty;
				}
			}
		}

		/// <summary>
		/// Columns from this node are always read-only and carry no aggregation.
		/// </summary>
		public bool Readonly
		{
			get
			{
				return true;
			}
		}

		public string AggregationVariableName
		{
			get
			{
				return null;
			}
		}

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.None;
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// Explicit interface implementations that forward to the node's own InternalName and
		/// IsValid.
		/// </summary>
		string IGridItem.InternalName
		{
			get
			{
				return (string)this.InternalName;
			}
		}

		#region IValidateNode Members

		bool IValidateNode.IsValid()
		{
			return IsValid();
		}

		#endregion
	}
}
