/*
 * In-game stats panel for one player: assigning playerData pushes money, income, population, hp,
 * name, morale and flag into the widgets in one step.
 */
using UnityEngine;

public class PlayerHUDInfo : MonoBehaviour
{
    public string playerId;
    public UILabel playerName;
    public UISprite countryFlag;
    public UILabel money_txt;
    public UILabel income_txt;
    public UILabel population_txt;
    public UISprite hpBar;
    public UILabel morale;
    public Transform pos;
    PlayerSyncData _playerData;

    public PlayerSyncData playerData {
        get {
            return _playerData;
        }

        set { 
            _playerData = value;
            money_txt.text = value.money.ToString();
            income_txt.text = value.income.ToString();
            population_txt.text = value.population.ToString();
            hpBar.fillAmount = value.hp;
            playerId = value.playerId;
            playerName.text = value.playerName;
            morale.text = Localization.Format("morale", value.morale);
            countryFlag.spriteName = value.country + "_32";
            countryFlag.MakePixelPerfect();
            // The flag is hidden for an empty player id or in offline mode.
            countryFlag.gameObject.SetActive(playerId != string.Empty && !BattleNet.offlineMode);
        }
    }

    /// <summary>
    /// Shortens counts: 999 stays "999", and 12345 gives "12k+" through integer division.
    /// </summary>
    string Numbers(int wins)
    {
        if (wins < 1000)
            return wins.ToString();

        return wins / 1000 + "k+";
    }
}
