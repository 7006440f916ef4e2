/*
 * Generates the source pieces of a secondary grid object from a layout content element whose
 * parent is a grid element: a parm rule, an abstract web form, variable definitions and event
 * code. GetAbstractWebForm edits the grid's layout template as XML and replaces its placeholders
 * with generated fragments. It then emits only the GlobalGridTable subtree. GetVariables and
 * GetEvents each ask the grid's filter, orders, actions and grid-generation helper to contribute,
 * skipping the parts that are null. The object passes itself to the PopOver helpers as their
 * pop-over generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.GarroTix.Helpers.ObjectLayoutHelper;
using Artech.Genexus.Common.Helpers;

namespace GarmeLin.GarroTix
{
	public class SecondaryGridObject:IPopOverGenerator
	{
		private readonly LayoutContentElement m_content;
		/// <summary>
		/// Re-evaluated on every access; the content's parent must implement IGridElement,
		/// otherwise this yields null and the members using it cannot run.
		/// </summary>
		private IGridElement GridElement
		{
			get { return m_content.Parent as IGridElement; }
		}

		private GarroTixInstance Instance
		{
			get { return m_content.Instance; }
		}

		public SecondaryGridObject(LayoutContentElement content)
		{
			m_content = content;
		}

		/// <summary>
		/// Builds one parm rule listing each input as "In:&amp;Name": the grid's parameter
		/// attributes first, then the filter's related parameters with the same prefix, then
		/// OrderedBy when the orders need a choice. With attributes A and B and an order choice the
		/// result is "parm(In:&amp;A, In:&amp;B, In:&amp;OrderedBy);" plus a newline; with no
		/// inputs it is an empty string.
		/// </summary>
		public string GetRules()
		{
			var gridElement = m_content.Parent as IGridElement;
			BaseCollection<string> parms = new BaseCollection<string>();
			parms.AddRange(gridElement.ParametersHelper.Attributes.Select(x => "In:&" + x));
			if (gridElement.Filter != null)
			{
				gridElement.Filter.AddFilterRelatedParameters("In:", parms, true);
			}
			if (gridElement.Orders != null && gridElement.Orders.NeedsChoice)
			{
				parms.Add("In:&OrderedBy");
			}
			StringBuilder sb = new StringBuilder();
			if (parms.Count > 0)
				sb.AppendLine("parm(" + string.Join(", ", parms.ToArray()) + ");");

			return sb.ToString();
		}

		/// <summary>
		/// Works in order: it strips the placeholders, swaps in the generated grid and paging, and
		/// appends the confirm and pop-over rows. It then updates the record count and cleans up
		/// empty rows, cells and redundant tables. It returns only the GlobalGridTable subtree,
		/// wrapped in a single multi-form layout, so template content outside that table is not
		/// part of the result.
		/// </summary>
		public string GetAbstractWebForm()
		{
			var layoutObject = GridElement.GetLayoutObject();
			XmlDocument xmlDocument = layoutObject.WebFormContent;
			XmlNode globalActionBarNode = xmlDocument.SelectSingleNode(".//table[@controlName='GlobalGridTable']");
			var toBeRemoved = new List<XmlNode>();
			// The removal loop needs all five textblocks under the global table, since each one's
			// ParentNode is dereferenced.
			toBeRemoved.Add(globalActionBarNode.SelectSingleNode(".//textblock[@controlName='GridActionsLeft']"));
			toBeRemoved.Add(globalActionBarNode.SelectSingleNode(".//textblock[@controlName='GridActionsRight']"));
			toBeRemoved.Add(globalActionBarNode.SelectSingleNode(".//textblock[@controlName='OrderBy']"));
			toBeRemoved.Add(globalActionBarNode.SelectSingleNode(".//textblock[@controlName='BottomActions']"));
			toBeRemoved.Add(globalActionBarNode.SelectSingleNode(".//textblock[@controlName='BusinessAnalysisViewRegion']"));
			foreach (XmlNode xmlNode in toBeRemoved)
			{
				xmlNode.ParentNode.RemoveChild(xmlNode);
			}

			// The grid is rendered as layout text and imported into the template document; if
			// there is no MainGrid placeholder, the rendered grid is dropped.
			string grid = m_content.ToAbstractLayout(GridElement.GetGridGenerationHelper().ShouldGenerateShowNoResultsLabel(), false);
			var gridNode = ImportXmlNode(xmlDocument, grid);

			var simplegrid = xmlDocument.SelectSingleNode(".//simplegrid[@controlName='MainGrid']");
			if (simplegrid != null)
			{
				simplegrid.ParentNode.ReplaceChild(gridNode, simplegrid);
			}

			var generalSettings = SELDAZOGeneralSettings.Get(Instance.Model);
			string pagingBar = null;
			// When paging is wanted, the UseNewPagination general setting picks the full
			// pagination bar when true and the variant without a bar when false.
			if(GridElement.GetGridGenerationHelper().ShouldGeneratePaging(true))
			{
				if (!generalSettings.GetPropertyValue<bool>("UseNewPagination"))
				{
					pagingBar = GridElement.GetGridGenerationHelper().ToAbstractLayoutPaginationWithoutBar();
				}else
				{
					pagingBar = GridElement.GetGridGenerationHelper().ToAbstractLayoutPaginationBar();
				}
			}

			XmlNode pagingContainerNode = xmlDocument.SelectSingleNode(".//table[@controlName=\"PagingContainer\"]");

			// Both branches tolerate the absence of the PagingContainer table.
			if (pagingBar == null)
			{
				if (pagingContainerNode != null)
					pagingContainerNode.ParentNode.RemoveChild(pagingContainerNode);
				
			}
			else
			{
				// If the container is missing, the imported paging node stays unattached and is
				// discarded.
				var pagingBarNode = ImportXmlNode(xmlDocument, pagingBar);
				if (pagingContainerNode != null)
				{
					pagingContainerNode.ParentNode.ReplaceChild(pagingBarNode, pagingContainerNode);
				}
			}

			// The confirm controls are built as a table row, parsed in a temporary document and
			// appended as the last row of the global table.
			if (GridElement.Actions != null && GridElement.Actions.HasInGridConfirmAction())
			{
				var confirmActionSb = new StringBuilder();
				confirmActionSb.Append(WebLayoutHelper.BeginTableRow());
				confirmActionSb.Append(WebLayoutHelper.BeginTableCell());
				CommonActions.AbstractFormConfirmActions(GridElement.Instance.Model, confirmActionSb);
				confirmActionSb.Append(WebLayoutHelper.EndTableCell());
				confirmActionSb.Append(WebLayoutHelper.EndTableRow());
				XmlDocument d = new XmlDocument();
				d.LoadXml(confirmActionSb.ToString());
				// The row is imported into xmlDocument, which owns globalActionBarNode.
				var confirmActionNode = xmlDocument.ImportNode(d.DocumentElement, true);
				globalActionBarNode.AppendChild(confirmActionNode);
			}

			// Pop-over controls go in a hidden section in their own row, appended after any
			// confirm row.
			if (PopOverHelper.ShouldGeneratePlainPopOversControls(m_content))
			{
				var sb = new StringBuilder();
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell("", ""));
				sb.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
				sb.Append(PopOverHelper.GetAbstractPopOverControls(this, Instance.Model));
				sb.AppendLine(WebLayoutHelper.EndSection());
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				XmlDocument d = new XmlDocument();
				d.LoadXml(sb.ToString());
				var popOverControlsNode = xmlDocument.ImportNode(d.DocumentElement, true);
				globalActionBarNode.AppendChild(popOverControlsNode);
			}

			ResponsiveGridObjectObjectLayoutHelper.UpdateRecordCountAbstractWebForm(GridElement, xmlDocument, layoutObject, true);

			AbstractLayoutCleanupHelper.CleanupEmptyRows(xmlDocument, new string[0]);
			AbstractLayoutCleanupHelper.CleanupEmptyCells(xmlDocument);
			AbstractLayoutCleanupHelper.CleanupRedundantTables(xmlDocument, new string[0]);
			StringBuilder layoutForm = new StringBuilder();
			layoutForm.AppendLine(WebMultiForm.BeginMultiForm(1));
			layoutForm.AppendLine(WebMultiForm.BeginLayoutForm(1));
			layoutForm.Append(WebLayoutHelper.BeginLayout());
			layoutForm.Append(globalActionBarNode.OuterXml);
			layoutForm.Append(WebLayoutHelper.EndLayout());
			layoutForm.AppendLine(WebMultiForm.EndLayoutForm());
			layoutForm.AppendLine(WebMultiForm.EndMultiForm());

			return layoutForm.ToString();
		}

		/// <summary>
		/// Parses the string as a standalone document and deep-imports its root, so the returned
		/// node belongs to doc but is not yet attached; the string must be well-formed XML with one
		/// root.
		/// </summary>
		private XmlNode ImportXmlNode(XmlDocument doc, string s)
		{
			var xmlDocumentTmp = new XmlDocument();
			xmlDocumentTmp.LoadXml(s);
			var node = doc.ImportNode(xmlDocumentTmp.DocumentElement, true);
			return node;
		}

		/// <summary>
		/// The contributors write, in a fixed order, into one shared dictionary: context,
		/// parameters, grid, filter, orders, actions, then pop-overs. Only the values, which are
		/// the definition lines, are returned, joined by newlines.
		/// </summary>
		public string GetVariables()
		{
			var dictionary = new Dictionary<string, string>();
			Instance.Settings.Context.DefineVariables(dictionary);
			GridElement.ParametersHelper.DefineVariables(dictionary, GridElement.Instance.Model);
			GridElement.GetGridGenerationHelper().DefineVariablesRelatedToGrid(dictionary, true);
			if (GridElement.Filter != null)
			{
				GridElement.Filter.DefineVariables(dictionary, true);
				GridElement.Filter.DefineGenericFilterIfNeeded(dictionary); 
			}

			if (GridElement.Orders != null)
			{
				GridElement.Orders.DefineVariables(dictionary, false, false);
			}

			if (GridElement.Actions != null)
			{
				GridElement.Actions.DefineVariablesGridActions(dictionary, true);
				GridElement.Actions.DefineWindowsVariable(dictionary, false);
				if (GridElement.Actions.HasInGridActionWithSecurity())
				{
					Helper.AddVariable(dictionary, "ActivityList", Variables.Sdt("ActivityList", "K2BActivityList"));
					Helper.AddVariable(dictionary, "ActivityListItem", Variables.Sdt("ActivityListItem", "K2BActivityList.K2BActivityListItem"));
				}

				GridElement.Actions.DefineConfirmVariables(dictionary, true);
			}

			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				PopOverHelper.DefineAllVariablesForPopOver(dictionary, this);
				CommonPopOver.DefinePopOverSecurityVariables(dictionary, this);
			}

			IBaseCollection<string> varDefinitionLines = new BaseCollection<string>(dictionary.Values);
			return string.Join(Environment.NewLine, varDefinitionLines.ToArray());
		}

		/// <summary>
		/// The Start event comes first, followed by grid load events and paging subroutines.
		/// Confirm, pop-over and confirm-subroutine code is generated only when the grid has
		/// actions. Events flagged UseInSecondaryView are then merged into the text, and everything
		/// is re-indented.
		/// </summary>
		public string GetEvents()
		{
			StringBuilder sbEvents = new StringBuilder();
			AppendStartCode(sbEvents);
			GridElement.GetGridGenerationHelper().AppendGridLoadEvents(sbEvents, true, false);

			GridElement.GetGridGenerationHelper().ToEventsPagingSubAndEvents(sbEvents, true);

			var commonActions = GridElement.Actions;
			if (commonActions != null)
			{
				if (m_content.ContainsInGridActionSlots())
				{
					commonActions.GridActionEvents(sbEvents, true);
					commonActions.AppendDisplayGridActionsForSecondaryGridObject(sbEvents);
				}

				commonActions.ConfirmOkCancelEvents(sbEvents, true);
				PopOverHelper.GenerateAllPopOverEvents(sbEvents, this);
				commonActions.AppendConfirmAuxiliarySubroutines(sbEvents, true);
			}

			var auxSource = sbEvents.ToString();
			var newSource = LayoutObjectEventsHelper.AddEventNodesToObjectSource(auxSource, GridElement?.Events?.EventOrSubs.Where(e => e.UseInSecondaryView) ?? Enumerable.Empty<Jalnora.SELDAZO.Common.CommonElements.CommonEvent>());

			return EventCodeIndenter.IndentEventCode(newSource);
		}

		/// <summary>
		/// Writes one Start event block whose statements run in the order written. Filters are
		/// deserialized and the confirm dialog is set up before the context loads. Paging is
		/// initialized before the pop-over code, and the grid's own start initialization comes
		/// last.
		/// </summary>
		public void AppendStartCode(StringBuilder sb)
		{
			sb.AppendLine("Event Start");
			if (GridElement.Filter != null)
				GridElement.Filter.AppendDeserializeMultipleFiltersCode(sb);

			if (GridElement.Actions != null)
				GridElement.Actions.InitializeConfirmDialog(sb, true);

			Instance.Settings.Context.AppendContextLoadCode(sb);
			GridElement.GetGridGenerationHelper().AppendPagingInitializationCode(sb, true);
			PopOverHelper.AppendPopOverPlainCode(sb, this, false);

			GridElement.GetGridGenerationHelper().AppendStartEventInitializationCode(sb, true);

			sb.AppendLine("EndEvent");
		}

		public string PopOverUCName { get { return "PopOver_UC"; } }

		public string PopOverWebComponentName { get { return "PopOver_WC"; } }

		public string PopOverSectionName { get { return "PopOver_Section"; } }

		public string PopOverControlsSDT { get { return "PopOverControls"; } }

		public string PopOverControlsSDTITem { get { return "PopOverControlsItem"; } }

		public string PopOverSelectedUrl { get { return "PopOverSelectedURL"; } }

		public bool HasParent { get { return false; } }

		/// <summary>
		/// The content element is the only child generator; there are no direct pop-over elements,
		/// reported as null rather than an empty sequence.
		/// </summary>
		public IEnumerable<IPopOverGenerator> GetPopOverGenerators()
		{
			yield return m_content;
		}

		public IEnumerable<IPopOverNode> GetPopOverDirectElements()
		{
			return null;
		}
	}
}
