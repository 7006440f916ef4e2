/*
 * Defines the root node of a dynamic web layout in the panel designer. It checks that the layout
 * has UI elements, builds an abstract web form around the stored user region, and turns that
 * stored form and its event source into the form and code of a generated panel. Grid and detail
 * generation share one pipeline. GetControlsAndVariablesTransformationMap builds rename maps from
 * the layout content and the stored form, the Apply*Transformations methods edit a freshly parsed
 * copy of the user region and its linked HTML forms in a fixed order, and UpdateHtmlForms hands
 * each HTML form to an IHTMLFormProcessor. Each read of the stored form parses the part again, so
 * these edits never reach the part itself, and GetMappedSource applies the same maps to event
 * source text with regular expressions.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeParser;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using System.Xml;
using System.Text.RegularExpressions;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.FormDesignerInitialization;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework;
using Artech.Common.Location;
using Artech.Architecture.Common.Validation;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Diagnostics;
using Artech.UIFramework.Model;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Properties;
using Artech.Common.Collections;
using LanviRa.Utils.PropertiesDefinition;
using System.Reflection;
using Artech.Common.Framework.WinApi;
using Artech.Genexus.Common.CustomControlProperties;
using Artech.Common.Encryption;
using Artech.Common.Helpers;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // The class attributes declare the ids this node works with: hidden subroutines whose names
    // embed {InternalName}, the fixed Start, Refresh and Load events, the UserRegion,
    // UnusedItemsSection, Grid, GridTable and MainTable controls, and the private Selected
    // variable. GetControlNameFromId, GetVariableNameFromId and GetMethod below are called with
    // these same id strings, so an id changed here has to be changed in those calls as well.
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("HideMultipleActions", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Normal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'HideMultipleActions({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("DisplayPersistentActions", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Normal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'DisplayPersistentActions({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("RefreshGridPanelActions", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Normal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'RefreshGridActions({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("DisplaySingleActions", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Normal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'DisplaySingleActions({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UpdatePagingControls", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Normal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'UpdatePagingControls({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Load", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Fixed, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Visible, "Load", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Fixed, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Visible, "Refresh", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("LoadGridState", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Normal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'LoadGridState({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SaveGridState", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Normal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'SaveGridState({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SubGridSearch", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Normal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'U_Search({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("HideSingleActions", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Normal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'HideSingleActions({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("UserRegion", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.NotResizable, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Exportable, "UserRegion", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("UnusedItemsSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.NotResizable, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Exportable, "UnusedItemsSection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Grid", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.NotResizable, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Exportable, "Grid", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GridTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.NotResizable, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Exportable, "GridTable", true)]
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Fixed, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Visible, "Start", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserPagingPrevious", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Normal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'U_PagingPrevious({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserPagingNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Normal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'U_PagingNext({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserPagingFirst", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Normal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'U_PagingFirst({InternalName})'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Selected", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("MainTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.NotResizable, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Visible, "MainTable_{InternalName}", false)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserPagingLast", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Normal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'U_PagingLast({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("MultirowItemSelectedSubroutine", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Normal, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'ProcessSelection({InternalName})'", true)]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        #region Methods

        // Shows Title when it has text; a null or empty Title falls back to the base caption.
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return string.IsNullOrEmpty(Title)
                    ? base.InternalCaption
                    : Title;
            }
        }

        // The default and the visibility are both decided in code: GetDefaultValue picks L1 or
        // Standard from the model, and IsVisibleProperty hides the property from the grid.
        [NodePropertyDefinition]
        [DefaultValue(WebFormGenerators_Enum.L1)]
        [Category("Web Form Generation")]
        [BaseDesignerNodeVisibleResolver("")]
        public WebFormGenerators_Enum WebFormGenerator
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("WebFormGenerator", value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The base resolver is asked first, and only names it leaves unresolved reach the
            // switch below.
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;

            switch (propertyName)
            {
                // Example: a model whose web form defaults are responsive gets L1, and any other
                // model gets Standard.
                case "WebFormGenerator":
                    bool isResponsive = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model);
                    value = isResponsive ? WebFormGenerators_Enum.L1 : WebFormGenerators_Enum.Standard;
                    return true;
                default:
                    // Any other property that the base leaves unresolved is a hard error rather
                    // than a silent default, so a new property with a computed default needs its
                    // own case here.
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // WebFormGenerator is hidden in every case; all other properties stay visible,
            // whatever the property bag holds.
            if (propertyName == "WebFormGenerator")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Perform validations on node
        /// </summary>
        /// <param name="output">Error messages</param>
        /// <returns>Return true if object is valid, false otherwise</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            // The && chain short-circuits, so when the components check fails the location check
            // is skipped and its warning is not emitted. Only the components check can make the
            // node invalid, since ValidateObjectLocation returns true on every path.
            return true
                    && ValidateComponentsPresence(output)
                    && ValidateObjectLocation(output);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateObjectLocation(OutputMessages output)
        {
            // Walks from the layout's object up through its parent chain, looking for the
            // DesignerLayouts folder. When that folder does not exist in the model, the check is
            // skipped entirely.
            KBObject currentParent = FormDesignerPart.KBObject;
            Folder layoutsFolder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
            if (layoutsFolder == null)
                return true;

            // Folders are compared by Key, not by reference. Example: an object in
            // DesignerLayouts/Sub climbs to Sub, then to DesignerLayouts, and stops there; an
            // object placed elsewhere climbs to the root, whose Parent is null.
            while (currentParent != null && currentParent.Key != layoutsFolder.Key)
            {
                currentParent = currentParent.Parent;
            }

            // Running off the end of the chain means the folder is not an ancestor. That is only a
            // warning, so the method still returns true.
            if (currentParent == null)
            {
                output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Warning, new FormDesignerPosition(this)));
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            // A missing UI elements node and one with no children are treated alike; this is the
            // one check that can fail validation.
            LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiElements == null || uiElements.Children.Count == 0)
            {
                output.Add(new OutputError(LanviRa.Resources.Messages.DynamicLayoutMustContainComponents, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Builds the abstract form as text: a GxMultiForm with one layout Form (id 1) whose
            // detail holds MainTable with two rows, the user region on top and the unused items
            // section below. The HTML forms that the user region links to are appended after the
            // layout Form, as further Form elements of the same multi-form.
            StringBuilder sb = new StringBuilder();
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            XmlNode mainTableNode = null;

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginLayout());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            // Returns the stored user region table. It returns null when the stored form has none
            // and a fresh skeleton was written instead, and that null makes the unused section and
            // the linked-forms step treat the layout as empty.
            AppendDynamicLayoutContent(sb, webFormPart, out mainTableNode);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            // Must follow AppendDynamicLayoutContent, because it decides whether to add the
            // Selected variable by searching the node that call returned.
            AppendUnusedControlsContent(sb, webFormPart, mainTableNode);
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");
            // Placed after </Form> so that each linked HTML form becomes a sibling Form inside
            // GxMultiForm rather than part of the layout's detail.
            AppendLayoutsUsedInUserRegion(sb, mainTableNode);
            sb.Append("</GxMultiForm>");

            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            // With no stored user region there are no html references, so nothing is appended.
            if (node != null)
            {
                // Each html element names its form by formId, and the matching Form is copied
                // verbatim from the stored document once per html element. Two html elements with
                // the same formId therefore copy that form twice.
                foreach (XmlNode childNode in node.SelectNodes(".//html"))
                {
                    sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + childNode.Attributes["formId"].Value + "]").OuterXml);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            // The section is a single table row, and each control added below gets its own cell in
            // it.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

            List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

            // For grid layouts the Selected variable must appear somewhere. It is added here only
            // when there is no stored user region, or when neither the user region (as a data
            // element) nor any linked HTML form (as a gxAttribute) contains it.
            if (LayoutType == DynamicLayoutTypeEnum.Grid
                && (contentContainer == null
                    || (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null
                        && !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                Dictionary<string, object> dataProperties = new Dictionary<string, object>();
                dataProperties["labelPosition"] = "None";
                // The variable's name comes from the Selected id, and it is emitted with
                // labelPosition None inside this cell of the unused items row.
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, dataProperties));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            }

            // Relies on the UI elements node existing, which ValidateComponentsPresence checks.
            // Each child that implements IDynamicLayoutDefinitionNode is handed the stored
            // container and the linked HTML forms, and appends its own content to this row.
            IEnumerable<BaseDesignerNode> children = GetChildByType<LayoutDefinitionUIElementsNode>()
                        .Children.Where(node => node is IDynamicLayoutDefinitionNode);

            foreach (IDynamicLayoutDefinitionNode node in children)
            {
                node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            // Resolves each html element under the container to its Form element by formId,
            // searching the whole owning document. The list follows document order and is empty
            // for a null container; a formId with no matching Form adds a null entry.
            List<XmlNode> htmlForms = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode childNode in contentContainer.SelectNodes(".//html"))
                {
                    htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + childNode.Attributes["formId"].Value + "\"]"));
                }
            }
            return htmlForms;
        }

        // Used on the abstract form. Example: if GetVariableNameFromId gives Selected_X, the
        // expression is .//data[@attribute="&Selected_X"], so the leading & is part of the stored
        // attribute value.
        public string SelectedVariableXpathSearchExpression
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ".//data[@attribute=\"&" + GetVariableNameFromId("Selected") + "\"]"; }
        }

        // The same search for HTML forms, where a variable appears as a gxAttribute whose AttID
        // carries the & prefix.
        public string SelectedVariableHTMLXpathSearchExpression
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ".//gxAttribute[@AttID=\"&" + GetVariableNameFromId("Selected") + "\"]"; }
        }

        // Locates the user region by its control name anywhere below the context node.
        // GetDynamicLayoutWebFormRoot applies it to the whole stored document.
        public string UserRegionXpathSearchExpression
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]"; }
        }

        // Matches only grids whose controlName is still the layout's own Grid name, so it stops
        // matching once ApplyGridSpecificTransformations renames the grid.
        public string GridXpathSearchExpression
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]"; }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            // Parses a fresh copy of the stored form on each call, so the returned node belongs to
            // a private document and nothing done to it reaches the part.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);

            // With no stored user region, the skeleton below is written and node stays null for
            // the caller.
            node = doc.SelectSingleNode(UserRegionXpathSearchExpression);
            if (node == null)
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                // Grid layouts get an empty Grid holding an empty GridTable with one empty row, so
                // even the skeleton already carries the Grid and GridTable controls declared on
                // this class.
                if (LayoutType == DynamicLayoutTypeEnum.Grid)
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), null));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GridTable"), null));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGrid());
                }
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
                return;
            }

            // A stored grid layout must still contain its Grid control under the layout name. If
            // that control is missing, the form is rejected instead of being copied without it.
            if (LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));

            // The stored user region is copied as is, including its html references, which
            // GetAbstractWebForm resolves afterwards.
            sb.Append(node.OuterXml);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            // This node produces only the abstract form, through GetAbstractWebForm; the plain web
            // form is an empty string.
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // The selected variable just needs to be in the part to be used, no need to be added to the web form
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                // This is an iterator method, so nothing runs until the result is enumerated. Each
                // enumeration builds a new Boolean variable, registered under the Selected id.
                Variable selectedVariable = new Variable(varPart);
                selectedVariable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(selectedVariable, "Selected");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetMethod(MethodDefAttribute method)
        {
            // Dispatches on the id from the MethodDef attribute, not on the generated subroutine
            // name.
            string methodNameId = method.InternalId;
            switch (methodNameId)
            {
                case "Start":
                case "Refresh":
                    // Start and Refresh get placeholder text for every layout type, and the text
                    // names the method type, for example Fixed.
                    return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);

                // Load is offered only to grid layouts; other layouts get null.
                case "Load":
                    if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                        return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    else
                        return null;

                // These are grid support routines: a grid layout gets a one-line stub, and any
                // other layout gets null.
                case "SubGridSearch":
                case "UpdatePagingControls":
                case "UserPagingNext":
                case "UserPagingPrevious":
                case "UserPagingFirst":
                case "UserPagingLast":
                case "UMultirowItemSelected":
                case "SaveGridSettings":
                case "LoadGridState":
                case "SaveGridState":
                case "HideMultipleActions":
                case "HideSingleActions":
                case "DisplayMultipleActions":
                case "DisplaySingleActions":
                case "DisplayPersistentActions":
                case "RefreshGridPanelActions":
                case "MultirowItemSelectedSubroutine":
                {
                    if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    else
                        return null;
                }
                default:
                    // Any id not listed above is resolved by the base class.
                    return base.GetMethod(method);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            // Parses the object's current events part source on each call, so the result reflects
            // that source rather than a cached copy.
            BaseCollection<CodeFragment> eventFragments = CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
            Dictionary<MethodDefAttribute, MethodCode> generatedEvents = base.GetEventsPartGeneratedEvents(eventFragments);

            // The first generated event whose InternalId equals eventId wins; null means the id
            // has no generated event in the source.
            MethodDefAttribute method = generatedEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);
            if (method != null)
                return generatedEvents[method].Source;
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Both this method and KeepUserParameters give the same answer for every method, so
            // this node has no per-method parameter handling.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<string> GetCustomizableContentFields()
        {
            // Adds one entry per UI element child, in child order, using its InternalName. This is
            // the same name that content nodes match as LayoutSlotName in
            // RemoveWebFormForElementsMissingFromInstance.
            List<string> fieldNames = new List<string>();
            foreach (BaseDesignerNode child in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                fieldNames.Add(child.InternalName);
            }
            return fieldNames;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            // Compares MethodName with ==, so the match is ordinal and case-sensitive; returns
            // null when no event child matches.
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n =>
                    n is LayoutDefinitionEventNode
                    && ((LayoutDefinitionEventNode)n).MethodName == methodName)
                            as LayoutDefinitionEventNode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            // A missing events node yields an empty sequence. Otherwise the query is lazy and
            // reads Children only when it is enumerated.
            LayoutDefinitionEventsNode parentNode = GetChildByType<LayoutDefinitionEventsNode>();
            if (parentNode == null)
                return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();
            return parentNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }

        #endregion Methods

        #region AbstractForm

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Generate a new web form source relacing the controls defined in the Layout with the ones defined ont he content nodes
        /// </summary>
        /// <param name="content">Content where new controls are defined</param>
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            // Works on a fresh parse of the stored user region, so the part's web form is left
            // unchanged and only the transformed copy is returned. The linked HTML forms are not
            // in the returned text; they reach the processor through UpdateHtmlForms.
            XmlNode node = GetDynamicLayoutWebFormRoot();

            ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);

            return node.OuterXml;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            // Collected before any transformation, because the dictionary is keyed by the original
            // formId values, which UpdateHtmlForms later overwrites on the html elements.
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            // The maps are computed from the stored form rather than from node, so they line up
            // with node's names when node was itself taken from the stored form, as
            // GetGridAbstractWebForm does.
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            // content must implement a grid, because the Grid entry exists in controlNameMap only
            // when ImplementsGrid is true; otherwise this indexer throws KeyNotFoundException. The
            // grid step runs first because GridXpathSearchExpression finds the grid by its layout
            // name, which AddNamespaceToControlNamesAndEvents would otherwise change.
            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);
            // Auxiliary variables are renamed before the content nodes run, so their
            // transformations act on a form that already carries the generated auxiliary names.
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            // Pruning follows the instance transformations, so slots that no content node filled
            // are removed from the result already shaped by the content.
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            // Must run after every edit to the HTML forms, because it hands each form's InnerXml
            // to the processor as it stands at that moment.
            UpdateHtmlForms(node, htmlFormNodes, processor);
            // Runs last. It finds the grid table by structure rather than by name, so the earlier
            // renames do not affect it.
            AddInvisibleAttributes(node, content);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            // An attributes or action element counts as missing when no content node names it as
            // LayoutSlotName. Its matches in the user region and in every HTML form are collected
            // first and removed afterwards, so no node list is changed while it is being
            // enumerated.
            List<XmlNode> nodesToRemove = new List<XmlNode>();
            foreach (LayoutDefinitionAttributesNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode attsNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                {
                    nodesToRemove.Add(attsNode);
                }
                foreach (XmlNode hfNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode attsNode in hfNode.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToRemove.Add(attsNode);
                    }
                }
            }

            // Action elements are pruned in the same way, using the search expressions they supply
            // for the abstract form and for HTML forms.
            foreach (LayoutDefinitionActionNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode attsNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
                {
                    nodesToRemove.Add(attsNode);
                }
                foreach (XmlNode hfNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode attsNode in hfNode.SelectNodes(atts.GetHTMLFormSearchExpression()))
                    {
                        nodesToRemove.Add(attsNode);
                    }
                }
            }

            foreach (XmlNode attsNode in nodesToRemove)
                attsNode.ParentNode.RemoveChild(attsNode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            // variables is a lazy sequence, and it is handed to both content calls, so each
            // enumeration parses the stored form again.
            IEnumerable<string> variables = GetVariableSlotsInWebForm();
            IEnumerable<string> attributes = content.GetInvisibleAttributes(variables);
            IEnumerable<string> customizableControls = content.GetInvisibleVariables(variables);

            // When content reports nothing invisible, the form is left untouched.
            if (Jalnora.Common.Collections.Enumerable.IsEmpty(attributes) && Jalnora.Common.Collections.Enumerable.IsEmpty(customizableControls))
                return;

            // The section goes into the first table found under a grid; a form without one gets
            // nothing.
            XmlNode gridTable = node.SelectSingleNode(".//grid/table");
            if (gridTable == null)
                return;

            // Builds one row holding one cell and one section. Attributes are added first, then
            // variables, one section item each.
            StringBuilder sectionContents = new StringBuilder();
            sectionContents.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sectionContents.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            sectionContents.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

            foreach (string attr in attributes)
            {
                sectionContents.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
                sectionContents.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute(attr));
                sectionContents.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
            }

            foreach (string attr in customizableControls)
            {
                sectionContents.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
                sectionContents.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(attr));
                sectionContents.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
            }

            sectionContents.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
            sectionContents.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sectionContents.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

            // The fragment is parsed on its own, which requires the row to be its single root
            // element. It is then imported into the target document, because nodes from another
            // XmlDocument cannot be appended directly.
            XmlDocument invisibleContents = new XmlDocument();
            invisibleContents.LoadXml(sectionContents.ToString());

            gridTable.AppendChild(gridTable.OwnerDocument.ImportNode(invisibleContents.DocumentElement, true));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            // Yields the internal name of each variable element found in the stored user region or
            // in any HTML form it links to; a variable element absent from both is skipped.
            XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);
            foreach (LayoutDefinitionVariableNode varNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (webFormRoot.SelectSingleNode(varNode.VariableXpathSearchExpression) != null
                    || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(varNode.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return varNode.InternalName;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            // All content nodes transform the user region first. Then each HTML form is passed
            // through every content node, in the same order.
            LayoutDefinitionUIElementsNode uiElems = GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode cn in contentNodes)
            {
                cn.ApplyTransformation(node, uiElems);
            }
            foreach (XmlNode hfNode in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode cn in contentNodes)
                {
                    cn.ApplyTransformationToHtmlForm(hfNode, uiElems);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
        {
            // Throws when the layout's Grid control is not found in the user region under its
            // layout name.
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
            }

            // The grid takes the generated grid name, and the collection property is set only when
            // a collection is supplied.
            gridNode.Attributes["controlName"].Value = gridControlName;
            if (gridSDTCollection != null)
            {
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }

            XmlDocument gridPatternCustomPropertiesXmlDocument = new XmlDocument();
            // Existing custom properties are kept, with layout variable names replaced by
            // generated ones and the four multi_columns values set from content. A grid without
            // custom properties starts from an empty Properties element instead.
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

                foreach (KeyValuePair<string, string> kvp in variableNameMap)
                {
                    customProperties = customProperties.Replace(kvp.Key, kvp.Value);
                    // Custom properties hold escaped XML, so each name is also replaced in its
                    // &amp; form. For example, "&Selected_X" is also replaced as
                    // "&amp;Selected_X".
                    customProperties = customProperties.Replace(kvp.Key.Replace("&", "&amp;"), kvp.Value.Replace("&", "&amp;"));
                }

                XmlDocument customPropertiesDocument = new XmlDocument();
                customPropertiesDocument.LoadXml(customProperties);

                // Example: content column counts 1, 2, 3 and 4 become multi_columns_xs=1, _sm=2,
                // _md=3 and _lg=4, each added or overwritten by SetCustomProperty.
                SetCustomProperty(customPropertiesDocument, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(customPropertiesDocument, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(customPropertiesDocument, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(customPropertiesDocument, "multi_columns_lg", columnsLarge.ToString());

                gridPatternCustomPropertiesXmlDocument.InnerXml = customPropertiesDocument.OuterXml;
            }
            else
            {
                gridPatternCustomPropertiesXmlDocument.InnerXml = "<Properties></Properties>";
            }

            // ControlOrder is written only for a non-empty orders string, while ControlWhere is
            // written on every call, whatever conditions holds.
            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(gridPatternCustomPropertiesXmlDocument, "ControlOrder", orders);
            }
            SetProperty(gridPatternCustomPropertiesXmlDocument, "ControlWhere", conditions);
            // The properties document is stored back on the grid as one serialized XML string in
            // an attribute, and rows takes maxRows as decimal text.
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", gridPatternCustomPropertiesXmlDocument.OuterXml);
            SetXmlProperty(gridNode, "rows", maxRows.ToString());
            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            // Finds a Property by the exact text of its Name child. Example: for multi_columns_md
            // and 3, an absent entry is appended as a Property with Name multi_columns_md and
            // Value 3 to the first Properties element anywhere in the document, while an existing
            // entry only has its Value text replaced. The append requires the document to contain
            // a Properties element.
            XmlNode node = customPropDoc.SelectSingleNode($"//Property/Name[text()='{propName}']");
            if (node == null)
            {
                XmlNode propertyNode = customPropDoc.CreateElement("Property");
                XmlNode propertyNameNode = customPropDoc.CreateElement("Name");
                XmlNode propertyValueNode = customPropDoc.CreateElement("Value");
                propertyNameNode.InnerText = propName;
                propertyValueNode.InnerText = value;
                propertyNode.AppendChild(propertyNameNode);
                propertyNode.AppendChild(propertyValueNode);
                customPropDoc.SelectSingleNode("//Properties").AppendChild(propertyNode);
            }
            else
            {
                node.ParentNode.SelectSingleNode("./Value").InnerText = value;
            }

            return;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            // With row selection, every Selected reference in the user region and in the HTML
            // forms is renamed to the content's selection variable. Without it, every such
            // reference is deleted.
            if (shouldIncludeRowSelection)
            {
                // The key is & plus the layout's Selected name, which
                // AddControlTransformationsForGrids adds only for content that implements a grid.
                // The value keeps its & prefix, matching how the stored attributes are written.
                string newVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];
                bool success = false;

                foreach (XmlNode selectedNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedNode.Attributes["attribute"].Value = newVariableName;
                    success = true;
                }

                foreach (XmlNode hfNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedNode in hfNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedNode.Attributes["AttID"].Value = newVariableName;
                        success = true;
                    }
                }

                // Row selection was requested but no Selected reference exists anywhere, so this
                // is reported as an error rather than producing a grid without a selection
                // variable.
                if (!success)
                {
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                // Each match is removed in the user region and in every HTML form, leaving the
                // grid without any Selected reference.
                foreach (XmlNode selectedNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    selectedNode.ParentNode.RemoveChild(selectedNode);
                }
                foreach (XmlNode hfNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedNode in hfNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedNode.ParentNode.RemoveChild(selectedNode);
                    }
                }
            }
        }

        #endregion AbstractForm

        #region DetailForm

        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Generate a new web form source relacing the controls defined in the Layout with the ones defined ont he content nodes
        /// </summary>
        /// <param name="content">Content where new controls are defined</param>
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            // Follows the same flow as GetGridAbstractWebForm, but webFormNode acts as the
            // IHTMLFormProcessor that receives the HTML forms.
            XmlNode node = GetDynamicLayoutWebFormRoot();

            ApplyDetailTransformations(layoutContentNode, webFormNode, node, methodNameMap);

            return node.OuterXml;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            LayoutDefinitionUIElementsNode uiElems = GetChildByType<LayoutDefinitionUIElementsNode>();

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            // Detail forms skip the grid step, the pruning of unfilled slots and the
            // invisible-attributes section; the remaining steps keep the grid pipeline's order.
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            // Collected after the maps are built but still before UpdateHtmlForms rewrites the
            // formId values, which is the order that matters for the keys.
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            // Keys and values both carry the & prefix. Example: if content maps the auxiliary
            // variable Counter to Cnt1, data attribute &Counter in the user region and gxAttribute
            // AttID &Counter in each HTML form both become &Cnt1.
            foreach (KeyValuePair<string, string> kvp in auxiliarVariablesMap)
            {
                foreach (XmlNode variableNode in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", kvp.Key)))
                {
                    variableNode.Attributes["attribute"].Value = kvp.Value;
                }
            }
            foreach (XmlNode hfNode in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> kvp in auxiliarVariablesMap)
                {
                    foreach (XmlNode variableNode in hfNode.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", kvp.Key)))
                    {
                        variableNode.Attributes["AttID"].Value = kvp.Value;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            // User region controls are renamed by controlName, and events by onClickEvent. The
            // expressions start with //, so they match across the whole owning document, including
            // the Form elements that the html nodes link to.
            foreach (KeyValuePair<string, string> kvp in controlNameMap)
            {
                foreach (XmlNode tableNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", kvp.Key)))
                {
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(tableNode, "controlName", kvp.Value);
                }
            }
            foreach (KeyValuePair<string, string> kvp in layoutEventsMap)
            {
                foreach (XmlNode eventNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", kvp.Key)))
                {
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(eventNode, "onClickEvent", kvp.Value);
                }
            }

            // Inside each HTML form, events are renamed in eventGX and Event attributes, and
            // controls in ControlName and id attributes. Each pass compares whole attribute
            // values, so a name that is only part of a value is left alone.
            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> kvp in layoutEventsMap)
                {
                    foreach (XmlNode eventNode in htmlFormNode.SelectNodes(string.Format("//*[@eventGX=\"{0}\"]", kvp.Key)))
                    {
                        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(eventNode, "eventGX", kvp.Value);
                    }
                    foreach (XmlNode eventNode in htmlFormNode.SelectNodes(string.Format("//*[@Event=\"{0}\"]", kvp.Key)))
                    {
                        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(eventNode, "Event", kvp.Value);
                    }
                }

                foreach (KeyValuePair<string, string> kvp in controlNameMap)
                {
                    foreach (XmlNode eventNode in htmlFormNode.SelectNodes(string.Format("//*[@ControlName=\"{0}\"]", kvp.Key)))
                    {
                        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(eventNode, "ControlName", kvp.Value);
                    }
                }

                // id values are mapped through controlNameMap, where
                // AddControlTransformationsForHTMLForms stored the prefixed form of each id.
                foreach (KeyValuePair<string, string> kvp in controlNameMap)
                {
                    foreach (XmlNode eventNode in htmlFormNode.SelectNodes(string.Format("//*[@id=\"{0}\"]", kvp.Key)))
                    {
                        Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(eventNode, "id", kvp.Value);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            // For each form collected earlier, keyed by its original formId, the processor stores
            // the form's inner XML and returns an index, which replaces formId on the html
            // element. Example: formId 2 registered as index 5 leaves html formId="5" in the
            // returned form.
            foreach (KeyValuePair<string, XmlNode> kvp in htmlFormNodes)
            {
                XmlNode oldHtmlForm = node.SelectSingleNode(".//html[@formId=\"" + kvp.Key + "\"]");
                int newFormIndex = processor.AddHTMLFormSection(kvp.Value.InnerXml);
                oldHtmlForm.Attributes["formId"].Value = newFormIndex.ToString();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            // Keys are formId strings, so two html elements with the same formId make Add throw
            // ArgumentException. A formId with no matching Form maps to null.
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode childHtmlNode in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(childHtmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + childHtmlNode.Attributes["formId"].Value + "\"]"));
            }
            return htmlFormNodes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            // Builds its own fresh maps on each call, so the stored form and the content are read
            // anew every time.
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, variableAsControlNameMap);
            IDictionary<string, string> controlNameMethodMap = content.GetMethodNameTransformationMap(this);

            // The regex passes run in this order. Whole words bounded by non-word characters go
            // through the control map. &variable.property for known web control properties goes,
            // case-insensitively, through the variable-as-control map. Remaining &variables go
            // through the variable map. Do followed by a quoted subroutine name goes through the
            // method map. The property pass comes before the plain variable pass, so a variable
            // used as a control gets its control mapping first.
            string source = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlNameMap).Evaluator);

            source = Regex.Replace(source, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + String.Join("|", webControlProperties) + ")\\W?", new ControlMatchEvaluator(variableAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);

            source = Regex.Replace(source, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);

            // Example: in Do 'U_Search(Grid1)' the capture is 'U_Search(Grid1)', quotes included.
            // Because .+ is greedy, the capture runs to the last quote on that line.
            source = Regex.Replace(source, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(controlNameMethodMap).Evaluator);

            // Conditional slots are removed after all renaming, working on the mapped text.
            source = RemoveUnneededSlots(source, content);

            return source;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            // Conditional slots are removed only for grid content; any other content returns its
            // text unchanged.
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            return eventSource;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string result = eventSource;
            // Each slot is kept only when content has the matching feature: GridHasRowSelection
            // needs row selection, and GridHasGridAssociatedActions needs actions.
            if (!content.HasRowSelection())
            {
                result = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", result);
            }
            if (!content.HasActions())
            {
                result = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", result);
            }
            return result;
        }

        /// <summary>
        /// Fills the dictionaries for transforming the layout template source into a web panel layout source, based on the content nodes provided
        /// </summary>
        /// <param name="content"></param>
        /// <param name="controlNameMap"></param>
        /// <param name="variableNameMap"></param>
        /// <param name="varAsControlNameMap"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            // The auxiliary map here is local and discarded, but the five-argument overload has
            // already merged its entries into variableNameMap, so auxiliary & names are still
            // renamed.
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            // The maps must be fresh, because the UserRegion and Grid entries are added with Add,
            // which throws ArgumentException on a key already present. Explicit entries come
            // first, from the content and its nodes; the fallbacks from the stored form only fill
            // names that are still unmapped, so content mappings take precedence over them.
            LayoutDefinitionUIElementsNode uiElems = GetChildByType<LayoutDefinitionUIElementsNode>();
            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            // Auxiliary entries join the variable map with Add, so a content node that already
            // mapped the same & name makes this throw.
            foreach (KeyValuePair<string, string> kvp in auxiliarVariablesMap)
            {
                variableNameMap.Add(kvp.Key, kvp.Value);
            }

            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();

            // controlName attributes are mapped before ControlName and id attributes, so a name
            // used in both places keeps its abstract-form mapping.
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                // Both the grid control and the Selected variable are mapped, and the variable
                // entry's key and value carry the & prefix.
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + GetVariableNameFromId("Selected")] =
                    "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElems = GetChildByType<LayoutDefinitionUIElementsNode>();
            // Each content node adds its own entries to all three maps and is given the UI
            // elements node.
            foreach (IDynamicLayoutContentNode cn in content.GetContentNodes())
            {
                cn.AddControlsToTransformationMap(uiElems, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            // Example: the auxiliary variable Counter yields key &Counter, and its value is & plus
            // the name content generates for Counter. The indexer overwrites an earlier entry for
            // the same name.
            foreach (Variable variable in GetAuxiliarVariables())
            {
                variableNameMap["&" + variable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(variable.Name);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            // For each html element, every non-empty ControlName and id in the whole document is
            // mapped if not yet present. ControlName goes through content; id is prefixed with the
            // parent's InternalName and an underscore, for example Title under parent Orders
            // becomes Orders_Title. A repeated scan for a second html element adds nothing, and a
            // form without html elements maps none of these names.
            foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
            {
                foreach (XmlNode eventNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(eventNode.Attributes["ControlName"].Value))
                    {
                        controlNameMap[eventNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(eventNode.Attributes["ControlName"].Value);
                    }
                }
                foreach (XmlNode idNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(idNode.Attributes["id"].Value))
                    {
                        controlNameMap[idNode.Attributes["id"].Value] = Parent.InternalName + "_" + idNode.Attributes["id"].Value;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            // Every non-empty controlName in the document that is not yet mapped gets the name
            // content generates for it; the filter on empty values keeps blank names out of the
            // map.
            foreach (XmlNode node in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
                {
                    controlNameMap[node.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(node.Attributes["controlName"].Value);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            // Reads the class attribute of the first table inside a grid anywhere in the stored
            // document. Example: "Item  Card " splits on single spaces into Item, "", Card and "",
            // and dropping the empties leaves Item and Card. No table, no class or an empty class
            // gives an empty sequence.
            string[] gridItemClasses = null;
            XmlNode tableNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (tableNode != null && tableNode.Attributes != null)
            {
                if (tableNode.Attributes["class"] != null)
                {
                    string classesProperty = tableNode.Attributes["class"].Value;
                    if (!string.IsNullOrEmpty(classesProperty))
                    {
                        gridItemClasses = classesProperty.Split(' ').Select(c => c.Trim()).Where(c => !String.IsNullOrEmpty(c)).ToArray();
                    }
                }
            }

            return gridItemClasses == null ? System.Linq.Enumerable.Empty<string>() : gridItemClasses;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            // The lookup below needs the grid table's controlName. Any non-empty one is mapped,
            // because AddControlTransformationsForAbstractForms covers every non-empty controlName
            // in the stored document. A missing attribute leaves a null key and throws
            // ArgumentNullException; an empty one is absent and throws KeyNotFoundException.
            string tableClass = null;
            XmlNode tableNode = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (tableNode != null && tableNode.Attributes != null)
            {
                XmlAttribute classNode = tableNode.Attributes["controlName"];
                if (classNode != null)
                {
                    tableClass = classNode.Value;
                }
            }

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableAsControlNameMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, variableAsControlNameMap);

            return controlNameMap[tableClass];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            // A variable counts as auxiliary when it is not standard and not among the names
            // LastGeneratedVariables reports. The result is lazy, so the filter runs against the
            // part's variables when it is enumerated.
            IEnumerable<string> layoutGeneratedVariables = LastGeneratedVariables();
            return FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            // Each call parses a new document from the part's current content and returns the user
            // region table, or null when the stored form has none. Callers may edit what they get
            // without touching the part.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            return doc.SelectSingleNode(this.UserRegionXpathSearchExpression);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetProperty(XmlDocument doc, string propName, string propValue)
        {
            // Selects the Value of the Property whose Name text equals propName and sets it. If
            // there is none, a new Property is appended to the root element, which must be
            // Properties, since /Properties only matches at the document root; SetCustomProperty,
            // by contrast, searches anywhere.
            XmlNode node = doc.SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            if (node != null)
            {
                node.InnerText = propValue;
                return;
            }
            XmlNode property = doc.CreateNode(XmlNodeType.Element, "Property", null);
            XmlNode name = doc.CreateNode(XmlNodeType.Element, "Name", null);
            name.InnerText = propName;
            property.AppendChild(name);
            XmlNode propertyValue = doc.CreateNode(XmlNodeType.Element, "Value", null);
            propertyValue.InnerText = propValue;
            property.AppendChild(propertyValue);
            doc.SelectSingleNode("/Properties").AppendChild(property);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            XmlAttribute newAttr = null;
            // Creates the attribute when it is missing, so the value is set in both cases and an
            // existing value is overwritten.
            if (node.Attributes[name] == null)
            {
                newAttr = node.OwnerDocument.CreateAttribute(name);

                node.Attributes.Append(newAttr);
            }
            node.Attributes[name].Value = value;
        }

        #endregion DetailForm

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            // The id is a constant and does not depend on layout type or content.
            return 20787;
        }
    }
}
