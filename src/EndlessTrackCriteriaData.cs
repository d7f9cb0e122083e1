using UnityEngine;
using ResourceMan;

/// <summary>
/// Serializable lets Unity store these public fields in the asset or component holding an instance
/// and show them in the Inspector, grouped under the Header labels.
/// </summary>
[System.Serializable]
public class EndlessTrackCriteriaData
{
    [Header("~ Track Criteria ~")]
    [EnumFlags(typeof(TrackCategory))]
    public TrackCategory trackCatsRequire;
    [EnumFlags(typeof(TrackCategory))]
    public TrackCategory trackCatsExclude;
    [Header("~ Lane Item Layer Criteria ~")]
    [ResManAsset("Prefabs/Track Layers/LaneItems", ".prefab", null, null)]
    public string laneItemPathContains;
    [EnumFlags(typeof(LayerCategory))]
    public LayerCategory laneItemsRequire;
    [EnumFlags(typeof(LayerCategory))]
    public LayerCategory laneItemsExclude;
    [ResManAsset("Prefabs/Track Layers/Base Meshes", ".prefab", null, null)]
    [Header("~ Basemesh Layer Criteria ~")]
    public string baseMeshPathContains;
    [EnumFlags(typeof(LayerCategory))]
    public LayerCategory baseMeshesRequire;
    [EnumFlags(typeof(LayerCategory))]
    public LayerCategory baseMeshesExclude;
    [EnumFlags(typeof(LayerCategory))]
    [Header("~ Decoration Layer Criteria ~")]
    public LayerCategory decorationsRequire;
    [EnumFlags(typeof(LayerCategory))]
    public LayerCategory decorationsExclude;
    [Header("~ Boost Layer Criteria ~")]
    [EnumFlags(typeof(LayerCategory))]
    public LayerCategory boostLayerRequire;
    [EnumFlags(typeof(LayerCategory))]
    public LayerCategory boostLayerExclude;
    [EnumFlags(typeof(QueueConstructor.LayerType))]
    public QueueConstructor.LayerType layersRequired = QueueConstructor.LayerType.LaneItems | QueueConstructor.LayerType.BaseMeshes;
    [EnumFlags(typeof(QueueConstructor.ErrorReport))]
    public QueueConstructor.ErrorReport errorReporting = QueueConstructor.ErrorReport.Any;
}
