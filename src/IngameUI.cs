/*
 * Each frame, copies the rocket's money, health and fuel into the HUD. It also measures the
 * distance to a fixed point, showing it and reporting it to UpgradeUI. Its button handlers open or
 * close the upgrade window, pausing the game through timeScale and resetting the rocket. The pause
 * and audio buttons are passed on to MainMenuUI.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IngameUI : MonoBehaviour
{
    public UpgradeUI _upgrade;
    public TextMeshProUGUI _money;
    public TextMeshProUGUI _distance;
    public RectTransform HPMeter;
    public RectTransform FuelMeter;
    public SimpleAnimation goldImage;

    void Update()
    {
        _money.text = Rocket.Singleton.Money.ToString();
        // Bars are 5 units high per point, so 100 health gives a bar 500 high.
        HPMeter.sizeDelta = new Vector2(35,Rocket.Singleton.health*5f);
        FuelMeter.sizeDelta = new Vector2(35,Rocket.Singleton.fuel*5);
        // Measures the distance to the point (0,3000), not the distance from the start.
        int _distanceInt = (int)Vector2.Distance(Rocket.Singleton.transform.position,new Vector2(0,3000));
        UpgradeUI.Singleton.distanceStat = _distanceInt;
        _distance.text = _distanceInt.ToString();

        if (Rocket.Singleton.moneyPowerup)
        {
            goldImage.enabled = true;
        }
        else
        {
            // Disabling the animation leaves the icon at its last scale, so the scale is set back
            // to 1 here.
            goldImage.enabled = false;
            goldImage.transform.localScale = Vector3.one;
        }
    }
    public void OpenUpgrade()
    {
        if (!_upgrade._upgradeWindow.gameObject.activeSelf)
        {
            _upgrade._upgradeWindow.gameObject.SetActive(true);
            // Opening the window resets the rocket to its start. A timeScale of 0 freezes physics
            // and scaled timers until the window is closed.
            Rocket.Singleton.ResetGame();
            Time.timeScale = 0;
        }
        else
        {
            _upgrade._upgradeWindow.gameObject.SetActive(false);
            Time.timeScale = 1;
        }
    }
    public void OpenPause()
    {
        MainMenuUI.Singleton.OpenMenu();
    }
    public void ToggleSFX()
    {
        MainMenuUI.Singleton.ToggleSFX();
    }

    public void ToggleMusic()
    {
        MainMenuUI.Singleton.ToggleMusic();
    }
}
