/*
 * Models one slot-bound data item in a dynamic layout designer tree. The item takes its value from
 * an attribute, a designer-generated variable or a field of a structured data type, chosen by
 * Source. Property getters and setters go through the base node's property bag, and defaults and
 * property visibility are worked out on demand by GetDefaultValue and IsVisibleProperty. During
 * generation, AddControlsToTransformationMap fills rename maps, ApplyTransformation and
 * ApplyTransformationToHtmlForm rewrite layout XML, and GetVariables yields the variables the item
 * needs. Each of these finds the matching slot definition by LayoutSlotName, and the three
 * transformation methods skip all work for an unbound node or an excluded optional slot.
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
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The name templates below embed {InternalName}. The IDs they declare, such as Variable,
	/// RowSelectionVariable, SDTControlName and ColumnsFilterSection, are the keys later passed to
	/// GetVariableNameFromId and GetControlNameFromId. The two icon IDs are the ones ImageName
	/// returns for items that are not included.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.NotVisible, "{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NotVisible, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NotVisible, "SelectionSummary_{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.SDT, ControlVisibilityType_Enum.NotVisible, "SDTLayoutVariable_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Section, ControlVisibilityType_Enum.NotVisible, "{InternalName}_ColumnsFilterSection", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Common properties
		/// <summary>
		/// Builds the tree caption from the source and the slot. An attribute source shows the
		/// attribute name. An SDT source shows Sdt.FieldSpecifier, or the base caption when either
		/// part is missing. A variable source shows the internal name. The slot name is then
		/// appended in parentheses, or " (Invisible)" when it is empty. For example, included
		/// attribute CustomerId in slot Name gives "CustomerId (Name)", and an excluded item with
		/// no slot gives "Not Included (Invisible)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string ret = null;

				if (this.Include)
				{
					DynamicLayoutVariableSourceEnum source = this.Source;
					switch (source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:

							if (this.Attribute != null)
							{
								ret = this.Attribute.GetName(this.FormDesignerPart.Model);
							}
							else
							{
								ret = "Attribute";
							}

							break;

						case DynamicLayoutVariableSourceEnum.SDT:

							// The formatted form is used only when the SDT resolves to a non-empty
							// name and a field specifier is set, so a half-configured SDT item
							// never shows a dangling dot.
							if (this.SDT == null || string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) || string.IsNullOrEmpty(this.FieldSpecifier))
							{
								ret = base.InternalCaption;
							}
							else
							{
								ret = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
							}

							break;

						default:

							ret = this.InternalName;

							break;
					}
				}
				else
				{
					ret = "Not Included";
				}

				return string.IsNullOrEmpty(this.LayoutSlotName) ? ret + " (Invisible)" : ret + " (" + this.LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// SDT sources always use the SDT icon. Attribute and variable sources show their normal
		/// icon only when the item will be included and is bound to a slot; otherwise they show the
		/// matching NOT_INCLUDED icon declared on the class.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:

						if (this.WillBeIncluded() && !string.IsNullOrEmpty(this.LayoutSlotName))
						{
							return "Attribute";
						}

						return "NOT_INCLUDED_ATT";

					case DynamicLayoutVariableSourceEnum.SDT:

						return "SDTVariable";

					default:

						if (this.WillBeIncluded() && !string.IsNullOrEmpty(this.LayoutSlotName))
						{
							return "Variable";
						}

						return "NOT_INCLUDED_VAR";
				}
			}
		}
		#endregion

		#region Node properties
		/// <summary>
		/// Name of the layout definition slot this item fills; it is read-only in the property
		/// grid. GetSlotDefinition matches it against each child's InternalName. When it is empty,
		/// the transformation and map-building methods return without doing anything.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get
			{
				return base.GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				this.SetPropertyValue("LayoutSlotName", value);
			}
		}

		/// <summary>
		/// Whether an optional slot is filled. IsVisibleProperty shows this property only for
		/// optional slots or unknown slots, and generation ignores a false value when the slot is
		/// mandatory.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		public bool Include
		{
			get
			{
				return base.GetPropertyValue<bool>("Include");
			}
			set
			{
				this.SetPropertyValue("Include", value);
			}
		}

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
				this.SetPropertyValue("Description", value);
			}
		}

		/// <summary>
		/// Chooses which of the three definition groups applies. Its default comes from the parent
		/// content node's DefaultSource, and IsVisibleProperty hides the property groups of the
		/// other two sources.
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
				this.SetPropertyValue("Source", value);
			}
		}

		/// <summary>
		/// Marks the item as part of the selection key. It is shown only inside a grid, and it
		/// defaults to true when the related attribute belongs to the related transaction's primary
		/// key.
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
				this.SetPropertyValue("SelectedKey", value);
			}
		}
		#endregion

		#region SDT Definition
		/// <summary>
		/// Defaults to the SDT of the enclosing content node or grid, found by
		/// GetParentSDTAndLevel. It is read-only because it follows the container.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[Category("SDT Definition")]
		public KBObjectReference SDT
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("SDT");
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
				return base.GetPropertyValue<string>("Field");
			}
			set
			{
				this.SetPropertyValue("Field", value);
			}
		}
		/// <summary>
		/// Dotted path of the field inside the SDT. It defaults from Field, prefixed by the grid's
		/// level path when there is one; for example, level Orders and field Total give
		/// Orders.Total.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[Category("SDT Definition")]
		public string FieldSpecifier
		{
			get
			{
				return base.GetPropertyValue<string>("FieldSpecifier");
			}
			set
			{
				this.SetPropertyValue("FieldSpecifier", value);
			}
		}

		#endregion

		#region Variable Definition
		/// <summary>
		/// Type source for variable sources. It also decides whether a variable can be loaded from
		/// an attribute, and supplies the related attribute for the SelectedKey default.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get
			{
				return base.GetPropertyValue<BasedOnReference>("BasedOn");
			}
			set
			{
				this.SetPropertyValue("BasedOn", value);
			}
		}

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
				this.SetPropertyValue("LoadFromAttribute", value);
			}
		}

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
				this.SetPropertyValue("LoadFromDataProvider", value);
			}
		}
		#endregion

		#region Attribute Definition
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Attribute Definition")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				this.SetPropertyValue("Attribute", value);
			}
		}
		#endregion

		#region IGridVariableNode Members

		/// <summary>
		/// Returns an empty dictionary: this item adds no properties of its own to the grid
		/// control.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			Dictionary<string, object> props = new Dictionary<string, object>();

			return props;
		}

		/// <summary>
		/// True only inside a grid that asks for new row selection, and only when the item's data
		/// type supports selection. GetVariables checks it before yielding the S_ variable, and it
		/// resolves TypeInfo to get the type.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode parentGrid = base.GetParent<BaseGridNode>();
				if (parentGrid == null || !parentGrid.ShouldGenerateNewRowSelection())
				{
					return false;
				}
				return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType);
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

		public override int GetHelpPageId()
		{
			return 20899;
		}

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Shows each source-specific property only when Source matches its group. SelectedKey is
		/// shown only under a grid, and Include only when the slot definition is optional or cannot
		/// be found. Unlisted properties are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parentGrid = base.GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "LoadFromAttribute":
				case "BasedOn":
				case "LoadFromDataProvider":
				case "VariableName":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return this.Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Attribute":
					return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SelectedKey":
					return parentGrid != null;
				case "Include":
					// Assumes the direct parent is a LayoutContentNode; the slot lookup goes
					// through the layout definition elements it exposes.
					LayoutDefinitionVariableNode node = this.GetSlotDefinition((base.Parent as LayoutContentNode).GetLayoutDefinitionUIElements());
					if (node != null)
					{
						return node.Optional;
					}
					return true;
			}
			return true;
		}
		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Computes defaults on demand. value stays null for unhandled names and for cases with
		/// nothing to offer, and the method returns true only when a default was produced. So an
		/// attribute outside the primary key yields no SelectedKey default at all, rather than
		/// false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			string levelSDT;

			switch (propertyName)
			{
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					{
						BaseGridNode parentGrid = base.GetParent<BaseGridNode>();
						// The load flags default to true only inside a grid that has a data
						// provider.
						value = parentGrid != null && parentGrid.DataProvider != null;
						break;
					}
				case "SelectedKey":
					{
						Jalnora.Genexus.Common.Objects.Attribute relatedAtt = this.GetRelatedAttribute();
						Jalnora.Genexus.Common.Objects.Transaction relatedTransaction = this.GetRelatedTransaction();
						// Membership is tested by comparing attribute names against the primary
						// key of the transaction's root level.
						if (relatedAtt != null && relatedTransaction != null
							&& ((TransactionLevel)relatedTransaction.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
						{
							value = true;
						}
						break;
					}
				case "Source":
					// The parent content node's DefaultSource sets the starting source for new
					// items.
					value = (base.Parent as LayoutContentNode).DefaultSource;
					break;
				case "Description":
					{
						// Only attribute and variable sources get a default description; SDT
						// sources leave value null.
						DynamicLayoutVariableSourceEnum source = this.Source;
						if (source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							value = this.GetDefaultDescriptionForAttribute(properties);
						}
						else if (source == DynamicLayoutVariableSourceEnum.Variable)
						{
							value = this.GetDefaultDescriptionForVariable(properties);
						}
						break;
					}
				case "SDT":
					// The level path is not needed here; only the SDT reference becomes the
					// default.
					value = this.GetParentSDTAndLevel(this, out levelSDT);
					break;
				case "FieldSpecifier":
					// Here the returned reference is dropped and only the level path is used.
					// Level Orders with Field Total gives Orders.Total; a null or empty level
					// gives just Total.
					this.GetParentSDTAndLevel(this, out levelSDT);
					if (!string.IsNullOrEmpty(levelSDT))
					{
						value = levelSDT + "." + this.Field;
					}
					else
					{
						value = this.Field;
					}
					break;
			}
			return value != null;
		}
		#endregion

		/// <summary>
		/// Resolves the base transaction of the nearest LayoutGridNode ancestor. It returns null
		/// when there is no such grid, no base transaction, or the object is not a transaction.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.Transaction GetRelatedTransaction()
		{
			LayoutGridNode parentGrid = base.GetParent<LayoutGridNode>();
			if (parentGrid == null || parentGrid.BaseTrn == null)
			{
				return null;
			}
			return parentGrid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;
		}

		/// <summary>
		/// Gives the attribute that drives the SelectedKey default. That is the Attribute reference
		/// for attribute sources and the based-on attribute for variables based on an attribute;
		/// SDT sources and other variables give null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			DynamicLayoutVariableSourceEnum source = this.Source;
			if (source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			if (source == DynamicLayoutVariableSourceEnum.Variable && this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			return null;
		}

		/// <summary>
		/// Reads from the property bag passed in rather than from the item's own properties, so the
		/// default reflects the values being edited. With no attribute chosen, it falls back to the
		/// singular form of the internal name.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attRef == null)
			{
				return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
			Jalnora.Genexus.Common.Objects.Attribute attribute = attRef.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			return LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), attribute, true);
		}

		/// <summary>
		/// A variable based on an attribute borrows that attribute's description. Otherwise the
		/// internal name is used, and an empty name gives an empty description.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
				return LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), attribute, true);
			}

			string internalName = properties.GetPropertyValue<string>("InternalName");
			if (string.IsNullOrEmpty(internalName))
			{
				return string.Empty;
			}
			// Singularizes the name, then inserts a space at each lowercase-to-uppercase boundary;
			// for example, a singular form OrderTotal becomes "Order Total".
			return Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(internalName), "([a-z])([A-Z])", "$1 $2");
		}

		#region IValidateNode Members

		protected override bool InternalValidateData(OutputMessages output)
		{
			return this.ValidateDataSource(output);
		}

		/// <summary>
		/// An excluded item passes when its slot is optional; otherwise it is checked by source. An
		/// attribute source needs an attribute. A variable source needs a based-on reference and a
		/// name of letters, digits and underscores only. An SDT source needs a field specifier.
		/// Each failure adds exactly one error and returns false.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			if (!this.Include)
			{
				LayoutDefinitionVariableNode node = this.GetSlotDefinition((base.Parent as LayoutContentNode).GetLayoutDefinitionUIElements());
				if (node.Optional)
				{
					return true;
				}
			}

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (this.Attribute == null)
					{
						this.AddValidationError(output, LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute);
						return false;
					}
					return true;

				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn == null)
					{
						this.AddValidationError(output, LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn);
						return false;
					}
					// The pattern also rejects an empty name, because + needs at least one
					// character.
					if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
					{
						this.AddValidationError(output, LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers);
						return false;
					}
					return true;

				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(this.FieldSpecifier))
					{
						this.AddValidationError(output, LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier);
						return false;
					}
					return true;
			}
			return true;
		}

		private void AddValidationError(OutputMessages output, string message)
		{
			// The message gets the slot name as {0} and the parent content node's caption as {1}.
			// The position points at this item so the error can be located in the designer.
			output.Add(new OutputError(string.Format(message, this.LayoutSlotName, (base.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[]
				{
					new FormDesignerPosition(this)
				}));
		}
		#endregion

		/// <summary>
		/// Applies transformation using a transformation map.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// An unbound item leaves the layout XML untouched.
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode varDefinition = this.GetSlotDefinition(layoutNode);
			// An excluded optional slot deletes every node its XPath matches. The matches are
			// collected into a list first, so the removals do not run while the selected node list
			// is being enumerated.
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
				// Points the control at the expression from GetAttributeValue and sets the label
				// to Description. The labelCaption attribute is created when the template lacks
				// it, but the attribute named attribute must already exist on the matched node.
				node.Attributes["attribute"].Value = this.GetAttributeValue();
				if (node.Attributes["labelCaption"] == null)
				{
					XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
					node.Attributes.Append(labelCaption);
				}
				node.Attributes["labelCaption"].Value = this.Description;

				// Items whose content node sits directly under a grid are made read-only.
				if (base.Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
				}

				// SDT items also get this item's SDT control name. Inside a grid the field
				// specifier is rebuilt by GetFieldSpecifier, which inserts Item(0) at collection
				// levels; elsewhere the stored FieldSpecifier is used as is.
				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("SDTControlName"));
					if (base.Parent.Parent is BaseGridNode)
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

		#region ApplyTransformation For LSC
		/// <summary>
		/// Applies transformation using a transformation map in HtmlForm node.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Mirrors ApplyTransformation for the HTML form. It uses the slot's HTML XPath and the
			// AttID, ReadOnly, ControlName and FieldSpecifier names, and sets no label caption.
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode varDefinition = this.GetSlotDefinition(layoutNode);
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

				if (base.Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
				}

				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(node, "ControlName", this.GetControlNameFromId("SDTControlName"));
					if (base.Parent.Parent is BaseGridNode)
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
		#endregion

		/// <summary>
		/// Builds the expression written into the layout. Attribute sources give the attribute
		/// name, and variable sources give &amp; plus the variable name. SDT sources give &amp;
		/// plus the SDT variable of the nearest SDT-based parent, so the field path is supplied
		/// separately. Any other source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string ret = null;
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					ret = this.Attribute.GetName(this.FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					ret = "&" + this.VariableName;
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					BaseDesignerNode node = CommonHelpers.GetParentSDTNode(this);
					ret = "&" + this.GetVariableSDT(node);
					break;
				default:
					throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
			}
			return ret;
		}

		/// <summary>
		/// A grid parent provides its grid SDT variable name; any other parent is treated as a
		/// LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
			}
			return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
		}

		/// <summary>
		/// Maps the slot template's variable, written as &amp; plus the slot definition's Variable
		/// name, to the real expression. Variable and attribute sources map to GetAttributeValue.
		/// SDT sources map to the SDT variable plus the field, and also map the template variable
		/// to this item's SDT control name. Dictionary.Add throws if a key is already present.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode node = this.GetSlotDefinition(layoutNode);
			if (node.Optional && !this.Include)
			{
				return;
			}

			if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				variableNameMap.Add("&" + node.GetVariableNameFromId("Variable"), this.GetAttributeValue());
				return;
			}

			if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
			{
				BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
				string sdtVariable = "&" + this.GetVariableSDT(parentSDTNode);
				if (base.Parent.Parent is BaseGridNode)
				{
					// For example, SDT variable &Orders and field Total give
					// &Orders.CurrentItem.Total inside a grid and &Orders.Total outside one.
					variableNameMap.Add("&" + node.GetVariableNameFromId("Variable"), sdtVariable + ".CurrentItem." + this.FieldSpecifier);
				}
				else
				{
					variableNameMap.Add("&" + node.GetVariableNameFromId("Variable"), sdtVariable + "." + this.FieldSpecifier);
				}
				varAsControlNameMap.Add("&" + node.GetVariableNameFromId("Variable"), base.GetControlNameFromId("SDTControlName"));
			}
		}

		#region IVariablesGenerator Members

		/// <summary>
		/// Yields up to three variables, keyed by IDs declared on the class. The main variable is
		/// yielded only for variable sources, the S_ variable when GenerateRowSelectionVariable
		/// holds, and the summary variable when the parent grid lists this item in its summary. The
		/// last two copy their type from the attribute, the based-on reference or the SDT item. As
		/// an iterator, none of this runs until the result is enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
				this.DefineVariableBasedOnBasedOnReference(variable);
				yield return new FormVariable(variable, "Variable");
			}

			if (this.GenerateRowSelectionVariable)
			{
				Jalnora.Genexus.Common.Variable rowSelectionVariable = new Jalnora.Genexus.Common.Variable(varPart);
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						// The attribute is resolved by entity key; an object of another type
						// leaves AttributeBasedOn unset by the as cast.
						rowSelectionVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						this.DefineVariableBasedOnBasedOnReference(rowSelectionVariable);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						this.DefineVariableBasedOnBasedOnSDTITem(rowSelectionVariable);
						break;
				}
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			// The summary variable does not depend on row selection, so either, both or neither
			// may be produced.
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			if (parentGrid != null && parentGrid.ContainsGridItemInSummary(this))
			{
				Jalnora.Genexus.Common.Variable summaryVariable = new Jalnora.Genexus.Common.Variable(varPart);
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						summaryVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						this.DefineVariableBasedOnBasedOnReference(summaryVariable);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						this.DefineVariableBasedOnBasedOnSDTITem(summaryVariable);
						break;
				}
				yield return new FormVariable(summaryVariable, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Domain references set DomainBasedOn; every other based-on kind is looked up as an
		/// attribute.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
		{
			if (this.BasedOn.BasedOn != BasedOnType.Domain)
			{
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else
			{
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
		}

		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			// Finds the SDT item by walking FieldSpecifier inside this item's SDT, then lets the
			// shared helper copy that item's type onto the variable.
			SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}
		#endregion

		/// <summary>
		/// Asks the slot definition to pick an attribute from the data source candidates. It then
		/// fills the property matching Source: Field for SDT, BasedOn for variables, or an
		/// attribute reference for attributes. The picked name becomes the candidate internal name.
		/// SelectedKey is only ever set to true here, never cleared. Inside a grid, a base
		/// transaction or a data provider turns on the matching load flag.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute resultAtt;
			bool selectedKey;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out resultAtt, out selectedKey);

			if (resultAtt != null)
			{
				this.CandidateInternalName = resultAtt.Name;
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						this.Field = resultAtt.Name;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						this.BasedOn = resultAtt.BasedOn;
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						this.Attribute = new KBObjectReference(resultAtt.BasedOn.ObjKey);
						break;
				}

				if (selectedKey)
				{
					this.SelectedKey = true;
				}
			}
			BaseGridNode ancestor = base.GetParent<BaseGridNode>();
			if (ancestor != null)
			{
				if (ancestor.BaseTrn != (KBObjectReference)null)
				{
					this.LoadFromAttribute = true;
				}
				if (ancestor.DataProvider != (KBObjectReference)null)
				{
					this.LoadFromDataProvider = true;
				}
			}
		}

		#region IGridVariableNode Members

		public string GetColumnFiltersSectionControlName()
		{
			return this.GetControlNameFromId("ColumnsFilterSection");
		}

		public string GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		#endregion

		/// <summary>
		/// Returns the layout definition child whose InternalName equals LayoutSlotName, or null
		/// when none matches. The cast throws if the matching child is a different node type.
		/// </summary>
		private LayoutDefinitionVariableNode GetSlotDefinition(BaseDesignerNode layoutDefinition)
		{
			return (LayoutDefinitionVariableNode)Enumerable.FirstOrDefault<BaseDesignerNode>(layoutDefinition.Children, (BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
		}

		/// <summary>
		/// An item is included when Include is set or its slot is mandatory; a missing slot
		/// definition counts as not mandatory.
		/// </summary>
		private bool WillBeIncluded()
		{
			LayoutDefinitionVariableNode node = this.GetSlotDefinition((base.Parent as LayoutContentNode).GetLayoutDefinitionUIElements());
			return this.Include || (node != null && !node.Optional);
		}

		/// <summary>
		/// First checks the direct parent, a content node based on an SDT; if found, it wins with
		/// an empty level path. Otherwise it looks two levels up for a grid and returns that grid's
		/// SDT and level path. With no grid both results are null, and a root node gives null with
		/// an empty path.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			LayoutContentNode parentContent = node.Parent as LayoutContentNode;
			if (parentContent.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return parentContent.BasedOnSDT;
			}

			BaseGridNode parentGrid = node.Parent.Parent as BaseGridNode;
			levelSDT = parentGrid?.LevelGridSDT;
			if (parentGrid != null)
			{
				return parentGrid.GridSDT;
			}
			return null;
		}

		/// <summary>
		/// Returns null for a null reference, an unresolved object, or an object that is not an
		/// SDT.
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
		/// Rebuilds FieldSpecifier by walking the SDT structure from its root, adding Item(0)
		/// before each field read from a collection level. For a collection root and path
		/// Orders.Total, where Orders is also a collection, the result is
		/// Item(0).Orders.Item(0).Total. It returns null if the path ends on a level or stops early
		/// at a non-level item, and throws if a field is not found.
		/// </summary>
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = this.GetSDTFromReference(this.SDT);
			SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();
			string[] fieldNames = this.FieldSpecifier.Split(new char[] { '.' });
			StringBuilder fieldSpecifier = new StringBuilder();
			int lastProcessed = 0;
			ISDTStructureItem currentItem = (ISDTStructureItem)structure.Root;

			for (int i = 0; i < fieldNames.Length; i++)
			{
				SDTLevel currentLevel = currentItem as SDTLevel;
				if (currentLevel == null)
				{
					break;
				}

				string field = fieldNames[i];
				if (i > 0)
				{
					fieldSpecifier.Append(".");
				}
				if (currentLevel.IsCollection)
				{
					fieldSpecifier.Append("Item(0)." + field);
				}
				else
				{
					fieldSpecifier.Append(field);
				}

				// Field names are matched case-insensitively, and the first match is taken.
				IEnumerable<IStructureItem> items = Enumerable.Where<IStructureItem>(((StructureItem<SDTLevelEntity>)currentLevel).Items, it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
				if (items.Count() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, field, sdt.Name));
				}
				currentItem = (ISDTStructureItem)items.ElementAt(0);
				lastProcessed = i;
			}

			if (currentItem is SDTLevel || lastProcessed != fieldNames.Length - 1)
			{
				return null;
			}
			return fieldSpecifier.ToString();
		}

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		#region IGridItem Members

		/// <summary>
		/// Every item uses the Attribute_Grid class.
		/// </summary>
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
		/// Loading from an attribute needs a variable based on an attribute with LoadFromAttribute
		/// set.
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
		/// Appends at most one line of load code. In a data provider grid with
		/// LoadFromDataProvider, the variable is copied from the grid's data provider item with the
		/// same field name, e.g. &amp;Total = &amp;Item.Total. Otherwise, a non-SDT item based on
		/// an attribute, with LoadFromAttribute set and outside a data provider grid, is assigned
		/// from that attribute.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				sb.AppendLine("&" + this.VariableName + " = &" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + this.VariableName);
				return;
			}

			if (this.Source != DynamicLayoutVariableSourceEnum.SDT
				&& this.BasedOn != null
				&& this.BasedOn.BasedOn == BasedOnType.Attribute
				&& this.LoadFromAttribute
				&& grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference relatedAtt = new KBObjectReference(this.BasedOn.ObjKey);
				sb.AppendLine("&" + this.VariableName + " = " + relatedAtt.GetName(this.FormDesignerPart.Model));
			}
		}

		public Jalnora.Genexus.Common.eDBType DataType
		{
			get
			{
				return this.TypeInfo.Type;
			}
		}

		/// <summary>
		/// The type source follows Source: the attribute, the based-on object, or the SDT item at
		/// FieldSpecifier. DataType reads its Type.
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
					return (Jalnora.Genexus.Common.ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
				}
				return (Jalnora.Genexus.Common.ITypedObject)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
			}
		}

		/// <summary>
		/// An SDT value is read through the parent grid's SDTVariable with .CurrentItem and the
		/// item's own name, not the full field path; outside a grid the expression is empty.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				}
				if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + this.VariableName;
				}

				SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
				BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
				if (parentGrid == null)
				{
					return string.Empty;
				}
				return "&" + parentGrid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
			}
		}

		/// <summary>
		/// SDT sources have no variable or attribute name of their own, so they return empty.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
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

		string IGridItem.InternalName
		{
			get
			{
				return this.InternalName;
			}
		}
		#endregion

		#region IValidateNode Members

		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}

		#endregion
	}
}
