/*
 * Copies settings from the old instance file's XML root onto the transaction obtained from a newly
 * converted instance. A BusinessEntity element supplies one string property, an ActivityNaming
 * element supplies five user-activity properties, and entries in _autoLinkTransactionAttribute set
 * per-attribute link properties. Each step runs only when its input is present and ends by passing
 * what it changed to jEnfsSFNrqkSJ0I0TSU with true.
 */
using System.Collections.Generic;
using System.Xml;

using Artech.Genexus.Common.Objects;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;

using LanviRa.Utils;

using Artech.Common.Properties;

using System.Runtime.CompilerServices;


namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void  PostConvertInstance(PatternInstance instance, OldInstanceFile oldInstanceFile)
		{
			Transaction mainTransaction = (zn4yEXF5mKcXJyegdea( instance)) as Transaction;
			XmlNode instanceNode = oldInstanceFile.Document.DocumentElement;

			XmlNode businessEntityNode = instanceNode.SelectSingleNode( "BusinessEntity");
			if (businessEntityNode != null)
			{
				string businessEntityName = businessEntityNode.Attributes["name"].Value;
				// An empty name skips both the property set and the follow-up call; for example,
				// name="" changes nothing.
				if (!string.IsNullOrEmpty( businessEntityName))
				{
					((Property<string>)YONHwDFGLoDvN01aQyI()).SetValue( (IPropertyBag)mainTransaction, businessEntityName);
					jEnfsSFNrqkSJ0I0TSU( mainTransaction, true);
				}
			}

			XmlNode userActivityNode = instanceNode.SelectSingleNode( "ActivityNaming");
			if (userActivityNode != null)
			{
				// All five properties are written whenever ActivityNaming exists. A missing
				// attribute, such as no "delete", sets that property to an empty string instead of
				// keeping its old value.
				SetPropertyValue( mainTransaction, InsertUserActivityProperty.Instance.Name, userActivityNode.Attributes["insert"]);
				SetPropertyValue( mainTransaction, UpdateUserActivityProperty.Instance.Name, userActivityNode.Attributes["update"]);
				SetPropertyValue( mainTransaction, DeleteUserActivityProperty.Instance.Name, userActivityNode.Attributes["delete"]);
				SetPropertyValue( mainTransaction, DisplayUserActivityProperty.Instance.Name, userActivityNode.Attributes["display"]);
				SetPropertyValue( mainTransaction, ListUserActivityProperty.Instance.Name, userActivityNode.Attributes["list"]);
				jEnfsSFNrqkSJ0I0TSU( mainTransaction, true);
			}

			if (KC8OOfF1cj2LtlixQn8( _autoLinkTransactionAttribute) > 0)
			{
				IEnumerator<AutoLinkTransactionAttribute> enumerator = _autoLinkTransactionAttribute.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						AutoLinkTransactionAttribute par = enumerator.Current;
						// Each entry writes AutoLink, LinkTo and LinkToParameters on the
						// transaction attribute identified by the string from rDGlvSFA3VNE0nPvYaH.
						SetPropertyInTransactionAttribute( mainTransaction, (string)rDGlvSFA3VNE0nPvYaH( par), "AutoLink", zeZ0elFnJ5xBttjDlv1( par));
						SetPropertyInTransactionAttribute( mainTransaction, (string)rDGlvSFA3VNE0nPvYaH( par), "LinkTo", YW0TfqFQ1q0FPyemrXB( par));
						SetPropertyInTransactionAttribute( mainTransaction, (string)rDGlvSFA3VNE0nPvYaH( par), "LinkToParameters", XSbHcZF8uox1irkndru( par));
					}
				}
				finally
				{
					// Disposing in finally releases the enumerator even if a property set throws
					// partway through the loop.
					if (enumerator != null) enumerator.Dispose();
				}
				// The structure holding the changed attributes is passed first, then the
				// transaction itself.
				jEnfsSFNrqkSJ0I0TSU( mainTransaction.Structure, true);
				jEnfsSFNrqkSJ0I0TSU( mainTransaction, true);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetPropertyValue( Transaction mainTransaction, string protertyName, XmlAttribute nodeAttribute)
		{
			// A null attribute maps to string.Empty, so callers can pass an indexer result for an
			// attribute the element lacks.
			if (nodeAttribute != null)
			{
				mainTransaction.SetPropertyValue( protertyName, nodeAttribute.Value);
			}
			else
			{
				mainTransaction.SetPropertyValue( protertyName, string.Empty);
			}
		}
	}
}
