/*
 * Builds the abstract layout XML for a dynamic-layout SD panel from the designer tree rooted at
 * this node. GetLayout serializes the panel's pattern element, then rewrites every layout element
 * into a root table with two rows: the user region first and a section for unused items second. An
 * existing user region is kept after its control and variable names are renamed to the current
 * ones; if there is none, an empty region is built, holding a grid when the layout type is Grid.
 * The node's child UI-elements and events nodes, and the panel object in FormDesignerPart, are
 * read throughout. The node also supplies placeholder text for the four declared events and looks
 * up event nodes and generated event source.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    using Artech.Common.Helpers.Structure;
	using Artech.Genexus.Common.Parts;
	using Jalnora.SELDAZO.ObjectDesigner.Controls;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using Artech.Common.Diagnostics;
	using Artech.Common.Framework.Templates;	
	using Artech.Common.XML;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Variables;
	using System;
	using System.Collections.Generic;
	using System.Linq;	
	using System.Text;
	using System.Xml;
	using Jalnora.SELDAZO.ObjectDesigner.Structure;
	using Messages = LanviRa.Resources.Messages;
	using Artech.Common.Diagnostics.Attributes;
	using GarmeLin.WorkWithDevices.Patterns;

	/// <summary>
	/// The ControlDef ids declared here are the ids passed to GetControlNameFromId below, and the
	/// MethodDef ids Load, ClientStart, Start and Refresh are the ones GetMethod answers itself
	/// instead of deferring to the base.
	/// </summary>
	[NodeDefinition("SDPanelDesignerDynamicLayout", false,
					"LanviRa.Resources.Icons, SDFlexibleLayout",
					typeof(Resources),
					InternalNameVisible = false,
                    CaptionProperties = "Title"
                    )]
    [ControlDef("RootTable", 
				ControlType_Enum.JQGridTable, 
				ControlVisibilityType_Enum.ReadOnly_Always, 
				"RootTable_{InternalName}",
				true)]
	[ControlDef("UnusedItemsSection", 
				ControlType_Enum.JQGridTable, 
				ControlVisibilityType_Enum.ReadOnly_Always, 
				"UnusedItemsSection",
				true)][ControlDef("UserRegion", 
				ControlType_Enum.JQGridTable, 
				ControlVisibilityType_Enum.ReadOnly_Always, 
                "UserRegion",
				true)]
	[ControlDef("GridInnerTable", 
				ControlType_Enum.JQGridTable, 
				ControlVisibilityType_Enum.ReadOnly_Always, 
				"GridInnerTable_{InternalName}",
				true)]
	[ControlDef("Grid", 
				ControlType_Enum.JQGridTable, 
				ControlVisibilityType_Enum.ReadOnly_Always, 
				"Grid",
				true)]
    [MethodDef("Load", MethodType_Enum.Event, MethodVisibilityType_Enum.PlatformDependent, "Load", true)]
    [MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.PlatformDependent, "ClientStart", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.PlatformDependent, "Start", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.PlatformDependent, "Refresh", true)]
	
	internal class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator,  ISDRootLayoutGenerator
	{
		
		
		#region BaseDesignerLayoutRootNode

		public override string InternalCaption
		{
			get
			{
				// A non-empty Title wins; a null or empty Title falls back to the base caption.
				return string.IsNullOrEmpty(Title) 
						? base.InternalCaption
						: Title;
			}
		}

        // Collects the internal names of the direct children of the UI-elements node, in child
        // order; nested descendants are not visited.
        public override List<string> GetCustomizableContentFields()
        {
            var customizableFields = new List<string>();
            LayoutDefinitionUIElementsNode uiElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();
            foreach (BaseDesignerNode child in uiElements.Children)
            {
                customizableFields.Add(child.InternalName);
            }
            return customizableFields;
        }

		// Only the base resolver is consulted; a property it cannot resolve raises
		// SDPanelDesignerException naming the property and this node's path, so callers never see
		// a false return.
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
			{
				return true;
			}
			else
			{
				throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion
		
		#region Generation

		// The only check made here is that a UI-elements child exists; when it is missing, one
		// error is added and validation fails.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (GetChildByType<LayoutDefinitionUIElementsNode>() == null)
			{
				output.Add(new OutputError(Messages.LayoutDefinitionMustContainComponents));
				return false;
			}
			return true;
		}

		// The panel element is serialized in qualified format under a new "detail" element, which
		// is then appended as the document root, so GetLayout can later return its inner XML
		// without the wrapper.
		private XmlDocument GetAbstractXML()
		{
			var panel = FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
			XmlDocument result = new XmlDocument();						
			XmlElement root = (XmlElement)result.CreateElement("detail");			
			panel.PatternPart.PanelElement.ToXml(root, Jalnora.Packages.Patterns.Objects.SerializationFormat.Qualified);
			result.AppendChild(root);
						
			return result;
		}

		// Besides returning XML, this writes Title into the panel's "description" property before
		// any layout is rewritten. The returned string is the inner XML of "detail", so the
		// wrapper element itself is not included.
		public string GetLayout()
		{            
			XmlDocument doc = null;
			
			doc = this.GetAbstractXML();            					
			
			// we update the description for later serialization tasks
			(this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel).SetPropertyValue("description", this.Title);								

			// "//layout" selects every layout element in the document, and each one is rewritten
			// independently by UpdateLayoutContent.
			foreach (XmlNode layoutNode in doc.SelectNodes("//layout"))
			{            
				UpdateLayoutContent(layoutNode);								
			}

			return doc.DocumentElement.InnerXml;

		}

		/// <summary>
		/// Updates UI e layout content. By UI we refer to all controls the user put inside the UI part.
		/// Updates according to the content from the dynamic layout node content.
		/// </summary>
		/// <param name="layoutNode">Layout node.</param>
		private void UpdateLayoutContent(XmlNode layoutNode)
		{
			// The result is a root table with two rows of one cell each: the first holds the user
			// region and the second the unused-items section.
			StringBuilder sb = new StringBuilder();
			XmlNode node;

			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("RootTable")));
			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());

			// Dynamic layout adds the user region and the grid based on the layout structure
			AppendDynamicLayoutContent(sb, layoutNode, out node);

			sb.Append(SDLayoutHelper.EndTableCell());
			sb.Append(SDLayoutHelper.EndTableRow());

			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());

			// The node from AppendDynamicLayoutContent is the kept user region, or null when a new
			// region was built; it is handed on to each definition node.
			AppendUnusedControlsContent(sb, node);

			sb.Append(SDLayoutHelper.EndTableCell());
			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.EndTable()); // end root

			// real layout update
			layoutNode.InnerXml = sb.ToString();
		}

		/// <summary>
		/// Appends the AbstractLayout content for unused controls from the user based on a IDynamicLayoutDefinition.
		/// The content is added as a section
		/// </summary>
		private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
		{			
			// The section has a single row, and each direct child of the UI-elements node that
			// implements IDynamicLayoutDefinitionNode appends its own content into that row, in
			// child order.
			sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null, true, InvisibleModeEnum.CollapseSpace, true, null));
			sb.Append(SDLayoutHelper.BeginTableRow());

			// we put all IDynamicLayoutDefinition nodes
			foreach (var node in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(
						node => node is IDynamicLayoutDefinitionNode))
			{
				(node as IDynamicLayoutDefinitionNode).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
			}

			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.EndTable()); // end section unused						
		}
		
		public string UserRegionXpathSearchExpression
		{
			get
			{
				// The leading ".//" searches descendants of the context node only; for a resolved
				// name N the expression is .//table[@controlName="N"].
				return string.Format(@".//table[@controlName=""{0}""]", GetControlNameFromId("UserRegion"));				
			}
		}
		
		public string GridXpathSearchExpression
		{
			get
			{
				// This expression is evaluated against the user region node, so only grids inside
				// the region count.
				return string.Format(@".//grid[@controlName=""{0}""]", GetControlNameFromId("Grid"));
			}
		}

        // When a user region exists, it is renamed and copied as is; in Grid layout type it must
        // contain the grid, or an SDPanelDesignerException naming the grid is thrown, while other
        // types accept any content. When no region exists, an empty one is built.
        private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
        {
            node = layoutNode.SelectSingleNode(this.UserRegionXpathSearchExpression) as XmlNode;
            if (node != null)
            {
                // the user region already exists, we keep it with updated names
                UpdateLayoutNames(node);

                DynamicLayoutTypeEnum layoutType = this.LayoutType;
                if (layoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(this.GridXpathSearchExpression).Count == 0)
                {
                    throw new SDPanelDesignerException(
                        String.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
                }

                sb.Append(node.OuterXml);
            }
            else
            {
                sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UserRegion")));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.BeginTableCell());

                DynamicLayoutTypeEnum layoutType = this.LayoutType;
                if (layoutType == DynamicLayoutTypeEnum.Grid)
                {
                    // For Grid layout type the new region holds the grid, which wraps an inner
                    // table with one empty row.
                    sb.Append(SDLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), false, null, true, InvisibleModeEnum.CollapseSpace, true, null, ShowSelectorEnum.PlatformDefault, SelectionTypeEnum.PlatformDefault));
                    sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridInnerTable")));
                    sb.Append(SDLayoutHelper.BeginTableRow());
                    sb.Append(SDLayoutHelper.EndTableRow());
                    sb.Append(SDLayoutHelper.EndTable()); // end inner grid
                    sb.Append(SDLayoutHelper.EndGrid());
                }

                sb.Append(SDLayoutHelper.EndTableCell());
                sb.Append(SDLayoutHelper.EndTableRow());
                sb.Append(SDLayoutHelper.EndTable()); // end user region
            }
        }

		/// <summary>
		/// Updates layout names based on internal ids for actions, tables, textblocks and variables
		/// </summary>
		private void UpdateLayoutNames(XmlNode node)
		{
			// When there is no UI-elements child, no renaming happens at all. Because each XPath
			// below starts with "//", SelectNodes searches the whole owning document, not only the
			// given node.
			LayoutDefinitionUIElementsNode uiElements = this.GetChildByType<LayoutDefinitionUIElementsNode>();
			if (uiElements != null)
			{
				// Holds the variable names from the last generation; only data bindings to these
				// names are considered for renaming below.
				var variables = base.LastGeneratedVariables();

				foreach (XmlNode textBlockNode in node.SelectNodes(@"//textblock"))
				{
					if (textBlockNode.Attributes["controlName"] != null && textBlockNode.Attributes["controlName"].Value != null)
					{
						string textblockName = textBlockNode.Attributes["controlName"].Value;

						foreach (LayoutDefinitionTextblockNode textblockControlRef in
							uiElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
						{
							// A control is matched by the name it had in the last generation and
							// renamed to its current name; the first matching definition wins.
							if (textblockControlRef.GetControlNameUsedInGenerationFromId("Textblock") == textblockName)
							{
								textBlockNode.Attributes["controlName"].Value = textblockControlRef.GetControlNameFromId("Textblock");
								break;
							}
						}
					}
				}

				foreach (XmlNode tableNode in node.SelectNodes(@"//table"))
				{
					if (tableNode.Attributes["controlName"] != null && tableNode.Attributes["controlName"].Value != null)
					{
						string isAttr = tableNode.Attributes["controlName"].Value;
						bool found = false;
						
						foreach (LayoutDefinitionAttributesNode attrGridTableControlRef in
							uiElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
						{
							// Attribute-table definitions are tried first; action-table
							// definitions, which use the same "AttributesTable" id, are tried only
							// when no attribute table matched.
							if (attrGridTableControlRef.GetControlNameUsedInGenerationFromId("AttributesTable") == isAttr)
							{
								found = true;
								tableNode.Attributes["controlName"].Value = attrGridTableControlRef.GetControlNameFromId("AttributesTable");
								break;
							}
						}
						if (!found)
						{
							foreach (LayoutDefinitionActionsNode actionGridTableControlRef in
								uiElements.GetChildrenByType<LayoutDefinitionActionsNode>())
							{
								if (actionGridTableControlRef.GetControlNameUsedInGenerationFromId("AttributesTable") == isAttr)
								{
									tableNode.Attributes["controlName"].Value =
										actionGridTableControlRef.GetControlNameFromId("AttributesTable");
									break;
								}
							}
						}
					}
				}

				//for variables
				foreach (XmlNode attributeNode in node.SelectNodes(@"//data"))
				{
					// The "&" marker is stripped before comparing, and re-added on rewrite. For
					// example, "&Foo", whose variable node reports "Foo" as its generated name and
					// "Bar" as its current one, becomes "&Bar".
					string attrName = attributeNode.Attributes["attribute"].Value.Replace("&", "");

					if (variables.Contains(attrName))
					{
						// Variable nodes are taken from base.SelectElements("//Variable") rather
						// than from the UI-elements children.
						foreach (LayoutDefinitionVariableNode varControlRef in base.SelectElements("//Variable"))
						{
							if (attrName == varControlRef.GetVariableNameUsedInGenerationFromId("Variable"))
							{
								attributeNode.Attributes["attribute"].Value = "&" + varControlRef.GetVariableNameFromId("Variable");
								break;
							}
						}
					}
				}
				
				// for actions (IDynamicLayoutDefinition)
				foreach (XmlNode actionNode in node.SelectNodes(@"//action"))
				{
					if (actionNode.Attributes["controlName"] != null &&
						actionNode.Attributes["controlName"].Value != null)
					{
						string actionName = (string)actionNode.Attributes["controlName"].Value;

						foreach (LayoutDefinitionActionNode layoutActionRef in uiElements.GetChildrenByType<LayoutDefinitionActionNode>())
						{
							// Action elements are renamed in the same way as textblocks, using the
							// "Action" control id.
							if (layoutActionRef.GetControlNameUsedInGenerationFromId("Action") == actionName)
							{
								actionNode.Attributes["controlName"].Value = layoutActionRef.GetControlNameFromId("Action");
								break;
							}
						}

					}
				}
			}
		}
		#endregion
		
		#region IVariableGenerator

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{			
			// This node contributes no variables of its own.
			return Enumerable.Empty<FormVariable>();
		}

		#endregion

		#region IMethodsGenerator		

		public override string GetMethod(MethodDefAttribute method)
		{			
			// Load gets placeholder comment text only in Grid layout type and null otherwise;
			// ClientStart, Start and Refresh always get it; any other id goes to the base. With
			// MethodType Event, the text reads "... Code in this Event will be included ...".
			string methodName = (string)method.InternalId;

			if (methodName == "Load")
			{
				if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
					return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
				else
					return null;
			}
			else if (methodName == "ClientStart" || methodName == "Start" || methodName == "Refresh")
			{
					return String.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
			}
            else
			{
				return base.GetMethod(method);
			}				
		}

		/// <summary>
		/// Gets the standard event name source from id. Used for the NoSd code handling
		/// </summary>
		/// <returns>The standard event name source from identifier.</returns>
		/// <param name="eventId">Event identifier.</param>
		internal string GetStandardEventNameSourceFromId(string eventId)
		{
			// The virtual events part source is parsed into event lines, the base maps event
			// definitions to generated fragments, and the source of the first definition whose
			// InternalId equals eventId is returned, or null when none matches.
			var parsedEventLines = CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<GarmeLin.WorkWithDevices.Parts.VirtualEventsPart>().Source);
			var allEvents = base.GetEventsPartGeneratedEvents(parsedEventLines);
			var finalEvent = allEvents.Keys.FirstOrDefault( def => def.InternalId == eventId );
				
			if (finalEvent == null)
			{
				return null;
			}
			return allEvents[finalEvent].Source;				
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No parameters are generated for any method of this node.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			// User-entered parameters are never preserved for this node's methods.
			return false;
		}
				
		#endregion

		#region JQSContent

		/// <summary>
		/// Gets the layout definition event node for given method name.
		/// </summary>
		/// <returns>The layout definition event node.</returns>
		/// <param name="methodName">Method name.</param>
		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{			
			// Returns the first event child whose MethodName equals methodName, or null when none
			// matches.
			return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(
				n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		/// <summary>
		/// Gets all layout definition event nodes.
		/// </summary>
		/// <returns>The layout definition event nodes.</returns>
		internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			// Yields an empty sequence when there is no events child; otherwise the filter is
			// deferred and re-evaluated on each enumeration.
			LayoutDefinitionEventsNode eventsNode = this.GetChildByType<LayoutDefinitionEventsNode>();
			if (eventsNode == null)
			{
				return Enumerable.Empty<LayoutDefinitionEventNode>();
			}

			return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}
		#endregion


		#region HelpContent
	
		public override int GetHelpPageId()
		{
			// A fixed help page id is returned for this node type.
			return 20787;
		}

		#endregion

	}
}
