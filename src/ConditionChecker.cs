/*
 * Checks named condition states against the part-timer data returned by
 * GameManager.instance.userData.GetAllPartTimerDatas(). Awake registers one executor per state
 * name, and run picks an executor by StateConceptData.state and hands it that state's argument
 * dictionary. Each executor reads the part-timer data, keeps only entries that match the optional
 * "name" and "level" arguments through the shared compare helper, and returns a bool. Awake must
 * run before run, because the registry is created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConditionChecker : GenericSingleton<ConditionChecker>
{
    /// <summary>
    /// Keys must match StateConceptData.state exactly, because the dictionary uses the default
    /// case-sensitive string comparer.
    /// </summary>
    private Dictionary<string, ConditionExecutor>  executors { get; set; }

    public override void Awake()
    {
        base.Awake();
        // Dictionary.Add throws on a duplicate key, so each state name can be registered only
        // once.
        executors = new Dictionary<string, ConditionExecutor>();
        executors.Add("Exist", new ExistConditionExecutor());
        executors.Add("Duplicated", new DuplicatedConditionExecutor());
    }

    /// <summary>
    /// Any state name other than the registered "Exist" and "Duplicated" throws
    /// KeyNotFoundException instead of returning false.
    /// </summary>
    public bool run(ConditionConceptData.StateConceptData state)
    {
        if (executors.ContainsKey(state.state) == false)
            throw new System.Collections.Generic.KeyNotFoundException("There is no state in the condition list with that key [" + state.state + "]");
                
        return executors[state.state].run(state.arguments);
    }
}

abstract class ConditionExecutor
{
    public abstract bool    run(Dictionary<string, ConditionConceptData.ArgumentConceptData>   arguments);

    /// <summary>
    /// value1 is the data value and value2 is the argument value, so the result reads as "data op
    /// argument". For example, level 5 against 3 with GreaterOrEqual gives CompareTo &gt; 0, which
    /// returns true.
    /// </summary>
    protected bool compare<T>(T value1, T value2, Comparison comparison) where T : System.IComparable<T>
    {
        switch(comparison)
        {
            case Comparison.GreaterOrEqual  : return value1.CompareTo(value2) >= 0;
            case Comparison.LessOrEqual     : return value1.CompareTo(value2) <= 0;
            case Comparison.NotEqual        : return value1.CompareTo(value2) != 0;
            case Comparison.Greater         : return value1.CompareTo(value2) > 0;
            case Comparison.Less            : return value1.CompareTo(value2) < 0; 
            case Comparison.Equal           : return value1.CompareTo(value2) == 0; 
            default                         : throw new System.NotImplementedException("Invalid comparison operator: " + comparison);
        }
    }
}

class ExistConditionExecutor : ConditionExecutor
{
    /// <summary>
    /// Returns true as soon as one entry passes every argument that is present. With no name or
    /// level argument, the first entry matches. An empty collection returns false, and argument
    /// keys other than "name" and "level" are ignored.
    /// </summary>
    public override bool    run(Dictionary<string, ConditionConceptData.ArgumentConceptData> arguments)
    {
        var datas = GameManager.instance.userData.GetAllPartTimerDatas();
        if (datas == null)
            return false;

        // 이 조건식에서는 다음과 같은 인자만 사용 가능합니다.
        // 이름 : 알바생의 이름
        // 레벨 : 해당 알바생의 레벨
        
        foreach(var data in datas)
        {
            if (arguments.ContainsKey("name"))
            {
                var arg = arguments["name"];
                string name = arg.value;
                if (compare(data.Value.concept.englishName_, name, arg.comparison) == false)
                    continue;
            }
				
            if (arguments.ContainsKey("level"))
            {
                var arg = arguments["level"];
                // int.Parse runs for each entry and throws FormatException when the value is not
                // an integer.
                int level = int.Parse(arg.value);
                if (compare(data.Value.level, level, arg.comparison) == false)
                    continue;
            }
				
            // 위에서 판단 조건을 만족하지 못했다면 지나가는 문구가 나왔을 것입니다.
            return true;
        }

        return false;
    }
}

class DuplicatedConditionExecutor : ConditionExecutor
{
    /// <summary>
    /// Filters all part-timers by name and level, then measures the largest group of entries that
    /// share a concept number.
    /// </summary>
    public override bool    run(Dictionary<string, ConditionConceptData.ArgumentConceptData> arguments)
    {
        var datas = GameManager.instance.userData.GetAllPartTimerDatas();
        if (datas == null)
            return false;
        var result = datas.Select(partTimer => partTimer.Value).ToList();

        // 이 조건식에서는 다음과 같은 인자만 사용 가능합니다.
        // 이름 : 알바생의 이름
        // 레벨 : 해당 알바생의 레벨
        // 개수 : 동일한 이름, 레벨을 가진 알바생의 수량
                
        if (arguments.ContainsKey("name"))
        {
            var argument = arguments["name"];
            var name = argument.value;
            result = result.Where(partTimer => compare(partTimer.concept.englishName_, name, argument.comparison)).ToList();
        }
			
        if (arguments.ContainsKey("level"))
        {
            var argument = arguments["level"];
            var level = int.Parse(argument.value);
            result = result.Where(partTimer => compare(partTimer.level, level, argument.comparison)).ToList();
        }

        // Returning here also keeps Max below from running on an empty sequence, which would
        // throw.
        if (result.Count == 0)
            return false;

        // Groups by concept number_ and counts each group. For example, three entries with number
        // 4 and one with number 7 give counts 3 and 1.
        var duplicates = result.GroupBy(partTimer => partTimer.concept.number_, partTimer => partTimer)
            .Select(g => new { g, count = g.Count() })
            .Select(a => new { concept = a.g.First().concept, count = a.count });

        var conceptMaxCount = duplicates.Max(duplicate => duplicate.count);
        
        // With a count argument, the largest group size is compared to it. For example, a max of 3
        // against "2" with GreaterOrEqual returns true.
        if (arguments.ContainsKey("count"))
        {
            var argument = arguments["count"];
            var count = int.Parse(argument.value);
            return compare(conceptMaxCount, count, argument.comparison);
        }
        
        // Without a count argument, the condition holds when at least two filtered entries share a
        // concept number.
        return conceptMaxCount >= 2;
    }
}
