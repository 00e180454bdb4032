// Stand-in for Unity's player and scene (not rebuilt here): starts the application component and runs the typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>The player's commands; each call returns what the program and the command printed.</summary>
public class PlayerHost
{
    private const int cDragMoves = 10;

    /// <summary>
    /// Starts from an empty scene: sets Application.streamingAssetsPath (and the Resources folder beside it, else
    /// ./Resources), adds the MonoBehaviour class named pAppClass of Assembly-CSharp to a new object and runs a first frame.
    /// </summary>
    public string Start(string pAppClass, string pStreamingAssets)
    {
        Type lType = Array.Find(Assembly.Load("Assembly-CSharp").GetTypes(), pType => (pType.Name == pAppClass || pType.FullName == pAppClass) && typeof(MonoBehaviour).IsAssignableFrom(pType) && !pType.IsAbstract);
        if (lType == null)
        {
            throw new ArgumentException("No MonoBehaviour class named " + pAppClass + " in Assembly-CSharp");
        }
        return Capture(() =>
        {
            PlayerLoop.Reset();
            string lStreamingAssets = Path.TrimEndingDirectorySeparator(Path.GetFullPath(pStreamingAssets ?? "StreamingAssets"));
            string lResources = Path.Combine(Path.GetDirectoryName(lStreamingAssets), "Resources");
            Application.streamingAssetsPath = lStreamingAssets;
            Resources.RootPath = Directory.Exists(lResources) ? lResources : Path.GetFullPath("Resources");
            new GameObject(lType.Name).AddComponent(lType);
            PlayerLoop.Step();
        });
    }

    /// <summary>Runs one command line: wait, screen, where, click, tap, drag or key.</summary>
    public string Execute(string pCommandLine)
    {
        string[] lWords = pCommandLine.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (lWords.Length == 0)
        {
            return "";
        }
        string lArgument = pCommandLine.Trim().Substring(lWords[0].Length).Trim();
        float[] lNumbers = Array.ConvertAll(lWords, pWord => float.TryParse(pWord, NumberStyles.Float, CultureInfo.InvariantCulture, out float lValue) ? lValue : float.NaN);
        switch (lWords[0])
        {
            case "wait" when lWords.Length == 2 && !float.IsNaN(lNumbers[1]):
                return Capture(() => PlayerLoop.Run(lNumbers[1]));
            case "screen" when lWords.Length == 1:
                return Capture(() =>
                {
                    PlayerLoop.mRoots.ForEach(pRoot => PrintScreen(pRoot, pRoot.name, false));
                    PlayerLoop.mRoots.ForEach(pRoot => PrintWorld(pRoot, pRoot.name));
                    PlayerLoop.mRoots.ForEach(pRoot => PrintMapObjects(pRoot));
                    PlayerLoop.mRoots.ForEach(pRoot => PrintLabels(pRoot));
                    PlayerLoop.mRoots.ForEach(pRoot => PrintWorldObject(pRoot));
                });
            case "where" when lArgument.Length > 0:
                return Capture(() => Where(lArgument));
            case "click" when lArgument.Length > 0:
                return Capture(() => Click(lArgument));
            case "tap" when lWords.Length == 3 && !float.IsNaN(lNumbers[1] + lNumbers[2]):
                return Capture(() => Touch(new Vector2(lNumbers[1], lNumbers[2]), new Vector2(lNumbers[1], lNumbers[2]), 0));
            case "drag" when lWords.Length == 5 && !float.IsNaN(lNumbers[1] + lNumbers[2] + lNumbers[3] + lNumbers[4]):
                return Capture(() => Touch(new Vector2(lNumbers[1], lNumbers[2]), new Vector2(lNumbers[3], lNumbers[4]), cDragMoves));
            case "key" when lWords.Length == 2 && Enum.TryParse(lWords[1], true, out KeyCode lKey):
                return Capture(() =>
                {
                    Input.mKeyDown = lKey;
                    PlayerLoop.Step();
                    Input.Clear();
                });
            case "wait":
            case "screen":
            case "where":
            case "click":
            case "tap":
            case "drag":
            case "key":
                return "Error: usage: wait <seconds> | screen | where <path> | click <path or text> | tap <x> <y> | drag <x1> <y1> <x2> <y2> | key <KeyCode>" + Environment.NewLine;
            default:
                return "Error: unknown command '" + lWords[0] + "'" + Environment.NewLine;
        }
    }

