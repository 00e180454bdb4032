using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Recherche du gabarit Departemental (sur la zone de recherche du prefab DepartementalMenu) : toucher le champ inField
/// ouvre le clavier de la borne et la page de recherche du menu ; chaque lettre tapée liste dans resultList les noeuds du
/// contenu dont le nom contient le texte (majuscules et accents confondus), avec leur gabarit d'élément (behaviour.menu_item) ;
/// toucher un résultat ouvre son noeud.
/// </summary>
public class SearchEngineController : MonoBehaviour
{
    public InputField inField;
    public RectTransform resultList;

    private readonly List<IMenu<InfosEnum, InfosEnum>> mItems = new List<IMenu<InfosEnum, InfosEnum>>();

    private void Start()
    {
        inField.onValueChanged.AddListener(Search);
        CloseKB();
    }

    private void Update()
    {
        if (inField.isFocused && !FakeKeyboard.Instance.gameObject.activeSelf)
        {
            FakeKeyboard.Instance.Show(inField);
            DepartementalMenuManager lManager = (DepartementalMenuManager)BaseApplication.GetInstance().MenuMgr;
            if (!lManager.isSearch)
            {
                lManager.SwitchSearch();
            }
        }
    }

    public void CloseKB()
    {
        FakeKeyboard.Instance.Hide();
        inField.DeactivateInputField();
    }

    public void ClearItems()
    {
        foreach (IMenu<InfosEnum, InfosEnum> lItem in mItems)
        {
            StartCoroutine(lItem.OnClose());
        }
        mItems.Clear();
    }

    private void Search(string pText)
    {
        ClearItems();
        pText = pText.Trim();
        if (pText.Length == 0)
        {
            return;
        }
        MenuManager lMenuManager = BaseApplication.GetInstance().MenuMgr;
        CompareInfo lCompare = CultureInfo.InvariantCulture.CompareInfo;
        foreach (DataNode lNode in DataManager.GetInstance().GetAllNode(LanguageManager.CurrentLanguage))
        {
            string lTemplate = lNode.Behaviour.MenuItemTemplate;
            if (string.IsNullOrEmpty(lTemplate) || lTemplate == SimpleListMenu.cNoMenuItem || string.IsNullOrEmpty(lNode.Name)
                || lCompare.IndexOf(lNode.Name, pText, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) < 0)
            {
                continue;
            }
            IMenu<InfosEnum, InfosEnum> lItem = lMenuManager.CreateFirstMenu(lNode, resultList, lTemplate, lNode.Behaviour.MainStyle);
            if (lItem != null)
            {
                mItems.Add(lItem);
                StartCoroutine(lItem.OnOpen());
            }
        }
    }
}
