/*
 * Draws one department's landmarks as two meshes, one for name labels and one for links, and feeds
 * each landmark's alpha to their shaders through a small texture. CreateLandmarksGroup makes the
 * GameObject and stores the array. Start then builds both meshes and the texture, and
 * UpdateLandmarks rewrites the texture from the alphas. Landmark i is tied to pixel i through its
 * vertex colour. UpdateLandmarks must therefore receive the same array in the same order the
 * meshes were built from, and only after SetLandmarks has created the texture and renderers.
 */
using UnityEngine;
using System.Linq;

public class LandmarksGroup : MonoBehaviour {

    Texture2D lColorsInfo;
    Renderer mNamesRdr;
    Renderer mLinksRdr;

    Landmark[] mLandmarks;
    string dptName;
    /// <summary>
    /// Pixel buffer of lColorsInfo, reused on each update; index i belongs to landmark i.
    /// </summary>
    Color[] mColors;

    public static LandmarksGroup CreateLandmarksGroup(string pDpt,Landmark[] pLandmark) {
        GameObject tGameO = new GameObject(pDpt);
        var tLdMrkGrp = tGameO.AddComponent<LandmarksGroup>();
        tLdMrkGrp.mLandmarks = pLandmark;
        tLdMrkGrp.dptName = pDpt;
        return tLdMrkGrp;
    }

    void Start() {
        SetLandmarks(mLandmarks);
    }

    /// <summary>
    /// Builds the meshes and texture. Calling it again adds another Links and Names object under
    /// the group.
    /// </summary>
    public void SetLandmarks(Landmark[] pLandmarks) {
        Vector3[] tPositions = pLandmarks.Select(land => land.worldPos).ToArray();

        GenerateLinkObject(tPositions);
        GenerateName(pLandmarks);


        // 32 x 32 gives 1024 pixels, one per landmark. Landmarks past index 1023 get no pixel, and
        // pixels with no landmark keep the red fill.
        lColorsInfo = new Texture2D(32, 32, TextureFormat.RGBA32, false);
        mColors = lColorsInfo.GetPixels();
        for (int i = 0; i < mColors.Length; i++) {
            mColors[i] = Color.red;
        }
        lColorsInfo.SetPixels(mColors);
        lColorsInfo.Apply();

        UpdateLandmarks(pLandmarks);


    }

    public void UpdateLandmarks(Landmark[] pLandmarks) {
        for (int i = 0; i < pLandmarks.Length; i++) {
            if (i < mColors.Length) {
                // Alpha becomes a grey level with opaque alpha, so alpha 0.5 gives (0.5, 0.5, 0.5,
                // 1).
                mColors[i] = new Color(pLandmarks[i].alpha, pLandmarks[i].alpha, pLandmarks[i].alpha, 1);
            }
        }
        // Apply uploads the changed pixels, and both materials then receive the same texture under
        // _Infos.
        lColorsInfo.SetPixels(mColors);
        lColorsInfo.Apply();
        // Renderer.material returns this renderer's own material instance, so the texture is set
        // for this group only.
        mNamesRdr.material.SetTexture("_Infos", lColorsInfo);
        mLinksRdr.material.SetTexture("_Infos", lColorsInfo);

    }

