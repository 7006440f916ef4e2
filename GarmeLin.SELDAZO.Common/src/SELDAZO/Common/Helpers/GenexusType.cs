/*
 * Finds two built-in domains of a knowledge base model by fixed GUIDs, returning either the domain
 * itself or its qualified name.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.SELDAZO.Common.Helpers
{
	public static class GenexusType
	{
		#region Domain

		/// <summary>
		/// The Domain.Get lookups key on these GUIDs, while the string constants are used only as
		/// fallback names when no domain is found.
		/// </summary>
		private static readonly Guid DomainUrlGuid = new Guid("b67b7a1b-60cd-4f53-8610-f94684abcdc7");
		private static readonly Guid DomainObjectNameGuid = new Guid("6c5d4d0f-883d-4d22-addd-6f46175f2f63");
		private const string DomainGeneXusUrl = "GeneXus.Url";
		private const string DomainGeneXusObjectName = "GeneXus.ObjectName";

		public static Domain DomainUrlObject(KBModel model) => Domain.Get(model, DomainUrlGuid);

		public static Domain DomainObjectNameObject(KBModel model) => Domain.Get(model, DomainObjectNameGuid);

		public static string DomainUrl(KBModel model) => DomainName(model, DomainUrlGuid, DomainGeneXusUrl);

		public static string DomainObjectName(KBModel model) => DomainName(model, DomainObjectNameGuid, DomainGeneXusObjectName);

		/// <summary>
		/// Returns the qualified name of the domain found under the GUID, or the fallback name when
		/// the model yields null for it, so names are produced even without a matching domain.
		/// </summary>
		private static string DomainName(KBModel model, Guid guid, string defaultName)
		{
			Domain d = Domain.Get(model, guid);
			if (d != null)
				return d.QualifiedName.ToString();

			return defaultName;
		}

		#endregion
	}
}
