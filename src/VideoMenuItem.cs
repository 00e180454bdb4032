/*
 * Declares the data key for a video reference, plus a menu row that plays that video into a
 * RawImage through a RenderTexture in place of the base row's layout.
 */
using UnityEngine;
using UnityEngine.UI ;
using UnityEngine.EventSystems;
using UnityEngine.Video;

public class VideoMenuItemStyle : SimpleMenuItemStyle
{
    public override string GetRefClassName() { return "VideoMenuItem";}
    public VideoMenuItemStyle(string name,InfosType type,string desc) : base(name,type,desc){}
}
public class VideoMenuItemData : SimpleMenuItemData
{
    public override string GetRefClassName() { return "VideoMenuItem";}
    public VideoMenuItemData(string name,InfosType type,string desc) : base(name,type,desc){}
    public static VideoMenuItemData Video = new VideoMenuItemData("video",InfosType.Video,"Référence de la vidéo");
}

public class VideoMenuItem : SimpleMenuItem,IMenu <VideoMenuItemStyle,VideoMenuItemData>
{
    private RawImage img ;
    private VideoPlayer player ; 
    /// <summary>
    /// Replaces base Init entirely and sets up only the data, parent, URL and video surface, so no
    /// style, name text or separator is applied.
    /// </summary>
    public override void Init(DataNode pData, Transform pParent,Style pStyle)
    {
        CurrentData = pData;
        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(pParent);
        img = GetComponentInChildren<RawImage>();
        player = GetComponentInChildren<VideoPlayer>();
        player.url = MediaManager.GetInstance().GetVideo(CurrentData.ContentNode[VideoMenuItemData.Video.Value].Value) ;
        // 500x282 pixels with a 24-bit depth buffer; the player renders into it and the RawImage
        // displays it.
        RenderTexture tex = new RenderTexture(500, 282, 24);
        player.targetTexture = tex;
        img.texture = tex;

        Url = pData.Url;
    }

    /// <summary>
    /// Left empty, so selection changes neither the tint nor the map mode.
    /// </summary>
    public override void Select(DataNode pData)
    {
        
    }


    public override void Deselect(DataNode pData)
    {

    }
}
