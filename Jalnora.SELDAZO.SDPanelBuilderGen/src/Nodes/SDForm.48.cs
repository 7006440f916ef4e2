/*
 * Builds the layout XML and the event source for a panel node in a visual designer. GetLayout
 * copies the panel element of a referenced layout object into a "detail" document. For each layout
 * inside it, GetLayout fills the content table, on-demand filter dialogs, floating action buttons
 * and action bars from the child nodes, then strips helper tables and empty rows. Grid children
 * append their own data after the layout XML. The Start, ClientStart and Refresh generators gather
 * inherited code from every LayoutContent node and leave an empty user section, while a cached
 * document of the panel's own layouts, cleared at the start and end of GetLayout, serves
 * GetCurrentLayoutFromXML.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Core.ExpressionCommon;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ActionsNode = Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionsNode;
using Message = LanviRa.Resources.Messages;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Common.Collections.Objects;
using System.Text;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator.StaticObjects.Attributes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.Xml;
using System.Xml.XPath;
using Artech.Packages.Patterns.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// The declarations are realised elsewhere in this class: GetVariables returns most of these
	// variables under the same internal names, and the methods tagged with
	// BaseDesignerNodeMethodImplementer produce the source for Start, ClientStart, Refresh,
	// UserStart and UserRefresh.
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Public, "SearchField", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Public, "ConfirmResponse", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("count", VariableVisibilityType_Enum.Public, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Public, "OrderedBy", true)]
	[NodeDefinition("SDPanel", false,
		"LanviRa.Resources.Icons, SDPanel",
		typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "ClientStart", false)]
	[MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Public,
		"TableConditionalConfirm", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.Public, "SearchText", true)]
	[VariableDef("start", VariableVisibilityType_Enum.Public, "start", true)]
	[MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_Start'", false)]
	[MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_Refresh'", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// Shows Title as the caption when it is set; a null or empty Title falls back to the base
		// caption.
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(Title))
					return base.InternalCaption;
				else
					return Title;
			}
		}

		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// The default for this property is resolved by GetDefaultValue below, which reads it from
		// the designer settings.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}

		// Only "LayoutObject" has a default, taken from the SDPanelDesignerSettings of the
		// designer part; any other property name throws an exception that names the property and
		// this node's path, rather than returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			else throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		// Commands are yielded lazily in this order: three that add a grid (from a transaction, a
		// data provider or an SDT), then three that add attributes from the same kinds of source.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();

			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}

		/// <summary>
		///     Gets the layout from the PanelElement of the Panel, instead of its own set of properties
		/// </summary>
		/// <returns>The string to be generated</returns>
		public string GetLayout()
		{
			// Clearing first makes the next LoadCurrentLayouts rebuild the cached document from
			// the panel's current pattern part, instead of reusing one from an earlier call. The
			// cache is cleared again before returning.
			ClearCurrentLayoutCache();

			XmlDocument doc = GetLayoutObjectXML(FormDesignerPart.Model);

			(FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

			// Every layout element in the copied document is sized and rewritten in place, so the
			// returned XML reflects all of them.
			var layouts = doc.SelectNodes("//layout");
			foreach (XmlNode layout in layouts)
			{
				var size = GetLayoutSizeFromLayout(layout);

				UpdateLayoutContent(layout, size);
			}

			var sb = new StringBuilder();

			// Only the children of the detail root are returned, not the root itself. Grid data is
			// appended after them as text.
			sb.Append(doc.DocumentElement.InnerXml);

			foreach (var grid in GetGridNodes())
			{
				grid.AppendGridData(sb);
			}

			ClearCurrentLayoutCache();

			return sb.ToString();
		}


		// The table's formClass attribute wins when it names one of the four sizes exactly; for
		// example, formClass="Medium" gives Medium. Otherwise the size comes from the platform
		// settings element and is mapped one step down: "Large" gives Medium, "Medium" gives
		// Small, "Small" gives ExtraSmall, and any other value gives ExtraSmall.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			string formClass = layoutNode.SelectSingleNode("table")?.Attributes["formClass"]?.Value;

			switch (formClass)
			{
				case "ExtraSmall":
					return LayoutSize.ExtraSmall;
				case "Small":
					return LayoutSize.Small;
				case "Medium":
					return LayoutSize.Medium;
				case "Large":
					return LayoutSize.Large;
			}

			formClass = ((Patterns.WorkWithDevices.SettingsPlatformElement)SDLayoutHelper.GetPlatformSettingsElement(layoutNode, FormDesignerPart.Model)).Size;

			if (formClass == "Small")
				return LayoutSize.ExtraSmall;
			if (formClass == "Medium")
				return LayoutSize.Small;
			if (formClass == "Large")
				return LayoutSize.Medium;

			return LayoutSize.ExtraSmall;
		}

		// The order matters here. Content generation and dialogs throw when ContentTable or
		// MainContainer is missing. Empty-row cleanup runs last, so it also sees rows left empty
		// by removing the controls definitions table.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);

			GenerateDialogs(layoutRoot, s);

			GenerateFloatingActionButtonsIfNecessary(layoutRoot);

			GenerateActionBars(layoutRoot, s);

			RemoveControlDefinitionsFromLayout(layoutRoot);

			CleanupEmptyRows(layoutRoot);
		}

		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			// MainContainer is required, and a layout without it throws. Each on-demand Filters
			// node renders its own layout, and only the children of that fragment's root are moved
			// into MainContainer; the wrapper element itself is dropped.
			XPathExpression xpath_MainContainer = XPathExpression.Compile(@".//table[@controlName=""MainContainer""]");
			var mainContainerNode = layoutRoot.SelectSingleNode(xpath_MainContainer.Expression);

			if (mainContainerNode == null)
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(Message.SDLayoutDoesNotContainMainContainer);

			foreach (FiltersNode filtersNode in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(filtersNode.GetLayout(s, layoutRoot));

				var newNode = mainContainerNode.OwnerDocument.ImportNode(doc.DocumentElement, true);
				// AppendChild detaches the node from newNode, so FirstChild moves on to the next
				// child, and the loop ends once the fragment is empty.
				while (newNode.FirstChild != null)
				{
					mainContainerNode.AppendChild(newNode.FirstChild);
				}
			}
		}

		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only ActionsNode children rendered as a toolbar become action bars. Each fragment's
			// root element is imported whole and appended at the end of the layout root.
			foreach (var action in base.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string actionBarLayout = action.GetLayout(s, layoutRoot);

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(actionBarLayout);
				{
					var node = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
					layoutRoot.AppendChild(node);
				}
			}

			// The search button is added after the toolbars so it can go into the first actionBar
			// they produced.
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid that needs a search action contributes a button, so several such
			// grids still yield a single search button. If the layout has no actionBar yet, an
			// empty one is created at the end of layoutRoot to hold the button.
			var requiresSearchActionNode = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (requiresSearchActionNode != null)
			{
				var actionBarNode = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
				if (actionBarNode == null)
				{
					actionBarNode = (XmlNode)layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(actionBarNode);
				}

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(requiresSearchActionNode.GetSearchButtonLayout(layoutRoot, s));

				var node = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
				actionBarNode.AppendChild(node);
			}
		}

		// A row is removed when its subtree holds only row, cell and table elements and none of
		// those tables has a controlName. For example, a row wrapping an unnamed table with an
		// empty cell is removed, while a row containing a named table or any other element stays.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> deletableRows = new List<XmlNode>();
			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				// Any element other than row, cell or table, such as a data or grid element, keeps
				// the row.
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
					continue;

				var tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());

				if (tables == null || tables.Count() == 0)
				{
					deletableRows.Add(row);
					continue;
				}

				if (!tables.All(table => table.Attributes["controlName"] == null))
					continue;

				deletableRows.Add(row);
			}
			// Rows are collected first and removed after the loop, so the node list being walked
			// is not changed during the walk.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			// ContentTable must exist or the method throws; its previous content is replaced by
			// the children's layouts.
			XPathExpression xpath_MainContainer = XPathExpression.Compile(@".//table[@controlName=""ContentTable""]");
			XmlNode xmlNode = layoutRoot.SelectSingleNode(xpath_MainContainer.Expression);

			if (xmlNode == null)
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(Message.SDLayoutDoesNotContainContentTable);

			var sb = new StringBuilder();
			// Children are taken in order, and each non-empty layout gets its own row and cell. A
			// child returning null or an empty string therefore leaves no empty row behind.
			foreach (var node in this.Children)
			{
				if (node is ISDLayoutGenerator)
				{
					string layout = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot);

					if (layout == null || string.IsNullOrEmpty(layout))
						continue;

					sb.Append(SDLayoutHelper.BeginTableRow());
					sb.Append(SDLayoutHelper.BeginTableCell());
					sb.Append(layout);
					sb.Append(SDLayoutHelper.EndTableCell());
					sb.Append(SDLayoutHelper.EndTableRow());
				}
			}
			// Setting InnerXml discards whatever ContentTable held before. The helper fixes row
			// heights first, then rows leading to grids or embedded pages are stretched to full
			// height.
			xmlNode.InnerXml = sb.ToString();
			SDLayoutHelper.FixRowHeightProperties(xmlNode);
			UpdateRowStylePropertyForFullScreenItems(xmlNode);
			ReplaceNode(xpath_MainContainer, xmlNode, layoutRoot);
		}

		/// <summary>
		///         Inserts all ActionTable-derived formatted nodes for
		///         FloatingActionButtons into the sdLayout
		/// </summary>
		/// <param name="layoutRoot">
		///         Reference to the layout where the actionTables will
		///         be inserted into
		/// </param>
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			// When the settings ask for level 1 actions in the layout, the FloatingActionsTable
			// placeholder is removed and nothing is generated. Otherwise the placeholder, if
			// present, is filled with one row per Level1 action not already in a toolbar; with no
			// such action, the table ends up empty.
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			XmlNode fabNode = layoutRoot.SelectSingleNode(@".//table[@controlName=""FloatingActionsTable""]");
			if (settings.GenerateLevel1ActionsInLayout)
			{
				if (fabNode != null)
					fabNode.ParentNode.RemoveChild(fabNode);
				return;
			}

			if (fabNode is null) return;

			StringBuilder sb = new StringBuilder();
			foreach (ActionNode action in SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				if (action.IsIncludedInToolbar())
					continue;

				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(action.GetLayoutForButtonAction(layoutRoot));
				sb.Append(SDLayoutHelper.EndTableCell());
				sb.Append(SDLayoutHelper.EndTableRow());
			}

			fabNode.InnerXml = sb.ToString();
		}

		// Removes the first ControlsDefinitionsTable under the layout root so it is not part of
		// the generated output. Nothing happens when the table is absent.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode tableControlDefinitionsNode = ((XmlNode)layoutRoot).SelectSingleNode(@".//table[@controlName=""ControlsDefinitionsTable""]");
			if (tableControlDefinitionsNode != null)
			{
				tableControlDefinitionsNode.ParentNode.RemoveChild(tableControlDefinitionsNode);
			}
		}

		// Returns true when any full-screen item was found below node; GenerateSDPanelContent
		// ignores the result.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();

			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// Each EmbeddedPage element is turned into its variable reference with a leading
			// ampersand. This is the form compared against the attribute values of data elements
			// below.
			return SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// A subtree counts as full-screen when it is a grid or a data element bound to an embedded
		// page variable. For a table, each direct child gets rowHeight "100%" if its subtree is
		// full-screen, or "pd" if it had no rowHeight, and existing heights on other children are
		// kept. Example: a table with a row holding a grid and a row holding plain data without
		// rowHeight gives the first row "100%" and the second "pd", and returns true.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			if (node.Name == "grid")
			{
				return true;
			}
			else if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null && embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}
			else if (node.Name == "table")
			{
				var b = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					var child = node.ChildNodes.Item(i);
					b[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
					if (child.Attributes["rowHeight"] == null || b[i])
					{
						// XmlAttributeCollection.Append replaces an existing attribute of the same
						// name, so a child that already had rowHeight is overwritten rather than
						// given a duplicate.
						child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
						child.Attributes["rowHeight"].Value = b[i] ? "100%" : "pd";
					}
				}
				// Every child is visited before answering, so all rowHeight updates happen even
				// after the first full-screen child.
				return b.Any(value => value);
			}
			else
			{
				bool ret = false;
				foreach (XmlNode child in node.ChildNodes)
				{
					ret |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
				}
				return ret;
			}
		}


		// A missing reference and one that does not resolve to an SDPanel both throw the same
		// layout-not-found exception. The referenced panel element is serialized in compact form
		// under a new detail root, so the caller edits XML rather than the referenced object.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			// Get the layout object from the settings property
			var layoutKBReference = this.LayoutObject;

			if (layoutKBReference == null)
			{
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(Message.SDLayoutObjectNotFound);
			}

			var completeLayoutSDPanel = layoutKBReference.GetKBObject(kBModel) as SDPanel;
			if (completeLayoutSDPanel == null)
			{
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(Message.SDLayoutObjectNotFound);
			}

			XmlDocument doc = new XmlDocument();

			XmlElement detailElement = doc.CreateElement("detail");
			((WorkWithDevicesPatternPart)completeLayoutSDPanel.PatternPart).PanelElement.ToXml(detailElement, SerializationFormat.Compact);
			doc.AppendChild(detailElement);

			return doc;
		}

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		// This is double-checked locking: the unlocked test avoids taking the lock once the cache
		// is filled, and the second test inside the lock stops two threads from both building it.
		// The cached document holds this panel's own panel element, not the layout object's.
		private void LoadCurrentLayouts()
		{
			if (currentLayouts == null)
			{
				lock (this)
				{
					if (currentLayouts == null)
					{
						var completeLayoutSDPanel = FormDesignerPart.KBObject as SDPanel;

						XmlDocument doc = new XmlDocument();
						XmlElement detailElement = doc.CreateElement("detail");
						((WorkWithDevicesPatternPart)completeLayoutSDPanel.PatternPart).PanelElement.ToXml(detailElement, SerializationFormat.Compact);
						doc.AppendChild(detailElement);

						currentLayouts = doc;
					}
				}
			}

		}

		/// <summary>
		/// Given the actual end user platform and orientation, handle the need for showing a different layout.
		/// </summary>
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			// Returns the first cached layout whose Platform and Orientation attributes both equal
			// those of layoutToFind, or null if none matches. An absent attribute matches only an
			// absent one; for example, a layoutToFind with no Platform attribute matches only
			// cached layouts that also lack Platform.
			LoadCurrentLayouts();

			String platformName, desiredOrientation;

			if (layoutToFind.Attributes["Platform"] != null)
			{
				platformName = (string)layoutToFind.Attributes["Platform"]?.Value;
			}
			else { platformName = null; }

			if (layoutToFind.Attributes["Orientation"] != null)
			{
				desiredOrientation = (string)layoutToFind.Attributes["Orientation"]?.Value;
			}
			else { desiredOrientation = null; }

			foreach (XmlNode layoutNode in currentLayouts.SelectNodes("//layout"))
			{
				string platformAttribute = layoutNode.Attributes["Platform"] is object ? (string)layoutNode.Attributes["Platform"].Value : null;
				string orientationAttribute = layoutNode.Attributes["Orientation"] is object ? (string)layoutNode.Attributes["Orientation"].Value : null;

				if (platformAttribute == platformName && orientationAttribute == desiredOrientation)
				{
					return layoutNode;
				}

			}

			return null;

		}

		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();

			// The whole ClientStart body is wrapped in one Composite block, which is why inherited
			// code is passed in with its own markers stripped.
			sb.AppendLine("Composite");

			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);

			UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("ClientStart");

			sb.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
			sb.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());

			sb.AppendLine("EndComposite");

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			// UserStart and UserRefresh produce no generated code; the Start and Refresh events
			// call them after their user sections.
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
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Refresh", false);

			UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("Refresh");

			sb.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
			sb.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());

			// The user routine is called after the inherited code and the empty user section.
			sb.AppendLine("Do " + GetEventNameFromId("UserRefresh"));

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();

			AppendDynamicLayoutStandardCode(sb, "Start", false);

			UserMethodGeneratorHelper userMethodGeneratorHelper = new UserMethodGeneratorHelper("Start");

			sb.AppendLine(userMethodGeneratorHelper.GetUserSectionStart());
			sb.AppendLine(userMethodGeneratorHelper.GetUserSectionEnd());

			sb.AppendLine("Do " + GetEventNameFromId("UserStart"));

			return sb.ToString();
		}

		// No method gets generated parameters, and KeepUserParameters below means user-entered
		// parameters are not kept either.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// Appends the source of the layouts in the composite format
		/// </summary>
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			// Every LayoutContent element that is a LayoutContentNode contributes its standard
			// source for eventId, framed by start and end comment lines naming its dynamic layout.
			// Sources that are null, empty or only whitespace are skipped.
			foreach (var layoutContentNode in this.SelectElements(".//LayoutContent"))
			{
				if (!(layoutContentNode is LayoutContentNode))
					continue;

				var contentNode = layoutContentNode as LayoutContentNode;
				var standardMethodSource = (string)(contentNode.GetStandardMethodSource(eventId));

				if (removeCompositeMarker && !string.IsNullOrEmpty(standardMethodSource))
				{
					// EndComposite is removed before Composite; the other order would strip the
					// Composite inside EndComposite and leave a stray End. Both replacements
					// ignore case.
					standardMethodSource = System.Text.RegularExpressions.Regex.Replace(standardMethodSource, "EndComposite", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
					standardMethodSource = System.Text.RegularExpressions.Regex.Replace(standardMethodSource, "Composite", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				}

				if (string.IsNullOrEmpty(standardMethodSource))
					continue;

				// The trimmed copy is only used to detect whitespace-only source; the untrimmed
				// text is what gets appended.
				var s = standardMethodSource.Trim();

				if (string.IsNullOrEmpty(s))
				{
					continue;
				}

				sb.AppendLine();
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", contentNode.DynamicLayout.GetName(FormDesignerPart.Model)));
				sb.AppendLine(standardMethodSource);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", contentNode.DynamicLayout.GetName(FormDesignerPart.Model)));
			}
		}

		// The two activity list variables are always returned, and the rest depend on the tree. A
		// grid needing paging adds start and count (numeric, length 10), and a grid needing search
		// adds SearchText (character, 1000) and SearchField (numeric, 10). Any conditionally
		// confirmed action adds the three confirmation variables. Names match the VariableDef
		// declarations on the class.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var;

			// ParseInto sets the type of the new variable from the type name, and the assignment
			// inside the call lets that same variable be wrapped on the next line.
			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "K2BActivityList", var = new Jalnora.Genexus.Common.Variable(varPart));
			yield return new FormVariable(var, "ActivityList");

			Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", var = new Jalnora.Genexus.Common.Variable(varPart));
			yield return new FormVariable(var, "ActivityListItem");

			if (GetGridNodes().Any(grid => grid.RequiresPagingVariables()))
			{
				var = new Variable(varPart);
				var.Type = eDBType.NUMERIC;
				var.Length = 10;
				yield return new FormVariable(var, "start");

				var = new Variable(varPart);
				var.Type = eDBType.NUMERIC;
				var.Length = 10;
				yield return new FormVariable(var, "count");
			}

			if (GetGridNodes().Any(grid => grid.RequiresSearchVariables()))
			{
				var = new Variable(varPart);
				var.Type = eDBType.CHARACTER;
				var.Length = 1000;
				yield return new FormVariable(var, "SearchText");

				var = new Variable(varPart);
				var.Type = eDBType.NUMERIC;
				var.Length = 10;
				yield return new FormVariable(var, "SearchField");
			}

			if (ContainsConfirmActions())
			{
				var = new Variable(varPart);
				var.Type = eDBType.CHARACTER;
				var.Length = 100;
				yield return new FormVariable(var, "ConfirmMessage");

				var = new Variable(varPart);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "ConfirmationRequired");

				var = new Variable(varPart);
				var.Type = eDBType.BOOLEAN;
				yield return new FormVariable(var, "ConfirmResponse");
			}
		}

		// True when at least one Action element has Confirm set to Conditional.
		private bool ContainsConfirmActions()
		{
			return !SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
		}

		// The query is lazy, so each enumeration searches the tree again for FreeStyleGrid and
		// LayoutGrid elements.
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			var ret = from g in SelectElements("//FreeStyleGrid | //LayoutGrid") select g as BaseGridNode;
			return ret;
		}
		public override int GetHelpPageId()
		{
			return 20913;
		}

		// Takes untyped arguments and casts them to XPathExpression and XmlNode. The expression
		// must match a node under the document, and that node's place in its parent is then taken
		// by newNode.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			var returneNode = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			returneNode.ParentNode.ReplaceChild((XmlNode)newNode, returneNode);
		}

		// Typed counterpart of the overload above: the expression must match a node under xmlNode,
		// which is then swapped for newNode in its parent.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			var returneNode = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			returneNode.ParentNode.ReplaceChild(newNode, returneNode);
		}
	}
}
