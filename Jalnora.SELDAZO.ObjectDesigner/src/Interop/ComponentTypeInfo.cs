/*
 * Bundles a component type with its form designer node, toolbox item and toolbox bitmap
 * attributes. Static helpers read each attribute from a type, looking only at attributes declared
 * directly on that type and taking the first match. A missing toolbox attribute yields null, while
 * a missing form designer node attribute raises an exception, so that attribute is required for
 * any component type passed in.
 */
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	public class ComponentTypeInfo
	{
		private readonly Type _ComponentType;

		private readonly ToolboxItemAttribute _ToolboxItemAttribute;

		private readonly ToolboxBitmapAttribute _ToolboxBitmapAttribute;

		private readonly FormDesignerNodeAttribute _FormDesignerNodeAttribute;

		public FormDesignerNodeAttribute FormDesignerNodeAttribute
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._FormDesignerNodeAttribute;
			}
		}

		public ToolboxItemAttribute ToolboxItemAttribute
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._ToolboxItemAttribute;
			}
		}

		public Type ComponentType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._ComponentType;
			}
		}

		public ToolboxBitmapAttribute ToolboxBitmapAttribute
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._ToolboxBitmapAttribute;
			}
		}

		/// <summary>
		/// Each value is stored unchecked, so any argument may be null and the matching getter then
		/// returns null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal ComponentTypeInfo(Type componentType, FormDesignerNodeAttribute formDesignerNodeAttribute, ToolboxItemAttribute toolboxItemAttribute, ToolboxBitmapAttribute toolboxBitmapAttribute)
		{
			this._ComponentType = componentType;
			this._ToolboxItemAttribute = toolboxItemAttribute;
			this._ToolboxBitmapAttribute = toolboxBitmapAttribute;
			this._FormDesignerNodeAttribute = formDesignerNodeAttribute;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ToolboxItemAttribute GetToolboxItemAttribute(Type componentType)
		{
			// inherit: false skips attributes declared on base classes; if several matched, only
			// the first entry in the returned array is used.
			object[] customAttributes = componentType.GetCustomAttributes(typeof(ToolboxItemAttribute), inherit: false);
			if (customAttributes.Length != 0)
			{
				return (ToolboxItemAttribute)customAttributes[0];
			}
			// Null means the type carries no toolbox item attribute, so callers must check for it.
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ToolboxBitmapAttribute GetToolboxBitmapAttribute(Type componentType)
		{
			object[] customAttributes = componentType.GetCustomAttributes(typeof(ToolboxBitmapAttribute), false);
			if (customAttributes.Length != 0)
			{
				return (ToolboxBitmapAttribute)customAttributes[0];
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static FormDesignerNodeAttribute GetFormDesignerNodeAttribute(Type componentType)
		{
			object[] customAttributes = componentType.GetCustomAttributes(typeof(FormDesignerNodeAttribute), false);
			if (customAttributes.Length != 0)
			{
				return (FormDesignerNodeAttribute)customAttributes[0];
			}
			// The message is filled with the type name, its assembly version and its assembly name
			// so the offending component can be identified.
			throw new SELDAZOObjectDesignerException(string.Format(Messages.FormDesignerNoFormDesignerNodeAttributeDefined, componentType.Name, componentType.Assembly.GetName().Version, componentType.Assembly.GetName().Name), "C:\\ProgramData\\Jenkins\\.jenkins\\workspace\\LanviRa 14.2.1 - Nightbuild\\LanviRa\\Designer\\Jalnora.SELDAZO.FormDesigner\\Interop\\ComponentTypeInfo.cs", 74);
		}
	}
}
