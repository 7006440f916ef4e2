/*
 * Describes one grid item for generation: description, value expression, names, data type, type
 * info and theme. It says whether the item is visible at each of four screen sizes and gives an
 * optional row selection variable. It also carries aggregation settings and variable names, and
 * whether the item is based on an attribute.
 */
using System.Collections.Generic;

using Artech.Genexus.Common;

using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public interface IGridItem
    {
        string Description { get; }
        string ValueExpression { get; }
        string InternalName { get; }
        string EffectiveVarAttName { get; }

        bool GenerateRowSelectionVariable { get; }
        string GridRowSelectionVariableName { get; }
        eDBType DataType { get; }
        ITypedObject TypeInfo { get; }
        string SelectionSummaryVariableName { get; }
        ClassType Theme { get; }

        bool ShowInExtraSmall { get; }
        bool ShowInSmall { get; }
        bool ShowInMedium { get; }
        bool ShowInLarge { get; }
        bool Visible { get; }

        bool IsSelectedKey();

        /// <summary>
        /// The returned map has string keys and untyped object values, so callers must cast each
        /// value they read.
        /// </summary>
        Dictionary<string, object> GetPropertiesForGridControl();

        IncludeAggregation_Enum IncludeAggregation { get; }
        Attribute AggregateBy { get; }
        string AggregationVariableName { get; }
        string AggregationCollectionVariableName { get; }
        string AggregationRelatedAttribute { get; }

        string GetColumnFiltersSectionControlName();

        bool IsBasedOnAttribute();
        EntityKey AttributeBasedOn();
    }
}
