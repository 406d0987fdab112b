/*
 * Computes damage from two heroes: Calc unpacks them into four numbers, and the private DoCalc
 * evaluates the inspector formula on those.
 */
using System;

[Serializable]
public class DamageCalculator : InspectorMathExpressions.MathExpressionSerialized<DamageCalculator>
{
    public float Calc(Hero myHero, Hero enemyHero)
    {
        // Only the attacker's attack and the defender's block are passed, in the order of DoCalc's
        // parameters.
        return DoCalc(myHero.level, enemyHero.level, myHero.attack, enemyHero.block);
    }

    [InspectorMathExpressions.MathExpressionEvaluator]
    private float DoCalc(int myHeroLevel, int enemyHeroLevel, float myAttack, float enemyBlock)
    {
        var result = EvaluateMathExpression(myHeroLevel, enemyHeroLevel, myAttack, enemyBlock);
        return (float)result;
    }
}
