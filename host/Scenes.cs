// The scenes of the game, built in code with blank placeholder sprites: the objects the game's code
// looks up, at the GetChild indices it uses, and nothing more.
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds every registered scene in code as a plain GameObject tree and then wires each controller
/// by writing its fields through Set. Sibling order is load-bearing: each child's index comes from
/// the order in which it is created, and the trailing index comments record the GetChild paths that
/// result. Adding, removing or reordering a call shifts every later sibling.
/// </summary>
public static class Scenes
{
    // Board square (j, k) sits at (BoardX - 4.5 * space + j * space, BoardY + 4.5 * space - k * space):
    // with space 0.5 that is (0.5 j, -0.5 k).
    public const float BoardX = 2.25f, BoardY = -2.25f;
    /// <summary>
    /// Tray slot i is the home position of piece "block (i)". The slot centres sit 1.5 apart along
    /// y = -6.5. Session.Pieces compares each piece's world position with its slot to report pieces
    /// that are away from home.
    /// </summary>
    public static readonly Vector2[] TraySlots = { new Vector2(0.75f, -6.5f), new Vector2(2.25f, -6.5f), new Vector2(3.75f, -6.5f) };
    /// <summary>
    /// Centre of the hold box. It is also the home position of "block (3)" and the centre of the
    /// BoxHold collider.
    /// </summary>
    public static readonly Vector2 HoldBox = new Vector2(5.75f, -6.5f);
    /// <summary>
    /// Side of the square BoxHold collider. Around HoldBox it spans x 5.0 to 6.5 and y -7.25 to
    /// -5.75.
    /// </summary>
    public const float HoldBoxSize = 1.5f;

    /// <summary>
    /// Set by the first Register call. Later calls return at once, so each builder is handed to
    /// Engine.RegisterScene only once however many sessions start.
    /// </summary>
    static bool registered;

    public static void Register()
    {
        if (registered) return;
        registered = true;
        // These names are the keys that Engine.LoadScene receives; Session.Start loads "Load"
        // unless told otherwise.
        Engine.RegisterScene("Load", BuildLoad);
        Engine.RegisterScene("Play", BuildPlay);
        Engine.RegisterScene("test1", BuildTest1);
        Engine.RegisterScene("test", BuildTest);
        Engine.RegisterScene("test_database", BuildTestDatabase);
    }

