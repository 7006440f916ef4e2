/*
 * Caches one Metadata per model under a fixed key, building it through MetadataManager's logging
 * constructor wrapper.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Metadata
{
  class MetadataModelProperty : CacheInModelProperty<Metadata>
  {
    public override string CacheKey => "LanviRaPatternMetadata";

    public override Metadata Create(KBModel model)
    {
      return MetadataManager.SilentCreateMetadata(model);
    }
  }
}
