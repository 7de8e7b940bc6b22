// Plays the Unity editor's part: the scene objects and prefabs, with their inspector fields wired.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scene
{
    /// <summary>
    /// The HUD object that Build creates; Page parents every page under it and Session.Screen lists
    /// its direct children, so Build must set it before the first Page call.
    /// </summary>
    public static GameObject hud;
    /// <summary>
    /// The assembly holding the game's own types: Wire fills only fields declared in it, and only
    /// recurses into components whose types come from it.
    /// </summary>
    static readonly Assembly game = typeof(HUD).Assembly;

    // Built dormant: a root starts inactive, a child sits under a dormant parent, so no Awake runs yet.
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        // A root is switched off at once and stays dormant until Build's closing loop or Register
        // activates it.
        if (parent == null) go.SetActive(false);
        else
        {
            go.transform.SetParent(parent, false);
            // Children take their parent's layer, so everything built under UIRoot ends up on its
            // layer 5.
            go.layer = parent.gameObject.layer;
            // An active child wakes with its root; passing active false keeps it off even after
            // the parent wakes, as hidden pages and item templates need.
            if (!active) go.SetActive(false);
        }
        return go;
    }

    static UILabel Label(string name, Transform parent, string text = "")
    {
        // The label sits on its own child object, so a button's caption can be found as the child
        // named label.
        UILabel l = Obj(name, parent).AddComponent<UILabel>();
        l.text = text;
        return l;
    }

    /// <summary>
    /// A clickable widget: a collider and a UIButton, which Session's click checks before sending
    /// OnClick, a sprite, and a caption in a child named label that Session.Walk reads as the
    /// button's text.
    /// </summary>
    static GameObject Button(string name, Transform parent, string caption = "")
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<BoxCollider>();
        go.AddComponent<UISprite>();
        go.AddComponent<UIButton>();
        Label("label", go.transform, caption);
        return go;
    }

    // A caption that shows its key's text in the language of the moment, as the scene's localized labels do.
    static GameObject Caption(GameObject button, string key)
    {
        // The true argument finds the label even while it is inactive; LocalizedCaption fills the
        // text on each OnEnable, so the key is looked up again every time the caption is switched
        // on.
        button.GetComponentInChildren<UILabel>(true).gameObject.AddComponent<LocalizedCaption>().key = key;
        return button;
    }

    static UIInput Field(string name, Transform parent)
    {
        GameObject go = Obj(name, parent);
        UILabel l = go.AddComponent<UILabel>();
        go.AddComponent<BoxCollider>();
        UIInput i = go.AddComponent<UIInput>();
        // The input shows its text through the label on the same object, which is also the label
        // Session's type command finds first.
        i.label = l;
        return i;
    }

    // The inspector binding of a button's On Click to a public method.
    static GameObject Bind(GameObject button, MonoBehaviour target, string method)
    {
        // The method is named by string and added to any delegates already on the button, so
        // several Bind calls on one button all run on a click.
        button.GetComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
        return button;
    }

    /// <summary>
    /// The component is wired right after it is added, so its child fields exist before the caller
    /// reads them; active false keeps templates such as list items hidden.
    /// </summary>
    static T Comp<T>(string name, Transform parent, bool active = true) where T : Component
    {
        T c = Obj(name, parent, active).AddComponent<T>();
        Wire(c);
        return c;
    }

    /// <summary>
    /// Field names that get a clickable button rather than a plain object, for example edit_btn,
    /// anything ending in _box, anything starting with qishi_, and exactly chat or submit.
    /// </summary>
    static bool IsButton(string n) => n.Contains("btn") || n.EndsWith("_box") || n.StartsWith("qishi_") || n == "chat" || n == "submit";

    // Fills the component's empty public fields with children named after the fields, by declared type.
    public static void Wire(Component c)
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            // Skips fields declared outside the game's assembly, fields not holding a Unity
            // object, and fields already set, so a field assigned before Wire is kept; Build
            // relies on this by setting templates and hand-built children first.
            if (f.DeclaringType.Assembly != game || !typeof(UnityEngine.Object).IsAssignableFrom(t) || (UnityEngine.Object)f.GetValue(c) != null) continue;
            Transform p = c.transform;
            object v = null;
            // A GameObject field becomes a full button when IsButton matches its name, otherwise a
            // plain child.
            if (t == typeof(GameObject)) v = IsButton(f.Name) ? Button(f.Name, p) : Obj(f.Name, p);
            else if (t == typeof(Transform)) v = Obj(f.Name, p).transform;
            else if (t == typeof(UIInput)) v = Field(f.Name, p);
            else if (t == typeof(UIButton)) v = Button(f.Name, p).GetComponent<UIButton>();
            else if (t == typeof(Texture2D)) v = new Texture2D(512, 512) { name = f.Name };
            else if (t == typeof(UILabel) || t == typeof(UISprite) || t == typeof(UIPanel) || t == typeof(UITextList)
                || t.Assembly == game && typeof(MonoBehaviour).IsAssignableFrom(t) && !typeof(deEntity).IsAssignableFrom(t))
            {
                Component x = Obj(f.Name, p).AddComponent(t);
                // Only game components are wired in turn, which builds their own named children
                // under them; library widgets are left as added.
                if (t.Assembly == game) Wire(x);
                v = x;
            }
            // Field types matched by no branch above stay null.
            if (v == null) continue;
            // Whatever was made for a field named grid, component or object, also gets a grid, a
            // scroll view and a panel on the same object.
            if (f.Name == "grid")
            {
                GameObject g = v is Component gc ? gc.gameObject : (GameObject)v;
                g.AddComponent<UIGrid>();
                g.AddComponent<UIScrollView>();
                g.AddComponent<UIPanel>();
            }
            f.SetValue(c, v);
        }
    }

    static GameObject Page(string name, Type t)
    {
        // Pages start inactive under the HUD; MyPage is what Session.Screen looks for when it
        // lists pages.
        GameObject go = Obj(name, hud.transform, false);
        go.AddComponent<MyPage>();
        Wire(go.AddComponent(t));
        return go;
    }

    // A chooser popup that has no close button of its own gets one that pops it down.
    static void Closable(GameObject page)
    {
        // Pops down through MyPage rather than switching this page off directly.
        Button("close_btn", page.transform).GetComponent<UIButton>().onClick.Add(new EventDelegate(() => MyPage.RootPopDown()));
    }

    static void Register(string path, GameObject prefab)
    {
        Resources.RegisterPrefab(path, prefab);
        // The root was dormant since Obj, so activating it here is when its components first wake,
        // after it is already registered under its path.
        prefab.SetActive(true);
    }

    static GameObject Prefab<T>(string name) where T : Component
    {
        // Built as a dormant root, not under the HUD, so it belongs to no page until it is used.
        GameObject go = Obj(name);
        Wire(go.AddComponent<T>());
        return go;
    }

    public static void Build()
    {
        // The rows of the grids CSV drive the in-game unit buttons and the troop and attack
        // prefabs built further down.
        EntityInfo[] units = CSV.ToClassArray<EntityInfo>(Resources.Load<TextAsset>("grids").text);

        GameObject bsGo = Obj("BuildSettings");
        BuildSettings bs = bsGo.AddComponent<BuildSettings>();
        bsGo.AddComponent<BraneVio>();
        bsGo.AddComponent<Tracking>();
        foreach (FieldInfo f in typeof(BuildSettings).GetFields())
            if (f.FieldType == typeof(string) && string.IsNullOrEmpty((string)f.GetValue(bs))) f.SetValue(bs, "test-" + f.Name);
        bs.Channel = "official";
        bs.BundleIdentifier = "com.example.battle";
        bs.BundleVersion = "1.0";
        bs.BundleBuild = "1";
        bs.TestBuild = false;

        GameObject adGo = Obj("AdBridge");
        AdBridge ad = adGo.AddComponent<AdBridge>();
        ad.debugLog = true;
        ad.useCooldown = true;
        ad.debugUI = true;
        GameObject cloudGo = Obj("CloudNet");
        cloudGo.AddComponent<CloudNet>().local = false;
        GameObject skyGo = Obj("SkyNet");
        skyGo.AddComponent<TNet.TNObject>();
        skyGo.AddComponent<SkyNet>().server = "127.0.0.1";
        GameObject bnGo = Obj("BattleNet");
        BattleNet bn = bnGo.AddComponent<BattleNet>();
        GameObject chatGo = Obj("Chat");
        chatGo.AddComponent<Chat>();

        GameObject dfeGo = Obj("DFE");
        DFE dfe = dfeGo.AddComponent<DFE>();
        dfe.incomeLimit = 4000;
        dfe.populationLimit = 40;
        dfe.initAd = true;
        NetGame ng = dfeGo.AddComponent<NetGame>();
        // NetGame runs against the same DFE, and the PhotonView on this object observes NetGame.
        ng.gm = dfe;
        dfeGo.AddComponent<PhotonView>().observed = ng;

        GameObject groundGo = Obj("Ground");
        tk2dTiledSprite ground = groundGo.AddComponent<tk2dTiledSprite>();
        // Adds terrain1 to terrain4 in that order.
        for (int i = 1; i <= 4; i++) ground.spriteNames.Add("terrain" + i);

        GameObject camGo = Obj("Main Camera");
        camGo.tag = "MainCamera";
        camGo.transform.position = new Vector3(0, 0, -5);
        // The game camera; the UI camera below is handed to GameCamera through uiCamera.
        camGo.AddComponent<Camera>().orthographicSize = 320f / 220f;
        camGo.AddComponent<tk2dCamera>();
        GameCamera gc = camGo.AddComponent<GameCamera>();

        GameObject uiRoot = Obj("UIRoot");
        uiRoot.layer = 5;
        uiRoot.AddComponent<UIRoot>();
        // With the UI camera's orthographic size of 1, the view is 2 world units tall, and this
        // scale makes 640 UI units span that height.
        uiRoot.transform.localScale = Vector3.one * (2f / 640f);
        Camera uiCam = Obj("Camera", uiRoot.transform).AddComponent<Camera>();
        uiCam.orthographicSize = 1;
        gc.uiCamera = uiCam;

        // Created active under the still-dormant UIRoot, so it wakes with the root at the end of
        // Build.
        hud = Obj("HUD", uiRoot.transform);
        Wire(hud.AddComponent<HUD>());
        Transform H = hud.transform;

        GameObject loading = Obj("Loading", H);
        Wire(loading.AddComponent<Loading>());
        GameObject reconnect = Obj("ReconnectPage", H, false);
        Wire(reconnect.AddComponent<ReconnectPage>());
        // BattleNet shows this page when Photon reports a connection failure.
        bn.reconnectPage = reconnect;
        Obj("ConnectingPage", H, false).AddComponent<ConnectingPage>();
        GameObject flGo = Obj("FriendList", H);
        // Session.Screen lists FriendList only while its x is below 579, so at 580 it stays out of
        // the screen listing until it moves in.
        flGo.transform.localPosition = new Vector3(580, -33, 0);
        FriendList fl = flGo.AddComponent<FriendList>();
        // The item template is set and left inactive before Wire, so Wire keeps it instead of
        // making a child for the field.
        fl.friendItem = Comp<FriendListItem>("friendItem", flGo.transform, false);
        Wire(fl);
        // edit_btn exists only after Wire has run, hence the caption comes after it.
        Caption(fl.edit_btn, "btn-edit");

        // Title
        GameObject spGo = Obj("StartPage", H, false);
        spGo.AddComponent<MyPage>();
        StartPage sp = spGo.AddComponent<StartPage>();
        // btns_start and btns_login are built by hand before Wire(sp) so that Wire keeps them and
        // fills only the remaining fields.
        sp.btns_start = Obj("btns_start", spGo.transform);
        Transform bst = sp.btns_start.transform;
        Bind(Button("start_btn", bst), sp, "ClickStart");
        Bind(Button("multi_btn", bst), sp, "ClickMultiPlayer");
        Bind(Button("score_btn", bst), sp, "ClickScore");
        Bind(Button("share_btn", bst), sp, "ClickShare");
        sp.btns_login = Obj("btns_login", spGo.transform, false);
        Wire(sp.btns_login.AddComponent<SetName>());
        Wire(sp);
        GameObject nm = Obj("NoticeMsg", spGo.transform);
        nm.AddComponent<UILabel>();
        nm.AddComponent<NoticeMsg>().v = 0.2f; // world units a second: 64 px under the UI root's scale
        GameObject snd = Button("sound_btn", spGo.transform);
        // SoundBtn is handed the button's own sprite.
        snd.AddComponent<SoundBtn>().sprite = snd.GetComponent<UISprite>();

        // Lobby
        GameObject lpGo = Page("LobbyPage", typeof(Lobby));
        Lobby lobby = lpGo.GetComponent<Lobby>();
        Bind(Caption(Button("free_btn", lpGo.transform), "btn-free"), lobby, "FreeBattle");
        Bind(Caption(Button("private_btn", lpGo.transform), "btn-private"), lobby, "PrivateBattle");
        Bind(Button("single_btn", lpGo.transform), lobby, "SingleBattle");
        // The lobby's friend button opens the friend list, not a lobby method.
        Bind(Button("friend_btn", lpGo.transform), fl, "FriendWin");
        Comp<PlayerBoard>("PlayerBoard", lpGo.transform);
        GameObject cwGo = Obj("ChatWin1", lpGo.transform);
        cwGo.AddComponent<UITextList>();
        ChatWin1 cw = cwGo.AddComponent<ChatWin1>();
        Wire(cw);
        // openBtn and chatBtn are created by Wire(cw) just above, so the bindings must follow it.
        Bind(cw.openBtn.gameObject, cw, "ChatWin2");
        Bind(cw.chatBtn.gameObject, cw, "ChatMessage");

        // Room
        GameObject rpGo = Page("RoomPage", typeof(InRoom));
        InRoom ir = rpGo.GetComponent<InRoom>();
        // The four icons were created when Page wired InRoom; here they get ids 1 to 4 in order.
        ir.playerIcon1.id = 1;
        ir.playerIcon2.id = 2;
        ir.playerIcon3.id = 3;
        ir.playerIcon4.id = 4;
        Bind(Button("friend_btn", rpGo.transform), fl, "FriendWin");

        // Match
        GameObject ipGo = Obj("IngamePage", H, false);
        ipGo.AddComponent<MyPage>();
        IngamePage ig = ipGo.AddComponent<IngamePage>();
        Transform I = ipGo.transform;
        ig.time = Label("time_txt", I);
        ig.modeInfo = Label("modeInfo_txt", I);
        // msgPos1 to msgPos4 are plain marker objects; no field is set to them here.
        for (int i = 1; i <= 4; i++) Obj("msgPos" + i, I);
        ig.upperBar = Obj("upperBar", I).transform;
        PlayerHUDInfo[] huds = new PlayerHUDInfo[4];
        for (int i = 0; i < 4; i++)
        {
            // The four player HUDs go under upperBar, each with a collider, and are assigned
            // before Wire(ig) so Wire keeps them.
            huds[i] = Comp<PlayerHUDInfo>("playerHUD" + (i + 1), ig.upperBar);
            huds[i].gameObject.AddComponent<BoxCollider>();
        }
        ig.playerHUD1 = huds[0];
        ig.playerHUD2 = huds[1];
        ig.playerHUD3 = huds[2];
        ig.playerHUD4 = huds[3];
        Transform btnz = Obj("btnz", I).transform;
        // Only entries whose id is below units.Length minus one get a button, ordered by id; with
        // 10 entries, ids up to 8 qualify, and id 2 sits at x = -525 + 140 = -385.
        ig.btnz = units.Where(u => u.id < units.Length - 1).OrderBy(u => u.id).Select(u =>
        {
            GameObject b = Caption(Button("unit" + u.id, btnz), u.name);
            b.GetComponent<UISprite>().spriteName = u.name;
            b.transform.localPosition = new Vector3(-525 + 70 * u.id, -280, 0);
            return b;
        }).ToArray();
        GameObject sign = Obj("sign", I);
        sign.AddComponent<UISprite>();
        // One sign object serves both sides: DFE gets its ScaleSelf, IngamePage its transform, and
        // Session.Walk marks the button at the sign's position with a star.
        dfe.sign = sign.AddComponent<ScaleSelf>();
        ig.sign = sign.transform;
        ig.emojiBar = Obj("emojiBar", I);
        ig.emojis = Enumerable.Range(1, 6).Select(i => Button("emoji" + i, ig.emojiBar.transform)).ToArray();
        ig.tip = Obj("tip", I).AddComponent<UIPanel>();
        // At alpha 0 Session.Walk skips the tip and everything under it until the alpha is raised.
        ig.tip.alpha = 0;
        Label("tip_txt", ig.tip.transform);
        Obj("tipsicon", ig.tip.transform).AddComponent<UISprite>();
        ig.howtoplay = Obj("howtoplay", I);
        Label("howtoplay_txt", ig.howtoplay.transform, "Pick a unit below: it is trained every moment while money and population last. Destroy the enemy castle.");
        Bind(Button("help_close_btn", ig.howtoplay.transform), ig, "CloseTip");
        Bind(Button("help_btn", I), ig, "ShowTip");
        ig.playerInfo = Comp<PlayerInfo>("playerInfo", I, false);
        // Wired last, so only the fields not set above get generated children.
        Wire(ig);

        Page("ResultPage", typeof(Result));
        // The settings page gets a camera button carrying CameraSet.
        Button("camera_btn", Page("SettingPage", typeof(SettingsPage)).transform).AddComponent<CameraSet>();

        // Popups
        Closable(Page("BattleSingle", typeof(LevelBtns)));
        Closable(Page("BattleFree", typeof(FreeBtns)));
        Closable(Page("BattlePrivate", typeof(PrivateBtns)));
        GameObject lbGo = Obj("Leaderboard", H, false);
        lbGo.AddComponent<MyPage>();
        Leaderboard lb = lbGo.AddComponent<Leaderboard>();
        // The result template is a wired component whose object is stored, and it is set before
        // Wire(lb) so it is kept.
        lb.leaderboardResult = Comp<LeaderboardResult>("leaderboardResult", lbGo.transform).gameObject;
        Wire(lb);
        GameObject shopGo = Obj("Shop", H, false);
        shopGo.AddComponent<MyPage>();
        Shop shop = shopGo.AddComponent<Shop>();
        shop.item = Comp<ShopItem>("item", shopGo.transform, false);
        // The shop item template gets a collider, so Session.Walk treats each item as a button and
        // shows its texts on one line.
        shop.item.gameObject.AddComponent<BoxCollider>();
        Wire(shop);
        Page("Charge", typeof(ChargeWin));
        Page("NameWin", typeof(NameWin));

        // Prefabs
        Register("Alert", Prefab<Alert>("Alert"));
        // Built by hand rather than with Prefab so the rewards exist before Wire; the seven sit at
        // x = i * 100 - 400, from -300 to 300.
        GameObject ciGo = Obj("CheckInWin");
        CheckInWin ci = ciGo.AddComponent<CheckInWin>();
        ci.rewards = Obj("rewards", ciGo.transform);
        for (int i = 1; i <= 7; i++)
        {
            GameObject r = Obj("reward" + i, ci.rewards.transform);
            r.transform.localPosition = new Vector3(i * 100 - 400, 0, 0);
            r.AddComponent<UISprite>();
            Label("reward" + i + "_txt", r.transform);
        }
        Wire(ci);
        Register("CheckInWin", ciGo);
        Register("NoticeWin", Prefab<NoticeWin>("NoticeWin"));
        Register("LoginWin", Prefab<LoginWin>("LoginWin"));
        Register("BindWin", Prefab<BindWin>("BindWin"));
        Register("MsgEmoji", Prefab<EmojiMsg>("MsgEmoji"));
        foreach (string n in new[] { "MsgText", "MsgText2" })
        {
            GameObject m = Obj(n);
            // The message prefabs are bare labels.
            m.AddComponent<UILabel>();
            Register(n, m);
        }
        GameObject player = Obj("Player");
        PhotonView pv = player.AddComponent<PhotonView>();
        PlayerInstance pi = player.AddComponent<PlayerInstance>();
        pi.selected = 1;
        // The PhotonView observes the PlayerInstance, whose selected starts at 1.
        pv.observed = pi;
        Register("Player", player);
        foreach (EntityInfo u in units)
            foreach (string side in new[] { "A", "B" })
            {
                // Two troop prefabs per row, one per side, named by side and ss: an ss of x
                // registers Prefabs/Ax and Prefabs/Bx.
                GameObject t = Obj(side + u.ss);
                t.AddComponent<PhotonView>();
                t.AddComponent<tk2dSprite>();
                t.AddComponent<tk2dSpriteAnimator>();
                t.AddComponent<Troop>().id = u.id;
                Obj("shadow", t.transform).AddComponent<tk2dSprite>();
                Register("Prefabs/" + side + u.ss, t);
            }
        // One attack prefab per distinct, non-empty wss, so rows sharing a wss register it only
        // once.
        foreach (string w in units.Select(u => u.wss).Where(w => !string.IsNullOrEmpty(w)).Distinct())
        {
            GameObject a = Obj(w);
            a.AddComponent<tk2dSprite>();
            a.AddComponent<tk2dSpriteAnimator>();
            a.AddComponent<Attack>();
            Register("Prefabs/" + w, a);
        }

        // BuildSettings wakes before AdBridge, which reads its ids; Loading wakes once so Loading.Show works, then hides.
        foreach (GameObject r in new[] { bsGo, adGo, cloudGo, skyGo, bnGo, chatGo, dfeGo, groundGo, camGo, uiRoot }) r.SetActive(true);
        loading.SetActive(false);
    }
}

public class LocalizedCaption : MonoBehaviour
{
    /// <summary>
    /// Looked up again on every enable, so a change of language shows on this label only after it
    /// is re-enabled.
    /// </summary>
    public string key;

    void OnEnable()
    {
        GetComponent<UILabel>().text = Localization.Get(key);
    }
}