    /// <summary>Runs the action with the standard output captured; exceptions are printed as Unity logs them.</summary>
    private static string Capture(Action pAction)
    {
        TextWriter lOut = Console.Out;
        StringWriter lCaptured = new StringWriter();
        Console.SetOut(lCaptured);
        try
        {
            pAction();
        }
        catch (Exception lException)
        {
            Debug.LogException(lException);
        }
        finally
        {
            Console.SetOut(lOut);
        }
        return lCaptured.ToString();
    }

    /// <summary>Each active object under a Canvas, by path, with its text, or its image's sprite and colour (0-255).</summary>
    private static void PrintScreen(GameObject pObject, string pPath, bool pInCanvas)
    {
        if (!pObject.activeSelf)
        {
            return;
        }
        pInCanvas |= pObject.GetComponent<Canvas>() != null;
        if (pInCanvas)
        {
            Text lText = pObject.GetComponent<Text>();
            Image lImage = pObject.GetComponent<Image>();
            if (lText != null && lText.enabled)
            {
                Console.WriteLine(pPath + " \"" + lText.text.Replace("\n", "\\n") + "\"");
            }
            else if (lImage != null && lImage.enabled && lImage.sprite != null)
            {
                Color lColor = lImage.color;
                Console.WriteLine(pPath + " image \"" + lImage.sprite.name + "\" (" + Mathf.RoundToInt(lColor.r * 255f) + ", " + Mathf.RoundToInt(lColor.g * 255f)
                    + ", " + Mathf.RoundToInt(lColor.b * 255f) + ", " + Mathf.RoundToInt(lColor.a * 255f) + ")");
            }
            else
            {
                Console.WriteLine(pPath);
            }
        }
        foreach (Transform lChild in pObject.transform.mChildren.ToArray())
        {
            PrintScreen(lChild.gameObject, pPath + "/" + lChild.name, pInCanvas);
        }
    }

    /// <summary>Each active object drawn on the "Terrain" layer (the terrain's tiles), by path, with its place and material, and each active particle system, by path, with its place.</summary>
    private static void PrintWorld(GameObject pObject, string pPath)
    {
        if (!pObject.activeSelf)
        {
            return;
        }
        Renderer lRenderer = pObject.GetComponent<Renderer>();
        if (pObject.layer == LayerMask.NameToLayer("Terrain") && lRenderer != null)
        {
            Console.WriteLine("terrain " + pPath + " at " + pObject.transform.position + " material " + lRenderer.material.name);
        }
        if (pObject.GetComponent<ParticleSystem>() != null)
        {
            Console.WriteLine("particles " + pPath + " at " + pObject.transform.position);
        }
        foreach (Transform lChild in pObject.transform.mChildren.ToArray())
        {
            PrintWorld(lChild.gameObject, pPath + "/" + lChild.name);
        }
    }

    /// <summary>Each shown map object: its kind, its node's URL and its place in the world.</summary>
    private static void PrintMapObjects(GameObject pObject)
    {
        if (!pObject.activeSelf)
        {
            return;
        }
        MapObject lMapObject = pObject.GetComponent<MapObject>();
        if (lMapObject != null)
        {
            Console.WriteLine("map " + lMapObject.GetType().Name + " " + (lMapObject.Data != null ? lMapObject.Data.Url : pObject.name) + " at " + lMapObject.WorldCoordinates);
        }
        foreach (Transform lChild in pObject.transform.mChildren.ToArray())
        {
            PrintMapObjects(lChild.gameObject);
        }
    }

