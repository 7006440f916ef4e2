/*
 * Represents one variable slot of a dynamic layout that is bound to an attribute, a plain variable
 * or a field of an SDT, depending on Source. Property values live in the node's property bag, and
 * GetDefaultValue and IsVisibleProperty supply defaults and property-grid visibility keyed by
 * property name. During generation, matched layout XML and HTML form nodes are rewritten to point
 * at the bound data, or removed when an optional slot is excluded. The node also fills name maps
 * used by conditions, yields the variables the form needs, and answers the grid interfaces.
 * Several methods find the slot definition by matching LayoutSlotName against the InternalName of
 * the layout definition's children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Views;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Variables definition
	// These id strings are the keys later passed to GetVariableNameFromId and GetControlNameFromId
	// in this class. For example, "RowSelectionVariable" is the tag that GetVariables attaches to
	// the row selection variable it yields.
	[VariableDef("RowSelectionVariable",
		VariableVisibilityType_Enum.PrivateVariable, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable",
		VariableVisibilityType_Enum.PrivateVariable, "SelectionSummary_{InternalName}", true)]
	#endregion
	#region Definition
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(global::LanviRa.Resources.Icons),
		InternalNameVisible = true,
		CaptionProperties = "LayoutSlotName:InternalName",
		ImageProperties = "Source:Include")]
	#endregion
	
	#region Icons definition
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(global::LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(global::LanviRa.Resources.Icons))]
	#endregion
	#region Controls definition
	[ControlDef("SDTControlName",
		ControlType_Enum.Sdt,
		ControlVisibilityType_Enum.PrivateControl,
		"SDTLayoutVariable_{InternalName}", true)]
	#endregion
	#region Dynamic variables definition
	[VariableDef("Variable",
		VariableVisibilityType_Enum.PrivateVariable,
		"{InternalName}", true)]
	#endregion
	#region Columns filter section definition
	[ControlDef("ColumnsFilterSection",
		ControlType_Enum.Table,
		ControlVisibilityType_Enum.PrivateControl,
		"{InternalName}_ColumnsFilterSection", true)]
	#endregion
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// The caption is built from the bound source and then suffixed with the slot. For example,
		/// an included attribute source named CustomerName in slot Name gives "CustomerName
		/// (Name)". An excluded node in the same slot gives "Not Included (Name)". A node with no
		/// slot ends in " (Invisible)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string value;
				if (!Include)
				{
					value = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
								value = Attribute.GetName(FormDesignerPart.Model);
							else
								value = "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Both the SDT name and the FieldSpecifier must be non-empty to build
							// "Sdt.Field". Otherwise the base caption is used.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
								value = String.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							else
								value = base.InternalCaption;
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
						default:
							value = InternalName;
							break;
					}
				}

				if (string.IsNullOrEmpty(LayoutSlotName))
					return value + " (Invisible)";

				return value + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// SDT sources always use the SDTVariable icon. Attribute and variable sources switch to
		/// the NOT_INCLUDED icons declared above when the node will not be included or has no slot.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (!WillBeIncluded() || string.IsNullOrEmpty(LayoutSlotName))
							return "NOT_INCLUDED_ATT";
						return "Attribute";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (!WillBeIncluded() || string.IsNullOrEmpty(LayoutSlotName))
							return "NOT_INCLUDED_VAR";
						return "Variable";
				}
			}
		}

		/// <summary>
		/// Names the layout definition slot this node fills. When it is empty, ApplyTransformation,
		/// ApplyTransformationToHtmlForm and AddControlsToTransformationMap do nothing, and the
		/// caption shows "(Invisible)".
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		#region Visualization properties

		/// <summary>
		/// Visibility is resolved in IsVisibleProperty. The property is shown only when the
		/// matching slot definition is optional.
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
		#endregion

		#region Data properties
		/// <summary>
		/// The default comes from the parent LayoutContentNode's DefaultSource (see
		/// GetDefaultValue). The chosen value selects which of the Attribute, Variable or SDT
		/// property groups is visible.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Defaults to true only when the related attribute is part of the related transaction's
		/// primary key. It is also set to true by InferPropertiesFromDatasource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		#region SDT definition
		/// <summary>
		/// The default is the SDT of the parent container, or otherwise of the grandparent grid, as
		/// resolved by GetParentSDTAndLevel.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(SDT))]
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
		/// The default joins the SDT level and Field. For example, level "Lines" with Field "Price"
		/// gives "Lines.Price". With no level it is just "Price".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[Category("SDT Definition")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}
		#endregion

		#region Variable definition
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Defaults to true when the enclosing grid has a base transaction.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Defaults to true when the enclosing grid has a data provider.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}
		#endregion

		#region Attribute definition
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}		
		#endregion

		#endregion

		#region IGridItem

		/// <summary>
		/// Returns a new empty dictionary on every call, so this node adds no extra grid control
		/// properties.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		#endregion

		#region IGridVariableNode

		/// <summary>
		/// True only inside a grid that asks for new row selection and only when the node's data
		/// type supports selection. Reading DataType resolves TypeInfo for the current Source.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode gridNode = GetParent<BaseGridNode>();
				if (gridNode != null && gridNode.ShouldGenerateNewRowSelection())
				{
					return !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);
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
		#endregion

		/// <summary>
		/// Property names not listed in the switch, and the Include case when the slot is not
		/// found, fall through to true.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				#region Attribute
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				#endregion
				#region Variable
				case "BasedOn":
				case "VariableName":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				#endregion
				#region SDT
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				#endregion
				#region Visualization
				case "Include":
					{
						// Looks up the slot definition through the parent container. Include is
						// shown only for optional slots.
						var lstNode = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
								.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
						if (lstNode == null)
							break;
						return lstNode.Optional;
					}
				// The selection key flag is offered only when the node sits under a grid.
				case "SelectedKey":
					BaseGridNode parentNode = GetParent<BaseGridNode>();
					return parentNode != null;
				#endregion
			}

			return true;
		}

		/// <summary>
		/// Returns true only when a non-null value was produced. Boxed booleans count as produced,
		/// so LoadFromAttribute reports false as a real default. SelectedKey, and a Description for
		/// an SDT source, leave value null and return false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				#region Attribute

				case "LoadFromAttribute":
					{
						var baseGrid = GetParent<BaseGridNode>();
						value = baseGrid != null && baseGrid.BaseTrn != null;
						break;
					}
				#endregion
				#region DataProvider
				case "LoadFromDataProvider":
					{
						var baseGrid2 = GetParent<BaseGridNode>();
						value = baseGrid2 != null && baseGrid2.DataProvider != null;
						break;
					}
				#endregion
				case "Source":
					{
						LayoutContentNode containerNode = Parent as LayoutContentNode;
						value = containerNode.DefaultSource;
						break;
					}
				#region SDT
				case "SDT":
					{
						string levelSDT;
						// Only the SDT reference is needed here, so the level output is discarded.
						value = GetParentSDTAndLevel(this, out levelSDT);
						break;
					}

				case "FieldSpecifier":
					{
						string level = string.Empty;
						GetParentSDTAndLevel(this, out level);
						if (!string.IsNullOrEmpty(level))
							value = level + "." + Field;
						else
							value = Field;
						break;
					}
				#endregion
				case "SelectedKey":
					{
						Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
						Transaction trn = GetRelatedTransaction();
						// Primary-key membership is tested by comparing attribute names in the
						// transaction's root level.
						if (relatedAtt != null && trn != null &&
							trn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
						{
							value = true;
						}
						break;
					}
				#region Variable

				case "Description":
					if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						value = GetDefaultDescriptionForAttribute(properties);
					}
					else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						value = GetDefaultDescriptionForVariable(properties);
					}
					break;
				#endregion
			}
			return value != null;
		}

		#region Getting attribute data

		/// <summary>
		/// Only a LayoutGridNode ancestor with a base transaction yields a transaction. Otherwise
		/// the result is null.
		/// </summary>
		public Transaction GetRelatedTransaction()
		{
			LayoutGridNode parentLayoutGrid = GetParent<LayoutGridNode>();

			if (parentLayoutGrid != null && parentLayoutGrid.BaseTrn != null)
			{
				return parentLayoutGrid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
			}

			return null;
		}

		/// <summary>
		/// SDT sources, and variables not based on an attribute, have no related attribute and
		/// return null.
		/// </summary>
		Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
					{
						return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
					}

					break;
			}
			return null;
		}
		#endregion

		#region  Default values obtainment
		/// <summary>
		/// Reads Attribute from the supplied property bag rather than from this node's property.
		/// Without an attribute, it falls back to the singular form of InternalName.
		/// </summary>
		object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			var attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attRef != null)
			{
				var att = attRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
			}
			else
				return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}
		object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
			{
				// The direct cast assumes the BasedOn key resolves to an attribute, which the
				// BasedOnType.Attribute check above establishes.
				Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);

				value = LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
			}
			else
			{
				if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				{
					// After singularizing, a space is inserted between each lowercase and
					// uppercase letter pair. For example, "OrderDate" becomes "Order Date".
					value = System.Text.RegularExpressions.Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
				}
				else
				{
					value = string.Empty;
				}
			}
			return value;
		}
		#endregion

		#region Data properties validation
		/// <summary>
		/// Data validation for this node consists only of checking its data source.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// Nodes that will not be included always pass. Otherwise, the first missing piece for the
		/// current Source adds one warning naming the slot and the container caption, and returns
		/// false.
		/// </summary>
		bool ValidateDataSource(OutputMessages output)
		{
			if (!WillBeIncluded())
				return true;

			string containerCaption;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						containerCaption = (Parent as LayoutContentNode).InternalCaption;
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, containerCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						containerCaption = (Parent as LayoutContentNode).InternalCaption;
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, containerCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					// Variable names may contain only ASCII letters, digits and underscores. For
					// example, "Order_Id2" passes and "Order-Id" fails.
					if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
					{
						containerCaption = (Parent as LayoutContentNode).InternalCaption;
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, containerCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						containerCaption = (Parent as LayoutContentNode).InternalCaption;
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, containerCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}

		#endregion Data properties validation
		#region Code generation

		#region XML Transformation

		/// <summary>
		/// Rewrites every layout XML node matched by the slot's XPath. Mandatory slots and included
		/// optional slots are updated in place, while excluded optional slots have their matched
		/// nodes removed.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			if (!varDefinition.Optional || Include)
			{
				XmlAttribute att;
				foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					// Each matched node is expected to already carry an "attribute" attribute,
					// which is overwritten with the attribute name or variable reference.
					node.Attributes["attribute"].Value = GetAttributeValue();
					// labelCaption may be absent from the template node, so it is created before
					// its value is set to Description.
					if (node.Attributes["labelCaption"] == null)
					{
						att = xml.OwnerDocument.CreateAttribute("labelCaption");
						node.Attributes.Append(att);
					}
					node.Attributes["labelCaption"].Value = Description;

					// The grandparent is checked because the node's direct parent is the content
					// container, which in turn sits under the grid.
					bool insideGrid = Parent.Parent is BaseGridNode;
					if (insideGrid)
					{
						WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
					}
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("SDTControlName"));
						// Inside a grid, the specifier comes from GetFieldSpecifier, which inserts
						// "Item(0)." at collection levels. Outside a grid, the raw FieldSpecifier
						// is used.
						if (insideGrid)
							WebLayoutHelper.SetProperty(node, "fieldSpecifier", GetFieldSpecifier());
						else
							WebLayoutHelper.SetProperty(node, "fieldSpecifier", FieldSpecifier);
					}
				}
			}
			else
			{
				// Matches are copied into a list first, so nodes are removed only after
				// enumeration of the XPath selection has finished.
				List<XmlNode> nodes = new List<XmlNode>();
				foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					nodes.Add(node);
				}
				foreach (XmlNode node in nodes)
				{
					var attrib = node.ParentNode;
					attrib.RemoveChild(node);
				}
			}
		}

		/// <summary>
		/// Mirrors ApplyTransformation for the HTML form. It uses the HTML XPath, writes AttID
		/// instead of attribute, uses capitalized property names, and sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			var varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			if (!varDefinition.Optional || Include)
			{
				foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
				{
					node.Attributes["AttID"].Value = GetAttributeValue();

					bool insideGrid = Parent.Parent is BaseGridNode;
					if (insideGrid)
					{
						WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
					}
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(node, "ControlName", GetControlNameFromId("SDTControlName"));
						if (insideGrid)
							WebLayoutHelper.SetProperty(node, "FieldSpecifier", GetFieldSpecifier());
						else
							WebLayoutHelper.SetProperty(node, "FieldSpecifier", FieldSpecifier);
					}
				}
			}
			else
			{
				List<XmlNode> nodes = new List<XmlNode>();
				foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
				{
					nodes.Add(node);
				}
				foreach (XmlNode node in nodes)
				{
					var attrib = node.ParentNode;
					attrib.RemoveChild(node);
				}
			}
		}

		/// <summary>
		/// Builds the reference written into the layout. Attribute sources give the plain attribute
		/// name. Variable sources give "&amp;" plus the generated variable name, so a variable
		/// named CustomerId gives "&amp;CustomerId". SDT sources give "&amp;" plus the enclosing
		/// SDT variable. Any other Source throws.
		/// </summary>
		string GetAttributeValue()
		{
			string value;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					value = Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					value = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					value = "&" + GetVariableSDT(CommonHelpers.GetParentSDTNode(this));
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
				return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
			else
				return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
		}

		#region Added properties to transformation table (for conditions)

		/// <summary>
		/// Maps the slot definition's own variable name to the expression this node actually binds,
		/// so conditions written against the layout can be rewritten. Dictionary.Add throws if the
		/// same key is already present.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				var varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (varDefinition.Optional == false || Include)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					{

						// The attribute and variable cases map to the same value GetAttributeValue
						// writes into the layout, and add no control mapping.
						variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());

						return;
					}
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode sdt = CommonHelpers.GetParentSDTNode(this);
						string sdtName = "&" + GetVariableSDT(sdt);
						// Inside a grid the SDT is read through its current item. For example,
						// "&Customers" with FieldSpecifier "Name" gives
						// "&Customers.CurrentItem.Name", and outside a grid it gives
						// "&Customers.Name".
						if (Parent.Parent is BaseGridNode)
						{
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtName + ".CurrentItem." + FieldSpecifier);

						}
						else
						{
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtName + "." + FieldSpecifier);

						}
						varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}
		#endregion

		#endregion

		#region Dynamic variables

		/// <summary>
		/// A lazy iterator that yields up to three variables, each tagged with the id used in the
		/// VariableDef attributes. The main variable is produced only for a Variable source, since
		/// attribute and SDT sources reference existing data.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable var1 = new Variable(varPart);
				DefineVariableBasedOnBasedOnReference(var1);
				yield return new FormVariable(var1, "Variable");
			}

			// The row selection and summary variables take their type from whichever source is
			// active.
			if (GenerateRowSelectionVariable)
			{
				Variable var2 = new Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					var2.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(var2);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(var2);
				}
				yield return new FormVariable(var2, "RowSelectionVariable");
			}

			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
			{
				Variable summaryVar = new Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					summaryVar.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(summaryVar);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(summaryVar);
				}
				yield return new FormVariable(summaryVar, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// A Domain BasedOn sets DomainBasedOn. Every other BasedOn type is treated as an attribute
		/// key.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
		}

		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			// Resolves the SDT item addressed by the FieldSpecifier path and copies its type onto
			// the variable.
			SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}
		#endregion

		#endregion Code generation

		#region Process inference of variables
		/// <summary>
		/// Lets the slot definition choose an attribute from the data source. That attribute's name
		/// is then stored as the candidate internal name and assigned to the property that matches
		/// Source. The load flags are only ever set to true here, never cleared.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute inferredAttribute;
			bool isPrimaryKeyField;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out inferredAttribute, out isPrimaryKeyField);
			if (inferredAttribute != null)
			{
				CandidateInternalName = inferredAttribute.Name;
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						Field = inferredAttribute.Name;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						BasedOn = inferredAttribute.BasedOn;
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						Attribute = new KBObjectReference(inferredAttribute.BasedOn.ObjKey);
						break;
				}

				if (isPrimaryKeyField)
					SelectedKey = true;
			}

			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null)
			{
				if (gridNode.BaseTrn != default(KBObjectReference))
					LoadFromAttribute = true;
				if (gridNode.DataProvider != default(KBObjectReference))
					LoadFromDataProvider = true;
			}
		}
		#endregion

		#region Columns filter section
		/// <summary>
		/// The name comes from the ColumnsFilterSection control declared on the class.
		/// </summary>
		public string GetColumnFiltersSectionControlName()
		{
			return GetControlNameFromId("ColumnsFilterSection");
		}
		#endregion

		#region Utility
		/// <summary>
		/// Returns the name generated for the "Variable" id.
		/// </summary>
		public string GetEffectiveVariableName()
		{
			return VariableName;
		}

		/// <summary>
		/// True when Include is set, or when the slot definition exists and is mandatory. If no
		/// slot matches, the null-conditional comparison is false, so only Include counts.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || ((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName))?.Optional == false;
		}

		/// <summary>
		/// A node with no parent yields null and an empty level. A parent container's BasedOnSDT
		/// takes precedence with an empty level. Otherwise, the grandparent grid supplies both its
		/// SDT and its level.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			LayoutContentNode parentContainer = node.Parent as LayoutContentNode;
			if (parentContainer.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return parentContainer.BasedOnSDT;
			}
			BaseGridNode parentGrid = node.Parent.Parent as BaseGridNode;
			levelSDT = parentGrid.LevelGridSDT;
			return parentGrid.GridSDT;
		}
		#endregion

		#region SDT definition

		/// <summary>
		/// A null reference, or an object that is not an SDT, yields null.
		/// </summary>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref == null)
				return null;

			KBObject sdt = objref.GetKBObject(FormDesignerPart.Model);
			return sdt as Jalnora.Genexus.Common.Objects.SDT;
		}
		#endregion

		#region Field specifier

		/// <summary>
		/// Walks the FieldSpecifier segments through the SDT structure and prefixes "Item(0)." at
		/// each collection level. For example, with a non-collection root, a collection level Lines
		/// and a leaf Price, "Lines.Price" becomes "Lines.Item(0).Price".
		/// </summary>
		string GetFieldSpecifier()
		{
			SDT sdt = GetSDTFromReference(SDT);

			SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();

			string[] items = this.FieldSpecifier.Split('.');
			var sb = new StringBuilder();
			int lastIndex = 0;

			ISDTStructureItem parentItem = structure.Root;

			// The walk stops as soon as the current item is no longer a level, meaning a leaf was
			// reached.
			for (int i = 0; i < items.Length && parentItem is SDTLevel; i++)
			{
				string item = items[i];
				var currLevel = parentItem as SDTLevel;

				if (i > 0)
					sb.Append(".");
				if (currLevel.IsCollection)
					sb.Append("Item(0)." + item);
				else
					sb.Append(item);

				// Segment names are matched case-insensitively. An unknown segment throws with the
				// segment and SDT names.
				var subitems = ((StructureItem<SDTLevelEntity>)currLevel).Items.Where(it => it.Name.ToLowerInvariant() == item.ToLowerInvariant());
				if (subitems.Count() > 0)
				{
					parentItem = (ISDTStructureItem)subitems.ElementAt(0);
				}
				else
					throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, item, sdt.Name));

				lastIndex = i;
			}

			// The result is returned only when the path ends on a leaf and every segment was
			// consumed. Otherwise the method returns null.
			if (!(parentItem is SDTLevel) && lastIndex == items.Length - 1)
				return sb.ToString();

			return null;
		}
		#endregion

		#region Helpers

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		#endregion

		#region IGridAttributeNode

		/// <summary>
		/// Grid cells for this node always use the Attribute_Grid class.
		/// </summary>
		public ClassType Theme
		{
			get { return new ClassType(FormDesignerPart.Model, "Attribute_Grid"); }
		}

		/// <summary>
		/// The node is always visible and shown at every screen size.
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

		/// <summary>
		/// This node provides no selected or key variable names to the grid.
		/// </summary>
		public string SelectedVariableName
		{
			get { return null; }
		}

		public string GridKeyVariableName
		{
			get { return null; }
		}

		/// <summary>
		/// Requires a BasedOn that references an attribute, together with LoadFromAttribute.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return ((BasedOn != null) && (this.BasedOn.BasedOn == BasedOnType.Attribute) && LoadFromAttribute);
		}

		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}
		/// <summary>
		/// Appends Load-event code that fills the variable. In a data provider grid with
		/// LoadFromDataProvider, it writes "&amp;X = &amp;Y.X", where Y is the grid's data provider
		/// item variable. For non-SDT sources based on an attribute in other grids, it writes the
		/// attribute name on a new line.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			else if (Source != DynamicLayoutVariableSourceEnum.SDT &&
					 ((BasedOn != null) && (this.BasedOn.BasedOn == BasedOnType.Attribute)) &&
					 LoadFromAttribute && (grid_type != BaseGridNode.GridType_Enum.DataProviderGrid))
			{
				sb.AppendFormat("\r\n&{0} = {1}", GetVariableNameFromId("Variable")
						, (new KBObjectReference(this.BasedOn.ObjKey)).GetName(FormDesignerPart.Model));
			}
		}

		#region IGridSDTVariableNode
		/// <summary>
		/// Resolved through TypeInfo on every read.
		/// </summary>
		public eDBType DataType
		{
			get
			{
				return TypeInfo.Type;
			}
		}

		/// <summary>
		/// The type comes from the attribute, the BasedOn reference or the SDT item, depending on
		/// Source.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					return (ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model);
				else
					return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			}
		}
		#endregion

		/// <summary>
		/// SDT sources resolve to the grid SDT's current item followed by the item's own name.
		/// Outside a grid they yield an empty string.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;

				if (Source == DynamicLayoutVariableSourceEnum.Variable)
					return "&" + VariableName;

				SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
				BaseGridNode gridNode = GetParent<BaseGridNode>();
				if (gridNode == null)
					return string.Empty;

				return "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
			}
		}
		#endregion

		/// <summary>
		/// SDT sources have no variable or attribute name here and return an empty string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;

				if (Source == DynamicLayoutVariableSourceEnum.Variable)
					return VariableName;
				else
					return String.Empty;
			}
		}

		/// <summary>
		/// Grid cells produced from this node are always read-only.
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
		/// This node never contributes an aggregation.
		/// </summary>
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.None;
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		#region IGridItem Members

		/// <summary>
		/// The explicit interface member forwards to the node's InternalName.
		/// </summary>
		string IGridItem.InternalName
		{
			get { return InternalName; }
		}

		#endregion

		#region IValidateNode Members

		/// <summary>
		/// The explicit interface member forwards to the inherited IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return IsValid();
		}

		#endregion
	}
}