    void GenerateObjectOnGround(Vector3[] pPositions) {
        GameObject tGround = new GameObject("Ground");
        tGround.transform.SetParent(transform);
        MeshFilter tMesh = tGround.AddComponent<MeshFilter>();
        Renderer mRenderer = tGround.AddComponent<MeshRenderer>();
        mRenderer.material = Resources.Load<Material>("landmarkOnGround");

        Vector2 size = new Vector2(0.5f, 0.5f);

        Vector3[] tVert = new Vector3[pPositions.Length * 4];
        Vector2[] tUV = new Vector2[pPositions.Length * 4];
        Vector4[] tTangents = new Vector4[pPositions.Length * 4];
        int[] tTri = new int[(pPositions.Length * 3) * 2];

        int tPVert = 0;
        int tPTri = 0;

        Vector3 tCornHL = new Vector3(-size.x, 0.05f, -size.y);
        Vector3 tCornHR = new Vector3(-size.x, 0.05f, size.y);
        Vector3 tCornBR = new Vector3(size.x, 0.05f, size.y);
        Vector3 tCornBL = new Vector3(size.x, 0.05f, -size.y);

        Vector2 uvHL = new Vector2(0, 0);
        Vector2 uvHR = new Vector2(0, 1);
        Vector2 uvBR = new Vector2(1, 1);
        Vector2 uvBL = new Vector2(1, 0);

        for (int i = 0; i < pPositions.Length; i++) {
            tVert[tPVert + 0] = pPositions[i] + tCornHL;
            tUV[tPVert + 0] = uvHL;
            tVert[tPVert + 1] = pPositions[i] + tCornHR;
            tUV[tPVert + 1] = uvHR;
            tVert[tPVert + 2] = pPositions[i] + tCornBR;
            tUV[tPVert + 2] = uvBR;
            tVert[tPVert + 3] = pPositions[i] + tCornBL;
            tUV[tPVert + 3] = uvBL;

            var x = (i % 128) / 128f + 1f / 256f;
            var y = ((i - (i % 128)) / 128f) + 1f / 256f;
            Vector3 tPosition = new Vector3(x, y, 0f);

            tTangents[tPVert + 0] = tPosition;
            tTangents[tPVert + 1] = tPosition;
            tTangents[tPVert + 2] = tPosition;
            tTangents[tPVert + 3] = tPosition;

            tTri[tPTri++] = tPVert;
            tTri[tPTri++] = tPVert + 1;
            tTri[tPTri++] = tPVert + 2;

            tTri[tPTri++] = tPVert;
            tTri[tPTri++] = tPVert + 2;
            tTri[tPTri++] = tPVert + 3;


            tPVert += 4;
        }

        Mesh tMeshC = new Mesh();
        tMeshC.vertices = tVert;
        tMeshC.uv = tUV;
        tMeshC.triangles = tTri;
        tMeshC.tangents = tTangents;

        tMesh.mesh = tMeshC;
    }

    void GenerateLinkObject(Vector3[] pPositions) {
        GameObject tLink= new GameObject("Links");
        tLink.transform.parent = transform;
        MeshFilter tLinkMF = tLink.AddComponent<MeshFilter>();
        mLinksRdr = tLink.AddComponent<MeshRenderer>();
        mLinksRdr.material = Resources.Load<Material>("link");

        // Sent per vertex in the tangent as (0.2, 15, 0, 0), the same for every link.
        Vector2 size = new Vector2(0.2f, 15f);

        Vector3[] tVert = new Vector3[pPositions.Length * 4];
        Vector2[] tUV = new Vector2[pPositions.Length * 4];
        Vector4[] tTangents = new Vector4[pPositions.Length * 4];
        Color[] tColor = new Color[pPositions.Length * 4];
        int[] tTri = new int[(pPositions.Length * 3) * 2];

        int tPVert = 0;
        int tPTri = 0;

        Vector2 uvHL = new Vector2(0, 0);
        Vector2 uvHR = new Vector2(0, 1);
        Vector2 uvBR = new Vector2(1, 1);
        Vector2 uvBL = new Vector2(1, 0);


        for (int i = 0; i < pPositions.Length; i++) {
            Color tC = Color.white;
            // The vertex colour addresses this landmark's pixel in the 32 x 32 texture. Red is
            // column i mod 32 and green is row i div 32, each divided by 32, plus 1/64 (half a
            // pixel) to land on the pixel centre. For i = 33 this gives column 1, row 1, red =
            // green = 0.046875, which is pixel 33 in GetPixels order.
            tC.r = (i % 32) / 32f + 0.015625f;
            tC.g = (Mathf.FloorToInt(i / 32f)) / 32f + 0.015625f;


            // All four vertices sit at the landmark's position and differ only in UV, so the mesh
            // itself holds a zero-size quad per landmark.
            tVert[tPVert + 0] = pPositions[i];
            tUV[tPVert + 0] = uvHL;
            tColor[tPVert + 0] = tC;

            tVert[tPVert + 1] = pPositions[i];
            tUV[tPVert + 1] = uvHR;
            tColor[tPVert + 1] = tC;

            tVert[tPVert + 2] = pPositions[i];
            tUV[tPVert + 2] = uvBR;
            tColor[tPVert + 2] = tC;

            tVert[tPVert + 3] = pPositions[i];
            tUV[tPVert + 3] = uvBL;
            tColor[tPVert + 3] = tC;

            tTangents[tPVert + 0] = size;
            tTangents[tPVert + 1] = size;
            tTangents[tPVert + 2] = size;
            tTangents[tPVert + 3] = size;

            // Each quad has two triangles, (0,1,2) and (0,2,3), giving six indices per landmark to
            // match the array size.
            tTri[tPTri++] = tPVert;
            tTri[tPTri++] = tPVert + 1;
            tTri[tPTri++] = tPVert + 2;

            tTri[tPTri++] = tPVert;
            tTri[tPTri++] = tPVert + 2;
            tTri[tPTri++] = tPVert + 3;


            tPVert += 4;
        }

        Mesh tlinkMesh = new Mesh();
        tlinkMesh.vertices = tVert;
        tlinkMesh.uv = tUV;
        tlinkMesh.triangles = tTri;
        tlinkMesh.tangents = tTangents;
        tlinkMesh.colors = tColor;

        tLinkMF.mesh = tlinkMesh;


    }

