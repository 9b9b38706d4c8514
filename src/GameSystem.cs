/*
 * Finds each gameplay component in the scene during Awake and wires them together. It then exposes
 * them, along with the win and game-over events, to the rest of the game.
 */
using UnityEngine;

public class GameSystem : MonoBehaviour
{
    public static GameSystem Instance { get; private set; }
    public Home Home { get; private set; }
    public Player Player { get; private set; }
    public RoleSystem RoleSystem { get; private set; }
    public BulletSystem BulletSystem { get; private set; }
    public Heart Heart { get; private set; }
    public PlayerEnergy PlayerEnergy { get; private set; }
    public IntrovertSystem IntrovertSystem { get; private set; }
    public IntrovertEnergy IntrovertEnergy { get; private set; }

    public event System.Action GameWinEvent;
    public event System.Action GameOverEvent;

    private void Awake()
    {
        // Set first, because the Init calls below subscribe to GameWinEvent through Instance.
        Instance = this;

        // The order matters, because each Init receives components set up earlier. IntrovertEnergy
        // reads IntrovertSystem.Introvert, so it comes after IntrovertSystem.Init. Heart.Init runs
        // while IntrovertSystem is still unset, which Heart's SetPos handles.
        Home = FindObjectOfType<Home>();
        Home.Init();

        Player = FindObjectOfType<Player>();
        Player.Init();

        RoleSystem = FindObjectOfType<RoleSystem>();
        RoleSystem.Init(Home);

        Heart = FindObjectOfType<Heart>();
        Heart.Init(Player);

        BulletSystem = FindObjectOfType<BulletSystem>();
        BulletSystem.Init(Player, Heart);

        PlayerEnergy = FindObjectOfType<PlayerEnergy>();
        PlayerEnergy.Init(Player, Heart);

        IntrovertSystem = FindObjectOfType<IntrovertSystem>();
        IntrovertSystem.Init(RoleSystem, Player, BulletSystem, Heart);

        IntrovertEnergy = FindObjectOfType<IntrovertEnergy>();
        IntrovertEnergy.Init(IntrovertSystem.Introvert, Heart);
    }

    public void GameOver()
    {
        Debug.Log("游戏结束！");
        GameOverEvent?.Invoke();
    }

    public void GameWin()
    {
        Debug.Log("游戏胜利！");
        // Subscribers such as the bullet system and the heart react before the win sequence
        // starts.
        GameWinEvent?.Invoke();
        FindObjectOfType<GameWin>().ShowWinProcess();
    }
}
