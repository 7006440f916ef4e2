/*
 * Fills one variable slot of a layout definition with an attribute, a plain variable or an SDT
 * field, depending on Source. Property getters supply the designer's caption, icon, property
 * visibility and defaults, taking their context from the parent LayoutContentNode and, when
 * present, the enclosing BaseGridNode. During generation, each entry point looks up the slot by
 * matching LayoutSlotName against the InternalName of the layout definition's children.
 * ApplyTransformation and ApplyTransformationToHtmlForm rewrite or delete the matching XML
 * elements, AddControlsToTransformationMap records name substitutions, and GetVariables yields the
 * variables to declare. Include together with the slot's Optional flag decides whether a slot is
 * dropped, and the grid-item members describe the node when it sits inside a grid.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Collections.Generic;
using LanviRa.Resources;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Xml;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Types;
using Pluralizer = Artech.Common.Helpers.Language.Pluralizer;
using System.Text.RegularExpressions;
using DynamicDescriptionResolver = LanviRa.Utils.DynamicDescriptionResolver;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids in these VariableDef and ControlDef attributes are the strings later passed to
	/// GetVariableNameFromId and GetControlNameFromId, and their name templates embed
	/// {InternalName}. The two IconDef keys are the values ImageName returns for slots that will
	/// not be shown.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, @"LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, 
		CaptionProperties = "LayoutSlotName:InternalName", 
		ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.Public, "{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.Hidden, ControlVisibilityType_Enum.Public, "SDTLayoutVariable_{InternalName}", true)]
	
	[IconDef("NOT_INCLUDED_VAR", @"LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", @"LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the caption from a source-dependent base name plus a suffix: the slot name in
		/// parentheses, or "(Invisible)" when there is no slot name. For example, an included
		/// Attribute source referencing CustomerName in slot Title gives "CustomerName (Title)",
		/// and an excluded node with an empty slot gives "Not Included (Invisible)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string internalCaption = "Not Included";
				if (Include)
				{
					switch (this.Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (this.Attribute != null)
							{
								internalCaption = this.Attribute.GetName(this.FormDesignerPart.Model);
							}
							else
							{
								internalCaption = "Attribute";
							}
							break;
						// The SDT caption needs both a resolvable SDT name and a FieldSpecifier;
						// if either is empty, the base caption is used instead.
						case DynamicLayoutVariableSourceEnum.SDT:							
							if (this.SDT != null && !string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
							{
								internalCaption = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
							}
							else
							{
								internalCaption = base.InternalCaption;
							}
							break;
						// Variable, and any other source, is shown by the node's own InternalName.
						default:
							internalCaption = this.InternalName;
							break;
					}

				}
				if (!string.IsNullOrEmpty(LayoutSlotName))
				{
					return internalCaption + " (" + LayoutSlotName + ")";
				}

				return internalCaption + " (Invisible)";
			}
		}

		/// <summary>
		/// SDT nodes always get the SDT icon, whatever their inclusion. Attribute and Variable
		/// nodes get their normal icon only when WillBeIncluded holds and a slot name is set.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (this.WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
						{
							return "Attribute";
						}
						return "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Variable:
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
		/// Names the layout definition child this node fills. Every slot lookup in this class
		/// compares it with the InternalName of those children, so an empty value makes the
		/// transformation methods do nothing.
		/// </summary>
		[NodePropertyDefinition()]
		[System.ComponentModel.ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Whether the user may edit this is decided by IsVisibleProperty: only optional slots, or
		/// slots whose name matches no definition child, expose it.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[NodePropertyDefinition()]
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

		/// <summary>
		/// Selects which group of properties applies (SDT/Field/FieldSpecifier, BasedOn/LoadFrom*,
		/// or Attribute) and how every generation method resolves the value. Its default comes from
		/// the parent's DefaultSource.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Defaults to true when the related attribute is in the primary key of the grid's base
		/// transaction; see GetDefaultValue.
		/// </summary>
		[System.ComponentModel.Description("Include In Selection Key")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool SelectedKey
		{
			get { return this.GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[System.ComponentModel.ReadOnly(true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}
		
        /// <summary>
        /// Its default is derived from Field in GetDefaultValue, with the grid's SDT level prefixed
        /// when there is one.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
		[Category("SDT Definition")]
		[System.ComponentModel.ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition()]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition()]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

        [NodePropertyDefinition()]
		[Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinition()]
		[Category("Attribute Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// A new empty dictionary is returned on every call, so this node adds no extra grid
		/// control properties.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// Requires a parent grid that asks for row selection and a data type that supports
		/// selection. Reading DataType resolves TypeInfo, which looks up the attribute, the BasedOn
		/// type or the SDT item.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				var gridNode = GetParent<BaseGridNode>();
				return gridNode != null && gridNode.ShouldGenerateNewRowSelection() && !Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType);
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

		/// <summary>
		/// Property names not handled by the switch are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "Include":
					// When no definition child matches the slot name, Include stays editable;
					// otherwise it is editable only for optional slots, since required slots can't
					// be excluded.
					var layoutVariable = (LayoutDefinitionVariableNode)System.Linq.Enumerable.FirstOrDefault<BaseDesignerNode>((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children, n => n.InternalName == LayoutSlotName);
					if (layoutVariable == null)
					{
						return true;
					}

					return layoutVariable.Optional;

				case "FieldSpecifier":
				case "Field":
				case "SDT":
					return this.Source == DynamicLayoutVariableSourceEnum.SDT;
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
				case "VariableName":
				case "BasedOn":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Attribute":
					return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
				// The selection key flag only means something inside a grid.
				case "SelectedKey":
					return gridNode != null;
			}

			return true;
		}

		/// <summary>
		/// Returns true only when a value was produced. A null value means there is no default, so
		/// Description under an SDT source, or SelectedKey for a non-key attribute, reports false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Description":
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							value = GetDefaultDescriptionForAttribute(properties);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							value = GetDefaultDescriptionForVariable(properties);
							break;
					}
					break;
				case "Source":
					// The parent is cast with as and used directly, so this node expects to sit
					// under a LayoutContentNode.
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "SDT":
					// The SDT comes from the parent item when that item is based on an SDT, and
					// otherwise from the grandparent grid; the level output is not needed here.
					value = GetParentSDTAndLevel(this, out string sdtLevel);
					break;
				case "FieldSpecifier":
				{
					// Example: with a grid level of Lines and Field Price the default is
					// "Lines.Price". When the parent is itself based on an SDT the level is empty
					// and the default is just "Price".
					string gridSDTVariableName = string.Empty;
					GetParentSDTAndLevel(this, out gridSDTVariableName);
					if (!string.IsNullOrEmpty(gridSDTVariableName))
					{
						value = gridSDTVariableName + "." + Field;
					}
					else
					{
						value = Field;
					}
					break;
				}
				case "LoadFromAttribute":
				{
					BaseGridNode gridNode = GetParent<BaseGridNode>();
					// LoadFromAttribute defaults on when the grid has a base transaction, and stays
					// off when the node is not in a grid.
					value = gridNode != null && gridNode.BaseTrn != null;
					break;
				}
				case "LoadFromDataProvider":
				{
					// This mirrors LoadFromAttribute: it defaults on only when the enclosing grid
					// has a data provider.
					BaseGridNode gridNode = GetParent<BaseGridNode>();
					value = gridNode != null && gridNode.DataProvider != null;
					break;
				}
				case "SelectedKey":
				{
					Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
					Jalnora.Genexus.Common.Objects.Transaction trn = GetRelatedTransaction();
					// Example: an attribute CustomerId that is listed in the primary key of the
					// transaction's root level defaults to true. Any other case leaves value null,
					// so no default is reported.
					if (relatedAtt != null && trn != null && ((TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
					{
						value = true;
					}
					break;
				}
			}

			return value != null;
		}

		/// <summary>
		/// Only a LayoutGridNode ancestor counts here. Null is returned when there is no such grid,
		/// when it has no base transaction, or when the referenced object is not a Transaction.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.Transaction GetRelatedTransaction()
		{
			LayoutGridNode prmMain = this.GetParent<LayoutGridNode>();
			if (prmMain == null || prmMain.BaseTrn == null)
			{
				return null;
			}

			return prmMain.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;
		}

		/// <summary>
		/// An Attribute source yields its referenced attribute, and a Variable source based on an
		/// attribute yields that attribute. SDT sources and domain-based variables yield null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			if((this.Source == DynamicLayoutVariableSourceEnum.Attribute))
				return Attribute?.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

			if ((this.Source == DynamicLayoutVariableSourceEnum.Variable) && BasedOn != null)
			{
				if (BasedOn.BasedOn == BasedOnType.Attribute)
				{
					return Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, ((BasedOnReference)BasedOn).ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
			}
			return null;
		}

		/// <summary>
		/// Reads the Attribute from the supplied property bag, not from this node, so it works
		/// while the bag is being edited. The description is resolved in the context of the related
		/// transaction, which may be null.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(Jalnora.Common.Properties.IPropertyBag properties)
		{
			KBObjectReference attributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");

			if (attributeReference != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = attributeReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
			}

			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		private object GetDefaultDescriptionForVariable(Jalnora.Common.Properties.IPropertyBag properties)
		{
			// An attribute-based variable takes the attribute's description. A variable based on
			// anything else falls back to a name-derived description.
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				return DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
			}
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// The regex inserts a space between a lowercase letter and the uppercase letter
				// after it, so a singular name such as CustomerName becomes "Customer Name".
				return System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}

			// This empty string is non-null, so GetDefaultValue still reports it as a default.
			return string.Empty;
		}

		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// An excluded node whose slot is optional returns true before any check, because that slot
		/// will be removed. Included nodes and nodes in required slots are checked according to
		/// Source, and each failure adds an error positioned on this node.
		/// </summary>
		private bool ValidateDataSource(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool valid = true;
			if (!this.Include)
			{
				var layoutVariable = (LayoutDefinitionVariableNode)System.Linq.Enumerable.FirstOrDefault<BaseDesignerNode>((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children, n => n.InternalName == LayoutSlotName);
				valid = !layoutVariable.Optional;
			}

			if (!valid) return true;

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute != null) return true;
					output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					// The name must be one or more letters, digits or underscores, so an empty
					// name also fails.
					if (System.Text.RegularExpressions.Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$")) return true;
					output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (!string.IsNullOrEmpty(FieldSpecifier)) return true;
					output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
			}

			return true;
		}

		/// <summary>
		/// Nodes without a slot name leave the XML untouched. Otherwise the matching elements are
		/// either deleted (optional slot, not included) or rewritten to point at this node's
		/// source.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}

			var layoutVariable = (LayoutDefinitionVariableNode)System.Linq.Enumerable.FirstOrDefault<BaseDesignerNode>(layoutNode.Children, n => n.InternalName == LayoutSlotName);
			if (layoutVariable.Optional && !this.Include)
			{
				// The matches are copied into a list before removal so that no element is detached
				// while the XPath result is still being enumerated.
				List<XmlNode> nodes = new List<XmlNode>();
				foreach (XmlNode node in xml.SelectNodes(layoutVariable.VariableXpathSearchExpression))
				{
					nodes.Add(node);
				}

				foreach (XmlNode xn in nodes) { xn.ParentNode.RemoveChild(xn); }
				return;
			}

			foreach (XmlNode xn in xml.SelectNodes(layoutVariable.VariableXpathSearchExpression))
			{
				// The matched element is expected to already have an attribute named "attribute",
				// whereas labelCaption is created when it is missing and then set to Description.
				xn.Attributes["attribute"].Value = this.GetAttributeValue();
				if (xn.Attributes["labelCaption"] == null)
				{
					XmlAttribute labelCaptionAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
					xn.Attributes.Append(labelCaptionAttribute);
				}
				xn.Attributes["labelCaption"].Value = Description;

				// When the grandparent is a grid, the control is forced read-only.
				if (this.Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(xn, "readonly", true.ToString());
				}

				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(xn, "controlName", this.GetControlNameFromId("SDTControlName"));
					// Inside a grid the field path is qualified by GetFieldSpecifier (collection
					// levels become Item(0)); outside a grid the raw FieldSpecifier is written.
					if (this.Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(xn, "fieldSpecifier", this.GetFieldSpecifier());
					}
					else
					{
						WebLayoutHelper.SetProperty(xn, "fieldSpecifier", this.FieldSpecifier);
					}
				}
			}
		}

		/// <summary>
		/// Applies the same rules to the HTML form, using the slot's HTML XPath and the AttID
		/// attribute. Unlike ApplyTransformation, it does not set a label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)System.Linq.Enumerable.FirstOrDefault<BaseDesignerNode>(layoutNode.Children, n => n.InternalName == LayoutSlotName);
			if (layoutVariable.Optional == true && this.Include == false)
			{
				List<XmlNode> nodes = new List<XmlNode>();
				foreach (XmlNode node in htmlForm.SelectNodes(layoutVariable.VariableHTMLXpathSearchExpression))
				{
					nodes.Add(node);
				}

				foreach (XmlNode xn in nodes) { xn.ParentNode.RemoveChild(xn); }
				return;
			}

			foreach (XmlNode xn in htmlForm.SelectNodes(layoutVariable.VariableHTMLXpathSearchExpression))
			{
				xn.Attributes["AttID"].Value = this.GetAttributeValue();

				if (this.Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(xn, "ReadOnly", "True");
				}

				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(xn, "ControlName", this.GetControlNameFromId("SDTControlName"));
					if (this.Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(xn, "FieldSpecifier", this.GetFieldSpecifier());
					}
					else
					{
						WebLayoutHelper.SetProperty(xn, "FieldSpecifier", this.FieldSpecifier);
					}
				}
			}
		}

		/// <summary>
		/// Attributes are written by their bare name, while variables and SDTs get a leading
		/// "&amp;". For example, a Variable source whose generated variable is Price yields
		/// "&amp;Price".
		/// </summary>
		private string GetAttributeValue()
		{
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return (string)this.Attribute.GetName(this.FormDesignerPart.Model);
				case DynamicLayoutVariableSourceEnum.Variable:
					return "&" + this.GetVariableNameFromId("Variable");
				case DynamicLayoutVariableSourceEnum.SDT:
					// The SDT variable belongs to the nearest SDT-bearing ancestor, either a grid
					// or a layout content node, as GetVariableSDT decides.
					BaseDesignerNode parentSDTNode = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
					return "&" + this.GetVariableSDT(parentSDTNode);
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}
		}

		/// <summary>
		/// Anything that is not a BaseGridNode is treated as a LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
			}
			return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
		}

		/// <summary>
		/// Maps the slot's placeholder variable, as named by the layout definition, to this node's
		/// real expression. Dictionary.Add throws if the same key is added twice, so each slot must
		/// be mapped once per map. Excluded optional slots add nothing.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName) == false)
			{
				LayoutDefinitionVariableNode layoutVariable = (LayoutDefinitionVariableNode)System.Linq.Enumerable.FirstOrDefault<BaseDesignerNode>(layoutNode.Children, n => n.InternalName == LayoutSlotName);
				if (layoutVariable.Optional == false || this.Include == true)
				{
					if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + (layoutVariable.GetVariableNameFromId("Variable")), this.GetAttributeValue());
						return;
					}

					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
						string sdtParent = "&" + this.GetVariableSDT(parentSDTNode);
						// Example: with slot variable Title, an SDT variable Customer and
						// FieldSpecifier Name, a grid maps "&Title" to
						// "&Customer.CurrentItem.Name", and outside a grid to "&Customer.Name".
						if (this.Parent.Parent is BaseGridNode)
						{
							variableNameMap.Add("&" + (layoutVariable.GetVariableNameFromId("Variable")), sdtParent + ".CurrentItem." + this.FieldSpecifier);
						}
						else
						{
							variableNameMap.Add("&" + (layoutVariable.GetVariableNameFromId("Variable")), sdtParent + "." + this.FieldSpecifier);
						}

						// SDT slots also map the placeholder to the hidden control named by
						// SDTControlName.
						varAsControlNameMap.Add("&" + (layoutVariable.GetVariableNameFromId("Variable")), this.GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		/// <summary>
		/// This is an iterator, so nothing runs until it is enumerated, and it yields zero to three
		/// variables. Only a Variable source gets its own main variable, because Attribute and SDT
		/// sources reference data that already exists.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable var = new Variable(varPart);
				DefineVariableBasedOnBasedOnReference(var);
				yield return new FormVariable(var, "Variable");
			}

			if (this.GenerateRowSelectionVariable)
			{
				// The row selection variable is typed like the source: the attribute itself, the
				// BasedOn reference, or the SDT item.
				Variable var = new Variable(varPart);
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(var);
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(var);
				}
				yield return new FormVariable(var, "RowSelectionVariable");
			}

			BaseGridNode gridNode = GetParent<BaseGridNode>();
			// The summary variable is created only when the grid lists this item in its summary,
			// and it is typed the same way as the row selection variable.
			if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
			{
				Variable var = new Variable(varPart);
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(var);
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(var);
				}
				yield return new FormVariable(var, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// A domain reference sets DomainBasedOn, and any other BasedOn type is treated as an
		/// attribute. BasedOn must not be null here.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			if (this.BasedOn.BasedOn == Jalnora.SELDAZO.Common.Types.BasedOnType.Domain)
			{
				var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, ((BasedOnReference)BasedOn).ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			else
			{
				var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, ((BasedOnReference)BasedOn).ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
		}

		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			// Resolves the SDT item addressed by FieldSpecifier in the SDT referenced by the SDT
			// property, then delegates the typing.
			Jalnora.Genexus.Common.Parts.SDT.SDTItem sdt = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), FieldSpecifier);
			Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdt);
		}
		
		/// <summary>
		/// Lets the layout definition choose an attribute from the data source candidates, then
		/// records it in the property that matches Source. The grid load flags are only ever
		/// switched on here, never off, and they are set even when no attribute was chosen.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute att;

			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out att, out bool selectKey);

			if (att != null)
			{
				this.CandidateInternalName = att.Name;
				switch (Source)
				{
					case Nodes.DynamicLayoutVariableSourceEnum.SDT:
						this.Field = att.Name;
						break;
					case Nodes.DynamicLayoutVariableSourceEnum.Variable:
						this.BasedOn = att.BasedOn;
						break;
					case Nodes.DynamicLayoutVariableSourceEnum.Attribute:
						this.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(att.BasedOn.ObjKey);
						break;
				}
				if (selectKey)
				{
					this.SelectedKey = true;
				}
			}
			var grid = this.GetParent<BaseGridNode>();
			if (grid != null)
			{
				if (grid.BaseTrn != null) { LoadFromAttribute = true; }
				if (grid.DataProvider != null) { LoadFromDataProvider = true; }
			}
		}

		public string GetColumnFiltersSectionControlName()
		{
			return GetControlNameFromId("ColumnsFilterSection");
		}

		public string GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		/// <summary>
		/// A node is shown if the user included it or if its slot is required.
		/// </summary>
		private bool WillBeIncluded()
		{
			return this.Include || !((LayoutDefinitionVariableNode)System.Linq.Enumerable.FirstOrDefault<BaseDesignerNode>((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children, n => n.InternalName == LayoutSlotName)).Optional;
		}

		/// <summary>
		/// Looks for the SDT in this order. With no parent, it returns null and an empty level. If
		/// the parent is based on an SDT, it returns that SDT and an empty level. Otherwise it
		/// returns the grandparent grid's SDT and level, or null with a null level when there is no
		/// grid.
		/// </summary>
		internal Jalnora.Architecture.Common.Objects.KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			LayoutContentNode itemNode = node.Parent as LayoutContentNode;
			if (itemNode.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return itemNode.BasedOnSDT;
			}

			BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
			levelSDT = gridNode?.LevelGridSDT;
			if (gridNode != null)
			{
				return gridNode.GridSDT;
			}
			return null;
		}

		/// <summary>
		/// Returns null for a null reference, an unresolved object, or an object that is not an
		/// SDT.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(Jalnora.Architecture.Common.Objects.KBObjectReference objref)
		{
			Jalnora.Architecture.Common.Objects.KBObject sdtObject;
			if (objref != null)
			{
				sdtObject = (Jalnora.Architecture.Common.Objects.KBObject)objref.GetKBObject(this.FormDesignerPart.Model);
				if (sdtObject != null && sdtObject is Jalnora.Genexus.Common.Objects.SDT)
				{
					return (Jalnora.Genexus.Common.Objects.SDT)sdtObject;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks FieldSpecifier segment by segment through the SDT structure, prefixing "Item(0)."
		/// whenever the current level is a collection. Example: with a non-collection root and a
		/// collection level Lines, "Lines.Price" becomes "Lines.Item(0).Price".
		/// </summary>
		private string GetFieldSpecifier()
		{
			string[] itemHierarchy;
			Jalnora.Genexus.Common.Objects.SDT sdtObject = this.GetSDTFromReference(this.SDT);
			SDTStructurePart sdtStructPart = sdtObject.Parts.Get<SDTStructurePart>();
			itemHierarchy = FieldSpecifier.Split('.');
			StringBuilder qualifiedSpec = new StringBuilder();
			int lastIndex = 0;
			ISDTStructureItem levelItem = (ISDTStructureItem)sdtStructPart.Root;
			int i = 0;

			while (i < itemHierarchy.Length && levelItem is SDTLevel)
			{
				SDTLevel sdtLevelItem = (levelItem as SDTLevel);
				var @field = itemHierarchy[i];
				if (i > 0)
				{
					qualifiedSpec.Append(".");
				}
				if (sdtLevelItem.IsCollection)
				{
					qualifiedSpec.Append("Item(0)." + field);
				}
				else
				{
					qualifiedSpec.Append(field);
				}

				// Item names are matched case-insensitively, and the first match is used.
				IEnumerable<IStructureItem> levelItems = ((StructureItem<SDTLevelEntity>)sdtLevelItem).Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());

				if (levelItems.Count() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, field, sdtObject.Name));
				}
				levelItem = (ISDTStructureItem)levelItems.ElementAt(0);
				lastIndex = i;
				i++;
			}

			// A path that ends on a level rather than an item, such as "Lines", yields null.
			if (levelItem is SDTLevel)
			{
				return null;
			}

			// If a leaf item was reached before the last segment, as in "Price.Extra", lastIndex
			// falls short and the result is null.
			if (lastIndex == itemHierarchy.Length - 1)
			{
				return qualifiedSpec.ToString();
			}

			return null;
		}

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		/// <summary>
		/// Grid cells for this node use the Attribute_Grid theme class.
		/// </summary>
		public ClassType Theme
		{
			get { return new ClassType((Jalnora.Architecture.Common.Objects.KBModel)FormDesignerPart.Model, "Attribute_Grid"); }
		}

		/// <summary>
		/// The grid-item answers here are fixed: always visible at every breakpoint, never shown in
		/// the selected grid, and no selected or key variable name.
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
		/// Loading from an attribute needs the flag, an attribute BasedOn reference, or both
		/// conditions together.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute;
		}

		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Emits one assignment line. Data-provider grids copy from the grid's data provider item
		/// variable, for example "&amp;Price = &amp;DPItem.Price". SDT sources emit nothing.
		/// Attribute-based variables in other grids with LoadFromAttribute emit "&amp;Price =
		/// ProductPrice".
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, System.Text.StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine("&" + (string)this.GetVariableNameFromId("Variable") + " = &" + (string)gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + GetVariableNameFromId("Variable"));
				return;
			}
			if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
			{
				return;
			}
			// This check depends on BasedOn, not on Source.
			if (this.IsBasedOnAttribute())
			{
				if (LoadFromAttribute)
				{
					if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid)
					{
						return;
					}
					Jalnora.Architecture.Common.Objects.KBObjectReference attRef = new Jalnora.Architecture.Common.Objects.KBObjectReference(this.AttributeBasedOn());
					sb.AppendLine("&" + this.GetVariableNameFromId("Variable") + " = " + attRef.GetName(this.FormDesignerPart.Model));
				}
			}
		}

		public bool IsBasedOnAttribute()
		{
			return this.AttributeBasedOn() != null;
		}

		/// <summary>
		/// Returns null unless BasedOn exists and refers to an attribute.
		/// </summary>
		public Jalnora.Udm.Framework.EntityKey AttributeBasedOn()
		{
			if (this.BasedOn == null || this.BasedOn.BasedOn != Jalnora.SELDAZO.Common.Types.BasedOnType.Attribute)
			{
				return null;
			}

			return (EntityKey)this.BasedOn.ObjKey;
		}

		public Jalnora.Genexus.Common.eDBType DataType
		{
			get
			{
				return this.TypeInfo.Type; 
			}
		}

		/// <summary>
		/// Attribute sources are typed by the attribute, and Variable sources by the BasedOn
		/// reference. Any other source is typed by the SDT item addressed by FieldSpecifier.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject TypeInfo
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				}

				if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
				}

				Jalnora.Genexus.Common.Objects.SDT sdtObject = this.GetSDTFromReference(this.SDT);
				return (Jalnora.Genexus.Common.ITypedObject)CommonHelpers.GetSDTItem(sdtObject, FieldSpecifier);
			}
		}

		public string ValueExpression
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						{
							return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
						}
					case DynamicLayoutVariableSourceEnum.Variable:
						{
							return "&" + this.VariableName;
						}
					// For SDT sources only the leaf item name is used, under the grid's SDT
					// variable CurrentItem. Outside a grid the result is an empty string.
					default:
						{
							var sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), FieldSpecifier);
							BaseGridNode parentGrid = base.GetParent<BaseGridNode>();
							if (parentGrid == null)
							{
								return string.Empty;
							}

							return "&" + parentGrid.GetVariableNameFromId("SDTVariable") +  ".CurrentItem." + sdtItem.Name;
						}
				}
			}
		}

		public string EffectiveVarAttName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
					case DynamicLayoutVariableSourceEnum.Variable:
						return VariableName;
					// SDT sources have no single variable or attribute name, so the result is
					// empty.
					default:
						return string.Empty;
				}
			}
		}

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

		/// <summary>
		/// Aggregation for this item is always Sum.
		/// </summary>
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation() {
			return IncludeAggregation_Enum.Sum;
		}
		#region Overrides

		public override int GetHelpPageId()
		{
			return 20899;
		}
		#endregion

		/// <summary>
		/// The explicit implementation forwards to the node's own InternalName.
		/// </summary>
		string IGridItem.InternalName
		{
			get
			{ return InternalName; }
		}

		/// <summary>
		/// Forwards to the node's own IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}
	}
}
