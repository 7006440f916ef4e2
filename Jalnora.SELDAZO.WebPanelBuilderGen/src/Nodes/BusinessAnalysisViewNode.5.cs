/*
 * Describes a business-analysis view placed under a grid and supplies the code the grid needs to
 * show it. Its settings (object name, update policy, responsive sizes, security fields) live in
 * the node's Attributes and are read and written through property-definition singletons.
 * Validation requires at least one query item and a parent grid with no GridSDT. Through
 * IGridElementContent it plugs into the grid's alternate content views, generates only the
 * SwitchToBAView event, and hands parameter questions to the grid. Object generation yields one
 * generator that is created lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.WebElements;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("BusinessAnalysisView", false, "LanviRa.Resources.Icons, BusinessAnalysisView", typeof(Icons), InternalNameVisible = false)]
    [MethodDef("SwitchToBAView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    public partial class BusinessAnalysisViewNode : BaseDesignerNode, IMethodsGenerator, IBusinessAnalysisView, IGridElementContent, ISecurity, IGenerateObject
    {
        private KBModel model
        {
            get
            {
                return FormDesignerPart.Model;
            }
        }

        private WebFormNode RootNode => (WebFormNode)FormDesignerPart.RootElement;
        /// <summary>
        /// Casts Parent, so this node must sit directly under a GridNode; any other parent type
        /// throws InvalidCastException on first access.
        /// </summary>
        private GridNode GridNode => (GridNode)Parent; 
        private FiltersNode FiltersNode => GridNode.GetChildByType<FiltersNode>(); 

        /// <summary>
        /// The null-conditional makes this null when the grid has no FiltersNode, rather than
        /// throwing.
        /// </summary>
        private AdvancedFilters AdvancedFiltersNode => FiltersNode?.GetChildByType<AdvancedFilters>();

        IGrid IBusinessAnalysisView.Grid
        {
            get
            {
                return GridNode;
            }
        }

        BusinessAnalysisQueryUpdatePolicy IBusinessAnalysisView.UpdatePolicy => this.UpdatePolicy;

        /// <summary>
        /// Follows the root web form's refresh setting; the node has no refresh property of its
        /// own.
        /// </summary>
        public bool AutomaticRefresh => this.RootNode.HasAutomaticRefresh();

        public string GridInternalName => GridNode.InternalName;

        public IEnumerable<IBusinessAnalysisQueryItem> QueryObjectItems
        {
            get
            {
                // The query is lazy, so each enumeration searches the child nodes again.
                // Validation counts it to detect a view with no queries.
                return (from item in base.GetNodesByType<QueryObjectNode>() select item);
            }
        }
        IEnumerable<string> IBusinessAnalysisView.AttributesParameters
        {
            get
            {
                // Yields an empty sequence, so no attribute parameters are passed to the generated
                // object.
                yield break;
            }
        }
        string IBusinessAnalysisView.GeneratedObjectName => this.ObjectName;

        /// <summary>
        /// For an InternalName of "BAV1" this gives "BusinessAnalysisViewBAV1".
        /// </summary>
        public string WebComponentControlName => "BusinessAnalysisView" + InternalName;

        public BusinessAnalysisViewGenerator BusinessAnalysisViewGenerator
        {
            get
            {
                // The generator is created on first access and reused afterwards, so
                // GetObjectGenerators and any other caller get the same instance.
                if (this._businessAnalysisViewGenerator == null)
                {
                    this._businessAnalysisViewGenerator = new BusinessAnalysisViewGenerator(this);
                }
                return this._businessAnalysisViewGenerator;
            }
        }

        #region Properties

        #region Design

        public string ObjectName
        {
            // The value is kept in the node's Attributes bag, so it is saved with the node's other
            // attributes instead of in a field.
            get { return BAVObjectNameProperty.Instance.GetValue(Attributes); }
            set { BAVObjectNameProperty.Instance.SetValue(Attributes, value); }
        }

        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.BAVUpdatePolicyProperty))]
        public BusinessAnalysisQueryUpdatePolicy UpdatePolicy
        {
            get { return Jalnora.SELDAZO.Common.BAVUpdatePolicyProperty.Instance.GetValue(Attributes); }
            set { Jalnora.SELDAZO.Common.BAVUpdatePolicyProperty.Instance.SetValue(Attributes, value); }
        }
        #endregion
        #region Layout

        [NodePropertyDefinition(Definition = typeof(ResponsiveSizesProperty))]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return ResponsiveSizesProperty.Instance.GetValue(Attributes); }
            set { ResponsiveSizesProperty.Instance.SetValue(Attributes, value); }
        }
        #endregion
        #region Action
        [NodePropertyDefinition(Definition = typeof(EntityNameProperty))]
        public string EntityName
        {
            get { return Jalnora.SELDAZO.Common.EntityNameProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.EntityNameProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(TransactioNameProperty))]
        public string TransactionName
        {
            get { return Jalnora.SELDAZO.Common.TransactioNameProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.TransactioNameProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(StandardActivityTypeProperty))]
        public StandardActivityType StandardActivityType
        {
            get { return Jalnora.SELDAZO.Common.StandardActivityTypeProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.StandardActivityTypeProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.UserActivityProperty))]
        public string UserActivity
        {
            get { return Jalnora.SELDAZO.Common.UserActivityProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.UserActivityProperty.Instance.SetValue(this.Attributes, value); }
        }
        #endregion
        #endregion

        /// <summary>
        /// Both checks always run, so a view with no queries under an unsupported grid reports two
        /// errors. The base validation also always runs because &amp;= on bool does not
        /// short-circuit. The result is false if any of the three fails.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool result = true;

            // Count() < 1 means zero QueryObjectNode children. It enumerates the whole lazy query.
            if (this.QueryObjectItems.Count() < 1)
            {
                output.Add(new OutputError(new Message(Messages.BavWithoutQueries, InternalName), new FormDesignerPosition(this)));
                result = false;
            }

            if (!BusinessAnalysisViewNode.IsSupported(this.GridNode))
            {
                // This error is positioned on the grid node, not on this view, because the grid's
                // configuration is what fails.
                output.Add(new OutputError(new Message(Messages.BavGridWithoutNavigation, this.GridNode.InternalName), new FormDesignerPosition(this.GridNode)));
                result = false;
            }

            result &= base.InternalValidateData(output);

            return result;
        }
        #region Security
        string ISecurity.StandardActivityType
        {
            get
            {
                // Gives the enum member's name, for example "None", as the string the security
                // code expects.
                return this.StandardActivityType.ToString();
            }
        }

        private bool GenerateStandardActionSecurity
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region IGridContentElement Members

        bool IGridElementContent.HasSecurity()
        {
            // Security applies when any of the three names is non-empty. Otherwise it applies only
            // when the standard activity type is not None, so the answer is false only when all
            // three are empty and the type is None.
            if (!string.IsNullOrEmpty(this.EntityName) || !string.IsNullOrEmpty(this.TransactionName) || !string.IsNullOrEmpty(this.UserActivity))
            {
                return true;
            }
            return !(this.StandardActivityType == StandardActivityType.None);
        }

        string IGridElementContent.GetOnActiveViewSecurityCondition()
        {
            // Hands this node to Security.CheckSecurityCode as its ISecurity, which builds the
            // condition from the security properties above.
            return Security.CheckSecurityCode(this);
        }
        
        string IGridElementContent.GetCode()
        {
            return InternalName;
        }

        Image IGridElementContent.GetButtonImage()
        {
            return Jalnora.SELDAZO.Common.Entities.GlobalSettings.BusinessAnalysisViewImage;
        }

        string IGridElementContent.GetContainerTableName()
        {
            // For "BAV1" this gives "BAV1_BusinessAnalysisContainer".
            return this.InternalName + "_BusinessAnalysisContainer";
        }

        IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
        {
            // No grid controls depend on this view being active, so the grid has nothing extra to
            // show or hide for it.
            return Enumerable.Empty<string>();
        }

        void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
        {
            // Gets the grid's variable name for the "LanviRaGenericSearchField" id. The
            // component-creation code appended to sb can then refer to the grid's generic search
            // field.
            string genericSearchFieldVariableName = this.GridNode.GetVariableNameFromId("LanviRaGenericSearchField");
            BusinessAnalysisView.AddCreateBusinessAnalysisViewComponentCode(this, genericSearchFieldVariableName, sb);
        }
        #endregion

        #region IMethodsGenerator

        public override string GetMethod(MethodDefAttribute method)
        {
            // Only the SwitchToBAView event declared by the class's MethodDef attribute produces
            // code. It does so only when the grid has alternate content views; otherwise, and for
            // any other method, null is returned.
            if (method.InternalId == "SwitchToBAView")
            {
                if (Grid.HasAlternateContentViews(this.GridNode))
                {
                    return GenerateSwitchGridViewCode();
                }
                return null;
            }

            return null;
        }

        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Parameters come from the grid, so the switch event's signature matches what the grid
            // itself generates.
            return ((IMethodsGenerator)this.GridNode).GetMethodParameters(method);
        }

        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            // Also delegated to the grid, so keeping user-edited parameters follows the grid's
            // rule.
            return ((IMethodsGenerator)this.GridNode).KeepUserParameters(methodDef);
        }

        #endregion IMethodsGenerator

        #region Auxiliary methods
        /// <summary>
        /// A grid is supported only when it has no GridSDT. A grid with one fails validation with
        /// BavGridWithoutNavigation.
        /// </summary>
        public static bool IsSupported(BaseGridNode grid)
        {
            return grid.GridSDT == null;
        }

        private String GenerateSwitchGridViewCode()
        {
            StringBuilder sb = new StringBuilder();
            // Builds the switch code from the grid's view-selector variable name and the
            // content-view options that grid offers, appending into a fresh builder.
            Grid.AddSwitchGridViewCode(this, Grid.ViewSelectorVariableName(this.GridNode.InternalName), Grid.GetAvailableContentViewOptions(this.GridNode), sb);
            return sb.ToString();
        }
        #endregion Auxiliary methods

        #region IGenerateObject

        public IEnumerable<IObjectGenerator> GetObjectGenerators()
        {
            // Yields exactly one generator, the cached one from BusinessAnalysisViewGenerator.
            yield return this.BusinessAnalysisViewGenerator;
        }
        #endregion IGenerateObject
    }
}
