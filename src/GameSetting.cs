using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// GameSetting.cs 게임 환경 설정 클래스
/// 기본 변수들에 대한 초기값과 설정값 해주는 쪽
/// </summary>
public class GameSetting : GenericSingleton<GameSetting>
{
    /// <summary>
    /// Constant variable:
    /// 게임의 프레임레이트 리스트
    /// </summary>
    public enum Quality
    {
        High = 60,
        Medium = 30,
        Low = 15
    }

    /////
    //
    // 오디오 클립 리스트
    //
    [Header("Back Ground Music List")]
    /// <summary>
    /// 게임을 처음 로딩 시 장면을 처리하는 브금
    /// </summary>
    public AudioClip bgmLoading;
    /// <summary>
    /// 룸 층에서 브금
    /// </summary>
    public AudioClip bgmRoomFloor;

    /// <summary>
    /// 플랜트 층에서 브금
    /// </summary>
    public AudioClip bgmPlantFloor;

    /// <summary>
    /// 마케팅 UI 에서 브금
    /// </summary>
    public AudioClip bgmMarketing;

    /// <summary>
    /// 사무실 UI 에서 브금
    /// </summary>
    public AudioClip bgmOffice;

    /// <summary>
    /// 확장 UI 에서 브금
    /// </summary>
    public AudioClip bgmExpansion; 

    /// <summary>
    /// 강화 UI 에서 브금
    /// </summary>
    public AudioClip bgmReinforce; 

    /// <summary>
    /// 코인 충전소 UI 에서 브금
    /// </summary>
    public AudioClip bgmPurchase;

    //
    // 오디오 클립 리스트
    //
    /// <summary>
    /// 일반 탭 클릭시 효과음
    /// </summary>
    public AudioClip effectCommonClick;

    /// <summary>
    /// 마케팅 룰렛 탭 클릭시 효과음
    /// </summary>
    public AudioClip effectMarketingRouletteClick;

    /// <summary>
    /// 마케팅 룰렛 룰렛을 돌릴때 효과음
    /// </summary>
    public AudioClip effectMarketingRouletteSpin;

    /// <summary>
    /// 마케팅 룰렛이 멈출때 효과음
    /// </summary>
    public AudioClip effectMarketingRouletteStop;

    /// <summary>
    /// 마케팅 룰렛 팝업창 뜰때 효과음
    /// </summary>
    public AudioClip effectMarketingPopupShow;

    /// <summary>
    /// 식물 구입시 효과음
    /// </summary>
    public AudioClip effectPlantBuy;

    /// <summary>
    /// 식물 강화시 효과음
    /// </summary>
    public AudioClip effectPlantUpgrade;

    /// <summary>
    /// 식물 주문 탭 클릭시 효과
    /// </summary>
    public AudioClip effectPlantOrderClick;

    /// <summary>
    /// 방 구입시 효과음
    /// </summary>
    public AudioClip effectRoomBuy;

    /// <summary>
    /// 방 주문 업그레이드시 효과음
    /// </summary>
    public AudioClip effectRoomUpgrade;

    /// <summary>
    /// 방 주문 탭 클릭시 효과
    /// </summary>
    public AudioClip effectRoomOrderClick;

    /// <summary>
    /// 확장 패널 열림 효과
    /// </summary>
    public AudioClip effectExpansionClick;  

    /// <summary>
    /// 확장 패널 열림 후 효과
    /// </summary>
    public AudioClip effectExpansionClickAfter;

    /// <summary>
    /// 알바생 층 이동 효과
    /// </summary>
    public AudioClip effectPartTimerChangeFloor; 

    /// <summary>
    /// 큰 수를 단위 심볼로 표시하기 위한 배열
    /// </summary>
    public string[] symbolOfNumbers;

    /// <summary>
    /// 배경음 볼륨
    /// </summary>
    [Header("Set Audio Volumes")]
    [Range(0, 1)]
    public float bgmVolume = 1;

    /// <summary>
    /// 효과음 볼륨
    /// </summary>
    [Range(0, 1)]
    public float effectVolume = 1;

    /// <summary>
    /// 재화를 단위 심볼로 표현할 때 사용할 심볼 수
    /// </summary>
    [Header("Set Number Symbol Notation")]
    public int displaySymbolCount = 1;

    /// <summary>
    /// 소수부 자릿수
    /// </summary>
    public int fractionalPartCount = 2;

    /// <summary>
    /// 자릿수 구분 단위
    /// </summary>
    public int radixCount = 3;

    /// <summary>
    /// 한번에 구입하는 갯수
    /// </summary>
    [HideInInspector]
    public int bulkPurchase = 1;

    /// <summary>
    /// 게임 프레임 품질
    /// </summary>
    [HideInInspector]
    public Quality quality = Quality.High;

    /// <summary>
    /// 방 한 층 기준, 파트 타이머 슬롯 최대 개수
    /// </summary>
    [HideInInspector]
    public readonly int maximumPartTimerSlotCountInRoom = 1;
}
