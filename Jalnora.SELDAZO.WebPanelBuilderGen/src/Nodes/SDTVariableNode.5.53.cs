/*
 * Emits the web form markup and the hidden helper variables for a variable node bound to a
 * structured data type item that must sit inside a grid. PostIterationVariables yields the
 * variables, named after the patterns in the class attributes. The drawing code then refers to
 * those variables by the same keys, such as IsVisibleSDTVariable and GridKeySDT. Draw checks for a
 * grid ancestor and hands off to DrawColumn, which opens nested blocks, writes the cell parts
 * through DrawControl and closes the blocks again. The helpers at the end resolve the bound
 * structure item and variable name from the direct parent's node type, throwing for parent kinds
 * they do not handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Node for SDT Variables
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridKeySDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "GridKey_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsVisibleSDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "IsVisibleSDTVar_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("RowSelectionVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "S_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectionSummaryVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Invisible, "SelectionSummary_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Label", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "TextBlock_var_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Variable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "SDTVar_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "{InternalName}_var_ContextHelpImage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RightText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "{InternalName}_var_RightText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LeftText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "{InternalName}_var_LeftText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RequiredTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "TextBlock_var_Required_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "Table_Container_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RunTimeSelectorTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Invisible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		#region IVariablesGenerator
		// Yields up to four variables lazily, so each check runs only as the caller enumerates.
		// The second FormVariable argument is the key from the class's VariableDefAttribute list,
		// and each Name uses that attribute's prefix: InternalName Qty gives IsVisibleSDTVar_Qty,
		// GridKey_Qty, S_Qty and SelectionSummary_Qty.
		public IEnumerable<FormVariable> PostIterationVariables(VariableParts varParts)
		{
			SDTVariableNode node = this;
			// The visibility flag is only needed for a visible node that NeedsIsVisibleVariable
			// approves; a hidden node gets no such variable.
			if (node.Visible && node.NeedsIsVisibleVariable())
			{
				Variable variable2 = new Variable(varParts) { Type = Genexus.Common.eDBType.BOOLEAN, Description = "SDT is Visible?", Name = "IsVisibleSDTVar_" + InternalName };
				yield return new FormVariable (variable2, "IsVisibleSDTVariable");
			}

			// Both the selected-key flag and NeedShowGridKey must be set; the Boolean type is the
			// starting definition before DefineVariableBasedOnSDTITem is applied.
			if (node.SelectedKey && node.NeedShowGridKey)
			{
				Variable variable = new Variable(varParts) { Type = Genexus.Common.eDBType.BOOLEAN, Description = "Grid SDT Key", Name = "GridKey_" + InternalName };
				node.DefineVariableBasedOnSDTITem(variable);
				yield return new FormVariable (variable, "GridKeySDT");
			}

			if(node.GenerateRowSelectionVariable)
			{
				// Length 1 with no decimals holds a single-digit numeric selection value.
				Variable variable3 = new Variable(varParts) { Type = Genexus.Common.eDBType.NUMERIC, Length = 1, Decimals = 0, Description = "Row selection", Name = "S_" + InternalName };
				node.DefineVariableBasedOnSDTITem(variable3);
				yield return new FormVariable(variable3, "RowSelectionVariable");
			}

			BaseGridNode parentGrid = node.GetParent<BaseGridNode>();
			// Unlike the row selection variable above, the summary also requires a BaseGridNode
			// from GetParent; its text is capped at 100 characters.
			if(parentGrid != null && node.GenerateRowSelectionVariable)
			{
				Variable selectionSummaryVariable = new Variable(varParts) { Type = Genexus.Common.eDBType.VARCHAR, Length = 100, Decimals = 0, Description = "Grid SDT selection summary", Name = "SelectionSummary_" + InternalName };
				node.DefineVariableBasedOnSDTITem(selectionSummaryVariable);
				yield return new FormVariable (selectionSummaryVariable, "SelectionSummaryVariable");
			}
		}
		#endregion

		#region INodeGetDefaultValue
		// Always throws, so callers must not ask this node type for a default value.
		public object GetDefaultValue()
		{
			throw new InvalidOperationException(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented);
		}
		#endregion
		#region INodeIsVisibleProperty
		// Always throws, so visibility must be resolved elsewhere for this node type.
		public object IsVisible()
		{
			throw new InvalidOperationException(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented);
		}
		#endregion

		#region IWebFormGenerator

		/// <summary>
		/// This method generates all objects to be drawn in the Web Form 
		/// </summary>
		/// <param name="tabBuilder">Builder object</param>
		public void Draw(WebLayoutHelper.TBuilder tabBuilder)
		{
			// Items that ShouldHideItem reports as hidden produce no markup and skip the grid
			// check, so a hidden node outside a grid does not throw.
			if(!WebFormHelper.ShouldHideItem(this))
			{
				BaseGridNode parentGrid = null;
				if ((parentGrid = this.GetParent<BaseGridNode>()) != null)
				{
					// When the grid generates subfile toggle expressions the cell gets the
					// grid-children class, otherwise grid-cell.
					DrawColumn(tabBuilder, (parentGrid.GenerateSubfileToggleExpressions ? "grid-children" : "grid-cell"), this.GetLayoutStyle());
				}
				else
				{
					// A shown node without a BaseGridNode ancestor is reported to the caller as an
					// error.
					throw new InvalidOperationException(LanviRa.Resources.Messages.WPDSDTVariableMustBeInSDTGridOrAttributes);
				}
			}
		}

		// Opens wrappers in a fixed order and closes them afterwards; each closing condition
		// repeats its opening condition so every started block is ended. The for-each choice is a
		// first-match chain: a grid-defined SDT wins over a level, which wins over layout content,
		// and the same chain picks the end.
		public void DrawColumn(WebLayoutHelper.TBuilder tabBuilder, string nClass, string nLayoutStyle)
		{
			DrawControl(tabBuilder, "TableContainer", true, nClass, nLayoutStyle);
			if(NeedsIsVisibleVariable())
				DrawForIfON(tabBuilder, "IsVisibleSDTVariable");
			if (GridDefinesSDT())
				DrawForEachStart(tabBuilder, "GridSDTVariableName");
			else if (this.GetParent<LevelNode>()?.AutoGenerateForEach == ForEachTypeEnum.GenerateForEachCode)
				DrawForEachStart(tabBuilder, "BasedOnSDTVariableName", true);
			else if (this.GetParent<LayoutContentNode>()?.AutoGenerateForEach == ForEachTypeEnum.GenerateForEachCode)
				DrawForEachStart(tabBuilder, "SDTVariableName", true);
			// The GridKeySDT block is opened after the for-each start, so it sits inside the loop.
			if (SelectedKey)
				DrawForIfON(tabBuilder, "GridKeySDT");

			// A node with Visible false still gets its container and loop wrappers, only without
			// content.
			if (this.Visible)
				DrawColumnContent(tabBuilder);
			
			DrawControlEnds(tabBuilder, "TableContainer");

			if (SelectedKey)
				DrawForIfEnd(tabBuilder);

			if (GridDefinesSDT())
				DrawForEachEnds(tabBuilder);
			else if (this.GetParent<LevelNode>()?.AutoGenerateForEach == ForEachTypeEnum.GenerateForEachCode)
				DrawForEachEnds(tabBuilder);
			else if (this.GetParent<LayoutContentNode>()?.AutoGenerateForEach == ForEachTypeEnum.GenerateForEachCode)
				DrawForEachEnds(tabBuilder);
			// The visibility block, opened first, is closed last, with DrawIfEnd rather than
			// DrawForIfEnd.
			if (NeedsIsVisibleVariable())
				DrawIfEnd(tabBuilder);
		}

		// Writes the cell parts left to right: required marker, left text, variable, right text,
		// help image and run-time selector, then any child nodes. A name with no matching case in
		// DrawControl writes nothing.
		void DrawColumnContent(WebLayoutHelper.TBuilder tabBuilder)
		{
			this.DrawControl(tabBuilder, "RequiredTextBlock", true);
			this.DrawControl(tabBuilder, "LeftText", true);
			this.DrawControl(tabBuilder, "Variable", true);
			this.DrawControl(tabBuilder, "RightText", true);
			this.DrawControl(tabBuilder, "ContextHelpImage");
			this.DrawControl(tabBuilder, "RunTimeSelectorTextBlock");
			this.DrawChildren(tabBuilder, true, null, this.Children);
		}

		// Dispatches on controlName; a name that matches no case leaves tabBuilder untouched.
		// generateBTWtags matters only for the container cases.
		public void DrawControl(WebLayoutHelper.TBuilder tabBuilder, string controlName, bool generateBTWtags = false)
		{
			switch (controlName)
			{
				case "SelectButton":
					// Needs both the row selection variable and GenerateSelectButton; the button's
					// name field refers to the GridKey_ variable, e.g. GridKey_Qty for
					// InternalName Qty.
					if (this.GenerateRowSelectionVariable && GenerateSelectButton)
					{
						WebFormCellBuilder builder = new WebFormCellBuilder(tabBuilder);
						builder.NoClass = true;
						builder.CellClass = "gx-multiple-select-col";
						tabBuilder.Append(builder.GetNextCellBegin(true));
						tabBuilder.AppendLine("<input type=\"button\" class=\"form-control gx-no-label gx-button gx-select-grid-button\"", false);
						AppendValue(tabBuilder, "name", "SELECT", "GridKey_" + InternalName, false);
						AppendValue(tabBuilder, "value", "en", "Select", true);
						tabBuilder.AppendLine("/>");
						tabBuilder.Append(builder.GetNextCellEnd(true));
					}
					break;

				case "TableContainer":
					WebFormCellBuilder builder1 = new WebFormCellBuilder(tabBuilder);					
					builder1.PlaceComments = wpSettings.Value.GeneratePlaceComments;
					// With BTW tags the cell uses the raw gx-attribute class; without them the
					// class is empty.
					builder1.CellClass = generateBTWtags ? "gx-attribute" : "";
					builder1.RawClass = generateBTWtags;					
					builder1.Comment = WebLayoutHelper.GetLayoutControlComment(this);
					builder1.Style = WebLayoutHelper.GetLayoutItemStyle(this);
					builder1.BTW = generateBTWtags;
					builder1.AppendComma = true;
					// The begin tag is written with AppendLine here, whereas the named-container
					// case below uses Append.
					tabBuilder.AppendLine(builder1.GetNextCellBegin(), false);
					break;

				// Matches the concrete control name from the TableContainer attribute pattern,
				// e.g. Table_Container_Qty; the guard is evaluated on each call because
				// InternalName is not a constant.
				case string tableContainerName when tableContainerName == "Table_Container_" + InternalName:
					WebFormCellBuilder cBuilder = new WebFormCellBuilder(tabBuilder);
					cBuilder.PlaceComments = wpSettings.Value.GeneratePlaceComments;
					cBuilder.CellClass = generateBTWtags ? "gx-attribute" : "";
					cBuilder.RawClass = generateBTWtags;
					cBuilder.Style = WebLayoutHelper.GetLayoutItemStyle(this);
					cBuilder.Comment = WebLayoutHelper.GetLayoutControlComment(this);
					cBuilder.BTW = generateBTWtags;
					cBuilder.AppendComma = true;
					tabBuilder.Append(cBuilder.GetNextCellBegin());
					break;

				case "RequiredTextBlock":
					// Emitted only when the bound structure marks this item mandatory, as found
					// through CIFromDataName.
					if (GenerateRequiredLabel())
					{
						WebPanelDesignerSettings designerSettings = wpSettings.Value;
						string placeholderText1 = WebLayoutHelper.ParseQuotesInText(designerSettings.RequiredSymbol);
						string placeholderInfo1 = "";
						// A non-default theme goes into placeholderInfo while the div falls back
						// to the form__label__required class; the LabelRequired theme is used
						// directly as the class, with no placeholderInfo.
						if (designerSettings.RequiredSymbolTheme != TagClass.LabelRequired)
							placeholderInfo1 = String.Format(@" placeholderInfo=""{0}"" ", designerSettings.RequiredSymbolTheme);
						string strTest1 = String.Format(@"<div class=""{0}"" placeholder=""{1}""{2}/>", (designerSettings.RequiredSymbolTheme == TagClass.LabelRequired) ? designerSettings.RequiredSymbolTheme : "form__label__required", placeholderText1, placeholderInfo1);
						tabBuilder.AppendLine(strTest1, false);
					}

					break;

				case "LeftText":
					// Skipped only when the text is exactly empty; otherwise the text is quoted
					// inside a new text expression.
					if (this.LeftText != "")
						DrawTextBlock(tabBuilder, "new text: '" + this.LeftText + "'", "gx-attribute", "Class", "gx-attribute");

					break;

				case "RightText":
					if (this.RightText != "")
						DrawTextBlock(tabBuilder, "new text: '" + this.RightText + "'", "gx-attribute", "Class", "gx-attribute");
					break;
			}
		}

		// Closes only the two container forms that DrawControl opens; both write an end cell
		// marked BTW, however the begin was written.
		public void DrawControlEnds(WebLayoutHelper.TBuilder tabBuilder, string controlName)
		{
			switch (controlName)
			{
				case "TableContainer":
					WebFormCellBuilder builder = new WebFormCellBuilder(tabBuilder);
					builder.PlaceComments = wpSettings.Value.GeneratePlaceComments;
					builder.IsEnd = true;
					builder.BTW = true;
					tabBuilder.Append(builder.GetNextCellEnd());
					break;

				case string tableContainerName when tableContainerName == "Table_Container_" + InternalName:
					WebFormCellBuilder cBuilder = new WebFormCellBuilder(tabBuilder);
					cBuilder.PlaceComments = wpSettings.Value.GeneratePlaceComments;
					cBuilder.IsEnd = true;
					cBuilder.BTW = true;
					tabBuilder.Append(cBuilder.GetNextCellEnd());
					break;
			}
		}
		#endregion

		#region Misc
		// Yields one temporary node per available conditional class and sets each node's
		// ConditionalThemeClass. When that node reports Visible false, the class is also set on
		// the attributes node, or on its Level when isColumnForLevel is true and a Level exists.
		// The loop is lazy, so these side effects happen only as items are enumerated.
		public static IEnumerable<SDTVariableNode> GetConditionalColumnNodes(AttributesNode parentNode, bool isColumnForLevel)
		{
			foreach (var pair in wpSettings.Value.AvailableConditionalClasses)
			{
				SDTVariableNode varNode = (SDTVariableNode)parentNode.CreateTempNode(typeof(SDTVariableNode));
				varNode.ConditionalThemeClass = pair.Value;
				if (varNode.Visible == false)
				{
					if (isColumnForLevel == false)
						parentNode.ConditionalThemeClass = pair.Value;
					else
						if (parentNode.Level != null)
						parentNode.Level.ConditionalThemeClass = pair.Value;
				}
				yield return varNode;
			}
		}

		// Nodes of this type are never treated as model nodes.
		public override bool IsModelNode()
		{
			return false;
		}

		// True when ShouldGenerateContional is set and there is either no LevelNode ancestor or
		// one whose AutoGenerateForEach is None. A level that generates for-each code suppresses
		// the visibility variable.
		public bool NeedsIsVisibleVariable()
		{
			LevelNode parentLevel = this.GetParent<LevelNode>();
			return ((parentLevel == null || parentLevel.AutoGenerateForEach == ForEachTypeEnum.None) && this.ShouldGenerateContional);
		}

		// The SDT object comes from the attributes ancestor's binding, falling back to
		// BasedOnSDT.Parent when the key lookup returns null. Without an attributes ancestor it
		// comes from GetSDTKey, but only if a conditional class is set. The first entry whose
		// DataItemName equals the node's name is returned; no object or no match gives null.
		public ControlInfoNode CIFromDataName()
		{
			var parentNode = this.GetParent<AttributesNode>();

			KBObject baseObject = null;
			if (parentNode != null)
			{
				baseObject = KBObject.Get(this.Model, parentNode.BasedOnSDT.BindingReference.ObjKey);
				if (baseObject == null)
					baseObject = parentNode.BasedOnSDT.Parent;
			}
			else if (this.ConditionalThemeClass != null)
				baseObject = WorkWithPlusWebFormNode.GetSDTKey(this, GetTransactionKey());

			if (baseObject != null)
			{
				foreach (ControlInfoNode ciNode in ControlInfoNode.GetControlInfoNodes(baseObject.Parts.Get<SDTStructure>()))
				{
					if (ciNode.DataItemName == GXCommonUtilities.GetName(this, false))
						return ciNode;
				}
			}
			return null;
		}

		private bool GenerateRequiredLabel()
		{
			// A missing control info entry counts as not mandatory.
			ControlInfoNode ci = this.CIFromDataName();
			if (ci != null)
			{
				return ci.Mandatory;
			}
			return false;
		}

		#endregion

		#region Row Selection
		// When no row selection variable is generated, writes a placeholder cell through the
		// isEmpty path instead of a button.
		public void DrawEmptyRowSelectionInputIfRequired(WebLayoutHelper.TBuilder tabBuilder)
		{
			if (!this.GenerateRowSelectionVariable)
			{
				this.GenerateRowSelectionInput(tabBuilder, null, true);
			}
		}

		// Only the direct Parent is checked, so a grid further up does not enable the button. A
		// selection button wins over the empty placeholder when both apply, and nothing is written
		// during design-time generation.
		public void GenerateRowSelectionInput(WebLayoutHelper.TBuilder tabBuilder, string nClass, bool isEmpty = false)
		{
			bool generateSelection = false;
			if (Parent is BaseGridNode)
			{
				if ((Parent as BaseGridNode).GridDefinesSDT() || (Parent as BaseGridNode).AutoGenerateForEach == ForEachTypeEnum.GenerateForEachCode)
				{
					generateSelection = true;
				}
			}

			if ((generateSelection == true || isEmpty == true) && tabBuilder.OperationFlag != Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TBuilder.Operation.DesignTimeGeneration)
			{
				tabBuilder.Append(WebLayoutHelper.GetCellBegin(isEmpty, this));

				if (generateSelection == true)
				{
                    // The input id is gxuc_ plus InternalName and the event name is the parent's
                    // name plus .Select, e.g. gxuc_Qty and Grid1.Select.
                    tabBuilder.AppendLine(string.Format(@"<input type=""button"" class=""form-control gx-no-label gx-button gx-select-grid-button"" name=""SELECT"" value=""@!"" id=""{0}""  data-eventname=""{1}.Select"" data-gx-base64-event-data=""eyJtb2RlIjoiZ3JpZCIsImlzTXVsdGlwbGUiOnRydWV9"" />", @"gxuc_" + InternalName, this.Parent.InternalName), false);
				}
				else if (isEmpty == true)
					tabBuilder.AppendLine(@"&nbsp;", false);

				// The cell is closed here whichever content was written.
				tabBuilder.Append("</td>");
			}
		}
		#endregion

		#region Grid

		// True only when the direct parent is a layout content or attributes node with a non-null
		// BasedOnSDT.
		public bool IsGridItem()
		{
			if (Parent is LayoutContentNode)
				return (Parent as LayoutContentNode).BasedOnSDT != null;
			else if (Parent is AttributesNode)
				return ((AttributesNode)Parent).BasedOnSDT != null;
			return false;
		}

		#endregion

		#region Helpers

		// Builds the name from the direct parent's kind. A level joins its SDT variable name and
		// InternalName with a dot, so Order and Qty give Order.Qty. A grid takes the text of
		// GridSDT.Root.ID before the first GridSDT_Separator and appends InternalName with no
		// separator. Any other parent throws.
		public string SDTVariableName()
		{
			if (Parent is LayoutContentNode)
				return (Parent as LayoutContentNode).GetSDTVariableName();
			else if (Parent is AttributesNode)
				return ((AttributesNode)Parent).BasedOnSDTVariableName();
			else if (Parent is LevelNode)
				return string.Join(".", new [] { (Parent as LevelNode).BasedOnSDTVariableName(), InternalName });
			else if (Parent is BaseGridNode)
				return ((BaseGridNode)Parent).GridSDT.Root.ID.Split(new string[] { WebFormHelper.GridSDT_Separator }, StringSplitOptions.None).FirstOrDefault() + InternalName;
			else
				throw new InvalidOperationException();
		}

		// Starts from GetCurrentBasedOnSDT and may move up to a containing level. For a root named
		// SDT with no conditional class, a parent level with imported keys is resolved through
		// GetWorkingLevel; otherwise the direct parent is taken. For other roots, a level parent
		// is resolved through GetWorkingLevel. A null start, or an SDT root with a conditional
		// class, is returned unchanged.
		public SDTItem GetFirstBasedOnSDT()
		{
			SDTItem sdtItem = GetCurrentBasedOnSDT();
			if (sdtItem != null)
			{
				if (sdtItem.Root.NameForVariable == "SDT" && ConditionalThemeClass == null && sdtItem.Parent is SDTLevel && ((SDTLevel)sdtItem.Parent).ImportedKeys.Count > 0)
					sdtItem = WorkWithPlusWebFormNode.GetWorkingLevel(GetTransaction(), this, sdtItem.Parent as SDTLevel, Model);
				else if (sdtItem.Root.NameForVariable == "SDT" && ConditionalThemeClass == null)
					sdtItem = sdtItem.Parent;
				else if (sdtItem != null && sdtItem.Root.NameForVariable != "SDT" && (sdtItem.Parent is SDTLevel))
				{
					sdtItem = WorkWithPlusWebFormNode.GetWorkingLevel(GetTransaction(), this, sdtItem.Parent as SDTLevel, Model);
				}
			}

			return sdtItem;
		}

		// Layout content and attributes parents return the root of the bound structure, but only
		// when BindingOID is set. A level returns its SDT, and a grid returns the first item of
		// its GridSDT, where First throws if there are none. Any other case throws
		// InvalidOperationException.
		public SDTItem GetCurrentBasedOnSDT()
		{
			if (Parent is LayoutContentNode && !(Parent as LayoutContentNode).BasedOnSDT.BindingOID.IsEmpty)
				return (Parent as LayoutContentNode).BasedOnSDT.BindingReference.GetKBObject(Model).GetDefinitionPart<SDTStructurePart>().Root;
			else if (Parent is AttributesNode && !((AttributesNode)Parent).BasedOnSDT.BindingOID.IsEmpty)
				return ((AttributesNode)Parent).BasedOnSDT.BindingReference.GetKBObject(Model).GetDefinitionPart<SDTStructurePart>().Root;
			else if(Parent is LevelNode)
				return ((LevelNode)Parent).SDT;
			else if (Parent is BaseGridNode)
			{
				return ((SDTLevel)((BaseGridNode)Parent).GridSDT).Items.First();
			}
			else
				throw new InvalidOperationException();
		}

		#endregion
	}
}
