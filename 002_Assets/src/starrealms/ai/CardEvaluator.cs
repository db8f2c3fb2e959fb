using System.Collections.Generic;

namespace starrealms.ai
{
    // An evaluator per card name; a card it does not name scores nothing.
    public class CardEvaluator
    {
        public Dictionary<string, AiEvaluator> cards = new Dictionary<string, AiEvaluator>();

        public float Evaluate(AiRunContext ctx, GameCard gc)
        {
            AiEvaluator eval;
            if (gc == null || !cards.TryGetValue(gc.def.name, out eval))
                return 0f;
            return eval.Evaluate(ctx, gc);
        }
    }
}
