/*
 * Fills one variable slot of a dynamic layout from an attribute, a variable or an SDT field,
 * chosen by Source. Its properties are stored through GetPropertyValue/SetPropertyValue, and
 * GetDefaultValue derives their defaults from the parent LayoutContentNode and any enclosing grid.
 * During generation, AddControlsToTransformationMap records name substitutions, and
 * ApplyTransformation and ApplyTransformationToHtmlForm either rewrite or remove the XML nodes
 * that the slot definition's XPath selects. GetVariables declares the variables the slot needs.
 * Many members find the slot definition by matching LayoutSlotName against the parent's layout
 * definition children, and use its Optional flag to decide whether a slot that is not included is
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;

using Artech.Common.Framework;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Language;
using Artech.Common.Location;
using Artech.Common.Properties;

using Artech.Udm.Framework;

using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here ("SDTControlName", "Variable", "RowSelectionVariable",
	/// "SelectionSummaryVariable", "ColumnsFilterSection") are the ones later passed to
	/// GetControlNameFromId and GetVariableNameFromId, and each name template embeds
	/// {InternalName}.
	/// </summary>
	[ControlDef("SDTControlName", ControlType_Enum.SDT, ControlVisibilityType_Enum.AlwaysVisible, "SDTLayoutVariable_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.AlwaysVisible, "{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AlwaysVisible, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AlwaysVisible, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Signal, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}_ColumnsFilterSection", true)]

	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, CaptionProperties="LayoutSlotName:InternalName", ImageProperties= "Source:Include")]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]

	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, INodeIsVisibleProperty, IVariablesGenerator, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridSDTVariableNode, IGridAttributeNode, IValidateNode
	{
		/// <summary>
		/// Builds the tree caption in two parts: a source part, then a slot suffix. For Source
		/// Variable with InternalName CustomerId and LayoutSlotName Title the result is "CustomerId
		/// (Title)". When Include is false the first part is "Not Included" whatever the source.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption;
 				if (Include)
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
						{
							if (Attribute != null)
							{
								caption = Attribute.GetName(this.FormDesignerPart.Model);
							}
							else
							{
								caption = "Attribute";
							}
							break;
						}
						case DynamicLayoutVariableSourceEnum.SDT:
						{
							// Uses the SDT.Field form only when both the SDT name and
							// FieldSpecifier are non-empty; otherwise it falls back to the base
							// caption.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
							{
								caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							}
							else
							{
								caption = base.InternalCaption;
							}
							break;
						}
						case DynamicLayoutVariableSourceEnum.Variable:
						default:
						{
							caption = this.InternalName;
							break;
						}
					}
				}
				else
				{
					caption = "Not Included";
				}
				// An empty LayoutSlotName means the node is bound to no slot, so the suffix reads
				// " (Invisible)".
				return caption + ((string.IsNullOrEmpty(this.LayoutSlotName)) ? " (Invisible)" : " (" + this.LayoutSlotName + ")");
			}
		}

		/// <summary>
		/// The icon names NOT_INCLUDED_ATT and NOT_INCLUDED_VAR come from the IconDef attributes on
		/// the class. SDT-sourced nodes keep the same icon whether or not they are included.
		/// </summary>
		public override string ImageName 
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
					{
						if (this.WillBeIncluded() && !string.IsNullOrEmpty(this.LayoutSlotName))
							return "Attribute";
						else
							return "NOT_INCLUDED_ATT";
					}
					case DynamicLayoutVariableSourceEnum.SDT:
					{
						return "SDTVariable";
					}
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
					{
						if (this.WillBeIncluded() && !string.IsNullOrEmpty(this.LayoutSlotName))
							return "Variable";
						else
							return "NOT_INCLUDED_VAR";
					}
				}
			}
 		}

		#region GetDefaultValue and GetPropertiesOptimized

		/// <summary>
		/// Returns true only when a default was produced for the named property. Unknown property
		/// names leave value null and return false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			string levelSDT;

			switch (propertyName)
			{
				case "SDT":
					// Takes the SDT from the parent content node's BasedOnSDT if it has one,
					// otherwise from the grandparent grid's GridSDT.
					value = GetParentSDTAndLevel(this, out levelSDT);
					return value != null;

				case "FieldSpecifier":
					// Prefixes Field with the grid's SDT level when there is one. For example,
					// level "Orders" and Field "Total" give "Orders.Total"; with no level the
					// result is just "Total".
					levelSDT = string.Empty;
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

				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					BaseGridNode grid = GetParent<BaseGridNode>();
					// Both flags default from the same test: the enclosing grid has a
					// DataProvider. The value is a boxed bool and so never null, which means these
					// cases always report a default, possibly false.
					value = grid != null && grid.DataProvider != null;
					return value != null;

				// Defaults to true only when the related attribute belongs to the primary key of
				// the base transaction's root level. Otherwise value stays null and no default is
				// reported.
				case "SelectedKey":
					LayoutGridNode layoutGridNode = GetParent<LayoutGridNode>();
					Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
					if (relatedAtt != null && layoutGridNode != null && layoutGridNode.BaseTrn != null)
					{
						Jalnora.Genexus.Common.Objects.Transaction baseTrn = layoutGridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;
						// Key membership is decided by comparing attribute names.
						if (((Jalnora.Genexus.Common.Parts.TransactionLevel)baseTrn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
						{
							value = true;
						}
					}
					return value != null;

				case "Source":
					// Relies on the parent being a LayoutContentNode, whose DefaultSource supplies
					// the initial Source.
					value = (Parent as LayoutContentNode).DefaultSource;
					break;

				case "Description":
					// The default depends on the current Source. SDT-sourced nodes get no
					// Description default.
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
			}
			return value != null;
		}

		/// <summary>
		/// Returns the attribute directly for Attribute sources, or the attribute a Variable is
		/// based on. Returns null for SDT sources and for variables based on a domain.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
						return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
					break;
			}
			return null;
		}

		/// <summary>
		/// Reads from the property bag passed in, so it sees the values currently being edited.
		/// Uses the attribute's ContextualTitleProperty, or the singular form of InternalName when
		/// no attribute is set.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attRef != null)
			{
				return (attRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
			{
				return ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey)).ContextualTitleProperty;
			}

			string internalName = properties.GetPropertyValue<string>("InternalName");
			if (!string.IsNullOrEmpty(internalName))
			{
				// After singularizing, the regex inserts a space at each lowercase-to-uppercase
				// boundary, so OrderDate becomes "Order Date".
				return Regex.Replace(Pluralizer.ToSingular(internalName), "([a-z])([A-Z])", "$1 $2");
			}
			return string.Empty;
		}

		/// <summary>
		/// This node contributes no extra grid control properties.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		#endregion

		/// <summary>
		/// Binds the node to a slot of the layout definition. When it is empty, the transformation
		/// methods return without doing anything.
		/// </summary>
		[NodePropertyDefinitionAttribute(), DefaultValue(""), ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Include only matters for optional slots. WillBeIncluded treats a non-optional slot as
		/// included regardless of this value.
		/// </summary>
		[NodePropertyDefinitionAttribute(), DefaultValue(true), BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Its default comes from the "SelectedKey" case of GetDefaultValue, and IsVisibleProperty
		/// shows it only inside a grid.
		/// </summary>
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		// SDT Definition
		[NodePropertyDefinitionAttribute(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinitionAttribute(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// A dot-separated path through the SDT levels, defaulted from the SDT level and Field.
		/// GetFieldSpecifier rewrites it for grid use.
		/// </summary>
		[NodePropertyDefinitionAttribute(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolverAttribute("Field")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		// Variable Definition
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Attribute Definition")]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// True only inside a grid that asks for new row selection and when the node's data type
		/// supports selection. DataType is resolved through TypeInfo, which depends on Source.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get 
			{
				BaseGridNode parentGridNode = GetParent<BaseGridNode>();

				if (parentGridNode != null)
				{
					return (parentGridNode.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType));
				}
				return false;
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
		/// Each Source shows only its own group of properties. Property names not listed here are
		/// always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();

			switch (propertyName)
			{
				// SDT Definition
				case "Field":
				case "SDT":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;

				// Attribute Definition
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;

				// Variable Definition
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
				case "BasedOn":
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;

				// SelectedKey
				case "SelectedKey":
					return grid != null;

				// Include
				case "Include":
					// Include is shown only when the matching slot definition is optional. If no
					// slot matches, it stays visible.
					LayoutDefinitionVariableNode layoutDef = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(node => node.InternalName == this.LayoutSlotName);

					if (layoutDef != null)
					{
						return layoutDef.Optional;
					}
					return true;

				default:
					break;
			}
			return true;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// Only a slot that is not included and is optional skips validation. Every other case must
		/// have a complete definition for its Source, and the first missing piece adds one error
		/// and returns false.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool mustBeDefined = true;
			if (!Include)
			{
				// Assumes a slot definition with this LayoutSlotName exists.
				LayoutDefinitionVariableNode layoutDef = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(node => node.InternalName == this.LayoutSlotName);
				mustBeDefined = !layoutDef.Optional;
			}

			if (!mustBeDefined)
				return true;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					// The whole variable name must consist of letters, digits and underscores. For
					// example, "Order_Id2" passes and "Order Id" fails.
					if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.SDT:
					// For SDT sources only FieldSpecifier is checked here.
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;
			}
			return true;
		}

		#region Layout transformation

		/// <summary>
		/// For an included or mandatory slot, each node matched by the slot's XPath gets the source
		/// expression in "attribute" and Description in "labelCaption". Inside a grid the node is
		/// also marked readonly, and for SDT sources it gets control name and field specifier
		/// properties. Otherwise the matched nodes are removed.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			LayoutDefinitionVariableNode layoutDef = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(node => node.InternalName == this.LayoutSlotName);

			if (!layoutDef.Optional || Include)
			{
				foreach (XmlNode varNode in xml.SelectNodes(layoutDef.VariableXpathSearchExpression))
				{
					varNode.Attributes["attribute"].Value = GetAttributeValue();

					if (varNode.Attributes["labelCaption"] == null)
					{
						// Creates labelCaption when the template node lacks it, so the assignment
						// below always has an attribute to write to.
						XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
						varNode.Attributes.Append(labelCaption);
					}
					varNode.Attributes["labelCaption"].Value = Description;

					// A grandparent grid means this content is rendered per row, so the control is
					// forced to read-only.
					if (Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(varNode, "readonly", true.ToString());
					}

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(varNode, "controlName", GetControlNameFromId("SDTControlName"));
						// In a grid the field specifier is rewritten by GetFieldSpecifier to index
						// collection levels with Item(0). Outside a grid the stored FieldSpecifier
						// is used as is.
						if (Parent.Parent is BaseGridNode)
							WebLayoutHelper.SetProperty(varNode, "fieldSpecifier", GetFieldSpecifier());
						else
							WebLayoutHelper.SetProperty(varNode, "fieldSpecifier", FieldSpecifier);
					}
				}
			}
			else
			{
				// Nodes are collected first and removed afterwards, so the document is not changed
				// while the selected node list is being enumerated.
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode varNode in xml.SelectNodes(layoutDef.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(varNode);
				}
				foreach (XmlNode varNode in nodesToRemove)
				{
					varNode.ParentNode.RemoveChild(varNode);
				}
			}
		}

		/// <summary>
		/// The HTML form version follows the same rules as ApplyTransformation, but uses the slot's
		/// HTML XPath and the attribute names AttID, ReadOnly, ControlName and FieldSpecifier, and
		/// sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			LayoutDefinitionVariableNode layoutDef = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(node => node.InternalName == this.LayoutSlotName);

			if (!layoutDef.Optional || Include)
			{
				foreach (XmlNode varNode in htmlForm.SelectNodes(layoutDef.VariableHTMLXpathSearchExpression))
				{
					varNode.Attributes["AttID"].Value = GetAttributeValue();

					if (Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(varNode, "ReadOnly", "True");
					}

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(varNode, "ControlName", GetControlNameFromId("SDTControlName"));
						if (Parent.Parent is BaseGridNode)
							WebLayoutHelper.SetProperty(varNode, "FieldSpecifier", GetFieldSpecifier());
						else
							WebLayoutHelper.SetProperty(varNode, "FieldSpecifier", FieldSpecifier);
					}
				}
			}
			else
			{
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode varNode in htmlForm.SelectNodes(layoutDef.VariableHTMLXpathSearchExpression))
				{
					nodesToRemove.Add(varNode);
				}
				foreach (XmlNode varNode in nodesToRemove)
				{
					varNode.ParentNode.RemoveChild(varNode);
				}
			}
		}

		/// <summary>
		/// Gives the text placed in the layout: a bare attribute name, "&amp;" plus this node's
		/// generated variable name, or "&amp;" plus the SDT variable of the nearest SDT parent. Any
		/// other Source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return Attribute.GetName(FormDesignerPart.Model);

				case DynamicLayoutVariableSourceEnum.Variable:
					return "&" + this.GetVariableNameFromId("Variable");

				case DynamicLayoutVariableSourceEnum.SDT:
					BaseDesignerNode sdtNode = CommonHelpers.GetParentSDTNode(this);
					return "&" + GetVariableSDT(sdtNode);

				default:
					throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
			}
		}

		/// <summary>
		/// A grid supplies its grid SDT variable. Any other node is treated as a LayoutContentNode.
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
		/// Maps the slot definition's "&amp;" variable name to this node's expression, so
		/// references to the template variable can be replaced. Dictionary.Add throws if the same
		/// key is already present. Nothing is recorded for an empty slot name, or for an optional
		/// slot that is not included.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode layoutDef = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(node => node.InternalName == this.LayoutSlotName);

				if (!layoutDef.Optional || Include)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + layoutDef.GetVariableNameFromId("Variable"), GetAttributeValue());
						return;
					}
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode sdtNode = CommonHelpers.GetParentSDTNode(this);
						string sdtVariable = "&" + GetVariableSDT(sdtNode);
						// In a grid the SDT value is read per row. For example, SDT variable Items
						// and FieldSpecifier Price map "&" plus the slot variable to
						// "&Items.CurrentItem.Price"; outside a grid the same inputs give
						// "&Items.Price".
						if (Parent.Parent is BaseGridNode)
						{
							variableNameMap.Add("&" + layoutDef.GetVariableNameFromId("Variable"), sdtVariable + ".CurrentItem." + FieldSpecifier);
						}
						else
						{
							variableNameMap.Add("&" + layoutDef.GetVariableNameFromId("Variable"), sdtVariable + "." + FieldSpecifier);
						}
						// SDT slots also map the template variable to the generated SDT control
						// name.
						varAsControlNameMap.Add("&" + layoutDef.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		#endregion

		#region Define variables

		/// <summary> This method defines all variables that will appear in the Layout for an specified node.
		/// </summary> 
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Only Variable sources declare their own value variable; Attribute and SDT sources
			// reuse existing data. Being an iterator, none of this runs until the result is
			// enumerated.
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Jalnora.Genexus.Common.Variable effectiveIdBasedVariable = new Jalnora.Genexus.Common.Variable(varPart);
				this.DefineVariableBasedOnBasedOnReference(effectiveIdBasedVariable);

				yield return new FormVariable(effectiveIdBasedVariable, "Variable");
			}


			// Declare the Row Selection Variable, when needed
			if (GenerateRowSelectionVariable)
			{
				// The row selection variable is typed like the node's source: from the attribute,
				// from the BasedOn reference, or from the SDT item.
				Jalnora.Genexus.Common.Variable rowSelectionVariable = new Jalnora.Genexus.Common.Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					rowSelectionVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					this.DefineVariableBasedOnBasedOnReference(rowSelectionVariable);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					this.DefineVariableBasedOnBasedOnSDTITem(rowSelectionVariable);
				}
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			// Declare the SelectionSummary Variable, when needed
			BaseGridNode parentGrid = GetParent<BaseGridNode>();
			// The summary variable is declared only when the parent grid lists this item in its
			// selection summary.
			if (parentGrid != null && parentGrid.ContainsGridItemInSummary(this))
			{
				Jalnora.Genexus.Common.Variable selectionSummaryVariable = new Jalnora.Genexus.Common.Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					selectionSummaryVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					this.DefineVariableBasedOnBasedOnReference(selectionSummaryVariable);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					this.DefineVariableBasedOnBasedOnSDTITem(selectionSummaryVariable);
				}
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Uses the domain when BasedOn refers to one. Any other case is treated as an attribute
		/// looked up by ObjKey, and the "as" cast yields null when the object is not an attribute.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
		{
			if (BasedOn != null &&
				BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			else
			{
				var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
		}

		/// <summary>
		/// Resolves the SDT item named by FieldSpecifier and lets EDBTypeHelper copy its type onto
		/// the variable.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(this.SDT);
			SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(sdt, this.FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}

		/// <summary>
		/// Lets the slot definition choose an attribute from the data source. If one is found, its
		/// name and BasedOn are copied into the naming, Field, BasedOn and Attribute properties,
		/// and SelectedKey is set when it is a key. The load flags below are only ever set to true
		/// here, never cleared.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute localAtt;
			bool isKey;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out localAtt, out isKey);
			if (localAtt != null)
			{
				// Correct those values
				this.CandidateInternalName = localAtt.Name;
				this.Field = localAtt.Name;
				this.BasedOn = localAtt.BasedOn;
				this.Attribute = new KBObjectReference(localAtt.BasedOn.ObjKey);
				if (isKey)
					SelectedKey = true;
			}

			BaseGridNode parentGridNode = GetParent<BaseGridNode>();
			if (parentGridNode != null)
			{
				if (parentGridNode.BaseTrn != null)
				{
					LoadFromAttribute = true;
				}
				if (parentGridNode.DataProvider != null)
				{
					LoadFromDataProvider = true;
				}
			}
		}

		#endregion

		#region Methods used for Client Side Grids

		/// <summary>
		/// Name of the signal control declared as ColumnsFilterSection on the class.
		/// </summary>
		public string GetColumnFiltersSectionControlName()
		{
			return GetControlNameFromId("ColumnsFilterSection");
		}

		public string GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		// A node will be included if its Include property is set to true or if its layout slot is not optional

		private bool WillBeIncluded()
		{
			// Casts the slot lookup result directly, so a LayoutSlotName without a matching slot
			// definition is not handled here.
			return Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(node => node.InternalName == this.LayoutSlotName)).Optional;
		}


		// Get Parent SDT Object For HTML design
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			LayoutContentNode obj = node.Parent as LayoutContentNode;

			if (obj.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return obj.BasedOnSDT;
			}

			BaseGridNode p = node.Parent.Parent as BaseGridNode;

			levelSDT = p.LevelGridSDT;

			return p.GridSDT;
		}

		/// <summary>
		/// Returns null for a null reference, for an object that cannot be resolved, and for an
		/// object that is not an SDT.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref == null)
				return null;

			KBObject sdtObject = objref.GetKBObject(this.FormDesignerPart.Model);

			if (sdtObject != null && sdtObject is Jalnora.Genexus.Common.Objects.SDT)
			{
				return sdtObject as Jalnora.Genexus.Common.Objects.SDT;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Walks FieldSpecifier one segment at a time, matching items case-insensitively, and puts
		/// "Item(0)." before a segment whose containing level is a collection. If the root is a
		/// collection and "Lines" is a collection level, "Lines.Amount" becomes
		/// "Item(0).Lines.Item(0).Amount". Returns null when the path ends on a level or runs past
		/// a leaf item. An unknown segment, including an empty FieldSpecifier, throws.
		/// </summary>
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(this.SDT);

			SDTStructurePart root = sdt.Parts.Get<SDTStructurePart>();

			string[] fieldsList = this.FieldSpecifier.Split('.');

			StringBuilder sb = new StringBuilder();

			int lastIndex = 0;

			ISDTStructureItem isdtStructureItem = root.Root;

			// The loop stops as soon as the current item is a leaf, so lastIndex records how far
			// the path was consumed.
			for (int i = 0; i < fieldsList.Length && isdtStructureItem is SDTLevel; i++)
			{
				SDTLevel level = isdtStructureItem as SDTLevel;
				string field = fieldsList[i];

				if (i > 0)
					sb.Append(".");

				if (level.IsCollection)
					sb.Append("Item(0)." + field);
				else
					sb.Append(field);

				IEnumerable<IStructureItem> requiredLevels = level.Items.Where<IStructureItem>(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());

				if (requiredLevels.Count() <= 0)
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, field, sdt.Name));

				isdtStructureItem = (ISDTStructureItem)requiredLevels.ElementAt(0);
				lastIndex = i;
			}

			if (isdtStructureItem is SDTLevel)
				return null;

			//The last part of the FieldSpecifier is the one in this node
			if (lastIndex == fieldsList.Length - 1)
				return sb.ToString();

			return null;
		}

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		#endregion

		#region LayoutVariables (ILayoutVariableNode) implementation

		/// <summary>
		/// Grid cells for this node always use the "Attribute_Grid" class.
		/// </summary>
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			get
			{
				return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(FormDesignerPart.Model, "Attribute_Grid");
			}
		}

		/// <summary>
		/// This node's visibility and responsive flags are fixed at true for every screen size.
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

		/// <summary>
		/// The node never appears in the selected grid and has no selected or key variable.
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

		/// <summary>
		/// Requires all three: a BasedOn, that BasedOn referring to an attribute, and
		/// LoadFromAttribute set.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute;
		}

		//IGridItem Members


		public string VariableName
		{
			get { return this.GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// In a data provider grid with LoadFromDataProvider set, the variable is copied from the
		/// same-named field of the provider's item. For example, variable Total and item variable
		/// Item give "&amp;Total = &amp;Item.Total".
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine(String.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
				return;
			}

			// Otherwise a non-SDT variable based on an attribute is assigned from that attribute,
			// which can only happen outside data provider grids. This line starts with "\r\n"
			// instead of ending with it.
			if (Source != DynamicLayoutVariableSourceEnum.SDT
				&& this.BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute
				&& LoadFromAttribute
				&& grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference attOrDomainRef = new KBObjectReference(BasedOn.ObjKey);
				sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId("Variable"), attOrDomainRef.GetName(FormDesignerPart.Model));
			}
		}

		public eDBType DataType
		{
			get { return TypeInfo.Type; }
		}

		/// <summary>
		/// The type comes from the attribute, from the BasedOn reference, or from the SDT item
		/// named by FieldSpecifier, depending on Source.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return BasedOn.GetTypedObject(FormDesignerPart.Model);
				}
				return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			}
		}

		/// <summary>
		/// SDT sources give a per-row expression "&amp;" plus the grid's SDTVariable plus
		/// ".CurrentItem." plus the item name. Outside a grid the result is empty, but the SDT item
		/// is looked up before the grid check is made.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				}
				if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + VariableName;
				}

				SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
				BaseGridNode grid = GetParent<BaseGridNode>();
				if (grid == null)
				{
					return string.Empty;
				}
				return "&" + grid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
			}
		}

		/// <summary>
		/// SDT sources have no variable or attribute name of their own, so the result is empty for
		/// them.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				}
				if (Source == DynamicLayoutVariableSourceEnum.Variable)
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

		public string AggregationVariableName
		{
			get { return null; }
		}

		/// <summary>
		/// Always returns the enum's zero value, so this node requests no specific aggregation.
		/// </summary>
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return default(IncludeAggregation_Enum);
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// The explicit interface members forward to the node's own InternalName and IsValid.
		/// </summary>
		string IGridItem.InternalName
		{
			get { return InternalName; }
		}

		bool IValidateNode.IsValid()
		{
			return IsValid();
		}
		#endregion
	}
}
