/*
 * Binds one named slot of a layout definition to a data source, which is a variable, an attribute
 * or a field of an SDT. It then uses that binding to rewrite the layout XML and the HTML form, to
 * fill name-replacement maps and to generate variables. Every property is stored by name through
 * GetPropertyValue/SetPropertyValue, and GetDefaultValue and IsVisibleProperty decide defaults and
 * visibility by property name. The slot is found by matching LayoutSlotName against the
 * InternalName of the layout definition's children. Include combined with that slot's Optional
 * flag decides whether the slot's markup is removed or rewritten. When a BaseGridNode is found
 * above the node, it also supplies row-selection and summary variables, load-event code, type
 * information and value expressions.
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
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared by these attributes ("Variable", "SelectionSummaryVariable",
	/// "RowSelectionVariable", "SDTControlName") are the ones later passed to GetVariableNameFromId
	/// and GetControlNameFromId. The icon keys are the names ImageName returns.
	/// </summary>
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[VariableDef("Variable", VariableVisibilityType_Enum.EditVarToBasedOn, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.EditVarToBasedOn, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.EditVarToBasedOn, "S_{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.LabelText, ControlVisibilityType_Enum.EditProperties, "SDTLayoutVariable_{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons),
		CaptionProperties = "LayoutSlotName:InternalName"
		, ImageProperties = "Source:Include"
		, InternalNameVisible = true)]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// The caption is built from the source and then suffixed with the slot. For example, an
		/// included node with attribute CustomerName in slot "Name" shows "CustomerName (Name)",
		/// and an excluded node with an empty slot shows "Not Included (Invisible)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption;
				if (!Include)
					caption = "Not Included";
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
								caption = Attribute.GetName(this.FormDesignerPart.Model);
							else
								caption = "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// The SDT case needs both an SDT name and a FieldSpecifier to show
							// "Sdt.Field". If either is missing it falls back to the base caption.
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
				if (!string.IsNullOrEmpty(LayoutSlotName))
					return caption + " (" + LayoutSlotName + ")";
				else
					return caption + " (Invisible)";
			}
		}

		/// <summary>
		/// SDT nodes always use the SDT icon, even when excluded. Attribute and variable nodes
		/// switch to their "not included" icon when WillBeIncluded is false or the node has no
		/// slot.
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
		/// An empty slot name means the node is bound to no slot, so ApplyTransformation,
		/// ApplyTransformationToHtmlForm and AddControlsToTransformationMap leave it out entirely.
		/// </summary>
		[ReadOnly(true)]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Defaults to true. IsVisibleProperty shows it only when the matching slot is Optional or
		/// when no matching slot is found.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]		
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Selects which property group is visible: SDT/Field/FieldSpecifier, BasedOn/LoadFrom*, or
		/// Attribute. Its default comes from the parent layout's DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set
			{
				SetPropertyValue("Source", value);
			}
		}

		/// <summary>
		/// GetDefaultValue defaults this to true only when the related attribute is part of the
		/// primary key of the grid's base transaction.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set
			{
				SetPropertyValue("SelectedKey", value);
			}
		}

		[Category("SDT Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set
			{
				SetPropertyValue("SDT", value);
			}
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
		/// The default is the parent's SDT level joined to Field. For example, level "Lines" with
		/// Field "Price" gives "Lines.Price", and no level gives just "Price".
		/// </summary>
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		/// <summary>
		/// Types the generated variable for the Variable source. When it points to an attribute, it
		/// also feeds GetRelatedAttribute, ShouldLoadFromAttribute and the load-event code.
		/// </summary>
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set
			{
				SetPropertyValue("BasedOn", value);
			}
		}

		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]		
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]		
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[Category("Attribute Definition")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set
			{
				SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// Returns a new empty dictionary on every call, so this node adds no extra grid-control
		/// properties.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// Returns false when no grid is found above the node, when the grid asks for no new row
		/// selection, or when the data type cannot be selected. The short-circuit keeps DataType,
		/// which resolves the source object, from being read without a grid. Otherwise the grid's
		/// HasMultirrow answer is used and its three out values are discarded.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode parent = GetParent<BaseGridNode>();
				if (parent == null || !parent.ShouldGenerateNewRowSelection() || EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType))
					return false;
				bool first, second, third;
				return parent.HasMultirrow(out first, out second, out third);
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

		/// <summary>
		/// Answers visibility per property name, so it must list every property that depends on
		/// Source. Unlisted names are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "LayoutSlotName":
				case "Source":
					return true;
				case "Field":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "FieldSpecifier":
				case "SDT":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "VariableName":
				case "BasedOn":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SelectedKey":
					return (gridNode != null);
				case "Include":
					// Looks up this node's slot in the parent layout's definition. A slot that is
					// not found keeps Include visible, and a found slot shows Include only when it
					// is Optional.
					LayoutDefinitionVariableNode node = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
					if (node == null)
						return true;
					return node.Optional;
				default:
					return true;
			}

		}

		/// <summary>
		/// Returns true when a default was produced (value is not null), the same as the per-case
		/// "return value != null".
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Starting from null means any property not handled below reports no default.
			value = null;
			switch (propertyName)
			{
				case "LoadFromAttribute":
					{
						BaseGridNode gridNode = this.GetParent<BaseGridNode>();
						// The result is a boxed bool and never null, so a default is always
						// reported. It is false when no grid or no data provider is found. The
						// next case works the same way.
						value = gridNode != null && gridNode.DataProvider != null;
						return value != null;
					}
				case "LoadFromDataProvider":
					{
						BaseGridNode gridNode = this.GetParent<BaseGridNode>();
						value = gridNode != null && gridNode.DataProvider != null;
						return value != null;
					}
				case "SelectedKey":
					{						
						// value stays null unless the related attribute is in the transaction's
						// primary key. So a non-key attribute yields no default rather than false.
						LayoutGridNode gridNode = this.GetParent<LayoutGridNode>();
						var relatedAtt = this.GetRelatedAttribute();
						if (relatedAtt != null && gridNode != null && gridNode.BaseTrn != null)
						{
							var trn = gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
							if (((TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
								value = true;
						}
						return value != null;
					}
				case "Description":
					{
						var source = this.Source;
						// An SDT source leaves value null, so it gets no default description.
						if (source == DynamicLayoutVariableSourceEnum.Attribute)
							value = this.GetDefaultDescriptionForAttribute(properties);
						else if (source == DynamicLayoutVariableSourceEnum.Variable)
							value = this.GetDefaultDescriptionForVariable(properties);
						break;
					}
				case "FieldSpecifier":
					{
						string parentSDTSpecifier = string.Empty;
						this.GetParentSDTAndLevel(this, out parentSDTSpecifier);
						// If Field is null and there is no level, value is null and no default is
						// reported.
						value = !string.IsNullOrEmpty(parentSDTSpecifier) ? parentSDTSpecifier + "." + this.Field : this.Field;
						return value != null;
					}
				case "SDT":
					{
						string levelSDT;
						// Only the SDT reference is the default. The level returned alongside it
						// is used by the FieldSpecifier case instead.
						value = this.GetParentSDTAndLevel(this, out levelSDT);
						return value != null;
					}
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
			}

			return value != null;
		}

		/// <summary>
		/// Finds the attribute behind the node: the referenced attribute for the Attribute source,
		/// or the BasedOn attribute for a Variable based on an attribute. It returns null for
		/// domain-based variables, for SDT sources and for unset references.
		/// </summary>
		private Attribute GetRelatedAttribute()
		{
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (this.Attribute == null)
						break;
					return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn == null)
						break;
					if (this.BasedOn.BasedOn == BasedOnType.Attribute)
						return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
					break;

			}

			return null;
		}

		/// <summary>
		/// Reads from the property bag passed in rather than from this node's own properties, so
		/// the default reflects the values being evaluated. With no attribute, it falls back to the
		/// singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			var att = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (att != null)
				return (att.GetKBObject(this.FormDesignerPart.Model) as Attribute).ContextualTitleProperty;

			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// Prefers the based-on attribute's contextual title. Otherwise it singularises
		/// InternalName and inserts a space between each lowercase letter followed by an uppercase
		/// one, so a singular form "OrderDate" becomes "Order Date". An empty name gives an empty
		/// string, so a Variable source always reports a default.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
				value = ((Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			else
				value = string.Empty;
			return value;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// An excluded node skips validation only when its slot is Optional; a required slot is
		/// validated even if Include is false. Checking stops at the first error, which names the
		/// slot and the parent's caption and points at this node.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool mustBeValidated = true;
			if (!Include)
				mustBeValidated = !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;

			if (!mustBeValidated)
				return true;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// The name must be one or more letters, digits or underscores. For example,
					// "Order_Date2" passes and "Order-Date" fails.
					if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (this.Attribute == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				// For the SDT source only a non-empty FieldSpecifier is required here.
				case DynamicLayoutVariableSourceEnum.SDT:
					if (String.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Rewrites the layout XML nodes matched by the slot's XPath. A node with no slot leaves
		/// the XML untouched.
		/// </summary>
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
				return;

			LayoutNodes.LayoutDefinitionVariableNode varDefinition = (LayoutNodes.LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			// For an optional, excluded slot, every match is collected into a list before anything
			// is removed. This keeps the removals from changing the node list being enumerated.
			if (varDefinition.Optional && !this.Include)
			{
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(node);
				}
				foreach (XmlNode node in nodesToRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}

			foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
			{
				// Each match points to this node's source, and its labelCaption attribute is
				// created if missing before Description is written into it.
				node.Attributes["attribute"].Value = this.GetAttributeValue();
				if (node.Attributes["labelCaption"] == null)
				{
					XmlAttribute attLabelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
					node.Attributes.Append(attLabelCaption);
				}
				node.Attributes["labelCaption"].Value = this.Description;

				// Inside a grid (the parent's parent), the control is made read-only. SDT fields
				// there use the indexed path from GetFieldSpecifier, and elsewhere they use
				// FieldSpecifier as written.
				if (this.Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
				}
				if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("SDTControlName"));
					if (this.Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(node, "fieldSpecifier", GetFieldSpecifier());
					}
					else
					{
						WebLayoutHelper.SetProperty(node, "fieldSpecifier", FieldSpecifier);
					}
				}
			}
		}

		/// <summary>
		/// Same steps as ApplyTransformation, but for the HTML form. It uses the HTML XPath and the
		/// property names AttID, ReadOnly, ControlName and FieldSpecifier, and it sets no label
		/// caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
				return;

			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (varDefinition.Optional && !this.Include)
			{
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
				{
					nodesToRemove.Add(node);
				}
				foreach (XmlNode node in nodesToRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}

			foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
			{
				node.Attributes["AttID"].Value = this.GetAttributeValue();
				if (this.Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
				}
				if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(node, "ControlName", this.GetControlNameFromId("SDTControlName"));
					if (this.Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(node, "FieldSpecifier", GetFieldSpecifier());
					}
					else
					{
						WebLayoutHelper.SetProperty(node, "FieldSpecifier", FieldSpecifier);
					}
				}
			}
		}

		/// <summary>
		/// Variable gives "&amp;" plus the variable name (for example "&amp;Price"), and Attribute
		/// gives the bare attribute name. SDT gives "&amp;" plus the SDT variable of the nearest
		/// node that owns the SDT. Any other source throws NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
			string value;
			DynamicLayoutVariableSourceEnum sourceType = this.Source;

			switch (sourceType)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					value = "&" + this.GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					value = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					BaseDesignerNode baseDesignerNode = CommonHelpers.GetParentSDTNode(this);
					value = "&" + GetVariableSDT(baseDesignerNode);
					break;
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}
			return value;
		}

		/// <summary>
		/// A grid supplies its grid SDT variable name. Any other node is treated as a
		/// LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode node = baseDesignerNode as BaseGridNode;
				return node.GridSDTVariableName();
			}
			else
			{
				return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
			}
		}

		/// <summary>
		/// Maps the slot's own variable name from the layout definition, prefixed with "&amp;", to
		/// what should replace it. Dictionary.Add throws on a duplicate key, so each slot variable
		/// may be added only once per map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap,
			Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (!varDefinition.Optional || this.Include)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
					}
					else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
						string variableName = "&" + GetVariableSDT(parentSDTNode);
						if (this.Parent.Parent is BaseGridNode)
						{
							// For an SDT variable "&Orders" and FieldSpecifier "Total", a grid
							// gives "&Orders.CurrentItem.Total". Outside a grid it gives
							// "&Orders.Total".
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), variableName + ".CurrentItem." + this.FieldSpecifier);							
						}
						else
						{
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), variableName + "." + this.FieldSpecifier);													
						}
						// An SDT-bound slot variable is also mapped to this node's SDT control
						// name.
						varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		#region Implementation of IVariablesGenerator
		/// <summary>
		/// Produces zero to three variables lazily as the sequence is enumerated. The main variable
		/// is produced only for the Variable source, a row-selection variable when
		/// GenerateRowSelectionVariable is true, and a summary variable when the grid lists this
		/// item in its summary. Each extra variable is typed like the source, and each tag matches
		/// a VariableDef id.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable var = new Variable(varPart);
				this.DefineVariableBasedOnBasedOnReference(var);
				yield return new FormVariable(var, "Variable");
			}
			if (this.GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varPart);
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					rowSelectionVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{					
					this.DefineVariableBasedOnBasedOnReference(rowSelectionVariable);
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					this.DefineVariableBasedOnBasedOnSDTITem(rowSelectionVariable);
				}
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}
			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid != null && grid.ContainsGridItemInSummary(this))
			{
				Variable selectionSummaryVariable = new Variable(varPart);
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					selectionSummaryVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					this.DefineVariableBasedOnBasedOnReference(selectionSummaryVariable);
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					this.DefineVariableBasedOnBasedOnSDTITem(selectionSummaryVariable);
				}
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Needs a non-null BasedOn. A domain sets DomainBasedOn, and every other kind is resolved
		/// as an attribute.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
			}
		}

		/// <summary>
		/// Types the variable from the SDT item found by following FieldSpecifier inside the
		/// referenced SDT.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}

		#endregion

		/// <summary>
		/// The layout definition chooses the attribute. The node copies its name into
		/// CandidateInternalName and Field, and copies its BasedOn into both BasedOn and Attribute.
		/// The grid flags are only ever set to true here and are never cleared.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			bool inferredLoadAttribute;
			AbstractAttribute selectedAttribute;

			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out selectedAttribute, out inferredLoadAttribute);

			if (selectedAttribute != null)
			{
				this.CandidateInternalName = selectedAttribute.Name;
				this.Field = selectedAttribute.Name;
				this.BasedOn = selectedAttribute.BasedOn;
				this.Attribute = new KBObjectReference(selectedAttribute.BasedOn.ObjKey);
				if (inferredLoadAttribute)
					this.SelectedKey = true;
			}

			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode != null)
			{
				if (gridNode.BaseTrn != null)
					this.LoadFromAttribute = true;
				if (gridNode.DataProvider != null)
					this.LoadFromDataProvider = true;
			}
		}

		public string GetEffectiveVariableName()
		{
			return VariableName;
		}

		private bool WillBeIncluded()
		{
			// The node is included when Include is set or the slot is not Optional. A slot that is
			// not in the layout definition counts as not included.
			if (Include)
				return true;
			LayoutDefinitionVariableNode definition = (LayoutDefinitionVariableNode)((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			return definition != null && !definition.Optional;
		}

		/// <summary>
		/// An SDT set on the layout itself takes priority and has no level. Otherwise the parent
		/// grid's SDT and its level are used. If the grandparent is not a BaseGridNode either, no
		/// SDT is returned.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			LayoutContentNode layout = node.Parent as LayoutContentNode;
			if (layout.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return layout.BasedOnSDT;
			}
			BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
			if (gridNode == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			// The grid's level path becomes the prefix that GetDefaultValue puts in front of
			// Field.
			levelSDT = gridNode.LevelGridSDT;						
			return gridNode.GridSDT;
		}

		/// <summary>
		/// Returns null when the reference is null, cannot be resolved, or resolves to something
		/// other than an SDT.
		/// </summary>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject reference = objref.GetKBObject(this.FormDesignerPart.Model);
				if (reference != null && reference is SDT)
					return (SDT)reference;
			}
			return null;
		}

		/// <summary>
		/// Walks the SDT structure along the dotted FieldSpecifier and matches names
		/// case-insensitively, but writes each name as typed. It puts "Item(0)." before a field
		/// whenever the level holding it is a collection. A missing field throws
		/// WebPanelDesignerException.
		/// </summary>
		private string GetFieldSpecifier()
		{
			SDT sdt = GetSDTFromReference(this.SDT);
			SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();

			string[] current = FieldSpecifier.Split(new char[] { '.' });
			StringBuilder sb = new StringBuilder();
			int lastProcessed = 0;
			ISDTStructureItem node = (ISDTStructureItem)structurePart.Root;
			for (int i = 0; i < current.Length && node is SDTLevel; i++)
			{
				SDTLevel level = node as SDTLevel;
				string field = current[i];
				if (i > 0)
					sb.Append(".");
				if (level.IsCollection)
					sb.Append("Item(0)." + field);
				else
					sb.Append(field);
				// For example, if the root is a collection and "Lines" is a collection level,
				// "Lines.Price" becomes "Item(0).Lines.Item(0).Price".
				var children = level.Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
				if (children.Count() <= 0)
				{                
					throw new WebPanelDesignerException(String.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));                               
				}
				node = (ISDTStructureItem)children.ElementAt(0);
				lastProcessed = i;
			}
			// The result is null when the path ends on a level instead of a leaf. It is also null
			// when a leaf is reached before the last segment, in which case lastProcessed stays
			// below Length - 1.
			if (node is SDTLevel)
				return null;
			if (lastProcessed == current.Length - 1)
				return sb.ToString();
			return null;
		}
		#region Implementation of IGridVariableNode

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}
		#endregion

		public ObjectDesigner.Types.ClassType Theme
		{
			get { return new ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, "Attribute_Grid"); }
		}

		#region Implementation of IGridAttributeNode

		/// <summary>
		/// These grid answers are constants: visible at every screen size, never shown in the
		/// selected grid, and with no selected or key variable names.
		/// </summary>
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

		public string SelectedVariableName
		{
			get { return null; }
		}

		public string GridKeyVariableName
		{
			get { return null; }
		}

		/// <summary>
		/// Checks only BasedOn and the flag, not Source.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute;
		}

		public string VariableName
		{
			get
			{
				return this.GetVariableNameFromId("Variable");
			}
		}

		/// <summary>
		/// In a data-provider grid with LoadFromDataProvider, it emits "&amp;Price =
		/// &amp;Item.Price", reusing the variable name as the item field name. Otherwise, for a
		/// non-SDT source based on an attribute with LoadFromAttribute, it emits a CRLF followed by
		/// "&amp;Price = AttName". The first form ends its line, while the second starts a new one.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			else if (this.Source != DynamicLayoutVariableSourceEnum.SDT && this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference att = new KBObjectReference(this.BasedOn.ObjKey);
				sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId("Variable"), att.GetName(this.FormDesignerPart.Model));
			}
		}

		/// <summary>
		/// Reads through TypeInfo, so the source object is resolved on every access.
		/// </summary>
		public Genexus.Common.eDBType DataType
		{
			get { return this.TypeInfo.Type; }
		}

		/// <summary>
		/// Any source other than Attribute or Variable is treated as an SDT field located by
		/// FieldSpecifier.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
					case DynamicLayoutVariableSourceEnum.Variable:
						return (ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
					default:
						return (ITypedObject)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// An SDT field inside a grid gives "&amp;" + SdtVar + ".CurrentItem." + ItemName, using
		/// only the item's own name rather than the full path. Outside a grid it gives an empty
		/// string.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + VariableName;
				}
				SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
				var parent = GetParent<BaseGridNode>();
				if (parent != null)
					return "&" + parent.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
				return string.Empty;
			}
		}

		/// <summary>
		/// Only Attribute and Variable sources have a name; an SDT source gives an empty string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return VariableName;
				}
				return string.Empty;
			}
		}

		public bool Readonly
		{
			get { return true; }
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20899;
		}

		#region Implementation of IGridItem

		/// <summary>
		/// Explicit interface member that forwards to the node's own InternalName.
		/// </summary>
		string IGridItem.InternalName
		{
			get { return this.InternalName; }
		}

		#endregion

		/// <summary>
		/// Explicit interface member that defers entirely to the base node's validity check.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}
	}
}
