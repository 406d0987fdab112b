/*
 * Runs scripted story dialogs. Awake loads character and dialog tables from CSV resources into
 * dictionaries keyed by keyword and by dialog id. While the "dialog_enabled" play pref is true and
 * the tutorial is not turned off, Update checks every unplayed dialog's conditions and queues the
 * ones that pass. When nothing is playing it starts the queued dialog with the lowest order. A
 * playing dialog steps through its actions by sequence number and through each action's speech
 * pieces by sub-sequence, driven by the illustration panel buttons or by interaction tags.
 * Stepping one past the last sequence ends the dialog, increments its played counter in the "play"
 * prefs and saves.
 */
using MassiveNumber;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Derives from GenericSingleton, so Awake must call base.Awake before loading data.
/// </summary>
public class DialogManager : GenericSingleton<DialogManager>
{
    // Background

    [Header("Background"), SerializeField]
    private Image backgroundImage;

    /// <summary>
    /// Enabled for script actions and disabled for interaction actions and on end, except after the
    /// "Intro" dialog.
    /// </summary>
    [SerializeField]
    private Image blindImage;

    /// <summary>
    /// Activated only when the dialog with id "Intro" ends.
    /// </summary>
    [SerializeField]
    private GameObject introImage;

    // Illustration Dialog

    [Header("Illustration Dialog"), SerializeField]
    private DialogGameObject illustObject;

    // Dot Dialog

    [Header("Dot Dialog"), SerializeField]
    private DialogGameObject dotObject;

    // Interaction Dialog

    [Header("Interaction Dialog"), SerializeField]
    private GameObject manualIcon;

    /// <summary>
    /// Prefab instantiated over each tagged object of an Auto interaction; manualIcon plays the
    /// same role for Manual ones.
    /// </summary>
    [SerializeField]
    private GameObject autoIcon;

    /// <summary>
    /// Candidates for unlocking: an object whose Unity tag equals a dialog's nextOpenTag gets its
    /// Button and CanvasGroup made interactable by updateNextOpenTag.
    /// </summary>
    [SerializeField]
    private List<GameObject> openTags = default;

    // Public

    [HideInInspector]
    public const string dialogEnabledKey = "dialog_enabled";

    /// <summary>
    /// Like the other keys here, it is stored in the "play" section of CloudPlayerPrefs.
    /// </summary>
    [HideInInspector]
    public const string optionDialogEnabledKey = "option_dialog_enabled";

    /// <summary>
    /// The value is the list of interacted tags joined with "/-/", written by setInteractedTag and
    /// read by getInteractedTags.
    /// </summary>
    [HideInInspector]
    public const string interactedTagsKey = "dialog_interacted_tags";

    // Private

    private Image lockPanel { get; set; }

    /// <summary>
    /// Keyed by character keyword; the same keyword appearing twice in the CSV makes Dictionary.Add
    /// throw during Awake.
    /// </summary>
    private Dictionary<string, CharacterConceptData> characters { get; set; }
    /// <summary>
    /// Keyed by dialog id; each CSV row contributes one action, and rows with the same id are
    /// merged into one entry.
    /// </summary>
    private Dictionary<string, DialogConceptData> dialogs { get; set; }

    /// <summary>
    /// Ids whose conditions passed and that wait to be played; playDialogs removes an id when it
    /// starts it.
    /// </summary>
    private List<string> requestedDialogs { get; set; }
    /// <summary>
    /// Maps a dialog id to the sequence it is showing; playDialogs adds only when this is empty, so
    /// it holds at most one entry, which the button handlers reach with First().
    /// </summary>
    public Dictionary<string, int> playingDialogs { get; set; }

    /// <summary>
    /// Each MainMenu button's interactable flag as it was before an interaction disabled it, so
    /// onAfterInteraction can restore it.
    /// </summary>
    private Dictionary<Button, bool> allInteractableButtons { get; set; }
    private Dictionary<ScrollRect, bool> allInteractableScrollRects { get; set; }
    /// <summary>
    /// Icons instantiated for the current interaction, destroyed together in onAfterInteraction.
    /// </summary>
    private List<GameObject> allInteractionIcons { get; set; }

    /// <summary>
    /// Builds every lookup before Start runs, because Start and Update enumerate dialogs and read
    /// the queues.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        characters = new Dictionary<string, CharacterConceptData>();
        // The loader calls the lambda once per CSV row, decoded with code page 949, with items
        // mapping each column header to that row's cell text.
        fgCSVReader.LoadFromResourceFile("Data/CharacterConcept", Encoding.GetEncoding(949), (items) =>
        {
            var character = new CharacterConceptData
            {
                keyword = items["키워드"],
                localizedName = items["이름"],
                illustratedImage = items["일러스트 이미지"],
                dottedImage = items["도트 이미지"],
            };
            characters.Add(character.keyword, character);
        });

