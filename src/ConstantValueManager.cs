using System;
using System.Collections.Generic;
using System.Text;
using MassiveNumber;

/// <summary>
/// 게임내에서 사용되는 상수들을 관리하는 클래스 입니다.
/// </summary>
[System.Serializable]
public class ConstantValueManager : GenericSingleton<ConstantValueManager>
{
    /// <summary>
    /// 상수 컨셉 데이터입니다. 키는 상수 장보명 입니다.
    /// 이를 기준으로 값을 Get, Set 할 수 있습니다.
    /// </summary>
    private Dictionary<string, BigDecimal>    values;

    public override void Awake()
    {
        base.Awake();
        
        // 데이터를 읽어 들이고 딕셔너리에 넣습니다.
        values = new Dictionary<string, BigDecimal>();
        fgCSVReader.LoadFromResourceFile("Data/ConstantValueConcept", Encoding.GetEncoding ( 949 ), line => {
            values.Add ( line["종류"], BigDecimal.Parse ( line["초기값"] ) );
        } );

        if (UnityEngine.Application.isEditor)
        {
            if (values.ContainsKey("광고 시간(마케팅, 분)")) { values["광고 시간(마케팅, 분)"] = 1; }
            else                                            { values.Add("광고 시간(마케팅, 분)", 1); }

            if (values.ContainsKey("광고 시간(알바고용, 분)")) { values["광고 시간(알바고용, 분)"] = 1; }
            else                                            { values.Add("광고 시간(알바고용, 분)", 1); }

            if (values.ContainsKey("광고 시간(금화획득, 분)")) { values["광고 시간(금화획득, 분)"] = 1; }
            else                                            { values.Add("광고 시간(금화획득, 분)", 1); }
        }
    }

    /// <summary>
    /// 상수들을 인덱서로 반환해주는 함수 입니다.
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public BigDecimal this[string key]
    {
        get
        {
            if (values.ContainsKey(key))
                return values[key];
            return null;
        }
    }
}
