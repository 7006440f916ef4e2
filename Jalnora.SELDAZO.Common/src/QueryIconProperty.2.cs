/*
 * Declares an object-reference property that accepts image objects and may be left empty; the
 * static constructor creates the shared instance exposed through Instance and PropertyDefinition.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using System.Runtime.CompilerServices;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public partial class QueryIconProperty : KBObjectReferenceProperty
	{
		public static QueryIconProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ng; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static QueryIconProperty()
		{
			ng = new QueryIconProperty();
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Instance.Definition; }
		}

		private QueryIconProperty()
			:base()
		{
			// Limits selectable references to the two image object types, and AllowNone lets the
			// property hold no image at all.
			ObjectTypes = new System.Guid[] { ObjectGxImage.TypeGuid, ObjectImage.TypeGuid };
			ReferenceAttribute.AllowNone = true;
		}
	}
}
