/*
 * Builds the final layout XML and event source for a panel designer root node. GetLayout loads the
 * LayoutObject panel's XML as a template, picks a LayoutSize for each layout element, and fills
 * that layout from child nodes through a fixed sequence of generation steps. It then appends each
 * grid's data. The currentLayouts cache, read by GetCurrentLayoutFromXML, is cleared at the start
 * and end of every GetLayout pass. The Generate*Event methods and GetVariables supply event code
 * and form variables, and both depend on which grids, actions and layout contents the node tree
 * holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Attributes;
using Artech.Common.Framework.Organizations;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.Storage;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Delegation;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Attributes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.External;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SD.Layout;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Categories;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects.Types;
using Artech.Common.Collections;
using Jalnora.SELDAZO.SDPanelBuilderGen.Serializers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Loading;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutComparer;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Nodes;
using Artech.Common.Collections.Interfaces;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Common.Serialization;
using GarmeLin.WorkWithDevices;
using System.ComponentModel;
using GarmeLin.WorkWithDevices.Parts;
using System.Xml;
using LanviRa.Resources;
using Artech.Genexus.Common.Expressions;
using System.Text.RegularExpressions;
using System.Diagnostics;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	// These attributes declare the variables, control and methods this node exposes. The MethodDef
	// ids Start, ClientStart, Refresh, UserStart and UserRefresh are matched by the
	// BaseDesignerNodeMethodImplementer attributes on the generator methods below.
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Direct, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Direct, "ConfirmMessage", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Direct, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Direct, "ActivityListItem", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Direct, ControlVisibilityType_Enum.Direct, "TableConditionalConfirm", true)]
	[MethodDef("Start", MethodType_Enum.Direct, MethodVisibilityType_Enum.Standard, "Start")]
	[MethodDef("ClientStart", MethodType_Enum.Direct, MethodVisibilityType_Enum.Standard, "ClientStart")]
	[MethodDef("UserRefresh", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_Refresh'")]
	[MethodDef("UserStart", MethodType_Enum.User, MethodVisibilityType_Enum.Protected, "'U_Start'")]
	[MethodDef("Refresh", MethodType_Enum.Direct, MethodVisibilityType_Enum.Standard, "Refresh")]
	[NodeDefinitionAttribute("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("SearchField", VariableVisibilityType_Enum.Direct, "SearchField", true)]
	[VariableDef("count", VariableVisibilityType_Enum.Direct, "count", true)]
	[VariableDef("OrderBy", VariableVisibilityType_Enum.Direct, "OrderedBy", true)]
	[VariableDef("SearchText", VariableVisibilityType_Enum.Direct, "SearchText", true)]
	[VariableDef("start", VariableVisibilityType_Enum.Direct, "start", true)]
	[VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Direct, "ConfirmResponse", true)]
	public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		// Uses Title when it has text; a null or empty Title falls back to the base caption, so an
		// untitled node still shows one.
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(Title))
					return base.InternalCaption;
				return Title;
			}
		}

		// Stored in the property bag under "Title". GetLayout also copies it into the panel
		// object's "description" property.
		[NodePropertyDefinitionAttribute()]
		[DefaultValue("")]
		public string Title
		{
			get
			{
				return GetPropertyValue<string>("Title");
			}
			set
			{
				SetPropertyValue("Title", value);
			}
		}

		// Names the panel whose serialized layout serves as the template in GetLayoutObjectXML.
		// Its default comes from GetDefaultValue, which reads it from the designer settings.
		[KBObjectReferenceSettingsAttribute(typeof(GarmeLin.WorkWithDevices.Objects.SDPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinitionAttribute()]
		public KBObjectReference LayoutObject
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("LayoutObject");
			}
			set
			{
				SetPropertyValue("LayoutObject", value);
			}
		}

		#region INodeGetDefaultValue Members
		// Only "LayoutObject" has a resolver. Any other property name throws, with the name and
		// this node's Path in the message, so adding a default resolver to another property needs
		// a new branch here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "LayoutObject")
			{
				value = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().LayoutObject;
				return true;
			}

			throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}
		#endregion

		#region IGetCommands Members

		// Iterator: each enumeration creates six new command instances, always in this order.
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

		#region IExternalLayout Member

		// The cache is cleared before the pass, so any GetCurrentLayoutFromXML call made during it
		// reads the panel's current XML. It is cleared again afterwards, so no cached document
		// outlives the call.
		public string GetLayout()
		{
			ClearCurrentLayoutCache();
			// Throws SDPanelDesignerException when LayoutObject is unset or does not resolve to an
			// SDPanel.
			XmlDocument layout = GetLayoutObjectXML(this.FormDesignerPart.Model);

			(this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", Title);

			// "//layout" matches layout elements at any depth. Each one is sized and filled
			// independently.
			XmlNodeList layouts = layout.SelectNodes("//layout");

			foreach (XmlNode layoutNode in layouts)
			{
				LayoutSize size = this.GetLayoutSizeFromLayout(layoutNode);
				this.UpdateLayoutContent(layoutNode, size);
			}

			StringBuilder layoutBuilder = new StringBuilder();
			// Only the inner XML of the "detail" wrapper is returned, so the wrapper element
			// itself is dropped from the result.
			layoutBuilder.Append(layout.DocumentElement.InnerXml);

			// Grid data goes after all layouts, in the order GetGridNodes returns the grids.
			foreach (BaseGridNode grid in this.GetGridNodes())
			{
				grid.AppendGridData(layoutBuilder);
			}

			ClearCurrentLayoutCache();
			return layoutBuilder.ToString();
		}

		// The table's formClass is used first when it names a size directly, e.g. "Medium" gives
		// LayoutSize.Medium. Otherwise the platform settings size is shifted down one step:
		// "Large" gives Medium, "Medium" gives Small, and "Small" or any other value gives
		// ExtraSmall.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			string layoutFormClass = ((XmlNode)layoutNode.SelectSingleNode("table")).Attributes["formClass"].Value;

			if (layoutFormClass == "ExtraSmall")
			{
				return LayoutSize.ExtraSmall;
			}
			else if (layoutFormClass == "Small")
			{
				return LayoutSize.Small;
			}
			else if (layoutFormClass == "Medium")
			{
				return LayoutSize.Medium;
			}
			else if (layoutFormClass == "Large")
			{
				return LayoutSize.Large;
			}

			layoutFormClass = SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;

			if (layoutFormClass == "Small")
			{
				return LayoutSize.ExtraSmall;
			}
			else if (layoutFormClass == "Medium")
			{
				return LayoutSize.Small;
			}
			else if (layoutFormClass == "Large")
			{
				return LayoutSize.Medium;
			}

			return LayoutSize.ExtraSmall;
		}

		// Order matters. ContentTable is filled first. Dialogs, floating buttons and action bars
		// are added next. Row cleanup runs last, so rows left holding only empty cells, for
		// example after the control definitions table is removed, are dropped too.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			this.GenerateSDPanelContent(layoutRoot, s);
			this.GenerateDialogs(layoutRoot, s);
			this.GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			this.GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			this.CleanupEmptyRows(layoutRoot);
		}

		// Requires a MainContainer table and throws otherwise. Only the Expression string of the
		// compiled XPath is used for the lookup.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression containerExpression = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");

			XmlNode container = (XmlNode)layoutRoot.SelectSingleNode(containerExpression.Expression);
			if (container == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);

			IEnumerable<BaseDesignerNode> filters = this.SelectElements("//Filters[@VisualizationMode='OnDemand']");
			// Each on-demand Filters node contributes a layout whose root's children, not the root
			// itself, are moved into MainContainer.
			foreach (FiltersNode filter in filters)
			{
				XmlDocument layoutDocument = new XmlDocument();
				layoutDocument.LoadXml(filter.GetLayout(s, layoutRoot));
				XmlNode importedNode = container.OwnerDocument.ImportNode(layoutDocument.DocumentElement, true);
				// AppendChild moves the node out of importedNode, so FirstChild advances on each
				// pass. Moving nodes inside a foreach over ChildNodes would disturb that
				// enumeration.
				while (importedNode.FirstChild != null)
				{
					container.AppendChild(importedNode.FirstChild);
				}
			}
		}

		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			// Only direct ActionsNode children rendered as Toolbar are used. Each one's layout
			// root element is appended to the end of the layout.
			foreach (ActionsNode actionsNode in this.GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string layoutForAction = actionsNode.GetLayout(s, layoutRoot);
				XmlDocument document = new XmlDocument();
				document.LoadXml(layoutForAction);
				XmlNode importedNode = layoutRoot.OwnerDocument.ImportNode(document.DocumentElement, true);
				layoutRoot.AppendChild(importedNode);
			}
			this.AppendSearchActionIfNecessary(layoutRoot, s);
		}

		// At most one search button is added: for the first grid that requires a search action,
		// even when several grids do.
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			BaseGridNode grid = this.GetGridNodes().Where(g => g.RequiresSearchAction()).FirstOrDefault();
			if (grid == null) //No Search Action Required
				return;

			// Created on every call, but attached only when the layout has no actionBar yet.
			// Otherwise the first existing one, possibly added by GenerateActionBars just before,
			// receives the button.
			XmlNode actionBar = (XmlNode)layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
			XmlNode actionBarNode = ((XmlNode)layoutRoot.SelectSingleNode("(.//actionBar)[1]"));
			if (actionBarNode == null)
			{
				layoutRoot.AppendChild(actionBar);
			}
			else
			{
				actionBar = actionBarNode;
			}

			XmlDocument document = new XmlDocument();
			document.LoadXml(grid.GetSearchButtonLayout(layoutRoot, s));
			XmlNode importedNode = layoutRoot.OwnerDocument.ImportNode(document.DocumentElement, true);
			actionBar.AppendChild(importedNode);
		}

		// "//row" is an absolute path, so rows of every layout in the owning document are checked
		// on each call. Candidates are collected first and removed afterwards, so the node list is
		// not changed while it is iterated.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> deletableRows = new List<XmlNode>();
			foreach (XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				// A row is kept if any descendant element is something other than row, cell or
				// table. Text nodes are not elements, so they do not keep a row.
				if (row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count != 0)
				{
					continue;
				}

				IEnumerable<XmlNode> tables = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
				// Example: row > cell > table with no controlName is deleted. A row holding a
				// table with controlName set is kept, even when that table is empty.
				if (tables.All(table => table.Attributes["controlName"] == null))
				{
					deletableRows.Add(row);
				}
			}

			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}

		// Requires a ContentTable and throws otherwise. Its template content is discarded and
		// rebuilt from the direct children, in child order.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression containerExpression = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");

			XmlNode container = (XmlNode)layoutRoot.SelectSingleNode(containerExpression.Expression);
			if (container == null)
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);

			StringBuilder gridLayout = new StringBuilder();
			foreach (BaseDesignerNode child in this.Children)
			{
				String layoutForChild = String.Empty;
				if (child is ISDLayoutGenerator)
				{
					layoutForChild = ((ISDLayoutGenerator)child).GetLayout(s, layoutRoot);
				}

				// Children that do not implement ISDLayoutGenerator, or return an empty layout,
				// add no row.
				if (!String.IsNullOrEmpty(layoutForChild))
				{
					gridLayout.Append(SDLayoutHelper.BeginTableRow());
					gridLayout.Append(SDLayoutHelper.BeginTableCell());
					gridLayout.Append(layoutForChild);
					gridLayout.Append(SDLayoutHelper.EndTableCell());
					gridLayout.Append(SDLayoutHelper.EndTableRow());
				}
			}

			// Setting InnerXml parses the concatenated child layouts, so a malformed child layout
			// raises an XmlException here.
			container.InnerXml = gridLayout.ToString();

			SDLayoutHelper.FixRowHeightProperties(container);

			// Runs after FixRowHeightProperties, so grids and embedded pages get a rowHeight of
			// "100%" even where a height was set in that step.
			this.UpdateRowStylePropertyForFullScreenItems(container);

			// Binds to the instance overload, whose typed parameters are more specific than the
			// static one's object parameters.
			this.ReplaceNode(containerExpression, container, layoutRoot);
		}

		// Does nothing when the layout lacks a FloatingActionsTable. When the
		// GenerateLevel1ActionsInLayout setting is on, the table is removed instead of filled.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			IEnumerable<BaseDesignerNode> level1Actions = this.SelectElements("//Action[@ButtonType=\"Level1\"]");
			SDPanelDesignerSettings sdPanelSettings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			XmlNode floatingActionsTable = (XmlNode)layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");

			if (floatingActionsTable == null)
			{
				return;
			}

			if (sdPanelSettings.GenerateLevel1ActionsInLayout)
			{
				floatingActionsTable.ParentNode.RemoveChild(floatingActionsTable);
				return;
			}

			StringBuilder roundButtonsLayout = new StringBuilder();
			// One row and cell per Level1 action that is not in the toolbar. With no such actions,
			// the table ends up empty but keeps its controlName, so CleanupEmptyRows leaves its
			// row.
			foreach (ActionNode action in level1Actions.OfType<ActionNode>())
			{
				if (!action.IsIncludedInToolbar())
				{
					roundButtonsLayout.Append(SDLayoutHelper.BeginTableRow());
					roundButtonsLayout.Append(SDLayoutHelper.BeginTableCell());
					roundButtonsLayout.Append(action.GetLayoutForButtonAction(layoutRoot));
					roundButtonsLayout.Append(SDLayoutHelper.EndTableCell());
					roundButtonsLayout.Append(SDLayoutHelper.EndTableRow());
				}
			}

			floatingActionsTable.InnerXml = roundButtonsLayout.ToString();
		}

		// Removes only the first ControlsDefinitionsTable under the layout, if there is one.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode controlDefinitionsJustThrowNode = (XmlNode)((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			if (controlDefinitionsJustThrowNode != null)
			{
				controlDefinitionsJustThrowNode.ParentNode.RemoveChild(controlDefinitionsJustThrowNode);
			}
		}

		// Computes the embedded-page variable names once, then walks the tree with them.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}

		// Prefixes each EmbeddedPage variable name with "&", matching how a data element's
		// "attribute" value refers to a variable. Example: variable X gives "&X".
		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			return this.SelectElements("//EmbeddedPage")
				.Select(n => String.Concat("&", n.GetVariableNameFromId("EmbeddedPage")));
		}

		// Returns true when the subtree holds a grid, a tab, or a data element bound to an
		// embedded-page variable. For a table, each child gets rowHeight "100%" if its subtree
		// returns true. Otherwise it gets "pd", but only when it has no rowHeight yet. Example:
		// table > row > cell > grid returns true from the grid and from the cell, so the row gets
		// "100%" and the table returns true to its own parent.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			if (node.Name == "grid")
			{
				return true;
			}
			else if (node.Name == "data" && node.Attributes != null && (node.Attributes["attribute"]) != null &&
				embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}
			else if (node.Name == "table")
			{
				bool[] isFullScreenChildOrGrid = new bool[node.ChildNodes.Count];
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					XmlNode childNode = node.ChildNodes.Item(i);
					isFullScreenChildOrGrid[i] = this.UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
					if (childNode.Attributes["rowHeight"] == null || isFullScreenChildOrGrid[i]) //Override always when it is a grid or a variable with an embedded page
					{
						// XmlAttributeCollection.Append replaces an existing attribute of the same
						// name, so rowHeight is never duplicated.
						childNode.Attributes.Append(childNode.OwnerDocument.CreateAttribute("rowHeight"));
						childNode.Attributes["rowHeight"].Value = isFullScreenChildOrGrid[i] ? "100%" : "pd";
					}
				}
				return isFullScreenChildOrGrid.Any(b => b);
			}
			else
			{
				bool any = false;
				if (node.Name == "tab")
				{
					any = true;
				}

				foreach (XmlNode childNode in node.ChildNodes)
				{
					// The non-short-circuit "|=" visits every child, so nested tables are updated
					// even after a full-screen child has been found.
					any |= this.UpdateRowStylePropertyForFullScreenItems(childNode, embeddedPagesVariableNames);
				}

				return any;
			}
		}

		// Serializes the referenced panel's PanelElement into a new "detail" element, which
		// becomes the document root. A null reference and an object that is not an SDPanel raise
		// the same message.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference layoutObjectReference = this.LayoutObject;

			if (layoutObjectReference == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}

			SDPanel patternInstance = layoutObjectReference.GetKBObject(kBModel) as SDPanel;
			if (patternInstance == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}
			XmlDocument document = new XmlDocument();
			XmlElement element = (XmlElement)document.CreateElement("detail");
			patternInstance.PatternPart.PanelElement.ToXml(element, Jalnora.Packages.Patterns.Objects.SerializationFormat.Standard);

			document.AppendChild(element);
			return document;
		}

		private void ClearCurrentLayoutCache()
		{
			currentLayouts = null;
		}

		// Double-checked locking on this loads the document at most once per cache cycle. It
		// serializes this node's own KBObject, not the LayoutObject template.
		private void LoadCurrentLayouts()
		{
			if (currentLayouts == null)
			{
				lock (this)
				{
					if (currentLayouts == null)
					{
						SDPanel sdpanel = this.FormDesignerPart.KBObject as SDPanel;
						XmlDocument document = new XmlDocument();
						XmlElement element = (XmlElement)document.CreateElement("detail");
						sdpanel.PatternPart.PanelElement.ToXml(element, Jalnora.Packages.Patterns.Objects.SerializationFormat.Standard);
						document.AppendChild(element);

						currentLayouts = document;
					}
				}
			}
		}

		// Returns the first cached layout whose Platform and Orientation attribute values both
		// equal those of layoutToFind. A missing attribute counts as null and matches only another
		// missing attribute. Returns null when nothing matches.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();

			string platformToFind = layoutToFind.Attributes["Platform"] != null ? (string)layoutToFind.Attributes["Platform"].Value : null;
			string formClassToFind = layoutToFind.Attributes["Orientation"] != null ? (string)layoutToFind.Attributes["Orientation"].Value : null;

			foreach (XmlNode layout in currentLayouts.SelectNodes("//layout"))
			{
				string platform = layout.Attributes["Platform"] != null ? (string)layout.Attributes["Platform"].Value : null;
				string formClass = layout.Attributes["Orientation"] != null ? (string)layout.Attributes["Orientation"].Value : null;

				if (platform == platformToFind &&
					formClass == formClassToFind)
				{
					return layout;
				}
			}
			return null;
		}

		#endregion

		#region Methods & Events Generators

		// Output order: inherited layout code, then empty user-section markers, then a "Do" call
		// of the UserStart event, so user code runs after the inherited code.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			this.AppendDynamicLayoutStandardCode(sb, "Start", false);
			UserMethodGeneratorHelper userStartHelper = new UserMethodGeneratorHelper("Start");
			sb.AppendLine(userStartHelper.GetUserSectionStart());
			sb.AppendLine(userStartHelper.GetUserSectionEnd());
			sb.AppendLine(String.Concat("Do ", this.GetEventNameFromId("UserStart")));
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();
			this.AppendDynamicLayoutStandardCode(sb, "Refresh", false);
			UserMethodGeneratorHelper userRefreshHelper = new UserMethodGeneratorHelper("Refresh");
			sb.AppendLine(userRefreshHelper.GetUserSectionStart());
			sb.AppendLine(userRefreshHelper.GetUserSectionEnd());
			sb.AppendLine(String.Concat("Do ", this.GetEventNameFromId("UserRefresh")));
			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			return String.Empty;
		}

		[BaseDesignerNodeMethodImplementer("UserRefresh")]
		public string GenerateUserRefreshEvent()
		{
			return String.Empty;
		}

		// Wraps everything in Composite/EndComposite and strips those markers from the inherited
		// code, so the blocks are not nested. Unlike Start, it adds no "Do" call.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Composite");
			this.AppendDynamicLayoutStandardCode(sb, "ClientStart", true);
			UserMethodGeneratorHelper userStartHelper = new UserMethodGeneratorHelper("ClientStart");
			sb.AppendLine(userStartHelper.GetUserSectionStart());
			sb.AppendLine(userStartHelper.GetUserSectionEnd());
			sb.AppendLine("EndComposite");
			return sb.ToString();
		}

		// Null parameters and false mean no generated method here declares parameters or keeps the
		// user's own.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion

		#region Auxiliar Methods
		// Only LayoutContent elements that are LayoutContentNode instances contribute. Each
		// non-blank source for eventId is framed by "//+ ... start" and "//- ... end" comment
		// lines naming its layout.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (BaseDesignerNode layoutContenNode in this.SelectElements(".//LayoutContent"))
			{
				if (layoutContenNode is LayoutContentNode)
				{
					LayoutContentNode layoutContent = (LayoutContentNode)layoutContenNode;
					string code = (string)layoutContent.GetStandardMethodSource(eventId);

					if (removeCompositeMarker && !String.IsNullOrEmpty(code))
					{
						// "EndComposite" must be removed before "Composite"; in the other order,
						// "EndComposite" would leave "End" behind. Both replacements are
						// case-insensitive and also match inside longer words.
						code = Regex.Replace(code, "EndComposite", "", RegexOptions.IgnoreCase);
						code = Regex.Replace(code, "Composite", "", RegexOptions.IgnoreCase);
					}

					if (!String.IsNullOrEmpty(code) && !String.IsNullOrEmpty(code.Trim()))
					{
						sb.AppendLine();
						sb.AppendLine(String.Format("//+ Code inherited form layout {0} start", layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)));
						sb.AppendLine(code);
						sb.AppendLine(String.Format("//- Code inherited form layout {0} end", layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					}
				}
			}
		}
		#endregion

		#region IVariablesGenerator

		// Lazy iterator with a fresh Variable for each yield. ActivityList and ActivityListItem
		// are always yielded. start/count are added when any grid needs paging,
		// SearchText/SearchField when any grid needs search, and the three confirmation variables
		// when any action has conditional confirmation.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var = null;

			var = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "K2BActivityList", var);
			yield return new FormVariable(var, "ActivityList");

			var = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "K2BActivityList.K2BActivityListItem", var);
			yield return new FormVariable(var, "ActivityListItem");

			IEnumerable<BaseGridNode> grids = this.GetGridNodes();

			// Each Any re-enumerates grids, so the element selection runs again each time.
			if (grids.Any(grid => grid.RequiresPagingVariables()))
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

			if (grids.Any(grid => grid.RequiresSearchVariables()))
			{
				var = new Variable(varPart);
				var.Type = eDBType.VARCHAR;
				var.Length = 1000;
				yield return new FormVariable(var, "SearchText");

				var = new Variable(varPart);
				var.Type = eDBType.NUMERIC;
				var.Length = 10;
				yield return new FormVariable(var, "SearchField");
			}

			if (this.ContainsConfirmActions())
			{
				var = new Variable(varPart);
				var.Type = eDBType.VARCHAR;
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

		#endregion

		// True when at least one Action element has Confirm set to "Conditional".
		private bool ContainsConfirmActions()
		{
			return SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty() == false;
		}

		// Uses an "as" cast, so a selected element that is not a BaseGridNode comes through as
		// null rather than being filtered out.
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			return SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}

		public override int GetHelpPageId()
		{
			return 20913;
		}

		// Casts its object arguments and throws InvalidCastException on other types. It replaces
		// the first match under webPanelDocument within that match's parent.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToReplace = (XmlNode)((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);

			((XmlNode)nodeToReplace.ParentNode).ReplaceChild(((XmlNode)newNode), ((XmlNode)nodeToReplace));
		}


		// Typed form of the static overload: finds the first match under xmlNode and puts newNode
		// in its place within the match's parent.
		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = (XmlNode)xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);

			((XmlNode)nodeToReplace.ParentNode).ReplaceChild(newNode, nodeToReplace);
		}
	}
}
