/*
 * Builds the abstract web form XML for a dynamic layout and rewrites layout names so the layout
 * can be merged into a generated panel. GetAbstractWebForm wraps the stored UserRegion table (or a
 * freshly built empty one) in a main table, adds an unused-items section below it, and appends
 * each HTML form the user region references. GetDetailAbstractWebForm and GetMappedSource both
 * rely on GetControlsAndVariablesTransformationMap for old-to-new name maps. The first applies
 * them to the form XML; the second applies them to event source text through regular expressions.
 * Several helpers reparse the web form part on every call, so nodes returned by different calls
 * belong to separate, unshared documents.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Converters;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    public partial class LayoutDefinitionRootNode
    {
        #region IGenerateAbstractWebForm members

        /// <summary>
        /// The result is a GxMultiForm whose form id 1 holds a two-row main table: the user region
        /// in the first row and the unused-items section in the second. The node that
        /// AppendDynamicLayoutContent returns is reused by both later steps. When the stored form
        /// has no UserRegion table that node is null, so the Selected check sees no layout and no
        /// HTML forms are copied.
        /// </summary>
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            sb.Append(WebLayoutHelper.BeginLayout());

            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            // Must run before the other two appenders, because it parses the web form part and
            // hands back the user region node they search.
            AppendDynamicLayoutContent(sb, webFormPart, out XmlNode webFormDynamicLayoutContainerNode);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(WebLayoutHelper.BeginTableCell());

            AppendUnusedControlsContent(sb, webFormPart, webFormDynamicLayoutContainerNode);

            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            sb.Append(WebLayoutHelper.EndLayout());
            sb.Append("</detail></Form>");

            // Appended after the closing Form, so each referenced HTML form becomes a sibling Form
            // inside the multi-form and keeps its stored id.
            AppendLayoutsUsedInUserRegion(sb, webFormDynamicLayoutContainerNode);

            sb.Append("</GxMultiForm>");

            return sb.ToString();
        }

        /// <summary>
        /// For each html element under the user region, finds the Form whose id equals its formId
        /// anywhere in the owning document and appends that Form's full XML. A null node adds
        /// nothing. A formId referenced by two html elements is appended twice, because nothing
        /// here removes repeats.
        /// </summary>
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node == null)
            {
                return;
            }

            foreach (XmlNode def in node.SelectNodes(".//html"))
            {
                sb.Append(node.OwnerDocument.SelectSingleNode("//Form[@id=" + def.Attributes["formId"].Value + "]").OuterXml);
            }
        }

        /// <summary>
        /// Emits a one-row table named after the UnusedItemsSection control. Its cells come from
        /// the optional Selected variable and from each dynamic-layout child of the UI elements
        /// node. Each child receives the user region and its resolved HTML forms so it can decide
        /// what to emit.
        /// </summary>
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            // Resolved once and shared by the Selected check and by every child call; the list is
            // empty when there is no user region.
            List<XmlNode> htmlForms = GetHtmlForms(contentContainer);

            // Grid layouts need the selected row variable; add it when the layout does not contain it
            if (this.LayoutType == DynamicLayoutTypeEnum.Grid
                && (contentContainer == null
                    || (contentContainer.SelectSingleNode(this.SelectedVariableXpathSearchExpression) == null
                        && !htmlForms.Any(hf => hf.SelectSingleNode(this.SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                // Example: on a Grid layout with no user region this cell is always added. With a
                // user region that holds either a data node or an HTML gxAttribute for the
                // ampersand-prefixed Selected variable, it is skipped.
                sb.Append(WebLayoutHelper.BeginTableCell());

                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties["labelPosition"] = "None";

                sb.Append(WebLayoutHelper.Variable(GetVariableNameFromId("Selected"), null, InternalName, null, properties));

                sb.Append(WebLayoutHelper.EndTableCell());
            }

            // Generate a layout only for the controls bound to a UnusedItemsSection UserControl
            foreach (IDynamicLayoutDefinitionNode child in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                child.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        /// <summary>
        /// Returns, in document order, the Form element for each html element under the container,
        /// looked up by quoted id across the whole owning document. A null container gives an empty
        /// list. A formId with no matching Form adds a null entry, since SelectSingleNode returns
        /// null.
        /// </summary>
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> returnValue = new List<XmlNode>();
            if (contentContainer != null)
            {
                // Add unused controls layouts
                foreach (XmlNode def in contentContainer.SelectNodes(".//html"))
                {
                    returnValue.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + def.Attributes["formId"].Value + "\"]"));
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Matches data elements whose attribute is the Selected variable name with a leading
        /// ampersand. It is used to find, rename or delete the row-selection variable in layout
        /// XML, and it is relative, so it only searches under the node it is applied to.
        /// </summary>
        public string SelectedVariableXpathSearchExpression
        {
            get
            {
                return ".//data" + "[@attribute=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
            }
        }

        /// <summary>
        /// The HTML form counterpart: it matches gxAttribute elements whose AttID is the same
        /// ampersand-prefixed Selected name.
        /// </summary>
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get
            {
                return ".//gxAttribute" + "[@AttID=\"&" + this.GetVariableNameFromId("Selected") + "\"]";
            }
        }

        /// <summary>
        /// Finds the table whose controlName is the UserRegion control name. This is the root that
        /// GetDynamicLayoutWebFormRoot returns and that AppendDynamicLayoutContent copies.
        /// </summary>
        public string UserRegionXpathSearchExpression
        {
            get
            {
                string userRegionControlName = GetControlNameFromId("UserRegion");

                return ".//table" + "[@controlName=\"" + userRegionControlName + "\"]";
            }
        }

        /// <summary>
        /// Matches grid elements by the Grid control name. Callers apply it relative to the user
        /// region or a template node, so grids outside that node are not counted.
        /// </summary>
        public string GridXpathSearchExpression
        {
            get
            {
                string gridControlName = GetControlNameFromId("Grid");

                return ".//grid" + "[@controlName=\"" + gridControlName + "\"]";
            }
        }

        /// <summary>
        /// Parses the part's editable content into a new document and returns the UserRegion table
        /// through node, or null when the form has none. If the table exists it is copied
        /// unchanged, after a Grid layout is checked to contain the named grid. If it is missing, a
        /// replacement UserRegion table is emitted; for Grid layouts it holds an empty grid whose
        /// GridTable has one empty row.
        /// </summary>
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            XmlDocument webFormContents = new XmlDocument();
            webFormContents.LoadXml(webFormPart.EditableContent);

            node = webFormContents.SelectSingleNode(UserRegionXpathSearchExpression);
            if (node != null)
            {
                if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                {
                    int gridCount = node.SelectNodes(GridXpathSearchExpression).Count;

                    if (gridCount == 0)
                    {
                        // A Grid layout whose user region lacks the named grid is rejected here,
                        // and the expected grid control name is put in the message.
                        throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
                    }
                }

                sb.Append(node.OuterXml);
            }
            else
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                {
                    sb.Append(WebLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), null));
                    sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("GridTable"), null));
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
        #endregion IGenerateAbstractWebForm members

        #region IGenerateAbstractLayout members

        public string GetWebForm(WebFormPart webFormPart)
        {
            return String.Empty;
        }

        #endregion IGenerateAbstractLayout members

        #region ISelectWebFormGenerator Members

        /// <summary>
        /// Works on a fresh parse of the stored user region, so the part's content is not modified;
        /// it returns the rewritten table XML.
        /// </summary>
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            XmlNode templateNode = GetDynamicLayoutWebFormRoot();
            ApplyDetailTransformations(layoutContentNode, webFormNode, templateNode, methodNameMap);

            return templateNode.OuterXml;
        }

        /// <summary>
        /// Steps run in a fixed order. Auxiliary variables and instance content are rewritten
        /// first, then control and event names are namespaced. UpdateHtmlForms runs last because it
        /// registers each HTML form's inner XML with the processor at that moment; any edit to a
        /// form after that call would not reach the registered section.
        /// </summary>
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor,XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            // Keys are the original formId strings and values are the matching Form elements in
            // the same document as node; both later steps depend on these original keys.
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node, htmlFormNodes,processor);
        }

        /// <summary>
        /// Renames auxiliary variables by exact value: data attribute values in the layout, and
        /// gxAttribute AttID values in each HTML form. Keys and values both carry the ampersand;
        /// for example, &amp;Total becomes &amp; followed by the name the content gives for Total.
        /// </summary>
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            // Change auxiliary variable references
            foreach (KeyValuePair<string, string> kvp in auxiliarVariablesMap)
            {
                foreach (XmlNode nodeReference in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", kvp.Key)))
                {
                    nodeReference.Attributes["attribute"].Value = kvp.Value;
                }
            }

            // HTML forms store variable references as gxAttribute/AttID, where the layout uses
            // data/attribute, so they need their own pass.
            foreach (XmlNode formNode in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> kvp in auxiliarVariablesMap)
                {
                    foreach (XmlNode nodeReference in formNode.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", kvp.Key)))
                    {
                        nodeReference.Attributes["AttID"].Value = kvp.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites controlName and onClickEvent values, then in the HTML-form passes the eventGX,
        /// Event, ControlName and id values, all by exact match. Each XPath starts with //, so it
        /// searches the whole owning document rather than only under node or the form node. The
        /// HTML Form elements share that document, so every HTML-form pass covers all forms, and
        /// the layout's controlName pass also reaches matching attributes inside them.
        /// </summary>
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            // Change controlNames, eventNames and idNames
            // Control names
            foreach (KeyValuePair<string, string> kvp in controlNameMap)
            {
                foreach (XmlNode nodeReference in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", kvp.Key)))
                {
                    WebLayoutHelper.SetProperty(nodeReference, "controlName", kvp.Value);
                }
            }

            // Event names
            foreach (KeyValuePair<string, string> kvp in layoutEventsMap)
            {
                foreach (XmlNode nodeReference in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", kvp.Key)))
                {
                    WebLayoutHelper.SetProperty(nodeReference, "onClickEvent", kvp.Value);
                }
            }

            // Controls and events from Html Forms
            foreach (XmlNode formNode in htmlFormNodes.Values)
            {
                // Event names
                foreach (KeyValuePair<string, string> kvp in layoutEventsMap)
                {
                    foreach (XmlNode nodeReference in formNode.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", kvp.Key)))
                    {
                        WebLayoutHelper.SetProperty(nodeReference, "eventGX", kvp.Value);
                    }
                    foreach (XmlNode nodeReference in formNode.SelectNodes(String.Format("//*[@Event=\"{0}\"]", kvp.Key)))
                    {
                        WebLayoutHelper.SetProperty(nodeReference, "Event", kvp.Value);
                    }
                }

                // Control names
                foreach (KeyValuePair<string, string> kvp in controlNameMap)
                {
                    foreach (XmlNode nodeReference in formNode.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", kvp.Key)))
                    {
                        WebLayoutHelper.SetProperty(nodeReference, "ControlName", kvp.Value);
                    }
                }

                // Control ids
                foreach (KeyValuePair<string, string> kvp in controlNameMap)
                {
                    foreach (XmlNode nodeReference in formNode.SelectNodes(String.Format("//*[@id=\"{0}\"]", kvp.Key)))
                    {
                        WebLayoutHelper.SetProperty(nodeReference, "id", kvp.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Hands each collected form's inner XML to the processor and writes the section number it
        /// returns into the matching html element's formId. For example, formId 3 becomes 1 if the
        /// processor returns 1. The html element is looked up by its original formId, so this step
        /// must run once and after every other edit to the forms.
        /// </summary>
        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes,IHTMLFormProcessor processor)
        {
            foreach (KeyValuePair<string, XmlNode> kvp in htmlFormNodes)
            {
                XmlNode nodeReference = node.SelectSingleNode(".//html" + "[@formId=\"" + kvp.Key + "\"]");
                int htmlFormSectionNumber = processor.AddHTMLFormSection(kvp.Value.InnerXml);
                nodeReference.Attributes["formId"].Value = htmlFormSectionNumber.ToString();
            }
        }

        /// <summary>
        /// Maps each html element's formId to the Form with that id in the same document.
        /// Dictionary.Add throws ArgumentException if two html elements share a formId, and a
        /// formId without a Form maps to null.
        /// </summary>
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(htmlNode.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + htmlNode.Attributes["formId"].Value + "\"]"));
            }
            return htmlFormNodes;
        }

        /// <summary>
        /// Rewrites event source text in four regex passes and then drops conditional slots.
        /// Control names are swapped as whole words. Next, &amp;variable.property references to web
        /// control properties are mapped through varAsControlNameMap, ignoring case. Remaining
        /// &amp;variables are mapped through variableNameMap, which here also holds the auxiliary
        /// variables. Finally, quoted names after Do are mapped through the method map. Each match
        /// is handed to a ControlMatchEvaluator built over the map for that pass. The passes run in
        /// this order, so a later pass sees the output of the earlier ones.
        /// </summary>
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            string returnSource;

            // Map controlNames, variables and VarAsControlNames
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

            // Map methods
            Dictionary<string, string> methodNameMap = content.GetMethodNameTransformationMap(this);

            // Change control names
            returnSource = Regex.Replace(layoutSource, @"(?<!\w)(\w+)(?!\w)", new ControlMatchEvaluator(controlNameMap).Evaluator);

            // Change VarAsControl names + svar.name and uvar.name 
            returnSource = Regex.Replace(returnSource, @"(&[a-zA-Z][a-zA-Z_0-9]*).(" + String.Join("|", webControlProperties) + @")\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);

            // Change variable names
            returnSource = Regex.Replace(returnSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);

            // Change method name activations
            returnSource = Regex.Replace(returnSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodNameMap).Evaluator);

            // Remove unneeded slots
            returnSource = RemoveUnneededSlots(returnSource, content);

            return returnSource;
        }

        /// <summary>
        /// Only content that implements a grid has optional slots; other content returns the source
        /// unchanged.
        /// </summary>
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
            {
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            }

            return eventSource;
        }

        /// <summary>
        /// Drops the GridHasRowSelection slot when the content has no row selection, and the
        /// GridHasGridAssociatedActions slot when it has no actions; both can be dropped in one
        /// call.
        /// </summary>
        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string returnSource = eventSource;
            if (!content.HasRowSelection())
            {
                returnSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", returnSource);
            }

            if (!content.HasActions())
            {
                returnSource = LayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", returnSource);
            }

            return returnSource;
        }
        #endregion ISelectWebFormGenerator Members

        #region Layout transformations

        /// <summary>
        /// Overload for callers that don't need the auxiliary map on its own; the auxiliary entries
        /// still end up in variableNameMap.
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        /// <summary>
        /// Builds layout-name to generated-name maps in a fixed order. UserRegion comes first, then
        /// Grid and Selected, then each content node's own entries, then auxiliary variables, and
        /// finally every non-empty controlName, ControlName or id in the stored form that is not
        /// yet mapped. UserRegion, Grid and the copied auxiliary entries go in with Add, which
        /// throws on a duplicate key, so the caller's dictionaries must start without those keys.
        /// The final form-based passes only fill missing keys, so the earlier, explicit mappings
        /// win.
        /// </summary>
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            // The UserRegion root control in the dynamic Generated Panel form is a control, that contains all the actual abstract files content
            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());

            // Map the Grid control (Before the children because is the root)
            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);

            // Map all children controls and variables
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);

            // Add mapping for Auxiliar variables
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
            // Auxiliary mappings are copied into the variable map so that GetMappedSource renames
            // them in event source too. Add throws if a content node already mapped the same
            // variable.
            foreach (KeyValuePair<string, string> kvp in auxiliarVariablesMap)
            {
                variableNameMap.Add(kvp.Key, kvp.Value);
            }

            // A separate fresh parse of the stored form, used only to discover names that still
            // need a mapping.
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();

            // Map controls referenced in the dynamic layout form that are not included in any child control or variables nodes
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);

            // Add mapping for HTMLForm controls
            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        /// <summary>
        /// For grid content, the Grid control maps to the content's grid name, and the
        /// ampersand-prefixed Selected variable maps to &amp; plus the content's multirow selection
        /// variable. Non-grid content adds nothing, which leaves no Selected entry for later
        /// lookups. The variable map uses the indexer, so it overwrites rather than throws.
        /// </summary>
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());
                variableNameMap["&" + GetVariableNameFromId("Selected")] = "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        /// <summary>
        /// Each content node adds its own control, variable and var-as-control entries and is given
        /// the layout's UI elements node.
        /// </summary>
        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (IDynamicLayoutContentNode varNode in content.GetContentNodes())
            {
                varNode.AddControlsToTransformationMap(uiElementsNode, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        /// <summary>
        /// Maps each auxiliary variable, with &amp; on both sides, to the name the content
        /// generates for it; the indexer overwrites a repeated name.
        /// </summary>
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable var in GetAuxiliarVariables())
            {
                variableNameMap["&" + var.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(var.Name);
            }
        }

        /// <summary>
        /// Covers any non-empty controlName not yet mapped, using the content's naming. The //
        /// XPath scans the whole parsed document, not only the user region node.
        /// </summary>
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode xNode in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(xNode.Attributes["controlName"].Value))
                {
                    controlNameMap[xNode.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(xNode.Attributes["controlName"].Value);
                }
            }
        }

        /// <summary>
        /// The outer loop only decides whether the scans run. Each scan covers the whole document,
        /// so zero html elements means no ControlName or id is mapped here, and any html element
        /// after the first finds every key already present. Unmapped ControlName values use the
        /// content's naming. Unmapped ids get the parent's InternalName and an underscore, so id
        /// btn under parent P becomes P_btn.
        /// </summary>
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            // Map controlNames and idNames in the HTML forms
            foreach (XmlNode htmlNode in dynLayoutForm.SelectNodes(".//html"))
            {
                foreach (XmlNode htmlControlNode in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(htmlControlNode.Attributes["ControlName"].Value))
                    {
                        controlNameMap[htmlControlNode.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(htmlControlNode.Attributes["ControlName"].Value);
                    }
                }

                // Ids
                foreach (XmlNode htmlControlNode in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(htmlControlNode.Attributes["id"].Value))
                    {
                        controlNameMap[htmlControlNode.Attributes["id"].Value] = Parent.InternalName + "_" + htmlControlNode.Attributes["id"].Value;
                    }
                }
            }
        }

        #endregion Layout transformations

        #region Actions methods

        /// <summary>
        /// Reads the class attribute of the first table directly under any grid in the stored form
        /// and splits it on spaces, dropping empty pieces; for example, "row  card " yields row and
        /// card. A missing table, a missing attribute or an empty value gives an empty sequence.
        /// </summary>
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode gridTable = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            if (gridTable != null && gridTable.Attributes != null && gridTable.Attributes["class"] != null)
            {
                string classes = gridTable.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(classes))
                {
                    return classes.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                }
            }

            return Enumerable.Empty<String>();
        }

        /// <summary>
        /// Returns the generated name of the grid table's controlName by building the full
        /// transformation maps. A non-empty controlName is always a key, because the abstract-forms
        /// pass maps every non-empty controlName in the document. A missing table or attribute
        /// makes the key null, and the dictionary indexer throws on a null key.
        /// </summary>
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            XmlNode gridTable = GetDynamicLayoutWebFormRoot().SelectSingleNode("//grid/table");
            string key = gridTable == null || gridTable.Attributes["controlName"] == null ? null : gridTable.Attributes["controlName"].Value;

            var controlNameTransformationMap = new Dictionary<string, string>();
            var variableNameTransformationMap = new Dictionary<string, string>();
            var varAsControlsNameTransformationMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlNameTransformationMap, variableNameTransformationMap, varAsControlsNameTransformationMap);

            return controlNameTransformationMap[key];
        }

        /// <summary>
        /// Auxiliary variables are the object's variables that are neither standard nor listed by
        /// LastGeneratedVariables. That list is fetched once per call, but the Where filter is lazy
        /// and runs on each enumeration.
        /// </summary>
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            var layoutGeneratedVariables = LastGeneratedVariables();
            return this.FormDesignerPart.KBObject.Parts.Get<VariablesPart>().Variables.Where(var => !layoutGeneratedVariables.Contains(var.Name) && !var.IsStandard);
        }

        #endregion Actions methods

        #region Utilities

        /// <summary>
        /// Parses the stored web form part into a new XmlDocument on each call and returns its
        /// UserRegion table, or null. Editing the result does not change the part's stored content,
        /// because nothing here writes it back.
        /// </summary>
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument doc = new XmlDocument();

            doc.LoadXml(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>().EditableContent);

            return doc.SelectSingleNode(UserRegionXpathSearchExpression);

        }

        /// <summary>
        /// Sets a Name/Value pair in a Properties document. If a Property whose Name text equals
        /// propName exists anywhere, its Value text is replaced. Otherwise a new Property is
        /// appended to the root, which must be a Properties element. The arguments are cast, so doc
        /// must be an XmlDocument and both name and value must be strings. Example: calling it with
        /// ScrollBar and 1 on an empty Properties root adds one Property whose Name is ScrollBar
        /// and whose Value is 1.
        /// </summary>
        private static void SetProperty(object doc, object propName, object propValue)
        {
            XmlDocument document = (XmlDocument)doc;

            XmlNode valueNode = document.SelectSingleNode(string.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            if (valueNode != null)
            {
                // Edit value of pre-existing property
                valueNode.InnerText = (string)propValue;
                return;
            }

            // Add new Property node
            XmlNode propertyNode = document.CreateNode(XmlNodeType.Element, "Property", null);
            document.SelectSingleNode("/Properties").AppendChild(propertyNode);

            // Set "Name" node
            XmlNode nameNode = document.CreateNode(XmlNodeType.Element, "Name", null);
            nameNode.InnerText = (string)propName;
            propertyNode.AppendChild(nameNode);

            // Set "Value" node
            XmlNode valueElement = document.CreateNode(XmlNodeType.Element, "Value", null);
            valueElement.InnerText = (string)propValue;
            propertyNode.AppendChild(valueElement);
        }

        /// <summary>
        /// Creates the attribute when it is missing and then sets its value, so an existing
        /// attribute is overwritten in place.
        /// </summary>
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            if (node.Attributes[name] == null)
            {
                XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attribute);
            }

            node.Attributes[name].Value = value;
        }
        #endregion Utilities

        #region INodeGetHelpId Members

        public override int GetHelpPageId()
        {
            return 20787;
        }

        #endregion INodeGetHelpId Members
    }
}
