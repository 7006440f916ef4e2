/*
 * Provides the sort options for a single attribute in ascending, descending or both directions.
 * The options are built on the first request and cached, so later calls return the same list
 * object. Each option's description is a format expression that combines a direction caption with
 * the attribute's title.
 */
using System.Collections.Generic;
using Artech.Genexus.Common.Objects;
using static Artech.Genexus.Common.Properties.ATT;
using Artech.Genexus.Common.Types;
using GarmeLin.SELDAZO.Common.ElementInterfaces;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Strings = LanviRa.Utils.Helpers.Strings;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract class CommonSimpleOrder : IOrderOptionProvider
	{
		/// <summary>
		/// Null until the first call of GecyviLorptions; after that it holds the cached options.
		/// </summary>
		private List<OrderOption> m_orderOptions;
		public abstract Attribute GetAttribute();
		public abstract Transaction BaseTrnObject { get; }
		public abstract string GetDirection();
		public abstract string GetAscendingCaption();
		public abstract string GetDescendingCaption();
		public abstract string GetDefaultDirection();

		public List<OrderOption> GecyviLorptions()
		{
			if (m_orderOptions == null)
			{
				m_orderOptions = new List<OrderOption>();

				// A direction that matches no case leaves an empty list cached. Example: Both with
				// default Descending yields [descending, ascending], so the descending option gets
				// index 0 within this provider.
				switch (GetDirection())
				{
					case DirectionValues.Both:
						// In case we have to give both possibilities first place the default order
						if (GetDefaultDirection() == DirectionValues.Ascending)
						{
							this.AddAscendingOrderToResult(m_orderOptions);
							this.AddDescendingOrderToResult(m_orderOptions);
						}
						else
						{
							this.AddDescendingOrderToResult(m_orderOptions);
							this.AddAscendingOrderToResult(m_orderOptions);
						}
						break;
					case DirectionValues.Ascending:
						this.AddAscendingOrderToResult(m_orderOptions);
						break;
					case DirectionValues.Descending:
						this.AddDescendingOrderToResult(m_orderOptions);
						break;
				}
			}		
			
			return m_orderOptions;
		}

		private void AddDescendingOrderToResult(List<OrderOption> result)
		{
			// Produces text like format("<caption>", <delimited title>); the caption goes between
			// the quotes unchanged.
			result.Add(new OrderOption("format(\"" + GetDescendingCaption() + "\", " + Strings.DelimitText(DynamicDescriptionResolver.GetAttributeTitleText(BaseTrnObject, GetAttribute(), false)) + ")", GetAttribute(), false));
		}

		private void AddAscendingOrderToResult(List<OrderOption> result)
		{
			result.Add(new OrderOption("format(\"" + GetAscendingCaption() + "\", " + Strings.DelimitText(DynamicDescriptionResolver.GetAttributeTitleText(BaseTrnObject, GetAttribute(), false)) + ")", GetAttribute(), true));
		}

		private static class DirectionValues
		{
			public const string Both = "Both";
			public const string Ascending = "Ascending";
			public const string Descending = "Descending";
		}
	}
}
