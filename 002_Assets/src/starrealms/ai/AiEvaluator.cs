using System.Collections.Generic;
using System.Linq;

namespace starrealms.ai
{
    // Scores cards: the sum of its scriptlets, or a card-by-card table. A card that scores nothing is not picked.
    public class AiEvaluator
    {
        // picks at random among the cards it is given
        public static readonly AiEvaluator RANDOM_EVALUATOR = new AiEvaluator { mRandom = true };

        public List<AiEvaluatorScriptlet> Evaluators = new List<AiEvaluatorScriptlet>();
        CardEvaluator mCardEvaluator;
        bool mRandom;

        public AiEvaluator()
        {
        }

        public AiEvaluator(CardEvaluator cardEvaluator)
        {
            mCardEvaluator = cardEvaluator;
        }

        // gc may be null: the evaluator then scores the situation, not a card
        public float Evaluate(AiRunContext ctx, GameCard gc)
        {
            if (mRandom)
            {
                return 1f + ctx.Random.Rangef();
            }
            if (mCardEvaluator != null)
            {
                return mCardEvaluator.Evaluate(ctx, gc);
            }
            return Evaluators.Sum(e => e.Evaluate(ctx, gc));
        }

        // the best scoring card, or null when none scores above zero
        public GameCard Evaluate(AiRunContext ctx, List<GameCard> cards)
        {
            GameCard best = null;
            float bestScore = 0f;
            foreach (var gc in cards)
            {
                var score = Evaluate(ctx, gc);
                if (score > bestScore)
                {
                    best = gc;
                    bestScore = score;
                }
            }
            return best;
        }
    }
}
