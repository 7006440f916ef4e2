/*
 * Checks that one property has an expected value on every object in a knowledge base model,
 * optionally limited to certain object types and to one module. Execute validates the parameters
 * first. It then turns the type prefixes into type Guids, resolves the module, echoes the settings
 * to SELDAZOOutput, and hands off to ScanObjects. The result is false if any validation fails or
 * any checked object does not match. Every mismatching object is logged.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Microsoft.Build.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanviRa.Utils.Tasks
{
	public class CheckObjectsPropertyValue: Task
	{
		/// <summary>
		/// Semicolon-separated prefixes such as "prc;trn"; null or blank means all types.
		/// </summary>
		public string ObjectTypes { get; set; } = null;
		/// <summary>
		/// Qualified module name; null or blank means no module filter.
		/// </summary>
		public string Module { get; set; } = null;
		[Required]
		public string PropertyName { get; set; }
		public string Value { get; set; } = null;
		public bool IsDefault { get; set; } = false;

		public override bool Execute(KBModel model)
		{
			SELDAZOOutput.StartSection("CheckObjectsPropertyValue task");

			if (string.IsNullOrWhiteSpace(PropertyName))
			{
				SELDAZOOutput.Error("Please set the value of PropertyName.");
				return false;
			}

			// Exactly one mode must be chosen: IsDefault true requires Value to be null, and
			// IsDefault false requires Value to be set.
			if (IsDefault)
			{
				if (Value != null)
				{
					SELDAZOOutput.Error("Value cannot be set when IsDefault is true.");
					return false;
				}
			}
			else
			{
				if (Value == null)
				{
					SELDAZOOutput.Error("Value must be set.");
					return false;
				}
			}

			// An empty list means no type filter. It is replaced only when ObjectTypes is given.
			List<Guid> types = new List<Guid>();
			if (!string.IsNullOrWhiteSpace(ObjectTypes) && !GetTypesFromHumanString(ObjectTypes, out types))
			{
				SELDAZOOutput.Error("An object type in ObjectTypes is not valid. See previous messages.");
				return false;
			}

			Module module = null;
			if (!string.IsNullOrWhiteSpace(Module))
			{
				// The module is looked up by qualified name, and a null result means it was not
				// found.
				module = Artech.Architecture.Common.Objects.Module.Get(model, new QualifiedName(Module));

				if (module == null)
				{
					SELDAZOOutput.Error($"Module {Module} does not exist.");
					return false;
				}
			}

			SELDAZOOutput.Message($"ObjectTypes    : {ObjectTypes}");
			SELDAZOOutput.Message($"Module         : {module?.QualifiedNameString}");
			SELDAZOOutput.Message($"PropertyName   : {PropertyName}");
			SELDAZOOutput.Message($"Value          : {Value}");
			SELDAZOOutput.Message($"IsDefault      : {IsDefault}");

			var res = ScanObjects(model, PropertyName, IsDefault, Value, types, module);

			SELDAZOOutput.EndSection();

			return res;
		}

		#region Private membes

		private bool ScanObjects(KBModel model, string propertyName, bool isDefault, string propertyValue, List<Guid> objectTypes, Module module)
		{
			bool res = true;

			// The loop keeps going after a mismatch so that every failing object gets reported,
			// not just the first.
			foreach (var o in model.Objects.GetAll())
			{
				if (objectTypes.Any() && !objectTypes.Contains(o.Type))
				{
					continue;
				}

				if (module != null)
				{
					// Only objects whose own module has the same qualified name pass. Objects with
					// no module compare against null and are skipped.
					if (module.QualifiedNameString != o.Module?.QualifiedNameString)
					{
						continue;
					}
				}

				SELDAZOOutput.Message($"Checking {o.TypeDescriptor.Name} {o.QualifiedNameString} ...");
				// In default mode an object fails when the property is not at its default. In
				// value mode the string form is compared ordinally, so "True" does not match
				// "true".
				if (isDefault ? !o.IsPropertyDefault(propertyName) : o.GetPropertyValueString(propertyName) != propertyValue)
				{
					res = false;
					// The actual value is logged so the mismatch can be seen without opening the
					// object.
					SELDAZOOutput.Error($"Property '{propertyName}' of {o.TypeDescriptor.Name} {o.QualifiedNameString} is '{o.GetPropertyValueString(propertyName)}'");
				}
			}

			return res;
		}
		#endregion

		#region helper

		/// <summary>
		/// Splits on ';' with no trimming and stops at the first unknown prefix. With "prc;xyz",
		/// Procedure is added and then false is returned. With "prc; trn" or a trailing ";", the
		/// segment " trn" or "" is rejected.
		/// </summary>
		public static bool GetTypesFromHumanString(string objectTypes, out List<Guid> types)
		{
			types = new List<Guid>();
			foreach (var item in objectTypes.Split(';'))
			{
				if (GetTypeFromHumanString(item, out Guid type))
				{
					types.Add(type);
				}
				else
				{
					return false;
				}
			}
			return true;
		}

        /// <summary>
        /// Matching is exact and case-sensitive. Both "themeclass" and "tc" map to ThemeClass. An
        /// unknown prefix logs an error and yields Guid.Empty.
        /// </summary>
        public static bool GetTypeFromHumanString(string item, out Guid type)
        {
            switch (item)
			{
				case "att": type = ObjClass.Attribute; break;
				case "wbp": type = ObjClass.WebPanel; break;
				case "prc": type = ObjClass.Procedure; break;
				case "trn": type = ObjClass.Transaction; break;
				case "theme": type = ObjClass.Theme; break;
				case "dom": type = ObjClass.Domain; break;
				case "img": type = ObjClass.Image; break;
				case "themeclass": type = ObjClass.ThemeClass; break;
				case "sdt": type = ObjClass.SDT; break;
				case "exo": type = ObjClass.ExternalObject; break;
				case "lng": type = ObjClass.Language; break;
				case "dp": type = ObjClass.DataProvider; break;
				case "ds": type = ObjClass.DataSelector; break;
				case "cp": type = ObjClass.ColorPalette; break;
				case "tbl": type = ObjClass.Table; break;
				case "dso": type = ObjClass.DesignSystem; break;
				case "file": type = ObjClass.WikiFileKBObject; break;
				case "tc": type = ObjClass.ThemeClass; break;
				case "ucw2": type = ObjClass.UserControl; break;
				case "fld": type = ObjClass.Folder; break;
                default:
					{
						SELDAZOOutput.Error(item + " no es un prefijo reconocido.");
						type = Guid.Empty;
						return false;
					}
			}
			return true;
		}
		#endregion
	}
}
