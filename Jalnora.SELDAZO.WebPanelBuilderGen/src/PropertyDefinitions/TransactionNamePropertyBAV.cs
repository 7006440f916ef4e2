/*
 * Exposes a single instance of the shared transaction-name property, with its default value set to
 * an empty string in place of whatever the base class sets.
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Artech.Genexus.Common.Resolvers;
using Artech.Architecture.Common.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class TransactionNamePropertyBAV : Jalnora.SELDAZO.Common.PropertyDefinitions.TransactionNamePropertyBase
	{
		#region Private Constructor

		/// <summary>
		/// Private, so Instance is the only object of this type.
		/// </summary>
		private TransactionNamePropertyBAV()
		{
			this.DefaultValue = string.Empty;
		}

		#endregion

		public static readonly TransactionNamePropertyBAV Instance = new TransactionNamePropertyBAV();
	}
}
