/*
 * Fills a mission button's star images from one value s. Stars 0, 1 and 2 use the sprite chosen by
 * AchievementData.star1, star2 and star3 for s, and any further star images always get the
 * disabled sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionButtonScript : MonoBehaviour 
{
    public Image icon;
    public Image[] stars;
    public Sprite activeStar;
    public Sprite disabledStar;

    public void SetStars(int s)
    {
        for(int i = 0; i < stars.Length; i++)
        {
            // The index selects which AchievementData test applies. For example, with four images,
            // stars[3] falls to default and is always disabled.
            switch(i)
            {
                case 0: 
                    if (AchievementData.star1(s))
                    {
                        stars[i].sprite = activeStar;
                    }
                    else
                    {
                        stars[i].sprite = disabledStar;
                    }
                    break;
                case 1: 
                    if (AchievementData.star2(s))
                    {
                        stars[i].sprite = activeStar;
                    }
                    else
                    {
                        stars[i].sprite = disabledStar;
                    }
                    break;
                case 2: 
                    if (AchievementData.star3(s))
                    {
                        stars[i].sprite = activeStar;
                    }
                    else
                    {
                        stars[i].sprite = disabledStar;
                    }
                    break;
                default:
                    stars[i].sprite = disabledStar;
                    break;
            }
        }
    }
}
