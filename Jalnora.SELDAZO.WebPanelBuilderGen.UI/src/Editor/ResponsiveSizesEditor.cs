/*
 * Supplies the row and cell names for the responsive sizes editor from a business analysis view
 * node's query object children. Each child's ComponentPosition decides how the children are
 * grouped into rows. Any other instance or node type yields an empty array.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using SELDAZO.Packages.Editors.UI;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI.Editor
{
	public class ResponsiveSizesEditor : ResponsiveSizesTypeEditor
	{
		public override string[][] GetRowCells(ITypeDescriptorContext context)
		{
			List<List<string>> list = new List<List<string>>();
			BaseDesignerNodeAttributes baseDesignerNodeAttributes = context.Instance as BaseDesignerNodeAttributes;
			if (baseDesignerNodeAttributes != null)
			{
				BusinessAnalysisViewNode businessAnalysisViewNode = baseDesignerNodeAttributes.Node as BusinessAnalysisViewNode;
				if (businessAnalysisViewNode != null)
				{
					// Rows are built as lists first because their count and lengths are unknown
					// until all children are walked.
					List<string> currentRow = new List<string>();
					using (BaseCollection<BaseDesignerNode>.Enumerator enumerator = businessAnalysisViewNode.Children.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							BaseDesignerNode current = enumerator.Current;
							if (current is QueryObjectNode)
							{
								ComponentPosition position = ComponentPositionProperty.Instance.GetValue(current.Attributes);
								// A NewRow position starts a new row unless the current row is
								// empty, so children A, B(NewRow), C give rows [A] and [B, C].
								if (position == ComponentPosition.NewRow && currentRow.Count > 0)
								{
									list.Add(currentRow);
									currentRow = new List<string>();
								}
								// Each cell shows the query code, or the node's InternalName when
								// no code is set.
								currentRow.Add(QueryCodeProperty.Instance.GetValue(current.Attributes) ?? current.InternalName);
							}
						}
					}
					// Adds the last row, which the loop only closes when a later NewRow child
					// appears.
					if (currentRow.Count > 0)
					{
						list.Add(currentRow);
					}
				}
			}
			// Copies the lists into a jagged array, so rows may differ in length, for example
			// [[A], [B, C]].
			string[][] array = new string[list.Count][];
			int num = 0;
			foreach (List<string> row in list)
			{
				array[num] = new string[row.Count];
				int cellIndex = 0;
				foreach (string cell in row)
				{
					array[num][cellIndex] = cell;
					cellIndex++;
				}
				num++;
			}
			return array;
		}
	}
}
