/*
 * Binds one variable slot of a layout definition to a data source (a plain variable, a
 * knowledge-base attribute, or a field of an SDT) and rewrites the generated layout to match. Each
 * property lives in the node's property bag through GetPropertyValue and SetPropertyValue.
 * IsVisibleProperty and GetDefaultValue choose which properties are shown and what defaults they
 * take, based on Source, the parent LayoutContentNode and any enclosing BaseGridNode. At
 * generation time, AddControlsToTransformationMap records name substitutions, ApplyTransformation
 * and ApplyTransformationToHtmlForm fill in or remove the XML elements of the matching slot, and
 * GetVariables yields the form variables the node needs. Every slot lookup matches LayoutSlotName
 * against the InternalName of the layout definition's children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Design;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Language;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UIHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;

using LanviRa.Utils;
using LanviRa.Resources;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared by the ControlDef and VariableDef attributes ("SDTControlName",
	/// "ColumnsFilterSection", "Variable", "RowSelectionVariable", "SelectionSummaryVariable") are
	/// the keys later passed to GetControlNameFromId and GetVariableNameFromId. The
	/// "NOT_INCLUDED_VAR" and "NOT_INCLUDED_ATT" icon keys are the ones ImageName returns for
	/// excluded nodes.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons)
	, CaptionProperties = "LayoutSlotName:InternalName"
	, InternalNameVisible = true
	, ImageProperties = "Source:Include")]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("SDTControlName", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.AlwaysGenerated, "SDTLayoutVariable_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.UIControlBlock, ControlVisibilityType_Enum.AlwaysGenerated, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Session, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Session, "S_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Session, "{InternalName}", true)]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds "&lt;source name&gt; (&lt;slot&gt;)", or appends " (Invisible)" when no slot is
		/// set. For example, with Include true, Source SDT, an SDT named Customer, FieldSpecifier
		/// "Address.City" and slot "Title", the result is "Customer.Address.City (Title)". A node
		/// with Include false shows "Not Included (Title)" whatever its source.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				string ret;
				if (Include)
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Variable:
							ret = (string)InternalName;
							break;
						case DynamicLayoutVariableSourceEnum.Attribute:
							// An unset attribute reference still gives a readable caption instead
							// of failing to resolve a name.
							if (Attribute != null)
							{
								ret = Attribute.GetName(FormDesignerPart.Model);
							}
							else
							{
								ret = "Attribute";
							}
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Both the SDT name and the field specifier must be present to form
							// the dotted caption; otherwise the base caption is used.
							if (SDT != null
								&& !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model))
								&& !String.IsNullOrEmpty(FieldSpecifier))
							{
								ret = String.Format(
									"{0}.{1}",
									SDT.GetName(FormDesignerPart.Model),
									FieldSpecifier);
							}
							else
							{
								ret = base.InternalCaption;
							}
							break;
						default:
							ret = (string)InternalName;
							break;
					}
				}
				else
				{
					ret = "Not Included";
				}

				// An empty slot name means the node is tied to no slot, so the transformation
				// methods leave it out of the output.
				if (String.IsNullOrEmpty(LayoutSlotName))
				{
					return ret + " (Invisible)";
				}
				return ret + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// Attribute and variable nodes show the greyed "not included" icon when excluded or not
		/// bound to a slot. SDT nodes return "SDTVariable" in every case, regardless of inclusion.
		/// </summary>
		public override string ImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded() && !String.IsNullOrEmpty(LayoutSlotName))
						{
							return "Attribute";
						}
						else
						{
							return "NOT_INCLUDED_ATT";
						}
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (WillBeIncluded() && !String.IsNullOrEmpty(LayoutSlotName))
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

		/// <summary>
		/// Name of the layout-definition child this node fills. It is read-only in the property
		/// grid, and every slot lookup in this class compares it against the children's
		/// InternalName.
		/// </summary>
		[ReadOnly(true)]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string LayoutSlotName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Only matters for optional slots. WillBeIncluded and the transformation methods treat a
		/// required slot as included even when this is false.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		public bool Include
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("Include"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue. It depends on Source, so SDT-sourced nodes get
		/// no computed default here.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Description"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// The default is the parent LayoutContentNode's DefaultSource, through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Shown only inside a grid. GetDefaultValue proposes true when the related attribute is
		/// part of the related transaction's root primary key.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool SelectedKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("SelectedKey"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("SelectedKey", value); }
		}

		#region SDT
		/// <summary>
		/// Read-only. Its default is the SDT found by GetParentSDTAndLevel: either the parent
		/// content node's BasedOnSDT or the grid grandparent's GridSDT.
		/// </summary>
		[ReadOnly(true)]
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference SDT
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("SDT", value); }
		}

		/// <summary>
		/// Plain field name. FieldSpecifier is derived from it by prefixing the SDT level path.
		/// </summary>
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Field"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Dot-separated path into the SDT. The default is "&lt;level&gt;.&lt;Field&gt;" when the
		/// grid supplies a level, so level "Orders" and Field "Total" give "Orders.Total";
		/// otherwise the default is Field alone.
		/// </summary>
		[ReadOnly(true)]
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		#endregion SDT

		#region Variable

		/// <summary>
		/// Attribute or domain the generated variable is typed from.
		/// DefineVariableBasedOnBasedOnReference treats every type other than Domain as an
		/// attribute.
		/// </summary>
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		public BasedOnReference BasedOn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("BasedOn", value); }
		}
		#endregion

		#region Attribute
		/// <summary>
		/// The default is true when an enclosing grid has a base transaction. It takes effect only
		/// for attribute-based variables, through ShouldLoadFromAttribute and
		/// AppendLoadEventInitializationCode.
		/// </summary>
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// The default is true when an enclosing grid has a data provider.
		/// AppendLoadEventInitializationCode uses it to copy the value from the provider's SDT
		/// item.
		/// </summary>
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// The reference settings disallow "none" and missing objects in the editor.
		/// GetAttributeValue, TypeInfo and ValueExpression still resolve it directly when Source is
		/// Attribute.
		/// </summary>
		[Category("Attribute Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute),
			AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Attribute", value); }
		}
		#endregion

		#region Grid
		/// <summary>
		/// This node contributes no extra properties to the grid control, so a new empty dictionary
		/// is returned on each call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// True only when an ancestor grid asks for new row selection and the node's data type
		/// supports selection. Reading DataType goes through TypeInfo, so the node's source must be
		/// resolvable.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode parent = GetParent<BaseGridNode>();

				if (parent != null && parent.ShouldGenerateNewRowSelection())
				{
					return !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);
				}

				return false;
			}
		}

		public string GridRowSelectionVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetVariableNameFromId("RowSelectionVariable"); }
		}

		public string SelectionSummaryVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetVariableNameFromId("SelectionSummaryVariable"); }
		}
		#endregion

		/// <summary>
		/// Properties not listed in the switch are visible. Source-specific groups are shown only
		/// when Source matches their group.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			var parentGrid = GetParent<BaseGridNode>();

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

				// Include can be edited only when the matching slot is optional. When no slot
				// matches the current name, the property stays visible.
				case "Include":
					//Can not edit if the LayoutSlot is Editable - Optional
					LayoutDefinitionVariableNode layoutSlotVariable =
						(LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
						n => (string)n.InternalName == LayoutSlotName);

					if (layoutSlotVariable != null)
					{
						return layoutSlotVariable.Optional;
					}
					else
					{
						return true;
					}

				case "SelectedKey":
					return parentGrid != null;
			}

			return true;
		}

		/// <summary>
		/// Reports success only when a non-null default was produced. For Description with an SDT
		/// source nothing is set, so the method returns false. LoadFromAttribute and
		/// LoadFromDataProvider always box a bool, so they always report a default, even when it is
		/// false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Description":
					{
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

				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;

				// Only the SDT reference is used here; the level path is discarded.
				case "SDT":
					{
						string levelSDT;
						value = GetParentSDTAndLevel(this, out levelSDT);
						break;
					}

				// Puts the grid's level path in front of Field. With level "Lines" and Field
				// "Price" the default is "Lines.Price".
				case "FieldSpecifier":
					{
						string levelSDT = String.Empty;
						GetParentSDTAndLevel(this, out levelSDT);
						if (!String.IsNullOrEmpty(levelSDT))
						{
							value = levelSDT + "." + Field;
						}
						else
						{
							value = Field;
						}
						break;
					}

				case "LoadFromAttribute":
					{
						BaseGridNode grid = GetParent<BaseGridNode>();
						value = grid != null && grid.BaseTrn != null;
						break;
					}

				case "LoadFromDataProvider":
					{
						BaseGridNode grid = GetParent<BaseGridNode>();
						value = grid != null && grid.DataProvider != null;
						break;
					}

				// The attribute is matched by name against the transaction's root-level primary
				// key only. When there is no match the value stays null, so no default is reported
				// rather than false.
				case "SelectedKey":
					{
						Attribute relatedAtt = GetRelatedAttribute();
						Transaction relatedTrn = GetRelatedTransaction();
						if (relatedAtt != null && relatedTrn != null
							&& relatedTrn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
						{
							value = true;
						}
						break;
					}
			}
			return (value != null);
		}

		/// <summary>
		/// Looks for the nearest LayoutGridNode ancestor specifically, not any BaseGridNode, and
		/// resolves its BaseTrn in the current model. Returns null when there is no such grid or it
		/// has no base transaction.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transaction GetRelatedTransaction()
		{
			LayoutGridNode parentGrid = this.GetParent<LayoutGridNode>();
			if (parentGrid != null && parentGrid.BaseTrn != null)
			{
				return parentGrid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
			}
			return null;
		}

		/// <summary>
		/// Attribute sources use their own reference. Variable sources count only when BasedOn
		/// points to an attribute. Domain-based variables and SDT sources give null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Attribute GetRelatedAttribute()
		{
			DynamicLayoutVariableSourceEnum source = this.Source;

			if (source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				return this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
			}

			if (source == DynamicLayoutVariableSourceEnum.Variable && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
			{
				return Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			}

			return null;

		}

		/// <summary>
		/// Reads from the supplied property bag, which may hold values not yet stored on the node.
		/// Without an attribute reference, the description falls back to the singular form of the
		/// internal name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference atttRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (atttRef != null)
			{
				Attribute att = atttRef.GetKBObject(FormDesignerPart.Model) as Attribute;

				return DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
			}
			else
			{
				string internalName = properties.GetPropertyValue<string>("InternalName");
				return Pluralizer.ToSingular(internalName);
			}

		}

		/// <summary>
		/// An attribute-based BasedOn takes the attribute's description for the related
		/// transaction. Otherwise the singularised internal name has a space inserted at each
		/// lowercase-to-uppercase boundary, so "CustomerName" reads as "Customer Name". An empty
		/// internal name gives an empty description.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object description;
			if (properties.GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("BasedOn") != null
				&& properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				Attribute att = (Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				description = DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
			}
			else
			{
				if (!string.IsNullOrEmpty(properties.GetPropertyValue<String>("InternalName")))
				{
					description = Pluralizer.ToSingular(properties.GetPropertyValue<String>("InternalName"));
					description = System.Text.RegularExpressions.Regex.Replace((string)description, "([a-z])([A-Z])", "$1 $2");
				}
				else
					description = string.Empty;
			}

			return description;
		}

		/// <summary>
		/// Validation of this node consists only of checking its data source.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			return this.ValidateDataSource(output);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}

		/// <summary>
		/// Excluded nodes pass without checks. Each failing branch adds exactly one error, naming
		/// the slot and the parent's caption, positioned at this node, and returns false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateDataSource(OutputMessages output)
		{
			if (!WillBeIncluded())
			{
				return true;
			}

			DynamicLayoutVariableSourceEnum layoutVar = this.Source;
			switch (layoutVar)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(
							String.Format(Messages.LayoutNodeMustSpecifyAttribute,
									this.LayoutSlotName,
									(this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					return true;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn,
								this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// The variable name must be non-empty and contain only ASCII letters, digits
					// and underscores. "Order_Total2" passes; "Order-Total" fails.
					if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(
							String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers,
								this.LayoutSlotName,
								(this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					return true;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (String.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(
						String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier,
									this.LayoutSlotName,
									(this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					return true;
				default:
					return true;
			}
		}

		/// <summary>
		/// Finds the slot definition for this node and selects the slot's elements with its
		/// VariableXpathSearchExpression. An included slot (required, or optional with Include set)
		/// gets each element rewritten. An excluded optional slot has its elements removed from the
		/// layout XML.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!String.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode layoutSlot = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => (string)n.InternalName == LayoutSlotName);
				if (!layoutSlot.Optional || Include)
				{
					XmlNodeList variablesList = xml.SelectNodes(layoutSlot.VariableXpathSearchExpression);
					foreach (XmlNode varNode in variablesList)
					{
						// The "attribute" value becomes "&name" for variables, the bare attribute
						// name for attributes, or "&<SDT variable>" for SDT fields, as built by
						// GetAttributeValue.
						varNode.Attributes["attribute"].Value = GetAttributeValue();

						// labelCaption is created on elements that lack it, so the Description can
						// always be written.
						if (varNode.Attributes["labelCaption"] == null)
						{
							XmlAttribute attr = xml.OwnerDocument.CreateAttribute("labelCaption");
							varNode.Attributes.Append(attr);
						}
						varNode.Attributes["labelCaption"].Value = this.Description;

						// Only a grid that is the direct grandparent counts here; a grid further
						// up does not mark the control read-only.
						if ((this.Parent.Parent as BaseGridNode) != null)
						{
							//The control can not exist at runtime because of an empty grid
							WebLayoutHelper.SetProperty(varNode, "readonly", true.ToString());
						}

						if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							WebLayoutHelper.SetProperty(varNode, "controlName", GetControlNameFromId("SDTControlName"));
							if ((this.Parent.Parent as BaseGridNode) != null)
							{
								// Inside a grid the specifier is rewritten by GetFieldSpecifier,
								// which inserts "Item(0)." at collection levels. Outside a grid
								// the stored FieldSpecifier is used as is.
								WebLayoutHelper.SetProperty(varNode, "fieldSpecifier", GetFieldSpecifier());
							}
							else
							{
								WebLayoutHelper.SetProperty(varNode, "fieldSpecifier", this.FieldSpecifier);
							}
						}
					}
				}
				else
				{
					// The matches are copied to a list first, so elements are removed only after
					// the XPath result has been fully enumerated.
					XmlNodeList variablesList = xml.SelectNodes(layoutSlot.VariableXpathSearchExpression);
					List<XmlNode> firstLevelChildren = new List<XmlNode>();
					foreach (XmlNode child in variablesList)
					{
						firstLevelChildren.Add(child);
					}

					foreach (XmlNode varNode in firstLevelChildren)
					{
						varNode.ParentNode.RemoveChild(varNode);
					}
				}
			}
		}

		/// <summary>
		/// Same flow as ApplyTransformation, applied to the HTML form using the slot's
		/// VariableHTMLXpathSearchExpression. Here the element's AttID and the capitalised property
		/// names are set, and no label caption is written.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!String.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode layoutSlot = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => (string)n.InternalName == LayoutSlotName);
				if (!layoutSlot.Optional || Include)
				{
					XmlNodeList variablesList = htmlForm.SelectNodes(layoutSlot.VariableHTMLXpathSearchExpression);
					foreach (XmlNode varNode in variablesList)
					{
						varNode.Attributes["AttID"].Value = GetAttributeValue();
						if ((this.Parent.Parent as BaseGridNode) != null)
						{
							//The control can not exist at runtime because of an empty grid
							WebLayoutHelper.SetProperty(varNode, "ReadOnly", "True");
						}

						if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							WebLayoutHelper.SetProperty(varNode, "ControlName", GetControlNameFromId("SDTControlName"));
							if ((this.Parent.Parent as BaseGridNode) != null)
							{
								WebLayoutHelper.SetProperty(varNode, "FieldSpecifier", GetFieldSpecifier());
							}
							else
							{
								WebLayoutHelper.SetProperty(varNode, "FieldSpecifier", this.FieldSpecifier);
							}
						}
					}
				}
				else
				{
					XmlNodeList variablesList = htmlForm.SelectNodes(layoutSlot.VariableHTMLXpathSearchExpression);
					List<XmlNode> firstLevelChildren = new List<XmlNode>();
					foreach (XmlNode child in variablesList)
					{
						firstLevelChildren.Add(child);
					}

					foreach (XmlNode varNode in firstLevelChildren)
					{
						varNode.ParentNode.RemoveChild(varNode);
					}
				}
			}
		}

		/// <summary>
		/// Produces the reference a slot element points to. For example, variable "Total" gives
		/// "&amp;Total", while an attribute gives its plain name. Sources other than the three
		/// handled ones throw NotImplementedException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAttributeValue()
		{
			string value;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					value = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					value = this.Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					// SDT fields refer to the SDT variable of the nearest SDT-bearing ancestor,
					// which is either a grid or a layout content node.
					BaseDesignerNode parentSDT = CommonHelpers.GetParentSDTNode(this);
					value = "&" + GetVariableSDT(parentSDT);
					break;
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}

			return value;
		}

		/// <summary>
		/// A grid supplies its grid SDT variable name. Any other node is treated as a
		/// LayoutContentNode and asked for its SDT variable name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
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

		#region IVariablesGenerator
		/// <summary>
		/// Maps the slot's own variable name, prefixed with "&amp;" and taken from the layout
		/// definition node, to the expression that replaces it. Dictionary.Add throws on a
		/// duplicate key, so each slot variable can be recorded only once per map. Nodes with no
		/// slot, or with an excluded optional slot, add nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<String, String> controlNameMap, Dictionary<String, String> variableNameMap, Dictionary<String, String> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode layoutSlot = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => (string)n.InternalName == LayoutSlotName);
				if (!layoutSlot.Optional || Include)
				{
					if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + layoutSlot.GetVariableNameFromId("Variable"), GetAttributeValue());
					}
					else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode parentSDT = CommonHelpers.GetParentSDTNode(this);
						// With SDT variable "Orders" and specifier "Total", the substitution is
						// "&Orders.CurrentItem.Total" when the grandparent is a grid, and
						// "&Orders.Total" otherwise.
						String variableSdt = "&" + GetVariableSDT(parentSDT);

						if (this.Parent.Parent is BaseGridNode)
							variableNameMap.Add("&" + layoutSlot.GetVariableNameFromId("Variable"), variableSdt + ".CurrentItem." + this.FieldSpecifier);
						else
							variableNameMap.Add("&" + layoutSlot.GetVariableNameFromId("Variable"), variableSdt + "." + this.FieldSpecifier);

						// SDT slots also map the slot variable to this node's generated text-block
						// control name.
						varAsControlNameMap.Add("&" + layoutSlot.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		/// <summary>
		/// Iterator, so nothing runs until the result is enumerated. It yields up to three
		/// variables, tagged with the VariableDef ids: the main variable only for the Variable
		/// source, a row-selection variable when GenerateRowSelectionVariable holds, and a summary
		/// variable when the enclosing grid lists this node in its summary.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			LayoutVariableNode self = this;
			if (self.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable var = new Variable(varPart);
				self.DefineVariableBasedOnBasedOnReference(var);
				yield return new FormVariable(var, "Variable");
			}

			if (self.GenerateRowSelectionVariable)
			{
				Variable var = new Variable(varPart);
				if (self.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					// Attribute-sourced copies are typed from the attribute reference's EntityKey.
					var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(self.FormDesignerPart.Model, self.Attribute.EntityKey) as Attribute;
				}
				else if (self.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					self.DefineVariableBasedOnBasedOnReference(var);
				}
				else if (self.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					self.DefineVariableBasedOnBasedOnSDTITem(var);
				}
				yield return new FormVariable(var, "RowSelectionVariable");
			}

			BaseGridNode gridNode = self.GetParent<BaseGridNode>();
			if ((gridNode != null) && (gridNode.ContainsGridItemInSummary(self)))
			{
				Variable var = new Variable(varPart);
				if (self.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(self.FormDesignerPart.Model, self.Attribute.EntityKey) as Attribute;
				}
				else if (self.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					self.DefineVariableBasedOnBasedOnReference(var);
				}
				else if (self.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					self.DefineVariableBasedOnBasedOnSDTITem(var);
				}
				yield return new FormVariable(var, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Requires BasedOn to be set. Domain references set DomainBasedOn; every other kind is
		/// loaded as an Attribute, and the result is null if the object is not one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			if (this.BasedOn.BasedOn != BasedOnType.Domain)
			{
				var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
			}
			else
			{
				var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			}
		}
		#endregion

		/// <summary>
		/// Types the variable from the SDT item reached by FieldSpecifier inside the referenced
		/// SDT.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			SDTItem item = CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, item);
		}

		#region InferPropertiesFromDatasource
		/// <summary>
		/// The slot definition picks the attribute and says whether it is a primary-key attribute.
		/// The choice fills CandidateInternalName and the one property that matches Source. The
		/// load flags are only ever set to true here, never cleared.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute att;
			bool primaryKeyAttribute;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out att, out primaryKeyAttribute);

			if (att != null)
			{
				CandidateInternalName = att.Name;
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						Field = att.Name;
						break;

					case DynamicLayoutVariableSourceEnum.Variable:
						BasedOn = att.BasedOn;
						break;

					case DynamicLayoutVariableSourceEnum.Attribute:
						Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						break;
				}

				if (primaryKeyAttribute)
				{
					SelectedKey = true;
				}
			}

			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid != null)
			{
				if (grid.BaseTrn != null)
				{
					LoadFromAttribute = true;
				}
				if (grid.DataProvider != null)
				{
					LoadFromDataProvider = true;
				}
			}

		}
		#endregion InferPropertiesFromDatasource

		[MethodImpl(MethodImplOptions.NoInlining)]
		public String GetColumnFiltersSectionControlName()
		{
			return GetControlNameFromId("ColumnsFilterSection");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public String GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		#region Helpers
		/// <summary>
		/// True when Include is set or the matching slot is required. Unlike the transformation
		/// methods, it does not first check for an empty slot name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool WillBeIncluded()
		{
			return (this.Include || (!((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => (string)n.InternalName == this.LayoutSlotName)).Optional));
		}

		/// <summary>
		/// The parent's own BasedOnSDT takes priority, with an empty level path. Otherwise the
		/// grandparent grid's GridSDT and LevelGridSDT are used. When the grandparent is not a
		/// grid, both the result and levelSDT are null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out String levelSDT)
		{
			if (node.Parent != null)
			{
				LayoutContentNode parent = node.Parent as LayoutContentNode;
				if (parent.BasedOnSDT != null)
				{
					levelSDT = string.Empty;
					return parent.BasedOnSDT;
				}
				else
				{
					BaseGridNode parentGrid = node.Parent.Parent as BaseGridNode;
					levelSDT = parentGrid?.LevelGridSDT;
					if (parentGrid != null)
					{
						return parentGrid.GridSDT;
					}
					return null;
				}
			}
			else
			{
				levelSDT = String.Empty;
				return null;
			}
		}

		/// <summary>
		/// Returns the resolved object only when it is an SDT; null references and other object
		/// kinds give null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject obj = objref.GetKBObject(FormDesignerPart.Model);
				if (obj != null && obj is SDT)
				{
					return obj as SDT;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks the SDT structure one dot-separated segment at a time, matching item names
		/// case-insensitively. Collection levels get "Item(0)." in front of the segment, and a
		/// segment with no match throws WebPanelDesignerException. For example, "Lines.Price" with
		/// a non-collection root and a collection "Lines" gives "Lines.Item(0).Price". The result
		/// is null unless the walk ends on a non-level item at the last segment, so "Lines" alone
		/// or "Price.Extra" both give null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
			SDT sdt = GetSDTFromReference(this.SDT);

			SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();
			string[] levels = FieldSpecifier.Split(new char[] { '.' });

			StringBuilder fieldSpecifier = new StringBuilder();
			int lastLevelNumber = 0;
			ISDTStructureItem currentLevel = (ISDTStructureItem)structurePart.Root;
			for (int levelNumberI = 0; levelNumberI < levels.Length && currentLevel is SDTLevel; levelNumberI++)
			{
				SDTLevel specificLevel = currentLevel as SDTLevel;

				string field = levels[levelNumberI];

				if (levelNumberI > 0)
					fieldSpecifier.Append(".");

				if (specificLevel.IsCollection)
					fieldSpecifier.Append("Item(0)." + field);
				else
					fieldSpecifier.Append(field);

				IEnumerable<IStructureItem> items = from it in specificLevel.Items where it.Name.ToLowerInvariant() == field.ToLowerInvariant() select it;

				if (items.Count() <= 0)
					throw new WebPanelDesignerException(String.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));

				currentLevel = (ISDTStructureItem)items.ElementAt(0);
				lastLevelNumber = levelNumberI;
			}

			// The path must consume every segment and stop on a leaf. Ending on a level, or
			// reaching a leaf early, yields null.
			if (!(currentLevel is SDTLevel) && lastLevelNumber == levels.Length - 1)
			{
				return fieldSpecifier.ToString();
			}
			return null;
		}
		#endregion

		#region IGridItem Members
		string IGridItem.InternalName
		{
			get { return (string)this.InternalName; }
		}
		#endregion

		#region IGridAttributeNode Members
		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		/// <summary>
		/// Grid cells for this node use the model's "Attribute_Grid" class.
		/// </summary>
		public ClassType Theme
		{
			get { return new ClassType((KBModel)this.FormDesignerPart.Model, "Attribute_Grid"); }
		}
		#endregion

		#region IGridItem Members

		/// <summary>
		/// The node is visible at every screen size. It exposes no selection or grid-key variable
		/// names and is never shown in the selected grid.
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
		#endregion

		#region IGridSDTVariableNode Members

		/// <summary>
		/// True only for variables based on an attribute with LoadFromAttribute set. Domain-based
		/// or unset BasedOn never loads.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return (BasedOn != null) && (BasedOn.BasedOn == BasedOnType.Attribute) && LoadFromAttribute;
		}

		/// <summary>
		/// Generated name registered under the "Variable" id. It is the name checked by the
		/// validation regex.
		/// </summary>
		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		#endregion

		#region IGridSDTVariableNode Members

		/// <summary>
		/// Emits at most one assignment line. In a data-provider grid with LoadFromDataProvider
		/// set, variable "Total" and the grid's item variable "Item" give "&amp;Total =
		/// &amp;Item.Total". Otherwise an attribute-based, non-SDT variable with LoadFromAttribute
		/// set, in any other grid type, gets "&amp;Total = &lt;attribute name&gt;". All other cases
		/// emit nothing.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				sb.AppendLine("&"
					+ (string)this.GetVariableNameFromId("Variable")
					+ " = &" + (string)(gridNode.GetVariableNameFromId("DataProviderSdtItem"))
					+ "." + (string)this.GetVariableNameFromId("Variable"));
			}
			else if (this.Source != DynamicLayoutVariableSourceEnum.SDT
				&& this.BasedOn != null
				&& this.BasedOn.BasedOn == BasedOnType.Attribute
				&& this.LoadFromAttribute
				&& grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference att = new KBObjectReference(this.BasedOn.ObjKey);
				sb.AppendLine("&"
					+ (string)this.GetVariableNameFromId("Variable")
					+ " = " + (string)att.GetName(FormDesignerPart.Model));
			}
		}

		#region IGridVariableNode Members

		/// <summary>
		/// Derived from TypeInfo, so it needs the same resolvable source.
		/// </summary>
		public eDBType DataType
		{
			get { return this.TypeInfo.Type; }
		}

		#endregion

		#region IGridVariableNode Members

		/// <summary>
		/// Attribute sources give the attribute, Variable sources give BasedOn's typed object, and
		/// any other source gives the SDT item at FieldSpecifier.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return this.BasedOn.GetTypedObject(FormDesignerPart.Model);
				}
				else
				{
					return CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// For SDT sources only the item's own name follows ".CurrentItem.", using the grid's
		/// "SDTVariable" variable. Outside a grid the expression is empty.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Name;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + this.VariableName;
				}
				else
				{
					SDTItem sdt = CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);

					BaseGridNode gridNode = GetParent<BaseGridNode>();
					if (gridNode != null)
					{
						return "&" + (string)gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdt.Name;
					}
					else
					{
						return string.Empty;
					}
				}
			}
		}

		/// <summary>
		/// SDT sources have no variable or attribute name of their own, so they give an empty
		/// string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Name;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return (string)this.VariableName;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Cells of this node are read-only, with no aggregation variable.
		/// </summary>
		public bool Readonly
		{
			get { return true; }
		}

		public string AggregationVariableName
		{
			get { return null; }
		}
		#endregion

		/// <summary>
		/// This node never takes part in aggregation.
		/// </summary>
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.No;
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 20899;
		}
	}
}
