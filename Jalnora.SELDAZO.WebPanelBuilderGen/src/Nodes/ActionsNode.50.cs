/*
 * Generates a web panel's actions area: the form markup, its variables and its event code, in one
 * of two modes picked by the Render property. In the Default mode, child actions are laid out in
 * left and right table cells by their Region. In the gxui mode, a single toolbar control is
 * emitted, and a LoadOptions method fills its SDT variables. That method runs from the Load
 * initialization and is answered by an ExecuteAction method that dispatches on the pressed button
 * id. Layout transformations inject the generated markup into the layout slot named by
 * LayoutSlotName. When gxui renders, per-action security checks are folded into the LoadOptions
 * code through a shared activity-list index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml;
using System.Drawing.Design;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDT;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Wrappers;
using Artech.Architecture.UI.Framework;
using Artech.Genexus.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Actions", false, @"LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible = false)]
	[ControlDef("ActionsContainerTableLeft", ControlType_Enum.Normal, ControlVisibilityType_Enum.visible, "ActionsContainerTableLeft_{InternalName}", true) ]
	[ControlDef("ActionsContainerTableRight", ControlType_Enum.Normal, ControlVisibilityType_Enum.visible, "ActionsContainerTableRight_{InternalName}", true) ]
	[ControlDef("ActionsContainerResponsiveTable", ControlType_Enum.Normal, ControlVisibilityType_Enum.visible, "ResponsiveTable_ContainerNode_{InternalName}", true) ]
	[ControlDef("ActionsToolbar", ControlType_Enum.Normal, ControlVisibilityType_Enum.visible, "{InternalName}_Toolbar", false) ]

	[MethodDef("LoadOptions", MethodType_Enum.Load, MethodVisibilityType_Enum.visible, "'E_LoadOptions({InternalName})'", true) ]
	[MethodDef("ExecuteAction", MethodType_Enum.Normal, MethodVisibilityType_Enum.visible, "{InternalName}_Toolbar.ButtonPressed", true) ]

	[VariableDef("ToolbarOptions", VariableVisibilityType_Enum.internalOnly, "{InternalName}_ToolbarOptions", true) ]
	[VariableDef("ToolbarOption", VariableVisibilityType_Enum.internalOnly, "{InternalName}_ToolbarOption", true) ]
	[VariableDef("MenuOption", VariableVisibilityType_Enum.internalOnly, "{InternalName}_ToolbarMenu", true) ]
	public partial class ActionsNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator, IMethodsGenerator, IInitialize, INodeIsVisibleProperty, IDynamicLayoutContentNode
	{
		#region [NODE PROPERTIES]

		// Selects the output mode for the whole node. Default produces HTML tables of the child
		// actions. gxui produces one toolbar control plus its load and dispatch code. Most
		// generator methods below branch on this value.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		[Category("Appearance")]
		[DefaultValue("Default")]
		public RenderEnum Render
		{
			get { return GetPropertyValue<RenderEnum>("Render"); }
			set { SetPropertyValue("Render", value); }
		}

		/// <summary>
		/// Read-only property, holds the name of the layout slot that this node occupies.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public String LayoutSlotName
		{
			// An empty value means no layout slot is linked. The class and type lookups further
			// down then return null, and the transformation methods find no matching slot.
			get { return GetPropertyValue<String>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}
		#endregion

		#region [INODEISVISIBLEPROPERTY IMPLEMENTATION]
		/// <summary>
		/// Implements <see cref="INodeIsVisibleProperty"/> default (not visible) behavior.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Only the Render property has a resolver here. Any other property name falls through
			// to the exception below.
			switch (propertyName)
			{
				case "Render":
					// Render is shown only when the root web form node's generator is not the
					// enum's default value. This assumes the root element is a WebFormNode.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
			}

			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}
		#endregion

		#region [INITIALIZE IMPLEMENTATION]
		/// <summary>
		/// Generates the initialization code.
		/// </summary>
		/// <param name="tabs">Formatting options.</param>
		/// <param name="event_type">Type of the current event (Load or KeyDown).</param>
		/// <param name="partId">A node target for the code give. If not defined, all nodes should respond.</param>
		/// <param name="index">A numeric value passed in doesn't have any special meaning, it's just passed through the templates.</param>
		/// <returns>Initialization code.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] string IInitialize.Initialize(string tabs, Event_Type event_type, string partId, int? index)
		{
			// Only the Load event with gxui rendering yields code. Every other event or render
			// mode returns an empty string.
			StringBuilder sb = new StringBuilder();
			switch (event_type)
			{
				case Event_Type.Load:
					if (Render == RenderEnum.gxui)
					{
						// The event name is resolved from the LoadOptions method definition, so
						// the Load event calls the code produced by GenerateLoadOptionsCode.
						sb.AppendFormat("\r\nDo {0}", GetEventNameFromId("LoadOptions"));
					}
					break;
			}

			return sb.ToString();
		}
		#endregion

		#region [VARIABLESGENERATOR IMPLEMENTATION]
		/// <summary>
		/// Returns a collection of variables and their associated types
		/// they need to be registered with the form for generation.
		/// </summary>
		/// <param name="varParts">A collection of existing groups in the form.</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			// Nothing is yielded unless gxui renders, because only the toolbar code uses these
			// variables. The ids passed to FormVariable match the VariableDef ids used by
			// GetVariableNameFromId below.
			if (Render == RenderEnum.gxui)
			{
				// The owning object is cast to WebPanel so that new variables can be created in
				// its variable collection and typed against its model.
				WebPanel webpanel = (varParts.KBObject as WebPanel);
				Variable toolbarOptions = new Variable(webpanel.Variables);
				DataType.ParseInto(webpanel.Model, "gxuiToolbar", toolbarOptions);
				yield return new FormVariable(toolbarOptions, "ToolbarOptions");

				Variable toolbarOption = new Variable(webpanel.Variables);
				DataType.ParseInto(webpanel.Model, "gxuiToolbarItem", toolbarOption);
				yield return new FormVariable(toolbarOption, "ToolbarOption");

				// MenuOption shares the item type with ToolbarOption. A menu is itself a toolbar
				// item whose Items hold the nested buttons, as built in GenerateLoadOptionsCode.
				Variable menuOption = new Variable(webpanel.Variables);
				DataType.ParseInto(webpanel.Model, "gxuiToolbarItem", menuOption);
				yield return new FormVariable(menuOption, "MenuOption");
			}

		}
		#endregion

		#region [IWEBFORMGENERATOR IMPLEMENTATION]
		/// <summary>
		/// Returns the abstract form portion of the object
		/// that the current node is designing.
		/// This method is the preferred way generate code for controls
		/// added to the web forms. For instance, if we want to add a text box
		/// control to a web form then obviously we need a '<TEXTBLOCK>' element.
		/// In this method we don't care about the layout of the text box(size, color, etc)
		/// That's the reason this method is called abstract. Also, this method should
		/// set the 'Name' property of the text block to be the node's internal name.
		/// This Name is used in GAM to generate code that affect the actual control.
		/// </summary>
		/// <param name="webFormPart">Associated <see cref="WebFormPart"/></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			// With no children the abstract form is an empty string, and no container table is
			// opened.
			if (Children.Count() > 0)
			{
				// One responsive table with a single row holds up to two cells. The left-region
				// cell comes first, then the right-region cell. Either cell is omitted when its
				// region has no actions.
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetControlNameFromId("ActionsContainerResponsiveTable"), "LanviRaTable_FullWidth"));
				sb.Append(WebLayoutHelper.BeginTableRow());

				AddActionsByRegion("ActionsContainerTableLeft", ref sb, webFormPart, Region_Enum.Left);

				AddActionsByRegion("ActionsContainerTableRight", ref sb, webFormPart, Region_Enum.Right);

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}

			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private void AddActionsByRegion(string tableConstant, ref StringBuilder sb, WebFormPart webFormPart, Region_Enum region)
		{
			// Each child is expected to implement IWebFormAction. The query is lazy and runs once
			// for Count and again for the loop.
			IEnumerable<BaseDesignerNode> actions = Children.Where(action => (action as IWebFormAction).Region == region);
			string tableClass;

			// Only Region_Enum.Right gets the right container class. Every other region value
			// falls to the left class.
			switch (region)
			{
				case Region_Enum.Right:
					tableClass = "K2BTableActionsRightContainer";
					break;
				default:
					tableClass = "LanviRaTableActionsLeftContainer";
					break;
			}

			if (actions.Count() > 0)
			{
				// The outer cell wraps a nested table whose single row has one cell per action, in
				// child order. Each action contributes its own abstract form.
				sb.Append(WebLayoutHelper.BeginTableCell());

				sb.Append(WebLayoutHelper.BeginTable(GetControlNameFromId(tableConstant), tableClass));

				sb.Append(WebLayoutHelper.BeginTableRow());

				foreach (IWebFormAction action in actions)
				{
					sb.Append(WebLayoutHelper.BeginTableCell(null, "LanviRaTableCell_ActionContainer"));

					sb.Append((action as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));

					sb.Append(WebLayoutHelper.EndTableCell());
				}

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());

				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public string GenerateAbstractWebFormForGridAssociatedActions(WebFormPart webFormPart, string position, string controlName, string actionTableClass, string cellClass, LayoutObject layoutObject)
		{
			// Collects the actions whose Position equals the requested position text, in child
			// order.
			IEnumerable<BaseDesignerNode> actions = Children.Where(c => (c as IWebFormAction).Position == position);

			// The left grid-associated position also takes every action whose Position the layout
			// does not offer. Such actions are still rendered instead of dropped. For example, if
			// child A has this position and child B has a position missing from
			// AvailableActionsRegions, both are returned, A first.
			if (position == "Grid-Associated (Left)")
			{
				actions = actions.Concat(Children.Where(c => !layoutObject.AvailableActionsRegions.Contains((c as IWebFormAction).Position)));
			}

			// When no action qualifies, null is returned rather than an empty string. Callers can
			// then tell that no table was built.
			if (actions.Any())
			{
				StringBuilder gridTopActionsStringBuilder = new StringBuilder();
				gridTopActionsStringBuilder.Append(WebLayoutHelper.BeginTable(controlName, actionTableClass));
				gridTopActionsStringBuilder.Append(WebLayoutHelper.BeginTableRow());

				// Each action goes into its own cell carrying the caller's cellClass. All cells
				// sit in one row of a table named by controlName.
				IEnumerator<BaseDesignerNode> enumerator = actions.GetEnumerator();
				while (enumerator.MoveNext())
				{
					IWebFormAction action = enumerator.Current as IWebFormAction;

					gridTopActionsStringBuilder.Append(WebLayoutHelper.BeginTableCell(null, cellClass));

					gridTopActionsStringBuilder.Append((action as IAbstractWebFormGenerator).GetAbstractWebForm(webFormPart));

					gridTopActionsStringBuilder.Append(WebLayoutHelper.EndTableCell());
				}

				gridTopActionsStringBuilder.Append(WebLayoutHelper.EndTableRow());
				gridTopActionsStringBuilder.Append(WebLayoutHelper.EndTable());

				return gridTopActionsStringBuilder.ToString();
			}

			return null;
		}

		/// <summary>
		/// Returns the actual web portion of the object that the current node 
		/// points to. This function usually is called in the Web Form designer's tabbed page(Preview or Code, and just 
		/// before code generator creates actual form to be compiled/run.
		/// This method is the preferred way generate code that exactly reflects
		/// what the abstract web form (that returned form <see cref="GetAbstractWebForm"/> 
		/// node is designing.
		/// </summary>
		/// <param name="webFormPart">Associated <see cref="WebFormPart"/></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			RenderEnum renderType = Render;

			// Default mode builds a full-width table with one row of two cells. The first cell
			// holds the Left-region actions, and the second, right-aligned cell holds the
			// Right-region actions. Each action renders its own web form.
			if (renderType == RenderEnum.Default)
			{
				sb.Append(WebForm.BeginTable(string.Empty, "Table_Basic_Widht100Percent"));

				// Action ROW
				sb.Append("<TR>");
				sb.Append("<TD>");

				// Action Left
				foreach (IWebFormAction action in Children)
				{
					if (action.Region == Region_Enum.Left)
					{
						sb.Append((action as IWebFormGenerator).GetWebForm(webFormPart));
					}
				}

				sb.Append("</TD>");
				sb.Append("<TD align=\"right\">");

				// Action Right
				foreach (IWebFormAction action in Children)
				{
					if (action.Region == Region_Enum.Right)
					{
						sb.Append((action as IWebFormGenerator).GetWebForm(webFormPart));
					}
				}

				sb.Append("</TD>");

				sb.Append("</TR>");

				sb.Append(WebForm.EndTable());
			}
			else if (renderType == RenderEnum.gxui)
			{
				// gxui mode emits one self-closing toolbar element. Its data comes from the
				// ToolbarOptions variable, which is filled at load time. Any other render value
				// returns an empty string.
				sb.AppendFormat("<gxgxui.Toolbar {0} />", getGxUIToolbarPropertiesString());
			}

			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private string getGxUIToolbarPropertiesString()
		{
			StringBuilder toolbarPropertiesStringBuilder = new StringBuilder();
			// Each attribute ends with a space so that the pieces join into a valid attribute list
			// inside the element tag.
			toolbarPropertiesStringBuilder.Append(string.Format("ControlName=\"{0}\" ", GetControlNameFromId("ActionsToolbar")));
			// "&amp;" is the XML escape of "&", so the attribute value reads as a reference to the
			// ToolbarOptions variable once parsed.
			toolbarPropertiesStringBuilder.AppendFormat("Data=\"&amp;{0}\" ", GetVariableNameFromId("ToolbarOptions"));
			// The toolbar is stretched to the full width of its container.
			toolbarPropertiesStringBuilder.Append("Width=\"100%\" ");
			return toolbarPropertiesStringBuilder.ToString();
		}

		#endregion

		#region [DYNAMIC LAYOUT CONTENT NODE IMPLEMENTATION]

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Runs only when ActionNode children exist. A node holding only combos leaves the
			// layout unchanged. Children also guarantee a non-empty abstract form, so the XML load
			// has a root element.
			if (GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument doc = new XmlDocument();

				doc.LoadXml(GetAbstractWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));

				// Only the content inside the outer responsive table is kept. The layout slot's
				// own table element takes the place of that wrapper.
				string innerXml = doc.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode actionsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

				// Every element matched by the slot's attribute-table XPath has its id renamed to
				// this node's container name and its content replaced. This keeps it consistent
				// with the mapping added in AddControlsToTransformationMap.
				foreach (XmlNode tableProperty in xml.SelectNodes(actionsNode.AttributesTableXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(tableProperty, "id", GetControlNameFromId("ActionsContainerResponsiveTable"));
					tableProperty.InnerXml = innerXml;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (GetChildrenByType<ActionNode>().Any())
			{
				XmlDocument doc = new XmlDocument();

				// Uses the concrete web form rather than the abstract one. The Default output must
				// therefore be well-formed XML with a single root table.
				doc.LoadXml(GetWebForm(this.FormDesignerPart.KBObject.Parts.Get<WebFormPart>()));

				// In gxui mode the root element is the toolbar itself, so its outer XML is kept.
				// In Default mode only the rows inside the wrapping table are kept.
				string innerXml = Render == RenderEnum.gxui ? doc.DocumentElement.OuterXml : doc.DocumentElement.InnerXml;

				LayoutDefinitionActionsNode actionsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

				foreach (XmlNode propertiesTable in htmlForm.SelectNodes(actionsNode.AttributesTableHTMLXpathSearchExpression))
				{
					WebLayoutHelper.SetProperty(propertiesTable, "controlName", GetControlNameFromId("ActionsContainerResponsiveTable"));
					propertiesTable.InnerXml = innerXml;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<String, String> controlNameMap, Dictionary<String, String> variableNameMap, Dictionary<String, String> varAsControlNameMap)
		{
			// Finds the layout slot by LayoutSlotName and maps its AttributesTable control name to
			// this node's container table. References to the slot's table then resolve to the
			// table generated here.
			LayoutDefinitionActionsNode matchingLDUIElementsNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionActionsNode;

			controlNameMap[matchingLDUIElementsNode.GetControlNameFromId("AttributesTable")] = GetControlNameFromId("ActionsContainerResponsiveTable");
		}
		#endregion

		#region [IMETHODSGENERATOR IMPLEMENTATION]

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private void addActionToLoadEvent(ActionNode ac, StringBuilder securityChecksb, StringBuilder sbLoadUserControlSDT, string tabs, int nextSecurityActivityIndexBefore, bool addToMainMenu, out int nextSecurityActivityIndexAfter)
		{
			// A null security code means the action has no security. A non-null one adds the
			// action's check code and wraps its toolbar item in an authorization test.
			string securityCode = ac.GenerateSecuritySDTLoadCode("");
			bool hasSecurity = securityCode != null;
			nextSecurityActivityIndexAfter = nextSecurityActivityIndexBefore;

			if (hasSecurity)
			{
				securityChecksb.AppendFormat("//Check action security before loading\n");
				securityChecksb.AppendFormat("{0}\n", securityCode);
				// The test reads the activity-list entry at the current index, starting at 1 in
				// GenerateLoadOptionsCode. Example: with an index of 1 before a secured action,
				// the code reads Item(1), and the index returned is 2. Unsecured actions leave the
				// index unchanged.
				sbLoadUserControlSDT.AppendFormat("If &{0}.Item({1}).IsAuthorized\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"), nextSecurityActivityIndexBefore);
				nextSecurityActivityIndexAfter = nextSecurityActivityIndexAfter + 1;
				// Item lines are indented one extra tab so that they sit inside the If block. The
				// If and EndIf lines themselves carry no tabs.
				tabs = tabs + "\t";
			}

			sbLoadUserControlSDT.AppendFormat("{1}&{0} = new()\n", GetVariableNameFromId("ToolbarOption"), tabs);
			// The item Id is the action's internal name. GenerateExecuteActionCode compares the
			// pressed button id to this same value, so the two must stay in step.
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.InternalName, tabs);
			sbLoadUserControlSDT.AppendFormat("{2}&{0}.Text = \"{1}\"\n", GetVariableNameFromId("ToolbarOption"), ac.Caption, tabs);
			sbLoadUserControlSDT.AppendFormat("{1}&{0}.Type = gxuiToolbarItemTypes.Button\n", GetVariableNameFromId("ToolbarOption"), tabs);

			// Only image-type actions get an icon link. Other types show just their caption text.
			if (ac.Type == ActionTypeEnum.Image)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{0}.Icon = {1}.Link()\n", GetVariableNameFromId("ToolbarOption"), ac.Image.GetName(FormDesignerPart.Model), tabs);
			}

			// Top-level actions are added straight to the toolbar's Buttons. Actions inside a
			// combo go into the current MenuOption's Items instead.
			if (addToMainMenu)
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("ToolbarOptions"), tabs);
			}
			else
			{
				sbLoadUserControlSDT.AppendFormat("{2}&{1}.Items.Add(&{0})\n", GetVariableNameFromId("ToolbarOption"), GetVariableNameFromId("MenuOption"), tabs);
			}

			if (hasSecurity)
			{
				sbLoadUserControlSDT.AppendFormat("EndIf\n");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ExecuteAction")]
		public string GenerateExecuteActionCode()
		{
			// Dispatch code exists only for gxui rendering. Null is returned in every other mode.
			if (Render != RenderEnum.gxui)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("Do Case\n");

			// The descendant path also reaches actions nested in combos. Each one gets a Case that
			// matches its internal name against the toolbar's pressed button id, followed by the
			// action's own code.
			foreach (ActionNode action in SelectElements(".//Action"))
			{
				sb.AppendFormat("Case {0}.ButtonPressedId = \"{1}\"\n", GetControlNameFromId("ActionsToolbar"), action.InternalName);
				sb.Append(action.GenerateMainMethodContentForAction());
				sb.AppendLine();
			}

			sb.AppendFormat("Endcase\n");

			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("LoadOptions")]
		public string GenerateLoadOptionsCode()
		{
			// Only the Default mode returns null. Every other render value builds toolbar loading
			// code.
			if (Render == RenderEnum.Default)
			{
				return null;
			}

			StringBuilder securityChecksb = new StringBuilder();
			StringBuilder loadOptionsSb = new StringBuilder();
			int securityActivityIndex;

			loadOptionsSb.AppendFormat("&{0} = new()\n", GetVariableNameFromId("ToolbarOptions"));
			// One index counter is shared across top-level and combo-nested actions. Each secured
			// action therefore reads a distinct activity-list entry, numbered in load order.
			securityActivityIndex = 1;

			// Direct ActionNode children become toolbar buttons, in child order, before any combo
			// is handled.
			foreach (ActionNode action in GetChildrenByType<ActionNode>())
			{
				int nextIndex;
				addActionToLoadEvent(action, securityChecksb, loadOptionsSb, "", securityActivityIndex, true, out nextIndex);
				securityActivityIndex = nextIndex;
			}

			// Each combo becomes a menu item, and its own ActionNode children become menu entries.
			foreach (ComboNode combo in GetChildrenByType<ComboNode>())
			{
				loadOptionsSb.AppendFormat("&{0} = new()\n", GetVariableNameFromId("MenuOption"));
				loadOptionsSb.AppendFormat("&{0}.Id = !\"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.InternalName);
				loadOptionsSb.AppendFormat("&{0}.Text = \"{1}\"\n", GetVariableNameFromId("MenuOption"), combo.Caption);
				loadOptionsSb.AppendFormat("&{0}.Type = gxuiToolbarItemTypes.Menu\n", GetVariableNameFromId("MenuOption"));

				foreach (ActionNode action in combo.GetChildrenByType<ActionNode>())
				{
					int nextIndex;
					addActionToLoadEvent(action, securityChecksb, loadOptionsSb, "", securityActivityIndex, false, out nextIndex);
					securityActivityIndex = nextIndex;
				}

				// A menu is added to the toolbar only if it ended up with items. When every nested
				// action is unauthorized, the empty menu is skipped.
				loadOptionsSb.AppendFormat("If &{0}.Items.Count>0\n", GetVariableNameFromId("MenuOption"));
				loadOptionsSb.AppendFormat("&{1}.Buttons.Add(&{0})\n", GetVariableNameFromId("MenuOption"), GetVariableNameFromId("ToolbarOptions"));
				loadOptionsSb.AppendFormat("EndIf\n");
			}

			// An index above 1 means at least one secured action. In that case a single call fills
			// the activity list. Example: secured A, unsecured B, and a combo holding secured C
			// give Item(1) and Item(2), a final index of 3, and the call is emitted.
			if (securityActivityIndex > 1)
			{
				securityChecksb.AppendFormat("K2BIsAuthorizedActivityList.Call(&{0})\n", FormDesignerPart.RootElement.GetVariableNameFromId("ActivityList"));
			}

			// The security checks and the authorization call are placed before the load code. This
			// ordering is needed because the If conditions in the load code read the activity list
			// that the call fills.
			securityChecksb.AppendLine(loadOptionsSb.ToString());

			return securityChecksb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public string GetMethodParameters(MethodDefAttribute method)
		{
			// The declared methods take no parameters from this node.
			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Returns false for every method.
			return false;
		}

		#endregion

		#region [BEHAVIOUR REGION]

		#region CONTAINER

		public bool HandlesActionInitialization
		{
			// True whenever rendering is not Default, and also in Default mode when the parent is
			// a grid node.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return (Render != RenderEnum.Default || Parent is BaseGridNode); }
		}
		#endregion

		#region CONTAINS INVOCABLE ACTIONS

		public bool HandlesActionInvocation
		{
			// Only non-Default rendering invokes actions from this node, through the ExecuteAction
			// dispatch.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return Render != RenderEnum.Default; }
		}

		#region LOAD SECURITY

		/// <summary>
		/// Method will check whether the web actions will be usesd or the GXUI ones
		/// </summary>
		/// <param name="tabs"></param>
		/// <param name="beforeIndex"></param>
		/// <param name="loadSDT"></param>
		/// <param name="checkPermission"></param>
		/// <param name="afterIndex"></param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override bool GetSecurityCode(string tabs, int beforeIndex, out string loadSDT, out string checkPermission, out int afterIndex)
		{
			// In gxui mode the security checks are built inside GenerateLoadOptionsCode. The
			// generic security code is therefore skipped here: the index is left unchanged, the
			// outputs are empty, and false is returned. Other modes defer to the base
			// implementation.
			if (Render == RenderEnum.gxui)
			{
				afterIndex = beforeIndex;
				loadSDT = string.Empty;
				checkPermission = string.Empty;

				return false;
			}

			return base.GetSecurityCode(tabs, beforeIndex, out loadSDT, out checkPermission, out afterIndex);
		}

		#endregion
		#endregion

		#region IMAGES

		public bool AlwaysRendersImages
		{
			// Toolbar rendering shows images regardless of the individual action settings.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return Render == RenderEnum.gxui; }
		}
		#endregion

		#region TOOLTIPS
		public bool AlwaysRendersTooltips
		{
			// Toolbar rendering shows tooltips regardless of the individual action settings.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return Render == RenderEnum.gxui; }
		}
		#endregion

		#region CLASS
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal ClassType GetLayoutDefinedButtonClassValue()
		{
			// Looks up the actions slot named by LayoutSlotName among the parent layout's UI
			// elements and returns that slot's default button class. Null is returned when the
			// name is empty, the parent is not a LayoutContentNode, or no slot matches.
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				if (Parent is LayoutContentNode)
				{
					LayoutDefinitionActionsNode matchingLayoutSlotNode =
						((Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
							.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode);

					if (matchingLayoutSlotNode != null)
					{
						return matchingLayoutSlotNode.DefaultButtonClass;
					}
				}
			}

			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal ClassType GetLayoutDefinedImageClassValue()
		{
			// Uses the same slot lookup as the button class and returns the slot's default image
			// class, or null when nothing matches.
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				if (Parent is LayoutContentNode)
				{
					LayoutDefinitionActionsNode matchingLayoutSlotNode =
						((Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
							.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode);

					if (matchingLayoutSlotNode != null)
					{
						return matchingLayoutSlotNode.DefaultImageClass;
					}
				}
			}

			return null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal ClassType GetLayoutDefinedTextClassValue()
		{
			// Uses the same slot lookup and returns the slot's default text class, or null when
			// nothing matches.
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				if (Parent is LayoutContentNode)
				{
					LayoutDefinitionActionsNode matchingLayoutSlotNode =
						((Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
							.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode);

					if (matchingLayoutSlotNode != null)
					{
						return matchingLayoutSlotNode.DefaultTextClass;
					}
				}
			}

			return null;
		}
		#endregion

		#region TYPE
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal object GetDefaultActionType()
		{
			// Uses the same slot lookup and returns the slot's default action type as an object,
			// or null when there is no slot name, no layout parent or no matching slot.
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				if (Parent is LayoutContentNode)
				{
					LayoutDefinitionActionsNode matchingLayoutSlotNode =
						((Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
							.FirstOrDefault(c => c is LayoutDefinitionActionsNode && (c as LayoutDefinitionActionsNode).InternalName == LayoutSlotName) as LayoutDefinitionActionsNode);

					if (matchingLayoutSlotNode != null)
					{
						return matchingLayoutSlotNode.DefaultType;
					}
				}
			}

			return null;
		}
		#endregion
		#endregion

		#region [HELP / README]

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override int GetHelpPageId()
		{
			// Returns a fixed help page id for this node type.
			return 19921;
		}

		#endregion
	}
}
