/*
 * Represents one slot of a dynamic layout in a form designer, filled from a variable, an attribute
 * or a field of an SDT depending on Source. Every property lives in the base node's property bag,
 * and visibility and default-value callbacks show only the properties of the chosen source and
 * derive defaults from the parent LayoutContentNode and any enclosing BaseGridNode. At generation,
 * AddControlsToTransformationMap maps the layout definition's placeholder variable to this node's
 * value expression. ApplyTransformation and ApplyTransformationToHtmlForm rewrite or remove the
 * slot's controls in the layout XML and the HTML form, and GetVariables yields the variables the
 * slot needs. Several members find the slot's definition by matching a child's InternalName of the
 * parent's layout definition against LayoutSlotName and casting the result to
 * LayoutDefinitionVariableNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Definitions;
using LanviRa.Resources;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Parts.SDT;
using System.Xml;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Text.RegularExpressions;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.HTML;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common;
using System.Diagnostics.CodeAnalysis;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node with the designer: the caption comes from LayoutSlotName and
    /// InternalName, the icon from Source and Include, and two extra icons mark excluded slots. It
    /// also declares three in-memory variables and one SDT control whose name patterns contain
    /// {InternalName}, for example "SelectionSummary_{InternalName}" and
    /// "SDTLayoutVariable_{InternalName}". Their generated names follow InternalName, and later
    /// code fetches them by the ids "Variable", "SelectionSummaryVariable", "RowSelectionVariable"
    /// and "SDTControlName".
    /// </summary>
    [NodeDefinition("LayoutVariableNode",
                    CaptionProperties = "LayoutSlotName:InternalName",
                    ImageProperties = "Source:Include",
                    ImageListType = typeof(LanviRa.Resources.Icons), 
                    ImageListName = "Variable",
                    InternalNameVisible = true)]
    [IconDef("NOT_INCLUDED_VAR", ListType = typeof(LanviRa.Resources.Icons), ListName = "InvisibleVar")]
    [IconDef("NOT_INCLUDED_ATT", ListType = typeof(LanviRa.Resources.Icons), ListName = "InvisibleAtt")]
    [VariableDef("Variable", UserDefinedPattern = "{InternalName}", VariableVisibility = VariableVisibilityType_Enum.InMemory, GeneratedDependsOnInternalName = true)]
    [VariableDef("SelectionSummaryVariable", UserDefinedPattern = "SelectionSummary_{InternalName}", VariableVisibility = VariableVisibilityType_Enum.InMemory, GeneratedDependsOnInternalName = true)]
    [VariableDef("RowSelectionVariable", UserDefinedPattern = "S_{InternalName}", VariableVisibility = VariableVisibilityType_Enum.InMemory, GeneratedDependsOnInternalName = true)]
    [ControlDef("SDTControlName", ControlType = ControlType_Enum.SDT, ControlVisibility = ControlVisibilityType_Enum.InMemory, ControlNamePatternBase = "SDTLayoutVariable_{InternalName}", ControlNamePatternDependsOnInternalName = true)]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        #region Properties

        // Builds the tree caption in two steps: first a base text chosen by Include and Source,
        // then a suffix naming the slot. For example, an included SDT node with SDT "Customer",
        // FieldSpecifier "Address.City" and slot "Main" reads "Customer.Address.City (Main)". An
        // excluded node in slot "Main" reads "Not Included (Main)".
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                string final;

                // An excluded node shows "Not Included" whatever its source, so the
                // source-specific text below is only computed for included nodes.
                if (!Include)
                {
                    final = "Not Included";
                }
                else
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            // Without an attribute reference yet, the generic word "Attribute"
                            // stands in so the caption is never empty.
                            if (Attribute != null)
                            {
                                final = Attribute.GetName(FormDesignerPart.Model);
                            }
                            else
                            {
                                final = "Attribute";
                            }
                            break;

                        case DynamicLayoutVariableSourceEnum.SDT:
                            // The dotted form needs both a named SDT and a field path; if either
                            // is missing the caption falls back to the base node's caption.
                            if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
                            {
                                final = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                            }
                            else
                            {
                                final = base.InternalCaption;
                            }
                            break;

                        default:
                            // Variable-sourced nodes, and any other source value, use the node's
                            // InternalName.
                            final = InternalName;
                            break;
                    }
                }

                // An empty slot name means the node is not placed in the layout, which the caption
                // marks with " (Invisible)" instead of a slot name.
                if (string.IsNullOrEmpty(LayoutSlotName))
                {
                    return final + " (Invisible)";
                }
                return final + " (" + LayoutSlotName + ")";
            }
        }

        // Picks one of the icon names declared on the class. Attribute and variable sources switch
        // to the greyed "not included" icon when the node has no slot or will not be included. SDT
        // nodes always use "SDTVariable".
        public override string ImageName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        // Short-circuit order matters: WillBeIncluded, which looks up the slot
                        // definition, runs only when LayoutSlotName is non-empty.
                        if (string.IsNullOrEmpty(LayoutSlotName) || !WillBeIncluded())
                        {
                            return "NOT_INCLUDED_ATT";
                        }
                        return "Attribute";

                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";

                    default:
                        if (string.IsNullOrEmpty(LayoutSlotName) || !WillBeIncluded())
                        {
                            return "NOT_INCLUDED_VAR";
                        }
                        return "Variable";
                }
            }
        }
        #endregion

        #region Node Properties

        // Name of the slot in the layout definition that this node fills, matched against
        // definition children's InternalName. It is empty by default and read-only in the property
        // grid. When it is empty, the transformation methods do nothing and the caption shows "
        // (Invisible)".
        [NodePropertyDefinition]
        [DefaultValue("")]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetPropertyValue<string>("LayoutSlotName");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("LayoutSlotName", value);
            }
        }

        // Whether an optional slot is filled; true by default. IsVisibleProperty shows it only
        // when the slot definition is optional or cannot be found. For a required slot,
        // WillBeIncluded and ValidateDataSource treat the node as included even when this is
        // false.
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public bool Include
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetPropertyValue<bool>("Include");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("Include", value);
            }
        }

        // Label text written to the control's labelCaption by ApplyTransformation. The default
        // comes from GetDefaultValue, derived from the attribute title or the internal name.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetPropertyValue<string>("Description");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("Description", value);
            }
        }

        // Selects which property group (Variable, Attribute or SDT) drives captions, icons,
        // validation, value expressions and generated variables. The default is read from the
        // parent LayoutContentNode's DefaultSource.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("Source", value);
            }
        }

        // Marks the column as part of the grid's selection key; IsVisibleProperty shows it only
        // inside a BaseGridNode. GetDefaultValue proposes true when the related attribute belongs
        // to the primary key of the grid's base transaction.
        [Description("Include In Selection Key")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool SelectedKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetPropertyValue<bool>("SelectedKey");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("SelectedKey", value);
            }
        }

        #region SDT variables

        // Structured type the field is read from. The default, through GetParentSDTAndLevel, is
        // the parent layout's BasedOnSDT, or otherwise the enclosing grid's SDT.
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT))]
        [Category("SDT Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [ReadOnly(true)]
        public KBObjectReference SDT
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetPropertyValue<KBObjectReference>("SDT");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("SDT", value);
            }
        }

        // Name of the SDT field. GetDefaultValue joins it with the grid's SDT level to build the
        // default FieldSpecifier.
        [Category("SDT Definition")]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        public string Field
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetPropertyValue<string>("Field");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("Field", value);
            }
        }

        // Dotted path from the SDT root to the field; for example, grid level "Lines" and Field
        // "Amount" give "Lines.Amount". Outside a grid it is written as is. Inside a grid,
        // GetFieldSpecifier rewrites it with collection indexes.
        [ReadOnly(true)]
        [Category("SDT Definition")]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        public string FieldSpecifier
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetPropertyValue<string>("FieldSpecifier");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("FieldSpecifier", value);
            }
        }
        #endregion

        #region Variable node

        // Domain or attribute that the generated variable takes its type from, applied by
        // DefineVariableBasedOnBasedOnReference.
        [Category("Variable Definition")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        public BasedOnReference BasedOn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetPropertyValue<BasedOnReference>("BasedOn");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("BasedOn", value);
            }
        }


        // When set and BasedOn points to an attribute, the grid load event assigns the attribute's
        // value to the variable. It is defaulted on when the enclosing grid has a base
        // transaction.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Variable Definition")]
        public bool LoadFromAttribute
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetPropertyValue<bool>("LoadFromAttribute");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("LoadFromAttribute", value);
            }
        }

        // When set inside a data-provider grid, the load event copies the value from the data
        // provider's current item. It is defaulted on when the enclosing grid has a data provider.
        [Category("Variable Definition")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool LoadFromDataProvider
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetPropertyValue<bool>("LoadFromDataProvider");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("LoadFromDataProvider", value);
            }
        }
        #endregion

        #region Attribute node

        // Attribute shown by an attribute-sourced node; its name becomes the control's bound
        // expression.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [Category("Attribute Definition")]
        public KBObjectReference Attribute
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return base.GetPropertyValue<KBObjectReference>("Attribute");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("Attribute", value);
            }
        }

        #endregion

        #endregion

        #region INodeIsVisibleProperty Members

        // Property-grid callback that hides the properties of the sources not currently selected.
        // Names it does not list, and "Description", are always visible.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "VariableName":
                case "LoadFromAttribute":
                case "LoadFromDataProvider":
                case "BasedOn":
                    // VariableName has no property of its own here, yet it is grouped with the
                    // variable-only properties so it shows only for the Variable source.
                    return Source == DynamicLayoutVariableSourceEnum.Variable;
                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;
                case "SDT":
                case "Field":
                case "FieldSpecifier":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;
                case "Include":
                    {
                        // Looks up this node's slot definition among the layout definition's
                        // children by internal name, taking the first match.
                        LayoutDefinitionVariableNode variableNode = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.Where(n => n.InternalName == this.LayoutSlotName).FirstOrDefault() as LayoutDefinitionVariableNode;

                        // Include can be edited only for optional slots; if no definition matches
                        // the slot name, the property is still shown.
                        if (variableNode == null)
                            return true;
                        else
                            return variableNode.Optional;
                    }
                case "Description":
                    return true;
                case "SelectedKey":
                    {
                        // SelectedKey only has meaning for rows of a grid, so it is shown only
                        // when some ancestor is a BaseGridNode.
                        BaseGridNode gridNode = this.GetParent<BaseGridNode>();

                        return (gridNode != null);
                    }
                default:
                    return true;
            }
        }

        #endregion

        // Always returns a new, empty dictionary, so this node adds no extra properties to the
        // grid control.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            return properties;
        }

        #region Implementation of IGridItem

        // Builds a new class type for "Attribute_Grid" on every read, using the designer model.
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
            }
        }

        // The IGridItem members below report the item as visible and shown at every screen size;
        // none of them reads node state.
        public bool Visible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return true;
            }
        }

        // Explicit implementation so IGridItem callers get the base node's InternalName.
        string IGridItem.InternalName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.InternalName;
            }
        }

        public bool ShowInExtraSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return true; }
        }

        public bool ShowInSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return true;
            }
        }

        public bool ShowInMedium
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return true;
            }
        }

        public bool ShowInLarge
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return true;
            }
        }

        #endregion

        // This node never appears in the selected-items grid, and has no selected or key variable
        // names, so those members return false or null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldShowInSelectedGrid()
        {
            return false;
        }

        public string SelectedVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        public string GridKeyVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return null; }
        }

        // True only when BasedOn is set, refers to an attribute and LoadFromAttribute is on; a
        // null BasedOn yields false instead of being dereferenced.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldLoadFromAttribute()
        {
            return this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute;
        }

        // Resolves the generated name of the variable declared with id "Variable", whose pattern
        // is based on InternalName.
        public string VariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetVariableNameFromId("Variable");
            }
        }

        // A node counts as included either because Include is set or because its slot is required,
        // so a required slot is filled even with Include cleared. Because of short-circuit
        // evaluation, the slot definition is looked up only when Include is false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WillBeIncluded()
        {
            return this.Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.Where(n => n.InternalName == this.LayoutSlotName).FirstOrDefault()).Optional;
        }

        // Returns the SDT that supplies this node's data, and through levelSDT the level path
        // inside it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent != null)
            {
                // A layout based directly on an SDT takes precedence and has no level path, so
                // levelSDT is empty.
                LayoutContentNode layoutDefNode = node.Parent as LayoutContentNode;
                if (layoutDefNode.BasedOnSDT != null)
                {
                    levelSDT = string.Empty;
                    return layoutDefNode.BasedOnSDT;
                }

                // Otherwise the grandparent is taken as the grid, which supplies both its SDT and
                // the level within it that the grid iterates.
                BaseGridNode grid = node.Parent.Parent as BaseGridNode;
                levelSDT = grid.LevelGridSDT;
                return grid.GridSDT;
            }

            // A node without a parent has no SDT source: it returns null with an empty level.
            levelSDT = string.Empty;
            return null;
        }

        // Resolves the reference against the designer model and returns it only if it is an SDT; a
        // null reference, a missing object or an object of another type all give null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref != null)
            {
                KBObject kbObject = objref.GetKBObject(this.FormDesignerPart.Model);

                if ((kbObject != null) && (kbObject is Jalnora.Genexus.Common.Objects.SDT))
                    return kbObject as Jalnora.Genexus.Common.Objects.SDT;
            }
            return null;
        }

        // Turns FieldSpecifier into an access path usable inside a grid row by walking the SDT
        // structure from its root, one dotted segment at a time. "Item(0)." is inserted before a
        // segment whenever the level it is looked up in is a collection. It returns null when the
        // path ends on a level rather than an item, or when an item is reached before all segments
        // are used.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetFieldSpecifier()
        {
            string[] attributes;
            System.Text.StringBuilder fieldSpecifierBuilder;

            Jalnora.Genexus.Common.Objects.SDT outermostSDT = GetSDTFromReference(this.SDT);

            SDTStructurePart structure = outermostSDT.Parts.Get<SDTStructurePart>();

            // Each dot-separated segment is one step down the structure; "Lines.Amount" yields the
            // segments "Lines" and "Amount".
            attributes = FieldSpecifier.Split(new char[] { '.' });

            fieldSpecifierBuilder = new System.Text.StringBuilder();

            // lastIndexAttributeFound records the last segment that matched; the end check
            // compares it with the segment count to detect a walk that stopped early.
            int lastIndexAttributeFound = 0;
            ISDTStructureItem commonItem = structure.Root;
            int i = 0;

            // Worked example, with "Lines" a collection level under a non-collection root and
            // "Amount" an item. Step 0 appends "Lines" and moves into the Lines level. Step 1
            // appends "." and then "Item(0).Amount", because Lines is a collection. Both segments
            // matched and the walk ends on an item, so the result is "Lines.Item(0).Amount".
            while (i < attributes.Length)
            {
                if (commonItem is SDTLevel)
                {
                    SDTLevel commonLevel = (SDTLevel)commonItem;
                    String attribute = attributes[i];

                    // Segments after the first are joined with a dot.
                    if (i > 0)
                    {
                        fieldSpecifierBuilder.Append(".");
                    }

                    if (commonLevel.IsCollection)
                    {
                        fieldSpecifierBuilder.Append("Item(0)." + attribute);
                    }
                    else
                    {
                        fieldSpecifierBuilder.Append(attribute);
                    }

                    // Names are compared case-insensitively by lowering both sides, so "amount"
                    // matches an item named "Amount".
                    var commonItems = commonLevel.Items.Where(it => it.Name.ToLowerInvariant() == attribute.ToLowerInvariant());

                    if (commonItems.Count() > 0)
                    {
                        commonItem = commonItems.ElementAt(0) as ISDTStructureItem;
                    }
                    else
                    {
                        // A segment with no matching item in the current level stops generation
                        // with a designer exception that names the segment and the SDT.
                        throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, attribute, outermostSDT.Name));
                    }

                    lastIndexAttributeFound = i;
                }
                else
                {
                    // Reaching an item (a leaf) before all segments are used ends the walk, and
                    // the end check then returns null.
                    break;
                }
                i++;
            }

            // A path that ends on a level names a whole sub-structure rather than a field, so
            // there is nothing to bind and null is returned.
            if (commonItem is SDTLevel)
            {
                return null;
            }
            else if (lastIndexAttributeFound == attributes.Length - 1)
                return fieldSpecifierBuilder.ToString();

            // Reached when an item was hit before the last segment, for example "Name.X" where
            // "Name" is an item: lastIndexAttributeFound is 0, not 1.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        // A row-selection variable is needed only inside a grid that asks for new row selection,
        // whose rows support multiple selection, and only when this column's data type supports
        // selection.
        public bool GenerateRowSelectionVariable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseGridNode gridNode = GetParent<BaseGridNode>();
                // DataType is evaluated last, so it is not resolved when there is no grid or the
                // grid does not request row selection.
                if (gridNode != null && gridNode.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType))
                {
                    bool hasMultirrow, hasScroll, hasPagination;
                    // Only the result of HasMultirrow is used; its three out flags are discarded.
                    return gridNode.HasMultirrow(out hasMultirrow, out hasScroll, out hasPagination);

                }
                return false;
            }
        }

        // Generated name for the "RowSelectionVariable" definition (pattern "S_{InternalName}").
        public string GridRowSelectionVariableName
        {
            get
            {
                return this.GetVariableNameFromId("RowSelectionVariable");
            }
        }

        // Generated name for the "SelectionSummaryVariable" definition (pattern
        // "SelectionSummary_{InternalName}").
        public string SelectionSummaryVariableName
        {
            get
            {
                return this.GetVariableNameFromId("SelectionSummaryVariable");
            }
        }

        #region Implementation of IGridAttributeNode

        // Appends, at most, one assignment to the grid's load event code. The data-provider case
        // takes precedence; the attribute case runs only for grids that are not data-provider
        // grids.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
            {
                // The variable name serves both as the target and as the field of the data
                // provider item. For example, variable "Price" and item variable "GridItem" give
                // "&Price = &GridItem.Price", followed by a line break.
                sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
            }
            else if (Source != DynamicLayoutVariableSourceEnum.SDT && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
            {
                // The BasedOn object key is wrapped in a reference so its attribute name can be
                // resolved in the model.
                KBObjectReference attref = new KBObjectReference(this.BasedOn.ObjKey);
                // Unlike the data-provider case, this assignment starts with a line break and has
                // none at its end, for example "\r\n&Price = ProductPrice".
                sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId("Variable"), attref.GetName(FormDesignerPart.Model));
            }
        }

        // Data type of the column, taken from the source. For an attribute it is the attribute's
        // type, for a variable the type of the BasedOn typed object, and for an SDT the type of
        // the item that FieldSpecifier reaches.
        public eDBType DataType
        {
            get
            {
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    return attribute.Type;
                }
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    ITypedObject typedObject = (ITypedObject)this.BasedOn.GetTypedObject(FormDesignerPart.Model);

                    return typedObject.Type;
                }
                else
                {
                    SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);

                    return sdtItem.Type;
                }
            }
        }

        // Expression that reads the column's current value in generated code: the attribute name,
        // "&" plus the variable name, or, for an SDT inside a grid, the grid's SDT variable
        // followed by ".CurrentItem." and the item name. An SDT node outside a grid yields an
        // empty string.
        public string ValueExpression
        {
            get
            {
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                }
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return "&" + this.VariableName;
                }
                else
                {
                    // The item name used below is the last item reached by FieldSpecifier, not the
                    // full dotted path.
                    SDTItem sdtItem = ((SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier));
                    BaseGridNode gridNode = GetParent<BaseGridNode>();

                    if (gridNode != null)
                    {
                        return "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
                    }
                }

                return string.Empty;
            }
        }

        // Plain name of the bound attribute or variable, with no "&" prefix for variables; SDT and
        // other sources give an empty string.
        public string EffectiveVarAttName
        {
            get
            {
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                }
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return this.VariableName;
                }

                return string.Empty;
            }
        }

        // The column is always reported as read-only to grid generation.
        public bool Readonly
        {
            get { return true; }
        }

        #endregion

        #region Import/Edit

        // Returns a fixed help page id for this node type.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 20899;
        }

        #endregion

        #region Private methods

        // Checks that the chosen source is fully specified. It reports only the first problem
        // found, as an error placed on this node that names the slot and the parent's caption, and
        // returns false. An excluded node in an optional slot skips the checks and passes.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateDataSource(OutputMessages output)
        {
            bool shouldValidate = true;

            // An excluded node is still validated when its slot is required, matching
            // WillBeIncluded.
            if (!Include)
            {
                LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.Where(n => n.InternalName == this.LayoutSlotName).FirstOrDefault();
                shouldValidate = !varDefinition.Optional;
            }

            if (shouldValidate)
            {
                DynamicLayoutVariableSourceEnum variableStatus = Source;
                switch (variableStatus)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (Attribute == null)
                        {
                            output.Add(new OutputError(
                                (string)string.Format(Messages.LayoutNodeMustSpecifyAttribute,
                                        this.LayoutSlotName,
                                        (Parent as LayoutContentNode).InternalCaption),
                                        MessageLevel.Error,
                                        new FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        if (BasedOn == null)
                        {
                            output.Add(new OutputError(
                                (string)string.Format(Messages.LayoutNodeMustSpecifyBasedOn,
                                        this.LayoutSlotName,
                                        (Parent as LayoutContentNode).InternalCaption),
                                        MessageLevel.Error,
                                        new FormDesignerPosition(this)));
                            return false;
                        }
                        // Generated variable names may contain only ASCII letters, digits and
                        // underscores, with at least one character: "Total_2" passes, while
                        // "Total-2" or "Total 2" fails.
                        if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
                        {
                            output.Add(new OutputError(
                                (string)string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers,
                                        this.LayoutSlotName,
                                        (Parent as LayoutContentNode).InternalCaption),
                                        MessageLevel.Error,
                                        new FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        // An SDT source needs a field path; a missing SDT reference itself is not
                        // checked here.
                        if (string.IsNullOrEmpty(FieldSpecifier))
                        {
                            output.Add(new OutputError(
                                (string)string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier,
                                        this.LayoutSlotName,
                                        (Parent as LayoutContentNode).InternalCaption),
                                        MessageLevel.Error,
                                        new FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                }
            }
            return true;
        }

        #endregion

        #region IValidateNode Members

        // Explicit interface member that forwards to the node's own IsValid.
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IValidateNode.IsValid()
        {
            return this.IsValid();
        }

        #region Private methods

        // Hooks the source checks into the base node's data validation.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            return ValidateDataSource(output);
        }

        #endregion

        #endregion

        #region IInteroperableWithTransformationMapBasedForm Members

        // Updates the layout XML controls found by the slot definition's XPath so they bind to
        // this node's data. Nodes without a slot are skipped, and an excluded node in an optional
        // slot has its controls deleted instead.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
            {
                return;
            }

            // The slot definition is found by internal name, as in the other members.
            LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.Where(n => n.InternalName == this.LayoutSlotName).FirstOrDefault();

            //If the layout slot is marked as optional and the LayoutVariableNode is not included, its controls are removed
            if (varDefinition.Optional && !Include)
            {
                //It is going to get all the controls that need to be removed and store it in nodesToRemove 
                List<XmlNode> nodesToRemove = new List<XmlNode>();
                foreach (XmlNode nodeToRemove in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                {
                    nodesToRemove.Add(nodeToRemove);
                }

                // Removing only after collecting keeps the deletions from changing the XPath
                // result while it is still being enumerated.
                foreach (XmlNode node in nodesToRemove)
                {
                    node.ParentNode.RemoveChild(node);
                }

                // Returning here leaves nothing to bind, since the matched controls are gone.
                return;
            }

            // Each matched control gets the bound expression, a caption, read-only state inside
            // grids and, for SDT sources, the SDT control name and field path.
            foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
            {
                XmlAttributeCollection xmlAttributes = node.Attributes;

                // The "attribute" XML attribute receives the bound expression, such as an
                // attribute name, "&Price" or "&GridSdt".
                xmlAttributes["attribute"].Value = GetAttributeValue();

                // The attribute collection's indexer returns null for an absent attribute, so
                // labelCaption is created on the owner document before its value is set.
                if (xmlAttributes["labelCaption"] == null)
                {
                    XmlAttribute captionAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
                    xmlAttributes.Append(captionAttribute);
                }

                xmlAttributes["labelCaption"].Value = this.Description;

                // Controls in a grid row are made read-only, consistent with the Readonly
                // property.
                if (this.Parent.Parent is BaseGridNode)
                {
                    WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
                }

                if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("SDTControlName"));

                    // Inside a grid the field path needs collection indexes (for example
                    // "Lines.Item(0).Amount"), so it is rebuilt by GetFieldSpecifier; outside a
                    // grid the stored path is used unchanged.
                    if (this.Parent.Parent is BaseGridNode)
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

        // HTML-form counterpart of ApplyTransformation. It uses the definition's HTML XPath and
        // the property names AttID, ReadOnly, ControlName and FieldSpecifier, and sets no caption.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (string.IsNullOrEmpty(LayoutSlotName))
            {
                return;
            }

            // The same slot lookup and optional-exclusion rule apply as for the layout XML.
            LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.Where(n => n.InternalName == this.LayoutSlotName).FirstOrDefault();

            //If the layout slot is marked as optional and the LayoutVariableNode is not included, its controls are removed
            if (varDefinition.Optional && !Include)
            {
                //It is going to get all the controls that need to be removed and store it in nodesToRemove 
                List<XmlNode> nodesToRemove = new List<XmlNode>();
                foreach (XmlNode nodeToRemove in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
                {
                    nodesToRemove.Add(nodeToRemove);
                }

                foreach (XmlNode node in nodesToRemove)
                {
                    node.ParentNode.RemoveChild(node);
                }
                return;
            }

            // Each matched HTML control is rebound in the same order of steps as in
            // ApplyTransformation.
            foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
            {
                // AttID receives the same bound expression that GetAttributeValue builds for the
                // layout XML.
                node.Attributes["AttID"].Value = GetAttributeValue();

                if (this.Parent.Parent is BaseGridNode)
                {
                    WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
                }

                if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    WebLayoutHelper.SetProperty(node, "ControlName", this.GetControlNameFromId("SDTControlName"));

                    if (this.Parent.Parent is BaseGridNode)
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

        // Builds the expression a control binds to: the attribute's name, "&" plus the generated
        // variable name, or "&" plus the SDT variable of the nearest ancestor that provides an
        // SDT. Any other source value throws NotImplementedException.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAttributeValue()
        {
            string attValue;

            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    attValue = Attribute.GetName(FormDesignerPart.Model);
                    break;

                case DynamicLayoutVariableSourceEnum.Variable:
                    attValue = "&" + GetVariableNameFromId("Variable");
                    break;

                case DynamicLayoutVariableSourceEnum.SDT:
                    // For SDT sources the control binds to the whole SDT variable of the grid or
                    // layout; the field is chosen separately through the fieldSpecifier property.
                    BaseDesignerNode sdtNode = CommonHelpers.GetParentSDTNode(this);
                    attValue = "&" + this.GetVariableSDT(sdtNode);
                    break;

                default:
                    throw new NotImplementedException((string)Messages.LayoutVariableSourceNotSupported);
            }

            return attValue;
        }

        // A grid supplies its own grid SDT variable name; any other node is cast to
        // LayoutContentNode and asked for its SDT variable name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
            {
                return ((BaseGridNode)baseDesignerNode).GridSDTVariableName();
            }
            return ((LayoutContentNode)baseDesignerNode).GetSDTVariableName();
        }

        #endregion

        #region IInteroperableWithTransformationMap Members

        // Records, for each placed and included slot, how the layout definition's placeholder
        // variable ("&" plus the definition's generated variable name) is rewritten for this node.
        // Dictionary.Add throws on a key that is already present, so each placeholder can be added
        // only once per map.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.Where(n => n.InternalName == this.LayoutSlotName).FirstOrDefault();

                // Same inclusion rule as WillBeIncluded: required slots are always mapped, and
                // optional ones only when Include is set.
                if (!varDefinition.Optional || Include)
                {
                    DynamicLayoutVariableSourceEnum source = Source;
                    if (source == DynamicLayoutVariableSourceEnum.Variable || source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        // Variable and attribute sources map the placeholder straight to the bound
                        // expression, for example "&Var1" to "&Price" or to "ProductPrice".
                        variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
                    }
                    else if (source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        // SDT sources map the placeholder into the ancestor's SDT variable.
                        BaseDesignerNode node = CommonHelpers.GetParentSDTNode(this);
                        string nodeName = "&" + GetVariableSDT(node);

                        // For example, with placeholder "&Var1", SDT variable "GridSdt" and
                        // FieldSpecifier "Price", a grid row maps to "&GridSdt.CurrentItem.Price"
                        // and a plain layout to "&GridSdt.Price".
                        if (this.Parent.Parent is BaseGridNode)
                        {
                            variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), nodeName + ".CurrentItem." + this.FieldSpecifier);
                        }
                        else
                        {
                            variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), nodeName + "." + this.FieldSpecifier);
                        }
                        // The placeholder is also mapped to this node's SDT control name, so
                        // references to it as a control resolve to that control.
                        varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
                    }
                }
            }
        }

        #endregion

        #region IVariablesGenerator Members

        // Iterator that yields up to three variables, each tagged with the id of its VariableDef
        // on the class; nothing runs until the result is enumerated. The main variable exists only
        // for the Variable source, because attributes and SDT fields need no variable of their
        // own.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Variable loadVar = new Variable(varPart);

                this.DefineVariableBasedOnBasedOnReference(loadVar);

                yield return new FormVariable(loadVar, "Variable");
            }

            // The row-selection variable takes its type from the source: the attribute itself, the
            // BasedOn reference, or the SDT item at FieldSpecifier.
            if (this.GenerateRowSelectionVariable)
            {
                Variable rowSelectionVar = new Variable(varPart);

                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    rowSelectionVar.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    this.DefineVariableBasedOnBasedOnReference(rowSelectionVar);
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    this.DefineVariableBasedOnBasedOnSDTITem(rowSelectionVar);
                }

                yield return new FormVariable(rowSelectionVar, "RowSelectionVariable");

            }

            // The summary variable is only created when an enclosing grid lists this item in its
            // selection summary.
            BaseGridNode parentNode = this.GetParent<BaseGridNode>();

            if (parentNode != null) //If the parent is null it means that the layout node is not inside a grid
            {
                if (parentNode.ContainsGridItemInSummary(this))
                {
                    Variable summaryVar = new Variable(varPart);

                    if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        summaryVar.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                    }
                    else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        this.DefineVariableBasedOnBasedOnReference(summaryVar);
                    }
                    else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        this.DefineVariableBasedOnBasedOnSDTITem(summaryVar);
                    }

                    yield return new FormVariable(summaryVar, "SelectionSummaryVariable");
                }
            }
        }
        #endregion

        #region Define variables based on reference
        // A Domain reference sets the variable's domain; any other kind is loaded as an attribute.
        // A reference to an object of another type leaves the property null through the as cast.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineVariableBasedOnBasedOnReference(Variable var)
        {
            if (BasedOn.BasedOn == BasedOnType.Domain)
            {
                var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            }
            else
            {
                var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
        }
        // Types the variable from the SDT item that FieldSpecifier reaches in this node's SDT.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
        {
            SDTItem sdtitem =
                (SDTItem)
                CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);

            EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtitem);
        }
        #endregion

        /// <summary>
        /// Infers the properties of the node-based on the selected datasource.
        /// </summary>
        /// <param name="pkAtts">Type: List of Abstract Attribute <br />List of attributes corresponding to the primary keys of the selected datasource.</param>
        /// <param name="datt">Type: Abstract Attribute <br />Attribute corresponding to the datasource's description.</param>
        /// <param name="iatt">Type: Abstract Attribute <br />Attribute corresponding to the datasource's image.</param>
        /// <param name="candidateAttributes">Type: List of Abstract Attribute <br />List of candidate attributes of the selected datasource.</param>        
        /// <param name="varDefinition">Type: LayoutDefinitionVariableNode <br />Node representing the variable in the layout's definition.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            // The slot definition decides which datasource attribute fits the slot and whether it
            // matched as a key.
            AbstractAttribute attribute;
            bool matches;
            varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out attribute, out matches);
            // With a chosen attribute, its name becomes both the candidate internal name and
            // Field, and its BasedOn drives both BasedOn and the Attribute reference.
            if (attribute != null)
            {
                this.CandidateInternalName = attribute.Name;
                this.Field = attribute.Name;
                this.BasedOn = attribute.BasedOn;
                this.Attribute = new KBObjectReference(attribute.BasedOn.ObjKey);
                // SelectedKey is only ever switched on here, never cleared.
                if (matches)
                {
                    this.SelectedKey = true;
                }
            }

            // Inside a grid, the load flags are turned on to match what the grid provides (a base
            // transaction or a data provider); they are never turned off here.
            var parent = GetParent<BaseGridNode>();
            if (parent != null)
            {
                if (parent.BaseTrn != null)
                {
                    this.LoadFromAttribute = true;
                }
                if (parent.DataProvider != null)
                {
                    this.LoadFromDataProvider = true;
                }
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetEffectiveVariableName()
        {
            return this.VariableName;
        }

        #region INodeGetDefaultValue impl

        // Supplies default values for the property bag by property name, putting the value in the
        // out parameter and returning a flag with it. Each case computes its value from the parent
        // layout, the enclosing grid or the other properties in the bag.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;
            string levelSDT;
            BaseGridNode gridParent;

            switch (propertyName)
            {
                case "SDT":
                    // The SDT default is reported only when GetParentSDTAndLevel finds one.
                    value = GetParentSDTAndLevel(this, out levelSDT);
                    return (value != null);

                case "LoadFromAttribute":
                    // The default is true only inside a grid that has a base transaction.
                    gridParent = this.GetParent<BaseGridNode>();
                    value = (gridParent != null && (gridParent.BaseTrn != null));
                    // The boxed bool is never null, so this case always reports a default, true
                    // only when the grid has a base transaction.
                    return (value != null);

                case "LoadFromDataProvider":
                    gridParent = this.GetParent<BaseGridNode>();
                    // The data-provider flag follows the same pattern, defaulting to true only
                    // when the grid has a data provider; the boxed bool makes the case report a
                    // value every time.
                    value = (gridParent != null && (gridParent.DataProvider != null));
                    return (value != null);

                // The default path prefixes Field with the grid's SDT level, for example "Lines"
                // and "Amount" give "Lines.Amount"; with no level it is Field alone.
                case "FieldSpecifier":
                    levelSDT = string.Empty;
                    GetParentSDTAndLevel(this, out levelSDT);

                    if (!string.IsNullOrEmpty(levelSDT))
                    {
                        value = levelSDT + "." + this.Field;
                    }
                    else
                    {
                        value = this.Field;
                    }
                    // This reports false only when there is no level and Field is null.
                    return (value != null);

                case "Source":
                    value = (Parent as LayoutContentNode).DefaultSource;
                    return (value == null);

                // Attribute sources default to the attribute's title and variable sources to a
                // title derived from BasedOn or the name; SDT sources leave the value null.
                case "Description":
                    DynamicLayoutVariableSourceEnum source = this.Source;
                    if (source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        value = GetDefaultDescriptionForAttribute(properties);
                    }
                    else if (source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        value = GetDefaultDescriptionForVariable(properties);
                    }
                    return (value == null);

                // SelectedKey defaults to true only when a related attribute exists, the node sits
                // in a LayoutGridNode with a base transaction, and that attribute is in the
                // primary key of the transaction's root level.
                case "SelectedKey":
                    LayoutGridNode layoutGridNode = this.GetParent<LayoutGridNode>();
                    Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();

                    if (relatedAtt == null || layoutGridNode == null || layoutGridNode.BaseTrn == null)
                    {
                        return false;
                    }

                    TransactionLevel trnLevel = (TransactionLevel)(layoutGridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction).Structure.Root;
                    // Primary key attributes are matched by exact, case-sensitive name.
                    var querysearch = trnLevel.PrimaryKey.Find((trnAtt) => trnAtt.Name == relatedAtt.Name);

                    if (querysearch == null)
                    {
                        return false;
                    }

                    value = true;
                    return true;

                default:
                    return (value == null);
            }
        }

        // Attribute behind this node, used for the key default: the referenced attribute for the
        // Attribute source, or the BasedOn attribute for a variable. SDT sources, and variables
        // based on a domain or with no BasedOn, give null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
        {
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    {
                        return Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    }
                case DynamicLayoutVariableSourceEnum.Variable:
                    {
                        if (this.BasedOn != null)
                        {
                            if (BasedOn.BasedOn == BasedOnType.Attribute)
                            {
                                KBObject value = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey);

                                return value as Jalnora.Genexus.Common.Objects.Attribute;
                            }
                        }
                    }
                    break;
            }
            return null;
        }

        // Reads the Attribute from the property bag being edited rather than from the node itself,
        // so the default follows the value being set. With an attribute it returns its contextual
        // title, and otherwise the singular form of InternalName.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            KBObjectReference objectAttribute = (KBObjectReference)properties.GetPropertyValue<KBObjectReference>("Attribute");

            if (objectAttribute != null)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = objectAttribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return attribute.ContextualTitleProperty;
            }
            else
            {
                return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
            }
        }

        // Prefers the title of the BasedOn attribute. Otherwise it takes the singular form of
        // InternalName and inserts a space at each lowercase-to-uppercase boundary, so a singular
        // "UnitPrice" becomes "Unit Price", while "HTMLCode" has no such boundary and stays
        // unchanged. With neither, it returns an empty string.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object defaultValue;
            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
            {
                defaultValue = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(
                    this.FormDesignerPart.Model,
                    properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
            }
            else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                defaultValue = Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", "$1 $2");
            }
            else
            {
                defaultValue = string.Empty;
            }

            return defaultValue;
        }

        #endregion
    }
}
