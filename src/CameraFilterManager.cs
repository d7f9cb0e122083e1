/*
 * Attaches one camera filter component to the main camera by filter name. Among the AllFilters
 * entries with that name, it picks the one with the highest performance level that does not exceed
 * the level PerformanceDetector reports. The filter this class attached earlier is destroyed
 * first, so it tracks at most one at a time. The component type is resolved from its string name,
 * and only the RGB color filter gets extra settings. ExecuteInEditMode makes the component run in
 * the editor too.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CameraFilterManager : SingletonMonoBehaviour<CameraFilterManager> {

	[System.Serializable]
	public class FilterDefinitions  {
		public enum EParameterType : int {
			None = 0,
			Color = 1
		}

		public string FilterComponent;
		public EParameterType ParameterType;
	}

	[System.Serializable]
	public class FilterType  {
		public string FilterName;
		public FilterDefinitions filterType;
		public Color filterColor;
		public PerformanceDetector.PerformanceLevel performance;
	}

	public List<FilterType> AllFilters;
    private Component _ActiveFilter;

    /// <summary>
    /// Not serialized. Pairs each filter component name with its parameter type, and "No Filter"
    /// marks an entry that attaches nothing.
    /// </summary>
    [System.NonSerialized]
	public FilterDefinitions[] AvailableFilterList = new FilterDefinitions[]{
		new FilterDefinitions(){FilterComponent = "No Filter", ParameterType = FilterDefinitions.EParameterType.None},
		new FilterDefinitions() {FilterComponent = "CameraFilterPack_Color_RGB", ParameterType = FilterDefinitions.EParameterType.Color},
		new FilterDefinitions() {FilterComponent = "CameraFilterPack_Color_Sepia", ParameterType = FilterDefinitions.EParameterType.None},
		new FilterDefinitions() {FilterComponent = "CameraFilterPack_TV_ARCADE_2", ParameterType = FilterDefinitions.EParameterType.None},
		new FilterDefinitions() {FilterComponent = "CameraFilterPack_TV_Old_Movie", ParameterType = FilterDefinitions.EParameterType.None},
		new FilterDefinitions() {FilterComponent = "CameraFilterPack_Oculus_NightVision3", ParameterType = FilterDefinitions.EParameterType.None},
		new FilterDefinitions() {FilterComponent = "CameraFilterPack_Pixelisation_OilPaintHQ", ParameterType = FilterDefinitions.EParameterType.None},
		new FilterDefinitions() {FilterComponent = "CameraFilterPack_FX_Hexagon_Black", ParameterType = FilterDefinitions.EParameterType.None},
		new FilterDefinitions() {FilterComponent = "CameraFilterPack_Color_GrayScale", ParameterType = FilterDefinitions.EParameterType.None},
		new FilterDefinitions() {FilterComponent = "CameraFilterPack_Drawing_CellShading", ParameterType = FilterDefinitions.EParameterType.None},
	};

    public void AttachFilter(string name)
    {
        RemoveExistingFilter();

        // A null name only removes the current filter.
        if (name == null) {
            return;
        }

		//find the filter that we should use based on the name and performance levels
		FilterType lBestPerformanceFilter = null;
		for(int i = 0; i < AllFilters.Count; ++i) {
			if(AllFilters[i].FilterName != name)
				continue;
			// Enums compare by underlying value. For example, with the device at value 1, entries
			// at 0 and 1 qualify and the one at 1 wins.
			if(AllFilters[i].performance > SingletonMonoBehaviour<PerformanceDetector>.Instance.performanceLevel)
				continue;
			// Only a strictly higher level replaces the pick, so among equal levels the first
			// matching entry stays.
			if(lBestPerformanceFilter == null || lBestPerformanceFilter.performance < AllFilters[i].performance) {
				lBestPerformanceFilter = AllFilters[i];
			}
		}

		// When no entry qualifies, nothing is attached.
		if(lBestPerformanceFilter != null) {
			if (lBestPerformanceFilter.filterType.FilterComponent == "No Filter")
            	return;

	        // Type.GetType with an unqualified name searches only the calling assembly and
	        // mscorlib, and returns null when the type is not found there.
	        _ActiveFilter = SingletonMonoBehaviour<CameraController>.Instance.mainCamera.gameObject.AddComponent(
	            System.Type.GetType(lBestPerformanceFilter.filterType.FilterComponent)
	        );

	        SetupFilterParams(lBestPerformanceFilter, _ActiveFilter);
		}
    }

    private void SetupFilterParams(FilterType pFilterType, Component pComponent)
    {
        if (pFilterType.filterType.FilterComponent == "CameraFilterPack_Color_RGB")
        {
            CameraFilterPack_Color_RGB lTempRGBScript = (CameraFilterPack_Color_RGB)pComponent;
            lTempRGBScript.ColorRGB = pFilterType.filterColor;
            // Sets both the instance's ColorRGB and the static ChangeColorRGB to the configured
            // color.
            CameraFilterPack_Color_RGB.ChangeColorRGB = pFilterType.filterColor;
        }
    }

    private void RemoveExistingFilter()
    {
        if (_ActiveFilter != null) {
            // Unity's Destroy takes effect after the current update, so the old component still
            // exists briefly alongside the new one.
            Destroy(_ActiveFilter);
            _ActiveFilter = null;
        }
    }
}
