/*
 * Turns a dynamic web layout design into form markup for generated web panels. GetAbstractWebForm
 * builds the layout's own abstract form from the object's web form part. GetGridAbstractWebForm
 * and GetDetailAbstractWebForm each parse a fresh copy of the user region, rewrite it in place for
 * one instance and return its XML. Those rewrites share name maps from
 * GetControlsAndVariablesTransformationMap, which translate layout control, variable and event
 * names into generated panel names, and GetMappedSource applies the same maps to event source
 * text. Referenced HTML form sections are edited alongside and handed to an IHTMLFormProcessor
 * only after every rewrite.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    using Jalnora.Architecture.Common.Collections;
    using Jalnora.Architecture.Common.Enums;
    using Jalnora.Architecture.Common.Objects;
    using Common.Helpers;
    using Jalnora.Architecture.Common.Services;
    using Jalnora.Common.Diagnostics;
    using Jalnora.Common.Helpers.Structure;
    using Jalnora.Common.Location;
    using Jalnora.Common.Properties;
    using Jalnora.Common.Util;
    using Common;
    using Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
    using Jalnora.Udm.Framework;
    using Jalnora.Udm.Framework.Models.Design;
    using Genexus.Common;
    using Genexus.Common.CustomTypes;
    using Genexus.Common.Helpers;
    using Genexus.Common.Objects;
    using Genexus.Common.Parts;
    using LanviRa.Resources;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml;
    using Jalnora.SELDAZO.WebPanelBuilderGen.PropertiesDefinition;

    using LanviRa.Utils.PropertiesDefinition;
    using System.Text;
    using System.Text.RegularExpressions;
    using ObjectDesigner;


    // Root design node. The attributes declare the panel variable with id Selected, the tables and
    // grid with ids MainTable, UserRegion, Grid, GridTable and UnusedItemsSection, and the auto
    // and user methods whose bodies GetMethod supplies. Code in this class refers to them by those
    // ids through GetControlNameFromId and GetVariableNameFromId.
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("Selected", VariableVisibilityType_Enum.Panel, "Selected_{InternalName}", true)]
    [ControlDef("MainTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Panel, "MainTable_{InternalName}", false)]
    [ControlDef("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "UserRegion", true)]
    [ControlDef("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "Grid", true)]
    [ControlDef("GridTable", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "GridTable", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.None, "UnusedItemsSection", true)]
    [MethodDef("Load", MethodType_Enum.Auto, MethodVisibilityType_Enum.PublicOverride, "Load", true)]
    [MethodDef("Start", MethodType_Enum.Auto, MethodVisibilityType_Enum.PublicOverride, "Start", true)]
    [MethodDef("Refresh", MethodType_Enum.Auto, MethodVisibilityType_Enum.PublicOverride, "Refresh", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.In_ExtensionClass, "'ProcessSelection({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.In_ExtensionClass, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.In_ExtensionClass, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingNext", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.In_ExtensionClass, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.In_ExtensionClass, "'U_PagingLast({InternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.In_ExtensionClass, "'U_Search({InternalName})'", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.In_ExtensionClass, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.In_ExtensionClass, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.In_ExtensionClass, "'HideSingleActions({InternalName})'", true)]
    [MethodDef("HideMultipleActions", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.In_ExtensionClass, "'HideMultipleActions({InternalName})'", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.In_ExtensionClass, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef("SaveGridState", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.In_ExtensionClass, "'SaveGridState({InternalName})'", true)]
    [MethodDef("LoadGridState", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.In_ExtensionClass, "'LoadGridState({InternalName})'", true)]
    [MethodDef("UpdatePagingControls", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.In_ExtensionClass, "'UpdatePagingControls({InternalName})'", true)]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        #region Public Properties

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when Title is null or empty, so a titled layout
                // shows its title as its caption.
                return string.IsNullOrEmpty(base.Title) ? base.InternalCaption : this.Title;
            }
        }


        /// <summary>
        /// Stored in the node's property bag under the key WebFormGenerator. When it is unset, the
        /// value comes from GetDefaultValue below, and IsVisibleProperty reports it as not visible.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        [DefaultValue(WebFormGenerators_Enum.Auto)]
        [Category("Web Form Generation")]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get
            {
                return this.GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator");
            }
            set
            {
                this.SetPropertyValue("WebFormGenerator", value);
            }
        }


        /// <summary>
        /// Base defaults win. Only WebFormGenerator is resolved here; any other property name the
        /// base does not resolve throws a WebPanelDesignerException naming the property and this
        /// node's path.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
            {
                return true;
            }

            if (propertyName == "WebFormGenerator")
            {
                // A responsive model defaults to Auto and any other model to Layout.
                bool isResponsive = WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model);
                value = isResponsive ? WebFormGenerators_Enum.Auto : WebFormGenerators_Enum.Layout;

                return true;
            }
            else
            {
                throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Hides WebFormGenerator only; every other property name reports true.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "WebFormGenerator")
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Protected Methods

        protected override bool InternalValidateData(OutputMessages output)
        {
            // The && chain short-circuits. When the UI elements check fails, the location check
            // does not run, so in that case only the components warning is reported.
            return true && this.ValidateComponentsPresence(output) && this.ValidateObjectLocation(output);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Walks up the parent chain from the object holding this design until it reaches the
        /// DesignerLayouts folder. Reaching null means the object lies outside that folder, and an
        /// error is added. When the folder does not exist, the check is skipped. The method returns
        /// true in every case, so this error shows up only in output and not in the validation
        /// result.
        /// </summary>
        private bool ValidateObjectLocation(OutputMessages output)
        {
            KBObject containingObject = this.FormDesignerPart.KBObject;
            Folder parentFolder = Folder.Get(this.FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));

            if (parentFolder != null)
            {
                while (containingObject != null && containingObject.Key != parentFolder.Key)
                {
                    containingObject = containingObject.Parent;
                }

                if (containingObject == null)
                {
                    output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, this.FormDesignerPart.KBObject.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                }
            }

            return true;
        }

        /// <summary>
        /// Fails with a warning when there is no UI elements child or it has no children. Of the
        /// two checks, only this one can make InternalValidateData return false.
        /// </summary>
        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiElementsNode == null || uiElementsNode.Children.Count == 0)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
                return false;
            }

            return true;
        }
        #endregion

        #region IWebFormGenerator members

        /// <summary>
        /// Builds one multi-form document. A detail form holds the MainTable layout table with two
        /// rows: the first for the user region content and the second for the unused items section.
        /// After the detail form come copies of each HTML form that the user region references.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            XmlNode contentContainer;
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginLayout());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("MainTable"), null));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

            // Sets contentContainer to the user region node found in the web form part, or to null
            // when the default skeleton was emitted. The two later steps depend on it. With null,
            // no referenced HTML forms are copied, and a Grid layout always gets the Selected
            // variable in the unused section.
            this.AppendDynamicLayoutContent(sb, webFormPart, out contentContainer);

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

            AppendUnusedControlsContent(sb, webFormPart, contentContainer);

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());


            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndLayout());

            sb.Append("</detail></Form>");

            // Appended after the detail form is closed, so the copied Form elements sit beside it
            // inside GxMultiForm rather than inside the detail.
            AppendLayoutsUsedInUserRegion(sb, contentContainer);

            sb.Append("</GxMultiForm>");

            return sb.ToString();
        }

        /// <summary>
        /// For each html element below node, copies the OuterXml of the Form whose id matches that
        /// element's formId, searching the whole owner document. A formId referenced twice is
        /// copied twice. A missing formId attribute or missing Form makes this step throw.
        /// </summary>
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node != null)
            {
                foreach (XmlNode htmlFormSection in node.SelectNodes(".//html"))
                {
                    sb.Append(node.OwnerDocument.SelectSingleNode(@"//Form[@id=" + htmlFormSection.Attributes["formId"].Value + "]").OuterXml);
                }
            }
        }

        // Generates the controls that are included in the Web Form but not used by the layout or by the grid events

        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            List<XmlNode> allHtmlForms;
            Dictionary<string, object> @params; 

            // All unused items share one row of the UnusedItemsSection table, and each child
            // appends its own cells to it.
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());

            allHtmlForms = GetHtmlForms(contentContainer);

            // For Grid layouts, the Selected variable must appear somewhere in the form. It is
            // added here only when neither the user region (a data element) nor any referenced
            // HTML form (a gxAttribute element) already binds it. Example: a grid layout whose
            // user region lacks that data element and has no HTML forms gets one cell holding the
            // variable with no label.
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid && (contentContainer == null || (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null && !allHtmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
                @params = new Dictionary<string, object>();
                @params["labelPosition"] = "None";
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, @params));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            }

            // Only children implementing IDynamicLayoutDefinitionNode take part. Each receives the
            // builder, the user region node (possibly null) and the resolved HTML forms list.
            foreach (var node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                (node as IDynamicLayoutDefinitionNode).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, allHtmlForms);
            }

            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
        }
        
        /// <summary>
        /// Resolves each html element below the container to its Form element by formId, in
        /// document order. Duplicates are kept, and an unmatched formId adds a null entry. Returns
        /// an empty list when the container is null.
        /// </summary>
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> allHtmlForms = new List<XmlNode>();

            if (contentContainer != null)
            {
                foreach (XmlNode htmlFormSection in contentContainer.SelectNodes(".//html"))
                {
                    allHtmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode(string.Format(@"//Form[@id=""{0}""]", htmlFormSection.Attributes["formId"].Value)));
                }

            }

            return allHtmlForms;
        }

        /// <summary>
        /// XPath for data elements bound to the Selected variable in the abstract form. The
        /// attribute value carries a leading ampersand, so for a variable name V it matches
        /// attribute="&amp;V".
        /// </summary>
        public string SelectedVariableXpathSearchExpression
        {
            get { return @".//data[@attribute=""&" + GetVariableNameFromId("Selected") + @"""]"; }
        }

        /// <summary>
        /// The HTML-form counterpart, matching gxAttribute elements whose AttID is the
        /// ampersand-prefixed Selected variable name.
        /// </summary>
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get { return @".//gxAttribute[@AttID=""&" + GetVariableNameFromId("Selected") + @"""]"; }
        }

        /// <summary>
        /// Matches table elements named after the UserRegion control. GetDynamicLayoutWebFormRoot
        /// and AppendDynamicLayoutContent use it to locate the user region in the parsed part.
        /// </summary>
        public string UserRegionXpathSearchExpression
        {
            get { return @".//table[@controlName=""" + this.GetControlNameFromId("UserRegion") + @"""]"; }
        }

        /// <summary>
        /// Relative XPath for the grid named after the Grid control, evaluated below the user
        /// region node.
        /// </summary>
        public string GridXpathSearchExpression
        {
            get { return @".//grid[@controlName=""" + this.GetControlNameFromId("Grid") + @"""]"; }
        }

        /// <summary>
        /// Uses the designed user region when the web form part contains one, copying its XML
        /// unchanged; a Grid layout must then contain the Grid control below it, or generation
        /// stops with an exception. Without a designed region, it emits a default UserRegion table
        /// with one cell and leaves node null. For Grid layouts, that cell holds an empty grid
        /// whose GridTable has a single empty row.
        /// </summary>
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument dynLayoutForm;
            DynamicLayoutTypeEnum layoutType;

            dynLayoutForm = new XmlDocument();
            // Parses the part's editable content into a separate document. node keeps pointing
            // into it, so the caller can still reach the HTML Form elements through
            // node.OwnerDocument.
            dynLayoutForm.LoadXml(webFormPart.EditableContent);

            node = dynLayoutForm.SelectSingleNode(this.UserRegionXpathSearchExpression);
            if (node != null)
            {
                layoutType = this.LayoutType;

                if (layoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
                {
                    throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
                }

                sb.Append(node.OuterXml);
            }
            else
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("UserRegion"), null));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());

                layoutType = this.LayoutType;
                if (layoutType == DynamicLayoutTypeEnum.Grid)
                {
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), null));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("GridTable"), null));
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGrid());
                }

                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable());
            }
        }

        /// <summary>
        /// Returns an empty string; this node's markup is produced through GetAbstractWebForm
        /// instead.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        #endregion

        #region IVariablesGenerator members

        /// <summary>
        /// Declares the boolean Selected variable only for Grid layouts; other layouts get an empty
        /// sequence. The iterator is lazy, so the variable is created against varPart only when the
        /// caller enumerates.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
            {
                Jalnora.Genexus.Common.Variable variable = new Variable(varPart);
                variable.Type = Genexus.Common.eDBType.BOOLEAN;
                yield return new FormVariable(variable, "Selected");
            }
        }

        #endregion IVariablesGenerator mambers

        #region IMethodsGenerator members

        /// <summary>
        /// Start and Refresh always get a placeholder comment body, and Load gets one only in Grid
        /// layouts. The listed grid user subroutines get a stub body in Grid layouts and null
        /// otherwise. Any other id falls through to the base class.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "Refresh":
                    return $"// LanviRa - Code in this {method.MethodType} will be included in the final Web Panel. You should delete these comments";
                case "Start":
                    return $"// LanviRa - Code in this {method.MethodType} will be included in the final Web Panel. You should delete these comments";
                case "Load":
                    // Example: for a non-grid layout Load returns null, while Start still returns
                    // the placeholder text with the method type inserted.
                    return (this.LayoutType == DynamicLayoutTypeEnum.Grid) ? $"// LanviRa - Code in this {method.MethodType} will be included in the final Web Panel. You should delete these comments" : null;

                case "UMultirowItemSelected":
                case "MultirowItemSelectedSubroutine":
                case "UserPagingFirst":
                case "UserPagingPrevious":
                case "UserPagingNext":
                case "UserPagingLast":
                case "SubGridSearch":
                case "DisplayPersistentActions":
                case "DisplaySingleActions":
                case "DisplayMultipleActions":
                case "HideSingleActions":
                case "HideMultipleActions":
                case "SaveGridState":
                case "LoadGridState":
                case "SaveGridSettings":
                case "RefreshGridPanelActions":
                case "UpdatePagingControls":
                    return (this.LayoutType == DynamicLayoutTypeEnum.Grid) ? "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel" : null;
                default:
                    return base.GetMethod(method);
            }
        }

        /// <summary>
        /// Returns a string with the standard event source.
        /// </summary>
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            // Find corresponding event
            var layoutEvents = this.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(
                    FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source));

            // The object's events part source is parsed into lines and matched to the generated
            // events. The first method whose InternalId equals eventId wins and its Source is
            // returned, or null when none matches.
            MethodDefAttribute foundMethod = layoutEvents.Keys.FirstOrDefault(def => def.InternalId == eventId);

            if (foundMethod != null)
            {
                return layoutEvents[foundMethod].Source;
            }

            else
            {
                return null;
            }
        }

        /// <summary>
        /// No extra parameters are supplied for any method, and KeepUserParameters below reports
        /// false for every method.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        #endregion IMethodsGenerator mambers
        /// <summary>
        /// Lists the internal name of every UI element child, in child order, as the customizable
        /// content fields. Repeated names are kept.
        /// </summary>
        public override List<string> GetCustomizableContentFields()
        {
            List<string> controlIds = new List<string>();
            foreach (BaseDesignerNode child in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                controlIds.Add(child.InternalName);
            }

            return controlIds;
        }

        /// <summary>
        /// Returns the first event node whose MethodName matches, or null when none does.
        /// </summary>
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        /// <summary>
        /// Yields an empty sequence when there is no events container. Otherwise the filter runs
        /// lazily over the container's current children each time it is enumerated.
        /// </summary>
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            var parent = GetChildByType<LayoutDefinitionEventsNode>();
            if (parent == null)
            {
                return Enumerable.Empty<LayoutDefinitionEventNode>();
            }
            var nodes = parent.Children
                .Where(n => n is LayoutDefinitionEventNode)
                .Select(n => n as LayoutDefinitionEventNode);

            return nodes;
        }

        #region Layout Processor Communication
        /// <summary>
        /// Parses a fresh copy of the user region, rewrites it for the instance and returns only
        /// the user region XML. The rewritten HTML forms are not part of that string: they go to
        /// the processor, whose returned ids are written back into the html elements of the result.
        /// </summary>
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode dynLayoutForm = this.GetDynamicLayoutWebFormRoot();
            this.ApplyGridTransformations(dynLayoutForm, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return dynLayoutForm.OuterXml;
        }

        /// <summary>
        /// Expects content that implements a grid. The grid control name is looked up in
        /// controlNameMap, which AddControlTransformationsForGrids fills only in that case, so
        /// other content makes the lookup throw KeyNotFoundException.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap,
            ILayoutContent content, IHTMLFormProcessor processor)
        {
            // The HTML forms are collected first, keyed by their original formId, because
            // UpdateHtmlForms later finds the html elements by those keys before replacing the
            // ids.
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>(), variableNameMap = new Dictionary<string, string>(), varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            this.ApplyGridSpecificTransformations(node, controlNameMap[base.GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(),
                variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters(), content.ShouldSetUniqueInGridControl() ? content.GetUnique() : null);
            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);

            this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            // UpdateHtmlForms hands each HTML form's InnerXml to the processor as a string. Every
            // edit to those forms must therefore happen before this call; later edits would not
            // reach the processor.
            this.UpdateHtmlForms(node, htmlFormNodes, processor);

            // Runs last and inserts its section under the first grid table of node. Its slot check
            // rereads the untransformed layout from the part.
            this.AddInvisibleAttributes(node, content);
        }

        /// <summary>
        /// For every attributes or actions slot of the layout that no content node names as its
        /// LayoutSlotName, removes the matching elements from the abstract form and from each HTML
        /// form. Example: with slots A and B and content nodes naming only A, every element found
        /// by B's search expressions is removed.
        /// </summary>
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> nodesToRemove = new List<XmlNode>();
            foreach (LayoutDefinitionAttributesNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode cElement in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                {
                    nodesToRemove.Add(cElement);
                }
                foreach (XmlNode cElement in htmlFormNodes.Values)
                {
                    foreach (XmlNode cElementHTML in cElement.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToRemove.Add(cElementHTML);
                    }
                }
            }

            foreach (LayoutDefinitionActionNode actions in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode cElement in node.SelectNodes(actions.GetAbstractFormSearchExpression()))
                {
                    nodesToRemove.Add(cElement);
                }
                foreach (XmlNode cElement in htmlFormNodes.Values)
                {
                    foreach (XmlNode cElementHTML in cElement.SelectNodes(actions.GetHTMLFormSearchExpression()))
                    {
                        nodesToRemove.Add(cElementHTML);
                    }
                }
            }

            // Nodes are collected first and detached afterwards, so no XPath node list is modified
            // while it is being enumerated.
            foreach (XmlNode n in nodesToRemove)
            {
                n.ParentNode.RemoveChild(n);
            }
        }

        /// <summary>
        /// Adds a section holding the attributes and variables that the content reports as
        /// invisible, given the variable slots the layout uses. Nothing is added when both lists
        /// are empty or when node has no grid table.
        /// </summary>
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            XmlNode parentNode;
            IEnumerable<string> slotsInWebForm;
            IEnumerable<string> invisibleVariables;
            IEnumerable<string> invisibleAttributes;
            StringBuilder sb;

            slotsInWebForm = GetVariableSlotsInWebForm();
            invisibleAttributes = content.GetInvisibleAttributes(slotsInWebForm);
            invisibleVariables = content.GetInvisibleVariables(slotsInWebForm);

            if (Jalnora.Common.Collections.Enumerable.IsEmpty<string>(invisibleAttributes) && Jalnora.Common.Collections.Enumerable.IsEmpty<string>(invisibleVariables))
            {
                return;
            }

            // The .// search returns the first table directly under a grid anywhere below node.
            // With nested grids, the section goes to whichever comes first in document order.
            parentNode = node.SelectSingleNode(".//grid/table");
            if (parentNode == null)
            {
                return;
            }

            sb = new StringBuilder();
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
            foreach (string invAttribute in invisibleAttributes)
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute(invAttribute));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
            }
            foreach (string invVariable in invisibleVariables)
            {
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(invVariable));
                sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
            }
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell());
            sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow());

            // The row is parsed as its own document, which needs the helper output to have a
            // single root element. It is then imported into node's document before appending,
            // because AppendChild rejects nodes owned by another document.
            XmlDocument invisibleSectionDoc = new XmlDocument();
            invisibleSectionDoc.LoadXml(sb.ToString());

            parentNode.AppendChild(parentNode.OwnerDocument.ImportNode(invisibleSectionDoc.DocumentElement, true));
        }

        /// <summary>
        /// Yields the internal names of layout variable nodes whose slot appears in the layout,
        /// checking the abstract form first and then each HTML form. It rereads the part rather
        /// than the node being transformed, so it sees the original variable names. The part is
        /// parsed only when the sequence is enumerated.
        /// </summary>
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode dynLayoutForm = this.GetDynamicLayoutWebFormRoot();
            var htmlForms = this.GetHTMLFormNodes(dynLayoutForm);
            foreach (var var in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                bool isSlotUsed = dynLayoutForm.SelectSingleNode(var.VariableXpathSearchExpression) != null;

                if (!isSlotUsed)
                {
                    isSlotUsed = htmlForms.Values.Any(hf => hf.SelectSingleNode(var.VariableHTMLXpathSearchExpression) != null);
                }

                if (isSlotUsed)
                {
                    yield return var.InternalName;
                }
            }
        } 

        /// <summary>
        /// Every content node transforms the abstract form first. Then, for each HTML form, every
        /// content node transforms that form in the same content order. Both passes receive the
        /// layout's UI elements node.
        /// </summary>
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode cn in contentNodes)
            {
                cn.ApplyTransformation(node, uiElementsNode);
            }
            foreach (XmlNode htmlrForms in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode cn in contentNodes)
                {
                    cn.ApplyTransformationToHtmlForm(htmlrForms, uiElementsNode);
                }
            }
        }

        /// <summary>
        /// Renames the grid, rebuilds its custom properties XML, sets the rows and data selector
        /// attributes, then binds or removes the Selected slots. Throws when the user region
        /// contains no grid.
        /// </summary>
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode, string scrollBar, bool shouldIncludeRowSelection,
            int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge,
            Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters, UniqueType unique)
        {
            XmlNode gridNode = node.SelectSingleNode(this.GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));
            }

            // Assumes the designed grid element already carries a controlName attribute.
            gridNode.Attributes["controlName"].Value = gridControlName;
            if (gridSDTCollection != null)
            {
                // When no SDT collection is passed, the grid's collection is left as designed.
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }

            // Creates custom properties element

            XmlDocument childCustomProperties = new XmlDocument();

            // When the designed grid has no custom properties attribute, an empty Properties root
            // is used and the four column counts are not written.
            XmlNode attPatternCustomProperties = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
            if (attPatternCustomProperties != null)
            {
                var customPropertiesString = attPatternCustomProperties.Value;

                foreach (KeyValuePair<string, string> vph in variableNameMap)
                {
                    customPropertiesString = customPropertiesString.Replace(vph.Key, vph.Value);
                    // Each key is replaced twice, once raw and once with "&" escaped as "&amp;".
                    // The custom properties sit inside an attribute value, so a variable such as
                    // "&Selected_X" can show up as "&amp;Selected_X" there.
                    customPropertiesString = customPropertiesString.Replace(vph.Key.Replace("&", "&amp;"), vph.Value.Replace("&", "&amp;"));
                }
                var customPropsDoc = new XmlDocument();
                
                customPropsDoc.LoadXml(customPropertiesString);
                // The column counts per screen size overwrite values from the design, or are added
                // when missing.
                this.SetCustomProperty(customPropsDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                this.SetCustomProperty(customPropsDoc, "multi_columns_sm", columnsSmall.ToString());
                this.SetCustomProperty(customPropsDoc, "multi_columns_md", columnsMedium.ToString());
                this.SetCustomProperty(customPropsDoc, "multi_columns_lg", columnsLarge.ToString());

                // Copies the edited XML into childCustomProperties, the document the following
                // SetProperty calls edit. SetProperty only appends new properties under a root
                // named Properties.
                childCustomProperties.InnerXml = customPropsDoc.OuterXml;
            }
            else
            {
                childCustomProperties.InnerXml = "<Properties></Properties>";
            }

            //Orderings
            if (!string.IsNullOrEmpty(orders))
            {
                // A null or empty order leaves any designed ControlOrder untouched, while
                // ControlWhere below is always written.
                SetProperty(childCustomProperties, "ControlOrder", orders);
            }

            // Condition (where clausule)
            SetProperty(childCustomProperties, "ControlWhere", conditions);
            // The InfiniteScrolling paging mode writes 1 and sets ScrollBar to 1 for the Form
            // scroll bar and 0 otherwise. Any other mode writes 0 and leaves ScrollBar as
            // designed. Example: pagingMode "Paged" with scrollBar "Form" gives InfiniteScrolling
            // 0 and no ScrollBar change.
            if (pagingMode == "InfiniteScrolling")
            {
                SetProperty(childCustomProperties, "InfiniteScrolling", 1.ToString());
                                
                if (scrollBar == "Form")
                {
                    SetProperty(childCustomProperties, "ScrollBar", 1.ToString());
                }
                else
                {
                    SetProperty(childCustomProperties, "ScrollBar", 0.ToString());
                }
            }
            else
            {
                SetProperty(childCustomProperties, "InfiniteScrolling", 0.ToString());
            }

            // The unique setting is written only for a non-null value with non-null Data;
            // otherwise the designed property stays.
            if (unique?.Data != null)
            {
                SetProperty(childCustomProperties, Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.UNIQUE_GRID_PROPERTY, Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.UniqueCustomPropertyValue(unique));
            }

            // Creates grid attribute element
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", childCustomProperties.OuterXml);
            // maxRows is written as its decimal text, for example 10 becomes rows="10".
            SetXmlProperty(gridNode, "rows", maxRows.ToString());            
            
            // The data selector reference and its comma-joined parameters are set together. With
            // no selector, both attributes keep their designed values.
            if (dataSelector != null)
            {
                SetXmlProperty(gridNode, "dataSelector", new KBObjectReference(dataSelector).ToString());
                SetXmlProperty(gridNode, "dataSelectorParameters", string.Join(",", dataSelectorParameters));
            }

            this.UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        /// <summary>
        /// Finds a Property by its Name text anywhere in the document. When it is missing, appends
        /// a new Property with Name and Value to the first Properties element; otherwise it
        /// replaces the existing Value text. Example: setting multi_columns_sm to 2 on a document
        /// without it adds a Property with Name multi_columns_sm and Value 2.
        /// </summary>
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode nameProp, propVal;
            var nameNode = customPropDoc.SelectSingleNode(@"//Property/Name[text()='" + propName + @"']");
            if (nameNode == null)
            {
                //create it
                nameProp = customPropDoc.CreateElement(@"Property");
                nameNode = customPropDoc.CreateElement(@"Name");
                nameNode.InnerText = propName;
                nameProp.AppendChild(nameNode);
                propVal = customPropDoc.CreateElement(@"Value");
                propVal.InnerText = value;
                nameProp.AppendChild(propVal);                
                customPropDoc.SelectSingleNode(@"//Properties").AppendChild(nameProp);
            }
            else
            {
                nameNode.ParentNode.SelectSingleNode(@"./Value").InnerText = value;
            }
        }

        /// <summary>
        /// With row selection, points every Selected slot in the abstract form and HTML forms at
        /// the instance's variable, and throws if no slot exists. Without it, removes all those
        /// slots. The map key is the ampersand-prefixed Selected name added by
        /// AddControlTransformationsForGrids, and the value keeps its ampersand: key "&amp;A"
        /// mapped to "&amp;B" sets attribute="&amp;B".
        /// </summary>
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                string internalName = variableNameMap["&" + this.GetVariableNameFromId("Selected")];
                bool foundBinding = false;
                foreach (XmlNode slot in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    slot.Attributes["attribute"].Value = internalName;
                    foundBinding = true;
                }

                foreach (var hf in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectNode in hf.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectNode.Attributes["AttID"].Value = internalName;
                        foundBinding = true;
                    }
                }

                if (!foundBinding)
                {
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                foreach (XmlNode slot in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    slot.ParentNode.RemoveChild(slot);
                }

                foreach (var hf in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectNode in hf.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectNode.ParentNode.RemoveChild(selectNode);
                    }
                }
            }
        }

        
        /// <summary>
        /// Same pattern as GetGridAbstractWebForm for detail forms, with the web form node serving
        /// as the HTML form processor.
        /// </summary>
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode webFormNode)
        {
            XmlNode dynLayoutForm = this.GetDynamicLayoutWebFormRoot();
            this.ApplyDetailTransformations(layoutContentNode, webFormNode, dynLayoutForm, methodNameMap);
            return dynLayoutForm.OuterXml;
        }

        /// <summary>
        /// Detail variant of ApplyGridTransformations. It applies auxiliary variable renames,
        /// instance transformations, namespacing and HTML form registration in that order. It has
        /// no grid settings, no slot removal and no invisible section, and it does not require grid
        /// content.
        /// </summary>
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>(), variableNameMap = new Dictionary<string, string>(), varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariableMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariableMap);
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariableMap);
            this.ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            
            this.AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            this.UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        /// <summary>
        /// Rewrites every data attribute and gxAttribute AttID that equals an auxiliary variable
        /// key. Keys and values carry the ampersand: "&amp;Total" mapped to "&amp;Gen_Total"
        /// changes attribute="&amp;Total" to attribute="&amp;Gen_Total".
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (var kvp in auxiliarVariablesMap)
            {
                foreach (XmlNode slot in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", kvp.Key)))
                {
                    slot.Attributes["attribute"].Value = kvp.Value;
                }
            }

            foreach (var htmlForm in htmlFormNodes.Values)
            {
                foreach (var kvp in auxiliarVariablesMap)
                {
                    foreach (XmlNode slot in htmlForm.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", kvp.Key)))
                    {
                        slot.Attributes["AttID"].Value = kvp.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Renames controlName and onClickEvent values in the abstract form, then eventGX, Event,
        /// ControlName and id values in the HTML forms, each by exact match against the map keys.
        /// Every expression starts with //, so each search covers the whole owner document rather
        /// than only the given node. The HTML-form loop therefore repeats the same document-wide
        /// search once per form.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (var kvp in controlNameMap)
            {
                foreach (XmlNode anyNode in node.SelectNodes(string.Format("//*[@{0}=\"{1}\"]", "controlName", kvp.Key)))
                {
                    WebLayoutHelper.SetProperty(anyNode, "controlName", kvp.Value);
                }
            }

            foreach (var kvp in layoutEventsMap)
            {
                foreach (XmlNode anyNode in node.SelectNodes(string.Format("//*[@{0}=\"{1}\"]", "onClickEvent", kvp.Key)))
                {
                    WebLayoutHelper.SetProperty(anyNode, "onClickEvent", kvp.Value);
                }
            }

            foreach (var htmlForm in htmlFormNodes.Values)
            {
                #region Add eventGX and Event namespaces
                foreach (var kvp in layoutEventsMap)
                {
                    foreach (XmlNode anyNode in htmlForm.SelectNodes(string.Format("//*[@{0}=\"{1}\"]", "eventGX", kvp.Key)))
                    {
                        WebLayoutHelper.SetProperty(anyNode, "eventGX", kvp.Value);
                    }

                    foreach (XmlNode anyNode in htmlForm.SelectNodes(string.Format("//*[@{0}=\"{1}\"]", "Event", kvp.Key)))
                    {
                        WebLayoutHelper.SetProperty(anyNode, "Event", kvp.Value);
                    }
                }
                #endregion

                #region Add ControlName and id namespaces
                foreach (var kvp in controlNameMap)
                {
                    foreach (XmlNode anyNode in htmlForm.SelectNodes(string.Format("//*[@{0}=\"{1}\"]", "ControlName", kvp.Key)))
                    {
                        WebLayoutHelper.SetProperty(anyNode, "ControlName", kvp.Value);
                    }
                }

                // id values share controlNameMap, where AddControlTransformationsForHTMLForms
                // stored them with the parent's internal name as prefix.
                foreach (var kvp in controlNameMap)
                {
                    //Set id properties namespace
                    foreach (XmlNode anyNode in htmlForm.SelectNodes(string.Format("//*[@{0}=\"{1}\"]", "id", kvp.Key)))
                    {
                        WebLayoutHelper.SetProperty(anyNode, "id", kvp.Value);
                    }
                }
                #endregion
            }
        }
        
        /// <summary>
        /// For each original formId, registers the edited form content with the processor and
        /// writes the returned id into the matching html element, so the abstract form points at
        /// the processor's copy. The html element is assumed to still be present under node.
        /// </summary>
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            foreach (var htmlForm in htmlFormNodes)
            {
                XmlNode htmlNode = node.SelectSingleNode(".//html[@formId=\"" + htmlForm.Key + "\"]");
                int formId = processor.AddHTMLFormSection(htmlForm.Value.InnerXml);
                htmlNode.Attributes["formId"].Value = formId.ToString();
            }

        }

        /// <summary>
        /// Maps each html element's formId to its Form element, searching the whole owner document.
        /// A formId used twice makes Add throw, and a missing Form maps to null.
        /// </summary>
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode htmlFormSection in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(htmlFormSection.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode(@"//Form[@id=""" + htmlFormSection.Attributes["formId"].Value + @"""]"));
            }

            return htmlFormNodes;
        }
        /// <summary>
        /// Rewrites layout event source text for an instance with four regex passes in order. Whole
        /// words go through the control map, then ampersand variables followed by a web control
        /// property name through the variable-as-control map. Remaining ampersand variables go
        /// through the variable map, and Do calls through the method map. Finally, conditional
        /// slots are trimmed.
        /// </summary>
        public String GetMappedSource(String layoutSource, ILayoutContent content)
        {
            var controlNameMap = new Dictionary<string, string>();
            var variableNameMap = new Dictionary<string, string>();
            var varAsControlNameMap = new Dictionary<string, string>();

            // The four-argument overload is used, but its auxiliary variable entries still reach
            // variableNameMap.
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            var methodNameMap = content.GetMethodNameTransformationMap(this);
            // The web control property names are joined with | to form the regex alternation used
            // by the second pass.
            string webControlProperties = string.Join("|", Jalnora.SELDAZO.ObjectDesigner.Interop.WebControlProperty.GetWebControlProperties());

            layoutSource = Regex.Replace(layoutSource, @"(?<!\w)(\w+)(?!\w)", new ControlMatchEvaluator(controlNameMap).Evaluator);
            // Runs before the plain variable pass so that a variable followed by a property name
            // is matched with its property first; this match ignores case.
            layoutSource = Regex.Replace(layoutSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + webControlProperties + @")\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
            layoutSource = Regex.Replace(layoutSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
            layoutSource = Regex.Replace(layoutSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);
            layoutSource = RemoveUnneededSlots(layoutSource, content);
            return layoutSource;
        }

        /// <summary>
        /// Removes panels representing feature slots that are unused in the Layout in the current instance. 
        /// For instance, if the Grid is present (containing the feature slots for Last, Next, Previous and First and Delete)
        /// but every feature slot is used for one of the grids in the form, the container itself is not needed.
        /// In the same case, but in this case the grid has no associated actions, the row selection would still be needed.
        /// </summary>
        /// <param name="eventSource">The layout-generated event.</param>
        /// <param name="content">The adapter for the instance.</param>
        /// <returns>A string containing the event source.</returns>
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            // Only grid content has conditional slots removed; any other source is returned
            // unchanged.
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }

            return eventSource;
        }


        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string result;

            // Example: grid content with no row selection and no actions loses both the
            // GridHasRowSelection and the GridHasGridAssociatedActions slots. With row selection
            // and actions, the source is returned as is.
            if (content.HasRowSelection())
            {
                result = eventSource;
            }
            else
            {
                result = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", eventSource);
            }

            if (!content.HasActions())
            {
                result = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", result);
            }

            return result;
        }

        /// <summary>
        /// Gets the transformation maps for webform instances and referenced instances.
        /// </summary>
        /// <param name="content">The form instance adapter.</param>
        /// <param name="controlNameMap">The map that translates the control with the name used in the web layout to the new currespondent name in the web form.</param>
        /// <param name="variableNameMap">The map that translated the variable with the name used in the web layout to the new currespondent name in the web form.</param>
        /// <param name="varAsControlNameMap"></param>
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            // The auxiliary map is local and then discarded, but the five-argument overload also
            // copies its entries into variableNameMap.
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            //Common
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            // The maps must start empty, because UserRegion and the auxiliary entries are added
            // with Add, which throws on an existing key. Grids, children and auxiliary variables
            // come first. The abstract-form and HTML-form passes then add only names not yet
            // mapped, so the earlier entries take precedence.
            controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            this.AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            this.AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            this.AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            // Add throws here if a child already mapped the same variable name.
            foreach (KeyValuePair<string, string> kvp in auxiliarVariablesMap)
            {
                variableNameMap.Add(kvp.Key, kvp.Value);
            }

            XmlNode dynLayoutForm = this.GetDynamicLayoutWebFormRoot();
            this.AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            this.AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        /// <summary>
        /// Grid content maps the Grid control and the Selected variable, with ampersands on both
        /// sides of the variable entry. The indexer overwrites any earlier Selected entry.
        /// </summary>
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        /// <summary>
        /// Each content node adds its own control, variable and variable-as-control entries against
        /// the layout's UI elements node.
        /// </summary>
        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (var cn in content.GetContentNodes())
            {
                cn.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        /// <summary>
        /// Maps each auxiliary variable to the name the content generates for it, both
        /// ampersand-prefixed. The map passed in here is the auxiliary map, despite the parameter
        /// name.
        /// </summary>
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (var auxiliarVar in GetAuxiliarVariables())
            {
                variableNameMap["&" + auxiliarVar.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(auxiliarVar.Name);
            }
        }

        /// <summary>
        /// Gives every element with a non-empty controlName in the layout document a generated
        /// name, unless that name is already mapped. The // search reaches the whole document
        /// rather than only dynLayoutForm, and a repeated name is mapped once.
        /// </summary>
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            #region ControlNameMap
            //Add map with all controlNames in the dynamic layout design file
            foreach (XmlNode anyNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(
                    anyNode.Attributes["controlName"].Value
                    ))
                {
                    controlNameMap[anyNode.Attributes["controlName"].Value] =
                        content.GetGeneratedPanelControlNameFromLayoutName(anyNode.Attributes["controlName"].Value);
                }
            }
            #endregion ControlNameMap
        }

        /// <summary>
        /// Compiles a transformation map for namespacing (applicable with the main grid and subgrids).
        /// </summary>
        /// <param name="content">The form instance.</param>
        /// <param name="controlNameMap">The control map for namespacing.</param>
        /// <param name="dynLayoutForm">The Web Panel being generated.</param>
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            // The inner searches use dynLayoutForm with absolute paths rather than
            // htmlFormSection, so every pass sees the same elements. After the first pass,
            // ContainsKey skips them all, and with no html element nothing is added.
            foreach (XmlNode htmlFormSection in dynLayoutForm.SelectNodes(".//html"))
            {
                #region ControlNameMap
                //Add map with all ControlNames in the dynamic layout design file
                foreach (XmlNode anyNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(
                        anyNode.Attributes["ControlName"].Value
                        ))
                    {
                        controlNameMap[anyNode.Attributes["ControlName"].Value] =
                            content.GetGeneratedPanelControlNameFromLayoutName(anyNode.Attributes["ControlName"].Value);
                    }
                }

                //Add map with all ids in the dynamic layout design file
                foreach (XmlNode anyNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(
                        anyNode.Attributes["id"].Value
                        ))
                    {
                        // Ids get the parent node's internal name as prefix: parent P and id btnOk
                        // give P_btnOk. An id already mapped as a control name keeps that mapping.
                        controlNameMap[anyNode.Attributes["id"].Value] =
                            base.Parent.InternalName + "_" + anyNode.Attributes["id"].Value;
                    }
                }
                #endregion ControlNameMap
            }
        }

        #endregion Layout Processor Communication

        #region Free Style Grid item

        /// <summary>
        /// Reads the class attribute of the first grid table in the layout document and splits it
        /// on spaces, dropping empty parts; " a  b" yields a and b. Without a grid table or
        /// classes, the result is an empty sequence.
        /// </summary>
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            
            XmlNode gridNode = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridNode != null)
            {
                if (gridNode.Attributes != null && gridNode.Attributes["class"] != null)
                {
                    var classes = gridNode.Attributes["class"].Value;
                    if(!string.IsNullOrEmpty(classes))
                    {
                        return classes.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrWhiteSpace(c));
                    }       
                }
            }

            return Enumerable.Empty<string>();
        }
       
        /// <summary>
        /// Returns the instance name for the grid table's controlName, or null when it has none,
        /// though the maps are built in either case. A non-empty name is always found in the map,
        /// because the abstract-form pass maps every non-empty controlName in the same document.
        /// </summary>
        public String GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            Dictionary<string, string> controlNameMap, variableNameMap, varAsControlNameMap;
            String gridItemRootControlName = null;
            XmlNode gridNode = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");

            if (gridNode != null && gridNode.Attributes["controlName"] != null)
            {
                gridItemRootControlName = gridNode.Attributes["controlName"].Value;
            }

            controlNameMap = new Dictionary<string, string>();
            variableNameMap = new Dictionary<string, string>();
            varAsControlNameMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

            if (gridItemRootControlName == null)
            {
                return null;
            }

            return controlNameMap[gridItemRootControlName];
        }

        #endregion

        #region Variables

        /// <summary>
        /// Auxiliary variables are the object's variables that are neither standard nor among the
        /// names from LastGeneratedVariables. The filter is lazy, so it reflects the variables part
        /// at enumeration time.
        /// </summary>
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            var layoutGeneratedVariables = LastGeneratedVariables();
            return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }


        #endregion Variables
        
        #region Other stuff
        /// <summary>
        /// Parses the web form part into a new document on every call and returns its user region
        /// table, or null when there is none. Callers may edit the result without touching the
        /// part's content, and the HTML Form elements remain reachable through its OwnerDocument.
        /// </summary>
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument dynLayoutDoc = new XmlDocument();
            dynLayoutDoc.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);
            return dynLayoutDoc.SelectSingleNode(UserRegionXpathSearchExpression);
        }

        #endregion

        #region Other helper methods

        /// <summary>
        /// Sets or creates a property element of a custom properties document.
        /// </summary>
        /// <param name="doc">The custom properties document.</param>
        /// <param name="propName">The property name.</param>
        /// <param name="propValue">The property value.</param>
        private static void SetProperty(object doc, object propName, object propValue)
        {
            // Same effect as SetCustomProperty, but it takes object arguments, casts doc to
            // XmlDocument and appends new properties only under a root element named Properties.
            // Names and values are written with ToString.
            XmlNode propNode = (XmlNode)((XmlNode)((XmlDocument)doc).SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName)));

            if (propNode == null)
            {
                // create it!
                XmlNode valueProp = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
                propNode = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
                valueProp.InnerText = propValue.ToString();
                XmlNode propNameNode = (XmlNode)((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
                propNameNode.InnerText = propName.ToString();
                propNode.AppendChild(propNameNode);
                propNode.AppendChild(valueProp);
                ((XmlNode)((XmlDocument)doc).SelectSingleNode("/Properties")).AppendChild(propNode);
            }
            else
            {
                propNode.InnerText = propValue.ToString();
            }
        }

        /// <summary>
        /// Sets or creates in a replacing fashion a DOM attribute.
        /// </summary>
        /// <param name="node">The DOM node.</param>
        /// <param name="name">The attribute name.</param>
        /// <param name="value">The attribute value.</param>
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            // Creates the attribute when it is absent, so the assignment below works in both
            // cases.
            if (node.Attributes[name] == null)
            {
                // create it!
                XmlAttribute attrib = (XmlAttribute)node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attrib);
            }

            node.Attributes[name].Value = value;
        }

        public override int GetHelpPageId()
        {
            return 20787;
        }

        #endregion
    }  
}
