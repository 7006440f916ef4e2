/*
 * Stores a directory location in a property bag as a DirectoryType value and exposes it as a plain
 * string. GetStringValue reads the location, returning null when no value is set, and
 * SetStringValue wraps a string in a new DirectoryType. DirectoryExists combines the read with a
 * file-system check.
 */
using System; using System.Collections.Generic; using System.Text;
using Artech.Architecture.Common.Objects; using Artech.Udm.Framework;
using Artech.Common.Diagnostics; using Artech.Genexus.Common.Parts; using Artech.Common.Properties; using Artech.Architecture.Common.Services;
using Artech.Genexus.Common; using Artech.Udm.Framework.References; using Artech.Architecture.Common.Location;
using System.Diagnostics; using System.ComponentModel;
using System.Drawing.Design;
using Artech.Genexus.Common.CustomTypes;
using System.IO;

namespace LanviRa.Utils
{
	public class DirectoryProperty : Property<DirectoryType>
	{
		public DirectoryProperty(string Name) : base(Name) { }
		public DirectoryProperty(string Name, string DisplayName) : base(Name, DisplayName) { }
		public virtual string GetStringValue(IPropertyBag kbobject)
		{
			DirectoryType val = GetValue(kbobject);
			return val == null ? null : val.Location;
		}

		public virtual void SetStringValue(IPropertyBag kbobject, string value)
		{
			SetValue(kbobject, new DirectoryType(value));
		}

		public bool DirectoryExists(IPropertyBag kbobject)
		{
			string directory = GetStringValue(kbobject);
			// A null or empty location counts as missing, so Directory.Exists is never asked about
			// it.
			if (String.IsNullOrEmpty(directory))
				return false;
			return Directory.Exists(directory);
		}
	}
}
