/*
 * Declares a required object-reference property restricted to ObjectSD objects; the code and title
 * properties read it to derive their defaults.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using System.Runtime.CompilerServices;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public partial class QueryObjectProperty : KBObjectReferenceProperty
	{
		public static QueryObjectProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return nk; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static QueryObjectProperty()
		{
			nk = new QueryObjectProperty();
		}

		private QueryObjectProperty()
			:base()
		{
			ObjectTypes = new System.Guid[] { ObjectSD.TypeGuid };
			// A reference must be set and must resolve to an existing object.
			ReferenceAttribute.AllowNone = false;
			ReferenceAttribute.AllowMissingObject = false;
		}
	}
}
