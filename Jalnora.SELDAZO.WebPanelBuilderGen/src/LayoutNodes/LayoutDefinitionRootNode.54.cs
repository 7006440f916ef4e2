/*
 * Serves as the root node of a dynamic web layout definition. It validates the layout and builds
 * the layout's abstract web form XML from the stored web form. When the layout is applied to a
 * concrete instance, it rewrites a fresh copy of that XML, and the layout's event source, so that
 * control, variable, event and subroutine names match the generated panel. Both the grid path
 * (GetGridAbstractWebForm) and the detail path (GetDetailAbstractWebForm) first build name maps
 * with GetControlsAndVariablesTransformationMap, then apply auxiliary-variable, instance, renaming
 * and html-form steps in a fixed order on one XmlNode. Html sub-forms are Form elements in the
 * same document, referenced by formId from html elements and tracked in dictionaries keyed by that
 * id. Full layouts also carry a grid, a boolean Selected variable and grid, paging and selection
 * subroutine stubs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.Common.Events;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Interop.AttributeDef;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.PropertyGrid;
using Jalnora.Genexus.Common.Helpers;
using System.Reflection;
using Jalnora.SELDAZO.ObjectDesigner.Helper;
using Jalnora.Common.Storage;
using Jalnora.Genexus.Common.StructureDict;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    // The class attributes declare the controls, subroutines, events and the single variable this
    // layout contributes. Templates containing the {InternalName} placeholder tie the resulting
    // name to this node, while templates without it, such as Grid and GridTable, stay fixed.
    [ControlDef("Grid", ControlType_Enum.Control, ControlVisibilityType_Enum.Focusable,
        "Grid", true)]
    [ControlDef("MainTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Invisible,
        "MainTable_{InternalName}", false)]
    [ControlDef("GridTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Focusable,
        "GridTable", true)]
    [ControlDef("UnusedItemsSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Focusable,
        "UnusedItemsSection", true)]
    [ControlDef("UserRegion", ControlType_Enum.Control, ControlVisibilityType_Enum.Focusable,
        "UserRegion", true)]

    [MethodDef("UserPagingNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotExposed, "'U_PagingNext({InternalName})'", true)]
    [MethodDef("UserPagingPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotExposed, "'U_PagingPrevious({InternalName})'", true)]
    [MethodDef("UserPagingFirst", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotExposed, "'U_PagingFirst({InternalName})'", true)]
    [MethodDef("UserPagingLast", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotExposed, "'U_PagingLast({InternalName})'", true)]
    [VariableDef("Selected", VariableVisibilityType_Enum.NotExposed, "Selected_{InternalName}", true)]
    [MethodDef("MultirowItemSelectedSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotExposed, "'ProcessSelection({InternalName})'", true)]
    [MethodDef("DisplaySingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotExposed, "'DisplaySingleActions({InternalName})'", true)]
    [MethodDef("DisplayPersistentActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotExposed, "'DisplayPersistentActions({InternalName})'", true)]
    [MethodDef("LoadGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotExposed, "'LoadGridState({InternalName})'", true)]
    [MethodDef("RefreshGridPanelActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotExposed, "'RefreshGridActions({InternalName})'", true)]
    [MethodDef("HideSingleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotExposed, "'HideSingleActions({InternalName})'", true)]
    [MethodDef("HideMultipleActions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotExposed, "'HideMultipleActions({InternalName})'", true)]


    [NodeDefinition("WebPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, WebDynamicLayout", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Exposed, "Start", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Exposed, "Refresh", true)]
    [MethodDef("UpdatePagingControls", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotExposed, "'UpdatePagingControls({InternalName})'", true)]
    [MethodDef("SubGridSearch", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotExposed, "'U_Search({InternalName})'", true)]
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.Exposed, "Load", true)]
    [MethodDef("SaveGridState", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.NotExposed, "'SaveGridState({InternalName})'", true)]

    public class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IAbstractWebFormGenerator, IWebFormGenerator, ISelectWebFormGenerator,
        IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty
    {
        #region CAPTION & PROPERTIES
        // Falls back to the base caption only when Title is null or empty, so a layout that has a
        // title shows that title instead.
        public override string InternalCaption
        {
            // For example, a Title of "Orders" gives the caption "Orders", while an empty Title
            // gives whatever the base class returns.
            get { return (string.IsNullOrEmpty(this.Title)) ? base.InternalCaption : this.Title; }
        }

        #region Web Form generation

        // Stored in the node's property bag; when unset, GetDefaultValue below supplies the value,
        // and IsVisibleProperty keeps it out of the property grid.
        [Category("Web Form Generation")]
        [DefaultValue(WebFormGenerators_Enum.ResponsiveDesign)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("")]
        public WebFormGenerators_Enum WebFormGenerator
        {
            get
            {
                return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator");
            }
            set
            {
                SetPropertyValue("WebFormGenerator", value);
            }
        }

        // Gives the base class the first chance to resolve the default; only WebFormGenerator is
        // resolved here, and any other name the base does not handle throws, so adding another
        // defaulted property needs its own branch.
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;

            if (propertyName == "WebFormGenerator")
            {
                // The default follows the model: a responsive model gets ResponsiveDesign, every
                // other model gets HTML31ApplicationServer.
                bool isResponsive = WebFormDefaultsProperty.IsResponsive(this.FormDesignerPart.Model);
                value = (isResponsive) ? WebFormGenerators_Enum.ResponsiveDesign : WebFormGenerators_Enum.HTML31ApplicationServer;
                return true;
            }
            else
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        // Only WebFormGenerator is hidden; every other property name, including unknown ones, is
        // reported as visible.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
			if (propertyName == "WebFormGenerator")
				return false;	
			
			return true;
        }

        #endregion
        #endregion

        // The && short-circuits: when the components check fails, the location check never runs,
        // so only the missing-components warning is reported.
        protected override bool InternalValidateData(OutputMessages output)
        {
            return ValidateComponentsPresence(output) &&
                ValidateObjectLocation(output);
        }

        // Walks up the Parent chain from the layout object, comparing keys with the
        // DesignerLayouts folder; when that folder does not exist in the model, nothing is
        // checked.
        private bool ValidateObjectLocation(OutputMessages output)
        {
            //Check that the layout is located inside the designer layouts folder.
            KBObject currentParent = FormDesignerPart.KBObject;
            Folder CurrentFolder = Folder.Get(FormDesignerPart.Model, new QualifiedName("DesignerLayouts"));
            if (CurrentFolder == null)
                return true;

            // The loop stops either at the folder, by key match, or at the top of the chain, where
            // Parent yields null.
            while (currentParent != null && currentParent.Key != CurrentFolder.Key)
            {
                currentParent = currentParent.Parent;
            }
            // Reaching null means the folder is not an ancestor; an error is written to output,
            // while the return value below stays true.
            if (currentParent == null)
            {
                output.Add(new OutputError(String.Format(Messages.LayoutOutsideDesignerLayoutsFolder, FormDesignerPart.KBObject.Name), MessageLevel.Error, new FormDesignerPosition(this)));
            }
            return true;
        }

        private bool ValidateComponentsPresence(OutputMessages output)
        {
            //Validar que el layout tenga al menos un tipo de componente.
            LayoutDefinitionUIElementsNode UIElements = GetChildByType<LayoutDefinitionUIElementsNode>();
            // A missing UI elements node and an empty one are treated alike: a warning is added
            // and validation fails.
            if (UIElements == null || (UIElements.Children.Count == 0)) 
            {
                output.Add(new OutputError(Messages.DynamicLayoutMustContainComponents, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }

            return true;
        }

        // Builds the abstract form as one string: a GxMultiForm with a single layout Form (id 1)
        // whose MainTable has two rows. The first row holds the user region and the second the
        // unused-items section; copies of any html sub-forms the region references follow the
        // layout Form.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            XmlNode node;
            StringBuilder webFormOnlyCode = new StringBuilder();

            webFormOnlyCode.Append("<GxMultiForm rootId=\"1\" version=\"html:1.0;layout:10.3.7\"><Form id=\"1\" type=\"layout\"><detail>");
            webFormOnlyCode.Append(WebLayoutHelper.BeginLayout());
            // The MainTable control name comes from the ControlDef template for "MainTable", so it
            // carries this node's internal name.
            webFormOnlyCode.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("MainTable"), null));
            webFormOnlyCode.Append(WebLayoutHelper.BeginTableRow());
            webFormOnlyCode.Append(WebLayoutHelper.BeginTableCell());

            // Must run first, because it sets node to the stored user region element (or null when
            // a default region is written), and the next two steps read it.
            AppendDynamicLayoutContent(webFormOnlyCode, webFormPart, out node);

            webFormOnlyCode.Append(WebLayoutHelper.EndTableCell());
            webFormOnlyCode.Append(WebLayoutHelper.EndTableRow());
            webFormOnlyCode.Append(WebLayoutHelper.BeginTableRow());
            webFormOnlyCode.Append(WebLayoutHelper.BeginTableCell());

            // Receives the same region node so it can tell which items the user region already
            // holds.
            AppendUnusedControlsContent(webFormOnlyCode, webFormPart, node);

            webFormOnlyCode.Append(WebLayoutHelper.EndTableCell());
            webFormOnlyCode.Append(WebLayoutHelper.EndTableRow());
            webFormOnlyCode.Append(WebLayoutHelper.EndTable());
            webFormOnlyCode.Append(WebLayoutHelper.EndLayout());

            // The layout Form is closed before the sub-forms are appended, because they are
            // sibling Form elements inside GxMultiForm, not part of the layout detail.
            webFormOnlyCode.Append("</detail></Form>");

            AppendLayoutsUsedInUserRegion(webFormOnlyCode, node);

            webFormOnlyCode.Append("</GxMultiForm>");

            return webFormOnlyCode.ToString();
        }

        // With a null region (a default region was generated) there are no html references, so
        // nothing is appended.
        private void AppendLayoutsUsedInUserRegion(StringBuilder sb, XmlNode node)
        {
            if (node == null)
                return;

            // Each html element's formId names a Form element elsewhere in the same loaded
            // document; that Form's full XML is copied after the layout Form, in html element
            // order.
            foreach (XmlNode htmlNode in node.SelectNodes(".//html"))
            {
                sb.Append(
                    node.OwnerDocument.SelectSingleNode("//Form[@id=" + htmlNode.Attributes["formId"].Value + "]").OuterXml);
            }
        }

        
        /// <summary>
        /// The GetWebForm is not used for the WebLayout. Besides the DynamicAbstractWebForm added to the ExternalObject,
        /// a WebForm is already generated as part of the user panel.
        /// </summary>
        /// <param name="webFormPart"></param>
        /// <returns></returns>
        public string GetWebForm(WebFormPart webFormPart)
        {
            return String.Empty;
        }

         // Iterator: yields nothing for layouts that are not Full; a Full layout yields one
         // boolean variable bound to the "Selected" id declared by the VariableDef attribute.
         public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (LayoutType == DynamicLayoutTypeEnum.Full)
            {
                Variable var = new Variable(varPart);
                var.Type = eDBType.BOOLEAN;
                
                yield return new FormVariable(var, "Selected");
            }
        }

        
        // Start and Refresh always get a placeholder comment. Load and the grid, paging, selection
        // and action subroutines get text only for Full layouts and null otherwise. Any other id
        // is passed to the base class.
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "Start":
                case "Refresh":
                    // {0} receives the MethodType, so for Start or Refresh the text reads "...
                    // Code in this Event will be included ...".
                    return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Load":
                    {
                        if (LayoutType == DynamicLayoutTypeEnum.Full)
                            return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                        else
                            return null;
                    }
                case "UpdatePagingControls":
                case "SubGridSearch":
                case "SaveGridState":
                case "SaveGridSettings":
                case "LoadGridState":
                case "DisplaySingleActions":
                case "DisplayMultipleActions":
                case "DisplayPersistentActions":
                case "RefreshGridPanelActions":
                case "HideSingleActions":
                case "HideMultipleActions":
                case "UserPagingNext":
                case "UserPagingPrevious":
                case "UserPagingFirst":
                case "UserPagingLast":
                case "MultirowItemSelectedSubroutine":
                case "UMultirowItemSelected":
                    {
                        // Every id in this group gets the same single stub line, so no
                        // per-subroutine code is produced here.
                        if (LayoutType == DynamicLayoutTypeEnum.Full)
                            return ("// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel");
                        else
                            return null;
                    }
                default:
                    return base.GetMethod(method);
            }
        }

        // Parses the current object's events source into code fragments, asks the inherited
        // GetEventsPartGeneratedEvents for the generated events, and returns the source of the
        // event whose InternalId equals eventId.
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            BaseCollection<CodeFragment> eventLines = CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
            Dictionary<MethodDefAttribute, MethodCode> results = GetEventsPartGeneratedEvents(eventLines);

            // Only the first matching key is used; null is returned when no generated event has
            // that id.
            MethodDefAttribute keyValue = results.Keys.FirstOrDefault(def => def.InternalId == eventId);
            if (keyValue != null)
                return results[keyValue].Source;
            else
                return null;
        }

        // No parameters are reported for any method.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            //Does not matter for WebLayouts
            return false;
        }

        // Lists one entry per direct child of the UI elements node, in child order. The UI
        // elements node must exist, because the result of GetChildByType is used without a check.
        public override List<string> GetCustomizableContentFields()
        {
            List<string> fields = new List<string>();
            foreach (BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                fields.Add(node.InternalName);
            }

            return fields;
        }

        // Returns the first event node whose MethodName equals methodName, or null. Unlike
        // GetLayoutDefinitionEventNodes, it expects the events node to exist.
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n).MethodName == methodName) as LayoutDefinitionEventNode;
        }


        // Returns an empty sequence when there is no events node; otherwise the result is lazy, so
        // the children are filtered each time it is enumerated.
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode layoutDefinitionEventsNode = GetChildByType<LayoutDefinitionEventsNode>();
            if (layoutDefinitionEventsNode == null)
                return System.Linq.Enumerable.Empty<LayoutDefinitionEventNode>();

            return layoutDefinitionEventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }


        // Works on a fresh copy of the stored user region, since GetDynamicLayoutWebFormRoot
        // reloads the part on every call, so the stored layout is never modified; the transformed
        // region's XML is returned.
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection,
            bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode dynLayoutWebForm = GetDynamicLayoutWebFormRoot();

            ApplyGridTransformations(dynLayoutWebForm, sdtCollection, orders, conditions, maxRows,
                shouldIncludeRowSelection, methodNameMap, content, processor);

            return dynLayoutWebForm.OuterXml;
        }

         // Order matters. The name maps are built from the stored layout before anything changes.
         // Grid properties are set while the grid still carries its layout control name, and
         // controls and events are renamed after the steps that locate elements. Html forms reach
         // the processor only after renaming, and the hidden-controls section is added last.
         public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, 
            Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            // Taken once, before any change, keyed by formId; every later step works on these same
            // Form nodes, which live in node's owner document.
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            // The maps are filled by reference. The grid step below reads the grid's entry with
            // the indexer, which exists only when content.ImplementsGrid() is true; otherwise the
            // lookup throws KeyNotFoundException.
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            //fills the control maps
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            //substituye GridControlId x el controlName del grid afectado.
            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, 
                htmlFormNodes, orders, conditions, maxRows, shouldIncludeRowSelection,
                content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap);

            // Rewrites references to auxiliary variables in the region and the html forms before
            // the content nodes apply their own changes.
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

            // Each content node transforms the abstract form first and then every html form; see
            // ApplyInstanceTransformations.
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            // Drops cells and controls for UI elements that no content node fills, in both the
            // region and its html forms.
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);


            //siempre al final
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

            //transformar htmlForms
            UpdateHtmlForms(node, htmlFormNodes, processor);

            // The decision on what to hide uses the variable slots of the stored layout, not the
            // partly transformed node.
            AddInvisibleAttributes(node, content);
        }

        /// <summary>
        /// Remove webforms for variables and attributes that the developer specified as visible in the layout, but
        /// that are currently missing from the instance.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="content"></param>
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            // Nodes are collected first and detached afterwards, so every search expression runs
            // against the unmodified form and no node list changes while it is being enumerated.
            List<XmlNode> nodesToRemove = new List<XmlNode>();

            // Selects attribute groups whose InternalName matches no content node's
            // LayoutSlotName. For example, with content slots Main and Side, a group named Extra
            // is selected and Main is not.
            foreach (LayoutDefinitionAttributesNode atts in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>().Where(
                atts => content.GetContentNodes().All(
                    cn => cn.LayoutSlotName != atts.InternalName)))
            {
                // Each group supplies one XPath for the abstract form and a separate one for html
                // forms.
                foreach (XmlNode cell in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                {
                    nodesToRemove.Add(cell);
                }

                foreach (XmlNode hf in htmlFormNodes.Values)
                {
                    foreach (XmlNode htmlCell in hf.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                    {
                        nodesToRemove.Add(htmlCell);
                    }
                }
            }

            // Applies the same rule to action nodes, using their own search-expression methods for
            // the abstract form and the html forms.
            foreach (LayoutDefinitionActionNode action in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(
                atts => content.GetContentNodes().All(
                    cn => cn.LayoutSlotName != atts.InternalName)))
            {
                foreach (XmlNode control in node.SelectNodes(action.GetAbstractFormSearchExpression()))
                {
                    nodesToRemove.Add(control);
                }

                foreach (XmlNode hf in htmlFormNodes.Values)
                {
                    foreach (XmlNode htmlControl in hf.SelectNodes(action.GetHTMLFormSearchExpression()))
                    {
                        nodesToRemove.Add(htmlControl);
                    }
                }
            }

            // Each collected node is detached from its own parent, so whole cells or controls
            // disappear together with their content.
            foreach (XmlNode n in nodesToRemove)
            {
                n.ParentNode.RemoveChild(n);
            }
        }

        /// <summary>
        /// Add invisible attributes to the layout to ensure that the user can never change the visibility of certain elements. 
        /// </summary>
        /// <param name="node"></param>
        /// <param name="content"></param>
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            // Passes the variable slots found in the stored layout to the content, which decides
            // which attribute names and variable slots must be hidden.
            IEnumerable<string> variablesToHide = GetVariableSlotsInWebForm();

            IEnumerable<string> attributesToHide = content.GetInvisibleAttributes(variablesToHide);
            IEnumerable<string> variableSlotsToHide = content.GetInvisibleVariables(variablesToHide);

            // Nothing is added when both lists are empty.
            if (attributesToHide.IsEmpty() && variableSlotsToHide.IsEmpty())
                return;

            //The section is inserted in the GridTable, if it exists.
            XmlNode gridTableNode = node.SelectSingleNode(".//grid/table");

            // Without a table inside a grid there is no place for the section, so nothing is
            // hidden in that case.
            if (gridTableNode == null)
                return;

            // Builds one table row with one cell holding the named invisible section (class
            // Section_Invisible): first one section item per attribute, then one per variable.
            StringBuilder builder = new StringBuilder();

            builder.Append(WebLayoutHelper.BeginTableRow());
            builder.Append(WebLayoutHelper.BeginTableCell());

            //Hide variables and attributes.
            builder.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

            foreach (string attribute in attributesToHide)
            {
                builder.Append(WebLayoutHelper.BeginSectionItem());

                builder.Append(WebLayoutHelper.Attribute(attribute));

                builder.Append(WebLayoutHelper.EndSectionItem());
            }

            foreach (string variable in variableSlotsToHide)
            {
                builder.Append(WebLayoutHelper.BeginSectionItem());

                builder.Append(WebLayoutHelper.Variable(variable));

                builder.Append(WebLayoutHelper.EndSectionItem());
            }

            builder.Append(WebLayoutHelper.EndSection());

            builder.Append(WebLayoutHelper.EndTableCell());
            builder.Append(WebLayoutHelper.EndTableRow());

            // The markup is parsed into its own document and then imported, because AppendChild
            // rejects a node owned by a different XmlDocument.
            XmlDocument sectionXml = new XmlDocument();
            sectionXml.LoadXml(builder.ToString());

            // The new row is appended as the last child of the grid table, after the layout's own
            // rows.
            gridTableNode.AppendChild(gridTableNode.OwnerDocument.ImportNode(sectionXml.DocumentElement, true));
        }

        /// <summary>
        /// Return all the variable slots that are used in the layout web form or in its html forms.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            // Reads the stored layout, not any transformed copy.
            XmlNode root = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(root);

            foreach (LayoutDefinitionVariableNode variable in GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                // A variable counts as used when its own XPath matches in the user region or its
                // html-form XPath matches in any referenced html form; names are yielded lazily in
                // child order.
                if (root.SelectSingleNode(variable.VariableXpathSearchExpression) != null ||
                    htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(variable.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return (string)variable.InternalName;
                }
            }
        }

        // Every content node is applied to the abstract form first, then each html form is visited
        // in turn with every content node; all of them receive the same UI elements node.
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode DynLayout in contentNodes)
            {
                DynLayout.ApplyTransformation(node, uiElementsNode);
            }

            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode DynLayout in contentNodes)
                {
                    DynLayout.ApplyTransformationToHtmlForm(htmlFormNode, uiElementsNode);
                }
            }
        }

        // Throws when the region holds no grid with the layout's grid control name.
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes,
            string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, 
            int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap)
        {
            // Searched by the layout's grid control name, which is why this lookup comes before
            // the controlName assignment below.
            XmlNode grid = node.SelectSingleNode(GridXpathSearchExpression);

            if (grid == null)
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid,
                    FormDesignerPart.KBObject.Name,
                    GetControlNameFromId("Grid")));
            }

            // Renames the grid to the panel's grid control name taken from the map.
            grid.Attributes["controlName"].Value = gridControlName;
            // The collection property is only set when gridSDTCollection is not null; otherwise
            // any existing value stays.
            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(grid, "collection", gridSDTCollection);
            }

            // Will hold the Properties document that is written back into
            // PATTERN_ELEMENT_CUSTOM_PROPERTIES.
            XmlDocument propertiesDoc = new XmlDocument();

            if (grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customProperties = grid.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;

                // Each variable name is replaced both raw and with "&" escaped as "&amp;", because
                // the custom properties are stored as XML text inside an attribute and may hold
                // either form.
                foreach (KeyValuePair<string, string> autoRef in variableNameMap)
                {
                    customProperties = customProperties.Replace(autoRef.Key, autoRef.Value);
                    customProperties = customProperties.Replace(autoRef.Key.Replace("&", "&amp;"), autoRef.Value.Replace("&", "&amp;"));
                }

                XmlDocument customPropDoc = new XmlDocument();
                // After substitution the custom properties must still be well-formed XML, or
                // LoadXml throws XmlException.
                customPropDoc.LoadXml(customProperties);

                // The four column counts are always written, overwriting existing values; for
                // example, columnsMedium = 3 leaves multi_columns_md with Value "3".
                SetCustomProperty(customPropDoc, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(customPropDoc, "multi_columns_lg", columnsLarge.ToString());

                //create a container for the properties.
                propertiesDoc.InnerXml = customPropDoc.OuterXml;
            }
            else
            {
                // Without existing custom properties, the grid starts from an empty Properties
                // root, and no column counts are written in that case.
                propertiesDoc.InnerXml = "<Properties></Properties>";
            }


            // ControlOrder is written only for a non-empty orders string, so an existing order
            // survives an empty one; ControlWhere is written on every call.
            if (!string.IsNullOrEmpty(orders))
            {
                SetProperty(propertiesDoc, "ControlOrder", orders);
            }

            SetProperty(propertiesDoc, "ControlWhere", conditions);

            // The whole properties document is serialized into the attribute, and rows receives
            // maxRows as text, for example 10 becomes "10".
            SetXmlProperty(grid, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", propertiesDoc.OuterXml);
            SetXmlProperty(grid, "rows", maxRows.ToString());

            UpdateMultirowSelectVariable(grid, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            // Expects a Properties element somewhere in the document; a new Property goes under
            // the first one found.
            XmlNode Properties = customPropDoc.SelectSingleNode("//Properties");

            // Matches a Name element whose text equals propName exactly; the name is placed
            // between single quotes in the XPath.
            XmlNode CustomProp = customPropDoc.SelectSingleNode("//Property/Name[text()='" + propName + "']");

            if (CustomProp == null)
            {
                XmlNode PropertyNode = customPropDoc.CreateElement("Property");
                XmlNode NodeName = customPropDoc.CreateElement("Name");
                XmlNode NodeValue = customPropDoc.CreateElement("Value");

                NodeName.InnerText = propName;
                NodeValue.InnerText = value;

                PropertyNode.AppendChild(NodeName);
                PropertyNode.AppendChild(NodeValue);

                Properties.AppendChild(PropertyNode);
            }
            else
                CustomProp.ParentNode.SelectSingleNode("./Value").InnerText = value;
        }

        

        // With row selection, every reference to the Selected variable in the region and its html
        // forms is renamed to the mapped name; without it, those references are removed. The
        // mapped name comes from the "&"-prefixed key added by AddControlTransformationsForGrids.
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The key has the form "&" plus the layout's Selected variable name, matching how
                // AddControlTransformationsForGrids stores it.
                string selectedVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];
                bool shouldThrow = true;

                foreach (XmlNode varData in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    varData.Attributes["attribute"].Value = selectedVariableName;
                    shouldThrow = false;
                }

                foreach (XmlNode hf in htmlFormNodes.Values)
                {
                    foreach (XmlNode varData in hf.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        varData.Attributes["AttID"].Value = selectedVariableName;
                        shouldThrow = false;
                    }
                }

                // Throws when row selection is requested but neither the region nor any html form
                // refers to Selected, since there is nothing to bind the selection to.
                if (shouldThrow)
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, FormDesignerPart.KBObject.Name));
            }
            else
            {
                // Only the matched data or gxAttribute elements are removed, not the cells that
                // contain them.
                foreach (XmlNode varData in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    varData.ParentNode.RemoveChild(varData);
                }

                foreach (XmlNode hf in htmlFormNodes.Values)
                {
                    foreach (XmlNode varData in hf.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        varData.ParentNode.RemoveChild(varData);
                    }
                }
            }
        }

        // Detail variant: transforms a fresh copy of the stored region, with webFormNode acting as
        // the html-form processor, and returns its XML.
        public string GetDetailAbstractWebForm(Dictionary<string, string> methodNameMap, ILayoutContent layoutContentNode, WebFormNode webFormNode)
        {
            XmlNode dynLayoutWebForm = GetDynamicLayoutWebFormRoot();

            ApplyDetailTransformations(layoutContentNode, webFormNode, dynLayoutWebForm, methodNameMap);

            return dynLayoutWebForm.OuterXml;
        }

        // Compared with the grid path, this skips grid properties, removal of unfilled slots and
        // the hidden-controls section; the remaining steps run in the same order.
        public void ApplyDetailTransformations(ILayoutContent content, IHTMLFormProcessor processor, XmlNode node, Dictionary<string, string> layoutEventsMap)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();

            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);

            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());

            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);

            UpdateHtmlForms(node, htmlFormNodes, processor);
        }

        // Keys and values are "&"-prefixed names. For example, &Total mapped to &X rewrites data
        // attribute="&Total" to "&X" in the region, and gxAttribute AttID likewise in each html
        // form.
        private void ApplyAuxiliarVariableTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, Dictionary<string, string> auxiliarVariablesMap)
        {
            foreach (KeyValuePair<string, string> kp in auxiliarVariablesMap)
            {
                foreach (XmlNode varData in node.SelectNodes(String.Format(".//data[@attribute=\"{0}\"]", kp.Key)))
                {
                    varData.Attributes["attribute"].Value = kp.Value;
                }
            }

            foreach (XmlNode hf in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> kp in auxiliarVariablesMap)
                {
                    foreach (XmlNode varData in hf.SelectNodes(String.Format(".//gxAttribute[@AttID=\"{0}\"]", kp.Key)))
                    {
                        varData.Attributes["AttID"].Value = kp.Value;
                    }
                }
            }
        }

        // The abstract form names controls with controlName and events with onClickEvent; html
        // forms use ControlName, id, eventGX and Event. Paths that start with // are evaluated
        // from the document root, so each replacement reaches every matching element of the owner
        // document, whichever node it is called on.
        private void AddNamespaceToControlNamesAndEvents(XmlNode node, Dictionary<string, string> controlNameMap, Dictionary<string, string> layoutEventsMap, Dictionary<string, XmlNode> htmlFormNodes)
        {
            foreach (KeyValuePair<string, string> kp in controlNameMap)
            {
                foreach (XmlNode control in node.SelectNodes(String.Format("//*[@controlName=\"{0}\"]", kp.Key)))
                {
                    WebLayoutHelper.SetProperty(control, "controlName", kp.Value);
                }
            }

            foreach (KeyValuePair<string, string> kp in layoutEventsMap)
            {
                foreach (XmlNode control in node.SelectNodes(String.Format("//*[@onClickEvent=\"{0}\"]", kp.Key)))
                {
                    WebLayoutHelper.SetProperty(control, "onClickEvent", kp.Value);
                }
            }

            foreach (XmlNode hf in htmlFormNodes.Values)
            {
                foreach (KeyValuePair<string, string> kp in layoutEventsMap)
                {
                    foreach (XmlNode control in hf.SelectNodes(String.Format("//*[@eventGX=\"{0}\"]", kp.Key)))
                    {
                        WebLayoutHelper.SetProperty(control, "eventGX", kp.Value);
                    }

                    foreach (XmlNode control in hf.SelectNodes(String.Format("//*[@Event=\"{0}\"]", kp.Key)))
                    {
                        WebLayoutHelper.SetProperty(control, "Event", kp.Value);
                    }
                }

                foreach (KeyValuePair<string, string> kp in controlNameMap)
                {
                    foreach (XmlNode control in hf.SelectNodes(String.Format("//*[@ControlName=\"{0}\"]", kp.Key)))
                    {
                        WebLayoutHelper.SetProperty(control, "ControlName", kp.Value);
                    }
                }

                foreach (KeyValuePair<string, string> kp in controlNameMap)
                {
                    foreach (XmlNode control in hf.SelectNodes(String.Format("//*[@id=\"{0}\"]", kp.Key)))
                    {
                        WebLayoutHelper.SetProperty(control, "id", kp.Value);
                    }
                }
            }
        }

        #region XPath search expressions

        // Matches abstract-form data elements bound to the layout's Selected variable, whose
        // attribute value carries the "&" prefix.
        public string SelectedVariableXpathSearchExpression
        {
            get { return @".//data[@attribute=""&" + GetVariableNameFromId("Selected") + "\"]"; }
        }

        // Matches the same variable as an html-form gxAttribute, identified by its AttID.
        public string SelectedVariableHTMLXpathSearchExpression
        {
            get { return @".//gxAttribute[@AttID=""&" + GetVariableNameFromId("Selected") + "\"]"; }
        }

        // The user region is the table carrying the UserRegion control name;
        // GetDynamicLayoutWebFormRoot and AppendDynamicLayoutContent both locate it this way.
        public string UserRegionXpathSearchExpression
        {
            get { return ".//table[@controlName=\"" + GetControlNameFromId("UserRegion") + "\"]"; }
        }

        // Finds the grid by the layout's grid control name, searching below the node it is applied
        // to.
        public string GridXpathSearchExpression
        {
            get { return ".//grid[@controlName=\"" + GetControlNameFromId("Grid") + "\"]"; }
        }
        #endregion

        // When the stored form has no user region, a default one is written and node stays null;
        // otherwise the existing region is copied verbatim and node points at it inside the loaded
        // document.
        private void AppendDynamicLayoutContent(StringBuilder sb, WebFormPart webFormPart, out XmlNode node)
        {
            //get the content:
            XmlDocument layoutDoc = new XmlDocument();
            layoutDoc.LoadXml(webFormPart.EditableContent);

            node = layoutDoc.SelectSingleNode(UserRegionXpathSearchExpression);

            if (node == null)
            {
                sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("UserRegion"), null));
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell());

                // In a Full layout the default region holds an empty grid whose GridTable has a
                // single empty row.
                if (LayoutType == DynamicLayoutTypeEnum.Full)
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
            else
            {
                // A stored region in a Full layout must contain the grid; otherwise generation
                // stops with an exception.
                if (LayoutType == DynamicLayoutTypeEnum.Full && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                    throw new WebPanelDesignerException(String.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));

                sb.Append(node.OuterXml);
            }
        }


        /// <summary>
        /// Renders the UnusedItemsSection. Node is not guaranteed to be null, because the ContentNodes
        /// might add templates to the UnusedItemsSection. 
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="webFormPart"></param>
        /// <param name="contentContainer"></param>
        private void AppendUnusedControlsContent(StringBuilder sb, WebFormPart webFormPart, XmlNode contentContainer)
        {
            // Section table with a single row; its cells come from this method and from the UI
            // element nodes.
            sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null));
            sb.Append(WebLayoutHelper.BeginTableRow());

            // Resolved once and shared with every UI element node below.
            var htmlForms = GetHtmlForms(contentContainer);

            // For Full layouts, adds the Selected variable when the user region is absent or
            // refers to it neither directly nor in any html form, so the variable is always
            // present somewhere in the form.
            if (LayoutType == DynamicLayoutTypeEnum.Full &&
                ((contentContainer == null) ||
                 (contentContainer.SelectSingleNode(SelectedVariableXpathSearchExpression) == null &&
                  !htmlForms.Any(hf => hf.SelectSingleNode(SelectedVariableHTMLXpathSearchExpression) != null))))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());

                Dictionary<string, Object> copyAttrs = new Dictionary<string, object>();
                // labelPosition None keeps the variable's label from being shown.
                copyAttrs["labelPosition"] = "None";

                sb.Append(WebLayoutHelper.Variable(
                    GetVariableNameFromId("Selected"), null, InternalName, null, copyAttrs));

                sb.Append(WebLayoutHelper.EndTableCell());
            }

            // Only children that implement IDynamicLayoutDefinitionNode contribute; each receives
            // the region (possibly null) and its html forms.
            foreach (IDynamicLayoutDefinitionNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer, htmlForms);
            }

            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());
        }

        // Returns the referenced Form elements in html element order; the list is empty when the
        // container is null.
        private List<XmlNode> GetHtmlForms(XmlNode contentContainer)
        {
            List<XmlNode> htmlForms = new List<XmlNode>();
            if (contentContainer != null)
            {
                foreach (XmlNode html in contentContainer.SelectNodes(".//html"))
                {
                    htmlForms.Add(contentContainer.OwnerDocument.SelectSingleNode("//Form[@id=\"" + html.Attributes["formId"].Value + "\"]"));
                }
            }
            return htmlForms;
        }

        //Captures any variable/attributes and control that accepts a an anchor (escaping hyphenized attributes)
        private static string MappedEventPattern_v2 = @"\W(\w+)\W";
        // Matches a Do statement followed by spaces or tabs and a name in single or double quotes;
        // group 1 keeps the quotes, so Do 'LoadGridState(X)' captures 'LoadGridState(X)'.
        private static string SourceCodeValidAnchorPattern = @"Do[\s\t]+([\x27\x22].+[\x27\x22])";
        // Captures a variable reference: "&", a letter, then letters, digits or underscores; one
        // following non-word character is also consumed. For example, "&Count)" gives group 1
        // "&Count".
        private static string MappingPattern = @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?";
        // Properties that mark a variable used as a control.
        private static string[] webControlProperties = new string[] { "GridName", "LinksClientEvent", "ControlName", "ServerOnClick" };
        // Expands to (&name).(GridName|LinksClientEvent|ControlName|ServerOnClick)\W?, so
        // "&Grid1.ControlName " matches with group 1 "&Grid1".
        private static string webControlPropertiesPattern = "(&[a-zA-Z][a-zA-Z_0-9]*).(" + String.Join("|", webControlProperties) + ")\\W?";

        // Rewrites layout event source for an instance in four regex passes, each with its own
        // map: control names, variables used as controls (property names matched
        // case-insensitively), plain variables, and quoted Do targets via the content's method
        // map. Conditional slots are removed afterwards.
        public string GetMappedSource(string layoutSource, ILayoutContent content)
        {
            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();

            // Uses the four-argument overload; auxiliary variables still reach variableNameMap
            // through it.
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap);

            Dictionary<string, string> methodNameMap = content.GetMethodNameTransformationMap(this);

            string evaluatedSource = Regex.Replace(layoutSource, MappedEventPattern_v2, new ControlMatchEvaluator(controlNameMap).Evaluator);
            // This pass runs before the plain variable pass, so it sees the &names as written in
            // the layout.
            evaluatedSource = Regex.Replace(evaluatedSource, webControlPropertiesPattern, new ControlMatchEvaluator(varAsControlNameMap).Evaluator, RegexOptions.IgnoreCase);
            evaluatedSource = Regex.Replace(evaluatedSource, MappingPattern, new ControlMatchEvaluator(variableNameMap).Evaluator);
            evaluatedSource = Regex.Replace(evaluatedSource, SourceCodeValidAnchorPattern, new ControlMatchEvaluator(methodNameMap).Evaluator);

            evaluatedSource = RemoveUnneededSlots(evaluatedSource, content);

            return evaluatedSource;
        }

        // Only grid implementations have conditional slots removed; any other source is returned
        // unchanged.
        private string RemoveUnneededSlots(string eventSource, ILayoutContent content)
        {
            if (content.ImplementsGrid())
                return RemoveUnneddedSlotsForGrids(eventSource, content);
            else
                return eventSource;
        }

        private string RemoveUnneddedSlotsForGrids(string eventSource, ILayoutContent content)
        {
            string source = eventSource;

            // Each grid feature the content lacks removes its named slot; content with actions but
            // no row selection loses only GridHasRowSelection.
            if (!content.HasRowSelection())
            {
                source = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasRowSelection", source);
            }

            if (!content.HasActions())
            {
                source = DynamicLayoutConditionalSlotHelper.RemoveSlot("GridHasGridAssociatedActions", source);
            }

            return source;
        }

        // Convenience overload: the auxiliary map is built internally and then discarded, since
        // its entries are already merged into variableNameMap.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);
        }

        // Order: the fixed UserRegion mapping, grid mappings, content-node mappings, auxiliary
        // variables, then names found in the stored abstract and html forms. The last two only
        // fill keys not yet present, so explicit mappings win. Dictionary.Add throws
        // ArgumentException on a repeated key, so the maps passed in should start empty and no
        // content node may map an auxiliary variable's name.
        public void GetControlsAndVariablesTransformationMap(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, Dictionary<string, string> auxiliarVariablesMap)
        {
            LayoutDefinitionUIElementsNode LDFormUIElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();

            controlNameMap.Add(GetControlNameFromId("UserRegion"), content.GetUserRegionControlName());
            AddControlTransformationsForGrids(content, controlNameMap, variableNameMap);
            AddControlTransformationsForChildren(content, controlNameMap, variableNameMap, varAsControlNameMap);
            AddControlTransformationsForAuxiliaryVariables(content, auxiliarVariablesMap);
            foreach (var kp in auxiliarVariablesMap)
                variableNameMap.Add(kp.Key, kp.Value);

            // Another fresh copy of the stored region, used only to collect names.
            XmlNode dynLayoutForm = GetDynamicLayoutWebFormRoot();
            AddControlTransformationsForAbstractForms(content, controlNameMap, dynLayoutForm);
            AddControlTransformationsForHTMLForms(content, controlNameMap, dynLayoutForm);
        }

        // Only grid content adds mappings here: the grid control name, and the "&"-prefixed
        // Selected variable, stored through the indexer so it overwrites without error.
        private void AddControlTransformationsForGrids(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            if (content.ImplementsGrid())
            {
                controlNameMap.Add(GetControlNameFromId("Grid"), content.GetGridControlName());

                variableNameMap["&" + GetVariableNameFromId("Selected")] =
                    "&" + content.GetMultirowIsSelectedVariableName();
            }
        }

        private void AddControlTransformationsForChildren(ILayoutContent content, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionUIElementsNode uiElements = GetChildByType<LayoutDefinitionUIElementsNode>();

            IEnumerable<IDynamicLayoutContentNode> contentNodes = content.GetContentNodes();
            foreach (IDynamicLayoutContentNode block in contentNodes)
            {
                block.AddControlsToTransformationMap(uiElements, controlNameMap, variableNameMap, varAsControlNameMap);
            }
        }

        // Each auxiliary variable maps "&Name" to "&" plus the panel name the content generates
        // for it.
        private void AddControlTransformationsForAuxiliaryVariables(ILayoutContent content, Dictionary<string, string> variableNameMap)
        {
            foreach (Variable var in GetAuxiliarVariables())
            {
                variableNameMap["&" + var.Name] = "&" + content.GetGeneratedPanelAuxiliarVariableNameFromId(var.Name);
            }
        }

        // Every element with a non-empty controlName anywhere in the loaded document is mapped
        // through the content's naming, unless a mapping already exists.
        private void AddControlTransformationsForAbstractForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode n in dynLayoutForm.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
            {
                if (!controlNameMap.ContainsKey(n.Attributes["controlName"].Value))
                    controlNameMap[n.Attributes["controlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(n.Attributes["controlName"].Value);
            }
        }

        // The body runs once per html element, so html names are mapped only when at least one
        // exists. The inner searches cover the whole loaded document, and ContainsKey keeps the
        // first mapping, so repeated passes add nothing. Id values get the parent's internal name
        // and an underscore: a parent named Orders and id Btn1 give Orders_Btn1.
        private void AddControlTransformationsForHTMLForms(ILayoutContent content, Dictionary<string, string> controlNameMap, XmlNode dynLayoutForm)
        {
            foreach (XmlNode htmlForm in dynLayoutForm.SelectNodes(".//html"))
            {
                //buscar y remplazar en las hotmlforms tambian. 
                foreach (XmlNode n in dynLayoutForm.SelectNodes("//*[@ControlName][@ControlName!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(n.Attributes["ControlName"].Value))
                        controlNameMap[n.Attributes["ControlName"].Value] = content.GetGeneratedPanelControlNameFromLayoutName(n.Attributes["ControlName"].Value);
                }
                foreach (XmlNode n in dynLayoutForm.SelectNodes("//*[@id][@id!=\"\"]"))
                {
                    if (!controlNameMap.ContainsKey(n.Attributes["id"].Value))
                        controlNameMap[n.Attributes["id"].Value] = Parent.InternalName + "_" + n.Attributes["id"].Value;
                }
            }
        }

        // Returns the classes of the first grid table in the stored form, split on spaces,
        // trimmed, with empty entries dropped.
        public IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            XmlNode root = GetDynamicLayoutWebFormRoot();

            XmlNode GridTable = root.SelectSingleNode("//grid/table");

            if (GridTable != null && (GridTable.Attributes != null) && (GridTable.Attributes["class"] != null))
            {
                string value = GridTable.Attributes["class"].Value;
                if (!string.IsNullOrEmpty(value))
                {
                    // Splitting on single spaces creates empty entries between repeated spaces,
                    // which are dropped here: "A  B" yields A and B.
                    return value.Split(' ').Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c));
                }
            }
            return System.Linq.Enumerable.Empty<string>();
        }

        // Returns the mapped name of the grid table's controlName. The table and attribute must
        // exist and the name must be in the map, or the dictionary lookup throws.
        public string GetFreeStyleGridItemRootControlName(ILayoutContent content)
        {
            XmlNode root = GetDynamicLayoutWebFormRoot();
            XmlNode gridTable = root.SelectSingleNode("//grid/table");

            string value = null;
            if (gridTable != null && gridTable.Attributes["controlName"] != null)
            {
                value = gridTable.Attributes["controlName"].Value;
            }

            Dictionary<string, string> controlNameTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameTransformationMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameTransformationMap = new Dictionary<string, string>();

            // The maps are rebuilt from scratch for this call.
            this.GetControlsAndVariablesTransformationMap(content, controlNameTransformationMap, variableNameTransformationMap, varAsControlNameTransformationMap);

            return controlNameTransformationMap[value];
        }

        // Key is formId and value is the Form element with that id in the same document; two html
        // elements with the same formId make Add throw.
        private Dictionary<string, XmlNode> GetHTMLFormNodes(XmlNode node)
        {
            Dictionary<string, XmlNode> htmlFormNodes = new Dictionary<string, XmlNode>();
            foreach (XmlNode html in node.SelectNodes(".//html"))
            {
                htmlFormNodes.Add(html.Attributes["formId"].Value, node.OwnerDocument.SelectSingleNode("//Form[@id=\"" + html.Attributes["formId"].Value + "\"]"));
            }
            return htmlFormNodes;
        }

        private void UpdateHtmlForms(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IHTMLFormProcessor processor)
        {
            Dictionary<string, XmlNode> htmlNodes = new Dictionary<string, XmlNode>();
            foreach (string formId in htmlFormNodes.Keys)
                htmlNodes[formId] = node.SelectSingleNode(".//html[@formId=\"" + formId + "\"]");

            foreach (KeyValuePair<string, XmlNode> kp in htmlFormNodes)
            {
                // The html elements are resolved by their original formId before any id is
                // overwritten in this loop, so each key is matched once.
                XmlNode htmlNode = htmlNodes[kp.Key];
                // Each html form's inner XML is handed to the processor; the returned index
                // replaces formId on the html element, so the element then refers to the
                // processor's section.
                int index = processor.AddHTMLFormSection(kp.Value.InnerXml);
                htmlNode.Attributes["formId"].Value = index.ToString();
            }
        }

        // Lazy filter over the object's variables part that drops variables named by
        // LastGeneratedVariables and standard variables.
        public IEnumerable<Variable> GetAuxiliarVariables()
        {
            List<string> layoutGeneratedVariables = LastGeneratedVariables();
            VariablesPart varPart = FormDesignerPart.KBObject.Parts.Get<VariablesPart>();
            return varPart.Variables.Where(var => !(
                        layoutGeneratedVariables.Contains(var.Name)
                        || ((Variable)var).IsStandard
                    ));
        }

        // Reloads the web form part into a new XmlDocument on every call, so callers can change
        // the result freely; returns null when there is no user region table.
        public XmlNode GetDynamicLayoutWebFormRoot()
        {
            XmlDocument dynLayoutForm = new XmlDocument();
            WebFormPart webFormPart = FormDesignerPart.KBObject.Parts.Get<WebFormPart>();

            dynLayoutForm.LoadXml(webFormPart.EditableContent);
            return dynLayoutForm.SelectSingleNode(UserRegionXpathSearchExpression);
        }

        // Parameters are typed as object but must be an XmlDocument and two strings. Finds the
        // Value of the Property whose Name matches; otherwise creates Property/Name/Value under a
        // root Properties element, which must be the document element. The value is set in both
        // cases.
        private static void SetProperty(object doc, object propName, object propValue)
        {
            XmlNode node = ((XmlDocument)doc).SelectSingleNode(String.Format("//Name[text() = '{0}']/parent::Property/Value", propName));
            XmlNode valueNode;

            if (node != null)
            {
                valueNode = node;
            }
            else
            {
                XmlNode PropertyNode = ((XmlDocument)doc).CreateElement("Property");
                XmlNode NodeName = ((XmlDocument)doc).CreateElement("Name");
                valueNode = ((XmlDocument)doc).CreateElement("Value");
                NodeName.InnerText = (string)propName;
                PropertyNode.AppendChild(NodeName);
                PropertyNode.AppendChild(valueNode);

                ((XmlDocument)doc).SelectSingleNode("/Properties").AppendChild(PropertyNode);
            }

            valueNode.InnerText = (string)propValue;
        }

        // Creates the attribute when it is missing and then sets its value, replacing any existing
        // one.
        private void SetXmlProperty(XmlNode node, string name, string value)
        {
            XmlAttribute attribute;

            if (node.Attributes[name] != null)
                attribute = node.Attributes[name];
            else
            {
                attribute = node.OwnerDocument.CreateAttribute(name);
                node.Attributes.Append(attribute);
            }

            node.Attributes[name].Value = value;
        }

        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
