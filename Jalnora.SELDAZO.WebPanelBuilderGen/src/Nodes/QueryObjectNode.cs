/*
 * Represents a query item in a web panel form designer. It keeps its query reference, extra
 * conditions, code, title, icon, collapse flags and component position in the node's Attributes,
 * through the singleton Instance of each property type. It exposes them read-only through
 * IBusinessAnalysisQueryItem. The query and icon members of that interface turn stored references
 * into knowledge base objects and give null when no reference is set. Validation checks the query
 * and its additional conditions, then combines that outcome with the base node's own check.
 */
using Artech.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("QueryObject", true, "QueryViewer", Description = "Query", CaptionProperties = "QueryObject",
                            InternalNameVisible = false)]
	public class QueryObjectNode : BaseDesignerNode, IBusinessAnalysisQueryItem
	{
		/// <summary>
		/// Passes the parent and form part to the base node; this node needs no setup of its own,
		/// since all its state lives in the attributes.
		/// </summary>
		public QueryObjectNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}


        public override string InternalCaption
        {
            get
            {
                // The caption is built by a helper from the query reference and the model, so it
                // follows whichever query is selected.
                return Jalnora.SELDAZO.Common.Helpers.Helpers.GetQueryNodeDescription(this.QueryObject, this.Model);
            }
        }

        protected override bool InternalValidateData(Artech.Common.Diagnostics.OutputMessages output)
        {
            bool result = true;

            // Uses the non-short-circuiting & so the conditions check still runs and writes its
            // messages to output even when the query check fails; result ends false if either
            // fails.
            result = BusinessAnalysisView.Validate.QueryObject(this.QueryObject, output, new FormDesignerPosition(this)) & result;
            result = BusinessAnalysisView.Validate.AdditionalConditions(this.AdditionalConditions, output, new FormDesignerPosition(this)) & result;
            
            // The base check is the left operand, so it runs every time; the node is valid only
            // when the base check and both query checks pass.
            return base.InternalValidateData(output) && result;
        }

        Artech.GXplorer.Common.Objects.QueryObject IBusinessAnalysisQueryItem.QueryObject
        {
            // Resolves the stored reference against this.Model; an unset reference, or an object
            // that is not a QueryObject, yields null.
            get { return this.QueryObject == null ? null : this.QueryObject.GetKBObject(this.Model) as Artech.GXplorer.Common.Objects.QueryObject; }
        }
        string IBusinessAnalysisQueryItem.AdditionalConditions
        {
            get { return this.AdditionalConditions; }
        }
        string IBusinessAnalysisQueryItem.Title { get { return this.Title; } }
        string IBusinessAnalysisQueryItem.Code { get { return this.Code; } }
        /// <summary>
        /// Goes through IconKBObject, which resolves against FormDesignerPart.Model, not this.Model
        /// as the query member does.
        /// </summary>
        Artech.Genexus.Common.Objects.Image IBusinessAnalysisQueryItem.Icon { get { return this.IconKBObject; } }
        bool IBusinessAnalysisQueryItem.Collapsible { get { return this.Collapsible; } }
        bool IBusinessAnalysisQueryItem.StartCollapsed { get { return this.StartCollapsed; } }
        ComponentPosition IBusinessAnalysisQueryItem.ComponentPosition { get { return this.ComponentPosition; } }


        #region Properties

        /// <summary>
        /// The QueryObjectProperty definition both describes this property to the designer and
        /// reads and writes its value in Attributes; the other properties follow the same pattern.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(QueryObjectProperty))]
        public KBObjectReference QueryObject
        {
            get
            {
                return QueryObjectProperty.Instance.GetValue(this.Attributes);
            }
            set
            {
                QueryObjectProperty.Instance.SetValue(this.Attributes, value);
            }
        }
        [NodePropertyDefinition(Definition = typeof(QueryAdditionalConditionsProperty))]
        public string AdditionalConditions
        {
            // A missing Code value gives null; otherwise the getter returns its StrCode text,
            // fetching the attribute twice.
            get { return QueryAdditionalConditionsProperty.Instance.GetValue(this.Attributes) == null ? null : QueryAdditionalConditionsProperty.Instance.GetValue(this.Attributes).StrCode; }
            // Passes a new Code wrapper even when value is null, so setting null does not hand a
            // null object to SetValue.
            set { QueryAdditionalConditionsProperty.Instance.SetValue(this.Attributes, new Jalnora.SELDAZO.Common.Code(value)); }
        }
        [NodePropertyDefinition(Definition = typeof(QueryCodeProperty))]
        public string Code
        {
            get
            {
                return QueryCodeProperty.Instance.GetValue(this.Attributes);
            }
            set
            {
                QueryCodeProperty.Instance.SetValue(this.Attributes, value);
            }
        }
        [NodePropertyDefinition(Definition = typeof(QueryTitleProperty))]
        public string Title
        {
            get
            {
                return QueryTitleProperty.Instance.GetValue(this.Attributes);
            }
            set
            {
                QueryTitleProperty.Instance.SetValue(this.Attributes, value);
            }
        }
        [NodePropertyDefinition(Definition = typeof(QueryIconProperty))]
        public KBObjectReference IconImage
        {
            get
            {
                return QueryIconProperty.Instance.GetValue(this.Attributes);
            }
            set
            {
                QueryIconProperty.Instance.SetValue(this.Attributes, value);
            }
        }
        [NodePropertyDefinition(Definition = typeof(QueryCollapsibleProperty))]
        public bool Collapsible
        {
            get
            {
                return QueryCollapsibleProperty.Instance.GetValue(this.Attributes);
            }
            set
            {
                QueryCollapsibleProperty.Instance.SetValue(this.Attributes, value);
            }
        }
        [NodePropertyDefinition(Definition = typeof(QueryStartCollapsedProperty))]
        public bool StartCollapsed
        {
            get
            {
                return QueryStartCollapsedProperty.Instance.GetValue(this.Attributes);
            }
            set
            {
                QueryStartCollapsedProperty.Instance.SetValue(this.Attributes, value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(ComponentPositionProperty))]
        public ComponentPosition ComponentPosition
        {
            get
            {
                return ComponentPositionProperty.Instance.GetValue(this.Attributes);
            }
            set
            {
                ComponentPositionProperty.Instance.SetValue(this.Attributes, value);
            }
        }
        #endregion Properties

        #region Properties methods

        public Artech.Genexus.Common.Objects.Image IconKBObject
        {
            get
            {
                // Gives null when no icon reference is set, or when the resolved object is not an
                // Image.
                return IconImage == null ? null : IconImage.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Image;
            }
        }
        #endregion Properties methods
	}
}
