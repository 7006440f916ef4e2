/*
 * Adds XML editing, variable generation and feature checks to the WebForm designer root node,
 * whose attributes list the controls, methods and variables the generator works with. The static
 * helpers locate nodes in a web panel XML document by XPath and then fill, replace, remove or
 * prune them. When the runtime-columns manager container is missing, the fill and remove helpers
 * write a warning instead of throwing. GetVariables collects message SDT variables from every
 * action the form owns and then adds one activity-log SDT variable. GetDynamicVariables adds
 * per-grid wizard SDT variables, but only inside a wizard. The remaining predicates answer yes/no
 * questions about the form's actions, grids and properties.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Intf;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.GenXpandDef;
using Jalnora.SELDAZO.Common.Configuration.Settings;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Properties;
using Jalnora.SELDAZO.Common.Helpers.Synchronizer;
using Jalnora.SELDAZO.Common.Helpers.Wizards;
using Jalnora.SELDAZO.Common.Helpers.Wizards.Events;
using Jalnora.SELDAZO.Common.LifeCycle;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Behaviors;
using Jalnora.SELDAZO.Common.Api.Event;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node as "WebForm", with Title as its caption and its internal name hidden. The
	// ControlDef, MethodDef and VariableDef attributes that follow are the fixed declarations;
	// entries such as "MultipleFilterItem_{InternalName}" carry the placeholder in the text as
	// written.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("RefreshPage", MethodType_Enum.Function,MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OpenPage", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("StartPage", MethodType_Enum.Function,MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'",true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm",true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'",true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Message", VariableVisibilityType_Enum.Constant, "Message",false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Constant, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Window", VariableVisibilityType_Enum.Constant, "Window",false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Constant, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Constant, "ServerDateVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Constant, "ServerNowVariable", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Constant, "GridStateFilterValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Constant, "GridStateKey", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Constant, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Constant, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Constant, "LineSeparatorControlsListItem", true)]
	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("HttpRequest",VariableVisibilityType_Enum.Constant, "HttpRequest",false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Constant, "ControlsListItem", true)]
	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Constant, "WizardData", true)]
	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Constant, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Constant, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Constant, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Constant, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Constant, "CurrentColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Constant, "GridColumn", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Constant, "MultipleFilterItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BFilterValuesSDT", VariableVisibilityType_Enum.Constant, "K2BFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Constant, "K2BFilterValuesSDTItem_{InternalName}", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Constant, "FoundColumn", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Constant, "WizardStepCompleted", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Constant, "SavedGridView", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Constant, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Constant, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Constant, "WizardItemInCollection", true)]
	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Constant, "PopOverControls", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Constant, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Constant, "PopOverSelectedUrl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ActivityLogProperty")]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IForm
	{
		// Makes the new content the only child of the node that parentXPathExprssion selects in
		// webPanelDocument. The parameters are typed object and are cast here, so a non-XmlNode
		// document fails with an InvalidCastException. A missing parent is reported as a warning
		// for the runtime-columns container name and as a WebPanelDesignerException for any other
		// expression.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal static void AddNode(object parentXPathExprssion, object newNodeDocument, object webPanelDocument, bool removeIdAttribute)
		{
			// Only the first match is used; any further matches of the expression are left
			// untouched.
			XmlNode parentNode = ((XmlNode)webPanelDocument).SelectSingleNode(parentXPathExprssion as string);
			if (parentNode != null)
			{
				// The new content is wrapped by the KB document helper before it is inserted, so
				// the node appended below is the wrapper's result, not newNodeDocument itself.
				XmlNode newnode = (XmlNode)KBDocumentExtensions.WrapInRoot(webPanelDocument, KBDocumentNodeExtensions.GetDocumentNode(newNodeDocument), true);
				// The child list is copied with ToList first because ChildNodes is live: removing
				// children while enumerating it directly would shift the list and skip every other
				// child.
				foreach (XmlNode child in parentNode.ChildNodes.Cast<XmlNode>().ToList())
				{
					parentNode.RemoveChild(child);
				}
				// The wrapped node is appended only after the clearing loop, so it ends up as the
				// parent's single child.
				parentNode.AppendChild(newnode);
				// When asked, the id attribute is dropped from the parent that now holds the
				// content, not from the inserted node.
				if (removeIdAttribute)
				{
					parentNode.Attributes.RemoveNamedItem("id");
				}
			}
			else
			{
				// The comparison is an exact string match on the expression text. Only this
				// container name is downgraded to a warning in the "General" output pane, which is
				// selected and shown before the line is added.
				if (parentXPathExprssion as string == "K2BSectionRuntimeColumnsManagerContainer")
				{
					CommonServices.Output.SelectOutput("General");
					CommonServices.Output.Show();
					CommonServices.Output.AddWarningLine(KbObjectDesignerMessages.GetMessage("G_RUNTIME_COLUMNS_MANAGER_NOT_FOUND"));
					return;
				}
				// Any other unmatched expression stops the build, with the expression formatted
				// into the localized message.
				throw new WebPanelDesignerException(string.Format(KbObjectDesignerMessages.GetMessage("G_COULD_NOT_FIND_" + "NODE"), parentXPathExprssion as string));
			}
		}

		// Swaps the first node matched by the XPath for newNode at the same position under the
		// same parent. It expects the expression to match a node that has a parent, and newNode
		// must be an XmlNode that belongs to the same document.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal static void ReplaceNode(object nodeToReplaceXPathExpresison, object newNode, object webPanelDocument)
		{
			XmlNode nodeToReplace = ((XmlNode)webPanelDocument).SelectSingleNode(nodeToReplaceXPathExpresison as string);
            // ReplaceChild keeps the sibling order, so newNode takes exactly the place of the old
            // node.
            nodeToReplace.ParentNode.ReplaceChild((XmlNode)newNode, nodeToReplace);
		}
		
		// Detaches the first node that the XPath matches from its parent. The error handling
		// mirrors AddNode: an unmatched runtime-columns container only writes a warning, while any
		// other unmatched expression throws.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal static void RemoveNode(object xPathExprssion, object webPanelDocument)
		{
			XmlNode nodeToRemove = ((XmlNode)webPanelDocument).SelectSingleNode(xPathExprssion as string);
			// A matched node can still lack a parent, for example when the expression selects the
			// document itself; for other expressions that case is raised as "could not find node".
			if (nodeToRemove != null)
			{
				XmlNode node = nodeToRemove.ParentNode;
				if (node == null && (xPathExprssion as string != "K2BSectionRuntimeColumnsManagerContainer"))
				{
					throw new WebPanelDesignerException(string.Format(KbObjectDesignerMessages.GetMessage("G_COULD_NOT_FIND_NODE"), xPathExprssion as string));
				}
				node.RemoveChild(nodeToRemove);
			}
			else
			{
				// The same exact-text check as in AddNode; here the method simply falls through to
				// its end after writing the warning.
				if (xPathExprssion as string == "K2BSectionRuntimeColumnsManagerContainer")
				{
					CommonServices.Output.SelectOutput("General");
					CommonServices.Output.Show();
					CommonServices.Output.AddWarningLine(KbObjectDesignerMessages.GetMessage("G_RUNTIME_COLUMNS_MANAGER_NOT_FOUND"));
				}
				else
				{
					throw new WebPanelDesignerException(string.Format(KbObjectDesignerMessages.GetMessage("G_COULD_NOT_FIND_NODE"), xPathExprssion as string));
				}
			}
		}

		/// <summary>
		/// Removes all the nodes that matched the given xpath if the node has no children.
		/// This method is very helpful to remove generated control blocks when the tag is empty.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void RemoveXmlNodesIfEmpty(XPathExpression xPathExpression, XmlNode webPanelDocument)
		{
			// Every match of the expression is visited, not only the first. A node counts as empty
			// only when ChildNodes is zero, so an element that holds whitespace text or a comment
			// is kept, while attributes do not count as content.
			foreach (XmlNode nodeToRemove in webPanelDocument.SelectNodes(xPathExpression.Expression))
			{
				// Nodes that still have children are skipped silently, so calling this on a
				// pattern with no empty matches changes nothing.
				if (nodeToRemove != null && nodeToRemove.ChildNodes.Count == 0)
				{
					XmlNode node = nodeToRemove.ParentNode;
					if (node == null)
					{
						throw new WebPanelDesignerException(string.Format(KbObjectDesignerMessages.GetMessage("G_COULD_NOT_FIND_NODE"), xPathExpression.Expression));
					}
					node.RemoveChild(nodeToRemove);
				}
			}
		}
		
		#region IVariablesGenerator Members
		// An iterator, so nothing runs until the caller enumerates it. Each qualifying action
		// resolves its message through a callback that declares one collection SDT variable per
		// message pattern name not yet present in varsPart. All variables found for one action are
		// yielded before the next action is read, and the activity-log variable always comes last.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			// The pattern is fetched once, on the first MoveNext, and is shared by every callback
			// created in the loop.
			var pattern = SdtUtils.GetPattern(this);
			foreach (ActionNode actText in GetActionNodes())
			{
				// Actions with no action type or with an empty message are skipped, so they
				// contribute no variables.
				if (actText.ActionType != eAction.None && actText.Message != "")
				{
					// The list is recreated for every action, so the loop below yields only what
					// this action's message resolution produced.
					List<FormVariable> messageVariables = new List<FormVariable>();
					Message.MessageCallback OnWriteCallback = delegate(Message message)
					{
						string patternName = pattern.GetMessageSDTPatternName(message.MessageText);
						// Names already declared in the variables part are not recreated, so a
						// message pattern that is already present yields nothing.
						if (!varsPart.Variables.Contains(patternName))
						{
							Variable v = varsPart.CreateVariable(patternName);
							// The type is the UDT named after the pattern name, tied to the
							// pattern's Guid; IsInCollection marks it as a collection variable.
							v.TypeDescriptor = new TypeDescriptor(eDBType.UDT, patternName, pattern.Guid.ToString());
							v.IsInCollection = true;
							messageVariables.Add(v.ToFormVariable());
						}
					};
					// The callback may run any number of times during resolution; the two null
					// arguments are passed as given.
					actText.ResolveMessage(OnWriteCallback, null, null);
					foreach (FormVariable messageVariable in messageVariables)
					{
						yield return messageVariable;
					}
				}
			}
			// Yielded unconditionally, even when no action qualified; its type is the
			// K2BActivityLogData UDT keyed by this object's own Guid.
			FormVariable v2 = new FormVariable("SDTDatosActivityLogISession", this, "SDTDatosActivityLogISession");
			v2.TypeDescriptor = new TypeDescriptor(eDBType.UDT, "K2BActivityLogData", IKBObjectExtensions.Guid((KBObject)this).ToString());
			v2.Description = "Activity Log SDT";
			yield return v2;
		}
		
		// Chains three sources in a fixed order: the selected ActionNode elements, then the
		// associated action of each data-view grid, then the action of every row action in every
		// GridNode. The using blocks dispose each enumerator even if the caller stops part way
		// through.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private IEnumerable<ActionNode> GetActionNodes()
		{
			IEnumerator<ActionNode> Details = this.GetSelectedElements<ActionNode>().GetEnumerator();
            using (Details)
            {
				while(Details.MoveNext())
				{
					yield return Details.Current;
				}
			}
			// One action is yielded per DataViewGridNode, taken from its column actions'
			// FindAssociatedAction.
			IEnumerator<DataViewGridNode> GridColumns = this.GetSelectedElements<DataViewGridNode>().GetEnumerator();
            using (GridColumns)
            {
			while(GridColumns.MoveNext())
			{
				yield return GridColumns.Current.DataViewGridColumnActions.FindAssociatedAction;
			}
            }
			// Grids that SelectGrids returns but that are not GridNode instances are filtered out
			// by OfType and contribute no row actions.
			IEnumerator<GridNode> gridEnumerator = SelectGrids().OfType<GridNode>().GetEnumerator();
            using (gridEnumerator)
            {
				while(gridEnumerator.MoveNext())
				{
					GridNode grid = gridEnumerator.Current;
					foreach (GridRowAction gridRowAction in grid.GridRowActions)
					{
						yield return gridRowAction.Action;
					}
				}
			}
		}
		#endregion

		#region IMethodsGenerator Members

		#endregion

		#region IAbstractWebFormGenerator Members
		// Reads the pop-over controls property as a string, exactly as stored on the node.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private String GetAbstractPopOverControls()
		{
			return this.GetPropertyValue<string>(VWPProperties.POPOVERCONTROLS);
		}

		#endregion

		#region IDynamicVariablesGenerator Members

		/// <remarks>Cuando se implementa la interfaz IDynamicVariablesGenerator Core lee las variables depenendiendo de estos metodos y no del 
		/// atributo de la clase. Esto permite que generemos la variable solo en la condición en la que queremos.
		/// </remarks>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			// Outside a wizard the empty collection is returned, so no wizard SDT variables are
			// declared.
			Collection<VariableDefAttribute> variables = new Collection<VariableDefAttribute>();

			if (IsInsideWizard())
			{
				BaseCollection<string> wizardSDTFields = new BaseCollection<string>();
				BaseCollection<string> indirectFilledFields = new BaseCollection<string>();

				// Both collections are filled by GetWizardSDTFields; only the indirectly filled
				// field names are used in the grid check below.
				GetWizardSDTFields(wizardSDTFields, indirectFilledFields);

				// Every grid is cast to BaseGridNode, so SelectGrids must yield only base grid
				// nodes or the cast throws InvalidCastException.
				foreach (IDesignerNode node in SelectGrids())
				{
					if (this.ShouldGenerateSelectionInitialization((BaseGridNode)node, indirectFilledFields))
					{
						// Both the variable name and the pattern name come from the grid's
						// internal name; a grid named Grid1 gives "WizardSDT_Grid1" for each.
						string sdtInternalName = GetWizardSDTItemInternalName(((BaseGridNode)node).InternalName);
						string sdtPatternName = GetWizardSDTItemPatternName(((BaseGridNode)node).InternalName);
						// Declared as a constant-visibility variable, with the boolean flag set to
						// true as in the class-level declarations.
						VariableDefAttribute attr = new VariableDefAttribute(sdtInternalName, VariableVisibilityType_Enum.Constant, sdtPatternName,true);
						variables.Add(attr);
					}
				}
			}
			return variables;
		}

		// Prefixes the item name with "WizardSDT_"; "Orders" becomes "WizardSDT_Orders". An empty
		// name gives just the prefix.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetWizardSDTItemInternalName(string sdtItemName)
		{
			return $"WizardSDT_{sdtItemName}";
		}

		// Builds the same text as GetWizardSDTItemInternalName, so the internal name and the
		// pattern name of a wizard SDT variable always match.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public string GetWizardSDTItemPatternName(string sdtItemName)
		{
			return $"WizardSDT_{sdtItemName}";
		}
		#endregion

		#region Manual
		// True as soon as any Action element selected by the XPath has a Confirm attribute exactly
		// equal to "Conditional"; other confirm values or a missing attribute do not count.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal bool HasConditionalConfirm()
		{
			return this.SelectSingleNode("//Action[@Confirm = \"Conditional\"]")
				!= null;
		}

		// Any stops at the first grid that reports a semantic date range filter; with no grids it
		// returns false.
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private bool IncludesSemanticDateRangeFilter()
		{
			return SelectGrids().Any(g => g.CheckForDateSemanticRangeFilter());
		}

		/// <summary>
		/// Checks wheter there is a grid using runtime selection
		/// </summary>
		/// <returns>Found grid with runtime selection</returns>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private bool FoundGridWithRuntimeSelection()
		{
			// The relative path selects Grid elements below this node, and only those that are
			// GridNode instances with IsRuntimeSelection set count.
			return SelectElements(".//Grid").Any(grid =>
			{
				// The pattern match excludes other node types that match the Grid path, so a
				// non-GridNode grid never makes this true.
				return grid is GridNode gridNode && gridNode.IsRuntimeSelection;
			});
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal bool HasSmoothUX()
		{
			// An ordinal, case-sensitive comparison: "smooth" or a missing property returns false.
			return this.GetPropertyValue<string>("WebUX") == "SMOOTH";
		}


		#endregion
	}
}
