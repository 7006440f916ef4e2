/*
 * Fills an abstract web form template held in an XmlDocument: each Update method finds one named
 * control by XPath, then removes it, edits it in place or swaps in generated markup through
 * RemoveNode and ReplaceNode. The title, error viewer, content table and conditional confirm steps
 * each depend on this node's own state (Title, NeedErrorView, Children, HasConditionalConfirm).
 * When a step needs a control the template lacks, it throws WebPanelDesignerException with the
 * HTMLTemplateNotCompatible key.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Text;
	using System.Xml;
	using System.Xml.XPath;

	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using LanviRa.Resources;

public partial class WebFormNode
	{
		/// <summary>
		/// Hands out the backing list itself, so callers that change it change this node's state.
		/// </summary>
		public List<string> NonDeletableTables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _ndt;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
							_ndt = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string[] GetNonDeletableTables()
		{
			// Copies the list into a new array, so later edits to the list don't alter what was
			// returned.
			return NonDeletableTables.ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpathExpr;
			XmlNode node;
			
			xpathExpr = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
			// A null or empty Title removes the textblock, so a template without it is only an
			// error when a title is set.
			if (string.IsNullOrEmpty(Title))
			{
				RemoveNode(xpathExpr, xmlDocument);
				return;
			}
			node = xmlDocument.SelectSingleNode(xpathExpr.Expression);
			if (node == null)
			{
				throw new WebPanelDesignerException("WebPanelDesignerException.HTMLTemplateNotCompatible");
			}
			else
			{
				// The caption is set on the document's own node before ReplaceNode is given that
				// same node.
				node.Attributes["caption"].Value = Title;
				ReplaceNode(xpathExpr, node, xmlDocument);
				return;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpathExpr;
			
			// When the error view is needed, the template is left as it is and the viewer's
			// presence is not checked.
			if (!NeedErrorView)
			{
				xpathExpr = XPathExpression.Compile("//errorviewer[@controlName=\"K2BErrorViewer\"]");
				if (xmlDocument.SelectNodes(xpathExpr.Expression).Count != 0)
				{
					RemoveNode(xpathExpr, xmlDocument);
					return;
				}
				else
				{
					throw new WebPanelDesignerException("WebPanelDesignerException.HTMLTemplateNotCompatible");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, Artech.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			XPathExpression xpathExpr;
			XmlNode node;
			StringBuilder secondaryFormsBuilder;
			
			xpathExpr = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			node = xmlDocument.SelectSingleNode(xpathExpr.Expression);
			
			if (node == null)
			{
				throw new WebPanelDesignerException("WebPanelDesignerException.HTMLTemplateNotCompatible");
			}
			else
			{
				secondaryFormsBuilder = new StringBuilder();
				
				foreach (BaseDesignerNode child in Children)
				{
					// Only children that can generate an abstract form contribute; with none, the
					// table's contents become empty.
					if (child is IAbstractWebFormGenerator)
					{
						secondaryFormsBuilder.Append("<tr><td>");
						secondaryFormsBuilder.Append((child as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));
						secondaryFormsBuilder.Append("</td></tr>");
					}
				}
				
				// InnerXml parses the joined text, so each child's output must form well-formed
				// XML within its cell.
				node.InnerXml = secondaryFormsBuilder.ToString();
				ReplaceNode(xpathExpr, node, xmlDocument);
				return;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (HasConditionalConfirm())
			{
				System.Text.StringBuilder uc = new System.Text.StringBuilder();
				RenderControl(uc, Model, GetControlNameFromId("ConditionalConfirmDialog"));
				return uc.ToString();
			}
			else
			{
				// Null here is handled by the caller the same way as an empty string.
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			string temp = this.GenerateConditionalConfirmHiddenAbstractForm();
			XPathExpression xPath = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			// The textblock must exist even when no dialog is rendered, otherwise the template is
			// rejected.
			if (xmlDocument.SelectNodes(xPath.Expression).Count > 0)
			{
				if (string.IsNullOrEmpty(temp))
				{
					RemoveNode(xPath, xmlDocument);
					return;
				}
				XmlDocument documentToAdd = new XmlDocument();
				// The rendered control must parse as a single root element; ImportNode then
				// deep-copies it into xmlDocument, since a node from another document cannot be
				// inserted directly.
				documentToAdd.LoadXml(temp);
				XmlNode importedNode = xmlDocument.ImportNode(documentToAdd.DocumentElement, true);
				ReplaceNode(xPath, importedNode, xmlDocument);
				return;
			}
			else
			{
				throw new WebPanelDesignerException("WebPanelDesignerException.HTMLTemplateNotCompatible");
			}
		}
	
		// Its caller renders the conditional confirm dialog. It writes the K2BT_ConfirmDialog
		// user control under the given control name, with no custom properties, as
		// ActionGroupNode writes its user control.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RenderControl(StringBuilder sb, Artech.Architecture.Common.Objects.KBModel model, string controlName)
		{
			sb.Append(WebLayoutHelper.BeginUserControl(model, controlName, Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions.ConfirmDialogUserControl, new Dictionary<string, object>()));
			sb.Append(WebLayoutHelper.EndUserControl());
		}
}
}
