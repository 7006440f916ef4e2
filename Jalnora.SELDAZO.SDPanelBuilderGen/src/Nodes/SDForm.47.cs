/*
 * Builds the layout XML and the generated event code for a designer node that represents an
 * SDPanel. GetLayout serializes a separate template panel chosen by the LayoutObject property. It
 * then picks a size for each layout element and fills it in order: content rows from child
 * generators, on-demand filter dialogs, floating action buttons, toolbars and a search action,
 * followed by removal of the control definitions table and of empty rows; grid data is appended
 * after the layout XML. A cached copy of the edited panel's own layouts is cleared at the start
 * and end of GetLayout and rebuilt lazily by GetCurrentLayoutFromXML, so lookups within one
 * generation share one snapshot. The event generators emit Start, ClientStart and Refresh code
 * that splices in source from LayoutContent nodes, and GetVariables declares only the variables
 * that the present grids and conditional-confirm actions need.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Drawing;
using System.Xml.XPath;
using System.Text;

using LanviRa.Utils;

using Artech.Architecture.Common.Objects;
using GarmeLin.WorkWithDevices;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using System.Xml.Serialization;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Variables;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.WebPanelToSDPanel;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Packages.Patterns.Objects;



namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NotVisible, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NotVisible, "ConfirmMessage", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.NotVisible, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.NotVisible, "ActivityListItem", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.NotVisible, "TableConditionalConfirm", true)]

	#region User defined methods definitions
	[MethodDef("Start", MethodType_Enum.EmbeddedCode, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.EmbeddedCode, MethodVisibilityType_Enum.Private, "ClientStart", false)]
	[MethodDef("UserRefresh", MethodType_Enum.UserRule, MethodVisibilityType_Enum.Protected, "'U_Refresh'", false)]
	[MethodDef("UserStart", MethodType_Enum.UserRule, MethodVisibilityType_Enum.Protected, "'U_Start'", false)]
	[MethodDef("Refresh", MethodType_Enum.EmbeddedCode, MethodVisibilityType_Enum.Private, "Refresh", false)]
	#endregion

	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("SearchField", VariableVisibilityType_Enum.NotVisible, "SearchField", true)]
	[VariableDef("count", VariableVisibilityType_Enum.NotVisible, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.NotVisible, "OrderedBy", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.NotVisible, "SearchText", true)]
	[VariableDef("start", VariableVisibilityType_Enum.NotVisible, "start", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.NotVisible, "ConfirmResponse", true)]
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		#region Node definition
		// Falls back to the base caption when Title is null or empty, so an untitled panel still
		// shows a name.
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty(Title) ? base.InternalCaption : Title;
			}
		}
		// Besides the caption, Title is written into the panel's description property each time
		// GetLayout runs.
		[NodePropertyDefinition()]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}
		// The SDPanel whose layout serves as the template for generation; when it is unset,
		// GetDefaultValue supplies the one stored in the designer settings.
		[KBObjectReferenceSettings(typeof(GarmeLin.WorkWithDevices.Objects.SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}
		// Only LayoutObject has a default, read from the SDPanelDesignerSettings of the designer
		// part; any other property name throws, so a new property that uses the resolver attribute
		// needs its own branch here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = ((SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).LayoutObject;
				return true;
			}
			else
				throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		#endregion

		#region IGetCommands Members

		// Lazily yields the six grid and attribute commands, always in this order.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		#endregion

		#region ISDLayout Generation

		public string GetLayout()
		{
			// Dropping the cache first makes any GetCurrentLayoutFromXML call during this run
			// reload the panel's current layouts instead of reusing a copy from an earlier
			// generation.
			ClearCurrentLayoutCache();

			XmlDocument layoutXml = GetLayoutObjectXML(this.FormDesignerPart.Model);
			GarmeLin.WorkWithDevices.Objects.SDPanel webPanel = this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
			webPanel.SetPropertyValue("description", this.Title);

			// Each layout element is sized and rewritten in place inside layoutXml, so the later
			// InnerXml read sees every change.
			foreach (XmlNode layoutNode in layoutXml.SelectNodes("//layout"))
			{
				Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s = GetLayoutSizeFromLayout(layoutNode);
				UpdateLayoutContent(layoutNode, s);
			}

			StringBuilder sb = new StringBuilder();
			// InnerXml drops the "detail" wrapper built by GetLayoutObjectXML and keeps only the
			// layout elements; each grid's data follows them in grid order.
			sb.Append(layoutXml.DocumentElement.InnerXml);
			foreach (BaseGridNode grid in this.GetGridNodes())
			{
				grid.AppendGridData(sb);
			}
			// Cleared again so the snapshot is not held between generations.
			ClearCurrentLayoutCache();
			return sb.ToString();
		}

		// An explicit formClass on the layout's table takes precedence; otherwise the platform
		// size is taken one step down. For example, a platform size of Large yields Medium and
		// Medium yields Small, while Small, ExtraSmall or any other value yields ExtraSmall.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			// Only a direct child table is read; a missing formClass gives null, which matches no
			// case and falls through to the platform size.
			XmlAttribute formClassAttribute = layoutNode.SelectSingleNode("table").Attributes["formClass"];
			string xmlString = formClassAttribute != null ? formClassAttribute.Value : null;
			switch (xmlString)
			{
				case "Large":
					return LayoutSize.Large;
				case "Small":
					return LayoutSize.Small;
				case "Medium":
					return LayoutSize.Medium;
				case "ExtraSmall":
					return LayoutSize.ExtraSmall;
			}

			//Si no tiene la clase configurada tomo el panel layout por defecto y agarro el size para devolver
			xmlString = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
			switch (xmlString)
			{
				case "Large":						
					return LayoutSize.Medium;
				case "Small":						
					return LayoutSize.ExtraSmall;
				case "Medium":						
					return LayoutSize.Small;
				case "ExtraSmall":
				default:
					break;
			}
			return LayoutSize.ExtraSmall; 
		}

		// Order matters: dialogs and the search action look for tables and action bars that
		// earlier steps may have added, and empty rows are cleaned up last so that rows emptied by
		// the earlier removals are dropped too.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		// Each Filters node shown on demand contributes rows that are appended after the existing
		// rows of the MainContainer table; a template without that table stops generation with an
		// error.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression tableNodeXPathExpression = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			XmlNode originalDialogTableRow = (XmlNode)layoutRoot.SelectSingleNode(tableNodeXPathExpression.Expression);
			if (originalDialogTableRow == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);

			foreach (FiltersNode dialogNodeDefinition in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument newDialogTableRowDoc = new XmlDocument();
				newDialogTableRowDoc.LoadXml(dialogNodeDefinition.GetLayout(s, layoutRoot));

				// The node must be imported into the target document before its children can be
				// appended there.
				XmlNode importedNode = originalDialogTableRow.OwnerDocument.ImportNode(newDialogTableRowDoc.DocumentElement, true);

				// AppendChild moves a node out of importedNode, so repeatedly taking FirstChild
				// transfers every child in order, and the imported wrapper itself is discarded.
				while (importedNode.FirstChild != null)
					originalDialogTableRow.AppendChild(importedNode.FirstChild);
			}
		}

		// Only Actions nodes rendered as Toolbar become action bars, each appended as a new child
		// of the layout element in child order; the search action is added afterwards.
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			foreach (ActionsNode toolbarDefinition in GetChildrenByType<ActionsNode>().Where(a => ((ActionsNode)a).Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string newToolbarXml = toolbarDefinition.GetLayout(s, layoutRoot);
				XmlDocument newToolbarDoc = new XmlDocument();
				newToolbarDoc.LoadXml(newToolbarXml);

				XmlNode importedNode = layoutRoot.OwnerDocument.ImportNode(newToolbarDoc.DocumentElement, true);

				layoutRoot.AppendChild(importedNode);
			}

			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid that needs a search action contributes a button, so each layout
			// gets at most one search action.
			BaseGridNode grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (grid != null)
			{
				// Takes the first actionBar under the layout in document order, which may be a
				// toolbar just appended by GenerateActionBars; an empty one is created when none
				// exists.
				XmlNode toolbarActionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
				if (toolbarActionBar == null)
				{
					toolbarActionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(toolbarActionBar);
				}

				XmlDocument newSearchActionDoc = new XmlDocument();
				newSearchActionDoc.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));

				XmlNode importedNode = layoutRoot.OwnerDocument.ImportNode(newSearchActionDoc.DocumentElement, true);

				toolbarActionBar.AppendChild(importedNode);
			}
		}

		// A row is removed when its only descendants are rows, cells and tables and none of those
		// tables has a controlName; a row with any other element, or with a named table such as an
		// empty FloatingActionsTable, is kept.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			// Rows are collected first and removed afterwards, so the node list being walked is
			// not changed during iteration.
			List<XmlNode> rowsToDelete = new List<XmlNode>();
			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count == 0)
				{
					List<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
					if (tables.Count == 0 || tables.All(table => table.Attributes["controlName"] == null))
					{
						rowsToDelete.Add(row);
					}
				}
			}

			rowsToDelete.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// Rebuilds the ContentTable: every direct child that implements ISDLayoutGenerator and
		// returns non-empty XML gets its own row and cell, in child order, while children without
		// layout add no row.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression tableNodeXPathExpression = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			XmlNode nodeToReplace = (XmlNode)layoutRoot.SelectSingleNode(tableNodeXPathExpression.Expression);
			if (nodeToReplace == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);

			StringBuilder sb = new StringBuilder();

			foreach (BaseDesignerNode node in this.Children)
			{
				if (!(node is ISDLayoutGenerator))
					continue;

				string nodeString = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot);
				if (string.IsNullOrEmpty(nodeString))
					continue;

				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(nodeString);
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
			}

			// Assigning InnerXml discards whatever the template's ContentTable held and keeps the
			// table element and its attributes.
			nodeToReplace.InnerXml = sb.ToString();
			SDLayoutHelper.FixRowHeightProperties(nodeToReplace);
			// Runs after FixRowHeightProperties, so any rowHeight left on a row that holds a grid
			// or an embedded page is replaced with 100%.
			UpdateRowStylePropertyForFullScreenItems(nodeToReplace);
			this.ReplaceNode(tableNodeXPathExpression, nodeToReplace, layoutRoot);
		}

		// When the settings generate level-1 actions in the layout, the floating table is removed
		// and nothing else happens; otherwise each Level1 action not included in a toolbar becomes
		// one row of the FloatingActionsTable.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			SDPanelDesignerSettings panelSettings = (SDPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			XmlNode floatingTableRow = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
			if (panelSettings.GenerateLevel1ActionsInLayout)
			{
				if (floatingTableRow != null)
					floatingTableRow.ParentNode.RemoveChild(floatingTableRow);
				return;
			}

			foreach (ActionNode fab in this.SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				if (!fab.IsIncludedInToolbar())
				{
					sb.Append(SDLayoutHelper.BeginTableRow());
					sb.Append(SDLayoutHelper.BeginTableCell());
					sb.Append(fab.GetLayoutForButtonAction(layoutRoot));
					sb.Append(SDLayoutHelper.EndTableCell());
					sb.Append(SDLayoutHelper.EndTableRow());
				}
			}

			// When the template has no FloatingActionsTable, the collected rows are not used.
			if (floatingTableRow != null)
				floatingTableRow.InnerXml = sb.ToString();
		}

		// A template without the definitions table is left unchanged.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			//Removemos la parte del layout que declara los componentes que fueron declarados
			XmlNode declaredVarsTableRow = (XmlNode)((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (declaredVarsTableRow != null)
				declaredVarsTableRow.ParentNode.RemoveChild(declaredVarsTableRow);
		}

		/// <summary>
		/// Updates the Row's rowHeight property for all items based on whether the row contains a grid
		/// or an embedded page.
		/// This way, grids and embedded pages will be added with a 100% height so that Gateway will 
		/// calculate its internal height and ensure a proper scroll and mobile experience.
		/// </summary>
		/// <param name="node"></param>
		/// <returns>True if the node inside the row contains a grid or an embedded page</returns>
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// Each name gets an "&" prefix to match the form used in a data element's attribute
			// value; for example, an embedded page whose variable name is Page1 matches
			// attribute="&Page1".
			return this.SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// Recursive: grid elements and data elements bound to an embedded-page variable count as
		// full-screen, tables set rowHeight on their direct children, and any other element
		// returns the OR of its children's results.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			if (node.Name == "grid")
			{
				return true;
			}
			else if (node.Name == "data"
				&& node.Attributes != null 
				&& node.Attributes["attribute"] != null 
				&& embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}
			else if(node.Name == "table")
			{
				// Example: a table with two rows, the first holding a grid and the second a label
				// with no rowHeight, gives the first row "100%" and the second "pd", and the table
				// returns true to its caller.
				bool[] rowsContainsGrid = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode childNode = node.ChildNodes.Item(i);
					rowsContainsGrid[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
					if (childNode.Attributes["rowHeight"] == null || rowsContainsGrid[i])
					{
						// XmlAttributeCollection.Append replaces an existing attribute of the same
						// name, so this adds a missing rowHeight and overrides an existing one on
						// full-screen rows; other rows that already have a rowHeight keep it.
						childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
						childNode.Attributes["rowHeight"].Value = rowsContainsGrid[i] ? "100%" : "pd";
					}
				}
				return rowsContainsGrid.Any(b => b);
			}
			else
			{
				bool result = false;
				foreach (XmlNode childNode in node.ChildNodes)
				{
					result |= UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
				}
				return result;
			}
		}

		// Serializes the template panel's pattern panel element under a new "detail" root; a
		// missing reference and a reference that does not resolve to an SDPanel raise the same
		// error.
		private XmlDocument GetLayoutObjectXML(Jalnora.Architecture.Common.Objects.KBModel kBModel)
		{
			KBObjectReference layoutReference = this.LayoutObject;
			if (layoutReference == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			GarmeLin.WorkWithDevices.Objects.SDPanel layout = layoutReference.GetKBObject(kBModel) as GarmeLin.WorkWithDevices.Objects.SDPanel;
			if (layout == null)
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);

			XmlDocument layoutXml = new XmlDocument();
			XmlElement platformElement = (XmlElement)layoutXml.CreateElement("detail");
			layout.PatternPart.PanelElement.ToXml(platformElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.XmlChunk);
			layoutXml.AppendChild(platformElement);
			return layoutXml;
		}

		// Snapshot of the edited panel's own layouts, unlike the template read by
		// GetLayoutObjectXML; null means it is not loaded yet.
		private XmlDocument currentLayouts;

		private void ClearCurrentLayoutCache()
		{
			//No liso la variable y la cargo directo para evitar que otro thread 
			//justo quiera entrar en el medio y me de el resultado erroneo
			//Hacemos que cada llamada a este metodo implique limpiar y regenerar todo el cache
			currentLayouts = null;
		}

		// The outer null test skips the lock once the snapshot is loaded, and the inner test stops
		// a thread that waited on the lock from building it again; the document is assigned only
		// after it has been fully built.
		private void LoadCurrentLayouts()
		{
			if (currentLayouts == null)
			{
				lock (this) // asi solo uno puede generarlo, asi lo aprovechan todos
				{
					if (currentLayouts == null)
					{
						GarmeLin.WorkWithDevices.Objects.SDPanel webPanel = this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
						XmlDocument layoutXml = new XmlDocument();
						XmlElement platformElement = (XmlElement)layoutXml.CreateElement("detail");
						webPanel.PatternPart.PanelElement.ToXml(platformElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.XmlChunk);
						layoutXml.AppendChild(platformElement);
						currentLayouts = layoutXml;
					}
				}
			}
		}


		// Returns the first current layout whose Platform and Orientation attributes equal those
		// of layoutToFind, where an attribute missing on both sides counts as equal; returns null
		// when nothing matches.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();

			string planformKey = layoutToFind.Attributes["Platform"] != null ? (string)layoutToFind.Attributes["Platform"].Value : null;
			string orientationKey = layoutToFind.Attributes["Orientation"] != null ? (string)layoutToFind.Attributes["Orientation"].Value : null;

			foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
			{
				string platform = layout.Attributes["Platform"] != null ? (string)layout.Attributes["Platform"].Value : null;
				string orientation = layout.Attributes["Orientation"] != null ? (string)layout.Attributes["Orientation"].Value : null;
				if (platform == planformKey && orientation == orientationKey)
				{
					return layout;
				}
			}
			return null;
		}

		#endregion

		#region User Defined Methods

		// Produces a single Composite block: layout code with its Composite markers removed, then
		// empty user section markers, then EndComposite.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");
			AppendDynamicLayoutStandardCode(sb, "ClientStart", true); 
			UserMethodGeneratorHelper userSectionHelper = new UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(userSectionHelper.GetUserSectionStart());
			sb.AppendLine(userSectionHelper.GetUserSectionEnd());
			sb.AppendLine("EndComposite");
			return sb.ToString();
		}

		// Produces no code; Start ends with a Do of this event.
		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			return string.Empty;
		}

		// Produces no code; Refresh ends with a Do of this event.
		[BaseDesignerNodeMethodImplementer("UserRefresh")]
		public string GenerateUserRefreshEvent()
		{
			return string.Empty;
		}

		// Layout-inherited code comes first, then the user section markers, then a Do of the
		// UserRefresh event, so user logic runs after the generated code.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Refresh", false);

			UserMethodGeneratorHelper userSectionHelper = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(userSectionHelper.GetUserSectionStart());
			sb.AppendLine(userSectionHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));
			return sb.ToString();
		}

		// Same layout as Refresh, but ends with a Do of the UserStart event.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Start", false);

			UserMethodGeneratorHelper userSectionHelper = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(userSectionHelper.GetUserSectionStart());
			sb.AppendLine(userSectionHelper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));
			return sb.ToString();
		}

		public System.String GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// For each LayoutContentNode found, appends its standard source for eventId between start
		// and end comment lines that name its dynamic layout; sources that are null, empty or
		// whitespace only are skipped.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (BaseDesignerNode node in this.SelectElements(".//LayoutContent"))
			{
				if (!(node is LayoutContentNode))
					continue;

				LayoutContentNode layoutNode = node as LayoutContentNode;

				string sourceCode = layoutNode.GetStandardMethodSource(eventId);
				if (removeCompositeMarker && !string.IsNullOrEmpty(sourceCode))
				{
					//Hack Alert:
					//Removemos las marcas de EndComposite del codigo
					//De esta manera, antes de toda la inyeccion de codigo de las plantillas del layout
					//no estamos cerrando ningun bloque para el procesador de Composite
					sourceCode = Regex.Replace(sourceCode, "EndComposite", "", RegexOptions.IgnoreCase);
					// Order matters: removing EndComposite first removes it whole, while removing
					// Composite first would leave a stray "End" for each EndComposite.
					sourceCode = Regex.Replace(sourceCode, "Composite", "", RegexOptions.IgnoreCase);
				}
				if (string.IsNullOrEmpty(sourceCode) || string.IsNullOrEmpty(sourceCode.Trim()))
					continue;

				sb.AppendLine();
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				sb.AppendLine(sourceCode);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
			}
		}

		#endregion

		#region IVariableGenerator Members

		// A lazy iterator: ActivityList and ActivityListItem are always yielded, and the other
		// variables only when a grid or an action needs them.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			#region ActVar
			{
				Variable var = new Variable(varPart);
				DataType.ParseInto(varPart.Model, "K2BActivityList", var);
				yield return new FormVariable(var, "ActivityList");
			}
			#endregion
			#region ActItemVar
			{
				Variable var = new Variable(varPart);
				DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", var);
				yield return new FormVariable(var, "ActivityListItem");
			}
			#endregion
			IEnumerable<BaseGridNode> grids = this.GetGridNodes();
			// The numeric paging variables start and count, each of length 10, are declared when
			// any grid needs paging.
			if (grids.Any(grid => grid.RequiresPagingVariables()))
			{
				#region Start
				{
					var startVariable = new Variable(varPart);
					startVariable.Type = eDBType.NUMERIC;
					startVariable.Length = 10;
					yield return new FormVariable(startVariable, "start");
				}
				#endregion
				#region Count
				{
					Variable countVariable = new Variable(varPart);
					countVariable.Type = eDBType.NUMERIC;
					countVariable.Length = 10;
					yield return new FormVariable(countVariable, "count");
				}
				#endregion
			}
			// SearchText, a varchar of length 1000, and the numeric SearchField are declared when
			// any grid needs search variables.
			if (grids.Any(grid => grid.RequiresSearchVariables()))
			{
				#region SearchText
				{
					var SearchTextVariable = new Variable(varPart);
					SearchTextVariable.Type = eDBType.VARCHAR;
					SearchTextVariable.Length = 1000;
					yield return new FormVariable(SearchTextVariable, "SearchText");
				}
				#endregion
				#region SearchField
				{
					Variable searchFieldVariable = new Variable(varPart);
					searchFieldVariable.Type = eDBType.NUMERIC;
					searchFieldVariable.Length = 10;
					yield return new FormVariable(searchFieldVariable, "SearchField");
				}
				#endregion
			}
			#region Condicionales
			// The three confirmation variables are declared only when some Action has Confirm set
			// to Conditional.
			if (this.ContainsConfirmActions())
			{
				#region Var1
				{
					Variable var = new Variable(varPart);
					var.Type = eDBType.VARCHAR;
					var.Length = 100;
					yield return new FormVariable(var, "ConfirmMessage");
				}
				#endregion
				#region Var2
				{
					Variable var = new Variable(varPart);
					var.Type = eDBType.Boolean;
					yield return new FormVariable(var, "ConfirmationRequired");
				}
				#endregion
				#region Var3
				{
					Variable var = new Variable(varPart);
					var.Type = eDBType.Boolean;
					yield return new FormVariable(var, "ConfirmResponse");
				}
				#endregion
			}
			#endregion
		}
		#endregion

		private bool ContainsConfirmActions()
		{
			return !this.SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty<BaseDesignerNode>();
		}

		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Both FreeStyleGrid and LayoutGrid elements count as grids for paging, searching,
			// search buttons and grid data.
			return this.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		#region helpers

		public override int GetHelpPageId()
		{
			return 20913;
		}

		#endregion

		#region Statics

		// The expression must match a node that has a parent under webPanelDocument; the arguments
		// are typed object and cast, so an argument of the wrong type fails at its cast.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToReplace = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
		}

		// Typed counterpart of the static overload; the expression must match a node that has a
		// parent under xmlNode.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}

		#endregion

	}
}
