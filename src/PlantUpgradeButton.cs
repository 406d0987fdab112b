/*
 * Each frame, decides whether the upgrade button is usable. The floor must be at most one above
 * the highest floor with a bought plant, and the user's silver must cover the cost for the current
 * bulk-purchase size of 1, 10 or 50. The three costs come from SetNeedSilver and the floor from
 * SetFloor. Event triggers, the Image and the price text color are touched only when usability
 * changes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MassiveNumber;

public class PlantUpgradeButton : MonoBehaviour
{
    public Text silver;

    BigInteger needSilver = new BigInteger();
    BigInteger needSilverx10 = new BigInteger();
    BigInteger needSilverx50 = new BigInteger();

    int currentFloor;

    bool preIsOff;
    /// <summary>
    /// Starting isOff true against preIsOff false makes the first Update with an off result apply
    /// the off look too.
    /// </summary>
    bool isOff = true;

    public void SetNeedSilver(BigInteger needSilver, BigInteger needSilverx10, BigInteger needSilverx50)
    {
        this.needSilver = needSilver;
        this.needSilverx10 = needSilverx10;
        this.needSilverx50 = needSilverx50;
    }

    public void SetFloor(int currentFloor)
    {
        this.currentFloor = currentFloor;
    }

    void Update()
    {
        BigInteger userSilver = GenericSingleton<GameManager>.instance.userData.totalSilver;
        int maximumFloorOfPlantsBought = GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfPlantsBought();

        // For example, if the highest bought floor is 3, floors up to 4 can be enabled and higher
        // floors stay off.
        if (currentFloor <= maximumFloorOfPlantsBought + 1)
        {
            BigInteger cost = null;
            if (GenericSingleton<GameSetting>.instance.bulkPurchase == 1)
                cost = needSilver;
            else if (GenericSingleton<GameSetting>.instance.bulkPurchase == 10)
                cost = needSilverx10;
            else if (GenericSingleton<GameSetting>.instance.bulkPurchase == 50)
                cost = needSilverx50;

            if (cost <= userSilver)
            {
                isOff = false;
            }
            else
            {
                isOff = true;
            }
        }
        else
        {
            isOff = true;
        }

        // Components are changed only on transitions, not every frame.
        if (isOff != preIsOff)
        {
            gameObject.GetComponents<EventTrigger>().ToList().ForEach(trigger =>
            {
                trigger.enabled = !isOff;
            });
            gameObject.GetComponent<Image>().enabled = !isOff;
            // The price is white when usable and red when not.
            silver.GetComponent<Text>().color = (!isOff) ? new Color32(255, 255, 255, 255) : new Color32(255, 0, 0, 255);
            preIsOff = isOff;
        }
    }
}
