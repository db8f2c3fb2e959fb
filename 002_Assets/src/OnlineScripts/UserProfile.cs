/*
 * Builds a player record from a server JSON object, reading each stat by its JSON key (rankstars,
 * ranktotalstars and so on) and using 0 when a key is missing or null.
 */
using Newtonsoft.Json.Linq;

// The player's record as the server keeps it: level, stars, games won and played.
public class UserProfile
{
    public string avatar;
    public int level;
    public int currentStars;
    public int totalStars;
    public int arenaTrophyStars;
    public int wins;
    public int totalGames;
    public float winPercentage;

    public UserProfile(JToken json)
    {
        // A null token leaves every field at its default: a null avatar and all numbers 0.
        if (json == null)
        {
            return;
        }
        avatar = json.Value<string>("avatar");
        level = json.Value<int?>("level") ?? 0;
        currentStars = json.Value<int?>("rankstars") ?? 0;
        totalStars = json.Value<int?>("ranktotalstars") ?? 0;
        arenaTrophyStars = json.Value<int?>("arenatrophystars") ?? 0;
        wins = json.Value<int?>("wins") ?? 0;
        totalGames = json.Value<int?>("totalgames") ?? 0;
        winPercentage = json.Value<float?>("winpercentage") ?? 0;
    }
}
