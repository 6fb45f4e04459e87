using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The one scene, built as a scene file would load it: a GameObject per component, its serialized
/// fields filled while inactive, then each activated in list order.
/// </summary>
public static class Scene
{
    // Each entry's last type is the scene's component; those before it are siblings it reads in
    // Awake, so they are added first.
    private static readonly Type[][] ENTRIES =
    {
        new[] { typeof(GameData) },
        new[] { typeof(AudioManager) },
        new[] { typeof(InformationPopup) },
        new[] { typeof(MenuInformationPopup) },
        new[] { typeof(MenuPopup) },
        new[] { typeof(SaveIcon) },
        new[] { typeof(Camera), typeof(MenuUICamera) },
        new[] { typeof(FastForwardArea) },
        new[] { typeof(DungeonPopup) },
        new[] { typeof(GoogleAdsManager) },
        new[] { typeof(Dungeon) },
        new[] { typeof(MenuCanvas) },
        new[] { typeof(GemShop) },
        new[] { typeof(Queen) },
        new[] { typeof(EvilPurpleOrb) },
        new[] { typeof(VideoItemCanvas) },
        new[] { typeof(GameOverCanvas) },
        new[] { typeof(MeshRenderer), typeof(VideoItem) },
        new[] { typeof(TileManager) },
        new[] { typeof(Camera), typeof(DungeonCamera) },
        new[] { typeof(Tutorial) },
        new[] { typeof(DungeonExitBtn) },
    };

    public const float FRAME_TIME = 1f / 60f;
    private const BindingFlags ALL_INSTANCE = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    private static readonly Dictionary<Type, Component> _components = new Dictionary<Type, Component>();

    /// <summary>
    /// Destroys what was there and builds the scene anew; no frame has run yet.
    /// </summary>
    public static void Build()
    {
        EngineLoop.Reset();
        GoogleMobileAds.Api.RewardBasedVideoAd.ResetInstance();
        _components.Clear();

        List<GameObject> gameObjects = new List<GameObject>();
        foreach (Type[] entry in ENTRIES)
        {
            Type type = entry[entry.Length - 1];
            GameObject gameObject = new GameObject(type.Name);
            gameObject.SetActive(false);
            foreach (Type componentType in entry)
            {
                _components[componentType] = AddComponent(gameObject, componentType);
            }
            gameObjects.Add(gameObject);
        }

        foreach (Type[] entry in ENTRIES)
        {
            FillFields(_components[entry[entry.Length - 1]]);
        }
        // The camera that films the queen's soul fits itself to the screen.
        _components[typeof(ViewportHandler)] = Field<Camera>(_components[typeof(GameOverCanvas)], "_queenSoulCamera").gameObject.AddComponent<ViewportHandler>();
        // Links a scene makes by hand: the exit button moves itself, and the tutorial measures its
        // own canvas, which covers the screen.
        FindField(typeof(DungeonExitBtn), "_rectTrans").SetValue(_components[typeof(DungeonExitBtn)], _components[typeof(DungeonExitBtn)].transform);
        RectTransform tutorialCanvasRect = (RectTransform)Field<Canvas>(_components[typeof(Tutorial)], "_tutorialCanvas").transform;
        tutorialCanvasRect.sizeDelta = new Vector2(Screen.width, Screen.height);
        FindField(typeof(Tutorial), "_tutorialCanvasRect").SetValue(_components[typeof(Tutorial)], tutorialCanvasRect);

        foreach (GameObject gameObject in gameObjects)
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Runs frames of 1/60 s for that many seconds.
    /// </summary>
    public static void Wait(float inSeconds)
    {
        for (int frames = (int)Math.Round(inSeconds * 60f); frames > 0; frames--)
        {
            EngineLoop.RunFrame(FRAME_TIME);
        }
    }

    /// <summary>
    /// The scene's component of that type, or null.
    /// </summary>
    public static Component Find(Type inType)
    {
        _components.TryGetValue(inType, out Component component);
        return component;
    }

    public static T Get<T>() where T : Component
    {
        return (T)Find(typeof(T));
    }

    /// <summary>
    /// The value of a field of any visibility, as a test or the host reads what the inspector shows.
    /// </summary>
    public static T Field<T>(object inOwner, string inFieldName)
    {
        return (T)FindField(inOwner.GetType(), inFieldName).GetValue(inOwner);
    }

    public static FieldInfo FindField(Type inType, string inFieldName)
    {
        for (Type type = inType; type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(inFieldName, ALL_INSTANCE | BindingFlags.Static | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                return field;
            }
        }
        return null;
    }

    private static Component AddComponent(GameObject inGameObject, Type inType)
    {
        MethodInfo addComponent = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(inType);
        return (Component)addComponent.Invoke(inGameObject, null);
    }

    /// <summary>
    /// A field of a type the scene holds points at it; any other empty engine field gets a new
    /// GameObject named Owner.field with that component, a straight-line curve or a 0.5 s clip.
    /// </summary>
    private static void FillFields(Component inOwner)
    {
        for (Type type = inOwner.GetType(); type.Assembly != typeof(GameObject).Assembly; type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(ALL_INSTANCE | BindingFlags.DeclaredOnly))
            {
                if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.GetValue(inOwner) != null)
                {
                    continue;
                }
                string name = inOwner.GetType().Name + "." + field.Name;
                Type fieldType = field.FieldType;
                object value = null;
                if (_components.ContainsKey(fieldType))
                {
                    value = _components[fieldType];
                }
                else if (typeof(Transform).IsAssignableFrom(fieldType))
                {
                    value = new GameObject(name).transform;
                }
                else if (typeof(Component).IsAssignableFrom(fieldType))
                {
                    value = AddComponent(new GameObject(name), fieldType);
                }
                else if (fieldType == typeof(GameObject))
                {
                    value = new GameObject(name);
                }
                else if (fieldType == typeof(AudioClip))
                {
                    value = AudioClip.Create(field.Name.TrimStart('_'), 22050, 1, 44100, false);
                }
                else if (fieldType == typeof(AnimationCurve))
                {
                    value = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
                }
                field.SetValue(inOwner, value);
            }
        }
    }
}
