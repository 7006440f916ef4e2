/*
 * Turns an SD panel's serialized pattern element into layout XML and supplies the designer's
 * method templates and lookups. GetLayout serializes the panel's pattern element under a "detail"
 * root and sets the panel description to Title. It then rewrites each layout element as a root
 * table with two rows. The first row holds the user region: the existing one with generated names
 * mapped back to designer names, or a new empty one. The second row holds an unused-items section
 * that each dynamic layout child fills. The class also validates that a UI elements child exists,
 * answers GetMethod for Start, Load, Refresh and ClientStart, and finds event nodes.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;

	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Parts;
	using Artech.Common.Collections;
	using Artech.Common.Diagnostics;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Packages.Patterns.Objects;
	using GarmeLin.WorkWithDevices.Objects;
	using GarmeLin.WorkWithDevices.Parts;

	using LanviRa.Resources;

	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

	using System.Xml;

	// These are the control ids resolved through GetControlNameFromId below (RootTable,
	// UserRegion, Grid, GridInnerTable, UnusedItemsSection), and the method ids that GetMethod
	// branches on.
	[ControlDef(ControlId = "Grid", ControlType = ControlType_Enum.Normal, VisibilityType = ControlVisibilityType_Enum.AlwaysVisible, GetNameMethod = "Grid")]
	[ControlDef(ControlId = "GridInnerTable", ControlType = ControlType_Enum.Normal, VisibilityType = ControlVisibilityType_Enum.AlwaysVisible, GetNameMethod = "GridInnerTable_{InternalName}")]
	[ControlDef(ControlId = "UnusedItemsSection", ControlType = ControlType_Enum.Normal, VisibilityType = ControlVisibilityType_Enum.AlwaysVisible, GetNameMethod = "UnusedItemsSection")]
	[ControlDef(ControlId = "RootTable", ControlType = ControlType_Enum.Normal, VisibilityType = ControlVisibilityType_Enum.AlwaysVisible, GetNameMethod = "RootTable_{InternalName}")]
	[ControlDef(ControlId = "UserRegion", ControlType = ControlType_Enum.Normal, VisibilityType = ControlVisibilityType_Enum.AlwaysVisible, GetNameMethod = "UserRegion")]
	[MethodDef(MethodId = "Load", IsCustomizable = true, VisibilityInGenerationCode = MethodVisibilityType_Enum.MultipleEventsPerControl, GetNameMethod = "Load")]
	[MethodDef(MethodId = "Refresh", IsCustomizable = true, VisibilityInGenerationCode = MethodVisibilityType_Enum.MultipleEventsPerControl, GetNameMethod = "Refresh")]
	[MethodDef(MethodId = "Start", IsCustomizable = true, VisibilityInGenerationCode = MethodVisibilityType_Enum.MultipleEventsPerControl, GetNameMethod = "Start")]
	[MethodDef(MethodId = "ClientStart", IsCustomizable = true, VisibilityInGenerationCode = MethodVisibilityType_Enum.MultipleEventsPerControl, GetNameMethod = "ClientStart")]
	[NodeDefinition(NodeName = "SDPanelDesignerDynamicLayout", HelpProvider = false, ImageResource="LanviRa.Resources.Icons, SDDynamicLayout", ImageResourceType = typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties="Title")]
	internal class LayoutDefinitionRootNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
	{
		public override string InternalCaption
		{
			get
			{
				// An empty or null Title falls back to the base caption, so the caption is never
				// an empty title.
				if (!string.IsNullOrEmpty(this.Title))
					return this.Title;
				else
					return base.InternalCaption;
			}
		}

		// Only the base resolver is consulted; any property it cannot resolve throws
		// SDPanelDesignerException naming the property and this node's Path, so this override
		// never returns false.
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Fails with a single error when there is no LayoutDefinitionUIElementsNode child;
		// AppendUnusedControlsContent and GetCustomizableContentFields read that child without a
		// null check.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (this.GetChildByType<LayoutDefinitionUIElementsNode>() == null)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.LayoutDefinitionMustContainComponents));
				return false;
			}
			return true;
		}

		private XmlDocument GetAbstractXML()
		{
			// Assumes the designer part belongs to an SDPanel.
			SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;

			XmlDocument doc = new XmlDocument();
			XmlElement root = (XmlElement) doc.CreateElement("detail");
			// The pattern element is written into the detached root in ExternalAPI format before
			// the root is attached to the document.
			sdPanel.PatternPart.PanelElement.ToXml(root, SerializationFormat.ExternalAPI);
			doc.AppendChild(root);

			return doc;
		}

		// Returns the inner XML of the "detail" root, so the caller gets its children without the
		// wrapper element.
		public string GetLayout()
		{
			#region Dynamic Layout
			XmlDocument document = GetAbstractXML();
			
			SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
			// Side effect: the panel's description property is set to Title every time the layout
			// is produced.
			sdPanel.SetPropertyValue("description", this.Title);

			// "//layout" matches layout elements at any depth, and each one is rebuilt
			// independently.
			foreach (XmlNode node in document.SelectNodes("//layout"))
			{
				UpdateLayoutContent(node);
			}

			return document.DocumentElement.InnerXml;
			#endregion
		}

		// Builds RootTable with two single-cell rows: the user region first, then the unused-items
		// section.
		private void UpdateLayoutContent(XmlNode layoutNode)
		{
			StringBuilder sb = new StringBuilder();

			#region Layout
			sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("RootTable")));
			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());

			XmlNode node = null;
			// Must run before the unused section: it copies the existing user region into sb and
			// hands that node (or null when there is none) to AppendUnusedControlsContent.
			AppendDynamicLayoutContent(sb, layoutNode, out node);

			sb.Append(SDLayoutHelper.EndTableCell());
			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());

			AppendUnusedControlsContent(sb, node);

			sb.Append(SDLayoutHelper.EndTableCell());
			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.EndTable());

			// Replacing InnerXml discards the element's previous children; the original user
			// region survives only because its OuterXml was already copied into sb.
			layoutNode.InnerXml = sb.ToString();
			#endregion
		}

		private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
		{
			// The unused-items table is built with InvisibleModeEnum.CollapseSpace and holds a
			// single row.
			sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("UnusedItemsSection"), null, true, InvisibleModeEnum.CollapseSpace, true, null));
			sb.Append(SDLayoutHelper.BeginTableRow());

			// Only children implementing IDynamicLayoutDefinitionNode contribute, and each gets
			// the user-region node found earlier, which is null when the layout had none.
			foreach (IDynamicLayoutDefinitionNode n in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
				n.AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);

			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.EndTable());
		}

#region UserRegion

		public string UserRegionXpathSearchExpression
		{			
			// The ".//" prefix searches descendants of the node the expression is run against,
			// e.g. .//table[@controlName="X"] when the UserRegion control name is X.
			get { return string.Format(".//table[@controlName=\"{0}\"]", this.GetControlNameFromId("UserRegion")); }
		}

		public string GridXpathSearchExpression
		{
			get { return string.Format(".//grid[@controlName=\"{0}\"]", this.GetControlNameFromId("Grid")); }
		}

		private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
		{
			// Looks for an existing user region table inside this layout element.
			node = layoutNode.SelectSingleNode(this.UserRegionXpathSearchExpression);

			if (node != null)
			{
				// Names are rewritten in place before OuterXml is copied, so the copied region
				// already carries designer names.
				UpdateLayoutNames(node);

				// A non-grid layout reuses the region as is; a grid layout reuses it only if the
				// Grid control is still inside, otherwise generation stops with
				// GridNotFoundInLayout.
				if (this.LayoutType != DynamicLayoutTypeEnum.Grid || node.SelectNodes(GridXpathSearchExpression).Count > 0)
				{
					sb.Append(node.OuterXml);
				}
				else
				{
					throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, this.GetControlNameFromId("Grid")));
				}
			}
			else
			{
				// With no existing region, an empty one is created; for a grid layout it holds a
				// grid wrapping GridInnerTable with one empty row.
				sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("UserRegion")));
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());

				if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
				{
					sb.Append(SDLayoutHelper.BeginGrid(this.GetControlNameFromId("Grid"), false, null, true, InvisibleModeEnum.CollapseSpace, true, null, ShowSelectorEnum.PlatformDefault, SelectionTypeEnum.PlatformDefault));
					sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("GridInnerTable")));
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
		#endregion

		// Maps names used in generation back to designer names: variables in data elements, table
		// control names (attribute tables, then action groups), action control names and textblock
		// control names.
		private void UpdateLayoutNames(XmlNode layoutNode)
		{
			LayoutDefinitionUIElementsNode definitionNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			if (definitionNode != null)
			{
				//Replace Variables Names
				List<string> lastGeneratedVariables = base.LastGeneratedVariables();
				// A path starting with "//" is evaluated from the document root, so data elements
				// anywhere in the owning document are visited, not only those under layoutNode.
				foreach (XmlNode varNode in layoutNode.SelectNodes("//data"))
				{
					// Strips the "&" prefix before comparing; e.g. "&Name1" becomes "Name1", and
					// only names found in the last generated variables are remapped.
					string newValue = varNode.Attributes["attribute"].Value.Replace("&", "");
					if (lastGeneratedVariables.Contains(newValue))
					{
						foreach (LayoutDefinitionVariableNode vNode in this.SelectElements<LayoutDefinitionVariableNode>("//Variable"))
						{
							if( newValue == vNode.GetVariableNameUsedInGenerationFromId( "Variable" ) )
							{
								// The first variable node whose generation name matches wins, and
								// the "&" prefix is restored on the designer name.
								varNode.Attributes["attribute"].Value = "&" + vNode.GetVariableNameFromId("Variable");
								break;
							}
						}						
					}					
				}

				//Replace Control Names
				foreach (XmlNode tableNode in layoutNode.SelectNodes("//table"))
				{
					// Tables without a controlName attribute are left untouched.
					if ((tableNode.Attributes["controlName"] != null) && (tableNode.Attributes["controlName"].Value != null))
					{
						string controlName = tableNode.Attributes["controlName"].Value;

						// Action groups are tried only when no attribute table matched; both
						// lookups use the "AttributesTable" control id.
						bool controlNameUsedInGeneration = false;
						//First try with attributes
						foreach (LayoutDefinitionAttributesNode atts in definitionNode.GetChildrenByType<LayoutDefinitionAttributesNode>())
						{
							if (atts.GetControlNameUsedInGenerationFromId("AttributesTable") == controlName)
							{
								tableNode.Attributes["controlName"].Value = atts.GetControlNameFromId("AttributesTable");
								controlNameUsedInGeneration = true;
								break;
							}
						}
						//if it is not an attribute table, try with an action group
						if (!controlNameUsedInGeneration)
						{
							foreach (LayoutDefinitionActionsNode actions in definitionNode.GetChildrenByType<LayoutDefinitionActionsNode>())
							{
								if (actions.GetControlNameUsedInGenerationFromId("AttributesTable") == controlName)
								{
									tableNode.Attributes["controlName"].Value = actions.GetControlNameFromId("AttributesTable");
									break;
								}
							}
						}
					}
				}
			}

			// Runs even when there is no UI elements child; the lookup inside repeats that check
			// for each action element.
			foreach (XmlNode actionNode in layoutNode.SelectNodes("//action"))
			{
				if ((actionNode.Attributes["controlName"] != null) && (actionNode.Attributes["controlName"].Value != null))
				{
					string controlName = actionNode.Attributes["controlName"].Value;					

					//Try to find an action
					{
						LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
						if (uiElementsNode != null)
						{
							// The first action whose generation name equals the element's
							// controlName supplies the replacement.
							foreach (LayoutDefinitionActionNode action in uiElementsNode.GetChildrenByType<LayoutDefinitionActionNode>())
							{
								if (action.GetControlNameUsedInGenerationFromId("Action") == controlName)
								{
									actionNode.Attributes["controlName"].Value = action.GetControlNameFromId("Action");
									break;
								}
							}
						}
					}
				}
			}

            // Same remapping for textblock elements, keyed by the "Textblock" control id.
            foreach (XmlNode textblockNode in layoutNode.SelectNodes("//textblock"))
            {
                if ((textblockNode.Attributes["controlName"] != null) && (textblockNode.Attributes["controlName"].Value != null))
                {
                    string controlName = textblockNode.Attributes["controlName"].Value;

                    //Try to find a textblock
                    {
                        LayoutDefinitionUIElementsNode uiElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
                        if (uiElementsNode != null)
                        {
                            foreach (LayoutDefinitionTextblockNode textblock in uiElementsNode.GetChildrenByType<LayoutDefinitionTextblockNode>())
                            {
                                if (textblock.GetControlNameUsedInGenerationFromId("Textblock") == controlName)
                                {
                                    textblockNode.Attributes["controlName"].Value = textblock.GetControlNameFromId("Textblock");
                                    break;
                                }
                            }
                        }
                    }
                }
            }
		}

		#region IVariablesGenenator implementation

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// This node contributes no form variables.
			return Enumerable.Empty<FormVariable>();
		}

		#endregion IVariablesGenenator implementation

		#region IMethodsGenerator implementation

		// Start, Refresh and ClientStart always get a comment template formatted with the method
		// type. Load gets one only for a Grid layout and null otherwise. Other ids go to the base
		// implementation.
		public override string GetMethod(MethodDefAttribute method)
		{
			string methodId = method.InternalId;
			if (methodId.Equals("Start"))
			{
				return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
			}
			else if (methodId.Equals("Load"))
			{
				if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
					return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
				else
					return null;
			}
            else if (methodId.Equals("Refresh"))
            {
                return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            }
            else if (methodId.Equals("ClientStart"))
            {
                return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
            }
			return base.GetMethod(method);
		}

		internal string GetStandardEventNameSourceFromId(string eventId)
		{
			// Parses the virtual events source into generated events keyed by method definition,
			// then returns the source of the one whose InternalId equals eventId, or null if none
			// matches.
			var events = this.GetEventsPartGeneratedEvents(CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source));
			MethodDefAttribute methodDef = events.Keys.FirstOrDefault(def => def.InternalId == eventId);
			if (methodDef == null)
				return null;

			return events[methodDef].Source;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No parameters are generated for any method.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// User-written parameters are never kept.
			return false;
		}

		// Returns the InternalName of every direct child of the UI elements node, in child order.
		public override List<string> GetCustomizableContentFields()
		{
			List<string> targetList = new List<string>();
			foreach (var item in this.GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				targetList.Add(item.InternalName);
			}
			return targetList;
		}
		#endregion

		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			// First event node whose MethodName matches, or null when none matches.
			return this.GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			// Yields an empty sequence when there is no events child.
			return this.GetChildByType<LayoutDefinitionEventsNode>()?.Children.OfType<LayoutDefinitionEventNode>() ?? Enumerable.Empty<LayoutDefinitionEventNode>();
		}

		public override int GetHelpPageId()
		{
			// Fixed help page id for this node.
			return 20787;
		}
	}
}
