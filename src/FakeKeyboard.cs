using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Clavier affiché à l'écran de la borne (posé dans le prefab du menu) ; Instance est le clavier de la scène.
/// Montré pour un champ, ses touches (prefab KeyboardKey, nommées par leur lettre) écrivent dans ce champ.
/// </summary>
public class FakeKeyboard : MonoBehaviour
{
    /// <summary>
    /// Keys are created in this AZERTY order, one per letter, each named after its letter.
    /// </summary>
    private const string cLetters = "AZERTYUIOPQSDFGHJKLMWXCVBN";
    private const string cSpaceKey = "Espace";
    private const string cEraseKey = "Effacer";

    public static FakeKeyboard Instance { get; private set; }

    private InputField mTarget;

    private void Awake()
    {
        // Whichever FakeKeyboard wakes last becomes Instance.
        Instance = this;
    }

    /// <summary>
    /// Montre le clavier, qui écrit dans pTarget ; ses touches sont créées la première fois.
    /// </summary>
    public void Show(InputField pTarget)
    {
        mTarget = pTarget;
        gameObject.SetActive(true);
        // Keys are built only while the keyboard has no children. Later calls just change mTarget,
        // which the key actions read when pressed.
        if (transform.childCount == 0)
        {
            foreach (char lLetter in cLetters)
            {
                // Each foreach iteration has its own lLetter, so each key appends its own letter.
                AddKey(lLetter.ToString(), () => mTarget.text += lLetter);
            }
            AddKey(cSpaceKey, () => mTarget.text += " ");
            // Erase drops the last character; an empty field stays empty.
            AddKey(cEraseKey, () => mTarget.text = mTarget.text.Substring(0, System.Math.Max(0, mTarget.text.Length - 1)));
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void AddKey(string pLabel, UnityAction pType)
    {
        GameObject lKey = Instantiate(Resources.Load<GameObject>("KeyboardKey"), transform);
        lKey.name = pLabel;
        lKey.GetComponentInChildren<Text>().text = pLabel;
        lKey.GetComponent<Button>().onClick.AddListener(pType);
    }
}
