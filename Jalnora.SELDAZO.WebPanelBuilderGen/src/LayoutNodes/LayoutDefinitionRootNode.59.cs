/*
 * Defines the root designer node of a dynamic layout and turns the layout's stored web form XML
 * into content for a generated panel. The layout's form is read from the object's WebFormPart and
 * located through its user-region table. GetAbstractWebForm either copies that table or builds a
 * default one. For a concrete instance, GetControlsAndVariablesTransformationMap builds maps from
 * layout names to panel names, and the detail and grid Apply methods rewrite the parsed tree and
 * its linked HTML Form elements with them. GetMappedSource applies the same maps to event source
 * text with regular expressions, while GetMethod and GetVariables add stub code and a Boolean
 * Selected variable only for Grid layouts. The Apply steps share the dictionaries and one parsed
 * tree, and UpdateHtmlForms captures each HTML form's inner XML, so it has to run after every
 * rename.
 */
using Jalnora.Architecture.Common.Objects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using LanviRa.Resources;
using System.Linq;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Architecture.UI.Framework.UCMessages;
using System.Text;
using System.Reflection;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeGenerators;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Property;
using Jalnora.SELDAZO.WebPanelBuilderGen.Defaulters;
using Jalnora.SELDAZO.WebPanelBuilderGen.DynamicLayouts;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.DynamicLayouts.Actions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // The attributes declare the events, private subroutines, the Selected variable and the
    // controls this node contributes. Most name templates carry an {InternalName} placeholder. The
    // ids given first ("Grid", "UserRegion", "Selected", "MainTable", "UnusedItemsSection",
    // "GridTable") are the ones passed to GetControlNameFromId and GetVariableNameFromId
    // throughout the class.
    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(Icons), InternalNameVisible = false, CaptionProperties ="Title")]
    [MethodDefAttribute("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Load", true)]
    [MethodDefAttribute("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", true)]
    [MethodDefAttribute("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", true)]
    [MethodDefAttribute("LoadGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadGridState({InternalName})'", true)]
    [MethodDefAttribute("SaveGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'SaveGridState({InternalName})'", true)]
    [MethodDefAttribute("UpdatePagingControls", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDefAttribute("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_Search({InternalName})'", true)]
    [MethodDefAttribute("MultirowItemSelectedSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ProcessSelection({InternalName})'", true)]
    [MethodDefAttribute("RefreshGridPanelActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'RefreshGridActions({InternalName})'", true)]
    [MethodDefAttribute("DisplaySingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDefAttribute("DisplayPersistentActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDefAttribute("HideMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'HideMultipleActions({InternalName})'", true)]
    [MethodDefAttribute("HideSingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'HideSingleActions({InternalName})'", true)]
    [MethodDefAttribute("UserPagingFirst", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingFirst({InternalName})'", true)]
    [MethodDefAttribute("UserPagingLast", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingLast({InternalName})'", true)]
    [MethodDefAttribute("UserPagingNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingNext({InternalName})'", true)]
    [MethodDefAttribute("UserPagingPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_PagingPrevious({InternalName})'", true)]
    [VariableDef("Selected", VariableVisibilityType_Enum.Private, "Selected_{InternalName}", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.WebPanel, ControlVisibilityType_Enum.Public, "UnusedItemsSection", true)]
    [ControlDef("UserRegion", ControlType_Enum.WebPanel, ControlVisibilityType_Enum.Public, "UserRegion", true)]
    [ControlDef("Grid", ControlType_Enum.WebPanel, ControlVisibilityType_Enum.Public, "Grid", true)]
    [ControlDef("GridTable", ControlType_Enum.WebPanel, ControlVisibilityType_Enum.Public, "GridTable", true)]
    [ControlDef("MainTable", ControlType_Enum.WebPanel, ControlVisibilityType_Enum.Private, "MainTable_{InternalName}", false)]
    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeIsVisibleProperty,
        IWebFormGenerator, IAbstractWebFormGenerator, ISelectWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, IVariablesGenerator
    {
        public override string InternalCaption
        {
            get
            {
                // An empty or null Title falls back to the base caption, so a node without a title
                // still shows a caption.
                if (string.IsNullOrEmpty(Title))
                    return base.InternalCaption;

                return Title;
            }
        }

        [Category("Web Form Generation")]
        [NodePropertyDefinition]
        [DefaultValue(WebFormGenerators_Enum.Form)]
        [BaseDesignerNodeVisibleResolver("")]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get { return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator"); }
            set { SetPropertyValue("WebFormGenerator", value); }
        }

        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The base resolver is asked first; only when it declines does this node resolve its
            // own property, and any other unresolved property name throws instead of leaving value
            // unset.
            if (!base.GetDefaultValue(propertyName, properties, out value))
            {
                if (propertyName == "WebFormGenerator")
                {
                    // A responsive model gets the Form generator and any other model gets
                    // AbstractForm.
                    value = WebFormDefaultsProperty.IsResponsive(FormDesignerPart.Model) ? WebFormGenerators_Enum.Form : WebFormGenerators_Enum.AbstractForm;
                    return true;
                }
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return true;
        }

        /// <summary>
        /// This can't be done as a nope node dependency because the server currently supports two generators between cycles. 
        /// Once we have full support for responsive style layouts across a full cycle we should remove this property and replace it with a nope dependency on Panel Build Strategy.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Only the WebFormGenerator property is hidden in the property grid; every other
            // property stays visible.
            if (propertyName == "WebFormGenerator" )
                return false;
            return true;
        }

        protected override bool InternalValidateData(OutputMessages output)
        {
            // The && short-circuits: when the components check fails, the location check is
            // skipped, so at most the missing-components warning is reported in that pass.
            return ValidateComponentsPresence(output) 
                && ValidateObjectLocation(output);
        }

        private bool ValidateObjectLocation(OutputMessages output)
        {
            // Checks that the layout's KB object sits somewhere under the DesignerLayouts folder
            // by walking up the Parent chain.
            KBObject obj = FormDesignerPart.KBObject;
            Folder folder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
            // When no DesignerLayouts folder exists in the model, no location rule is applied at
            // all.
            if (folder != null)
            {
                // The loop stops either at the folder, leaving obj non-null, or after passing the
                // top of the hierarchy, leaving obj null, which means the object is outside the
                // folder.
                while (obj != null && obj.Key != folder.Key)
                {
                    obj = obj.Parent;
                }
                if (obj == null)
                {
                    output.Add(new OutputError(string.Format(Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Error,
                        new FormDesignerPosition(this)));
                }
            }
            // The misplaced-object error is only added to output; the method returns true in both
            // branches, so the result of InternalValidateData depends on the components check
            // alone.
            return true;
        }

        private bool ValidateComponentsPresence(OutputMessages output)
        {
            LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            // A missing UI-elements child and an empty one are treated the same way.
            if (layoutDefinitionUIElementsNode == null || layoutDefinitionUIElementsNode.Children.Count == 0)
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents,
                    MessageLevel.Warning, new FormDesignerPosition(this)));
                // The message is logged as a warning, yet returning false still makes
                // InternalValidateData report failure.
                return false;
            }
            return true;
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            // The main layout is wrapped as Form id 1, which rootId points to. Any HTML forms used
            // in the user region are appended after it as sibling Form elements inside the same
            // GxMultiForm.
            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());
            // MainTable has two rows: the first holds the user region and the second holds the
            // section of controls not placed in the layout.
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            XmlNode node;
            // node receives the user-region table found in the part's XML, or null when the part
            // has none. The later steps use it to find HTML forms and to decide whether the
            // Selected variable still needs placing.
            AppendDynamicLayoutContent(sb, webFormPart, out node);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            AppendUnusedControlsContent(sb, webFormPart, node);
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");
            // Runs after the closing detail and Form tags so that the copied HTML Form elements
            // become siblings of Form 1 rather than part of its layout.
            AppendLayoutsUsedInUserRegion(sb, node);
            sb.Append("</GxMultiForm>");

            return sb.ToString();
        }

        #region AbstractForm-related methods
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node != null)
            {
                // Each html element in the user region refers to a separate Form element through
                // its formId attribute, and that whole Form is copied from the source document.
                foreach (XmlNode htmlForm in node.SelectNodes(".//html"))
                {
                    sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + htmlForm.Attributes["formId"].Value + "]").OuterXml);
                }
            }
        }

        /// <summary>
        /// Deep Copies the and returns the webpanel form for the dynamic layout.
        /// </summary>
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            // Each call parses EditableContent into a fresh XmlDocument, so callers can edit the
            // returned table without touching the part or other callers' copies.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);

            // Returns null when the form has no table whose controlName matches the user region's
            // control name.
            XmlNode usrRegionTable = doc.SelectSingleNode(this.UserRegionXpathSearchExpression);
            return usrRegionTable;
        }

        /// <summary>
        /// Appens the unused controls content.
        /// </summary>
        /// <param name="sb">The sb.</param>
        /// <param name="webFormPart">The web form part.</param>
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            List<XmlNode> htmlFormNodes = GetHtmlForms(contentContainer);
            Dictionary<string, object> controlProperties;

            // && binds tighter than ||, so the Selected variable is added when the layout is a
            // Grid and either there is no user region, or the variable appears neither in the
            // abstract user region nor in any of its HTML forms. This keeps the variable on the
            // form exactly once.
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid
                && (contentContainer == null
                    || contentContainer.SelectSingleNode(this.SelectedVariableXpathSearchExpression) == null
                    && !htmlFormNodes.Any(hf => hf.SelectSingleNode(this.SelectedVariableHTMLXpathSearchExpression) != null)))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());
                controlProperties = new Dictionary<string, object>();
                // The variable is placed without a label.
                controlProperties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.Variable(this.GetVariableNameFromId("Selected"), null, this.InternalName, null, controlProperties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            // Expects the UI-elements child to exist, since Children is read without a null check.
            // Only children implementing IDynamicLayoutDefinitionNode add their own unused
            // controls, each as further cells of the same row.
            IEnumerable<BaseDesignerNode> dynamicLayoutContentNodes = this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(
                node => node is IDynamicLayoutDefinitionNode);

            foreach (IDynamicLayoutDefinitionNode contentNode in dynamicLayoutContentNodes)
            {
                contentNode.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlFormNodes);
            }
            sb.Append(WebLayoutHelper.EndTableRow());

            sb.Append(WebLayoutHelper.EndTable());
        }

        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            // Returns an empty list when there is no container, so the callers can use Any and
            // pass the list on without checking for null.
            List<XmlNode> htmlForms = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode htmlFormIdNode in contentContainer.SelectNodes(".//html"))
                {
                    // The lookup uses an absolute path, so the matching Form is searched in the
                    // whole owner document, not only below the container.
                    htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlFormIdNode.Attributes["formId"].Value + "\"]"));
                }
            }
            return htmlForms;
        }

        public string SelectedVariableXpathSearchExpression
        {
            get
            {
                // Example: if GetVariableNameFromId("Selected") returned "Selected_Grid1", the
                // expression would be .//data[@attribute="&Selected_Grid1"], which matches the
                // variable in the abstract layout, where variable references keep their leading
                // ampersand.
                return String.Concat(".//data[@attribute=\"&", GetVariableNameFromId("Selected"), "\"]");
            }
        }

        public string SelectedVariableHTMLXpathSearchExpression
        {
            get
            {
                // The same variable is found in HTML forms through the AttID attribute of
                // gxAttribute elements, again with its leading ampersand.
                return String.Concat(".//gxAttribute[@AttID=\"&", GetVariableNameFromId("Selected"), "\"]");
            }
        }

        /// <summary>
        /// Gets the user region XPath search expression.
        /// </summary>
        public string UserRegionXpathSearchExpression
        {
            get
            {   
                // Used both to locate the user region in stored form XML and, through
                // GetDynamicLayoutWebFormRoot, as the root for every instance transformation.
                return ".//table[@controlName=\"" + this.GetControlNameFromId("UserRegion") + "\"]";
            }
        }

        public string GridXpathSearchExpression
        {
            get
            {
                // Matches grid elements by their layout control name; the instance transformations
                // later replace that name with the panel's grid name.
                return ".//grid[@controlName=\"" + this.GetControlNameFromId("Grid") + "\"]";
            }
        }

        /// <summary>
        /// Appends the dynamic layout content.
        /// </summary>
        /// <param name="sb">The sb.</param>
        /// <param name="webFormPart">The web form part.</param>
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(webFormPart.EditableContent);
            node = doc.SelectSingleNode(UserRegionXpathSearchExpression);

            DynamicLayoutTypeEnum layoutType;

            // When the stored form already has a user region it is copied verbatim. A Grid layout
            // must then contain its grid control, otherwise generation stops with an exception.
            if (node != null)
            {
                layoutType = this.LayoutType;
                if (layoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
                }

                sb.Append(node.OuterXml);
                return;
            }

            // Without a stored user region a default one is produced: a responsive table with one
            // cell. For Grid layouts the cell holds a grid containing a table with one empty row.
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("UserRegion"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            layoutType = this.LayoutType;
            if (layoutType == DynamicLayoutTypeEnum.Grid)
            {
                sb.Append(WebLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), null));
                sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId("GridTable"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.EndTableRow());
                sb.Append(WebLayoutHelper.EndTable());
                sb.Append(WebLayoutHelper.EndGrid());
            }

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }
        #endregion

        #region IWebFormGenerator Members

        public string GetWebForm(WebFormPart webFormPart)
        {
            // Contributes no form content through this interface and returns an empty string.
            return String.Empty;
        }

        #endregion

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // The method is an iterator, so LayoutType is read only when the caller starts
            // enumerating, not when GetVariables is called.
            if (this.LayoutType != DynamicLayoutTypeEnum.Grid)
            {
                yield break;
            }

            Variable v = new Variable(varPart);
            v.Type = eDBType.Boolean;
            // Non-Grid layouts yield nothing. A Grid layout yields exactly one Boolean variable
            // under the id "Selected".
            yield return new FormVariable(v, "Selected");
        }

        public override string GetMethod(MethodDefAttribute method)
        {
            string methodName = method.InternalId;
            // Ids are matched by InternalId. Subroutines in the first group are emitted only for
            // Grid layouts, Refresh and Start always get a comment naming the method type, and
            // Load only for Grid layouts. A null return means no code for that method. Unlisted
            // ids fall through to the base class.
            switch (methodName)
            {
                case "LoadGridState":
                case "SaveGridState":
                case "SaveGridSettings":
                case "UpdatePagingControls":
                case "SubGridSearch":
                case "DisplaySingleActions":
                case "DisplayPersistentActions":
                case "DisplayMultipleActions":
                case "HideMultipleActions":
                case "HideSingleActions":
                case "RefreshGridPanelActions":
                case "MultirowItemSelectedSubroutine":
                case "UMultirowItemSelected":
                case "UserPagingFirst":
                case "UserPagingLast":
                case "UserPagingNext":
                case "UserPagingPrevious":
                    if (LayoutType != DynamicLayoutTypeEnum.Grid)
                    {
                        return null;
                    }
                    else
                    {
                        //LanviRa stub string
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    }
                case "Refresh":
                case "Start":
                    //LanviRa stub string
                    return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType.ToString());
                case "Load":
                    if (LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        //LanviRa stub string
                        return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType.ToString());
                    }
                    else return null;
                default:
                    return base.GetMethod(method);
            }
        }

        public string GetStandardEventNameSourceFromId(string eventId)
        {
            // Reads the current Events part source, lets the base class pick out the event blocks
            // it recognises as generated, and returns the source of the first one whose InternalId
            // equals eventId, or null when there is none.
            var eventGeneratingPartMethods = FormDesignerPart.KBObject.Parts.Get<EventsPart>();

            Dictionary<MethodDefAttribute, MethodCode> generatedMethods = base.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(eventGeneratingPartMethods.Source));

            var firstGeneratedMethod = generatedMethods.Keys.FirstOrDefault(def => def.InternalId == eventId);

            return firstGeneratedMethod == null ? null : generatedMethods[firstGeneratedMethod].Source;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // No fixed parameters are supplied for any method.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            // Returns false for every method.
            return false;
        }

        public override List<string> GetCustomizableContentFields()
        {
            List<string> list = new List<string>();
            // The customizable fields are the internal names of the UI-element children, in child
            // order. The UI-elements child is expected to exist.
            foreach (var item in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                list.Add(item.InternalName);
            }
            return list;
        }

        /// <summary>
        /// Returns the only node of the LayoutDefinitionEventsNode which has as Method Name the specified one if it exists.
        /// </summary>
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            // Expects an events child to exist. Returns null when no event node has that
            // MethodName, and the first match when several do.
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(
                n => n is LayoutDefinitionEventNode && ((n as LayoutDefinitionEventNode).MethodName == methodName)) as LayoutDefinitionEventNode;
        }

        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
            // Unlike the single-node lookup, this tolerates a missing events child and returns an
            // empty sequence.
            if (eventsNode == null)
            {
                return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();
            }
            return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }

        /// <summary>
        /// Merges the content fields, the base dynamic layout from the pattern and the web panel input page declared in the layout xml into the transformed target HTML template.
        /// </summary>
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            // Works on a fresh copy of the stored user region. The layout is therefore expected to
            // have one, or the transformations below receive a null node.
            XmlNode contentContainer = GetDynamicLayoutWebFormRoot();

            ApplyDetailTransformations(layoutContentNode, webFormNode, contentContainer, methodNameMap);

            return contentContainer.OuterXml;
        }

        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            // Detail layouts use the same map-building and rename steps as grids, but without the
            // grid-specific changes, the removal of unused slots and the invisible-attributes
            // section.
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
            // The HTML forms are collected once, before any changes, keyed by their original
            // formId. The later steps and UpdateHtmlForms rely on that original id.
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, 
            string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode node = GetDynamicLayoutWebFormRoot();
            // Returns the modified user region as a string; the stored web form part itself is not
            // changed.
            this.ApplyGridTransformations(node, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content, processor);
            return node.OuterXml;
        }

        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection,
            Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);
            // Input page generator gives the following:
            // auxiliarVars: layout var => panel var
            // varAsControlsMap: layout control name => panel control name
            // controlsMap: layout control name => panel control name
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
            // The lookup by the layout's grid name only succeeds when content.ImplementsGrid() is
            // true, because only then is the grid added to controlNameMap. Otherwise the indexer
            // throws KeyNotFoundException. This step renames the grid's own controlName, so the
            // later namespace pass no longer meets the layout grid name.
            this.ApplyGridSpecificTransformations(node, controlNameMap[this.GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, 
                                                  shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(),
                                                  variableNameMap);
            this.ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            // Removes the parts of the layout for attribute and action slots that this instance
            // leaves empty. It runs before the renames, while elements still carry their layout
            // names.
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            // Must follow every rename, because the inner XML of each HTML form is captured here
            // and handed to the processor.
            UpdateHtmlForms(node, htmlFormNodes, processor);
            // Runs last; its items are appended under the grid after all renames, so they keep the
            // names the content returns.
            AddInvisibleAttributes(node, content);
        }

        /// <summary>
        /// Removes the autogenerated webform attributes for form elements that are not present in the instance. This will result in optional parameters not being linked to a specific action, event or attribute.
        /// </summary>
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            List<XmlNode> webFormAttributesPendingRemove = new List<XmlNode>();
          
            // A slot counts as missing when no content node has a LayoutSlotName equal to the
            // slot's InternalName. Each such attributes slot has its matches collected from the
            // abstract tree and from every HTML form.
            foreach(var attributesNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>()
                .Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach(XmlNode attribute in node.SelectNodes(attributesNode.AttributesTableXpathSearchExpression))
                {
                    webFormAttributesPendingRemove.Add(attribute);
                }
                foreach(XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode htmlAttribute in htmlForm.SelectNodes(attributesNode.AttributesTableHTMLXpathSearchExpression))
                    {
                        webFormAttributesPendingRemove.Add(htmlAttribute);
                    }
                }
            }
            // Action slots follow the same rule, using the search expressions that the action node
            // provides.
            foreach(var actionsNode in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>()
                .Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode action in node.SelectNodes(actionsNode.GetAbstractFormSearchExpression()))
                {
                    webFormAttributesPendingRemove.Add(action);
                }
                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode htmlAction in htmlForm.SelectNodes(actionsNode.GetHTMLFormSearchExpression()))
                    {
                        webFormAttributesPendingRemove.Add(htmlAction);
                    }
                }
            }
            // Removal waits until every match has been collected, so the node lists returned by
            // SelectNodes are not changed while they are still being enumerated.
            foreach(XmlNode remove in webFormAttributesPendingRemove)
            {
                remove.ParentNode.RemoveChild(remove);
            }
        }

        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            IEnumerable<String> invisibleAttributeNames = content.GetInvisibleAttributes();
            IEnumerable<String> invisibleAttributeSources = content.GetInvisibleVariables();

            // With no invisible attributes and no invisible variables, the grid is left untouched.
            if (invisibleAttributeNames.IsEmpty() && invisibleAttributeSources.IsEmpty())
            {
                return;
            }

            // Only the first grid/table element is used. A form without one gets no invisible
            // section.
            XmlNode gridTag = node.SelectSingleNode(".//grid/table");
            if (gridTag == null)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());
            // Builds one extra row whose section lists each invisible attribute first and then
            // each invisible variable, one section item apiece.
            sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));
            foreach (String invisibleAttributeName in invisibleAttributeNames)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Attribute(invisibleAttributeName));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            foreach (String variableSource in invisibleAttributeSources)
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.Variable(variableSource));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }
            sb.Append(WebLayoutHelper.EndSection());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            XmlDocument tempDocument = new XmlDocument();
            // The markup is parsed in its own document, and ImportNode copies it into the grid's
            // document. A node can only be appended to the document that owns it, so the copy is
            // required.
            tempDocument.LoadXml(sb.ToString());

            gridTag.AppendChild(gridTag.OwnerDocument.ImportNode(tempDocument.DocumentElement, true));
        }

        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes,
            IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            var uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            
            foreach (var contentNode in contentNodes)
            {
                // Every content node transforms the abstract tree first. The HTML forms follow,
                // with each form passed through every content node.
                contentNode.ApplyTransformation(node, uiElementsNode);
            }

            foreach (var htmlFormNode in htmlFormNodes.Values)
            {
                foreach (var contentNode in contentNodes)
                {
                    contentNode.ApplyTransformationToHtmlForm(htmlFormNode, uiElementsNode);
                }
            }
        }

        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection,
            Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions,
            int maxRows, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge,
            Dictionary<string, string> variableNameMap)
        {
            // Looks the grid up by its layout name, so this has to run before any generic rename
            // of control names.
            XmlNode gridNode = node.SelectSingleNode(this.GridXpathSearchExpression);

            if (gridNode == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, this.GetControlNameFromId("Grid")));
            }

            // Example: a layout grid named "Grid" becomes whatever controlNameMap gives for it,
            // for instance the panel's own grid name.
            gridNode.Attributes["controlName"].Value = gridControlName;

            // A null collection leaves the grid's collection property unchanged.
            if (gridSDTCollection != null)
	        {
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
	        }

            XmlDocument customProperties = new XmlDocument();
            // The stored custom properties are an XML string kept in an attribute. Variable names
            // are replaced in the raw text before parsing, so references to layout variables
            // inside it point to the panel's variables.
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                String propertiesString = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach(KeyValuePair<string, string> oldNameToTransformedName in variableNameMap)
                {
                    propertiesString = propertiesString.Replace(oldNameToTransformedName.Key, oldNameToTransformedName.Value);
                    // The same old-to-new replacement is applied a second time with each ampersand
                    // written as "&amp;", because inside the attribute string the variable names
                    // can appear in their XML-escaped form. For example, "&Selected_Grid1" is also
                    // searched for as "&amp;Selected_Grid1".
                    propertiesString = propertiesString.Replace(oldNameToTransformedName.Key.Replace("&", "&amp;"), oldNameToTransformedName.Value.Replace("&", "&amp;"));
                }
                XmlDocument propertiesDoc = new XmlDocument();
                propertiesDoc.LoadXml(propertiesString);
                // The four column counts are written as decimal strings. Existing entries are
                // overwritten and missing ones are appended.
                SetCustomProperty(propertiesDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(propertiesDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(propertiesDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(propertiesDoc, "multi_columns_lg", columnsLarge.ToString());
                customProperties.InnerXml = propertiesDoc.OuterXml;
            }
            else
            {
                // Without stored custom properties an empty Properties document is used, so the
                // order and condition settings below still have a root to attach to.
                customProperties.InnerXml = "<Properties></Properties>";
            }

            // An empty or null order string keeps any existing ControlOrder. ControlWhere, on the
            // other hand, is always written.
            if (!String.IsNullOrEmpty(orders))
            {
                SetProperty(customProperties, "ControlOrder", orders);
            }

            SetProperty(customProperties, "ControlWhere", conditions);

            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customProperties.OuterXml);

            // The rows attribute carries maxRows; for example, maxRows 10 is stored as "10".
            SetXmlProperty(gridNode, "rows", maxRows.ToString());
            this.UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        private void SetCustomProperty(XmlDocument customPropDoc, String propName, String value)
        {
            // Finds the Name element whose text equals propName and rewrites its sibling Value.
            // Example: propName "multi_columns_md" with value "3" turns an existing
            // <Value>2</Value> into <Value>3</Value>.
            XmlNode prop = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");
            if (prop != null)
            {
                prop.ParentNode.SelectSingleNode("./Value").InnerText = value;
                return;
            }
            XmlNode newProperty = customPropDoc.CreateElement("Property");
            XmlNode newName = customPropDoc.CreateElement("Name");
            XmlNode newValue = customPropDoc.CreateElement("Value");
            newName.InnerText = propName;
            newValue.InnerText = value;
            newProperty.AppendChild(newName);
            newProperty.AppendChild(newValue);
            // A new Property is appended to the first Properties element in the document.
            customPropDoc.SelectSingleNode("//Properties").AppendChild(newProperty);
        }

        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The map key and value both start with "&", as AddControlTransformationsForGrids
                // stores them, so the new name can be written straight into attributes that hold
                // variable references.
                string selectedVariableName = variableNameMap["&" + this.GetVariableNameFromId("Selected")];

                bool modified = false;

                foreach (XmlNode selectedVariableTag in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    selectedVariableTag.Attributes["attribute"].Value = selectedVariableName;
                    modified = true;
                }

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedVariableTag in htmlForm.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedVariableTag.Attributes["AttID"].Value = selectedVariableName;
                        modified = true;
                    }
                }

                // Row selection was requested but the layout has no Selected variable in either
                // the abstract tree or any HTML form, so generation stops instead of producing a
                // grid without it.
                if (!modified)
                {
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                // Without row selection every occurrence of the variable is removed from the
                // abstract tree and from each HTML form.
                foreach (XmlNode selectedVariableTag in node.SelectNodes(this.SelectedVariableXpathSearchExpression))
                {
                    selectedVariableTag.ParentNode.RemoveChild(selectedVariableTag);
                }

                foreach (XmlNode htmlForm in htmlFormNodes.Values)
                {
                    foreach (XmlNode selectedVariableTag in htmlForm.SelectNodes(this.SelectedVariableHTMLXpathSearchExpression))
                    {
                        selectedVariableTag.ParentNode.RemoveChild(selectedVariableTag);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the auxiliar variable transformations. Auxiliar variables are declared in the dynamic layout declaration itself and not in the slot.
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (KeyValuePair<string, string> oldNameToTransformedName in auxiliarVariablesMap)
            {
                // Map keys include the leading ampersand, matching how data elements store
                // variable references. Example: a key "&Total" matches attribute="&Total" and is
                // rewritten to the mapped panel variable.
                foreach (XmlNode variableTag in node.SelectNodes(string.Format(".//data[@attribute=\"{0}\"]", oldNameToTransformedName.Key)))
                {
                    variableTag.Attributes["attribute"].Value = oldNameToTransformedName.Value;
                }
            }

            foreach (var htmlFormNode in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> oldNameToTransformedName in auxiliarVariablesMap)
                {
                    // HTML forms hold the same variable references in gxAttribute AttID attributes
                    // and get the same renames.
                    foreach (XmlNode variableTag in htmlFormNode.SelectNodes(string.Format(".//gxAttribute[@AttID=\"{0}\"]", oldNameToTransformedName.Key)))
                    {
                        variableTag.Attributes["AttID"].Value = oldNameToTransformedName.Value;
                    }
                }
            }
        }

        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (KeyValuePair<string, string> oldNameToTransformedName in controlNameMap)
            {
                // The path starts with //, so it is evaluated from the document root and renames
                // matching elements anywhere in the owning document, not only below node.
                foreach (XmlNode controlNameTag in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", oldNameToTransformedName.Key)))
                {
                    WebLayoutHelper.SetProperty(controlNameTag, "controlName", oldNameToTransformedName.Value);
                }
            }

            foreach (KeyValuePair<string, string> oldNameToTransformedName in layoutEventsMap)
            {
                // Abstract-layout buttons name their events in onClickEvent, and those names are
                // mapped through layoutEventsMap.
                foreach (XmlNode eventNameTag in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", oldNameToTransformedName.Key)))
                {
                    WebLayoutHelper.SetProperty(eventNameTag, "onClickEvent", oldNameToTransformedName.Value);
                }
            }

            foreach(var htmlForm in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> oldNameToTransformedName in layoutEventsMap)
                {
                    // HTML forms reference events in both eventGX and Event attributes, so both
                    // are rewritten with the same map.
                    foreach (XmlNode eventNameTag in htmlForm.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", oldNameToTransformedName.Key)))
                    {
                        WebLayoutHelper.SetProperty(eventNameTag, "eventGX", oldNameToTransformedName.Value);
                    }
                    foreach (XmlNode eventNameTag in htmlForm.SelectNodes(String.Format("//*[@Event=\"{0}\"]", oldNameToTransformedName.Key)))
                    {
                        WebLayoutHelper.SetProperty(eventNameTag, "Event", oldNameToTransformedName.Value);
                    }
                }
                foreach (KeyValuePair<string, string> oldNameToTransformedName in controlNameMap)
                {
                    //En los HTML Form, los conntroles estan mas 'tageados' como los textbox como por ej '<input name="MENU_ACTION_CREATEFORROWS_eventGX_10" class="EventWeb" border="0" type="image" alt="" eventGX="MENU_ACTION_CREATEFORROWS." src="Form2/gxicon2.gif" />'
                    foreach (XmlNode controlNameTag in htmlForm.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", oldNameToTransformedName.Key)))
                    {
                        WebLayoutHelper.SetProperty(controlNameTag, "ControlName", oldNameToTransformedName.Value);
                    }
                }
                foreach (KeyValuePair<string, string> oldNameToTransformedName in controlNameMap)
                {
                    // Controls in HTML forms can also be identified by their id attribute. Ids are
                    // mapped through controlNameMap, which AddControlTransformationsForHTMLForms
                    // fills with these ids.
                    foreach (XmlNode idTag in htmlForm.SelectNodes(String.Format("//*[@id=\"{0}\"]", oldNameToTransformedName.Key)))
                    {
                        WebLayoutHelper.SetProperty(idTag, "id", oldNameToTransformedName.Value);
                    }
                }
            }
        }

        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            // Keys are the original formIds collected before any change. Each html element still
            // carries that id, which lets it be found and pointed at the id the processor returns.
            foreach (KeyValuePair<string, XmlNode> htmlFormNode in htmlFormNodes)
	        {
                XmlNode htmlFormSection = node.SelectSingleNode(".//html[@formId=\"" + htmlFormNode.Key + "\"]");

                //Primero agrego la section con la informacion del formulario HTML
                int newHTMLFormFormId = processor.AddHTMLFormSection(htmlFormNode.Value.InnerXml);

                //Finalmente pongo el puntero en la posicion correcta
                htmlFormSection.Attributes["formId"].Value = newHTMLFormFormId.ToString();
            }
        }

        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> formIdToHTMLFormNode = new Dictionary<string,XmlNode>();

            foreach (XmlNode htmlFormIdNode in node.SelectNodes(".//html"))
            {
	            // Dictionary.Add throws when two html elements share a formId. A formId with no
	            // matching Form element is stored with a null value.
	            formIdToHTMLFormNode.Add(htmlFormIdNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlFormIdNode.Attributes["formId"].Value + "\"]"));
            }

            return formIdToHTMLFormNode;
        }

        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

            // This overload fills a temporary map for auxiliary variables, whose entries are also
            // merged into variableNameMap.
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

            Dictionary<string, string> eventNameTransformationMap = content.GetMethodNameTransformationMap(this);

            // The first pattern matches each whole word without consuming the characters around
            // it, so names at the start or end of the source and names separated by a single
            // character are all matched.
            string generatedEvent = Regex.Replace(layoutSource, "(?<!\\w)(\\w+)(?!\\w)", new ControlMatchEvaluator(controlNameMap).Evaluator);
            // This runs before the plain variable pass so that a variable used as a control, that
            // is a variable, one more character and one of the names in webControlProperties, is
            // first mapped through varAsControlNameMap. The property match ignores case.
            generatedEvent = Regex.Replace(generatedEvent, "(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + ")\\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
            // Remaining variable references, an ampersand followed by a letter and then letters,
            // digits or underscores, are mapped through variableNameMap.
            generatedEvent = Regex.Replace(generatedEvent, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);

            // Subroutine calls written as Do followed by a quoted name are mapped through the
            // event map of this content.
            generatedEvent = Regex.Replace(generatedEvent, "Do[\\s\\t]+([\\x27\\x22].+[\\x27\\x22])", new ControlMatchEvaluator(eventNameTransformationMap).Evaluator);

            // Slot removal runs on the already renamed text, so it sees the final names.
            generatedEvent = RemoveUnneededSlots(generatedEvent, content);

            return generatedEvent;
        }

        /// <summary>
        /// Removes any combination of slots that won't have any effect on the running panel. This is needed because there are conditions under which it doesn't make sense to use some Slot Actions or to include rows selected.
        /// </summary>
        /// <param name="content">The user's selection for the Dynamic Layout's data set.</param>
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            string transformedSource;
            // Only grid content has conditional slots to drop; any other source is returned
            // unchanged.
            if (content.ImplementsGrid())
            {
                transformedSource = this.RemoveUnneddedSlotsForGrids(eventSource, content);
            }
            else
            {
                transformedSource = eventSource;
            }
            return transformedSource;
        }

        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string transformedSource;
            transformedSource = eventSource;
            // The row-selection slot is dropped when the instance has no row selection, and the
            // grid-actions slot when it has no actions. The two checks are independent, so both
            // can apply.
            if (!content.HasRowSelection())
            {
                transformedSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", transformedSource);
            }
            if (!content.HasActions())
            {
                transformedSource = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", transformedSource);
            }
            return transformedSource;
        }

        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            var auxiliarVariables = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariables);
        }

        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            this.GetChildByType<LayoutDefinitionUIElementsNode>();
            // The maps must start empty: UserRegion, the grid entry and the auxiliary merge use
            // Add, which throws on a key already present.
            controlNameMap.Add(this.GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);

            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

            // Auxiliary variables are collected separately and then copied into variableNameMap
            // with Add. A name already mapped by a slot therefore throws ArgumentException.
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);

            foreach (KeyValuePair<string, string> pair in auxiliarVariablesMap)
            {
                variableNameMap.Add(pair.Key, pair.Value);
            }

            // The form-based passes only add names that are not yet mapped, so mappings from the
            // UserRegion, grid, slot and auxiliary steps always take precedence.
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                // Example: the layout's grid control maps to content.GetGridControlName(), and "&"
                // plus the layout's Selected variable name maps to "&" plus the content's multirow
                // selection variable.
                controlNameMap.Add(this.GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + this.GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode elementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (var slot in content.GetContentNodes())
            {
                slot.AddControlsToTransformationMap(elementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            // The indexer is used here, so for an auxiliary variable name seen twice the later
            // value wins.
            foreach (var variable in this.GetAuxiliarVariables())
            {
                variableNameMap["&" + variable.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(variable.Name);
            }
        }

        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            // Every element with a non-empty controlName in the layout form gets a default panel
            // name from the content, unless an earlier step already mapped it.
            foreach (XmlNode internalNameNode in dynLayoutForm.SelectNodes(@"//*[@controlName][@controlName!=""""]"))
            {
                if (!controlNameMap.ContainsKey(internalNameNode.Attributes["controlName"].Value))
                {
                    controlNameMap[internalNameNode.Attributes["controlName"].Value] =
                        content.GetGeneratedPanelControlNameFromLayoutName(internalNameNode.Attributes["controlName"].Value);
                }
            }
        }

        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode htmlForm in dynLayoutForm.SelectNodes(".//html"))
            {
                // These passes run only when the form has at least one html element. ControlName
                // values are mapped through the content; id values get the parent node's internal
                // name and an underscore as prefix, so an id "btn" under a parent named "Panel1"
                // becomes "Panel1_btn".
                foreach (XmlNode internalNameHTMLFormNode in dynLayoutForm.SelectNodes(@"//*[@ControlName][@ControlName!=""""]"))
                {
                    if (!controlNameMap.ContainsKey(internalNameHTMLFormNode.Attributes["ControlName"].Value))
                    {
                        controlNameMap[internalNameHTMLFormNode.Attributes["ControlName"].Value] =
                            content.GetGeneratedPanelControlNameFromLayoutName(internalNameHTMLFormNode.Attributes["ControlName"].Value);
                    }
                }
                foreach (XmlNode internalNameHTMLFormNode in dynLayoutForm.SelectNodes(@"//*[@id][@id!=""""]"))
                {
                    if (!controlNameMap.ContainsKey(internalNameHTMLFormNode.Attributes["id"].Value))
                    {
                        controlNameMap[internalNameHTMLFormNode.Attributes["id"].Value] =
                            this.Parent.InternalName + "_" + internalNameHTMLFormNode.Attributes["id"].Value; //Hardcoded from WebPanel
                    }
                }
            }
        }
        #region DetailRow related

        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            // Reads the class attribute of the first grid/table element in the stored layout form.
            // Example: "row  item" yields "row" and "item", with empty pieces dropped.
            XmlNode gridControl = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridControl != null && gridControl.Attributes != null && gridControl.Attributes["class"] != null)
            {
                String classes = gridControl.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(classes))
                {
                    return classes.Split(' ').Select(c => c.Trim()).Where(c => !String.IsNullOrEmpty(c));
                }
            }
            return System.Linq.Enumerable.Empty<string>();
        }

        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            // The null-conditional operators give null when there is no grid table or it has no
            // controlName. The lookup below then throws, so callers must pass content whose maps
            // cover the grid table's name.
            string gridItemRootControlName = this.GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table")?.Attributes["controlName"]?.Value;
            Dictionary<string, String> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, String> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, String> varAsControlNameMap = new Dictionary<string, string>();
            this.GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);
            return controlNameMap[gridItemRootControlName];
        }

        #endregion
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            var layoutGeneratedVariables = this.LastGeneratedVariables();

            // Auxiliary variables are the object's non-standard variables whose names are not
            // among those returned by LastGeneratedVariables, that is, the ones added to the
            // layout by hand.
            return FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(
                    var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard
                );
        }

        private static void SetProperty(object doc, object propName, object propValue)
        {
            // doc must be an XmlDocument, because it is cast to one below when a new property is
            // created. An existing Property whose Name text equals propName has its Value
            // replaced.
            XmlNode value = ((XmlNode)doc).SelectSingleNode(String.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            if (value != null)
            {
                value.InnerText = (string)propValue;
                return;
            }

            // New properties go under the root Properties element, found with an absolute path, so
            // the document's root must be Properties.
            XmlNode propertyNode = ((XmlNode)doc).SelectSingleNode("/Properties");
            XmlNode propertyNode0 = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Property", null);
            XmlNode nameNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Name", null);
            XmlNode valueNode = ((XmlDocument)doc).CreateNode(XmlNodeType.Element, "Value", null);
            nameNode.InnerText = (string)propName;
            valueNode.InnerText = (string)propValue;
            propertyNode0.AppendChild(nameNode);
            propertyNode0.AppendChild(valueNode);
            propertyNode.AppendChild(propertyNode0);
        }

        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            // The attribute is created first when missing, so the assignment below works for both
            // new and existing attributes.
            if (node.Attributes[name] == null)
            {
                XmlAttribute xmlProp = (node.OwnerDocument.CreateAttribute(name));
                node.Attributes.Append(xmlProp);
            }

            node.Attributes[name].Value = value;
        }

        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
