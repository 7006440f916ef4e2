using System;
using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	/// <summary>
	/// This attribute is used to specify the image that shows a tree node of the this type, using the KBDGenerator
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
	[AttributeUsage(AttributeTargets.Class,AllowMultiple=true,Inherited=true)]
	public sealed partial class IconDefAttribute : BaseDescriptor
	{
		/// <summary>
		/// Id to search using the KBDGenerator
		/// </summary>
		public string InternalId { get { return _internalId;} }

		/// <summary>
		/// A class may carry several of these attributes, since multiple uses are allowed, and
		/// subclasses inherit them. Each one pairs an InternalId with the image name returned here.
		/// </summary>
		public string ImageName { get { return _imageName;}}
	}
}
