/*
 * Shows one part-timer slot in the UI and lets its portrait be dragged to assign or unassign that
 * part-timer. The setters store lock, check and data state, and each one calls UpdateDisplay,
 * which derives the border colors, the floor tag and the portrait sprite from that state. During a
 * drag the portrait gets a temporary Canvas with overridden sorting so it draws above the
 * surrounding UI. On release, the drop position decides whether the part-timer is removed from or
 * added to the current room through the game manager's part-timer setting, and then the temporary
 * canvases are torn down. Each drag step does nothing while any dialog is playing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Implements the three drag interfaces so the EventSystem sends the begin, move and end of a
/// pointer drag on this slot's graphics to the handlers below.
/// </summary>
public class PartTimerSlot : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    /// <summary>
    /// Frame image on this object itself; its color switches between the on and off colors
    /// according to isChecked.
    /// </summary>
    Image slotBorderImage;
    Image slotInnerImage;
    Image partTimerImage;

    Image allocationImage;
    Text allocationText;

    /// <summary>
    /// A null record and a record flagged isEmpty both render as an empty slot.
    /// </summary>
    PartTimerData partTimerData;

    bool isChecked = false;

    [HideInInspector]
    public bool isAllocationVisible;

    [SerializeField]
    Color slotBorderOnColor = new Color32(0xDB, 0xAA, 0xFF, 0xFF);
    [SerializeField]
    Color slotInnerOnColor = new Color32(0x00, 0x00, 0x00, 0xFF);
    [SerializeField]
    Color slotBorderOffColor = new Color32(0xDB, 0xAA, 0x00, 0xFF);
    [SerializeField]
    Color slotInnerOffColor = new Color32(0x00, 0x00, 0x00, 0xFF);

    /// <summary>
    /// Slots start locked, so nothing is shown until SetLock(false) is called. While locked,
    /// UpdateDisplay leaves the border and inner colors as they were.
    /// </summary>
    bool isLock = true;

    /// <summary>
    /// Static, so one value is shared by every slot. It holds the portrait's local position at drag
    /// start and is written back on release to snap the portrait home.
    /// </summary>
    public static Vector3 firstDragPosition;

    GameObject dragImage;
    GameObject characterScroll;

    Vector3 revisePosition;
    Vector3 currentPos;

    private void Awake()
    {
        // The child paths are fixed: the slot must contain MaskImage/Character_IMG and ItUse/Text,
        // otherwise Find returns null and these lines throw.
        dragImage = transform.Find("MaskImage/Character_IMG").gameObject;

        revisePosition = new Vector3(0,0,0);

        slotBorderImage = GetComponent<Image>();
        slotInnerImage = transform.Find("MaskImage").GetComponent<Image>();
        partTimerImage = transform.Find("MaskImage/Character_IMG").GetComponent<Image>();

        allocationImage = transform.Find("ItUse").GetComponent<Image>();
        allocationText = transform.Find("ItUse/Text").GetComponent<Text>();

        // Needs at least three ancestors. characterScroll stays null when the great-grandparent
        // has any other name.
        if (transform.parent.parent.parent.name == "CharacterSlot")
        {
            characterScroll = transform.parent.parent.parent.gameObject;
        }

        // Draws the initial locked state before any setter has run.
        UpdateDisplay();
    }

    /// <summary>
    /// Calling with no argument clears the slot to the empty look.
    /// </summary>
    public void SetPartTimerData(PartTimerData partTimerData = null)
    {
        this.partTimerData = partTimerData;
        UpdateDisplay();
    }

    public void SetLock(bool isLock)
    {
        this.isLock = isLock;
        UpdateDisplay();
    }

    public void SetCheck(bool isChecked)
    {
        this.isChecked = isChecked;
        UpdateDisplay();
    }

    public bool IsLock()
    {
        return isLock;
    }

    /// <summary>
    /// Lock overrides everything else: a locked slot hides the tag and the portrait. An unlocked
    /// slot first takes its colors from isChecked, then shows the portrait and floor tag if it has
    /// data. Example: floor 3 with isAllocationVisible true shows the tag "3F"; floor 0 clears the
    /// text and hides the tag.
    /// </summary>
    public void UpdateDisplay()
    {
        if (isLock == true)
        {
            allocationImage.gameObject.SetActive(false);
            // The empty box sprite is assigned even though its image is hidden right after.
            partTimerImage.sprite = Resources.Load<Sprite>("PartTimerUI/Empty_Box_UI");
            partTimerImage.gameObject.SetActive(false);
        }
        else
        {
            if (isChecked == true)
            {
                slotBorderImage.color = slotBorderOnColor;
                slotInnerImage.color = slotInnerOnColor;
            }
            else
            {
                slotBorderImage.color = slotBorderOffColor;
                slotInnerImage.color = slotInnerOffColor;
            }

            if (partTimerData != null && !partTimerData.isEmpty)
            {
                if (partTimerData.floor > 0)
                {
                    allocationText.text = partTimerData.floor.ToString() + "F";
                    allocationImage.gameObject.SetActive(isAllocationVisible);
                }
                else
                {
                    allocationText.text = string.Empty;
                    allocationImage.gameObject.SetActive(false);
                }

                partTimerImage.gameObject.SetActive(true);
                // The atlas path and the concept's icon name are passed to the texture manager as
                // one string joined by '|'.
                partTimerImage.sprite = TextureManager.loadAtlasOfSprite("AtlasIMG/parttimer_atlas|" + partTimerData.concept.icon_);
            }
            else
            {
                allocationImage.gameObject.SetActive(false);
                partTimerImage.sprite = Resources.Load<Sprite>("PartTimerUI/Empty_Box_UI");
                partTimerImage.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Records the portrait's home position, then gives the portrait a Canvas with override sorting
    /// at order 8 so it renders above neighbouring UI while following the pointer. An existing
    /// Canvas is re-enabled rather than adding another one.
    /// </summary>
    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        if (GenericSingleton<DialogManager>.instance.playingDialogs.Count <= 0)
        {
            firstDragPosition = dragImage.transform.localPosition;
            if (dragImage.GetComponent<Canvas>() == null)
            {
                dragImage.AddComponent<Canvas>();
            }
            else { dragImage.GetComponent<Canvas>().enabled = true; }
            dragImage.GetComponent<Canvas>().overrideSorting = true;
            dragImage.GetComponent<Canvas>().sortingOrder = 8;

            // Slots inside PartTimer_Panel also lift their floor tag to order 9, one above the
            // portrait, so the tag stays visible during the drag.
            if (transform.parent.parent.name == "PartTimer_Panel")
            {
                if(transform.Find("ItUse").gameObject.GetComponent<Canvas>() == null)
                {
                    transform.Find("ItUse").gameObject.AddComponent<Canvas>();
                }
                transform.Find("ItUse").gameObject.GetComponent<Canvas>().overrideSorting = true;
                transform.Find("ItUse").gameObject.GetComponent<Canvas>().sortingOrder = 9;
            }
        }
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (GenericSingleton<DialogManager>.instance.playingDialogs.Count <= 0)
        {
            // The portrait's world position is set straight to the mouse position in screen
            // pixels.
            dragImage.transform.position = Input.mousePosition;
        }
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        if (GenericSingleton<DialogManager>.instance.playingDialogs.Count <= 0)
        {
            // For slots in ParttimerBox, releasing the portrait more than 300 local units below
            // its parent's origin counts as taking the part-timer out of the room.
            if (transform.parent.name == "ParttimerBox" && dragImage.transform.localPosition.y < -300)
            {
                // A slot without a portrait sprite only snaps the portrait back.
                if (transform.Find("MaskImage/Character_IMG").gameObject.GetComponent<Image>().sprite == null)
                {
                    dragImage.transform.localPosition = firstDragPosition;
                }
                else
                {
                    GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
                    dragImage.transform.localPosition = firstDragPosition;
                    PartTimerSetting partTimerSetting = GenericSingleton<GameManager>.instance.partTimerSetting;
                    // Removes the part-timer from the current room, then asks the setting to
                    // refresh its slots so the change shows.
                    partTimerSetting.currentRoom.RemovePartTimer(partTimerData);
                    partTimerSetting.UpdateSlots();
                }
            }
            else if (transform.parent.parent.name == "PartTimer_Panel")
            {
                // The drop target is a fixed screen rectangle with x between 160 and 430 and y
                // between 1300 and 1560 pixels. For example, a release at (300, 1400) calls
                // AddPartTimer with first argument 0, while a release at (300, 1200) only snaps
                // back.
                if (dragImage.transform.position.x > 160 && dragImage.transform.position.x < 430)
                {
                    if(dragImage.transform.position.y > 1300 && dragImage.transform.position.y < 1560)
                    {
                        GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
                        PartTimerSetting partTimerSetting = GenericSingleton<GameManager>.instance.partTimerSetting;
                        partTimerSetting.currentRoom.AddPartTimer(0, partTimerData);
                        partTimerSetting.UpdateSlots();
                        // When the panel sits five levels below "Deployed Pannel", the Canvas on
                        // the first deployed slot's portrait is also removed. A Canvas is added
                        // first when none is present, so the reset and Destroy always have a
                        // target.
                        if(transform.parent.parent.parent.parent.parent.name == "Deployed Pannel")
                        {
                            GameObject partTimerCharacter = transform.parent.parent.parent.parent.parent.Find("ParttimerBox/PTSlot_1/MaskImage/Character_IMG").gameObject;
                            if (partTimerCharacter.GetComponent<Canvas>() == null)
                            {
                                partTimerCharacter.AddComponent<Canvas>();
                            }
                            partTimerCharacter.GetComponent<Canvas>().sortingOrder = 0;
                            partTimerCharacter.GetComponent<Canvas>().overrideSorting = false;
                            Destroy(partTimerCharacter.GetComponent<Canvas>());
                        }
                    }
                }
                // The dragged portrait returns home here whether or not the drop added anything.
                dragImage.transform.localPosition = firstDragPosition;
            }
            else { dragImage.transform.localPosition = firstDragPosition; }

            // The ItUse cleanup runs for every slot. It adds a Canvas when one is missing only so
            // the next lines and Destroy have something to act on.
            if (transform.Find("ItUse").gameObject.GetComponent<Canvas>() == null)
            {
                transform.Find("ItUse").gameObject.AddComponent<Canvas>();
            }
            // Destroy takes effect at the end of the frame, so resetting the order and the
            // override first returns the tag to normal drawing at once.
            transform.Find("ItUse").gameObject.GetComponent<Canvas>().sortingOrder = 0;
            transform.Find("ItUse").gameObject.GetComponent<Canvas>().overrideSorting = false;
            Destroy(transform.Find("ItUse").gameObject.GetComponent<Canvas>());

            // The portrait's Canvas is reset the same way before it is destroyed, for the same
            // end-of-frame reason.
            dragImage.GetComponent<Canvas>().sortingOrder = 0;
            dragImage.GetComponent<Canvas>().overrideSorting = false;

            Destroy(dragImage.GetComponent<Canvas>());

            revisePosition = new Vector3(0,0,0);
        }
    }
}
