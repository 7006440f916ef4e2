// Stand-in for the host IDE SDK: version operations: freeze, branch, make active.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Architecture.Common.Helpers
{
    public static class KBVersionHelper
    {
        /// <summary>A frozen copy of the version: a new version, child of it, holding copies of its objects.</summary>
        public static KBVersion FreezeModel(string name, string description, KBVersion version)
        {
            KBVersion frozen = CopyOf(name, description, version);
            frozen.IsFrozen = true;
            return frozen;
        }

        public static KBVersion BranchModel(string name, string description, KBVersion version, bool copyObjects) =>
            copyObjects ? CopyOf(name, description, version) : version.KB.AddVersion(name, version);

        public static void SetAsActive(KBVersion version) => KBVersion.Active = version;

        private static KBVersion CopyOf(string name, string description, KBVersion version)
        {
            KBVersion copy = version.KB.AddVersion(name, version);
            copy.Description = description;
            var doc = new System.Xml.XmlDocument();
            foreach (KBObject obj in version.Model.Objects.GetAll().OrderBy(o => o is Module ? 0 : 1))
            {
                System.Xml.XmlElement e = KBObjectXml.Write(doc, obj);
                KBObject target = KBObject.Create(copy.Model, obj.TypeGuid);
                target.Key = obj.Key;
                KBObjectXml.ReadInto(e, target);
                target.VersionId = obj.VersionId;
                copy.Model.Objects.Add(target);
            }
            return copy;
        }
    }
}
