/*
 * Builds the layout XML and event code for an SD panel from the designer tree rooted at this node.
 * GetLayout serializes the panel referenced by LayoutObject as a template, and for each of its
 * layout elements fills the ContentTable with the children's layouts. It then adds on-demand
 * filter dialogs, floating action buttons and action bars, strips the controls-definitions table
 * and empty rows, and appends each grid's data. A cached serialization of the panel being edited
 * is cleared at the start and end of GetLayout and reloaded lazily by GetCurrentLayoutFromXML,
 * which child nodes can use during generation. The node also emits the Start, Refresh and
 * ClientStart event sources, merging in code inherited from layout content nodes. It declares
 * variables, some of which are added only when grids or actions need them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.XPath;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.BL.Framework.ModelContext;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Text;
using Jalnora.SELDAZO.Common;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// GetVariables and the BaseDesignerNodeMethodImplementer methods below supply these declared
	// variables and methods by name; several of the variables are yielded only under conditions.
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.ServerWeb, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.ServerWeb, "ActivityListItem", true)]
	[VariableDef("start", VariableVisibilityType_Enum.ServerWeb, "start", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ServerWeb, "ConfirmationRequired", true)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.ServerWeb, "SearchField", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.ServerWeb, "SearchText", true)]
	[VariableDef("count", VariableVisibilityType_Enum.ServerWeb, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.ServerWeb, "OrderedBy", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.ServerWeb, "ConfirmResponse", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ServerWeb, "ConfirmMessage", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.HiddenEditable, "TableConditionalConfirm", true)]
	[MethodDef("ClientStart", MethodType_Enum.EventServerWeb | MethodType_Enum.EventClientWeb, MethodVisibilityType_Enum.Standard, "ClientStart", false)]
	[MethodDef("Refresh", MethodType_Enum.EventServerWeb | MethodType_Enum.EventClientWeb, MethodVisibilityType_Enum.Standard, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.EventServerWeb | MethodType_Enum.EventClientWeb, MethodVisibilityType_Enum.Standard, "Start", false)]
	[MethodDef("UserStart", MethodType_Enum.UserDefined | MethodType_Enum.DataClientWeb, MethodVisibilityType_Enum.DataStandard, "'U_Start'", false)]
	[MethodDef("UserRefresh", MethodType_Enum.UserDefined | MethodType_Enum.DataClientWeb, MethodVisibilityType_Enum.DataStandard, "'U_Refresh'", false)]

	public class SDForm : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// Falls back to the base caption when Title is null or empty, so an untitled panel still
		// shows a caption.
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(Title))
				{
					return base.InternalCaption;
				}
				return Title;
			}
		}
		// Besides being the caption, GetLayout copies this value into the edited panel's
		// "description" property on every generation.
		[DefaultValue("")]
		[NodePropertyDefinition]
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
		// Points to the SD panel used as the layout template; its default comes from the designer
		// settings through GetDefaultValue.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		[NodePropertyDefinition]
		public KBObjectReference LayoutObject
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("LayoutObject");
			}
			set
			{
				this.SetPropertyValue("LayoutObject", value);
			}
		}
		// Resolves only "LayoutObject", taking it from the SDPanelDesignerSettings; any other
		// property name throws with that name and this node's path instead of returning false.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Yields the six add-grid and add-attributes commands lazily, in this order, for the
		// transaction, data provider and SDT sources.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}
		public string GetLayout()
		{
			// Clears the cache so that any GetCurrentLayoutFromXML call made while generating
			// reserializes the panel as it is now, not as an earlier run left it.
			ClearCurrentLayoutCache();
			XmlDocument layout = GetLayoutObjectXML(this.FormDesignerPart.Model);
			GarmeLin.WorkWithDevices.Objects.SDPanel sdpanel = this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
			sdpanel.SetPropertyValue("description", this.Title);
			// Each layout element, for instance one per platform or orientation, is filled
			// independently with its own computed size.
			foreach (XmlNode layoutNode in layout.SelectNodes("//layout"))
			{
				LayoutSize s = GetLayoutSizeFromLayout(layoutNode);
				UpdateLayoutContent(layoutNode, s);
			}
			// Takes InnerXml of the "detail" wrapper, so the result holds the layout elements
			// without that root element.
			StringBuilder resultBuilder = new StringBuilder(layout.DocumentElement.InnerXml);

			foreach (BaseGridNode grid in GetGridNodes())
			{
				grid.AppendGridData(resultBuilder);
			}
			// Clearing again keeps the serialized document from outliving this call.
			ClearCurrentLayoutCache();

			return resultBuilder.ToString();
		}

		// Reads formClass from the layout's direct table child, which must exist and carry that
		// attribute. A recognized class maps one size up, for example Small to Medium and Large to
		// ExtraLarge, and ExtraSmall maps to Small.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			string formClass = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
			if (formClass == "Small")
				return LayoutSize.Medium;
			else if (formClass == "Medium")
				return LayoutSize.Large;
			else if (formClass == "Large")
				return LayoutSize.ExtraLarge;
			else if (formClass == "ExtraSmall")
				return LayoutSize.Small;

			// For any other formClass the platform settings size decides; an unrecognized size
			// falls back to Small.
			string size = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
			if (size == "Small")
				return LayoutSize.Small;
			else if (size == "Medium")
				return LayoutSize.Medium;
			else if (size == "Large")
				return LayoutSize.Large;
			else
				return LayoutSize.Small;
		}

		// The order matters. The content and dialogs need the template's ContentTable and
		// MainContainer. Action bars are appended after the content. Definitions are removed
		// before CleanupEmptyRows, so that rows left without content can then be dropped.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		// Throws when the layout has no MainContainer table, even if no on-demand dialogs exist.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			var xPath = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			var xmlNode = layoutRoot.SelectSingleNode(xPath.Expression);
			//if main container exists,process dialogs
			if (xmlNode != null)
			{
				foreach (FiltersNode dialog in base.SelectElements("//Filters[@VisualizationMode='OnDemand']"))
				{
					var xmlDialog = new XmlDocument();
					xmlDialog.LoadXml(dialog.GetLayout(s, layoutRoot));
					// The dialog layout comes from a separate document, so it is imported first.
					// Its children are then moved one by one, because AppendChild removes each
					// from the wrapper and FirstChild advances; the wrapper itself is discarded.
					var dialogLayoutNode = xmlNode.OwnerDocument.ImportNode(xmlDialog.DocumentElement, true);

					while (dialogLayoutNode.FirstChild != null)
					{
						xmlNode.AppendChild(dialogLayoutNode.FirstChild);
					}
				}
			}
			else
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}
		}

		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only direct ActionsNode children rendered as a toolbar are included; each becomes
			// its own element appended at the end of the layout.
			foreach (ActionsNode actions in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string actionBarLayout = actions.GetLayout(s, layoutRoot);
				XmlDocument actionBarDocument = new XmlDocument();
				actionBarDocument.LoadXml(actionBarLayout);
				var barNode = layoutRoot.OwnerDocument.ImportNode(actionBarDocument.DocumentElement, true);
				layoutRoot.AppendChild(barNode);
			}
			// Runs after the toolbars are appended so the search button can join the first of
			// them.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			//in case there's search, ensure there's an action bar...
			var grid = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (grid != null)
			{
				// Uses the first actionBar in document order, or creates an empty one at the end
				// of the layout when there is none.
				var barNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
				if (barNode == null)
				{
					barNode = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(barNode);
				}
				XmlDocument searchActionDocument = new XmlDocument();
				searchActionDocument.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
				var searchActionNode = layoutRoot.OwnerDocument.ImportNode(searchActionDocument.DocumentElement, true);
				barNode.AppendChild(searchActionNode);
			}
		}

		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> deletableRows = new List<XmlNode>();

			// The path begins with //, so it searches the whole owning document, and rows of every
			// layout element are checked on each call.
			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				// make sure there are no elements inside the row that are not tables (cells excluded)
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
				{
					continue;
				}
				// Example: row, cell, table with no controlName is deleted, while row, cell, table
				// controlName="X" is kept; a row with no tables at all is deleted.
				var tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				if (tables == null || tables.Count() == 0) //empty rows has no tables inside
				{
					deletableRows.Add(row);
				}
				else if (
					// make sure that no table has a controlName
					tables.All(table => table.Attributes["controlName"] == null)
					)
				{
					deletableRows.Add(row);
				}
			}
			// Removal waits until the scan ends so the node list being enumerated is not changed
			// under it.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			var xPath = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			var xmlNode = layoutRoot.SelectSingleNode(xPath.Expression);
			if (xmlNode != null)
			{
				StringBuilder result = new StringBuilder();
				// Walks direct children in order, skipping those that cannot produce a layout, and
				// wraps each non-empty layout in its own row and cell.
				foreach (BaseDesignerNode node in this.Children)
				{
					string currentLayout;

					if (node is ISDLayoutGenerator)
					{
						currentLayout = (node as ISDLayoutGenerator).GetLayout(s, layoutRoot);
					}
					else
					{
						continue;
					}
					if (!String.IsNullOrEmpty(currentLayout))
					{
						result.Append(SDLayoutHelper.BeginTableRow());
						result.Append(SDLayoutHelper.BeginTableCell());
						result.Append(currentLayout);
						result.Append(SDLayoutHelper.EndTableCell());
						result.Append(SDLayoutHelper.EndTableRow());
					}
				}
				// Replaces everything the template had inside ContentTable. Row heights are then
				// fixed using the grids' explicit scroll heights.
				xmlNode.InnerXml = result.ToString();
				SDLayoutHelper.FixRowHeightProperties(xmlNode, this.GetGridScrollHeightMap());

			}
			else
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}
			// Marks rows that hold full-screen content before ReplaceNode looks the ContentTable
			// up again by the same expression and puts xmlNode in its place.
			UpdateRowStylePropertyForFullScreenItems(xmlNode);
			ReplaceNode(xPath, xmlNode, layoutRoot);
		}

		internal Dictionary<string, string> GetGridScrollHeightMap()
		{
			// Maps each grid control name to its ScrollHeight, for example "300", and leaves out
			// empty values and "100%", which GetFullscreenGrids handles. ToDictionary throws if
			// two grids share a control name.
			return this.GetGridNodes().Where(grid => !string.IsNullOrEmpty(grid.ScrollHeight) && grid.ScrollHeight != "100%").ToDictionary(grid => grid.GetControlNameFromId("Grid"), grid => grid.ScrollHeight);
		}

		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			XmlNode outerTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
			// Does nothing when the template has no FloatingActionsTable.
			if (outerTable != null)
			{
				SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
				if (settings.GenerateLevel1ActionsInLayout)
				{
					// When level-1 actions are generated in the layout itself, the floating table
					// is removed entirely.
					outerTable.ParentNode.RemoveChild(outerTable);
				}
				else
				{
					StringBuilder result = new StringBuilder();
					// Otherwise it is refilled with every Level1 action not already in a toolbar,
					// each in its own row and cell.
					foreach (ActionNode a in SelectElements("//Action[@ButtonType=\"Level1\"]"))
					{
						if (!a.IsIncludedInToolbar())
						{
							result.Append(SDLayoutHelper.BeginTableRow());
							result.Append(SDLayoutHelper.BeginTableCell());
							result.Append(a.GetLayoutForButtonAction(layoutRoot));
							result.Append(SDLayoutHelper.EndTableCell());
							result.Append(SDLayoutHelper.EndTableRow());
						}
					}
					outerTable.InnerXml = result.ToString();
				}
			}
		}

		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode controlDefinitionTable = null;

			// Only the first ControlsDefinitionsTable found is removed; the parameter is typed
			// object and cast to XmlNode.
			controlDefinitionTable = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (controlDefinitionTable != null)
			{
				controlDefinitionTable.ParentNode.RemoveChild(controlDefinitionTable);   //remove controls definition
			}
		}

		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames, GetFullscreenGrids());
		}

		private IEnumerable<string> GetFullscreenGrids()
		{
			// A grid counts as full-screen only when its ScrollHeight is exactly "100%".
			return this.GetGridNodes().Where(grid => grid.ScrollHeight == "100%").Select(grid => grid.GetControlNameFromId("Grid"));
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// The "&" prefix makes the names match the attribute values of the layout's data
			// elements.
			return base.SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}


		/// <summary>
		/// if its an fullscreen element(GRID with fullscreen then return rowHeight="100%" to the parent
		/// </summary>
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames, IEnumerable<string> fullscreenGrids)
		{
			// Returns whether the subtree holds full-screen content. A listed grid, a data element
			// bound to an embedded page variable, or any tab counts; a table's children are tagged
			// on the way.
			if (node.Name == "grid")
			{
				return fullscreenGrids.Contains(node.Attributes["controlName"]?.Value);
			}
			else if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value)) //in case of embedded page
			{
				return true;
			}
			else if (node.Name == "table")
			{
				bool[] retVal = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode child = node.ChildNodes.Item(i);
					retVal[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames, fullscreenGrids);
					// A child with full-screen content gets rowHeight "100%", replacing any
					// existing value. A child without one gets "pd" only when it had no rowHeight.
					// Example: rows with a full-screen grid and with rowHeight="50" end up "100%"
					// and "50".
					if (child.Attributes["rowHeight"] == null || retVal[i])
					{
						child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
						child.Attributes["rowHeight"].Value = retVal[i] ? "100%" : "pd";
					}
				}
				// The table is full-screen if any child is, which lets the flag propagate up to
				// enclosing tables.
				return retVal.Any((b => b == true));
			}
			else
			{
				bool retVal = false;
				if (node.Name == "tab")
				{
					// A tab counts as full-screen whatever its children contain; the loop still
					// visits them so nested tables get tagged.
					retVal = true;
				}
				foreach (XmlNode child in node.ChildNodes)
				{
					retVal |= UpdateRowStylePropertyForFullScreenItems(child,embeddedPagesVariableNames,fullscreenGrids); //check recursively if there's an grid inside this element
				}
				return retVal;
			}
		}

		private XmlDocument GetLayoutObjectXML(Jalnora.Architecture.Common.Objects.KBModel kBModel)
		{
			// A missing reference and a reference that does not resolve to an SD panel both throw
			// the same not-found error.
			KBObjectReference layoutReference = LayoutObject;
			if (layoutReference == null)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);
			}

			SDPanel layout = layoutReference.GetKBObject(kBModel) as SDPanel;
			if (layout == null)
			{
				throw new SDPanelDesignerException(LanviRa.Resources.Messages.SDLayoutObjectNotFound);
			}

			XmlDocument layoutDoc = new XmlDocument();
			XmlElement detailElement = (XmlElement)layoutDoc.CreateElement("detail");
			// Serializes the template panel's pattern element into a fresh "detail" root, so
			// GetLayout works on a copy.
			layout.PatternPart.PanelElement.ToXml(detailElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Xml);
			layoutDoc.AppendChild(detailElement);
			return layoutDoc;
		}
		#region "Layout Caching"
		/// <summary>
		/// Caches the SD panel layouts to avoid recreation
		/// </summary>
		private XmlDocument currentLayouts = null;
		/// <summary>
		/// Clears the cached layouts
		/// </summary>
		private void ClearCurrentLayoutCache()
		{
			this.currentLayouts = null;
		}

		/// <summary>
		/// Loads the layouts in the cache if they are not already there
		/// </summary>
		private void LoadCurrentLayouts()
		{
			// Uses double-checked locking on this node. Unlike GetLayoutObjectXML, it serializes
			// the panel being edited, not the LayoutObject template.
			if (this.currentLayouts == null)
			{
				lock (this)
				{
					if (this.currentLayouts == null)
					{
						GarmeLin.WorkWithDevices.Objects.SDPanel sdpanel = this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
						XmlDocument layoutDoc = new XmlDocument();
						XmlElement detailElement = (XmlElement)layoutDoc.CreateElement("detail");
						sdpanel.PatternPart.PanelElement.ToXml(detailElement, Jalnora.Packages.Patterns.Objects.SerializationFormat.Xml);
						layoutDoc.AppendChild(detailElement);
						this.currentLayouts = layoutDoc;
					}
				}
			}
		}
		#endregion
		/// <summary>
		/// Finds the cached layout with the same platform and orientation as the given layout
		/// </summary>
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			string platform;
			string orientation;

			LoadCurrentLayouts();
			// A missing Platform or Orientation attribute becomes null, which then matches only
			// cached layouts that also lack it.
			if (layoutToFind.Attributes["Platform"] != null)
			{
				platform = layoutToFind.Attributes["Platform"].Value;
			}
			else
			{
				platform = null;
			}

			if (layoutToFind.Attributes["Orientation"] != null)
			{
				orientation = layoutToFind.Attributes["Orientation"].Value;
			}
			else
			{
				orientation = null;
			}

			// Returns the first cached layout in document order whose platform and orientation
			// both match, or null when none does. Example: Platform="A" with no Orientation
			// matches only a cached layout with Platform="A" and no Orientation.
			foreach (XmlNode fullLayout in this.currentLayouts.SelectNodes("//layout"))
			{
				string fullLayoutPlatform = fullLayout.Attributes["Platform"]?.Value;
				string fullLayoutOrientation = fullLayout.Attributes["Orientation"]?.Value;

				if (fullLayoutPlatform != platform)
				{
					continue;
				}
				if (fullLayoutOrientation != orientation)
				{
					continue;
				}
				return fullLayout;
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder methodSource = new StringBuilder();
			// ClientStart is one Composite block, which is why the inherited code below has its
			// own Composite markers removed.
			methodSource.AppendLine("Composite");
			AppendDynamicLayoutStandardCode(methodSource, "ClientStart", true);
			UserMethodGeneratorHelper findUserStart = new UserMethodGeneratorHelper("ClientStart");
			// Only empty user section markers are emitted between the start and end lines.
			methodSource.AppendLine(findUserStart.GetUserSectionStart());
			methodSource.AppendLine(findUserStart.GetUserSectionEnd());
			methodSource.AppendLine("EndComposite");
			return methodSource.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			// The user events get an empty generated body.
			return string.Empty;
		}
		[BaseDesignerNodeMethodImplementer("UserRefresh")]
		public string GenerateUserRefreshEvent()
		{
			return string.Empty;
		}
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder methodSource = new StringBuilder();
			// Unlike ClientStart this event is not wrapped in Composite, so inherited code keeps
			// its markers.
			AppendDynamicLayoutStandardCode(methodSource, "Refresh", false);
			UserMethodGeneratorHelper findUserStart = new UserMethodGeneratorHelper("Refresh");
			methodSource.AppendLine(findUserStart.GetUserSectionStart());
			methodSource.AppendLine(findUserStart.GetUserSectionEnd());
			// The user refresh subroutine is invoked last, after inherited code and the user
			// section.
			methodSource.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));
			return methodSource.ToString();
		}
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder methodSource = new StringBuilder();
			AppendDynamicLayoutStandardCode(methodSource, "Start", false);
			UserMethodGeneratorHelper findUserStart = new UserMethodGeneratorHelper("Start");
			methodSource.AppendLine(findUserStart.GetUserSectionStart());
			methodSource.AppendLine(findUserStart.GetUserSectionEnd());
			// The user start subroutine is invoked last in the same way.
			methodSource.AppendLine("Do " + this.GetEventNameFromId("UserStart"));
			return methodSource.ToString();
		}
		// Returns null, so no parameters are generated.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// User parameters are not kept for any method.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			// Visits every descendant LayoutContent node; matches of another type are skipped.
			foreach (BaseDesignerNode node in this.SelectElements(".//LayoutContent"))
			{
				LayoutContentNode layoutContentNode;
				string codeSource;

				layoutContentNode = node as LayoutContentNode;
				if (layoutContentNode == null)
				{
					continue;
				}

				codeSource = layoutContentNode.GetStandardMethodSource(eventId);
				if (removeCompositeMarker && !String.IsNullOrEmpty(codeSource))
				{
					// EndComposite must be removed before Composite; the other order would turn
					// "EndComposite" into a leftover "End". Matching ignores case.
					codeSource = Regex.Replace(codeSource, "EndComposite", "", RegexOptions.IgnoreCase);
					codeSource = Regex.Replace(codeSource, "Composite", "", RegexOptions.IgnoreCase);
				}
				// Whitespace-only code is skipped. Kept code is framed by comments naming the
				// dynamic layout it came from.
				if (!String.IsNullOrEmpty(codeSource) && !String.IsNullOrEmpty(codeSource.Trim()))
				{
					sb.AppendLine();
					sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(codeSource);
					sb.AppendLine(String.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
			}
		}
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// The two activity-list variables are yielded whatever the grids and actions contain.
			Jalnora.Genexus.Common.Variable activityList = new Jalnora.Genexus.Common.Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "K2BActivityList", activityList);
			yield return new FormVariable(activityList, "ActivityList");
			Jalnora.Genexus.Common.Variable activityListItem = new Jalnora.Genexus.Common.Variable(varPart);
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", activityListItem);
			yield return new FormVariable(activityListItem, "ActivityListItem");
			// Paging variables are declared as Character(10) when any grid needs paging.
			if (this.GetGridNodes().Any(grid => grid.RequiresPagingVariables()))
			{
				yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = eDBType.CHARACTER, Length = 10 }, "start");
				yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = eDBType.CHARACTER, Length = 10 }, "count");
			}
			// Search variables: a 1000-character search text plus a Character(10) field.
			if (this.GetGridNodes().Any(grid => grid.RequiresSearchVariables()))
			{
				yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = eDBType.VARCHAR, Length = 1000 }, "SearchText");
				yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = eDBType.CHARACTER, Length = 10 }, "SearchField");
			}
			// The confirmation variables are needed only when some Action has
			// Confirm="Conditional".
			if (this.ContainsConfirmActions())
			{
				yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = eDBType.VARCHAR, Length = 100 }, "ConfirmMessage");
				yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = eDBType.BOOLEAN }, "ConfirmationRequired");
				yield return new FormVariable(new Jalnora.Genexus.Common.Variable(varPart) { Type = eDBType.BOOLEAN }, "ConfirmResponse");
			}
		}
		private bool ContainsConfirmActions()
		{
			return !Jalnora.Common.Collections.Enumerable.IsEmpty(this.SelectElements("//Action[@Confirm=\"Conditional\"]"));
		}
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Collects both free-style and layout grids from anywhere under this node, cast to
			// BaseGridNode.
			return this.SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}
		public override int GetHelpPageId()
		{
			return 20913;
		}
		// Swaps newNode in for the first match of the expression under the given root, within the
		// same parent. The arguments are cast, and a missing match throws when ParentNode is read.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			var nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			nodeToReplace.ParentNode.ReplaceChild(((XmlNode)newNode), nodeToReplace);
		}
		// Typed overload doing the same swap; GenerateSDPanelContent's call binds to this one
		// because its argument types match exactly.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			var nodeToReplace = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}
	}
}
