/*
 * Builds the Begin and Main scenes by hand: each builder makes GameObjects, adds components and
 * sets their fields by reflection from name and value pairs. Engine runs a builder with Awake held
 * back, so every field is assigned before any script wakes. Templates for roles, bullets and
 * effects go through Engine.Prefab, which takes them out of the live scene, so only their copies
 * run. Scene objects also hold references into each other, such as the door under the home ring
 * that GameWin receives.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the two scenes in code, the way Unity's scene loader would: objects, components, and
/// serialized fields set by name.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer 8; the door's mask 1 &lt;&lt; 8, that is 256, matches the Appearance children that
    /// Look puts on this layer.
    /// </summary>
    private const int RoleLayer = 8;

    public static void BeginScene()
    {
        MainCamera();
        var audio = Make("AudioSystem");
        // Two AudioSources sit on one object: the first carries the music clip, the second has
        // none.
        var bgm = Add<AudioSource>(audio, ("clip", new AudioClip("bgm")));
        Add<AudioSystem>(audio, ("bgmAudioSource", bgm), ("soundAudioSource", Add<AudioSource>(audio)), ("btnSound", new AudioClip("btn")));
        var background = Add<Animator>(Make("Background"));
        var door = Make("Door");
        var button = Add<Button>(Make("StartButton"));
        Add<Begin>(Make("Begin"), ("doorGo", door), ("btn", button), ("doorAnim", Add<Animator>(door)), ("bgAnim", background), ("clickSound", new AudioClip("click")));
    }

    public static void MainScene()
    {
        MainCamera();
        Add<GameSystem>(Make("GameSystem"));

        var home = Make("Home");
        // Behaviour.enabled is a public field, so it is set the same way; the home animator starts
        // off.
        var homeAnim = Add<Animator>(home, ("enabled", false));
        var circle = Make("HomeCircle", home);
        // Scale 5 goes on the circle that Home receives as radiusRefTrans.
        circle.transform.localScale = Vector3.one * 5.0f;
        var ring = Make("HomeRing", home);
        Add<Home>(home, ("rotateTrans", ring.transform), ("radiusRefTrans", circle.transform));
        // A child of the ring at local (0, 2), so it follows the ring that Home receives as
        // rotateTrans.
        var door = Make("Door", ring, 0, 2);
        Add<Door>(door, ("roleLayer", (LayerMask)(1 << RoleLayer)), ("anim", Add<Animator>(door)), ("openEffectGo", Hidden("DoorOpenEffect", door)));
        Circle(door, 0.5f);

        var player = Make("Player");
        player.tag = "Player";
        Add<Rigidbody2D>(player);
        Circle(player, 0.3f);
        Add<Player>(player, ("rotateTrans", Make("PlayerRing", player).transform));
        Add<PlayerEnergy>(player);

        // One sprite and one effect template are shared by Role and Introvert.
        var smile = new Sprite("smile");
        var showEffect = Effect("ShowEffect", null);
        var role = Make("Role");
        var roleLook = Look(role);
        Add<Role>(role, ("appearanceTrans", roleLook.transform), ("spriteRenderer", Add<SpriteRenderer>(roleLook)), ("ownSprite", new Sprite("own")), ("notownSprite", new Sprite("notOwn")), ("maxValueSprite", smile), ("showInOutsideGo", showEffect));
        // The role is fully built before Prefab removes it and its children from the live objects,
        // so it never wakes; RoleSystem holds its Role component.
        Add<RoleSystem>(Make("RoleSystem"), ("roleTemplate", Engine.Prefab(role).GetComponent<Role>()));

        var heart = Make("Heart");
        Add<Rigidbody2D>(heart);
        var heartLook = Make("Appearance", heart);
        Circle(heartLook, 0.25f);
        Add<Heart>(heart, ("appearanceGo", heartLook));

        var bulletSystem = Make("BulletSystem");
        var bullet = Make("Bullet");
        Add<Rigidbody2D>(bullet);
        Circle(bullet, 0.2f);
        Add<Bullet>(bullet, ("hitPlayerEffect", Effect("HitEffect", "hit")));
        Add<BulletRotate>(bullet);
        // Birth corners sit at local (-3, -5) and (3, 5) under BulletSystem.
        Add<BulletSystem>(bulletSystem, ("minBirthPosTrans", Make("BirthMin", bulletSystem, -3, -5).transform), ("maxBirthPosTrans", Make("BirthMax", bulletSystem, 3, 5).transform), ("bulletTemplate", Engine.Prefab(bullet).GetComponent<Bullet>()));

        var introvert = Make("Introvert");
        Add<Rigidbody2D>(introvert);
        var introvertLook = Look(introvert);
        var introvertScript = Add<Introvert>(introvert, ("appearanceGo", introvertLook), ("spriteRenderer", Add<SpriteRenderer>(introvertLook)), ("outsideSprite", new Sprite("outside")), ("inHomeSprite", new Sprite("inHome")), ("maxValueSprite", smile), ("showInOutsideGo", showEffect));
        // The Introvert stays in the scene, so its system gets the live component, not a template.
        Add<IntrovertSystem>(Make("IntrovertSystem"), ("introvert", introvertScript));
        Add<IntrovertEnergy>(Make("IntrovertEnergy"));

        var canvas = Make("Canvas");
        Add<PlayerMoveInput>(Make("TouchPanel", canvas));
        Bar<ShowPlayerEnergy>("PlayerEnergyBar", canvas);
        Bar<ShowIntrovertEnergy>("IntrovertEnergyBar", canvas);
        var tips = Make("Tips", canvas);
        var tip = Make("Tip", tips);
        // Unlike the role and bullet, the tip is not passed to Prefab, so it stays live and active
        // under Tips while TipsSystem holds it as tipTemplate.
        Add<LifeTime>(tip);
        Add<Text>(Make("Text", tip));
        Add<TipsSystem>(tips, ("tipTemplate", tip));
        var guide = Make("StartGuide", canvas);
        Add<StartGuide>(guide, ("guideGos", new[] { Hidden("Guide1", guide), Hidden("Guide2", guide) }));
        var gameOver = Make("GameOverWindow", canvas);
        var overWindow = Make("Window", gameOver);
        Add<GameOverWindow>(gameOver, ("windowGo", overWindow), ("btn", Add<Button>(Make("RestartButton", overWindow))));
        var gameWin = Make("GameWin", canvas);
        var winWindow = Make("Window", gameWin);
        Add<GameWin>(gameWin, ("homeAnim", homeAnim), ("doorGo", door), ("windowGo", winWindow), ("restartBtn", Add<Button>(Make("WinRestartButton", winWindow))), ("exitBtn", Add<Button>(Make("ExitButton", winWindow))), ("textGo", Make("WinText", winWindow)));
    }

    private static void MainCamera()
    {
        var camera = Make("Main Camera");
        camera.tag = "MainCamera";
        // The camera sits ten units behind the z 0 plane on which Make places objects.
        camera.transform.position = new Vector3(0, 0, -10);
        Add<Camera>(camera);
    }

    private static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        // Position is local to the parent: the door made at (0, 2) under the ring stays 2 units up
        // in the ring's space.
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    private static GameObject Hidden(string name, GameObject parent)
    {
        var go = Make(name, parent);
        // Hidden during building, its scripts don't wake until something activates it, since Wake
        // skips inactive objects.
        go.SetActive(false);
        return go;
    }

    private static void Circle(GameObject go, float radius)
    {
        Add<CircleCollider2D>(go, ("radius", radius));
    }

    // The child that a member or the stranger is seen and touched by.
    private static GameObject Look(GameObject owner)
    {
        // Each look child is named Appearance, sits on RoleLayer and has a collider of radius 0.5.
        var look = Make("Appearance", owner);
        look.layer = RoleLayer;
        Circle(look, 0.5f);
        return look;
    }

    private static GameObject Effect(string name, string clip)
    {
        var effect = Make(name);
        // A null clip name leaves the clip null rather than making a clip.
        Add<LifeTime>(effect, ("clip", (clip == null) ? null : new AudioClip(clip)));
        return Engine.Prefab(effect);
    }

    private static void Bar<T>(string name, GameObject canvas) where T : Component, new()
    {
        var go = Make(name, canvas);
        var bar = Make("Bar", go);
        // Both bar types get the same five field names, so each must declare them.
        Add<T>(go, ("appearanceGo", bar), ("barImg", Add<Image>(bar)), ("maxValueEffect", Hidden("MaxEffect", go)), ("addValueSound", new AudioClip("add")), ("maxValueSound", new AudioClip("max")));
    }

    private static T Add<T>(GameObject go, params (string name, object value)[] fields) where T : Component, new()
    {
        // During building, AddComponent's Wake does nothing, so the fields set below are in place
        // before Awake.
        var component = go.AddComponent<T>();
        foreach (var (name, value) in fields)
        {
            // GetField finds public fields, inherited ones too, and private ones declared on T
            // itself; an unknown name gives null, and SetValue then throws NullReferenceException.
            typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }
        return component;
    }
}
