/*
 * Binds one variable slot of a layout definition to a data source: a knowledge-base attribute, a
 * generated variable, or a field of an SDT. Every value is kept in the node's property bag through
 * GetPropertyValue/SetPropertyValue. IsVisibleProperty and GetDefaultValue pick which properties
 * apply and what they start as from Source and the parent content or grid. LayoutSlotName ties the
 * node to a LayoutDefinitionVariableNode among the layout definition's children whose InternalName
 * is equal to it. ApplyTransformation, ApplyTransformationToHtmlForm and
 * AddControlsToTransformationMap use that match either to delete the slot's XML nodes (optional
 * slot, not included) or to point them at the chosen source. GetVariables yields the variables
 * this node needs in the generated panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing.Design;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using System.Xml;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Architecture.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Language;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.UI.Framework.TypeEditor;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared by these attributes are the keys used later in this class: ImageName
	/// returns NOT_INCLUDED_ATT and NOT_INCLUDED_VAR, GetControlNameFromId receives SDTControlName
	/// and ColumnsFilterSection, and GetVariableNameFromId receives Variable, RowSelectionVariable
	/// and SelectionSummaryVariable.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
							 CaptionProperties = "LayoutSlotName:InternalName",
							 InternalNameVisible = true, ImageProperties = "Source:Include")]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.GridFilterSectionBase, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("SDTControlName", ControlType_Enum.Role_Editor, ControlVisibilityType_Enum.Internal, "SDTLayoutVariable_{InternalName}", true)]   //Only used for SDT variables
	[VariableDef("Variable", VariableVisibilityType_Enum.Internal, "{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Caption shown in the designer tree. It is "Not Included" when Include is false.
		/// Otherwise it depends on Source: the attribute name, "SdtName.FieldSpecifier", or
		/// InternalName for a variable. The layout slot is then appended in parentheses, or "
		/// (Invisible)" when there is no slot. Example: attribute CustomerName bound to slot Title
		/// gives "CustomerName (Title)".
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

				else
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
							// An SDT caption needs both the SDT name and FieldSpecifier. If either
							// is empty, it falls back to the base caption.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
								caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							else
								caption = base.InternalCaption;

							break;

						case DynamicLayoutVariableSourceEnum.Variable:
						default:
							caption = InternalName;
							break;
					}
				}

				// Example: a node with Include false and no slot shows "Not Included (Invisible)".
				if (!string.IsNullOrEmpty(LayoutSlotName))
				{
					return string.Format("{0} ({1})", caption, LayoutSlotName);
				}

				return caption + " (Invisible)";
			}
		}

		/// <summary>
		/// Attribute and Variable sources show their not-included icon when the node will not be
		/// generated or has no slot. The default case shares the Variable branch, so an unknown
		/// source gets the variable icons. SDT nodes return "SDTVariable" without checking
		/// inclusion or slot.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
					{
						// WillBeIncluded looks the slot up in the parent's layout definition. It
						// is called before the empty-slot test, so it runs even for nodes without
						// a slot.
						if (!WillBeIncluded())
						{
							return "NOT_INCLUDED_ATT";
						}

						if (string.IsNullOrEmpty(LayoutSlotName))
						{
							return "NOT_INCLUDED_ATT";
						}
						return "Attribute";
					}

					case DynamicLayoutVariableSourceEnum.Variable:
					default:
					{
						if (!WillBeIncluded())
						{
							return "NOT_INCLUDED_VAR";
						}

						if (!string.IsNullOrEmpty(LayoutSlotName))
						{
							return "Variable";
						}
						return "NOT_INCLUDED_VAR";
					}

					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
				}
			}
		}

		/// <summary>
		/// Key matched against InternalName of the layout definition's children. When it is empty,
		/// all three transformation methods return at once and the caption ends with "
		/// (Invisible)".
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.DefaultValue("")]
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
		/// IsVisibleProperty shows this only when the matching slot definition is Optional or
		/// cannot be found. When it is false and the slot is optional, the transformations delete
		/// the slot's nodes and validation is skipped.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue(true)]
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
		/// Default comes from GetDefaultValue, depending on Source. ApplyTransformation writes it
		/// into the labelCaption XML attribute.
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
		/// Chooses which of the Attribute, Variable and SDT property groups IsVisibleProperty
		/// shows. It also decides how GetAttributeValue, TypeInfo and ValueExpression resolve the
		/// node. The default is the parent LayoutContentNode's DefaultSource.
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
		/// Default is true only when the related attribute is in the primary key of the parent
		/// grid's base transaction. InferPropertiesFromDatasource can also set it; nothing in this
		/// class clears it.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.Description("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver("")]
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
		/// Default comes from GetParentSDTAndLevel: the parent content's BasedOnSDT or, failing
		/// that, the enclosing grid's GridSDT.
		/// </summary>
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]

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



		/// <summary>
		/// Name of the SDT item. FieldSpecifier's default is built from it.
		/// </summary>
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
		/// Dotted path to the SDT item, used by GetFieldSpecifier, TypeInfo and the
		/// transformations. Its default prefixes Field with the grid's SDT level. Example: level
		/// "Lines" and Field "Amount" give "Lines.Amount".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Category("SDT Definition")]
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

		/// <summary>
		/// Used only for Variable source. DefineVariableBasedOnBasedOnReference treats a Domain
		/// reference as a domain and every other kind as an attribute.
		/// </summary>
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
		/// Default is true when the parent grid has a base transaction. It takes effect in
		/// ShouldLoadFromAttribute and AppendLoadEventInitializationCode only when BasedOn refers
		/// to an attribute.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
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
		/// Default is true when the parent grid has a DataProvider.
		/// AppendLoadEventInitializationCode then copies the value from the data provider item.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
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
		[System.ComponentModel.Category("Attribute Definition")]
		[KBObjectReferenceSettings(typeof(global::Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("Source")]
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

		/// <summary>
		/// Contributes no extra grid-control properties; the dictionary is always empty.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>
			{
			};
		}

		/// <summary>
		/// True only inside a grid that asks for row selection and only if the node's data type
		/// supports selection. DataType reads TypeInfo, so the check resolves the attribute,
		/// BasedOn or SDT item first.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				var grid = GetParent<BaseGridNode>();
				if (grid != null && grid.ShouldGenerateNewRowSelection())
				{
					return !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);
				}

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

		/// <summary>
		/// Each source-specific property is shown only while Source selects that source. BasedOn
		/// and VariableName follow the Variable source. Unlisted properties are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parentGrid = GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
				case "VariableName":
					{
						return Source == DynamicLayoutVariableSourceEnum.Variable;
					}

				case "Attribute":
					{
						return Source == DynamicLayoutVariableSourceEnum.Attribute;
					}

				case "Field":
				case "FieldSpecifier":
				case "SDT":
					{
						return Source == DynamicLayoutVariableSourceEnum.SDT;
					}

				case "Include":
					{
						// Include can be switched only for optional slots. A slot with no matching
						// definition also shows it. This assumes the parent is a
						// LayoutContentNode.
						LayoutDefinitionVariableNode d = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

						if (d == null)
						{
							return true;
						}

						return d.Optional;
					}

				case "BasedOn":
					{
						return Source == DynamicLayoutVariableSourceEnum.Variable;
					}

				case "SelectedKey":
					{
						// Selection keys only make sense under a grid, so SelectedKey is hidden
						// elsewhere.
						return (parentGrid != null);
					}
				default:
					return true;
			}
		}

		/// <summary>
		/// Puts the computed default in value and returns whether one was produced. Some cases
		/// return directly; the others fall through to the final null test.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Description":
					{
						DynamicLayoutVariableSourceEnum src = Source;
						// Only Attribute and Variable sources get a description default. For SDT,
						// value stays null and the method reports no default.
						switch (src)
						{
							case DynamicLayoutVariableSourceEnum.Attribute:
								{
									value = GetDefaultDescriptionForAttribute(properties);
									break;
								}

							case DynamicLayoutVariableSourceEnum.Variable:
								{
									value = GetDefaultDescriptionForVariable(properties);
									break;
								}
						}

						break;
					}

				case "FieldSpecifier":
					{
						string sdtLevel;
						// The level is empty when the SDT is the content root's own SDT. In that
						// case FieldSpecifier is just Field.
						GetParentSDTAndLevel(this, out sdtLevel);
						if (string.IsNullOrEmpty(sdtLevel))
						{
							value = Field;
						}

						else
						{
							value = sdtLevel + "." + Field;
						}

						return value != null;
					}

				case "SDT":
					{
						string sdtLevel;
						value = GetParentSDTAndLevel(this, out sdtLevel);
						return value != null;
					}

				case "Source":
					{
						value = (Parent as LayoutContentNode).DefaultSource;
						break;
					}

				case "SelectedKey":
					{
						LayoutGridNode grid = GetParent<LayoutGridNode>();
						Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();

						// The related attribute comes from the Attribute source or from a variable
						// based on an attribute. It is compared by name with the root-level
						// primary key of the grid's base transaction. Only a match sets the value.
						// A non-key attribute leaves it null, so no default is reported rather
						// than false.
						if (relatedAtt != null && grid != null && grid.BaseTrn != null)
						{
							Transaction trn = grid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
							if (trn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
							{
								value = true;
							}
						}

						return value != null;
					}

				case "LoadFromAttribute":
					{
						BaseGridNode p = GetParent<BaseGridNode>();
						// The boxed bool is never null, so this case always reports a default,
						// including false when there is no grid or no base transaction.
						value = (p != null && p.BaseTrn != null);
						return value != null;
					}

				case "LoadFromDataProvider":
					{
						BaseGridNode p = GetParent<BaseGridNode>();
						value = (p != null && p.DataProvider != null);
						return value != null;
					}
			}

			// Returns true when a default was set, so unlisted properties and Description or
			// Source resolving to null report false. Cases that return earlier report true only
			// when they produced a value.
			return value != null;
		}

		/// <summary>
		/// Returns the attribute a variable is based on or the attribute the node is bound to. It
		/// returns null for SDT sources and for variables based on a domain or with no BasedOn.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
			{
				return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}

			if (Source != DynamicLayoutVariableSourceEnum.Attribute)
			{
				return null;
			}

			return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
		}

		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			// Reads from the supplied property bag, not from this node's properties, so defaults
			// are computed from the values being edited.
			KBObjectReference att = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (att != null)
			{
				return (att.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}

			// Without an attribute, falls back to the singular form of InternalName.
			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;

			// A variable based on an attribute takes that attribute's contextual title.
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				value = (KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}

			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// Otherwise it singularizes InternalName and inserts a space at each
				// lowercase-to-uppercase boundary. Example: if ToSingular yields "OrderDate", the
				// regex gives "Order Date". An empty name gives an empty description.
				value = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}

			else
			{
				value = string.Empty;
			}

			return value;
		}

		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// An excluded node is validated only when its slot definition exists and is not optional.
		/// It stops at the first problem, adds one warning-level message naming the slot and the
		/// parent's caption, and returns false.
		/// </summary>
		private bool ValidateDataSource(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool mustValidate = true;

			if (!Include)
			{
				LayoutDefinitionVariableNode d = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

				mustValidate = d != null && !d.Optional;
			}

			if (!mustValidate)
			{
				return true;
			}

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),
																							  Jalnora.Common.Diagnostics.MessageLevel.Warning,
																							  new FormDesignerPosition(this)));
						return false;
					}

					break;

				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),
																							  Jalnora.Common.Diagnostics.MessageLevel.Warning,
																							  new FormDesignerPosition(this)));
						return false;
					}

					// The variable name must be one or more ASCII letters, digits or underscores.
					// "Order_Date2" passes, while "Order-Date" and an empty name fail.
					if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),
																							  Jalnora.Common.Diagnostics.MessageLevel.Warning,
																							  new FormDesignerPosition(this)));
						return false;
					}

					break;

				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),
																								  Jalnora.Common.Diagnostics.MessageLevel.Warning,
																								  new FormDesignerPosition(this)));
						return false;
					}

					break;
			}

			return true;
		}

		/// <summary>
		/// Rewrites the layout XML for this slot. An optional slot that is not included has every
		/// node matching its XPath removed. Otherwise each match gets the source expression, the
		/// Description label, read-only when inside a grid, and for SDTs a control name and field
		/// specifier.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode n = layoutNode.Children.FirstOrDefault(c => c.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

			if (n.Optional && !Include)
			{
				XmlNodeList nodes = xml.SelectNodes(n.VariableXpathSearchExpression);
				// The matches are collected into a list first, so removals happen after the XPath
				// result has been fully enumerated.
				List<XmlNode> removedNodes = new List<XmlNode>();

				foreach (XmlNode node in nodes)
				{
					removedNodes.Add(node);
				}

				foreach (XmlNode xn in removedNodes)
				{
					xn.ParentNode.RemoveChild(xn);
				}

				return;
			}

			foreach (XmlNode node in xml.SelectNodes(n.VariableXpathSearchExpression))
			{
				node.Attributes["attribute"].Value = GetAttributeValue();

				// labelCaption may be missing from the template node, so it is created before its
				// value is set.
				if (node.Attributes["labelCaption"] == null)
				{
					XmlAttribute captionAttr = xml.OwnerDocument.CreateAttribute("labelCaption");
					node.Attributes.Append(captionAttr);
				}

				node.Attributes["labelCaption"].Value = Description;

				// Parent.Parent being a grid means the slot sits in a grid row, where values are
				// shown read-only.
				if (Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
				}

				if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("SDTControlName"));

					// Inside a grid the path is expanded by GetFieldSpecifier, which adds Item(0)
					// for collection levels. Outside a grid the raw FieldSpecifier is written.
					if (Parent.Parent is BaseGridNode)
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

		/// <summary>
		/// HTML-form counterpart of ApplyTransformation. It uses the HTML XPath and the AttID,
		/// ReadOnly, ControlName and FieldSpecifier properties, and sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode n = layoutNode.Children.FirstOrDefault(c => c.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

			if (n.Optional && !Include)
			{
				XmlNodeList nodes = htmlForm.SelectNodes(n.VariableHTMLXpathSearchExpression);

				List<XmlNode> removedNodes = new List<XmlNode>();

				foreach (XmlNode node in nodes)
				{
					removedNodes.Add(node);
				}

				foreach (XmlNode xn in removedNodes)
				{
					xn.ParentNode.RemoveChild(xn);
				}

				return;
			}

			XmlNodeList Htmlnodes = htmlForm.SelectNodes(n.VariableHTMLXpathSearchExpression);

			foreach (XmlNode node in Htmlnodes)
			{
				node.Attributes["AttID"].Value = GetAttributeValue();

				if (Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
				}

				// Non-SDT sources need only the AttID and read-only changes, so the loop moves on.
				if (Source != DynamicLayoutVariableSourceEnum.SDT)
				{
					continue;
				}

				WebLayoutHelper.SetProperty(node, "ControlName", GetControlNameFromId("SDTControlName"));

				if (Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(node, "FieldSpecifier", GetFieldSpecifier());
				}

				else
				{
					WebLayoutHelper.SetProperty(node, "FieldSpecifier", FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// Returns the expression the layout binds to. For an attribute it is the attribute's name.
		/// For a variable it is "&amp;" plus the node's own variable name. For an SDT it is "&amp;"
		/// plus the enclosing SDT variable. Any other source throws NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
			string value;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					{
						value = Attribute.GetName(FormDesignerPart.Model);
						break;
					}

				case DynamicLayoutVariableSourceEnum.Variable:
					{
						value = "&" + GetVariableNameFromId("Variable");
						break;
					}

				case DynamicLayoutVariableSourceEnum.SDT:
					{
						BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);

						value = "&" + GetVariableSDT(parentSDTNode);

						break;
					}

				default:
					{
						throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
					}
			}

			return value;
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
		/// Maps the slot definition's placeholder variable "&amp;" + name to what this node
		/// resolves to. SDT fields also map to the SDT control name. Optional, excluded slots add
		/// nothing. Dictionary.Add throws on a duplicate key, so each placeholder may be added once
		/// per map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode n = layoutNode.Children.FirstOrDefault(c => c.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

				if (n.Optional && !Include)
				{
					return;
				}

				if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					variableNameMap.Add("&" + n.GetVariableNameFromId("Variable"), GetAttributeValue());
				}

				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{

					BaseDesignerNode p = CommonHelpers.GetParentSDTNode(this);
					string sdtName = "&" + GetVariableSDT(p);

					//In the case of a Grid SDT specify which entity we are using

					if (Parent.Parent is BaseGridNode)
					{
						// In a grid the field is reached through the current row, giving
						// "&Sdt.CurrentItem.Field". Outside a grid it is "&Sdt.Field".
						variableNameMap.Add("&" + n.GetVariableNameFromId("Variable"), sdtName + ".CurrentItem." + this.FieldSpecifier);
					}

					else
					{
						variableNameMap.Add("&" + n.GetVariableNameFromId("Variable"), sdtName + "." + this.FieldSpecifier);
					}

					varAsControlNameMap.Add("&" + n.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
				}

			}
		}

		/// <summary>
		/// Iterator that runs lazily when enumerated. It yields the node's own variable only for
		/// Variable source. It adds a row-selection variable when GenerateRowSelectionVariable
		/// holds, and a selection-summary variable when the parent grid lists this item in its
		/// summary. Each is typed like the node's source.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable varNode = new Variable(varPart);
				DefineVariableBasedOnBasedOnReference(varNode);
				yield return new FormVariable(varNode, "Variable");
			}

			if (GenerateRowSelectionVariable)
			{
				Variable varRowSelection = new Variable(varPart);

				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						// Typed from the bound attribute's entity key, so the selection value has
						// the attribute's type.
						varRowSelection.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
						break;

					case DynamicLayoutVariableSourceEnum.Variable:
						DefineVariableBasedOnBasedOnReference(varRowSelection);
						break;

					case DynamicLayoutVariableSourceEnum.SDT:
						DefineVariableBasedOnBasedOnSDTITem(varRowSelection);
						break;

					default:
						break;
				}

				yield return new FormVariable(varRowSelection, "RowSelectionVariable");
			}

			BaseGridNode parentGrid = GetParent<BaseGridNode>();

			if (parentGrid != null && parentGrid.ContainsGridItemInSummary(this))
			{
				Variable varSelectionSummary = new Variable(varPart);

				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						varSelectionSummary.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
						break;

					case DynamicLayoutVariableSourceEnum.Variable:
						DefineVariableBasedOnBasedOnReference(varSelectionSummary);
						break;

					case DynamicLayoutVariableSourceEnum.SDT:
						DefineVariableBasedOnBasedOnSDTITem(varSelectionSummary);
						break;

					default:
						break;
				}

				yield return new FormVariable(varSelectionSummary, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Anything other than a Domain reference is loaded as an attribute. BasedOn must be set
		/// before this is called.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			#region VARIABLE BASED ON REFERENCE

			if (BasedOn.BasedOn != BasedOnType.Domain)
			{
				var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				return;
			}

			var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;

			#endregion VARIABLE BASED ON REFERENCE
		}

		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			#region VARIABLE BASED ON SDT ITEM
			// Resolves the item at FieldSpecifier in the referenced SDT and lets EDBTypeHelper
			// copy its type to the variable.
			SDTItem sdtItemReferenced = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItemReferenced);

			#endregion VARIABLE BASED ON SDT ITEM
		}

		/// <summary>
		/// The slot definition chooses the attribute from the data source's keys, description and
		/// candidates. The choice is copied into CandidateInternalName, Field, BasedOn and
		/// Attribute. SelectedKey is only ever set to true, never cleared. The load flags are set
		/// when the parent grid has a base transaction or a data provider.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute att;
			bool wasSelectedPK;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out att, out wasSelectedPK);

			if (att != null)
			{
				CandidateInternalName = att.Name;
				Field = att.Name;
				BasedOn = att.BasedOn;
				Attribute = new KBObjectReference(att.BasedOn.ObjKey);

				if (wasSelectedPK == true)
				{
					SelectedKey = true;
				}
			}

			BaseGridNode parentGrid = GetParent<BaseGridNode>();
			if (parentGrid != null)
			{
				if (parentGrid.BaseTrn != null)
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

		#region Parent SDT



		public string GetEffectiveVariableName()
		{
			return VariableName;
		}

		/// <summary>
		/// The node is generated when Include is true or its slot is mandatory. Because of
		/// short-circuiting, the slot lookup happens only when Include is false.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode).Optional;
		}

		/// <summary>
		/// Returns the SDT the node's fields belong to plus the level path inside it. A node
		/// without a parent gets null and an empty level. Content based directly on an SDT gets
		/// that SDT and an empty level. Otherwise the grandparent grid's GridSDT and LevelGridSDT
		/// are used.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			LayoutContentNode parentContent = node.Parent as LayoutContentNode;

			//We are in the root SDT directly
			if (parentContent.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return parentContent.BasedOnSDT;
			}

			//We are inside a grid
			BaseGridNode parentGrid = node.Parent.Parent as BaseGridNode;
			levelSDT = parentGrid.LevelGridSDT;
			return parentGrid.GridSDT;
		}

		/// <summary>
		/// Returns null for a null reference or one that does not resolve to an SDT.
		/// </summary>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject a = objref.GetKBObject(FormDesignerPart.Model);
				if ((a is SDT) && (a != null))
				{
					return a as SDT;
				}
			}

			return null;
		}


        #endregion

        #region ACTUAL ATTRIBUTES GENERATION

        /// <summary>
        /// Walks FieldSpecifier through the SDT structure and puts "Item(0)." before each segment
        /// whose containing level is a collection. Example: for "Lines.Amount" with Lines a
        /// collection level under a plain root, the result is "Lines.Item(0).Amount". Null is
        /// returned when the path ends on a level, or when a segment is reached with no level left
        /// to search.
        /// </summary>
        private string GetFieldSpecifier()
		{
			KBObject obj = GetSDTFromReference(SDT);
			SDTStructurePart structure = obj.Parts.Get<SDTStructurePart>();

			string[] specLevels = FieldSpecifier.Split(new char[] { '.' });
			StringBuilder fieldSpec = new StringBuilder();
			int lastMatchedLevel = 0;

			ISDTStructureItem item = (ISDTStructureItem)structure.Root;

			for (int i = 0; i < specLevels.Length; i++)
			{
				SDTLevel sdtLevel = item as SDTLevel;
				if (sdtLevel == null)
				{
					break;
				}

				string fld = specLevels[i];
				if (i > 0)
				{
					fieldSpec.Append(".");
				}

				if (sdtLevel.IsCollection)
					fieldSpec.Append("Item(0)." + fld);
				else
					fieldSpec.Append(fld);

				// Names match case-insensitively and the first match wins. A segment with no match
				// throws WebPanelDesignerException.
				IEnumerable<IStructureItem> matches = sdtLevel.Items.Where(it => it.Name.ToLowerInvariant() == fld.ToLowerInvariant());
				if (matches.Count() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, fld, obj.Name));
				}

				item = (ISDTStructureItem)matches.ElementAt(0);
				lastMatchedLevel = i;
			}

			// lastMatchedLevel differs from the last index only when the loop stopped early on a
			// non-level item. Example: "Amount.X" with Amount a plain field stops at index 0 and
			// returns null.
			if (item is SDTLevel || lastMatchedLevel != specLevels.Length - 1)
			{
				return null;
			}

			return fieldSpec.ToString();
		}

		#endregion

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		#region IGridSelectableItem
		/// <summary>
		/// Grid cells use the fixed theme class "Attribute_Grid", and the item is visible at every
		/// screen size.
		/// </summary>
		public ClassType Theme
		{
			get { return new ClassType(FormDesignerPart.Model, "Attribute_Grid"); }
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


		#endregion

		#region IGridItem
		/// <summary>
		/// These items never appear in a selected-items grid and expose no selection or key
		/// variable names.
		/// </summary>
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
		/// Requires BasedOn to refer to an attribute as well as the flag. An attribute-source node
		/// with no BasedOn returns false.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute == true;
		}

		public string VariableName
		{
			get
			{
				return GetVariableNameFromId("Variable");
			}
		}

		#region GridLoadEvent

		/// <summary>
		/// Appends this column's lines to the grid load event. A data-provider grid with
		/// LoadFromDataProvider copies the same-named field from the provider item, e.g.
		/// "&amp;Price = &amp;Item.Price" when those are the generated names. SDT sources emit
		/// nothing. A variable based on an attribute, outside data-provider grids, is assigned from
		/// that attribute on a new line.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, System.Text.StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
				return;
			}

			if (Source == DynamicLayoutVariableSourceEnum.SDT)
			{
				return;
			}

			if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute == true && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference att = new KBObjectReference(BasedOn.ObjKey);

				sb.AppendFormat("\r\n&{0} = {1}", GetVariableNameFromId("Variable"), att.GetName(FormDesignerPart.Model));
			}
		}

		#endregion

		#endregion

		#region IGridVariableNode Members

		public eDBType DataType
		{
			get { return this.TypeInfo.Type; }
		}

		/// <summary>
		/// Type source by Source: the bound attribute, the BasedOn typed object, or the SDT item at
		/// FieldSpecifier for any other value.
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
		/// Expression that reads the column's value. For an SDT item it is "&amp;" + the grid's SDT
		/// variable + ".CurrentItem." + item name. SDT items outside a grid yield an empty string.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return Attribute.GetKBObject(this.FormDesignerPart.Model).Name;
				}

				if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + VariableName;
				}

				SDTItem item = (SDTItem)(CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier));
				BaseGridNode parentGrid = this.GetParent<BaseGridNode>();

				if (parentGrid != null)
				{
					return "&" + parentGrid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + item.Name;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// An SDT source returns an empty string because no attribute or variable of its own backs
		/// it.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return Attribute.GetKBObject(this.FormDesignerPart.Model).Name;
				}

				if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return VariableName;
				}

				//In case it was a SDT we don't have neither a variable

				return string.Empty;
			}
		}

		public bool Readonly
		{
			get { return true; }
		}

		#endregion

		#region IAggregatedGridNode Members

		/// <summary>
		/// No aggregation variable is generated, and aggregation inclusion is always Internal.
		/// </summary>
		public string AggregationVariableName
		{
			get { return null; }
		}

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.Internal;
		}

		#endregion

		public override int GetHelpPageId() { return 20899; }

		/// <summary>
		/// Exposes the base node's InternalName through the IGridItem interface.
		/// </summary>
		string IGridItem.InternalName { get { return (this as BaseDesignerNode).InternalName; } }

		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}
	}
}
