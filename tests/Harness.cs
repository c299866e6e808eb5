using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the host's scenes, with its own PlayerPrefs file and seed, and drives it
// with the host's commands.
public class Game : IDisposable
{
    public readonly StringWriter Out = new StringWriter();
    public readonly Session Host;
    public readonly string Prefs;

    // preset runs on the fresh PlayerPrefs before the scene loads (the game's saved state).
    public Game(string scene = "Load", Action preset = null, int seed = 1, string prefs = null)
    {
        Prefs = prefs ?? Path.Combine(Path.GetTempPath(), "bp-" + Guid.NewGuid().ToString("N") + ".txt");
        Environment.SetEnvironmentVariable("UNITY_PREFS", Prefs);
        Environment.SetEnvironmentVariable("UNITY_SEED", seed.ToString());
        // No test reaches outside this machine: a test that serves WWW sets its own base.
        if (Environment.GetEnvironmentVariable("UNITY_WWW_BASE") == null)
            Environment.SetEnvironmentVariable("UNITY_WWW_BASE", "http://127.0.0.1:9");
        Engine.Reset();
        preset?.Invoke();
        Host = Session.Start(Out, scene);
        Run("wait 1");
    }

    public void Dispose() => Host.Dispose();

    public string Log => Out.ToString();

    public void Run(params string[] lines)
    {
        foreach (var l in lines) Host.Run(l);
    }

    public void Wait(float seconds) => Run("wait " + N(seconds));

    public string Screen() => Host.Screen();

    static string N(float f) => f.ToString(CultureInfo.InvariantCulture);

    // World position of board square (j column, k row from the top).
    public static Vector2 Square(int j, int k) => new Vector2(Scenes.BoardX - 4.5f * GameLoad.space + j * GameLoad.space, Scenes.BoardY + 4.5f * GameLoad.space - k * GameLoad.space);

    public static SqrCtr Sq(int j, int k) => FScript._checkLayer(Square(j, k), "SQR").GetComponent<SqrCtr>();

    public static GameObject Named(string name)
    {
        foreach (var r in Engine.Roots)
        {
            var t = Find(r.transform, name);
            if (t != null) return t.gameObject;
        }
        return null;
    }

    static Transform Find(Transform t, string name)
    {
        if (t.name == name) return t;
        for (int i = 0; i < t.childCount; i++)
        {
            var f = Find(t.GetChild(i), name);
            if (f != null) return f;
        }
        return null;
    }

    // Tray slots 0..2, 3 the hold slot.
    public static BlockHoldCtr Piece(int n) => Named("block (" + n + ")").GetComponent<BlockHoldCtr>();

    public static Vector2 Slot(int n) => n < 3 ? Scenes.TraySlots[n] : Scenes.HoldBox;

    // Drags piece n so that its centre cell lands on square (j, k): the game lifts a dragged piece
    // 1.2 units above the pointer.
    public void Drag(int n, int j, int k)
    {
        var from = Slot(n);
        var to = Square(j, k);
        Run("down " + N(from.x) + " " + N(from.y), "move " + N(to.x) + " " + N(to.y - 1.2f), "move " + N(to.x) + " " + N(to.y - 1.2f), "up " + N(to.x) + " " + N(to.y - 1.2f));
    }

    public void DragTo(int n, Vector2 to)
    {
        var from = Slot(n);
        Run("down " + N(from.x) + " " + N(from.y), "move " + N(to.x) + " " + N(to.y - 1.2f), "up " + N(to.x) + " " + N(to.y - 1.2f));
    }

    public void Click(string path) => Run("click " + path);

    // Saved board: cells (j, k, colour, lock, type); the rest empty. Same order as Play.saveGame.
    public static string Board(params (int j, int k, int col, int lok, int typ)[] cells)
    {
        var sq = Enumerable.Repeat("0,0,0,0", 100).ToArray();
        foreach (var c in cells) sq[c.j * 10 + c.k] = "1," + c.col + "," + c.lok + "," + c.typ;
        return string.Join("_", sq);
    }

    // A full row k (or column when col is true) but for the squares listed in gaps.
    public static (int, int, int, int, int)[] Line(int n, bool col, params int[] gaps) =>
        Enumerable.Range(0, 10).Where(i => !gaps.Contains(i)).Select(i => col ? (n, i, 2, 0, 0) : (i, n, 2, 0, 0)).ToArray();

    // Saved tray: pieces "shape,dir,colour,oClock,type" for slots 0..3, null for an empty slot.
    public static string Tray(params string[] pieces) =>
        string.Join("_", Enumerable.Range(0, 4).Select(i => i < pieces.Length && pieces[i] != null ? "1," + pieces[i] : "0,0,0,0,0,0"));

    // A first-run save with the given board and tray, so the game starts from them.
    public static void Saved(string board, string tray)
    {
        PlayerPrefs.SetInt(GameLoad._SOUND, 3);
        PlayerPrefs.SetInt(GameLoad._ADS, 1);
        PlayerPrefs.SetInt(GameLoad._PAYCOIN1, 1);
        PlayerPrefs.SetString(GameLoad._SQR2, board);
        PlayerPrefs.SetString(GameLoad._BLOCK, tray);
        PlayerPrefs.SetString(GameLoad._dtThuThap, "0,0,0");
    }
}
