using UnityEngine;

// The vault that opens on the arena's rewards: Setup gives it the rewards before its screen is shown.
public class VaultAnimController : MonoBehaviour
{
    public static string Rewards;

    public static void Setup(string rewards)
    {
        Rewards = rewards;
    }
}
