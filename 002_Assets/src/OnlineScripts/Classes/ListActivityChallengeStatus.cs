public enum ListActivityChallengeStatus
{
    pending,
    cancelled,
    expired
}
