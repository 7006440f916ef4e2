using System;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packaging;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.IO;
using Artech.Common.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Panels;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WWP;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.CodeParsing;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.BL;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI.View;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Transactions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;

using LanviRa.Utils;
using LanviRa.Resources;

using System.Runtime.InteropServices;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", 
		 Description = "Designer")]
	//Visual designer for Form
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
	}
}
