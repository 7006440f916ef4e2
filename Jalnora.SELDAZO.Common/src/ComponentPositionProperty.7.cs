/*
 * Keeps one shared property object for component position values and exposes it, with its
 * definition, through static members.
 */
using System.Drawing.Design;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Exceptions;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Services;
using Artech.LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public partial class ComponentPositionProperty : LanviRa.Utils.Property<ComponentPosition>
	{
		public static ComponentPositionProperty Instance { get { return iw; } }
		public static PropDefinition PropertyDefinition
		{
			get
			{
				return Instance.Definition;
			}
		}

	    /// <summary>
	    /// Runs before any static member is first read, so Instance and PropertyDefinition never
	    /// see the field unassigned.
	    /// </summary>
	    static ComponentPositionProperty()
	    {
	        iw = new ComponentPositionProperty();
	    }
	}
}
