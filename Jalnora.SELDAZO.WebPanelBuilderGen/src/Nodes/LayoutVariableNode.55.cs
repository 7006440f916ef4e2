/*
 * Binds one named slot of a layout definition to a data source and carries that choice into
 * generated output. The source is a plain variable, a knowledge-base attribute or a field of an
 * SDT. Property values live in the base node's property bag, and default-value and visibility
 * callbacks derive them from the parent LayoutContentNode and any enclosing BaseGridNode. At
 * generation time the node rewrites the slot's matching XML and HTML elements, or removes them
 * when an optional slot is excluded. It also adds name mappings to the transformation maps and
 * yields its slot, row-selection and selection-summary variables as needed. Validation checks that
 * the chosen source is fully specified unless an optional slot has been excluded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Helpers.Language;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using System.ComponentModel;
using Artech.Architecture.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	    /// <summary>
	    /// Each VariableDef and ControlDef pairs an id, later passed to GetVariableNameFromId or
	    /// GetControlNameFromId, with a name pattern built from InternalName, such as
	    /// S_{InternalName} for the row-selection variable. The two IconDef keys are the names
	    /// ImageName returns for a slot that will not be shown.
	    /// </summary>
	    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
		[VariableDef("Variable", VariableVisibilityType_Enum.DesignerNode, "{InternalName}", true)]
		[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DesignerNode, "S_{InternalName}", true)]
		[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DesignerNode, "SelectionSummary_{InternalName}", true)]
        [ControlDef("SDTControlName", ControlType_Enum.Auto, ControlVisibilityType_Enum.DesignerNode, "SDTLayoutVariable_{InternalName}", true)]
		[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
        [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	    {

            #region Node Properties
			
			/// <summary>
			/// The caption is built in two steps: a base text chosen by Include and Source, then a
			/// suffix naming the slot. For an included SDT node on SDT Customer with FieldSpecifier
			/// Address.City in slot Main, the result is "Customer.Address.City (Main)". An excluded
			/// node with no slot gives "Not Included (Invisible)".
			/// </summary>
			public override string InternalCaption
			{
				get
				{
					string caption;
					if (Include)
					{
						switch (this.Source)
						{
							case DynamicLayoutVariableSourceEnum.SDT:
								// Falls back to the base caption when there is no SDT reference,
								// its name resolves empty or FieldSpecifier is empty, so a
								// half-configured node still shows a caption.
								if (this.SDT != null && !string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(this.FieldSpecifier))
									caption = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
								else
									caption = base.InternalCaption;
								break;
							case DynamicLayoutVariableSourceEnum.Attribute:
								if (Attribute == null)
									caption = "Attribute";
								else
									caption = Attribute.GetName(this.FormDesignerPart.Model);
								break;
							default:
								caption = this.InternalName;
								break;
						}
					}
					else
					{
						caption = "Not Included";
					}

					// An empty LayoutSlotName means the node is bound to no slot of the layout
					// definition, which is reported as "(Invisible)".
					return string.IsNullOrEmpty(LayoutSlotName) ? caption + " (Invisible)" : caption + " (" + LayoutSlotName + ")";
				}
			}

			/// <summary>
			/// SDT nodes always get the SDT icon. For attribute and variable nodes the "not
			/// included" icons are used when WillBeIncluded is false or when no slot name is set;
			/// both conditions are required for the normal icon.
			/// </summary>
			public override string ImageName
			{
				get
				{
					switch (this.Source)
					{
						case DynamicLayoutVariableSourceEnum.SDT:
							return "SDTVariable";
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (this.WillBeIncluded() && !String.IsNullOrEmpty(this.LayoutSlotName))
							{
								return "Attribute";
							}
							else
							{
								return "NOT_INCLUDED_ATT";
							}
						default:
							if (this.WillBeIncluded() && !String.IsNullOrEmpty(this.LayoutSlotName))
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
            /// Name of the slot in the parent's layout definition. Every lookup below matches it
            /// against the InternalName of the definition's children, so an empty value leaves the
            /// node unbound and all transformations skip it.
            /// </summary>
            [NodePropertyDefinition]
            [ReadOnly(true)]
            [DefaultValue("")]
            public string LayoutSlotName
            {
                get
                {
                    return this.GetPropertyValue<string>("LayoutSlotName");
                }
                set
                {
                    this.SetPropertyValue("LayoutSlotName", value);
                }
            }

            /// <summary>
            /// Only meaningful for optional slots: IsVisibleProperty hides it when the matching
            /// slot definition is mandatory. Mandatory slots are treated as included whatever this
            /// holds, as WillBeIncluded and the transformations show.
            /// </summary>
            [NodePropertyDefinition]
            [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
            [DefaultValue(true)]
            public bool Include
            {
                get
                {
                    return this.GetPropertyValue<bool>("Include");
                }
                set
                {
                    this.SetPropertyValue("Include", value);
                }
            }

            /// <summary>
            /// Its default comes from the "Description" case of GetDefaultValue, and
            /// ApplyTransformation writes it into each matched element's labelCaption.
            /// </summary>
            [NodePropertyDefinition]
            [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
            public string Description
            {
                get
                {
                    return this.GetPropertyValue<string>("Description");
                }
                set
                {
                    this.SetPropertyValue("Description", value);
                }
            }

            /// <summary>
            /// Selects which of the SDT, Variable or Attribute definition properties apply, and
            /// drives nearly every switch in this class. Its default is the parent content node's
            /// DefaultSource.
            /// </summary>
            [NodePropertyDefinition]
            [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
            public DynamicLayoutVariableSourceEnum Source
            {
                get
                {
                    return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
                }
                set
                {
                    this.SetPropertyValue("Source", value);
                }
            }

            /// <summary>
            /// Shown only when the node sits inside a grid. It defaults to true when the related
            /// attribute is part of the primary key of the grid's base transaction.
            /// </summary>
            [NodePropertyDefinition]
            [BaseDesignerNodeDefaultValueResolver("")]
            [Description("Include In Selection Key")]
            public bool SelectedKey
            {
                get
                {
                    return this.GetPropertyValue<bool>("SelectedKey");
                }
                set
                {
                    this.SetPropertyValue("SelectedKey", value);
                }
            }

            /// <summary>
            /// Read-only in the property grid; its value normally comes from GetParentSDTAndLevel
            /// through the "SDT" default, that is, the SDT of the parent content node or of the
            /// enclosing grid.
            /// </summary>
            [NodePropertyDefinition(NotNull=true)]
            [ReadOnly(true)]
            [BaseDesignerNodeVisibleResolver("Source")]
            [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
            [Category("SDT Definition")]
            [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
            public KBObjectReference SDT
            {
                get
                {
                    return this.GetPropertyValue<KBObjectReference>("SDT");
                }
                set
                {
                    this.SetPropertyValue("SDT", value);
                }
            }

            /// <summary>
            /// Short field name. FieldSpecifier derives its default from it by prefixing the
            /// current SDT level path.
            /// </summary>
            [NodePropertyDefinition(NotNull=true)]
            [BaseDesignerNodeVisibleResolver("Source")]
            [Category("SDT Definition")]
            public string Field
            {
                get
                {
                    return this.GetPropertyValue<string>("Field");
                }
                set
                {
                    this.SetPropertyValue("Field", value);
                }
            }

            /// <summary>
            /// Dotted path to the field within the SDT. With a grid level path of Items and Field
            /// Price, the default is "Items.Price"; with no level path it is just the Field value.
            /// </summary>
            [NodePropertyDefinition(NotNull = true)]
            [ReadOnly(true)]
            [BaseDesignerNodeVisibleResolver("Source")]
            [BaseDesignerNodeDefaultValueResolver("Field")]
            [Category("SDT Definition")]
            public string FieldSpecifier
            {
                get
                {
                    return this.GetPropertyValue<string>("FieldSpecifier");
                }
                set
                {
                    this.SetPropertyValue("FieldSpecifier", value);
                }
            }

            /// <summary>
            /// Either a domain or an attribute reference. Validation requires it for Variable
            /// sources, and DefineVariableBasedOnBasedOnReference reads BasedOn.BasedOn without a
            /// null check.
            /// </summary>
            [NodePropertyDefinition]
            [BaseDesignerNodeVisibleResolver("Source")]
            [Category("Variable Definition")]
            public BasedOnReference BasedOn
            {
                get
                {
                    return this.GetPropertyValue<BasedOnReference>("BasedOn");
                }
                set
                {
                    this.SetPropertyValue("BasedOn", value);
                }
            }

            /// <summary>
            /// Read by ShouldLoadFromAttribute and AppendLoadEventInitializationCode. It only takes
            /// effect when BasedOn refers to an attribute and the grid is not a data provider grid.
            /// </summary>
            [NodePropertyDefinition]
            [BaseDesignerNodeVisibleResolver("Source")]     
            [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
            [Category("Variable Definition")]
            public bool LoadFromAttribute
            {
                get
                {
                    return this.GetPropertyValue<bool>("LoadFromAttribute");
                }
                set
                {
                    this.SetPropertyValue("LoadFromAttribute", value);
                }
            }

            /// <summary>
            /// When set and the grid is a data provider grid, the load code copies the value from
            /// the grid's data provider SDT item.
            /// </summary>
            [NodePropertyDefinition]
            [BaseDesignerNodeVisibleResolver("Source")]     
            [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
            [Category("Variable Definition")]
            public bool LoadFromDataProvider
            {
                get
                {
                    return this.GetPropertyValue<bool>("LoadFromDataProvider");
                }
                set
                {
                    this.SetPropertyValue("LoadFromDataProvider", value);
                }            
            }

            /// <summary>
            /// Used when Source is Attribute: GetAttributeValue writes its name into the layout,
            /// and DataType and ValueExpression resolve it through the model.
            /// </summary>
            [NodePropertyDefinition]
            [BaseDesignerNodeVisibleResolver("Source")]
            [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
            [Category("Attribute Definition")]
            public KBObjectReference Attribute
            {
                get
                {
                    return this.GetPropertyValue<KBObjectReference>("Attribute");
                }
                set
                {
                    this.SetPropertyValue("Attribute", value);
                }
            }
            #endregion

            #region IGridItem
            /// <summary>
            /// This node adds no extra properties to the grid control.
            /// </summary>
            public Dictionary<string, object> GetPropertiesForGridControl()
            {
                return new Dictionary<string, object>();
            }

            /// <summary>
            /// True only when the node is inside a grid that asks for new row selection, its data
            /// type supports selection and the grid reports multiple-row selection.
            /// Short-circuiting means DataType, which resolves the source object, is read only
            /// after the grid checks pass. The three flags from HasMultirrow are discarded.
            /// </summary>
            public bool GenerateRowSelectionVariable
            {
                get
                {
                    BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                    if (gridNode != null && gridNode.ShouldGenerateNewRowSelection() &&
                        !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType))
                    {
                        bool firstFlag, secondFlag, thirdFlag;
                        return gridNode.HasMultirrow(out firstFlag, out secondFlag, out thirdFlag);
                    }

                    return false;
                }
            }

            /// <summary>
            /// Resolves the variable declared with id RowSelectionVariable, whose pattern is
            /// S_{InternalName}.
            /// </summary>
            public string GridRowSelectionVariableName
            {
                get
                {
                    return (string)this.GetVariableNameFromId("RowSelectionVariable");
                }
            }

            public string SelectionSummaryVariableName
            {
                get
                {
                    return (string)this.GetVariableNameFromId("SelectionSummaryVariable");
                }
            }

            #endregion

            #region INodeIsVisibleProperty Members

            /// <summary>
            /// Answers the property grid's question of whether a property should be shown. Each
            /// Source exposes only its own definition properties, and grid-only properties are
            /// hidden outside a grid.
            /// </summary>
            public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
            {
                BaseGridNode gridNode = this.GetParent<BaseGridNode>();

                switch (propertyName)
                {
                    case "VariableName":
                    case "BasedOn":
                        return this.Source == DynamicLayoutVariableSourceEnum.Variable;
                    case "Attribute":
                        return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
                    case "SDT":
                    case "Field":
                    case "FieldSpecifier":
                        return this.Source == DynamicLayoutVariableSourceEnum.SDT;
                    case "Include":
                        // The slot definition is found by matching the definition's children
                        // against LayoutSlotName. Include is shown for optional slots and also
                        // when no matching definition exists.
                        LayoutDefinitionVariableNode defNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
                        return defNode != null ? defNode.Optional : true;
                    case "LoadFromAttribute":
                    case "LoadFromDataProvider":
                        return Source == DynamicLayoutVariableSourceEnum.Variable;                    
                    case "SelectedKey":
                        return gridNode != null;
                    default:
                        return true;
                }
            }

            #endregion

            #region INodeGetDefaultValue Members

            /// <summary>
            /// Returns true when it produced a default in value. Properties not handled here, or
            /// cases left at null, report no default.
            /// </summary>
            public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
            {
                value = null;
                switch (propertyName)
                {
                    case "LoadFromAttribute":
                        {
                            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                            // The boxed bool is never null, so this case always supplies a
                            // default. It is false when there is no enclosing grid or the grid has
                            // no data provider.
                            value = (gridNode != null && gridNode.DataProvider != null);
                            return value != null;
                        }
                    case "LoadFromDataProvider":
                        {
                            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                            value = (gridNode != null && gridNode.DataProvider != null);
                            return value != null;
                        }
                    case "SDT":
                        // Only the SDT reference is needed here; the level path is discarded.
                        value = GetParentSDTAndLevel(this, out string levelSDT);
                        return value != null;
                    case "FieldSpecifier":
                        // Combines the level path of the enclosing grid with Field. Level "Items"
                        // and Field "Price" give "Items.Price", and an empty level gives "Price".
                        string baseXPath = string.Empty;
                        GetParentSDTAndLevel(this, out baseXPath);
                        if (!string.IsNullOrEmpty(baseXPath))
                        {
                            value = string.Concat(baseXPath, ".", this.Field);
                        }
                        else
                        {
                            value = this.Field;
                        }
                        return value != null;
                    // Breaks out of the switch rather than returning, so the final check reports
                    // whether the parent supplied a default source.
                    case "Source":
                        value = (this.Parent as LayoutContentNode).DefaultSource;
                        break;
                    // SDT nodes get no default description: value stays null and the method
                    // returns false.
                    case "Description":
                        if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            value = GetDefaultDescriptionForAttribute(properties);
                        }
                        else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            value = GetDefaultDescriptionForVariable(properties);
                        }
                        break;
                    // Only a positive default is produced. If the attribute is not in the primary
                    // key, value stays null and no default is reported, rather than reporting
                    // false.
                    case "SelectedKey":
                        {
                            LayoutGridNode gridNode = this.GetParent<LayoutGridNode>();
                            Jalnora.Genexus.Common.Objects.Attribute relatedAtt = this.GetRelatedAttribute();
                            if (relatedAtt != null && gridNode != null && gridNode.BaseTrn != null)
                            {
                                Transaction trn = gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
                                // Primary key attributes are matched by name against the related
                                // attribute.
                                if (((TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
                                {
                                    value = true;
                                }
                            }
                            return value != null;
                        }
                }

                // Cases that break out of the switch report success only when they produced a
                // value, as do cases that return early.
                return value != null;

            }

            /// <summary>
            /// Finds the attribute the node is tied to: the chosen attribute for Attribute sources,
            /// or the BasedOn attribute for variables. Domain-based variables and SDT sources give
            /// null.
            /// </summary>
            private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
            {
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
                            return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                        return null;
                    default:
                        return null;
                }
            }

            /// <summary>
            /// Reads from the supplied property bag rather than this node's own getters. Uses the
            /// attribute's contextual title when one is set, otherwise the singular form of
            /// InternalName.
            /// </summary>
            private object GetDefaultDescriptionForAttribute(Jalnora.Common.Properties.IPropertyBag properties)
			{
				KBObjectReference propAttribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
				if (propAttribute != null)
				{
					return (propAttribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;//Title
				}
				else
				{
					return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));//name
				}
			}

			/// <summary>
			/// For a variable based on an attribute, the attribute's contextual title is used.
			/// Otherwise InternalName is singularised and split at each lowercase-to-uppercase
			/// boundary, so "CustomerName" becomes "Customer Name". Without a name the description
			/// is empty.
			/// </summary>
			private object GetDefaultDescriptionForVariable(Jalnora.Common.Properties.IPropertyBag properties)
			{
				object prop;
				if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
				{
					prop = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;						
				}
				else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				{
					prop = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
				}
				else
				{
					prop = string.Empty;
				}

				return prop;
			}

            #endregion

            #region Validations

            protected override bool InternalValidateData(OutputMessages output)
            {
                return ValidateDataSource(output);
            }

            /// <summary>
            /// Reports at most one error per node and returns false on the first failure. Each
            /// message names the slot and the parent's caption and points the designer at this
            /// node.
            /// </summary>
            private bool ValidateDataSource(OutputMessages output)
            {
                bool shouldValidate = true;
                // An excluded node is validated only when its slot definition exists and is
                // mandatory. An excluded optional slot, or one with no matching definition, passes
                // without checks.
                if (!Include)
                {
                    LayoutDefinitionVariableNode layoutNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
                    shouldValidate = layoutNode != null && !layoutNode.Optional;
                }

                if (!shouldValidate)
                {
                    return true;
                }

                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (this.Attribute == null)
                        {
                            output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                            return false;
                        }
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        if (this.BasedOn == null)
                        {
                            output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                            return false;
                        }
                        // The name must be one or more letters, digits or underscores, so an empty
                        // name also fails.
                        if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
                        {                                
                            output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                            return false;
                        }
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        // The SDT reference itself is not checked here; only an empty
                        // FieldSpecifier is reported.
                        if (string.IsNullOrEmpty(FieldSpecifier))
                        {
                            output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                            return false;
                        }
                        break;
                }

                return true;
            }

            #endregion

            #region IDynamicLayoutContentNode members


            /// <summary>
            /// Rewrites the XML layout for this node's slot. When the slot is mandatory or
            /// included, each element matched by the slot's XPath gets its attribute reference,
            /// label caption and, inside a grid, read-only flag and SDT control settings. Otherwise
            /// all matched elements are removed.
            /// </summary>
            public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
			{

				if (!string.IsNullOrEmpty(LayoutSlotName))
				{
					LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

                    if (!varDefinition.Optional || Include)
					{
						IEnumerator xmlobjects = xml.SelectNodes(varDefinition.VariableXpathSearchExpression).GetEnumerator();
						while (xmlobjects.MoveNext())
						{
							XmlNode xmlobjectsCurrent = (XmlNode)xmlobjects.Current;
							// Expects every matched element to already carry an "attribute"
							// attribute. Only labelCaption is created when missing.
							xmlobjectsCurrent.Attributes["attribute"].Value = this.GetAttributeValue();
							XmlAttribute lblCaption = xmlobjectsCurrent.Attributes["labelCaption"];
							if ((lblCaption == null))
							{
								lblCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
								xmlobjectsCurrent.Attributes.Append(lblCaption);
							}
                            lblCaption.Value = this.Description;

							// Parent.Parent being a grid means the node is a grid column. Grid
							// columns are made read-only and use the indexed field path from
							// GetFieldSpecifier.
							if ((this.Parent.Parent is BaseGridNode))
							{
								WebLayoutHelper.SetProperty(xmlobjectsCurrent, "readonly", true.ToString());
							}

							if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
							{
								WebLayoutHelper.SetProperty(xmlobjectsCurrent, "controlName", this.GetControlNameFromId("SDTControlName"));
								if ((this.Parent.Parent is BaseGridNode))
								{
									WebLayoutHelper.SetProperty(xmlobjectsCurrent, "fieldSpecifier", this.GetFieldSpecifier());
								}
								else
								{
									WebLayoutHelper.SetProperty(xmlobjectsCurrent, "fieldSpecifier", this.FieldSpecifier);
								}
							}
						}
					}
					else
					{
						// Matches are collected into a list before any removal so the document is
						// not changed while the node list is still being enumerated.
						IEnumerator xmlobjects = xml.SelectNodes(varDefinition.VariableXpathSearchExpression).GetEnumerator();
						List<XmlNode> toRemove = new List<XmlNode>();
						while (xmlobjects.MoveNext())
						{
							toRemove.Add((XmlNode)xmlobjects.Current);
						}
						foreach (XmlNode toRem in toRemove)
						{
							toRem.ParentNode.RemoveChild(toRem);
						}
					}
				}
			}

			/// <summary>
			/// Does the same for the HTML form, using the slot's HTML XPath, the AttID attribute
			/// and PascalCase property names. No label caption is written here.
			/// </summary>
			public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
			{
				if (!string.IsNullOrEmpty(LayoutSlotName))
				{
					LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

					if (!varDefinition.Optional || Include)
					{
						IEnumerator xmlobjectsEnumerator = htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression).GetEnumerator();
						while (xmlobjectsEnumerator.MoveNext())
						{
							XmlNode xmlobject = (XmlNode)xmlobjectsEnumerator.Current;
							xmlobject.Attributes["AttID"].Value = this.GetAttributeValue();

							if (this.Parent.Parent is BaseGridNode)
							{
								WebLayoutHelper.SetProperty(xmlobject, "ReadOnly", "True");
							}

							if ((Source == DynamicLayoutVariableSourceEnum.SDT))
							{
								WebLayoutHelper.SetProperty(xmlobject, "ControlName", this.GetControlNameFromId("SDTControlName"));
								if (this.Parent.Parent is BaseGridNode)
								{
									WebLayoutHelper.SetProperty(xmlobject, "FieldSpecifier", this.GetFieldSpecifier());
								}
								else
								{
									WebLayoutHelper.SetProperty(xmlobject, "FieldSpecifier", this.FieldSpecifier);
								}
							}
						}
					}
					else
					{
						List<XmlNode> xmlobjects = new List<XmlNode>();
						IEnumerator xmlobjectsEnumerator = htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression).GetEnumerator();
						while (xmlobjectsEnumerator.MoveNext())
						{
							xmlobjects.Add((XmlNode)xmlobjectsEnumerator.Current);
						}
						foreach (XmlNode xmlobject in xmlobjects)
						{
							xmlobject.ParentNode.RemoveChild(xmlobject);
						}
					}
				}
			}

			/// <summary>
			/// Builds the reference written into the layout. An attribute gives its bare name, a
			/// variable gives "&amp;" plus its generated name, such as "&amp;Price", and an SDT
			/// node gives "&amp;" plus the SDT variable of its parent grid or content node. Any
			/// other Source throws.
			/// </summary>
			private string GetAttributeValue()
			{
				string ret;
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						ret = Attribute.GetName(this.FormDesignerPart.Model);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						ret = string.Concat("&", GetVariableSDT(CommonHelpers.GetParentSDTNode(this)));
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						ret = string.Concat("&", this.GetVariableNameFromId("Variable"));
						break;
					default:
						throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
				}
				return ret;
			}
			#endregion

			/// <summary>
			/// A grid supplies its grid SDT variable; any other node is treated as a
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

			#region IDynamicLayoutContentNode Members

			/// <summary>
			/// Records how the slot definition's placeholder variable maps to this node's
			/// expression. Keys always come from the definition node's Variable name, not this
			/// node's. Dictionary.Add throws if the same key was already added by another node.
			/// </summary>
			public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
			{
				if (!string.IsNullOrEmpty(this.LayoutSlotName))
				{
					LayoutDefinitionVariableNode varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

					if (!varDefinition.Optional || this.Include)
					{
						if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							variableNameMap.Add(string.Concat("&", varDefinition.GetVariableNameFromId("Variable")), this.GetAttributeValue());
						}
						else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							BaseDesignerNode parentGricNode = CommonHelpers.GetParentSDTNode(this);
							string parentSDTVariable = string.Concat("&", this.GetVariableSDT(parentGricNode));
							if(this.Parent.Parent is BaseGridNode){
								// Inside a grid the field is reached through the current row: with
								// grid variable GridSdt and FieldSpecifier Price the value is
								// "&GridSdt.CurrentItem.Price". Outside a grid it is
								// "&GridSdt.Price".
								variableNameMap.Add(string.Concat("&", varDefinition.GetVariableNameFromId("Variable")), string.Concat(parentSDTVariable, ".CurrentItem.", this.FieldSpecifier));
							}
							else 
								variableNameMap.Add(string.Concat("&", varDefinition.GetVariableNameFromId("Variable")), string.Concat(parentSDTVariable, ".", this.FieldSpecifier));
							// SDT slots also map the placeholder variable to this node's SDT
							// control name so the layout can refer to it as a control.
							varAsControlNameMap.Add(string.Concat("&", varDefinition.GetVariableNameFromId("Variable")), this.GetControlNameFromId("SDTControlName"));
						}
					}
				}
			}

			#endregion

			#region IVariablesGenerator Members
			/// <summary>
			/// Lazy iterator that yields up to three variables, each tagged with the id its name
			/// pattern was declared under. Only Variable sources get a slot variable of their own;
			/// attribute and SDT nodes reuse existing data.
			/// </summary>
			public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
			{
                if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					Variable var = new Variable(varPart);
					this.DefineVariableBasedOnBasedOnReference(var);
					yield return new FormVariable(var, "Variable");
				}


				// The row-selection variable takes its type from the same source as the displayed
				// value, so the selection holds values of that type.
				if (this.GenerateRowSelectionVariable)
				{
					Variable var = new Variable(varPart);
					if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
					}
					else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						this.DefineVariableBasedOnBasedOnReference(var);
					}
					else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						this.DefineVariableBasedOnBasedOnSDTITem(var);
					}
					yield return new FormVariable(var, "RowSelectionVariable");
				}

				BaseGridNode gridNode;

				gridNode = this.GetParent<BaseGridNode>();

				// A selection-summary variable is added only when the enclosing grid lists this
				// node in its summary.
				if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
				{
					Variable selectionSummaryVar = new Variable(varPart);
					if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						selectionSummaryVar.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
					}
					else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						this.DefineVariableBasedOnBasedOnReference(selectionSummaryVar);
					}
					else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						this.DefineVariableBasedOnBasedOnSDTITem(selectionSummaryVar);
					}
					yield return new FormVariable(selectionSummaryVar, "SelectionSummaryVariable");
				}
			}

            #endregion

			#region Helper Methods

			/// <summary>
			/// A domain reference sets the domain; any other kind is treated as an attribute
			/// reference. Requires BasedOn to be non-null.
			/// </summary>
			public void DefineVariableBasedOnBasedOnReference(Variable var)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
				{
					var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
				}
				else
				{
					var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
			}

			/// <summary>
			/// Finds the SDT item addressed by FieldSpecifier and lets the type helper copy its
			/// type onto the variable.
			/// </summary>
			public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
			{
				SDTItem item = CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), this.FieldSpecifier);
				EDBTypeHelper.DefineVariableBasedOnSDTITem(var, item);
			}

			/// <summary>
			/// Fills the node from an inferred data source. The slot definition chooses the
			/// attribute, which sets the name, field, BasedOn and attribute reference; a key
			/// attribute also sets SelectedKey. The grid flags are only ever turned on here, never
			/// cleared.
			/// </summary>
			internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
			{
				bool isKey;
				AbstractAttribute attribute;
				varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out attribute, out isKey);

				if (attribute != null)
				{
					CandidateInternalName = attribute.Name;
					Field = attribute.Name;
					BasedOn = attribute.BasedOn;
					Attribute = new KBObjectReference(attribute.BasedOn.ObjKey);

					if (isKey)
					{
						SelectedKey = true;
					}
				}

				BaseGridNode gridParent = this.GetParent<BaseGridNode>();

				if (gridParent != null)
				{
					if (gridParent.BaseTrn != null)
					{
						LoadFromAttribute = true;
					}
					if (gridParent.DataProvider != null)
					{
						LoadFromDataProvider = true;
					}
				}

			}

			public String GetEffectiveVariableName()
			{
				return VariableName;
			}

            /// <summary>
            /// A node is included when Include is set or its slot definition is mandatory. Unlike
            /// IsVisibleProperty, a missing definition counts as optional here.
            /// </summary>
            private bool WillBeIncluded()
            {
				LayoutDefinitionVariableNode varDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
				return Include || (varDefinition != null && !varDefinition.Optional);
            }
		
			/// <summary>
			/// Finds the SDT this node reads from. A root node gives null, a parent content node
			/// based on an SDT gives that SDT with an empty level, and otherwise the grandparent
			/// grid's SDT and level path are used.
			/// </summary>
			internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
			{
				if (node.Parent == null)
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

				BaseGridNode gridParent = node.Parent.Parent as BaseGridNode;
				levelSDT = gridParent.LevelGridSDT;
				return gridParent.GridSDT;
			}

            /// <summary>
            /// Returns null for a null reference or when the referenced object is not an SDT.
            /// </summary>
            public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
            {
                if (objref != null)
                {
                    KBObject o = objref.GetKBObject(this.FormDesignerPart.Model);
                    if (o != null && o is Jalnora.Genexus.Common.Objects.SDT)
                    {
                        return (Jalnora.Genexus.Common.Objects.SDT)o;
                    }
                }
                return null;
            }

			/// <summary>
			/// Turns FieldSpecifier into a path that indexes the first element of each collection
			/// level. For "Lines.Price" with a non-collection root and a collection level Lines,
			/// step 0 appends "Lines", then step 1 appends ".Item(0).Price", giving
			/// "Lines.Item(0).Price".
			/// </summary>
			private string GetFieldSpecifier()
			{
				Jalnora.Genexus.Common.Objects.SDT sdt = this.GetSDTFromReference(this.SDT);
				SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();

				string[] fieldName = this.FieldSpecifier.Split(new char[] { '.' });

				StringBuilder fieldSpecifier = new StringBuilder();

				int lastIndex = 0;
				ISDTStructureItem structure = structurePart.Root;

				for (int i = 0; i < fieldName.Length && structure is SDTLevel; i++)
				{
					SDTLevel level = structure as SDTLevel;
					string field = fieldName[i];

					if (i > 0)
						fieldSpecifier.Append(".");

					if (level.IsCollection)
					{
						fieldSpecifier.Append(string.Concat("Item(0).", field));
					}
					else
					{
						fieldSpecifier.Append(field);
					}

					// Items are matched without regard to case. A missing segment throws, naming
					// the field and the SDT.
					IEnumerable<IStructureItem> items = ((StructureItem<SDTLevelEntity>)level).Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
					if (items.Count() <= 0)
						throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));

					structure = (ISDTStructureItem)items.ElementAt(0);
					lastIndex = i;
				}

				// The path is valid only if every segment was consumed and the last one is a leaf.
				// Stopping early on a leaf, or ending on a level, returns null.
				if (!(structure is SDTLevel) && lastIndex == fieldName.Length - 1)
				{
					return fieldSpecifier.ToString();
				}

				return null;
			}

            public bool IsSelectedKey()
			{
				return this.SelectedKey;
			}
			#endregion

			#region IGridNode Members

			/// <summary>
			/// The grid column always uses the "Attribute_Grid" class.
			/// </summary>
			public ClassType Theme
			{
				get { return new ClassType((Jalnora.Architecture.Common.Objects.KBModel)(this.FormDesignerPart.Model), "Attribute_Grid"); }
			}

			public bool Visible
			{
				get { return true; }
			}

			/// <summary>
			/// The column is shown at every screen size; none of the size settings can be changed
			/// on this node.
			/// </summary>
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

            /// <summary>
            /// These columns never appear in a selected-items grid and supply no selected or key
            /// variable names.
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

            #endregion

			#region IGridAttributeNode Members

			/// <summary>
			/// True only for a variable based on an attribute with LoadFromAttribute set.
			/// </summary>
			public bool ShouldLoadFromAttribute()
			{
				return this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute;
			}

			public String VariableName
			{
				get
				{
					return (string)this.GetVariableNameFromId("Variable");
				}
			}

			/// <summary>
			/// Appends load-event code to the grid. In a data provider grid, a variable named Price
			/// and an item variable named Item give "&amp;Price = &amp;Item.Price". Outside such
			/// grids, an attribute-based variable is assigned from the attribute's name. The second
			/// form prepends a line break instead of appending one.
			/// </summary>
			public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
			{
				if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
				{
					sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
				else if (this.Source != DynamicLayoutVariableSourceEnum.SDT && this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute
					&& this.LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
				{
					KBObjectReference objRef = new KBObjectReference(this.BasedOn.ObjKey);
					sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId("Variable"), objRef.GetName(this.FormDesignerPart.Model));
				}
			}

			/// <summary>
			/// Resolves the value's type from its source: the attribute, the BasedOn object or the
			/// SDT item at FieldSpecifier.
			/// </summary>
			public eDBType DataType
			{
				get
				{
					if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
					}
					else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						return this.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
					}
					else
					{
						return CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier).Type;
					}
				}
			}

			/// <summary>
			/// An SDT value is reachable only inside a grid, through the grid's SDTVariable current
			/// item and the item's name. Outside a grid it is empty.
			/// </summary>
			public string ValueExpression
			{
				get
				{
					if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
					}
					else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						return string.Concat("&", VariableName);
					}
					else
					{
						SDTItem sdtItem = CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
						BaseGridNode gridNode = this.GetParent<BaseGridNode>();
						if (gridNode != null)
						{
							return string.Concat("&", gridNode.GetVariableNameFromId("SDTVariable"), ".CurrentItem.", sdtItem.Name);
						}
						else
						{
							return string.Empty;
						}
					}
				}
			}

			/// <summary>
			/// SDT nodes have no variable or attribute name of their own and return an empty
			/// string.
			/// </summary>
			public string EffectiveVarAttName
			{
				get
				{
					if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
					}
					else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						return VariableName;
					}
					return string.Empty;
				}
			}

			#endregion

			#region IGridItem Members

			/// <summary>
			/// Grid cells built from this node are always read-only.
			/// </summary>
			public bool Readonly
			{
				get { return true; }
			}

			#endregion

			#region IGridVariableNode Members

			string IGridItem.InternalName
			{
				get { return this.InternalName; }
			}

			#endregion

			#region INodesPropertyDefinitions Members

            #region Properties Help
            /// <summary>
            /// Fixed id of the help page shown for this node's properties.
            /// </summary>
            public override int GetHelpPageId()
            {
                return 20899;
            }
            #endregion

            #endregion

            /// <summary>
            /// The explicit interface member forwards to the base node's IsValid.
            /// </summary>
            bool IValidateNode.IsValid()
            {
                return this.IsValid();
            }
        }


}
