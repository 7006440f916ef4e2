/*
 * Represents a business analysis view placed inside a grid in the form designer. Its settings
 * (generated object name, update policy, responsive sizes and security fields) are stored in the
 * node's Attributes through property singletons. Those settings are exposed to generators through
 * the IBusinessAnalysisView, IGridElementContent and ISecurity interfaces. Navigation, method
 * parameters and content-view switching are read from or delegated to the parent grid node.
 * Validation requires at least one query object and a grid without an SDT. Object generation goes
 * through a lazily created BusinessAnalysisViewGenerator, and SwitchToBAView code is emitted only
 * when the grid has alternate content views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Nodes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using System.Windows.Forms;
using Jalnora.Elderen.Common.CustomTypes;
using Jalnora.Elderen.Common.Parts.WebForm;
using LanviRa.Utils;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Architecture.Common.Objects.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[SELDAZO.Common.CodeParseHelper.MethodDef("SwitchToBAView", SELDAZO.Common.CodeParseHelper.MethodType.Void, SELDAZO.Common.CodeParseHelper.MethodVisibilityType.Public, "'ToggleContentView_{InternalName}'", true)]
    [ObjectDesigner.Interop.NodeDefinition("BusinessAnalysisView", false, "LanviRa.Resources.Icons, BusinessAnalysisView", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public partial class BusinessAnalysisViewNode : BaseDesignerNode, ObjectDesigner.Interop.IMethodsGenerator, IBusinessAnalysisView, IGridElementContent, ISecurity, SELDAZO.Common.Interop.IGenerateObject
	{       
        /// <summary>
        /// Uses an 'as' cast, so this yields null when the designer part's model is not a KBModel.
        /// </summary>
        private KBModel model
        {
            get { return FormDesignerPart.Model as KBModel; }
        }

        private WebFormNode RootNode
        {
            // Yields null when the form's root element is not a WebFormNode.
            get { return ((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode; }
        }

        private GridNode GridNode
        {
            // Null when the node is not parented by a GridNode; members that dereference it
            // without a check, such as GridInternalName, FiltersNode and validation, assume a grid
            // parent.
            get { return this.Parent as GridNode; }
        }

        private FiltersNode FiltersNode
        {
            get { return this.GridNode.GetChildByType<FiltersNode>(); }
        }

        private AdvancedFilters AdvancedFiltersNode
        {
            // Yields null when the grid has no FiltersNode child, and also when that filters node
            // has no AdvancedFilters child.
            get { return this.FiltersNode != null ? this.FiltersNode.GetChildByType<AdvancedFilters>() : null; }
        }

        IGrid IBusinessAnalysisView.Grid
        {
            get { return this.GridNode; }
        }

        BusinessAnalysisQueryUpdatePolicy IBusinessAnalysisView.UpdatePolicy {
			get { return this.UpdatePolicy; }
		}

        public bool AutomaticRefresh
        {
            // The explicit cast requires the root element to be a WebFormNode; the refresh setting
            // belongs to the whole form, not to this view.
            get
            { return ((WebFormNode)(this.RootNode)).HasAutomaticRefresh(); }
        }

        public string GridInternalName
        {
            get { return GridNode.InternalName; }
        }

        public IEnumerable<IBusinessAnalysisQueryItem> QueryObjectItems
        {
            // QueryObjectNode instances are the query items; validation counts them when it runs.
            get { return GetNodesByType<QueryObjectNode>(); }
        }

        IEnumerable<string> IBusinessAnalysisView.AttributesParameters
        {
            get
            {
                // Always an empty sequence: this view contributes no attribute parameters.
                yield break;
            }
        }

        string IBusinessAnalysisView.GeneratedObjectName
        {
            get { return ObjectName; }
        }

        public string WebComponentControlName
        {
            // For example, an InternalName of "Sales" gives "BusinessAnalysisViewSales".
            get { return "BusinessAnalysisView" + this.InternalName; }
        }

        public BusinessAnalysisViewGenerator BusinessAnalysisViewGenerator 
        {
            get
            {
                // Created on first access and then reused, so every caller, including
                // GetObjectGenerators, shares one generator per node.
                if (_businessAnalysisViewGenerator == null)
                {
                    _businessAnalysisViewGenerator = new BusinessAnalysisViewGenerator(this);
                }
                return _businessAnalysisViewGenerator;
            }
        }

        public string ObjectName {
			// The value lives in the node's Attributes collection, as do all the designer
			// properties below.
			get { return BAVObjectNameProperty.Instance.GetValue(this.Attributes); }
			set { BAVObjectNameProperty.Instance.SetValue(this.Attributes, value); }
		}

        [NodePropertyDefinition(Definition = typeof(BAVUpdatePolicyProperty))]
        public Jalnora.SELDAZO.Common.BusinessAnalysisQueryUpdatePolicy UpdatePolicy
        {
            get { return BAVUpdatePolicyProperty.Instance.GetValue(this.Attributes); }
            set { BAVUpdatePolicyProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ResponsiveSizesProperty))]
        public Jalnora.Elderen.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return ResponsiveSizesProperty.Instance.GetValue(this.Attributes); }
            set { ResponsiveSizesProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Sets the entity name that will be used for the security check.
        /// </summary>
        [NodePropertyDefinition(Definition=typeof(EntityNameProperty))]
        public string EntityName
        {
            get { return EntityNameProperty.Instance.GetValue(this.Attributes); }
            set { EntityNameProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Transaction name. When user activity is activated the system will verify transaction access permissions depending on activity type.
        /// </summary>
        [NodePropertyDefinition(Definition=typeof(TransactioNameProperty))]
        public string TransactionName
        {
            get { return TransactioNameProperty.Instance.GetValue(this.Attributes); }
            set { TransactioNameProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Standard Activity Type. When user activity is activated the system will verify transaction access permissions depending on activity type.
        /// </summary>
        [NodePropertyDefinition(Definition=typeof(StandardActivityTypeProperty))]
        public StandardActivityType StandardActivityType
        {
            get { return StandardActivityTypeProperty.Instance.GetValue(this.Attributes); }
            set { StandardActivityTypeProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Allows both to declare a transaction external object and to populate its 'Activity' parameters.
        /// </summary>
        [NodePropertyDefinition(Definition=typeof(UserActivityProperty))]
        public string UserActivity
        {
            get { return UserActivityProperty.Instance.GetValue(this.Attributes); }
            set { UserActivityProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Checks every rule and adds an error for each one that fails, rather than stopping at the
        /// first failure.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool ok = true;

            // A view with no query object items is reported at this node's position.
            if (this.QueryObjectItems.Count() < 1)
            {
                output.Add(new LanviRa.Utils.OutputError(new LanviRa.Utils.Message(Messages.BavWithoutQueries, this.InternalName), new FormDesignerPosition(this)));
                ok = false;
            }

            // A grid with an SDT is rejected, and the error is positioned on the grid rather than
            // on this node.
            if (!IsSupported(this.GridNode))
            {
                output.Add(new LanviRa.Utils.OutputError(new LanviRa.Utils.Message(Messages.BavGridWithoutNavigation, this.GridNode.InternalName),
                                           new FormDesignerPosition(this.GridNode)));
                ok = false;
            }

            // The non-short-circuit '&' makes base validation run and add its messages even when
            // an earlier check has already failed.
            ok = base.InternalValidateData(output) & ok;

            return ok;
        }

        string ISecurity.StandardActivityType
        {
            // Returns the enum member's name, for example "None".
            get { return this.StandardActivityType.ToString(); }
        }

        private bool GenerateStandardActionSecurity
        {
            get { return false; }
        }

        bool IGridElementContent.HasSecurity()
        {
            // Any one configured security setting is enough: entity name, transaction name or user
            // activity when non-empty, otherwise an activity type other than None. For example, a
            // TransactionName of "Invoice" alone returns true.
            if (!string.IsNullOrEmpty(EntityName))
                return true;
            else if (!string.IsNullOrEmpty(TransactionName))
                return true;
            else if (!String.IsNullOrEmpty(UserActivity))
                return true;
            else
                return StandardActivityType != SELDAZO.Common.StandardActivityType.None;
        }

        string IGridElementContent.GetOnActiveViewSecurityCondition()
        {
            // Passes this node as the ISecurity source, so the condition is built from the four
            // security properties above.
            return Security.CheckSecurityCode(this);
        }

        string IGridElementContent.GetCode()
        {
            return this.InternalName;
        }

        Image IGridElementContent.GetButtonImage()
        {
            return GlobalSettings.GetBusinessAnalysisViewImage(this.Model);
        }

        string IGridElementContent.GetContainerTableName()
        {
            // For example, "Sales" becomes "Sales_BusinessAnalysisContainer".
            return this.InternalName + "_BusinessAnalysisContainer";
        }

        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
            // No grid controls are tied to this view.
            return Enumerable.Empty<string>();
        }

        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
            // The grid resolves the variable name for its generic search field, and that name is
            // passed to the code that appends component creation to sb.
            string genericSearchFieldVariableName = GridNode.GetVariableNameFromId("LanviRaGenericSearchField");
            Jalnora.SELDAZO.Common.BusinessAnalysisView.AddCreateBusinessAnalysisViewComponentCode(this, genericSearchFieldVariableName, sb);
        }

        public override string GetMethod(MethodDefAttribute method)
        {
            // Only the SwitchToBAView id declared in the class's MethodDef attribute is handled;
            // every other id returns null.
            if (method.InternalId == "SwitchToBAView")
            {
                // With no alternate content views there is nothing to switch between, so no method
                // body is produced.
                if (!GridNode.HasAlternateContentViews())
                    return null;
				return this.GenerateSwitchGridViewCode();
            }

            return null;
        }

        /// <summary>
        /// Gets the SwitchToGridView code.
        /// </summary>
        private string GenerateSwitchGridViewCode()
        {
            StringBuilder sb = new StringBuilder();
            // The view selector variable name is derived from the grid's InternalName, and the
            // switch options come from the grid's available content views.
            IGridExtensions.AddSwitchGridViewCode(this, SELDAZO.Common.IGridExtensions.ViewSelectorVariableName(this.GridNode.InternalName), GridNode.GetAvailableContentViewOptions(), sb);
            return sb.ToString();
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Parameters are taken from the parent grid so that this method matches the grid's
            // signature.
            return this.GridNode.GetMethodParameters(method);
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // Whether user-written parameters are kept is also decided by the grid.
            return this.GridNode.KeepUserParameters(method);
        }
        
        public static bool IsSupported(BaseGridNode grid)
        {
            // Static, so it can be applied to any grid before a view is attached; a grid is
            // supported only when its GridSDT is null.
            return grid.GridSDT == null;
        }

        public IEnumerable<IObjectGenerator> GetObjectGenerators()
        {
            // Yields a single generator, the cached instance created by the
            // BusinessAnalysisViewGenerator property.
            yield return this.BusinessAnalysisViewGenerator;
        }

        KBModel IBusinessAnalysisView.Model
		{
			// Returns this.Model, not the lowercase model property that casts
			// FormDesignerPart.Model to KBModel.
			get { return this.Model; }
		}
	}
}
