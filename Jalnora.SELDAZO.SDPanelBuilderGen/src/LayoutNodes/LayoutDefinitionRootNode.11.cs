/*
 * Builds the layout XML for a dynamic-layout panel from the panel's serialized pattern element,
 * and supplies the method stubs, variables and validation that the designer asks this root node
 * for. GetLayout serializes the element, then rewrites every layout element inside it with
 * UpdateLayoutContent. That method wraps the user region and an unused-items section in a root
 * table. The user region is either the existing one or a new, empty one. In an existing region,
 * UpdateLayoutNames first maps the control and variable names used at the last generation back to
 * their current names. Validation requires a UI elements child, and several methods below read
 * that child directly.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;
using MethodType = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using VisibilityMode = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;
using ControlType = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum;

#endregion

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	#region designer attributes
	// The control ids declared here are the ones later passed to GetControlNameFromId, and the
	// four method defs are the ones GetMethod answers with comment stubs.
	[NodeDefinition("SDPanelDesignerDynamicLayout",
			false,
			"LanviRa.Resources.Icons, SDDynamicLayout",
			typeof(Icons),
			CaptionProperties = "Title",
			InternalNameVisible = false)]
	[ControlDef("Grid", ControlType.Table, ControlVisibilityType_Enum.Invisible, "Grid", true)]
	[ControlDef("GridInnerTable", ControlType.Table, ControlVisibilityType_Enum.Invisible, "GridInnerTable_{InternalName}", true)]
	[ControlDef("UserRegion", ControlType.Table, ControlVisibilityType_Enum.Invisible, "UserRegion", true)]
	[ControlDef("RootTable", ControlType.Table, ControlVisibilityType_Enum.Invisible, "RootTable_{InternalName}", true)]
	[ControlDef("UnusedItemsSection", ControlType.Table, ControlVisibilityType_Enum.Invisible, "UnusedItemsSection", true)]
	[MethodDef("Load", MethodType.PrivateNonOverridable, VisibilityMode.Microsoft, "Load", true)]
	[MethodDef("Start", MethodType.PrivateNonOverridable, VisibilityMode.Microsoft, "Start", true)]
	[MethodDef("Refresh", MethodType.PrivateNonOverridable, VisibilityMode.Microsoft, "Refresh", true)]
	[MethodDef("ClientStart", MethodType.PrivateNonOverridable, VisibilityMode.Microsoft, "ClientStart", true)]
	#endregion

	internal class LayoutDefinitionRootNode : BaseDesignerDynamicLayoutRootNode, INodeGetDefaultValue, IVariablesGenerator, IMethodsGenerator, ISDRootLayoutGenerator
	{
		public override string InternalCaption => string.IsNullOrEmpty(Title) ? base.InternalCaption : Title;

		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// This override either returns true from the base resolver or throws, so callers never
			// get false from it.
			if (base.GetDefaultValue(propertyName, properties, out value))
				return true;

			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// This check matters because AppendUnusedControlsContent and
			// GetCustomizableContentFields use this child directly.
			if (GetChildByType<LayoutDefinitionUIElementsNode>() == null)
			{
				output.Add(new OutputError(Messages.LayoutDefinitionMustContainComponents));
				return false;
			}
			return true;
		}

		private XmlDocument GetAbstractXML()
		{
			// The panel's pattern element is serialized in internal format under a new "detail"
			// root, and GetLayout later returns only that root's inner XML.
			SDPanel panel = FormDesignerPart.KBObject as SDPanel;
			XmlDocument doc = new XmlDocument();
			XmlElement detailElement = (XmlElement)doc.CreateElement("detail");
			panel.PatternPart.PanelElement.ToXml(detailElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Internal);
			doc.AppendChild(detailElement);
			return doc;
		}

		public string GetLayout()
		{
			// Writing Title into the panel's "description" property is a side effect of every
			// GetLayout call.
			XmlDocument tempDoc = GetAbstractXML();
			((PropertiesObject)((FormDesignerPart.KBObject) as SDPanel)).SetPropertyValue("description", Title);

			// The XPath starts with "//", so it matches layout elements at any depth in the
			// document.
			foreach (XmlNode node in tempDoc.SelectNodes("//layout"))
			{
				UpdateLayoutContent(node);
			}
			return tempDoc.DocumentElement.InnerXml;
		}

		#region Layout Content

		/// <summary>
		/// Builds a root table with two rows: the user region, then the unused-items section.
		/// </summary>
		private void UpdateLayoutContent(XmlNode layoutNode)
		{
			var content = new StringBuilder();

			XmlNode dynamicNode = null;

			content.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("RootTable"), null, null));
			content.Append(SDLayoutHelper.BeginTableRow());
			content.Append(SDLayoutHelper.BeginTableCell());

			//Add Grid Region
			AppendDynamicLayoutContent(content, layoutNode, out dynamicNode);

			content.Append(SDLayoutHelper.EndTableCell());
			content.Append(SDLayoutHelper.EndTableRow());

			content.Append(SDLayoutHelper.BeginTableRow());
			content.Append(SDLayoutHelper.BeginTableCell());

			AppendUnusedControlsContent(content, dynamicNode);

			content.Append(SDLayoutHelper.EndTableCell());
			content.Append(SDLayoutHelper.EndTableRow());

			content.Append(SDLayoutHelper.EndTable());

			layoutNode.InnerXml = content.ToString();
		}

		private void AppendUnusedControlsContent(StringBuilder sb, XmlNode contentContainer)
		{
			// Every IDynamicLayoutDefinitionNode child appends its own content into this single
			// row. Each child receives the user region node, or null when no user region was
			// found.
			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UnusedItemsSection"), null, true, InvisibleModeEnum.CollapseSpace, true, null));
			sb.Append(SDLayoutHelper.BeginTableRow());
			foreach (var element in GetChildByType<LayoutDefinitionUIElementsNode>().Children.Where(node => node is IDynamicLayoutDefinitionNode))
			{
				((IDynamicLayoutDefinitionNode)element).AppendUnusedControlsAbtractLayoutContent(sb, contentContainer);
			}

			sb.Append(SDLayoutHelper.EndTableRow());
			sb.Append(SDLayoutHelper.EndTable());
		}

		public string UserRegionXpathSearchExpression => string.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("UserRegion"));
		public string GridXpathSearchExpression => string.Format(".//grid[@controlName=\"{0}\"]", GetControlNameFromId("Grid"));

		private void AppendDynamicLayoutContent(StringBuilder sb, XmlNode layoutNode, out XmlNode node)
		{
			// When an existing region is found, its names are updated in place before it is copied
			// verbatim, so the copy carries the current names.
			node = layoutNode.SelectSingleNode(UserRegionXpathSearchExpression);
			if (null != node)
			{
				UpdateLayoutNames(node);

				//Found UserLayout.
				DynamicLayoutTypeEnum type = LayoutType;
				// A GRID layout whose user region lacks the named grid is rejected with an
				// exception rather than generated without one.
				if (type == DynamicLayoutTypeEnum.GRID && node.SelectNodes(GridXpathSearchExpression).Count == 0)
				{
					throw new SDPanelDesignerException(string.Format(Messages.GridNotFoundInLayout, GetControlNameFromId("Grid")));
				}

				//Insert the user's content.
				sb.Append(node.OuterXml);
				return;
			}

			//Cannot find UserLayout.
			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("UserRegion"), null, null));
			sb.Append(SDLayoutHelper.BeginTableRow());
			sb.Append(SDLayoutHelper.BeginTableCell());

			if (LayoutType == DynamicLayoutTypeEnum.GRID)
			{
				sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), false, null, true, InvisibleModeEnum.CollapseSpace, true));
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

		/// <summary>
		/// Generation-time names that match no current node are left unchanged. The first matching
		/// node wins.
		/// </summary>
		private void UpdateLayoutNames(XmlNode node)
		{
			var root = GetChildByType<LayoutDefinitionUIElementsNode>();
			if (root != null)
			{
				var usedVariables = LastGeneratedVariables();

				// Because these XPath expressions begin with "//", they match elements across the
				// whole owning document, not only beneath node.
				foreach (XmlNode x in node.SelectNodes("//data"))
				{
					// For example, "&Var1" becomes "Var1". If that name is among the last
					// generated variables, the Variable node whose generation name is "Var1"
					// supplies the current name, which is written back with its "&" prefix.
					string id = x.Attributes["attribute"].Value.Replace("&","");
					if (usedVariables.Contains(id))
					{
						foreach (LayoutDefinitionVariableNode child in SelectElements("//Variable"))
						{
							if(id == child.GetVariableNameUsedInGenerationFromId("Variable"))
							{
								x.Attributes["attribute"].Value = "&" + child.GetVariableNameFromId("Variable");
								break;
							}
						}
					}
				}

				foreach (XmlNode x in node.SelectNodes("//table"))
				{
					if (x.Attributes["controlName"] != null && x.Attributes["controlName"].Value != null)
					{
						string id = x.Attributes["controlName"].Value;
						bool found = false;
						// Attributes nodes are searched first, and Actions nodes are searched only
						// when no Attributes node claimed the name. Both kinds use the
						// "AttributesTable" control id.
						foreach (LayoutDefinitionAttributesNode child in root.GetChildrenByType<LayoutDefinitionAttributesNode>())
						{
							if (id == child.GetControlNameUsedInGenerationFromId("AttributesTable"))
							{
								x.Attributes["controlName"].Value = child.GetControlNameFromId("AttributesTable");
								found = true;
								break;
							}
						}

						if (!found)
						{
							foreach (LayoutDefinitionActionsNode child in root.GetChildrenByType<LayoutDefinitionActionsNode>())
							{
								if (id == child.GetControlNameUsedInGenerationFromId("AttributesTable"))
								{
									x.Attributes["controlName"].Value = child.GetControlNameFromId("AttributesTable");
									break;
								}
							}
						}
					}
				}

				// Actions and textblocks follow the same mapping, each with its own control id.
				foreach (XmlNode x in node.SelectNodes("//action"))
				{
					if (x.Attributes["controlName"] != null && x.Attributes["controlName"].Value != null)
					{
						string id = x.Attributes["controlName"].Value;
						foreach (LayoutDefinitionActionNode child in root.GetChildrenByType<LayoutDefinitionActionNode>())
						{
							if (id == child.GetControlNameUsedInGenerationFromId("Action"))
							{
								x.Attributes["controlName"].Value = child.GetControlNameFromId("Action");
								break;
							}
						}
					}
				}

				foreach (XmlNode x in node.SelectNodes("//textblock"))
				{
					if (x.Attributes["controlName"] != null && x.Attributes["controlName"].Value != null)
					{
						string id = x.Attributes["controlName"].Value;
						foreach (LayoutDefinitionTextblockNode child in root.GetChildrenByType<LayoutDefinitionTextblockNode>())
						{
							if (id == child.GetControlNameUsedInGenerationFromId("Textblock"))
							{
								x.Attributes["controlName"].Value = child.GetControlNameFromId("Textblock");
								break;
							}
						}
					}
				}
			}
		}
		#endregion

		#region Methods

		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			// This node contributes no variables of its own.
			return Enumerable.Empty<FormVariable>();
		}

		public override string GetMethod(MethodDefAttribute method)
		{
			string m = method.InternalId;
			// Start, ClientStart and Refresh always return a comment stub that names the method
			// type.
			if (m == "Start" || m == "ClientStart" || m == "Refresh")
			{
				return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
			}
			else if (m == "Load")
			{
				// Load gets a stub only for GRID layouts; otherwise null is returned.
				if (DynamicLayoutTypeEnum.GRID == LayoutType)
				{
					return string.Format("// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete this comment", method.MethodType);
				}
				return null;
			}

			// Any other method id falls through to the base implementation.
			return base.GetMethod(method);
		}

		internal string GetStandardEventNameSourceFromId(string eventId)
		{
			// The virtual events source is parsed into code fragments and then grouped by method
			// def. The source returned is that of the first def whose InternalId equals eventId,
			// or null when none matches.
			BaseCollection<CodeFragment> methodCodeFragmentsList = CodeFragment.GetParsedEventLines(FormDesignerPart.KBObject.Parts.Get<VirtualEventsPart>().Source);
			var mondo = GetEventsPartGeneratedEvents(methodCodeFragmentsList);

			var hit = mondo.Keys.FirstOrDefault((MethodDefAttribute def) => def.InternalId == eventId);
			if (hit == null)
			{
				return null;
			}

			return mondo[hit].Source;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No parameters are supplied for any method.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			// User-written parameters are never kept.
			return false;
		}


		public override List<string> GetCustomizableContentFields()
		{
			List<string> l = new List<string>();
			// Returns one InternalName per direct child of the UI elements node, in child order.
			foreach (var node in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
			{
				l.Add(node.InternalName);
			}
			return l;
		}

		internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
		{ 
			// Returns the first event child with a matching MethodName, or null. Unlike
			// GetLayoutDefinitionEventNodes, this method reads the events node without checking
			// that it exists.
			return GetChildByType<LayoutDefinitionEventsNode>().Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && (n as LayoutDefinitionEventNode).MethodName == methodName) as LayoutDefinitionEventNode;
		}

		internal IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
		{
			var events = GetChildByType<LayoutDefinitionEventsNode>();
			// With no events node present, an empty sequence is returned instead of null.
			if (events == null)
				return Enumerable.Empty<LayoutDefinitionEventNode>();
			// The Where/Select query is deferred, so the children are read each time the result is
			// enumerated.
			return events.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
		}
		#endregion

		/// <summary>
		/// Specifies the Help File Page id.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20787;
		}
	}
}
