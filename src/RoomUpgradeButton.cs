/*
 * Each frame decides whether one room's upgrade is affordable and shows that on the button. Costs
 * for 1, 10 and 50 upgrades are pushed in through SetNeedSilver and SetNeedPower. Update picks the
 * set that matches the bulk-purchase setting and compares it with the user's silver and free
 * power. It changes components only when a flag differs from its pre* copy, so repeated identical
 * results cost no component calls. Nothing runs until the game manager's main flag is true.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using UnityEngine;
using MassiveNumber;

public class RoomUpgradeButton : MonoBehaviour
{
    public Text silver;
    public Text power;

    [HideInInspector]
    public int currentFloor = 0;

    /// <summary>
    /// The pre* flags hold the last state applied to the components. They start false while the
    /// current flags start true, so a first result of off is applied, but a first result of on
    /// leaves the components as they are.
    /// </summary>
    [HideInInspector]
    public bool preIsOff = false;
    [HideInInspector]
    public bool preIsSilverOff = false;
    [HideInInspector]
    public bool preIsPowerOff = false;

    [HideInInspector]
    public BigInteger needSilver = new BigInteger();
    [HideInInspector]
    public BigInteger needSilverx10 = new BigInteger();
    [HideInInspector]
    public BigInteger needSilverx50 = new BigInteger();

    [HideInInspector]
    public BigInteger needPower = new BigInteger();
    [HideInInspector]
    public BigInteger needPowerx10 = new BigInteger();
    [HideInInspector]
    public BigInteger needPowerx50 = new BigInteger();

    [HideInInspector]
    public bool isOff = true;
    [HideInInspector]
    public bool isSilverOff = true;
    [HideInInspector]
    public bool isPowerOff = true;

    public void SetNeedSilver(BigInteger needSilver, BigInteger needSilverx10, BigInteger needSilverx50)
    {
        this.needSilver = needSilver;
        this.needSilverx10 = needSilverx10;
        this.needSilverx50 = needSilverx50;
    }

    public void SetNeedPower(BigInteger needPower, BigInteger needPowerx10, BigInteger needPowerx50)
    {
        this.needPower = needPower;
        this.needPowerx10 = needPowerx10;
        this.needPowerx50 = needPowerx50;
    }

    public void SetFloor(int currentFloor)
    {
        this.currentFloor = currentFloor;
    }

	void Update ()
    {
        if (GenericSingleton<GameManager>.instance.gameMainFlag == false)
            return;

        var totalSilver = GenericSingleton<GameManager>.instance.userData.totalSilver;
        var totalPower = GenericSingleton<GameManager>.instance.userData.totalFreePower;
        var maxFloor = GenericSingleton<GameManager>.instance.userData.GetMaximumFloorOfRoomsBought();

        //현재 층이 구매한 층보다 바로 하나 큰 경우에만 구매가 가능하게 한다.
        if (this.currentFloor <= maxFloor + 1)
        {
            BigInteger needSilver;
            BigInteger needPower;

            //획득량에 따라 몇개를 구매할 지 결정.
            if (GenericSingleton<GameSetting>.instance.bulkPurchase == 1)
            {
                needSilver = this.needSilver;
                needPower = this.needPower;
            }
            else if (GenericSingleton<GameSetting>.instance.bulkPurchase == 10)
            {
                needSilver = this.needSilverx10;
                needPower = this.needPowerx10;
            }
            else if (GenericSingleton<GameSetting>.instance.bulkPurchase == 50)
            {
                needSilver = this.needSilverx50;
                needPower = this.needPowerx50;
            }
            else
            {
                // Any other bulk setting uses zero costs, so each side counts as affordable
                // whenever its total is not negative.
                needPower = BigInteger.Zero;
                needSilver = BigInteger.Zero;
            }

            if (needSilver <= totalSilver)
            {
                this.isSilverOff = false;
            }
            else
            {
                this.isSilverOff = true;
            }

            // A negative free-power total makes even a zero power cost unaffordable.
            if (needPower <= totalPower)
            {
                this.isPowerOff = false;
            }
            else
            {
                this.isPowerOff = true;
            }

            // The button is usable only when both silver and power are sufficient.
            if (this.isSilverOff == false &&
                this.isPowerOff == false)
            {
                this.isOff = false;
            }
            else
            {
                this.isOff = true;
            }
        }
        else
        {
            this.isSilverOff = true;
            this.isPowerOff = true;

            this.isOff = true;
        }

        //-----------------------------------
        //전체적인 off 값 변경(isOff가 true면 모니터나 버튼을 구매 불가 상태로 인식)
        if (this.isOff != this.preIsOff)
        {
            // All EventTriggers and the Image are toggled together, so an off button neither
            // reacts to pointer events nor draws its background.
            this.gameObject.GetComponents<EventTrigger>().ToList().ForEach(trigger => { trigger.enabled = !this.isOff; });            
            this.gameObject.GetComponent<Image>().enabled = !this.isOff;

            this.preIsOff = this.isOff;
        }
        //-----------------------------------

        //-----------------------------------
        //실버 부분 폰트 off 값 변경(true라면 강화 비용에 비해 실버 보유량이 모자라다고 판별)
        if (this.isSilverOff != this.preIsSilverOff)
        {
            // White text when silver suffices, red when it falls short; set only when the silver
            // flag changes.
            this.silver.GetComponent<Text>().color = (this.isSilverOff == false) ? 
                                                    new Color32(255, 255, 255, 255) :
                                                    new Color32(255, 0, 0, 255);

            this.preIsSilverOff = this.isSilverOff;            
        }
        //-----------------------------------

        //-----------------------------------
        //전력 부분 폰트 off 값 변경(true라면 강화 비용에 비해 전력 보유량이 모자라다고 판별)
        if (this.isPowerOff != this.preIsPowerOff)
        {
            // Same white/red rule for the power cost text.
            this.power.GetComponent<Text>().color = (this.isPowerOff == false) ? 
                                                    new Color32(255, 255, 255, 255) :
                                                    new Color32(255, 0, 0, 255);

            this.preIsPowerOff = this.isPowerOff;
        }
        //-----------------------------------
    }
}
