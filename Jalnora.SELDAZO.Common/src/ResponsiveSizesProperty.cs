/*
 * Abstract base for a responsiveSizes property of type ResponsiveSizes. Unlike the query
 * properties it exposes no Instance, so subclasses create the objects.
 */
using Artech.Genexus.Common.CustomTypes;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System.ComponentModel;


namespace Jalnora.SELDAZO.Common
{
	public abstract class ResponsiveSizesProperty : Property<ResponsiveSizes>
	{
		protected ResponsiveSizesProperty() : base("responsiveSizes", "Responsive sizes")
		{
			Description = "Change layout according to end user screen size.";
		}
	}
}
