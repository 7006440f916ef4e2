/*
 * Represents a business analysis view placed in a designer form or grid, and supplies the pieces
 * used to generate it. Its settings live in the node's Attributes and are read and written through
 * singleton property definitions. Validation requires at least one QueryObjectNode child and,
 * under a grid, a grid that supports this node. For generation, GetObjectGenerators hands out one
 * lazily created generator. The IGridElementContent members supply the names, image and code the
 * parent collection view needs to show this node as one of its alternate content views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

#pragma warning disable 1591

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef names are templates built from InternalName, so a node named Sales gets a
	/// container control Sales_Container. The SwitchToBAView method is produced by
	/// GenerateSwitchGridViewCode, which is tied to it by its BaseDesignerNodeMethodImplementer
	/// attribute.
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("BusinessAnalysisView", false, "BusinessAnalysisView", InternalNameVisible=false)]
	[ControlDef("WebComponent", ControlType_Enum.WithMetadata, ControlVisibilityType_Enum.NoEvent, "BusinessAnalysisView{InternalName}")]
	[ControlDef("CalendarUserControl", ControlType_Enum.WithMetadata, ControlVisibilityType_Enum.NoEvent, "{InternalName}")]
	[ControlDef("Container", ControlType_Enum.WithMetadata, ControlVisibilityType_Enum.NoEvent, "{InternalName}_Container")]
	[MethodDef("SwitchToBAView", MethodType_Enum.Override, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'")]		

	public class BusinessAnalysisViewNode : BaseDesignerNode, IMethodsGenerator, IBusinessAnalysisView, IGridElementContent, ISecurity, IGenerateObject
	{
		/// <summary>
		/// Cache behind the BusinessAnalysisViewGenerator property, so each node keeps a single
		/// generator.
		/// </summary>
		private BusinessAnalysisViewGenerator _businessAnalysisViewGenerator;

		/// <summary>
		/// Null when the parent is not a collection view, and GenerateSwitchGridViewCode
		/// dereferences it without a check.
		/// </summary>
		private ICollectionView CollectionView => Parent as ICollectionView;
		IForm IBusinessAnalysisView.Form => GetParentOfType<IForm>();

		BusinessAnalysisQueryUpdatePolicy IBusinessAnalysisView.UpdatePolicy => UpdatePolicy;
		/// <summary>
		/// Re-queried from the child nodes on each access; validation counts this sequence.
		/// </summary>
		public IEnumerable<IBusinessAnalysisQueryItem> QueryObjectItems => GetNodesByType<QueryObjectNode>();

		IEnumerable<string> IBusinessAnalysisView.AttributesParameters
		{
			get
			{
				// A new empty list on every call, so this view passes no attribute parameters.
				return new List<string>();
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
		/// Resolved from the control id declared by the WebComponent ControlDef; the as-cast gives
		/// null if the lookup returns something other than a string.
		/// </summary>
		public string WebComponentControlName => GetControlNameFromId("WebComponent") as string;

		/// <summary>
		/// Like the properties below, the value is kept in the node's Attributes through the
		/// definition's singleton rather than in a field.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(BAVUpdatePolicyProperty))]
		public BusinessAnalysisQueryUpdatePolicy UpdatePolicy
		{
			get
			{
				return BAVUpdatePolicyProperty.Instance.GetValue(Attributes);
			}
			set
			{
				BAVUpdatePolicyProperty.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(ResponsiveSizesProperty))]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return ResponsiveSizesProperty.Instance.GetValue(Attributes);
			}
			set
			{
				ResponsiveSizesProperty.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(SecurityProperty))]
		public bool HasSecurity
		{
			get
			{
				return SecurityProperty.Instance.GetValue(Attributes);
			}
			set
			{
				SecurityProperty.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(EntitySecurityNamePropertyBAV))]
		public string EntityName
		{
			get
			{
				return EntitySecurityNamePropertyBAV.Instance.GetValue(Attributes);
			}
			set
			{
				EntitySecurityNamePropertyBAV.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(TransactionNamePropertyBAV))]
		public string TransactionName
		{
			get
			{
				return TransactionNamePropertyBAV.Instance.GetValue(Attributes);
			}
			set
			{
				TransactionNamePropertyBAV.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(StandardActivityTypeProperty))]
		public StandardActivityType StandardActivityType
		{
			get
			{
				return StandardActivityTypeProperty.Instance.GetValue(Attributes);
			}
			set
			{
				StandardActivityTypeProperty.Instance.SetValue(Attributes, value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(ActivityNamePropertyBAV))]
		public string UserActivity
		{
			get
			{
				return ActivityNamePropertyBAV.Instance.GetValue(Attributes);
			}
			set
			{
				ActivityNamePropertyBAV.Instance.SetValue(Attributes, value);
			}
		}

		/// <summary>
		/// All checks run and add their errors to output, so one call reports every problem; the
		/// result is false if any check fails.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool ret = true;
			// Zero QueryObjectNode children adds the BavWithoutQueries error, naming this node.
			if (QueryObjectItems.Count() < 1)
			{
				output.Add(new LanviRa.Utils.OutputError(new LanviRa.Utils.Message(LanviRa.Resources.Messages.BavWithoutQueries, InternalName), new FormDesignerPosition(this)));
				ret = false;
			}

			// Applies only when the parent is a grid; any other parent skips this check.
			BaseGridNode gridNode = Parent as BaseGridNode;
			if (gridNode != null && !gridNode.SupportsBusinessAnalysisViewNode())
			{
				output.Add(new LanviRa.Utils.OutputError(new LanviRa.Utils.Message(LanviRa.Resources.Messages.BavGridWithoutNavigation, gridNode.InternalName), new FormDesignerPosition(this)));
				ret = false;
			}

			// Base validation runs even after earlier failures, and its result is combined with
			// the node's own checks.
			ret &= base.InternalValidateData(output);
			return ret;
		}

		StandardActivityType ISecurity.StandardActivityType => StandardActivityType;

		private bool GenerateStandardActionSecurity => false;

		bool IGridElementContent.HasSecurity => HasSecurity;

		/// <summary>
		/// The condition text comes from the shared Security helper, built from this node's
		/// security settings.
		/// </summary>
		string IGridElementContent.GetOnActiveViewSecurityCondition() => Security.CheckSecurityCode(this);

		string IGridElementContent.GetCode() => InternalName;

		Image IGridElementContent.GetButtonImage() => GlobalSettings.GetBusinessAnalysisViewImage(Model);

		/// <summary>
		/// Differs from GetContainerControlName below: a node named Sales gives
		/// Sales_BusinessAnalysisContainer here, while the public method resolves the Container
		/// control.
		/// </summary>
		string IGridElementContent.GetContainerControlName() => InternalName + "_BusinessAnalysisContainer";

		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView() => new List<string>();


		void IGridElementContent.AppendOnActiveViewCode(System.Text.StringBuilder sb)
		{
			BusinessAnalysisView.AddCreateBusinessAnalysisViewComponentCode(this, sb);
		}

		/// <summary>
		/// Returning null adds no generated parameters; KeepUserParameters returning false keeps no
		/// user-supplied ones.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		/// <summary>
		/// Returns null when the collection view has no alternate content views. Otherwise it
		/// returns switching code built from the view selector variable and the available view
		/// options.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("SwitchToBAView")]
		public string GenerateSwitchGridViewCode()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if (CollectionView.HasAlternateContentViews())
			{
				ICollectionViewExtensions.AddSwitchGridViewCode(this, CollectionView.ViewSelectorVariableName(), CollectionView.GetAvailableContentViewOptions(), sb);
				return sb.ToString();
			}
			return null;
		}

        /// <summary>
        /// Yields exactly one generator, the cached instance, so repeated enumeration does not
        /// create new ones.
        /// </summary>
        public IEnumerable<Jalnora.SELDAZO.Common.Interop.IObjectGenerator> GetObjectGenerators()
        {
            yield return BusinessAnalysisViewGenerator;
        }

        public BusinessAnalysisViewGenerator BusinessAnalysisViewGenerator
        {
            get
            {
                // Created on first access and reused afterwards.
                if (_businessAnalysisViewGenerator == null)
                {
                    _businessAnalysisViewGenerator = new BusinessAnalysisViewGenerator(this);
                }
                return _businessAnalysisViewGenerator;
            }
        }

        /// <summary>
        /// Null when the parent does not implement IFilterContext.
        /// </summary>
        public IFilterContext GetFilterContext()
        {
            return Parent as IFilterContext;
        }

        public string GetContainerControlName()
        {
            return GetControlNameFromId("Container") as string;
        }

        public string GetAbstractWebForm()
        {
            // Builds the form markup as a single web component, using the WebComponent control's
            // resolved name.
            return Jalnora.Genexus.Common.Helpers.WebLayout.WebComponent(this.GetControlNameFromId("WebComponent") as string, null);
        }

        /// <summary>
        /// Also exposed as IBusinessAnalysisView.GeneratedObjectName.
        /// </summary>
        public string ObjectName
        {
            get
            {
                return BAVObjectNameProperty.Instance.GetValue(Attributes);
            }
            set
            {
                BAVObjectNameProperty.Instance.SetValue(Attributes, value);
            }
        }

        /// <summary>
        /// The as-cast gives null when the node's model is not this KBModel type.
        /// </summary>
        Jalnora.Architecture.Common.Objects.KBModel IBusinessAnalysisView.Model => Model as Jalnora.Architecture.Common.Objects.KBModel;
    }
}
