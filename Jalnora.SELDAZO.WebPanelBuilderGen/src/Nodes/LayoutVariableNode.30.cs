/*
 * Binds one slot of a layout definition to a data source (an attribute, a designer-defined
 * variable, or a field of an SDT) and carries that binding into generated forms, variables and
 * load code. Each property is stored in the node's property bag, and GetDefaultValue and
 * IsVisibleProperty branch on Source to decide which properties apply and what they default to.
 * The slot's LayoutDefinitionVariableNode is found by matching LayoutSlotName against the
 * InternalName of the layout definition's children; its Optional flag combines with Include to
 * decide between removing the slot's markup and rewriting it. ApplyTransformation,
 * ApplyTransformationToHtmlForm and AddControlsToTransformationMap rewrite the layout XML and fill
 * name maps, while GetVariables yields the variables the node needs. Grid-specific behaviour
 * applies when the node's grandparent is a BaseGridNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Diagnostics;
using Artech.Common.Extensions;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Events;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Language;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Xml.Serialization;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared by these attributes are the ones passed to GetVariableNameFromId and
	/// GetControlNameFromId further down; each name template is built from the node's InternalName.
	/// </summary>
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AllForms, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AllForms, "SelectionSummary_{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("SDTControlName", ControlType_Enum.SDTViewer, ControlVisibilityType_Enum.AllForms, "SDTLayoutVariable_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.AllForms, "{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Section, ControlVisibilityType_Enum.AllForms, "{InternalName}_ColumnsFilterSection", true)]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		public override string InternalCaption
		{
			get
			{
				// The caption has two parts: a source-dependent text, then the slot name in
				// parentheses, or "(Invisible)" when the node has no slot. Example: Include on,
				// Source SDT, SDT named "Customer", FieldSpecifier "Name", slot "Title" gives
				// "Customer.Name (Title)".
				string caption;
				if (Include)
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
							{
								caption = Attribute.GetName(FormDesignerPart.Model);
							}
							else
							{
								caption = "Attribute";
							}
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Both the SDT name and the field specifier must be non-empty;
							// otherwise the base caption is used.
							if (this.SDT != null && !String.IsNullOrEmpty(this.SDT.GetName(FormDesignerPart.Model)) && !String.IsNullOrEmpty(this.FieldSpecifier))
							{
								caption = string.Format("{0}.{1}", this.SDT.GetName(FormDesignerPart.Model), this.FieldSpecifier);
							}
							else
							{
								caption = base.InternalCaption;
							}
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

				if (!String.IsNullOrEmpty(LayoutSlotName))
				{
					return caption + " (" + LayoutSlotName + ")";
				}

				return caption + " (Invisible)";
			}
		}

		public override string ImageName
		{
			get
			{
				// The SDT icon does not depend on inclusion; attribute and variable sources switch
				// to the icons declared by IconDef when the node has no slot or will not be
				// included.
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (this.WillBeIncluded() && !String.IsNullOrEmpty(LayoutSlotName))
						{
							return "Attribute";
						}
						return "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (this.WillBeIncluded() && !String.IsNullOrEmpty(LayoutSlotName))
						{
							return "Variable";
						}
						return "NOT_INCLUDED_VAR";
				}
			}
		}

		#region Properties
		/// <summary>
		/// Key used throughout the class to find this node's LayoutDefinitionVariableNode by
		/// InternalName; an empty value makes the transformation methods skip the node entirely.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only when the slot definition is Optional; for a mandatory
		/// slot, WillBeIncluded and the transformations treat the node as included whatever this
		/// value holds.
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
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Selects which property group is visible and which branch every Source switch in the
		/// class takes; its default comes from the parent LayoutContentNode's DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// GetDefaultValue makes this true when the related attribute belongs to the primary key of
		/// the grid's base transaction.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[System.ComponentModel.Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// The default is the parent content node's BasedOnSDT, or, failing that, the grid's SDT
		/// (see GetParentSDTAndLevel).
		/// </summary>
		[System.ComponentModel.Category("SDT Definition")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeVisibleResolver("Source")]
		[System.ComponentModel.ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[System.ComponentModel.Category("SDT Definition")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Default is the grid SDT level joined to Field with a dot, so it follows changes to
		/// Field.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[System.ComponentModel.ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[System.ComponentModel.Category("SDT Definition")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}
		
		/// <summary>
		/// GetDefaultValue sets this from whether the enclosing grid has a base transaction.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[System.ComponentModel.Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// GetDefaultValue sets this from whether the enclosing grid has a data provider.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[System.ComponentModel.Category("Variable Definition")]
		[NodePropertyDefinition]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[System.ComponentModel.Category("Attribute Definition")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		#endregion

		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		public bool GenerateRowSelectionVariable
		{
			get
			{
				// Requires an enclosing grid that asks for new row selection and a data type that
				// supports selection; DataType resolves TypeInfo from the current source.
				BaseGridNode gridNode = this.GetParent<BaseGridNode>();
				return gridNode != null
					&& gridNode.ShouldGenerateNewRowSelection()
					&& !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);
			}
		}

		public string GridRowSelectionVariableName
		{
			get { return this.GetVariableNameFromId("RowSelectionVariable"); }
		}

		public string SelectionSummaryVariableName
		{
			get { return this.GetVariableNameFromId("SelectionSummaryVariable"); }
		}

		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Properties not listed in the switch are always visible.
			switch (propertyName)
			{
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "VariableName":
				case "BasedOn":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SelectedKey":
					BaseGridNode gridNode = this.GetParent<BaseGridNode>();
					return gridNode != null;
				case "Include":
					// Include is shown only for optional slots; when no slot definition matches
					// LayoutSlotName it stays visible.
					LayoutDefinitionVariableNode layoutNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.Where(n => n.InternalName == LayoutSlotName).FirstOrDefault();
					return (layoutNode != null) ? layoutNode.Optional : true;
			}
			return true;
		}

		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			// The return value reports whether a default was produced: a null value means no
			// default for that property.
			value = null;
			switch (propertyName)
			{
				#region LayoutContentNode
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					return value != null;
				case "SelectedKey":
					Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
					Genexus.Common.Objects.Transaction relatedTrn = GetRelatedTransaction();
					// A key column is identified by comparing the related attribute's name with
					// the attributes of the root transaction level's primary key.
					if (relatedAtt != null && relatedTrn != null
						&& ((TransactionLevel)relatedTrn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
					{
						// Only true is ever supplied; when the attribute is not part of the key,
						// no default is given.
						value = true;
					}
					return value != null;
				#endregion
				
				#region SDTLayoutVariableNode
				case "SDT":
					string sdtLevel;
					// Only the SDT reference is used here; the level is relevant only for
					// FieldSpecifier.
					value = GetParentSDTAndLevel(this, out sdtLevel);
					return value != null;
				case "FieldSpecifier":
					string level;
					GetParentSDTAndLevel(this, out level);
					// Example: grid level "Items" and Field "Price" give "Items.Price"; with no
					// level the result is just "Price".
					if (!String.IsNullOrEmpty(level))
					{
						value = level + "." + this.Field;
					}
					else
					{
						value = this.Field;
					}
					return value != null;
				#endregion
				
				#region DynamicLayoutVariableNode
				case "Description":
					// An SDT source gets no description default, so the method reports none for
					// it.
					if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						value = GetDefaultDescriptionForAttribute(properties);
					}
					else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						value = GetDefaultDescriptionForVariable(properties);
					}
					return value != null;
				#endregion

				#region VariableDefinition Node
				case "LoadFromAttribute":
					BaseGridNode attParent = this.GetParent<BaseGridNode>();
					// The boxed bool is never null, so these two cases always report a default,
					// either true or false.
					value = (attParent != null && attParent.BaseTrn != null);
					return value != null;
				case "LoadFromDataProvider":
					BaseGridNode dpParent = this.GetParent<BaseGridNode>();
					value = (dpParent != null && dpParent.DataProvider != null);
					return value != null;
				#endregion
			}
			return value != null;
		}

		public Genexus.Common.Objects.Transaction GetRelatedTransaction()
		{
			// Looks for the nearest LayoutGridNode ancestor, which is narrower than the
			// BaseGridNode used elsewhere; outside such a grid, or without a base transaction, the
			// result is null.
			LayoutGridNode layoutGridNode = this.GetParent<LayoutGridNode>();
			if (layoutGridNode != null && layoutGridNode.BaseTrn != null)
			{
				return layoutGridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Transaction;
			}
			return null;
		}

		private Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			// A variable based on a domain yields null, as does a KBObjectReference key that does
			// not resolve to an attribute.
			if ((Source == DynamicLayoutVariableSourceEnum.Variable) && (BasedOn != null))
			{
				if (BasedOn.BasedOn == BasedOnType.KBObjectReference)
				{
					return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
				}
			}
			else if(Source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
			}

			return null;
		}

		private object GetDefaultDescriptionForAttribute(Jalnora.Common.Properties.IPropertyBag properties)
		{
			string s;
			// Reads from the supplied property bag rather than from this node's properties, so the
			// default reflects the values currently being edited.
			Jalnora.Architecture.Common.Objects.KBObjectReference objRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (objRef != null) 
			{
				var att = objRef.GetKBObject(base.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
				return DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
			}
			// Without an attribute reference, the description falls back to the singular form of
			// InternalName.
			s = properties.GetPropertyValue<string>("InternalName");
			return Pluralizer.ToSingular(s);
		}

		private object GetDefaultDescriptionForVariable(Jalnora.Common.Properties.IPropertyBag properties)
		{
			object d;
			string internalName;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null
				&& properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.KBObjectReference)
			{
				// This uses a direct cast, unlike the as-cast in GetRelatedAttribute, so a key
				// that resolves to something other than an attribute raises InvalidCastException
				// here.
				var att = (Genexus.Common.Objects.Attribute)KBObject.Get(base.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				d = DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
			}
			else
			{
				internalName = properties.GetPropertyValue<string>("InternalName");
				if (String.IsNullOrEmpty(internalName))
				{
					d = string.Empty;
				}
				else
				{
					// The regex inserts a space at each lowercase-to-uppercase boundary; for
					// example, if ToSingular yields "OrderLine", the description becomes "Order
					// Line". Digits and runs of capitals are left unsplit.
					d = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
				}
			}
			return d;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		private bool ValidateDataSource(OutputMessages output)
		{
			// Here valid only decides whether the source checks run: for an optional slot that is
			// not included they are skipped, while a mandatory slot is always checked.
			bool valid = true;
			if (!this.Include)
			{
				var dynamicNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.Where(n => n.InternalName == LayoutSlotName).FirstOrDefault();
				valid = !dynamicNode.Optional;
			}

			if (valid)
			{
				// Each check stops at the first problem, so at most one error is added, positioned
				// at this node.
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						if (string.IsNullOrEmpty(this.FieldSpecifier))
						{
							output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						if (this.BasedOn == null)
						{
							output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}
						// VariableName is the generated name for the "Variable" id, and it must
						// consist only of ASCII letters, digits and underscores.
						if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
						{
							output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (this.Attribute == null)
						{
							output.Add(new Jalnora.Common.Diagnostics.OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}
						break;
				}
			}
			return true;
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				// Matches are found with the slot definition's XPath expression, so every matching
				// element in the layout is handled.
				var node = (LayoutDefinitionVariableNode)layoutNode.Children.Where(n => n.InternalName == LayoutSlotName).FirstOrDefault();
				if (node.Optional && !Include)
				{
					// Matches are gathered into a list before any removal, so the document is not
					// modified while the SelectNodes result is still being enumerated.
					List<XmlNode> nodesToRemove = new List<XmlNode>();
					foreach (XmlNode varPreviousNode in xml.SelectNodes(node.VariableXpathSearchExpression))
					{
						nodesToRemove.Add(varPreviousNode);
					}
					foreach (XmlNode varPreviousNode in nodesToRemove)
					{
						varPreviousNode.ParentNode.RemoveChild(varPreviousNode);
					}
				}
				else
				{
					var matchingNodes = xml.SelectNodes(node.VariableXpathSearchExpression);
					foreach (XmlNode varNode in matchingNodes)
					{
						// Expects each matched element to already have an "attribute" attribute;
						// labelCaption is created when missing.
						varNode.Attributes["attribute"].Value = this.GetAttributeValue();
						if (varNode.Attributes["labelCaption"] == null)
						{
							varNode.Attributes.Append(xml.OwnerDocument.CreateAttribute("labelCaption"));
						}
						varNode.Attributes["labelCaption"].Value = this.Description;

						// Columns inside a grid are forced read-only.
						if (this.Parent.Parent is BaseGridNode)
						{
							Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(varNode, "readonly", true.ToString());
						}

						if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(varNode, "controlName", this.GetControlNameFromId("SDTControlName"));
							if (this.Parent.Parent is BaseGridNode)
							{
								// Inside a grid, the indexed path from GetFieldSpecifier is used
								// in place of the plain FieldSpecifier.
								Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(varNode, "fieldSpecifier", this.GetFieldSpecifier());
							}
							else
							{
								Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(varNode, "fieldSpecifier", this.FieldSpecifier);
							}
						}
					}
				}
			}
		}
		
		// HTML GENERATOR CODE

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Does the same work as ApplyTransformation, but for the HTML form: it uses the HTML
			// XPath and the AttID, ReadOnly, ControlName and FieldSpecifier names, and sets no
			// label caption.
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				var node = (LayoutDefinitionVariableNode)layoutNode.Children.Where(n => n.InternalName == LayoutSlotName).FirstOrDefault();
				if (node.Optional && !Include)
				{
					List<XmlNode> nodesToRemove = new List<XmlNode>();
					foreach (XmlNode varPreviousNode in htmlForm.SelectNodes(node.VariableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(varPreviousNode);
					}
					foreach (XmlNode varPreviousNode in nodesToRemove)
					{
						varPreviousNode.ParentNode.RemoveChild(varPreviousNode);
					}
				}
				else
				{
					var matchingNodes = htmlForm.SelectNodes(node.VariableHTMLXpathSearchExpression);
					foreach (XmlNode varNode in matchingNodes)
					{
						varNode.Attributes["AttID"].Value = this.GetAttributeValue();

						if (this.Parent.Parent is BaseGridNode)
						{
							Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(varNode, "ReadOnly", "True");
						}

						if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(varNode, "ControlName", this.GetControlNameFromId("SDTControlName"));
							if (this.Parent.Parent is BaseGridNode)
							{
								Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(varNode, "FieldSpecifier", this.GetFieldSpecifier());
							}
							else
							{
								Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(varNode, "FieldSpecifier", this.FieldSpecifier);
							}
						}
					}
				}
			}
		}

		private string GetAttributeValue()
		{
			// Produces the reference written into the layout: an attribute's bare name, or a
			// variable prefixed with "&". For an SDT it is the SDT variable of the nearest
			// SDT-bearing ancestor. Any other Source value throws.
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return this.Attribute.GetName(FormDesignerPart.Model);

				case DynamicLayoutVariableSourceEnum.Variable:
					return "&" + this.GetVariableNameFromId("Variable");

				case DynamicLayoutVariableSourceEnum.SDT:
					var parent = CommonHelpers.GetParentSDTNode(this);
					return "&" + GetVariableSDT(parent);
			}
			throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
		}

		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			// Any ancestor that is not a grid is treated as a LayoutContentNode.
			if (baseDesignerNode is BaseGridNode)
				return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
			else
				return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			// The keys are the slot definition's variable names (from varDef, not from this node),
			// and each one maps to the expression this node provides for that slot.
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDef = (LayoutDefinitionVariableNode)layoutNode.Children.Where(n => n.InternalName == LayoutSlotName).FirstOrDefault();

				if (!varDef.Optional || Include)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						// Dictionary.Add throws on a duplicate key, so each slot variable may be
						// added to a map only once.
						variableNameMap.Add("&" + varDef.GetVariableNameFromId("Variable"), this.GetAttributeValue());
					}
					else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode parentSDT = CommonHelpers.GetParentSDTNode(this);
						var varSDT = "&" + this.GetVariableSDT(parentSDT);

						if (this.Parent.Parent is BaseGridNode)
						{
							// Example: a grid SDT variable "GridSdt" with FieldSpecifier "Name"
							// maps to "&GridSdt.CurrentItem.Name"; outside a grid the result is
							// "&GridSdt.Name".
							variableNameMap.Add("&" + varDef.GetVariableNameFromId("Variable"), varSDT + ".CurrentItem." + this.FieldSpecifier);
						}
						else
						{
							variableNameMap.Add("&" + varDef.GetVariableNameFromId("Variable"), varSDT + "." + this.FieldSpecifier);
						}

						varAsControlNameMap.Add("&" + varDef.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// This is an iterator, so nothing below runs until the result is enumerated. Each
			// variable it yields is tagged with the id its VariableDef declares.
			LayoutVariableNode lvNode = this;
			Variable rowSelectionVariable;
			Variable selectionSummaryVariable;

			// Only a variable source needs its own variable; attribute and SDT sources reuse
			// existing data.
			if (lvNode.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable variableDefinition = new Variable(varPart);
				lvNode.DefineVariableBasedOnBasedOnReference(variableDefinition);
				yield return new FormVariable(variableDefinition, "Variable");
			}

			// The row-selection and selection-summary variables take the type of the node's
			// source: the attribute itself, the BasedOn reference, or the SDT item.
			if (lvNode.GenerateRowSelectionVariable)
			{
				rowSelectionVariable = new Variable(varPart);
				switch (lvNode.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						rowSelectionVariable.AttributeBasedOn = KBObject.Get(lvNode.FormDesignerPart.Model, lvNode.Attribute.EntityKey) as Genexus.Common.Objects.Attribute;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						lvNode.DefineVariableBasedOnBasedOnReference(rowSelectionVariable);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						lvNode.DefineVariableBasedOnBasedOnSDTITem(rowSelectionVariable);
						break;
				}
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			BaseGridNode gridNode = lvNode.GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.ContainsGridItemInSummary(lvNode))
			{
				selectionSummaryVariable = new Variable(varPart);
				switch (lvNode.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						selectionSummaryVariable.AttributeBasedOn = KBObject.Get(lvNode.FormDesignerPart.Model, lvNode.Attribute.EntityKey) as Genexus.Common.Objects.Attribute;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						lvNode.DefineVariableBasedOnBasedOnReference(selectionSummaryVariable);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						lvNode.DefineVariableBasedOnBasedOnSDTITem(selectionSummaryVariable);
						break;
				}
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}
		}

		public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
		{
			// Any BasedOn that is not a Domain is treated as an attribute key; when the key does
			// not resolve to an attribute, the as-cast leaves AttributeBasedOn null.
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
			}
		}

		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			// The SDT item is found by following the FieldSpecifier path through the referenced
			// SDT.
			SDTItem item = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, item);
		}

		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute chosen;
			Boolean isKey;
			// The slot definition chooses the attribute. Source must already be set, because it
			// decides whether the choice is written to Field, BasedOn or Attribute.
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out chosen, out isKey);

			if (chosen != null)
			{
				this.CandidateInternalName = chosen.Name;

				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						this.Field = chosen.Name;
						break;

					case DynamicLayoutVariableSourceEnum.Variable:
						this.BasedOn = chosen.BasedOn;
						break;

					case DynamicLayoutVariableSourceEnum.Attribute:
						this.Attribute = new KBObjectReference(chosen.BasedOn.ObjKey);
						break;
				}

				// SelectedKey is only ever switched on here, never cleared.
				if (isKey)
				{
					this.SelectedKey = true;
				}
			}

			// These flags are set from the grid even when no attribute was chosen; like
			// SelectedKey, they are only ever turned on.
			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid != null)
			{
				if (grid.BaseTrn != null)
				{
					this.LoadFromAttribute = true;
				}
				if (grid.DataProvider != null)
				{
					this.LoadFromDataProvider = true;
				}
			}
		}

		public string GetColumnFiltersSectionControlName()
		{
			return this.GetControlNameFromId("ColumnsFilterSection");
		}

		public string GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		private bool WillBeIncluded()
		{
			// True when Include is set or when the slot is mandatory.
			return Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.Where(n => n.InternalName == LayoutSlotName).FirstOrDefault()).Optional;
		}

		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			// A parent content node's own BasedOnSDT takes precedence and has no level; otherwise
			// the grandparent grid's SDT and its level are used. A node without a parent yields
			// null and an empty level.
			if (node.Parent != null)
			{
				var parent = node.Parent as LayoutContentNode;
				if (parent.BasedOnSDT == null)
				{
					var grid = node.Parent.Parent as BaseGridNode;
					levelSDT = grid.LevelGridSDT;
					return grid.GridSDT;
				}
				else
				{
					levelSDT = string.Empty;
					return parent.BasedOnSDT;
				}
			}

			levelSDT = string.Empty;
			return null;
		}

		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			// Returns null for a null reference and for a reference that resolves to something
			// other than an SDT.
			if (objref != null)
			{
				KBObject sdt = (KBObject)objref.GetKBObject(this.FormDesignerPart.Model);
				if (sdt is Jalnora.Genexus.Common.Objects.SDT)
				{
					return (sdt as Jalnora.Genexus.Common.Objects.SDT);
				}
			}
			return null;
		}

		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = this.GetSDTFromReference(this.SDT);
			// Walks the SDT structure one dot-separated segment at a time, prefixing "Item(0)."
			// whenever the level holding the segment is a collection. Example: a collection root
			// and "Lines.Price", where Lines is a collection, give "Item(0).Lines.Item(0).Price".
			var parts = sdt.Parts.Get<SDTStructurePart>();
			var split = this.FieldSpecifier.Split('.');
			StringBuilder sb = new StringBuilder();

			ISDTStructureItem item = (ISDTStructureItem)parts.Root;
			int lastLevel = 0;

			for (int level = 0; level < split.Length && item is SDTLevel; level++)
			{
				SDTLevel sdtLevel = item as SDTLevel;
				string i = split[level];
				if (level > 0)
				{
					sb.Append(".");
				}
				if (sdtLevel.IsCollection)
				{
					sb.Append("Item(0)." + i);
				}
				else
				{
					sb.Append(i);
				}

				// Segment names are compared case-insensitively and the first match wins; a
				// segment with no match throws WebPanelDesignerException.
				IEnumerable<IStructureItem> itemsIndexable = sdtLevel.Items.Where(it => it.Name.ToLowerInvariant() == i.ToLowerInvariant());
				if (itemsIndexable.Count() > 0)
				{
					item = (ISDTStructureItem)itemsIndexable.ElementAt(0);
				}
				else
				{
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, i, sdt.Name));
				}
				lastLevel = level;
			}

			// Returns null when the path ends on a level rather than a field.
			if (item is SDTLevel)
			{
				return null;
			}

			// The loop also stops when it reaches a field before the last segment. Example: for
			// "Price.Extra" with Price a root field, lastLevel stays 0 against 1, so the result is
			// null.
			if (lastLevel == split.Length - 1)
			{
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}
		
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		public ClassType Theme
		{
			// Grid items of this kind always use the "Attribute_Grid" theme class.
			get { return new ClassType(this.FormDesignerPart.Model, "Attribute_Grid"); }
		}

		/// <summary>
		/// Grid items of this kind are visible at every screen size.
		/// </summary>
		public bool Visible { get { return true; } }

		public bool ShowInExtraSmall { get { return true; } }

		public bool ShowInSmall { get { return true; } }

		public bool ShowInMedium { get { return true; } }

		public bool ShowInLarge { get { return true; } }

		/// <summary>
		/// The node supplies no selected-grid column and no selection or key variables of its own.
		/// </summary>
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

		public bool ShouldLoadFromAttribute()
		{
			// Loading from an attribute needs both the flag and an attribute-based BasedOn.
			return BasedOn != null && BasedOn.BasedOn == BasedOnType.KBObjectReference && LoadFromAttribute;
		}

		public string VariableName
		{
			get
			{
				return this.GetVariableNameFromId("Variable");
			}
		}

		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			// In a data provider grid, the member is read from the data provider's SDT item using
			// the same name as the variable. Example: variable "Price" and item variable "Item"
			// give "&Price = &Item.Price".
			if (LoadFromDataProvider && grid_type == BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			else if (Source != DynamicLayoutVariableSourceEnum.SDT && BasedOn != null && BasedOn.BasedOn == BasedOnType.KBObjectReference && LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference attRef = new KBObjectReference(BasedOn.ObjKey);
				// In other grids, the line assigns the based-on attribute to the variable, with a
				// leading CRLF where the branch above uses a trailing line break.
				sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId("Variable"), attRef.GetName(FormDesignerPart.Model));
			}
		}

		public Jalnora.Genexus.Common.eDBType DataType
		{
			get
			{
				return this.TypeInfo.Type;
			}
		}

		public ITypedObject TypeInfo
		{
			get
			{
				// Resolves the type source by Source: the attribute object, the object behind
				// BasedOn, or the SDT item reached through FieldSpecifier.
				if (Source== DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return (ITypedObject)this.BasedOn.GetTypedObject(FormDesignerPart.Model);
				}
				else
				{
					return (ITypedObject)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
				}
			}
		}

		public string ValueExpression
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Name;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + this.VariableName;
				}
				else
				{
					// The expression uses only the item's own name after CurrentItem, not the full
					// FieldSpecifier path; outside a grid the result is empty.
					SDTItem item = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
					
					BaseGridNode gridNode = this.GetParent<BaseGridNode>();
					if (gridNode != null)
					{
						return "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + item.Name;
					}

					return string.Empty;
				}
			}
		}

		public string EffectiveVarAttName
		{
			get
			{
				// An SDT source has no variable or attribute name, so the result is empty.
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Name;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return this.VariableName;
				}

				return string.Empty;
			}
		}

		public bool Readonly
		{
			// Columns bound through this node are always read-only and never aggregated.
			get { return true; }
		}

		public string AggregationVariableName
		{
			get { return null; }
		}

		public Jalnora.SELDAZO.Common.IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return Jalnora.SELDAZO.Common.IncludeAggregation_Enum.NoAggregation;
		}
		
		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// These explicit interface members forward to the node's own InternalName and IsValid.
		/// </summary>
		string IGridItem.InternalName
		{
			get { return this.InternalName; }
		}

		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}
	}
}
