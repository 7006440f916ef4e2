/*
 * Declares the string properties holding the values a switch control uses for its checked and
 * unchecked states. Each class exposes one shared instance, built by its static constructor before
 * Instance is first read, so every caller gets the same object.
 */
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Patterns;
using Artech.Common.Localization;
using Artech.Common.Util;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Messages;
using Artech.Common.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Win.TypeEditor;
using System.Windows.Forms;
using System.Drawing.Design;
using Artech.Genexus.Common;
using Artech.Architecture.Language.Exceptions;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.TildaTags;
using Jayrock.Json;
using LanviRa.Utils;
using System.Web;
using HelperPropertyBag = Artech.Genexus.Common.Helpers.PropertyBag;
using Jalnora.SELDAZO.Common.KBObjects;
using GarmeLin.WorkWithDevices.Model;
using Jalnora.SELDAZO.Common.AttributeCustomType;
using Artech.Architecture.Language.Model;
using Artech.UIFramework.Wizards;
using LanviRa.ResourcesUtils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class SwitchCheckedValueProperty : Property<string>
	{
		private static SwitchCheckedValueProperty instance;

		/// <summary>
		/// The runtime runs this once per type, so instance is assigned exactly once and never
		/// replaced.
		/// </summary>
		static SwitchCheckedValueProperty()
		{
			instance = new SwitchCheckedValueProperty();
		}

		/// <summary>
		/// Never null, because the static constructor has already run by the time this getter is
		/// first used.
		/// </summary>
		public static SwitchCheckedValueProperty Instance { get { return instance; } }		
	}

	public class SwitchUncheckedValueProperty : Property<string>
	{
		private static SwitchUncheckedValueProperty instance;

		/// <summary>
		/// Same pattern as the checked-value property: one instance, created once, and returned by
		/// Instance on every read.
		/// </summary>
		static SwitchUncheckedValueProperty()
		{
			instance = new SwitchUncheckedValueProperty();
		}

		public static SwitchUncheckedValueProperty Instance { get { return instance; } }
	}
}
