/*
 * Implements the world and coordinate interfaces with one terrain prefab from an asset bundle.
 * Setup sets scale 1 and the configured offset, builds a quad tree and starts LoadTerrain.
 * LoadTerrain instantiates "Terrain", rescales it, moves it to layer 8, and adds a "World"
 * component loaded by reflection from an assembly file. Height queries cast rays down onto the
 * "Terrain" layer, and GPS conversion is a linear offset and scale. Many interface members do
 * nothing, and IsReady turns true only once the terrain exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Bounds = UnityEngine.Bounds;
using System.Reflection;
using UnityEngine.Events;

/// <summary>
/// Six plain ints; ToString joins them with commas in constructor order.
/// </summary>
public struct TerrainBoundaries
{
	public int xmin;
	public int xmax;
	public int ymin;
	public int ymax;
	public int xTopLeft;
	public int yTopLeft;

	public TerrainBoundaries(int xmin, int xmax, int ymin, int ymax, int tlxcoord, int tlycoord)
	{
		this.xmin = xmin;
		this.xmax = xmax;
		this.ymin = ymin;
		this.ymax = ymax;
		xTopLeft = tlxcoord;
		yTopLeft = tlycoord;
	}

	public override string ToString()
	{
		return xmin + ", " + xmax + ", " + ymin + ", " + ymax + ", " + xTopLeft + ", " + yTopLeft;
	}
}

public class ManualWorld : MonoBehaviour, IWorldManager, ICoordinatesSystem
{

	GameObject worldObject;
	public QuadTree Qt
	{
		get;
		set;
	}

	/// <summary>
	/// Always 0.
	/// </summary>
	public float noAltitudeValue
	{
		get
		{
			return 0f;
		}
	}

	public float Scale
	{
		get;
		set;
	}

	public Vector2 Offset
	{
		get;
		set;
	}

	public void Activate()
	{

	}

	public void Deactivate()
	{

	}

	public void ForceUpdateTile()
	{

	}

	public List<string> GetActiveTiles()
	{
		return new List<string>();
	}

	public float GetAltitudeFromGround(Vector3 pos)
	{
		return pos.y - GetTerrainAltitudeUnder(pos);
	}

	public float[] GetAltitudeFromGround(Vector3[] pPos)
	{
		float[] res = new float[pPos.Length];
		for (int i = 0; i < pPos.Length; i++)
		{
			res[i] = GetAltitudeFromGround(pPos[i]);
		}
		return res;
	}

	public float GetTerrainAltitudeUnder(Vector3 pos)
	{
		Vector3 intersection;
		// Casts straight down from 1000 units above pos, so terrain more than 1000 units higher is
		// missed. The hit result is ignored; on a miss the point is the zero vector, and the
		// altitude is 0.
		Ray pRay = new Ray(pos + Vector3.up * 1000f, -Vector3.up);
		RaycastOnTerrain(pRay, out intersection);
		return intersection.y;
	}

	public float[] GetTerrainAltitudeUnder(Vector3[] pPos)
	{
		float[] res = new float[pPos.Length];
		for (int i = 0; i < pPos.Length; i++)
		{
			res[i] = GetTerrainAltitudeUnder(pPos[i]);
		}
		return res;
	}

	/// <summary>
	/// Longitude maps to x and latitude to z, each shifted by Offset and multiplied by Scale. The
	/// GPS altitude is then replaced by the terrain height. With Offset (10,20) and Scale 1/128,
	/// longitude 118 and latitude 108 give x = 128/128 = 1 and z = 128/128 = 1.
	/// </summary>
	public Vector3 GPSToWorld(GPSCoords pGPSCoord)
	{
		float x = pGPSCoord.longitude + Offset.x;
		float y = pGPSCoord.altitude;
		float z = pGPSCoord.latitude + Offset.y;

		Vector3 res = new Vector3(x, y, z) * Scale;
		res.y = GetTerrainAltitudeUnder(res);

		return res;
	}

	public Vector3[] GPSToWorld(GPSCoords[] pGPSCoord)
	{
		Vector3[] result = new Vector3[pGPSCoord.Length];
		for (int i = 0; i < pGPSCoord.Length; i++)
		{
			result[i] = GPSToWorld(pGPSCoord[i]);
		}


		return result;
	}

	public bool IsReady()
	{
		return worldObject != null;
	}

	public bool RaycastOnTerrain(Ray ray, out Vector3 collisionPoint)
	{
		GameObject tile;
		return RaycastOnTerrain(ray, out collisionPoint, out tile);
	}

	public bool RaycastOnTerrain(Ray ray, out Vector3 collisionPoint, out GameObject tile)
	{
		RaycastHit rH;
		// Only colliders on the layer named "Terrain" are hit, at any distance.
		bool result = Physics.Raycast(ray, out rH, Mathf.Infinity, LayerMask.GetMask("Terrain"));
		// On a miss, rH is default, so the point is the zero vector and tile stays null.
		collisionPoint = rH.point;

		tile = null;
		if (rH.collider != null)
		{
			tile = rH.collider.gameObject;
		}

		return result;
	}

	public void RefreshZoneBuffer(int[] pHeadersBuffer, float[] pDataBuffer)
	{
	}

	public void RegisterForActiveTilesNotification(INodeUpdateListener listener)
	{
	}

	public void SetMode(int pMode)
	{
		// Summer and Winter send a message to worldObject, so they need the terrain loaded first.
		// Unlisted modes are ignored.
		switch ((WorldMode)pMode)
		{
			case WorldMode.Active:
				{
					Activate();
					break;
				}
			case WorldMode.Desactive:
				{
					Deactivate();
					break;
				}
			case WorldMode.Summer:
				{
					worldObject.SendMessage("SetSummerMode");
					break;
				}
			case WorldMode.Winter:
				{
					worldObject.SendMessage("SetWinterMode");
					break;
				}
		}
	}

	public void SetNoDataTile()
	{
	}

	public void Setup(Style pStyle)
	{
		// Scale stays 1 until LoadTerrain replaces it. Before that, GPS conversion gives different
		// results.
		Scale = 1f;
		Offset = Config.Terrain.TerrainOffset;
		Vector3 qTreePos = Vector3.zero;
		Vector3 quadTreeSize = new Vector3(5000, 1, 5000);
		// The quad tree covers 5000 x 5000 centered on the origin, with a height of 1.
		Bounds qTreeBounds = new Bounds(qTreePos, quadTreeSize);

		Qt = new QuadTree(qTreeBounds, 12, 1000);

		StartCoroutine(LoadTerrain());
	}

	IEnumerator LoadTerrain()
	{
		Assembly ass;

		AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(Config.Terrain.mntDataPath);
		Debug.Log(Config.Terrain.mntDataPath);
		// Bundle and asset progress both feed the loading screen's second completion bar.
		while (!request.isDone)
		{
			LoadingManager.SetSecondCompletion(request.progress);
			yield return null;
		}

		if (request.assetBundle == null)
		{
			LoadingManager.SetInfo("Une erreur est survenue, le terrain n'a pas été trouvé !");
			// On failure worldObject stays null, so IsReady stays false and Summer/Winter modes
			// cannot be used.
			yield break;
		}

		AssetBundleRequest requestAsset = request.assetBundle.LoadAssetAsync<GameObject>("Terrain");
		while (!requestAsset.isDone)
		{
			LoadingManager.SetSecondCompletion(requestAsset.progress);
			yield return null;
		}

		worldObject = Instantiate(requestAsset.asset as GameObject);
		// 0.0078125 is 1/128; the same factor scales the object and every GPS conversion
		// afterwards.
		Scale = 0.0078125f;
		worldObject.transform.localScale = Vector3.one * Scale;
		SetLayerRecursivly(worldObject.transform, 8);

		ass = Assembly.LoadFile(Config.Terrain.rgbDataPath);
		Type tWorld = ass.GetType("World");


		// The "World" type comes from the assembly at rgbDataPath. It is added as a component and
		// then receives "Setup" by message.
		worldObject.AddComponent(tWorld);
		worldObject.SendMessage("Setup");
	}

	void SetLayerRecursivly(Transform tr, int layer)
	{
		tr.gameObject.layer = layer;
		for (int i = 0; i < tr.childCount; i++)
		{
			SetLayerRecursivly(tr.GetChild(i), layer);
		}
	}

	public Vector3 VerticalProjectPositionsOnTerrain(Vector3 pos)
	{
		return new Vector3(pos.x, GetTerrainAltitudeUnder(pos), pos.z);
	}

	/// <summary>
	/// Overwrites the input array in place and returns that same array.
	/// </summary>
	public Vector3[] VerticalProjectPositionsOnTerrain(Vector3[] pos)
	{
		for (int i = 0; i < pos.Length; i++)
		{
			pos[i] = VerticalProjectPositionsOnTerrain(pos[i]);
		}

		return pos;
	}

	public GPSCoords WorldToGPS(Vector3 pWorldPos)
	{
		// Undoes GPSToWorld's scale and offset on x and z. y is only divided by Scale, because
		// GPSToWorld already replaced the altitude with terrain height.
		float x = pWorldPos.x / Scale - Offset.x;
		float y = pWorldPos.y / Scale;
		float z = pWorldPos.z / Scale - Offset.y;

		return new GPSCoords(x, y, z);
	}
	public GPSCoords[] WorldToGPS(Vector3[] pWorldPos)
	{
		GPSCoords[] result = new GPSCoords[pWorldPos.Length];
		for (int i = 0; i < pWorldPos.Length; i++)
		{
			result[i] = WorldToGPS(pWorldPos[i]);
		}
		return result;
	}

	public void SetNoDataTile(Texture2D noData = null)
	{

	}

	public bool HasForest()
	{
		return false;
	}

	public bool HasWater()
	{
		return false;
	}

	public void SetTree() { }

	public void SetWater() { }

	public void SetCubeMap()
	{
		return;
	}

	public void SetLimits(TerrainBoundaries? tBounds)
	{

	}
}
