// Stand-in for the terrain's own code (the "World" assembly delivered with a prebuilt terrain, not part of this
// repository): ManualWorld loads it from Config.Terrain.rgbDataPath, adds its type World to the terrain's object and
// sends it Setup, SetSummerMode and SetWinterMode. Nothing is drawn here: the season is the material that the
// terrain's renderers hold ("World/Summer" or "World/Winter"), which the player's `screen` prints.
using UnityEngine;

public class World : MonoBehaviour
{
    private Material mSummerMat;
    private Material mWinterMat;

    /// <summary>Gives the terrain its two looks and shows the summer one.</summary>
    private void Setup()
    {
        mSummerMat = new Material(Shader.Find("World/Summer"));
        mWinterMat = new Material(Shader.Find("World/Winter"));
        SetSummerMode();
    }

    private void SetSummerMode()
    {
        SetMaterial(mSummerMat);
    }

    private void SetWinterMode()
    {
        SetMaterial(mWinterMat);
    }

    private void SetMaterial(Material pMaterial)
    {
        foreach (Renderer lRenderer in GetComponentsInChildren<Renderer>())
        {
            lRenderer.material = pMaterial;
        }
    }
}