    void GenerateName(Landmark[] pLandmarks) {
        GameObject tNam = new GameObject("Names");
        tNam.transform.parent = transform;
        MeshFilter tNamMF = tNam.AddComponent<MeshFilter>();
        mNamesRdr = tNam.AddComponent<MeshRenderer>();
        mNamesRdr.material = Resources.Load<Material>("landmark");

        Vector3[] tVert = new Vector3[pLandmarks.Length * 4];
        Vector2[] tUV = new Vector2[pLandmarks.Length * 4];
        Vector4[] tTangents = new Vector4[pLandmarks.Length * 4];
        Color[] tColor = new Color[pLandmarks.Length * 4];
        int[] tTri = new int[(pLandmarks.Length * 3) * 2];

        int tPVert = 0;
        int tPTri = 0;

        Vector2 uvHL = new Vector2(0, 0);
        Vector2 uvHR = new Vector2(0, 1);
        Vector2 uvBR = new Vector2(1, 1);
        Vector2 uvBL = new Vector2(1, 0);

        // The label atlas is read from "<department>_landmarks_texture.png".
        string path = dptName + "_landmarks_texture.png";
        path = MediaManager.GetInstance().GetFile(path);
        mNamesRdr.material.mainTexture = TexturesUtils.TextureFromFile(path, FilterMode.Trilinear, TextureWrapMode.Clamp);
        float tImageWidth = mNamesRdr.material.mainTexture.width;
        // Atlas width relative to 2048, so a 1024-wide atlas gives _LandmarkScale 0.5.
        mNamesRdr.material.SetFloat("_LandmarkScale", tImageWidth / 2048);

        for (int i = 0; i < pLandmarks.Length; i++) {
            Color tC = Color.white;
            // Uses the same pixel addressing as the links, so a landmark's label and link read the
            // same alpha.
            tC.r = (i % 32) / 32f + 0.015625f;
            tC.g = (Mathf.FloorToInt(i / 32f)) / 32f + 0.015625f;


            tVert[tPVert + 0] = pLandmarks[i].worldPos;
            tUV[tPVert + 0] = uvHL;
            tColor[tPVert + 0] = tC;

            tVert[tPVert + 1] = pLandmarks[i].worldPos;
            tUV[tPVert + 1] = uvHR;
            tColor[tPVert + 1] = tC;

            tVert[tPVert + 2] = pLandmarks[i].worldPos;
            tUV[tPVert + 2] = uvBR;
            tColor[tPVert + 2] = tC;

            tVert[tPVert + 3] = pLandmarks[i].worldPos;
            tUV[tPVert + 3] = uvBL;
            tColor[tPVert + 3] = tC;

            // All four components are divided by the atlas width. With width 1024, textureCoords
            // (512, 256, 128, 32) become (0.5, 0.25, 0.125, 0.03125).
            var tTexCoord = pLandmarks[i].textureCoords / tImageWidth;

            tTangents[tPVert + 0] = tTexCoord;
            tTangents[tPVert + 1] = tTexCoord;
            tTangents[tPVert + 2] = tTexCoord;
            tTangents[tPVert + 3] = tTexCoord;

            tTri[tPTri++] = tPVert;
            tTri[tPTri++] = tPVert + 1;
            tTri[tPTri++] = tPVert + 2;

            tTri[tPTri++] = tPVert;
            tTri[tPTri++] = tPVert + 2;
            tTri[tPTri++] = tPVert + 3;


            tPVert += 4;
        }

        Mesh tNamesMesh = new Mesh();
        tNamesMesh.vertices = tVert;
        tNamesMesh.uv = tUV;
        tNamesMesh.triangles = tTri;
        tNamesMesh.tangents = tTangents;
        tNamesMesh.colors = tColor;

        tNamMF.mesh = tNamesMesh;

    }
}
