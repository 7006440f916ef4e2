/*
 * Exposes security settings for a grid's report, read from properties of the grid's base
 * transaction. Each property looks the transaction up again, and when there is none, HasSecurity
 * is false and the names are null. The activity type is always List.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common.Report
{
	public class ReportSecurity : ISecurity
	{
		private readonly IGrid m_gridNode;

		public bool HasSecurity
		{
			get
			{
				if (m_gridNode.GetBaseTrn() == null)
					return false;
		
				return SecurityProperty.Instance.GetValue(m_gridNode.GetBaseTrn());
			}
		}

		public string EntityName
		{
			get
			{
				if (m_gridNode.GetBaseTrn() == null)
					return null;
		
				return EntitySecurityNameTrnProperty.Instance.GetValue(m_gridNode.GetBaseTrn());
			}
		}

		public string TransactionName
		{
			get
			{
				var trn = m_gridNode.GetBaseTrn();
				return trn?.Name;
			}
		}

		public StandardActivityType StandardActivityType
		{
			get
			{
				return StandardActivityType.List;
			}
		}

		public string UserActivity
		{
			get
			{
				if (m_gridNode.GetBaseTrn() == null)
					return null;

				return ListUserActivityProperty.Instance.GetValue(m_gridNode.GetBaseTrn()); 
			}
		}

		/// <summary>
		/// Supplied by the caller and not derived from the grid.
		/// </summary>
		public string ObjectName { get; }
		public ReportSecurity(IGrid gridNode, string objectName)
		{
			m_gridNode = gridNode;
			ObjectName = objectName;
		}
	}
}
