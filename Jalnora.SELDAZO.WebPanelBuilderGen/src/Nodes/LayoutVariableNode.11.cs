/*
 * Lets a designer node fill one variable slot of a dynamic layout with a value taken from an
 * attribute, a variable typed by an attribute or domain, or a field of an SDT, depending on
 * Source. Its properties live in the node's property bag. IsVisibleProperty decides which
 * properties show and GetDefaultValue fills their defaults, mostly from the parent layout content
 * node and the nearest grid ancestor. At generation time, GetVariables declares the variables the
 * node needs and AddControlsToTransformationMap records renames for the slot's variable.
 * ApplyTransformation and ApplyTransformationToHtmlForm then rewrite or delete the slot's nodes in
 * the layout XML and the HTML form. Each slot lookup matches LayoutSlotName against the
 * InternalName of the layout definition's children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Artech.Genexus.Common.Objects;
using Artech.Common.Diagnostics;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Udm.Framework;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Artech.Architecture.Common.Properties;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef and ControlDef attributes declare ids ("Variable", "RowSelectionVariable",
	/// "SelectionSummaryVariable", "ColumnsFilterSection", "SDTControlName") that the code below
	/// passes to GetVariableNameFromId and GetControlNameFromId, each with a name pattern built
	/// from {InternalName}. For example, the row selection variable uses the pattern
	/// "S_{InternalName}". The two IconDef entries register the NOT_INCLUDED_VAR and
	/// NOT_INCLUDED_ATT image names that ImageName can return.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.Invisible, "{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Div, ControlVisibilityType_Enum.Invisible, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Invisible, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Invisible, "S_{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Invisible, "SDTLayoutVariable_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the tree caption from the source and the slot. An included attribute node shows
		/// the attribute name, an SDT node shows "SDTName.FieldSpecifier", a variable node shows
		/// its InternalName, and an excluded node shows "Not Included". The slot name is appended
		/// in parentheses, or "(Invisible)" when there is no slot. For example, an included
		/// Variable node named Price in slot Amount gives "Price (Amount)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption = "";
				if (Include)
				{
					DynamicLayoutVariableSourceEnum source = Source;
					switch (source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
							caption = Attribute.GetName(FormDesignerPart.Model);
							else
								caption = "Attribute";
							break;
						
						case DynamicLayoutVariableSourceEnum.SDT:
							// Falls back to the base caption when the SDT reference, its resolved
							// name or the field specifier is empty, so a half-configured SDT node
							// still gets a caption.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier)) 
								caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							else
								caption = base.InternalCaption;
						break;

						case DynamicLayoutVariableSourceEnum.Variable:
						default:
							caption = this.InternalName;
							break;
					}
				}
				else
				{
					caption = "Not Included";
				}

				if (string.IsNullOrEmpty(LayoutSlotName))
					return caption + " (Invisible)";

				return caption + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// SDT nodes always get the SDT icon whether or not they are included. Attribute and
		/// variable nodes switch to the "not included" icons when they have no slot or the slot
		/// will be dropped. Because of short-circuiting, WillBeIncluded runs only when a slot name
		/// is set.
		/// </summary>
		public override string ImageName
		{
			get
			{
				DynamicLayoutVariableSourceEnum source = Source;

				switch (source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (string.IsNullOrEmpty(LayoutSlotName) || !WillBeIncluded())
							return "NOT_INCLUDED_ATT";

						return "Attribute";
					
					default:
						if (string.IsNullOrEmpty(LayoutSlotName) || !WillBeIncluded())
							return "NOT_INCLUDED_VAR";

						return "Variable";
				}
			}
		}

		/// <summary>
		/// Name of the layout-definition variable this node fills. Every slot lookup in this class
		/// compares it with the InternalName of the layout definition's children, so renaming it
		/// detaches the node from its slot.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Matters only for optional slots. When it is false, ValidateDataSource skips its checks
		/// and both transformations delete the slot's nodes. IsVisibleProperty shows it only when
		/// the slot is optional or cannot be found.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { this.SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// Its default comes from GetDefaultValue, and ApplyTransformation writes it into each slot
		/// node's labelCaption.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Selects which property group (attribute, variable or SDT) applies. Its default is the
		/// parent content node's DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { this.SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Defaults to true only when the related attribute belongs to the primary key of the root
		/// level of the grid's base transaction. It is shown only inside a grid.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.Description("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { this.SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// Defaults to the SDT found by GetParentSDTAndLevel: the content node's own BasedOnSDT, or
		/// else the grid's GridSDT.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = true), Category("SDT Definition"), ReadOnly(true), BaseDesignerNodeVisibleResolver("Source"), KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true), Category("SDT Definition"), BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { this.SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Dotted path of the field inside the SDT. Its default joins the grid's level path and
		/// Field, for example level "Items" and Field "Price" give "Items.Price".
		/// </summary>
		[NodePropertyDefinition(NotNull = true), Category("SDT Definition"), ReadOnly(true), BaseDesignerNodeDefaultValueResolver("Field"), BaseDesignerNodeVisibleResolver("Source")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { this.SetPropertyValue("FieldSpecifier", value); }
		}

		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition,Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition, Category("Variable Definition"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition, Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}

		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false),
		NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Source"), Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// This item adds no extra grid control properties; each call returns a new empty
		/// dictionary.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// True only inside a grid whose ShouldGenerateNewRowSelection is true and whose data type
		/// the selection helper does not reject. DataType, and so TypeInfo, is evaluated only after
		/// the grid check passes. GetVariables uses this flag to decide whether to declare
		/// RowSelectionVariable.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				if (grid != null)
					if (grid.ShouldGenerateNewRowSelection() && !Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.IsSelectionUnsupportedDataType(DataType))
						return true;
					else
						return false;
				return false;
			}
		}

		public string GridRowSelectionVariableName
		{
			get { return GetVariableNameFromId("RowSelectionVariable"); }
		}

		public string SelectionSummaryVariableName
		{
			get
			{
				return GetVariableNameFromId("SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Each source-specific property is visible only when Source matches its group. Properties
		/// not listed here are visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "BasedOn": return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "LoadFromAttribute": return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "LoadFromDataProvider": return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "VariableName": return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Attribute": return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SDT": return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Field": return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "FieldSpecifier": return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Include":
					{
						// Include is shown when the matching layout-definition slot is optional,
						// or when no slot with this name exists. Parent must be a
						// LayoutContentNode for this lookup.
						LayoutDefinitionVariableNode parentVar = (LayoutDefinitionVariableNode)Enumerable.FirstOrDefault<BaseDesignerNode>((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children, (BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
						if (parentVar == null)
							return true;
						return parentVar.Optional;
					}
				case "SelectedKey":
					// SelectedKey only makes sense for a column, so it is shown only when some
					// ancestor is a grid.
					BaseDesignerNode parent = GetParent<BaseGridNode>();
					return parent != null;
			}

			return true;
		}

		/// <summary>
		/// Returns true only when it produced a non-null default. Properties not listed, and cases
		/// that leave value null, return false. Examples of the latter are Description for an SDT
		/// source, or SelectedKey for an attribute outside the primary key.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Source":
					value = (Parent as LayoutContentNode).DefaultSource;
					break;
				
				case "Description":
					// An SDT source gets no default description; value stays null.
					if (this.Source == DynamicLayoutVariableSourceEnum.Attribute) 
						value = GetDefaultDescriptionForAttribute(properties);	
					else if (this.Source == DynamicLayoutVariableSourceEnum.Variable) 
						value = GetDefaultDescriptionForVariable(properties);
					break;
				
				case "SDT":
					string parentSDT;
					// Only the returned SDT reference is used; the level path is discarded here.
					value = GetParentSDTAndLevel(this, out parentSDT);
					break;
				
				// Without a level path, either because the content node is itself based on an SDT
				// or because there is no grid, the default is just Field. Note that a missing grid
				// yields a null path, which IsNullOrEmpty also treats as empty.
				case "FieldSpecifier":
					parentSDT = string.Empty;
					GetParentSDTAndLevel(this, out parentSDT);
					if (!string.IsNullOrEmpty(parentSDT))
						value = parentSDT + "." + this.Field;
					else
						value = Field;
					break;
				
				// LoadFromAttribute and LoadFromDataProvider both default to true only when an
				// ancestor grid has a data provider.
				case "LoadFromAttribute":
					BaseGridNode grid = GetParent<BaseGridNode>();
					value = grid != null && grid.DataProvider != null;
					break;
				
				case "LoadFromDataProvider":
					grid = GetParent<BaseGridNode>();
					value = grid != null && grid.DataProvider != null;
					break;
				
				case "SelectedKey":
					// The primary key is searched by attribute name. When nothing matches, value
					// stays null, so the method reports no default rather than false.
					Attribute relatedAtt = GetRelatedAttribute();
					Transaction transaction = GetRelatedTransaction();
					if (relatedAtt != null && transaction != null)
					{
						TransactionAttribute trnAtt = ((TransactionLevel)transaction.Structure.Root).PrimaryKey.Find(delegate(TransactionAttribute trnAtt2)
						{ return trnAtt2.Name == relatedAtt.Name; });
						if (trnAtt != null)
							value = true;
					}
					break;
			}

			return value != null;
		}

		/// <summary>
		/// Resolves the nearest LayoutGridNode's BaseTrn in the model. Returns null when there is
		/// no such grid, no BaseTrn, or the resolved object is not a Transaction.
		/// </summary>
		public Transaction GetRelatedTransaction()
		{
			LayoutGridNode parent = GetParent<LayoutGridNode>();
			if ((object)parent == null)
			{
				return null;
			}
			if (parent.BaseTrn != null)
			{
				return parent.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
			}
			return null;
		}

		/// <summary>
		/// A Variable source yields an attribute only when BasedOn is attribute-based, and an
		/// Attribute source yields the referenced attribute. Domain-based variables and SDT sources
		/// yield null.
		/// </summary>
		private Attribute GetRelatedAttribute()
		{
			DynamicLayoutVariableSourceEnum source = Source;

			if (source == DynamicLayoutVariableSourceEnum.Variable)
			{
				if (BasedOn != null && BasedOn.BasedOn == BasedOnType.AttributeBased)
					return Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			}
			else if (source == DynamicLayoutVariableSourceEnum.Attribute)
				return Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;

			return null;
		}

		/// <summary>
		/// Reads from the supplied property bag rather than the node's own properties, so the
		/// default reflects the values being edited. With no attribute, it falls back to the
		/// singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			object value;
			KBObjectReference att = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (att == null)
			{
				value = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
			else
			{
				Attribute attribute = att.GetKBObject(FormDesignerPart.Model) as Attribute;
				value = LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), attribute, true);
			}
			return value;
		}

		/// <summary>
		/// Attribute-based variables take the attribute's description. Otherwise the singular
		/// InternalName is split wherever a lowercase ASCII letter meets an uppercase one. For
		/// example, "UnitPrice" becomes "Unit Price", while "IDNumber" stays unchanged because no
		/// lowercase letter precedes an uppercase one.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.AttributeBased)
			{
				Attribute att = (Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				value = LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);				
			}
			else
			{
				if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				{
					value = string.Empty;
				}
				else
				{
					value = Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
				}
			}
			return value;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// An excluded node is checked only when its slot is found and is mandatory. An excluded
		/// node in an optional or unknown slot passes at once. Otherwise the first failing check
		/// for the current Source adds one error and returns false.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool mustValidate = true;
			if (!Include)
			{
				LayoutDefinitionVariableNode parentVar = (LayoutDefinitionVariableNode)Enumerable.FirstOrDefault<BaseDesignerNode>(((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children, (BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
				mustValidate = parentVar != null && !parentVar.Optional;
			}

			if (!mustValidate)
				return true;

			DynamicLayoutVariableSourceEnum source = this.Source;
			switch (source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, ((LayoutContentNode)this.Parent).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, ((LayoutContentNode)this.Parent).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// The generated variable name must be one or more ASCII letters, digits or
					// underscores. "Unit_Price2" passes and "Unit-Price" fails.
					if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, ((LayoutContentNode)this.Parent).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				
				case DynamicLayoutVariableSourceEnum.SDT:				
					// For an SDT source only the field specifier is required here; the SDT
					// reference itself is not checked.
					if (string.IsNullOrEmpty(this.FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, ((LayoutContentNode)this.Parent).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Does nothing when there is no slot. For an optional slot whose node is excluded, every
		/// XML node matched by the slot's XPath is deleted. Otherwise each match gets its
		/// "attribute" set from GetAttributeValue and its labelCaption set from Description. It is
		/// marked readonly when the content node sits directly inside a grid. SDT sources also get
		/// the SDT control name and a field specifier.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			if (varDefinition.Optional && !Include)
			{
				// Matches are collected into a list before any removal, so the document is not
				// changed while the XPath result is still being enumerated.
				List<XmlNode> removeTmp = new List<XmlNode>();
				foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					removeTmp.Add(node);
				}

				foreach (XmlNode node in removeTmp)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}

			XmlNodeList nodeList = xml.SelectNodes(varDefinition.VariableXpathSearchExpression);

			foreach (XmlNode node in nodeList)
			{
				// Each matched node must already carry an "attribute" attribute; only labelCaption
				// is created when it is missing.
				node.Attributes["attribute"].Value = GetAttributeValue();

				if (node.Attributes["labelCaption"] == null)
				{
					XmlAttribute att = xml.OwnerDocument.CreateAttribute("labelCaption");
					node.Attributes.Append(att);
				}
				node.Attributes["labelCaption"].Value = Description;

				// The grid is the grandparent: this node's parent content node lies directly
				// inside the grid.
				if (this.Parent.Parent is BaseGridNode)
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "readonly", true.ToString());

				if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("SDTControlName"));
					// Inside a grid, the field specifier is the expanded path from
					// GetFieldSpecifier, where collection levels are indexed with Item(0).
					// Elsewhere the raw FieldSpecifier is used.
					if (this.Parent.Parent is BaseGridNode)
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "fieldSpecifier", GetFieldSpecifier());
					else
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "fieldSpecifier", FieldSpecifier);
				}
			}
		}
		
		/// <summary>
		/// Mirrors ApplyTransformation for the HTML form, using the slot's HTML XPath and the
		/// property names AttID, ReadOnly, ControlName and FieldSpecifier. No label caption is
		/// written here.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			if (varDefinition.Optional && !Include)
			{
				List<XmlNode> removedNodes = new List<XmlNode>();
				foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
				{
					removedNodes.Add(node);
				}

				foreach (XmlNode node in removedNodes)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}

			XmlNodeList nodeList = htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression);

			foreach (XmlNode node in nodeList)
			{
				node.Attributes["AttID"].Value = GetAttributeValue();

				if (this.Parent.Parent is BaseGridNode)
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "ReadOnly", "True");

				if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "ControlName", GetControlNameFromId("SDTControlName"));
					if (this.Parent.Parent is BaseGridNode)
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "FieldSpecifier", GetFieldSpecifier());
					else
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(node, "FieldSpecifier", FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// Produces the text that replaces the slot's binding. An Attribute source gives the bare
		/// attribute name, and a Variable source gives "&amp;" plus its generated variable name. An
		/// SDT source gives "&amp;" plus the SDT variable of the nearest SDT parent, which is a
		/// grid or a content node. Any other Source throws NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
			string att;

			DynamicLayoutVariableSourceEnum source = Source;

			switch (source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					att = Attribute.GetName(FormDesignerPart.Model);
					break;
				
				case DynamicLayoutVariableSourceEnum.Variable:
					att = "&" + this.GetVariableNameFromId("Variable");
					break;
				
				case DynamicLayoutVariableSourceEnum.SDT:
					BaseDesignerNode parentNode = CommonHelpers.GetParentSDTNode(this);
					att = "&" + GetVariableSDT(parentNode);
					break;
				
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}

			return att;
		}

		/// <summary>
		/// Any node that is not a grid is treated as a LayoutContentNode, so callers must pass one
		/// of those two kinds.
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
		/// Maps the slot's variable name, with its "&amp;", to what should replace it. Nothing is
		/// added when there is no slot, or when the slot is optional and the node is excluded.
		/// Dictionary.Add throws if the key is already in the map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = Enumerable.FirstOrDefault<BaseDesignerNode>(layoutNode.Children, (BaseDesignerNode n) => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

				if (!varDefinition.Optional || Include)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
					}
					else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode parentNode = CommonHelpers.GetParentSDTNode(this);		
						// For example, slot variable "Amount", SDT variable "Orders" and field
						// "Total" map "&Amount" to "&Orders.CurrentItem.Total" inside a grid, or
						// to "&Orders.Total" outside one.
						string varName = "&" + GetVariableSDT(parentNode);
						if(this.Parent.Parent is BaseGridNode)
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), varName + ".CurrentItem." + this.FieldSpecifier);
						else
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), varName + "." + this.FieldSpecifier);
						varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		/// <summary>
		/// Lazily yields up to three variables, each tagged with the id that the name patterns use.
		/// The main "Variable" is declared only for a Variable source. Row selection and selection
		/// summary variables follow only when the grid asks for them. Those two are typed from the
		/// attribute, the BasedOn reference or the SDT item, depending on Source.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable realVariable = new Variable(varPart);
				this.DefineVariableBasedOnBasedOnReference(realVariable);

				yield return new FormVariable(realVariable, "Variable");
			}

			if (this.GenerateRowSelectionVariable)
			{
				Variable gridRowSelectionVariable = new Variable(varPart);

				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					gridRowSelectionVariable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					this.DefineVariableBasedOnBasedOnReference(gridRowSelectionVariable);
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					this.DefineVariableBasedOnBasedOnSDTITem(gridRowSelectionVariable);

				yield return new FormVariable(gridRowSelectionVariable, "RowSelectionVariable");
			}

			BaseGridNode grid = this.GetParent<BaseGridNode>();
			if (grid != null && grid.ContainsGridItemInSummary(this))
			{
				Variable summaryVariable = new Variable(varPart);

				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					summaryVariable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					this.DefineVariableBasedOnBasedOnReference(summaryVariable);
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					this.DefineVariableBasedOnBasedOnSDTITem(summaryVariable);

				yield return new FormVariable(summaryVariable, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// A domain-based reference sets DomainBasedOn. Every other kind is looked up as an
		/// attribute and sets AttributeBasedOn. If the looked-up object is not of the expected
		/// type, the "as" cast gives null.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			KBObject obj;

			if (this.BasedOn.BasedOn == BasedOnType.DomainBased)
			{
				obj = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
				var.DomainBasedOn = obj as Domain;
			}
			else
			{
				obj = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
				var.AttributeBasedOn = obj as Attribute;
			}
		}

		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			// Finds the SDT item at FieldSpecifier in the referenced SDT and lets the type helper
			// copy its type onto the variable.
			Jalnora.Genexus.Common.Parts.SDT.SDTItem item = CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier) as Jalnora.Genexus.Common.Parts.SDT.SDTItem;

			Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.DefineVariableBasedOnSDTITem(var, item);
		}
				
		/// <summary>
		/// The layout definition chooses the candidate attribute. If there is one, its name becomes
		/// CandidateInternalName and the source-specific property is filled from it. SelectedKey is
		/// only ever raised to true here. LoadFromAttribute and LoadFromDataProvider are likewise
		/// set to true when the parent grid has a base transaction or a data provider, and are
		/// never cleared.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute candidateAttribute;
			bool selectedKey;
			
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out candidateAttribute, out selectedKey);
			if (candidateAttribute != null)
			{
				this.CandidateInternalName = candidateAttribute.Name;

				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						this.Field = candidateAttribute.Name;
						break;
					
					case DynamicLayoutVariableSourceEnum.Variable:
						this.BasedOn = candidateAttribute.BasedOn;
						break;
					
					case DynamicLayoutVariableSourceEnum.Attribute:
						this.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
						break;
				}

				if (selectedKey)
					SelectedKey = true;
			}

			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			if (parentGrid != null)
			{
				if(parentGrid.BaseTrn != null)
				{
					LoadFromAttribute = true;
				}
				if (parentGrid.DataProvider != null)
				{
					LoadFromDataProvider = true;
				}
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
		/// True when Include is set or the slot is mandatory. A slot with this name must exist,
		/// because the lookup result is cast and dereferenced.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((LayoutDefinitionVariableNode)Enumerable.FirstOrDefault<BaseDesignerNode>(((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children, (BaseDesignerNode n) => n.InternalName == this.LayoutSlotName)).Optional;
		}

		/// <summary>
		/// A node without a parent gives null and an empty level. A parent content node based on an
		/// SDT gives that SDT and an empty level. Otherwise the grandparent grid supplies GridSDT
		/// and LevelGridSDT. Without a grid both the reference and the level are null.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if ((object)node.Parent == null)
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

			BaseGridNode grid = node.Parent.Parent as BaseGridNode;

			levelSDT = grid?.LevelGridSDT;

			if ((object)grid == null)
			{
				return null;
			}

			return grid.GridSDT;
		}

		/// <summary>
		/// Returns null for a null reference, an unresolved object or an object that is not an SDT.
		/// </summary>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			KBObject obj;

			if (objref != null)
				obj = objref.GetKBObject(FormDesignerPart.Model);
			else
				return null;

			if (obj != null) 
				if (obj is SDT)
					return obj as SDT;

			return null;
		}

		/// <summary>
		/// Walks the dotted FieldSpecifier down the SDT structure from the root, inserting
		/// "Item(0)." before each segment whose containing level is a collection. For example,
		/// "Lines.Price" under a non-collection root with collection level Lines becomes
		/// "Lines.Item(0).Price". It throws when a segment is not found.
		/// </summary>
		private string GetFieldSpecifier()
		{
			SDT sdt = this.GetSDTFromReference(this.SDT);
			Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem it = sdt.Parts.Get<Jalnora.Genexus.Common.Parts.SDTStructurePart>().Root;

			string[] fieldNames = FieldSpecifier.Split('.');
			StringBuilder fieldSpec = new StringBuilder();
			int lastIndex = 0;
			for (int i = 0; i < fieldNames.Length; i++)
			{
				// If an earlier segment reached a plain item, the walk stops here and the path is
				// left incomplete.
				if (!(it is Jalnora.Genexus.Common.Parts.SDT.SDTLevel))
					break;

				Jalnora.Genexus.Common.Parts.SDT.SDTLevel level = it as Jalnora.Genexus.Common.Parts.SDT.SDTLevel;
				string field = fieldNames[i];
				if (i > 0)
					fieldSpec.Append(".");
				if (level.IsCollection) 
					fieldSpec.Append("Item(0)." + field);
				else
					fieldSpec.Append(field);

				// Segment names are matched case-insensitively.
				it = (Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem)level.Items.Where(delegate(Jalnora.Common.Helpers.Structure.IStructureItem it2) { return it2.Name.ToLowerInvariant() == field.ToLowerInvariant(); }).FirstOrDefault();
				if (it == null )
				{
					throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));
				}

				lastIndex = i;
			}

			// A path ending on a level rather than a leaf item yields null. So does one cut short
			// by a plain item, for example "Price.X" where Price is not a level.
			if (it is Jalnora.Genexus.Common.Parts.SDT.SDTLevel)
				return null;

			if (lastIndex == (fieldNames.Length - 1))
				return fieldSpec.ToString();
			else
				return null;

		}

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		/// <summary>
		/// Each read builds a new class-type value for the "Attribute_Grid" class.
		/// </summary>
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme { get { return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(FormDesignerPart.Model, "Attribute_Grid"); } }

		/// <summary>
		/// As a grid column this node is always visible at every screen size. It never shows in the
		/// selected grid and exposes no selected or key variable names.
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
		/// Requires an attribute-based BasedOn and the LoadFromAttribute flag; Source is not
		/// checked here.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return BasedOn != null && BasedOn.BasedOn == BasedOnType.AttributeBased && LoadFromAttribute;
		}

		public string VariableName
		{
			get
			{
				return this.GetVariableNameFromId("Variable");
			}
		}

		/// <summary>
		/// Appends at most one assignment to the grid's load event code. In a data-provider grid
		/// with LoadFromDataProvider set, the variable is copied from the same-named field of the
		/// data provider item. Otherwise a non-SDT, attribute-based node with LoadFromAttribute set
		/// is assigned from its attribute, for example "&amp;Price = Price".
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			KBObjectReference att;
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = &" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + GetVariableNameFromId("Variable"));
			}
			else if (Source != DynamicLayoutVariableSourceEnum.SDT && IsBasedOnAttribute() && LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				att = new KBObjectReference(BasedOn.ObjKey);
				sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = " + att.GetName(FormDesignerPart.Model));
			}
		}

		public bool IsBasedOnAttribute()
		{
			return AttributeBasedOn() != null;
		}

		/// <summary>
		/// Returns the BasedOn key only when BasedOn is attribute-based, otherwise null.
		/// </summary>
		public EntityKey AttributeBasedOn()
		{
			if (BasedOn == null || BasedOn.BasedOn != BasedOnType.AttributeBased)
				return null;
			return BasedOn.ObjKey;
		}
		
		public Jalnora.Genexus.Common.eDBType DataType
		{
			get { return TypeInfo.Type; }
		}		

		/// <summary>
		/// An Attribute source gives the attribute object and a Variable source gives the BasedOn
		/// typed object. Every other source gives the SDT item at FieldSpecifier.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;

					case DynamicLayoutVariableSourceEnum.Variable:
						return this.BasedOn.GetTypedObject(FormDesignerPart.Model);
				}

				return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), FieldSpecifier);
			}
		}

		/// <summary>
		/// Inside a grid, an SDT source gives "&amp;" plus the grid's SDTVariable, ".CurrentItem.",
		/// and the item's own name rather than the full specifier. Outside a grid it gives an empty
		/// string. The SDT item is looked up before the grid check.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name;

					case DynamicLayoutVariableSourceEnum.Variable:
						return "&" + VariableName;
				}

				Jalnora.Genexus.Common.Parts.SDT.SDTItem item = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), FieldSpecifier);
				BaseGridNode grid = GetParent<BaseGridNode>();

				if(grid != null)
					return "&" + grid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + item.Name;
				return string.Empty;
			}
		}

		/// <summary>
		/// An SDT source has no variable or attribute name of its own here, so it gives an empty
		/// string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name;

					case DynamicLayoutVariableSourceEnum.Variable:
						return VariableName;
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Columns from this node are always read-only and have no aggregation variable.
		/// </summary>
		public bool Readonly
		{
			get { return true; }
		}

		public string AggregationVariableName
		{
			get { return null; }
		}

		/// <summary>
		/// Explicit interface member that forwards to the base node's IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return ((BaseDesignerNode)this).IsValid();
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
		/// Explicit interface member that exposes the node's InternalName.
		/// </summary>
		string IGridItem.InternalName
		{
			get { return InternalName; }
		}
	}
}
