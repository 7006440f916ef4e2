/*
 * Edits a web panel's XML document through XPath expressions and answers questions about the form
 * node. Three kinds of edit are supported: putting an imported subtree in place of a located
 * node's content, replacing or removing a located node, and pruning matches that have no children.
 * In AddNode and RemoveNode, a missing target whose XPath is exactly
 * "SELDAZOSectionRuntimeColumnsManagerContainer" only writes a warning to the General output pane;
 * any other missing target throws WebPanelDesignerException. The remaining members build wizard
 * grid variables named with a "WizardSDT_" prefix and test the form for conditional confirms, date
 * range filters, runtime column selection and smooth UX.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
	{
		#region public xpath support methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddNode(object parentXPathExprssion, object newNodeDocument, object webPanelDocument, bool removeIdAttribute)
		{
			// The arguments are typed as object and cast here, so passing anything other than an
			// XPathExpression and XmlDocument throws InvalidCastException.
			string xPath = ((XPathExpression)parentXPathExprssion).Expression;
			XmlDocument document = (XmlDocument)webPanelDocument;
			XmlNode node = document.SelectSingleNode(xPath);
			if (node != null)
			{
				// A node from another XmlDocument cannot be appended directly, so its root element
				// is imported with all descendants (deep copy) into this document first.
				XmlNode newNode = document.ImportNode(((XmlDocument)newNodeDocument).DocumentElement, true);
				// The child list is copied with ToList before removal, because removing from the
				// live ChildNodes list while iterating it would skip nodes; afterwards the
				// imported element is the node's only child.
				foreach (XmlNode childNode in node.ChildNodes.Cast<XmlNode>().ToList())
				{
					node.RemoveChild(childNode);
				}
				node.AppendChild(newNode);
				// The id removed is on the located container, not on the imported element.
				if (removeIdAttribute && node.Attributes["id"] != null)
				{
					node.Attributes.Remove(node.Attributes["id"]);
				}
			}
			else
			{
				// The whole expression string is compared, so only this exact XPath text is
				// tolerated when nothing matches.
				if (xPath != "SELDAZOSectionRuntimeColumnsManagerContainer")
				{
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Resources.NodeNotFound, xPath));
				}
				CommonServices.Output.SelectOutput("General");
				CommonServices.Output.Show();
				CommonServices.Output.AddWarningLine(Resources.RuntimeColumnsManagerContainerNotFound);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			// The expression must match a node that has a parent, and newNode must already belong
			// to this document, or ReplaceChild throws.
			XmlNode nodeToReplace = ((XmlDocument)webPanelDocument).SelectSingleNode(((XPathExpression)nodeToReplaceXPathExpresison).Expression);
			nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RemoveNode(object xPathExprssion, object webPanelDocument)
		{
			string xPath = ((XPathExpression)xPathExprssion).Expression;
			// SelectSingleNode returns only the first match, so one node at most is removed per
			// call.
			XmlNode node = ((XmlDocument)webPanelDocument).SelectSingleNode(xPath);
			if (node != null)
			{
				XmlNode parentnode = node.ParentNode;
				if (parentnode == null && xPath != "SELDAZOSectionRuntimeColumnsManagerContainer")
				{
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Resources.NodeNotFound, xPath));
				}
				parentnode.RemoveChild(node);
			}
			else
			{
				if (xPath != "SELDAZOSectionRuntimeColumnsManagerContainer")
				{
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Resources.NodeNotFound, xPath));
				}
				CommonServices.Output.SelectOutput("General");
				CommonServices.Output.Show();
				CommonServices.Output.AddWarningLine(Resources.RuntimeColumnsManagerContainerNotFound);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveXmlNodesIfEmpty(XPathExpression xPathExpression, XmlNode webPanelDocument)
		{
			// Matches are copied to a list first because removals change the document being
			// queried. Only nodes with zero child nodes are removed, and whitespace or text
			// children count. A parent left empty by this pass is not removed too.
			foreach (XmlNode oldParentSection in webPanelDocument.SelectNodes(xPathExpression.Expression).Cast<XmlNode>().ToList())
			{
				if (oldParentSection == null)
				{
					continue;
				}
				if (oldParentSection.ChildNodes.Count != 0)
				{
					continue;
				}
				XmlNode parent = oldParentSection.ParentNode;
				if (parent == null)
				{
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Resources.NodeNotFound, xPathExpression.Expression));
				}
				parent.RemoveChild(oldParentSection);
			}
		}
#endregion public xpath support methods
#region WebFormGenerator
		#endregion

		#region LanviRaPreview
		

		[MethodImpl(MethodImplOptions.NoInlining)]
		string GetAbstractPopOverControls()
		{
			// Delegates to PopOverHelper, passing this node and its Model.
			return Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverHelper.GetAbstractPopOverControls(this, Model);
		}
		#endregion	
		#region IDynamicVariablesGenerator
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();

			// Outside a wizard the returned collection is empty.
			if (IsInsideWizard())
			{
				var sdtInternalNames = new BaseCollection<string>();
				var sdtItemInternalNames = new BaseCollection<string>();
				this.GetWizardSDTFields(sdtInternalNames, sdtItemInternalNames);

				foreach (var grid in this.SelectGrids())
				{
					// Example: a qualifying grid with InternalName "Grid1" yields an internal
					// variable named "WizardSDT_Grid1" whose type is also "WizardSDT_Grid1".
					if (ShouldGenerateSelectionInitialization(grid, sdtItemInternalNames))
					{
						string wizardSDTItemVariable = GetWizardSDTItemInternalName(grid.InternalName);
						string wizardSDTItemType = GetWizardSDTItemPatternName(grid.InternalName);

						VariableDefAttribute dynamicVariable = new VariableDefAttribute(
							wizardSDTItemVariable, VariableVisibilityType_Enum.Internal, wizardSDTItemType,
							true);

						variables.Add(dynamicVariable);
					}
				}
			}
			return variables;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWizardSDTItemInternalName(string sdtItemName)
		{
			return "WizardSDT_" + sdtItemName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWizardSDTItemPatternName(string sdtItemName)
		{
			// Gives the same result as GetWizardSDTItemInternalName, so a variable's name and type
			// always match.
			return "WizardSDT_" + sdtItemName;
		}
		#endregion IDynamicVariablesGenerator

		#region auxiliary methods
		/// <summary>
		/// Indicates if the web form contains a conditional confirm action inside of it
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasConditionalConfirm()
		{
			return this.SelectSingleElement("//Action[@Confirm = \"Conditional\"]") != null;
		}

		/// <summary>
		/// Determines if any grid generates a semantic date range filter
		/// </summary>
		/// <returns>true if a grid includes a semantic date range filter, false otherwise</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IncludesSemanticDateRangeFilter()
		{
			return this.SelectGrids().Any(g => g.SemanticDateRangeFilter());
		}

		/// <summary>True if the Web panel includes at least 
		/// 1 grid with runtime column configuration enabled</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool FoundGridWithRuntimeSelection()
		{
			// ".//Grid" finds Grid elements at any depth below this node, and Any stops at the
			// first grid that enables runtime column selection.
			return SelectElements(".//Grid").Any(
				grid => (grid as GridNode).ShouldGenerateAllowRuntimeColumnSelection());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasSmoothUX()
		{
			// The comparison is case-sensitive, so values such as "Smooth", or a missing property,
			// give false.
			string webUXValue = Attributes.GetPropertyValue<string>("WebUX");
			return (webUXValue == "SMOOTH");
		}
		#endregion auxiliary methods
	}
}
