// Stand-in for the host IDE SDK: an object read from an export file, with its XML.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;

namespace Artech.Architecture.Common.Services
{
    public class ExportFileItem : ExportItem
    {
        public ExportFileItem(Guid type, QualifiedName name, Guid guid, DateTime timestamp, System.Xml.XmlElement xml) : base(type, name, guid)
        {
            Timestamp = timestamp;
            Xml = xml;
        }

        public DateTime Timestamp { get; }
        public System.Xml.XmlElement Xml { get; }
    }
}
