// Stand-in for the host IDE SDK: the packages the IDE has loaded.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;

namespace Artech.Architecture.Common.Packages
{
    public class PackageManager : IGxPackageManager
    {
        public static PackageManager Manager { get; } = new PackageManager();

        private readonly List<IGxPackage> m_packages = new List<IGxPackage>();

        public IEnumerable<IGxPackage> Packages => m_packages;

        /// <summary>Holds the package the host loaded; a package of the same Id loaded again takes the place of the earlier one.</summary>
        public void Register(IGxPackage package)
        {
            m_packages.RemoveAll(p => p.Id == package.Id);
            m_packages.Add(package);
        }

        public IGxPackage GetPackage(Guid id) => m_packages.FirstOrDefault(p => p.Id == id);

        public KBObjectDescriptor GetKBObjectDescriptor(Guid type) => KBObjectDescriptor.Get(type);
    }
}