    /// <summary>
    /// Each place-name label that the landmarks' shader would show (LandmarksGroup: its alpha, which the group writes in its
    /// "_Infos" texture, above zero): "label <name> at <place> alpha <alpha>".
    /// </summary>
    private static void PrintLabels(GameObject pObject)
    {
        foreach (LandmarksGroup lGroup in pObject.GetComponentsInChildren<LandmarksGroup>())
        {
            Landmark[] lLandmarks = (Landmark[])typeof(LandmarksGroup).GetField("mLandmarks", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(lGroup);
            foreach (Landmark lLandmark in lLandmarks ?? new Landmark[0])
            {
                if (lLandmark.alpha > 0f)
                {
                    Console.WriteLine("label " + lLandmark.landmarkName + " at " + lLandmark.worldPos + " alpha " + Mathf.Format(lLandmark.alpha));
                }
            }
        }
    }

    /// <summary>
    /// The place and rotation of an active object, by path: "<path> at (x, y, z) rotation (x, y, z)" (an object of the
    /// interface is placed in screen pixels, origin bottom-left; the rotation is in degrees, the camera's y its heading).
    /// </summary>
    private static void Where(string pPath)
    {
        GameObject lTarget = FindByPath(pPath);
        if (lTarget == null)
        {
            Console.WriteLine("Error: no active object '" + pPath + "'");
            return;
        }
        Console.WriteLine(pPath + " at " + lTarget.transform.position + " rotation " + lTarget.transform.eulerAngles);
    }

    /// <summary>
    /// A shown object that the program draws in the world apart from the content and the terrain (a computed track, a flag,
    /// a pin): "line <name> from <first point> to <last point>" or "object <name> at <place>".
    /// </summary>
    private static void PrintWorldObject(GameObject pRoot)
    {
        LineRenderer lLine = pRoot.GetComponent<LineRenderer>();
        Renderer lRenderer = pRoot.GetComponentInChildren<Renderer>();
        if (!pRoot.activeSelf || pRoot.GetComponentsInChildren<MapObject>(true).Length > 0 || pRoot.GetComponentsInChildren<LandmarksGroup>(true).Length > 0)
        {
            return;
        }
        if (lLine != null && lLine.positionCount > 0)
        {
            Console.WriteLine("line " + pRoot.name + " from " + lLine.GetPosition(0) + " to " + lLine.GetPosition(lLine.positionCount - 1));
        }
        else if (lRenderer != null && lRenderer.gameObject.layer != LayerMask.NameToLayer("Terrain"))
        {
            Console.WriteLine("object " + pRoot.name + " at " + pRoot.transform.position);
        }
    }

    /// <summary>
    /// Pointer down, up and click on the first handlers at or above the object, then a frame in which the touch ends at
    /// the object's place: the program's Input sees a touch of the screen, as in a tap's last frame.
    /// </summary>
    private static void Click(string pPathOrText)
    {
        GameObject lTarget = FindByPath(pPathOrText);
        foreach (GameObject lRoot in PlayerLoop.mRoots)
        {
            lTarget = lTarget ?? FindByText(lRoot, pPathOrText);
        }
        if (lTarget == null)
        {
            Console.WriteLine("Error: no active object or text '" + pPathOrText + "'");
            return;
        }
        Vector3 lCenter = lTarget.transform.position;
        if (lTarget.transform is RectTransform lRect)
        {
            Rect lArea = lRect.rect;
            lCenter = lRect.TransformPoint(new Vector3(lArea.x + lArea.width / 2f, lArea.y + lArea.height / 2f, 0f));
        }
        if (PointerInput.Click(lTarget, lCenter) == null)
        {
            Console.WriteLine("Error: nothing at or above '" + pPathOrText + "' handles a click");
        }
        Input.SetTouch(TouchPhase.Ended, lCenter);
        PlayerLoop.Step();
        Input.Clear();
    }

    /// <summary>The first active object at that path from a root of the scene, else null.</summary>
    private static GameObject FindByPath(string pPath)
    {
        GameObject lTarget = null;
        foreach (GameObject lRoot in PlayerLoop.mRoots)
        {
            lTarget = lTarget ?? FindByPath(lRoot, pPath.Split('/'), 0);
        }
        return lTarget;
    }

    private static GameObject FindByPath(GameObject pObject, string[] pNames, int pIndex)
    {
        if (!pObject.activeSelf || pObject.name != pNames[pIndex])
        {
            return null;
        }
        if (pIndex == pNames.Length - 1)
        {
            return pObject;
        }
        GameObject lFound = null;
        foreach (Transform lChild in pObject.transform.mChildren)
        {
            lFound = lFound ?? FindByPath(lChild.gameObject, pNames, pIndex + 1);
        }
        return lFound;
    }

    private static GameObject FindByText(GameObject pObject, string pText)
    {
        if (!pObject.activeSelf)
        {
            return null;
        }
        Text lText = pObject.GetComponent<Text>();
        if (lText != null && lText.enabled && lText.text.Trim() == pText)
        {
            return pObject;
        }
        GameObject lFound = null;
        foreach (Transform lChild in pObject.transform.mChildren)
        {
            lFound = lFound ?? FindByText(lChild.gameObject, pText);
        }
        return lFound;
    }

    /// <summary>A touch (and mouse button 0): Began, pMoves frames Moved towards pTo, then Ended, one frame each.</summary>
    private static void Touch(Vector2 pFrom, Vector2 pTo, int pMoves)
    {
        Input.SetTouch(TouchPhase.Began, pFrom);
        PlayerLoop.Step();
        for (int i = 1; i <= pMoves; i++)
        {
            Input.SetTouch(TouchPhase.Moved, Vector2.Lerp(pFrom, pTo, i / (float)pMoves));
            PlayerLoop.Step();
        }
        Input.SetTouch(TouchPhase.Ended, pTo);
        PlayerLoop.Step();
        Input.Clear();
    }
}
