using System;
using System.Collections.Generic;
using MassiveNumber;

/// <summary>
/// 대화 컨셉 파일의 항목을 나타내는 클래스 입니다.
/// </summary>
[System.Serializable]
public class DialogConceptData
{
    /// <summary>
    /// 설명되는 대화의 고유한 식별 문자입니다.
    /// </summary>
    public string              id { get; set; }

    /// <summary>
    /// 동일한 조건을 충족할 경우의 해금 순서 입니다. 낮은 순위가 우선적으로 해금 됩니다.
    /// </summary>
    public int                 order { get; set; }

    /// <summary>
    /// 달성하고 있어야 하는 스토리 입니다.
    /// </summary>
    public List<string>        haveCompletedStories { get; set; }

    /// <summary>
    /// 몇 레벨 이상의 방에 들어가는지 조건을 판단할 값 입니다.
    /// </summary>
    public KeyValuePair<int, int>     isLevelOfRoomGreaterThanOrEqualTo { get; set; }

    /// <summary>
    /// 전체 보유 되팔이 수가 몇 개 이하인지 조건을 판단할 값 입니다.
    /// </summary>
    public BigInteger          isTotalFreePowerLessThanOrEqualTo { get; set; }

    /// <summary>
    /// 엔트리 씬에 처음 입장 했는지 판단할 값 입니다.
    /// 아직 보지 않았다면 해금 조건을 만족 합니다.
    /// </summary>
    public string              isThePageEnteredAtFirst { get; set; }

    /// <summary>
    /// 확장된 횟수가 몇 회 이상인지 조건을 판단할 값 입니다.
    /// </summary>
    public int                 isExpansionCountGreaterThanOrEqualTo { get; set; }

    /// <summary>
    /// 인기도가 몇 레벨 이상인지 조건을 판단할 값 입니다.
    /// </summary>
    public int                 isPopularityGreaterThanOrEqualTo { get; set; }

    /// <summary>
    /// 대화창에서 보여줄 대화정보 입니다.
    /// </summary>
    public Dictionary<int, ActionConceptData>    actions { get; set; }

    public ConditionConceptData    conditions { get; set; }

    /// <summary>
    /// 다음 스토리가 가리킬 태그 입니다.
    /// </summary>
    public string              nextOpenTag { get; set; }
}

[System.Serializable]
public abstract class ActionConceptData
{
    protected ActionConceptData(ActionType actionType)
    {
        type = actionType;
    }

    public ActionType type { get; set; }
    public string dialogId { get; set; }
    public int sequence { get; set; }
    public System.Collections.ArrayList subSequences { get; set; }
    public int subSequence { get; set; }
    public string background { get; set; }
    
}

[System.Serializable]
public sealed class ActionIllustConceptData : ActionConceptData
{
    public ActionIllustConceptData() : base(ActionType.IllustrationScript)
    {
    }

    public string character1 { get; set; }
    public CharacterPosition character1Position { get; set; }
    public string character2 { get; set; }
    public CharacterPosition character2Position { get; set; }
    public string character3 { get; set; }
    public CharacterPosition character3Position { get; set; }

    public string speaker { get; set; }
    public string speech { get; set; }
}

[System.Serializable]
public sealed class ActionDotConceptData : ActionConceptData
{
    public ActionDotConceptData() : base(ActionType.DottedScript)
    {
    }

    public string character1 { get; set; }
    public CharacterPosition character1Position { get; set; }
    public string character2 { get; set; }
    public CharacterPosition character2Position { get; set; }
    public string character3 { get; set; }
    public CharacterPosition character3Position { get; set; }

    public string speaker { get; set; }
    public string speech { get; set; }
}

[System.Serializable]
public sealed class ActionInteractionConceptData : ActionConceptData
{
    public ActionInteractionConceptData() : base(ActionType.Interaction)
    {
    }

    public string tag { get; set; }
    public string highlightTag { get; set; }
    public InteractionMethod method { get; set; }
}

[System.Serializable]
public class ConditionConceptData
{
    public class ArgumentConceptData
    {
        public string argument { get; set; }
        public Comparison comparison { get; set; }
        public string value { get; set; }
    }

    public class StateConceptData
    {
        public string subject { get; set; }
        public string state { get; set; }
        public Dictionary<string, ArgumentConceptData> arguments { get; set; }
    }

    public List<StateConceptData>  states { get; set; }
}
