/*
 * Models one variable slot of a dynamic layout, bound to an attribute, a form variable or an SDT
 * field according to Source. Property getters and the default-value and visibility resolvers feed
 * the designer. ApplyTransformation, ApplyTransformationToHtmlForm and
 * AddControlsToTransformationMap rewrite the layout template's XML and name maps by matching
 * LayoutSlotName against the layout's slot definitions. GetVariables emits the form variables the
 * node needs, and the grid members supply expressions and load code when the node's grandparent is
 * a grid. Most members walk the node tree to the parent content node, slot definition or enclosing
 * grid, so they expect the node to be attached under a LayoutContentNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Standard;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using LanviRa.Resources;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares ids for three hidden variables and two hidden controls, each named from a pattern
	/// on InternalName. With InternalName "Price" they resolve to Price, SelectionSummary_Price,
	/// S_Price, Price_ColumnsFilterSection and SDTLayoutVariable_Price. GetVariableNameFromId and
	/// GetControlNameFromId look names up by these ids, and the FormVariable ids yielded by
	/// GetVariables match the variable ids here. The two icon ids are the names ImageName returns
	/// for slots that will not show.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.Hidden, "{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Hidden, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("SDTControlName", ControlType_Enum.FloatingControl, ControlVisibilityType_Enum.Hidden, "SDTLayoutVariable_{InternalName}", true)]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include", InternalNameVisible = true)]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IValidateNode, IGridAttributeNode, IGridSDTVariableNode
	{
		/// <summary>
		/// Builds the caption from a base text and a slot suffix. The base text is "Not Included"
		/// when Include is off, otherwise the attribute name, "SdtName.FieldSpecifier" or the
		/// internal name, with fallbacks when the reference is missing. The suffix is the slot name
		/// in parentheses, or " (Invisible)" for an empty slot. An excluded node in slot Title
		/// reads "Not Included (Title)", and a variable node Amount with no slot reads "Amount
		/// (Invisible)".
		/// </summary>
		public override string InternalCaption
		{ 
			get 
			{
				string caption;
				if (!Include)
				{
					caption = "Not Included";
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					if (Attribute != null)
					{
						caption = Attribute.GetName(FormDesignerPart.Model);
					}
					else
					{
						caption = "Attribute";
					}
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					// Both the SDT name and FieldSpecifier must be non-empty; otherwise the base
					// class caption is used.
					if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
					{
						caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);						
					}
					else
					{
						caption = base.InternalCaption;
					}
				}
				else 
				{
					caption = InternalName;
				}

				if (string.IsNullOrEmpty(LayoutSlotName))
				{
					caption = caption + " (Invisible)";	
				}
				else 
				{
					caption = caption + " (" + LayoutSlotName + ")";
				}

				return caption;				
			} 
		}

		/// <summary>
		/// SDT-sourced nodes always show the SDT icon. Attribute and variable nodes show their
		/// normal icon only when WillBeIncluded holds and the slot name is set; otherwise they show
		/// the not-included icons declared on the class. Any source other than Attribute or SDT
		/// falls to the variable branch.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						{
							if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
							{
								return "Attribute";
							}
							return "NOT_INCLUDED_ATT";
						}
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						{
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
		}

		/// <summary>
		/// Name of the layout definition slot this node fills. Every lookup of the matching
		/// LayoutDefinitionVariableNode compares a child's InternalName with this value, and an
		/// empty value makes the transformations skip the node.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only for optional slots. For a mandatory slot the
		/// transformations render the slot whether or not it is set.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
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
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Defaults to true only when the related attribute is in the primary key of the grid's
		/// base transaction, as decided in GetDefaultValue. IsSelectedKey exposes it to grid code.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		#region Sdt Propeties

		/// <summary>
		/// Defaults from GetParentSDTAndLevel, so it follows the SDT of the parent content node or
		/// of the enclosing grid.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[ReadOnly(true)]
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
		/// Dot-separated path to the SDT item, defaulting to the grid level prefix joined with
		/// Field. GetFieldSpecifier, TypeInfo and DefineVariableBasedOnBasedOnSDTITem all resolve
		/// the item from this path.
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

		#region variable properties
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
		#endregion

		#region attribute properties
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}
		#endregion

		/// <summary>
		/// Returns a new, empty dictionary each time, so this node adds no extra properties to the
		/// grid control.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// True only when the node sits inside a grid that asks for new row selection and the
		/// node's data type supports selection. Reading DataType resolves TypeInfo, which
		/// dereferences the reference that belongs to the current Source.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode gridNode = GetParent<BaseGridNode>();
				if (gridNode != null && gridNode.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType))
				{
					return true;
				}

				return false;
			}
		}

		public string GridRowSelectionVariableName
		{
			get { return GetVariableNameFromId("RowSelectionVariable"); }
		}

		public string SelectionSummaryVariableName
		{
			get { return GetVariableNameFromId("SelectionSummaryVariable"); }
		}

		#region IVisibleProperty Members

		/// <summary>
		/// Routes each property name to the source that uses it, so the property grid shows only
		/// the SDT, variable or attribute fields that match Source. SelectedKey shows only inside a
		/// grid. Names not listed are visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "SelectedKey":
					return (gridNode != null);
				case "Field":
				case "SDT":
				case "FieldSpecifier":
					return (Source == DynamicLayoutVariableSourceEnum.SDT);
				case "BasedOn":
				case "VariableName":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					return (Source == DynamicLayoutVariableSourceEnum.Variable);
				case "Attribute":
					return (Source == DynamicLayoutVariableSourceEnum.Attribute);
				case "Include":
					{
						// Include can be toggled only for an optional slot; if no slot definition
						// matches LayoutSlotName, the property stays visible.
						LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
							n => n.InternalName == LayoutSlotName);
						return (varDefinition != null) ? varDefinition.Optional : true;
					}
			}

			return true;
		}
		#endregion

		#region IDefaultValue Members

		/// <summary>
		/// Supplies designer defaults by property name; the return value tells the caller whether
		/// value holds a default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			string level = string.Empty;
			BaseGridNode gridNode;

			value = null;

			switch (propertyName)
			{
				case "SDT":
					{
						// The reference is null when the node has no parent, and then no default
						// is reported.
						value = GetParentSDTAndLevel(this, out level);
						return value != null;
					}
				case "FieldSpecifier":
					{
						// The SDT reference is discarded and only the level prefix is used. With
						// level "Lines" and Field "Qty" the default is "Lines.Qty"; with no level
						// it is just "Qty", and a null Field then yields no default.
						GetParentSDTAndLevel(this, out level);
						if (!string.IsNullOrEmpty(level))
						{
							value = level + "." + Field;
						}
						else
						{
							value = Field;
						}
						return value != null;
					}
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					{
						gridNode = GetParent<BaseGridNode>();
						// value is a boxed bool and never null, so both flags always get a
						// default: true when the enclosing grid has a data provider, false
						// otherwise or outside a grid.
						value = (gridNode != null && gridNode.DataProvider != null);
						return value != null;
					}
				case "SelectedKey":
					{
						LayoutGridNode layoutGrid = GetParent<LayoutGridNode>();
						Attribute relatedAtt = GetRelatedAttribute();
						// value becomes true only when the related attribute is found by name in
						// the primary key of the base transaction's root level. In every other
						// case it stays null, no default is reported, and SelectedKey stays unset.
						if (relatedAtt != null && layoutGrid != null && layoutGrid.BaseTrn != null)
						{
							Transaction trn = layoutGrid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
							if (((TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
							{
								value = true;
							}
						}
						return value != null;
					}
				case "Source":
					{
						// Taken from the parent, which is cast to LayoutContentNode.
						value = (this.Parent as LayoutContentNode).DefaultSource;
						break;
					}
				case "Description":
					{
						// SDT-sourced nodes get no description default.
						if (Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							value = GetDefaultDescriptionForAttribute(properties);
						}
						else if (Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							value = GetDefaultDescriptionForVariable(properties);
						}
						break;
					}
			}

			// SDT, FieldSpecifier, LoadFrom* and SelectedKey return from inside the switch, so
			// only Source, Description and unknown names reach this line, where true means a
			// default was produced.
			return value != null;
		}

		#endregion

		#region private methods

		/// <summary>
		/// Resolves the attribute behind the node: the referenced attribute for Attribute source,
		/// or the BasedOn attribute for a variable based on an attribute. It returns null for a
		/// domain-based variable or an SDT field. Only the SelectedKey default uses it.
		/// </summary>
		private Attribute GetRelatedAttribute()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
				case DynamicLayoutVariableSourceEnum.Variable:
					if ((BasedOn != null) && (BasedOn.BasedOn == BasedOnType.Attribute))
					{
						return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
					}
					break;
			}
			return null;
		}

		/// <summary>
		/// Gets the default description, based on Binded Attribute or its name
		/// </summary>
		/// <param name="properties"></param>
		/// <returns></returns>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			// Reads Attribute and InternalName from the property bag passed in rather than from
			// this node's own getters. With an attribute set, its contextual title becomes the
			// description; otherwise the singular form of the internal name is used as is.
			KBObjectReference bindedAttRef = properties.GetPropertyValue<KBObjectReference>("Attribute");

			if (bindedAttRef != null)
			{
				Attribute relatedAtt = bindedAttRef.GetKBObject(FormDesignerPart.Model) as Attribute;
				return relatedAtt.ContextualTitleProperty;
			}

			//No other option but posible default from its name
			string name = properties.GetPropertyValue<string>("InternalName");
			return Pluralizer.ToSingular(name);
		}

		/// <summary>
		/// Gets default description
		/// Use attribute description 
		/// Use  CamelCase Based On Domain/Attribute splited by spaces)
		/// </summary>
		/// <param name="properties"></param>
		/// <returns></returns>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value = null;
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			// A variable based on an attribute takes that attribute's contextual title. Otherwise
			// the internal name is made singular and a space goes between each lowercase letter
			// and the uppercase letter after it, so a singular form CustomerName becomes "Customer
			// Name". An empty or null name gives an empty description.
			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
			{
				Attribute relatedAtt = (Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
				value = relatedAtt.ContextualTitleProperty;

			}
			else
			{
				string name = properties.GetPropertyValue<string>("InternalName");

				if (!string.IsNullOrEmpty(name))
				{
					value = Regex.Replace(Pluralizer.ToSingular(name), "([a-z])([A-Z])", "$1 $2");
				}
				else
				{
					value = string.Empty;
				}
			}
			return value;
		}
		#endregion

		#region IValidate Members
		
		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// Returns true both for a valid node and for one that needs no checks. It returns false
		/// after adding one error to output for the first missing piece it finds.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool valid = true;

			// An excluded node in an optional slot has nothing to render, so it skips the checks.
			// Excluded nodes in mandatory slots are still validated, because the transformations
			// render them anyway.
			if (!this.Include)
			{
				var varDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
					n => n.InternalName == LayoutSlotName);
				valid = !varDefinition.Optional;
			}

			if (!valid)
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
					// VariableName is the generated name from the "Variable" id. Any character
					// other than an ASCII letter, digit or underscore fails here, and so does an
					// empty name.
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

		#endregion

		#region IXmlTransformation Members
		/// <summary>
		/// Rewrites the layout template XML for this slot. Nodes matched by the slot's XPath are
		/// bound to this node's data, or removed when the slot is optional and Include is off.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionVariableNode varDefinition;

			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}

			varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			//If the variable is not optional then we have no chance and will render only one instance (we'll do our best)
			if (Include || varDefinition.Optional == false)
			{
				foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					// Points the template control at the text from GetAttributeValue, for example
					// "&Price" for a variable node.
					node.Attributes["attribute"].Value = GetAttributeValue();

					// labelCaption may be absent in the template, so it is created before
					// Description is written.
					if (node.Attributes["labelCaption"] == null)
					{
						XmlAttribute att = xml.OwnerDocument.CreateAttribute("labelCaption");
						node.Attributes.Append(att);
					}
					node.Attributes["labelCaption"].Value = Description;

					// When Parent.Parent is a grid, the content node is a grid row, and items
					// there are rendered read-only.
					if (this.Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(node, "readonly", "True");
					}

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("SDTControlName"));

						// Inside a grid, GetFieldSpecifier expands the SDT path with Item(0) for
						// collection levels and may return null. Outside a grid the raw
						// FieldSpecifier is written.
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
			else
			{
				// Matches are copied into a list first, so nodes are removed only after the
				// SelectNodes result has been fully enumerated.
				List<XmlNode> varNodes = new List<XmlNode>();
				foreach (XmlNode aux in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					varNodes.Add(aux);
				}

				foreach (XmlNode varNode in varNodes)
				{
					varNode.ParentNode.RemoveChild(varNode);
				}
			}
		}

		/// <summary>
		/// Applies the same binding and removal as ApplyTransformation to the HTML form. It uses
		/// the slot's HTML XPath and the AttID, ReadOnly, ControlName and FieldSpecifier
		/// properties, and leaves labelCaption alone.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionVariableNode varDefinition;

			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}

			varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			//If the variable is not optional then we have no chance and will render only one instance (we'll do our best)
			if (Include || varDefinition.Optional == false)
			{
				foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
				{
					node.Attributes["AttID"].Value = GetAttributeValue();

					if (this.Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
					}

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(node, "ControlName", GetControlNameFromId("SDTControlName"));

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
			else
			{
				List<XmlNode> varNodes = new List<XmlNode>();
				foreach (XmlNode aux in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
				{
					varNodes.Add(aux);
				}

				foreach (XmlNode varNode in varNodes)
				{
					varNode.ParentNode.RemoveChild(varNode);
				}
			}
		}

		/// <summary>
		/// Produces the text bound to template controls. Attribute source gives the bare attribute
		/// name, Variable gives "&amp;" plus the generated variable name, and SDT gives "&amp;"
		/// plus the SDT variable of the nearest grid or content node. Any other Source throws
		/// NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
			string attValue = null;
			BaseDesignerNode sdtNode;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					attValue = Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					attValue = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					sdtNode = CommonHelpers.GetParentSDTNode(this);
					attValue = "&" + GetVariableSDT(sdtNode);
					break;
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}

			return attValue;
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
		#endregion

		#region IDynamicNodeMap Members
		/// <summary>
		/// Records how template variable names map to this node's data. Keys are "&amp;" plus the
		/// slot definition's own "Variable" name. Attribute and variable nodes map to
		/// GetAttributeValue. SDT nodes map to "&amp;GridSdt.CurrentItem.Qty" inside a grid or
		/// "&amp;Sdt.Qty" outside, and also map the same key to the SDT control name in
		/// varAsControlNameMap. Dictionary.Add throws if a key is already present.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				// Uses the same inclusion rule as the transformations: mandatory slots and
				// included nodes are mapped.
				if (varDefinition.Optional == false || Include == true)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
						variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
					else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode sdtNode = CommonHelpers.GetParentSDTNode(this);
						string sdtVariable = "&" + GetVariableSDT(sdtNode);

						if (this.Parent.Parent is BaseGridNode)
						{
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtVariable + ".CurrentItem." + FieldSpecifier);
						}
						else 
						{
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtVariable + "." + FieldSpecifier);
						}
						varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
					}

				}
			}

		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// A lazy iterator that yields up to three variables, each tagged with an id declared on
		/// the class. The node's own variable comes only for Variable source. A row-selection copy
		/// comes when GenerateRowSelectionVariable holds, and a selection-summary copy when the
		/// enclosing grid includes this item in its summary. Each copy takes its type from the
		/// attribute, BasedOn or SDT item according to Source. Nothing runs until the result is
		/// enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable variable = new Variable(varPart);
				this.DefineVariableBasedOnBasedOnReference(variable);
				yield return new FormVariable(variable, "Variable");
			}

			if (GenerateRowSelectionVariable)
			{
				Variable svvariable = new Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					svvariable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					this.DefineVariableBasedOnBasedOnReference(svvariable);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					this.DefineVariableBasedOnBasedOnSDTITem(svvariable);
				}
				yield return new FormVariable(svvariable, "RowSelectionVariable");
			}

			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
			{
				Variable variable = new Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					variable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					this.DefineVariableBasedOnBasedOnReference(variable);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					this.DefineVariableBasedOnBasedOnSDTITem(variable);
				}
				yield return new FormVariable(variable, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// A Domain BasedOn sets the domain. Any other kind is treated as an attribute, and the
		/// as-cast leaves AttributeBasedOn null when the key is not an attribute.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			}
		}

		/// <summary>
		/// Finds the SDT item at FieldSpecifier within the node's SDT and lets EDBTypeHelper type
		/// the variable from it; the direct cast expects an SDTItem.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}
		#endregion

		/// <summary>
		/// Fills the node from the inference done by the slot definition. When an attribute is
		/// chosen, CandidateInternalName, Field, BasedOn and Attribute are all set from it whatever
		/// Source is, and a key attribute also turns on SelectedKey. Nothing is cleared when no
		/// attribute is chosen. Inside a grid the load flags are only ever set to true:
		/// LoadFromAttribute for a base transaction, LoadFromDataProvider for a data provider.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute selectedAttribute;
			bool isKey;

			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out selectedAttribute, out isKey);

			if (selectedAttribute != null)
			{
				CandidateInternalName = selectedAttribute.Name;
				Field = selectedAttribute.Name;
				BasedOn = selectedAttribute.BasedOn;
				Attribute = new KBObjectReference(selectedAttribute.BasedOn.ObjKey);
				if (isKey)
				{
					SelectedKey = true;
				}
			}

			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null)
			{
				if (gridNode.BaseTrn != null)
				{
					LoadFromAttribute = true;
				}
				if (gridNode.DataProvider != null)
				{
					LoadFromDataProvider = true;
				}
			}
		}

		/// <summary>
		/// True when Include is on or the matching slot is mandatory.
		/// </summary>
		private bool WillBeIncluded()
		{
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
				n => n.InternalName == LayoutSlotName);
			return Include || !varDefinition.Optional;
		}

		#region internal logic
		/// <summary>
		/// Finds the SDT the node's fields come from and the level path within it. A parent with
		/// BasedOnSDT wins, with an empty level. Otherwise the grandparent is taken as a grid, and
		/// its GridSDT and LevelGridSDT are returned. A node with no parent yields null and an
		/// empty level.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			LayoutContentNode parent = node.Parent as LayoutContentNode;

			if (parent.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return parent.BasedOnSDT;
			}

			var grid = node.Parent.Parent as BaseGridNode;
			levelSDT = grid.LevelGridSDT;
			return grid.GridSDT;
		}

		/// <summary>
		/// Returns null for a null reference or when the referenced object is not an SDT.
		/// </summary>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject sdt;

				sdt = (KBObject)objref.GetKBObject(FormDesignerPart.Model);

				if (sdt != null && sdt is SDT)
				{
					return (SDT)sdt;
				}
			}
			return null;
		}

		/// <summary>
		/// Rewrites FieldSpecifier into an indexed path for grid rows by walking the SDT structure
		/// from its root. Each segment whose containing level is a collection gets an Item(0).
		/// prefix, and segment names match without regard to case. With a root that is not a
		/// collection and a collection level Lines holding Qty, "Lines.Qty" becomes
		/// "Lines.Item(0).Qty". An unknown segment throws WebPanelDesignerException.
		/// </summary>
		private string GetFieldSpecifier()
		{
			string[] levels;

			SDT sdt = GetSDTFromReference(SDT);
			var sdtStructure = sdt.Parts.Get<SDTStructurePart>();

			levels = FieldSpecifier.Split('.');

			StringBuilder specifier = new StringBuilder();
			ISDTStructureItem item = sdtStructure.Root;
			int lastLevel = 0;

			// The loop stops early once a segment resolves to a leaf item; lastLevel records the
			// last segment consumed.
			for (int i = 0; i < levels.Length && item is SDTLevel; i++)
			{
				SDTLevel level = item as SDTLevel;

				string field = levels[i];

				if (i > 0)
				{
					specifier.Append(".");
				}

				if (level.IsCollection)
				{
					specifier.Append("Item(0)." + field);
				}
				else
				{
					specifier.Append(field);
				}

				var levelsWithCurrent = level.Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());

				if (levelsWithCurrent.Count() <= 0)
				{
					throw new WebPanelDesignerException(String.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));
				}

				item = (ISDTStructureItem)levelsWithCurrent.ElementAt(0);
				lastLevel = i;
			}

			// A path ending on a level rather than an item gives null. So does a path with
			// segments left after a leaf: "Qty.Extra" stops at Qty with lastLevel 0, against a
			// length of 2.
			if (item is SDTLevel)
			{
				return null;
			}

			if (lastLevel == levels.Length - 1)
			{
				return specifier.ToString();
			}

			return null;
		}
		#endregion

		#region IGridItem Members

		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool")]
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		/// <summary>
		/// Builds a new ClassType named Attribute_Grid on each read.
		/// </summary>
		public ClassType Theme
		{
			get
			{
				return new ClassType(FormDesignerPart.Model, "Attribute_Grid");
			}
		}

		/// <summary>
		/// This grid item is always visible at every breakpoint and is never shown in a selected
		/// grid. The null names below mean it has no selected, key or aggregation variable.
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

		string IGridItem.InternalName
		{
			get { return InternalName; }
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

		#endregion

		#region IGridAttributeNode Members
		/// <summary>
		/// Requires a BasedOn of attribute kind and the LoadFromAttribute flag.
		/// </summary>
		public bool ShouldLoadFromAttribute() { return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute; }

		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Appends one load-event assignment for the grid row. In a data-provider grid with
		/// LoadFromDataProvider, it writes "&amp;Price = &amp;DPItem.Price", copying the same-named
		/// member of the provider item, with a line break after it. Otherwise, a non-SDT node based
		/// on an attribute with LoadFromAttribute writes "\r\n&amp;Price = ProductPrice", with the
		/// break before. Anything else writes nothing.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			else if (Source != DynamicLayoutVariableSourceEnum.SDT && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute
				&& grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference att = new KBObjectReference(BasedOn.ObjKey);
				sb.AppendFormat("\r\n&{0} = {1}", GetVariableNameFromId("Variable"), att.GetName(FormDesignerPart.Model));
			}
		}
		#endregion

		#region IGridSDTVariableNode Members

		public eDBType DataType
		{
			get { return TypeInfo.Type; }
		}

		/// <summary>
		/// Resolves the typed object for Source: the attribute, the BasedOn target, or, for any
		/// other source, the SDT item at FieldSpecifier. DataType reads its Type.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					return Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return (ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model);
				}
				else
				{
					SDT sdt = GetSDTFromReference(SDT);
					return (ITypedObject)CommonHelpers.GetSDTItem(sdt, FieldSpecifier);
				}
			}
		}
		#endregion
		
		/// <summary>
		/// Gives the expression for the node's current value: the attribute name, "&amp;" plus
		/// VariableName, or for SDT "&amp;GridSdt.CurrentItem.Qty", built from the grid's
		/// SDTVariable and the item's name. An SDT node outside a grid gives an empty string.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Name;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					return "&" + VariableName;
				else
				{
					var sdt = GetSDTFromReference(SDT);
					SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(sdt, FieldSpecifier);

					BaseGridNode gridNode = GetParent<BaseGridNode>();	
					
					return (gridNode != null) 
													? ("&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name) 
													: string.Empty ;
				}
			}
		}

		/// <summary>
		/// Name of the attribute or variable behind the node; SDT nodes have none and return an
		/// empty string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					return Attribute.GetKBObject(FormDesignerPart.Model).Name;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					return VariableName;
				else
				{
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Grid items from this node are always read-only.
		/// </summary>
		public bool Readonly
		{
			get { return true; }
		}

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.Undefined;
		}

		public string GetEffectiveVariableName()
		{
			return VariableName;
		}
		/// <summary>
		/// Control name comes from the ColumnsFilterSection id declared on the class.
		/// </summary>
		public string GetColumnFiltersSectionControlName()
		{
			return GetControlNameFromId("ColumnsFilterSection");
		}

		public string AggregationVariableName
		{
			get { return null; }
		}

		#region IValidateNode Members

		/// <summary>
		/// Explicit IValidateNode implementation that delegates to the base class IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}

		#endregion

		#region IHelpTopic Members

		public override int GetHelpPageId()
		{
			return 20899;
		}
		#endregion
	}


}
