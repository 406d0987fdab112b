/// <summary>
/// CSV 한 줄의 값과 그 열 번호 묶음
/// </summary>
public class jd<TValue, TIndex>
{
    public TValue value;
    public TIndex index;

    public jd(TValue value, TIndex index)
    {
        this.value = value;
        this.index = index;
    }
}
