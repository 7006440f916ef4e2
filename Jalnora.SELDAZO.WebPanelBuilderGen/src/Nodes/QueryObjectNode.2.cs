/*
 * Designer node that references a query object and sets how it is shown: title, code, icon, extra
 * conditions, collapsing and position. The node keeps no fields of its own. Each property reads
 * and writes through a singleton property definition into the node's Attributes store. The
 * IBusinessAnalysisQueryItem members expose these same values explicitly, and references are
 * turned into knowledge base objects against the model when they are read. Validation joins the
 * query and conditions checks with the base checks, and the node offers a single command to open
 * the query.
 */
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BusinessAnalysisView;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("QueryObject", true, "LanviRa.Resources.Icons, QueryViewer", typeof(Icons), InternalNameVisible = false,
		  CaptionProperties = "QueryObject")]
	public class QueryObjectNode : BaseDesignerNode, IBusinessAnalysisQueryItem, IGetCommands
	{
		public override string InternalCaption
		{
			get
			{
				// The caption is computed on every read from the referenced query and the model,
				// so it follows changes to either without being stored.
				return Helpers.GetQueryNodeDescription(QueryObject, Model);
			}
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;

			// The &= operator does not short-circuit, so the conditions check below still runs and
			// writes its messages even after this check has failed.
			isValid &= Validate.QueryObject(QueryObject, output, new FormDesignerPosition(this));
			isValid &= Validate.AdditionalConditions(AdditionalConditions, output, new FormDesignerPosition(this));
			
			// The single & makes the base validation run as well; the node is valid only when all
			// three checks pass.
			return base.InternalValidateData(output) & isValid;
		}

		/// <summary>
		/// Gives null when no query is referenced, because of ?., or when the referenced object is
		/// not a query object, because of the as cast.
		/// </summary>
		GXplorer.Common.Objects.QueryObject IBusinessAnalysisQueryItem.QueryObject { get { return QueryObject?.GetKBObject(Model) as GXplorer.Common.Objects.QueryObject; } }
		string IBusinessAnalysisQueryItem.AdditionalConditions { get { return AdditionalConditions; } }
		string IBusinessAnalysisQueryItem.Title { get { return Title; } }
		string IBusinessAnalysisQueryItem.Code { get { return Code; } }
		Genexus.Common.Objects.Image IBusinessAnalysisQueryItem.Icon { get { return IconKBObject; } }
		bool IBusinessAnalysisQueryItem.Collapsible { get { return Collapsible; } }
		bool IBusinessAnalysisQueryItem.StartCollapsed { get { return StartCollapsed; } }
		ComponentPosition IBusinessAnalysisQueryItem.ComponentPosition { get { return ComponentPosition; } }

		[NodePropertyDefinition(Definition = typeof(QueryObjectProperty))]
		public KBObjectReference QueryObject
		{
			get { return QueryObjectProperty.Instance.GetValue(Attributes); }
			set { QueryObjectProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(QueryAdditionalConditionsProperty))]
		public string AdditionalConditions
		{
			get
			{
				Code c = QueryAdditionalConditionsProperty.Instance.GetValue(Attributes);

                // The stored value is a Code wrapper; when none is stored the property yields null
                // rather than an empty string.
                return c == null ? null : c.StrCode;
			}
			// Every assignment wraps the string in a new Code object, including when the value is
			// null.
			set { QueryAdditionalConditionsProperty.Instance.SetValue(Attributes, new Code(value)); }
		}

		[NodePropertyDefinition(Definition = typeof(QueryCodeProperty))]
		public string Code
		{
			get { return QueryCodeProperty.Instance.GetValue(Attributes); }
			set { QueryCodeProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(QueryTitleProperty))]
		public string Title
		{
			get { return QueryTitleProperty.Instance.GetValue(Attributes); }
			set { QueryTitleProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(QueryIconProperty))]
		public KBObjectReference IconImage
		{
			get { return QueryIconProperty.Instance.GetValue(Attributes); }
			set { QueryIconProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(QueryCollapsibleProperty))]
		public bool Collapsible
		{
			get { return QueryCollapsibleProperty.Instance.GetValue(Attributes); }
			set { QueryCollapsibleProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(QueryStartCollapsedProperty))]
		public bool StartCollapsed
		{
			get { return QueryStartCollapsedProperty.Instance.GetValue(Attributes); }
			set { QueryStartCollapsedProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ComponentPositionProperty))]
		public ComponentPosition ComponentPosition
		{
			get { return ComponentPositionProperty.Instance.GetValue(Attributes); }
			set { ComponentPositionProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Resolved on every access; null when no icon is referenced or the referenced object is
		/// not an Image.
		/// </summary>
		public Genexus.Common.Objects.Image IconKBObject => IconImage?.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Image;

		/// <summary>
		/// Iterator method: each enumeration creates a new CommandOpenQueryObject, and that is the
		/// only command the node offers.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenQueryObject();
		}
	}
}
