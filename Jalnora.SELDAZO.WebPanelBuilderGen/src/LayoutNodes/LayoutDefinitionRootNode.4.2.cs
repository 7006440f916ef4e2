/*
 * Produces the grid variant of the abstract web form and rewrites it for one content instance.
 * ApplyGridTransformations runs these steps in order: grid settings, auxiliary variable renaming,
 * per-content transformations, removal of slots the content leaves unused, control and event
 * namespacing, registering HTML forms with the processor, and a hidden section for invisible
 * attributes and variables. Grid settings live in a Properties XML string stored in the grid's
 * PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute and are edited through SetCustomProperty and
 * SetProperty. The Selected variable is either renamed to the content's selection variable or
 * deleted, depending on whether row selection is wanted.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.CollectionExtensions;
using Artech.Common.CollectionExtensions.Converters.BaseCollectionToIEnumerable;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.PropertiesDefinition;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    public partial class LayoutDefinitionRootNode
    {
        #region Html Form transformations

        /// <summary>
        /// Works on a fresh parse of the stored user region. orders feeds ControlOrder, conditions
        /// feeds ControlWhere, maxRows becomes the grid's rows attribute, and sdtCollection becomes
        /// the collection property when it is not null.
        /// </summary>
        public string GetGridAbstractWebForm(ILayoutContent content, IHTMLFormProcessor processor, string orders, string conditions, int maxRows, string sdtCollection, bool shouldIncludeRowSelection, Dictionary<string, string> methodNameMap)
        {
            XmlNode templateNode = GetDynamicLayoutWebFormRoot();
            ApplyGridTransformations(templateNode, sdtCollection, orders, conditions, maxRows, shouldIncludeRowSelection, methodNameMap, content,processor);
            return templateNode.OuterXml;
        }

        /// <summary>
        /// The grid's controlName is set to its mapped name directly in the grid step, so the later
        /// namespacing pass no longer finds the layout name on it. UpdateHtmlForms must come after
        /// every HTML-form edit, because it takes each form's inner XML at that moment.
        /// AddInvisibleAttributes runs last and touches only the grid table in node.
        /// </summary>
        public void ApplyGridTransformations(XmlNode node, string gridSDTCollection, string orders, string conditions, int maxRows, bool shouldIncludeRowSelection, Dictionary<string, string> layoutEventsMap, ILayoutContent content, IHTMLFormProcessor processor)
        {
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(node);

            Dictionary<string, string> controlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> variableNameMap = new Dictionary<string, string>();
            Dictionary<string, string> varAsControlNameMap = new Dictionary<string, string>();
            Dictionary<string, string> auxiliarVariablesMap = new Dictionary<string, string>();
            GetControlsAndVariablesTransformationMap(content, controlNameMap, variableNameMap, varAsControlNameMap, auxiliarVariablesMap);

            ApplyGridSpecificTransformations(node, controlNameMap[GetControlNameFromId("Grid")], gridSDTCollection, htmlFormNodes, orders, conditions, maxRows, content.GetPagingMode(), content.GetScrollBar(), shouldIncludeRowSelection, content.GetColumnsExtraSmall(), content.GetColumnsSmall(), content.GetColumnsMedium(), content.GetColumnsLarge(), variableNameMap, content.GetDataSelector(), content.GetDataSelectorParameters());
            ApplyAuxiliarVariableTransformations(node, htmlFormNodes, auxiliarVariablesMap);
            ApplyInstanceTransformations(node, htmlFormNodes, content.GetContentNodes());
            // Runs before UpdateHtmlForms, so removed nodes are already gone from the HTML form
            // XML that gets registered.
            RemoveWebFormForElementsMissingFromInstance(node, htmlFormNodes, content);
            AddNamespaceToControlNamesAndEvents(node, controlNameMap, layoutEventsMap, htmlFormNodes);
            UpdateHtmlForms(node,htmlFormNodes,processor);
            AddInvisibleAttributes(node, content);
        }

        /// <summary>
        /// Layout attribute and action nodes whose InternalName is not the LayoutSlotName of any
        /// content node have their matching XML removed from the layout and from every HTML form;
        /// for example, a reorder command is removed when the content is not ordered. All matches
        /// are collected before any removal, so no node list is modified while it is being
        /// enumerated.
        /// </summary>
        private void RemoveWebFormForElementsMissingFromInstance(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, ILayoutContent content)
        {
            // Select elements that should not be display because source objet does not implement it.
            // Ex: "Reorder by" commands for a grid that is not ordered (do not have an @order property).
            var layoutNodesInWebForm = this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionAttributesNode>()
                .Where(atts => content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName));
            List<XmlNode> webFormNodesMissingFromInstance = new List<XmlNode>();

            // Remove attributes from full Web Form
            foreach (LayoutDefinitionAttributesNode atts in layoutNodesInWebForm)
            {
                foreach (XmlNode attributeNode in node.SelectNodes(atts.AttributesTableXpathSearchExpression))
                {
                    webFormNodesMissingFromInstance.Add(attributeNode);
                }

                // Remove attributes from Html Forms
                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode attributeNode in htmlFormNode.SelectNodes(atts.AttributesTableHTMLXpathSearchExpression))
                    {
                        webFormNodesMissingFromInstance.Add(attributeNode);
                    }
                }
            }

            // Remove actions
            foreach (LayoutDefinitionActionNode atts in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionActionNode>().Where(atts =>
                content.GetContentNodes().All(cn => cn.LayoutSlotName != atts.InternalName)))
            {
                // Remove actions from full Web Form
                foreach (XmlNode attributeNode in node.SelectNodes(atts.GetAbstractFormSearchExpression()))
                {
                    webFormNodesMissingFromInstance.Add(attributeNode);
                }

                // Remove actions from Html Forms
                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode attributeNode in htmlFormNode.SelectNodes(atts.GetHTMLFormSearchExpression()))
                    {
                        webFormNodesMissingFromInstance.Add(attributeNode);
                    }
                }
            }
            // Remove web form nodes
            foreach (XmlNode webFormNode in webFormNodesMissingFromInstance)
            {
                webFormNode.ParentNode.RemoveChild(webFormNode);
            }
        }

        /// <summary>
        /// Collects the variable slots actually placed in the stored form and asks the content
        /// which attributes and variables are invisible given those slots. If either list is
        /// non-empty, one row is appended to the first table under a grid in node; its single cell
        /// holds a Section_Invisible section with one item per attribute, then one per variable.
        /// The fragment is built as text, parsed into its own document and imported, because a node
        /// cannot be appended to a different document without importing. With no grid table nothing
        /// is added.
        /// </summary>
        private void AddInvisibleAttributes(XmlNode node, ILayoutContent content)
        {
            // These are slot InternalNames, not variable names; the sequence is lazy, so each
            // content method that enumerates it reparses the stored form.
            IEnumerable<string> varName = GetVariableSlotsInWebForm();
            IEnumerable<string> attributeName = content.GetInvisibleAttributes(varName);
            IEnumerable<string> variableName = content.GetInvisibleVariables(varName);

            // Grid has invisible attributes
            if (!Jalnora.Common.Collections.Enumerable.IsEmpty(attributeName) || !Jalnora.Common.Collections.Enumerable.IsEmpty(variableName))
            {
                XmlNode table = node.SelectSingleNode(".//grid/table");

                if (table != null)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(WebLayoutHelper.BeginSection(content.GetInvisibleControlsSectionName(), "Section_Invisible"));

                    foreach (string attribute in attributeName)
                    {
                        sb.Append(WebLayoutHelper.BeginSectionItem());
                        sb.Append(WebLayoutHelper.Attribute(attribute));
                        sb.Append(WebLayoutHelper.EndSectionItem());
                    }

                    foreach (string variable in variableName)
                    {
                        sb.Append(WebLayoutHelper.BeginSectionItem());
                        sb.Append(WebLayoutHelper.Variable(variable));
                        sb.Append(WebLayoutHelper.EndSectionItem());
                    }

                    sb.Append(WebLayoutHelper.EndSection());
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());

                    // Update invisibleAttributes
                    XmlDocument config = new XmlDocument();
                    config.LoadXml(sb.ToString());

                    table.AppendChild(table.OwnerDocument.ImportNode(config.DocumentElement, true));
                }
            }
        }

        /// <summary>
        /// Lazily yields the InternalName of each variable child that appears either in the stored
        /// user region or in one of its HTML forms. The form is parsed when enumeration starts, and
        /// parsed again on every new enumeration.
        /// </summary>
        private IEnumerable<string> GetVariableSlotsInWebForm()
        {
            XmlNode webFormRoot = GetDynamicLayoutWebFormRoot();
            Dictionary<string, XmlNode> htmlFormNodes = GetHTMLFormNodes(webFormRoot);

            foreach (LayoutDefinitionVariableNode variableNode in this.GetChildByType<LayoutDefinitionUIElementsNode>().GetChildrenByType<LayoutDefinitionVariableNode>())
            {
                if (webFormRoot.SelectSingleNode(variableNode.VariableXpathSearchExpression) != null
                    || htmlFormNodes.Values.Any(hf => hf.SelectSingleNode(variableNode.VariableHTMLXpathSearchExpression) != null))
                {
                    yield return variableNode.InternalName;
                }
            }
        }

        /// <summary>
        /// Every content node transforms the layout first. Then, for each HTML form in turn, every
        /// content node transforms that form, so contentNodes is enumerated once plus once per
        /// form.
        /// </summary>
        private void ApplyInstanceTransformations(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, IEnumerable<IDynamicLayoutContentNode> contentNodes)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = this.GetChildByType<LayoutDefinitionUIElementsNode>();

            foreach (IDynamicLayoutContentNode child in contentNodes)
            {
                child.ApplyTransformation(node, uiElementsNode);
            }

            // Apply transformations to Html Forms
            foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
            {
                foreach (IDynamicLayoutContentNode child in contentNodes)
                {
                    child.ApplyTransformationToHtmlForm(htmlFormNode, uiElementsNode);
                }
            }
        }

        /// <summary>
        /// Throws unless node contains the named grid. It sets the grid's controlName and optional
        /// collection, rebuilds its custom properties, writes rows and the optional data selector
        /// attributes, and finally fixes the Selected variable.
        /// </summary>
        private void ApplyGridSpecificTransformations(XmlNode node, string gridControlName, string gridSDTCollection, Dictionary<string, XmlNode> htmlFormNodes, string orders, string conditions, int maxRows, string pagingMode,
            string scrollBar, bool shouldIncludeRowSelection, int columnsExtraSmall, int columnsSmall, int columnsMedium, int columnsLarge, Dictionary<string, string> variableNameMap, DataSelector dataSelector, string[] dataSelectorParameters)
        {
            XmlNode gridNode = node.SelectSingleNode(GridXpathSearchExpression);
            if (gridNode == null)
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, this.FormDesignerPart.KBObject.Name, GetControlNameFromId("Grid")));
            }
            gridNode.Attributes["controlName"].Value = gridControlName;

            if (gridSDTCollection != null)
            {
                WebLayoutHelper.SetProperty(gridNode, "collection", gridSDTCollection);
            }

            // Ends up holding either the stored custom properties, with variables renamed and the
            // four column counts set, or an empty Properties root.
            XmlDocument customConfig = new XmlDocument();
            if (gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
            {
                string customConfigXML = gridNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
                foreach (KeyValuePair<string, string> kvp in variableNameMap)
                {
                    // Variable names are replaced both raw and XML-escaped, because the custom
                    // properties are stored as an attribute value. For example, &Sel becomes
                    // &amp;Sel.
                    customConfigXML = customConfigXML.Replace(kvp.Key, kvp.Value);
                    customConfigXML = customConfigXML.Replace(kvp.Key.Replace("&", "&amp;"), kvp.Value.Replace("&", "&amp;"));
                }

                XmlDocument documentCustomProperties = new XmlDocument();
                documentCustomProperties.LoadXml(customConfigXML);

                // Column counts per screen size are only written when stored custom properties
                // exist; the empty-Properties branch gets none of them.
                SetCustomProperty(documentCustomProperties, "multi_columns_xs", columnsExtraSmall.ToString());
                SetCustomProperty(documentCustomProperties, "multi_columns_sm", columnsSmall.ToString());
                SetCustomProperty(documentCustomProperties, "multi_columns_md", columnsMedium.ToString());
                SetCustomProperty(documentCustomProperties, "multi_columns_lg", columnsLarge.ToString());

                // Copied into customConfig so both branches continue with the same document.
                customConfig.InnerXml = documentCustomProperties.OuterXml;
            }
            else
            {
                customConfig.InnerXml = "<Properties></Properties>";
            }


            // An empty orders string leaves any stored ControlOrder as it is, while ControlWhere
            // is written on every call.
            if (!String.IsNullOrEmpty(orders))
            {
                SetProperty(customConfig, "ControlOrder", orders);
            }

            SetProperty(customConfig, "ControlWhere", conditions);

            // Example: InfiniteScrolling paging with scrollBar Form gives InfiniteScrolling 1 and
            // ScrollBar 1, and any other scrollBar value gives ScrollBar 0. Any other paging mode
            // gives InfiniteScrolling 0 and leaves a stored ScrollBar untouched.
            if (pagingMode == "InfiniteScrolling")
            {
                // Generated as page infinite scrolling
                SetProperty(customConfig, "InfiniteScrolling", 1.ToString());
                if (scrollBar == "Form")
                {
                    // Grid Scroll Bar property must be activated
                    SetProperty(customConfig, "ScrollBar", 1.ToString());
                }
                else
                {
                    // Grid Scroll Bar property must be desactivated
                    SetProperty(customConfig, "ScrollBar", 0.ToString());
                }
            }
            else
            {
                SetProperty(customConfig, "InfiniteScrolling", 0.ToString());
            }

            // The edited document is serialized back into the attribute, which is created if it
            // was missing.
            SetXmlProperty(gridNode, "PATTERN_ELEMENT_CUSTOM_PROPERTIES", customConfig.OuterXml);
            SetXmlProperty(gridNode, "rows", maxRows.ToString());

            if (dataSelector != null)
            {
                // The data selector is stored as a KBObjectReference string and its parameters are
                // joined with commas, so &A and &B give &A,&B. With no data selector, neither
                // attribute is touched.
                SetXmlProperty(gridNode, "dataSelector", (new KBObjectReference(dataSelector)).ToString());
                SetXmlProperty(gridNode, "dataSelectorParameters", String.Join(",", dataSelectorParameters));
            }

            // Uses the same variable map for the Selected name that was applied to the custom
            // properties above.
            UpdateMultirowSelectVariable(gridNode, htmlFormNodes, shouldIncludeRowSelection, variableNameMap);
        }

        /// <summary>
        /// Same contract as SetProperty, except that a new Property goes under the first Properties
        /// element found anywhere, not only at the root. If the document has no Properties element,
        /// the final append has nothing to attach to.
        /// </summary>
        private void SetCustomProperty(XmlDocument customPropDoc, string propName, string value)
        {
            XmlNode property = customPropDoc.SelectSingleNode(@"//Property/Name[text()='" + propName + "']");
            XmlNode propertyNode;

            XmlNode valueNode;
            XmlNode nameNode;
            XmlNode valueNode2;

            if (property != null)
            {
                // Edit value of pre-existing custom config
                valueNode = property.ParentNode.SelectSingleNode("./Value");
                valueNode.InnerText = value;

                return;
            }

            // Set "Property" node
            propertyNode = customPropDoc.CreateElement("Property");

            // Set "Name" node
            nameNode = customPropDoc.CreateElement("Name");
            nameNode.InnerText = propName;

            // Set "Value" node
            valueNode2 = customPropDoc.CreateElement("Value");
            valueNode2.InnerText = value;

            // Add "Name" and "Value" to new Property node
            propertyNode.AppendChild(nameNode);
            propertyNode.AppendChild(valueNode2);

            // Attach to document
            customPropDoc.SelectSingleNode("//Properties").AppendChild(propertyNode);
        }

        /// <summary>
        /// With row selection, every Selected reference is renamed to the mapped selection
        /// variable, and finding none throws. Without row selection those references are deleted.
        /// In the layout only descendants of node, the grid element, are searched; HTML forms are
        /// searched as a whole. The map lookup needs a Selected entry, which only grid content
        /// adds.
        /// </summary>
        private void UpdateMultirowSelectVariable(XmlNode node, Dictionary<string, XmlNode> htmlFormNodes, bool shouldIncludeRowSelection, Dictionary<string, string> variableNameMap)
        {
            if (shouldIncludeRowSelection)
            {
                // The mapped value keeps its ampersand, for example & plus the content's multirow
                // variable name, and is written into the attributes exactly as it stands.
                string selectedVariableName = variableNameMap["&" + GetVariableNameFromId("Selected")];

                // Update full web form
                bool isSelectedEncountered = false;
                foreach (XmlNode variableNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    variableNode.Attributes["attribute"].Value = selectedVariableName;
                    isSelectedEncountered = true;
                }

                // Update Html Forms
                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode variableNode in htmlFormNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        variableNode.Attributes["AttID"].Value = selectedVariableName;
                        isSelectedEncountered = true;
                    }
                }

                if (!isSelectedEncountered)
                {
                    // Reached only when row selection was requested but neither the grid nor any
                    // HTML form holds a Selected reference.
                    throw new WebPanelDesignerException(String.Format(Messages.PELRETECDynamicLayoutDoesNotSupportItemSelectionNoSelectedVariable, this.FormDesignerPart.KBObject.Name));
                }
            }
            else
            {
                // Remove from complete web form
                foreach (XmlNode variableNode in node.SelectNodes(SelectedVariableXpathSearchExpression))
                {
                    variableNode.ParentNode.RemoveChild(variableNode);
                }

                // Remove from Html Forms
                foreach (XmlNode htmlFormNode in htmlFormNodes.Values)
                {
                    foreach (XmlNode variableNode in htmlFormNode.SelectNodes(SelectedVariableHTMLXpathSearchExpression))
                    {
                        variableNode.ParentNode.RemoveChild(variableNode);
                    }
                }
            }
        }

        #endregion Html Form transformations
    }
}
