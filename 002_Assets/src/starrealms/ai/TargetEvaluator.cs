using Qualenia.Xml;

namespace starrealms.ai
{
    public class TargetEvaluator
    {
        [FromXml]
        public CardAbilityString appliesTo;     // Specifies what the evaluator should be run for
        /// <summary>
        /// Unlike appliesTo, this field carries no FromXml attribute.
        /// </summary>
        public AiEvaluator Evaluator;
    }
}
