using System.Collections;
using UnityEngine;

/// <summary>
/// Menu créé depuis un gabarit : TStyle et TData listent les clés de style et de données qu'il lit.
/// </summary>
public interface IMenu<out TStyle, out TData> where TStyle : InfosEnum where TData : InfosEnum
{
    RectTransform RectTr { get; set; }

    DataNode CurrentData { get; set; }

    bool IsSelected { get; set; }

    bool IsPopup { get; }

    void Init(DataNode pDesc, Transform pParent, Style pStyle);

    IEnumerator OnOpen();

    IEnumerator OnClose();

    void Select(DataNode pNode);

    void Deselect(DataNode pNode);
}
