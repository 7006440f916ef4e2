using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
	/// <summary>
    /// Define an Icon for a Designer. The Icon image is a Resource provided by the Generator.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=true, Inherited = true), System.Diagnostics.DebuggerDisplay("InternalId={_internalId},ImageName={_ImageName}, ResourceType={_resource}")]
    public sealed partial class IconDefAttribute : Jalnora.Architecture.Common.Descriptors.BaseDescriptor
	{
		/// <summary>
		/// The identification assigned to this icon.
		/// </summary>
		public string InternalId
		{
			// Backing fields are declared in another part of this partial class.
			get { return _internalId; }
		}

		/// <summary>
		/// The resource file where the icon is stored.
		/// </summary>
		public string ImageName
		{
			get { return _imageName; }
		}
	}
}
