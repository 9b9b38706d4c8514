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
        Console.SetOut(output);
        Host.Start();
    }

    private string Run(params string[] lines)
    {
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
        GameObject go = Engine.Live().First(o => o.name == names[0]);
        foreach (var name in names.Skip(1))
        {
            go = go.transform.children.Select(t => t.gameObject).First(o => o.name == name);
        }
        return go;
    }

    [Fact]
    public void TitleDoorTakesOneClickAfterTwoSecondsThenMainLoadsWithMusic()
    {
        Run("wait 1.9", "click StartButton");
        Assert.False(Find("Door").activeSelf);
        Run("wait 0.2");
        Assert.True(Find("Door").activeSelf);

        string said = Run("click StartButton", "click StartButton");
        Assert.True(Find("Door").GetComponent<Animator>().parameters["IsOpen"]);
        Assert.True(Find("Background").GetComponent<Animator>().parameters["End"]);
        Assert.Equal("[sound] click, volume 0.5\n", said.Replace("\r", ""));

        Assert.Equal("", Run("wait 3.9"));
        said = Run("wait 0.2");
        Assert.Equal("[scene] Main loads\n[sound] bgm plays, volume 1\n", said.Replace("\r", ""));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameSystem>());
    }
}
