/*
 * Removes an XPath-selected node from a web panel's XML document and gathers the variable
 * definitions the panel needs. RemoveNode is static and takes the expression and document as plain
 * objects, using the expression's string form and casting the document to XmlNode. GetVariables
 * starts from an empty sequence and unions in modal-window variables and activity-log variables,
 * each only when its condition holds.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
	/// <summary>
	/// Defines a web panel.
	/// </summary>
	public partial class WebFormNode
	{

		/// <summary>
		/// Removes the node.
		/// </summary>
		/// <param name="xPathExprssion">The X path exprssion.</param>
		/// <param name="webPanelDocument">The web panel document.</param>
		/// <param name="errorIfNotFound">if set to <c>true</c> [error if not found].</param>
		/// <exception cref="Artech.K2B.WebPanelBuilderGen.Exception.WebPanelDesignerException">The node or its parent node could not be found.</exception>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RemoveNode(object xPathExprssion, object webPanelDocument, bool errorIfNotFound) {
			// SelectSingleNode returns the first match in document order, or null; a document that
			// is not an XmlNode makes the cast throw.
			System.Xml.XmlNode xmlNode = ((System.Xml.XmlNode)webPanelDocument).SelectSingleNode(xPathExprssion.ToString());
			if (xmlNode == null) {
				// For this container, a missing node only adds a warning to the General output
				// pane when errorIfNotFound is true, and never throws.
				if (xPathExprssion.ToString() == "K2BSectionRuntimeColumnsManagerContainer") {
					if (errorIfNotFound) {
						Artech.Architecture.Common.Services.CommonServices.Output.SelectOutput("General");
						Artech.Architecture.Common.Services.CommonServices.Output.Show();
						Artech.Architecture.Common.Services.CommonServices.Output.AddWarningLine(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.RuntimeColumnsManagerContainerNotFound);
					}
					return;
				}
				// Any other missing node throws only when errorIfNotFound is true; otherwise
				// nothing is removed.
				if (errorIfNotFound) {
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.NodeNotFound, xPathExprssion.ToString()));
				}
				return;
			}
			System.Xml.XmlNode parentNode = xmlNode.ParentNode;
			// A parentless node, such as the document root, raises NodeNotFound only when
			// errorIfNotFound is set and the expression is not the container.
			if ((parentNode == null && xPathExprssion.ToString() != "K2BSectionRuntimeColumnsManagerContainer") & errorIfNotFound) {
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.NodeNotFound, xPathExprssion.ToString()));
			}
			parentNode.RemoveChild(xmlNode);
		}

		/// <summary>
		/// Selects the filters.
		/// </summary>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FiltersNode> SelectFilters() {
			// The pattern "//Filters" matches Filters elements at any depth, not only direct
			// children.
			return base.SelectElements<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FiltersNode>("//Filters");
		}

		/// <summary>
		/// Gets the variables.
		/// </summary>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public System.Collections.Generic.IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables() {
			// Starting empty means the result is an empty sequence when neither condition below
			// holds.
			System.Collections.Generic.IEnumerable<LanviRa.Utils.VariableDefinition> variableDefinitions = System.Linq.Enumerable.Empty<LanviRa.Utils.VariableDefinition>();
			if (ContainsSELDAZOControlWithAddItem()) {
				variableDefinitions = System.Linq.Enumerable.Union(variableDefinitions, Jalnora.SELDAZO.Common.Helpers.ModalWindowHelper.GetVariableDefinitions(base.Model));
			}
			// The panel-level setting or any single action node set to Yes is enough, and Any
			// stops at the first match.
			if ((ActivityLogValue == LanviRa.Utils.ActivityLogValue.Yes) || System.Linq.Enumerable.Any(GetActionNodes(), x => (x.ActivityLogValue == LanviRa.Utils.ActivityLogValue.Yes))) {
				// Union drops duplicates by default equality, so a definition returned by both
				// sources appears once.
				variableDefinitions = System.Linq.Enumerable.Union(variableDefinitions, LanviRa.Utils.ActivityLog.Variables());
			}
			return variableDefinitions;
		}

	}
}
