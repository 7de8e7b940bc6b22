/*
 * Lets the player trade crystals for gold in three fixed amounts. Start wires all four buttons to
 * one click handler, and Update redraws the crystal and gold labels every frame from
 * GameData.user. A purchase is first checked against the local crystal balance. It is then sent
 * through CloudNet.Charge, and the server's reply replaces the stored user before the result line
 * is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class ChargeWin : MonoBehaviour {

    public GameObject btn_close;
    public GameObject btn_charge1;
    public GameObject btn_charge2;
    public GameObject btn_charge3;
    public UILabel crystal_txt;
    public UILabel gold_txt;
    public UILabel result_txt;

    void Start()
    {
        UIEventListener.Get(btn_close).onClick += OnClick;
        UIEventListener.Get(btn_charge1).onClick += OnClick;
        UIEventListener.Get(btn_charge2).onClick += OnClick;
        UIEventListener.Get(btn_charge3).onClick += OnClick;
    }

    /// <summary>
    /// Clears the purchase log each time the window opens, so only this visit's charges are listed.
    /// </summary>
    void OnEnable()
    {
        result_txt.text = string.Empty;
    }

    void Update()
    {
        crystal_txt.text = "(c) " + GameData.user.crystal;
        gold_txt.text = "(g) " + GameData.user.gold;
    }

    void OnClick(GameObject go)
    {
        if (go == btn_close) {
            MyPage.RootPopDown();
        }
        if (go == btn_charge1) {
            Charge(10);
        }
        if (go == btn_charge2) {
            Charge(100);
        }
        if (go == btn_charge3) {
            Charge(500);
        }
    }

    void Charge(int num)
    {
        // Checks locally before any request. With 50 crystals, Charge(100) never reaches the
        // server and only bobs the crystal label.
        if (GameData.user.crystal >= num) {
            CloudNet.Charge(num, s =>
            {
                ShowResult(num, s);
            }, e =>
            {
                // Failures are only printed; the window shows nothing to the player.
                print(e);
            });
        } else {
            Utils.Bob(crystal_txt.gameObject);
        }
    }

    /// <summary>
    /// Expects a JSON object with a "user" entry, which becomes the new GameData.user, and a "gold"
    /// entry holding the gold gained.
    /// </summary>
    void ShowResult(int num, string s)
    {
        var data = JsonConvert.DeserializeObject<Dictionary<string, object>>(s);
        GameData.UpdateUser(data["user"].ToString());
        Utils.Bob(crystal_txt.gameObject);
        Utils.Bob(gold_txt.gameObject);
        // Prepends the new line so the latest charge sits at the top of the log.
        result_txt.text = Localization.Format("charge-gold", "(c) " + num, "(g) " + data["gold"]) + "\n" + result_txt.text;
    }
}
