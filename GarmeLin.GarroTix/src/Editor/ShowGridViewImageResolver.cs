/*
 * Four image resolvers that take their default-image logic from
 * ImageFromBasicObjectsDefaultResolver and only supply the fixed image name that base class asks
 * for through GetDefaultImageName.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.IO;
using Artech.Architecture.Common.Packages;
using Jalnora.SELDAZO.Common.Resolvers;
namespace GarmeLin.GarroTix.Editor 
{ 
	internal class ShowGridViewImageResolver : ImageFromBasicObjectsDefaultResolver
	{
		/// <summary>
		/// Only the returned name differs between these classes; everything else about the default
		/// comes from the base class.
		/// </summary>
		protected override string GetDefaultImageName()
		{
			return "K2BGridView";		
		}
	} 
	internal class ShowBusinessAnalysisViewImageResolver : ImageFromBasicObjectsDefaultResolver
	{
		protected override string GetDefaultImageName()
		{
			return "K2BBusinessAnalysisView";		
		}
	} 
	internal class ShowLayoutContentViewImageResolver : ImageFromBasicObjectsDefaultResolver
	{
		protected override string GetDefaultImageName()
		{
			return "K2BLayoutContentView";		
		}
	} 
	/// <summary>
	/// This name is lowercase and unprefixed, unlike the other three.
	/// </summary>
	internal class ShowCalendarViewImageResolver : ImageFromBasicObjectsDefaultResolver
	{
		protected override string GetDefaultImageName()
		{
			return "calendar";		
		}
	} 
} 
