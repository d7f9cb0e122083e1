// Stand-in for the Camera Filter Pack, image effects worn by a camera. Nothing is drawn: a filter only logs when it
// is added to an object and when it is removed. Unity compiles the pack with the game's scripts, so Type.GetType
// finds a filter by its bare name; here the pack is another assembly, and it answers AppDomain.TypeResolve for its
// names instead.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public abstract class CameraFilterPackBase : MonoBehaviour
{
	[ModuleInitializer]
	internal static void ResolveByName()
	{
		AppDomain.CurrentDomain.TypeResolve += (sender, args) =>
		{
			Type lType = typeof(CameraFilterPackBase).Assembly.GetType(args.Name, false);
			return lType != null && typeof(CameraFilterPackBase).IsAssignableFrom(lType) ? lType.Assembly : null;
		};
	}

	protected virtual string Settings() { return ""; }

	void Start() { Debug.Log("[CameraFilterPack] " + GetType().Name + Settings() + " added to " + name); }

	void OnDestroy() { Debug.Log("[CameraFilterPack] " + GetType().Name + " removed from " + name); }
}

public class CameraFilterPack_Color_RGB : CameraFilterPackBase
{
	public static Color ChangeColorRGB;

	public Color ColorRGB = Color.white;

	protected override string Settings() { return " " + ColorRGB; }
}

public class CameraFilterPack_Color_Sepia : CameraFilterPackBase { }
public class CameraFilterPack_TV_ARCADE_2 : CameraFilterPackBase { }
public class CameraFilterPack_TV_Old_Movie : CameraFilterPackBase { }
public class CameraFilterPack_Oculus_NightVision3 : CameraFilterPackBase { }
public class CameraFilterPack_Pixelisation_OilPaintHQ : CameraFilterPackBase { }
public class CameraFilterPack_FX_Hexagon_Black : CameraFilterPackBase { }
public class CameraFilterPack_Color_GrayScale : CameraFilterPackBase { }
public class CameraFilterPack_Drawing_CellShading : CameraFilterPackBase { }
