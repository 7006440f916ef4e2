/*
 * A designer node for a free-style grid. It gathers the variables, SDT variables, attributes and
 * actions placed under its FreeStyleSectionNode child that belong to it rather than to an enclosed
 * Grid or another free-style grid. It then emits markup in two forms: a classic table through
 * GridWebForm and a responsive layout through GetGridAbstractWebForm. Both builders take their
 * control properties and the row-selection decision from GetPropertiesForGridControl.
 * NeedGenerateGridKey and the refresh and load hooks reuse the same ownership-filtered
 * collections, and several base hooks are overridden to do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.WinForms;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exceptions;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof (Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class FreeStyleGridNode : BaseGridNode
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		public override ActionsNode IWebFormActionsContainer
		{
			// The actions container is looked up among this node's children on every access and is
			// not cached.
			get { return GetChildByType<ActionsNode>(); }
		}

		/// <summary>
		/// This grid produces no standard actions subroutine, which matches
		/// StandardActionSubroutineCode returning null.
		/// </summary>
		public override bool GenerateStandardActionsSubroutine()
		{
			return false;
		}

		public override string StandardActionSubroutineCode()
		{
			return null;
		}

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption only when no internal name is set. A node named
				// "Orders" shows "Orders".
				if (string.IsNullOrEmpty(InternalName))
					return (string) base.InternalCaption;
				return (string) InternalName;
			}
		}

		[Category("Appearance")]
		[DefaultValue("FreeStyleGrid_WPB")]
		[BaseDesignerNodeVisibleResolver("Scroll")]
		[BaseClassType(BaseClassTypesEnum.WebPanel)]
		[Description("Class")]
		[NodePropertyDefinition]
		public override ClassType Theme
		{
			// Getter and setter both use the "Theme" key, so renaming one means renaming the
			// other.
			get { return (ClassType) GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", (ClassType) value); }
		}

		public override IContentPageProperties GetContentPageProperties()
		{
			// The free-style section child also serves as this grid's content page properties.
			return GetChildByType<FreeStyleSectionNode>();
		}

		/// <summary>
		/// Builds a new selection summary rendered as a grid, with one summary field per grid item.
		/// For a grid named "Products" the candidate name is "Products_SelectionSummary", which is
		/// set before SetNewInternalName so that call has a name to work from.
		/// </summary>
		internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
		{
			SelectionSummaryNode newSelectionSummaryNode = new SelectionSummaryNode(this, (FormDesignerPart)this.FormDesignerPart);
			newSelectionSummaryNode.CandidateInternalName = (this.InternalName + "_SelectionSummary");
			this.FormDesignerPart.SetNewInternalName(newSelectionSummaryNode);
			((SelectionSummaryNode)newSelectionSummaryNode).GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
			foreach (IGridItem current in this.GridItems)
			{
				SelectionSummaryFieldNode selectionSummaryFieldNode = new SelectionSummaryFieldNode(newSelectionSummaryNode, (FormDesignerPart)this.FormDesignerPart);
				// Each summary field refers to its grid item only by that item's InternalName.
				selectionSummaryFieldNode.GridFieldName = current.InternalName;
				newSelectionSummaryNode.Children.Add(selectionSummaryFieldNode);
			}
			return newSelectionSummaryNode;
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// Starts empty, so a grid without a section child yields an empty collection
				// instead of failing.
				IEnumerable<BaseDesignerNode> enumerable = new List<BaseDesignerNode>();
				BaseCollection<IGridVariableNode> baseCollection = new BaseCollection<IGridVariableNode>();
				FreeStyleSectionNode childByType = GetChildByType<FreeStyleSectionNode>();
				if (childByType != null)
				{
					enumerable = childByType.SelectElements<VariableNode>(".//Variable");
				}
				foreach (VariableNode current in enumerable)
				{
					// A variable is kept only if no Grid encloses it and the last entry of its
					// ancestor::FreeStyleGrid selection is this node. This test decides which of
					// several nested free-style grids owns the variable.
					if (current.SelectSingleElement("ancestor::Grid") == null && current.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last<BaseDesignerNode>() == this)
					{
						baseCollection.Add(current);
					}
				}
				return baseCollection;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// Same ownership filter as GridVariables, applied to SDT variables.
				IEnumerable<BaseDesignerNode> enumerable = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> baseCollection = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode childByType = GetChildByType<FreeStyleSectionNode>();
				if (childByType != null)
				{
					enumerable = childByType.SelectElements<SDTVariableNode>(".//SDTVariable");
				}
				foreach (SDTVariableNode current in enumerable)
				{
					if (current.SelectSingleElement("ancestor::Grid") == null && current.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last<BaseDesignerNode>() == this)
					{
						baseCollection.Add(current);
					}
				}
				return baseCollection;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				// Same ownership filter as GridVariables, applied to attributes.
				IEnumerable<BaseDesignerNode> enumerable = new List<BaseDesignerNode>();
				BaseCollection<IGridAttributeNode> baseCollection = new BaseCollection<IGridAttributeNode>();
				FreeStyleSectionNode childByType = GetChildByType<FreeStyleSectionNode>();
				if (childByType != null)
				{
					enumerable = childByType.SelectElements<AttributeNode>(".//Attribute");
				}
				foreach (AttributeNode current in enumerable)
				{
					if (current.SelectSingleElement("ancestor::Grid") == null && current.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last<BaseDesignerNode>() == this)
					{
						baseCollection.Add(current);
					}
				}
				return baseCollection;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> baseCollection = new BaseCollection<IInitialize>();
				FreeStyleSectionNode childByType = GetChildByType<FreeStyleSectionNode>();
				if (childByType != null)
				{
					// Actions and action groups are selected together. Actions inside a group are
					// skipped below, so the group stands for its members.
					foreach (IInitialize current in childByType.SelectElements<IInitialize>(".//Action | .//ActionGroup"))
					{
						if (current is ActionNode)
						{
							if (!(current.IParent is ActionGroupNode))
							{
								ActionNode actionNode = current as ActionNode;
								// An action or group is kept only when its own row-grid lookup
								// resolves to this grid.
								if (this == actionNode.GetGridIfIsInRowGridAction)
								{
									baseCollection.Add(current);
								}
							}
						}
						else
						{
							ActionGroupNode actionGroupNode = current as ActionGroupNode;
							if (this == actionGroupNode.GetGridIfIsInRowGridAction)
							{
								baseCollection.Add(current);
							}
						}
					}
				}
				return baseCollection;
			}
		}

		/// <summary>
		/// Free-style grids do not handle order selection in the grid.
		/// </summary>
		internal override bool HandlesOrderSelectionInGrid()
		{
			return false;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// Visibility initialization runs for each owned variable first, then free-style
			// refresh code for each owned attribute.
			foreach (VariableNode variableNode in this.GridVariables)
			{
				variableNode.AppendVisibilityInitializationCode(sb);
			}
			using (IEnumerator<IGridAttributeNode> enumerator2 = this.GridAttributes.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					((AttributeNode)enumerator2.Current).AppendFreeStyleRefreshCode(sb);
				}
			}
		}

		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
		}

		protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Emits the classic form as a single table row. It has an optional check-box cell holding
		/// the ItemSelected variable, then one cell with the markup of every section child that
		/// implements IWebFormGenerator. The section child is used without a null check, so it must
		/// exist here.
		/// </summary>
		protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, object> properties;
			bool addCheckVariable;
			this.GetPropertiesForGridControl(out properties, out addCheckVariable);
			FreeStyleSectionNode freeStyleSectionNode = this.GetChildByType<FreeStyleSectionNode>();
			// The theme name is passed as an empty string when no theme is set. The section's
			// Columns value sets the column count.
			stringBuilder.Append(WebForm.BeginFreeStyleGrid((string)this.GetControlNameFromId("Grid"), (this.Theme != null) ? (this.Theme.ToString()) : string.Empty, new int?(maxRows), new int?(freeStyleSectionNode.Columns), conditions, orders, new int?(1), new int?(0), properties));
			if (addCheckVariable)
			{
				stringBuilder.Append("<TR><TD align=\"left\" valign=\"top\" >");
				stringBuilder.Append(WebForm.Variable((string)this.GetVariableNameFromId("ItemSelected")));
				stringBuilder.Append("</TD><TD>");
			}
			else
			{
				stringBuilder.Append("<TR><TD>");
			}
			// Children that do not implement IWebFormGenerator contribute nothing to the markup.
			foreach (BaseDesignerNode baseDesignerNode in base.GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (baseDesignerNode is IWebFormGenerator)
				{
					stringBuilder.Append(((IWebFormGenerator)baseDesignerNode).GetWebForm(webFormPart));
				}
			}
			stringBuilder.Append("</TD></TR>");
			stringBuilder.Append(WebForm.EndFreeStyleGrid());
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Shared by both form builders so that drag and drop, base table and collection settings
		/// stay identical between the classic and responsive output.
		/// </summary>
		private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
		{
			props = new Dictionary<string, object>();
			// Multiple-selection drag and drop turns on both AllowDrag and AllowDrop. Otherwise
			// each flag follows its own property.
			if (this.HasMultipleSelectionDragAndDrop())
			{
				props.Add("AllowDrag", true);
				props.Add("AllowDrop", true);
			}
			else
			{
				if (this.AllowDrag)
				{
					props.Add("AllowDrag", true);
				}
				if (this.AllowDrop)
				{
					props.Add("AllowDrop", true);
				}
			}
			// ControlBaseTable is added only for base-table grids that have a BaseTrn.
			if (this.BaseTrn != null && this.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
			}
			if (this.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				// SDT grids bind to the collection returned by GetSDTCollection.
				props.Add("collection", this.GetSDTCollection());
			}
			addCheckVariable = this.ShouldIncludeRowSelection();
		}

		protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Emits the responsive form. The nesting is: grid, full-width table, one row with an
		/// optional check-box cell, then a cell holding a responsive table with each child in its
		/// own row. An optional pop-over row follows inside the same table.
		/// </summary>
		protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			StringBuilder stringBuilder = new StringBuilder();
			Dictionary<string, object> dictionary;
			bool addCheckVariable;
			this.GetPropertiesForGridControl(out dictionary, out addCheckVariable);
			FreeStyleSectionNode freeStyleSectionNode = this.GetChildByType<FreeStyleSectionNode>();
			// Indexer assignment is used so these entries overwrite any of the same key set
			// earlier. Max columns and the four breakpoint counts come from the section node.
			dictionary["RenderingMode"] = "Responsive";
			dictionary["MaxCols"] = freeStyleSectionNode.Columns;
			dictionary["multi_columns_xs"] = freeStyleSectionNode.ColumnsExtraSmall;
			dictionary["multi_columns_sm"] = freeStyleSectionNode.ColumnsSmall;
			dictionary["multi_columns_md"] = freeStyleSectionNode.ColumnsMedium;
			dictionary["multi_columns_lg"] = freeStyleSectionNode.ColumnsLarge;
			ContentPagePropertiesBasicFunctions.AddPagingModeProperties(this, dictionary);
			// The unique property is considered only for base-table grids.
			if (this.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				Jalnora.SELDAZO.Common.ExtendProperties.UniqueHelper.AddUniquePropertyIfNeeded(Unique, dictionary);
			}
			stringBuilder.Append(WebLayoutHelper.BeginGrid((string)this.GetControlNameFromId("Grid"), (this.Theme != null) ? (this.Theme.ToString()) : string.Empty, new int?(maxRows), conditions, orders, dictionary));
			stringBuilder.Append(WebLayoutHelper.BeginTable((string)this.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
			stringBuilder.Append(WebLayoutHelper.BeginTableRow());
			if (addCheckVariable)
			{
				WebPanelDesignerSettings webPanelDesignerSettings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				Dictionary<string, object> variableProperties = new Dictionary<string, object>();
				// The check-box variable is rendered with no label. Its cell class comes from the
				// web panel designer settings.
				variableProperties["labelPosition"] = "None";
				stringBuilder.Append(WebLayoutHelper.BeginTableCell("", webPanelDesignerSettings.CheckBoxCellFreeStyleClass));
				stringBuilder.Append(WebLayoutHelper.Variable((string)this.GetVariableNameFromId("ItemSelected"), (string)null, (string)null, (ControlInfo)null, variableProperties));
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
			}
			stringBuilder.Append(WebLayoutHelper.BeginTableCell());
			stringBuilder.Append(WebLayoutHelper.BeginResponsiveTable((ResponsiveSizes)null, (string)this.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
			// Unlike GridWebForm, each generating child is wrapped in its own row and cell of the
			// responsive table.
			foreach (BaseDesignerNode baseDesignerNode in base.GetChildByType<FreeStyleSectionNode>().Children)
			{
				if (baseDesignerNode is IAbstractWebFormGenerator)
				{
					stringBuilder.Append(WebLayoutHelper.BeginTableRow());
					stringBuilder.Append(WebLayoutHelper.BeginTableCell());
					stringBuilder.Append(((IAbstractWebFormGenerator)baseDesignerNode).GetAbstractWebForm(webFormPart));
					stringBuilder.Append(WebLayoutHelper.EndTableCell());
					stringBuilder.Append(WebLayoutHelper.EndTableRow());
				}
			}
			stringBuilder.Append(WebLayoutHelper.EndResponsiveTable());
			stringBuilder.Append(WebLayoutHelper.EndTableCell());
			stringBuilder.Append(WebLayoutHelper.EndTableRow());
			// Pop-over controls are placed in a separate row inside a section with the invisible
			// table class.
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				stringBuilder.Append(WebLayoutHelper.BeginTableRow());
				stringBuilder.Append(WebLayoutHelper.BeginTableCell("", ""));
				stringBuilder.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
				stringBuilder.Append(PopOverHelper.GetAbstractPopOverControls(this, this.FormDesignerPart.Model));
				stringBuilder.AppendLine(WebLayoutHelper.EndSection());
				stringBuilder.Append(WebLayoutHelper.EndTableCell());
				stringBuilder.Append(WebLayoutHelper.EndTableRow());
			}
			stringBuilder.Append(WebLayoutHelper.EndTable());
			stringBuilder.Append(WebLayoutHelper.EndGrid());
			return stringBuilder.ToString();
		}

		public override bool ShouldGenerateNewCheckAll()
		{
			return false;
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Only action groups from InGridActions get load-time initialization here; single
			// actions are skipped.
			foreach (IInitialize initialize in ((IEnumerable<IInitialize>)InGridActions).Where(n => n is ActionGroupNode))
			{
				sb.Append(initialize.Initialize(string.Empty, Event_Type.Load));
			}
		}

		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// Evaluated lazily, so the filter runs when the caller enumerates. A variable is
			// yielded only if it is a selected key and is shown in the selected grid.
			foreach (IGridVariableNode t in this.GridVariables)
			{
				if (t.IsSelectedKey()
				    && t.ShouldShowInSelectedGrid())
				{
					yield return t;
				}
			}
		}

		internal override bool NeedGenerateGridKey
		{
			get
			{
				// Checks run in order: a nested grid never needs a key, ForceMultirow always does,
				// then conditional-confirm actions, and finally row selection decides.
				if (IsNestedGrid)
				{
					return false;
				}

				if (ForceMultirow)
				{
					return true;
				}

				// This selection starts from the grid itself rather than the section.
				// PertainsToThisFreestyle therefore drops actions that belong to enclosed grids.
				foreach (ActionNode actionNode in this.SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]"))
				{
					if (this.PertainsToThisFreestyle(actionNode))
					{
						return true;
					}
				}

				return this.ShouldGenerateNewRowSelection();
			}
		}

		private bool PertainsToThisFreestyle(BaseDesignerNode node)
		{
			// Same ownership test used by GridVariables, GridSDTVariables and GridAttributes.
			if (node.SelectSingleElement("ancestor::Grid") == null && node.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last<BaseDesignerNode>() == this)
			{
				return true;
			}

			return false;
		}
	}
}