    // Sets a field of a component by name, private [SerializeField] ones too.
    public static void Set(object target, string field, object value)
    {
        // The walk up BaseType is needed because GetField never returns a private field declared
        // on a base class. Checking each level with DeclaredOnly finds it, and the most derived
        // declaration of the name wins.
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return; }
        }
        // A misspelt or renamed field stops scene building here rather than leaving a reference
        // unset.
        throw new System.MissingFieldException(target.GetType().Name, field);
    }

    static GameObject Go(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        // SetParent with worldPositionStays false keeps the local transform as it is. That makes x
        // and y relative to the parent, or world coordinates for a root.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static GameObject Img(string name, GameObject parent, float x = 0, float y = 0)
    {
        var go = Go(name, parent, x, y);
        go.AddComponent<Image>();
        return go;
    }

    static Text Txt(string name, GameObject parent, string text, float x = 0, float y = 0)
    {
        var t = Go(name, parent, x, y).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Button Btn(string name, GameObject parent, float x = 0, float y = 0)
    {
        var go = Img(name, parent, x, y);
        // Every button is built on an Img, so it always carries an Image; Session.Screen prints
        // that Image's sprite name in its button list.
        return go.AddComponent<Button>();
    }

    static Sprite[] Sprites(string prefix, int n)
    {
        var a = new Sprite[n];
        // Names are 1-based: Sprites("colour", 10) yields colour1 to colour10 at indices 0 to 9.
        for (int i = 0; i < n; i++) a[i] = new Sprite(prefix + (i + 1));
        return a;
    }

    static GameObject Canvas(string name)
    {
        var go = Go(name);
        go.AddComponent<CanvasScaler>();
        return go;
    }

    static void Collider(GameObject go, string layer, float w, float h)
    {
        // The layer is looked up by name, so the names used here (BoxHold, BMove, SQR, IMG) must
        // exist in the project's layers. The collider size is in the object's local units.
        go.layer = LayerMask.NameToLayer(layer);
        go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
    }

    // ---------------------------------------------------------------- Load

    static void BuildLoad()
    {
        // The Load scene holds nothing but the GameLoad component.
        Go("GameLoad").AddComponent<GameLoad>();
    }

    // ---------------------------------------------------------------- Play

    static void BuildPlay()
    {
        // GameLoad.space is read once, while the scene is built, so collider sizes below use the
        // value in force at that moment.
        float sp = GameLoad.space;

        var game = Go("Game");
        var play = game.AddComponent<Play>();

        var audio = Go("Audio");
        var ac = audio.AddComponent<AudioCtr>();
        Set(ac, "audioSource", audio.AddComponent<AudioSource>());
        // Each name is used twice: as the AudioCtr field that Set writes and as the clip's own
        // name. A name missing from AudioCtr makes Set throw.
        foreach (var clip in new[] { "coinBay", "pDown", "pDown2", "eatRow", "combo", "upScore", "bomb", "rotate", "youLose", "ting", "bonus" })
            Set(ac, clip, new AudioClip(clip));
        Go("FScript").AddComponent<FScript>();
        Go("IAP").AddComponent<UnittyIAP>();

        // UI: the top bar, the board and the effect layers (Play reads UI.GetChild(1..6)).
        var ui = Canvas("UI");
        Img("Background", ui, BoardX, BoardY);                                   // 0
        var top = Go("Top", ui);                                                 // 1
        var gift = Go("Gift", top, BoardX, 2.5f);                                //   1/0 gift bar
        var bar = Img("Bar", gift);                                              //   1/0/0 obSlide
        // The gift bar's Image starts with a fill of 0, and its Ready child starts hidden.
        bar.GetComponent<Image>().fillAmount = 0;
        Img("Ready", bar).SetActive(false);                                      //   1/0/0/0
        Btn("Setting", top, 4.5f, 3.5f);                                         //   1/1
        var video = Btn("Video", top, 0f, 3.5f);                                 //   1/2 btVD
        // The Video button starts disabled and drawn at alpha 51 of 255, about 20 percent.
        // Session.Click refuses disabled buttons and Session.Screen leaves them out of the button
        // list.
        video.enabled = false;
        video.GetComponent<Image>().color = new Color32(255, 255, 255, 51);
        video.gameObject.AddComponent<Animator>();
        Img("Glow", video.gameObject).SetActive(false);
        var coin = Img("Coin", top, 3.25f, 3.5f);                                //   1/3
        var coinTx = Txt("Count", coin, "0");
        // The Update button starts inactive, so it is neither listed nor clickable until game code
        // activates it.
        Btn("Update", top, 1f, 3.5f).gameObject.SetActive(false);                //   1/4 obBtUpdate
        var quest = Btn("Quest", top, 5.5f, 3.5f).gameObject;                    //   1/5
        quest.AddComponent<Animator>();
        var badge = Img("Badge", quest);
        var numQuestTx = Txt("Count", badge, "0");
        // The quest badge and its count start hidden.
        badge.SetActive(false);
        var scoreTx = Txt("Score", top, "0", BoardX, 3.0f);                       //   1/6
        var bestTx = Txt("Best", top, "0", BoardX, 3.5f);                         //   1/7
        Go("Board", ui, BoardX, BoardY);                                         // 2 boxSqr
        Go("FlyingCoins", ui);                                                   // 3
        Txt("NoMoreMoves", ui, "No more moves!\nUse a booster", BoardX, BoardY).gameObject.SetActive(false); // 4 textOver
        var probe = Go("ShapeProbe", ui, 20f, 0f);                               // 5 boxCh: Play's off-screen fit test
        // The probe sits at x = 20, beyond the board's 0 to 4.5 span. It is scaled to 0.01, so
        // anything placed under it stays tiny.
        probe.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        Go("Points", ui);                                                        // 6 floating score texts

        // UI2: boosters, tray and hold box (Play reads UI2.GetChild(0).GetChild(0..2)).
        var ui2 = Canvas("UI2");
        var bottom = Go("Bottom", ui2);
        var boosters = Go("Boosters", bottom);                                   // 0/0
        boosters.AddComponent<Animator>();
        var panel = Go("Panel", boosters, BoardX, -8.5f);                        // 0/0/0 boxItem
        // OpenPos lies 0.5 above the panel's starting y of -8.5 and is handed to Play as
        // tagetPosIt.
        var openPos = Go("OpenPos", boosters, BoardX, -8f);                      // tagetPosIt
        // Adds a button to the panel with a Badge holding a Count text, and returns that Text so
        // it can be passed to Play. The calls below give the panel children Rotate 0, Bomb 1,
        // Refresh 2, Open 3 and Unlock 4.
        Text BoosterBtn(string name)
        {
            var b = Btn(name, panel).gameObject;
            var icon = Img("Badge", b);
            return Txt("Count", icon, "0");
        }
        var rotaTx = BoosterBtn("Rotate");                                       // 0
        var bomTx = BoosterBtn("Bomb");                                          // 1
        var changeTx = BoosterBtn("Refresh");                                    // 2
        Img("Arrow", Btn("Open", panel).gameObject);                             // 3
        var unlockTx = BoosterBtn("Unlock");                                     // 4
        var tray = Go("Tray", bottom);                                           // 0/1
        var hold = Img("Hold", bottom, HoldBox.x, HoldBox.y);                    // 0/2 boxh
        // The hold box gets the BoxHold collider; its Label and Badge become children 0 and 1, and
        // block (3), added later, becomes child 2.
        Collider(hold, "BoxHold", HoldBoxSize, HoldBoxSize);
        Txt("Label", hold, "Hold\nBlock");                                       // 0/2/0 textHold
        var holdBadge = Img("Badge", hold);                                      // 0/2/1
        var holdTx = Txt("Count", holdBadge, "0");

        // Template for one cell of a piece. Its only child, "mark", starts inactive;
        // Session.Pieces treats a cell whose first child is active as the cell that carries the
        // piece's obstacle, pig or face.
        var cell = Go("PieceCell");                                              // a piece's cell
        cell.AddComponent<SpriteRenderer>();
        var mark = Go("mark", cell);
        mark.AddComponent<SpriteRenderer>();
        mark.SetActive(false);
        Engine.Prefab(cell);
        // Places the piece by world position, not local, so each piece lands exactly on its slot
        // whatever its parent's transform. Its BMove collider is three cells at 0.6 scale: with sp
        // 0.5 that is 0.9 by 0.9. The children are "cells" at index 0, scaled 0.6, and a hidden
        // "frame" at index 1.
        GameObject Piece(string name, GameObject parent, Vector2 pos)
        {
            var p = Go(name, parent);
            p.transform.position = new Vector3(pos.x, pos.y, 0);
            Collider(p, "BMove", 3 * sp * 0.6f, 3 * sp * 0.6f);
            var bh = p.AddComponent<BlockHoldCtr>();
            Set(bh, "_prefSqr_block", cell);
            Go("cells", p).transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            var frame = Go("frame", p);
            frame.AddComponent<SpriteRenderer>();
            frame.SetActive(false);
            return p;
        }
        // The array order is the order Play receives as arBlocHold: tray pieces 0 to 2, then the
        // hold piece 3.
        var blocks = new GameObject[4];
        for (int i = 0; i < 3; i++) blocks[i] = Piece("block (" + i + ")", tray, TraySlots[i]);
        blocks[3] = Piece("block (3)", hold, HoldBox);                          // 0/2/2

        // Each effect starts inactive at the board centre, and Session.Screen reports the gift box
        // and the bomb only while they are active.
        var effects = Go("Effects");
        var boxGift = Go("GiftBox", effects, BoardX, BoardY);
        boxGift.AddComponent<SkeletonAnimation>();
        boxGift.AddComponent<effGiftCtr>();
        boxGift.SetActive(false);
        var effBom = Go("Bomb", effects, BoardX, BoardY);
        effBom.AddComponent<SkeletonAnimation>();
        effBom.AddComponent<effBombCtr>();
        effBom.SetActive(false);
        var comboTx = Go("ComboText", effects, BoardX, BoardY);                  // pre_eff_tx1
        comboTx.AddComponent<ParticleSystem>();
        comboTx.AddComponent<ParticleSystemRenderer>();
        comboTx.SetActive(false);

        // Prefabs Play instantiates.
        var square = Go("Square");
        Collider(square, "SQR", sp, sp);
        square.AddComponent<SqrCtr>();
        Img("Color", square).SetActive(false);
        var special = Img("Special", square);
        Txt("Lock", special, "");
        special.SetActive(false);
        Engine.Prefab(square);
        var shapeCell = Go("ShapeCell");
        Collider(shapeCell, "IMG", sp, sp);
        shapeCell.AddComponent<SpriteRenderer>();
        Engine.Prefab(shapeCell);
        var burst = Go("Burst");
        burst.AddComponent<ParticleSystem>();
        Go("Sparks", burst).AddComponent<ParticleSystem>();
        Engine.Prefab(burst);
        var flyer = Go("Flyer");
        flyer.AddComponent<SpriteRenderer>();
        var trail = Go("Trail", flyer);
        trail.AddComponent<ParticleSystem>();
        Go("Glitter", trail).AddComponent<ParticleSystem>();
        Go("Head", flyer).AddComponent<SpriteRenderer>();
        var hit = Go("Hit", flyer);
        hit.AddComponent<ParticleSystem>();
        hit.SetActive(false);
        Engine.Prefab(flyer);
        var puff = Go("Puff");
        puff.AddComponent<ParticleSystem>();
        Engine.Prefab(puff);
        // Created with a null parent, so FlyCoin is a root object, as are the other templates.
        var flyCoin = Img("FlyCoin", null);
        Engine.Prefab(flyCoin);
        var coinFlash = Go("CoinFlash");
        coinFlash.AddComponent<ParticleSystem>();
        Engine.Prefab(coinFlash);
        var points = Txt("PointsText", null, "").gameObject;
        Engine.Prefab(points);

        // The wiring runs only after the whole tree exists. Every string must name a field of
        // Play, or Set throws and the rest of the scene is not built.
        Set(play, "UI", ui);
        Set(play, "UI2", ui2);
        Set(play, "boxCh", probe);
        Set(play, "boxGift", boxGift);
        Set(play, "btVD", video.gameObject);
        Set(play, "effBom", effBom);
        Set(play, "prSqr", square);
        Set(play, "prImg", shapeCell);
        Set(play, "arBlocHold", blocks);
        // ob_eff1 gets 60 empty slots, and arObEat below gets an empty array.
        Set(play, "ob_eff1", new GameObject[60]);
        Set(play, "arImgCol", Sprites("colour", 10));
        Set(play, "arImgSel", Sprites("selected", 9));
        Set(play, "arImChTron", new[] { new Sprite("badge-off"), new Sprite("badge-on") });
        Set(play, "arImObstacle", new[] { new Sprite("lock"), new Sprite("pig"), new Sprite("face3"), new Sprite("face4"), new Sprite("face5"), new Sprite("face6") });
        Set(play, "arObEat", new GameObject[0]);
        Set(play, "tagetPosIt", openPos.transform);
        Set(play, "scoreTx", scoreTx);
        Set(play, "bestTx", bestTx);
        Set(play, "coinTx", coinTx);
        Set(play, "bomTx", bomTx);
        Set(play, "changeTx", changeTx);
        Set(play, "rotaTx", rotaTx);
        Set(play, "unlockTx", unlockTx);
        Set(play, "holdTx", holdTx);
        Set(play, "numQuestTx", numQuestTx);
        Set(play, "pre_eff1", burst);
        Set(play, "pre_eff2", flyer);
        Set(play, "pre_eff3", puff);
        Set(play, "pre_coin", flyCoin);
        Set(play, "prCoi2", coinFlash);
        Set(play, "prText", points);
        Set(play, "pre_eff_tx1", comboTx);
        var mats = new Material[7];
        // The names are 1-based, combo1 to combo7, at indices 0 to 6.
        for (int i = 0; i < 7; i++) { mats[i] = new Material("combo" + (i + 1)); }
        Set(play, "ma_tx", mats);

        // The popups are built into the same scene, after Play is fully wired.
        BuildPopups();
    }

    static void BuildPopups()
    {
        var root = Go("Popups");
        var pc = root.AddComponent<PopupCtr>();
        var bgr = Img("BGR", root);
        // The backdrop is fully transparent black and starts inactive. Session.Screen lists BGR's
        // active children as the open popups, top last.
        bgr.GetComponent<Image>().color = new Color32(0, 0, 0, 0);
        bgr.SetActive(false);
        var covered = Go("Covered", root);                                       // emt: dialogs under the top one
        covered.SetActive(false);
        var closing = Go("Closing", root);                                       // emt2: dialogs flying out
        var toggleOff = new Sprite("off");
        var toggleOn = new Sprite("on");

        // Builds a root Image popup. A non-null title becomes child 0 and shifts every later child
        // by one, which is why untitled popups number from their first content object.
        GameObject Popup(string name, string title)
        {
            var p = Img(name, null);
            if (title != null) Txt("Title", p, title);
            return p;
        }

        var setting = Popup("Setting", "Setting");                               // 0 Title
        Btn("Restart", setting);                                                 // 1
        Btn("Rankings", setting);                                                // 2
        Btn("Shop", setting);                                                    // 3
        Btn("Like", setting);                                                    // 4
        // Both toggles start with the "on" sprite. The same two Sprite objects go to PopupCtr as
        // arBTMS1 in off, on order.
        Btn("Toggle", Go("Music", setting)).GetComponent<Image>().sprite = toggleOn; // 5/0
        Btn("Toggle", Go("Sound", setting)).GetComponent<Image>().sprite = toggleOn; // 6/0
        Btn("Close", setting);                                                   // 7
        Engine.Prefab(setting);

        var over = Popup("Over", "Game Over");                                    // 0
        var result = Go("Result", over);                                         // 1
        Txt("Score", result, "");
        Txt("Best", result, "");
        Txt("Reward", result, "");
        Btn("PlayAgain", over);                                                  // 2
        Btn("Rankings", over);                                                   // 3
        Btn("Like", over);                                                       // 4
        Engine.Prefab(over);

        var shop = Popup("Shop", null);
        var shopPanel = Go("Panel", shop);                                       // 0
        var items = Go("Items", shopPanel);                                      // 0/0
        Btn("Coins10k", items);                                                  // 0
        Btn("Coins20k", items);                                                  // 1
        Btn("Coins50k", items);                                                  // 2
        var rmAds = Btn("RemoveAds", items).gameObject;                          // 3
        // The Remove ads label holds a Price text as its child, so the price sits at
        // RemoveAds/Label/Price.
        Txt("Price", Txt("Label", rmAds, "Remove ads").gameObject, "");
        Txt("Label", Btn("Restore", items).gameObject, "Restore purchases");    // 4
        Btn("Bomb", items);                                                      // 5
        Btn("Refresh", items);                                                   // 6
        Btn("Rotate", items);                                                    // 7
        Btn("Unlock", items);                                                    // 8
        Btn("Hold", items);                                                      // 9
        Btn("Close", shop);                                                      // 1
        Txt("Coins", shop, "");                                                  // 2
        Engine.Prefab(shop);

        var cont = Popup("Continue", "Continue?");                               // 0
        Txt("Countdown", cont, "10");                                            // 1
        Btn("Watch", cont);                                                      // 2
        Btn("NoThanks", cont);                                                   // 3
        Engine.Prefab(cont);

        var confirm = Popup("Confirm", null);
        // The Message text is nested inside the Title text, so it is reached as Title/Message.
        Txt("Message", Txt("Title", confirm, "").gameObject, "");                // 0, 0/0
        Txt("Label", Btn("Yes", confirm).gameObject, "");                        // 1, 1/0
        Btn("No", confirm);                                                      // 2
        Engine.Prefab(confirm);

        var questPop = Popup("Quest", null);
        var scroll = Go("Scroll", questPop);                                     // 0
        Go("List", scroll);                                                      // 0/0 boxTab
        Btn("Close", questPop);                                                  // 1
        var row = Img("QuestRow", null);
        // The row's Button is disabled, so Session.Click reports quest rows as not clickable and
        // Session.Screen does not list them.
        row.AddComponent<Button>().enabled = false;
        Txt("Title", row, "");
        Txt("Reward", row, "");
        Txt("Progress", row, "");
        Engine.Prefab(row);
        var qc = questPop.AddComponent<questCtr>();
        Set(qc, "prImIcon", row);
        Set(qc, "bgIcon", new[] { new Sprite("quest-open"), new Sprite("quest-reached"), new Sprite("quest-done") });
        Set(qc, "clText", new Color[] { new Color32(255, 220, 60, 255), new Color32(150, 150, 150, 255) });
        Engine.Prefab(questPop);

        var intro = Popup("Introduce", "Try our other game");                    // 0
        Btn("Install", intro);                                                   // 1
        Btn("Close", intro);                                                     // 2
        Engine.Prefab(intro);

        var notice = Img("Notice", null);
        notice.AddComponent<TBtext>();
        Txt("Text", notice, "");
        Engine.Prefab(notice);

        // Each popup root is built detached and only handed to PopupCtr here. Pu_QC receives the
        // Introduce popup.
        Set(pc, "Pu_Setting", setting);
        Set(pc, "Pu_Over", over);
        Set(pc, "Pu_Shop", shop);
        Set(pc, "Pu_Continue", cont);
        Set(pc, "Pu_Confirm", confirm);
        Set(pc, "Pu_Quest", questPop);
        Set(pc, "Pu_QC", intro);
        Set(pc, "prTbTx", notice);
        Set(pc, "emt", covered);
        Set(pc, "emt2", closing);
        Set(pc, "arBTMS1", new[] { toggleOff, toggleOn });
        // BGR is assigned directly rather than through Set. Session.Screen reads this same
        // reference through PopupCtr.instance.
        pc.BGR = bgr;
    }

    // ---------------------------------------------------------------- demo screens

    static GameObject LabeledButton(string name, GameObject parent, string label)
    {
        var b = Btn(name, parent).gameObject;
        Txt("Label", b, label);
        return b;
    }

    static void BuildTest1()
    {
        var canvas = Canvas("Canvas");
        var ctr = canvas.AddComponent<test1Ctr>();
        Set(ctr, "bt_login", LabeledButton("Login", canvas, "login"));
        Set(ctr, "bt_save", LabeledButton("Save", canvas, "save"));
        Set(ctr, "bt_load", LabeledButton("Load", canvas, "load"));
        Set(ctr, "bt_up", LabeledButton("Up", canvas, "+"));
        Set(ctr, "bt_down", LabeledButton("Down", canvas, "-"));
        Set(ctr, "tx_score", Txt("Score", canvas, "0").gameObject);
    }

    static void BuildTest()
    {
        var canvas = Canvas("Canvas");
        var ctr = canvas.AddComponent<testCtr>();
        Set(ctr, "imgAvata", Img("Avatar", canvas));
        Set(ctr, "txName", Txt("Name", canvas, "").gameObject);
        Set(ctr, "txScore", Txt("Score", canvas, "").gameObject);
        // These buttons are wired through onClick listeners rather than controller fields, so the
        // click command reaches FBlogin, setScore and queryScore through Button.onClick.Invoke.
        LabeledButton("Login", canvas, "login").GetComponent<Button>().onClick.AddListener(() => ctr.FBlogin());
        LabeledButton("SendScore", canvas, "send score").GetComponent<Button>().onClick.AddListener(() => ctr.setScore());
        LabeledButton("Scores", canvas, "scores").GetComponent<Button>().onClick.AddListener(() => ctr.queryScore());
    }

    static void BuildTestDatabase()
    {
        var canvas = Canvas("Canvas");
        var ctr = canvas.AddComponent<test_databaseCtr>();
        var input = Img("Input", canvas);
        // The InputField sits on "Canvas/Input", the path the type command searches for.
        input.AddComponent<InputField>();
        Set(ctr, "ip_data", input);
        Set(ctr, "tx_score", Txt("Score", canvas, "").gameObject);
        Set(ctr, "bt_save", LabeledButton("Save", canvas, "save"));
        Set(ctr, "bt_load", LabeledButton("Load", canvas, "load"));
    }
}
