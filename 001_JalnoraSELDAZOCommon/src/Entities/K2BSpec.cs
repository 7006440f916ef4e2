using System.Resources;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Domains;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Services;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Localization;
using Artech.Common.Properties;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Types;
using GarmeLin.WorkWithDevices;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jayrock.Json;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.ValueSets;
using Jalnora.SELDAZO.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.Entities
{
}
