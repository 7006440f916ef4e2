using System;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Artech.Common.Collections;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Types.Resolver;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Events;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Parts;
using Artech.Common.Collections.Extensions;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WorkWithPlus;
using Artech.Architecture.Language.Parsing;
using Artech.Genexus.Common.Objects;
using GX;
using Artech.Genexus.Common.CoreServices.Indexing;
using Artech.Common;
using Jalnora.SELDAZO.Common.CoreServices.Upgrade;
using Artech.Genexus.Common.Packages.Reorganization;
using Jalnora.SELDAZO.Common.Services;
using Artech.Architecture.Common.Utilities;
using Artech.Genexus.Common.Packages.ManageLinks;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Interfaces;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.TypeHandlers;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Common.Extensions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Controls;
using System.ComponentModel.Design;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Xml;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.TypeHandlers.Properties;
using Artech.Udm.Framework.Expressions;
using Jalnora.SELDAZO.Common.Codegenerator;
using Jalnora.SELDAZO.Common.Objects.Reorganization;
using LanviRa.Utils.PropertiesDefinition.LayoutObject;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
	/// <summary>
	/// Applies only to attributes of BLOB type. For those the setting shows and defaults to "Link".
	/// Any other type, or no attribute at all, hides it.
	/// </summary>
	internal class BlobAttributeDisplayResolver : IVisibleResolver, IDefaultResolver
	{
		#region IResolver Members

		public string[] GetDependencies()
		{
			// Visibility depends on the attribute, so it is recomputed whenever "attribute"
			// changes.
			return new string[] { "attribute" };
		}

		#endregion
		#region IVisibleResolver Members

		public bool IsVisible(IPropertyBag properties)
		{
			Jalnora.Genexus.Common.Objects.Attribute att = properties.GetPropertyValue<Jalnora.Genexus.Common.Objects.Attribute>("attribute");

			return (att != null && att.Type == eDBType.BLOB);
		}

		#endregion

		#region IDefaultResolver Members

		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			// A constant default that does not depend on the attribute, so it is always supplied.
			value = "Link";
			return true;
		}

		#endregion
	}
}
