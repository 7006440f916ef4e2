/*
 * Turns this node's child actions into web form markup, choosing one of two render paths. When
 * Render is gxui, the node becomes a toolbar user control instead, along with the variables,
 * Load-time subroutine and ButtonPressed event that fill it and react to it. Under other renders
 * it produces tables. GetAbstractWebForm splits the children into Left and Right container tables
 * for the responsive layout, and GetWebForm puts them into two cells of a plain HTML table. The
 * ApplyTransformation methods parse that generated markup and copy its inner content into the
 * layout-definition slot whose InternalName equals LayoutSlotName. When the node sits under an
 * exporting grid, an export action is added to the child actions and is created only once.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Designer Nodes
	using System;
	using System.Xml;
	using System.Text;
	using System.Linq;
	using System.ComponentModel;
	using System.Xml.XPath;
	using System.Collections;
	using System.Collections.Generic;
	using System.Xml.Xsl;
	using System.Windows.Forms;

	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Helpers;
	using Artech.Common.Helpers.Errors;
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Helpers.Types;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Helpers;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.WebForm;
	using Artech.Genexus.Common.Types;
	using Artech.Common.Framework.Selection;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using LanviRa.Utils;
	using Jalnora.SELDAZO.AbstractTypes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.Common.Report;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;

	[NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Implicit, "ResponsiveTable_ContainerNode_{InternalName}", true)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Table, ControlVisibilityType_Enum.Implicit, "ActionsContainerTableLeft_{InternalName}", true)]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Table, ControlVisibilityType_Enum.Implicit, "ActionsContainerTableRight_{InternalName}", true)]
	[ControlDef("ActionsToolbar", ControlType_Enum.Table, ControlVisibilityType_Enum.Implicit, "{InternalName}_Toolbar", false)]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.Implicit, "{InternalName}_ToolbarMenu", true)]
	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.Implicit, "{InternalName}_ToolbarOptions", true)]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.Implicit, "{InternalName}_ToolbarOption", true)]
	[MethodDef("LoadOptions", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_LoadOptions({InternalName})'", true)]
	[MethodDef("ExecuteAction", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}_Toolbar.ButtonPressed", true)]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, IBaseDesignerNode, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		// Write-only. A grid assigned here is used by ExportAction in place of the parent grid.
		internal GridNode DummyActionsGridNode { set { _dummyActionsGridNode = value; } }
		// Evaluated again on every enumeration. It returns only the children of type ActionNode,
		// not combos or other node kinds.
		public IEnumerable<ActionNode> Actions { get { return GetChildrenByType<ActionNode>(); } }


		#region Public Properties
		[NodePropertyDefinition]
		[DefaultValue("Default")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { this.SetPropertyValue("Render", value); }
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		#endregion

		#region IVisibleProperty Members

		// Render is visible only when the root web form's generator is something other than
		// GeneXus. Any other property name throws, because no resolver is written for it.
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "Render")
			{
				if (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXus))
					return true;
				else
					return false;

			}
			else
				throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}
		#endregion

		#region IInitializable members

		// Emits code only for the Load event under gxui render. The emitted code is a Do of the
		// LoadOptions subroutine, which fills the toolbar before the page shows it. Every other
		// case returns an empty string.
		string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			StringBuilder bidi_str = new StringBuilder();

			if (event_type == Event_Type.Load)
			{
				if (this.Render == RenderEnum.gxui)
				{
					bidi_str.AppendFormat("\r\nDo {0}", this.GetEventNameFromId("LoadOptions"));
				}
			}

			return bidi_str.ToString();
		}

		#endregion

		#region IVariablesGenerator Members

		// Lazy iterator, so the variables are created only when the caller enumerates them. Under
		// gxui it yields three variables: one gxuiToolbar and two gxuiToolbarItem. Their ids match
		// the VariableDef attributes, so the generated code can resolve them by name. It assumes
		// the part belongs to a WebPanel.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			if (this.Render == RenderEnum.gxui)
			{
				WebPanel panel = varParts.KBObject as WebPanel;

				Variable variable = new Variable(panel.Variables);
				DataType.ParseInto(panel.Model, "gxuiToolbar", variable);
				yield return new FormVariable(variable, "ToolbarOptions");

				variable = new Variable(panel.Variables); 
				DataType.ParseInto(panel.Model, "gxuiToolbarItem", variable);
				yield return new FormVariable(variable, "ToolbarOption");

				variable = new Variable(panel.Variables);
				DataType.ParseInto(panel.Model, "gxuiToolbarItem", variable);
				yield return new FormVariable(variable, "MenuOption");
			}

		}

		#endregion

		#region IGenerablePart Members
		// Returns an empty string when there are no children. Otherwise it builds one full-width
		// responsive table with a single row.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Children.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, this.GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());
				// Left is added before Right, so the left cell always comes first in the row.
				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);
				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		// Every child is cast to IWebFormAction, so a child that does not implement it throws
		// here. The query is deferred and runs twice, once for Count and once for the foreach. Any
		// region other than Left gets the right-container class.
		private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			//Retrieving all actions that are present under the action node,region-wise
			var childrenByPosition = new
			{
				region = region,
				thisChildren = from action in this.Children
							   where ((IWebFormAction)action).Region == region
							   select action
			};

			string containerCssClass;

			// Left actions get the left-container class; every other region gets the
			// right-container class.
			if (childrenByPosition.region == Region_Enum.Left)
				containerCssClass = "LanviRaTableActionsLeftContainer";
			else
				containerCssClass = "SELDAZOTableActionsRightContainer";

			//The container table is created only if there are actions for this position.
			if (childrenByPosition.thisChildren.Count() > 0)
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.BeginTable(this.GetControlNameFromId(tableConstant), containerCssClass));
				sb.Append(WebLayoutHelper.BeginTableRow());

				foreach (IWebFormAction action in childrenByPosition.thisChildren)
				{
					//Each action is placed in its own cell.
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));
					sb.Append(((IAbstractWebFormGenerator)action).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		#region IRun implementation

		// Picks the dummy grid if one was set, otherwise the parent grid. It returns null when
		// there is no grid or the grid does not generate an export.
		public IWebFormAction ExportAction()
		{
			GridNode gridNode = null;

			if (_dummyActionsGridNode != null)
				gridNode = _dummyActionsGridNode;
			else
				gridNode = this.Parent as GridNode;

			// The export check runs on every call, so the cached action is returned only while the
			// current grid still exports.
			if (gridNode == null || !gridNode.ShouldGenerateExport())
				return null;

			// Built on the first qualifying call and cached. Later calls return the same instance,
			// so the Union and the repeated calls elsewhere see one object.
			if (_exportAction == null)
			{
				ExportGenerator exportGenerator = gridNode.ExportGenerator as ExportGenerator;
				this._exportAction = new ExportAction(exportGenerator.ExportSpreadSheet, gridNode);
			}

			return _exportAction;
		}

		public bool HasActionWithPosition(string region)
		{
			// True when a direct ActionNode child, or the export action, has a Position exactly
			// equal to the given string.
			if (this.Actions != null && this.Actions.Where(action => action.Position == region).Count() > 0)
				return true;
			else if (this.ExportAction() != null && this.ExportAction().Position == region)
				return true;

			return false;
		}

		/// <summary>
		/// Retrieve not only the actions that are under the ActionsNode, but also the standard ones.
		/// </summary>
		/// <returns>All the standard actions and regular actions for this actions area</returns>
		public IEnumerable<IWebFormAction> GetAllIWebFormActions()
		{
			// Union removes duplicates by default equality, so the export action appears at most
			// once next to the child actions.
			if (this.GetStandardActions() != null)
				return this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>().Union(this.GetStandardActions());
			else
				return this.Children.Where(c => c is IWebFormAction).Cast<IWebFormAction>();
		}

		/// <summary>
		/// Get the actions with the given position for this actions node.
		/// </summary>
		/// <param name="position">The position of the actions</param>
		/// <returns>The actions that meet the given position criteria</returns>
		public IEnumerable<IWebFormAction> GetActionsWithPosition(string position)
		{
			// Positions are compared as exact strings.
			return this.GetAllIWebFormActions().Where(c => c.Position == position);
		}

		/// <summary>
		/// Standard actions for this actions area: the export action, when there is one.
		/// </summary>
		/// <returns>Standard actions for this actions area</returns>
		public IEnumerable<IWebFormAction> GetStandardActions()
		{
			// Both calls return the same cached instance once it exists.
			if (this.ExportAction() != null)
				yield return this.ExportAction();
		}

		/// <summary>
		/// Retrieve the actions that exist in the actions node that are not defined in the layout definition. That is, the actions
		/// that are not able to appear where they were defined and will be appended to the ones that define how the static
		/// actions are treated.
		/// </summary>
		/// <param name="layoutObject">The <see cref="LayoutObject"/> to retrieve layout information from</param>
		/// <returns>The actions not being taken into account in the <see cref="LayoutDefinition"/></returns>
		public IEnumerable<IWebFormAction> GetOrphanActions(LayoutObject layoutObject)
		{
			// An action is an orphan when the layout's AvailableActionsRegions does not list its
			// Position string.
			return this.GetAllIWebFormActions().Where(c => !layoutObject.AvailableActionsRegions.Contains(c.Position));
		}

		// Returns null rather than an empty string when no action matches. Each action is placed
		// in its own cell using cellClass.
		public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, 
					string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			StringBuilder sb = null;
			IEnumerable<IWebFormAction> thisActions = this.GetActionsWithPosition(position);
			IWebFormAction action;

			// Orphan actions are appended to the left grid-associated group, so actions whose
			// region the layout does not offer are still rendered.
			if (position == "Grid-Associated (Left)")
				thisActions = thisActions.Concat(this.GetOrphanActions(layoutObject));

			if (thisActions.Any())
			{
				sb = new StringBuilder();
				sb.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
				sb.Append(WebLayoutHelper.BeginTableRow());

				foreach (var a in thisActions)
				{
					action = (IWebFormAction)a;
					sb.Append(WebLayoutHelper.BeginTableCell(null, cellClass));
					sb.Append(((IAbstractWebFormGenerator)action).GetAbstractWebForm(webFormPart));
					sb.Append(WebLayoutHelper.EndTableCell());
				}

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());

				return sb.ToString();
			}
			else
				return null;
		}
		#endregion
		#endregion

		#region IWebFormGenerator Members

		// Non-gxui render builds a one-row table. Left-region actions go in the first cell, and
		// every other region goes in a right-aligned second cell. Each child is cast to
		// IWebFormAction and IWebFormGenerator. Under gxui the output is a single self-closing
		// toolbar tag.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Render != RenderEnum.gxui)
			{
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));
			
				sb.Append("<TR>");
				sb.Append("<TD>");

				//The ones in first (left) position.
				foreach (IWebFormAction action in GetChildrenByType<BaseDesignerNode>())
				{
					if (action.Region == Region_Enum.Left)
						sb.Append(((IWebFormGenerator)action).GetWebForm(webFormPart));
				}


				sb.Append("</TD>");
				sb.Append("<TD align=\"right\">");

				//And now, the ones in second position.
				foreach (IWebFormAction action in GetChildrenByType<BaseDesignerNode>())
				{
					if (action.Region != Region_Enum.Left)
						sb.Append(((IWebFormGenerator)action).GetWebForm(webFormPart));
				}

				sb.Append("</TD>");
				sb.Append("</TR>");
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			}
			else
			{
				sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
			}
			return sb.ToString();
		}


		// The ampersand in Data is written as an XML entity. This matters because
		// ApplyTransformationToHtmlForm loads this output with XmlDocument.LoadXml, which rejects
		// a bare ampersand.
		private string getGxUIToolbarPropertiesString()
		{
			StringBuilder controlProperties = new StringBuilder();
			controlProperties.Append(string.Format("ControlName=\"{0}\" ", this.GetControlNameFromId("ActionsToolbar")));
			controlProperties.AppendFormat("Data=\"&amp;{0}\" ", this.GetVariableNameFromId("ToolbarOptions"));
			controlProperties.Append("Width=\"100%\" ");
			return controlProperties.ToString();
		}

		#endregion

		#region IReflectInLayout Members
		// Runs only when at least one ActionNode child exists, so a node holding only combos
		// leaves the layout untouched. The generated markup must be well-formed XML with a single
		// root.
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			string abstractWebFormContents;
			XmlDocument tempXml;
			if (this.GetChildrenByType<ActionNode>().Any())
			{
				tempXml = new XmlDocument();
				tempXml.LoadXml(this.GetAbstractWebForm(((KBPartCollection<KBObject, KBObjectPart>)this.FormDesignerPart.KBObject.Parts).Get<WebFormPart>()));
				// Only the root's inner XML is kept, so the outer responsive table is dropped. Its
				// id is then given to each matching layout table.
				abstractWebFormContents = tempXml.DocumentElement.InnerXml;

				// Expects a layout child whose InternalName equals LayoutSlotName; its XPath
				// selects the target tables.
				LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				foreach (XmlNode tableNode in xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(tableNode, "id", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					// Replaces whatever the layout table contained with this node's generated
					// rows.
					tableNode.InnerXml = abstractWebFormContents;
				}
			}
		}

		// HTML counterpart of ApplyTransformation. It uses GetWebForm, the controlName attribute
		// and the slot's HTML XPath expression. With gxui render the root is the self-closing
		// toolbar tag, so its inner XML is empty.
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			string webFormContents;
			XmlDocument tempXml;
			if (this.GetChildrenByType<ActionNode>().Any())
			{
				tempXml = new XmlDocument();
				tempXml.LoadXml(this.GetWebForm(((KBPartCollection<KBObject, KBObjectPart>)this.FormDesignerPart.KBObject.Parts).Get<WebFormPart>()));
				webFormContents = tempXml.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode actionsNode = (LayoutDefinitionActionsNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				foreach (XmlNode tableNode in htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(tableNode, "controlName", this.GetControlNameFromId("ActionsContainerResponsiveTable"));
					tableNode.InnerXml = webFormContents;
				}
			}
		}

		// Maps the layout slot's AttributesTable control name to this node's container table name,
		// overwriting any earlier entry for that key. The variable maps are left unchanged.
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, 
					Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			var actionNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode;

			controlNameMap[actionNode.GetControlNameFromId("AttributesTable")] = this.GetControlNameFromId("ActionsContainerResponsiveTable");
		}
		#endregion

		#region IMethodsGenerator Members
		// A null load code means the action has no security. Otherwise the check code goes into
		// securityChecksb, and the item is wrapped in an If on the ActivityList entry at the
		// incoming index. For example, index 1 in gives If ….Item(1) and 2 out, while an unsecured
		// action gives 1 out.
		private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			string strLoadCode = (string)ac.GenerateSecuritySDTLoadCode("");
			bool hasSecurity = strLoadCode != null;
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;
			if (hasSecurity)
			{
				securityChecksb.Append("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", strLoadCode);
				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter++;
				// The item lines inside the If get one extra tab, although the If and EndIf lines
				// themselves are written without the tabs prefix.
				tabs += "\t";
			}


			// A fresh toolbar item is created for each action. Its Id is the action's
			// InternalName, which is what GenerateExecuteActionCode compares ButtonPressedId
			// against.
			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", this.GetVariableNameFromId("ToolbarOption"), tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", this.GetVariableNameFromId("ToolbarOption"), tabs);
			// An icon is set only for image-type actions, using the link of the referenced image
			// object.
			if ( ((ActionNode)ac).Type == ActionTypeEnum.Image)
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", this.GetVariableNameFromId("ToolbarOption"), 
					((KBObjectReference)((ActionNode)ac).Image).GetName(this.FormDesignerPart.Model), tabs);
			// Top-level actions become toolbar buttons. Combo children are added to the current
			// menu item instead.
			if (addToMainMenu)
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("ToolbarOptions"), tabs);
			else
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", this.GetVariableNameFromId("ToolbarOption"), this.GetVariableNameFromId("MenuOption"), tabs);

			if (hasSecurity)
				sbLoadUserControlSDT.Append("EndIf\n");
		}

		// Only under gxui; otherwise it returns null. It builds one Do Case with a branch per
		// Action element, comparing the toolbar's ButtonPressedId to the action's InternalName and
		// running that action's main content.
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			StringBuilder sb = null;

			if (this.Render == RenderEnum.gxui)
			{
				sb = new StringBuilder();
				sb.Append("Do Case\n");

				foreach (var item in this.SelectElements(".//Action"))
				{
					ActionNode ac = (ActionNode)item;
					sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", this.GetControlNameFromId("ActionsToolbar"), ac.InternalName);
					sb.Append(ac.GenerateMainMethodContentForAction());
					sb.AppendLine();
				}
				sb.Append("Endcase\n");

				return sb.ToString();
			}
			return null;
		}


		// Only under gxui; otherwise it returns null. Direct actions are added first as buttons.
		// Then each combo becomes a menu that collects its own actions. The security index starts
		// at 1 and is threaded through every call, so each secured action gets the next
		// ActivityList slot.
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			StringBuilder sb = null;
			StringBuilder sbLoadUserControlSDT = null;
			int nextSecurityActivityIndex = 1;

			if (this.Render == RenderEnum.gxui)
			{
				sb = new StringBuilder();
				sbLoadUserControlSDT = new StringBuilder();
				sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("ToolbarOptions"));
				foreach (ActionNode ac in this.GetChildrenByType<ActionNode>())
				{
					int nextSecurityActivityIndexNew;
					addActionToLoadEvent(ac, sb, sbLoadUserControlSDT, "", nextSecurityActivityIndex, true, out nextSecurityActivityIndexNew);
					nextSecurityActivityIndex = nextSecurityActivityIndexNew;
				}

				// A new MenuOption is created per combo. It is added to the toolbar only if it
				// ends up with items, so a combo whose actions were all skipped by security shows
				// no empty menu.
				foreach (ComboNode combo in this.GetChildrenByType<ComboNode>())
				{
					sbLoadUserControlSDT.AppendFormat("&{0} = new()\n", this.GetVariableNameFromId("MenuOption"));
					sbLoadUserControlSDT.AppendFormat("&{0}.Id = !\"{1}\"\n", this.GetVariableNameFromId("MenuOption"), combo.InternalName);
					sbLoadUserControlSDT.AppendFormat("&{0}.Text = \"{1}\"\n", this.GetVariableNameFromId("MenuOption"), combo.Caption);
					sbLoadUserControlSDT.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", this.GetVariableNameFromId("MenuOption"));
					foreach (ActionNode ac in combo.GetChildrenByType<ActionNode>())
					{
						int nextSecurityActivityIndexNew;
						addActionToLoadEvent(ac, sb, sbLoadUserControlSDT, "", nextSecurityActivityIndex, false, out nextSecurityActivityIndexNew);
						nextSecurityActivityIndex = nextSecurityActivityIndexNew;
					}

					sbLoadUserControlSDT.AppendFormat("If &{0}.Items.Count>0\n", this.GetVariableNameFromId("MenuOption"));
					sbLoadUserControlSDT.AppendFormat("&{1}.Buttons.Add(&{0})\n", this.GetVariableNameFromId("MenuOption"), this.GetVariableNameFromId("ToolbarOptions"));
					sbLoadUserControlSDT.Append("EndIf\n");
				}

				// The authorization call is emitted only if at least one action was secured. For
				// example, two secured actions move the index from 1 to 3, so the call is written.
				if (nextSecurityActivityIndex > 1)
					sb.AppendFormat("SELDAZOIsAuthorizedActivityList.Call(&{0})\n", ((BaseDesignerNode)this.FormDesignerPart.RootElement).GetVariableNameFromId("ActivityList"));
			
				// Order matters: security load code, then authorization, then toolbar building.
				// This way the If checks read an ActivityList that is already filled and
				// authorized.
				sb.AppendLine(sbLoadUserControlSDT.ToString());
				
				return sb.ToString();
			}
			return null;
		}

		// The generated methods take no parameters, and any parameters the user added are not
		// kept.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		#endregion
		#region IAbstractWebFormGenerator

		// Action initialization is handled here under gxui render or when the parent is a
		// BaseGridNode.
		public bool HandlesActionInitialization
		{
			get
			{
				return this.Render == RenderEnum.gxui || this.Parent is BaseGridNode;
			}
		}

		// Invocation is handled here only under gxui, through the ExecuteAction event.
		public bool HandlesActionInvocation
		{
			get
			{
				return (this.Render == RenderEnum.gxui);
			}
		}
		#endregion

		#region IStandaloneAction

		// Under gxui it returns false with empty code and an unchanged index, since security is
		// applied per item inside LoadOptions. Other renders fall back to the base behavior.
		public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			loadSDT = string.Empty;
			checkPermission = string.Empty;
			afterIndex = beforeIndex;
			if (this.Render == RenderEnum.gxui)
				return false;
			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}


		// True only under gxui render; AlwaysRendersTooltips below follows the same rule.
		public bool AlwaysRendersImages
		{
			get
			{
				return this.Render == RenderEnum.gxui;
			}
		}

		public bool AlwaysRendersTooltips
		{
			get
			{
				return this.Render == RenderEnum.gxui;
			}
		}
		#endregion

		#region Private Methods

		// Returns null unless the parent is a LayoutContentNode and LayoutSlotName is set. In that
		// case it returns DefaultButtonClass from the layout actions node whose InternalName
		// matches the slot, or null if no node matches.
		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedButtonClassValue()
		{
			if (this.Parent is LayoutContentNode &&
				!String.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionActionsNode node =
				(((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().
									Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode);
				return node == null ? null : node.DefaultButtonClass;
			}
			else
				return null;
		}

		// Same slot lookup, returning DefaultImageClass.
		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedImageClassValue()
		{
			if (this.Parent is LayoutContentNode &&
				!String.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionActionsNode node =
				(((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().
									Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode);
				return node == null ? null : node.DefaultImageClass;
			}
			else
				return null;
		}

		// Same slot lookup, returning DefaultTextClass.
		internal Jalnora.SELDAZO.ObjectDesigner.Types.ClassType GetLayoutDefinedTextClassValue()
		{
			if (this.Parent is LayoutContentNode &&
				!String.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionActionsNode node =
				(((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().
									Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode);
				return node == null ? null : node.DefaultTextClass;
			}
			else
				return null;
		}

		// Same slot lookup, returning the slot's DefaultType boxed as a nullable ActionTypeEnum,
		// or null.
		internal object GetDefaultActionType()
		{
			if (this.Parent is LayoutContentNode &&
				!String.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionActionsNode node =
				(((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().
									Children.FirstOrDefault(c => c is LayoutDefinitionActionsNode && ((LayoutDefinitionActionsNode)c).InternalName == this.LayoutSlotName) as LayoutDefinitionActionsNode);
				return node == null ? (ActionTypeEnum?)null : node.DefaultType;
			}
			else
				return null;
		}
		#endregion


		public override int GetHelpPageId()
		{
			return 19921;
		}
	}
	#endregion
}
