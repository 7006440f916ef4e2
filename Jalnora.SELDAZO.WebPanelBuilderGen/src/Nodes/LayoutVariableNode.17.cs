/*
 * Binds one named slot of a layout definition to a value drawn from a variable, an attribute or an
 * SDT field, chosen by Source. Properties are stored through GetPropertyValue/SetPropertyValue,
 * and IsVisibleProperty and GetDefaultValue decide per property name what is shown and what
 * default it gets. At generation time ApplyTransformation and ApplyTransformationToHtmlForm
 * rewrite or remove the layout XML nodes matched by the slot's definition,
 * AddControlsToTransformationMap records placeholder-to-expression substitutions, and GetVariables
 * yields the variables the form must declare. Inside a grid the node also answers the grid item
 * interfaces, emitting load-event code and row-selection and selection-summary variables. Several
 * lookups find the slot definition as the layout definition child whose InternalName equals
 * LayoutSlotName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Describers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Describers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Diagnostics;
using Artech.Udm.Framework;
using Artech.Common.Framework.Commands;
using System.Xml.Schema;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Xml.Serialization;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Helpers.Structure;
using LanviRa.Resources.UIPattern;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The variable and control ids declared here ("Variable", "RowSelectionVariable",
	/// "SelectionSummaryVariable", "SDTControlName", "ColumnsFilterSection") are the ids later
	/// passed to GetVariableNameFromId and GetControlNameFromId, and the icon ids NOT_INCLUDED_ATT
	/// and NOT_INCLUDED_VAR are names that ImageName returns.
	/// </summary>
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Specify, "SelectionSummary_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Specify, "{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		CaptionProperties = "LayoutSlotName:InternalName",
		ImageProperties = "Source:Include")]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("SDTControlName", ControlType_Enum.TableSlot, ControlVisibilityType_Enum.Specify, "SDTLayoutVariable_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Rectangle, ControlVisibilityType_Enum.Specify, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Specify, "S_{InternalName}", true)]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region properties

		/// <summary>
		/// Builds "name (slot)" for the designer tree. For example, an attribute source pointing at
		/// CustomerName in slot Title gives "CustomerName (Title)", an excluded node gives "Not
		/// Included (Title)", and an empty slot name replaces the slot with "Invisible".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string variableName = null;

				if (Include)
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Variable:
							variableName = InternalName; break;

						case DynamicLayoutVariableSourceEnum.Attribute:
						{
							// With no attribute chosen yet the caption shows the literal word
							// "Attribute" instead of a name.
							if (Attribute != null)
							{
								variableName = Attribute.GetName(FormDesignerPart.Model); break;
							}
							else
							{
								variableName = "Attribute"; break;
							}
						}
						case DynamicLayoutVariableSourceEnum.SDT:
							{
								// Both the SDT name and FieldSpecifier must be non-empty to build
								// "Sdt.Field"; otherwise the caption falls back to the base
								// caption.
								if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
								{
									variableName = $"{SDT.GetName(FormDesignerPart.Model)}.{FieldSpecifier}"; break;
								}
								else
								{
									variableName = base.InternalCaption; break;
								}
							}
						default:
							variableName = InternalName; break;
					}
				}
				else
				{
					variableName = "Not Included";
				}

				if (String.IsNullOrEmpty(LayoutSlotName))
					return $"{variableName} (Invisible)";

				return $"{variableName} ({LayoutSlotName})";
			}
		}

		/// <summary>
		/// Attribute and variable sources switch to the greyed "not included" icon when the node
		/// will not be rendered or has no slot; the SDT source returns SDTVariable whatever its
		/// inclusion state.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						// Short-circuit evaluation means WillBeIncluded runs first, before the
						// slot-name check, so the slot definition lookup happens even when
						// LayoutSlotName is empty.
						if (!WillBeIncluded() || string.IsNullOrEmpty(LayoutSlotName))
							return "NOT_INCLUDED_ATT";
						return "Attribute";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					default:
						if (!WillBeIncluded() || string.IsNullOrEmpty(LayoutSlotName))
							return "NOT_INCLUDED_VAR";
						return "Variable";
				}
			}
		}

		/// <summary>
		/// Names the layout definition child this node fills; it is matched by equality against
		/// that child's InternalName and is read-only in the property grid.
		/// </summary>
		[NodePropertyDefinition, System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.ReadOnly(true)]
		public string LayoutSlotName
		{
			get 
			{
				return GetPropertyValue<string>("LayoutSlotName");
			}

			set
			{
				SetPropertyValue("LayoutSlotName", value);
			}
		}

		/// <summary>
		/// When false and the slot is optional, the transformations remove the slot's XML nodes
		/// instead of filling them.
		/// </summary>
		[NodePropertyDefinition, System.ComponentModel.DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get
			{
				return GetPropertyValue<bool>("Include");
			}

			set
			{
				SetPropertyValue("Include", value);
			}
		}

		/// <summary>
		/// Default is recomputed on parent change by GetDefaultValue and is written as the
		/// labelCaption of the transformed layout node.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get
			{
				return GetPropertyValue<string>("Description");
			}

			set
			{
				SetPropertyValue("Description", value);
			}
		}

		/// <summary>
		/// Default comes from the parent LayoutContentNode's DefaultSource; the value decides which
		/// of the SDT, variable or attribute property groups IsVisibleProperty shows.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get
			{
				return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
			}

			set
			{
				SetPropertyValue("Source", value);
			}
		}

		/// <summary>
		/// Default is true when the related attribute belongs to the primary key of the grid's base
		/// transaction; inference can also set it.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
		[System.ComponentModel.Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get
			{
				return GetPropertyValue<bool>("SelectedKey");
			}

			set
			{
				SetPropertyValue("SelectedKey", value);
			}
		}

		/// <summary>
		/// Default is the SDT found by GetParentSDTAndLevel, so it follows the enclosing content
		/// node or grid.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeVisibleResolver("Source")]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Category("SDT Definition")]
		public KBObjectReference SDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("SDT");
			}

			set
			{
				SetPropertyValue("SDT", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("Source")]
		[System.ComponentModel.Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		public string Field
		{
			get
			{
				return GetPropertyValue<string>("Field");
			}

			set
			{
				SetPropertyValue("Field", value);
			}
		}

		/// <summary>
		/// Default is recomputed from Field: when the enclosing grid has an SDT level, Field
		/// "Price" under level "Lines" becomes "Lines.Price".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[System.ComponentModel.Category("SDT Definition")]
		[System.ComponentModel.ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			get
			{
				return GetPropertyValue<string>("FieldSpecifier");
			}

			set
			{
				SetPropertyValue("FieldSpecifier", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get
			{
				return GetPropertyValue<BasedOnReference>("BasedOn");
			}

			set
			{
				SetPropertyValue("BasedOn", value);
			}
		}

		/// <summary>
		/// Default is true when an enclosing grid has a DataProvider; ShouldLoadFromAttribute also
		/// requires BasedOn to be an attribute.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[System.ComponentModel.Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get
			{
				return GetPropertyValue<bool>("LoadFromAttribute");
			}

			set
			{
				SetPropertyValue("LoadFromAttribute", value);
			}
		}

		/// <summary>
		/// Default is true when an enclosing grid has a DataProvider;
		/// AppendLoadEventInitializationCode reads it only for data-provider grids.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[System.ComponentModel.Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get
			{
				return GetPropertyValue<bool>("LoadFromDataProvider");
			}

			set
			{
				SetPropertyValue("LoadFromDataProvider", value);
			}
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[System.ComponentModel.Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("Attribute");
			}

			set
			{
				SetPropertyValue("Attribute", value);
			}
		}

		#endregion
		/// <summary>
		/// No extra grid control properties are contributed; an empty dictionary is returned.
		/// </summary>
		public Dictionary<string,object> GetPropertiesForGridControl()
		{
			return new Dictionary<string,object>();
		}

		/// <summary>
		/// True only when an enclosing grid asks for a new row selection and the node's data type
		/// is not one that EDBTypeHelper marks as unsupported for selection.
		/// </summary>
		public bool GenerateRowSelectionVariable 
		{
			get
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				if (grid != null && grid.ShouldGenerateNewRowSelection())
					return (!EDBTypeHelper.IsSelectionUnsupportedDataType(DataType));

				return false;
			}
		}

		public string GridRowSelectionVariableName
		{
			get
			{
				return GetVariableNameFromId("RowSelectionVariable");
			}
		}

		public string SelectionSummaryVariableName
		{
			get
			{
				return GetVariableNameFromId("SelectionSummaryVariable");
			}
		}

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Decides property-grid visibility by name; names not listed fall through to true.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "SDT":
				case "Field":
				case "FieldSpecifier":
				{
					return (Source == DynamicLayoutVariableSourceEnum.SDT);
				}

				case "BasedOn":
				case "VariableName":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
				{
					return (Source == DynamicLayoutVariableSourceEnum.Variable);
				}

				case "Attribute":
				{
					return (Source == DynamicLayoutVariableSourceEnum.Attribute);
				}
				case "Include":
				{
					// Finds the slot definition by LayoutSlotName; the Include checkbox is shown
					// when no definition matches or the definition is optional, so mandatory slots
					// hide it.
					LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault<BaseDesignerNode>((BaseDesignerNode n) => (n.InternalName == this.LayoutSlotName));
					if (varDefinition == null)
						return true;
					return varDefinition.Optional;
				}

				case "SelectedKey":
				{
					// SelectedKey only makes sense for rows, so it is visible only inside a grid.
					return (gridNode != null);
				}
				default: return true;
			}
		}
		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Returns true only when a non-null default was produced. For example, Description with an
		/// SDT source and SelectedKey for a non-key attribute both leave value null and report no
		/// default rather than a false or empty one.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				#region Syncronous values

				case "Source":
				{
					// Assumes the parent is a LayoutContentNode, as the other slot lookups in this
					// class do.
					value = (Parent as LayoutContentNode).DefaultSource;
					break;
				}
				case "LoadFromAttribute":
				{
					BaseGridNode gridNode = GetParent<BaseGridNode>();
					value = (gridNode != null && gridNode.DataProvider != null);
					break;
				}
				case "LoadFromDataProvider":
				{
					BaseGridNode gridNode = GetParent<BaseGridNode>();
					value = (gridNode != null && gridNode.DataProvider != null);
					break;
				}
			
				#endregion
				
				#region Defered values

				case "Description":
				{
					// Only attribute and variable sources get a default description; the SDT
					// source leaves value null.
					DynamicLayoutVariableSourceEnum source = Source;
					if (source == DynamicLayoutVariableSourceEnum.Attribute)
						value = GetDefaultDescriptionForAttribute(properties);
					else if (source == DynamicLayoutVariableSourceEnum.Variable)
						value = GetDefaultDescriptionForVariable(properties);
					break;
				}
				case "SDT":
				{
					string levelSDT;
					// The level output is discarded here; only the SDT reference is the default.
					value = GetParentSDTAndLevel(this, out levelSDT);
					break;
				}
				case "FieldSpecifier":
				{
					// Example: level "Lines" and Field "Price" give "Lines.Price"; with no level
					// the specifier is just "Price".
					string levelSDT = String.Empty;
					GetParentSDTAndLevel(this, out levelSDT);
					if (!string.IsNullOrEmpty(levelSDT))
					{
						value = $"{levelSDT}.{Field}";
					}
					else
					{
						value = Field;
					}

					break;
				}

				#endregion
				
				#region PropertiesNeedingRealtionalAttribute

				case "SelectedKey":
				{
					// Only the root level's primary key is searched, comparing attribute names
					// exactly, so a key attribute of a nested level does not make the node a
					// selection key.
					Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
					Transaction relatedTrn = GetRelatedTransaction();
					if (relatedAtt != null && relatedTrn != null)
					{
						TransactionLevel rootLevel = (TransactionLevel)relatedTrn.Structure.Root;
						if (rootLevel.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
							value = true;
					}
					break;
				}
				default:
					break;

				#endregion
			}

			return (value != null);
		}

		#endregion

		/// <summary>
		/// Resolves the BaseTrn of the nearest LayoutGridNode ancestor; null outside such a grid or
		/// when no base transaction is set.
		/// </summary>
		public Transaction GetRelatedTransaction()
		{
			LayoutGridNode gridNode = GetParent<LayoutGridNode>();
			if (gridNode != null && gridNode.BaseTrn != null)
			{
				return gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
			}

			return null;
		}

		/// <summary>
		/// Attribute source resolves the chosen attribute; variable source resolves BasedOn only
		/// when it points at an attribute; a domain-based variable or an SDT source yields null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			DynamicLayoutVariableSourceEnum source = Source;
			if (source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			}

			if (source == DynamicLayoutVariableSourceEnum.Variable)
			{
				if (BasedOn != null && BasedOn.BasedOn == BasedOnType.BasedOnAttribute)
				{
					return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
			}

			return null;
		}

		/// <summary>
		/// Reads from the supplied property bag instead of the node's own properties, so the
		/// default reflects pending values; without an attribute it falls back to the singular of
		/// InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference atribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (atribute != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = atribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), attribute, true);
			}

			string internalSingularSDTName = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			return internalSingularSDTName;
		}

		/// <summary>
		/// Attribute-based variables reuse the attribute's description; otherwise the singular
		/// InternalName is split where a lowercase letter is followed by an uppercase one, so if
		/// ToSingular returns "OrderLine" the result is "Order Line", while runs of capitals such
		/// as "ID" stay together.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.BasedOnAttribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				value = DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), attribute, true);
			}
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				string internalSingularSDTName = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
				string internalCaption = Regex.Replace(internalSingularSDTName, "([a-z])([A-Z])", "$1 $2");
				value = internalCaption;
			}
			else
			{
				value = string.Empty;
			}

			return value;
		}

		#region Validation

		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// Included nodes are always checked; excluded ones are checked only when a slot definition
		/// exists and is not optional, because such a slot still needs a source.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool mustBeDefined = true;
			if (!Include)
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault<BaseDesignerNode>((BaseDesignerNode n) => (n.InternalName == this.LayoutSlotName));
				mustBeDefined = varDefinition != null && !varDefinition.Optional;
			}

			if (!mustBeDefined)
				return true;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
				{
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				}
				case DynamicLayoutVariableSourceEnum.Variable:
				{
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// The generated variable name must be non-empty and contain only ASCII
					// letters, digits and underscores.
					if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				}
				case DynamicLayoutVariableSourceEnum.SDT:
				{
					// For the SDT source only FieldSpecifier is checked; the SDT reference itself
					// is not.
					if (String.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				}
			}

			return true;
		}

		#endregion

		#region ApplyTransformation

		/// <summary>
		/// Fills or removes the layout XML nodes matched by the slot definition's XPath; nodes are
		/// only touched when LayoutSlotName is set.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>((BaseDesignerNode n) => (n.InternalName == this.LayoutSlotName));
				if (varDefinition.Optional && !this.Include)
				{
					// Matches are copied to a list first so removal does not happen while the
					// XPath result is still being enumerated.
					List<XmlNode> auxRemove = new List<XmlNode>();
					foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
						auxRemove.Add(node);
					foreach (XmlNode remove in auxRemove)
						remove.ParentNode.RemoveChild(remove);
				}
				else
				{
					foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
					{
						// Each matched node is expected to already carry an "attribute" attribute;
						// only labelCaption is created when missing.
						node.Attributes["attribute"].Value = GetAttributeValue();

						if (node.Attributes["labelCaption"] == null)
						{
							XmlAttribute attribute = xml.OwnerDocument.CreateAttribute("labelCaption");
							node.Attributes.Append(attribute);
						}

						node.Attributes["labelCaption"].Value = this.Description;

						// A grandparent grid makes the control read-only, since grid cells here
						// display values.
						if (this.Parent.Parent is BaseGridNode)
							WebLayoutHelper.SetProperty(node, "readonly", true.ToString());

						if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("SDTControlName"));

							// Inside a grid the specifier goes through GetFieldSpecifier, which
							// inserts Item(0) for collection levels; outside a grid the stored
							// FieldSpecifier is used unchanged.
							if (this.Parent.Parent is BaseGridNode)
								WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.GetFieldSpecifier());
							else
								WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
		}

		/// <summary>
		/// Same flow as ApplyTransformation but on the HTML form, using the HTML XPath and the
		/// capitalised AttID, ReadOnly, ControlName and FieldSpecifier names; no labelCaption is
		/// written here.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>((BaseDesignerNode n) => (n.InternalName == this.LayoutSlotName));
				if (varDefinition.Optional && !Include)
				{
					List<XmlNode> auxRemove = new List<XmlNode>();
					foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
						auxRemove.Add(node);
					foreach (XmlNode remove in auxRemove)
						remove.ParentNode.RemoveChild(remove);
				}
				else
				{
					foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
					{
						node.Attributes["AttID"].Value = this.GetAttributeValue();

						if (this.Parent.Parent is BaseGridNode)
							WebLayoutHelper.SetProperty(node, "ReadOnly", "True");

						if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							WebLayoutHelper.SetProperty(node, "ControlName", this.GetControlNameFromId("SDTControlName"));

							if (this.Parent.Parent is BaseGridNode)
								WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.GetFieldSpecifier());
							else
								WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
		}

		/// <summary>
		/// Example: an attribute source gives its name such as "CustomerId", a variable source
		/// gives "&amp;" plus the generated variable name, and an SDT source gives "&amp;" plus the
		/// SDT variable of the enclosing SDT node; any other source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string attID;
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					attID = Attribute.GetName(this.FormDesignerPart.Model);
					break;

				case DynamicLayoutVariableSourceEnum.Variable:
					attID = "&" + GetVariableNameFromId("Variable");
					break;

				case DynamicLayoutVariableSourceEnum.SDT:
					BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
					attID = "&" + GetVariableSDT(parentSDTNode);
					break;

				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}

			return attID;
		}

		/// <summary>
		/// A grid supplies its grid SDT variable name; any other node is treated as a
		/// LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
				return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
			else
				return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
		}

		#endregion

		/// <summary>
		/// Maps the definition's placeholder variable "&amp;X" to the concrete expression this node
		/// supplies, skipping optional slots that are excluded. Dictionary.Add throws on a
		/// duplicate key, so a placeholder can be mapped only once per map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>((BaseDesignerNode n) => (n.InternalName == this.LayoutSlotName));
				if (!varDefinition.Optional || this.Include)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
					}
					else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						#region ArmaExpresionRefAlobjetodeADoc
						BaseDesignerNode sdtSectionNode = CommonHelpers.GetParentSDTNode(this);

						string sectionSDTVariable = "&" + GetVariableSDT(sdtSectionNode);

						// Example: with section variable "&Orders" and FieldSpecifier
						// "Customer.Name", a grid gives "&Orders.CurrentItem.Customer.Name" and
						// any other parent gives "&Orders.Customer.Name".
						if (Parent.Parent is BaseGridNode)
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sectionSDTVariable + ".CurrentItem." + FieldSpecifier);
						else
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sectionSDTVariable + "." + FieldSpecifier);
						
						// Only SDT sources register a control name, pairing the placeholder with
						// this node's SDTControlName.
						varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
						#endregion
					}
				}
			}
		}

		/// <summary>
		/// Lazily yields up to three variables tagged with their VariableDef ids; nothing is
		/// created until the sequence is enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			LayoutVariableNode node = this;

			if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				var var = new Jalnora.Genexus.Common.Variable(varPart);
				node.DefineVariableBasedOnBasedOnReference(var);
				yield return new FormVariable(var, "Variable");
			}

			if (node.GenerateRowSelectionVariable)
			{
				var varGridRow = new Jalnora.Genexus.Common.Variable(varPart);
				// The row-selection variable gets the same type as the value: the chosen
				// attribute, the BasedOn reference or the SDT item.
				if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
					varGridRow.AttributeBasedOn = KBObject.Get(node.FormDesignerPart.Model, node.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				else if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
					node.DefineVariableBasedOnBasedOnReference(varGridRow);
				else if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
					node.DefineVariableBasedOnBasedOnSDTITem(varGridRow);
				yield return new FormVariable(varGridRow, "RowSelectionVariable");
			}

			// The summary variable is produced only when the enclosing grid lists this node in its
			// selection summary.
			BaseGridNode grid = node.GetParent<BaseGridNode>();
			if (grid != null && grid.ContainsGridItemInSummary(node))
			{
				var varSummary = new Jalnora.Genexus.Common.Variable(varPart);
				if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
					varSummary.AttributeBasedOn = KBObject.Get(node.FormDesignerPart.Model, node.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				else if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
					node.DefineVariableBasedOnBasedOnReference(varSummary);
				else if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
					node.DefineVariableBasedOnBasedOnSDTITem(varSummary);
				yield return new FormVariable(varSummary, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Expects BasedOn to be set; a domain reference sets DomainBasedOn, and any other kind is
		/// loaded as an attribute.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
		{
			if (BasedOn.BasedOn == BasedOnType.BasedOnDomain)
			{
				var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
		}

		/// <summary>
		/// Resolves the SDT item by walking FieldSpecifier in the SDT and copies its type onto the
		/// variable.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}

		#region Inference

		/// <summary>
		/// Lets the slot definition pick an attribute from the data source, then stores it in the
		/// property that matches Source. SelectedKey is only ever set to true here, and the grid's
		/// base transaction or data provider turn on the load flags.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute inferredAttribute;
			bool isKey;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out inferredAttribute, out isKey);
			if (inferredAttribute != null)
			{
				CandidateInternalName = inferredAttribute.Name;

				switch (this.Source)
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

				if (isKey)
					SelectedKey = true;
			}

			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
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

		#endregion Inference

		#region Helper methods

		public string GetColumnFiltersSectionControlName()
		{
			return GetControlNameFromId("ColumnsFilterSection");
		}

		public string GetEffectiveVariableName()
		{
			return VariableName;
		}

		/// <summary>
		/// True when included or when the slot definition is not optional, because mandatory slots
		/// are rendered regardless of Include.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == LayoutSlotName)).Optional;
		}

		/// <summary>
		/// A parent based on an SDT wins with an empty level; otherwise the grandparent grid's
		/// GridSDT and LevelGridSDT are used. A node without a parent yields null and an empty
		/// level, and a non-grid grandparent yields null with a null level.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			LayoutContentNode contentNode = node.Parent as LayoutContentNode;
			if (contentNode.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return contentNode.BasedOnSDT;
			}

			BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
			levelSDT = gridNode?.LevelGridSDT;
			if (gridNode != null)
				return gridNode.GridSDT;

			return null;
		}

		/// <summary>
		/// Returns null when the reference is null, cannot be resolved, or resolves to something
		/// other than an SDT.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				var sdtModel = objref.GetKBObject(FormDesignerPart.Model);
				if (sdtModel != null && sdtModel is Jalnora.Genexus.Common.Objects.SDT)
				{
					return (Jalnora.Genexus.Common.Objects.SDT)sdtModel;
				}
			}
			return null;
		}

		#region PropertyHelper

		/// <summary>
		/// Rebuilds FieldSpecifier for use inside a grid by walking the SDT structure, matching
		/// names case-insensitively. Example: "Lines.Price" with a non-collection root and a
		/// collection level Lines gives "Lines.Item(0).Price".
		/// </summary>
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdtRef = GetSDTFromReference(SDT);
			SDTStructurePart structurePart = sdtRef.Parts.Get<SDTStructurePart>();
			string[] fieldParts = FieldSpecifier.Split('.');
			StringBuilder fieldSpecifier = new StringBuilder();
			int lastMatched = 0;
			ISDTStructureItem currentItem = structurePart.Root;
			for (int i = 0; i < fieldParts.Length && currentItem is SDTLevel; i++)
			{
				SDTLevel currentLevel = (SDTLevel)currentItem;
				string field1 = fieldParts[i];

				if (i > 0)
					fieldSpecifier.Append(".");

				if (currentLevel.IsCollection)
					fieldSpecifier.Append("Item(0)." + field1);
				else
					fieldSpecifier.Append(field1);

				IEnumerable<IStructureItem> items = currentLevel.Items.Where(it => it.Name.ToLowerInvariant() == field1.ToLowerInvariant());
				// An unknown path segment throws WebPanelDesignerException naming the segment and
				// the SDT.
				if (items.Count() <= 0)
					throw new WebPanelDesignerException(String.Format(Messages.SDTItemIsNotDefined, field1, sdtRef.Name));

				currentItem = (ISDTStructureItem)items.ElementAt(0);
				lastMatched = i;
			}

			// A path that ends on a level instead of a field has no scalar target, so null is
			// returned.
			if (currentItem is SDTLevel)
				return null;

			// Null is also returned when a leaf was reached before every segment was consumed.
			if (lastMatched == fieldParts.Length - 1)
				return fieldSpecifier.ToString();

			return null;
		}

		#endregion

		#endregion

		#region IGridItem

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		#endregion

		#region IGridAttributeNode Members

		/// <summary>
		/// Grid cells use the fixed "Attribute_Grid" theme class.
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
		/// This node never appears in the selected grid, and the selected and key variable names
		/// below are null.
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
		/// True only for variables based on an attribute with LoadFromAttribute set.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return (BasedOn != null && BasedOn.BasedOn == BasedOnType.BasedOnAttribute && LoadFromAttribute);
		}
		#endregion

		#region IGridVariableNode Implementation.

		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Emits one assignment for the grid load event. Example with variable "Price": a
		/// data-provider grid with LoadFromDataProvider gives "&amp;Price = &amp;Item.Price", where
		/// Item is the grid's DataProviderSdtItem variable; an attribute-based variable on another
		/// grid type gives "&amp;Price = ProductPrice".
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = &" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + GetVariableNameFromId("Variable"));
				return;
			}

			// SDT values are read through the grid SDT itself, so no assignment is emitted.
			if (Source == DynamicLayoutVariableSourceEnum.SDT)
				return;

			if (BasedOn != null && BasedOn.BasedOn == BasedOnType.BasedOnAttribute && this.LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference refObjRef = new KBObjectReference(this.BasedOn.ObjKey);
				sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = " + refObjRef.GetName(this.FormDesignerPart.Model));
			}
		}

		#region Internal

		/// <summary>
		/// Derived from TypeInfo, so it depends on the same source-specific reference being set.
		/// </summary>
		public Jalnora.Genexus.Common.eDBType DataType
		{
			get
			{
				return this.TypeInfo.Type;
			}
		}

		/// <summary>
		/// The type comes from the attribute, from the BasedOn reference, or from the SDT item
		/// addressed by FieldSpecifier.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject TypeInfo
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					return this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
				else
					return (Jalnora.Genexus.Common.ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			}
		}

		/// <summary>
		/// Expression used to read the value: the attribute name, "&amp;" plus the variable name,
		/// or for an SDT "&amp;Sdt.CurrentItem.Item" using only the item's own name. An SDT source
		/// outside a grid gives an empty string.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					return "&" + VariableName;
				else
				{
					SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
					BaseGridNode parent = GetParent<BaseGridNode>();
					if (parent != null)
						return "&" + parent.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;

					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Gives the attribute or variable name; an SDT source has no own name and yields an empty
		/// string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					return this.VariableName;
				else
					return string.Empty;
			}
		}

		/// <summary>
		/// Values from this node are never edited in the grid and no aggregation is offered.
		/// </summary>
		public bool Readonly
		{
			get
			{
				return true;
			}
		}

		public string AggregationVariableName
		{
			get { return null; }
		}

		public Jalnora.SELDAZO.Common.IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return Jalnora.SELDAZO.Common.IncludeAggregation_Enum.None;
		}

		#endregion

		#endregion

		public override int GetHelpPageId()
		{
			return 20899;
		}

		#region IGridItem Members

		string IGridItem.InternalName
		{
			get { return this.InternalName; }
		}

		#endregion

		#region IValidateNode Members

		bool IValidateNode.IsValid()
		{
			return IsValid();
		}

		#endregion
	}
}
