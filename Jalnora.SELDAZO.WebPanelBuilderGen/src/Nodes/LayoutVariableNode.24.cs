/*
 * Binds one variable slot of a layout definition to an attribute, a field of an SDT, or a locally
 * defined variable, chosen by Source, and carries that choice into the generated web panel. The
 * node's settings live in the designer property bag; IsVisibleProperty and GetDefaultValue decide
 * which ones are shown and how they start, based on Source, the parent LayoutContentNode and an
 * optional enclosing BaseGridNode. Validation checks that the chosen source is filled in. At
 * generation time, the slot's definition node is looked up by LayoutSlotName among the layout
 * definition's children. ApplyTransformation and ApplyTransformationToHtmlForm then rewrite or
 * remove the XML elements that the definition's XPath expressions match.
 * AddControlsToTransformationMap maps the slot's placeholder variable to this node's value,
 * GetVariables yields the variables to declare, and AppendLoadEventInitializationCode writes load
 * statements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.UI.Controls;
using Jalnora.Common.Util;
using Jalnora.Core.UI.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Logic.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.UI.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.Common.Helpers.Language;
using Jalnora.Architecture.UI.Framework.Util;
using Jalnora.Core.UI.Commands;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.Logic.Actions;
using System.Xml;
using Assembly = System.Reflection.Assembly;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared in these definitions ("RowSelectionVariable", "SelectionSummaryVariable",
	/// "Variable", "SDTControlName", "ColumnsFilterSection") are the keys passed to
	/// GetVariableNameFromId and GetControlNameFromId below and the ids given to each FormVariable
	/// in GetVariables, so renaming one here means renaming it there too.
	/// </summary>
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[ControlDef("SDTControlName", ControlType_Enum.NewControl, ControlVisibilityType_Enum.Hidden, "SDTLayoutVariable_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Hidden, "{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.NewLabel, ControlVisibilityType_Enum.Hidden, "{InternalName}_ColumnsFilterSection", true)]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{


		/// <summary>
		/// Builds the tree caption in two parts: a source-specific name, then a suffix for the
		/// slot. Example: Attribute source with attribute CustomerName and slot Title gives
		/// "CustomerName (Title)"; the same node with Include off gives "Not Included (Title)";
		/// with an empty slot it gives "CustomerName (Invisible)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string value = string.Empty;

				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						{
							if (this.Attribute == null)
								value = "Attribute";
							else
								value = this.Attribute.GetName(this.FormDesignerPart.Model);

							break;
						}
					case DynamicLayoutVariableSourceEnum.SDT:
						{
							// Falls back to the base caption unless the SDT resolves to a
							// non-empty name and a field specifier is set, so a half-configured
							// SDT node never shows a dangling dot.
							if (this.SDT == null || string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) || string.IsNullOrEmpty(this.FieldSpecifier))
								value = base.InternalCaption;
							else
								value = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
							break;
						}
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						{
							value = base.InternalName;
							break;
						}
				}

				// Overwrites whatever the source switch produced, so an excluded node never shows
				// its source name, only the slot suffix added next.
				if (!this.Include)
					value = "Not Included";

				if (string.IsNullOrEmpty(this.LayoutSlotName))
					value += " (Invisible)";
				else
					value = value + " (" + this.LayoutSlotName + ")";

				return value;
			}
		}

		/// <summary>
		/// Picks one of the icon keys declared by the class attributes; SDT sources always show the
		/// SDT icon whatever their inclusion, while attribute and variable sources use the
		/// NOT_INCLUDED icons unless they will be included and have a slot.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						{
							if (this.WillBeIncluded())
							{
								if (!string.IsNullOrEmpty(this.LayoutSlotName))
									return "Attribute";
							}
							
							return "NOT_INCLUDED_ATT";
						}
					case DynamicLayoutVariableSourceEnum.SDT:
						{
							return "SDTVariable";
						}
				}

				// Reached for Variable and any other non-attribute, non-SDT source.
				if (this.WillBeIncluded())
				{
					if (!string.IsNullOrEmpty(this.LayoutSlotName))
						return "Variable";
				}

				return "NOT_INCLUDED_VAR";

			}
		}

		/// <summary>
		/// Read-only in the property grid; it names the child of the layout definition that this
		/// node fills, and every slot lookup in this class compares it with that child's
		/// InternalName.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Only meaningful for optional slots: IsVisibleProperty hides it for mandatory ones, and
		/// WillBeIncluded, validation and both transformations treat a mandatory slot as included
		/// regardless of this value.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue(true)]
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
			set { this.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Defaults through GetDefaultValue to true when the related attribute is part of the base
		/// transaction's primary key; IsSelectedKey exposes it to grid code.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.Description("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// Defaults to the SDT of the enclosing layout content or grid, found by
		/// GetParentSDTAndLevel; only visible for the SDT source.
		/// </summary>
		[System.ComponentModel.Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[System.ComponentModel.ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		[System.ComponentModel.Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}


		/// <summary>
		/// Defaults from Field prefixed with the grid's SDT level when there is one, giving a
		/// dotted path such as Lines.Qty that GetFieldSpecifier and the SDT item lookups walk.
		/// </summary>
		[System.ComponentModel.Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[System.ComponentModel.ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		[System.ComponentModel.Category("Variable Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		[System.ComponentModel.Category("Variable Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[System.ComponentModel.Category("Variable Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[System.ComponentModel.Category("Attribute Definition")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// Contributes no extra grid control properties; the empty dictionary is returned fresh on
		/// each call.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// True only inside a grid that asks for row selection and only when the node's data type
		/// supports selection; evaluating it resolves DataType, and with it the configured
		/// attribute, BasedOn or SDT item.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode gridNode = this.GetParent<BaseGridNode>();
				if (gridNode != null)
				{
					if (gridNode.ShouldGenerateNewRowSelection())
						return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType);
				}
				return false;
			}
		}

		/// <summary>
		/// Both names resolve through the VariableDef ids declared on the class, and GetVariables
		/// yields variables under the same ids.
		/// </summary>
		public string GridRowSelectionVariableName { get { return GetVariableNameFromId("RowSelectionVariable"); } }
		public string SelectionSummaryVariableName { get { return GetVariableNameFromId("SelectionSummaryVariable"); } }

		/// <summary>
		/// Answers the property grid's visibility question for each property tied to a source; any
		/// property not listed stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Attribute":
					{
						return Source == DynamicLayoutVariableSourceEnum.Attribute;
					}
				case "VariableName":
				case "BasedOn":
					{
						return (Source == DynamicLayoutVariableSourceEnum.Variable);
					}
				// The selection key only makes sense when the node sits somewhere under a grid.
				case "SelectedKey":
					{
						BaseGridNode gridType = this.GetParent<BaseGridNode>();
						return gridType != null;
					}
				case "Field":
				case "SDT":
				case "FieldSpecifier":
					{
						return Source == DynamicLayoutVariableSourceEnum.SDT;
					}
				case "LoadFromDataProvider":
				case "LoadFromAttribute":
					{
						return (Source == DynamicLayoutVariableSourceEnum.Variable);
					}
				// Include is editable only for an optional slot or when no definition child
				// matches LayoutSlotName; a mandatory slot is always generated, so the switch
				// would have no effect.
				case "Include":
					{
						LayoutDefinitionVariableNode variableDef = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
						if (variableDef == null)
							return true;
						return variableDef.Optional;
					}
			}

			return true;
		}

		/// <summary>
		/// Supplies initial values for properties marked with a default value resolver; returning
		/// false leaves the property without a computed default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				// The reference comes from the parent layout content's BasedOnSDT, or else from
				// the grandparent grid's GridSDT; the level path is not needed here.
				case "SDT":
					{
						value = this.GetParentSDTAndLevel(this, out string levelSDT);
						return value != null;
					}
				// Each new node takes the default source configured on its parent
				// LayoutContentNode.
				case "Source":
					{
						value = (this.Parent as LayoutContentNode).DefaultSource;
						return value != null;
					}
				// Only attribute and variable sources get a computed description; SDT sources
				// leave value null and so get none.
				case "Description":
					{
						DynamicLayoutVariableSourceEnum source = this.Source;

						if (source == DynamicLayoutVariableSourceEnum.Attribute)
							value = GetDefaultDescriptionForAttribute(properties);
						else if (source == DynamicLayoutVariableSourceEnum.Variable)
							value = GetDefaultDescriptionForVariable(properties);

						return value != null;
					}
				// Example: a grid level of Lines and a Field of Qty give Lines.Qty; outside a
				// levelled grid the specifier is just the field name.
				case "FieldSpecifier":
					{
						string levelSDT;
						this.GetParentSDTAndLevel(this, out levelSDT);
						if (!string.IsNullOrEmpty(levelSDT))
							value = levelSDT + "." + this.Field;
						else
							value = this.Field;
						return value != null;
					}
				// Both loading flags default to true only when the enclosing grid has a
				// DataProvider; outside a grid they default to false.
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					{
						BaseGridNode gridNode = this.GetParent<BaseGridNode>();
						value = gridNode != null && gridNode.DataProvider != null;
						return value != null;
					}
				// Matches by attribute name against the primary key of the grid's base
				// transaction; when no attribute or transaction can be resolved, or the name is
				// not in the key, no default is given.
				case "SelectedKey":
					{
						Jalnora.Genexus.Common.Objects.Attribute relatedAtt = this.GetRelatedAttribute();
						Jalnora.Genexus.Common.Objects.Transaction trn = this.GetRelatedTransaction();
						if (relatedAtt != null && trn != null)
						{
							var trnAtt = trn.Structure.Root.PrimaryKey.Find(ta => ta.Name == relatedAtt.Name);
							if (trnAtt != null)
								value = true;
						}
						return value != null;
					}
			}

			return value != null;
		}

		/// <summary>
		/// Only a LayoutGridNode ancestor with a BaseTrn yields a transaction; any other layout
		/// gives null, which callers pass on as "no transaction".
		/// </summary>
		public Jalnora.Genexus.Common.Objects.Transaction GetRelatedTransaction()
		{
			LayoutGridNode gridNode = this.GetParent<LayoutGridNode>();
			if (gridNode != null)
			{
				if (gridNode.BaseTrn != null)
				{
					return gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;
				}
			}

			return null;
		}

		/// <summary>
		/// Resolves the attribute behind this node: the configured Attribute for attribute sources,
		/// or the BasedOn attribute for variables based on one; SDT sources and domain-based
		/// variables give null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			DynamicLayoutVariableSourceEnum source = this.Source;
			if (source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			if (source == DynamicLayoutVariableSourceEnum.Variable)
			{
				if (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
			}

			return null;
		}

		/// <summary>
		/// Reads the attribute from the pending property bag rather than this.Attribute, so the
		/// description follows a value that is being edited; with no attribute set it falls back to
		/// the singular form of the internal name.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			object value;
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");

			if (attRef != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute relatedAtt = attRef.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				value = LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), relatedAtt, true);
			}
			else
			{
				value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}

			return value;
		}

		/// <summary>
		/// Like the attribute case, reads BasedOn and InternalName from the property bag being
		/// edited, not from the stored properties.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute relatedAtt = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				value = LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), relatedAtt, true);
			}
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				value = string.Empty;
			}
			else
			{
				// The regex inserts a space at each lowercase-to-uppercase boundary, so OrderDate
				// becomes Order Date.
				value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			return value;
		}

		/// <summary>
		/// Validation for this node is entirely the data source check below.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// Reports at most one error for the node, naming the slot and the parent layout's caption,
		/// and returns false on the first failing check.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool result = true;
			// For an excluded node, result stays true only when the slot definition exists and is
			// mandatory; an excluded node in an optional or unknown slot skips the source checks,
			// because it will not be generated.
			if (!Include)
				result = !(((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName))?.Optional ?? true);

			// Each source has exactly one required setting: Attribute needs an attribute, SDT
			// needs a field specifier, Variable needs BasedOn and a name made of letters, digits
			// and underscores.
			if (result)
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						{
							if (this.Attribute != null)
								break;

#pragma warning disable CS0618 // Type or member is obsolete
							output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
#pragma warning restore CS0618 // Type or member is obsolete
							return false;
						}
					case DynamicLayoutVariableSourceEnum.SDT:
						{
							if (string.IsNullOrEmpty(this.FieldSpecifier))
							{
#pragma warning disable CS0618 // Type or member is obsolete
								output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
#pragma warning restore CS0618 // Type or member is obsolete
								return false;
							}

							break;
						}
					case DynamicLayoutVariableSourceEnum.Variable:
						{
							if (this.BasedOn == null)
							{
#pragma warning disable CS0618 // Type or member is obsolete
								output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
#pragma warning restore CS0618 // Type or member is obsolete
								return false;
							}

							// The name comes from the "Variable" VariableDef; a name such as
							// Order-Date fails the pattern, while Order_Date passes.
							if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
							{
#pragma warning disable CS0618 // Type or member is obsolete
								output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
#pragma warning restore CS0618 // Type or member is obsolete
								return false;
							}

							break;
						}
				}
			}
			// Reached when the checks were skipped or all passed; every failing path has already
			// returned false.
			return true;
		}

		/// <summary>
		/// Rewrites the layout XML for this slot. Nodes with no slot name are skipped; otherwise
		/// the slot's definition child is located by name and its XPath selects the elements to
		/// change.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (String.IsNullOrEmpty(this.LayoutSlotName))
				return;

			LayoutDefinitionVariableNode variableDef = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			// An optional slot that is not included has every matching element removed instead of
			// rewritten.
			if (variableDef.Optional && !this.Include)
			{
				// Matches are gathered first so the document is not changed while the XPath result
				// is still being enumerated.
				List<XmlNode> parent = new List<XmlNode>();
				foreach (XmlNode node in xml.SelectNodes(variableDef.VariableXpathSearchExpression))
				{
					parent.Add(node);
				}

				foreach (var node in parent)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}


			foreach (XmlNode node in xml.SelectNodes(variableDef.VariableXpathSearchExpression))
			{
				// Points the element at this node's data: an attribute name, or an
				// ampersand-prefixed variable or SDT variable, as built by GetAttributeValue.
				node.Attributes["attribute"].Value = this.GetAttributeValue();

				// labelCaption may be absent from the template element, so it is created before
				// Description is written into it.
				if (node.Attributes["labelCaption"] == null)
				{
					var labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
					node.Attributes.Append(labelCaption);
				}
				node.Attributes["labelCaption"].Value = this.Description;

				// Inside a grid (the grandparent being a BaseGridNode) the bound control is made
				// read-only.
				if (this.Parent.Parent is Nodes.BaseGridNode)
					WebLayoutHelper.SetProperty(node, "readonly", true.ToString());

				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("SDTControlName"));

					// In a grid the specifier is expanded by GetFieldSpecifier with Item(0) steps
					// through collection levels; outside a grid the stored dotted path is used
					// unchanged.
					if (this.Parent.Parent is Nodes.BaseGridNode)
						WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.GetFieldSpecifier());
					else
						WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// The HTML-form counterpart of ApplyTransformation, using the slot's HTML XPath and the
		/// HTML property names (AttID, ReadOnly, ControlName, FieldSpecifier); it does not set a
		/// label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (String.IsNullOrEmpty(this.LayoutSlotName))
				return;

			LayoutDefinitionVariableNode variableDef = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			// Mandatory slots, and optional ones that are included, are rewritten; the remaining
			// case removes every matched element.
			if (!variableDef.Optional || this.Include)
			{
				foreach (XmlNode node in htmlForm.SelectNodes(variableDef.VariableHTMLXpathSearchExpression))
				{
					// Same value as the layout's attribute property, so both renderings bind to
					// the same data.
					node.Attributes["AttID"].Value = this.GetAttributeValue();

					if (this.Parent.Parent is Nodes.BaseGridNode)
					{
						WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
					}
					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(node, "ControlName", this.GetControlNameFromId("SDTControlName"));

						if (this.Parent.Parent is Nodes.BaseGridNode)
							WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.GetFieldSpecifier());
						else
							WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.FieldSpecifier);
					}
				}
			}
			else
			{
				var all = htmlForm.SelectNodes(variableDef.VariableHTMLXpathSearchExpression);
				var parent = new List<XmlNode>();
				foreach (XmlNode node in all)
				{
					parent.Add(node);
				}

				foreach (var node in parent)
				{
					node.ParentNode.RemoveChild(node);
				}
			}
		}

		/// <summary>
		/// Returns the text used to bind a control: the attribute name itself, "&amp;" plus the SDT
		/// variable of the nearest SDT-bearing parent, or "&amp;" plus this node's own variable;
		/// any other source value throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string value = null;
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					value = this.Attribute.GetName(this.FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					{
						BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
						value = "&" + GetVariableSDT(parentSDTNode);
						break;
					}
				case DynamicLayoutVariableSourceEnum.Variable:
					value = "&" + this.GetVariableNameFromId("Variable");
					break;
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}

			return value;
		}

		/// <summary>
		/// A grid parent supplies its grid SDT variable; any other parent is treated as a
		/// LayoutContentNode with its own SDT variable name.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode) => (baseDesignerNode is BaseGridNode) ? (baseDesignerNode as BaseGridNode).GridSDTVariableName() : (baseDesignerNode as LayoutContentNode).GetSDTVariableName();

		/// <summary>
		/// Records how the slot definition's placeholder variable "&amp;&lt;definition
		/// variable&gt;" is replaced in generated code; nothing is recorded for nodes without a
		/// slot or for excluded optional slots.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode variableDef = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				// Dictionary.Add throws on a repeated key, so each slot definition may be filled
				// by only one node that reaches this point.
				if (!variableDef.Optional || this.Include)
				{
					// Attribute and variable sources map the placeholder straight to the
					// GetAttributeValue text, for example a plain attribute name or "&Price".
					if ((this.Source == DynamicLayoutVariableSourceEnum.Variable) || (this.Source == DynamicLayoutVariableSourceEnum.Attribute))
						variableNameMap.Add("&" + variableDef.GetVariableNameFromId("Variable"), this.GetAttributeValue());
					else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode sdtNode = CommonHelpers.GetParentSDTNode(this);
						var sdtVariable = "&" + this.GetVariableSDT(sdtNode);
                        // Example: with an SDT variable Sdt and field specifier Lines.Qty, a grid
                        // row gives "&Sdt.CurrentItem.Lines.Qty" and a plain layout gives
                        // "&Sdt.Lines.Qty".
                        if (this.Parent.Parent is BaseGridNode)
                            variableNameMap.Add("&" + variableDef.GetVariableNameFromId("Variable"), sdtVariable + ".CurrentItem." + this.FieldSpecifier);
                        else
                            variableNameMap.Add("&" + variableDef.GetVariableNameFromId("Variable"), sdtVariable + "." + this.FieldSpecifier);
                        // SDT placeholders also map to the SDT control name, because the generated
                        // control for an SDT field is named separately from its variable.
                        varAsControlNameMap.Add("&" + variableDef.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		/// <summary>
		/// Lazy iterator that yields up to three variables, each tagged with the VariableDef id its
		/// name is built from; nothing runs until the caller enumerates.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			// Only the Variable source needs its own variable; attribute and SDT sources bind to
			// things that already exist.
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				var variable = new Jalnora.Genexus.Common.Variable(varPart);
				this.DefineVariableBasedOnBasedOnReference(variable);
				yield return new FormVariable(variable, "Variable");
			}

			// The row-selection and summary variables copy the node's type from its source: the
			// attribute itself, the SDT item, or the BasedOn reference.
			if (this.GenerateRowSelectionVariable)
			{
				var selectionVariable = new Jalnora.Genexus.Common.Variable(varPart);
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						{
							selectionVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
							break;
						}
					case DynamicLayoutVariableSourceEnum.SDT:
						{
							this.DefineVariableBasedOnBasedOnSDTITem(selectionVariable);
							break;
						}
					case DynamicLayoutVariableSourceEnum.Variable:
						{
							this.DefineVariableBasedOnBasedOnReference(selectionVariable);
							break;
						}
				}
				yield return new FormVariable(selectionVariable, "RowSelectionVariable");
			}

			// The summary variable is produced only when the enclosing grid lists this item in its
			// summary.
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
			{
				var valueVariable = new Jalnora.Genexus.Common.Variable(varPart);
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						{
							valueVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
							break;
						}
					case DynamicLayoutVariableSourceEnum.SDT:
						{
							this.DefineVariableBasedOnBasedOnSDTITem(valueVariable);
							break;
						}
					case DynamicLayoutVariableSourceEnum.Variable:
						{
							this.DefineVariableBasedOnBasedOnReference(valueVariable);
							break;
						}
				}

				yield return new FormVariable(valueVariable, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Requires BasedOn to be set; any BasedOn kind other than Domain is looked up as an
		/// attribute, and a key that does not resolve to one leaves AttributeBasedOn null.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
		{
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
				return;
			}

			var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
		}

		/// <summary>
		/// Types the variable from the SDT item found by walking FieldSpecifier through the SDT
		/// referenced by this node.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}

		/// <summary>
		/// Fills the node's source-specific property from the attribute that the slot definition
		/// picks among the datasource's attributes, then turns on the loading flags that the
		/// enclosing grid supports.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute attribute;
			bool selectedKey;

			// Selection of the attribute and of the key flag is left entirely to the slot
			// definition; a null attribute leaves the source properties untouched.
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out attribute, out selectedKey);

			if (attribute != null)
			{
				this.CandidateInternalName = attribute.Name;

				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						{
							this.Field = attribute.Name;
							break;
						}
					case DynamicLayoutVariableSourceEnum.Variable:
						{
							this.BasedOn = attribute.BasedOn;
							break;
						}
					case DynamicLayoutVariableSourceEnum.Attribute:
						{
							this.Attribute = new KBObjectReference(attribute.BasedOn.ObjKey);
							break;
						}
				}

				if (selectedKey)
				{
					this.SelectedKey = true;
				}
			}

            // These flags are only ever switched on here, never cleared, so earlier settings
            // survive when the grid has no base transaction or data provider.
            var gridSource = this.GetParent<BaseGridNode>();

            if (gridSource != null)
            {
                if (gridSource.BaseTrn != null)
                    LoadFromAttribute = true;

                if (gridSource.DataProvider != null)
                    LoadFromDataProvider = true;
            }
		}
		
		#region IGridVariableNode Members

		public bool ShowInExtraSmall => true;

		public bool ShowInSmall => true;

		public bool ShowInMedium =>true;

		public bool ShowInLarge => true;


		public string GetColumnFiltersSectionControlName()
		{
			return this.GetControlNameFromId("ColumnsFilterSection");
		}


		public bool ShouldShowInSelectedGrid() => false;

		public string SelectedVariableName => null;

		public string GridKeyVariableName => null;
		#endregion

		/// <summary>
		/// Loading from an attribute needs all three: a BasedOn reference, of the attribute kind,
		/// and the LoadFromAttribute flag.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute;
		}

		/// <summary>
		/// Looks first at the parent LayoutContentNode's BasedOnSDT, returning it with an empty
		/// level; otherwise uses the grandparent grid's GridSDT and LevelGridSDT. With no parent
		/// both results are empty or null.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
			if (node.Parent != null) 
			{
				LayoutContentNode layoutContent = node.Parent as LayoutContentNode;
				if (layoutContent.BasedOnSDT != null)
                {
					levelSDT = string.Empty;
					return layoutContent.BasedOnSDT;
                }

				// When the grandparent is not a grid, levelSDT is null and no SDT is found.
				BaseGridNode grid = node.Parent.Parent as BaseGridNode;
				levelSDT = grid?.LevelGridSDT;
				if (grid != null)
					return grid.GridSDT;
				return null;
			}


			levelSDT = string.Empty;
			return null;
		}

		/// <summary>
		/// Returns null when the reference is missing, does not resolve in the model, or resolves
		/// to something other than an SDT.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(Jalnora.Architecture.Common.Objects.KBObjectReference objref)
		{
			if (objref != null)
			{
				Jalnora.Architecture.Common.Objects.KBObject obj = objref.GetKBObject(this.FormDesignerPart.Model);
				if (obj != null)
				{
					if (obj is Jalnora.Genexus.Common.Objects.SDT)
						return obj as Jalnora.Genexus.Common.Objects.SDT;
				}
			}

			return null;
		}

		/// <summary>
		/// Rewrites FieldSpecifier for use in a grid row by walking the SDT structure one segment
		/// at a time and inserting Item(0) wherever the level being searched is a collection.
		/// </summary>
		private string GetFieldSpecifier()
        {
            var sdt = GetSDTFromReference(this.SDT);
            var sdtStructurePart = sdt.Parts.Get<SDTStructurePart>();
            string[] fieldSpecifier = this.FieldSpecifier.Split('.');
            StringBuilder sb = new StringBuilder();
            int lastIndex = 0;

            ISDTStructureItem node = sdtStructurePart.Root;

            // The walk stops early once a segment resolves to a leaf item, since only levels have
            // children to search.
            for (int i = 0; i < fieldSpecifier.Length && node is SDTLevel; i++)
            {
                SDTLevel sdtNode = node as SDTLevel;
                string field = fieldSpecifier[i];
                if (i > 0) sb.Append(".");

                // Example: a collection root with specifier Name gives Item(0).Name; a
                // non-collection root with Order.Qty, where Order is a collection level, gives
                // Order.Item(0).Qty.
                if (sdtNode.IsCollection)
                    sb.Append("Item(0)." + field);
                else
                    sb.Append(field);
                // Names are compared case-insensitively; a segment with no match throws a designer
                // exception naming the field and the SDT.
                var levelItems = sdtNode.Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
                if (levelItems.Count() <= 0)
                    throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));

                node = levelItems.ElementAt(0) as ISDTStructureItem;
                lastIndex = i;
            }

            // Ending on a level means the specifier names a group rather than a field, so there is
            // no single value to bind.
            if (node is SDTLevel)
                return null;
            // A leaf reached before the last segment leaves extra segments unresolved, which also
            // yields null.
            if (lastIndex != fieldSpecifier.Length - 1)
                return null;

            return sb.ToString();
        }

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			get
			{
				return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
			}
		}

		public bool Visible
		{
			get
			{
				return true;
			}
		}

		string IGridItem.InternalName => this.InternalName;

		public bool Readonly
		{
			get
			{
				return true;
			}
		}

		public string GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		/// <summary>
		/// Included either by choice or because the slot definition exists and is not optional; an
		/// excluded node whose slot definition is missing counts as not included.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !(((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName))?.Optional ?? true);
		}

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.Never;
		}


		public string VariableName
		{
			get
			{
				return this.GetVariableNameFromId("Variable");
			}
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// Appends Load-event statements that fill this node's variable. Example: in a DataProvider
		/// grid with LoadFromDataProvider set, and names Price and Item, it writes "&amp;Price =
		/// &amp;Item.Price".
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			// The DataProvider assignment wins and ends the method, so the attribute load below is
			// never emitted as well.
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				sb.AppendLine(string.Concat(new string[] { "&", this.GetVariableNameFromId("Variable"), " = &", gridNode.GetVariableNameFromId("DataProviderSdtItem"), ".", this.GetVariableNameFromId("Variable") }));
				return;
			}

			// SDT fields are read through the SDT variable, so no separate assignment is written.
			if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
			{
				return;
			}

			// BasedOn is set for Variable sources that passed validation. When it is not set, as
			// for Attribute sources, nothing is emitted.
			if (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				if (LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
				{
					var attribute = new KBObjectReference(this.BasedOn.ObjKey);
					sb.AppendLine("&" + this.GetVariableNameFromId("Variable") + " = " + attribute.GetName(this.FormDesignerPart.Model));
				}
			}
		}

		/// <summary>
		/// Resolves TypeInfo on each read, so it follows changes to Source, Attribute, BasedOn or
		/// FieldSpecifier.
		/// </summary>
		public Jalnora.Genexus.Common.eDBType DataType => TypeInfo.Type;

		/// <summary>
		/// Sources other than Attribute and Variable are treated as SDT, using the item found by
		/// walking FieldSpecifier.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject TypeInfo
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					return (Jalnora.Genexus.Common.ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);

				return (Jalnora.Genexus.Common.ITypedObject)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
			}
		}
		/// <summary>
		/// The expression that reads this node's value in generated code: the attribute name,
		/// "&amp;" plus the variable name, or for SDT fields "&amp;&lt;grid SDT
		/// variable&gt;.CurrentItem.&lt;item name&gt;", which uses only the leaf item's name.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;

				if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					return "&" + this.VariableName;

				Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);

				// An SDT field outside a grid has no row to read from, so the expression is empty.
				BaseGridNode grid = this.GetParent<BaseGridNode>();
				if (grid != null)
					return "&" + grid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
				else
					return string.Empty;
			}
		}

		/// <summary>
		/// Attribute sources give the attribute name and variable sources the variable name without
		/// the ampersand; SDT sources give an empty string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;

				if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					return this.VariableName;

				return string.Empty;
			}
		}

		public string AggregationVariableName { get { return null; } }

		bool IValidateNode.IsValid() => this.IsValid();
	}
}
