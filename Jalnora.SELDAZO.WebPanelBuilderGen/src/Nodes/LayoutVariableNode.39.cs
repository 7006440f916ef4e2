/*
 * Represents one slot of a dynamic layout as a designer node whose content comes from a
 * knowledge-base attribute, a generated variable or a field of an SDT, as chosen by Source. The
 * property getters and setters go through the node's property bag. IsVisibleProperty and
 * GetDefaultValue decide which properties are shown and what defaults they take from the parent
 * LayoutContentNode or the enclosing grid. During generation, GetVariables declares the variables
 * the node needs, AddControlsToTransformationMap records name substitutions, and
 * ApplyTransformation and ApplyTransformationToHtmlForm rewrite or remove the XML elements the
 * slot definition's XPath selects. Most lookups find the matching LayoutDefinitionVariableNode by
 * comparing its InternalName with LayoutSlotName, so that name must match a slot in the parent's
 * layout definition.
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
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.DynamicLayout.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelDesigner.Nodes;
using Jalnora.SELDAZO.WebPanelDesigner.Nodes.Grid;
using Artech.Common.Location;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Language;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here are the ones later passed to GetVariableNameFromId and
	/// GetControlNameFromId, and each name template embeds {InternalName}; for a node whose
	/// InternalName is Customer, the template S_{InternalName} gives S_Customer. The two IconDef
	/// keys are the ones ImageName returns for slots that will not be rendered.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.FormLess, "{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Panel, ControlVisibilityType_Enum.FormLess, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.FormLess, "S_{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.FormLess, "SelectionSummary_{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.SDTViewer, ControlVisibilityType_Enum.FormLess, "SDTLayoutVariable_{InternalName}", true)]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	internal class LayoutVariableNode : BaseDesignerNode,
									  IDynamicLayoutContentNode, IVariablesGenerator,
									  INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Base Designer Node

		/// <summary>
		/// Builds the tree caption from a source-specific name, or "Not Included" when Include is
		/// false. It then adds the slot name in parentheses, or the suffix " (Invisible)" when the
		/// node has no slot. For example, an SDT named Customers with FieldSpecifier Item.Name in
		/// slot Name gives "Customers.Item.Name (Name)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string name = null;

				if (!Include)
				{
					name = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
							{
								name = Attribute.GetName(this.FormDesignerPart.Model);
							}
							else
							{
								name = "Attribute";
							}
							break;

						case DynamicLayoutVariableSourceEnum.SDT:
							// Both the SDT name and FieldSpecifier must be non-empty to build the
							// dotted caption; otherwise the base caption is used.
							if (SDT != null &&
								!string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) &&
								!string.IsNullOrEmpty(FieldSpecifier))
							{
								name = string.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
							}
							else
							{
								name = base.InternalCaption;
							}
							break;

						case DynamicLayoutVariableSourceEnum.Variable:
						// Variable, and any source not listed above, fall back to the node's own
						// internal name.
						default:
							name = this.InternalName;
							break;
					}
				}

				if (!string.IsNullOrEmpty(this.LayoutSlotName))
				{
					return String.Format("{0} ({1})", name, this.LayoutSlotName);
				}

				return name + " (Invisible)";
			}
		}

		/// <summary>
		/// Picks the icon key. Attribute and variable sources switch to the NOT_INCLUDED icons when
		/// the slot will not be rendered or the node has no slot name. SDT sources always show the
		/// SDT icon, whatever their inclusion.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						// WillBeIncluded is true when Include is set or the slot is mandatory, so
						// a mandatory slot keeps the normal icon even with Include off.
						if (this.WillBeIncluded() && !string.IsNullOrEmpty(this.LayoutSlotName))
							return "Attribute";
						return "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (!this.WillBeIncluded() || string.IsNullOrEmpty(this.LayoutSlotName))
							return "NOT_INCLUDED_VAR";
						return "Variable";
				}
			}
		}

		#endregion

		#region SELDAZO properties

		/// <summary>
		/// Name of the layout-definition slot this node fills. It is read-only in the designer, and
		/// an empty value makes the node skip every layout transformation and map entry.
		/// </summary>
		[NodePropertyDefinition, DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Controls whether an optional slot is rendered. Mandatory slots ignore it, because
		/// WillBeIncluded treats them as always included, and IsVisibleProperty hides it for them.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// Written as labelCaption by ApplyTransformation. Its default comes from GetDefaultValue
		/// and depends on the current Source.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Selects which of the SDT, Variable or Attribute property groups apply, and nearly every
		/// member below switches on it. Its default is the parent LayoutContentNode's
		/// DefaultSource.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Marks the column as part of the grid's selection key. It is shown only inside a grid,
		/// and it defaults to true when the related attribute is in the base transaction's primary
		/// key.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[System.ComponentModel.Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		#endregion

		#region SDT definition

		/// <summary>
		/// SDT that the field belongs to. Its default comes from GetParentSDTAndLevel: the parent
		/// content node's BasedOnSDT or, failing that, the enclosing grid's GridSDT.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[KBObjectReferenceSettings(typeof(SDT))]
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
		/// Dot-separated path of the field within the SDT. It defaults to Field prefixed with the
		/// grid's level path when there is one; for example, level Item and field Name give
		/// Item.Name.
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


		#endregion

		#region Variable definition

		/// <summary>
		/// Type source for the generated variable. DefineVariableBasedOnBasedOnReference reads it
		/// as a domain when its kind is Datatype and as an attribute otherwise.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// When this is set and BasedOn is an attribute, AppendLoadEventInitializationCode assigns
		/// the attribute's value to the variable in grids that are not data-provider grids.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// When this is set in a data-provider grid, the load code copies the variable from the
		/// grid's data provider SDT item instead.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		#endregion

		#region Attribute Definition

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Attribute Definition")]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		#endregion

		#region IGridVariableNode

		/// <summary>
		/// Returns a new empty dictionary, so this node adds no grid control properties.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// Indica si la grilla tiene una columna relacionada a esta variable en la que se 
		/// muestran controles para seleccionar filas en la grilla (por ejemplo, checkboxes 
		/// para grilla de selección multiple).
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			// Only a grid that asks for new row selection gets the variable. Even then, data types
			// that EDBTypeHelper marks as unsupported for selection are left out.
			get
			{
				var parent = base.GetParent<BaseGridNode>();
				if (parent != null && parent.ShouldGenerateNewRowSelection())
				{
					return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType);
				}

				return false;
			}
		}

		/// <summary>
		/// Nombre de la variable que se genera en la grilla cuando
		/// <see cref="GenerateRowSelectionVariable"/> es true.
		/// </summary>
		public string GridRowSelectionVariableName
		{
			get { return this.GetVariableNameFromId("RowSelectionVariable"); }
		}

		/// <summary>
		/// Nombre de la variable que se genera en la grilla cuando el nodo
		/// forma parte del resumen de selección de la grilla.
		/// </summary>
		public string SelectionSummaryVariableName
		{
			get { return this.GetVariableNameFromId("SelectionSummaryVariable"); }
		}

		#endregion

		#region INodeIsVisibleProperty

		/// <summary>
		/// Shows each source-specific property group only when Source selects it. Include is shown
		/// only for optional slots or when the slot cannot be found, SelectedKey only inside a
		/// grid, and any other property is always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BasedOn":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;

				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;

				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;

				case "Include":
					{
						// Looks the slot up by name in the parent's layout definition; if no slot
						// matches, Include stays visible.
						var slot = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode)
							.GetLayoutDefinitionUIElements()
							.Children
							.FirstOrDefault(n => n.InternalName == LayoutSlotName);

						return slot != null ? slot.Optional : true;
					}

				case "SelectedKey":
					{
						var parentGrid = GetParent<BaseGridNode>();
						return parentGrid != null;
					}
			}

			return true;
		}

		#endregion

		#region INodeGetDefaultValue

		/// <summary>
		/// Supplies a default for each property name and reports whether one was produced. Source,
		/// LoadFromAttribute and LoadFromDataProvider always produce one. SelectedKey, SDT and
		/// FieldSpecifier may not, and Description has no default for SDT sources.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Source":
					value = (Parent as LayoutContentNode).DefaultSource;
					break;

				case "SelectedKey":
					{
						// SelectedKey defaults to true only when the related attribute matches, by
						// name, one of the base transaction's primary key attributes; in every
						// other case no default is reported.
						var layoutGridNode = GetParent<LayoutGridNode>();
						var relatedAtt = GetRelatedAttribute();
						if (relatedAtt != null && layoutGridNode != null && layoutGridNode.BaseTrn != null)
						{
							var trn = layoutGridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
							// Only the transaction's root level is searched, so keys that belong
							// only to nested levels never turn on SelectedKey.
							var level = (TransactionLevel)trn.Structure.Root;
							if (level.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
							{
								value = true;
							}
						}

						return value != null;
					}

				case "LoadFromAttribute":
					{
						var parentGrid = GetParent<BaseGridNode>();
						// The comparison always yields a boxed bool, so this branch always reports
						// a value, false when there is no grid or base transaction.
						value = parentGrid != null && parentGrid.BaseTrn != null;
						return value != null;
					}

				case "LoadFromDataProvider":
					{
						var parentGrid = GetParent<BaseGridNode>();
						// Produces a boxed bool that is true exactly when an enclosing grid has a
						// data provider.
						value = parentGrid != null && parentGrid.DataProvider != null;
						return value != null;
					}

				case "SDT":
					{
						string levelSDT;
						// The level output is discarded here; only the SDT reference becomes the
						// default.
						value = GetParentSDTAndLevel(this, out levelSDT);
						return value != null;
					}

				case "FieldSpecifier":
					{
						// With grid level Item and Field Name the default is Item.Name. With no
						// level, or a parent content node based directly on an SDT, it is just
						// Name.
						string levelSDT = string.Empty;
						GetParentSDTAndLevel(this, out levelSDT);
						if (!string.IsNullOrEmpty(levelSDT))
						{
							value = levelSDT + "." + Field;
						}
						else
						{
							value = Field;
						}
						return value != null;
					}

				// Description defaults are computed from the property bag passed in, not from this
				// node's own property getters. An SDT source falls through with no value.
				case "Description":
					switch (this.Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							value = GetDefaultDescriptionForAttribute(properties);
							break;

						case DynamicLayoutVariableSourceEnum.Variable:
							value = this.GetDefaultDescriptionForVariable(properties);
							break;
					}
					break;
			}

			// Returns true only when a value was produced, matching the SelectedKey, LoadFrom*,
			// SDT and FieldSpecifier branches that return early (true when a value
			// exists).
			return value != null;
		}

		/// <summary>
		/// Resolves the attribute behind this node: the selected attribute for attribute sources,
		/// or the BasedOn attribute for variables based on one. SDT sources and variables based on
		/// a domain yield null.
		/// </summary>
		private Attribute GetRelatedAttribute()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					{
						return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
					}

				case DynamicLayoutVariableSourceEnum.Variable:
					{
						if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
						{
							return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
						}
					}
					break;
			}
			return null;
		}

		/// <summary>
		/// Uses the selected attribute's contextual title when there is one; otherwise it uses the
		/// singular form of the internal name.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			var atts = properties.GetPropertyValue<KBObjectReference>("Attribute");
			return atts != null
				? (atts.GetKBObject(this.FormDesignerPart.Model) as Attribute).ContextualTitleProperty
				: Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// For variables based on an attribute, the attribute's contextual title is used. Otherwise
		/// the singular internal name is split at each lowercase-to-uppercase boundary; if
		/// singularizing leaves CustomerName, the regex yields Customer Name.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				value = ((Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else
			{
				// An empty internal name yields an empty description without calling the
				// pluralizer.
				if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
					return string.Empty;

				value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			return value;
		}

		#endregion

		#region Validations

		/// <summary>
		/// Validation for this node consists only of checking its data source.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// Reports the first missing requirement for the chosen source as an error positioned on
		/// this node, then stops. Attribute sources need Attribute; variable sources need BasedOn
		/// and a name made of letters, digits and underscores; SDT sources need FieldSpecifier.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			// Solo se valida el origen si el slot se incluye o no es opcional
			bool mustValidate = true;
			if (!this.Include)
			{
				var slot = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				mustValidate = !slot.Optional;
			}

			if (!mustValidate)
				return true;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}

					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}

					// VariableName is the name produced from the Variable template, so this checks
					// the generated name; a name containing a hyphen or a space fails.
					if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}

					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;
			}

			return true;
		}

		#endregion

		#region Layout

		/// <summary>
		/// Edits the layout XML for this slot. For an excluded optional slot, every element matched
		/// by the slot's XPath is removed. Otherwise each match is pointed at this node's attribute
		/// or variable and labelled with Description. It is made read-only inside a grid, and for
		/// SDT sources it is bound to the SDT viewer control and the field path.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			var definition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			if (definition.Optional && !this.Include)
			{
				var nodes = xml.SelectNodes(definition.VariableXpathSearchExpression);
				// Matches are collected into a list before removal, so the node list is not
				// enumerated while the document is being changed.
				List<XmlNode> toRemove = new List<XmlNode>();
				foreach (XmlNode node in nodes)
				{
					toRemove.Add(node);
				}

				foreach (var node in toRemove)
					node.ParentNode.RemoveChild(node);
			}
			else
			{
				var nodes = xml.SelectNodes(definition.VariableXpathSearchExpression);
				foreach (XmlNode node in nodes)
				{
					// Each matched element must already have an attribute named attribute, whereas
					// labelCaption is created when it is missing.
					node.Attributes["attribute"].Value = this.GetAttributeValue();

					if (node.Attributes["labelCaption"] == null)
					{
						XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
						node.Attributes.Append(labelCaption);
					}
					node.Attributes["labelCaption"].Value = this.Description;

					// Parent.Parent is the grid when this node sits in a grid's content node, and
					// such columns are always marked read-only.
					if (this.Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(node, "readonly", true.ToString());

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("SDTControlName"));

						// Inside a grid, GetFieldSpecifier rewrites the field path so that
						// collection levels are indexed with Item(0). Outside a grid, the stored
						// FieldSpecifier is used unchanged.
						if (this.Parent.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.GetFieldSpecifier());
						}
						else
						{
							WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
		}


		/// <summary>
		/// Applies the same transformation to the HTML form, using the slot's HTML XPath and the
		/// AttID, ReadOnly, ControlName and FieldSpecifier property names. Unlike the layout
		/// version, it sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			var definition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			if (definition.Optional && !this.Include)
			{
				var nodes = htmlForm.SelectNodes(definition.VariableHTMLXpathSearchExpression);
				var toRemove = new List<XmlNode>();
				foreach (XmlNode node in nodes)
				{
					toRemove.Add(node);
				}

				foreach (var node in toRemove)
					node.ParentNode.RemoveChild(node);
			}
			else
			{
				var nodes = htmlForm.SelectNodes(definition.VariableHTMLXpathSearchExpression);
				foreach (XmlNode node in nodes)
				{
					node.Attributes["AttID"].Value = this.GetAttributeValue();

					if (this.Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(node, "ReadOnly", "True");

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(node, "ControlName", GetControlNameFromId("SDTControlName"));

						if (this.Parent.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.GetFieldSpecifier());
						}
						else
						{
							WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
		}

		/// <summary>
		/// Produces the reference written into layout elements: the attribute name; or &amp; plus
		/// the generated variable name, so variable Customer gives &amp;Customer; or &amp; plus the
		/// SDT variable name of the nearest parent that is based on an SDT.
		/// </summary>
		private string GetAttributeValue()
		{
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return this.Attribute.GetName(this.FormDesignerPart.Model);
				case DynamicLayoutVariableSourceEnum.Variable:
					return "&" + this.GetVariableNameFromId("Variable");
				case DynamicLayoutVariableSourceEnum.SDT:
					BaseDesignerNode parentSDT = CommonHelpers.GetParentSDTNode(this);
					return "&" + GetVariableSDT(parentSDT);
			}

			// Reached only when Source holds a value outside the three handled cases.
			throw new System.NotImplementedException(Messages.LayoutVariableSourceNotSupported);

		}

		/// <summary>
		/// A grid supplies its grid SDT variable name; any other node is cast to LayoutContentNode
		/// and asked for its SDT variable name.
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
		/// Maps the slot definition's own placeholder variable, &amp; plus the name from the
		/// definition's Variable template, to what this node provides, so later substitution can
		/// replace it. Only slots that will be rendered add entries.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}

			var slot = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			if (!slot.Optional || this.Include)
			{

				if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					// Dictionary.Add throws when the key is already present, so each placeholder
					// can be added only once per map.
					variableNameMap.Add("&" + slot.GetVariableNameFromId("Variable"), GetAttributeValue());
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{

					BaseDesignerNode parentSDT = CommonHelpers.GetParentSDTNode(this);
					string sdtName = "&" + this.GetVariableSDT(parentSDT);

					// Inside a grid the field is read through the collection's CurrentItem, as in
					// &Sdt.CurrentItem.Name; elsewhere it is read directly, as in &Sdt.Name.
					if (this.Parent.Parent is BaseGridNode)
					{
						variableNameMap.Add("&" + slot.GetVariableNameFromId("Variable"), sdtName + ".CurrentItem." + this.FieldSpecifier);
					}
					else
					{
						variableNameMap.Add("&" + slot.GetVariableNameFromId("Variable"), sdtName + "." + this.FieldSpecifier);
					}

					// SDT fields also record the viewer control name under the same placeholder
					// key.
					varAsControlNameMap.Add("&" + slot.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
				}
			}
		}

		#endregion

		#region IVariablesGenerator

		/// <summary>
		/// Lazily yields up to three variables, each tagged with its definition id. The first is
		/// the node's own variable, for variable sources only. A row-selection variable follows
		/// when GenerateRowSelectionVariable holds, and a selection-summary variable when the
		/// parent grid includes this item in its summary. The last two take their type from the
		/// attribute, the BasedOn reference or the SDT item, according to Source.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				var var = new Variable(varPart);
				DefineVariableBasedOnBasedOnReference(var);
				yield return new FormVariable(var, "Variable");
			}

			if (GenerateRowSelectionVariable)
			{
				var ref_var = new Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					ref_var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					DefineVariableBasedOnBasedOnReference(ref_var);
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					DefineVariableBasedOnBasedOnSDTITem(ref_var);

				yield return new FormVariable(ref_var, "RowSelectionVariable");
			}

			var parentGrid = this.GetParent<BaseGridNode>();
			if (parentGrid != null && parentGrid.ContainsGridItemInSummary(this))
			{
				var selection_summary_var = new Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					selection_summary_var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					DefineVariableBasedOnBasedOnReference(selection_summary_var);
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					DefineVariableBasedOnBasedOnSDTITem(selection_summary_var);

				yield return new FormVariable(selection_summary_var, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Any BasedOn kind other than Datatype is resolved as an attribute, and BasedOn must be
		/// set before this is called.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			if (this.BasedOn.BasedOn == BasedOnType.Datatype)
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			else
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
		}

		/// <summary>
		/// Finds the SDT item at FieldSpecifier within this node's SDT, then lets EDBTypeHelper
		/// copy that item's type onto the variable.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}
		#endregion IVariablesGenerator

		#region InferPropertiesFromDatasource
		/// <summary>
		/// Fills the node from data-source inference. The slot definition picks an attribute; its
		/// name becomes the candidate internal name and Field, and its BasedOn sets both BasedOn
		/// and Attribute, so the node is filled whichever Source is in effect. This method only
		/// ever turns SelectedKey and the grid load flags on, never off.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute inferedAtt;
			bool inferedAttIsSelKey;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out inferedAtt, out inferedAttIsSelKey);

			if (inferedAtt != null)
			{
				this.CandidateInternalName = inferedAtt.Name; 

				this.Field = inferedAtt.Name;
				this.BasedOn = inferedAtt.BasedOn;
				this.Attribute = new KBObjectReference(inferedAtt.BasedOn.ObjKey);

				if (inferedAttIsSelKey)
				{
					this.SelectedKey = true;
				}
			}

			var parentGrid = GetParent<BaseGridNode>();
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
		#endregion

		//Interface IGridVariableNode 
		public string GetColumnFiltersSectionControlName()
		{
			// Name of the panel control declared under the ColumnsFilterSection id.
			return (string)GetControlNameFromId("ColumnsFilterSection");
		}

		#region BFD
		public string GetEffectiveVariableName()
		{
			return VariableName;
		}
		#endregion

		#region LayoutContent

		/// <summary>
		/// True when Include is set or the matching slot is not optional. Because ||
		/// short-circuits, the slot lookup happens only when Include is false.
		/// </summary>
		private bool WillBeIncluded()
		{
			return this.Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
		}

		#region SDT Describer

		/// <summary>
		/// Get the SDT Reference from its parent LayoutContentNode or GridNode
		/// </summary>
		/// <param name="node">Get reference from this node parent</param>
		/// <param name="levelSDT">Name of the SDT Level</param>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			// Looks first at the direct parent: a LayoutContentNode based on an SDT supplies that
			// SDT with an empty level. Otherwise the grandparent is taken to be a grid, whose
			// GridSDT and LevelGridSDT are returned. A node without a parent yields null and an
			// empty level.
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			LayoutContentNode parent = node.Parent as LayoutContentNode;
			if (parent != null && parent.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return parent.BasedOnSDT;
			}


			BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;

			levelSDT = gridNode.LevelGridSDT;
			return gridNode.GridSDT;
		}

		/// <summary>
		/// Returns null for a null reference, an object that cannot be resolved, or an object that
		/// is not this SDT type.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref == null)
			{
				return null;
			}

			KBObject kbObj = null;
			kbObj = objref.GetKBObject(this.FormDesignerPart.Model);

			if (kbObj != null && kbObj is Jalnora.Genexus.Common.Objects.SDT)
			{
				return kbObj as Jalnora.Genexus.Common.Objects.SDT;
			}

			return null;
		}


		/// <summary>
		/// Rebuilds FieldSpecifier as an expression that walks the SDT structure, inserting
		/// Item(0). before each name that sits in a collection level. With a collection root and
		/// path Name the result is Item(0).Name. With a non-collection root holding a collection
		/// Lines that contains Qty, the path Lines.Qty gives Lines.Item(0).Qty.
		/// </summary>
		private string GetFieldSpecifier()
		{
			var sdt = GetSDTFromReference(this.SDT);
			SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();

			string[] names = FieldSpecifier.Split('.');
			StringBuilder builder = new StringBuilder();

			int lastIndex = 0;
			ISDTStructureItem lvl = (ISDTStructureItem)structure.Root;
			// The walk stops as soon as it reaches a leaf item, so any names after a leaf are left
			// unprocessed and the lastIndex check then returns null.
			for (int index = 0; index < names.Length && lvl is SDTLevel; index++)
			{
				SDTLevel lvl1 = lvl as SDTLevel;
				string name = names[index];
				if (index > 0)
				{
					builder.Append(".");
				}

				if (lvl1.IsCollection)
				{
					builder.Append("Item(0)."
						+ name);
				}
				else
				{
					builder.Append(name);
				}

				// Names are matched case-insensitively, and an unknown name throws
				// WebPanelDesignerException.
				IEnumerable<IStructureItem> levelUnique = lvl1.Items.Where(it => it.Name.ToLowerInvariant() == name.ToLowerInvariant());

				if (levelUnique.Count() <= 0)
				{
					throw new WebPanelDesignerException(String.Format(Messages.SDTItemIsNotDefined, name, sdt.Name));
				}

				lvl = (ISDTStructureItem)levelUnique.ElementAt(0);
				lastIndex = index;
			}

			// A path that ends on a level rather than a field has no single value, so null is
			// returned.
			if (lvl is SDTLevel)
			{
				return null;
			}

			if (lastIndex == names.Length - 1)
			{
				return builder.ToString();
			}

			return null;
		}

		#endregion
		#endregion

		#region SelectedKey
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}
		#endregion SelectedKey

		#region Implementation IGridItem

		string IGridItem.InternalName
		{
			get { return this.InternalName; }
		}

		#endregion

		#region IGridAttributeNode
		// Theme
		public ClassType Theme
		{
			get
			{
				// Grid columns for this node use the Attribute_Grid class.
				return new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
			}
		}

		//Visible
		public bool Visible
		{
			// The column is always visible, at every screen size below as well; there are no
			// per-breakpoint settings.
			get { return true; }
		}

		//ShowInExtraSmall
		public bool ShowInExtraSmall
		{
			get { return true; }
		}

		//ShowInSmall
		public bool ShowInSmall
		{
			get { return true; }
		}

		//ShowInMedium
		public bool ShowInMedium
		{
			get { return true; }
		}

		//ShowInLarge
		public bool ShowInLarge
		{
			get { return true; }
		}

		/// Se debe mostrar en la Grid Seleccionada
		public bool ShouldShowInSelectedGrid()
		{
			// This node is never shown in the selected grid.
			return false;
		}
		#endregion IGridAttributeNode

		#region IGridSDTVariableNode

		public string SelectedVariableName
		{
			get
			{
				// This node provides neither a selected variable nor a grid key variable.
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
		/// Indica si esta variable carga la información de la base usando los 
		/// valores del registros. Véase LoadFromAttribute.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			// All three conditions are required: a BasedOn reference, of attribute kind, with
			// LoadFromAttribute set.
			return this.BasedOn != null &&
				this.BasedOn.BasedOn == BasedOnType.Attribute &&
				this.LoadFromAttribute == true;
		}
		#endregion

		#region ISDTLinkedCommand implementation

		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Emits the load-event assignment. In a data-provider grid with LoadFromDataProvider set,
		/// the variable is copied from the same-named member of the grid's data provider SDT item,
		/// as in &amp;Name = &amp;DpItem.Name, and nothing else is emitted. After that, SDT sources
		/// emit nothing; a variable based on an attribute with LoadFromAttribute set is assigned
		/// from that attribute.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine(String.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
				return;
			}

			if (Source == DynamicLayoutVariableSourceEnum.SDT)
			{
				return;
			}

			// The grid-type test still matters here, because data-provider grids reach this point
			// when LoadFromDataProvider is off.
			if (this.BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				var att_reference = new KBObjectReference(this.BasedOn.ObjKey);
				// This assignment is written with a leading CR LF line break, unlike the
				// AppendLine used in the data-provider case.
				sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId("Variable"), att_reference.GetName(this.FormDesignerPart.Model));
			}
		}

		#endregion

		#region ISDTGridItem

		/// <summary>
		/// Derived from TypeInfo, so it follows the same switch on Source.
		/// </summary>
		public eDBType DataType
		{
			get { return this.TypeInfo.Type; }
		}

		/// <summary>
		/// Type information comes from the attribute, the BasedOn reference, or the SDT item at
		/// FieldSpecifier, according to Source.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return (ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
				}
				else
				{
					var myCollection = this.GetSDTFromReference(this.SDT);
					return (ITypedObject)CommonHelpers.GetSDTItem(myCollection, FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// Expression that reads the column's value: the attribute name, &amp; plus the variable
		/// name, or for SDT fields &amp; plus the grid's SDT variable, .CurrentItem. and the item's
		/// own name. An SDT field outside a grid yields an empty string.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name;
				}

				if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + this.VariableName;
				}

				// Only the item's own name is used here, not the full dotted FieldSpecifier path.
				var sdtItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
				var parentGrid = this.GetParent<BaseGridNode>();
				if (parentGrid != null)
				{
					return String.Concat("&",
						parentGrid.GetVariableNameFromId("SDTVariable"),
						".CurrentItem.",
						sdtItem.Name);
				}
				else
				{
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// The attribute's or variable's name; SDT sources yield an empty string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return this.Attribute.GetKBObject(this.FormDesignerPart.Model).Name;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return this.VariableName;
				}
				else
				{
					return String.Empty;
				}
			}
		}
		/// <summary>
		/// The column is always reported as read-only.
		/// </summary>
		public bool Readonly
		{
			get { return true; }
		}
		#endregion ISDTGridItem

		#region Implementación de IGridAttributeNode

		/// <summary>
		/// No aggregation variable or aggregation mode is offered for this column.
		/// </summary>
		public string AggregationVariableName
		{
			get { return null; }
		}
		public Jalnora.SELDAZO.Common.IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.NoAggregation;
		}

		#endregion

		#region Help

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20899;
		}
		#endregion Help

		#region IValidateNode Members

		/// <summary>
		/// Explicit IValidateNode implementation that defers to the base node's IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}

		#endregion
	}
}
