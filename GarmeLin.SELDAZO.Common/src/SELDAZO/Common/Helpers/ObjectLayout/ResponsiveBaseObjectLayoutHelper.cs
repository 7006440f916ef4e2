/*
 * Base for responsive layout helpers that work on the form as an XmlDocument and on the layout
 * text through a BasicParser. For each action region the layout object supports, the subclass's
 * CommonActions either replace the region's placeholder, or the placeholder and its container
 * table are removed. RemoveSlotsBasedOnObjectLogic deletes the slot blocks of regions without
 * actions from the text. CleanupLayout then prunes disposable cells, empty rows, empty cells and
 * redundant tables, sparing any tables named by GetNonDeletableTables.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using LanviRa.Utils.Helpers;

namespace GarmeLin.SELDAZO.Common.Helpers.ObjectLayout
{
	public abstract class ResponsiveBaseObjectLayoutHelper : BaseObjectLayoutHelper
	{
		/// <summary>
		/// Supplies the actions to place and is called once per region. It may return null, which
		/// both action paths treat as having no actions.
		/// </summary>
		protected abstract CommonActions GetCommonActionsNode(IReplaceObjectLayoutObject replaceWebFormObject);

		protected abstract string[] DisposableCells { get; }

		/// <summary>
		/// Left empty, so this step does nothing here unless a subclass overrides it again.
		/// </summary>
		protected override void ReplaceFirstChildContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, LayoutObject layout)
		{
		}

		protected IEnumerable<string> GetSupportedActionRegions(IReplaceObjectLayoutObject iReplaceOLObject)
		{
			return GetLayoutObject(iReplaceOLObject).AvailableActionsRegions;
		}

		protected void UpdateActionsContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, WebPanel layoutObject)
		{
			foreach (var actionsRegion in GetSupportedActionRegions(replaceWebFormObject))
			{
				UpdateActionSectionContent(actionsRegion, replaceWebFormObject, xmlDocumentForm, layoutObject);
			}
		}

		protected void UpdateActionSectionContent(string region, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, WebPanel layoutObject)
		{
			System.Xml.XmlNode oActionsNode = AbstractActionsContentForRegion(region, GetCommonActionsNode(replaceWebFormObject), xmlDocumentForm);
			var placeHolderExpression = ActionLayoutHelper.GetActionsPlaceHolderXpathExpressionForRegion(region);
			string containerXpathExpression = ActionLayoutHelper.GetContainerTableXpathExpressionForRegion(region).Expression;

			// When actions exist, the rendered node replaces the placeholder. Otherwise the
			// region's container table and then the placeholder are removed from the form.
			if (oActionsNode != null)
			{
				ReplaceNode(placeHolderExpression, oActionsNode, xmlDocumentForm, layoutObject);
			}
			else
			{
				XmlNode redundantTableInSection = xmlDocumentForm.SelectSingleNode(containerXpathExpression);

				if (redundantTableInSection != null)
				{
					redundantTableInSection.ParentNode.RemoveChild(redundantTableInSection);
				}

				XmlNode previousPlaceholder = xmlDocumentForm.SelectSingleNode(placeHolderExpression.Expression);
				if (previousPlaceholder != null)
				{
					previousPlaceholder.ParentNode.RemoveChild(previousPlaceholder);
				}
			}
		}

		private XmlNode AbstractActionsContentForRegion(string region, CommonActions actions, XmlDocument xmlDocumentForm)
		{
			if (actions != null)
			{
				string sAbstractActions = actions.ToAbstractLayoutActionsForRegion(region);
				if (!string.IsNullOrEmpty(sAbstractActions))
				{
					// The actions string is parsed into its own document and then imported deeply,
					// because XmlDocument does not accept nodes that belong to another document.
					// Malformed XML makes LoadXml throw.
					XmlDocument xmlDocumentActions = new XmlDocument();
					xmlDocumentActions.LoadXml(sAbstractActions);

					return xmlDocumentForm.ImportNode(xmlDocumentActions.DocumentElement, true);
				}
			}

			return null;
		}

		protected override void RemoveSlotsBasedOnObjectLogic(IReplaceObjectLayoutObject iReplaceOLObject, IK2BInstance instance, BasicParser parser)
		{
			foreach (var region in GetSupportedActionRegions(iReplaceOLObject))
			{
				RemoveSlotsForEmptyActionRegions(parser, iReplaceOLObject, region);
			}
		}

		private void RemoveSlotsForEmptyActionRegions(BasicParser parser, IReplaceObjectLayoutObject iReplaceOLObject, string region)
		{
			CommonActions actions = GetCommonActionsNode(iReplaceOLObject);
			// A region counts as empty when there are no actions at all or none positioned in it.
			// Its slot block is then deleted from the region's start expression up to the end
			// marker.
			if (actions == null || !actions.HasActionInPosition(region))
			{
				string sStartSlotActionsRegion = ActionLayoutHelper.GetSlotStartExpressionForRegion(region);
				string sEndSlotActionsRegion = @"//-"; // it should be a match with what the layout patterns has there
				parser.DeleteBlocks(new string[] { sStartSlotActionsRegion }, new string[] { sEndSlotActionsRegion });
			}
		}

		protected override void CleanupLayout(IK2BInstance instance, IReplaceObjectLayoutObject iReplaceOLObject, XmlDocument xmlDocumentWebForm)
		{
			// Each step runs on the document left by the step before, starting with the base
			// cleanup.
			base.CleanupLayout(instance, iReplaceOLObject, xmlDocumentWebForm);
			CleanupDisposableCells(xmlDocumentWebForm);
			CleanupEmptyRows(iReplaceOLObject, xmlDocumentWebForm);
			CleanupEmptyCells(xmlDocumentWebForm);
			CleanupRedundantTables(iReplaceOLObject, xmlDocumentWebForm);
		}

		private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
		{
			AbstractLayoutCleanupHelper.CleanupDisposableCells(xmlDocumentWebForm, DisposableCells);
			AbstractLayoutCleanupHelper.RemoveXmlNodeIfEmpty(XPathExpression.Compile("//section/item"), xmlDocumentWebForm);
		}

		private void CleanupEmptyRows(IReplaceObjectLayoutObject iReplaceOLObject, XmlDocument xmlDocumentWebForm)
		{
			AbstractLayoutCleanupHelper.CleanupEmptyRows(xmlDocumentWebForm, this.GetNonDeletableTables(iReplaceOLObject));
		}

		private void CleanupEmptyCells(XmlDocument xmlDocumentWebForm)
		{
			AbstractLayoutCleanupHelper.CleanupEmptyCells(xmlDocumentWebForm);
		}

		private void CleanupRedundantTables(IReplaceObjectLayoutObject iReplaceOLObject, XmlDocument xmlDocumentWebForm)
		{
			AbstractLayoutCleanupHelper.CleanupRedundantTables(xmlDocumentWebForm, this.GetNonDeletableTables(iReplaceOLObject));
		}

		/// <summary>
		/// No table is protected by default. Subclasses return the tables that the empty-row and
		/// redundant-table cleanups must keep.
		/// </summary>
		protected virtual string[] GetNonDeletableTables(IReplaceObjectLayoutObject iReplaceOLObject)
		{
			return new string[0];
		}
	}
}
