/*
 * A shop button that raises one named Rocket property through UpgradeUI.Buy, charging Rocket money
 * and growing the price per purchase up to level 10, while its slider bar eases toward the current
 * level.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpgradeButton : MonoBehaviour
{
    public string propertyName;

    public int level;
    public int cost;
    public float costMultiply;
    public float valueAdd;

    public Transform slider;

    public TextMeshProUGUI costTMP;

    public void BuyUpgrade(){
        // The color upgrade cycles through seven colors, passes the new index to Buy and returns
        // before the money and cost steps below.
        if(propertyName == "color" && Rocket.Singleton.Money >= cost){
            if(level < 10 && Rocket.Singleton.Money < cost){
                return;
            }
            level = 10;
            Color[] acceptableColors =new Color[7] {Color.red, Color.blue, Color.yellow, Color.green, Color.cyan, Color.magenta, Color.white};
            // The stored value becomes the next color index and wraps, so from 6 it becomes 7 % 7
            // = 0, which is red.
            valueAdd = Mathf.Floor((valueAdd + 1) % acceptableColors.Length);
            transform.GetChild(0).GetComponent<Image>().color = acceptableColors[(int)valueAdd];
                GetComponentInParent<UpgradeUI>().Buy(propertyName, valueAdd);
                return;
        }
        // Level 10 is the cap, so later presses do nothing.
        if(level < 10 && Rocket.Singleton.Money >= cost){
            GetComponentInParent<UpgradeUI>().Buy(propertyName, valueAdd);
            Rocket.Singleton.Money -= cost;
            // Cast to int truncates, so cost 100 with multiplier 1.5 gives 150, then 225.
            cost = (int)(cost*costMultiply);
            costTMP.text = "Цена: " + cost;
            level++;
        }
    }

    void Update(){
        // Each frame the x scale moves 20% of the way toward the level.
        slider.localScale = new Vector3(Mathf.Lerp(slider.localScale.x, level, 0.2f),slider.localScale.y,slider.localScale.z);
    }
}
