using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonElements;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.Common.CommonGenerationHelpers
{
	/// <summary>
	/// Turns a grid-settings layout template into web form XML and event code for one grid, driven
	/// entirely by the values the caller supplies.
	/// </summary>
	public static class GridSettingsHelper
	{
		/// <summary>
		/// Maps each template control name to the name used in the generated screen; template names
		/// not listed here get the caller's prefix, so "Filter" becomes prefix + "Filter".
		/// </summary>
		public static Dictionary<string, string> GetControlNameMapping(IGridSettingsCaller caller)
		{
			var mapping = new Dictionary<string, string>()
			{
				#region General Items
				{ "ContentOuterTable", caller.ContentOuterTableControlName },
				{ "CustomizationContent", caller.CustomizationContentTableControlName },
				{ "GlobalTable", caller.GridSettingsGlobalTableControlName },
				{ "Save", caller.SaveCustomizationControlName },
				{ "CustomizationContainer", caller.CustomizationTableControlName },
				#endregion
				#region Sort
				{ "OrderByContainer", caller.OrderByContainerControlName },
				#endregion
				#region Rows
				{ "RowsPerPageContainer", caller.RowsPerPageContainerControlName },
				#endregion
				#region Toggle
				{ "Toggle", caller.ToggleControlName },
				#endregion
				#region Grid Views
				{ "SavedGridViewContainer", caller.GridViewsSectionControlName },
				{ "SaveGridViewAction", caller.GridViewsSaveActionControlName },
				{ "DeleteGridView", caller.GridViewsDeleteActionControlName },
				{ "SavedGridViews", caller.GridViewsGridControlName },
				{ "SavedGridViewNameTB", caller.SavedGridViewNameTextblockControlName },
				{ "NoSavedGridViewsSection", caller.NoViewsSectionControlName }
				#endregion
			};

			// Get all the rest of the controls in the layout with a controlName and add it to the mapping dictionary so that they don't collide with generated controls
			foreach (XmlNode node in caller.GridSettingsLayout.WebFormContent.SelectNodes(".//*[@controlName!='']"))
				if (!mapping.ContainsKey(node.Attributes["controlName"].Value))
					mapping.Add(node.Attributes["controlName"].Value, caller.UnkownElementsPrefix + node.Attributes["controlName"].Value);

			// Explicit entries win over the prefix rule, because the loop only adds names that are
			// not already keys.
			return mapping;
		}

		/// <summary>
		/// Returns null when there is no layout or no outer table, so callers must handle a missing
		/// grid-settings section.
		/// </summary>
		public static string GenerateGridSettingsWebForm(IGridSettingsCaller caller)
		{
			if (caller.GridSettingsLayout == null)
				return null;

			// This edits the layout's own XmlDocument in place, so repeated calls on the same
			// layout see the previous renames and removals.
			XmlDocument webForm = caller.GridSettingsLayout.WebFormContent;
			XmlNode outerTable = webForm.SelectSingleNode(LayoutObject.GridSettingsOuterTableXPath);

			if (outerTable == null)
				return null;

			// Set the save event - This event could be different for each grid generated
			XmlHelpers.SetXmlProperty(outerTable.SelectSingleNode(LayoutObject.GridSettingsSaveButtonXPath), "onClickEvent", caller.SaveSettingsEvent);

			// These updates look nodes up by their template control names, so they have to run
			// before the renaming loop below.
			UpdateToggleButton(caller, outerTable);
			UpdateGridCustomizationControls(caller, outerTable);
			UpdateGridViewsControls(caller, outerTable);

			// Only at the end will we map the names of the controls to the ones we are using in the generator elements, this is done to avoid clashes on controls names
			foreach (KeyValuePair<string, string> pair in GetControlNameMapping(caller))
				foreach (XmlNode node in webForm.SelectNodes(".//*[@controlName='" + pair.Key + "']"))
					node.Attributes["controlName"].Value = pair.Value;

			// Only the outer table is emitted; anything else in the web form is dropped.
			return outerTable.OuterXml;
		}

		private static void UpdateGridViewsControls(IGridSettingsCaller caller, XmlNode n)
		{
			// Layouts that do not support grid views are left untouched, even when saved views
			// were requested.
			if (caller.GridSettingsLayout.GridSettingsSupportsGridViews)
			{
				if (caller.IncludeSavedGridViews)
				{
					XmlNode node = n.SelectSingleNode(LayoutObject.GridViewsSectionXPath);

					// The view-section and grid XPaths are assumed to match in a layout that
					// supports grid views; a missing node throws a NullReferenceException.
					XmlNode gridNode = node.SelectSingleNode(LayoutObject.SavedGridViewsGridXPath);

					// Save Current View Element
					SetElementEvent(node.SelectSingleNode(LayoutObject.SaveGridViewActionXPath), caller.SaveGridViewEventName);

					// Get Single View Element
					SetElementEvent(gridNode.SelectSingleNode(LayoutObject.DeleteGridViewXPath), caller.DeleteGridViewEventName);

					// Set the grid variables to the correct ones, as there could be clashes otherwise
					XmlNode tempNode = gridNode.SelectSingleNode(LayoutObject.SavedGridViewIdVariableXPath);
					// Variable references in the form are written with a leading "&", as in "&" +
					// name.
					XmlHelpers.SetXmlProperty(tempNode, "attribute", "&" + caller.SavedGridViewIdVariableName);

					tempNode = gridNode.SelectSingleNode(LayoutObject.SavedGridViewNameVariableXPath);
					// The name variable is optional in the layout, unlike the id and draft-name
					// variables.
					if (tempNode != null)
						XmlHelpers.SetXmlProperty(tempNode, "attribute", "&" + caller.SavedGridViewNameVariableName);

					tempNode = node.SelectSingleNode(LayoutObject.SavedGridViewDraftNameVariableXPath);
					XmlHelpers.SetXmlProperty(tempNode, "attribute", "&" + caller.SaveGridViewDraftNameVariableName);
				}
				else
				{
					// Removes Grid Views
					XmlNode node = n.SelectSingleNode(LayoutObject.GridViewsSectionXPath);
					// The template ships with the grid-views section, so it is removed when saved
					// views are off.
					node.ParentNode.RemoveChild(node);
				}
			}
		}

		/// <summary>
		/// Each control kind stores its click event under a different property; any other element
		/// type is left without an event.
		/// </summary>
		private static void SetElementEvent(XmlNode action, string eventName)
		{
			if (action.Name == "image")
				XmlHelpers.SetCustomXmlProperty(action, "eventGX", eventName);
			else if (action.Name == "textblock")
				XmlHelpers.SetCustomXmlProperty(action, "Event", eventName);
			else if (action.Name == "action")
				XmlHelpers.SetXmlProperty(action, "onClickEvent", eventName);
		}

		/// <summary>
		/// The toggle may be a textblock, an image, or both, and each one is wired only if it is
		/// present.
		/// </summary>
		private static void UpdateToggleButton(IGridSettingsCaller caller, XmlNode n)
		{
			// Set show/hide text if there is a textblock defined and set the show/hide event
			XmlNode textNode = n.SelectSingleNode(LayoutObject.GridSettingsToggleTextblockXPath);
			if (textNode != null)
			{
				XmlHelpers.SetCustomXmlProperty(textNode, "Event", caller.ToggleSettingsEvent);
				XmlHelpers.SetXmlProperty(textNode, "caption", caller.TitleText);
			}

			// Set the show/hide event if there is an image defined in the layout
			XmlNode imageNode = n.SelectSingleNode(LayoutObject.GridSettingsToggleImageXPath);
			if (imageNode != null)
				XmlHelpers.SetCustomXmlProperty(imageNode, "eventGX", caller.ToggleSettingsEvent);
		}

		/// <summary>
		/// Rebuilds the customization content from the template row, or removes the whole
		/// customization table when no option is enabled.
		/// </summary>
		private static void UpdateGridCustomizationControls(IGridSettingsCaller caller, XmlNode gridSettingsNode)
		{
			XmlNode customizationTable = gridSettingsNode.SelectSingleNode(LayoutObject.GridSettingsCustomizationContainerXPath);

			// Now, let's get the customization content element, this is the element that will hold all the customization inputs
			XmlNode contentTable = gridSettingsNode.SelectSingleNode(LayoutObject.GridSettingsCustomizationContentXPath);

			// Template node used to create each customization input
			XmlNode newTempNode = gridSettingsNode.SelectSingleNode(LayoutObject.GridSettingsAttributeContainerXPath).ParentNode.ParentNode;

			if (ShouldContainGridCustomization(caller))
			{
				// Remove all child elements in the customization content, as we want to create these from scratch
				List<XmlNode> clnodes = new List<XmlNode>();
				// The children are copied to a list first, because removing them while enumerating
				// the live ChildNodes would skip nodes.
				clnodes.AddRange(contentTable.ChildNodes.OfType<XmlNode>());
				clnodes.ForEach(n => contentTable.RemoveChild(n));

				if (caller.ColumnsInfo.Any())
				{
					foreach (var field in caller.ColumnsInfo)
					{
						// Each column gets a deep clone of the template row, bound to its own
						// visibility variable and labelled with the column description.
						XmlNode fieldNode = newTempNode.CloneNode(true);
						XmlHelpers.SetXmlProperty(fieldNode.SelectSingleNode(LayoutObject.GridSettingsAttributeContainerXPath), "controlName", field.GridSettingsAttributeContainerControlName);
						XmlNode dataNode = fieldNode.SelectSingleNode(".//data");
						XmlHelpers.SetXmlProperty(dataNode, "attribute", "&" + field.IsVisibleColumnVariableName);
						XmlHelpers.SetXmlProperty(dataNode, "labelCaption", field.Description);
						contentTable.AppendChild(fieldNode);
					}
				}
				else
				{
					// Remove runtime column selection when there are no fields to customize
					XmlNode columSelectionNode = gridSettingsNode.SelectSingleNode(LayoutObject.GridSettingsRuntimeColumnSelectionContainerXPath);
					if (columSelectionNode != null)
						columSelectionNode.ParentNode.RemoveChild(columSelectionNode);
				}

				// Order By
				XmlNode orderByNode = gridSettingsNode.SelectSingleNode(LayoutObject.GridSettingsOrderByContainerXPath);
				// Order-by, rows-per-page and freeze-titles share one pattern: reuse the layout's
				// node if it has one, otherwise append a cloned row, and remove the node when the
				// option is off.
				if (caller.IncludeOrderBy)
				{
					XmlNode node;

					if (orderByNode == null)
					{
						node = newTempNode.CloneNode(true);
						contentTable.AppendChild(node);
						XmlHelpers.SetXmlProperty(node.SelectSingleNode(LayoutObject.GridSettingsAttributeContainerXPath), "controlName", caller.OrderByContainerControlName);
					}
					else
					{
						node = orderByNode;
						// An existing layout node is renamed on the node itself, while a cloned
						// row is renamed on its inner attribute container.
						XmlHelpers.SetXmlProperty(node, "controlName", caller.OrderByContainerControlName);
					}

					XmlNode dataNode = node.SelectSingleNode(".//data");
					XmlHelpers.SetXmlProperty(dataNode, "attribute", "&" + caller.OrderByVariableName);
					XmlHelpers.SetXmlProperty(dataNode, "labelCaption", caller.OrderByCaption);
				}
				else if (orderByNode != null)
					orderByNode.ParentNode.RemoveChild(orderByNode);

				// Rows Per Page
				XmlNode rowsPerPageNode = gridSettingsNode.SelectSingleNode(LayoutObject.GridSettingsRowsPerPageContainerXPath);
				if (caller.IncludeRowsPerPage)
				{
					XmlNode node;

					if (rowsPerPageNode == null)
					{
						node = newTempNode.CloneNode(true);
						contentTable.AppendChild(node);
						XmlHelpers.SetXmlProperty(node.SelectSingleNode(LayoutObject.GridSettingsAttributeContainerXPath), "controlName", caller.RowsPerPageContainerControlName);
					}
					else
					{
						node = rowsPerPageNode;
						XmlHelpers.SetXmlProperty(node, "controlName", caller.RowsPerPageContainerControlName);
					}

					XmlNode dataNode = node.SelectSingleNode(".//data");
					XmlHelpers.SetXmlProperty(dataNode, "attribute", "&" + caller.RowsPerPageVariableName);
					XmlHelpers.SetXmlProperty(dataNode, "labelCaption", caller.RowsPerPageCaption);
				}
				else if (rowsPerPageNode != null)
					rowsPerPageNode.ParentNode.RemoveChild(rowsPerPageNode);

				// Freeze Column Titles
				XmlNode freezeColumnTitlesNode = gridSettingsNode.SelectSingleNode(LayoutObject.GridSettingsFreezeColumnTitlesContainerXPath);
				if (caller.IncludeFreezeColumnTitlesUI)
				{
					XmlNode node;

					if (freezeColumnTitlesNode == null)
					{
						node = newTempNode.CloneNode(true);
						contentTable.AppendChild(node);
						XmlHelpers.SetXmlProperty(node.SelectSingleNode(LayoutObject.GridSettingsAttributeContainerXPath), "controlName", caller.FreezeGridColumnTitles);
					}
					else
					{
						node = freezeColumnTitlesNode;
						XmlHelpers.SetXmlProperty(node, "controlName", caller.FreezeGridColumnTitles);
					}

					XmlNode dataNode = node.SelectSingleNode(".//data");
					XmlHelpers.SetXmlProperty(dataNode, "attribute", "&" + caller.FreezeGridColumnTitleVariableName);
					// The caption is passed as a literal string rather than a caller-supplied
					// value.
					XmlHelpers.SetXmlProperty(dataNode, "labelCaption", "K2BT_FreezeColumnTitles");
				}
				else if (freezeColumnTitlesNode != null)
					freezeColumnTitlesNode.ParentNode.RemoveChild(freezeColumnTitlesNode);
			}
			else
				customizationTable.ParentNode.RemoveChild(customizationTable);
		}

		/// <summary>
		/// Emits the load code for the saved-views grid: it shows the empty section first and hides
		/// it again inside the loop once any view is returned.
		/// </summary>
		public static void GetSavedGridViewsGridLoadEvent(StringBuilder sb, IGridSettingsCaller caller)
		{
			// Let's hide/show the no grid views section as needed
			sb.AppendLine(caller.NoViewsSectionControlName + ".Visible = True");

			// This is a limitiation from GeneXus, it will not allow you to use the thin scroll in the grid for the subtableXML, for that reason
			// we are gonna generate a for each instructions programatically to make sure we get the value
			sb.AppendLine("For &" + caller.GridViewVariableName + " in LanviRa.IntegrationProcedures.GetGridViews.Udp(&Pgmname, \"" + caller.GridControlName + "\")");

			// Looks like we have views available
			sb.AppendLine(caller.NoViewsSectionControlName + ".Visible = False");

			// Hide the view id variable
			sb.AppendLine("&" + caller.SavedGridViewIdVariableName + ".Visible = False");

			// This code will be default, as the id is required for the grid to work
			sb.AppendLine("&" + caller.SavedGridViewIdVariableName + " = &" + caller.GridViewVariableName + ".Id");

			// Only if the view name attribute variable has been set, we will insert the information
			if (caller.GridSettingsLayout.ContainsSavedGridViewNameVariable)
				sb.AppendLine("&" + caller.SavedGridViewNameVariableName + " = &" + caller.GridViewVariableName + ".ViewName");

			// Only if the textblock variable has been set, we will insert the information
			if (caller.GridSettingsLayout.ContainsSavedGridViewNameTextblock)
				sb.AppendLine(caller.SavedGridViewNameTextblockControlName + ".Caption = &" + caller.GridViewVariableName + ".ViewName");
			
			// Refresh grid
			sb.AppendLine(caller.GridViewsGridControlName + ".Load()");

			// End the for each statement here - as we need to refresh the grid first
			sb.AppendLine("EndFor");
		}

		public static void GetDeleteGridViewEvent(StringBuilder sb, IGridSettingsCaller caller)
		{
			sb.AppendLine("LanviRa.IntegrationProcedures.DeleteGridView.Call(&" + caller.SavedGridViewIdVariableName + ")");
			sb.AppendLine(caller.GridViewsGridControlName + ".Refresh()");
		}

		public static void GetSaveGridViewEvent(StringBuilder sb, IGridSettingsCaller caller)
		{
			// The two booleans are written with bool.ToString(), which gives "True" or "False",
			// into the generated call.
			sb.AppendLine("LanviRa.IntegrationProcedures.SaveCurrentGridView.Call(&Pgmname, \"" + caller.GridControlName + "\", " + caller.GridStateKey + ", &" + caller.SaveGridViewDraftNameVariableName + ", " + (caller.HasSaveGridState).ToString() + ", " + (HasGridConfiguration(caller)).ToString() + ")");
			// Refresh grid_views
			sb.AppendLine(caller.GridViewsGridControlName + ".Refresh()");
			// Empty the input of save view aproach
			sb.AppendLine("&" + caller.SaveGridViewDraftNameVariableName + ".SetEmpty()");
		}

		/// <summary>
		/// True when there is a column layout or a freeze-titles choice to store with a view;
		/// order-by and rows-per-page alone do not count.
		/// </summary>
		private static bool HasGridConfiguration(IGridSettingsCaller caller)
		{
			return caller.ColumnsInfo.Any() || caller.IncludeFreezeColumnTitlesUI;
		}

		/// <summary>
		/// The order matters: filters are initialized, the view is loaded, then configuration,
		/// state and filters are applied before the final refresh.
		/// </summary>
		public static void GetLoadGridViewEvent(StringBuilder sb, IGridSettingsCaller caller)
		{
			// Initialize advanced filters before loading the view - Only for patterns that have advance filters
			if (caller.HasAdvancedFilters())
				caller.AppendAdvancedFiltersInitialization(sb);

			sb.AppendLine("LanviRa.IntegrationProcedures.LoadGridView.Call(&" + caller.SavedGridViewIdVariableName + ", " + caller.GridStateKey + ", " + (caller.HasSaveGridState).ToString() + ", " + HasGridConfiguration(caller).ToString() + ")");

			// Applies changes made after invoking load grid view, to make sure the grid configuration matches the current
			// state of the variables
			if (HasGridConfiguration(caller))
				sb.AppendLine("Do " + caller.ApplyGridConfigurationSubroutineName);

			// Applies grid state after load grid view has been invoked - This is so the state aligns with the current grid loaded
			if (caller.HasSaveGridState)
				sb.AppendLine("Do " + caller.LoadGridStateSubroutineName);

			// Apply Advanced Filters - Only for patterns that have advance filters
			if (caller.HasAdvancedFilters())
				caller.AppendAdvancedFiltersUpdateCode(sb);

			// Refresh the grid
			sb.AppendLine(caller.GridControlName + ".Refresh()");
		}

		/// <summary>
		/// Copies the template's code for the given event, keeping only the blocks whose condition
		/// markers match the caller's options, with control names mapped.
		/// </summary>
		public static void AppendCodeFromGridSettingsLayout(IGridSettingsCaller caller, StringBuilder sb, string methodId)
		{
			if (caller.GridSettingsLayout == null)
				return;

			if (caller.GridSettingsLayout.HasEventsCode)
			{
				// The first event whose name equals methodId and that is of type Event is used;
				// subroutines with the same name are ignored.
				MethodCode methodCode = CodeFragment.GetParsedEventLines(caller.GridSettingsLayout.Layout.Parts.Get<Artech.Genexus.Common.Parts.EventsPart>().Source).FirstOrDefault(codeFragment => codeFragment is MethodCode && ((MethodCode)codeFragment).Name == methodId && ((MethodCode)codeFragment).Type == MethodType_Enum.Event) as MethodCode;

				if (methodCode != null)
				{
					// These values in comment are delimiters for code that depends on certain settings in the pattern, to ignore them, we will need to store the settings via the interface
					string[] customizationCode = new LanviRa.Utils.Helpers.BasicParser(methodCode.ToString()).GetBlocks(new string[] { "//+ If.HasGridCustomization" }, new string[] { "//-" });
					string[] gridViewsCode = new LanviRa.Utils.Helpers.BasicParser(methodCode.ToString()).GetBlocks(new string[] { "//+ If.HasGridViews" }, new string[] { "//-" });
					string[] runtimeColumnSelectionCode = new LanviRa.Utils.Helpers.BasicParser(methodCode.ToString()).GetBlocks(new string[] { "//+ If.HasRuntimeColumnSelection" }, new string[] { "//-" });
					string[] bothGridViewsAndCustomizationCode = new LanviRa.Utils.Helpers.BasicParser(methodCode.ToString()).GetBlocks(new string[] { "//+ If.HasBothGridViewsAndCustomization" }, new string[] { "//-" });

					if (ShouldContainGridCustomization(caller))
					{
						foreach (string code in customizationCode)
							sb.AppendLine(LayoutObject.GetMappedSourceFromLayout(code, GetControlNameMapping(caller)));
					}

					if (caller.IncludeSavedGridViews)
					{
						foreach (string code in gridViewsCode)
							sb.AppendLine(LayoutObject.GetMappedSourceFromLayout(code, GetControlNameMapping(caller)));
					}

					if (caller.ColumnsInfo.Any())
					{
						foreach (string code in runtimeColumnSelectionCode)
							sb.AppendLine(LayoutObject.GetMappedSourceFromLayout(code, GetControlNameMapping(caller)));
					}

					// This block is emitted only when customization and saved views are both
					// enabled.
					if (ShouldContainGridCustomization(caller) && caller.IncludeSavedGridViews)
					{
						foreach (string code in bothGridViewsAndCustomizationCode)
							sb.AppendLine(LayoutObject.GetMappedSourceFromLayout(code, GetControlNameMapping(caller)));
					}
				}
			}
		}

		/// <summary>
		/// Any one of these options is enough to keep the customization table.
		/// </summary>
		public static bool ShouldContainGridCustomization(IGridSettingsCaller caller)
		{
			return caller.IncludeOrderBy || caller.IncludeRowsPerPage || caller.ColumnsInfo.Any() || caller.IncludeFreezeColumnTitlesUI;
		}
	}
}
