/*
 * Resolves grid variable, control and event identifiers to actual names by passing each id, with
 * this node as context, to ID.Resolve, and checks the grid's design data. Validation runs the base
 * checks first; if they pass, grid-specific checks return false on their first error. For business
 * analysis views it then checks layout object properties. It ends with the responsive layout
 * check, each later step running only while all earlier ones passed.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design;
using System.Runtime;
using Jalnora.SELDAZO.WebPanelBuilderGen.Strategies.ReferenceObjects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class GridNode
	{
		#region Variables

		/// <summary>
		/// Leaves the list unchanged, so the grid adds no parameter definitions.
		/// </summary>
		public void DefineParameters(List<VariableDefinition> variableDefinitions, KBModel model)
		{ }

		public string GetVariableActualName(string variableId)
		{
			return ID.Resolve(variableId, this);
		}

		public string GetControlActualName(string controlId)
		{
			return ID.Resolve(controlId, this);
		}

		public string GetEventActualName(string eventId)
		{
			return ID.Resolve(eventId, this);
		}

		public void DefineAdditionalVariables(List<VariableDefinition> variableDefinitions)
		{ }

		#endregion Variables

		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = base.InternalValidateData(output);
			if (isValid)
			{
				if (GetPagingMode() == PagingMode.InfiniteScrolling)
				{
					// Aggregations cannot be combined with infinite scrolling. This failure returns
					// at once and skips the later checks.
					if (this.GridContainsAggregations())
					{
						output.Add(new OutputError(GridResources.ErrorInfiniteScrollingWithAggregate, MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
				}

				// Frozen column titles require GenerateGridSettings to be true; otherwise one
				// error is added and validation stops here.
				if (this.FreezeColumnTitles == FreezeColumnTitlesEnum.Yes && !this.GenerateGridSettings)
				{
					output.Add(new OutputError(GridResources.ErrorGridSettingsContainsAggregate, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}

			// Reaching this point means both grid checks passed, so isValid still holds the base
			// validation result.
			if (isValid)
			{
				if (this is BusinessAnalysisViewNode)
				{
					isValid = WebPanelBuilderStrategy.ValidateLayoutObjectProperties(this.GetLayoutObject(), output);
				}
			}

			if (isValid)
			{
				// The Downlevel argument is true when the parent web form's PageGenerator is
				// Downlevel. The parent is cast directly to WebFormNode. This step's result
				// becomes the method's result.
				isValid = BusinessAnalysisValidator.ValidateResponsiveLayout(this.GetDataProvider(), this.ResponsiveLayoutObject?.GetObject(), this.Repeated, ((WebFormNode)this.Parent).PageGenerator == WebFormGenerators_Enum.Downlevel, output, new FormDesignerPosition(this));
			}

			return isValid;
		}
	}
}
