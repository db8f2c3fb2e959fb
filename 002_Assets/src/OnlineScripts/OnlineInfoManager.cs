using UnityEngine;

// The player's online account and what comes with it.
public class OnlineInfoManager : MonoBehaviour
{
    static OnlineInfoManager sInstance;

    public static OnlineInfoManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                var go = new GameObject("OnlineInfoManager");
                DontDestroyOnLoad(go);
                sInstance = go.AddComponent<OnlineInfoManager>();
            }
            return sInstance;
        }
    }

    // the server awards the avatars the player's record has earned: none without an account
    public void AwardAvatars()
    {
    }

    // the cosmetics the player owns: none without an account
    public SpecialEffect[] GetCosmetics()
    {
        return new SpecialEffect[0];
    }
}
