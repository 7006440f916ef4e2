/*
 * Builds the layout XML for a panel from this designer node tree and supplies the related method
 * stubs and event lookups. GetLayout serializes the panel element, then rewrites every layout
 * element through UpdateLayoutContent. That method calls AppendDynamicLayoutContent to keep or
 * create the user region, and AppendUnusedControlsContent to let each UI element child add its
 * unused controls. When an existing user region is kept, UpdateLayoutNames maps names from the
 * last generation back to the current designer names. The methods share the Title and LayoutType
 * values and the LayoutDefinitionUIElementsNode child.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;
using System.Linq;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	/// <summary>
	/// The control ids declared here are the ones passed to GetControlNameFromId below, and the
	/// method ids are the ones matched in GetMethod.
	/// </summary>
	[ControlDef("Grid", ControlType_Enum.Person, ControlVisibilityType_Enum.Hidden, "Grid", true)]
	[ControlDef("GridInnerTable", ControlType_Enum.Person, ControlVisibilityType_Enum.Hidden, "GridInnerTable_{InternalName}", true)]
	[ControlDef("UnusedItemsSection", ControlType_Enum.Person, ControlVisibilityType_Enum.Hidden, "UnusedItemsSection", true)]
	[ControlDef("RootTable", ControlType_Enum.Person, ControlVisibilityType_Enum.Hidden, "RootTable_{InternalName}", true)]
	[ControlDef("UserRegion", ControlType_Enum.Person, ControlVisibilityType_Enum.Hidden, "UserRegion", true)]
	[MethodDef("Load", MethodType_Enum.Include, MethodVisibilityType_Enum.Public, "Load", true)]
	[MethodDef("Refresh", MethodType_Enum.Include, MethodVisibilityType_Enum.Public, "Refresh", true)]
	[MethodDef("Start", MethodType_Enum.Include, MethodVisibilityType_Enum.Public, "Start", true)]
	[MethodDef("ClientStart", MethodType_Enum.Include, MethodVisibilityType_Enum.Public, "ClientStart", true)]
	[NodeDefinition("SDPanelDesignerDynamicLayout", false, "LanviRa.Resources.Icons, SDDynamicLayout", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
	{
		/// <summary>
		/// Falls back to the base caption when Title is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Title))
				{
					return base.InternalCaption;
				}
				return Title;
			}
		}

		#region Layout Content Generation

		/// <summary>
		/// A property the base resolver cannot handle raises SDPanelDesignerException instead of
		/// returning false, so this override only ever returns true.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Fails validation when there is no LayoutDefinitionUIElementsNode child.
		/// AppendUnusedControlsContent and GetCustomizableContentFields use that child without a
		/// null check.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (GetChildByType<LayoutDefinitionUIElementsNode>() == null)
			{
				output.Add(new OutputError(Messages.LayoutDefinitionMustContainComponents));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Serializes the panel element with all properties into a "detail" element, which becomes
		/// the document element. The as cast assumes the owning KB object is an SDPanel.
		/// </summary>
		private XmlDocument GetAbstractXML()
		{
			SDPanel panelKB = this.FormDesignerPart.KBObject as SDPanel;
			XmlDocument doc = new XmlDocument();
			XmlElement layoutElement = (XmlElement)doc.CreateElement("detail");
			panelKB.PatternPart.PanelElement.ToXml(layoutElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.SerializeAll);
			doc.AppendChild(layoutElement);
			return doc;
		}

		public string GetLayout()
		{
			// The description is set from Title before any layout is rewritten. Every layout
			// element anywhere in the document is then updated in place.
			XmlDocument doc = GetAbstractXML();
			//Update description
			(this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);
			//Update each node
			foreach (XmlNode layoutNode in doc.SelectNodes("//layout"))
			{
				UpdateLayoutContent(layoutNode);
			}
			// Only the inner XML of the "detail" wrapper is returned, so the wrapper itself is not
			// part of the result.
			return doc.DocumentElement.InnerXml;
		}

		/// <summary>
		/// Replaces the whole content of the layout element with a one-column root table of two
		/// rows: the user region first, then the unused items section. Anything in the old layout
		/// outside the user region table is dropped. The user region node found by the first row is
		/// passed to the second row; it is null when the region was newly built.
		/// </summary>
		private void UpdateLayoutContent(XmlNode layoutNode)
		{
			StringBuilder sb = new StringBuilder();
			XmlNode node;
			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("RootTable"), null, null));
			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());
			AppendDynamicLayoutContent(sb, layoutNode, out node);
			sb.Append(SDLayoutHelper.EndTableCell());
			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());
			AppendUnusedControlsContent(sb, node);
			sb.Append(SDLayoutHelper.EndTableCell());
			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.EndTable());

			layoutNode.InnerXml = sb.ToString();
		}

		private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
		{
			// The unused items table uses the CollapseSpace invisible mode.
			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null, true, InvisibleModeEnum.CollapseSpace, true, null));
			sb.Append(SDLayoutHelper.BeginTableRow());
			// Only children implementing IDynamicLayoutDefinitionNode contribute, in child order.
			// Each appends its own content and may compare it against contentContainer.
			foreach (var itemNode in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
			{
				(itemNode as IDynamicLayoutDefinitionNode).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
			}

			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.EndTable());
		}

		public string UserRegionXpathSearchExpression
		{
			get
			{
				// The leading ".//" searches below the context node. The control name is quoted
				// with double quotes inside the expression.
				return string.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("UserRegion"));
			}
		}

		public string GridXpathSearchExpression
		{
			get
			{
				return string.Format(".//grid[@controlName=\"{0}\"]", GetControlNameFromId("Grid"));
			}
		}

		/// <summary>
		/// With no existing user region table, a new empty one is emitted. For a Grid layout it
		/// holds a grid whose inner table has a single empty row. Otherwise the existing region is
		/// renamed and copied as it stands.
		/// </summary>
		private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
		{
			node = layoutNode.SelectSingleNode(UserRegionXpathSearchExpression);

			if (node == null)
			{
				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UserRegion"), null, null));
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				if (LayoutType == DynamicLayoutTypeEnum.Grid)
				{
					sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), false, null, true, InvisibleModeEnum.CollapseSpace, true, null, ShowSelectorEnum.PlatformDefault, SelectionTypeEnum.PlatformDefault));
					sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("GridInnerTable"), null, null));
					sb.Append(SDLayoutHelper.BeginTableRow());
					sb.Append(SDLayoutHelper.EndTableRow());
					sb.Append(SDLayoutHelper.EndTable());
					sb.Append(SDLayoutHelper.EndGrid());
				}
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
				sb.Append(SDLayoutHelper.EndTable());
			}
			else
			{
				UpdateLayoutNames(node);
				// A kept user region in a Grid layout must still contain the Grid control, or
				// generation stops with an exception naming that control.
				if (LayoutType == DynamicLayoutTypeEnum.Grid && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new SDPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
				}
				sb.Append(node.OuterXml);
			}
		}

		/// <summary>
		/// Maps names produced by the last generation back to the names the designer currently
		/// uses, so a kept user region follows renames. Unmatched names are left unchanged. The
		/// "//" paths search the whole owner document, not only the given node.
		/// </summary>
		private void UpdateLayoutNames(XmlNode node)
		{
			LayoutDefinitionUIElementsNode layoutDefinitionUIElementsNode = GetChildByType<LayoutDefinitionUIElementsNode>();
			if (layoutDefinitionUIElementsNode == null)
				return;
			List<string> lastGeneratedVariables = LastGeneratedVariables();

			foreach (XmlNode layoutNode in node.SelectNodes("//data"))
			{
				if (layoutNode.Attributes["attribute"] != null && layoutNode.Attributes["attribute"].Value != null)
				{
					// Every "&" is removed before lookup. For example, "&Customer" becomes
					// "Customer", and if a Variable node generated "Customer", the value becomes
					// "&" plus that node's current variable name.
					string ctrlName = (string)layoutNode.Attributes["attribute"].Value.Replace("&", "");
					// Only variables listed by LastGeneratedVariables are rewritten, and the first
					// matching Variable node wins.
					if (lastGeneratedVariables.Contains(ctrlName))
					{
						foreach (LayoutDefinitionVariableNode layoutComponentsNode in SelectElements<LayoutDefinitionVariableNode>("//Variable"))
						{
							if (ctrlName == layoutComponentsNode.GetVariableNameUsedInGenerationFromId("Variable"))
							{
								layoutNode.Attributes["attribute"].Value = "&" + layoutComponentsNode.GetVariableNameFromId("Variable");
								break;
							}
						}
					}
				}
			}
			foreach (XmlNode layoutNode in node.SelectNodes("//table"))
			{
				if (layoutNode.Attributes["controlName"] != null && layoutNode.Attributes["controlName"].Value != null)
				{
					string ctrlName = (string)layoutNode.Attributes["controlName"].Value;
					bool visiableInDesigner = false;
					// Attribute groups are checked before action groups, and both use the
					// "AttributesTable" id. The first match wins, and action groups are skipped
					// once an attribute group has matched.
					foreach (LayoutDefinitionAttributesNode layoutComponentsNode in layoutDefinitionUIElementsNode.GetChildrenByType<LayoutDefinitionAttributesNode>())
					{
						if (layoutComponentsNode.GetControlNameUsedInGenerationFromId("AttributesTable") == ctrlName)
						{
							layoutNode.Attributes["controlName"].Value = layoutComponentsNode.GetControlNameFromId("AttributesTable");
							visiableInDesigner = true;
							break;
						}
					}
					if (!visiableInDesigner)
					{
						foreach (LayoutDefinitionActionsNode layoutComponentsNode in layoutDefinitionUIElementsNode.GetChildrenByType<LayoutDefinitionActionsNode>())
						{
							if (layoutComponentsNode.GetControlNameUsedInGenerationFromId("AttributesTable") == ctrlName)
							{
								layoutNode.Attributes["controlName"].Value = layoutComponentsNode.GetControlNameFromId("AttributesTable");
								break;
							}
						}
					}
				}
			}

			//ctrl names
			foreach (XmlNode layoutNode in node.SelectNodes("//action"))
			{
				if (layoutNode.Attributes["controlName"] != null && layoutNode.Attributes["controlName"].Value != null)
				{
					string ctrlName = (string)layoutNode.Attributes["controlName"].Value;
					foreach (LayoutDefinitionActionNode layoutComponentsNode in layoutDefinitionUIElementsNode.GetChildrenByType<LayoutDefinitionActionNode>())
					{
						if (layoutComponentsNode.GetControlNameUsedInGenerationFromId("Action") == ctrlName)
						{
							layoutNode.Attributes["controlName"].Value = layoutComponentsNode.GetControlNameFromId("Action");
							break;
						}
					}
				}
			}
			foreach (XmlNode layoutNode in node.SelectNodes("//textblock"))
			{
				if (layoutNode.Attributes["controlName"] != null && layoutNode.Attributes["controlName"].Value != null)
				{
					string ctrlName = (string)layoutNode.Attributes["controlName"].Value;
					foreach (LayoutDefinitionTextblockNode layoutComponentsNode in layoutDefinitionUIElementsNode.GetChildrenByType<LayoutDefinitionTextblockNode>())
					{
						if (layoutComponentsNode.GetControlNameUsedInGenerationFromId("Textblock") == ctrlName)
						{
							layoutNode.Attributes["controlName"].Value = layoutComponentsNode.GetControlNameFromId("Textblock");
							break;
						}
					}
				}
			}
		}
		#endregion


		#region IVariablesGenerator Members

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// This node contributes no variables.
			return Enumerable.Empty<FormVariable>();
		}

		#endregion

		#region ISDRootLayoutGenerator Members

		#region IMethodsGenerator Members

		/// <summary>
		/// Start, ClientStart and Refresh always get a placeholder comment. Load gets one only for
		/// a Grid layout and otherwise returns null. Any other method id is handled by the base
		/// class.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			string controlInternalMethodId = (string)method.InternalId;
			if (controlInternalMethodId == "Start" || controlInternalMethodId == "ClientStart" || controlInternalMethodId == "Refresh")
				return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
			if (controlInternalMethodId == "Load")
			{
				if (LayoutType == DynamicLayoutTypeEnum.Grid)
					return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
				return null;
			}
			return base.GetMethod(method);
		}

		/// <summary>
		/// Parses the virtual events part source into generated event definitions and returns the
		/// source code of the definition whose InternalId equals eventId, compared with ordinal
		/// string equality. Returns null when no definition matches.
		/// </summary>
		internal string GetStandardEventNameSourceFromId(string eventId)
		{
			//First we will get the Event Method Definition from the eventId
			var eventPart = this.FormDesignerPart.KBObject.Parts.Get<GarmeLin.WorkWithDevices.Parts.VirtualEventsPart>();

			var sourceLines = Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment.GetParsedEventLines(eventPart.Source);
			Dictionary<MethodDefAttribute, MethodCode> eventsDefinitions = GetEventsPartGeneratedEvents(sourceLines);

			MethodDefAttribute eventDef = eventsDefinitions.Keys.FirstOrDefault(def => (string)def.InternalId == eventId);

			//Now that we got the event method definition we search in the generated events list a custom user method from that.
			return eventDef != null
				? (string)eventsDefinitions[eventDef].Source
				: null;
		}
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No parameters are generated for any method.
			return null;
		}
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// User-edited parameters are never kept.
			return false;
		}

		/// <summary>
		/// Lists the internal names of all children of the UI elements node in child order. Unlike
		/// AppendUnusedControlsContent, it does not filter them by type.
		/// </summary>
		public override List<string> GetCustomizableContentFields()
		{
			List<string> contentFields = new List<string>();

			foreach (BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				contentFields.Add(node.InternalName);
			}

			return contentFields;
		}
		
		#endregion

		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{
			// Returns the first event node whose MethodName equals methodName, or null when none
			// does. The events child is used without a null check, unlike
			// GetLayoutDefinitionEventNodes.
			return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();

			// A missing events child yields an empty sequence instead of null.
			return eventsNode?.Children.OfType<LayoutDefinitionEventNode>() ?? Enumerable.Empty<LayoutDefinitionEventNode>();
		}
		#endregion

		public override int GetHelpPageId()
		{
			// Returns the same fixed help page id for every instance.
			return 20787;
		}
	}
}
