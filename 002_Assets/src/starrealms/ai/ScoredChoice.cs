namespace starrealms.ai
{
    // a choice, its index and its score
    public class ScoredChoice<A, B, C>
    {
        public A choice;
        public B idx;
        public C points;

        public ScoredChoice(A choice, B idx, C points)
        {
            this.choice = choice;
            this.idx = idx;
            this.points = points;
        }
    }
}
