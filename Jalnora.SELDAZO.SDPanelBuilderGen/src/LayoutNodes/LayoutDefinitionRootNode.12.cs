/*
 * Builds the final layout XML for a panel designer root node and supplies its default event code.
 * GetLayout serializes the panel's pattern element and then rebuilds each layout element as a root
 * table with two rows. The first row holds the user region: either the existing one, with its
 * saved names mapped to current names, or a fresh table that contains a grid for Dynamic layouts.
 * The second row holds an unused-items section that each UI element child fills in. The
 * user-region node found in the first step is passed to the second, so the order of those two
 * calls matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Attributes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	/// <summary>
	/// Declares the node type, the control ids later resolved through GetControlNameFromId, and the
	/// four events that GetMethod gives default code to. The GridInnerTable and RootTable name
	/// patterns carry an {InternalName} placeholder.
	/// </summary>
	[NodeDefinition("SDPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, SDDynamicLayout", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		CaptionProperties = "Title"
		)]

	[ControlDef("UnusedItemsSection", ControlType_Enum.HtmlCode, ControlVisibilityType_Enum.Never, "UnusedItemsSection", true)]
	[ControlDef("UserRegion", ControlType_Enum.HtmlCode, ControlVisibilityType_Enum.Never, "UserRegion", true)]
	[ControlDef("Grid", ControlType_Enum.HtmlCode, ControlVisibilityType_Enum.Never, "Grid", true)]
	[ControlDef("GridInnerTable", ControlType_Enum.HtmlCode, ControlVisibilityType_Enum.Never, "GridInnerTable_{InternalName}", true)]
	[ControlDef("RootTable", ControlType_Enum.HtmlCode, ControlVisibilityType_Enum.Never, "RootTable_{InternalName}", true)]

	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.InitializedAsRequired, "Start", true)]
	[MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.InitializedAsRequired, "Load", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.InitializedAsRequired, "Refresh", true)]
	[MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.InitializedAsRequired, "ClientStart", true)]

	class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue,
		IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
	{
		/// <summary>
		/// Uses Title when it has text; a null or empty Title such as "" falls back to the base
		/// caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(this.Title))
					return base.InternalCaption;
				else
					return Title;
			}
		}

        #region INodeGetDefaultValue Members

        /// <summary>
        /// Only the base resolver is consulted. Any property it cannot resolve raises
        /// SDPanelDesignerException with the property name and the node Path, so this override
        /// never returns false.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (base.GetDefaultValue(propertyName, properties, out value))
                return true;
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }

        #endregion

        /// <summary>
        /// Adds exactly one error and fails when no LayoutDefinitionUIElementsNode child exists.
        /// AppendUnusedControlsContent and GetCustomizableContentFields dereference that child
        /// directly and rely on this check.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (GetChildByType(typeof(LayoutDefinitionUIElementsNode)) == null)
            {
                output.Add(new OutputError(Messages.LayoutDefinitionMustContainComponents));
                return false;
            }

            return true;

        }

        #region ISDRootLayoutGenerator Members

        /// <summary>
        /// Serializes the owning object's pattern PanelElement in XML format under a new "detail"
        /// root element. The owning object is read as an SDPanel.
        /// </summary>
        private XmlDocument GetAbstractXML()
        {
            SDPanel panel = (this.FormDesignerPart.KBObject as SDPanel);

            XmlDocument xmldoc = new XmlDocument();
            XmlElement module = (XmlElement)xmldoc.CreateElement("detail");
            panel.PatternPart.PanelElement.ToXml(module, Jalnora.Packages.Patterns.Objects.SerializationFormat.XML);
            xmldoc.AppendChild(module);
            return xmldoc;
        }

        /// <summary>
        /// Each call also writes Title into the panel's "description" property before any layout is
        /// rebuilt. It returns the inner XML of the "detail" root, which is the serialized panel
        /// element without the wrapper.
        /// </summary>
        public string GetLayout()
        {
            XmlDocument xmldoc = GetAbstractXML();

            (this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

            // "//layout" matches at any depth, so every layout element, nested ones included, gets
            // the same rebuilt structure.
            foreach (XmlNode layoutNode in xmldoc.SelectNodes("//layout"))
            {
                UpdateLayoutContent(layoutNode);
            }

            return xmldoc.DocumentElement.InnerXml;
        }

        #endregion



        /// <summary>
        /// The outer RootTable has one cell per row: the user region first, then the unused-items
        /// section. The node returned through the out parameter is the existing user-region table,
        /// or null when a fresh one was emitted.
        /// </summary>
        private void UpdateLayoutContent(XmlNode layoutNode)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("RootTable")));

            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());

            XmlNode node;
            AppendDynamicLayoutContent(sb, layoutNode, out node);

            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());

            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.BeginTableCell());

            AppendUnusedControlsContent(sb, node);

            sb.Append(SDLayoutHelper.EndTableCell());
            sb.Append(SDLayoutHelper.EndTableRow());

            sb.Append(SDLayoutHelper.EndTable());

            // Assigning InnerXml parses the built string, so the helpers' markup must form
            // well-formed XML; otherwise an XmlException is thrown here.
            layoutNode.InnerXml = sb.ToString();
        }

        private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
        {
            // Invisibility uses CollapseSpace, so a hidden section takes no room in the layout.
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null, true, InvisibleModeEnum.CollapseSpace, true, null));
            sb.Append(SDLayoutHelper.BeginTableRow());

            // Children that do not implement IDynamicLayoutDefinitionNode are skipped. Each
            // remaining child receives the content container, which may be null.
            foreach (IDynamicLayoutDefinitionNode node in GetChildByType(typeof(LayoutDefinitionUIElementsNode)).Children.Where((node) => node is IDynamicLayoutDefinitionNode))
            {
                node.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
            }

            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());
        }

        public string UserRegionXpathSearchExpression
        {
            // The leading ".//" searches below the context node at any depth. For example, a
            // generated name "UserRegion" gives .//table[@controlName="UserRegion"].
            get { return string.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("UserRegion")); }
        }

        public string GridXpathSearchExpression
        {
            get { return string.Format(".//grid[@controlName=\"{0}\"]", GetControlNameFromId("Grid")); }
        }

        /// <summary>
        /// When a user-region table already exists, it is renamed and copied whole via OuterXml.
        /// Otherwise a new single-cell region is emitted. For Dynamic layouts that new region holds
        /// a grid wrapping an inner table with one empty row.
        /// </summary>
        private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
        {
            node = layoutNode.SelectSingleNode(UserRegionXpathSearchExpression);

            if (node != null)
            {
                UpdateLayoutNames(node);

                // This check runs after renaming. UpdateLayoutNames does not rewrite grid names,
                // so the Grid control must still carry its generated name.
                if (this.LayoutType == DynamicLayoutTypeEnum.Dynamic && node.SelectNodes(GridXpathSearchExpression).Count == 0)
                    throw new SDPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));

                sb.Append(node.OuterXml);
            }
            else
            {
                sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UserRegion")));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());

                if (this.LayoutType == DynamicLayoutTypeEnum.Dynamic)
                {
                    sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), false, null, true
                        , InvisibleModeEnum.CollapseSpace, true, null
                        , ShowSelectorEnum.PlatformDefault, SelectionTypeEnum.PlatformDefault));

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

        /// <summary>
        /// Maps the names saved in the layout XML, which are the names used at the last generation,
        /// to the current designer names, so renamed variables and controls stay bound. Nothing
        /// changes when no UI elements child exists.
        /// </summary>
        private void UpdateLayoutNames(XmlNode node)
        {
            LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
            if (uiElementsNode == null)
                return;

            IList<string> variables = this.LastGeneratedVariables();
            foreach (XmlNode att in node.SelectNodes("//data"))
            {
                // Strips "&" before the lookup; for example, "&Customer" becomes "Customer". Only
                // names that appear in the last generated variables are considered.
                string var = (att.Attributes["attribute"].Value.Replace("&", ""));
                if (variables.Contains(var))
                {
                    // The first Variable element whose generation-time name equals the stripped
                    // value wins, and its current name is written back with the "&" prefix
                    // restored.
                    foreach (LayoutDefinitionVariableNode node2 in this.SelectElements("//Variable"))
                    {
                        if (var == node2.GetVariableNameUsedInGenerationFromId("Variable"))
                        {
                            att.Attributes["attribute"].Value = "&" + node2.GetVariableNameFromId("Variable");
                            break;
                        }
                    }
                }
            }

            // Change names by generated control names
            foreach (XmlNode grid in node.SelectNodes("//table"))
            {
                // Tables are checked against Attributes nodes first and against Actions nodes only
                // when none matched. Both use the "AttributesTable" control id, and the modified
                // flag skips the second pass after a match.
                if (grid.Attributes["controlName"] != null && grid.Attributes["controlName"].Value != null)
                {
                    string controlName = grid.Attributes["controlName"].Value;

                    bool modified = false;
                    foreach (LayoutDefinitionAttributesNode vNode in uiElementsNode.GetChildrenByType<LayoutDefinitionAttributesNode>())
                    {
                        if (vNode.GetControlNameUsedInGenerationFromId("AttributesTable") == controlName)
                        {
                            grid.Attributes["controlName"].Value = vNode.GetControlNameFromId("AttributesTable");
                            modified = true;
                            break;
                        }
                    }

                    if (!modified)
                    {
                        foreach (LayoutDefinitionActionsNode vNode in uiElementsNode.GetChildrenByType<LayoutDefinitionActionsNode>())
                        {
                            if (vNode.GetControlNameUsedInGenerationFromId("AttributesTable") == controlName)
                            {
                                grid.Attributes["controlName"].Value = vNode.GetControlNameFromId("AttributesTable");
                                break;
                            }
                        }
                    }
                }
            }
            // Action controls are matched against each Action node's "Action" control. The first
            // match replaces the name, and names without a match stay as they are.
            foreach (XmlNode action in node.SelectNodes("//action"))
            {
                if (action.Attributes["controlName"] != null && action.Attributes["controlName"].Value != null)
                {
                    string controlName = action.Attributes["controlName"].Value;
                    
                    foreach (LayoutDefinitionActionNode vNode in uiElementsNode.GetChildrenByType<LayoutDefinitionActionNode>())
                    {
                        if (vNode.GetControlNameUsedInGenerationFromId("Action") == controlName)
                        {
                            action.Attributes["controlName"].Value = vNode.GetControlNameFromId("Action");
                            break;
                        }
                    }
                }
            }

            // Textblocks follow the same first-match rule, using the "Textblock" control id.
            foreach (XmlNode node2 in node.SelectNodes("//textblock"))
            {
                if (node2.Attributes["controlName"] != null && node2.Attributes["controlName"].Value != null)
                {
                    string controlName = node2.Attributes["controlName"].Value;

                    foreach (var vNode in uiElementsNode.GetChildrenByType<LayoutDefinitionTextblockNode>())
                    {
                        if (vNode.GetControlNameUsedInGenerationFromId("Textblock") == controlName)
                        {
                            node2.Attributes["controlName"].Value = vNode.GetControlNameFromId("Textblock");
                            break;
                        }
                    }
                }
            }
        }

        #region IVariablesGenerator Members

        /// <summary>
        /// This node contributes no variables and always yields an empty sequence.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            return Enumerable.Empty<FormVariable>();
        }

        #endregion

        #region IMethodsGenerator Members

        /// <summary>
        /// Start, Refresh and ClientStart always get a placeholder comment that names the method
        /// type. Load gets one only in Dynamic layouts and returns null otherwise. Every other
        /// event is delegated to the base.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            string eventId = method.InternalId;

            if (eventId == "Start" || eventId == "Refresh" || eventId == "ClientStart")
                return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);

            if (eventId == "Load")
            {
                if (this.LayoutType == DynamicLayoutTypeEnum.Dynamic)
                    return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
                else
                    return null;
            }

            return base.GetMethod(method);
        }

        /// <summary>
        /// Parses the source of the object's VirtualEventsPart into code fragments and maps them to
        /// the generated events. It returns the source of the first event whose InternalId equals
        /// eventId, or null when none matches.
        /// </summary>
        internal string GetStandardEventNameSourceFromId(string eventId)
        {
            BaseCollection<CodeFragment> fragments = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source);
            Dictionary<MethodDefAttribute, MethodCode> events = GetEventsPartGeneratedEvents(fragments);


            MethodDefAttribute met = events.Keys.FirstOrDefault(def => def.InternalId == eventId);

            if (met != null)
                return events[met].Source;

            return null;
        }

        // We will not override the auto method params mechanism because when a user changes an event name in platform events,
        // it will also be changed in the Layout/Controls collection, and there shouldn't be a reason to generate the params twice
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returning false means user-written parameters are not preserved for any method.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }

        /// <summary>
        /// Returns one entry per direct child of the UI elements node, using its InternalName and
        /// keeping the child order.
        /// </summary>
        public override List<string> GetCustomizableContentFields()
        {
            List<string> list = new List<string>();
            foreach (BaseDesignerNode node in GetChildByType(typeof(LayoutDefinitionUIElementsNode)).Children)
            {
                list.Add(node.InternalName);
            }
            return list;
        }

        #endregion


        /// <summary>
        /// Returns the first event child whose MethodName equals methodName, or null when there is
        /// none.
        /// </summary>
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            return GetChildByType(typeof(LayoutDefinitionEventsNode)).Children.FirstOrDefault(n => n is LayoutDefinitionEventNode
                    && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        /// <summary>
        /// Yields an empty sequence when there is no events container. Otherwise it yields the
        /// event-node children in order and skips any other child types.
        /// </summary>
        internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode node = GetChildByType<LayoutDefinitionEventsNode>();
            if (node == null)
                return Enumerable.Empty<LayoutDefinitionEventNode>();

            return node.Children.Where((n) => (n is LayoutDefinitionEventNode)).Select((n) => n as LayoutDefinitionEventNode);
        }

        public override int GetHelpPageId()
        {
            return 20787;
        }
	}
}
