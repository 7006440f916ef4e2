/*
 * Turns a dynamic-layout panel root node into abstract layout XML and supplies its method stubs,
 * validation and event lookups. GetLayout serializes the panel's pattern element and rewrites
 * every layout element through UpdateLayoutContent. That method first calls
 * AppendDynamicLayoutContent, which reuses an existing user-region table after renaming its
 * controls in UpdateLayoutNames, or builds a default one. It then calls
 * AppendUnusedControlsContent, which gets the region found in that first step. The
 * LayoutDefinitionUIElementsNode child is shared by validation, renaming, the unused-items section
 * and GetCustomizableContentFields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Declaration;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	/// <summary>
	/// The control ids declared here are the ids later passed to GetControlNameFromId, and the
	/// method ids are the cases GetMethod answers.
	/// </summary>
	[NodeDefinition("SDPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, SDDynamicLayout", typeof(LanviRa.Resources.Icons), 
       InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDefAttribute("UnusedItemsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.MethodVisible, "UnusedItemsSection", true)]
	[ControlDefAttribute("UserRegion", ControlType_Enum.Table, ControlVisibilityType_Enum.MethodVisible, "UserRegion", true)]
    [ControlDefAttribute("Grid", ControlType_Enum.Table, ControlVisibilityType_Enum.MethodVisible, "Grid", true)]
    [ControlDefAttribute("RootTable", ControlType_Enum.Table, ControlVisibilityType_Enum.MethodVisible, "RootTable_{InternalName}", true)]
    [ControlDefAttribute("GridInnerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.MethodVisible, "GridInnerTable_{InternalName}", true)]
    [MethodDefAttribute("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, 
        "Start", true)]
    [MethodDefAttribute("ClientStart", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, 
        "ClientStart", true)]
    [MethodDefAttribute("Load", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, 
        "Load", true)]
    [MethodDefAttribute("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, 
        "Refresh", true)]
	internal class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode,
        INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
    {
        public override string InternalCaption
        {
            get
            {
                // A null or empty Title falls back to the base caption; otherwise the title itself
                // is the caption.
                if (String.IsNullOrEmpty((string) Title))
                    return base.InternalCaption;
                return (string) Title;
            }
        }

        public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            // Any property the base resolver cannot resolve throws instead of returning false, so
            // this override never returns false.
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;

            throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {            
            // Several methods below use this child without a null check, so its presence is the
            // precondition this validation enforces.
            if (GetChildByType<LayoutDefinitionUIElementsNode>() == null)
            {
                output.Add(new Jalnora.Common.Diagnostics.OutputError(LanviRa.Resources.Messages.LayoutDefinitionMustContainComponents));
                return false;
            }

            return true;
        }

        private XmlDocument GetAbstractXML()
        {
            // Requires the designer part's object to be an SDPanel; the panel element is
            // serialized under a temporary "detail" root.
            var panel = FormDesignerPart.KBObject as SDPanel;
            var doc = new XmlDocument();
            XmlElement el = doc.CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(el, SerializationFormat.Normal);
            doc.AppendChild(el);
            return doc;
        }

        // Besides building the layout, this copies Title into the panel's "description" property
        // as a side effect.
        public string GetLayout()
        {
            XmlDocument doc = GetAbstractXML();
            (FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

            // Each layout element anywhere in the document is rewritten independently.
            XmlNodeList subDataElements = doc.SelectNodes("//layout");

            foreach (XmlNode data in subDataElements)
            {
                UpdateLayoutContent(data);
            }

            // Returning InnerXml of the root drops the temporary "detail" wrapper, leaving only
            // the serialized panel element.
            return doc.DocumentElement.InnerXml;
        }

        // Produces a root table with two rows, the user region in the first and the unused-items
        // section in the second.
        private void UpdateLayoutContent(XmlNode layoutNode)
        {
            StringBuilder layoutElement;
            XmlNode UnusedControls;

            layoutElement = new StringBuilder();
            layoutElement.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("RootTable")));
            layoutElement.Append(SDLayoutHelper.BeginTableRow());
            layoutElement.Append(SDLayoutHelper.BeginTableCell());
            // Must run before the unused section is built, because it sets UnusedControls to the
            // found user-region node or to null.
            AppendDynamicLayoutContent(layoutElement, layoutNode, out UnusedControls);
            layoutElement.Append(SDLayoutHelper.EndTableCell());

            layoutElement.Append(SDLayoutHelper.EndTableRow());

            layoutElement.Append(SDLayoutHelper.BeginTableRow());
            layoutElement.Append(SDLayoutHelper.BeginTableCell());

            this.AppendUnusedControlsContent(layoutElement, UnusedControls);

            layoutElement.Append(SDLayoutHelper.EndTableCell());

            layoutElement.Append(SDLayoutHelper.EndTableRow());
            layoutElement.Append(SDLayoutHelper.EndTable());
            // Replacing InnerXml discards everything else in the layout element, so only the user
            // region and the unused section remain.
            layoutNode.InnerXml = layoutElement.ToString();

        }

        // Every UI-elements child implementing IDynamicLayoutDefinitionNode writes its own content
        // into one shared table row. Each child receives the user-region node, which is null when
        // a default region was built.
        private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
        {
            var unusedItemsContainer = GetChildByType<LayoutDefinitionUIElementsNode>();
            // The unused-items table is opened with InvisibleModeEnum.CollapseSpace.
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null, true, InvisibleModeEnum.CollapseSpace, true));
            sb.Append(SDLayoutHelper.BeginTableRow());

            foreach (var node in unusedItemsContainer.Children.Where(node => node is IDynamicLayoutDefinitionNode))
            {
                ((IDynamicLayoutDefinitionNode)node).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
            }
            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());
        }

        // The leading ".//" scopes the search to the node it is run against. A table matches only
        // if its controlName equals the name resolved for the UserRegion id.
        public string UserRegionXpathSearchExpression => String.Format(@".//table[@controlName=""{0}""]", GetControlNameFromId("UserRegion"));

        public string GridXpathSearchExpression => String.Format(@".//grid[@controlName=""{0}""]", GetControlNameFromId("Grid"));

        // An existing user-region table is renamed and copied as-is. Otherwise a default region is
        // built with one empty cell and, in Grid mode, a grid holding an inner table with one
        // empty row. The out parameter returns the found region or null.
        private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
        {
            node = layoutNode.SelectSingleNode(this.UserRegionXpathSearchExpression);
            if (node != null)
            {
                UpdateLayoutNames(node);
                // In Grid mode a reused region must contain the grid control, otherwise the layout
                // is rejected with an exception.
                if (LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                    throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));

                sb.Append(node.OuterXml);
            }
            else
            {
                sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UserRegion")));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());
                if (LayoutType == DynamicLayoutTypeEnum.Grid)
                {
                    sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), false, null, true, InvisibleModeEnum.CollapseSpace, true, null, ShowSelectorEnum.PlatformDefault, SelectionTypeEnum.PlatformDefault));
                    sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridInnerTable")));
                    sb.Append(SDLayoutHelper.BeginTableRow());
                    sb.Append(SDLayoutHelper.EndTableRow());
                    sb.Append(SDLayoutHelper.EndTable());
                    sb.Append(SDLayoutHelper.EndGrid());
                }
                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
                sb.Append(SDLayoutHelper.EndTable());
            }
        }

        // Maps generation-time names back to design-time names. Because every XPath here starts
        // with "//", matching elements are searched from the document root, not only inside the
        // given node.
        private void UpdateLayoutNames(XmlNode node)
        {
            BaseDesignerNode container;
            container = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (container != null)
            {
                // Only variables produced by the last generation are candidates for renaming.
                List<String> vars = LastGeneratedVariables();
                foreach (XmlNode var in node.SelectNodes("//data"))
                {
                    String varId;
                    // Every "&" is stripped before comparing, so "&Name" is compared as "Name". A
                    // match is written back with a single leading "&" and the design-time name.
                    varId = var.Attributes["attribute"].Value.Replace("&", "");
                    if (vars.Contains(varId))
                    {
                        // Of the variable definitions whose generation-time name matches, the
                        // first one supplies the new name.
                        foreach (LayoutDefinitionVariableNode vardef in SelectElements<LayoutDefinitionVariableNode>("//Variable"))
                        {
                            if (varId == vardef.GetVariableNameUsedInGenerationFromId("Variable"))
                            {
                                var.Attributes["attribute"].Value = "&" + vardef.GetVariableNameFromId("Variable");
                                break;
                            }
                        }
                    }
                }

                // First search in all the tables for the controlName attribute
                // to see if we have an user-defined control. We search by
                // both AttributesTable and Actions. The idea is that the first
                // search will replace all the outer tables that contain a grid with
                // actions or attributes, and the second one for inner tables 
                // for actions. In any case, one of both search should work
                
                // Search for controls with AttributesTable
	            foreach (XmlNode table in node.SelectNodes("//table"))
	            {
		            // Tables without a controlName attribute are left untouched.
		            if (table.Attributes["controlName"] != null && table.Attributes["controlName"].Value != null)
		            {
			            string controlName = table.Attributes["controlName"].Value;
			            bool found = false;
			            // Attribute groups are tried first. Action groups are tried only when no
			            // attribute group matched.
			            foreach (LayoutDefinitionAttributesNode attributes in container.GetChildrenByType<LayoutDefinitionAttributesNode>())
			            {
				            if (attributes.GetControlNameUsedInGenerationFromId("AttributesTable") == controlName)
				            {
					            table.Attributes["controlName"].Value = attributes.GetControlNameFromId("AttributesTable");
					            found = true;
					            break;
				            }
			            }
			            if (!found)
			            {
				            foreach (LayoutDefinitionActionsNode actions in container.GetChildrenByType<LayoutDefinitionActionsNode>())
				            {
					            // Action groups are also matched through their "AttributesTable"
					            // id, so both lookups compare the same kind of name.
					            if (actions.GetControlNameUsedInGenerationFromId("AttributesTable") == controlName)
					            {
						            table.Attributes["controlName"].Value = actions.GetControlNameFromId("AttributesTable");
						            break;
					            }
				            }
			            }
		            }
	            }

	            foreach (XmlNode actionElement in node.SelectNodes("//action"))
	            {
		            if (actionElement.Attributes["controlName"] != null && actionElement.Attributes["controlName"].Value != null)
		            {
			            string controlName = actionElement.Attributes["controlName"].Value;
			            // Action elements are matched against action nodes through the "Action"
			            // id, and the first match wins.
			            foreach (LayoutDefinitionActionNode action in container.GetChildrenByType<LayoutDefinitionActionNode>())
			            {
				            if (action.GetControlNameUsedInGenerationFromId("Action") == controlName)
				            {
					            actionElement.Attributes["controlName"].Value = action.GetControlNameFromId("Action");
					            break;
				            }
			            }
		            }
	            }

                foreach (XmlNode table in node.SelectNodes("//textblock"))
                {
                    if (table.Attributes["controlName"] != null && table.Attributes["controlName"].Value != null)
                    {
                        string controlName = table.Attributes["controlName"].Value;
                        // Textblock elements are matched through the "Textblock" id in the same
                        // way.
                        foreach (LayoutDefinitionTextblockNode textBlock in container.GetChildrenByType<LayoutDefinitionTextblockNode>())
                        {
                            if (textBlock.GetControlNameUsedInGenerationFromId("Textblock") == controlName)
                            {
                                table.Attributes["controlName"].Value = textBlock.GetControlNameFromId("Textblock");
                                break;
                            }
                        }
                    }
                }
            }
        }

        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            // The root node adds no form variables of its own.
            return Enumerable.Empty<FormVariable>();
        }

        // Start, ClientStart and Refresh always get a placeholder comment that includes the method
        // type. Load gets one only in Grid layout and otherwise returns null. Any other id is left
        // to the base class.
        public override string GetMethod(MethodDefAttribute method)
        {
            string methodName = method.InternalId;

            switch (methodName)
            {
                case "Start":
                case "ClientStart":
                case "Refresh":
                    return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Load":
                    if (LayoutType == DynamicLayoutTypeEnum.Grid)
                        return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
                    return null;
                default:
                    return base.GetMethod(method);
            }
        }

        internal String GetStandardEventNameSourceFromId(String eventId)
        {
            // Parses the VirtualEventsPart source into generated events and picks the first whose
            // InternalId equals eventId. The result is that event's source, or null when none
            // matches.
            var events = GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<GarmeLin.WorkWithDevices.Parts.VirtualEventsPart>().Source));
            var def = events.Keys.FirstOrDefault(e => e.InternalId == eventId);

            if (def == null)
                return null;
            else
                return events[def].Source;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // These methods never declare parameters.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // Parameters a user has edited are not kept, since none are generated.
            return false;
        }

        public override List<String> GetCustomizableContentFields()
        {
            List<String> customizableFields = new List<string>();
            // Produces one entry per direct child of the UI elements node, using its InternalName
            // in child order.
            foreach (var uiNode in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                customizableFields.Add(uiNode.InternalName);
            }
            return customizableFields;
        }

        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(String methodName)
        {
            // Needs the events child to exist. The first event node with a matching MethodName is
            // returned, or null if none matches.
            return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            // A missing events child yields an empty sequence instead of null.
            return GetChildByType<LayoutDefinitionEventsNode>()?.Children.OfType<LayoutDefinitionEventNode>() ?? Enumerable.Empty<LayoutDefinitionEventNode>();
        }

        public override int GetHelpPageId()
        {
            return 20787;
        }
    }
}
