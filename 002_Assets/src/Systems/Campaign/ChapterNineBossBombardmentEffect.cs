/// <summary>
/// Bombardment effect with its own description and log text, labeling it a random effect.
/// </summary>
public class ChapterNineBossBombardmentEffect : BombardmentEffect {
    public override string GetDescription() {
        return "Random Effect: Destroy a base or lose 6 authority.";
    }
    public override string GetLogDescription() {
        return "Random Effect:";
    }
}
