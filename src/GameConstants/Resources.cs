/*
 * String constants for scene object tags, two fixed project file paths and one web address, each
 * grouped in a small class so callers refer to them by class name.
 */
using UnityEngine;

namespace GameConstants {
	/// <summary>
	/// Each value must match a tag name exactly, case included; the CenterPanelTag value keeps its
	/// Tag suffix, unlike the other tags.
	/// </summary>
	public class ObjectTags
	{
		public const string GameEngineTag = "GameEngine";
		public const string LandScapeTag = "Landscape";
		public const string BuildingAreaTag = "BuildingArea";
		public const string WorldMapEngineTag = "WorldMapEngine";
		public const string VillageTag = "Village";
		public const string CenterPanelTag = "CenterPanelTag";
		public const string NormalCameraParent = "NormalCameraParent";
		public const string MainCamera = "MainCamera";
		public const string ZoomInCamera = "ZoomInCamera";
		public const string UIRoot = "UIRoot";
		public const string WorldUIRoot = "WorldUIRoot";
		public const string UIManager = "UIManager";
	}

	public class VersionFile{
		public const string name = "Assets/version.txt";
	}
	
	public class HtmlFile{
		public const string name = "Assets/WebPlayerTemplates/WarCasterTemplate/index.html";
	}
	
	public class WebplayerUnityFile{
		/// <summary>
		/// An absolute web address, unlike the two file paths above.
		/// </summary>
		public const string name = "http://cdn.example/WebPlayerBuild.unity3d";
	}

}
