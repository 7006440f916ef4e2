/*
 * A designer node that sits under a grid and stands for a business-analysis view, one of the
 * grid's alternate content views. Its settings live in its own Attributes and are read and written
 * through property singletons. It reaches the grid, the grid's filters and the root web form by
 * casting designer elements, so the GridNode cast throws when Parent is another type. Validation
 * requires at least one query child and a grid without an SDT. Generation asks it for the
 * switch-view method code, the on-active-view creation code, security checks and one reused
 * generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.UI;
using Artech.Common.UI.Controls;
using Artech.Common.UI.Controls.Errors;
using Artech.Common.UI.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using System.Text;
using System.Collections;
using Jalnora.SELDAZO.Common.Markup;
using Artech.Management.ObjectDesigner.Clientes.UDMClientFramework;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.BaseContracts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Configuration.MethodConfiguration.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

	/// <exclude />
	[NodeDefinition("BusinessAnalysisView", false, "LanviRa.Resources.Icons, BusinessAnalysisView", typeof(Icons), InternalNameVisible = false)]
	[MethodDef("SwitchToBAView", MethodType_Enum.Action, MethodVisibilityType_Enum.AsScopedFormDesigner, '\'' + "ToggleContentView_{InternalName}" + '\'', true)]
	public class BusinessAnalysisViewNode : BaseDesignerNode, IMethodsGenerator, IBusinessAnalysisView, IGridElementContent, ISecurity, IGenerateObject
	{
		/// <summary>
		/// Reads the model through the designer part; the cast throws if the part is not a
		/// KBObjectPart.
		/// </summary>
		private Jalnora.Architecture.Common.Objects.KBModel model
		{
			get
			{
				return ((KBObjectPart)base.FormDesignerPart).Model;
			}
		}

		/// <summary>
		/// The root element is cast to WebFormNode; AutomaticRefresh asks it whether the form
		/// refreshes automatically.
		/// </summary>
		private WebFormNode RootNode
		{
			get
			{
				return (WebFormNode)base.FormDesignerPart.RootElement;
			}
		}

		/// <summary>
		/// Every grid-related member goes through this cast of Parent, so the node must be placed
		/// directly under a GridNode.
		/// </summary>
		private GridNode GridNode
		{
			get
			{
				return (GridNode)base.Parent;
			}
		}

		private FiltersNode FiltersNode
		{
			get
			{
				return this.GridNode.GetChildByType<FiltersNode>();
			}
		}

		/// <summary>
		/// Checks FiltersNode for null first, so a grid without a filters child yields null here
		/// instead of throwing.
		/// </summary>
		private AdvancedFilters AdvancedFiltersNode
		{
			get
			{
				if (this.FiltersNode == null)
				{
					return null;
				}
				return this.FiltersNode.GetChildByType<AdvancedFilters>();
			}
		}

		/// <summary>
		/// Reports every problem found instead of stopping at the first, so the designer can show
		/// all the errors together.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;
			// Count() walks all QueryObjectNode children just to test that there is at least one.
			if (QueryObjectItems.Count() < 1)
			{
				output.Add(new LanviRa.Utils.OutputError(new LanviRa.Utils.Message(Messages.BavWithoutQueries, InternalName), new IPosition[] { new FormDesignerPosition(this) }));
				isValid = false;
			}
			if (!IsSupported(this.GridNode))
			{
				output.Add(new LanviRa.Utils.OutputError(new LanviRa.Utils.Message(Messages.BavGridWithoutNavigation, GridNode.InternalName), new IPosition[] { new FormDesignerPosition(GridNode) }));
				isValid = false;
			}
			// The non-short-circuit & makes base validation run even after a failure here, so its
			// messages are added too. For example, no queries and a supported grid with base true
			// give false with one error.
			isValid = base.InternalValidateData(output) & isValid;
			return isValid;
		}

		IGrid IBusinessAnalysisView.Grid
		{
			get
			{
				return this.GridNode;
			}
		}

		BusinessAnalysisQueryUpdatePolicy IBusinessAnalysisView.UpdatePolicy
		{
			get
			{
				return UpdatePolicy;
			}
		}

		public bool AutomaticRefresh
		{
			get
			{
				return this.RootNode.HasAutomaticRefresh();
			}
		}

		public string GridInternalName
		{
			get
			{
				return this.GridNode.InternalName;
			}
		}

		string ISecurity.StandardActivityType
		{
			get
			{
				return this.StandardActivityType.ToString();
			}
		}

		/// <summary>
		/// Constant false: standard action security is never generated for this node.
		/// </summary>
		private bool GenerateStandardActionSecurity
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Security is needed when any of entity, transaction or user activity is set. Otherwise it
		/// depends only on the activity type: all three empty with type Standard gives false.
		/// </summary>
		bool IGridElementContent.HasSecurity()
		{
			if (!string.IsNullOrEmpty(this.EntityName) || !string.IsNullOrEmpty(this.TransactionName) || !string.IsNullOrEmpty(this.UserActivity))
			{
				return true;
			}
			return this.StandardActivityType != StandardActivityType.Standard;
		}

		string IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return Security.CheckSecurityCode(this);
		}

		/// <summary>
		/// QueryObjectNode children found by GetNodesByType; validation fails when this is empty.
		/// </summary>
		public IEnumerable<IBusinessAnalysisQueryItem> QueryObjectItems
		{
			get
			{
				return base.GetNodesByType<QueryObjectNode>();
			}
		}

		string IGridElementContent.GetCode()
		{
			return this.InternalName;
		}

		Jalnora.Genexus.Common.Objects.Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GetBusinessAnalysisViewImage(base.Model);
		}

		/// <summary>
		/// For InternalName "Bav1" this gives "Bav1_BusinessAnalysisContainer", the table that
		/// holds the view's content.
		/// </summary>
		string IGridElementContent.GetContainerTableName()
		{
			return this.InternalName + "_BusinessAnalysisContainer";
		}

		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Looks up the grid's variable for the generic search field id and hands it to the shared
		/// builder, which appends the component creation code to sb.
		/// </summary>
		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
			string gridVariableName = this.GridNode.GetVariableNameFromId("LanviRaGenericSearchField");
			BusinessAnalysisView.AddCreateBusinessAnalysisViewComponentCode(this, gridVariableName, sb);
		}

		/// <summary>
		/// An empty sequence: this view passes no attribute parameters.
		/// </summary>
		IEnumerable<string> IBusinessAnalysisView.AttributesParameters
		{
			get
			{
				yield break;
			}
		}

		string IBusinessAnalysisView.GeneratedObjectName
		{
			get
			{
				return ObjectName;
			}
		}

		/// <summary>
		/// Handles only the SwitchToBAView id declared in the MethodDef attribute. It returns code
		/// only when the grid has alternate content views to switch between, and null in every
		/// other case.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			if (method.InternalId == "SwitchToBAView")
			{
				if (this.GridNode.HasAlternateContentViews())
				{
					return this.GenerateSwitchGridViewCode();
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// Parameters and user-parameter handling both come from the grid, so the generated
		/// method's signature matches the grid's.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return this.GridNode.GetMethodParameters(method);
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return this.GridNode.KeepUserParameters(method);
		}

		/// <summary>
		/// A grid bound to an SDT is not supported; only grids whose GridSDT is null qualify.
		/// </summary>
		public static bool IsSupported(BaseGridNode grid)
		{
			return grid.GridSDT == null;
		}

		/// <summary>
		/// The selector variable name is derived from the grid's internal name, and the options are
		/// the grid's available content views.
		/// </summary>
		private string GenerateSwitchGridViewCode()
		{
			StringBuilder codeBuilder = new StringBuilder();

			IGridExtensions.AddSwitchGridViewCode(this, IGridExtensions.ViewSelectorVariableName(GridInternalName), GridNode.GetAvailableContentViewOptions(), codeBuilder);
			return codeBuilder.ToString();
		}

		/// <summary>
		/// Yields the single generator from the property below, so repeated calls return the same
		/// instance.
		/// </summary>
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			yield return this.BusinessAnalysisViewGenerator;
		}

		BusinessAnalysisViewGenerator _businessAnalysisViewGenerator;

		/// <summary>
		/// Created on first access with this node as its source, then reused.
		/// </summary>
		public BusinessAnalysisViewGenerator BusinessAnalysisViewGenerator
		{
			get
			{
				if (_businessAnalysisViewGenerator == null)
				{
					_businessAnalysisViewGenerator = new BusinessAnalysisViewGenerator(this);
				}
				return _businessAnalysisViewGenerator;
			}
		}

		Jalnora.Architecture.Common.Objects.KBModel IBusinessAnalysisView.Model => Model;

		/// <summary>
		/// For InternalName "Bav1" the control is named "BusinessAnalysisViewBav1".
		/// </summary>
		public string WebComponentControlName => "BusinessAnalysisView" + InternalName;

		#region Script
		/// <summary>
		/// Stored in the node's Attributes and returned as GeneratedObjectName through
		/// IBusinessAnalysisView.
		/// </summary>
		public string ObjectName
		{
			get
			{
				return BAVObjectNameProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				BAVObjectNameProperty.Instance.SetValue(this.Attributes, value);
			}
		}

		/// <summary>
		/// Also returned through IBusinessAnalysisView.UpdatePolicy.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(BAVUpdatePolicyProperty))]
		public BusinessAnalysisQueryUpdatePolicy UpdatePolicy
		{
			get
			{
				return BAVUpdatePolicyProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				BAVUpdatePolicyProperty.Instance.SetValue(this.Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(ResponsiveSizesProperty))]
		public ResponsiveSizes ResponsiveSizes
		{ 
			get
			{
				return ResponsiveSizesProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				ResponsiveSizesProperty.Instance.SetValue(this.Attributes, value);
			}
		}

		/// <summary>
		/// EntityName, TransactionName, StandardActivityType and UserActivity are the inputs
		/// HasSecurity and the security check code read.
		/// </summary>
		[NodePropertyDefinition(Definition=typeof(Jalnora.SELDAZO.Common.EntityNameProperty))]
		public string EntityName
		{
			get { return Jalnora.SELDAZO.Common.EntityNameProperty.Instance.GetValue(this.Attributes); }
			set { Jalnora.SELDAZO.Common.EntityNameProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition=typeof(Jalnora.SELDAZO.Common.TransactioNameProperty))]
		public string TransactionName
		{
			get { return Jalnora.SELDAZO.Common.TransactioNameProperty.Instance.GetValue(this.Attributes); }
			set { Jalnora.SELDAZO.Common.TransactioNameProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition=typeof(Jalnora.SELDAZO.Common.StandardActivityTypeProperty))]
		public Jalnora.SELDAZO.Common.StandardActivityType StandardActivityType
		{
			get { return Jalnora.SELDAZO.Common.StandardActivityTypeProperty.Instance.GetValue(this.Attributes); }
			set { Jalnora.SELDAZO.Common.StandardActivityTypeProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition=typeof(Jalnora.SELDAZO.Common.UserActivityProperty))]
		public string UserActivity
		{
			get { return Jalnora.SELDAZO.Common.UserActivityProperty.Instance.GetValue(this.Attributes); }
			set { Jalnora.SELDAZO.Common.UserActivityProperty.Instance.SetValue(this.Attributes, value); }
		}
		#endregion

	}
}
