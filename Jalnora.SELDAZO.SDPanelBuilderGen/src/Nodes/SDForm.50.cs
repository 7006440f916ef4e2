/*
 * Builds the design-time layout and the event code of an SD panel from its node tree. GetLayout
 * serializes the panel named by LayoutObject to XML and picks a LayoutSize for each layout
 * element. UpdateLayoutContent then fills the content table from child generators, adds on-demand
 * filter dialogs, floating Level1 buttons and toolbar action bars, removes the control-definitions
 * table and prunes empty rows; grid data is appended to the result afterwards. The event
 * generators emit Start, Refresh and ClientStart source, splicing in code from LayoutContent nodes
 * around user-section markers. GetVariables yields confirm, search and paging variables only when
 * the tree needs them, and the currentLayouts field caches the panel's own layouts for
 * GetCurrentLayoutFromXML.
 */
using Artech.Architecture.Common.Objects;
using Artech.Core.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Execution;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Cache;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Execution;
using Jalnora.SELDAZO.SDPanelBuilderGen.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using GarmeLin.WorkWithDevices.Objects;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Start", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Instance | Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Procedure, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "Start", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ClientStart", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Instance | Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Procedure, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "ClientStart", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Refresh", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Instance | Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Procedure, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Public, "Refresh", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableConditionalConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Web, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AlwaysVisible, "TableConditionalConfirm", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AlwaysVisible, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SearchField", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AlwaysVisible, "SearchField", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AlwaysVisible, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmResponse", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AlwaysVisible, "ConfirmResponse", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SearchText", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AlwaysVisible, "SearchText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("start", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AlwaysVisible, "start", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("UserStart", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "'U_Start'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("UserRefresh", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.Event, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.Private, "'U_Refresh'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AlwaysVisible, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("count", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AlwaysVisible, "count", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AlwaysVisible, "ActivityList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("OrderBy", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.AlwaysVisible, "OrderedBy", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	public class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		/// <summary>
		/// Shows Title when it is non-empty and otherwise falls back to the base caption, so an
		/// empty or null Title never yields a blank caption.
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
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[System.ComponentModel.DefaultValue("")]
		public string Title
		{
			get
			{
				return base.GetPropertyValue<string>("Title");
			}
			set
			{
				this.SetPropertyValue("Title", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(SDPanel))]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference LayoutObject
		{
			get
			{
				return base.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("LayoutObject");
			}
			set
			{
				this.SetPropertyValue("LayoutObject", value);
			}
		}
		#region INodeGetDefaultValue
		/// <summary>
		/// Only LayoutObject gets a default, read from the SDPanelDesignerSettings of the designer
		/// part; any other property name throws SDPanelDesignerException with the name and this
		/// node's path.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		#endregion
		#region IGetCommands Members

		/// <summary>
		/// An iterator, so each enumeration creates six new command instances in this fixed order:
		/// grid then attributes, from SDT, transaction and data provider.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromSDT();

			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddAttributesFromTransaction();

			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddAttributesFromDataProvider();

		}
		#endregion
		#region ISDRootLayoutGenerator Members

		/// <summary>
		/// Layouts are edited in an XmlDocument built from the LayoutObject panel, not from this
		/// panel itself. The panel's description is set to Title before generation. The returned
		/// string is the inner XML of the "detail" wrapper, so the wrapper itself is dropped,
		/// followed by whatever each grid appends.
		/// </summary>
		public string GetLayout()
		{
			// The cache is cleared before and after generation, so GetCurrentLayoutFromXML reads
			// the panel's current layouts during this run and never reuses data from an earlier
			// one. The field belongs to this instance, so other SDForm instances do not share it.
			ClearCurrentLayoutCache();
			// Throws SDPanelDesignerException when LayoutObject is unset or does not resolve to an
			// SDPanel in the model.
			XmlDocument layoutRoot = GetLayoutObjectXML(this.FormDesignerPart.Model);
			(FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);

			// Every layout element in the document is processed, each with the size worked out
			// from its own table and platform settings.
			foreach (XmlNode oCurrentLayout in layoutRoot.SelectNodes("//layout"))
			{
				LayoutSize currentLayout = GetLayoutSizeFromLayout(oCurrentLayout);
				this.UpdateLayoutContent(oCurrentLayout, currentLayout);
			}

			StringBuilder rowSingleLineGridsChildNodes = new StringBuilder();
			rowSingleLineGridsChildNodes.Append(layoutRoot.DocumentElement.InnerXml);
			foreach (BaseGridNode grid in GetGridNodes())
			{
				grid.AppendGridData(rowSingleLineGridsChildNodes);
			}
			ClearCurrentLayoutCache();

			return rowSingleLineGridsChildNodes.ToString();
		}

		/// <summary>
		/// A formClass of Small, Medium, Large or ExtraSmall on the layout's table maps directly.
		/// Otherwise the responsive size from the platform settings maps one step down: "Small" to
		/// ExtraSmall, "Medium" to Small, "Large" to Medium. Any other value gives ExtraSmall.
		/// </summary>
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			//platform layouts
			var formClass = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
			switch (formClass)
			{
				case "Small":
					return LayoutSize.Small;
				case "Medium":
					return LayoutSize.Medium;
				case "Large":
					return LayoutSize.Large;
				case "ExtraSmall":
					return LayoutSize.ExtraSmall;
			}
			//responsive
			var size = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
			switch (size)
			{
				case "Small":
					return LayoutSize.ExtraSmall;
				case "Medium":
					return LayoutSize.Small;
				case "Large":
					return LayoutSize.Medium;
			}
			return LayoutSize.ExtraSmall;
		}

		/// <summary>
		/// Generation functions
		/// </summary>
		/// <param name="layoutRoot"></param>
		/// <param name="s"></param>
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			// Order matters: the content table is filled first and dialogs, floating buttons and
			// action bars are added after it; control definitions are removed only after every
			// generator has been handed layoutRoot, and empty rows are pruned last so rows left
			// empty by the earlier steps are caught too.
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);

			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}
		#region Dialogs
		/// <summary>
		/// Requires a table named MainContainer and throws SDPanelDesignerException if there is
		/// none. Each on-demand Filters node's layout is parsed into its own document, and its
		/// root's children are moved into MainContainer in the order the filters are returned.
		/// </summary>
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			var path = ".//table[@controlName=\"MainContainer\"]";
			XPathExpression nodeToReplaceXPathExpresison = XPathExpression.Compile(path);
			// The compiled expression is used only for its Expression string, which
			// SelectSingleNode evaluates relative to this layout.
			XmlNode lastNode = (XmlNode)layoutRoot.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			if (lastNode == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainMainContainer);

			foreach (FiltersNode filter in base.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				var xPopUp = new XmlDocument();
				xPopUp.LoadXml(filter.GetLayout(s, layoutRoot));

				var newNode = lastNode.OwnerDocument.ImportNode(xPopUp.DocumentElement, true);

				// AppendChild detaches the node from the imported root, so FirstChild moves on to
				// the next child and the loop stops once every child has been moved.
				while (newNode.FirstChild != null)
				{
					lastNode.AppendChild(newNode.FirstChild);
				}
			}
		}
		#endregion
		#region ActionsBars
		/// <summary>
		/// Add the layout support for action bars. Appended div containing all ActionBars. 
		/// </summary>
		/// <param name="layoutRoot"></param>
		/// <param name="s"></param>
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only ActionsNode children rendered as a Toolbar become action bars; other render
			// modes are ignored here.
			var actionsByPosition = from a in base.GetChildrenByType<ActionsNode>() where a.Render == ActionsNode.ActionsRender_Enum.Toolbar select a;

			foreach (ActionsNode actions in actionsByPosition)
			{
				string actionLayout = actions.GetLayout(s, layoutRoot);
				
				var holder = new XmlDocument();
				holder.LoadXml(actionLayout);

				XmlNode newNode = layoutRoot.OwnerDocument.ImportNode(holder.DocumentElement, true);
				// Each bar is appended as the last child of the layout, so bars appear in the
				// order the query returns them.
				layoutRoot.AppendChild(newNode);

			}

			// Runs after the toolbar bars are appended, so the search button can land in one of
			// them instead of in a new actionBar.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		/// <summary>
		/// Appends Search action in case there is a Search in te grid and no search action defined
		/// </summary>
		/// <param name="layoutRoot"></param>
		/// <param name="s"></param>
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid that asks for a search action contributes a button, so one
			// button is added however many grids ask for it.
			BaseGridNode requiredSearchGrid = this.GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (requiredSearchGrid != null)
			{
				// Takes the first actionBar anywhere under this layout; if none exists, an empty
				// one is created and appended at the end of the layout.
				XmlNode searchTable = (XmlNode)layoutRoot.SelectSingleNode("(.//actionBar)[1]");
				if (searchTable == null)
				{
					searchTable = (XmlNode)layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(searchTable);
				}
				var holderSearchaction = new XmlDocument();
				holderSearchaction.LoadXml(requiredSearchGrid.GetSearchButtonLayout(layoutRoot, s));
				
				XmlNode newSearchActionNode = layoutRoot.OwnerDocument.ImportNode(holderSearchaction.DocumentElement, true);
				searchTable.AppendChild(newSearchActionNode);
			}
		}
		#endregion

		/// <summary>
		/// Cleanup empty rows on document.
		/// </summary>
		/// <param name="layoutRoot"></param>
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			// Rows are collected first and removed after the loop, so the node list is not changed
			// while it is enumerated.
			List<XmlNode> deletableRows = new List<XmlNode>();
			// The //row path is evaluated from the document root, so on each call the rows of
			// every layout in the document are examined, not only those under layoutRoot.
			var rows = layoutRoot.SelectNodes("//row");
			foreach (XmlNode row in rows)
			{
				//If there are no childrens other than row, cell and unnamed tables, then we've nothing to preserve
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
				{
					continue;
				}
				var tables = new List<XmlNode>(row.SelectNodes(
						".//table").OfType<XmlNode>());
				// For example, row>cell>table with no controlName is deleted, row>cell>table with
				// controlName="X" is kept, and a row containing any other element was already
				// skipped above.
				if (tables.Count == 0 || tables.All(table => table.Attributes["controlName"] == null))
				{
					deletableRows.Add(row);
				}
			}

			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}
		#region generatedInternalMethods
		/// <summary>
		/// Genero el html(xml) de la parte común de todas las pantallas. No es de mucho interés para la generación
		/// ya que no agrega ninguna alternativa.
		/// </summary>
		/// <param name="layoutRoot"></param>
		/// <param name="s"></param>
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			// Requires a table named ContentTable and throws SDPanelDesignerException if it is
			// missing. Its existing inner XML is replaced entirely by the generated rows.
			var path = ".//table[@controlName=\"ContentTable\"]";
			var nodeToReplace = XPathExpression.Compile(path);
			XmlNode nodoABorrar = (XmlNode)layoutRoot.SelectSingleNode(nodeToReplace.Expression);
			if (nodoABorrar == null)
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutDoesNotContainContentTable);
			
			StringBuilder sbBodyContent = new StringBuilder();
			foreach (ObjectDesigner.UDM.BaseDesignerNode n in this.Children)
			{
				// Children are visited in tree order; only those implementing ISDLayoutGenerator
				// contribute, and an empty layout is skipped so it adds no empty row.
				if (n is ISDLayoutGenerator)
				{
					var gridLayout =  ((ISDLayoutGenerator)n).GetLayout(s,layoutRoot);
					if (string.IsNullOrEmpty(gridLayout)) continue;
					sbBodyContent.Append(SDLayoutHelper.BeginTableRow());
					sbBodyContent.Append(SDLayoutHelper.BeginTableCell());
					sbBodyContent.Append(gridLayout);
					sbBodyContent.Append(SDLayoutHelper.EndTableCell());
					sbBodyContent.Append(SDLayoutHelper.EndTableRow());
				}
			}
			nodoABorrar.InnerXml = sbBodyContent.ToString();
			// Row heights are fixed by the helper first, then the full-screen pass can override
			// them with "100%" for rows holding grids or embedded pages.
			SDLayoutHelper.FixRowHeightProperties(nodoABorrar);
			UpdateRowStylePropertyForFullScreenItems(nodoABorrar);
			// Puts the node found at the ContentTable expression back at the first node that
			// matches the same expression in this layout.
			this.ReplaceNode(nodeToReplace, nodoABorrar, layoutRoot);
		}
		/// <summary>
		/// Agrega la fila de Floatings button sobre el chrome for mobile.
		/// </summary>
		/// <param name="layoutRoot"></param>
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			// With GenerateLevel1ActionsInLayout set, the FloatingActionsTable is removed and
			// nothing is generated. Otherwise each Level1 action not included in a toolbar becomes
			// one row/cell holding its button layout.
			SDPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();

			var floatingActionsTable = (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (floatingActionsTable != null) floatingActionsTable.ParentNode.RemoveChild(floatingActionsTable);
				return;
			}
			var sbFloatingButtons = new StringBuilder();

			foreach (ActionNode node in SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				if(!node.IsIncludedInToolbar())
				{
				    sbFloatingButtons.Append(SDLayoutHelper.BeginTableRow());
				    sbFloatingButtons.Append(SDLayoutHelper.BeginTableCell());
				    sbFloatingButtons.Append(node.GetLayoutForButtonAction(layoutRoot));
				    sbFloatingButtons.Append(SDLayoutHelper.EndTableCell());
				    sbFloatingButtons.Append(SDLayoutHelper.EndTableRow());
				}
			}
			// If the layout has no FloatingActionsTable, the generated buttons are discarded.
			if (floatingActionsTable != null)
				floatingActionsTable.InnerXml = sbFloatingButtons.ToString();
		}
		private static void RemoveControlDefinitionsFromLayout(XmlNode layoutRoot)
		{
			// The table is removed if present; a layout without it is left unchanged.
			XmlNode controlsDefinitionsTable = (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (controlsDefinitionsTable != null)
				controlsDefinitionsTable.ParentNode.RemoveChild(controlsDefinitionsTable);
		}

		#region Embedded Page
		/// <summary>
		/// Update the rowHeight property of the layout nodes  for items that should render in full screen
		/// </summary>
		/// <param name="node">layout node</param>
		/// <returns>whether a node should render in full screen</returns>
		bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			// obtain the embedded pages variable names from the node attributes
			var embeddedPagesVariableNames = this.GetEmbeddedPagesVariableNames();
			// The embedded-page names are computed once here and passed down the whole recursion.
			return this.UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// Produces names in "&" + variable name form, e.g. an EmbeddedPage whose variable is
			// Page1 gives "&Page1", the form matched against a data node's attribute value. The
			// Select is deferred, so each Contains check enumerates it again.
			return this.SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		/// <summary>
		/// Returns whether a node must render full screen: grids and data nodes bound to an
		/// embedded-page variable always do, a table does if any row does, and any other node does
		/// if any child does. Only tables have their children's rowHeight written.
		/// </summary>
		bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			// if it's a grid, it should render full screen
			if (node.Name == "grid")
			{
				return true;
			}
			// if it's a data node, determine whether the data item is a embedded page
			else if (node.Name == "data" &&
				node.Attributes != null &&
				node.Attributes["attribute"] != null &&
				embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}
			// if it's a table, we need to set the rowHeight property of rows correctly
			else if (node.Name == "table")
			{
				var rowFullscreenStates = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					var row = node.ChildNodes.Item(i);
					// determine whether a row should be rendered in full screen
					rowFullscreenStates[i] = this.UpdateRowStylePropertyForFullScreenItems(row, embeddedPagesVariableNames);
					// A row keeps an existing rowHeight unless it must go full screen; otherwise
					// rowHeight becomes "100%" or "pd". Appending an attribute with an existing
					// name replaces the old one. Example: a table with rows A (rowHeight set, no
					// grid) and B (contains a grid) leaves A unchanged, sets B to "100%" and
					// returns true.
					if (row.Attributes["rowHeight"] == null || rowFullscreenStates[i])
					{
						// if it's not set or should be set to full screen, set the property
						row.Attributes.Append(row.OwnerDocument.CreateAttribute("rowHeight"));
						row.Attributes["rowHeight"].Value = rowFullscreenStates[i] ? "100%" : "pd";
					}
				}
				// apply full screen state for table if any of its rows should be rendered in full screen
				return rowFullscreenStates.Any(b => b);
			}
			// otherwise determine whether any child nodes should be rendered in full screen
			else
			{
				// Every child is visited even after one returns true, because the recursion also
				// rewrites row heights in nested tables.
				bool shouldRenderInFullScreen = false;
				foreach (XmlNode child in node.ChildNodes)
				{
					shouldRenderInFullScreen |= this.UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
				}

				return shouldRenderInFullScreen;
			}
		}
		#endregion
		#region KBObject Handling Capabilities
		/// <summary>
		/// Gets the LayoutObject XML of the node.
		/// </summary>
		/// <param name="kBModel"></param>
		/// <returns></returns>
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			// Both a missing reference and one that does not resolve to an SDPanel raise the same
			// LayoutObject-not-found exception.
			var layoutObject = LayoutObject;
			if (layoutObject == null) throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);
			SDPanel referencedPanel = layoutObject.GetKBObject(kBModel) as SDPanel;
			if (referencedPanel == null) throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);
	
			XmlDocument xmlDoc = new XmlDocument();
		    XmlElement element = (XmlElement)xmlDoc.CreateElement("detail");

			// The panel element is serialized in Brief format under a new "detail" element, which
			// becomes the document element that GetLayout later unwraps.
			referencedPanel.PatternPart.PanelElement.ToXml(element, Jalnora.Packages.Patterns.Objects.SerializationFormat.Brief);
			xmlDoc.AppendChild(element);

			return xmlDoc;
		}
		#endregion
		#endregion
		#endregion

		#region LayoutCache
		/// <summary>
		/// Holds the serialized layouts of this panel's own KB object, unlike GetLayoutObjectXML,
		/// which reads the referenced LayoutObject panel. Null means not loaded.
		/// </summary>
		private XmlDocument currentLayouts;
		/// <summary>
		/// Clears the layout Cache
		/// </summary>
		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}
		/// <summary>
		/// Loads from layout Object to Cache
		/// </summary>
		private void LoadCurrentLayouts()
		{
			// Double-checked: the unlocked test skips the lock once loaded, and the test inside
			// the lock stops two threads from both building the document.
			if (currentLayouts != null) return;
			lock (this)
			{
				if (currentLayouts == null)
				{
					XmlDocument xmlDoc = new XmlDocument();
					SDPanel panel = this.FormDesignerPart.KBObject as SDPanel;
					XmlElement element = (XmlElement)xmlDoc.CreateElement("detail");
					panel.PatternPart.PanelElement.ToXml(element, Jalnora.Packages.Patterns.Objects.SerializationFormat.Brief);
					xmlDoc.AppendChild(element);
					currentLayouts = xmlDoc;
				}
			}
		}
		
		/// <summary>
		/// Returns the current layout node, from the cached layouts, matching the platform and orientation of the layout to find
		/// </summary>
		/// <param name="layoutToFind">platform and orientation to find</param>
		/// <returns></returns>
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			// Loads the cache on first use; outside GetLayout, the loaded document stays cached
			// until GetLayout next clears it.
			LoadCurrentLayouts();

			// A missing attribute reads as null, and null equals null below, so a layout with
			// neither Platform nor Orientation matches a cached layout that also lacks both.
			string platform = (layoutToFind.Attributes["Platform"] == null) ? null : layoutToFind.Attributes["Platform"].Value;
			string orientation = (layoutToFind.Attributes["Orientation"] == null) ? null : layoutToFind.Attributes["Orientation"].Value;
			foreach (System.Xml.XmlNode node in currentLayouts.SelectNodes("//layout"))
			{
				string layoutPlatform = (node.Attributes["Platform"] == null) ? null : node.Attributes["Platform"].Value;
				string layoutOrientation = (node.Attributes["Orientation"] == null) ? null : node.Attributes["Orientation"].Value;
				if (!(layoutPlatform == platform)) continue;
				if (!(layoutOrientation == orientation)) continue;
				// Returns the first cached layout whose Platform and Orientation both match;
				// returns null when none does.
				return node;
			}
			return null;
		}
		#endregion
		#region Naive Event Generation. From here event generation should be a task done via lexical analisis + handcoded refactoring
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			// Output is wrapped in one Composite...EndComposite block, with layout code first,
			// then an empty user section.
			var sb = new StringBuilder();
			var helper = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine("Composite");
			// Passing true strips Composite markers from the layout code so they do not nest
			// inside the outer block.
			this.AppendDynamicLayoutStandardCode(sb,"ClientStart",true);
			sb.AppendLine(helper.GetUserSectionStart());

			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("EndComposite");

			return sb.ToString();
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			// Returns empty source, so the UserStart event gets no generated body.
			return string.Empty;
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("UserRefresh")]
		public string GenerateUserRefreshEvent()
		{
			// Returns empty source, so the UserRefresh event gets no generated body.
			return string.Empty;
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			var sb = new StringBuilder();
			// Layout code comes before the user section, and the Do call to the UserRefresh event
			// comes after it.
			this.AppendDynamicLayoutStandardCode(sb,"Refresh",false);
			var helper = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("Refresh");

			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

			return sb.ToString();
		}
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			var sb = new StringBuilder();

			// Same shape as Refresh: layout code, empty user section, then a Do call to the
			// UserStart event name.
			this.AppendDynamicLayoutStandardCode(sb,"Start",false);
			var helper = new Jalnora.SELDAZO.ObjectDesigner.UserMethodGeneratorHelper("Start");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

			return sb.ToString();
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No method gets generated parameters; null is returned for every method.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// User-written parameters are never kept for any method.
			return false;
		}



		/// <summary>
		/// Automated analisis of the code
		/// Adds the code included in App layouts
		/// </summary>
		/// <param name="sb"></param>
		/// <param name="eventId"></param>
		/// <param name="removeCompositeMarker"></param>
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{

			// Elements that are not LayoutContentNode are skipped. Each remaining node's standard
			// source for eventId is emitted between start and end comment lines naming its dynamic
			// layout.
			foreach (var node in this.SelectElements(".//LayoutContent"))
			{
				if (!(node is LayoutContentNode)) continue;

				LayoutContentNode lcNode = node as LayoutContentNode;
				string source = (string)lcNode.GetStandardMethodSource(eventId);

				if (removeCompositeMarker && !String.IsNullOrEmpty(source))
				{
					// EndComposite is removed before Composite because "Composite" also matches
					// inside "EndComposite": "EndComposite" removed first leaves nothing, while
					// the other order would leave "End". Matching ignores case.
					source = Regex.Replace(source, "EndComposite", "", RegexOptions.IgnoreCase);
					source = Regex.Replace(source, "Composite", "", RegexOptions.IgnoreCase);
				}

				// Null, empty or whitespace-only source adds nothing, not even the marker lines.
				if (!String.IsNullOrEmpty(source) && !String.IsNullOrEmpty(source.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine("//+ Code inherited form layout " + lcNode.DynamicLayout.GetName(this.FormDesignerPart.Model) + " start");
					sb.AppendLine(source);
					sb.AppendLine("//- Code inherited form layout " + lcNode.DynamicLayout.GetName(this.FormDesignerPart.Model) + " end");

				}
			}
		}
		#endregion
		#region IVariablesGenerator Members
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVariableImplementer("ConfirmationRequired")]
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			// ConfirmationRequired, ConfirmMessage (1000 characters) and ConfirmResponse (100
			// characters) are created only when some action has Confirm="Conditional".
			if (this.ContainsConfirmActions())
			{
				Variable var = new Variable(varPart);
				var.Name = "ConfirmationRequired";
				var.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
				yield return new FormVariable(var, "ConfirmationRequired");
				var = new Variable(varPart);
				var.Name = "ConfirmMessage";
				var.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
				var.Length = 1000;
				yield return new FormVariable(var, "ConfirmMessage");
				var = new Variable(varPart);
				var.Name = "ConfirmResponse";
				var.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
				var.Length = 100;
				yield return new FormVariable(var, "ConfirmResponse");

			}

			// SearchField and SearchText, both 100-character CHARACTER variables, are yielded if
			// any grid needs search variables.
			if (this.GetGridNodes().Any(grid=> grid.RequiresSearchVariables()))
			{			
				Variable var = new Variable(varPart);
				var.Name = "SearchField";
				var.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
				var.Length = 100;
				yield return new FormVariable(var, "SearchField");
				var = new Variable(varPart);
				var.Name = "SearchText";
				var.Type = Jalnora.Genexus.Common.eDBType.CHARACTER;
				var.Length = 100;
				yield return new FormVariable(var, "SearchText");
			}
			// If any grid needs paging, start and count (NUMERIC, length 10) are yielded along
			// with ActivityList and ActivityListItem, whose SDT types are parsed from the names
			// given in the model.
			if (this.GetGridNodes().Any(grid => grid.RequiresPagingVariables()))
			{
				//K2BActivitylist
				Variable var = new Variable(varPart);
				var.Name = "start";
				var.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				var.Length = 10;
				yield return new FormVariable(var, "start");
				var = new Variable(varPart);
				var.Name = "count";
				var.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
				var.Length = 10;
				yield return new FormVariable(var, "count");

				var = new Variable(varPart);
				var.Name = "ActivityList";
				var.Type = Jalnora.Genexus.Common.eDBType.SDT;
				DataType.ParseInto(varPart.Model, "K2BActivityList", var);
				yield return new FormVariable(var, "ActivityList");

				var = new Variable(varPart);
				var.Name = "ActivityListItem";
				var.Type = Jalnora.Genexus.Common.eDBType.SDT;
				DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", var);
				yield return new FormVariable(var, "ActivityListItem");
			}
		}
		#endregion
		private bool ContainsConfirmActions()
		{
			// True when at least one Action element has Confirm="Conditional".
			return !Jalnora.Common.Collections.Enumerable.IsEmpty<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>(base.SelectElements("//Action[@Confirm=\"Conditional\"]"));
		}
		/// <summary>
		/// Get All grid nodes of the form;
		/// </summary>
		/// <returns></returns>
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Collects FreeStyleGrid and LayoutGrid elements; the "as" cast yields null for any
			// element that is not a BaseGridNode.
			return this.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}
		public override int GetHelpPageId()
		{
			return 20913;
		}

		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			// Replaces the first node matching the expression with newNode; if nothing matches,
			// nodoABorrar is null and the call throws.
			XmlNode nodoABorrar = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			nodoABorrar.ParentNode.ReplaceChild((XmlNode)newNode, nodoABorrar);
		}

		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			// Typed overload of the same replacement: the first match under xmlNode is swapped for
			// newNode, and a missing match throws.
			XmlNode nodoABorrar = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodoABorrar.ParentNode.ReplaceChild(newNode, nodoABorrar);
		}
	}
}
