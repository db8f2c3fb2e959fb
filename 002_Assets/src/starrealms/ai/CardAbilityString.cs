using System.Linq;

namespace starrealms.ai
{
    // A list of ability class names, comma separated, as the AI XML writes them.
    public class CardAbilityString
    {
        string[] mNames;

        public static CardAbilityString Parse(string s)
        {
            return new CardAbilityString { mNames = s.Split(',').Select(n => n.Trim()).ToArray() };
        }

        public bool AppliesTo(CardAbility ab)
        {
            return mNames.Contains(ab.GetType().Name);
        }

        // the ability, or one nested in it, is named
        public bool HasAbility(CardAbility ab)
        {
            return ab.IterateAbilities().Any(AppliesTo);
        }
    }
}
