using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{

    /// <summary>
    /// Base implementation of <see cref="IMetadataTypesInfo"/>. 
    /// Use this class instead of <see cref="IMetadataTypesInfo"/>.
    /// </summary>
    public abstract class BaseMetadataTypesInfo : IMetadataTypesInfo
	{
		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public abstract IEnumerable<Type> GetNodesTypes();

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public abstract IEnumerable<Type> GetDesignerComponents();

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public abstract Type GetRootNode();

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public abstract Type GetSettingsNode();
	}

}
