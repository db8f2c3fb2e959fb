using Qualenia.Xml;

namespace starrealms.ai
{
    // Scores the choice at an index, or the choices holding an ability.
    public class ChoiceEvaluatorItem
    {
        [FromXml]
        public int Index = -1;
        [FromXml]
        public CardAbilityString Ability;
        public AiEvaluator Evaluator;

        public bool AppliesTo(CardAbility ab, int idx)
        {
            return (Index < 0 || Index == idx) && (Ability == null || Ability.HasAbility(ab));
        }
    }
}
