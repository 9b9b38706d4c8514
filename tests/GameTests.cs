/*
 * Runs xunit tests that start the game through Host.Start in the constructor, which xunit runs
 * once per test, then drive it with text commands such as wait, click, drag and key through
 * Host.Run. Each test checks live objects and the text the host writes to the console. Console
 * output goes into a StringWriter, and Run returns only the part written during its own commands,
 * so sound and scene lines can be matched exactly. Helpers build on each other: ToMain reaches the
 * main scene, TouchHeart and FillEnergy feed hearts, and StrangerOutside then BringStrangerHome
 * set up the stranger for the last tests. Parallel runs are off because Console.SetOut and the
 * static Engine and GameSystem state are process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job driven through the host's commands from a fresh start; results are read from the
/// game's own objects and from what the host prints.
/// </summary>
public class GameTests
{
    private readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // Set before Host.Start, so anything printed while starting goes into this test's writer.
        Console.SetOut(output);
        Host.Start();
    }

    private string Run(params string[] lines)
    {
        // Offset into all captured text; if 120 characters were there before, only what these
        // commands wrote from character 120 on is returned.
        int start = output.ToString().Length;
        foreach (var line in lines)
        {
            Host.Run(line);
        }
        return output.ToString().Substring(start);
    }

    private static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        // Only the first name is looked up among all live objects; later names are searched among
        // direct children only, and First throws on a missing name, which fails the test.
        GameObject go = Engine.Live().First(o => o.name == names[0]);
        foreach (var name in names.Skip(1))
        {
            go = go.transform.children.Select(t => t.gameObject).First(o => o.name == name);
        }
        return go;
    }

    private static Player Group
    {
        get { return GameSystem.Instance.Player; }
    }

    private void ToMain()
    {
        // The first test shows the start button works only after 2 s and the scene loads 3.9 to
        // 4.1 s after the click, so 2.1 and 4.1 clear both.
        Run("wait 2.1", "click StartButton", "wait 4.1");
    }

    private static List<Bullet> Bullets()
    {
        return Engine.Live().Select(go => go.GetComponent<Bullet>()).Where(b => b != null).ToList();
    }

    // Runs frame by frame and sends each new bullet out of the band, where the game destroys it.
    private string Calm(float seconds)
    {
        string said = "";
        // The pass count is seconds over Engine.FrameTime, rounded, and each pass waits 0.02 s;
        // where FrameTime is 0.02, Calm(1.1f) makes 55 passes.
        for (int i = 0; i < Math.Round(seconds / Engine.FrameTime); ++i)
        {
            // Moved before every wait, so a bullet fired during one frame is out before the next
            // frame can let it touch anyone.
            Bullets().ForEach(b => b.transform.position = new Vector3(0, 6, 0));
            said += Run("wait 0.02");
        }
        return said;
    }

    // The heart is back within 2 s.
    private void WaitForHeart()
    {
        // 110 passes of 0.02 s make 2.2 s, a margin over the 2 s return; if the heart is still
        // away, the Assert fails the test.
        for (int i = 0; i < 110 && !GameSystem.Instance.Heart.IsActive; ++i)
        {
            Calm(0.02f);
        }
        Assert.True(GameSystem.Instance.Heart.IsActive);
    }

    private string TouchHeart(Component by = null)
    {
        WaitForHeart();
        // Putting the heart on the toucher makes the two overlap at the next physics step, so the
        // single 0.02 s wait delivers the trigger.
        GameSystem.Instance.Heart.transform.position = (by ?? Group).transform.position;
        return Run("wait 0.02");
    }

    // At the centre, out of the turning door's way.
    private void FillEnergy()
    {
        MoveTo(Vector2.zero);
        // Ten rounds allow for each heart adding only 10 to 29, the range the heart test checks;
        // the loop stops as soon as IsMax holds.
        for (int i = 0; i < 10 && !GameSystem.Instance.PlayerEnergy.IsMax; ++i)
        {
            TouchHeart();
            // Clears the bullets each touch sets off before the next touch.
            Calm(0.02f);
        }
        Assert.True(GameSystem.Instance.PlayerEnergy.IsMax);
    }

    private void FillStrangerEnergy(Introvert introvert)
    {
        for (int i = 0; i < 10 && !GameSystem.Instance.IntrovertEnergy.IsMax; ++i)
        {
            TouchHeart(introvert);
        }
        Assert.True(GameSystem.Instance.IntrovertEnergy.IsMax);
    }

    private string MoveTo(Vector2 target)
    {
        // A drag moves the group 1.5 times the pointer's travel (0.4, 0.2 moves it 0.6, 0.3 in the
        // drag test), so the wanted offset is divided by 1.5; targets past the group's reach end
        // at its edge.
        Vector2 drag = (target - (Vector2)Group.transform.position) * (1.0f / 1.5f);
        // Invariant formatting keeps the dot as decimal separator under any culture.
        return Run(FormattableString.Invariant($"drag 0 0 {drag.x} {drag.y}"));
    }

    // Steps back to the centre, then into the door.
    private string TouchDoor()
    {
        MoveTo(Vector2.zero);
        // From the centre this moves 1.5 toward the door, within the reach of 1.5 or more that the
        // drag test shows.
        return MoveTo(DoorDirection * 1.5f);
    }

    private static Vector2 DoorDirection
    {
        // Read anew on each use, because the door's place around the centre changes as HomeRing
        // turns.
        get { return ((Vector2)Find("Door").transform.position).normalized; }
    }

    private static string Sprite(string path)
    {
        return Find(path).GetComponent<SpriteRenderer>().sprite.name;
    }

    private static void Park(Bullet bullet)
    {
        bullet.transform.position = new Vector3(-2.9f, 4.9f, 0);
        // With zero velocity the physics step no longer moves the bullet from its spot.
        bullet.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }

    // With the group full, the door shows the stranger outside.
    private Introvert StrangerOutside()
    {
        ToMain();
        // Each W adds one member, as the key test shows, so two make three roles.
        Run("key W", "key W");
        FillEnergy();
        TouchDoor();
        // 1.1 s covers the opening; the door test sees the friend join between 0.9 and 1.1 s after
        // the touch.
        Calm(1.1f);
        return GameSystem.Instance.IntrovertSystem.Introvert;
    }

    // The door opened again with the stranger in front brings it home. The heart is put far out
    // across from the group: the stranger's spot at home is kept 1.5 from both (after 100 misses
    // the game takes the last try, which may touch the group), and it drifts toward the heart for
    // seconds without reaching it.
    private void BringStrangerHome(Introvert introvert)
    {
        // The 1.1 s in StrangerOutside plus this 1 s make the 2.1 s after which the door test
        // finds the door closed again.
        Calm(1);
        FillEnergy();
        WaitForHeart();
        GameSystem.Instance.Heart.transform.position = DoorDirection * -8.0f;
        // 3.2 out along the door direction is the spot where the door test puts the friend it lets
        // in.
        introvert.transform.position = DoorDirection * 3.2f;
        TouchDoor();
        Calm(1.1f);
    }

    private static string Tips()
    {
        // Joins the texts of the active direct children of Tips only, so Contains checks just the
        // tips being shown.
        return string.Concat(Find("Tips").transform.children.Select(t => t.gameObject).Where(go => go.activeSelf).Select(go => go.GetComponentInChildren<UnityEngine.UI.Text>().text));
    }

    [Fact]
    public void TitleDoorTakesOneClickAfterTwoSecondsThenMainLoadsWithMusic()
    {
        // At 1.9 s the click comes too early, and the door shows by 2.1 s without a second click.
        Run("wait 1.9", "click StartButton");
        Assert.False(Find("Door").activeSelf);
        Run("wait 0.2");
        Assert.True(Find("Door").activeSelf);

        // Two clicks give one click sound, so the second click does nothing.
        string said = Run("click StartButton", "click StartButton");
        Assert.True(Find("Door").GetComponent<Animator>().parameters["IsOpen"]);
        Assert.True(Find("Background").GetComponent<Animator>().parameters["End"]);
        Assert.Equal("[sound] click, volume 0.5\n", said.Replace("\r", ""));

        // Nothing is printed for 3.9 s, then the scene loads within the next 0.2 s.
        Assert.Equal("", Run("wait 3.9"));
        said = Run("wait 0.2");
        Assert.Equal("[scene] Main loads\n[sound] bgm plays, volume 1\n", said.Replace("\r", ""));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameSystem>());
    }

    [Fact]
    public void StartGuideShowsEachPictureTwoSecondsThenHides()
    {
        ToMain();
        Assert.True(Find("Guide1").activeSelf);
        Assert.False(Find("Guide2").activeSelf);
        Run("wait 2");
        Assert.False(Find("Guide1").activeSelf);
        Assert.True(Find("Guide2").activeSelf);
        Run("wait 2");
        Assert.False(Find("StartGuide").activeSelf);
    }

    [Fact]
    public void DragMovesTheGroupWithinItsReachAndIgnoresASecondPointer()
    {
        ToMain();
        Run("drag 0 0 0.4 0.2");
        Assert.Equal(0.6f, Group.transform.position.x, 3);
        Assert.Equal(0.3f, Group.transform.position.y, 3);
        // From (0.6, 0.3) a drag of 1 would reach about 2.12 from the centre, so the group stops
        // at 1.8.
        Run("drag 0 0 1 0");
        Assert.Equal(1.8f, Group.transform.position.magnitude, 3);
        // With a second member the reach shrinks to 1.5.
        Run("key W", "drag 0 0 0.1 0");
        Assert.Equal(1.5f, Group.transform.position.magnitude, 3);

        // Once another pointer, id 5, is down, the next drag leaves the group in place.
        Host.Send<UnityEngine.EventSystems.IPointerDownHandler>(5, Vector2.zero, (h, e) => h.OnPointerDown(e));
        Vector3 held = Group.transform.position;
        Run("drag 0 0 -1 0");
        Assert.Equal(held, Group.transform.position);
    }

    [Fact]
    public void HeartRaisesEnergyShowsTheBarFiresAndComesBackBehindTheGroup()
    {
        ToMain();
        MoveTo(new Vector2(1, 0));
        Calm(2.1f);
        Heart heart = GameSystem.Instance.Heart;
        int before = GameSystem.Instance.PlayerEnergy.Value;
        string said = TouchHeart();
        Assert.InRange(GameSystem.Instance.PlayerEnergy.Value - before, 10, 29);
        Assert.Contains("[sound] add, volume 0.1", said);
        Assert.True(Find("PlayerEnergyBar/Bar").activeSelf);
        Assert.False(heart.IsActive);
        Assert.False(Find("Heart/Appearance").activeSelf);
        Assert.InRange(Bullets().Count, 1, 3);

        // 0.96 s plus 1.04 s: the heart is still away just before 2 s after the touch and back
        // just after.
        Calm(0.96f);
        Assert.False(heart.IsActive);
        Calm(1.04f);
        Assert.True(heart.IsActive);
        Assert.False(Find("PlayerEnergyBar/Bar").activeSelf);
        // The group stands at x 1, and the heart comes back on the other side of the centre.
        Assert.True(heart.transform.position.x < 0);
    }

    [Fact]
    public void FullEnergyMakesTheMembersSmileAndBulletsNeverPassSix()
    {
        ToMain();
        Run("key W");
        MoveTo(new Vector2(1, 0));
        // fired is one more than the bullets left after a round, so the next round must add one up
        // to the cap; with 6 parked, fired is 7 and the count must stay 6. The loop ends once
        // energy is full and that cap has been checked.
        for (int fired = 0; !GameSystem.Instance.PlayerEnergy.IsMax || fired < 7; fired = Bullets().Count + 1)
        {
            // 2.02 s lets the heart come back, about 2 s after the last touch.
            Run("wait 2.02");
            GameSystem.Instance.Heart.transform.position = Group.transform.position;
            Run("wait 0.02");
            Assert.InRange(Bullets().Count, Math.Min(fired, 6), 6);
            // Parked inside the band, away from the group, the bullets stay alive.
            Bullets().ForEach(Park);
        }
        Assert.All(Group.Roles, r => Assert.Equal("smile", r.gameObject.GetComponentInChildren<SpriteRenderer>().sprite.name));
        Assert.True(Find("PlayerEnergyBar/MaxEffect").activeSelf);
        Assert.Contains("可以<size=120><color=yellow>开门</color></size>啦！", Tips());
    }

    [Fact]
    public void BulletsSpinFlyToATargetAndCostTheFirstMember()
    {
        ToMain();
        Run("key W", "key W");
        MoveTo(new Vector2(1, 0));
        TouchHeart();
        Bullet bullet = Bullets()[0];
        Vector2 from = bullet.transform.position, velocity = bullet.GetComponent<Rigidbody2D>().velocity;
        Assert.True(Math.Abs(from.y) > 4);
        // The cross product of the unit velocity with an offset is the distance from the bullet's
        // line to that point; under 0.01 for the group or the centre means it aims at one of them.
        float toGroup = Math.Abs(Cross(velocity.normalized, (Vector2)Group.transform.position - from));
        float toCentre = Math.Abs(Cross(velocity.normalized, Vector2.zero - from));
        Assert.True(Math.Min(toGroup, toCentre) < 0.01f);
        Quaternion turned = bullet.transform.rotation;
        Run("wait 0.02");
        Assert.NotEqual(turned, bullet.transform.rotation);

        // The other bullets leave the band, so only this one reaches the first member.
        Bullets().Skip(1).ToList().ForEach(b => b.transform.position = new Vector3(0, 6, 0));
        Role first = Group.Roles[0];
        bullet.transform.position = first.transform.position;
        bullet.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        string said = Run("wait 0.04");
        Assert.Empty(Bullets());
        Assert.False(first.IsOwn);
        Assert.Equal(2, Group.Roles.Count);
        Assert.Null(first.transform.parent);
        // The lost member is sent 3 to 3.5 from the centre, the range where the stranger waits
        // outside.
        Assert.InRange(first.transform.position.magnitude, 3.0f, 3.5f);
        // The camera is off its rest spot right after the hit and back at (0, 0, -10) 0.2 s later.
        Assert.NotEqual(new Vector3(0, 0, -10), Camera.main.transform.position);
        Assert.Contains("[sound] hit, volume 0.1", said);
        Run("wait 0.2");
        Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.position);
        Assert.Contains(Engine.Live(), go => go.name == "HitEffect(Clone)");
        Run("wait 2");
        Assert.DoesNotContain(Engine.Live(), go => go.name == "HitEffect(Clone)");
    }

    private static float Cross(Vector2 a, Vector2 b)
    {
        return a.x * b.y - a.y * b.x;
    }

    [Fact]
    public void DoorOpensWithFullEnergyAndLetsInTheFriendInFront()
    {
        ToMain();
        Quaternion turned = Find("HomeRing").transform.rotation;
        TouchDoor();
        // Touching the door with too little energy still turns HomeRing and shows a tip.
        Assert.NotEqual(turned, Find("HomeRing").transform.rotation);
        Assert.Contains("还不够", Tips());

        FillEnergy();
        List<Role> waiting = GameSystem.Instance.RoleSystem.Roles.Where(r => !r.IsOwn).ToList();
        // One waiting friend in front of the door, the other 3.2 out on the opposite side.
        waiting[0].transform.position = DoorDirection * 3.2f;
        waiting[1].transform.position = DoorDirection * -3.2f;
        TouchDoor();
        Assert.True(Find("Door").GetComponent<Animator>().parameters["IsOpen"]);
        Assert.True(Find("Door/DoorOpenEffect").activeSelf);
        // Opening the door spends all of the group's energy.
        Assert.Equal(0, GameSystem.Instance.PlayerEnergy.Value);
        turned = Find("HomeRing").transform.rotation;
        Calm(0.9f);
        Assert.False(waiting[0].IsOwn);
        Calm(0.2f);
        Assert.True(waiting[0].IsOwn);
        // HomeRing holds still from the opening until the friend is in, then turns again once the
        // door has closed.
        Assert.Equal(turned, Find("HomeRing").transform.rotation);
        Calm(1);
        Assert.False(Find("Door").GetComponent<Animator>().parameters["IsOpen"]);
        Assert.NotEqual(turned, Find("HomeRing").transform.rotation);

        FillEnergy();
        waiting[1].transform.position = DoorDirection * -3.2f;
        TouchDoor();
        Calm(1.1f);
        // With only the friend across from the door, it opens but nobody joins, and the group
        // stays at two.
        Assert.Contains("门外好像没有人……", Tips());
        Assert.Equal(2, Group.Roles.Count);

        Run("key W");
        // After the W key the tip appears between 0.9 and 1.1 s later.
        Calm(0.9f);
        Assert.DoesNotContain("外面好像还有人", Tips());
        Calm(0.2f);
        Assert.Contains("外面好像还有人", Tips());
    }

    [Fact]
    public void ShyStrangerShowsOutsideComesHomeAndFillsItsEnergyFromHearts()
    {
        Introvert introvert = StrangerOutside();
        Assert.True(Find("Introvert/Appearance").activeSelf);
        Assert.Equal("outside", Sprite("Introvert/Appearance"));
        // Outside, the stranger waits 3 to 3.5 from the centre.
        Assert.InRange(introvert.transform.position.magnitude, 3.0f, 3.5f);

        BringStrangerHome(introvert);
        Assert.True(introvert.IsInHome);
        Assert.Equal("inHome", Sprite("Introvert/Appearance"));
        Assert.Contains("不要靠他太近", Tips());
        int frames = 0;
        // After coming home the stranger sets off bullets by itself within 310 frames, and not in
        // the first frame.
        for (; frames < 310 && Bullets().Count == 0; ++frames)
        {
            Run("wait 0.02");
        }
        Assert.InRange(frames, 1, 309);

        IntrovertEnergy energy = GameSystem.Instance.IntrovertEnergy;
        int before = energy.Value;
        string said = TouchHeart(introvert);
        Assert.InRange(energy.Value - before, 10, 29);
        Assert.True(Find("IntrovertEnergyBar/Bar").activeSelf);
        Assert.Contains("[sound] add, volume 0.1", said);
        WaitForHeart();
        Vector2 toHeart = GameSystem.Instance.Heart.transform.position - introvert.transform.position;
        // The stranger moves toward the heart at speed 1.
        Assert.True(Vector2.Distance(toHeart.normalized * 1.0f, introvert.GetComponent<Rigidbody2D>().velocity) < 0.01f);
        FillStrangerEnergy(introvert);
        Assert.Equal("smile", Sprite("Introvert/Appearance"));
        // Full energy stops the stranger, and after Calm clears old bullets none are fired for 310
        // frames.
        Assert.Equal(Vector2.zero, introvert.GetComponent<Rigidbody2D>().velocity);
        Assert.Contains("推开门", Tips());
        Calm(0.1f);
        for (int i = 0; i < 310; ++i)
        {
            Run("wait 0.02");
            Assert.Empty(Bullets());
        }
    }

    [Fact]
    public void ShyStrangerSpeedsUpOnABulletAndLeavesWhenTouchedOrWhenAMemberIsLost()
    {
        Introvert introvert = StrangerOutside();
        BringStrangerHome(introvert);
        // The first bullet of the auto-fire is put on the stranger, on its way to the heart.
        Bullet bullet = null;
        for (int i = 0; i < 310 && bullet == null; ++i)
        {
            Run("wait 0.02");
            bullet = Bullets().FirstOrDefault();
        }
        Bullets().ForEach(Park);
        // A bullet on the stranger puts it in the rapid state at speed 3, which ends within 5.1 s.
        bullet.transform.position = introvert.transform.position;
        Run("wait 0.02");
        Assert.True(introvert.IsInRapidState);
        Assert.Equal(3.0f, introvert.GetComponent<Rigidbody2D>().velocity.magnitude, 3);
        Calm(5.1f);
        Assert.False(introvert.IsInRapidState);

        // Touching the group sends the stranger back outside to the 3 to 3.5 ring.
        introvert.transform.position = Group.transform.position;
        Run("wait 0.02");
        Assert.False(introvert.IsInHome);
        Assert.Equal("outside", Sprite("Introvert/Appearance"));
        Assert.InRange(introvert.transform.position.magnitude, 3.0f, 3.5f);

        // Losing a member with key S takes the stranger away and turns its system off.
        Run("key S");
        Assert.False(Find("Introvert/Appearance").activeSelf);
        Assert.False(GameSystem.Instance.IntrovertSystem.IsActive);
    }

    [Fact]
    public void OpeningTheDoorWithTheStrangersEnergyFullWinsTheGame()
    {
        Introvert introvert = StrangerOutside();
        BringStrangerHome(introvert);
        FillStrangerEnergy(introvert);
        // The stranger is placed across from the door before the energy is filled and placed there
        // again before the door is touched.
        introvert.transform.position = DoorDirection * -1.3f;
        FillEnergy();
        TouchHeart();
        Bullets().ForEach(Park);
        introvert.transform.position = DoorDirection * -1.3f;
        TouchDoor();
        string said = Run("wait 1.1");
        Assert.Contains("游戏胜利！", said);
        Assert.Empty(Bullets());
        Assert.False(Find("Heart").activeSelf);
        Assert.False(Find("Door").activeSelf);
        Assert.All(Group.Roles, r => Assert.Equal("smile", r.gameObject.GetComponentInChildren<SpriteRenderer>().sprite.name));
        Assert.True(Find("Home").GetComponent<Animator>().enabled);
        Vector3 at = Group.transform.position;
        // After the win a drag no longer moves the group.
        Run("drag 0 0 -1 0");
        Assert.Equal(at, Group.transform.position);

        // The win window appears between 1.8 and 2 s after this point, and WinText 3 s later.
        Run("wait 1.8");
        Assert.False(Find("GameWin/Window").activeSelf);
        Run("wait 0.2");
        Assert.True(Find("GameWin/Window").activeSelf);
        Assert.False(Find("WinText").activeSelf);
        Run("wait 3");
        Assert.True(Find("WinText").activeSelf);

        Run("click ExitButton");
        // The exit button sets Engine.Quit.
        Assert.True(Engine.Quit);
        said = Run("click WinRestartButton");
        // Restarting after a win prints the scene load and the btn sound, with no bgm line.
        Assert.Equal("[scene] Main loads\n[sound] btn, volume 1\n", said.Replace("\r", ""));
        Assert.True(Find("Heart").activeSelf);
        Assert.Single(Group.Roles);
    }

    [Fact]
    public void LosingTheLastMemberEndsTheGameAndRestartBringsTheMusicBack()
    {
        ToMain();
        string said = Run("key S");
        // The game over text is followed straight away by the bgm stopping.
        Assert.Contains("游戏结束！\n[sound] bgm stops", said.Replace("\r", ""));
        Assert.True(Find("GameOverWindow/Window").activeSelf);
        said = Run("click RestartButton");
        Assert.Equal("[scene] Main loads\n[sound] bgm plays, volume 1\n", said.Replace("\r", ""));
        // The new scene hides the window only after one frame.
        Run("wait 0.02");
        Assert.False(Find("GameOverWindow/Window").activeSelf);
        Assert.Single(Group.Roles);
    }

    [Fact]
    public void KeyWBringsAFriendInAndKeySSendsOneOut()
    {
        ToMain();
        Run("key W");
        Assert.Equal(2, Group.Roles.Count);
        Run("key S");
        Assert.Single(Group.Roles);
        // The member sent out joins the roles outside again, so two are waiting as before the W
        // key.
        Assert.Equal(2, GameSystem.Instance.RoleSystem.Roles.Count(r => !r.IsOwn));
    }
}
