using System;

[Serializable]
public class PurchaseConceptData
{
    public string id { get; set; }                          // 식별자
    public int sequence { get; set; }                       // 순서
    public string title { get; set; }                       // 표시상점명칭
    public string description { get; set; }                 // 설명
    public int baseGainAmount { get; set; }                 // 기본지급량
    public float bonusGainAmountRate { get; set; }          // 지급량 보너스 비율
    public int totalGainAmount { get; set; }                // 실제지급량
    public int cost { get; set; }                           // 가격
    public int taxIncludingCost { get; set; }               // VAT 포함 가격
    public int limitCount { get; set; }                     // 구매제한횟수
}
