/*
 * Defines a designer node for a business analysis view that holds query object children and
 * produces a separate generated object. Its settings live in the node's Attributes and are read
 * and written through singleton property definitions. The node exposes those settings to its
 * generator through IBusinessAnalysisView. As grid content, it supplies control names, a security
 * check and the code that creates the view component when the view becomes active, while
 * GenerateSwitchGridViewCode fills the SwitchToBAView event. Validation requires at least one
 * query child and, under a grid, a grid that supports this node.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;
using LanviRa.Utils;
using Messages = LanviRa.Resources.Messages;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using StandardActivityType = Jalnora.SELDAZO.Common.StandardActivityType;
using StandardActivityTypeProperty = Jalnora.SELDAZO.Common.StandardActivityTypeProperty;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each control name template contains the {InternalName} placeholder, and the first argument
	/// of each ControlDef matches a constant in ControlIds, which is what GetControlNameFromId is
	/// given.
	/// </summary>
	[NodeDefinition("BusinessAnalysisView", false, "BusinessAnalysisView", InternalNameVisible = false)]
	[ChildDefinition(typeof(QueryObjectNode), true, true)]
	[MethodDef("SwitchToBAView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("WebComponent", ControlType_Enum.Other, ControlVisibilityType_Enum.Private, "BusinessAnalysisView{InternalName}", true)]
	[ControlDef("CalendarUserControl", ControlType_Enum.Other, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[ControlDef("Container", ControlType_Enum.Other, ControlVisibilityType_Enum.Private, "{InternalName}_Container", true)]
	public class BusinessAnalysisViewNode : BaseDesignerNode, IMethodsGenerator, IBusinessAnalysisView, IGridElementContent, ISecurity, IGenerateObject
	{
		public static class ControlIds
		{
			public const string Container = "Container";
			public const string CalendarUserControl = "CalendarUserControl";
			public const string WebComponent = "WebComponent";
		}

		/// <summary>
		/// Backing field for BusinessAnalysisViewGenerator; it stays null until that property is
		/// first read.
		/// </summary>
		BusinessAnalysisViewGenerator _businessAnalysisViewGenerator;

		public BusinessAnalysisViewNode(BaseDesignerNode parentNode, FormDesignerPart formDesignerPart) : base(parentNode, formDesignerPart)
		{
		}

		/// <summary>
		/// This is a cast without a check, so reading it throws InvalidCastException when the
		/// parent does not implement ICollectionView; GenerateSwitchGridViewCode relies on it.
		/// </summary>
		private ICollectionView CollectionView
		{
			get { return (ICollectionView)Parent; }
		}

		#region IBusinessAnalysisView Members

		IForm IBusinessAnalysisView.Form
		{
			get { return GetParentOfType<IForm>(this); }
		}

		BusinessAnalysisQueryUpdatePolicy IBusinessAnalysisView.UpdatePolicy { get { return UpdatePolicy; } }

		public IEnumerable<IBusinessAnalysisQueryItem> QueryObjectItems
		{
			get { return this.GetNodesByType<QueryObjectNode>(); }
		}

		/// <summary>
		/// Always empty, because the iterator ends at once, so no attribute parameters are passed.
		/// </summary>
		IEnumerable<string> IBusinessAnalysisView.AttributesParameters
		{
			get { yield break; }
		}

		string IBusinessAnalysisView.GeneratedObjectName
		{
			get { return ObjectName; }
		}

		public string WebComponentControlName
		{
			get { return GetControlNameFromId(ControlIds.WebComponent); }
		}

		/// <summary>
		/// The generator is created on first read and then reused, so every read, including the one
		/// in GetObjectGenerators, returns the same instance for this node.
		/// </summary>
		public BusinessAnalysisViewGenerator BusinessAnalysisViewGenerator
		{
			get
			{
				if (_businessAnalysisViewGenerator == null)
					_businessAnalysisViewGenerator = new BusinessAnalysisViewGenerator(this);
				return _businessAnalysisViewGenerator;
			}
		}

		/// <summary>
		/// Each property below stores its value in Attributes through the Instance of the
		/// definition type named in its NodePropertyDefinition.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(BAVObjectNameProperty))]
		public string ObjectName
		{
			get { return BAVObjectNameProperty.Instance.GetValue(Attributes); }
			set { BAVObjectNameProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(BAVUpdatePolicyProperty))]
		public BusinessAnalysisQueryUpdatePolicy UpdatePolicy
		{
			get { return BAVUpdatePolicyProperty.Instance.GetValue(Attributes); }
			set { BAVUpdatePolicyProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ResponsiveSizesProperty))]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return ResponsiveSizesProperty.Instance.GetValue(Attributes); }
			set { ResponsiveSizesProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(SecurityProperty))]
		public bool HasSecurity
		{
			get { return SecurityProperty.Instance.GetValue(Attributes); }
			set { SecurityProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(EntitySecurityNamePropertyBAV))]
		public string EntityName
		{
			get { return EntitySecurityNamePropertyBAV.Instance.GetValue(Attributes); }
			set { EntitySecurityNamePropertyBAV.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(TransactionNamePropertyBAV))]
		public string TransactionName
		{
			get { return TransactionNamePropertyBAV.Instance.GetValue(Attributes); }
			set { TransactionNamePropertyBAV.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(StandardActivityTypeProperty))]
		public StandardActivityType StandardActivityType
		{
			get { return StandardActivityTypeProperty.Instance.GetValue(Attributes); }
			set { StandardActivityTypeProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ActivityNamePropertyBAV))]
		public string UserActivity
		{
			get { return ActivityNamePropertyBAV.Instance.GetValue(Attributes); }
			set { ActivityNamePropertyBAV.Instance.SetValue(Attributes, value); }
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			bool valid = true;

			// Count() walks every QueryObjectNode child. With none, an error naming this node is
			// added, but checking goes on so the grid check can report too.
			if (QueryObjectItems.Count() < 1)
			{
				output.Add(new LanviRa.Utils.OutputError(new LanviRa.Utils.Message(Messages.BavWithoutQueries, InternalName), new FormDesignerPosition(this)));
				valid = false;
			}

			// This check runs only when the parent is a BaseGridNode; under any other parent the
			// as-cast gives null and the check is skipped.
			BaseGridNode parentGrid = Parent as BaseGridNode;
			if (parentGrid != null && !parentGrid.SupportsBusinessAnalysisViewNode())
			{
				output.Add(new LanviRa.Utils.OutputError(new LanviRa.Utils.Message(Messages.BavGridWithoutNavigation, parentGrid.InternalName), new FormDesignerPosition(this)));
				valid = false;
			}

			// The base call sits to the left of && so that it always runs and adds its messages,
			// even when an error above has already set valid to false.
			valid = base.InternalValidateData(output) && valid;

			return valid;
		}
		#endregion

		#region IGridElementContent Members

		StandardActivityType ISecurity.StandardActivityType { get { return StandardActivityType; } }
		bool GenerateStandardActionSecurity { get { return false; } }
		bool IGridElementContent.HasSecurity { get { return HasSecurity; } }

		string IGridElementContent.GetOnActiveViewSecurityCondition()
		{
			return Security.CheckSecurityCode(this);
		}

		string IGridElementContent.GetCode()
		{
			return InternalName;
		}

		Image IGridElementContent.GetButtonImage()
		{
			return GlobalSettings.GetBusinessAnalysisViewImage(Model);
		}

		string IGridElementContent.GetContainerControlName()
		{
			// This differs from the public GetContainerControlName, which looks up the Container
			// control; for the internal name Orders, this method returns
			// Orders_BusinessAnalysisContainer.
			return InternalName + "_BusinessAnalysisContainer";
		}

		IEnumerable<string> IGridElementContent.GetControlsRelatedToGridView()
		{
			return Enumerable.Empty<string>();
		}

		void IGridElementContent.AppendOnActiveViewCode(StringBuilder sb)
		{
			BusinessAnalysisView.AddCreateBusinessAnalysisViewComponentCode(this, sb);
		}
		#endregion

		/// <summary>
		/// Both answers are the same for every method: parameters are null here and false below.
		/// </summary>
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		[BaseDesignerNodeMethodImplementer("SwitchToBAView")]
		public string GenerateSwitchGridViewCode()
		{
			// Without alternate content views, the event gets no body (null); otherwise the switch
			// code is built from the collection's view selector variable and its available content
			// view options.
			if (!CollectionView.HasAlternateContentViews()) return null;
			var sb = new StringBuilder();
			ICollectionViewExtensions.AddSwitchGridViewCode(this, CollectionView.ViewSelectorVariableName(), CollectionView.GetAvailableContentViewOptions(), sb);
			return sb.ToString();
		}

		/// <summary>
		/// Yields exactly one generator, the cached instance.
		/// </summary>
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			yield return BusinessAnalysisViewGenerator;
		}

		/// <summary>
		/// Returns null when the parent does not implement IFilterContext.
		/// </summary>
		public IFilterContext GetFilterContext()
		{
			return Parent as IFilterContext;
		}

		public string GetContainerControlName()
		{
			return GetControlNameFromId(ControlIds.Container);
		}

		/// <summary>
		/// The layout holds one web component, named by the WebComponent control id, with null as
		/// its second argument.
		/// </summary>
		public string GetAbstractWebForm()
		{
			return WebLayout.WebComponent(GetControlNameFromId(ControlIds.WebComponent), null);
		}

		KBModel IBusinessAnalysisView.Model { get { return Model; } }
	}
}
