/*
 * Builds the actions container of a web panel designer. It collects child action nodes, plus an
 * export action when a grid asks for one, and turns them into web form markup, layout
 * transformations and generated event code. Output depends on Render: with gxui, all actions
 * become entries of one toolbar control, filled at load time by a LoadOptions event and dispatched
 * by an ExecuteAction handler; with Default, they are laid out in left and right table cells.
 * GetAbstractWebForm feeds ApplyTransformation and GetWebForm feeds ApplyTransformationToHtmlForm,
 * and both replace the content of the layout slot named by LayoutSlotName.
 */
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Artech.Common.Helpers.Conditions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Collections;
using System;
using System.ComponentModel;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Forms;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Framework.Design;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Security;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources.Help;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Drawing;
using System.Drawing.Design;
using Jalnora.SELDAZO.ObjectDesigner.PropertiesEditors;
using Artech.Common.Controls.PropertiesEditors.MultipleItemsPicker;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Helper;
using Messages = LanviRa.Resources.Messages;
using Artech.Common.CodeDom;
using Artech.Common.Properties.Compatibility;
using System.Linq;
using Artech.Common.Exceptions;
using System.Xml;
using System.Text;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.PropertiesEditors.PickerTypes;
using Jalnora.SELDAZO.ObjectDesigner.CustomVisibilityResolver;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using GxForm = Artech.Architecture.Common.Objects.Form;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Declarations;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Genexus.Common;
using LanviRa.Resources.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.EditorsUI;
using Artech.Common.Controls.PropertiesEditors.IconPicker;
using Jalnora.SELDAZO.ObjectDesigner.Resources.Properties.Editor;
using Jalnora.SELDAZO.ObjectDesigner.PropertiesEditors.PickerTypes.PlatformImagePicker;
using Jalnora.SELDAZO.Common.Report;
using Artech.Common.Resources;
using static Jalnora.SELDAZO.WebPanelBuilderGen.PropertiesEditors.PickerTypes.EventActionPicker;
using Jalnora.SELDAZO.ObjectDesigner.Resources.Properties.Editor.PickerTypes.ActionPicker;
using static Jalnora.SELDAZO.ObjectDesigner.Resources.Properties.Editor.PickerTypes.ActionPicker.ActionPicker.Signature;
using Artech.Genexus.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control, variable and method ids passed to GetControlNameFromId, GetVariableNameFromId
	// and GetEventNameFromId in this class are declared by these attributes, each with a name
	// template containing the {InternalName} placeholder.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.ContentTable, ControlVisibilityType_Enum.ProtectedVirtual, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ActionsContainerTableLeft", ControlType_Enum.ContentTable, ControlVisibilityType_Enum.ProtectedVirtual, "ActionsContainerTableLeft_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ActionsContainerTableRight", ControlType_Enum.ContentTable, ControlVisibilityType_Enum.ProtectedVirtual, "ActionsContainerTableRight_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ActionsToolbar", ControlType_Enum.ContentTable, ControlVisibilityType_Enum.ProtectedVirtual, "{InternalName}_Toolbar", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MenuOption", VariableVisibilityType_Enum.Protected_, "{InternalName}_ToolbarMenu", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Protected_, "{InternalName}_ToolbarOptions", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ToolbarOption", VariableVisibilityType_Enum.Protected_, "{InternalName}_ToolbarOption", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ExecuteAction", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "{InternalName}_Toolbar.ButtonPressed", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LoadOptions", MethodType_Enum.WindowEvent, MethodVisibilityType_Enum.Private, "'E_LoadOptions({InternalName})'", true)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		// Write-only hook; when set, ExportAction uses this grid in preference to a GridNode
		// parent.
		internal GridNode DummyActionsGridNode { set => _dummyActionsGridNode = value; }

		// Only children of type ActionNode, as returned by GetChildrenByType; the export action is
		// never among them, unlike in GetAllIWebFormActions.
		public IEnumerable<ActionNode> Actions => GetChildrenByType<ActionNode>();

		#region Properties

		// Selects the mode that most methods below branch on. gxui builds a toolbar control with
		// generated load and dispatch code, Default builds an HTML table, and any other value
		// gives an empty string from GetWebForm.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[DefaultValue("Default")]
		[Category("Appearance")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}
		// Read-only in the property grid; its value is matched against a layout child's
		// InternalName to find the slot whose content the transformation methods replace.
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		#endregion

		#region IBaseDesignerNode implementation

		public new virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Render is shown only when the root WebFormNode has a generator other than the enum's
			// default value.
			if (propertyName == "Render")
			{
				return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
			}

			// Every other property name throws, so any new property tagged with this resolver
			// needs its own branch here.
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		/// <summary>
		/// Get the code to be completed in the event handler. For instance: method call.
		/// </summary>
		/// <param name="tabs">The tab string.</param>
		/// <param name="event_type">The event.</param>
		/// <param name="partId">The it of the part.</param>
		/// <param name="index">The suggested index in the case of multiple calls.</param>
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder sb = new StringBuilder();
			// Only the Load event under gxui produces code: a Do call to the LoadOptions event
			// that fills the toolbar. The three transaction events and any unlisted event return
			// an empty string.
			switch (event_type)
			{
				case Event_Type.Load:
					{
						if (Render == RenderEnum.gxui)
						{
							sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
						}
						break;
					}
				case Event_Type.After_Trn_Update:
				case Event_Type.After_Trn_Delete:
				case Event_Type.After_Trn_Insert:
					{
						break;
					}
			}
			return sb.ToString();
		}

		#endregion
		
		#region IVariablesGenerator Members

		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			var webPanel = varParts.KBObject as WebPanel;
			// Under gxui, yields the three toolbar variables, whose ids match the VariableDef
			// attributes; other modes declare none. ToolbarOption and MenuOption share the item
			// type, one used for buttons and one for menus.
			if (Render == RenderEnum.gxui)
			{
				var toolbarOptions = new Variable(webPanel.Variables);
				DataType.ParseInto(webPanel.Model, "gxuiToolbar", toolbarOptions);
				yield return new FormVariable(toolbarOptions, "ToolbarOptions");

				var toolbarOption = new Variable(webPanel.Variables);
				DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", toolbarOption);
				yield return new FormVariable(toolbarOption, "ToolbarOption");

				var menuOption = new Variable(webPanel.Variables);
				DataType.ParseInto(webPanel.Model, "gxuiToolbarItem", menuOption);
				yield return new FormVariable(menuOption, "MenuOption");
			}
		}

		#endregion

		#region IWebFormGenerator Members
				
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// With no children the result is an empty string; otherwise it is one responsive table
			// with a single row holding at most two cells, left region first, then right.
			if (Children.Count() > 0)
			{
				//General table
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());

				#region Actions By Region

				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);

				#endregion

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		/// <summary>
		/// Add Actions To WebForm. 
		/// </summary>
		/// <param name="tableConstant">tableConstant.</param>
		/// <param name="sb">DesignString.</param>
		/// <param name="webFormPart">webFormPart.</param>
		/// <param name="region">Actions Region.</param>
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			// Filters children by the Region they report; when none fall in this region, no cell
			// or inner table is emitted at all.
			var actions = Children.Where(action => (action as IWebFormAction).Region == region);
			// The Right region gets its own container class; Left, and any other region value,
			// gets the left container class.
			string cssClass = region == Region_Enum.Right ? "K2BTableActionsRightContainer" : "LanviRaTableActionsLeftContainer";
			if (actions.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), cssClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				// Each action gets its own cell, in child order, holding that action's own
				// abstract markup.
				foreach (IWebFormAction action in actions)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					sb.Append(action.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		// Finds the grid whose export this container shows: the dummy grid set through
		// DummyActionsGridNode first, otherwise a GridNode parent. The ExportAction is created on
		// first need, stored in _exportAction and returned on later calls; the result is null when
		// there is no grid or the grid does not generate an export.
		public IWebFormAction ExportAction()
		{
			GridNode grid = null;

			if (_dummyActionsGridNode != null)
			{
				grid = _dummyActionsGridNode;
			}
			else if (Parent != null && Parent is GridNode)
			{
				grid = Parent as GridNode;
			}

			if (grid != null && grid.ShouldGenerateExport())
			{
				if (_exportAction == null)
				{
					_exportAction = new ExportAction((grid.ExportGenerator).ExportSpreadSheet as ExportSpreadSheet, grid);
				}
				return _exportAction;
			}
			return null;
		}

		// True when any ActionNode child, or the export action, has a Position equal to region.
		// For example, asking for "Top" when no action and no export action sits there returns
		// false.
		public bool HasActionWithPosition(string region)
		{
			var count = Actions?
						.Where(action => action.Position == region)
						.Count();
			if (count > 0 || ExportAction()?.Position == region)
			{
				return true;
			}
			return false;
		}

		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			// Union appends the export action, when there is one, after the child actions and
			// drops duplicates.
			if (GetStandardActions() != null)
				return Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>().Union(GetStandardActions());
			else
				return Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
		}

		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			return GetAllIWebFormActions().Where(c => c.Position == position); 
		}

		public IEnumerable<IWebFormAction> GetStandardActions()
		{
			if (ExportAction() != null)
			{
				yield return ExportAction();
			}
		}

		// Returns actions whose Position is not among the regions the layout offers; the
		// grid-associated generator places them in the left slot so they still render.
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			return GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
		}

		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			IEnumerable<IWebFormAction> actions = GetActionsWithPosition(position);

			// Example: with layout regions Grid-Associated (Left) and Grid-Associated (Right), an
			// action positioned anywhere else is orphaned and appended after the left actions.
			if (position == "Grid-Associated (Left)")
			{
				actions = actions.Concat(GetOrphanActions(layoutObject));
			}

			// With no matching action the result is null, not an empty string.
			if (actions.Any())
			{
				var sb = new StringBuilder();

				sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IWebFormAction action in actions)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
					sb.Append(action.GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				return sb.ToString();
			}

			return null;
		}

		/// <summary>
		/// Gets the Design.
		/// </summary>
		/// <param name="webFormPart">webFormPart.</param>
		/// <returns>WebFormDesignString.</returns>
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			//Generategxui - nondesigner case			

			RenderEnum render = Render;
			// gxui output is a single self-closing toolbar tag with no children;
			// ApplyTransformationToHtmlForm relies on this when choosing what to keep.
			if (render == RenderEnum.gxui)
			{
				sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
			}
			else if (render == RenderEnum.Default)
			{
				// Default: a single row with a left cell and a right-aligned cell. Each child goes
				// into the cell matching its Region, keeping child order within the cell; children
				// with another region appear in neither.
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));

				//Actions (left to right)
				sb.Append("<TR>");

				sb.Append("<TD>");

				foreach (IWebFormAction child in (base.Children))
				{
					if (child.Region != Region_Enum.Left) continue;

					sb.Append(child.GetWebForm(webFormPart));
				}

				sb.Append("</TD>");

				sb.Append("<TD align=\"right\">");

				foreach (IWebFormAction child in (base.Children))
				{
					if (child.Region != Region_Enum.Right) continue;

					sb.Append(child.GetWebForm(webFormPart));
				}

				sb.Append("</TD>");
				sb.Append("</TR>");

				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}

			return sb.ToString();

		}

		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder sb = new StringBuilder();
			// Data binds the toolbar to the ToolbarOptions variable. The ampersand is written as
			// &amp; because this string is embedded in markup that ApplyTransformationToHtmlForm
			// parses with LoadXml.
			sb.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
			sb.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
			sb.Append("Width=\"100%\" ");
			return sb.ToString();
		}

		#endregion

		#region WebPanelLayout Behavior

		/// <summary>
		/// Applies the transformation.
		/// </summary>
		/// <param name="xml">The XML.</param>
		/// <param name="layoutNode">The layout node.</param>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Does nothing unless at least one ActionNode child exists, so an empty container
			// leaves the layout XML untouched.
			if (GetChildrenByType<ActionNode>().Any())
			{
				string innerXml;
				//search for divs which id matches layoutNode.ActionsTableId
				var webFormPart = this.FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>();
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this.GetAbstractWebForm(webFormPart));
				// Only the inner content of the generated root is kept; each matching layout node
				// takes the place of that root as container and receives the responsive table's
				// control name as its id below.
				innerXml = doc.DocumentElement.InnerXml;

				// The slot is found by matching InternalName to LayoutSlotName, and its XPath
				// expression selects the layout nodes to fill.
				var actionsLayoutNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				foreach (XmlNode n in xml.SelectNodes(actionsLayoutNode.AttributesTableXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(n, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					n.InnerXml = innerXml;
				}
			}
		}

		/// <summary>
		/// Applies transformations to the outliner.
		/// </summary>
		/// <param name="htmlForm">The HTML form.</param>
		/// <param name="layoutNode">The layout node.</param>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(this.GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<Jalnora.Genexus.Common.Parts.WebFormPart>()));
				// Under gxui the generated root is the self-closing toolbar tag, whose InnerXml
				// would be empty, so the whole element is kept; under Default only the table
				// content is kept.
				string innerXml = Render == RenderEnum.gxui ? doc.DocumentElement.OuterXml : doc.DocumentElement.InnerXml;

				//search for divs which id matches layoutNode.HTMLActionsTableId
				LayoutDefinitionActionsNode actionsLayoutNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
				foreach (XmlNode n in htmlForm.SelectNodes(actionsLayoutNode.AttributesTableHTMLXpathSearchExpression))
				{
					// For the HTML form the attribute set is controlName, not id as in
					// ApplyTransformation.
					WebLayoutHelper.SetProperty(n, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					n.InnerXml = innerXml;
				}
			}
		}
		#endregion

		/// <summary>
		/// Adds the controls to transformation map.
		/// </summary>
		/// <param name="layoutNode">The layout node.</param>
		/// <param name="controlNameMap">The control name map.</param>
		/// <param name="variableNameMap">The variable name map.</param>
		/// <param name="varAsControlNameMap">Variable as control name map associates a variable name with it's corresponding outliner control name.</param>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			var actionsLayoutNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
			// Maps the layout slot's AttributesTable control name to this node's responsive table
			// name, overwriting any earlier entry for that key.
			controlNameMap[actionsLayoutNode.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
		}

		/// <summary>
		/// Adds the action to load event.
		/// </summary>
		/// <param name="ac">The ac.</param>
		/// <param name="securityChecksb">The security checks screen.</param>
		/// <param name="sbLoadUserControlSDT">The sb load user control SDT.</param>
		/// <param name="tabs">The tabs.</param>
		/// <param name="nextSecurityActivityIndexBefore">The next security activity index before.</param>
		/// <param name="addToMainMenu">The add to main menu.</param>
		/// <param name="nextSecurityActivityIndexAfter">The next security activity index after.</param>
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			// The out index starts equal to the input and grows only for an action with security
			// code, so it tracks the next ActivityList item to test. Example: passed 1 for a
			// secured action, the If reads Item(1) and the out value is 2; for an unsecured action
			// it stays 1.
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			// A null result means the action has no security. The code goes into securityChecksb,
			// which GenerateLoadOptionsCode writes before the authorization call and before all
			// toolbar lines.
			var securityCode = ac.GenerateSecuritySDTLoadCode("");
			var isSecurityEnabled = securityCode != null;

			if (isSecurityEnabled)
			{
				securityChecksb.AppendFormat("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", securityCode);
				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter++;
				// The extra tab only indents the option lines that fall inside the If block.
				tabs += "\t";
			}

			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
			// The Id is the action's InternalName, the same value GenerateExecuteActionCode
			// compares with ButtonPressedId to dispatch.
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);
			// Only image actions get an Icon, linked from their Image.
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(FormDesignerPart.Model), tabs);
			}
			// Top-level actions become toolbar buttons; actions inside a combo are added as items
			// of the current MenuOption instead.
			if (addToMainMenu)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
			}
			else
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);
			}

			if (isSecurityEnabled)
			{
				sbLoadUserControlSDT.AppendFormat("EndIf\n");
			}
		}

		/// <summary>
		/// Create the ExecuteAction method code.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(id: "ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			// Only gxui produces a handler; any other mode returns null.
			if (Render == RenderEnum.gxui)
			{
				StringBuilder executeactionCode = new StringBuilder();

				executeactionCode.AppendFormat("Do Case\n");

				// The .//Action expression reaches descendants, so actions nested under combos
				// also get a Case, matching the ids LoadOptions gives to both buttons and menu
				// items.
				foreach (ActionNode ac in SelectElements(".//Action"))
				{
					executeactionCode.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", this.GetControlNameFromId("ActionsToolbar"), ac.InternalName);
					executeactionCode.Append(ac.GenerateMainMethodContentForAction());
					executeactionCode.AppendLine();
				}
				executeactionCode.AppendFormat("Endcase\n");

				return executeactionCode.ToString();
			}
			return null;
		}

		/// <summary>
		/// Create the LoadOptions method code.
		/// </summary>
		[BaseDesignerNodeMethodImplementer(id: "LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			if (Render == RenderEnum.gxui)
			{
				// Two buffers: loadUserControlSDT collects the security check code and
				// sbLoadUserControlSDT the toolbar building code. They are joined at the end so
				// every check and the authorization call come before any IsAuthorized test.
				StringBuilder loadUserControlSDT = new StringBuilder();
				StringBuilder sbLoadUserControlSDT = new StringBuilder();
				// ActivityList items are addressed from 1; each secured action uses one index,
				// passed along through the out parameter across buttons and combo items alike.
				int nextSecurityActivityIndex = 1;

				sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));

				foreach (ActionNode ac in GetChildrenByType<ActionNode>())
				{
					addActionToLoadEvent(ac, loadUserControlSDT, sbLoadUserControlSDT, "", nextSecurityActivityIndex, true, out nextSecurityActivityIndex);
				}

				// Each combo becomes a menu, and its ActionNode children become menu items in the
				// same security index sequence.
				foreach (ComboNode combo in GetChildrenByType<ComboNode>())
				{
					sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
					sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.InternalName);
					sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.Caption);
					sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));

					foreach (ActionNode ac in combo.GetChildrenByType<ActionNode>())
					{
						addActionToLoadEvent(ac, loadUserControlSDT, sbLoadUserControlSDT, "", nextSecurityActivityIndex, false, out nextSecurityActivityIndex);
					}

					// The menu joins the toolbar only if it holds at least one item at run time;
					// for example, when every one of its actions fails authorization, the menu is
					// left out.
					sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
					sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
					sbLoadUserControlSDT.AppendFormat("EndIf\n");
				}

				// An index above 1 means at least one secured action exists, so the activity list
				// is authorized once; with no secured action no call is written.
				if (nextSecurityActivityIndex > 1)
				{
					loadUserControlSDT.AppendFormat("K2BIsAuthorizedActivityList.Call(&{0})\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
				}

				loadUserControlSDT.AppendLine(sbLoadUserControlSDT.ToString());

				return loadUserControlSDT.ToString();
			}
			return null;
		}

		#region IMethodsGenerator Members

		public string GetMethodParameters(MethodDefAttribute method)
		{
			// The generated methods take no parameters: null here, and KeepUserParameters returns
			// false.
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		#endregion

		public bool HandlesActionInitialization
		{
			// Also true under Default when the container sits in a BaseGridNode, whereas
			// HandlesActionInvocation depends on Render alone.
			get { return Render != RenderEnum.Default || Parent is BaseGridNode; }
		}

		public bool HandlesActionInvocation
		{
			get { return Render != RenderEnum.Default; }
		}

		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			// Under gxui the checks are written into LoadOptions by addActionToLoadEvent, so
			// nothing is returned here and the index passes through unchanged; other modes defer
			// to the base class.
			if (Render == RenderEnum.gxui)
			{
				loadSDT = string.Empty;
				checkPermission = string.Empty;
				afterIndex = beforeIndex;
				return false;
			}
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		public bool AlwaysRendersImages
		{
			// This flag and AlwaysRendersTooltips are true only under gxui.
			get { return Render == RenderEnum.gxui; }
		}

		public bool AlwaysRendersTooltips
		{
			get { return Render == RenderEnum.gxui; }
		}

		/// <summary>
		/// Gets the actions node of the layout definition associated with the layout slot.
		/// </summary>
		private LayoutDefinitionActionsNode GetLayoutDefinitionActionsNode()
		{
			// Returns null when no slot name is set, the parent is not a LayoutContentNode, or no
			// actions node in the parent's layout definition has that InternalName; the getters
			// below pass this null on.
			if (string.IsNullOrEmpty(LayoutSlotName) || !(Parent is LayoutContentNode))
			{
				return null;
			}
			return (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children
				.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;
		}

		internal ClassType GetLayoutDefinedButtonClassValue()
		{
			var actionsLayoutNode = GetLayoutDefinitionActionsNode();
			return actionsLayoutNode?.DefaultButtonClass;
		}

		internal ClassType GetLayoutDefinedImageClassValue()
		{
			var actionsLayoutNode = GetLayoutDefinitionActionsNode();
			return actionsLayoutNode?.DefaultImageClass;
		}

		internal ClassType GetLayoutDefinedTextClassValue()
		{
			var actionsLayoutNode = GetLayoutDefinitionActionsNode();
			return actionsLayoutNode?.DefaultTextClass;
		}

		internal object GetDefaultActionType()
		{
			// Returns the layout slot's DefaultType as an object, or null when no layout actions
			// node is found.
			var actionsLayoutNode = GetLayoutDefinitionActionsNode();
			if (actionsLayoutNode != null)
			{
				return actionsLayoutNode.DefaultType;
			}
			return null;
		}

		public override int GetHelpPageId()
		{
			// Returns a fixed help page id for this node.
			return 19921;
		}
	}
}
