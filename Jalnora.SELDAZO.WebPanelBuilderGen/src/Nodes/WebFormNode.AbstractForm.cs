/*
 * Builds the abstract XML form of a web panel as a string. It loads an XML template from the
 * part's KB model, then runs a fixed series of steps that fill or remove placeholders in that
 * document. Cleanup passes run after that, and the final XML text is returned. The hidden-items
 * step swaps its placeholder for an invisible table. That table holds pop-over controls, plus
 * modal window markup when a dynamic combo allows adding items.
 */
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Udm.Framework;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using static Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.AbstractControlNode;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Both lists are reset on each call so entries from an earlier form are not carried
			// over; htmlFormSections is read later by UpdateHtmlFormSections.
			NonDeletableTables = new List<string>();
			htmlFormSections = new List<string>();

			XmlDocument xmlDocument = GetAbstractXML((KBModel)webFormPart.KBModel);

			UpdateTitleAbstractForm(xmlDocument);
			UpdateErrorViewerAbstractForm(xmlDocument);
			UpdateChildrenContentAbstractForm(xmlDocument, webFormPart);
			UpdateHiddenItemsAbstractForm(xmlDocument);
			UpdateConditionalConfirmAbstractForm(xmlDocument);
			// Runs after the other update steps, so it appends whatever htmlFormSections holds by
			// that point.
			UpdateHtmlFormSections(xmlDocument);

			// Cleanup passes run only once all content has been inserted into the document.
			CleanupDisposableCells(xmlDocument);
			CleanupEmptyRows(xmlDocument);
			CleanupRedundantTables(xmlDocument);

			return xmlDocument.InnerXml;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpe = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
			XmlNode node = xmlDocument.SelectSingleNode(xpe.Expression);
			if (node == null)
			{
				// The template must contain the HiddenItems textblock; without it the whole build
				// fails.
				throw new WebPanelDesignerException("Could not find placeholder for hidden controls");
			}

			if (!ShouldGenerateHiddenItemsAbstractForm())
			{
				// When no hidden items are generated, the placeholder is removed rather than left
				// in the output.
				node.ParentNode.RemoveChild(node);
				return;
			}

			StringBuilder sb = new StringBuilder();
			sb.Append(Helper.GetAbstractTableStart(FindControlByName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));

			if (HasPopOverControls())
			{
				sb.Append(GetAbstractPopOverControls());
			}

			if (ContainsK2BDynamiccomboControlWithAddItem())
			{
				sb.Append(Helper.GetModalCancelledEventStm());
				// The format items in the modal window template are filled with the ModalWindow
				// and ModalWebComponent controls.
				sb.AppendFormat(GetAbstractModalWindowXml(), FindControlByName("ModalWindow"), FindControlByName("ModalWebComponent"));
				sb.Append(Helper.GetAbstractModalWindowEnd());
			}

			sb.Append(Helper.GetAbstractTableEnd());

			XmlDocument controlDocument = new XmlDocument();
			// Parsing here requires the built markup to be one well-formed XML element, or it
			// throws.
			controlDocument.InnerXml = sb.ToString();

			// The node must be imported because nodes from another XmlDocument cannot be inserted
			// directly.
			XmlNode cellNode = xmlDocument.ImportNode(controlDocument.DocumentElement, true);

			node.ParentNode.ReplaceChild(cellNode, node);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool ContainsK2BDynamiccomboControlWithAddItem()
		{
			// True if any ControlInfo node is a dynamic combo with add-item permission; this
			// decides whether modal window markup is emitted.
			return SelectElements<ControlInfoNode>("//ControlInfo").Any(c => c.ControlType == Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Dynamiccombo && c.GetAddItemPermission());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			XmlNode sectionNode = null;
			foreach (string newSectionNoParsed in htmlFormSections)
			{
				XmlDocument newSectionDocument = new XmlDocument();
				// Each stored string is parsed on its own and appended as the root's last child,
				// in list order.
				newSectionDocument.InnerXml = newSectionNoParsed;
				sectionNode = xmlDocument.ImportNode(newSectionDocument.DocumentElement, true);
				xmlDocument.DocumentElement.AppendChild(sectionNode);
			}
		}
	}
}
