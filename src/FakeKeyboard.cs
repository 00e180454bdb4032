using UnityEngine;

/// <summary>
/// Clavier affiché à l'écran de la borne (posé dans le prefab du menu) ; Instance est le clavier de la scène.
/// </summary>
public class FakeKeyboard : MonoBehaviour
{
    public static FakeKeyboard Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
