/*
 * Turns an attribute placed on a web panel layout into generated form markup, controls, variables
 * and designer commands. PreGenerationEvent prepares the display text, then StartGenerationEvent
 * picks one rendering path: skipped for an inherited section, emitted as a caption, emitted as a
 * no-access or disabled data item, emitted as a grid column in a work-with display, or rendered
 * the common way with optional aggregation. Most steps fetch a named system control from
 * WebPanelGeneratedSystemControlInfo and do nothing when that entry is null. Results are written
 * to the shared ControlsSection and VariablesSection, or placed around the node through the
 * generator context's InsertBefore, InsertAfter and Replace calls.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Types;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Report;
    using Jalnora.SELDAZO.Common.DataProviderHelpers;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Architecture.UI.Framework.Services;
    using Jalnora.Genexus.Common;
    using Attribute = Jalnora.Genexus.Common.Objects.Attribute;
    using Jalnora.Genexus.Common.Helpers;
    using DataType = Jalnora.Genexus.Common.Types.DataType;
    using Jalnora.Genexus.Common.DataProvider;
    using Jalnora.Genexus.Common.CustomTypes;
    using Jalnora.Genexus.Common.DataProvider.Commands;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.DataProvider.Factory;
    using LanviRa.Resources;
    using System.IO;
    using System.Drawing;
    using Jalnora.Common.Helpers.Structure;
    using ControlParameter = Jalnora.Genexus.Common.Objects.Parameter;
    using Stream = System.IO.Stream;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.Udm.Framework;

    // Declares the internal literal controls this node can own, each with a name template built on
    // {InternalName}. The generation code below looks up controls through WebPanelControlNames
    // members with matching identifiers, such as Label, TableContainer, ContextHelpImage,
    // RunTimeSelectionTextBlock and LeftText.
    [ControlDef("Label", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]

    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Internal, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Internal, "IsVisible_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, 
        CaptionProperties = "Attribute",
        ImageProperties = "ElementRelativePosition: Visible:Required")]

    [IconDef("NoSkipAttribute","LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleAttribute","LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        // Supplies the message used when this node's visibility has no resolver.
        protected override string GetNotResolvedIsVisibleMessage() { return Messages.PELRETECNoVisibleResolverImplemented; }
        // Generation code in this class reads base.DefaultPrefix explicitly, so this override does
        // not change the style prefixes built in StartGenerationEvent.
        public override string DefaultPrefix { get { return MobileSdtNames.Attribute; } }

        // A grid key is generated only when the base rule and the node's effective GenerateGridKey
        // setting both say so, so either one can suppress it.
        public override bool NeedGenerateGridKey { get { return base.NeedGenerateGridKey && GetEffectiveGenerateGridKeyValue(); } }

        #region Commands

        // The designer offers these commands only for attributes inside a BaseGridNode ancestor.
        // Each one appears only while its effect is still missing, so an order, a detailed filter
        // or a column filter is never offered twice for the same attribute. Because this is an
        // iterator, the checks run when the caller enumerates the result, not when the method is
        // called.
        IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetCommands()
        {
            if (IsInsideParentType<BaseGridNode>())
            {
                // The order command is withheld when ordering is already generated from the column
                // title.
                if (!ShouldGenerateOrderOnColumnTitle())
                {
                    yield return new AddOrderFromAttributeCommand();
                }

                if (!DetailedSectionFilterExistsForAttribute())
                {
                    yield return new AddFilterFromAttributeCommand();
                }

                if (!ColumnFilterExistsForAttribute())
                {
                    yield return new AddColumnFilterFromAttributeCommand();
                }
            }
        }

        #endregion Commands

        #region IVariablesGenerator members

        // The cast is needed because GetFormVariablesForNodesVariables is reached through the
        // IVariablesGenerator interface and not as a public member of this class.
        IEnumerable<FormVariable> IVariablesGenerator.GetNodeVariablesToGenerate()
        {
            return ((IVariablesGenerator)this).GetFormVariablesForNodesVariables();
        }

        #endregion IVariablesGenerator members

        #region Grid methods

        // ParentGrid is cast directly to GridNode. A grid of another IGridNode type throws
        // InvalidCastException, and a null ParentGrid throws NullReferenceException when the
        // method is called on it.
        public bool ColumnFiltersExistForColumn()
        {
            return ((GridNode)ParentGrid).ColumnFiltersExistForColumn(this);
        }

        #endregion

        #region Generation

        // The list is rebuilt by GetClasses on every access and is never cached.
        List<string> IDataItem.Classes { get { return GetClasses(); } }

        // A node generated as a group is the one that takes the full height.
        bool IGreedyControl.IsFullHeightGreedyControl { get { return GenerateAsGroup; } }

        // Exposes the same ParentGrid through IGridItem, so callers that hold only the interface
        // see the same grid.
        IGridNode IGridItem.ParentGrid
        {
            get
            {
                return ParentGrid;
            }
        }

        // Adds a context-help image only when the ContextHelpImage system control is defined for
        // this node. The image tag gets the system control's complete name as its image, the
        // ContextHelpImage class, and a layout-image property, and is registered in
        // ControlsSection as an internal Image control. StartGenerationEvent calls this near its
        // end, so paths that return earlier get no help image.
        private void AppendContextHelpImage()
        {
            Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo imageControlInfo = WebPanelGeneratedSystemControlInfo[WebPanelControlNames.ContextHelpImage];
            if (imageControlInfo != null)
            {
                StringBuilder resultingCode = new StringBuilder();
                StringBuilder attributes = new StringBuilder();

                attributes.Append(WebFormHelper.GetAttribute(HtmlTag.Attributes.IMAGE, imageControlInfo.GetCompleteName()));
                attributes.Append(WebFormHelper.GetAttribute(HtmlTag.Attributes.CLASS, WebPanelControlNames.ContextHelpImage));
                // The "context_help_" value goes under the attribute-description layout image
                // property taken from KbDocPropertyHelper.
                attributes.Append(WebFormHelper.GetAttribute(KbDocPropertyHelper.AttributeDescriptionLayoutImageProperty, "context_help_"));

                resultingCode.Append(WebFormHelper.Image(attributes.ToString()));

                WebPanelGeneratedControlInfo controlInfo = new WebPanelGeneratedControlInfo(this, this, resultingCode.ToString(), this.ControlsSection.RawName, ControlType_Enum.Image, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, WebPanelControlNames.ContextHelpImage);
                this.ControlsSection.AddControl(controlInfo);
            }
        }
        
        // Registers a runtime-selection label as a system control and returns the event code that
        // fills it from GetMessage(1444). When the RunTimeSelectionTextBlock entry is missing it
        // returns an empty string, so the caller's InsertAfter adds nothing.
        private string GenerateRunTimeSelection(IGeneratorContext ctx)
        {
            WebPanelGeneratedSystemControlInfo falseControlInfo = WebPanelGeneratedSystemControlInfo[WebPanelControlNames.RunTimeSelectionTextBlock];
            StringBuilder resultingCode = new StringBuilder();

            if (falseControlInfo != null)
            {
                WebPanelGeneratedControlInfo controlInfo=new WebPanelGeneratedControlInfo(this, this, WebFormHelper.Label(falseControlInfo.GetCompleteName(), "runtime-selection-txt", "", ""), base.ControlsSection.RawName, ControlType_Enum.Literal, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, WebPanelControlNames.RunTimeSelectionTextBlock);
                this.ControlsSection.AddControl(controlInfo);
                // The leading blank line makes the assignment start on its own line wherever the
                // caller inserts it.
                resultingCode.AppendLine();
                resultingCode.AppendLine(falseControlInfo.GetCompleteName() + " = GetMessage(1444)");
            }
            return resultingCode.ToString();
        }
        // When BasedOn refers to a variable node and both that variable and this attribute are
        // invisible, start-event code is added to hide the variable's control. The
        // WpReferencesHelper visibility code is added in every case. The cast requires BasedOn to
        // be a VariableNode when it is not null; any other type throws.
        public void AppendVisibilitySetting(IGeneratorContext ctx)
        {
            VariableNode varBasedOn;
            varBasedOn = (VariableNode)GetObjectFromReference("BasedOn");
            if (varBasedOn != null && !varBasedOn.Visible && !this.Visible)
            {
                string varName = varBasedOn.GetControlName();
                // A variable with no control name gets no hiding code, but the general visibility
                // block below is still added.
                if (varName != string.Empty)
                {
                    // Variable references in the name are resolved against the current context
                    // first, so the companion code uses the generated name.
                    varName = ControlsSection.FormatVariablesReferences(varName, ctx);
                    this.ControlsSection.AddCompanionCodeBlock(WebPanelHelper.GetVisibleCompanionCode(ctx, varName, "False", true, true, false, false, false, this.Name), this.InternalName, WebPanelHelper.EventValueAtStart, ControlsSection.GetControlAttributesRoot());

                }
            }
            this.ControlsSection.AddCompanionCodeBlock(WpReferencesHelper.GetVisibleCompanionCode(ctx, true), this.InternalName, WebPanelHelper.EventValueAtStart, ControlsSection.GetControlAttributesRoot());
        }

        // Declared with new, so this runs only when called through an AttributeNode-typed
        // reference; a call through a base-typed reference runs the base version. The base step
        // runs first, and the display text is then built with its flag set to true when grid
        // settings are not generated.
        public new void PreGenerationEvent(IGeneratorContext ctx)
        {
            base.PreGenerationEvent(ctx);
            GenerateDisplayText(ctx, !ShouldGenerateGridSettings());
        }

        // Returns early on each fully handled path. Only the branch that renders the common way
        // (and its aggregation part) falls through to the context-help image and runtime-selection
        // steps at the end.
        public new GenerationResult StartGenerationEvent(IGeneratorContext ctx)
        {
            // An item standing in for an inherited section, with no grid settings to generate,
            // emits nothing at all, not even the help image.
            if (!ShouldGenerateGridSettings() && this.ItemRepresentingInheritedSection != null)
            {
                return GenerationResult.Ok;
            }


            // The redirect test runs before any branch, so it applies to every node that gets past
            // the inherited-section check.
            TestAttributeForRedirect(VariablesSection, this.ExtendedDataType);

            // Color pickers and image region selectors need a backing variable. One is built from
            // the attribute and shares this node's rule node, which must be an IWpRuleNode or the
            // cast throws. It is added to the variables list only when no representing variable
            // exists yet. NodeRepresentingVar is always pointed at the new node, so on a repeated
            // run the reference changes but the list does not grow.
            if (ControlInfoNode != null && (ControlInfoNode.ControlType == LanviRaControlType_Enum.ColorPicker || ControlInfoNode.ControlType == LanviRaControlType_Enum.ImageRegionSelector))
            {
                VariableNode attributeVariableNode = VariableNode.CreateVariableNodeFromAttribute(this);

                attributeVariableNode.RuleNode = (IWpRuleNode)this.RuleNode;

                if (NodeRepresentingVar == null)
                {
                    ObjectsNode.VariablesNode.SubNodes.Add(attributeVariableNode);
                }

                this.NodeRepresentingVar = attributeVariableNode;
            }

            // A variable-backed node outside the common way gets a private rendering variable in
            // ControlsSection. A common-way node that must copy properties gets one in
            // VariablesSection instead.
            if (NodeRepresentingVar != null && !this.IsInCommonWay)
            {
                GlobalVarBasedOnInfo varInfo = new GlobalVarBasedOnInfo(this, ctx, WebPanelGeneratedControlsSectionNames.RenderingVariables, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private);
                this.ControlsSection.AddControl(varInfo);
            }


            if (this.InCommonWayHasToCopyProperties)
            {
                GlobalVarBasedOnInfo varInfo = new GlobalVarBasedOnInfo(this, ctx, WebPanelGeneratedControlsSectionNames.RenderingVariables, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private);
                this.VariablesSection.AddControl(varInfo);
            }

            // Caption rendering uses the literal tag text with "%1" replaced by an ampersand and
            // the node name. For example, "Total: %1" on a node named Price becomes "Total:
            // &Price". The caption is inserted before the node as a Text control and the node
            // itself is replaced by nothing. A missing tag or an empty tag value falls through to
            // normal generation.
            if (this.GenerateAsCaption)
            {
                // A fresh GUID is made on each run for the caption system control.
                GGUID guid = GGUID.NewGuid();
                string caption = string.Empty;
                ILiteralTagHandler tagHandler = this.GetTagHandler<ILiteralTagHandler>();
                if (tagHandler != null)
                {
                    caption = tagHandler.TagValue;
                    if (!string.IsNullOrEmpty(caption))
                    {
                        caption = caption.Replace("%1", "&" + this.Name);
                        Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo captionControlInfo = new Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo(this, this, caption, guid, this.ControlsSection.RawName, ControlType_Enum.Literal, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, WebPanelControlNames.LeftText);
                        captionControlInfo.Type = ControlType_Enum.Text;
                        ctx.InsertBefore(this, captionControlInfo);
                        ctx.Replace(this, string.Empty);
                        return GenerationResult.Ok;
                    }
                }
            }

            // Each branch that reads controlInfo assigns it first.
            WebPanelGeneratedControlInfo controlInfo;

            // The no-access path applies only in a work-with display context and only when the
            // data item asks for no-access controls.
            if (ctx.GetVariableValue<bool>(WebPanelHelper.FromWorkWithDisplay, false)
             && ((IDataItem)this).UseNoAccessControls)
            {
                WpBaseGridNode gridParent = GetParent<WpBaseGridNode>();
                // The as-cast leaves baseGridParent null for a WpBaseGridNode that is not a
                // BaseGridNode, and that null alone satisfies the grid part of the next check.
                BaseGridNode baseGridParent = gridParent as BaseGridNode;
                if (Jalnora.SELDAZO.Common.Helpers.WebFormHelper.DoNotGenerateDisabledDataItemForGrid() && gridParent != null && (baseGridParent == null || (baseGridParent.IsViewMode && this.VisibilityEvaluation.IsVisibleGeneration == ConditionEvaluation.Visible)))
                {
                    //for subgrids, IsViewMode is always false, so we need to handle it
                    //If there is a control, grid generates it, if not the DisabledDataItem
                    return GenerationResult.Ok;
                }
                // A hidden placeholder is emitted only when a TableContainer control exists, the
                // control attaches to a table cell, there is no custom control or markup, the node
                // is not condensed, and a literal tag exists whose value is empty.
                Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo noAccessControlInfo = WebPanelGeneratedSystemControlInfo[WebPanelControlNames.TableContainer];
                if (noAccessControlInfo != null && AttachControlToTableCell() && this.ControlInfoNode == null && !this.HasAnyMarkup && !this.CondensedMode)
                {
                    ILiteralTagHandler tagHandler = this.GetTagHandler<ILiteralTagHandler>();
                    if (tagHandler != null && string.IsNullOrEmpty(tagHandler.TagValue))
                    {
                        // The placeholder is an empty styled control built with the base prefix,
                        // not a real data control.
                        var invisibleImage = WebFormHelper.GetStyleEmptyControl(this, base.DefaultPrefix);
                        StringBuilder resultingCode = new StringBuilder();
                        resultingCode.Append(invisibleImage);
                        controlInfo = new WebPanelGeneratedControlInfo(this, this, resultingCode.ToString(), noAccessControlInfo.Section.RawName, ControlType_Enum.Literal, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, noAccessControlInfo.Name);
                        // The placeholder reuses the attribute's tag id, and its visibility is
                        // resolved later through a resolver keyed by the new GUID, which is also
                        // stored as ParentGuid so the two can be matched.
                        controlInfo.Id = this.GetTagIdForAttribute();
                        GGUID guid = GGUID.NewGuid();
                        controlInfo.Visible = VisibilityEvaluation.CreateSimpleEvaluation(false, ihm => this.GetVisibleForAttributeResolver(guid, ihm));
                        controlInfo.ParentGuid = guid;
                        controlInfo.GenerateAsGroup = true;
                        // The node's own output becomes empty; only the placeholder registered in
                        // ControlsSection remains.
                        ctx.Replace(this, string.Empty);
                        this.ControlsSection.AddControl(controlInfo);
                        if (ctx.GetVariableValue<bool>(WebPanelHelper.FromWorkWithDisplay, false))
                        {
                            return GenerationResult.Ok;
                        }
                    }
                }
                // Every other no-access case falls back to the base generation.
                return base.StartGenerationEvent(ctx);
            }
            else if (ctx.GetVariableValue<bool>(WebPanelHelper.FromWorkWithDisplay, false)
                && this.ParentGrid.Columns.Contains(this)) //The attribute is data in a grid
            {
                // In view mode the grid already emits this column with its TableColumn, so nothing
                // more is produced here.
                if (WebFormHelper.DoNotGenerateDisabledDataItemForGrid() && this.ParentGrid.IsViewMode)
                {
                    //If is viewmode, control generated by the grid with TableColumn
                    return GenerationResult.Ok;
                }
                // The column header is emitted before the cell content.
                GenerateAsColumnHeader(ctx);
                Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo noAccessControlInfo = WebPanelGeneratedSystemControlInfo[WebPanelControlNames.TableContainer];
                // Label decides whether a text block is generated. Without it, the styled content
                // replaces the node directly further down.
                Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo textInfo = WebPanelGeneratedSystemControlInfo[WebPanelControlNames.Label];

                //Control generated
                StringBuilder resultingCode = new StringBuilder();
                // showLabel is set to true before its first use, and emptyLiteral follows whether
                // a TableContainer control exists.
                bool showLabel = false;
                bool emptyLiteral = false;

                // Full styled content is generated when there is a custom control, any markup, or
                // a visibility setting on a layout item that is not a grid column. Otherwise only
                // a style with column classes is emitted.
                if (this.ControlInfoNode != null || this.HasAnyMarkup || (HasToSetVisibility() && !(this.LayoutItem is LayoutItemGridColumnNode)))
                {
                    EvaluableExpression visibility = null;
                    // Grid-column layout items get no visibility expression here, so the
                    // expression passed to the style stays null for them.
                    if (!(this.LayoutItem is LayoutItemGridColumnNode))
                    {
                        visibility = WebFormHelper.GetItemVisibleExpression(ctx, this.VisibilityEvaluation);
                    }
                    // Condensed mode adds "-CND" to the style prefix, so a prefix P becomes
                    // "P-CND".
                    var condensed = this.CondensedMode ? "-CND" : string.Empty;
                    StyleBasicParameters styleParms = new StyleBasicParameters { Condensed = this.CondensedMode, ControlType = PanelUtil.GetWebDataItemType(ctx, this), Visibility = visibility, StoreAsDefaultValue = false, ControlInfo = this.ControlInfoNode, IsViewControl = false, Node = this, ControlClasses = WebFormHelper.MergeClassesToString(GetClasses()), Prefix = base.DefaultPrefix + condensed };
                    // Only the first element of the returned tuple, the markup, is used.
                    resultingCode.Append(PanelUtil.GenStyleMultipleItemGetContent(ctx, styleParms).Item1);
                    // Initialization scripts for color pickers and image region selectors are
                    // inserted before the node only when their data provider is set, because the
                    // helpers read the provider's name.
                    if ((this.ControlInfoNode != null) && (this.ControlInfoNode.ControlType == LanviRaControlType_Enum.ColorPicker))
                    {
                        if (ControlInfoNode.ColorOptionPickerDataprovider != null)
                        {
                            AppendColorOptionPickerInitialization(ctx, ControlInfoNode.ColorOptionPickerDataprovider, ControlInfoNode.ColorOptionPickerDataproviderParameters);
                        }
                    }
                    if ((this.ControlInfoNode != null) && (this.ControlInfoNode.ControlType == LanviRaControlType_Enum.ImageRegionSelector))
                    {
                        if (ControlInfoNode.ImageRegionsDefinitionDataprovider != null)
                        {
                            AppendImageRegionSelectorInitialization(ctx, ControlInfoNode.ImageRegionsDefinitionDataprovider, ControlInfoNode.ImageRegionsDefinitionDataproviderParameters);
                        }
                    }

                    // On this path a numeric slider gets its script only for Decimal,
                    // FloatingPoint, Integer or Byte attributes that set at least one of min, max
                    // or step. The common-way path below does not require those values.
                    if ((this.ControlInfoNode != null) && (this.ControlInfoNode.ControlType == LanviRaControlType_Enum.NumericSlider))
                    {                        
                        if ((this.ExtendedDataType == DataType.Decimal
                         || this.ExtendedDataType == DataType.FloatingPoint
                         || this.ExtendedDataType == DataType.Integer
                         || this.ExtendedDataType == DataType.Byte) &&
                         (!String.IsNullOrEmpty(this.ControlInfoNode.NumericControlTypeMinValue) ||
                         !String.IsNullOrEmpty(this.ControlInfoNode.NumericControlTypeMaxValue) ||
                         !String.IsNullOrEmpty(this.ControlInfoNode.NumericControlTypeStep)))
                        {
                            AppendNumericSliderInitialization(ctx, this.ControlInfoNode.NumericControlTypeMinValue, this.ControlInfoNode.NumericControlTypeMaxValue, this.ControlInfoNode.NumericControlTypeStep, this.ExtendedDataType.ToString(), this.ControlInfoNode.NumericSliderNumberVisible, this.ControlInfoNode.NumericSliderNumberReadonly);
                        }                        
                    }
                }
                else
                {
                    // Without a control or markup, only a style carrying the grid column class
                    // list is produced.
                    string addedClasses = GetGridColumnClassList();
                    if (ItemRepresentingInheritedSection != null)
                    {
                        // For an inherited section, when the column list does not match the first
                        // of GetClasses(false), the classes are reversed and joined with spaces.
                        // For example, classes [A, B] against a column list "C" become "B A".
                        List<string> classes = GetClasses(false);
                        if (!addedClasses.EqualsTrimmed(classes.FirstOrDefault()))
                        { 
                            classes.Reverse();
                            addedClasses = string.Join(" ",classes);
                        }
                    }
                    var condensed = this.CondensedMode ? "-CND" : string.Empty;
                    resultingCode.Append(WebFormHelper.Style(this, base.DefaultPrefix + condensed, addedClasses));
                }

                StringBuilder attributes = new StringBuilder();

                //Control generated with the grid
                emptyLiteral = noAccessControlInfo != null;
                // The column id is used when a TableContainer exists. Otherwise the tag id is
                // added only when the helper enables ids for all attributes.
                if (noAccessControlInfo != null)
                {
                    attributes.Append(WebFormHelper.GetAttribute(HtmlTag.Attributes.CONTROL_ID, this.GetGridColumnId()));
                }
                else if (WebFormHelper.AddTagIdToAllAttributes(false))
                {
                    attributes.Append(WebFormHelper.GetAttribute(HtmlTag.Attributes.CONTROL_ID, this.GetTagIdForAttribute()));
                }
                // With a Label control, a label-for attribute is added only for non-required
                // attributes, followed by the control attributes, and then visibility is handled
                // one of three ways depending on TableContainer and Required.
                if (textInfo != null)
                {
                    ITagHandler visibleTag = this.GetTagHandler<IVisibleTagHandler>();

                    if (!this.Required)
                    {
                        attributes.Append(GetLabelForAttribute());
                    }

                    attributes.Append(GetControlAttributes(ctx));

                    if (noAccessControlInfo == null)
                    {
                        // When the node has no visible tag of its own, the visible tag of the
                        // parent of its control info (or of its literal tag) is used.
                        ITagHandler controlInfoBase = this.ControlInfoNode ?? this.GetTagHandler<ILiteralTagHandler>();
                        if (visibleTag == null && controlInfoBase != null && controlInfoBase.Parent != null && controlInfoBase.Parent.GetTagHandler<IVisibleTagHandler>() != null)
                        {
                            visibleTag = controlInfoBase.Parent.GetTagHandler<IVisibleTagHandler>();
                        }
                        attributes.Append(Jalnora.SELDAZO.ObjectDesigner.Generator.TagHandlers.TagHandlerHelper.GenerateAndSetTagAttributeForVisible(visibleTag, this));
                    }
                    else if (this.Required)
                    {
                        var colorOptionPicker = this.ControlInfoNode != null && this.ControlInfoNode.ControlType == LanviRaControlType_Enum.ColorPicker;
                        // A required attribute in a table container gets the grid-column label-for
                        // form, flagged as empty when the literal is empty or the control is a
                        // color picker.
                        attributes.Append(GetGridColumnLabelForAttribute(emptyLiteral || colorOptionPicker));
                    }
                    else 
                        if (!string.IsNullOrEmpty(resultingCode.ToString()) && noAccessControlInfo == null && !emptyLiteral && ITagHandlerHelper.CheckTextTagExist(this))
                        {
                            ITagHandler visibleTagHandler = Jalnora.SELDAZO.ObjectDesigner.Generator.TagHandlers.TagHandlerHelper.GenerateAndSetTagAttributeForVisible(this.GetTagHandler<IVisibleTagHandler>(), this);
                            if (visibleTagHandler == null && this.ControlInfoNode != null)
                            {
                                // When no visible tag comes from the node itself, one is derived
                                // from its control info.
                                visibleTagHandler = CustomTypesHelper.GenerateAndSetTagAttributeForVisible(this.ControlInfoNode, this, true);
                            }
                            if (visibleTagHandler != null)
                            {
                                 // After the visible attribute is written here, the
                                 // propagate-visible context value is removed so it is not applied
                                 // again further on.
                                 attributes.Append(((IVisibleTagHandler)visibleTagHandler).AttributeValue);
                                 ctx.RemoveVariableValue(WpConstDefinitions.PROPAGATE_ATT_VISIBLE);
                            }
                        }
                }
                else
                {
                    // Without a Label control only the control attributes are collected, and no
                    // text block is written.
                    attributes.Append(GetControlAttributes(ctx));
                }

                if (textInfo != null)
                {
                    // The text block shows the Label's complete name and carries the attribute's
                    // web data type.
                    resultingCode.Append(WebFormHelper.TextBlock(attributes.ToString(), textInfo.GetCompleteName(), this.ExtendedDataType.ToWebDataType()));
                }
                showLabel = true;

                // Without a Label control the styled code replaces the node and an image control
                // is created. The early return skips the cell, the group control and the help
                // image.
                if (textInfo == null)
                {
                    ctx.Replace(this, resultingCode.ToString());
                    CreateImageControl(ctx);
                    return GenerationResult.Ok;
                }

                StringBuilder resultingCodeTable = new StringBuilder();
                if (noAccessControlInfo != null)
                {
                    resultingCodeTable.Append(WebFormHelper.TableCell(GetTableCell(ctx, showLabel, emptyLiteral), resultingCode.ToString()));
                    controlInfo = new WebPanelGeneratedControlInfo(this, this, resultingCodeTable.ToString(), noAccessControlInfo.Section.RawName, ControlType_Enum.Literal, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, noAccessControlInfo.Name);
                }
                else
                {
                    resultingCodeTable.Append(WebFormHelper.TableCell(GetTableCell(ctx, showLabel, emptyLiteral), resultingCode.ToString()));
                    controlInfo = new WebPanelGeneratedControlInfo(this, this, resultingCodeTable.ToString(), ctx.CurrentGeneratingControlName, ControlType_Enum.Literal, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, ctx.CurrentGeneratingControlName);
                    ctx.InsertBefore(this, controlInfo.ControlName + "." + controlInfo.Control.InternalName + WpConstDefinitions.AUTOGENERATED_SUFFIX);
                }
                ctx.Replace(this, string.Empty);

                // A group control named with that same reference carries the tag id and points to
                // the TableContainer entry, which may be null, as its empty-cell reference.
                WebPanelGeneratedControlInfo columnControlInfo = new WebPanelGeneratedControlInfo(this, this, string.Empty, this.ControlsSection.RawName, ControlType_Enum.Group, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, controlInfo.ControlName + "." + controlInfo.Control.InternalName + WpConstDefinitions.AUTOGENERATED_SUFFIX);
                columnControlInfo.Id = GetTagIdForAttribute();
                columnControlInfo.GridTableEmptyCellReference = noAccessControlInfo;
                base.ControlsSection.AddControl(columnControlInfo);

                // The cell control is kept as the container so later steps can reach it.
                this.ContainerControlInfo = controlInfo;

                // Set tag properties
                foreach (KeyValuePair<string, string> prop in TagHandlerProvider.ItemRepresentingInheritedSectionTagHandler.Handlers.ToDictionary(x=> x.Key, x=> x.Value.TagValue)
                    .Concat(GetTagProperties(ItemRepresentingInheritedSection)
                    .Except(TagHandlerProvider.ItemRepresentingInheritedSectionTagHandler.Handlers.ToDictionary(x => x.Key, x => x.Value.TagValue))))
                {
                    // Inherited-section handler values come first, then the inherited item's tag
                    // properties that are not equal key and value pairs of those handlers. Keys
                    // that belong to the parent base class are skipped.
                    if (IsParentBaseClassTagProp(prop.Key))
                    {
                        continue;
                    }
                    SetTagProperty(prop.Key, prop.Value, false);
                }
                // The node's own tag properties are set after the inherited ones.
                foreach (KeyValuePair<string, string> prop in this.GetTagProperties())
                {
                    SetTagProperty(prop.Key, prop.Value, false);
                }
            }
            else
            {
                // Common-way rendering emits a styled group control and inserts its render call
                // before the node.
                if (this.IsInCommonWay)
                {
                    bool mustCreateGroup = false;
                    // A referenced object that is not an Attribute makes att null, so no group is
                    // forced.
                    Attribute att = this.GetReferencedObject() as Attribute;
                    if (att != null && ConditionalStaticClassesBCHelper.IsBCOfConditionalAttribute(att, KBModel))
                    {
                        mustCreateGroup = true;
                    }

                    var condensed = this.CondensedMode ? "-CND" : string.Empty;

                    controlInfo = new WebPanelGeneratedControlInfo(this, this, WebFormHelper.Style(this, base.DefaultPrefix + condensed), this.ControlsSection.RawName, ControlType_Enum.Group, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, WebPanelControlNames.RenderingTable);
                    controlInfo.Id = this.GetTagIdForAttribute();
                    ctx.InsertBefore(this, WebFormHelper.Render(controlInfo.ControlName + "." + controlInfo.Control.InternalName + WpConstDefinitions.AUTOGENERATED_SUFFIX, mustCreateGroup, GroupType.FormStylingClasses, false));

                    if (this.ControlInfoNode != null)
                    {
                        string controlName = (this.UseGridBasedWidget && ControlInfoNode.WidgetGridKey != null) ? ControlInfoNode.WidgetGridKey.ControlName : HasToSetVisibility() ? NameWithParentContainer : controlInfo.ControlName + "." + controlInfo.Control.InternalName + WpConstDefinitions.AUTOGENERATED_SUFFIX;

                        controlName += GetInternalRenderingSuffix();

                        GenerateControlSourceCode(ctx, controlName);

                        // The extra initialization scripts are added here only when no visibility
                        // setting is needed and markup is not skipped.
                        if ((((ControlInfoNode != null) && (ControlInfoNode.ControlType == LanviRaControlType_Enum.ColorPicker)) && (this.ControlInfoNode.ColorOptionPickerDataprovider != null)) && (!HasToSetVisibility() && !SkippedMarkup))
                        {
                            AppendColorOptionPickerInitialization(ctx, ControlInfoNode.ColorOptionPickerDataprovider, ControlInfoNode.ColorOptionPickerDataproviderParameters);
                        }
                        if ((((ControlInfoNode != null) && (ControlInfoNode.ControlType == LanviRaControlType_Enum.ImageRegionSelector)) && (this.ControlInfoNode.ImageRegionsDefinitionDataprovider != null)) && (!HasToSetVisibility() && !SkippedMarkup))
                        {
                            AppendImageRegionSelectorInitialization(ctx, ControlInfoNode.ImageRegionsDefinitionDataprovider, ControlInfoNode.ImageRegionsDefinitionDataproviderParameters);
                        }
                        if ((((ControlInfoNode != null) && (ControlInfoNode.ControlType == LanviRaControlType_Enum.NumericSlider)) && 
                              (this.ExtendedDataType == DataType.Decimal || this.ExtendedDataType == DataType.FloatingPoint || this.ExtendedDataType == DataType.Integer || this.ExtendedDataType == DataType.Byte)) && 
                            !HasToSetVisibility() && !SkippedMarkup)
                        {
                            AppendNumericSliderInitialization(ctx, this.ControlInfoNode.NumericControlTypeMinValue, this.ControlInfoNode.NumericControlTypeMaxValue, this.ControlInfoNode.NumericControlTypeStep, this.ExtendedDataType.ToString(), this.ControlInfoNode.NumericSliderNumberVisible, this.ControlInfoNode.NumericSliderNumberReadonly);
                        }

                        // The classes are treated as coming from the BasedOn variable when
                        // ControlInfo differs from ControlInfoNode and ControlInfoNode has a class
                        // name.
                        var varBasedOnIsProcessed = ControlInfo != ControlInfoNode && ControlInfoNode.ClassName != null;
                        FormatAndSetClasses(ControlInfo, varBasedOnIsProcessed);

                        // A MAX_LEN tag swaps the assignment code for field-style code (see
                        // GetControlFullPropertyAssignCode).
                        ControlInfo.ControlFullPropertyAssignCode = GetControlFullPropertyAssignCode(ControlInfo.ControlFullPropertyAssignCode);
                    }
                    else
                    {
                        // Unlike the custom-control case, NameWithParentContainer is used here
                        // only when markup is not skipped.
                        string controlName = controlInfo.ControlName + "." + controlInfo.Control.InternalName + WpConstDefinitions.AUTOGENERATED_SUFFIX;

                        if (HasToSetVisibility() && !SkippedMarkup)
                            controlName = NameWithParentContainer;

                        controlName += GetInternalRenderingSuffix();

                        GenerateControlSourceCode(ctx, controlName);
                        ITagHandler actualTag = this.GetTagHandler<ILiteralTagHandler>();
                        // An inherited section's literal tag takes precedence over the node's own
                        // tag when it has one.
                        if (ItemRepresentingInheritedSection != null)
                        {
                            ITagHandler inheritedTag = ItemRepresentingInheritedSection.GetTagHandler<ILiteralTagHandler>();
                            if (inheritedTag != null)
                                actualTag = inheritedTag;
                        }
                        // For an HTML literal the expected literal is computed in grid or form
                        // form, or taken from the tag's variable reference when one is set. If the
                        // collection check fails, the literal "&" plus the internal name is used
                        // instead. Occurrences of that literal are then replaced by the internal
                        // name in the assignment code and by the control name in the
                        // pre-generation code.
                        if (actualTag != null && actualTag.Name == Jalnora.SELDAZO.Common.Constants.ConstTagInfo.HTML)
                        {
                            string value = this.IsGrid ? WebPanelHelper.GetGridHtmlContentLiteral(actualTag.TagValue) : WebPanelHelper.GetHtmlContentLiteral(actualTag.TagValue);
                            if (actualTag.VariableReference != null)
                                value = Jalnora.Genexus.Common.CustomTypes.LiteralCast.Create(Jalnora.SELDAZO.ObjectDesigner.Helpers.VariableReferenceHelper.Parse(actualTag.VariableReference));
                            if (!ValidateNonEmptyCollection.IsValid(this, value))
                            {
                                value = WebPanelHelper.GetHtmlContentLiteral("&" + this.GetInternalName());
                            }
                            if (value != null)
                            {
                                ControlInfo.ControlFullPropertyAssignCode = ControlInfo.ControlFullPropertyAssignCode.Replace(value, this.GetInternalName());
                                ControlInfo.BeforeAutoGenerateThisControl = ControlInfo.BeforeAutoGenerateThisControl.Replace(value, this.GetControlName());
                            }
                        }
                        var varBasedOnIsProcessed = ControlInfoNode != null && ControlInfo != ControlInfoNode && ControlInfoNode.ClassName != null;
                        FormatAndSetClasses(ControlInfo, varBasedOnIsProcessed);

                        ControlInfo.ControlFullPropertyAssignCode = GetControlFullPropertyAssignCode(ControlInfo.ControlFullPropertyAssignCode);

                    }
                }

                //In some situation the control is generated in Grid Load event, this is needed to create the 'Aggregation' variable
                //We need to create it only once!
                CreateAggregationVariable(ctx);

                //Generate Agregation
                if ((this.RenderingStyle != RenderingStyle.Disabled || this.Aggregation != Jalnora.SELDAZO.Common.AggregationType_Enum.None) && AppendAggregationControl(ctx))
                {
                    // The aggregation control is built only when the rendering is not disabled or
                    // an aggregation is set. AppendAggregationControl must also report that the
                    // grid did not record this control as already inserted; because of
                    // short-circuiting, the grid is asked only when the first test passes.
                    Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo tableContainerControlInfo = WebPanelGeneratedSystemControlInfo[WebPanelControlNames.TableContainer];
                    if (tableContainerControlInfo != null)
                    {
                        StringBuilder resultingCode;
                        resultingCode = new StringBuilder();
                        StyleBasicParameters styleParms = new StyleBasicParameters();
                        styleParms.ControlType = PanelUtil.GetWebDataItemType(ctx, this);
                        // The aggregation cell uses the fixed "Attribute" prefix rather than the
                        // node's prefix, and no control info.
                        styleParms.Prefix = "Attribute";
                        styleParms.StoreAsDefaultValue = false;
                        styleParms.ControlInfo = null;
                        styleParms.IsViewControl = false;                        

                        //If condensed don't create cell
                        if (!this.CondensedMode && TableLayout)
                        {
                            // A cell is opened only outside condensed mode with table layout. The
                            // close at the end uses the same test, so the tags stay balanced.
                            resultingCode.Append(WebFormHelper.TableCell());
                        }

                        resultingCode.Append(PanelUtil.GenStyleMultipleItemGetContent(ctx, styleParms).Item1);
                        // Formats other than Icon, None and Both emit a numeric literal with the
                        // format's CSS class. Both emits the Text-format literal, caption code and
                        // a text block bound to the temporary grid variable. Icon emits an image.
                        // None adds nothing beyond the style content.
                        if (this.AggregationFormat != AggregationLayout_Enum.Icon && this.AggregationFormat != AggregationLayout_Enum.None && this.AggregationFormat != AggregationLayout_Enum.Both)                       
                        {                                                        
                            resultingCode.Append(WpWebFormHelper.FormatNumericLiteralAttribute(PanelUtil.GenAggregationContent(this.Aggregation), GetAttribute(HtmlTag.Attributes.CLASS, AggregationFormatLayoutHelper.GetAttributeFormatLayoutCSSClass(this.AggregationFormat)), WebPanelControlNames.Label, this.ExtendedDataType.ToWebDataType()));
                        }
                        else if (this.AggregationFormat == AggregationLayout_Enum.Both)
                        {                            
                            resultingCode.Append(WpWebFormHelper.FormatNumericLiteralAttribute(PanelUtil.GenAggregationContent(this.Aggregation), GetAttribute(HtmlTag.Attributes.CLASS, AggregationFormatLayoutHelper.GetAttributeFormatLayoutCSSClass(AggregationLayout_Enum.Text)), WebPanelControlNames.Label, this.ExtendedDataType.ToWebDataType()));
                            //Code to set the Attribute__Caption and Grid_Header_2 variable value
                            resultingCode.Append(PanelUtil.GenAggregationCaption(PanelUtil.GenAggregationContent(this.Aggregation), AggregationFormatLayoutHelper.GetAttributeFormatLayoutCaptionLayout(this.AggregationFormat)));
                            resultingCode.Append(WebFormHelper.TextBlock(WebFormHelper.GetAttribute(HtmlTag.Attributes.CLASS, AggregationFormatLayoutHelper.GetAttributeFormatLayoutCSSClass(this.AggregationFormat)), WebFormHelper.TempGridVariable2Place, DataTypeWeb.Char)); 
                        }
                        else if (this.AggregationFormat == AggregationLayout_Enum.Icon)
                        {                         
                            Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo iconControlInfo = WebPanelGeneratedSystemControlInfo[LanviRa.Controls.WebConstants.Image];
                            string resImgTest = PanelUtil.GenAggregationContent(this.Aggregation);  
                            // The aggregation content is replaced through the ref argument by the
                            // resource image source or id. iconControlInfo is used without a null
                            // check, so the Image entry has to exist whenever the format is Icon.
                            GetResourceIconSrcOrId(iconControlInfo.Section.RawName, ref resImgTest);
                            
                            // The image's width attribute is set to 50 before the tag is built.
                            resultingCode.Append(WebFormHelper.Image(WebFormHelper.ChangeImageWidthAttribute(WpWebFormHelper.FormatImageLiteralAttribute(resImgTest, GetAttribute(HtmlTag.Attributes.CLASS, AggregationFormatLayoutHelper.GetAttributeFormatLayoutCSSClass(AggregationLayout_Enum.ImageGrid)), WebPanelControlNames.Image, this.ExtendedDataType.ToWebDataType()),50)));                            
                        }

                        if (!this.CondensedMode && TableLayout)
                        {
                            resultingCode.Append(WebFormHelper.TableCellClose());
                        }

                        // The aggregation control is tied to this column and registered in both
                        // this node's section and the parent's section.
                        WebPanelGeneratedControlInfo aggregationControlInfo = new WebPanelGeneratedControlInfo(this, this, resultingCode.ToString(), tableContainerControlInfo.Section.RawName, ControlType_Enum.Literal, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, WebPanelControlNames.Literal);
                        aggregationControlInfo.GridContainerColumn = this;
                        this.ControlsSection.AddControl(aggregationControlInfo);
                        this.ParentControlsSection.AddControl(aggregationControlInfo);
                    }
                }
            }
            // Every path that reaches here gets the optional help image, and then the
            // runtime-selection code after the node unless markup is skipped.
            AppendContextHelpImage();
            // There are no controls generated for the runtime selection they are added as system controls
            if (!SkippedMarkup && HasRunTimeSelection())
            {
                ctx.InsertAfter(this, GenerateRunTimeSelection(ctx));
            }
            return GenerationResult.Ok;
        }
        

        // Declared with new and only forwards to the base, so the result is the same whichever
        // type the caller uses.
        public new void EndGenerationEvent(IGeneratorContext ctx)
        {
            base.EndGenerationEvent(ctx);
        }

        // When the node or its item has a non-empty MAX_LEN tag value, field-style assignment code
        // for the control name is returned; otherwise the suggested code is returned unchanged.
        private string GetControlFullPropertyAssignCode(string suggested)
        {
            if (WebPanelHelper.GetTagValueFromItem(this, true, true, (t) => t.Name == Jalnora.SELDAZO.Common.Constants.ConstTagInfo.MAX_LEN, false) != string.Empty)
            {
                return WebPanelHelper.GetControlFullPropertyAssignCodeField(this, this.GetControlName());
            }
            return suggested;
        }

        

        #endregion

        #region IWebFormGenerator Members

        // The merged class string is split back into an array, so the same merge rules apply as
        // for the data item's Classes.
        public string[] Classes { get { return WebFormHelper.FromStringToArray(WebFormHelper.MergeClassesToString(GetClasses())); } }
        #endregion

        #region ICondensedModeGenerator

        // Mirrors CondensedMode for callers that only know the condensed-mode interface.
        public bool IsCondensedModeItem
        {
            get
            {
                return CondensedMode;
            }
        }
        #endregion

        #region Grids

        // Builds a new aggregation text-block control on every access, placed in the grid table
        // after the rows close. The value shown is the aggregation variable reference when that
        // entry exists, otherwise the generic attribute reference. For AggregationText "Total" and
        // reference X, Prefixed yields "'Total' + X", and Postfixed or PostfixedWithDescription
        // yield "X + ' Total'".
        public WebPanelGeneratedControlInfo ColumnAggregationControl
        {
            get
            {
                Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo textInfo = WebPanelGeneratedSystemControlInfo[WebPanelControlNames.TextColumnAggregation];
                ITagHandler visibleTag = TagHandlerProvider.ControlInfoTagHandler;
                StringBuilder attributes = new StringBuilder();

                if (textInfo != null)
                {                    
                    // The control-info visible attribute is read only when the text system control
                    // exists.
                    attributes.Append(visibleTag.AttributeValue);
                }

                Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo aggregationsVariable = WebPanelGeneratedSystemControlInfo[WebPanelControlNames.AggregationVariable];

                string controlName = (aggregationsVariable != null) ? WebFormHelper.GetVariableReference(aggregationsVariable) : Jalnora.SELDAZO.Common.Helpers.WebFormHelper.GetAttributeReferenceForGenericControl(this); ;
                switch (this.AggregationFormat)
                {
                    case AggregationLayout_Enum.Prefixed:
                        controlName = string.Format("'{0}' + {1}", this.AggregationText, controlName);
                        break;
                    case AggregationLayout_Enum.Postfixed:
                    case AggregationLayout_Enum.PostfixedWithDescription:
                        controlName = string.Format("{0} + ' {1}'", controlName, this.AggregationText);
                        break;
                }
                StringBuilder resultingCode = new StringBuilder();
                resultingCode.Append(WebFormHelper.TextBlock(attributes.ToString(), controlName, this.ExtendedDataType.ToWebDataType()));

                WebPanelGeneratedControlInfo controlInfo = new WebPanelGeneratedControlInfo(this, this, resultingCode.ToString(), WebPanelGeneratedControlsSectionNames.GridTable, ControlType_Enum.Literal, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, WebPanelControlNames.TextColumnAggregation);
                controlInfo.GeneratedInSection = GeneratedInSection_Enum.AfterGridCloseRows;
                return controlInfo;
            }
        }

        // For a color picker with subsidiary actions, JavaScript is appended to the
        // control-specific properties: an sa call on the picker control name, whose function sets
        // each action target to this.getColor(), with the source code first when it is accepted.
        // With one action targeting T and an empty source, the appended text is "sa('P', function
        // () {gx.fn.setControlValue('T', this.getColor());});" after a newline, where P is the
        // picker name. Each call appends again.
        public void AppendSubsidiaryActions()
        {
            ControlInfoNode controlInfo = this.ControlInfoNode;
            if (controlInfo != null && controlInfo.ControlType == LanviRaControlType_Enum.ColorPicker)
            {
                var subsidiaryActions = this.ControlInfoNode.SubsidiaryActions;
                if (subsidiaryActions.Count > 0)
                {
                    this.ControlInfoNode.ControlSpecificProperties = this.ControlInfoNode.ControlSpecificProperties + "\nsa(\'" + this.ControlInfoNode.ColorOptionPickerControlName + "\', function () {";
                    foreach (var subsidiaryAction in subsidiaryActions)
                    {
                        var source = subsidiaryAction.Source;
                        if (IsValidSubsidiaryActionsSource(source))
                        {
                            GetValidSubsidiaryActionsSource(ref source);
                            this.ControlInfoNode.ControlSpecificProperties = this.ControlInfoNode.ControlSpecificProperties + source;
                        }
                        this.ControlInfoNode.ControlSpecificProperties = this.ControlInfoNode.ControlSpecificProperties + "gx.fn.setControlValue('" + subsidiaryAction.Target + "', this.getColor());";
                    }
                    this.ControlInfoNode.ControlSpecificProperties = this.ControlInfoNode.ControlSpecificProperties + "});";
                }
            }
        }
        // Rejects an empty source and the three exact getter names, and accepts any other text.
        private bool IsValidSubsidiaryActionsSource(string suggested)
        {
            if (suggested == "") return false;       
            if (suggested == "getSelectedColor") return false;
            if (suggested == "getSelectedColorText") return false;
            if (suggested == "getSelectedColorIndex") return false;

            return true;
        }
        // Rewrites the quoted getter forms in the source to getColor and getSelectedIndex, and
        // returns the same text it stores back through ref. For example, "x.getSelectedColor'"
        // becomes "x.getColor".
        private string GetValidSubsidiaryActionsSource(ref string suggested)
        {   
            suggested = suggested.Replace("getSelectedColor'", "getColor");
            suggested = suggested.Replace("getSelectedColorIndex'", "getSelectedIndex");            
            
            return suggested;
        }

        // The provider's name is read without a null check, so callers check the data provider
        // first. The script is inserted before the node.
        private void AppendColorOptionPickerInitialization(IGeneratorContext ctx, DataProvider dataprovider, string parameters)
        {                        
            StringBuilder resultingCode = new StringBuilder();
            LanviRaExtendedControlsHelper.AppendColorOptionPickerInitialization(resultingCode, dataprovider.Name, dataprovider, parameters);
            ctx.InsertBefore(this, resultingCode.ToString());            
        }
        private void AppendImageRegionSelectorInitialization(IGeneratorContext ctx, DataProvider dataprovider, string parameters)
        {
            StringBuilder resultingCode = new StringBuilder();
            LanviRaExtendedControlsHelper.AppendImageRegionSelectorInitialization(resultingCode, dataprovider.Name, dataprovider, parameters);
            ctx.InsertBefore(this, resultingCode.ToString());
        }

        // The slider values are passed as raw strings along with the data type name; the helper
        // builds the script, which is inserted before the node.
        private void AppendNumericSliderInitialization(IGeneratorContext ctx, string minValue, string maxValue, string step, string extendedDataType, Boolean showSliderNumbers, Boolean sliderNumbersReadonly)
        {
            StringBuilder resultingCode = new StringBuilder();
            LanviRaExtendedControlsHelper.AppendNumericSliderInitialization(resultingCode, minValue, maxValue, step, extendedDataType, showSliderNumbers, sliderNumbersReadonly);
            ctx.InsertBefore(this, resultingCode.ToString());
        }

        // The grid appends the aggregation control, and the method then returns true unless the
        // context value "InsertedAggregationControl" equals this control's name. With the default
        // empty string it returns true unless the control name is empty. Each read of
        // ColumnAggregationControl builds a fresh control.
        private bool AppendAggregationControl(IGeneratorContext ctx)
        {
            ((GridNode)this.ParentGrid).AppendAggregationControl(ctx, this, this.ColumnAggregationControl);
            return ctx.GetVariableValue<string>("InsertedAggregationControl", string.Empty) != this.ColumnAggregationControl.ControlName;
        }

        // Grid-based widget grids skip the variable when the node has control info without a
        // widget grid key, or when the node is a grid; the && test binds before the ||. Icon and
        // None formats need no variable. Otherwise an existing variable with the same internal
        // name is reset to its initialization value and no second one is added; each such entry
        // must be a GlobalVarExtraInfo or the cast throws.
        private void CreateAggregationVariable(IGeneratorContext ctx)
        {
            BaseGridNode gridParent = GetParent<BaseGridNode>();
            if (gridParent != null && gridParent.UseGridBasedWidget && (ControlInfoNode!=null && ControlInfoNode.WidgetGridKey==null || this.IsGrid))
                return;
            switch (this.AggregationFormat)
            {
                case AggregationLayout_Enum.Icon:
                case AggregationLayout_Enum.None:
                    break;
                default:
                    {
                        Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo groupreference = WebPanelGeneratedSystemControlInfo[WebPanelControlNames.AggregationVariable];
                        if (groupreference != null)
                        {
                            foreach (WebPanelGeneratedControlInfo varInControlList in VariablesSection.Controls.Where(p => p.Control.InternalName == groupreference.Name))
                            {
                                ((GlobalVarExtraInfo)varInControlList).Value = groupreference.InitializationValue;
                                return;
                            }
                            GlobalVarExtraInfo varInfo = new GlobalVarExtraInfo(this, ctx, groupreference, WebPanelGeneratedControlsSectionNames.RenderingVariables, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private);
                            VariablesSection.AddControl(varInfo);
                        }
                    }
                    break;
            }
        }

        //Genaration code for Grid Row selection is different and created by the grid
        public WebPanelGeneratedControlInfo GridRowSelectionControl
        {
            // Row selection needs both the text entry and the variable entry. When either is
            // missing the result is null, and the caller must handle that.
            get
            {
                //Find the variable to store the row selection
                Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo textInfo = WebPanelGeneratedSystemControlInfo[WebPanelControlNames.GridRowSelectionText];
                if (textInfo != null)
                {
                    Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo rowSelectionVar = WebPanelGeneratedSystemControlInfo[WebPanelControlNames.RowSelectionVariable];
                    if (rowSelectionVar != null)
                    {
                        return new WebPanelGeneratedControlInfo(this, this, WebFormHelper.TextBlock(WebFormHelper.EmptyAttributes, WebFormHelper.GetVariableReference(rowSelectionVar), rowSelectionVar.InitializationValue.ToWebDataType()), WebPanelGeneratedControlsSectionNames.GridTable, ControlType_Enum.Literal, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Internal, WebPanelControlNames.GridRowSelectionText);
                    }
                }
                return null;
            }
        }
        //IDisplayNameProvider        
        public override INodeLocation GetDisplayNameProvider(bool enumNameToUse, int position)
        {
            INodeLocation attLocation;

            int valid_position = position;
            // The ATTRIBUTE property must hold a KBObjectReference when set. A null value returns
            // null, and the position is passed on unchanged.
            KBObjectReference att = (KBObjectReference)GetPropertyValue(WebPanelPropertiesNames.ATTRIBUTE);

            if (att != null)
            {
                attLocation = att.ResolveLocation();
            }
            else
                return null;

            return attLocation.GetDisplayNameProvider(enumNameToUse, valid_position);
        }

        #endregion
        #region Grid Columns

        // Collects the grid variables: the aggregation variable when rendering is not disabled or
        // an aggregation is set, the row-selection variable twice (local in the grid table and
        // private among rendering variables), and the visibility variable when runtime selection
        // is on. The list is empty when none apply.
        public List<FormVariable> GridVariables(IGeneratorContext ctx)
        {
            List<FormVariable> controlInfoList = new List<FormVariable>();

            if (this.RenderingStyle != RenderingStyle.Disabled || this.Aggregation != Jalnora.SELDAZO.Common.AggregationType_Enum.None)
            {

                Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo groupreference = WebPanelGeneratedSystemControlInfo[WebPanelControlNames.AggregationVariable];
                if (groupreference != null)
                {
                    controlInfoList.Add(new GlobalVarExtraInfo(this, ctx, groupreference, WebPanelGeneratedControlsSectionNames.RenderingVariables, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private));
                }
            }

            Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo rowSelectionTextInfo = WebPanelGeneratedSystemControlInfo[WebPanelControlNames.GridRowSelectionText];
            if (rowSelectionTextInfo != null)
            {
                Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo rowSelectionVar = WebPanelGeneratedSystemControlInfo[WebPanelControlNames.RowSelectionVariable];
                if (rowSelectionVar != null)
                {
                    controlInfoList.Add(new GlobalVarExtraInfo(this, ctx, rowSelectionVar, WebPanelGeneratedControlsSectionNames.GridTable, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Local));
                    controlInfoList.Add(new GlobalVarExtraInfo(this, ctx, rowSelectionVar, WebPanelGeneratedControlsSectionNames.RenderingVariables, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private));
                }
            }
            Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Common.WebPanelGeneratedSystemControlInfo isVisibleVariableInfo = WebPanelGeneratedSystemControlInfo[WebPanelControlNames.IsVisibleVariable];
            if (RunTimeSelection && isVisibleVariableInfo != null)
            {
                controlInfoList.Add(new GlobalVarExtraInfo(this, ctx, isVisibleVariableInfo, WebPanelGeneratedControlsSectionNames.RenderingVariables, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private));
            }

            return controlInfoList;
        }
        string IGenericControl.GetCaptionForWidget(IGeneratorContext ctx)
        {
            // The widget caption uses the same display text as generation, with the flag set to
            // true.
            return this.GetDisplayText(ctx, true);
        }
        #endregion

        #region Obsolete interface members.
        // Each access returns a new empty list, so the value is never null and anything added to
        // it is discarded.
        [Obsolete("List is never null")]
        public List<WebPanelGeneratedControlInfo> UserControlInfoCollection
        {
            get
            {
                return new List<WebPanelGeneratedControlInfo>();
            }
        }
        #endregion
    }
}
