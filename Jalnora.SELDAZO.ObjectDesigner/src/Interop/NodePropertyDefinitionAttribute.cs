using System;
namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class NodePropertyDefinitionAttribute : Attribute
	{
        bool _NotNull;
        /// <summary>
        /// Node definition
        /// </summary>
        public NodePropertyDefinitionAttribute()
		{
			
		}

		/// <summary>
		/// Delimited list of values to resolve valid values
		/// </summary>
		public string Values {get; set;}

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public Type Editor {get; set;}

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public UniqueKeyTypeEnum UniqueKeyType { get; set; }

        /// <summary>
        /// strawman:no_doc
        /// </summary>
        public bool NotNull
		{
            // Any unique key type other than NoKey forces NotNull true, whatever value was set.
            get { return UniqueKeyType != UniqueKeyTypeEnum.NoKey || _NotNull; }
            set { _NotNull = value; }
		}

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public Type ValidResolverType { get; set; }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public Type DefaultResolverType { get; set; }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public bool PersistValueUsedInGenerator { get; set; }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public Type Definition { get; set; }
	}
}
