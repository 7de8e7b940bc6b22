// The frame loop and the typed commands: the player's input, the other players (remote ...), the text screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Builds the scene on construction, then runs one typed command line at a time, writing an echo
/// and any result to the output and stepping the engine one frame after most commands.
/// </summary>
public class Session
{
    /// <summary>
    /// One frame is a thirtieth of a second; wait converts seconds into frames with it.
    /// </summary>
    public const float FrameTime = 1f / 30f;
    public bool quit;
    /// <summary>
    /// How many entries of AudioSource.played an earlier Screen has already covered; effects are
    /// reported only after that point.
    /// </summary>
    int heard;
    readonly TextWriter o;
    /// <summary>
    /// HUD children with these names are listed by Screen even without a MyPage.
    /// </summary>
    static readonly string[] popups = { "Alert", "NoticeWin", "CheckInWin", "LoginWin", "BindWin", "Loading", "ReconnectPage", "ConnectingPage" };

    public Session(TextWriter output)
    {
        o = output;
        Scene.Build();
        Frame();
        Frame();
    }

    public static void Frame() { EngineHost.Step(FrameTime); }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public void Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0) return;
        // Comment lines are echoed as they are, with no prompt and no frame stepped.
        if (line.StartsWith("#")) { o.WriteLine(line); o.Flush(); return; }
        o.WriteLine("> " + line);
        string[] a = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // Everything after the first space, so type name_input hello world gives rest name_input
        // hello world.
        string rest = a.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
        try { Run(a, rest); }
        catch (Exception e) { o.WriteLine("error: " + (e is IndexOutOfRangeException || e is FormatException ? "bad arguments for '" + a[0] + "'" : e.Message)); }
        o.Flush();
    }

    void Run(string[] a, string rest)
    {
        GameObject g;
        switch (a[0])
        {
            case "click":
                // Find has already written why nothing was returned; returning here also skips the
                // frame.
                if ((g = Find(a[1])) == null) return;
                Collider c = g.GetComponent<Collider>();
                UIButton b = g.GetComponent<UIButton>();
                // A disabled collider or a UIButton that is not enabled blocks the click, and then
                // no frame is stepped.
                if (c != null && !c.enabled || b != null && !b.isEnabled) { o.WriteLine(a[1] + " is disabled"); return; }
                // SendMessage reaches every component on the object, so the UIButton and anything
                // else with OnClick react.
                g.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                break;
            case "type":
                if ((g = Find(a[1])) == null) return;
                // The text is what follows the name: type name_input hello world gives hello
                // world, and a bare name gives an empty text.
                string text = rest.Length > a[1].Length ? rest.Substring(a[1].Length + 1) : "";
                UIInput input = g.GetComponent<UIInput>();
                UILabel label = g.GetComponent<UILabel>();
                if (input != null)
                {
                    // The value is set while the input is selected, then deselected.
                    input.isSelected = true;
                    input.value = text;
                    input.isSelected = false;
                }
                else if (label != null) label.text = text;
                else { o.WriteLine(a[1] + " takes no text"); return; }
                break;
            case "submit":
                if ((g = Find(a[1])) == null) return;
                if (g.GetComponent<UIInput>() == null) { o.WriteLine(a[1] + " is no input"); return; }
                g.GetComponent<UIInput>().Submit();
                break;
            case "drag":
                if ((g = Find(a[1])) == null) return;
                // Sends the given x and y as one Vector2 delta.
                g.SendMessage("OnDrag", new Vector2(F(a[2]), F(a[3])), SendMessageOptions.DontRequireReceiver);
                break;
            case "gui":
                // gui at X Y clicks by position; any other arguments are taken as a button
                // caption.
                bool found = a.Length == 4 && a[1] == "at" ? GUI.ClickAt(new Vector2(F(a[2]), F(a[3]))) : GUI.ClickCaption(rest);
                if (!found) o.WriteLine("no GUI button '" + rest + "' was drawn");
                break;
            case "mouse":
                Input.SetMousePosition(new Vector3(F(a[2]), F(a[3]), 0));
                // move only moves the mouse; down presses button 0, and any other word releases
                // it.
                if (a[1] != "move") Input.SetMouseButton(0, a[1] == "down");
                break;
            case "scroll": Input.SetAxis("Mouse ScrollWheel", F(a[1])); break;
            case "pinch": EasyTouch.Pinch(F(a[1])); break;
            case "key":
                // Key names are matched ignoring case; the key is held for one frame and released
                // before the closing frame.
                KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
                Input.SetKey(k, true);
                Frame();
                Input.SetKey(k, false);
                break;
            // Seconds become whole frames, rounding up: 0.5 s gives 15, 0.51 s gives 16, and the
            // small subtraction keeps a quotient that lands a hair above a whole number from
            // adding a frame.
            case "wait": Frames((int)Math.Ceiling(F(a[1]) / FrameTime - 0.001f)); return;
            case "frames": Frames(int.Parse(a[1])); return;
            // show, wait, frames and quit return so no further frame is stepped.
            case "show": o.Write(Screen()); return;
            case "pause": EngineHost.Pause(a[1] == "on"); break;
            // What the device's plugins send back (UnitySendMessage), and the player's answer to the device's dialog.
            case "message":
                if ((g = Find(a[1])) == null) return;
                // Everything after the method name is passed as one string argument.
                g.SendMessage(a[2], string.Join(" ", a.Skip(3)));
                break;
            case "dialog":
                if (a[1] != "yes" && a[1] != "no") throw new FormatException();
                if (!NativeKit.NativeDialog.Answer(a[1] == "yes")) { o.WriteLine("no dialog is open"); return; }
                break;
            // Remote returns false when its command should not be followed by a frame.
            case "remote": if (!Remote(a)) return; break;
            case "quit": quit = true; return;
            default:
                o.WriteLine("unknown command '" + a[0] + "'; commands: click type submit drag gui mouse scroll pinch key wait frames show remote pause message dialog quit");
                return;
        }
        // Every command that breaks out of the switch costs exactly one frame.
        Frame();
    }

    static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

    /// <summary>
    /// Turns a typed value into an int when it parses, then a bool, else keeps the text: 4 gives 4,
    /// true gives true, red stays red.
    /// </summary>
    static object Value(string s)
    {
        int i;
        bool b;
        if (int.TryParse(s, out i)) return i;
        if (bool.TryParse(s, out b)) return b;
        return s;
    }

    // The other side of the network: Photon rooms and players, TNet players and their messages.
    bool Remote(string[] a)
    {
        switch (a.Length > 1 ? a[1] : "")
        {
            case "room":
                // room NAME MAX; the player count starts at 1 unless players= is given.
                int max = int.Parse(a[3]), players = 1;
                // Defaults: t is 5, i is true only when MAX is 4, l is 1; later key=value words
                // override them, while players= sets the count and is not stored as a property.
                Hashtable props = new Hashtable { { "t", 5 }, { "i", max == 4 }, { "l", 1 } };
                foreach (string kv in a.Skip(4))
                {
                    string[] p = kv.Split('=');
                    if (p[0] == "players") players = int.Parse(p[1]);
                    else props[p[0]] = Value(p[1]);
                }
                // Every property key, defaults included, is also listed as visible in the lobby.
                o.WriteLine("room " + PhotonServer.AddRoom(a[2], max, props, props.Keys.Select(x => x.ToString()).ToArray(), players));
                return true;
            case "join":
                // The positional words are the ones without an equals sign: remote join 7 Bob 3
                // x=1 gives the name Bob and level 3, and with only the ID the name is the ID and
                // the level is 1.
                string[] j = a.Where(x => !x.Contains('=')).ToArray();
                Hashtable pp = new Hashtable { { "playerName", j.Length > 3 ? j[3] : j[2] }, { "lv", j.Length > 4 ? int.Parse(j[4]) : 1 } };
                // key=value words after the ID become extra player properties, converted by Value.
                foreach (string kv in a.Skip(3).Where(x => x.Contains('='))) pp[kv.Split('=')[0]] = Value(kv.Split('=')[1]);
                if (PhotonServer.RemoteJoin(a[2], pp) == null) o.WriteLine("no room to join, or it is full");
                return true;
            case "leave":
                if (!PhotonServer.RemoteLeave(a[2])) o.WriteLine("no remote player " + a[2] + " in the room");
                return true;
            case "pick":
                if (!PhotonServer.Pick(a[2], int.Parse(a[3]))) o.WriteLine("no remote player " + a[2] + " in the room");
                return true;
            case "drop": PhotonServer.Drop(); return true;
            case "api":
                // Each field once, the last given winning; purchases reach the server only through the store.
                Dictionary<string, string> fields = new Dictionary<string, string> { { "cmd", a[2] } };
                // Each key=value is split at its first equals sign, and a repeated key keeps the
                // last value: a=1 a=2 sends a=2.
                foreach (string kv in a.Skip(3)) fields[kv.Substring(0, kv.IndexOf('='))] = kv.Substring(kv.IndexOf('=') + 1);
                if (fields["cmd"] == "verify_iap") { o.WriteLine("api: verify_iap is refused: purchases go through the store"); return false; }
                WWWForm form = new WWWForm();
                foreach (KeyValuePair<string, string> f in fields) form.AddField(f.Key, f.Value);
                WWW w = new WWW("https://api.gameservice.example/", form);
                while (!w.isDone) System.Threading.Thread.Sleep(5);
                string status;
                w.responseHeaders.TryGetValue("STATUS", out status);
                // Prints the STATUS header, or the error when there is none, and at most 400
                // characters of the body.
                o.WriteLine("api: " + (status ?? w.error) + " " + (w.text.Length > 400 ? w.text.Substring(0, 400) + "..." : w.text));
                return false;
            case "online": TNet.TNManager.AddRemotePlayer(a[2], a.Length > 3 ? int.Parse(a[3]) : 0, a.Length > 4 ? int.Parse(a[4]) : 1); return true;
            case "offline": TNet.TNManager.RemoveRemotePlayer(a[2]); return true;
            case "msg":
                // Delivers Message with ID|NICK as its first value, the message word, and any
                // remaining words joined as the parameter.
                TNet.TNManager.Deliver("Message", a[2] + "|" + a[3], a[4], a.Length > 5 ? string.Join(" ", a.Skip(5)) : "");
                return true;
        }
        // Reached for any unknown or missing subcommand.
        o.WriteLine("remote: room NAME MAX [k=v..] [players=N] | join ID [NAME] [LV] [k=v..] | leave ID | pick ID UNIT | drop | api CMD [k=v..] | online NAME [STATE] [LV] | offline NAME | msg ID NICK MSG [PARAM]");
        return false;
    }

    /// <summary>
    /// Stripping (Clone) lets instantiated copies match the names their prefabs were given.
    /// </summary>
    static string Base(string n) => n.Replace("(Clone)", "");
    static string PathOf(Transform t) => t.parent == null ? Base(t.name) : PathOf(t.parent) + "/" + Base(t.name);

    static bool Match(Transform t, string[] parts)
    {
        // Compares from the last part upward, so a path only has to match the end of an object's
        // chain: HUD/StartPage matches a StartPage whose parent is HUD, whatever lies above.
        for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
            if (t == null || Base(t.name) != Base(parts[i])) return false;
        return true;
    }

    // NAME, a parent/child path suffix, or either with #N for the Nth of several matches.
    GameObject Find(string spec)
    {
        int n = 0, h = spec.LastIndexOf('#');
        // #N counts only when the # is not first and is followed by a number: start_btn#2 takes
        // the second match, while #2 is looked up as a name.
        string path = h > 0 && int.TryParse(spec.Substring(h + 1), out n) ? spec.Substring(0, h) : spec;
        string[] parts = path.Split('/');
        // Only objects active in the hierarchy can match, in AllObjects order.
        List<GameObject> all = EngineHost.AllObjects.Where(g => g.activeInHierarchy && Match(g.transform, parts)).ToList();
        if (n > 0 && n <= all.Count) return all[n - 1];
        if (n == 0 && all.Count == 1) return all[0];
        if (all.Count == 0) o.WriteLine("no active object '" + path + "'");
        else o.WriteLine("'" + spec + "' matches " + all.Count + ": " + string.Join(", ", all.Select(g => PathOf(g.transform))));
        return null;
    }

    // What the player sees: the pages and popups under the HUD with their texts and buttons, then the immediate-mode GUI.
    public string Screen()
    {
        StringBuilder sb = new StringBuilder();
        // Only the HUD's direct children are checked; their descendants are covered by Walk.
        foreach (Transform t in Scene.hud.transform)
        {
            GameObject g = t.gameObject;
            string n = Base(g.name);
            // Shown if active and either a page with MyPage, a known popup, or the FriendList once
            // it has moved left of x 579.
            if (!g.activeInHierarchy || g.GetComponent<MyPage>() == null && !popups.Contains(n) && !(n == "FriendList" && t.localPosition.x < 579)) continue;
            List<string> lines = new List<string>(), buttons = new List<string>();
            Walk(g, lines, buttons, true);
            sb.AppendLine("== " + n);
            foreach (string l in lines) sb.AppendLine("  " + l);
            if (buttons.Count > 0) sb.AppendLine("  buttons: " + string.Join(" ", buttons));
        }
        // The field line appears only while the in-game page is active and a main camera exists.
        if (IngamePage.instance != null && IngamePage.instance.isActiveAndEnabled && Camera.main != null)
        {
            Vector3 c = Camera.main.transform.position;
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "== field: team A {0} units, team B {1} units; camera at {2:0.00} {3:0.00} zoom {4:0}",
                DFE.instance.teamA.Count, DFE.instance.teamB.Count, c.x, c.y, Camera.main.GetComponent<tk2dCamera>().CameraSettings.orthographicPixelsPerMeter));
        }
        if (GUI.buttons.Count > 0)
            sb.AppendLine("== gui: " + string.Join(" ", GUI.buttons.Select(b => "[" + (b.caption.Length > 0 ? b.caption.Replace("\n", " ") : "at " + (int)(b.rect.x + b.rect.width / 2) + " " + (int)(b.rect.y + b.rect.height / 2)) + "]")));
        foreach (string l in GUI.labels) sb.AppendLine("  gui: " + l);
        // What is heard: the music, whether muted, and the effects since the last look.
        List<string> played = AudioSource.played;
        string bgm = played.LastOrDefault(s => s.StartsWith("bgm "));
        // Effects since the last look are grouped by name, so sfx hit played three times reads hit
        // x3.
        string sfx = string.Join(", ", played.Skip(heard).Where(s => s.StartsWith("sfx ")).GroupBy(s => s.Substring(4)).Select(g => g.Key + (g.Count() > 1 ? " x" + g.Count() : "")));
        // Moving the mark means the next Screen reports only newer sounds.
        heard = played.Count;
        // The sound line, effects included, is written only once some music has been played.
        if (bgm != null) sb.AppendLine("== sound: music " + bgm.Substring(4) + (AudioListener.volume == 0 ? " (muted)" : "") + (sfx.Length > 0 ? "; effects " + sfx : ""));
        return sb.ToString();
    }

    static string Flat(string s) => s.Replace("\n", " | ");

    static void Walk(GameObject g, List<string> lines, List<string> buttons, bool top)
    {
        // An inactive object hides its whole subtree.
        if (!g.activeInHierarchy) return;
        UIPanel panel = g.GetComponent<UIPanel>();
        // A panel at alpha 0 hides everything under it, such as the in-game tip.
        if (panel != null && panel.alpha <= 0) return;
        string n = Base(g.name);
        PlayerHUDInfo hud = g.GetComponent<PlayerHUDInfo>();
        if (hud != null)
        {
            // A player HUD is summed up in one line, with hp as a whole percent of its bar's fill,
            // and its children are not walked.
            lines.Add(n + ": " + hud.playerName.text + " money " + hud.money_txt.text + " income " + hud.income_txt.text + " pop " + hud.population_txt.text
                + " hp " + Mathf.RoundToInt(hud.hpBar.fillAmount * 100) + "% " + hud.morale.text);
            return;
        }
        UIInput input = g.GetComponent<UIInput>();
        UILabel label = g.GetComponent<UILabel>();
        UITextList list = g.GetComponent<UITextList>();
        EmojiMsg emoji = g.GetComponent<EmojiMsg>();
        // The page object itself is never a button, and inputs are never buttons even though they
        // carry a collider.
        bool button = !top && input == null && (g.GetComponent<UIButton>() != null || g.GetComponent<Collider>() != null);
        // A caption label named label is reported under its parent's name.
        if (n == "label" && g.transform.parent != null) n = Base(g.transform.parent.name);
        if (input != null) lines.Add(n + " = \"" + input.value + "\"" + (input.isSelected ? " (typing)" : ""));
        else if (button)
        {
            Transform capT = g.transform.Find("label");
            // The caption counts only when the label child itself is active.
            UILabel cap = capT != null && capT.gameObject.activeSelf ? capT.GetComponent<UILabel>() : null;
            UISprite sprite = g.GetComponent<UISprite>();
            UIButton b = g.GetComponent<UIButton>();
            Collider c = g.GetComponent<Collider>();
            Transform sign = IngamePage.instance != null ? IngamePage.instance.sign : null;
            string s = n;
            if (cap != null && cap.text.Length > 0) s += "\"" + Flat(cap.text) + "\"";
            else if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) s += "<" + sprite.spriteName + ">";
            // (off) marks a button that the click command would refuse.
            if (b != null && !b.isEnabled || c != null && !c.enabled) s += "(off)";
            // The star marks the button that the sign currently sits on.
            if (sign != null && sign.gameObject.activeInHierarchy && sign.position == g.transform.position) s += "*";
            // A button holding texts of its own (a shop item) is shown as one line.
            string[] texts = g.GetComponentsInChildren<UILabel>().Where(l => l != cap && l.enabled && l.alpha > 0 && l.text.Length > 0).Select(l => Flat(l.text)).ToArray();
            if (texts.Length > 0) { lines.Add(s + ": " + string.Join(" | ", texts)); return; }
            buttons.Add(s);
        }
        else if (label != null && label.enabled && label.alpha > 0 && !string.IsNullOrEmpty(label.text)) lines.Add(n + ": " + Flat(label.text));
        if (emoji != null) lines.Add(n + ": " + emoji.sprite.spriteName);
        if (list != null)
            foreach (string l in list.lines.Where(l => !string.IsNullOrEmpty(l)).Reverse().Take(8).Reverse()) lines.Add(n + "| " + Flat(l));
        foreach (Transform t in g.transform)
            if (!(button && t.name == "label")) Walk(t.gameObject, lines, buttons, false);
    }
}
