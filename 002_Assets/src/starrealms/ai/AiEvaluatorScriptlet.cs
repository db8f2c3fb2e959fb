namespace starrealms.ai
{
    // One term of an evaluator, made by name from the AI XML.
    public abstract class AiEvaluatorScriptlet
    {
        public AiEvaluatorScriptlet()
        {
        }

        public float Evaluate(AiRunContext ctx, GameCard gc)
        {
            var score = RawEvaluate(ctx, gc);
            if (ctx.Script.VerboseDebug)
                ctx.Script.Logger.Log("{0}({1})={2}", GetType().Name, gc == null ? "(null)" : gc.def.name, score);
            return score;
        }

        public abstract float RawEvaluate(AiRunContext ctx, GameCard gc);
    }
}