        dialogs = new Dictionary<string, DialogConceptData>();
        fgCSVReader.LoadFromResourceFile("Data/DialogConcept", Encoding.GetEncoding(949), (items) =>
        {
            // Rows are grouped by this id: the first row seen creates the dialog with empty
            // conditions and actions, and later rows only add to it.
            string dialogId = items["장 고유 이름"];
            if (dialogs.ContainsKey(dialogId) == false)
            {
                dialogs.Add(dialogId, new DialogConceptData
                {
                    id = dialogId,
                    conditions = new ConditionConceptData()
                    {
                        states = new List<ConditionConceptData.StateConceptData>()
                    },
                    actions = new Dictionary<int, ActionConceptData>(),
                });
            }

            var dialog = dialogs[dialogId];
            // An empty sequence cell is read as 0; any other non-numeric text makes int.Parse
            // throw.
            var sequence = int.Parse((!string.IsNullOrEmpty(items["순서 번호"]) ? items["순서 번호"] : "0"));
            // Dialog-level fields (order, conditions, nextOpenTag) are read only from the row
            // whose sequence is 1; every other row contributes only its action.
            if (sequence == 1)
            {
                // dialog common order
                dialog.order = items.ContainsKey("Order") == false ? 1 : int.Parse((!string.IsNullOrEmpty(items["Order"]) ? items["Order"] : "0"));

                // dialog condition story flow
                dialog.haveCompletedStories = new List<string>(items["완료 장들"].Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));

                // dialog condition room
                dialog.isLevelOfRoomGreaterThanOrEqualTo = new KeyValuePair<int, int>(
                    int.Parse((!string.IsNullOrEmpty(items["최소 강화 대상 층"]) ? items["최소 강화 대상 층"] : "0")),
                    int.Parse((!string.IsNullOrEmpty(items["최소 강화 레벨"]) ? items["최소 강화 레벨"] : "0")));

                // dialog condition power
                dialog.isTotalFreePowerLessThanOrEqualTo = !string.IsNullOrEmpty(items["최대 여유 전력"]) ? BigInteger.Parse(items["최대 여유 전력"]) : new BigInteger(-1);

                // dialog condition page
                dialog.isThePageEnteredAtFirst = items["첫 입장 대메뉴"];

                // dialog condition expansion
                dialog.isExpansionCountGreaterThanOrEqualTo = int.Parse(!string.IsNullOrEmpty(items["최소 재오픈 횟수"]) ? items["최소 재오픈 횟수"] : "0");

                // dialog condition popularity
                dialog.isPopularityGreaterThanOrEqualTo = int.Parse(!string.IsNullOrEmpty(items["최소 인지도"]) ? items["최소 인지도"] : "0");

                // dialog connect
                dialog.nextOpenTag = items["다음페이지 지정"];

                // dialog condition context
                if (items.ContainsKey("State") && string.IsNullOrEmpty(items["State"]) == false)
                {
                    // A non-empty State cell adds exactly one state condition, whose arguments
                    // come from the Value cell.
                    var state = new ConditionConceptData.StateConceptData
                    {
                        subject = items["Object"],
                        state = items["State"],
                        arguments = new Dictionary<string, ConditionConceptData.ArgumentConceptData>()
                    };
                    // Each match is a name, a run of <, = or > characters, and a double-quoted
                    // value, with optional commas between them. For example, level >= "3", kind =
                    // "A" gives ("level", ">=", "3") and ("kind", "=", "A"). Text that does not
                    // fit this form is skipped.
                    var stringPattern = @"\s*([^""<>=\s]+)\s*([<=>]+){1}\s*""([^""]*)""\s*,*";
                    foreach (Match match in Regex.Matches(items["Value"], stringPattern))
                    {
                        var groups = match.Groups;
                        var argument = new ConditionConceptData.ArgumentConceptData
                        {
                            argument = groups[1].Value,
                        };
                        // Flags are OR-ed onto the field's default, so ">=" becomes Greater plus
                        // Equal and "<>" becomes Greater plus Less.
                        if (groups[2].Value.Contains(">"))
                        {
                            argument.comparison |= Comparison.Greater;
                        }
                        if (groups[2].Value.Contains("<"))
                        {
                            argument.comparison |= Comparison.Less;
                        }
                        if (groups[2].Value.Contains("="))
                        {
                            argument.comparison |= Comparison.Equal;
                        }
                        argument.value = groups[3].Value;
                        // Two arguments with the same name in one Value cell make Dictionary.Add
                        // throw.
                        state.arguments.Add(argument.argument, argument);
                    }
                    dialog.conditions.states.Add(state);
                }
            }

            // Enum.Parse throws on text that is not an ActionType name; a parsed type without a
            // case below adds no action for that row.
            var actionType = (ActionType)Enum.Parse(typeof(ActionType), items["형식"]);
            switch (actionType)
            {
                case ActionType.IllustrationScript:
                    // A second row with the same sequence in one dialog makes Add throw.
                    // subSequences starts empty and is filled on first display; subSequence is
                    // 1-based and starts at the first piece.
                    dialog.actions.Add(sequence, new ActionIllustConceptData
                    {
                        dialogId = dialogId,
                        sequence = sequence,
                        subSequences = new ArrayList(),
                        subSequence = 1,
                        background = items["배경 이미지"],
                        character1 = items["캐릭터1"],
                        character1Position = !string.IsNullOrEmpty(items["캐릭터1 위치"]) ? (CharacterPosition)Enum.Parse(typeof(CharacterPosition), items["캐릭터1 위치"]) : CharacterPosition.None,
                        character2 = items["캐릭터2"],
                        character2Position = !string.IsNullOrEmpty(items["캐릭터2 위치"]) ? (CharacterPosition)Enum.Parse(typeof(CharacterPosition), items["캐릭터2 위치"]) : CharacterPosition.None,
                        character3 = items["캐릭터3"],
                        character3Position = !string.IsNullOrEmpty(items["캐릭터3 위치"]) ? (CharacterPosition)Enum.Parse(typeof(CharacterPosition), items["캐릭터3 위치"]) : CharacterPosition.None,
                        speaker = items["대화자"],
                        speech = items["대사"],
                    });
                    break;
                case ActionType.DottedScript:
                    dialog.actions.Add(sequence, new ActionDotConceptData
                    {
                        dialogId = dialogId,
                        sequence = sequence,
                        subSequences = new ArrayList(),
                        subSequence = 1,
                        background = items["배경 이미지"],
                        character1 = items["캐릭터1"],
                        character1Position = !string.IsNullOrEmpty(items["캐릭터1 위치"]) ? (CharacterPosition)Enum.Parse(typeof(CharacterPosition), items["캐릭터1 위치"]) : CharacterPosition.None,
                        character2 = items["캐릭터2"],
                        character2Position = !string.IsNullOrEmpty(items["캐릭터2 위치"]) ? (CharacterPosition)Enum.Parse(typeof(CharacterPosition), items["캐릭터2 위치"]) : CharacterPosition.None,
                        character3 = items["캐릭터3"],
                        character3Position = !string.IsNullOrEmpty(items["캐릭터3 위치"]) ? (CharacterPosition)Enum.Parse(typeof(CharacterPosition), items["캐릭터3 위치"]) : CharacterPosition.None,
                        speaker = items["대화자"],
                        speech = items["대사"],
                    });
                    break;
                case ActionType.Interaction:
                    // The tag cell can list several Unity tags separated by "/-/"; each one
                    // becomes a separate sub-sequence step of this action.
                    dialog.actions.Add(sequence, new ActionInteractionConceptData
                    {
                        dialogId = dialogId,
                        sequence = sequence,
                        subSequences = new ArrayList(),
                        subSequence = 1,
                        background = items["배경 이미지"],
                        tag = items["연동 태그"],
                        highlightTag = items["연동 강조 태그"],
                        method = (InteractionMethod)Enum.Parse(typeof(InteractionMethod), items["연동 방법"]),
                    });
                    break;
            }
        });

        requestedDialogs = new List<string>();
        playingDialogs = new Dictionary<string, int>();

        allInteractableButtons = new Dictionary<Button, bool>();
        allInteractableScrollRects = new Dictionary<ScrollRect, bool>();
        allInteractionIcons = new List<GameObject>();

        // Unity stops calling Update on a disabled component, so no dialog is requested or played
        // until the component is enabled again.
        this.enabled = false;
    }

    private void Start()
    {
        // The Image on this object acts as the lock panel: it is enabled while a dialog shows and
        // disabled when one ends.
        lockPanel = this.gameObject.GetComponent<Image>();
        lockPanel.enabled = false;

        this.gameObject.SetActive(false);

        illustObject.previousButton.onClick.AddListener(() =>
        {
            GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
            // Relies on exactly one playing dialog; First() throws if none is playing.
            this.displayPreviousDialog(this.playingDialogs.First().Key);
        });
        illustObject.nextButton.onClick.AddListener(() =>
        {
            GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
            this.displayNextDialog(this.playingDialogs.First().Key);
        });
        // Complete advances the same way as next. On the last piece of the last action it requests
        // sequence max+1, which ends the dialog; before an Interaction action it moves into that
        // interaction.
        illustObject.completeButton.onClick.AddListener(() =>
        {
            GenericSingleton<EffectPlayer>.instance.Play(GenericSingleton<GameSetting>.instance.effectCommonClick, false);
            this.displayNextDialog(this.playingDialogs.First().Key);
        });

        foreach (var dialog in dialogs)
        {
            // Seeds a 0 played counter for every dialog that has none yet.
            if (CloudPlayerPrefs.HasKey("play", "dialog_" + dialog.Key + "_played") == false)
            {
                CloudPlayerPrefs.SetInt("play", "dialog_" + dialog.Key + "_played", 0);
            }
        }

        this.updateNextOpenTags();
    }

    /// <summary>
    /// Requesting runs before playing, so a dialog that passes its checks this frame can start in
    /// the same frame.
    /// </summary>
    private void Update()
    {
        if (GenericSingleton<GameManager>.instance.turnOffTutorial)
        {
            return;
        }

        // bool.Parse accepts only "true" or "false" (any case); any other stored text throws every
        // frame.
        var dialogEnabled = bool.Parse(CloudPlayerPrefs.GetString("play", DialogManager.dialogEnabledKey, "false"));
        if (dialogEnabled == false)
        {
            return;
        }

        requestDialogs();
        playDialogs();
    }

    /// <summary>
    /// Each condition is tested only when its field differs from its unset value: an empty list, 0,
    /// -1 or an empty string. A dialog passes only when every set condition holds.
    /// </summary>
    private void requestDialogs()
    {
        foreach (var dialog in dialogs)
        {
            // continue if the dialog is requested or played
            if (requestedDialogs.Contains(dialog.Key) || playingDialogs.ContainsKey(dialog.Key))
            {
                continue;
            }

            var dialogPlayed = CloudPlayerPrefs.GetInt("play", "dialog_" + dialog.Key + "_played", 0);

            // continue if the dialog was completed
            if (dialogPlayed > 0)
            {
                continue;
            }

            // dialog condition story flow
            if (dialog.Value.haveCompletedStories.Count > 0)
            {
                var allStoriesCompleted = true;
                foreach (var story in dialog.Value.haveCompletedStories)
                {
                    // A prerequisite counts as completed once its played counter is above 0, the
                    // same counter endDialog increments.
                    if (CloudPlayerPrefs.GetInt("play", "dialog_" + story + "_played", 0) == 0)
                    {
                        allStoriesCompleted = false;
                        break;
                    }
                }
                if (allStoriesCompleted == false)
                {
                    continue;
                }
            }

            // dialog condition room
            if (dialog.Value.isLevelOfRoomGreaterThanOrEqualTo.Key > 0)
            {
                var roomData = GenericSingleton<GameManager>.instance.userData.GetRoomData(dialog.Value.isLevelOfRoomGreaterThanOrEqualTo.Key);
                if (roomData.level < dialog.Value.isLevelOfRoomGreaterThanOrEqualTo.Value)
                {
                    continue;
                }
            }

            // dialog condition power
            if (dialog.Value.isTotalFreePowerLessThanOrEqualTo >= 0)
            {
                var totalFreePower = GenericSingleton<GameManager>.instance.userData.totalFreePower;
                if (totalFreePower > dialog.Value.isTotalFreePowerLessThanOrEqualTo)
                {
                    continue;
                }
            }

            // dialog condition page
            if (string.IsNullOrEmpty(dialog.Value.isThePageEnteredAtFirst) == false)
            {
                var interactedTags = this.getInteractedTags();
                if (interactedTags.Contains(dialog.Value.isThePageEnteredAtFirst) == false)
                {
                    continue;
                }
            }

            // dialog condition expansion
            if (dialog.Value.isExpansionCountGreaterThanOrEqualTo > 0)
            {
                var totalExpansionCount = GenericSingleton<GameManager>.instance.userData.totalExpansionCount;
                if (totalExpansionCount < dialog.Value.isExpansionCountGreaterThanOrEqualTo)
                {
                    continue;
                }
            }

            // dialog condition popularity
            if (dialog.Value.isPopularityGreaterThanOrEqualTo > 0)
            {
                var rewarding = GenericSingleton<GameManager>.instance.userData.GetPopularityReward(dialog.Value.isPopularityGreaterThanOrEqualTo);
                // The dialog is queued only when GetPopularityReward returns 0 for the configured
                // value.
                if (rewarding != 0)
                {
                    continue;
                }
            }

            // dialog condition current data (context)
            if (dialog.Value.conditions.states.Count > 0)
            {
                var allStatesMet = true;
                foreach (var state in dialog.Value.conditions.states)
                {
                    if (GenericSingleton<ConditionChecker>.instance.run(state) == false)
                    {
                        allStatesMet = false;
                        break;
                    }
                }
                if (allStatesMet == false)
                {
                    continue;
                }
            }

            requestedDialogs.Add(dialog.Key);
            Debug.Log("Request Dialog = " + dialog.Key);
        }
    }

    /// <summary>
    /// Starts at most one dialog, and only when nothing is playing.
    /// </summary>
    private void playDialogs()
    {
        if (requestedDialogs.Count == 0 || playingDialogs.Count > 0)
        {
            return;
        }

        // play just one by order
        var dialogId = this.requestedDialogs.OrderBy(id => this.dialogs[id].order).First();
        // The first sequence is the smallest action key, which is 0 if a row had an empty sequence
        // cell.
        var dialogSequence = this.dialogs[dialogId].actions.Keys.Min();

        requestedDialogs.Remove(dialogId);
        playingDialogs.Add(dialogId, dialogSequence);
        Debug.Log("Play Dialog = " + dialogId);

        // The next open tag is unlocked when the dialog starts, not when it ends.
        this.updateNextOpenTag(dialogId);

        if (dialogId == "Intro")
        {
            transform.root.GetComponent<MainMenu>().SelectMenu(MainMenu.EMainMenu.Office);
        }

        this.displayDialog(dialogId, dialogSequence);
    }

    /// <summary>
    /// A subSequence of 0 keeps the piece index already stored on the action, so a revisited action
    /// reopens where it was left (1 on its first visit).
    /// </summary>
    private void displayDialog(string id, int sequence, int subSequence = 0)
    {
        if (this.dialogs.ContainsKey(id) == false)
        {
            return;
        }

        if (this.dialogs[id].actions.ContainsKey(sequence) == false)
        {
            // Only a request for exactly max+1 ends the dialog. Any other missing sequence, such
            // as stepping back from the first action, returns with the current display left as it
            // is. Example: with actions 1 to 4, next from 4 ends the dialog.
            if (this.dialogs[id].actions.Keys.Max() + 1 == sequence)
            {
                this.endDialog(id);
            }
            return;
        }

        var dialog = this.dialogs[id];
        var currentAction = dialog.actions[sequence];

        // Stored before rendering so the button handlers work from the sequence now on screen.
        playingDialogs[id] = sequence;

        {
            // The pieces are built once per action and then reused. Localized speech, or the
            // interaction's tag list, is split on "/-/" together with any whitespace around it.
            // Example: "Hi /-/ Bye" gives two pieces.
            if (currentAction.subSequences.Count == 0)
            {
                switch (currentAction.type)
                {
                    case ActionType.IllustrationScript:
                        var illustAction = currentAction as ActionIllustConceptData;
                        var illustActionSpeech = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue(illustAction.speech);
                        currentAction.subSequences.AddRange(Regex.Split(illustActionSpeech, @"\s*/-/\s*"));
                        break;
                    case ActionType.DottedScript:
                        var dotAction = currentAction as ActionDotConceptData;
                        var dotActionSpeech = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue(dotAction.speech);
                        currentAction.subSequences.AddRange(Regex.Split(dotActionSpeech, @"\s*/-/\s*"));
                        break;
                    case ActionType.Interaction:
                        var interactionAction = currentAction as ActionInteractionConceptData;
                        currentAction.subSequences.AddRange(Regex.Split(interactionAction.tag, @"\s*/-/\s*"));
                        break;
                }
            }

            if (subSequence != 0)
            {
                currentAction.subSequence = subSequence;
            }
        }

        lockPanel.enabled = true;

        // An empty background name hides the background image.
        backgroundImage.enabled = string.IsNullOrEmpty(currentAction.background) == false;
        backgroundImage.sprite = TextureManager.loadAtlasOfSprite(currentAction.background);

        switch (currentAction.type)
        {
            case ActionType.IllustrationScript:
                blindImage.enabled = true;
                this.displayDialogIllust(currentAction as ActionIllustConceptData, dialog);
                break;
            case ActionType.DottedScript:
                blindImage.enabled = true;
                this.displayDialogDot(currentAction as ActionDotConceptData, dialog);
                break;
            case ActionType.Interaction:
                blindImage.enabled = false;
                this.displayDialogInteraction(currentAction as ActionInteractionConceptData, dialog);
                break;
        }
    }

    /// <summary>
    /// On the first piece it moves to the previous action, which opens at its stored piece;
    /// otherwise it steps back one piece within the same action.
    /// </summary>
    private void displayPreviousDialog(string id)
    {
        var dialog = this.dialogs[id];
        var currentAction = dialog.actions[playingDialogs[id]];
        if (currentAction.subSequence <= 1)
        {
            displayDialog(id, playingDialogs[id] - 1);
        }
        else
        {
            displayDialog(id, playingDialogs[id], currentAction.subSequence - 1);
        }
    }

    /// <summary>
    /// Example: with 3 pieces and subSequence 3 it moves to sequence+1; with subSequence 2 it shows
    /// piece 3 of the same action.
    /// </summary>
    private void displayNextDialog(string id)
    {
        var dialog = this.dialogs[id];
        var currentAction = dialog.actions[playingDialogs[id]];
        if (currentAction.subSequence >= currentAction.subSequences.Count)
        {
            displayDialog(id, playingDialogs[id] + 1);
        }
        else
        {
            displayDialog(id, playingDialogs[id], currentAction.subSequence + 1);
        }
    }

    /// <summary>
    /// Fills the illustration panel for the current piece and sets which of the previous, next and
    /// complete buttons are visible.
    /// </summary>
    private void displayDialogIllust(ActionIllustConceptData action, DialogConceptData dialog)
    {
        // illust
        dotObject.panel.SetActive(false);

        illustObject.panel.SetActive(string.IsNullOrEmpty(action.background) == false);

        // All three slots are first hidden and tinted grey (120); only the slot holding the
        // speaker is later set to full white.
        illustObject.characterImage[CharacterPosition.Left].enabled = false;
        illustObject.characterImage[CharacterPosition.Left].color = new Color32(120, 120, 120, 255);

        illustObject.characterImage[CharacterPosition.Center].enabled = false;
        illustObject.characterImage[CharacterPosition.Center].color = new Color32(120, 120, 120, 255);

        illustObject.characterImage[CharacterPosition.Right].enabled = false;
        illustObject.characterImage[CharacterPosition.Right].color = new Color32(120, 120, 120, 255);

        // A character is drawn only when its keyword is known and its position is not None; two
        // characters given the same position end with the later one in that slot.
        if (this.characters.ContainsKey(action.character1))
        {
            if (action.character1Position != CharacterPosition.None)
            {
                var character1 = this.characters[action.character1];
                illustObject.characterImage[action.character1Position].sprite = TextureManager.loadAtlasOfSprite(character1.illustratedImage);
                if (action.character1 == action.speaker)
                {
                    illustObject.characterImage[action.character1Position].color = new Color32(255, 255, 255, 255);
                }
                illustObject.characterImage[action.character1Position].preserveAspect = true;
                illustObject.characterImage[action.character1Position].enabled = true;
            }
        }
        if (this.characters.ContainsKey(action.character2))
        {
            if (action.character2Position != CharacterPosition.None)
            {
                var character2 = this.characters[action.character2];
                illustObject.characterImage[action.character2Position].sprite = TextureManager.loadAtlasOfSprite(character2.illustratedImage);
                if (action.character2 == action.speaker)
                {
                    illustObject.characterImage[action.character2Position].color = new Color32(255, 255, 255, 255);
                }
                illustObject.characterImage[action.character2Position].preserveAspect = true;
                illustObject.characterImage[action.character2Position].enabled = true;
            }
        }
        if (this.characters.ContainsKey(action.character3))
        {
            if (action.character3Position != CharacterPosition.None)
            {
                var character3 = this.characters[action.character3];
                illustObject.characterImage[action.character3Position].sprite = TextureManager.loadAtlasOfSprite(character3.illustratedImage);
                if (action.character3 == action.speaker)
                {
                    illustObject.characterImage[action.character3Position].color = new Color32(255, 255, 255, 255);
                }
                illustObject.characterImage[action.character3Position].preserveAspect = true;
                illustObject.characterImage[action.character3Position].enabled = true;
            }
        }

        // If the speaker keyword is not in characters, the speaker text is left as it was.
        if (this.characters.ContainsKey(action.speaker))
        {
            var character = this.characters[action.speaker];
            var characterLocalizedName = GenericSingleton<LocalizationManager>.instance.GetLocalizedValue(character.localizedName);
            illustObject.speakerText.text = characterLocalizedName;
        }

        // subSequence is 1-based, so piece n is at index n-1.
        illustObject.speechText.text = action.subSequences[action.subSequence - 1] as string;
        illustObject.speechPanel.SetActive(string.IsNullOrEmpty(action.speaker) == false);

        // Previous is shown past the first piece, or when the prior action exists and is not an
        // interaction, so the buttons never step back into an interaction.
        if ((dialog.actions.ContainsKey(action.sequence - 1) && dialog.actions[action.sequence - 1].type != ActionType.Interaction) || action.subSequence > 1)
        {
            illustObject.previousButton.gameObject.SetActive(true);
        }
        else
        {
            illustObject.previousButton.gameObject.SetActive(false);
        }
        // Next mirrors previous: it is shown before the last piece, or when the following action
        // exists and is not an interaction.
        if ((dialog.actions.ContainsKey(action.sequence + 1) && dialog.actions[action.sequence + 1].type != ActionType.Interaction) || action.subSequence < action.subSequences.Count)
        {
            illustObject.nextButton.gameObject.SetActive(true);
        }
        else
        {
            illustObject.nextButton.gameObject.SetActive(false);
        }

        // Complete is shown only on the last piece, and then only if this is the last action or
        // the next action is an interaction. Example: for the last of 3 pieces in action 4 of 4,
        // complete is shown and next is hidden.
        if (action.subSequence == action.subSequences.Count)
        {
            if ((dialog.actions.Keys.Max() == action.sequence) || (dialog.actions.ContainsKey(action.sequence + 1) && dialog.actions[action.sequence + 1].type == ActionType.Interaction))
            {
                illustObject.completeButton.gameObject.SetActive(true);
            }
            else
            {
                illustObject.completeButton.gameObject.SetActive(false);
            }
        }
        else
        {
            illustObject.completeButton.gameObject.SetActive(false);
        }

        illustObject.panel.SetActive(true);
    }

    /// <summary>
    /// For dotted actions only the illustration panel is hidden.
    /// </summary>
    private void displayDialogDot(ActionDotConceptData action, DialogConceptData dialog)
    {
        // dot
        illustObject.panel.SetActive(false);
    }

    /// <summary>
    /// Hides both dialog panels and freezes the main menu, then waits for the tagged objects in the
    /// coroutine.
    /// </summary>
    private void displayDialogInteraction(ActionInteractionConceptData action, DialogConceptData dialog)
    {
        // disable
        illustObject.panel.SetActive(false);
        dotObject.panel.SetActive(false);

        // block for all interactions of mainMenu
        this.allInteractableButtons.Clear();
        // FindObjectsOfTypeAll also returns inactive objects; only those whose root carries
        // MainMenu are frozen.
        var buttons = Resources.FindObjectsOfTypeAll<Button>().ToList();
        buttons.ForEach(button =>
        {
            if (button.transform.root == null || button.transform.root.GetComponent<MainMenu>() == null)
            {
                return;
            }

            // Records the prior state before disabling; the Clear above keeps Add from throwing on
            // a button saved in an earlier interaction.
            allInteractableButtons.Add(button, button.interactable);
            button.interactable = false;

            var buttonEventTriggers = button.GetComponents<EventTrigger>().ToList();
            buttonEventTriggers.ForEach(trigger => trigger.enabled = false);
        });

        this.allInteractableScrollRects.Clear();
        var scrollRects = Resources.FindObjectsOfTypeAll<ScrollRect>().ToList();
        scrollRects.ForEach(scrollRect =>
        {
            if (scrollRect.transform.root == null || scrollRect.transform.root.GetComponent<MainMenu>() == null)
            {
                return;
            }

            allInteractableScrollRects.Add(scrollRect, scrollRect.enabled);
            scrollRect.enabled = false;
        });

        // make interactions
        this.StartCoroutine(this.onCheckInteractionTag(action, dialog));
    }

    /// <summary>
    /// Polls once per frame until at least one active object carries the tag of the current piece;
    /// FindGameObjectsWithTag throws if that tag is not defined in the project.
    /// </summary>
    private IEnumerator onCheckInteractionTag(ActionInteractionConceptData action, DialogConceptData dialog)
    {
        var tagObjects = GameObject.FindGameObjectsWithTag(action.subSequences[action.subSequence - 1] as string).ToList();
        while (tagObjects.Count <= 0)
        {
            yield return null;

            tagObjects = GameObject.FindGameObjectsWithTag(action.subSequences[action.subSequence - 1] as string).ToList();
        }

        // A nested Canvas with override sorting gives the tagged object its own draw order, 6,
        // above highlighted objects at 5. The GraphicRaycaster lets that canvas receive clicks.
        tagObjects.ForEach(tagObject =>
        {
            if (tagObject.GetComponent<Canvas>() == null)
            {
                tagObject.AddComponent<Canvas>();
            }
            tagObject.GetComponent<Canvas>().overrideSorting = true;
            tagObject.GetComponent<Canvas>().sortingOrder = 6;
            if (tagObject.GetComponent<GraphicRaycaster>() == null)
            {
                tagObject.AddComponent<GraphicRaycaster>();
            }
            tagObject.GetComponent<GraphicRaycaster>();
        });

        // Highlighted objects are only drawn on top; no click handler is attached to them.
        var highlightTagObjects = new List<GameObject>();
        if (string.IsNullOrEmpty(action.highlightTag) == false)
        {
            highlightTagObjects = GameObject.FindGameObjectsWithTag(action.highlightTag).ToList();
        }
        highlightTagObjects.ForEach(highlightTagObject =>
        {
            if (highlightTagObject.GetComponent<Canvas>() == null)
            {
                highlightTagObject.AddComponent<Canvas>();
            }
            highlightTagObject.GetComponent<Canvas>().overrideSorting = true;
            highlightTagObject.GetComponent<Canvas>().sortingOrder = 5;
            if (highlightTagObject.GetComponent<GraphicRaycaster>() == null)
            {
                highlightTagObject.AddComponent<GraphicRaycaster>();
            }
            highlightTagObject.GetComponent<GraphicRaycaster>();
        });

        // localvar for lambda
        var constDialog = dialog;

        // Manual waits for a tap on a tagged object, while Auto shows icons and moves on after a
        // delay.
        switch (action.method)
        {
            case InteractionMethod.Manual:
                // Declared as null first so the lambda can refer to itself. The first tap on any
                // tagged object removes the handler from all of them and then continues the dialog
                // once.
                UnityEngine.Events.UnityAction tagAction = null;
                tagAction = () =>
                {
                    tagObjects.ForEach(eachObject => eachObject.GetComponent<Button>().onClick.RemoveListener(tagAction));
                    this.StartCoroutine(this.onAfterInteraction(tagObjects, highlightTagObjects, constDialog));
                };

                UnityEngine.Events.UnityAction<BaseEventData> triggerAction = null;
                triggerAction = (BaseEventData data) =>
                {
                    // Expects every tagged object's EventTrigger to have a PointerDown entry;
                    // First() throws otherwise.
                    tagObjects.ForEach(eachObject => eachObject.GetComponent<EventTrigger>().triggers.Where(entry => entry.eventID == EventTriggerType.PointerDown).First().callback.RemoveListener(triggerAction));
                    this.StartCoroutine(this.onAfterInteraction(tagObjects, highlightTagObjects, constDialog));
                };

                tagObjects.ForEach(tagObject =>
                {
                    if (tagObject.GetComponent<Button>() == null)
                    {
                        tagObject.AddComponent<Button>();
                    }

                    // Objects that already have an EventTrigger are hooked through its PointerDown
                    // entry instead of onClick.
                    if (tagObject.GetComponent<EventTrigger>() == null)
                    {
                        tagObject.GetComponent<Button>().onClick.AddListener(tagAction);
                    }
                    else
                    {
                        var eventTrigger = tagObject.GetComponent<EventTrigger>();
                        var trigger = eventTrigger.triggers.Where(entry => entry.eventID == EventTriggerType.PointerDown).First();
                        trigger.callback.AddListener(triggerAction);
                    }
                    // Turned back on because the freeze in displayDialogInteraction may have
                    // disabled this same button.
                    tagObject.GetComponent<Button>().interactable = true;

                    var eventTriggers = tagObject.GetComponents<EventTrigger>().ToList();
                    eventTriggers.ForEach(trigger => trigger.enabled = true);

                    var icon = Instantiate(this.manualIcon, this.transform);
                    // Converts the RectTransform's local rect centre to world space so the icon
                    // sits on the middle of the object.
                    var iconPosition = tagObject.transform.TransformPoint(tagObject.transform.GetComponent<RectTransform>().rect.center);
                    icon.transform.SetPositionAndRotation(iconPosition, Quaternion.identity);
                    icon.SetActive(true);
                    this.allInteractionIcons.Add(icon);
                });
                break;
            case InteractionMethod.Auto:
                tagObjects.ForEach(tagObject =>
                {
                    var icon = Instantiate(this.autoIcon, this.transform);
                    var iconPosition = tagObject.transform.TransformPoint(tagObject.transform.GetComponent<RectTransform>().rect.center);
                    icon.transform.SetPositionAndRotation(iconPosition, Quaternion.identity);
                    icon.SetActive(true);
                    this.allInteractionIcons.Add(icon);
                });

                // Auto continues after 3 seconds with no input needed.
                this.StartCoroutine(this.onAfterInteraction(tagObjects, highlightTagObjects, constDialog, 3f));
                break;
        }
    }

    /// <summary>
    /// Undoes the interaction setup, then advances exactly as the next button would.
    /// </summary>
    private IEnumerator onAfterInteraction(List<GameObject> tagObjects, List<GameObject> highlightTagObjects, DialogConceptData dialog, float delaySeconds = 0f)
    {
        if (delaySeconds > 0f)
        {
            yield return new WaitForSeconds(delaySeconds);
        }

        manualIcon.SetActive(false);
        autoIcon.SetActive(false);

        // Each button and its EventTriggers return to the interactable flag saved when they were
        // frozen.
        foreach (var button in this.allInteractableButtons)
        {
            button.Key.interactable = button.Value;

            var buttonEventTriggers = button.Key.GetComponents<EventTrigger>().ToList();
            buttonEventTriggers.ForEach(trigger => trigger.enabled = button.Value);
        }

        foreach (var pair in allInteractableScrollRects)
        {
            pair.Key.enabled = pair.Value;
        }

        tagObjects.ForEach(tagObject =>
        {
            // The GraphicRaycaster is removed before the Canvas because GraphicRaycaster requires
            // a Canvas on the same object.
            DestroyImmediate(tagObject.GetComponent<GraphicRaycaster>());
            DestroyImmediate(tagObject.GetComponent<Canvas>());
        });

        highlightTagObjects.ForEach(highlightTagObject =>
        {
            DestroyImmediate(highlightTagObject.GetComponent<GraphicRaycaster>());
            DestroyImmediate(highlightTagObject.GetComponent<Canvas>());
        });

        allInteractionIcons.ForEach(icon => Destroy(icon));
        allInteractionIcons.Clear();

        // Advances to the next tag piece of this action, which re-enters displayDialogInteraction,
        // or else to the next action.
        this.displayNextDialog(dialog.id);
    }

    /// <summary>
    /// Hides the dialog UI, removes the id from playingDialogs so playDialogs can start another,
    /// and records the dialog as played.
    /// </summary>
    private void endDialog(string id)
    {
        illustObject.panel.SetActive(false);
        dotObject.panel.SetActive(false);

        lockPanel.enabled = false;
        backgroundImage.enabled = false;
        blindImage.enabled = false;

        this.playingDialogs.Remove(id);

        // For "Intro" the lock and blind stay on with the intro image shown. Setting
        // turnOffTutorial makes Update return early from then on.
        if (id == "Intro")
        {
            lockPanel.enabled = true;
            blindImage.enabled = true;
            introImage.SetActive(true);
            GenericSingleton<GameManager>.instance.turnOffTutorial = true;
        }

        // The counter increments; any value above 0 counts as played both for the request check
        // and for story prerequisites.
        var dialogPlayed = CloudPlayerPrefs.GetInt("play", "dialog_" + id + "_played", 0);
        CloudPlayerPrefs.SetInt("play", "dialog_" + id + "_played", dialogPlayed + 1);
        Debug.Log("End Dialog = " + id);

        // Saves the "play" prefs so the played counter persists.
        GenericSingleton<CloudPlayerPrefs>.instance.Save("play", CloudPlayerPrefs.PlayDataTopic.AutoSave);
    }

    /// <summary>
    /// With the tutorial turned off every dialog's tag is opened. Otherwise unplayed dialogs are
    /// skipped only while dialogs are enabled. Example: with dialogs enabled, only dialogs with a
    /// counter of 1 or more unlock here.
    /// </summary>
    private void updateNextOpenTags()
    {
        var dialogEnabled = bool.Parse(CloudPlayerPrefs.GetString("play", DialogManager.dialogEnabledKey, "false"));
        foreach (var dialog in dialogs)
        {
            if (GenericSingleton<GameManager>.instance.turnOffTutorial == false)
            {
                if (dialogEnabled && CloudPlayerPrefs.GetInt("play", "dialog_" + dialog.Key + "_played", 0) < 1)
                {
                    continue;
                }
            }

            this.updateNextOpenTag(dialog.Key);
        }
    }

    private void updateNextOpenTag(string dialogId)
    {
        if (dialogs.ContainsKey(dialogId) == false)
        {
            return;
        }

        var dialog = dialogs[dialogId];
        if (string.IsNullOrEmpty(dialog.nextOpenTag))
        {
            return;
        }

        // Objects are matched by their Unity tag, not by name.
        var nextOpenTags = this.openTags.Where(tagObject => tagObject.tag == dialog.nextOpenTag).ToList();
        nextOpenTags.ForEach(tagObject =>
        {
            if (tagObject.GetComponent<Button>() != null)
            {
                tagObject.GetComponent<Button>().interactable = true;
            }
            if (tagObject.GetComponent<CanvasGroup>() != null)
            {
                tagObject.GetComponent<CanvasGroup>().interactable = true;
                tagObject.GetComponent<CanvasGroup>().alpha = 1;
            }
        });
    }

    /// <summary>
    /// Zeroes every played counter and clears the interacted tags, so all dialogs can be requested
    /// again.
    /// </summary>
    public void resetDialogs()
    {
        foreach (var dialog in dialogs)
        {
            CloudPlayerPrefs.SetInt("play", "dialog_" + dialog.Key + "_played", 0);
        }

        CloudPlayerPrefs.SetString("play", DialogManager.interactedTagsKey, string.Empty);
    }

    /// <summary>
    /// Returns the stored tags split on "/-/" with empty entries dropped; an empty or missing value
    /// gives an empty list.
    /// </summary>
    private List<string> getInteractedTags()
    {
        var tagsString = CloudPlayerPrefs.GetString("play", DialogManager.interactedTagsKey, string.Empty);
        if (string.IsNullOrEmpty(tagsString))
        {
            return new List<string>();
        }
        else
        {
            return new List<string>(tagsString.Split(new string[] { "/-/" }, StringSplitOptions.RemoveEmptyEntries));
        }
    }

    /// <summary>
    /// Appends a tag once, ignoring duplicates. Example: stored "A/-/B" plus "C" is rebuilt as
    /// "A/-/B/-/" and then "A/-/B/-/C".
    /// </summary>
    public void setInteractedTag(string tag)
    {
        var tags = this.getInteractedTags();
        if (tags.Contains(tag))
        {
            return;
        }

        var tagsString = string.Empty;
        tags.ForEach(eachTag => tagsString += (eachTag + "/-/"));
        tagsString += tag;

        tags.Add(tag);
        CloudPlayerPrefs.SetString("play", DialogManager.interactedTagsKey, tagsString);
    }
}
