/*
 * Validates a grid settings layout. It requires a set of controls matched by controlName and no
 * containers. It then checks for a toggle control and, when a grid views section is present, for
 * the controls that section needs. Both extra checks stop at the first problem, adding one error
 * and returning false.
 */
using System.Collections.Generic;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{ 
	internal class GridSettingsValidator : BaseLayoutValidator
	{
		#region Singleton Implementation
		/// <summary>
		/// The instance is created once, when the type is initialized, and GetInstance returns that
		/// same object every time.
		/// </summary>
		private static readonly GridSettingsValidator instance = new GridSettingsValidator();
		public static GridSettingsValidator GetInstance()
		{
			return instance;
		}
		private GridSettingsValidator()
		{
			// Each entry is matched by its controlName attribute anywhere in the layout. The "*"
			// node name matches any element, so either a section or a table named
			// AttributeContainer satisfies the last entry.
			_atomicItems = new List<ControlToFindInLayout>(
				new ControlToFindInLayout[]
					{
						new ControlToFindInLayout("action", "Save", "Button", true),
						new ControlToFindInLayout("table", "ContentOuterTable", "Table", true),
						new ControlToFindInLayout("table", "ContentOuterTable", "Table", true),
						new ControlToFindInLayout("table", @"CustomizationContent", "Table", true),
						new ControlToFindInLayout("*", @"AttributeContainer", "Section or Table", true)
					});
			_containerItems = new List<ControlToFindInLayout>();
		}
		#endregion
		protected override bool ValidateLayoutRelated(WebPanel webPanel, System.Xml.XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
		{
			// The && chain short-circuits: if the toggle check fails, the grid views check does
			// not run and its errors are not reported.
			return true && ValidateToggleControl(webPanel, xmlDocumentWebForm, outputMessages) && ValidateGridViews(webPanel, xmlDocumentWebForm, outputMessages);
		} 
		private bool ValidateToggleControl(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
		{
			// Either the image toggle or the textblock toggle is enough. An error is raised only
			// when neither XPath finds a node.
			if (xmlDocumentWebForm.SelectSingleNode(LayoutObject.GridSettingsToggleImageXPath)== null && 
				xmlDocumentWebForm.SelectSingleNode(LayoutObject.GridSettingsToggleTextblockXPath)== null)
			{
				outputMessages.Add(new OutputError(string.Format(Messages.GridSettingsMustContainImageOrTextblockToggle, webPanel.Name)));
				return false;
			}
			return true; 
		}

		private bool ValidateGridViews(WebPanel webPanel, XmlDocument xmlDocumentWebForm, OutputMessages outputMessages)
		{
			XmlNode gridViewsSection = xmlDocumentWebForm.SelectSingleNode(LayoutObject.GridViewsSectionXPath);
			// A layout without the grid views section passes unchanged; the section's inner
			// requirements apply only when the section exists.
			if (gridViewsSection != null)
			{
				XmlNode gridViewsGrid = xmlDocumentWebForm.SelectSingleNode(LayoutObject.SavedGridViewsGridXPath);
				if (gridViewsGrid == null)
				{
					outputMessages.Add(new OutputError(string.Format(Messages.GridSettingsLayoutMustContainSavedViewsGrid, webPanel.Name)));
					return false;
				}
				// The delete action, id and name checks run their queries on the saved views grid
				// node, while the last two checks run theirs on the section node.
				if (gridViewsGrid.SelectSingleNode(LayoutObject.DeleteGridViewXPath) == null)
				{
					outputMessages.Add(new OutputError(string.Format(Messages.GridSettingsLayoutMustContainDeleteViewAction, webPanel.Name)));
					return false;
				}
				if (gridViewsGrid.SelectSingleNode(LayoutObject.SavedGridViewIdVariableXPath) == null)
				{
					outputMessages.Add(new OutputError(string.Format(Messages.GridSettingsLayoutMustContainSaveGridViewIdVariable, webPanel.Name)));
					return false;
				}
				// Either a name variable or a name textblock is accepted.
				if (gridViewsGrid.SelectSingleNode(LayoutObject.SavedGridViewNameVariableXPath) == null &&
					gridViewsGrid.SelectSingleNode(LayoutObject.SavedGridViewNameTextblockXPath) == null)
				{
					outputMessages.Add(new OutputError(string.Format(Messages.GridSettingsLayoutMustContainSaveGridViewNameVariable, webPanel.Name)));
					return false;
				}
				if (gridViewsSection.SelectSingleNode(LayoutObject.SaveGridViewActionXPath) == null)
				{
					outputMessages.Add(new OutputError(string.Format(Messages.GridSettingsLayoutMustContainSaveGridViewAction, webPanel.Name)));
					return false;
				}
				if (gridViewsSection.SelectSingleNode(LayoutObject.SavedGridViewDraftNameVariableXPath) == null)
				{
					outputMessages.Add(new OutputError(string.Format(Messages.GridSettingsLayoutMustContainSaveGridViewDraftNameVariable, webPanel.Name)));
					return false;
				}
			}
			return true;
		}
	}
} 
