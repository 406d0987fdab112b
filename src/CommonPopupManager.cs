/*
 * Drives a popup prefab whose child objects are found by path on wake-up. The text properties
 * write straight into its labels. Image and Description switch the content area between a framed
 * picture and a text block, and Mode chooses which buttons show. Each button's click listener is
 * wired once to a method that calls every callback in that button's list, so callers add or remove
 * handlers without touching the buttons. Callbacks stay registered until they are removed, so
 * handlers from an earlier showing fire again unless RemoveAllCallback or a Remove method clears
 * them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CommonPopupManager : MonoBehaviour {
    #region Handler
    public delegate void OnOkClickCallback();
    public delegate void OnCancelClickCallback();
    public delegate void OnCheckClickCallback();
    #endregion

    public enum CommonPopupMode{
        None,
        OkCancel,
        Check,
    }

    private Text title;
    private Text message;
    private Image frame;
    private Image slotBackground;
    private Image slot;
    private Text description;
    private Button ok;
    private Button cancel;
    private Button check;

    private CommonPopupMode mode;

    /// <summary>
    /// One list per button; the Add methods keep each delegate at most once in its list.
    /// </summary>
    private List<OnOkClickCallback> onOkClickCallbacks = new List<OnOkClickCallback>();
    private List<OnCancelClickCallback> onCancelClickCallbacks = new List<OnCancelClickCallback>();
    private List<OnCheckClickCallback> onCheckClickCallbacks = new List<OnCheckClickCallback>();

    void Awake(){
        // Each path must exist under this object and carry the named component, or the lookup hits
        // a null reference before the listeners below are wired.
        title = transform.Find("CommonPopup/Contents/Title").GetComponent<Text>();
        message = transform.Find("CommonPopup/Contents/Message").GetComponent<Text>();
        frame = transform.Find("CommonPopup/Contents/frame").GetComponent<Image>();
        slotBackground = transform.Find("CommonPopup/Contents/EmptyBox").GetComponent<Image>();
        slot = transform.Find("CommonPopup/Contents/EmptyBox/CharacterIMG").GetComponent<Image>();
        description = transform.Find("CommonPopup/Contents/Description").GetComponent<Text>();
        ok = transform.Find("CommonPopup/Contents/Ok").GetComponent<Button>();
        cancel = transform.Find("CommonPopup/Contents/No").GetComponent<Button>();
        check = transform.Find("CommonPopup/Contents/Check").GetComponent<Button>();

        #region Set Click Callback
        // Listeners point at the dispatch methods rather than at caller code, so the callback
        // lists can change at any time.
        ok.onClick.AddListener(OnOkClick);
        cancel.onClick.AddListener(OnCancelClick);
        check.onClick.AddListener(OnCheckClick);
        #endregion
    }

    #region Set Popup State
    public string Title{
        get { return title.text; }
        set { title.text = value; }
    }

    public string Message{
        get { return message.text; }
        set { message.text = value; }
    }

    public Sprite Image{
        get { return slot.sprite; }
        set{ 
            // Any image assignment hides the description, since the picture and the description
            // share the content area.
            description.gameObject.SetActive(false);

            // A null sprite hides only the frame; slotBackground and the previous sprite keep
            // their state.
            if(value == null) {
                frame.gameObject.SetActive(false);
                return;
            }

            slot.sprite = value;
            // Every non-null assignment resets the picture's scale to 0.9 on all axes.
            slot.transform.localScale = Vector3.one * 0.9f;
            frame.gameObject.SetActive(true);
            slotBackground.gameObject.SetActive(true);
        }
    }

    public string Description{
        get { return description.text; }
        set {
            // The reverse of Image: showing a description hides both the frame and the picture
            // box.
            frame.gameObject.SetActive(false);
            slotBackground.gameObject.SetActive(false);

            description.text = value;
            description.gameObject.SetActive(true);
        }
    }

    public CommonPopupMode Mode{
        get { return mode; }
        set{
            mode = value;
            // Every case sets all three buttons, so switching modes never leaves a button from the
            // previous mode visible; None hides them all.
            switch(mode){
                case CommonPopupMode.None: 
                    ok.gameObject.SetActive(false);
                    cancel.gameObject.SetActive(false);
                    check.gameObject.SetActive(false);
                    break;
                case CommonPopupMode.OkCancel :
                    ok.gameObject.SetActive(true);
                    cancel.gameObject.SetActive(true);
                    check.gameObject.SetActive(false);
                    break;
                case CommonPopupMode.Check:
                    ok.gameObject.SetActive(false);
                    cancel.gameObject.SetActive(false);
                    check.gameObject.SetActive(true);
                    break;
            }
        }
    }
    #endregion

    #region Set Click Callback
    public void AddOkCallback(OnOkClickCallback callback){
        // Delegate equality means the same method on the same target counts as a duplicate and is
        // ignored.
        if(onOkClickCallbacks.Contains(callback)) return;

        onOkClickCallbacks.Add(callback);
    }

    public void AddCancelCallback(OnCancelClickCallback callback){
        if(onCancelClickCallbacks.Contains(callback)) return;

        onCancelClickCallbacks.Add(callback);
    }

    public void AddCheckCallback(OnCheckClickCallback callback){
        if(onCheckClickCallbacks.Contains(callback)) return;
        
        onCheckClickCallbacks.Add(callback);
    }

    public void RemoveOkCallback(OnOkClickCallback callback){
        // Add keeps no duplicates, so removing the one matching entry removes the delegate
        // completely.
        if(onOkClickCallbacks.Contains(callback))
            onOkClickCallbacks.RemoveAt(onOkClickCallbacks.IndexOf(callback));
    }

    public void RemoveCancelCallback(OnCancelClickCallback callback){
        if(onCancelClickCallbacks.Contains(callback))
            onCancelClickCallbacks.RemoveAt(onCancelClickCallbacks.IndexOf(callback));
    }

    public void RemoveCheckCallback(OnCheckClickCallback callback){
        if(onCheckClickCallbacks.Contains(callback))
            onCheckClickCallbacks.RemoveAt(onCheckClickCallbacks.IndexOf(callback));
    }

    public void RemoveAllCallback(){
        RemoveAllOkCallback();
        RemoveAllCancelCallback();
        RemoveAllCheckCallback();
    }
    public void RemoveAllOkCallback(){
        onOkClickCallbacks.Clear();
    }

    public void RemoveAllCancelCallback(){
        onCancelClickCallbacks.Clear();
    }

    public void RemoveAllCheckCallback(){
        onCheckClickCallbacks.Clear();
    }

    #endregion

    #region callbacks
    public void OnOkClick(){
        // Callbacks run in the order they were added.
        foreach(OnOkClickCallback item in onOkClickCallbacks.ToArray()){
            item();
        }
    }

    public void OnCancelClick(){
        foreach(OnCancelClickCallback item in onCancelClickCallbacks.ToArray()){
            item();
        }
    }

    public void OnCheckClick(){
        foreach(OnCheckClickCallback item in onCheckClickCallbacks.ToArray()){
            item();
        }
    }
    #endregion
}
