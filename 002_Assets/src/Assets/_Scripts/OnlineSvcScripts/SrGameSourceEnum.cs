// how an online game came about: matchmaking or a challenge
public enum SrGameSourceEnum
{
    mm,
    Challenge
}
