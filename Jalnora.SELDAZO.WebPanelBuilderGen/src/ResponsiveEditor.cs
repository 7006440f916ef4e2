/*
 * Gives the responsive-sizes editor a grid of query codes for a business analysis view. Each
 * QueryObjectNode child contributes its code, and a child whose position is None starts a new row.
 * Any other kind of context instance yields an empty array.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ResponsiveEditor : ResponsiveSizesTypeEditor
	{
		// Get Row Cells: Create 2d array, one row per layout line, cells = query codes of the components in that line
		public override string[][] GetRowCells(System.ComponentModel.ITypeDescriptorContext context)
		{
			List<List<string>> values = new List<List<string>>();

			string[][] result = null;
			int cell = 0;
			// Any other instance leaves values empty, so the method returns a zero-length array
			// rather than null.
			if (context.Instance is BaseDesignerNodeAttributes)
			{
				BaseDesignerNodeAttributes nodeAttributes = (BaseDesignerNodeAttributes)context.Instance;
				BaseDesignerNode node = nodeAttributes.Node;
				if (node is BusinessAnalysisViewNode)
				{
					List<string> nodeProperties = new List<string>();
					foreach (BaseDesignerNode child in ((BusinessAnalysisViewNode)node).Children)
					{
						if (child is QueryObjectNode)
						{
							// A component at this position starts a new row.
							if (ComponentPositionProperty.Instance.GetValue(child.Attributes) == ComponentPosition.None && nodeProperties.Count > 0)
							{
								values.Add(nodeProperties);
								nodeProperties = new List<string>();
							}
							nodeProperties.Add(QueryCodeProperty.Instance.GetValue(child.Attributes));
						}
					}
					// Adds the final row, which no later None child closed.
					if (nodeProperties.Count > 0)
					{
						values.Add(nodeProperties);
					}
				}
			}

			// Copies the list of lists into a jagged array, keeping the order of rows and cells.
			result = new string[values.Count][];
			foreach (List<string> row in values)
			{
				result[cell] = new string[row.Count];
				int col = 0;
				foreach (string value in row)
				{
					result[cell][col] = value;
					col++;
				}
				cell++;
			}
			return result;
		}
	}
}
