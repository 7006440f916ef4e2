/*
 * Supplies the dependency list for a default resolver of an entity security name: the constructor
 * stores the property names Transaction, Entity and Model, and GetDependencies returns that array.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.SELDAZOCommonProperties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common
{
	partial class EntitySecurityNameDefaultResolver : IDefaultResolver
	{
		private readonly object _dependencies;

		public string[] GetDependencies()
		{
			return (string[])_dependencies;
		}

		public EntitySecurityNameDefaultResolver()
		{
			_dependencies = new string[] { "Transaction", "Entity", "Model" };
		}
	}
}
