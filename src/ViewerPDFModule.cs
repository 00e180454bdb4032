using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Visionneuse du document PDF d'une fiche (content.pdf, lu dans le dossier des médias), au-dessus de l'interface
/// (prefab ViewerPDF) : son titre, le nom de la fiche, et une image par page du document (Pages/Page &lt;n&gt;) ; Close la ferme.
/// Le rendu des pages est celui d'un moteur de rendu PDF : les pages restent ici des images vides.
/// </summary>
public class ViewerPDFModule : MonoBehaviour, IModule
{
    private const string cPrefab = "ViewerPDF";

    private GameObject mViewer;

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        yield break;
    }

    /// <summary>
    /// Ouvre le document de pNode à la place de celui qui est ouvert.
    /// </summary>
    public void SetAndDisplayPDF(DataNode pNode)
    {
        ClosePDF();
        string lPath = MediaManager.GetInstance().GetFile(pNode.ContentNode["pdf"]);
        string lText = File.Exists(lPath) ? Encoding.Latin1.GetString(File.ReadAllBytes(lPath)) : "";
        if (!lText.StartsWith("%PDF"))
        {
            Debug.LogError("Document PDF introuvable ou illisible : " + lPath);
            return;
        }
        // Chaque page est un objet "/Type /Page" ("/Pages" est l'arbre des pages).
        int lPageCount = Regex.Matches(lText, @"/Type\s*/Page\b").Count;
        mViewer = Instantiate(Resources.Load<GameObject>(cPrefab), BaseApplication.GetInstance().MainCanvas.transform);
        mViewer.transform.Find("Title").GetComponent<Text>().text = pNode.Name;
        for (int i = 1; i <= lPageCount; i++)
        {
            GameObject lPage = new GameObject("Page " + i);
            lPage.AddComponent<RectTransform>().SetParent(mViewer.transform.Find("Pages"), false);
            lPage.AddComponent<Image>();
        }
        mViewer.transform.Find("Close").GetComponent<Button>().onClick.AddListener(ClosePDF);
        Debug.Log("Ouverture du PDF " + Path.GetFileName(lPath) + " : " + lPageCount + " page(s)");
    }

    private void ClosePDF()
    {
        if (mViewer != null)
        {
            Destroy(mViewer);
            mViewer = null;
            Debug.Log("Fermeture du PDF");
        }
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        ClosePDF();
        gameObject.SetActive(false);
    }

    public bool SetMode(int pMode)
    {
        return false;
    }

    public void UpdateModule()
    {
        // Le document est lu à son ouverture.
    }

    public void UpdateLanguage()
    {
        // Le document ne dépend pas de la langue.
    }
}
