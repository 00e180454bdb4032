using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Lecteur vidéo de l'interface : l'image du VideoPlayer (Player) dans le RawImage de l'objet, et un bouton lecture/pause
/// (PlayButton). Une vidéo est lue depuis le dossier des médias, d'après son adresse ou son fichier.
/// </summary>
public class UIVideoPlayer : MonoBehaviour
{
    public VideoPlayer Player;
    public Button PlayButton;

    private bool mPlayWhenSet;

    /// <summary>
    /// Crée un lecteur (sans lecture automatique) dans pParent.
    /// </summary>
    public static UIVideoPlayer CreateVideoPlayer(RectTransform pParent)
    {
        GameObject lObject = new GameObject("UIVideoPlayer");
        lObject.AddComponent<RectTransform>().SetParent(pParent, false);
        lObject.AddComponent<RawImage>();
        UIVideoPlayer lPlayer = lObject.AddComponent<UIVideoPlayer>();
        lPlayer.Player = lObject.AddComponent<VideoPlayer>();
        GameObject lButton = new GameObject("PlayButton");
        lButton.AddComponent<RectTransform>().SetParent(lObject.transform, false);
        lButton.AddComponent<Image>();
        lPlayer.PlayButton = lButton.AddComponent<Button>();
        // A player created here does not play on SetVideo; it waits for PlayButton.
        lPlayer.Init(false);
        return lPlayer;
    }

    /// <summary>
    /// Relie le bouton lecture/pause ; si pPlayWhenSet, chaque vidéo donnée à SetVideo est lue aussitôt.
    /// </summary>
    public void Init(bool pPlayWhenSet)
    {
        mPlayWhenSet = pPlayWhenSet;
        // Removing first means calling Init again does not register PlayPause twice. A second
        // listener would toggle twice per click and cancel the first.
        PlayButton.onClick.RemoveListener(PlayPause);
        PlayButton.onClick.AddListener(PlayPause);
    }

    public void SetActiveButtons(bool pActive)
    {
        PlayButton.gameObject.SetActive(pActive);
    }

    /// <summary>
    /// Prépare la vidéo pVideo (adresse ou fichier, cherchée dans les médias), et la lit si le lecteur le demande.
    /// </summary>
    public void SetVideo(string pVideo)
    {
        Player.url = MediaManager.GetInstance().GetVideo(pVideo);
        if (Player.targetTexture == null)
        {
            // The render texture is created once, at a fixed 1280x720 with a 24-bit depth buffer,
            // and reused for every later video whatever its size.
            Player.targetTexture = new RenderTexture(1280, 720, 24);
        }
        GetComponent<RawImage>().texture = Player.targetTexture;
        Player.Prepare();
        if (mPlayWhenSet)
        {
            Player.Play();
        }
    }

    public void SetFrame(long pFrame)
    {
        Player.frame = pFrame;
    }

    /// <summary>
    /// Arrête la lecture ; pRewind revient au début.
    /// </summary>
    public void Stop(bool pRewind)
    {
        if (pRewind)
        {
            // VideoPlayer.Stop returns to the start of the video; Pause keeps the current frame.
            Player.Stop();
        }
        else
        {
            Player.Pause();
        }
    }

    /// <summary>
    /// Arrête et retire la vidéo.
    /// </summary>
    public void ResetVideo()
    {
        Player.Stop();
        // The target texture is kept on Player for the next SetVideo; only the RawImage stops
        // showing it.
        Player.url = null;
        GetComponent<RawImage>().texture = null;
    }

    private void OnDestroy()
    {
        // This destroys whatever texture Player targets, including one assigned from outside this
        // class.
        Destroy(Player.targetTexture);
    }

    private void PlayPause()
    {
        if (Player.isPlaying)
        {
            Player.Pause();
        }
        else
        {
            Player.Play();
        }
    }
}
