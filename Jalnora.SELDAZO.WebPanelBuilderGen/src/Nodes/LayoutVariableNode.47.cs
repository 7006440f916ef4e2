/*
 * Binds one layout slot, named by LayoutSlotName, to a data source: an attribute, a variable or an
 * SDT item, chosen by Source. Defaults and property visibility come from GetDefaultValue and
 * IsVisibleProperty, which consult the parent layout content node, the enclosing grid and the slot
 * definition found by name. At generation time GetVariables yields the needed variables.
 * AddControlsToTransformationMap maps the slot's placeholder variable to the real expression.
 * ApplyTransformation and ApplyTransformationToHtmlForm rewrite or remove the slot's elements. The
 * grid interfaces expose the type, value expression and load code used when the node sits in a
 * grid.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grids.FilteredGrids;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Drawing.Design;
using System.Text;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Parts;
using System.Text.RegularExpressions;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Layout;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The name patterns below build generated names with {InternalName} replaced by the node's
	/// internal name; for a node named Price, the row selection variable is S_Price and the summary
	/// variable is SelectionSummary_Price.
	/// </summary>
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[VariableDef("Variable", VariableVisibilityType_Enum.Disabled, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Disabled, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Disabled, "S_{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.WebLayoutComplexControl, ControlVisibilityType_Enum.Disabled, "SDTLayoutVariable_{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]

	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the tree caption as data source plus slot. An included attribute Price in slot
		/// Amount reads "Price (Amount)". An excluded node reads "Not Included (Amount)", and a
		/// node with no slot name ends in "(Invisible)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
                string dataSource;

				if (Include)
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
                            // A missing attribute reference shows the literal word Attribute
                            // instead of a name.
                            if (Attribute != null)
                                dataSource = Attribute.GetName(FormDesignerPart.Model);
                            else
                                dataSource = "Attribute";
                            break;

						case DynamicLayoutVariableSourceEnum.SDT:
                            // The "SdtName.Field" form needs both a named SDT and a non-empty
                            // field specifier; otherwise the base caption is used.
                            if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
                                dataSource = String.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                            else
                                dataSource = base.InternalCaption;
							break;

						// Variable sources, and any other value, show the node's internal name.
						default:
							dataSource = InternalName;
							break;
					}
				}
				else
				{
					dataSource = "Not Included";
				}

				if (!String.IsNullOrEmpty(LayoutSlotName))
				{
                    return dataSource + " (" + LayoutSlotName + ")";
				}
				else
				{
                    return dataSource + " (Invisible)";
				}
			}
		}

		/// <summary>
		/// SDT nodes always use the SDT icon. Attribute and variable nodes switch to the "not
		/// included" icons when the slot name is empty or the node would be dropped from an
		/// optional slot, as decided by WillBeIncluded.
		/// </summary>
		public override string ImageName
		{
			get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (WillBeIncluded() && !String.IsNullOrEmpty(LayoutSlotName))
                            return "Attribute";
                        else
                            return "NOT_INCLUDED_ATT";

                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";

                    default:
                        if (WillBeIncluded() && !String.IsNullOrEmpty(LayoutSlotName))
                            return "Variable";
                        else
                            return "NOT_INCLUDED_VAR";
                }
			}
		}

		/// <summary>
		/// Must equal the InternalName of a LayoutDefinitionVariableNode among the layout
		/// definition's children; every slot lookup in this class matches on it.
		/// </summary>
		[ReadOnly(true)]
		[NodePropertyDefinition()]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

        /// <summary>
        /// Shown only when the slot definition is Optional or no definition matches; for required
        /// slots, generation ignores this value because it tests !Optional || Include.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

        /// <summary>
        /// Default supplied by GetDefaultValue: the attribute's contextual title, or a readable
        /// form of the internal name, depending on Source.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Description
		{
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Defaults to the parent layout content node's DefaultSource; its value decides which of
		/// the SDT, Variable and Attribute property groups are visible.
		/// </summary>
		[NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Defaults to true when the related attribute is in the primary key of the grid's base
		/// transaction; visible only inside a grid.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
        [Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}
		//////////////////SDT
		[Category("SDT Definition")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference SDT
		{
			// Defaults through GetParentSDTAndLevel: the layout's BasedOnSDT if set, otherwise the
			// enclosing grid's GridSDT.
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
		/// Dotted path inside the SDT. It defaults to the grid's SDT level joined to Field: level
		/// Lines and field Qty give Lines.Qty, and with no level it is just Qty.
		/// </summary>
		[ReadOnly(true)]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		//////////////////VARIABLE
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		[NodePropertyDefinition()]
		public BasedOnReference BasedOn
		{
			// Type origin of the generated variable: an attribute or a domain key, read by
			// GetVariables, GetRelatedAttribute, TypeInfo and the load code.
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			// Both load flags default to whether the enclosing grid has a DataProvider, and
			// AppendLoadEventInitializationCode decides from them which assignment to emit.
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[KBObjectReferenceSettingsAttribute(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference Attribute
		{
			// Read by GetAttributeValue, TypeInfo, ValueExpression, EffectiveVarAttName and
			// GetRelatedAttribute when Source is Attribute.
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// Returns a new empty map on each call, so this node adds no grid control properties.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new System.Collections.Generic.Dictionary<string, object>();
		}

		/// <summary>
		/// True only when all of these hold: the node is inside a grid that asks for new row
		/// selection, its data type supports selection, and the grid reports multi-row selection.
		/// The three out values of HasMultirrow are discarded.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode gridNode = GetParent<BaseGridNode>();


				if (gridNode != null && gridNode.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType))
				{
					bool wasExplicitlyDefined;
					bool activeLines;
					bool recordsWithPendingVars;
					return gridNode.HasMultirrow(out wasExplicitlyDefined, out activeLines, out recordsWithPendingVars);
				}
				else
				{
					return false;
				}

			}
		}

		/// <summary>
		/// Names resolve through the VariableDef patterns declared on the class.
		/// </summary>
		public string GridRowSelectionVariableName
		{
			get { return (string)GetVariableNameFromId("RowSelectionVariable"); }
		}

		public string SelectionSummaryVariableName
		{
			get { return (string)GetVariableNameFromId("SelectionSummaryVariable"); }
		}

		#region INodeIsVisibleProperty Membros

		/// <summary>
		/// Hides each source-specific property unless Source matches its group; VariableName
		/// belongs to the variable group.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
				case "BasedOn":
				case "VariableName":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return this.Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Attribute":
					return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "Include":
					{
						// Include is offered when the slot definition is optional or when no
						// definition has this slot name. Parent is cast to LayoutContentNode here
						// and must be one.
						LayoutDefinitionVariableNode layoutDefinition = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((n) => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
						if (layoutDefinition == null)
							return true;
						else
							return layoutDefinition.Optional;
					}
				// SelectedKey only applies inside a grid, so it is hidden elsewhere.
				case "SelectedKey":
					return gridNode != null;
				default:
					return true;
			}
		}

		#endregion

		/// <summary>
		/// Every case returns true when a value was found; Source and Description fall through to
		/// the final return.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				// The SDT default is whatever GetParentSDTAndLevel finds; the level it returns is
				// ignored here.
				case "SDT":
					{
						string levelSDT;
						value = GetParentSDTAndLevel(this, out levelSDT);
						return value != null;
					}
				// Prefixes Field with the grid SDT level when one exists: level Items and field
				// Name give Items.Name. A null Field with no level leaves value null, so no
				// default is reported.
				case "FieldSpecifier":
					{
						string levelSDT;
						GetParentSDTAndLevel(this, out levelSDT);
						if (String.IsNullOrEmpty(levelSDT))
							value = Field;
						else
							value = levelSDT + "." + Field;
						return value != null;
					}
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					{
						// The value is a boxed bool and never null, so this case always reports a
						// default: true exactly when the grid has a DataProvider.
						BaseGridNode gridParent = GetParent<BaseGridNode>();
						value = gridParent != null && gridParent.DataProvider != null;
						return value != null;
					}
				case "SelectedKey":
					{
						// The default is true only when the related attribute appears in the
						// root-level primary key of the grid's base transaction; otherwise value
						// stays null and no default is reported.
						LayoutGridNode layoutGridNode = GetParent<LayoutGridNode>();
						Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
						if (relatedAtt != null && layoutGridNode != null && layoutGridNode.BaseTrn != null)
						{
							Transaction trn = layoutGridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
							if (trn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
							{
								value = true;
							}
						}
						return value != null;
					}
				case "Source":
					// Source and Description break out instead of returning, so they rely on the
					// final "value != null" return.
					value = (Parent as LayoutContentNode).DefaultSource;
					break;
				case "Description":
					// Only attribute and variable sources get a default description; SDT sources
					// leave value null.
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
		/// Finds the attribute the node stands for: the referenced attribute, or the attribute a
		/// variable is based on. Domains, a missing BasedOn and SDT sources give null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				case DynamicLayoutVariableSourceEnum.Variable:
					{
						if (BasedOn == null)
						{
							return null;
						}
						else if (BasedOn.BasedOn == BasedOnType.Attribute)
						{
							return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
						} 
						else 
						{
							return null;
						}
					}
			}

			return null;
		}

		/// <summary>
		/// Reads from the supplied property bag, not from this node's own properties. It prefers
		/// the attribute's contextual title and falls back to the singular form of the internal
		/// name.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			object value;
			KBObjectReference attReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attReference != null)
			{
				var attribute = attReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				value = attribute.ContextualTitleProperty;
			}
			else
			{
				value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
			return value;
		}

		/// <summary>
		/// Uses the attribute's contextual title when the variable is based on an attribute.
		/// Otherwise it singularises the internal name and puts a space between each lower-case and
		/// upper-case pair, so a singular OrderLine becomes "Order Line"; an empty name gives an
		/// empty string.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				var attribute = KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				value = attribute.ContextualTitleProperty;
			}
			else
			{
				var name = properties.GetPropertyValue<string>("InternalName");
				if (string.IsNullOrEmpty(name))
					value = string.Empty;
				else
					value = Regex.Replace(Pluralizer.ToSingular(name), "([a-z])([A-Z])", "$1 $2");
			}
			return value;
		}

		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			return this.ValidateDataSource(output);
		}

		/// <summary>
		/// A node left out of an optional slot is not validated. Otherwise each source must carry
		/// its defining data, and the first missing item adds a warning-level message positioned on
		/// this node and returns false.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool mustValidate = true;
			if (!Include)
			{
				// The slot definition is looked up and its Optional flag read directly, so a
				// matching definition has to exist when Include is off.
				LayoutDefinitionVariableNode layoutDefinition = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((n) => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
				mustValidate = !layoutDefinition.Optional;
			}

			if (!mustValidate)
				return true;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:

					if (Attribute == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}

					break;

				case DynamicLayoutVariableSourceEnum.Variable:

					// A variable source needs BasedOn, and its generated name may contain only
					// ASCII letters, digits and underscores.
					if (BasedOn != null)
					{
						if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
						{
							output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
							return false;
						}
					}
					else
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.SDT:

					// An SDT source needs a non-empty field specifier.
					if (String.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Rewrites each layout XML element bound to this node's slot. It sets the attribute to the
		/// data expression and labelCaption to Description, marks the element read-only inside
		/// grids, and for SDTs adds the control name and field specifier. When the slot is optional
		/// and excluded, the elements are removed instead.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				// The slot name must match a definition child, because the rest of the method
				// dereferences the result.
				LayoutDefinitionVariableNode layoutDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((n) => n.InternalName == LayoutSlotName);

				if (!layoutDefinition.Optional || Include)
				{
					foreach (XmlNode search in xml.SelectNodes(layoutDefinition.VariableXpathSearchExpression))
					{
						search.Attributes["attribute"].Value = this.GetAttributeValue();

						// A template element may lack labelCaption, so the attribute is created
						// before it is assigned.
						if (search.Attributes["labelCaption"] == null)
						{
							XmlAttribute attrib = xml.OwnerDocument.CreateAttribute("labelCaption");
							search.Attributes.Append(attrib);
						}
						search.Attributes["labelCaption"].Value = this.Description;

						// A grid as grandparent means the content is a grid row: controls become
						// read-only and the field specifier is rewritten with Item(0) steps by
						// GetFieldSpecifier.
						if (this.Parent.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(search, "readonly", true.ToString());
						}

						if (Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							WebLayoutHelper.SetProperty(search, "controlName", this.GetControlNameFromId("SDTControlName"));

							if (this.Parent.Parent is BaseGridNode)
							{
								WebLayoutHelper.SetProperty(search, "fieldSpecifier", this.GetFieldSpecifier());
							}
							else
							{
								WebLayoutHelper.SetProperty(search, "fieldSpecifier", this.FieldSpecifier);
							}
						}
					}
				}
				else
				{
					// Matches are first copied into a list, so the document is not changed while
					// the SelectNodes result is being enumerated.
					List<XmlNode> removeActions = new List<XmlNode>();

					foreach (XmlNode node2 in xml.SelectNodes(layoutDefinition.VariableXpathSearchExpression))
					{
						removeActions.Add(node2);
					}

					foreach (XmlNode node2 in removeActions)
					{
						node2.ParentNode.RemoveChild(node2);
					}
				}
			}
		}

		/// <summary>
		/// HTML counterpart of ApplyTransformation. It matches LayoutSlotName, writes AttID, uses
		/// capitalised property names and sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode layoutDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((n) => n.InternalName == LayoutSlotName);

				if (!layoutDefinition.Optional || Include)
				{
					foreach (XmlNode search in htmlForm.SelectNodes(layoutDefinition.VariableHTMLXpathSearchExpression))
					{
						search.Attributes["AttID"].Value = this.GetAttributeValue();

						if (this.Parent.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(search, "ReadOnly", "True");
						}

						if (Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							WebLayoutHelper.SetProperty(search, "ControlName", this.GetControlNameFromId("SDTControlName"));

							if (this.Parent.Parent is BaseGridNode)
							{
								WebLayoutHelper.SetProperty(search, "FieldSpecifier", this.GetFieldSpecifier());
							}
							else
							{
								WebLayoutHelper.SetProperty(search, "FieldSpecifier", this.FieldSpecifier);
							}
						}
					}
				}
				else
				{
					List<XmlNode> removeActions = new List<XmlNode>();

					foreach (XmlNode node2 in htmlForm.SelectNodes(layoutDefinition.VariableHTMLXpathSearchExpression))
					{
						removeActions.Add(node2);
					}

					foreach (XmlNode node2 in removeActions)
					{
						node2.ParentNode.RemoveChild(node2);
					}
				}
			}
		}

		/// <summary>
		/// Gives the expression written into the layout: &amp;VarName for variables, &amp;SdtVar
		/// for SDTs, and the attribute name for attributes. Any other source throws
		/// NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
			string attribute;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					attribute = "&" + GetVariableNameFromId("Variable");
					break;

				case DynamicLayoutVariableSourceEnum.SDT:
					// Only the SDT variable, from the enclosing grid or layout, goes here; the
					// field path travels separately in the fieldSpecifier property.
					BaseDesignerNode sdtLevelNode = CommonHelpers.GetParentSDTNode(this);
					attribute = "&" + GetVariableSDT(sdtLevelNode);
					break;

				case DynamicLayoutVariableSourceEnum.Attribute:
					attribute = Attribute.GetName(FormDesignerPart.Model);
					break;

				default:
                    throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}
			return attribute;
		}
		
		/// <summary>
		/// A grid supplies its grid SDT variable; any other node must be a LayoutContentNode for
		/// the call to succeed.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
				return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
			return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
		}

		#region IVariablesGenerator Membros

		/// <summary>
		/// Maps the slot definition's placeholder variable (&amp;name) to its replacement.
		/// Attribute and variable sources map it to GetAttributeValue. SDT sources map it to the
		/// SDT path and also map it to the SDT control name. Dictionary.Add throws if the same
		/// placeholder key is added twice.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode,
			System.Collections.Generic.Dictionary<string, string> controlNameMap, 
			System.Collections.Generic.Dictionary<string, string> variableNameMap,
			System.Collections.Generic.Dictionary<string, string> varAsControlNameMap
			)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode layoutDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((n) => n.InternalName == LayoutSlotName);

				if (!layoutDefinition.Optional || Include)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + layoutDefinition.GetVariableNameFromId("Variable"), this.GetAttributeValue());
						return;
					}

                    if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        BaseDesignerNode sdtLevelNode = CommonHelpers.GetParentSDTNode(this);
                        string sdtLevel = "&" + GetVariableSDT(sdtLevelNode);
                        if (Parent.Parent is BaseGridNode)
                        {
                            // In a grid row the path goes through CurrentItem, as in
                            // &Sdt.CurrentItem.Qty; outside a grid it is &Sdt.Qty.
                            variableNameMap.Add("&" + layoutDefinition.GetVariableNameFromId("Variable"), sdtLevel + ".CurrentItem." + FieldSpecifier);
                        }
                        else
                        {
                            variableNameMap.Add("&" + layoutDefinition.GetVariableNameFromId("Variable"), sdtLevel + "." + FieldSpecifier);
                        }

						varAsControlNameMap.Add("&" + layoutDefinition.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
                    }
				}
			}
		}

		/// <summary>
		/// Yields up to three variables, each tagged with its VariableDef id. The node's own
		/// variable comes only for variable sources. A row-selection variable comes when
		/// GenerateRowSelectionVariable is true, and a summary variable when the grid includes this
		/// item in its summary. The last two are typed from the same source. Conditions are
		/// evaluated lazily as the sequence is enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable variable = new Variable(varPart);
				this.DefineVariableBasedOnBasedOnReference(variable);
				yield return new FormVariable(variable, "Variable");
			}

			if (this.GenerateRowSelectionVariable)
			{
				Variable lRowSelectionVar = new Variable(varPart);
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						lRowSelectionVar.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						this.DefineVariableBasedOnBasedOnReference(lRowSelectionVar);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						this.DefineVariableBasedOnBasedOnSDTITem(lRowSelectionVar);
						break;
				}
				yield return new FormVariable(lRowSelectionVar, "RowSelectionVariable");
			}

			BaseGridNode gridParent = GetParent<BaseGridNode>();
			if (gridParent != null && gridParent.ContainsGridItemInSummary(this))
			{
				Variable summaryVariable = new Variable(varPart);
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
		/// BasedOn must be set; every type other than Domain is treated as an attribute key.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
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

		/// <summary>
		/// Types the variable from the SDT item that FieldSpecifier reaches within the node's SDT.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			SDTItem sDTItem = CommonHelpers.GetSDTItem((GetSDTFromReference(this.SDT)), this.FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sDTItem);
		}
		#endregion


        /// <summary>
        /// Lets the slot definition choose an attribute from the supplied attributes, then fills
        /// the candidate name, Field, BasedOn and Attribute from it. An explicitly defined choice
        /// also marks the node as a selection key. Inside a grid, the load flags are set when the
        /// grid has a base transaction or a data provider; they are only ever set to true here.
        /// </summary>
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute attribute;
            bool wasExplicitlyDefined;
            varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out attribute, out wasExplicitlyDefined);
            if (attribute != null)
            {
                this.CandidateInternalName = attribute.Name;
				this.Field = attribute.Name;
                this.BasedOn = attribute.BasedOn;
                this.Attribute = new KBObjectReference(attribute.BasedOn.ObjKey);
                if (wasExplicitlyDefined)
                {
                    this.SelectedKey = true;
                }
            }

            BaseGridNode gridNode = GetParent<BaseGridNode>();

            if (gridNode != null)
            {
                if (gridNode.BaseTrn != null)
                {
                    this.LoadFromAttribute = true;
                }

                if (gridNode.DataProvider != null)
                {
                    this.LoadFromDataProvider = true;
                }
            }
        }
#region IGridVariableNode Membros
        public string GetEffectiveVariableName()
        {
            return this.VariableName;
        }
        /// <summary>
        /// A node counts as included when Include is set, or when its slot definition exists and is
        /// not optional; ImageName uses this to pick icons.
        /// </summary>
        private bool WillBeIncluded()
        {
            if (Include)
                return true;
            var layoutDefinition = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((n) => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
            return layoutDefinition != null && !layoutDefinition.Optional;
        }

#endregion

        /// <summary>
        /// Resolves the SDT for a node. A node with no parent gets null. Otherwise it takes the
        /// parent layout's BasedOnSDT with an empty level when set, or else the grandparent grid's
        /// GridSDT with its LevelGridSDT. The parent must be a LayoutContentNode, and without
        /// BasedOnSDT its parent must be a grid.
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = String.Empty;
                return null;
            }

            LayoutContentNode layout = node.Parent as LayoutContentNode;
            if (layout.BasedOnSDT != null)
            {
                levelSDT = String.Empty;
                return layout.BasedOnSDT;
            }

            BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
            levelSDT = gridNode.LevelGridSDT;
            return gridNode.GridSDT;
        }

        /// <summary>
        /// Returns null when the reference is null or resolves to something other than an SDT.
        /// </summary>
        public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref != null)
            {
                var sdt = objref.GetKBObject(this.FormDesignerPart.Model);
                if (sdt is Jalnora.Genexus.Common.Objects.SDT)
                    return sdt as Jalnora.Genexus.Common.Objects.SDT;
            }

            return null;
        }

        /// <summary>
        /// Rewrites FieldSpecifier for grid use by walking the SDT structure name by name and
        /// inserting Item(0) wherever the current level is a collection. If Lines is a collection
        /// level under a plain root, Lines.Qty becomes Lines.Item(0).Qty. Names match
        /// case-insensitively, and an unknown name throws WebPanelDesignerException.
        /// </summary>
        private string GetFieldSpecifier()
        {
            Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(this.SDT);
            SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();
            string[] levels = FieldSpecifier.Split(new char[] { '.' });

            StringBuilder specifier = new StringBuilder();
            int lastLevel = 0;
            ISDTStructureItem item = (ISDTStructureItem)structure.Root;

            // The loop stops early if it reaches a leaf item before all names are used.
            for (int l = 0; l < levels.Length && item is SDTLevel; l++)
            {
                var item2 = (SDTLevel)item;
                string level = levels[l];

                if (l > 0)
                {
                    specifier.Append(".");
                }

                if (item2.IsCollection)
                {
                    specifier.Append("Item(0)." + level);
                }
                else
                {
                    specifier.Append(level);
                }

                var children = item2.Items.Where((it) => it.Name.ToLowerInvariant() == level.ToLowerInvariant());

                if (children.Count() <= 0)
                    throw new WebPanelDesignerException(String.Format(Messages.SDTItemIsNotDefined, level, sdt.Name));

                item = (ISDTStructureItem)children.ElementAt(0);
                lastLevel = l;
            }

            // Returns null when the path ends on a level rather than a leaf, or when the walk
            // stopped before the last name.
            if (item is SDTLevel)
                return null;

            if (lastLevel != levels.Length - 1)
                return null;

            return specifier.ToString();
        }

        #region IGridItem Members

		public Boolean IsSelectedKey()
		{
			return this.SelectedKey;
		}

		#endregion

		#region IGridAttributeNode Members

		/// <summary>
		/// Grid attribute settings are fixed: the Attribute_Grid theme, visible at every screen
		/// size, never shown in the selected grid, and no selected or key variable names.
		/// </summary>
		public ClassType Theme
		{
			get { return new ClassType(FormDesignerPart.Model, "Attribute_Grid"); }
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

        #region IGridVariableNode Members

        /// <summary>
        /// Only attribute-based variables with LoadFromAttribute set load from the attribute.
        /// </summary>
        public bool ShouldLoadFromAttribute()
        {
            return this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute;
        }

        public string VariableName
        {
			get { return (string)GetVariableNameFromId("Variable"); }
		}

        /// <summary>
        /// Emits at most one load assignment. In data-provider grids with LoadFromDataProvider it
        /// copies the same-named field, as in &amp;Price = &amp;Item.Price. Otherwise SDT sources
        /// emit nothing, and attribute-based variables with LoadFromAttribute emit &amp;Price =
        /// Price on a new line.
        /// </summary>
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
            {
                sb.AppendLine(String.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
                return;
            }

            if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
            {
                return;
            }

            // Reached only for non-SDT sources, and BasedOn must be set here.
            if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
            {
                KBObjectReference objref = new KBObjectReference(this.BasedOn.ObjKey);
                sb.AppendFormat("\r\n&{0} = {1}", GetVariableNameFromId("Variable"), objref.GetName(FormDesignerPart.Model));
            }
        }
#endregion

#region IGridSDTVariableNode Members

        public Jalnora.Genexus.Common.eDBType DataType
        {
            get { return TypeInfo.Type; }
        }

        /// <summary>
        /// Type of the bound value: from the attribute, from the BasedOn typed object, or, for SDT
        /// and any other source, from the SDT item at FieldSpecifier.
        /// </summary>
        public ITypedObject TypeInfo
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return (Jalnora.Genexus.Common.ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model);
                    default:
                        return CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
                } 
            }
        }

        /// <summary>
        /// Expression for the value in grid code: the attribute name, &amp;VarName, or for SDT
        /// sources &amp;GridSdt.CurrentItem.ItemName inside a grid and an empty string outside one.
        /// The SDT form uses only the item's own name, not the full FieldSpecifier path.
        /// </summary>
        public string ValueExpression
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return "&" + this.VariableName;
                    default:
                        SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
                        BaseGridNode grid = GetParent<BaseGridNode>();
                        if (grid != null)
                        {
                            return "&" + grid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
                        }
                        else
                        {
                            return string.Empty;
                        }
                } 
            }
        }

        /// <summary>
        /// Name of the bound variable or attribute; SDT sources have none and give an empty string.
        /// </summary>
        public string EffectiveVarAttName
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return VariableName;
                    default:
                        return string.Empty;
                }
            }
        }

        public Boolean Readonly { get { return true; } }

#endregion
        public override int GetHelpPageId()
        {
			return 20899;
		}

	    #region IGridItem Members


	    /// <summary>
	    /// These explicit interface members forward to the node's own InternalName and IsValid.
	    /// </summary>
	    string IGridItem.InternalName
	    {
		    get { return InternalName; }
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
