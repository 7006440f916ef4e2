/*
 * Builds the final layout XML and event source for an SD panel designer node, and declares the
 * variables and methods it contributes. GetLayout serializes the SDPanel named by LayoutObject
 * into a "detail" document, sizes each layout element, then runs UpdateLayoutContent on it. That
 * step fills the content table from child generators, adds on-demand filter dialogs, floating
 * action buttons and toolbars, then strips the control definitions table and empty rows. Grid data
 * is appended after the layout XML. The currentLayouts field caches a serialization of this node's
 * own panel for GetCurrentLayoutFromXML, and GetLayout clears it both before and after a run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Artech.Common.Collections;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// These attributes declare the variables, events, subroutines and control this node
	// contributes; GetVariables and the Generate*Event methods use the same ids.
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Internal, "OrderedBy", true)]
	[VariableDef("start", VariableVisibilityType_Enum.Internal, "start", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, "ActivityListItem", true)]
	[VariableDef("count", VariableVisibilityType_Enum.Internal, "count", true)]
	[NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("UserStart", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_Start'", false)]
	[MethodDef("UserRefresh", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_Refresh'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("ClientStart", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ClientStart", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Internal, "TableConditionalConfirm", true)]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Internal, "SearchField", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Internal, "ConfirmResponse", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.Internal, "SearchText", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, "ActivityList", true)]
	public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		public override string InternalCaption
		{
			// Falls back to the base caption whenever Title is null or empty, so an untitled node
			// still shows a name.
			get 
			{
				if (string.IsNullOrEmpty(Title))
				{
					return base.InternalCaption;
				}

				return Title;
			}
		}

		// GetLayout also copies this value into the panel's "description" property.
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// Points at the SDPanel whose serialized pattern part is used as the layout template; its
		// default comes from the designer settings through GetDefaultValue.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(GarmeLin.WorkWithDevices.Objects.SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference LayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("LayoutObject"); }
			set { SetPropertyValue("LayoutObject", value); }
		}


		// Only LayoutObject has a default resolver; any other property name throws instead of
		// returning false.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		// Yields the six add-from-source commands lazily, in this fixed order.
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
			// Drops any cached serialization so GetCurrentLayoutFromXML reloads the panel's
			// current state during this run.
			ClearCurrentLayoutCache();
			XmlDocument layout = GetLayoutObjectXML(this.FormDesignerPart.Model);
			(this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel).SetPropertyValue("description", this.Title);
			// Each layout element is generated on its own, using the size derived from its
			// template.
			foreach (XmlNode node in layout.SelectNodes("//layout"))
			{
				LayoutSize s = GetLayoutSizeFromLayout(node);
				UpdateLayoutContent(node, s);
			}
			StringBuilder builder = new StringBuilder();
			// Only the children of the "detail" wrapper are returned, followed by each grid's own
			// data.
			builder.Append(layout.DocumentElement.InnerXml);
			foreach (BaseGridNode gridNode in GetGridNodes())
			{
				gridNode.AppendGridData(builder);
			}
			// Cleared again so the cached document is not kept between runs.
			ClearCurrentLayoutCache();

			return builder.ToString();
		}

		// An explicit formClass on the layout's table wins; otherwise the platform size is shifted
		// one step down, e.g. platform "Large" gives Medium, and unknown sizes give XSmall.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			// Expects each layout to have a direct table child that carries a formClass attribute.
			string formClass = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;

			switch (formClass)
			{
				case "Small":
					return LayoutSize.Small;
				case "Medium":
					return LayoutSize.Medium;
				case "Large":
					return LayoutSize.Large;
				case "ExtraSmall":
					return LayoutSize.XSmall;
			}

			string platform;

			switch (platform = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size)
			{
				case "Small":
					return LayoutSize.XSmall;
				case "Medium":
					return LayoutSize.Small;
				case "Large":
					return LayoutSize.Medium;
				default:
					return LayoutSize.XSmall;
			}
		}

		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			// Generators run first and all receive layoutRoot while the ControlsDefinitionsTable
			// is still in it. Empty-row cleanup runs last, so rows emptied by the earlier steps
			// are dropped too.
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}

		// Requires a MainContainer table, which receives the content of every on-demand Filters
		// node anywhere in the tree.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression xPathExpression = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			XmlNode mainContainerTable = layoutRoot.SelectSingleNode(xPathExpression.Expression);
			if (mainContainerTable == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			foreach (FiltersNode filter in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				// Each filter's layout is parsed separately and imported, because nodes from
				// another XmlDocument cannot be appended directly.
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(filter.GetLayout(s, layoutRoot));
				XmlNode node = mainContainerTable.OwnerDocument.ImportNode(xmlDoc.DocumentElement, true);
				// AppendChild moves the node, so FirstChild advances on each pass. Only the
				// wrapper's children are added, and the loop ends when the wrapper is empty.
				while (node.FirstChild != null)
				{
					mainContainerTable.AppendChild(node.FirstChild);
				}
			}
		}

		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only ActionsNode children rendered as Toolbar get an action bar; each bar's root
			// element is appended whole at the end of layoutRoot.
			foreach (ActionsNode actions in GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string actionLayout = actions.GetLayout(s, layoutRoot);
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(actionLayout);
				XmlNode newNode = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
				layoutRoot.AppendChild(newNode);
			}
			AppendSearchActionIfNecessary(layoutRoot, s);
		}

		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			// Only the first grid that needs a search action is used, so at most one search button
			// is added per layout.
			BaseGridNode gridContainers = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			if (gridContainers != null)
			{
				// The button goes into the first actionBar inside this layout; if none exists, an
				// empty one is created at the end of layoutRoot.
				XmlNode searchLayoutDefinition = layoutRoot.SelectSingleNode("(.//actionBar)[1]");
				if (searchLayoutDefinition == null)
				{
					searchLayoutDefinition = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(searchLayoutDefinition);
				}

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(gridContainers.GetSearchButtonLayout(layoutRoot, s));
				XmlNode newNode1 = layoutRoot.OwnerDocument.ImportNode(doc.DocumentElement, true);
				searchLayoutDefinition.AppendChild(newNode1);
			}
		}

		// A row is removable when its descendants are only rows, cells and tables, and none of
		// those tables has a controlName. For example, row/cell/table/row/cell is removed, while a
		// row holding table controlName="Grid1" is kept.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> deletableRows = new List<XmlNode>();
			// "//row" starts from the document root, so rows of every layout in the document are
			// scanned, not just layoutRoot's.
			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0) //Only rows holding nothing but tables, rows and cells can be removed
				{
					continue;
				}
				List<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				if (tables.Count != 0 && !tables.All(table => table.Attributes["controlName"] == null))
				{
					continue;
				}
				deletableRows.Add(row);
			}
			// Removal waits until the scan ends so the node list being iterated is not changed
			// under it.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// Requires a ContentTable. Every child that implements ISDLayoutGenerator and returns
		// non-empty XML gets its own row and cell, in child order.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression xPathExpression = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			XmlNode contentTableNode = layoutRoot.SelectSingleNode(xPathExpression.Expression);
			if (contentTableNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}
			StringBuilder rowData = new StringBuilder();
			foreach (BaseDesignerNode node in this.Children)
			{
				if (node is ISDLayoutGenerator)
				{
					string data = ((ISDLayoutGenerator)node).GetLayout(s, layoutRoot);
					if (!string.IsNullOrEmpty(data))
					{
						rowData.Append(SDLayoutHelper.BeginTableRow());
						rowData.Append(SDLayoutHelper.BeginTableCell());
						rowData.Append(data);
						rowData.Append(SDLayoutHelper.EndTableCell());
						rowData.Append(SDLayoutHelper.EndTableRow());
					}
				}
			}
			// Assigning InnerXml discards whatever the template table held before.
			contentTableNode.InnerXml = rowData.ToString();
			SDLayoutHelper.FixRowHeightProperties(contentTableNode);
			// Runs after FixRowHeightProperties, so full-screen rows get "100%" even if that step
			// set another height.
			UpdateRowStylePropertyForFullScreenItems(contentTableNode);
			// Looks up the same XPath under layoutRoot and puts contentTableNode in that position.
			ReplaceNode(xPathExpression, contentTableNode, layoutRoot);
		}

		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			// When level-one actions are rendered in the layout itself, the FloatingActionsTable
			// is removed from the template and nothing is generated here.
			SDPanelDesignerSettings designerSettings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			XmlNode floatingActionTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
			if (designerSettings.GenerateLevel1ActionsInLayout)
			{
				if (floatingActionTable != null)
				{
					floatingActionTable.ParentNode.RemoveChild(floatingActionTable);
				}
				return;
			}
			// A template without a FloatingActionsTable gets no floating buttons.
			if (floatingActionTable == null)
			{
				return;
			}
			StringBuilder rowText = new StringBuilder();
			// One row per Level1 action anywhere in the tree; actions already placed in a toolbar
			// are skipped so they are not shown twice.
			foreach (ActionNode node in SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				if (node.IsIncludedInToolbar())
				{
					continue;
				}
				rowText.Append(SDLayoutHelper.BeginTableRow());
				rowText.Append(SDLayoutHelper.BeginTableCell());
				rowText.Append(node.GetLayoutForButtonAction(layoutRoot));
				rowText.Append(SDLayoutHelper.EndTableCell());
				rowText.Append(SDLayoutHelper.EndTableRow());
			}
			floatingActionTable.InnerXml = rowText.ToString();
		}

		// Removes the first ControlsDefinitionsTable under layoutRoot, if there is one; the
		// argument is typed object and cast to XmlNode.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode controlDefinition;
			XPathExpression xPathExpression;
			xPathExpression = XPathExpression.Compile(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			controlDefinition = (XmlNode)((XmlNode)layoutRoot).SelectSingleNode(xPathExpression.Expression);

			if (controlDefinition != null)
			{
				controlDefinition.ParentNode.RemoveChild(controlDefinition);
			}
		}

		//Depth traversal of the tree.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			// The embedded page names are gathered once and passed to every level of the
			// recursion.
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// Names get a "&" prefix so they can be compared directly with a data element's
			// attribute value, e.g. "&EmbeddedPage1".
			return SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// Returns true when the subtree holds a grid, or a data element bound to an embedded page
		// variable; such content needs the full height.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			if (node.Name == "grid")
			{
				return true;
			}

			if (node.Name == "data" &&
				node.Attributes != null &&
				node.Attributes["attribute"] != null &&
				embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}

			if (node.Name == "table")
			{
				// Every child is visited, with no short-circuit, so rows after a full-screen row
				// still get their heights set.
				bool[] result = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode childNode = node.ChildNodes.Item(i);
					result[i] = UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
					// A full-screen row always gets "100%". Any other row gets "pd" only if it had
					// no rowHeight, so existing heights are kept. For example, a row holding a
					// grid becomes "100%", while a sibling with rowHeight "50dip" keeps it.
					if (childNode.Attributes["rowHeight"] == null || result[i])
					{
						// Appending an attribute with an existing name replaces the old one, so
						// this also overwrites a prior rowHeight.
						childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
						childNode.Attributes["rowHeight"].Value = result[i] ? "100%" : "pd";
					}
				}

				return result.Any(b => b);
			}

			// Non-table nodes OR together every child's result, again with no short-circuit, so
			// nested tables are all processed.
			bool childNodeRequiresLargeHeight = false;

			foreach (XmlNode clildNodeToProcess in node.ChildNodes)
			{
				childNodeRequiresLargeHeight |= UpdateRowStylePropertyForFullScreenItems(clildNodeToProcess, embeddedPagesVariableNames);
			}

			return childNodeRequiresLargeHeight;
		}

		// A null reference and one that does not resolve to an SDPanel both raise the same
		// exception.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference layoutObjectReference = this.LayoutObject;
			if (layoutObjectReference == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}
			GarmeLin.WorkWithDevices.Objects.SDPanel layoutObject = layoutObjectReference.GetKBObject(kBModel) as GarmeLin.WorkWithDevices.Objects.SDPanel;
			if (layoutObject == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}
			XmlDocument layoutXml = new XmlDocument();
			// The panel element is serialized in KBDoc format under a new "detail" root, the shape
			// GetLayout and GetCurrentLayoutFromXML query with "//layout".
			XmlElement element = (XmlElement)layoutXml.CreateElement("detail");
			layoutObject.PatternPart.PanelElement.ToXml(element, Jalnora.Packages.Patterns.Objects.SerializationFormat.KBDoc);
			layoutXml.AppendChild(element);
			return layoutXml;
		}

		private void ClearCurrentLayoutCache()
		{
			// Setting this to null makes the next LoadCurrentLayouts call rebuild the document.
			currentLayouts = null;
		}

		// Builds from this designer's own KBObject rather than the LayoutObject template. Uses
		// double-checked locking on this instance, so concurrent callers serialize it only once.
		private void LoadCurrentLayouts()
		{
			SDForm syncRoot = this;
			if (currentLayouts == null)
			{
				lock (syncRoot)
				{
					if (currentLayouts == null)
					{
						GarmeLin.WorkWithDevices.Objects.SDPanel panel = this.FormDesignerPart.KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
						XmlDocument doc = new XmlDocument();
						XmlElement element = (XmlElement)doc.CreateElement("detail");
						panel.PatternPart.PanelElement.ToXml(element, Jalnora.Packages.Patterns.Objects.SerializationFormat.KBDoc);
						doc.AppendChild(element);
						currentLayouts = doc;
					}
				}
			}
		}

		/// <summary>
		/// Returns the current layout matching the platform and orientation of the given layout.
		/// </summary>
		/// <param name="layoutToFind"></param>
		/// <returns></returns>
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();
			object platform = layoutToFind.Attributes["Platform"] != null ? layoutToFind.Attributes["Platform"].Value : null;
			string platformName = (string)platform;
			object orientation = layoutToFind.Attributes["Orientation"] != null ? layoutToFind.Attributes["Orientation"].Value : null;
			string orientationValue = (string)orientation;
			foreach (XmlNode current in currentLayouts.SelectNodes("//layout"))
			{
				object obj2 = current.Attributes["Platform"] != null ? current.Attributes["Platform"].Value : null;
				string platform2 = (string)obj2;
				object orientation2 = current.Attributes["Orientation"] != null ? current.Attributes["Orientation"].Value : null;
				string orientation2Value = (string)orientation2;
				if (platform2 == platformName && orientation2Value == orientationValue)
				{
					return current;
				}
			}
			return null;
		}

		// Wraps everything in a single Composite block, with an empty user section after the
		// inherited code.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");
			// Passing true strips the Composite markers from inherited code, so only the outer
			// pair remains.
			AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("EndComposite");
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			// The user subroutine gets an empty generated body.
			return string.Empty;
		}

		[BaseDesignerNodeMethodImplementer("UserRefresh")]
		public string GenerateUserRefreshEvent()
		{
			return string.Empty;
		}

		// Inherited layout code comes first, then the user section, then a call to the UserRefresh
		// subroutine under its generated event name.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Refresh", false);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			AppendDynamicLayoutStandardCode(sb, "Start", false);
			UserMethodGeneratorHelper helper = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(helper.GetUserSectionStart());
			sb.AppendLine(helper.GetUserSectionEnd());
			sb.AppendLine("Do " + this.GetEventNameFromId("UserStart"));
			return sb.ToString();
		}

		// Generated methods take no parameters.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returning false means user-defined parameters are not kept for these methods.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Adds the event source from every LayoutContent node in the tree; matches of another node
		// type and blank results are skipped. Each block is framed by start and end comments
		// naming its dynamic layout.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (BaseDesignerNode layoutNode in this.SelectElements(".//LayoutContent"))
			{
				LayoutContentNode layoutContentNode = layoutNode as LayoutContentNode;
				if (layoutContentNode == null)
				{
					continue;
				}
				string dynamicEventString = layoutContentNode.GetStandardMethodSource(eventId);

				if (removeCompositeMarker && !string.IsNullOrEmpty(dynamicEventString))
				{
					//remove Composite markers
					dynamicEventString = Regex.Replace(dynamicEventString, "EndComposite", "", RegexOptions.IgnoreCase);
					dynamicEventString = Regex.Replace(dynamicEventString, "Composite", "", RegexOptions.IgnoreCase);
				}

				if (string.IsNullOrEmpty(dynamicEventString) || string.IsNullOrEmpty(dynamicEventString.Trim()))
				{
					continue;
				}

				sb.AppendLine();
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				sb.AppendLine(dynamicEventString);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContentNode.DynamicLayout.GetName(this.FormDesignerPart.Model)));
			}
		}

		// True when at least one Action anywhere in the tree uses conditional confirmation.
		private bool ContainsConfirmActions()
		{
			return !this.SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
		}

		// ActivityList and its item variable are always yielded. The paging, search and
		// confirmation groups are added only when some grid or action needs them, and each is
		// yielded once however many need it.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable activityListVariable = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList", activityListVariable);
			yield return new FormVariable(activityListVariable, "ActivityList");

			Variable activityListItemVariable = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", activityListItemVariable);
			yield return new FormVariable(activityListItemVariable, "ActivityListItem");

			IEnumerable<BaseGridNode> gridNodes = this.GetGridNodes();
			if (gridNodes.Any(grid => grid.RequiresPagingVariables()))
			{
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC, Length = 10 }, "start");
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC, Length = 10 }, "count");
			}

			if (gridNodes.Any(grid => grid.RequiresSearchVariables()))
			{
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.VARCHAR, Length = 1000 }, "SearchText");
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.NUMERIC, Length = 10 }, "SearchField");
			}

			if (this.ContainsConfirmActions())
			{
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.VARCHAR, Length = 100 }, "ConfirmMessage");
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, "ConfirmationRequired");
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.Boolean }, "ConfirmResponse");
			}
		}

		public override int GetHelpPageId()
		{
			return 20913;
		}

		/// <summary>
		/// Returns all the grid nodes inside the layout. This methods performs a search on each request for grid nodes. It should be used only when the result is supossed to be used only once. Otherwise it should be cached.
		/// </summary>
		/// <returns></returns>
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			return SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		// Replaces the first node matching the expression under webPanelDocument within its
		// parent. The match must exist and have a parent.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
        {
			XmlNode nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);

			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
        }

		// Typed overload of the static ReplaceNode, with the same behaviour;
		// GenerateSDPanelContent uses it.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);

			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}
	}
}
