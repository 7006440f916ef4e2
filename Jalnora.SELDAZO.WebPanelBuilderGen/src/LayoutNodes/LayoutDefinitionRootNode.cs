/*
 * Builds the abstract web form XML for a dynamic layout, and supplies the variables, method stubs
 * and renaming tables that turn that layout into concrete panel output. GetAbstractWebForm wraps
 * the user region read from the KB object's web form in a main table, followed by an unused-items
 * section, and copies in any HTML forms it references. The grid and detail paths work differently.
 * They reload the user region through GetDynamicLayoutWebFormRoot and build control, variable and
 * event rename maps with GetControlsAndVariablesTransformationMap. They then rewrite that XML in
 * place and finally register each HTML form with a processor. GetMappedSource applies the same
 * maps to event source text with regular expressions, and many steps run only when LayoutType is
 * Grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using CodeFragment = Jalnora.SELDAZO.ObjectDesigner.Generator.CodeFragment;
using MethodCode = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodCode;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // Start, Refresh and Load are declared as events. The other methods are internal subroutines
    // whose names carry an {InternalName} placeholder, as do the Selected variable and the
    // MainTable control. Grid, GridTable, UserRegion and UnusedItemsSection use fixed names.
    // GetMethod below decides which declared methods receive a stub body and which return null.
    [MethodDef(LayoutDefinitionRootNode.EventsId.Start, MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "Start", true)]
    [MethodDef(LayoutDefinitionRootNode.EventsId.Refresh, MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "Refresh", true)]
    [MethodDef(LayoutDefinitionRootNode.EventsId.Load, MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "Load", true)]
    [MethodDef(LayoutDefinitionRootNode.EventsId.UpdatePagingControls, MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyMethodDefinedInCode, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef(LayoutDefinitionRootNode.EventsId.SubGridSearch, MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyMethodDefinedInCode, "'U_Search({InternalName})'", true)]
    [MethodDef(LayoutDefinitionRootNode.EventsId.SaveGridState, MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyMethodDefinedInCode, "'SaveGridState({InternalName})'", true)]
    [MethodDef(LayoutDefinitionRootNode.EventsId.LoadGridState, MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyMethodDefinedInCode, "'LoadGridState({InternalName})'", true)]
    [MethodDef(LayoutDefinitionRootNode.EventsId.RefreshGridActions, MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyMethodDefinedInCode, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef(LayoutDefinitionRootNode.EventsId.DisplayPersistentActions, MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyMethodDefinedInCode, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef(LayoutDefinitionRootNode.EventsId.DisplaySingleActions, MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyMethodDefinedInCode, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef(LayoutDefinitionRootNode.EventsId.HideMultipleActions, MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyMethodDefinedInCode, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef(LayoutDefinitionRootNode.EventsId.HideSingleActions, MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyMethodDefinedInCode, "'HideSingleActions({InternalName})'", true)]
    [MethodDef(LayoutDefinitionRootNode.EventsId.UserPagingFirst, MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyMethodDefinedInCode, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef(LayoutDefinitionRootNode.EventsId.UserPagingPrevious, MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyMethodDefinedInCode, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef(LayoutDefinitionRootNode.EventsId.UserPagingNext, MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyMethodDefinedInCode, "'U_PagingNext({InternalName})'", true)]
    [MethodDef(LayoutDefinitionRootNode.EventsId.UserPagingLast, MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyMethodDefinedInCode, "'U_PagingLast({InternalName})'", true)]
    [MethodDef(LayoutDefinitionRootNode.EventsId.MultirowItemSelectedSubroutine, MethodType_Enum.Internal, MethodVisibilityType_Enum.OnlyMethodDefinedInCode, "'ProcessSelection({InternalName})'", true)]
    [VariableDef(LayoutDefinitionRootNode.VariablesId.Selected, VariableVisibilityType_Enum.VariablesReferersInLayout, "Selected_{InternalName}", true)]
    [ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.OnlyControlDefinedInForm, "MainTable_{InternalName}", false)]
    [ControlDef(LayoutDefinitionRootNode.ControlsId.Grid, ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "Grid", true)]
    [ControlDef(LayoutDefinitionRootNode.ControlsId.GridTable, ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "GridTable", true)]
    [ControlDef(LayoutDefinitionRootNode.ControlsId.UserRegion, ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "UserRegion", true)]
    [ControlDef(LayoutDefinitionRootNode.ControlsId.UnusedItemsSection, ControlType_Enum.Table, ControlVisibilityType_Enum.Always, "UnusedItemsSection", true)]
    [ChildDefinition(typeof(LayoutDefinitionEventsNode), false, true)]
    [ChildDefinition(typeof(LayoutDefinitionUIElementsNode), false, false)]
    [NodeDefinition("LayoutDefinitionRoot", false, "WebDynamicLayout", InternalNameVisible = false, CaptionProperties = "Title")]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        // Property names that GetMappedSource joins into one regex alternation, matched
        // case-insensitively, to recognise a variable used as a control, such as "&Name.Visible".
        // Adding a name here widens which references go through the variable-as-control map
        // instead of the plain variable map.
        internal static readonly string[] webControlProperties = new string[] { "BackColor", "BackStyle", "Class", "Enabled", "FontBold",
            "FontItalic", "FontName", "FontSize", "FontStrikethru", "FontUnderline", "ForeColor", "Format", "Height", "HorizontalAlignment",
            "InputHistory", "IsPassword", "Link", "LinkTarget", "RightButton", "TooltipText", "Visible", "Width" };

        #region Constructors

        public LayoutDefinitionRootNode(FormDesignerPart formDesignerPart)
            : base(formDesignerPart)
        {

        }

        public LayoutDefinitionRootNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(formDesignerPart)
        {

        }

        #endregion

        #region Public Properties

        public override string InternalCaption
        {
            get
            {
                // A null or empty Title falls back to the base caption, so the node always shows
                // some caption.
                return string.IsNullOrEmpty(Title) ? base.InternalCaption : Title;
            }
        }

        // The value lives in the node's property bag. Its default comes from GetDefaultValue, not
        // from the DefaultValue attribute alone, and IsVisibleProperty hides it from the property
        // grid.
        [Category("Web Form Generation")]
        [DefaultValue(WebFormGenerators_Enum.Responsive)]
        [BaseDesignerNodeVisibleResolver("")]
        [NodePropertyDefinition()]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
            set { SetPropertyValue("WebFormGenerator", value); }
        }

        #endregion

        #region GetDefaultValue override

        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The base resolver is asked first. Only when it cannot resolve the name does this
            // node supply a default of its own.
            if (base.GetDefaultValue(propertyName, properties, out value)) return true;

            if (propertyName == "WebFormGenerator")
            {
                // The default follows the model: a responsive model gives Responsive, any other
                // gives Adaptive, whatever the DefaultValue attribute says.
                bool isResponsiveWebform = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model);
                value = isResponsiveWebform ? WebFormGenerators_Enum.Responsive : WebFormGenerators_Enum.Adaptive;
                return true;
            }

            // Any other property name that reaches this point is an error. The exception message
            // carries the property name and this node's path, so a new property added here needs
            // its own branch above.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        #endregion

        #region IsVisibleProperty Overrides

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only WebFormGenerator is hidden; every other property name is reported as visible.
            if (propertyName == "WebFormGenerator")
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Validation

        protected override bool InternalValidateData(OutputMessages output)
        {
            // Validation reduces to one check: the layout must contain at least one UI element.
            return ValidateComponentsPresence(output);
        }

        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();

            // A missing UI elements child and an empty one are treated the same way. The error is
            // positioned at this node and validation fails.
            if(uiElements == null || uiElements.Children.Count == 0)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        #endregion

        #region IWebFormGenerator methods

        #region Abstract Layout

        // The result is a GxMultiForm with a single layout Form (id 1) holding MainTable. Its
        // first row holds the user region and its second row holds the unused-items section.
        // contentContainer links the steps: it is the user region node from the part's web form,
        // or null when the form has none.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // rootId="1" points at the Form with id="1" opened here, which holds the main layout.
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");

            sb.Append(WebLayoutHelper.BeginLayout());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable")));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            XmlNode contentContainer;
            // The out node still belongs to the document parsed from the part, so later steps can
            // reach other Form elements through its OwnerDocument.
            AppendDynamicLayoutContent(sb, webFormPart, out contentContainer);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            // The user region must be known before this step, so the unused section can tell
            // whether the Selected variable is already placed there.
            AppendUnusedControlsContent(sb, webFormPart, contentContainer);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());

            sb.Append("</detail></Form>");
            // Referenced HTML forms are appended after the layout Form closes, so they become
            // sibling Form elements inside GxMultiForm.
            AppendLayoutsUsedInUserRegion(sb, contentContainer);
            sb.Append("</GxMultiForm>");

            return sb.ToString();
        }

        // Each html element in the user region names a Form through its formId attribute. That
        // Form is copied whole from the same source document. A null node, when the form had no
        // user region, appends nothing.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {

            if (node != null)
            {
                foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
                {
                    sb.Append(node.OwnerDocument.SelectSingleNode($"//Form[@id={htmlNode.Attributes["formId"].Value}]").OuterXml);
                }
            }
        }

        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            // Layout items that the user region does not place are collected in a table that
            // always occupies one row.
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(ControlsId.UnusedItemsSection), null));


            sb.Append(WebLayoutHelper.BeginTableRow());

            List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

            // The && binds tighter than ||, so the cell is added only for grid layouts where
            // either there is no user region at all, or neither the region's data elements nor any
            // referenced HTML form reference the Selected variable. For example, a grid whose
            // region already holds a data element for that variable gets no extra cell.
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid && (contentContainer == null || contentContainer.SelectSingleNode(this.SelectedVariableXpathSearchExpression) == null
                && !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null)))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> propertyOverrides = new Dictionary<string, object>();
                // The Selected check box is placed without a label.
                propertyOverrides["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId(VariablesId.Selected), null, InternalName, null, propertyOverrides));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            // Each UI element that implements IDynamicLayoutDefinitionNode adds its own unplaced
            // controls. It receives the region and HTML forms so it can see what is already
            // placed.
            foreach (var child in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                (child as IDynamicLayoutDefinitionNode).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Returns the Form elements referenced by html nodes under the container, in document
        // order. The list is empty when the container is null.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> htmlFormNodes = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode htmlNode in contentContainer.SelectNodes(".//html"))
                {
                    htmlFormNodes.Add(contentContainer.OwnerDocument.SelectSingleNode($"//Form[@id=\"{htmlNode.Attributes["formId"].Value}\"]"));
                }
            }

            return htmlFormNodes;
        }


        // The data element that binds the Selected variable in the abstract layout. If the
        // variable name resolved to "Selected_A", the expression would be
        // .//data[@attribute="&Selected_A"].
        public string SelectedVariableXpathSearchExpression
            => $".//data[@attribute=\"&{this.GetVariableNameFromId(VariablesId.Selected)}\"]";

        // Same lookup inside HTML forms, where a variable is referenced by a gxAttribute element's
        // AttID attribute.
        public string SelectedVariableHTMLXpathSearchExpression
            => $".//gxAttribute[@AttID=\"&{this.GetVariableNameFromId(VariablesId.Selected)}\"]";

        // The user region may be either a table or a section with the UserRegion control name. The
        // XPath union lets SelectSingleNode return whichever comes first in document order.
        public string UserRegionXpathSearchExpression
            => $".//table[@controlName=\"{this.GetControlNameFromId(ControlsId.UserRegion)}\"] | .//section[@controlName=\"{this.GetControlNameFromId(ControlsId.UserRegion)}\"]";

        // Finds the grid by its layout-time control name. After ApplyGridSpecificTransformations
        // renames the grid, this expression no longer finds it.
        public string GridXpathSearchExpression
            => $".//grid[@controlName=\"{this.GetControlNameFromId(ControlsId.Grid)}\"]";

        // The user region is copied verbatim when the part's web form has one. For grid layouts it
        // must contain the Grid control, or an exception is thrown. Without a region, a default
        // one is written: one cell, plus an empty grid wrapping a one-row GridTable when the
        // layout is a grid. The out node stays null in that case.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument formLayout = new XmlDocument();
            // The editable content must be well-formed XML; LoadXml throws an XmlException
            // otherwise.
            formLayout.LoadXml(webFormPart.EditableContent);
            node = formLayout.SelectSingleNode(UserRegionXpathSearchExpression);
            if (node != null)
            {
                if (this.LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId(ControlsId.Grid)));
                }
                sb.Append(node.OuterXml);
            }
            else
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId(ControlsId.UserRegion)));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());
                if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                {
                    sb.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId(ControlsId.Grid), null));
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId(ControlsId.GridTable)));
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.EndTableRow());
                    sb.Append(WebLayoutHelper.EndTable());
                    sb.Append(WebLayoutHelper.EndGrid());
                }
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
            }
        }

        #endregion

        #region HTML Layout

        // No HTML layout is produced for this node. Only the abstract form above carries content.
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }
        #endregion

        #endregion

        #region IVariablesGenerator Methods

        // Only grid layouts declare a variable: one Boolean bound to the Selected id. Other
        // layouts yield an empty sequence, and nothing runs until the result is enumerated.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                Variable var = new Variable(varPart);
                var.Type = Artech.Genexus.Common.eDBType.Boolean;
                yield return new FormVariable(var, VariablesId.Selected);
            }
        }
        #endregion

        #region IMethodsGenerator Overrides

        // Internal grid subroutines get a one-line stub, or null when the layout is not a grid.
        // Start and Refresh always get a comment naming the method type. Load gets that comment
        // only for grids, and every other method goes to the base. The "'SaveGridSettings'"
        // literal is compared including its quote characters.
        public override string GetMethod(MethodDefAttribute method)
        {
            if (method.InternalId == EventsId.DisplayMultipleActions
                || method.InternalId == EventsId.DisplayPersistentActions
                || method.InternalId == EventsId.DisplaySingleActions
                || method.InternalId == EventsId.UpdatePagingControls
                || method.InternalId == EventsId.HideMultipleActions
                || method.InternalId == EventsId.HideSingleActions
                || method.InternalId == EventsId.LoadGridState
                || method.InternalId == EventsId.SaveGridState
                || method.InternalId == EventsId.SubGridSearch
                || method.InternalId == EventsId.RefreshGridActions
                || method.InternalId == "'SaveGridSettings'"
                || method.InternalId == EventsId.UserPagingPrevious
                || method.InternalId == EventsId.UMultirowItemSelected
                || method.InternalId == EventsId.UserPagingFirst
                || method.InternalId == EventsId.UserPagingLast
                || method.InternalId == EventsId.UserPagingNext
                || method.InternalId == EventsId.MultirowItemSelectedSubroutine)
            {
                // A null body for non-grid layouts, as opposed to the stub text below.
                if (this.LayoutType != DynamicLayoutTypeEnum.Grid)
                    return null;
                return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
            }
            if (method.InternalId == EventsId.Start || method.InternalId == EventsId.Refresh)
                return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            if (method.InternalId == EventsId.Load)
            {
                if (this.LayoutType != DynamicLayoutTypeEnum.Grid)
                    return null;
                return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            }
            return base.GetMethod(method);
        }
        #endregion

        #region IWebMethodsGenerator Overrides

        public string GetStandardEventNameSourceFromId(string eventId)
        {
            // The events part source is parsed again on every call; nothing is cached between
            // calls.
            List<CodeFragment> fragments = CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
            Dictionary<MethodDefAttribute, MethodCode> methodCode = GetEventsPartGeneratedEvents(fragments);

            // Among the generated events, the first definition whose InternalId equals eventId is
            // used. The result is null when there is none.
            MethodDefAttribute method = methodCode.Keys.FirstOrDefault(def => def.InternalId == eventId);

            return method != null ? methodCode[method].Source : null;
        }

        #endregion

        #region ISelectWebFormGenerator Overrides

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // This node never supplies parameters for a method.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // User-written parameters are never kept for any method.
            return false;
        }

        #endregion

        public override List<string> GetCustomizableContentFields()
        {
            // The result lists the InternalName of every direct UI element child, in child order.
            // GetMappedSource and the rename maps use these names as content slot names.
            List<string> ucItems = new List<string>();
            
            foreach (BaseDesignerNode uiElement in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                ucItems.Add(uiElement.InternalName);
            }
            return ucItems;
        }

        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            // Returns the first event node whose MethodName equals methodName exactly, or null
            // when no node matches.
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            // The null-conditional and ?? make a missing events child yield an empty sequence
            // instead of throwing.
            return GetChildByType<LayoutDefinitionEventsNode>()?.Children.OfType<LayoutDefinitionEventNode>() ?? System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();
        }

        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            // Each call starts from a fresh parse of the part's web form. Changes made here
            // therefore never reach the part, and only the user region element is returned.
            XmlNode node = GetDynamicLayoutWebFormRoot();
            ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return node.OuterXml;
        }

        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            // HTML forms are gathered before any change, keyed by their original formId.
            // UpdateHtmlForms later rewrites those formId attributes, so the lookup must happen
            // first.
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            Dictionary<string, string> controlsTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variablesTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variableAsControlTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariableTransformationMap = new Dictionary<string, string>();

            // All four maps are filled from the same content before any rewriting. Later steps
            // then rename consistently, whatever they change.
            GetControlsAndVariablesTransformationMap(content, controlsTransformationMap, variablesTransformationMap, variableAsControlTransformationMap, auxiliarVariableTransformationMap);

            // This indexer throws KeyNotFoundException unless the grid entry exists, and that
            // entry is added only when content.ImplementsGrid() is true. The grid step runs before
            // namespacing because it locates the grid and the Selected variable by their
            // layout-time names.
            ApplyGridSpecificTransformations(node, content,
                controlsTransformationMap[this.GetControlNameFromId(ControlsId.Grid)], gridSDTCollection,
                htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, variablesTransformationMap);
            // Auxiliary variable references are renamed before the content nodes apply their own
            // transformations.
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariableTransformationMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            // Unused attribute groups and actions are removed after the instance transformations,
            // which still look for them by their layout names.
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

            AddNamespaceToControlNamesAndEvents(node, controlsTransformationMap, layoutEventsMap, htmlFormNodes);
            // HTML forms are registered only after every rename, so the processor receives their
            // final content.
            UpdateHtmlForms(node, htmlFormNodes, processor);
            // Runs last and appends to the first grid/table it finds. The section's control name
            // comes straight from content and is not passed through the rename maps.
            AddInvisibleAttributes(node, content);
        }

        /// <summary>
        /// Removes elements by name from Web Form, based on the content instance. If an element is not present in the content instance, it's 
        /// associated AbstractForm entry is removed from the UserRegion (this is not done automatically for attributes)
        /// </summary>
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            // Matches are collected first and removed only after every search has finished, so no
            // node is removed while a SelectNodes result is still being walked. An element counts
            // as missing when no content node has a LayoutSlotName equal to its InternalName. With
            // no content nodes at all, every attributes group and action is removed.
            List<XmlNode> nodesToRemove = new List<XmlNode>();
            foreach (LayoutDefinitionAttributesNode elem in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach(XmlNode abstractFormNode in node.SelectNodes(elem.AttributesTableXpathSearchExpression))
                {
                    nodesToRemove.Add(abstractFormNode);
                }
                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach(XmlNode formNode in htmlFormNode.SelectNodes(elem.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToRemove.Add(formNode);
                    }
                }
            }
            // Actions follow the same rule, but each action supplies its own abstract-form and
            // HTML-form search expressions.
            foreach (LayoutDefinitionActionNode elem in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode abstractFormNode in node.SelectNodes(elem.GetAbstractFormSearchExpression()))
                {
                    nodesToRemove.Add(abstractFormNode);
                }
                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode formNode in htmlFormNode.SelectNodes(elem.GetHTMLFormSearchExpression()))
                    {
                        nodesToRemove.Add(formNode);
                    }
                }
            }
            foreach(XmlNode nodeToRemove in nodesToRemove)
            {
                nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
            }
        }

        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            // Passes the variable slots that the stored web form already shows, so the content can
            // report only the attributes and variables that have no place yet.
            IEnumerable<string> variableSlotsInWebForm = this.GetVariableSlotsInWebForm();
            IEnumerable<string> unaddressedAttributes = content.GetInvisibleAttributes(variableSlotsInWebForm);
            IEnumerable<string> unaddressedVariables = content.GetInvisibleVariables(variableSlotsInWebForm);

            // Nothing is added when content reports no unplaced attributes and no unplaced
            // variables.
            if(!unaddressedAttributes.IsEmpty() || !unaddressedVariables.IsEmpty())
            {
                // The relative path finds the first table directly inside a grid. With no such
                // table, unplaced items are silently left out.
                XmlNode gridTable = node.SelectSingleNode(".//grid/table");
                if (gridTable != null)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    // The section's class is fixed to Section_Invisible, and its control name is
                    // supplied by the content.
                    sb.Append(WebLayoutHelper.BeginSection(controlName: content.GetInvisibleControlsSectionName(), className: "Section_Invisible"));
                    foreach(string attName in unaddressedAttributes)
                    {
                        sb.Append(WebLayoutHelper.BeginSectionItem());
                        sb.Append(WebLayoutHelper.Attribute(attName));
                        sb.Append(WebLayoutHelper.EndSectionItem());
                    }
                    foreach (string varName in unaddressedVariables)
                    {
                        sb.Append(WebLayoutHelper.BeginSectionItem());
                        sb.Append(WebLayoutHelper.Variable(varName));
                        sb.Append(WebLayoutHelper.EndSectionItem());
                    }
                    sb.Append(WebLayoutHelper.EndSection());
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());

                    // The fragment is parsed as its own document with the table row as its single
                    // root. Nodes from another XmlDocument must be imported before AppendChild
                    // accepts them.
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(sb.ToString());
                    gridTable.AppendChild(gridTable.OwnerDocument.ImportNode(doc.DocumentElement, deep: true));
                }
            }
        }
        

        // Yields the InternalName of each variable node whose variable appears in the stored user
        // region or in any HTML form it references. The stored form is reloaded from the part, not
        // taken from any node being transformed. The results are produced lazily as the caller
        // enumerates them.
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlForms = this.GetHTMLFormNodes(node);
            foreach (var nodeWithVar in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (node.SelectSingleNode(nodeWithVar.VariableXpathSearchExpression) != null 
                    || htmlForms.Values.Any(hf => hf.SelectSingleNode(nodeWithVar.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return nodeWithVar.InternalName;
                }
            }
        }

        

        // All content nodes transform the abstract layout first. Then, for each HTML form, every
        // content node transforms that form, so each form sees the content nodes in the same
        // order.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, 
            IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode attNode in contentNodes)
            {
                attNode.ApplyTransformation(node, uiElementsNode);
            }
            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode contentNode in contentNodes)
                {
                    contentNode.ApplyTransformationToHtmlForm(htmlFormNode, uiElementsNode);
                }
            }
        }

        private void ApplyGridSpecificTransformations(XmlNode node, ILayoutContent content, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes,
            string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            // The grid is found by its layout name. A form without it stops generation with a
            // message naming the KB object and the expected grid control name.
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, FormDesignerPart.KBObject.Name, this.GetControlNameFromId(ControlsId.Grid)));
            }
            // The controlName attribute exists here because the XPath that found the node matched
            // on it.
            gridNode.Attributes["controlName"].Value = gridControlName;
            // The collection property is set only when a collection name is given. A null leaves
            // the grid's existing value alone.
            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }

            XmlDocument propertiesDoc = new XmlDocument();
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string propXml = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                // Map entries whose value is null are skipped, since Replace cannot take a null
                // replacement. All names are replaced in one pass, and only whole names match, so
                // a name that is a prefix of another leaves the longer name intact.
                Dictionary<string, string> replacements = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> nameValue in variableNameMap.Where(x => x.Value != null))
                {
                    replacements[nameValue.Key] = nameValue.Value;
                    // Inside the serialized property XML a variable reference may appear raw or
                    // with "&" escaped as "&amp;". For example, "&Selected_X" also appears as
                    // "&amp;Selected_X", so both forms are replaced.
                    replacements[nameValue.Key.Replace("&", "&amp;")] = nameValue.Value.Replace("&", "&amp;");
                }
                if (replacements.Count > 0)
                {
                    // Alternatives are ordered longest first, and the lookahead rejects a match
                    // followed by a letter, digit or underscore. Because every match is exactly
                    // one of the keys, the replacements lookup cannot miss. For example, with
                    // "&Selected_A" mapped to "&IsSel", both "&Selected_A" and "&amp;Selected_A"
                    // are rewritten, but "&Selected_AB" is not.
                    propXml = Regex.Replace(propXml, "(" + string.Join("|", replacements.Keys.OrderByDescending(k => k.Length).Select(Regex.Escape)) + ")(?![A-Za-z0-9_])", m => replacements[m.Value]);
                }

                XmlDocument xd = new XmlDocument();
                xd.LoadXml(propXml);

                // Column counts for the four screen sizes are updated in place or added as new
                // Property entries.
                SetCustomProperty(xd, "multi_columns_xs", content.GetColumnsExtraSmall().ToString());
                SetCustomProperty(xd, "multi_columns_sm", content.GetColumnsSmall().ToString());
                SetCustomProperty(xd, "multi_columns_md", content.GetColumnsMedium().ToString());
                SetCustomProperty(xd, "multi_columns_lg", content.GetColumnsLarge().ToString());

                // The edited custom properties become the content of propertiesDoc. The grid,
                // ordering, paging and unique settings below are then added to this document.
                propertiesDoc.InnerXml = xd.OuterXml;
            }
            else
            {
                // A grid without custom properties starts from an empty Properties root. In that
                // case no column counts are written.
                propertiesDoc.InnerXml = "<Properties></Properties>";
            }

            // An empty or null ordering leaves ControlOrder unchanged. ControlWhere is written on
            // every call, even when conditions is empty.
            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(propertiesDoc, "ControlOrder", orders);
            }
            SetProperty(propertiesDoc, "ControlWhere", conditions);

            // Paging maps to two properties. "InfiniteScrolling" mode gives infinite scrolling
            // with a Form or Grid scroll bar, Grid being chosen for any other scroll bar value.
            // Every other paging mode gives one page at a time.
            if (content.GetPagingMode() == "InfiniteScrolling")
            {
                SetProperty(propertiesDoc, "InfiniteScrolling", "Infinite scrolling");
                if (content.GetScrollBar() == "Form")
                {
                    SetProperty(propertiesDoc, "ScrollBar", "Form");
                }
                else
                {
                    SetProperty(propertiesDoc, "ScrollBar", "Grid");
                }
            }
            else
            {
                SetProperty(propertiesDoc, "InfiniteScrolling", "One page at a time");
            }

            // A unique setting is written only when content asks for it and the unique value
            // carries data; otherwise nothing is set.
            UniqueType unique = content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null;
            if (unique?.Data != null)
            {
                SetProperty(propertiesDoc, Common.ExtendProperties.UniqueHelper.UNIQUE_GRID_PROPERTY,
                    Common.ExtendProperties.UniqueHelper.UniqueCustomPropertyValue(unique));
            }

            // The whole properties document is serialized back into the grid attribute, replacing
            // the previous value.
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", propertiesDoc.OuterXml);

            // rows receives maxRows as a decimal string, creating the attribute when it is
            // missing.
            SetXmlProperty(gridNode, "rows", maxRows.ToString());
            DataSelector dataSelector = content.GetDataSelector();
            // Without a data selector, both selector attributes are left as they were on the grid.
            if (dataSelector != null)
            {
                SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
                SetXmlProperty(gridNode, "dataSelectorParameters", String.Join(",", content.GetDataSelectorParameters()));
            }

            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            // The property is matched by exact Name text. If found, only the sibling Value text
            // changes. Otherwise a new Property with Name and Value is appended to the first
            // Properties element.
            XmlNode propertyValueNode = customPropDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");
            if (propertyValueNode != null)
            {
                propertyValueNode.ParentNode.SelectSingleNode("./Value").InnerText = value;
                return;
            }

            XmlNode newProperty = customPropDoc.CreateElement("Property");
            XmlNode propertyName = customPropDoc.CreateElement("Name");
            XmlNode propertyValue = customPropDoc.CreateElement("Value");
            propertyName.InnerText = propName;
            propertyValue.InnerText = value;
            newProperty.AppendChild(propertyName);
            newProperty.AppendChild(propertyValue);
            customPropDoc.SelectSingleNode("//Properties").AppendChild(newProperty);
        }

        // With row selection, every Selected reference in the grid and HTML forms is renamed to
        // the mapped name. That name comes from AddControlTransformationsForGrids and keeps its
        // leading "&". If none is found anywhere, generation fails. Without row selection, every
        // such reference is removed.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The key carries the "&" prefix that AddControlTransformationsForGrids used. The
                // indexer throws when the content did not implement a grid.
                string newSelectedVariableName = variableNameMap["&" + this.GetVariableNameFromId(VariablesId.Selected)];
                bool hadSelected = false;
                foreach (XmlNode selectedNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    // Only the attribute value changes; the element stays where the designer
                    // placed it.
                    selectedNode.Attributes["attribute"].Value = newSelectedVariableName;
                    hadSelected = true;
                }
                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedNode in htmlNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedNode.Attributes["AttID"].Value = newSelectedVariableName;
                        hadSelected = true;
                    }
                }
                // hadSelected is true when at least one reference was renamed, whether in the grid
                // or in an HTML form.
                if (!hadSelected)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                foreach (XmlNode selectedNode in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    // Removing the element drops the Selected column entirely when row selection
                    // is not wanted.
                    selectedNode.ParentNode.RemoveChild(selectedNode);
                }
                foreach (XmlNode htmlNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedNode in htmlNode.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedNode.ParentNode.RemoveChild(selectedNode);
                    }
                }
            }
        }

        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            // As with the grid path, a fresh copy of the stored user region is transformed and
            // returned, and webFormNode serves as the HTML form processor.
            XmlNode node = GetDynamicLayoutWebFormRoot();
            ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);
            return node.OuterXml;
        }

        // The detail path runs a subset of the grid path. It skips grid properties, removal of
        // missing elements and invisible attributes, but keeps the same order for renaming,
        // instance transformations, namespacing and HTML form registration.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, 
            Dictionary<string, string> layoutEventsMap)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variablesTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variableAsControlTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariableTransformationMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variablesTransformationMap, variableAsControlTransformationMap, auxiliarVariableTransformationMap);

            // Collected before any rename and before UpdateHtmlForms, so the keys are still the
            // original formId values.
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariableTransformationMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        // Keys and values both carry the "&" prefix, for example "&Total" mapped to "&" plus the
        // generated name. Abstract data elements and HTML gxAttribute elements are matched by
        // exact value and renamed in place.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (KeyValuePair<string, string> auxiliarVarPair in auxiliarVariablesMap)
            {
                foreach (XmlNode auxiliarVariableInformationNode in node.SelectNodes($".//data[@attribute=\"{auxiliarVarPair.Key}\"]"))
                {
                    auxiliarVariableInformationNode.Attributes["attribute"].Value = auxiliarVarPair.Value;
                }
            }

            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> nameWithNamespacePair in auxiliarVariablesMap)
                {
                    foreach (XmlNode auxiliarVariableInformationNode in htmlFormNode.SelectNodes($".//gxAttribute[@AttID=\"{nameWithNamespacePair.Key}\"]"))
                        auxiliarVariableInformationNode.Attributes["AttID"].Value = nameWithNamespacePair.Value;
                }
            }
        }

        // The abstract layout gets controlName and onClickEvent renamed; HTML forms get eventGX,
        // Event, ControlName and id renamed. An XPath that starts with "//" is evaluated from the
        // document root even when it is called on a node. These queries therefore cover the whole
        // document that holds the node.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (KeyValuePair<string, string> nameWithNamespacePair in controlNameMap)
            {
                foreach (XmlNode elemWithControlName in node.SelectNodes($"//*[@controlName=\"{nameWithNamespacePair.Key}\"]"))
                {
                    WebLayoutHelper.SetProperty(elemWithControlName, "controlName", nameWithNamespacePair.Value);
                }
            }

            foreach (KeyValuePair<string, string> eventPair in layoutEventsMap)
            {
                foreach (XmlNode elemWithControlName in node.SelectNodes($"//*[@onClickEvent=\"{eventPair.Key}\"]"))
                {
                    WebLayoutHelper.SetProperty(elemWithControlName, "onClickEvent", eventPair.Value);
                }
            }

            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> eventPair in layoutEventsMap)
                {
                    foreach (XmlNode elemWithControlName in htmlFormNode.SelectNodes($"//*[@eventGX=\"{eventPair.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(elemWithControlName, "eventGX", eventPair.Value);
                    }
                    foreach (XmlNode elemWithControlName in htmlFormNode.SelectNodes($"//*[@Event=\"{eventPair.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(elemWithControlName, "Event", eventPair.Value);
                    }
                }

                foreach (KeyValuePair<string, string> controlPair in controlNameMap)
                {
                    foreach (XmlNode elemWithControlName in htmlFormNode.SelectNodes($"//*[@ControlName=\"{controlPair.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(elemWithControlName, "ControlName", controlPair.Value);
                    }
                }

                foreach (KeyValuePair<string, string> namePair in controlNameMap)
                {
                    foreach (XmlNode elemWithId in htmlFormNode.SelectNodes($"//*[@id=\"{namePair.Key}\"]"))
                    {
                        WebLayoutHelper.SetProperty(elemWithId, "id", namePair.Value);
                    }
                }
            }
        }

        // Each form's inner XML is handed to the processor, and the number it returns replaces the
        // formId on the matching html element. The key is the original formId collected before any
        // change.
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (KeyValuePair<string, XmlNode> htmlFormNode in htmlFormNodes)
            {
                XmlNode formNode = node.SelectSingleNode($".//html[@formId=\"{htmlFormNode.Key}\"]");
                int newHTMLFormId = processor.AddHTMLFormSection(htmlFormNode.Value.InnerXml);
                formNode.Attributes["formId"].Value = newHTMLFormId.ToString();
            }
        }

        // Maps each html element's formId to the Form element with that id in the same document.
        // Dictionary.Add throws ArgumentException when two html elements share a formId.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode($"//Form[@id=\"{htmlNode.Attributes["formId"].Value}\"]"));
            }

            return htmlFormNodes;
        }

        // The source goes through four rewrite passes, each fed to an evaluator built from one
        // map: control names, then variables used with a control property, then plain variables,
        // then Do calls through the method map. Finally, conditional slots that do not apply are
        // stripped. The variable-as-control pass runs before the plain variable pass, so
        // references followed by a property go through their own map.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variablesTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variableAsControlTransformationMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variablesTransformationMap, variableAsControlTransformationMap);
            Dictionary<String, String> methodNameMap = content.GetMethodNameTransformationMap(this);

            // Control names are renamed first. Every whole word is matched, also at the very start
            // or end of the source text and beside another name with one separator.
            string mappedSource = Regex.Replace(layoutSource, "(?<!\\w)(\\w+)(?!\\w)", new Common.ControlMatchEvaluator(controlNameMap).Evaluator);
            // Group 1 captures the "&" and the variable name before one character and a listed
            // property name. An optional trailing non-word character is included in the match.
            mappedSource = Regex.Replace(mappedSource, "(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + ")\\W?",
                new Common.ControlMatchEvaluator(variableAsControlTransformationMap).Evaluator, RegexOptions.IgnoreCase);
            // Any remaining "&" reference, a letter followed by letters, digits or underscores, is
            // passed to the variable map evaluator together with at most one following non-word
            // character.
            mappedSource = Regex.Replace(mappedSource, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new Common.ControlMatchEvaluator(variablesTransformationMap).Evaluator);
            // Matches Do followed by whitespace and a name in single or double quotes. Group 1
            // keeps the quotes, and the greedy ".+" runs to the last quote on that line.
            mappedSource = Regex.Replace(mappedSource, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new Common.ControlMatchEvaluator(methodNameMap).Evaluator);
            mappedSource = RemoveUnneededSlots(mappedSource, content);

            return mappedSource;
        }

        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            // Only grid content has conditional slots to strip; other content is returned
            // unchanged.
            if(content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            return eventSource;
        }

        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string result = eventSource;
            // The row selection slot is removed when the grid has no row selection.
            if(!content.HasRowSelection())
            {
                result = Common.LayoutConditionalSlotHelper.RemoveSlot(EventSlotId.GridHasRowSelection, result);
            }
            // The grid actions slot is removed when the grid has no associated actions.
            if(!content.HasActions())
            {
                result = Common.LayoutConditionalSlotHelper.RemoveSlot(EventSlotId.GridHasGridAssociatedActions, result);
            }
            return result;
        }

        // Calls the full overload with a throwaway auxiliary map. Its entries still reach
        // variableNameMap, because the full overload copies them there. Any exception is logged
        // and swallowed, so callers can receive maps that are only partly filled.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, 
            Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            try
            {
                Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
                GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
            }
            catch (System.Exception ex)
            {
                LanviRa.Utils.ErrorHandler.ExceptionToAllLogs(ex, Model);
            }
        }

        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, 
            Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap,
            Dictionary<string, string> auxiliarVariablesMap)
        {
            // Add, not the indexer, is used here, so the maps passed in must not already hold the
            // UserRegion key.
            controlNameMap.Add(this.GetControlNameFromId(ControlsId.UserRegion), content.GetUserRegionControlName());

            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            // Dictionary.Add throws on a duplicate key. This happens when a child node or the grid
            // step has already mapped the same "&name" as an auxiliary variable.
            foreach (KeyValuePair<string, string> auxiliarVarPair in auxiliarVariablesMap)
                variableNameMap.Add(auxiliarVarPair.Key, auxiliarVarPair.Value);

            // Fresh copy of the stored user region. The generic control names below come from the
            // form as the designer saved it.
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            // These two steps fill only names that are still unmapped. Mappings from the grid, the
            // children and the user region therefore take precedence over the generic fallback
            // names.
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        { 
            // Grid entries are added only for grid content. The Selected variable uses the
            // indexer, so it overwrites any earlier entry for that key.
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(this.GetControlNameFromId(ControlsId.Grid), content.GetGridControlName());
                variableNameMap["&" + this.GetVariableNameFromId(VariablesId.Selected)] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, 
            Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (var contentNode in content.GetContentNodes())
            {
                // Each content node adds its own control, variable and variable-as-control
                // renames, using the layout's UI elements to find its slot.
                contentNode.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable auxiliarVar in GetAuxiliarVariables())
            {
                // Keys are "&" plus the layout variable name, and values are "&" plus the name the
                // content gives that variable in the generated panel.
                variableNameMap["&" + auxiliarVar.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(auxiliarVar.Name);
            }
        }

        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            // The "//" search covers the whole document, not just the user region. Elements with
            // an empty controlName are skipped, and names already in the map keep their earlier
            // mapping.
            foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
                {
                    controlNameMap[node.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["controlName"].Value);
                }
            }
        }

        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode htmlFormNode in dynLayoutForm.SelectNodes(".//html"))
            {
                // The scan is repeated once for each html element, but ContainsKey turns the
                // repeats into no-ops. With no html elements, nothing is added here.
                foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(node.Attributes["ControlName"].Value))
                    {
                        controlNameMap[node.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["ControlName"].Value);
                    }
                }

                foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(node.Attributes["id"].Value))
                    {
                        // Unmapped ids get the parent's InternalName as a prefix. For example, a
                        // parent named "Main" and id "btn1" give "Main_btn1".
                        controlNameMap[node.Attributes["id"].Value] = $"{this.Parent.InternalName}_{node.Attributes["id"].Value}";
                    }
                }
            }
        }

        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            // The search starts from the document root and takes the first table directly inside a
            // grid.
            XmlNode node = GetDynamicLayoutWebFormRoot().SelectSingleNode($"//grid/table");
            if (node != null)
            {
                if (node.Attributes != null && node.Attributes["class"] != null)
                {
                    string classes = node.Attributes["class"].Value;
                    if (!String.IsNullOrEmpty(classes))
                    {
                        // Splits the class attribute on spaces and drops empty pieces. For
                        // example, "a  b" yields "a" and "b". A missing table, attribute or value
                        // yields an empty sequence.
                        return
                            (from c in classes.Split(' ')
                             select c.Trim() into trimmedClass
                             where !String.IsNullOrEmpty(trimmedClass)
                             select trimmedClass);
                    }
                }
            }
            return System.Linq.Enumerable.Empty<string>();
        }

        public String GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot().SelectSingleNode($"//grid/table");
            // The table's controlName must be present and have an entry in the rebuilt map. A null
            // name or a missing entry makes the lookup below throw.
            String controlName = node?.Attributes["controlName"]?.Value;
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variablesTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variableAsControlTransformationMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variablesTransformationMap, variableAsControlTransformationMap);

            return controlNameMap[controlName];
        }

        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            // Auxiliary variables are the KB object's variables that are not standard and were not
            // generated by the layout. Where is evaluated lazily, against the list captured at
            // this call.
            List<string> layoutGeneratedVariables = LastGeneratedVariables();
            return FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.
                Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument formLayout = new XmlDocument();
            // Every call parses the part's web form anew. The node returned is a private copy, so
            // edits to it never reach the part, and the result is null when there is no user
            // region.
            formLayout.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            return formLayout.SelectSingleNode(UserRegionXpathSearchExpression);
        }

        private static void SetProperty(XmlDocument doc, string propName, string propValue)
        {
            // Finds the Value of the Property whose Name text equals propName. A new Property is
            // appended to the root element, which must be Properties, or the absolute path finds
            // nothing.
            XmlNode propertyValue = doc.SelectSingleNode("//Name[text() = '" + propName + "']/parent::Property/Value");
            if (propertyValue != null)
            {
                propertyValue.InnerText = propValue;
            }
            else
            {
                XmlNode newProperty = doc.CreateNode(XmlNodeType.Element, "Property", null);
                doc.SelectSingleNode("/Properties").AppendChild(newProperty);
                XmlNode propertyName = doc.CreateNode(XmlNodeType.Element, "Name", null);
                propertyName.InnerText = propName;
                newProperty.AppendChild(propertyName);
                XmlNode newValue = doc.CreateNode(XmlNodeType.Element, "Value", null);
                newValue.InnerText = propValue;
                newProperty.AppendChild(newValue);
            }
        }

        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            // Creates the attribute when it is missing, so the assignment below works for new and
            // existing attributes alike.
            if (node.Attributes[name] == null)
            {
                XmlAttribute att = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(att);
            }
            node.Attributes[name].Value = value;
        }

        public override int GetHelpPageId()
        {
            // Fixed help page id for this node type.
            return 20787;
        }

        // Ids passed to GetControlNameFromId; each matches the first argument of a ControlDef
        // attribute on this class.
        public static class ControlsId
        {
            public const string Grid = "Grid";
            public const string UserRegion = "UserRegion";
            public const string UnusedItemsSection = "UnusedItemsSection";
            public const string GridTable = "GridTable";
        }

        // Slot ids handed to LayoutConditionalSlotHelper.RemoveSlot when a grid lacks row
        // selection or associated actions.
        public static class EventSlotId
        {
            public const string GridHasRowSelection = "GridHasRowSelection";
            public const string GridHasGridAssociatedActions = "GridHasGridAssociatedActions";
        }

        // GetMethod compares the constants' values, not their names; for example,
        // RefreshGridActions has the value "RefreshGridPanelActions".
        public static class EventsId
        {
            public const string UserPagingPrevious = "UserPagingPrevious";
            public const string UserPagingNext = "UserPagingNext";
            public const string UserPagingLast = "UserPagingLast";
            public const string UserPagingFirst = "UserPagingFirst";
            public const string UpdatePagingControls = "UpdatePagingControls";
            public const string UMultirowItemSelected = "UMultirowItemSelected";
            public const string SubGridSearch = "SubGridSearch";
            public const string RefreshGridActions = "RefreshGridPanelActions";
            public const string SaveGridState = "SaveGridState";
            public const string LoadGridState = "LoadGridState";
            public const string DisplayPersistentActions = "DisplayPersistentActions";
            public const string DisplayMultipleActions = "DisplayMultipleActions";
            public const string DisplaySingleActions = "DisplaySingleActions";
            public const string HideMultipleActions = "HideMultipleActions";
            public const string HideSingleActions = "HideSingleActions";
            public const string Start = "Start";
            public const string Refresh = "Refresh";
            public const string Load = "Load";
            public const string MultirowItemSelectedSubroutine = "MultirowItemSelectedSubroutine";
        }

        internal static class VariablesId
        {
            /// <summary>
            /// Id of the Boolean row selection variable that only grid layouts declare.
            /// </summary>
            public const string Selected = "Selected";
        }
    }
}
