using System.Linq;
using UnityEngine;

/// <summary>
/// Each test starts from cleared PlayerPrefs and the host's scene, built anew.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        PlayerPrefs.DeleteAll();
        Scene.Build();
    }

    protected static void Wait(float inSeconds)
    {
        Scene.Wait(inSeconds);
    }

    protected static T Field<T>(object inOwner, string inFieldName)
    {
        return Scene.Field<T>(inOwner, inFieldName);
    }

    protected static void Click<TOwner>(string inButtonField) where TOwner : Component
    {
        UnityEngine.UI.Button button = Field<UnityEngine.UI.Button>(Scene.Get<TOwner>(), inButtonField);
        if (button.interactable)
        {
            button.onClick.Invoke();
        }
    }

    protected static AudioSource Music
    {
        get { return Field<AudioSource>(Scene.Get<AudioManager>(), "_musicSource"); }
    }

    /// <summary>
    /// How many effect sources play the clip now.
    /// </summary>
    protected static int SoundsPlaying(string inClipName)
    {
        return Field<AudioSource[]>(Scene.Get<AudioManager>(), "_soundFXSources").Count(s => s.isPlaying && s.clip.name == inClipName);
    }
}
