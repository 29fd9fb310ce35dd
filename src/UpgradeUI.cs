/*
 * Holds the single game-wide UI that switches between the restart and upgrade windows, pausing
 * time while upgrading and resuming it on close. While the Rocket is launched it accumulates run
 * time each frame, and while not launched it zeroes the run stats. ShowResults writes the run
 * summary, marks each new record, then stores it. Buy applies a purchase from an UpgradeButton to
 * the matching Rocket field.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpgradeUI : MonoBehaviour
{
    public Transform _upgradeWindow;
    public Transform _restartWindow;

    public TextMeshProUGUI _resultTMP;
    public int distanceStat;
    /// <summary>
    /// Distance counts as a record when lower, so the starting value is the largest int and the
    /// first run always sets a record.
    /// </summary>
    public int distanceRec = int.MaxValue;
    public int asteroidStat;
    public int asteroidRec;
    public int moneyStat;
    public int moneyRec;
    public float time;
    public static UpgradeUI Singleton {get; private set;}

    /// <summary>
    /// The first instance becomes Singleton, and any later one destroys its own GameObject.
    /// </summary>
    void Awake(){
        if(Singleton == null)
            Singleton = this;
        else{
            print("ЧЁЁЁЁЁЁЁЁЁЁЁЁЁЁЁЁЁЁ");
            Destroy(gameObject);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
    }
    /// <summary>
    /// This runs every frame, so stats stay zero until launch and time counts only during flight.
    /// </summary>
    void Update(){
        UpdateStats();
    }
    public void OpenRestart(){
        _restartWindow.gameObject.SetActive(true);
        _restartWindow.GetComponent<SimpleAnimation>().Play();
        ShowResults();
    }
    /// <summary>
    /// Hides the restart window, moves it back to y 1500 and shows the upgrade window with
    /// timeScale at 0, which stops deltaTime-based motion.
    /// </summary>
    public void OpenUpgrade(){
        _restartWindow.GetComponent<SimpleAnimation>().Pause();
        _restartWindow.GetComponent<SimpleAnimation>().ResetAnim();
        _restartWindow.transform.localPosition = new Vector3(0,1500,0);
        _restartWindow.gameObject.SetActive(false);
        _upgradeWindow.gameObject.SetActive(true);
        Time.timeScale = 0;

    }

    /// <summary>
    /// Resets the restart window in the same way as OpenUpgrade, hides both windows and restores
    /// normal time.
    /// </summary>
    public void CloseAll(){
        _restartWindow.GetComponent<SimpleAnimation>().Pause();
        _restartWindow.GetComponent<SimpleAnimation>().ResetAnim();
        _restartWindow.transform.localPosition = new Vector3(0,1500,0);
        _restartWindow.gameObject.SetActive(false);
        _upgradeWindow.gameObject.SetActive(false);
        Time.timeScale = 1;
    }
    public void ShowResults(){
        // The text is built before the records change, so each marker compares the run with the
        // previous record: 5 asteroids against a record of 3 gets the marker, and the record
        // becomes 5 below.
        string text =   "расстояние: " + distanceStat + (distanceStat < distanceRec ? " <color=green>рекорд</color>" : "") +"\n" +
                        "астероиды: " + asteroidStat + (asteroidStat > asteroidRec ? " <color=green>рекорд</color>" : "") +"\n" +
                        "заработано: " + moneyStat + (moneyStat > moneyRec ? " <color=green>рекорд</color>" : "") +"\n" +
                        "время: " + Mathf.Ceil(time);
        if(asteroidStat > asteroidRec){asteroidRec = asteroidStat;}
        if(distanceStat < distanceRec){distanceRec = distanceStat;}
        if(moneyStat > moneyRec){moneyRec = moneyStat;}

        _resultTMP.text = text;
    }

    public void UpdateStats(){
        if(!Rocket.Singleton.isLaunched){
            asteroidStat = 0;
            distanceStat = 0;
            moneyStat = 0;
            time = 0;
            return;
        }
        time+=Time.deltaTime;
    }

    public void ClearStats(){
        distanceStat = 0;
        asteroidStat = 0;
        moneyStat = 0;
        time = 0;
    }

    /// <summary>
    /// Plays the sound and then adds the value to the Rocket field picked by name; a name that
    /// matches no case changes nothing except playing the sound.
    /// </summary>
    public void Buy(string upgrade, float value){
        GetComponent<AudioSource>().Play();
        Rocket r = Rocket.Singleton;
        switch(upgrade){
            case "speed":
                r.MaxSpeed+=value;
                break;
            case "starter":
                r.StartSpeed+=value;
                break;
            case "agility":
                r.Speed+=value;
                break;
            case "armor":
                r.Armor+=value;
                break;
            case "penetration":
                r.Penetration+=value;
                break;
            case "money":
                r.MoneyUpgrade+=value;
                break;
            case "drillScale":
                r.DrillScale+=value;
                break;
            case "fuel":
                r.fuelUpgrade+=value;
                break;    
            case "powerupTime":
                r.PowerupTime+=value;
                break;
            case "color":
                // Here the value is a color index from 0 to 6, cast to int, in the same
                // seven-color order as the button's list.
                Color[] acceptableColors =new Color[7] {Color.red, Color.blue, Color.yellow, Color.green, Color.cyan, Color.magenta, Color.white};
                r.SpriteColor = acceptableColors[(int)value];
                break;
        }
    }
}
