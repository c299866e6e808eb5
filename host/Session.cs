// The host's command interpreter and screen printer: drives Engine from text commands and prints
// the game's log as it happens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A session subscribes to Engine.Log when constructed and stays subscribed until Dispose, so every
/// log line is written to output interleaved with the echoed commands.
/// </summary>
public class Session : IDisposable
{
    readonly TextWriter output;
    readonly Action<string> onLog;

    public Session(TextWriter output)
    {
        this.output = output;
        // The lambda is kept in a field so that Dispose removes the very same delegate instance; a
        // new lambda would not match, and the handler would stay attached.
        onLog = line => output.WriteLine(line);
        Engine.Log += onLog;
    }

    // Engine.Reset(), the scenes registered, and `scene` loaded.
    public static Session Start(TextWriter output, string scene = "Load")
    {
        // The order is reset, register, subscribe, then load, so log lines written while the scene
        // loads already reach the output.
        Engine.Reset();
        Scenes.Register();
        var s = new Session(output);
        Engine.LoadScene(scene);
        return s;
    }

    public void Dispose() => Engine.Log -= onLog;

    /// <summary>
    /// Uses the invariant culture, so "0.5" parses the same on every machine locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // One command: wait S | down X Y | move X Y | up X Y | click PATH | type PATH TEXT | pause |
    // resume | show. Empty lines and lines starting with '#' do nothing.
    public void Run(string commandLine)
    {
        string line = commandLine.Trim();
        // Blank lines and comment lines are skipped without being echoed.
        if (line.Length == 0 || line.StartsWith("#")) return;
        output.WriteLine("> " + line);
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp);
        string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        // RemoveEmptyEntries keeps repeated spaces from producing empty arguments. A command that
        // lacks its numbers throws IndexOutOfRangeException out of Run.
        string[] a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (cmd)
        {
            case "wait":
                Engine.Run(F(a[0]));
                break;
            case "down":
            case "move":
            case "up":
                // Down and move keep the pointer pressed and up releases it; for example "down 1
                // 2" presses at world point (1, 2). One Step follows so the game sees the change.
                Engine.SetPointer(new Vector3(F(a[0]), F(a[1]), 0), cmd != "up");
                Engine.Step();
                break;
            case "click":
                // Click takes the whole rest of the line, not a[0], so paths with spaces such as
                // "UI2/Bottom/Tray/block (0)" work.
                Click(rest);
                break;
            case "type":
                Type(a);
                break;
            case "pause":
            case "resume":
                Engine.Pause(cmd == "pause");
                Engine.Step();
                break;
            case "show":
                output.Write(Screen());
                break;
            default:
                output.WriteLine("unknown command: " + cmd + " (wait S, down X Y, move X Y, up X Y, click PATH, type PATH TEXT, pause, resume, show)");
                break;
        }
    }

    void Click(string path)
    {
        var go = Engine.Find(path);
        if (go == null) { output.WriteLine("no such object: " + path); return; }
        var b = go.GetComponent<Button>();
        // The reason is chosen in order: a missing Button first, then a hidden object, then a
        // disabled one.
        if (b == null || !b.enabled || !go.activeInHierarchy)
        {
            output.WriteLine("not clickable: " + path + (b == null ? " (no Button)" : !go.activeInHierarchy ? " (hidden)" : " (disabled)"));
            return;
        }
        b.onClick.Invoke();
        Engine.Step();
    }

    // The path may hold spaces: the longest run of words that names an InputField is the path.
    void Type(string[] a)
    {
        // Tries the longest prefix first. With "type Canvas/Input hello world", the full line and
        // "Canvas/Input hello" fail, "Canvas/Input" matches, and the field gets "hello world". If
        // every word forms the path, the text is empty.
        for (int n = a.Length; n >= 1; n--)
        {
            var go = Engine.Find(string.Join(" ", a.Take(n)));
            var f = go == null ? null : go.GetComponent<InputField>();
            if (f == null) continue;
            f.text = string.Join(" ", a.Skip(n));
            Engine.Step();
            return;
        }
        output.WriteLine("no InputField: " + string.Join(" ", a));
    }

    // ---------------------------------------------------------------- the screen

    public static string PathOf(Transform t)
    {
        string s = t.name;
        // Builds the path from the root down, joined with '/'; this is the form passed to
        // Engine.Find throughout this file.
        for (var p = t.parent; p != null; p = p.parent) s = p.name + "/" + s;
        return s;
    }

    static IEnumerable<GameObject> All()
    {
        var stack = new Stack<Transform>();
        // The roots are snapshotted, nulls are skipped, and they are pushed in reverse; children
        // are pushed last to first. Pops then yield a preorder walk in root order and child-index
        // order.
        foreach (var r in Engine.Roots.ToList().AsEnumerable().Reverse()) if (r != null) stack.Push(r.transform);
        while (stack.Count > 0)
        {
            var t = stack.Pop();
            yield return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--) stack.Push(t.GetChild(i));
        }
    }

    /// <summary>
    /// Null becomes empty, and newlines become a literal \n so each text stays on one output line.
    /// </summary>
    static string Esc(string s) => (s ?? "").Replace("\r", "").Replace("\n", "\\n");
    static string P(Vector3 v) => v.x.ToString("0.00", CultureInfo.InvariantCulture) + "," + v.y.ToString("0.00", CultureInfo.InvariantCulture);

    public string Screen()
    {
        var sb = new StringBuilder();
        // Collected once; only objects active in the hierarchy are considered for texts, inputs
        // and buttons.
        var live = All().Where(g => g.activeInHierarchy).ToList();
        sb.AppendLine("=== screen at t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "s ===");
        var board = Engine.Find("UI/Board");
        // The board and piece sections appear only when the Play scene's board and Play.instance
        // both exist.
        if (board != null && Play.instance != null)
        {
            Board(sb, board);
            Pieces(sb);
            sb.AppendLine("play: " + (Play.instance.onPlay ? "on" : "off (no piece can be picked up)")
                + (Engine.Find("Effects/GiftBox") is GameObject g && g.activeInHierarchy ? "; gift box showing" : "")
                + (Engine.Find("Effects/Bomb") is GameObject e && e.activeInHierarchy ? "; bomb showing" : ""));
        }
        if (PopupCtr.instance != null && PopupCtr.instance.BGR != null)
        {
            var bgr = PopupCtr.instance.BGR;
            var open = Children(bgr.transform);
            var covered = Engine.Find("Popups/Covered");
            var under = covered == null ? new List<string>() : Children(covered.transform);
            sb.AppendLine("popups: " + (open.Count == 0 ? "none" : string.Join(" > ", open) + " (top last)")
                + (under.Count > 0 ? "; covered: " + string.Join(", ", under) : "")
                + "; backdrop " + (bgr.activeInHierarchy ? "on" : "off"));
        }
        sb.AppendLine("texts:");
        foreach (var g in live)
        {
            var t = g.GetComponent<Text>();
            if (t == null || !t.enabled) continue;
            // Skips the Lock text under a square's Special child, which the board grid already
            // shows.
            if (g.transform.parent != null && g.transform.parent.parent != null && g.transform.parent.parent.GetComponent<SqrCtr>() != null) continue;
            sb.AppendLine("  " + PathOf(g.transform) + " = \"" + Esc(t.text) + "\"");
        }
        // Input fields are listed under "texts:", after the plain texts.
        foreach (var g in live)
        {
            var f = g.GetComponent<InputField>();
            if (f != null) sb.AppendLine("  " + PathOf(g.transform) + " [input] = \"" + Esc(f.text) + "\"");
        }
        sb.AppendLine("buttons:");
        foreach (var g in live)
        {
            var b = g.GetComponent<Button>();
            if (b == null || !b.enabled) continue;
            var img = g.GetComponent<Image>();
            var sprite = img != null && img.sprite != null ? " [" + img.sprite.name + "]" : "";
            sb.AppendLine("  " + PathOf(g.transform) + sprite);
        }
        return sb.ToString();
    }

    static List<string> Children(Transform t)
    {
        var l = new List<string>();
        // Uses activeSelf, not activeInHierarchy, so popups under the inactive Covered object are
        // still counted.
        for (int i = 0; i < t.childCount; i++) if (t.GetChild(i).gameObject.activeSelf) l.Add(t.GetChild(i).name);
        return l;
    }

    static void Board(StringBuilder sb, GameObject board)
    {
        float sp = GameLoad.space;
        var b0 = board.transform.position;
        // x0 and y0 are the centre of square (0, 0). With the board at (2.25, -2.25) and sp 0.5,
        // both are 0.
        float x0 = b0.x - 4.5f * sp, y0 = b0.y + 4.5f * sp;
        sb.AppendLine("board: square (j,k) at x = " + x0.ToString("0.##", CultureInfo.InvariantCulture) + " + " + sp.ToString("0.##", CultureInfo.InvariantCulture)
            + " j, y = " + y0.ToString("0.##", CultureInfo.InvariantCulture) + " - " + sp.ToString("0.##", CultureInfo.InvariantCulture) + " k (j column 0-9 left to right, k row 0-9 top down)");
        var cells = new string[10, 10];
        for (int i = 0; i < board.transform.childCount; i++)
        {
            var t = board.transform.GetChild(i);
            var s = t.GetComponent<SqrCtr>();
            if (s == null) continue;
            // Rounds world positions back to grid indices; a square at (1.5, -2.0) gives j 3, k 4.
            // Squares off the 10 by 10 grid are ignored, and grid cells with no square print "?".
            int j = Mathf.RoundToInt((t.position.x - x0) / sp), k = Mathf.RoundToInt((y0 - t.position.y) / sp);
            if (j < 0 || j > 9 || k < 0 || k > 9) continue;
            cells[j, k] = Square(s);
        }
        sb.AppendLine("       0   1   2   3   4   5   6   7   8   9");
        for (int k = 0; k < 10; k++)
        {
            sb.Append("  " + k + "  ");
            for (int j = 0; j < 10; j++) sb.Append(" " + (cells[j, k] ?? "?").PadRight(3));
            sb.AppendLine();
        }
        sb.AppendLine("  legend: . empty, 1-9 colour, + drop preview, L<n> obstacle with n locks, P<n> pig with n hits, F<t> animal face of type t");
    }

    /// <summary>
    /// A square shows its colour number, "+" while its first child is active, or ".". Only coloured
    /// squares get a suffix; for example COL 3 with _typp 1 and idxLok 2 gives "3L2".
    /// </summary>
    static string Square(SqrCtr s)
    {
        string c;
        if (s.COL > 0) c = s.COL.ToString();
        else if (s.transform.GetChild(0).gameObject.activeSelf) c = "+";
        else c = ".";
        if (s.COL > 0 && s._typp == 1) c += "L" + s.idxLok;
        else if (s.COL > 0 && s._typp == 2) c += "P" + s.idxLok;
        else if (s.COL > 0 && s._typp > 2) c += "F" + s._typp;
        return c;
    }

    static void Pieces(StringBuilder sb)
    {
        // Each piece fills a column W characters wide across seven rows: name, state, colour,
        // shape and direction, then three grid rows.
        const int W = 18;
        var pieces = new List<BlockHoldCtr>();
        for (int i = 0; i < 3; i++) { var g = Engine.Find("UI2/Bottom/Tray/block (" + i + ")"); if (g != null) pieces.Add(g.GetComponent<BlockHoldCtr>()); }
        var h = Engine.Find("UI2/Bottom/Hold/block (3)");
        if (h != null) pieces.Add(h.GetComponent<BlockHoldCtr>());
        sb.AppendLine("pieces: tray slots at " + string.Join(" ", Scenes.TraySlots.Select(v => "(" + P(v) + ")")) + ", hold box at (" + P(Scenes.HoldBox) + ")"
            + "; hold charges " + PlayerPrefs.GetInt(GameLoad._HOLD));
        var rows = new StringBuilder[7];
        for (int r = 0; r < rows.Length; r++) rows[r] = new StringBuilder("  ");
        foreach (var p in pieces)
        {
            // Exist 0 is empty, 2 is greyed, and any other value is shown as normal.
            string state = p.Exist == 0 ? "empty" : p.Exist == 2 ? "greyed" : "normal";
            string typ = p._typ == 0 ? "" : p._typ == 1 ? " obstacle" : p._typ == 2 ? " pig" : " face" + p._typ;
            var grid = new char[3, 3];
            for (int x = 0; x < 3; x++) for (int y = 0; y < 3; y++) grid[x, y] = '.';
            if (p.Exist > 0 && p.arBl != null)
                foreach (var c in p.arBl)
                {
                    if (c == null || !c.activeSelf) continue;
                    var lp = c.transform.localPosition;
                    // Maps a cell's local position, in units of GameLoad.space, onto a 3 by 3 grid
                    // centred on the piece. Local (space, space) gives x 2, y 0, and (0, 0) gives
                    // the centre.
                    int x = Mathf.RoundToInt(lp.x / GameLoad.space) + 1, y = 1 - Mathf.RoundToInt(lp.y / GameLoad.space);
                    if (x < 0 || x > 2 || y < 0 || y > 2) continue;
                    bool marked = c.transform.childCount > 0 && c.transform.GetChild(0).gameObject.activeSelf;
                    // '1' + _ncl turns a colour index into its digit, so _ncl 0 prints '1',
                    // matching the "colour 1" line.
                    grid[x, y] = marked ? (p._typ == 1 ? 'L' : p._typ == 2 ? 'P' : 'F') : (char)('1' + p._ncl);
                }
            rows[0].Append(p.name.PadRight(W));
            rows[1].Append(state.PadRight(W));
            rows[2].Append((p.Exist > 0 ? "colour " + (p._ncl + 1) + typ : "").PadRight(W));
            rows[3].Append((p.Exist > 0 ? "shape " + p._blockCur + " dir " + p._dirCur : "").PadRight(W));
            for (int y = 0; y < 3; y++) rows[4 + y].Append(((p.Exist > 0 ? grid[0, y] + " " + grid[1, y] + " " + grid[2, y] : "")).PadRight(W));
        }
        // TrimEnd drops the padding left after the last piece's column.
        foreach (var r in rows) sb.AppendLine(r.ToString().TrimEnd());
        sb.AppendLine("  (a piece's cells in its colour; L, P or F marks the cell that carries its obstacle, pig or face)");
        foreach (var p in pieces)
        {
            var pos = p.transform.position;
            // name[7] is the digit in "block (i)", since "block (" is seven characters long.
            var slot = p.name == "block (3)" ? Scenes.HoldBox : Scenes.TraySlots[p.name[7] - '0'];
            // Pieces more than 0.01 from their home, for example mid-drag, are reported with their
            // current position.
            if (Mathf.Abs(pos.x - slot.x) > 0.01f || Mathf.Abs(pos.y - slot.y) > 0.01f)
                sb.AppendLine("  " + p.name + " is at (" + P(pos) + ")");
        }
    }
}
