/*
 * Builds the source text of the grid's runtime-configuration subroutines in a StringBuilder,
 * returning null when the grid's settings call for no body. ApplyGridConfiguration is the entry
 * point: it emits Do calls to the LoadAvailableColumns, ApplyFreezeColumnTitles and
 * HideShowColumns subroutines around a SELDAZOLoadGridConfiguration call. The resulting runtime
 * order is: list the columns, load the saved configuration, then apply freezing, column order and
 * visibility. Form-level variable names come from the top-most WebFormNode, and per-grid names
 * come from the grid itself.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Interop;

using Artech.Common.Helpers;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;

using DataType = Artech.Genexus.Common.DataType;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using ArtechConvert = Jalnora.SELDAZO.Common.Tools.Convert;
using System.Drawing.Design;

using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using System.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class GridNode
	{


		[BaseDesignerNodeMethodImplementerAttribute("ApplyGridConfiguration")]
		public string ApplyGridConfiguration()
		{
			if (ShouldGenerateGridConfiguration())
			{
				// This assumes the top-most parent is a WebFormNode; otherwise the as-cast yields
				// null and the first GetVariableName call on it throws.
				WebFormNode webFormNode = this.TopMostParent as WebFormNode;
				StringBuilder sb = new StringBuilder();

				#region Runtime Column Selection
				if (this.ShouldGenerateAllowRuntimeColumnSelection())
				{
					// This is emitted before the load call, so the column list that
					// LoadAvailableColumns stores in GridConfiguration.GridColumns is already set
					// when that variable is passed in.
					sb.AppendLine($"Do {this.GetMethodCodeReference("LoadAvailableColumns")}");
				}
				#endregion

				// Grid Configuration
				sb.AppendLine($"SELDAZOLoadGridConfiguration.Call(&Pgmname,!\"{InternalName}\",&{webFormNode.GetVariableName("GridConfiguration")})");

				#region Runtime Freeze Column Titles
				// This is the same effective-value test that ApplyFreezeColumnTitles makes, so the
				// Do is written exactly when that subroutine has a body.
				if (GetAllowRuntimeFreezeColumnTitlesEffectiveValue() == RuntimeFreezeColumnTitlesValue.Yes)
				{
					sb.AppendLine($"Do {this.GetMethodCodeReference("ApplyFreezeColumnTitles")}");
				}
				#endregion

				#region Runtime Column Reorder
				if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Yes)
				{
					// This must follow the load call so that it copies the stored column order,
					// not an empty one.
					sb.AppendLine($"&{this.GetVariableName("SelectedColumnOrder")} = &{webFormNode.GetVariableName("GridConfiguration")}.GridColumnsOrder");
				}
				#endregion

				#region Runtime columns customization
				// This uses the same test as the LoadAvailableColumns call, but is emitted last so
				// that visibility is applied to the loaded configuration.
				if (ShouldGenerateAllowRuntimeColumnSelection())
				{
					sb.AppendLine($"Do {this.GetMethodCodeReference("HideShowColumns")}");
				}
				#endregion

				return sb.ToString();
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementerAttribute("LoadAvailableColumns")]
		public string GenerateLoadAvailableColumns()
		{
			// With &&, ShouldGenerateRuntimeColumnSelection runs only when the setting is on. Its
			// three out sequences, split by column kind, are read only inside this block.
			if (GetAllowRuntimeColumnSelectionValue() && this.ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> onlyAttributes, out IEnumerable<VariableNode> onlyVariables, out IEnumerable<SDTVariableNode> onlySDTs))
			{
				StringBuilder sb = new StringBuilder();
				WebFormNode webFormNode = TopMostParent as WebFormNode;
				// This always starts a fresh collection, so a grid with no columns still assigns
				// an empty GridColumns below.
				sb.AppendLine($"&{webFormNode.GetVariableName("GridColumns")} = new()");
				foreach (AttributeNode attribute in onlyAttributes)
				{
					sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")} = new()");
					// Column kinds are told apart by prefix: for the public name Total, an
					// attribute gives !"Total", a variable gives !"&Total", and an SDT gives
					// !"SDT:Total".
					sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.AttributeName = !\"{attribute.GetPropertyValuePublicName()}\"");
					sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.ColumnTitle = {(attribute.GetAttributeTitle()).QuoteCSharp()}");
					// bool.ToString gives True or False, which is lowered to a true or false
					// literal. Only attributes take visibility from IsVisibleAtCreate; variables
					// and SDTs are always shown.
					sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.ShowAttribute = {(attribute.GetPropertyValueBoolean("IsVisibleAtCreate")).ToString().ToLower()}");
					sb.AppendLine($"&{webFormNode.GetVariableName("GridColumns")}.Add(&{webFormNode.GetVariableName("GridColumn")})");
				}

				foreach (VariableNode variable in onlyVariables)
				{
					sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")} = new()");
					sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.AttributeName = !\"&{variable.GetPropertyValuePublicName()}\"");
					sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.ColumnTitle = {(variable.VariableCaption).QuoteCSharp()}");
					sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.ShowAttribute = {(true).ToString().ToLower()}");
					sb.AppendLine($"&{webFormNode.GetVariableName("GridColumns")}.Add(&{webFormNode.GetVariableName("GridColumn")})");
				}

				foreach (SDTVariableNode onlySDT in onlySDTs)
				{
					sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")} = new()");
					sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.AttributeName = !\"SDT:{onlySDT.GetPropertyValuePublicName()}\"");
					sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.ColumnTitle = {(onlySDT.VariableCaption).QuoteCSharp()}");
					sb.AppendLine($"&{webFormNode.GetVariableName("GridColumn")}.ShowAttribute = {(true).ToString().ToLower()}");
					sb.AppendLine($"&{webFormNode.GetVariableName("GridColumns")}.Add(&{webFormNode.GetVariableName("GridColumn")})");
				}

				sb.AppendLine($"&{webFormNode.GetVariableName("GridConfiguration")}.GridColumns = &{webFormNode.GetVariableName("GridColumns")}");

				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementerAttribute("ApplyFreezeColumnTitles")]
		public string ApplyFreezeColumnTitles()
		{
			if (this.GetAllowRuntimeFreezeColumnTitlesEffectiveValue() == RuntimeFreezeColumnTitlesValue.Yes)
			{
				StringBuilder sb = new StringBuilder();
				WebFormNode webFormNode = TopMostParent as WebFormNode;
				// This copies the loaded freeze setting into this grid's variable, then emits a
				// property-set line built from it and the grid's ClassCollection variable.
				sb.AppendLine($"&{GetVariableName("FreezeColumnTitles")} = &{webFormNode.GetVariableName("GridConfiguration")}.FreezeColumnTitles");
				sb.AppendEventModifierSetProperty(GetVariableName("FreezeColumnTitles"), GetVariableName("ClassCollection"));
				return sb.ToString();
			}
			return null;
		}

	}
  }
