/*
 * Generates a mobile panel's layout XML and event source from a tree of designer nodes by filling
 * in a template panel chosen through the LayoutObject property. GetLayout serializes the template,
 * and for each of its layouts it writes child node output into the ContentTable, adds on-demand
 * filter dialogs, floating buttons and action bars, and then strips helper tables and empty rows.
 * Grid data is appended after the layouts. The event generators wrap code taken from each
 * LayoutContent node in marker comments, and GetVariables declares paging, search and confirmation
 * variables only when some grid or action needs them. currentLayouts holds the serialized form of
 * the panel being edited, filled on demand and cleared at the start and end of GetLayout.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using LanviRa.Resources;

using Artech.Common.Properties;
using Artech.Common.Collections;

using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.WorkWithDevices.Objects;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	 // Registers the root node and declares its standard events, the two internal user events, the
	 // hidden variables and the hidden TableConditionalConfirm control that generation relies on.
	 // The interfaces it implements let the designer ask it for variables, event source, default
	 // values, the root layout and context commands.
	 [NodeDefinition("SDPanel", false, "LanviRa.Resources.Icons, SDPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	 [MethodDef("Refresh", MethodType_Enum.Std, MethodVisibilityType_Enum.AlwaysVisible, "Refresh", false)]
	 [MethodDef("ClientStart", MethodType_Enum.Std, MethodVisibilityType_Enum.AlwaysVisible, "ClientStart", false)]
	 [MethodDef("Start", MethodType_Enum.Std, MethodVisibilityType_Enum.AlwaysVisible, "Start", false)]
	 [MethodDef("UserRefresh", MethodType_Enum.Internal, MethodVisibilityType_Enum.HiddenOrUser, "'U_Refresh'", false)]
	 [MethodDef("UserStart", MethodType_Enum.Internal, MethodVisibilityType_Enum.HiddenOrUser, "'U_Start'", false)]
	 [VariableDef("SearchField", VariableVisibilityType_Enum.Hidden, "SearchField", true)]
	 [VariableDef("count", VariableVisibilityType_Enum.Hidden, "count", true)]
	 [VariableDef("OrderBy", VariableVisibilityType_Enum.Hidden, "OrderedBy", true)]
	 [VariableDef("SearchText", VariableVisibilityType_Enum.Hidden, "SearchText", true)]
	 [VariableDef("start", VariableVisibilityType_Enum.Hidden, "start", true)]
	 [VariableDef("ConfirmResponse", VariableVisibilityType_Enum.Hidden, "ConfirmResponse", true)]
	 [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
	 [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	 [VariableDef("ActivityList", VariableVisibilityType_Enum.Hidden, "ActivityList", true)]
	 [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Hidden, "ActivityListItem", true)]
	 [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm", true)]
	public partial class SDForm : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, INodeGetDefaultValue, ISDRootLayoutGenerator, IGetCommands
	{
		public override string InternalCaption
		{
			// Falls back to the base caption when Title is null or empty, so a node without a
			// title still shows a name.
			get 
			{
						if(string.IsNullOrEmpty(Title))
			{
				return base.InternalCaption;
			}
							return Title;
			}
		}

		[NodePropertyDefinition()]
		[System.ComponentModel.DefaultValue("")]
			public string Title
			{
				get
				{ 
					return GetPropertyValue<string>("Title");
				}
				set
				{
					SetPropertyValue("Title",  value);
				}
			}
	
		// The template panel whose layouts GetLayout fills; its default is resolved through
		// GetDefaultValue when the parent changes.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[KBObjectReferenceSettings(typeof(SDPanel))]
			public KBObjectReference LayoutObject
			{
				get
				{ 
					return GetPropertyValue<KBObjectReference>("LayoutObject");
				}
				set
				{
					SetPropertyValue("LayoutObject",  value);
				}
			}
	
		// Only LayoutObject has a default, taken from the designer's SDPanelDesignerSettings; any
		// other property name throws instead of returning false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if(propertyName == "LayoutObject")
			{
				SDPanelDesignerSettings designerSettings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
				value = designerSettings.LayoutObject;
				return true;
			}
			
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		
		// Yields the six grid and attribute commands lazily, in this order, each time it is
		// enumerated.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}
		
		// The cache is cleared first so that GetCurrentLayoutFromXML, called by child nodes during
		// generation, reads the panel as it is now, and it is cleared again at the end so no stale
		// copy stays in memory.
		public string GetLayout()
		{
			ClearCurrentLayoutCache();
			
			XmlDocument sdLayoutDocument;

			// Throws if the template reference is missing or does not resolve to an SDPanel.
			sdLayoutDocument = GetLayoutObjectXML(this.FormDesignerPart.Model);

			(this.FormDesignerPart.KBObject as SDPanel).SetPropertyValue("description", this.Title);
			
			// Every layout of the template (for example one per platform and orientation) is
			// filled in place, each with the size read from its own table.
			foreach (XmlNode childNode in sdLayoutDocument.SelectNodes("//layout"))
			{
				LayoutSize layoutSizeToGenerate = GetLayoutSizeFromLayout(childNode);
				UpdateLayoutContent(childNode, layoutSizeToGenerate);
			}

			StringBuilder gridsData = new StringBuilder();
			
			// InnerXml drops the wrapping detail element, so the result is the filled layouts
			// followed directly by each grid's data.
			gridsData.Append(sdLayoutDocument.DocumentElement.InnerXml);
			
			foreach(BaseGridNode grid in GetGridNodes())
			{
				grid.AppendGridData(gridsData);
			}

			ClearCurrentLayoutCache();

			return gridsData.ToString();
		}

		// Reads formClass from the layout's first table; Small, Medium, Large and ExtraSmall map
		// directly. Any other value falls back to the platform's Size setting shifted down one
		// step: a platform Size of "Large" yields Medium, "Medium" yields Small, and "Small" or
		// anything else yields ExtraSmall.
		private LayoutSize GetLayoutSizeFromLayout(XmlNode layoutNode)
		{
			string formClass = layoutNode.SelectSingleNode("table").Attributes["formClass"].Value;
			
			if (String.Equals(formClass, "Small")) return LayoutSize.Small;
			if (String.Equals(formClass, "Medium")) return LayoutSize.Medium;
			if (String.Equals(formClass, "Large")) return LayoutSize.Large;
			if (String.Equals(formClass, "ExtraSmall")) return LayoutSize.ExtraSmall;

			formClass = (string)SDLayoutHelper.GetPlatformSettingsElement(layoutNode, this.FormDesignerPart.Model).Size;
			
			if (String.Equals(formClass, "Small")) return LayoutSize.ExtraSmall;
			if (String.Equals(formClass, "Medium")) return LayoutSize.Small;
			if (String.Equals(formClass, "Large")) return LayoutSize.Medium;
			
			return LayoutSize.ExtraSmall;
		}

		// Order matters: content must be in the ContentTable before dialogs, buttons and action
		// bars are added, ControlsDefinitionsTable is removed after every generator has run, and
		// empty rows are pruned last so that rows left empty by earlier steps are also removed.
		private void UpdateLayoutContent(XmlNode layoutRoot, LayoutSize s)
		{
			GenerateSDPanelContent(layoutRoot, s);
			GenerateDialogs(layoutRoot, s);
			GenerateFloatingActionButtonsIfNecessary(layoutRoot);
			GenerateActionBars(layoutRoot, s);
			RemoveControlDefinitionsFromLayout(layoutRoot);
			CleanupEmptyRows(layoutRoot);
		}
		
		// Throws when the layout has no MainContainer table, even if there are no on-demand
		// filters to add.
		private void GenerateDialogs(XmlNode layoutRoot, LayoutSize s)
		{
			XmlNode mainContainerTableNode = null;
			
			XPathExpression mainContainerTableReference = XPathExpression.Compile(".//table[@controlName=\"MainContainer\"]");
			mainContainerTableNode = layoutRoot.SelectSingleNode(mainContainerTableReference.Expression);
			
			if (mainContainerTableNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainMainContainer);
			}

			// Each on-demand Filters node renders its own dialog XML, and its top-level children
			// become children of MainContainer.
			foreach(FiltersNode f in SelectElements("//Filters[@VisualizationMode='OnDemand']"))
			{
				XmlDocument filtersDocument = new XmlDocument();
				filtersDocument.LoadXml(f.GetLayout(s, layoutRoot));
				XmlNode importFilters = null;
				importFilters = mainContainerTableNode.OwnerDocument.ImportNode(filtersDocument.DocumentElement, true);
				
				// Moving FirstChild until none is left is needed because AppendChild detaches each
				// node from the imported root, which would make an index- or foreach-based loop
				// skip nodes.
				while (importFilters.FirstChild != null)
				{
					mainContainerTableNode.AppendChild(importFilters.FirstChild);
				}
			}
		}
		
		// Each ActionsNode rendered as a toolbar is appended to the layout as one whole imported
		// element, and these are added before the search action so that a toolbar action bar can
		// receive it.
		private void GenerateActionBars(XmlNode layoutRoot, LayoutSize s)
		{
			foreach(ActionsNode actionNode in GetChildrenByType<ActionsNode>().Where(a => a.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				string actionBarLayout = (string)actionNode.GetLayout(s, layoutRoot);
				XmlDocument actions = new XmlDocument();
				actions.LoadXml(actionBarLayout);
				XmlNode sourceNode = null;
				sourceNode = layoutRoot.OwnerDocument.ImportNode(actions.DocumentElement, true);
				layoutRoot.AppendChild(sourceNode);
			}
			
			AppendSearchActionIfNecessary(layoutRoot, s);
		}
		
		// Only the first grid that needs a search action contributes a button. It goes into the
		// first actionBar under the layout, counting any added by GenerateActionBars, and an empty
		// actionBar is appended to the layout when none exists.
		private void AppendSearchActionIfNecessary(XmlNode layoutRoot, LayoutSize s)
		{
			BaseGridNode gridWithSearch = GetGridNodes().FirstOrDefault(g => g.RequiresSearchAction());
			
			if(gridWithSearch != null)
			{
				XmlNode actionBar = null;
				
				actionBar = layoutRoot.SelectSingleNode("(.//actionBar)[1]");

				if(actionBar == null)
				{
					actionBar = layoutRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "actionBar", null);
					layoutRoot.AppendChild(actionBar);
				}

				XmlDocument searchButtonDoc = new XmlDocument();
				searchButtonDoc.LoadXml(gridWithSearch.GetSearchButtonLayout(layoutRoot, s));
				XmlNode sourceNode = null;
				sourceNode = layoutRoot.OwnerDocument.ImportNode(searchButtonDoc.DocumentElement, true);
				actionBar.AppendChild(sourceNode);
			}
		}
		
		// The leading // makes the query search the whole owner document, so rows of every layout
		// in the template are examined on each call.
		private void CleanupEmptyRows(XmlNode layoutRoot)
		{
			List<XmlNode> deletableRows = new List<XmlNode>();
			
			foreach(XmlNode row in layoutRoot.SelectNodes("//row"))
			{
				// A row is a candidate only when it holds nothing but nested rows, cells and
				// tables, i.e. no control, text element or data binding.
				if(row.SelectNodes(".//*[not(self::row or self::cell or self::table)]").Count == 0)
				{
					var tablesWithControlName = new List<XmlNode>(row.SelectNodes(".//table").OfType<XmlNode>());
					
					// Rows whose nested tables carry a controlName are kept, since such tables are
					// named targets that later steps or the runtime look up by name.
					if(tablesWithControlName.Count() == 0 || tablesWithControlName.All(table => table.Attributes["controlName"] == null))
					{
						deletableRows.Add(row);
					}
				}
			}

			// Removal is deferred until the scan is done so the node list being iterated is not
			// changed underneath it.
			deletableRows.ForEach(deletableRow => deletableRow.ParentNode.RemoveChild(deletableRow));
		}
		
		// Replaces all existing contents of the ContentTable; a missing ContentTable throws.
		private void GenerateSDPanelContent(XmlNode layoutRoot, LayoutSize s)
		{
			XPathExpression mainContainerTableReference;
			XmlNode mainContainerTableNode;
			
			mainContainerTableReference = XPathExpression.Compile(".//table[@controlName=\"ContentTable\"]");
			mainContainerTableNode = layoutRoot.SelectSingleNode(mainContainerTableReference.Expression);
			
			if (mainContainerTableNode == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutDoesNotContainContentTable);
			}
			
			StringBuilder contents = new StringBuilder();
			
			// Get XML from all contents
			foreach (BaseDesignerNode n in Children)
			{
				// Children that do not generate layout, or return null or empty XML, add no row,
				// so there are no empty rows for them.
				if(n is ISDLayoutGenerator)
				{
					string layout = (n as ISDLayoutGenerator).GetLayout(s, layoutRoot);
					
					if(!string.IsNullOrEmpty(layout))
					{
						contents.Append(SDLayoutHelper.BeginTableRow());
						contents.Append(SDLayoutHelper.BeginTableCell());
						contents.Append(layout);
						contents.Append(SDLayoutHelper.EndTableCell());
						contents.Append(SDLayoutHelper.EndTableRow());
					}
				}
			}
			
			// Each piece of child XML sits in its own row and cell, so child output must be a
			// well-formed fragment or setting InnerXml throws.
			mainContainerTableNode.InnerXml = contents.ToString();
			
			SDLayoutHelper.FixRowHeightProperties(mainContainerTableNode);
			
			UpdateRowStylePropertyForFullScreenItems(mainContainerTableNode);
			
			ReplaceNode(mainContainerTableReference, mainContainerTableNode, layoutRoot);
		}
		
		// When Level1 actions are generated inside the layout itself, the FloatingActionsTable is
		// removed, if present, so the buttons do not appear twice.
		private void GenerateFloatingActionButtonsIfNecessary(XmlNode layoutRoot)
		{
			XmlNode floatingActionsTable = null;
			StringBuilder floatingActionsStringBuilder = null;
			
			SDPanelDesignerSettings designerSettings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			floatingActionsTable = layoutRoot.SelectSingleNode(".//table[@controlName=\"FloatingActionsTable\"]");
			
			if(designerSettings.GenerateLevel1ActionsInLayout)
			{
				if(floatingActionsTable != null)
				{
					floatingActionsTable.ParentNode.RemoveChild(floatingActionsTable);
				}
				return;
			}

			// Layouts without a FloatingActionsTable get no floating buttons.
			if(floatingActionsTable == null)
			{
				return;
			}
			
			floatingActionsStringBuilder = new StringBuilder();
			
			// Level1 actions already shown in a toolbar are skipped; each remaining one gets its
			// own row and cell, and with none left the table ends up empty.
			foreach(ActionNode a in SelectElements("//Action[@ButtonType=\"Level1\"]"))
			{
				if (a.IsIncludedInToolbar())
				{
					continue;
				}

				floatingActionsStringBuilder.Append(SDLayoutHelper.BeginTableRow());
				floatingActionsStringBuilder.Append(SDLayoutHelper.BeginTableCell());
				floatingActionsStringBuilder.Append(a.GetLayoutForButtonAction(layoutRoot));
				floatingActionsStringBuilder.Append(SDLayoutHelper.EndTableCell());
				floatingActionsStringBuilder.Append(SDLayoutHelper.EndTableRow());
			}
			
			floatingActionsTable.InnerXml = floatingActionsStringBuilder.ToString();
		}
		
		// Removes only the first ControlsDefinitionsTable under the layout, if one exists.
		private static void RemoveControlDefinitionsFromLayout(object layoutRoot)
		{
			XmlNode controlDefinitionTable = null;
			
			controlDefinitionTable = ((XmlNode)layoutRoot).SelectSingleNode(".//table[@controlName=\"ControlsDefinitionsTable\"]");
			
			if (controlDefinitionTable != null)
			{
				controlDefinitionTable.ParentNode.RemoveChild(controlDefinitionTable);
			}
		}
		
		// The embedded page variable names are worked out once here and passed down the whole
		// recursion.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node)
		{
			IEnumerable<string> embeddedPagesVariableNames = GetEmbeddedPagesVariableNames();
			return UpdateRowStylePropertyForFullScreenItems(node, embeddedPagesVariableNames);
		}
		
		private IEnumerable<string> GetEmbeddedPagesVariableNames()
		{
			// Yields names such as "&EmbeddedPage1", matching how a data element's attribute value
			// refers to a variable.
			return SelectElements("//EmbeddedPage").Select(n => "&" + n.GetVariableNameFromId("EmbeddedPage"));
		}

		// Returns true when the subtree contains a grid, a tab, or a data element bound to an
		// embedded page variable, i.e. content that should fill the screen height.
		private bool UpdateRowStylePropertyForFullScreenItems(XmlNode node, IEnumerable<string> embeddedPagesVariableNames)
		{
			if (node.Name == "grid")
			{
				return true;
			}

			if (node.Name == "data" && node.Attributes != null && node.Attributes["attribute"] != null
				&& embeddedPagesVariableNames.Contains(node.Attributes["attribute"].Value))
			{
				return true;
			}

			// For a table, each direct child row gets rowHeight "100%" when its subtree is
			// full-screen; otherwise it gets "pd" only if it had no rowHeight, so an existing
			// height is kept. Example: a table whose first row holds a grid and whose second row
			// has no rowHeight gives "100%" and "pd", and the table returns true.
			if (node.Name == "table")
			{
				var works = new bool[node.ChildNodes.Count];

				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					var child = node.ChildNodes.Item(i);
					works[i] = UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
					if (child.Attributes["rowHeight"] == null ||   works[i])
					{
						child.Attributes.Append(child.OwnerDocument.CreateAttribute("rowHeight"));
						child.Attributes["rowHeight"].Value = works[i] ? "100%" : "pd";
					}
				}

				return works.Any(b => b);
			}

			// Non-table elements are true when any descendant is; a tab is true by itself but its
			// children are still visited so tables inside it get their row heights.
			bool result = false;

			if (node.Name == "tab")
			{
				result = true;
			}

			foreach (XmlNode child in node.ChildNodes)
			{
				result |= UpdateRowStylePropertyForFullScreenItems(child, embeddedPagesVariableNames);
			}

			return result;
		}
		
		// Serializes the template panel in normalized form under a new detail root, so callers can
		// select //layout from a fresh document and change it without touching the template.
		private XmlDocument GetLayoutObjectXML(KBModel kBModel)
		{
			KBObjectReference layoutObjectReference = LayoutObject;

			if (layoutObjectReference == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}
			
			SDPanel panelObject = layoutObjectReference.GetKBObject(kBModel) as SDPanel;

			if (panelObject == null)
			{
				throw new SDPanelDesignerException(Messages.SDLayoutObjectNotFound);
			}
			
			XmlDocument sdPanelDocument = new XmlDocument();
			XmlElement detailElement = (XmlElement)sdPanelDocument.CreateElement("detail");
			panelObject.PatternPart.PanelElement.ToXml(detailElement, SerializationFormat.Normalized);
			sdPanelDocument.AppendChild(detailElement);
			
			return sdPanelDocument;
		}
		
		private void ClearCurrentLayoutCache()
		{
			this.currentLayouts = null;
		}
		
		// Double-checked: the outer null test avoids locking when the cache is filled, and the
		// inner test stops a second thread from rebuilding it after waiting for the lock on this
		// instance.
		private void LoadCurrentLayouts()
		{
			if(this.currentLayouts == null)
			{
				SDForm panel = this;
				bool lockTaken = false;
				
				try
				{
					Monitor.Enter(panel, ref lockTaken);
					
					if(this.currentLayouts == null)
					{
						// Unlike GetLayoutObjectXML, this serializes the panel being edited, not
						// the template.
						SDPanel sdPanel = this.FormDesignerPart.KBObject as SDPanel;
						
						XmlDocument doc = new XmlDocument();
						XmlElement detailElement = (XmlElement)doc.CreateElement("detail");
						sdPanel.PatternPart.PanelElement.ToXml(detailElement, SerializationFormat.Normalized);
						
						doc.AppendChild(detailElement);
						
						this.currentLayouts = doc;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(panel);
					}
				}
			}
		}
		
		// Finds the edited panel's layout that matches the given one by Platform and Orientation,
		// treating a missing attribute as null; a layout without Platform only matches one that
		// also lacks it. Returns the first match in document order, or null.
		public XmlNode GetCurrentLayoutFromXML(XmlNode layoutToFind)
		{
			LoadCurrentLayouts();

			string platform = (string) (layoutToFind.Attributes["Platform"] == null ? null : layoutToFind.Attributes["Platform"].Value);
			string orientation = (string)(layoutToFind.Attributes["Orientation"] == null ? null : layoutToFind.Attributes["Orientation"].Value);

			XmlNodeList childNodes = currentLayouts.SelectNodes("//layout");

			foreach (XmlNode childNode in childNodes)
			{
				var childNodePlatform = childNode.Attributes["Platform"] == null ? null : childNode.Attributes["Platform"].Value;
				var childNodeOrientation = childNode.Attributes["Orientation"] == null ? null : childNode.Attributes["Orientation"].Value;

				if (childNodePlatform != platform)
					continue;

				if (childNodeOrientation != orientation)
					continue;

				return childNode;
			}

			return null;
		}
		
		// Produces one Composite block; inherited layout code has its own markers removed so the
		// block is not nested, and an empty user section follows it.
		[BaseDesignerNodeMethodImplementer("ClientStart")]
		public string GenerateClientStartEvent()
		{
			StringBuilder source = new StringBuilder();
			
			source.AppendLine("Composite");
			
			AppendDynamicLayoutStandardCode(source, "ClientStart", true);
			
			UserMethodGeneratorHelper userSectionHelper = new UserMethodGeneratorHelper("ClientStart");
			
			source.AppendLine(userSectionHelper.GetUserSectionStart());
			source.AppendLine(userSectionHelper.GetUserSectionEnd());
			
			source.AppendLine("EndComposite");

			return source.ToString();
		}
		
		[BaseDesignerNodeMethodImplementer("UserStart")]
		public string GenerateUserStartEvent()
		{
			// The internal user events have empty generated bodies; Start and Refresh call them
			// through Do.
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
			UserMethodGeneratorHelper userSectionHelper;
			StringBuilder source;
			
			source = new StringBuilder();
			AppendDynamicLayoutStandardCode(source, "Refresh", false);
			
			userSectionHelper = new UserMethodGeneratorHelper("Refresh");
			source.AppendLine(userSectionHelper.GetUserSectionStart());
			source.AppendLine(userSectionHelper.GetUserSectionEnd());
			// The user section is emitted empty, and the UserRefresh subroutine is called after
			// it.
			source.AppendLine("Do " + this.GetEventNameFromId("UserRefresh"));

			return source.ToString();
		}
		
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			UserMethodGeneratorHelper userSectionHelper;
			StringBuilder source;
			
			source = new StringBuilder();
			AppendDynamicLayoutStandardCode(source, "Start", false);
			
			userSectionHelper = new UserMethodGeneratorHelper("Start");
			source.AppendLine(userSectionHelper.GetUserSectionStart());
			source.AppendLine(userSectionHelper.GetUserSectionEnd());
			source.AppendLine("Do " + this.GetEventNameFromId("UserStart"));

			return source.ToString();
		}
		
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
		
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		
		// Appends the given event's code from each LayoutContentNode, skipping null, empty or
		// whitespace-only source, and brackets it with start and end comments naming the dynamic
		// layout.
		private void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId, bool removeCompositeMarker)
		{
			foreach (BaseDesignerNode child in SelectElements(".//LayoutContent"))
			{
				if (!(child is LayoutContentNode))
				{
					continue;
				}

				LayoutContentNode layout = child as LayoutContentNode;
				string source;
				source = layout.GetStandardMethodSource(eventId);
				
				if (removeCompositeMarker && !string.IsNullOrEmpty(source))
				{
					// EndComposite is removed before Composite; in the other order "EndComposite"
					// would be left as "End".
					source = Regex.Replace(source, "EndComposite", "", RegexOptions.IgnoreCase);
					source = Regex.Replace(source, "Composite", "", RegexOptions.IgnoreCase);
				}
				
				if(string.IsNullOrEmpty(source))
				{
					continue;
				}
				
				if(string.IsNullOrEmpty(source.Trim()))
				{
					continue;
				}
				
				sb.AppendLine();
				sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layout.DynamicLayout.GetName(FormDesignerPart.Model)));
				sb.AppendLine(source);
				sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layout.DynamicLayout.GetName(FormDesignerPart.Model)));
			}
		}

		// ActivityList and ActivityListItem are always declared, typed from the SDT and its item.
		// The other variables come in pairs or triples only when a grid needs paging or search, or
		// when some action has Confirm="Conditional", matching the hidden VariableDef entries on
		// the class.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			var var = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList", var);
			yield return new FormVariable(var, "ActivityList");
			
			var = new Variable(varPart);
			DataType.ParseInto(varPart.Model, "SELDAZOActivityList.SELDAZOActivityListItem", var);
			yield return new FormVariable(var, "ActivityListItem");

			IEnumerable<BaseGridNode> grids = GetGridNodes();

			if(grids.Any(grid => grid.RequiresPagingVariables()))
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

			if(grids.Any(grid => grid.RequiresSearchVariables()))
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
			
			if(ContainsConfirmActions())
			{
				var = new Variable(varPart);
				var.Type = eDBType.VARCHAR;
				var.Length = 100;
				yield return new FormVariable(var, "ConfirmMessage");

				var = new Variable(varPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "ConfirmationRequired");

				var = new Variable(varPart);
				var.Type = eDBType.Boolean;
				yield return new FormVariable(var, "ConfirmResponse");
			}
		}

		private bool ContainsConfirmActions()
		{
			// True when any Action element in the node tree has Confirm set to Conditional.
			return !this.SelectElements("//Action[@Confirm=\"Conditional\"]").IsEmpty();
		}
		
		private IEnumerable<BaseGridNode> GetGridNodes()
		{
			// Covers both free-style and layout grids anywhere in the node tree; the query runs
			// again each time the result is enumerated.
			return SelectElements("//FreeStyleGrid | //LayoutGrid").Select(g => g as BaseGridNode);
		}
		
		public override int GetHelpPageId()
		{
			return 20913;
		}

		// Finds the target node in the given root by the expression's text and swaps the new node
		// in under the same parent; it throws when nothing matches.
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
		}

		private void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlNode xmlNode)
		{
			XmlNode nodeToReplace = xmlNode.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
			nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
		}
	}
}
