/*
 * Surrounds the terrain with four bands of particle clouds, one along each edge. Setup takes the
 * terrain limits from the style or, failing that, from the boundaries file, converts the
 * south-west and north-east corners to world space and places a prewarmed CloudBar prefab instance
 * along each edge. When neither source gives limits, nothing is created.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BorderingCloudsModule : MonoBehaviour, IModule
{
    /// <summary>
    /// Thickness in world units of each cloud band across its edge, also used as its height.
    /// </summary>
    public const float defaultSize = 30;
    private GameObject West;
    private GameObject North;
    private GameObject East;
    private GameObject South;

    public void Activate()
    {
        
    }
    
    public void Deactivate()
    {
        
    }
    
    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        int xMin;
        int xMax;
        int yMin;
        int yMax;
        // The style vector is read as (xMin, xMax, yMin, yMax); its components are truncated to
        // ints before use.
        if(pStyle.InfoExistAndNotNullOrEmpty(BorderingCloudsModuleStyle.TerrainsLimits))
        {
            Vector4 limit = pStyle.GetVec4(BorderingCloudsModuleStyle.TerrainsLimits);
            xMin = (int)limit.x;
            xMax = (int)limit.y;
            yMin = (int)limit.z;
            yMax = (int)limit.w;
        }
        else
        {
            TerrainBoundaries? maybeBoundaries = Terrain_AutoDDS.WorldModule.ReadTerrainBoundariesData(Config.Terrain.boundariesFilePath);
            if(!maybeBoundaries.HasValue)
                yield break;
            xMin = maybeBoundaries.Value.xmin;
            xMax = maybeBoundaries.Value.xmax;
            yMin = maybeBoundaries.Value.ymin;
            yMax = maybeBoundaries.Value.ymax;
        }
        

        BaseApplication.GetInstance().WorldMng.SetNoDataTile(Texture2D.whiteTexture);
        
        Vector3 EndSWCorner = BaseApplication.GetInstance().CoordSystem.GPSToWorld(new GPSCoords(xMin, 0, yMin));
		Vector3 EndNECorner = BaseApplication.GetInstance().CoordSystem.GPSToWorld(new GPSCoords(xMax, 0, yMax));

        float xSideLength = EndNECorner.x - EndSWCorner.x;
        float zSideLength = EndNECorner.z - EndSWCorner.z;
        // Each band sits at height 15, centred on its edge and as long as it, with 5 particles
        // allowed per world unit of length, e.g. a 400-unit edge allows 2000 particles.
        SetPart("WestClouds", new Vector3(EndSWCorner.x, 15, EndSWCorner.z + zSideLength / 2f), new Vector3(defaultSize, defaultSize, zSideLength), ((int)Mathf.Abs(zSideLength)) *5);
        SetPart("NorthClouds", new Vector3(EndSWCorner.x + xSideLength / 2f, 15, EndNECorner.z), new Vector3(xSideLength, defaultSize, defaultSize), ((int)Mathf.Abs(xSideLength)) * 5);
        SetPart("EastClouds", new Vector3(EndNECorner.x, 15, EndSWCorner.z + zSideLength / 2f), new Vector3(defaultSize, defaultSize, zSideLength),((int)Mathf.Abs(zSideLength)) * 5);
        SetPart("SouthClouds", new Vector3(EndSWCorner.x + xSideLength / 2f, 15, EndSWCorner.z), new Vector3(xSideLength, defaultSize, defaultSize), ((int)Mathf.Abs(xSideLength)) * 5);
        yield return null;
    }

    void SetPart(string name, Vector3 position, Vector3 scale, int maxParticles)
    {
        var part = (GameObject)Instantiate(Resources.Load("CloudBar"), transform);
        part.name = name;
        part.transform.position = position;
        ParticleSystem ps = part.GetComponent<ParticleSystem>();
        ParticleSystem.MainModule main = ps.main;
        main.maxParticles = maxParticles;
        ParticleSystem.ShapeModule shape = ps.shape;
        shape.scale = scale;
        // Simulating 300 seconds up front makes the clouds appear already spread out instead of
        // building up from the emitter.
        ps.Simulate(300);
        ps.Play();

    }

    public bool SetMode(int pMode)
    {
        return true;
    }

    public void UpdateModule()
    {
        
    }

    public void UpdateLanguage()
    {
        
    }
}
