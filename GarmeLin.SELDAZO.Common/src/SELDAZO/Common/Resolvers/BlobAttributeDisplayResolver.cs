/*
 * Shows a property only for BLOB attributes and gives it the fixed default "Link". It lists
 * "attribute" as its one dependency, which is the property IsVisible reads.
 */
using System;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Artech.Common.Collections;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Entities;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Events;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common;
using System.ComponentModel.Design;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
	internal class BlobAttributeDisplayResolver : IVisibleResolver, IDefaultResolver
	{
		#region IResolver Members

		public string[] GetDependencies()
		{
			return new string[] { "attribute" };
		}

		#endregion
		#region IVisibleResolver Members

		public bool IsVisible(IPropertyBag properties)
		{
			// A missing attribute hides the property, as does any attribute type other than BLOB.
			Artech.Genexus.Common.Objects.Attribute att = properties.GetPropertyValue<Artech.Genexus.Common.Objects.Attribute>("attribute");

			return (att != null && att.Type == eDBType.BLOB);
		}

		#endregion

		#region IDefaultResolver Members

		/// <summary>
		/// The default is the same whatever the attribute is, and success is always reported.
		/// </summary>
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = "Link";
			return true;
		}

		#endregion
	}
}
