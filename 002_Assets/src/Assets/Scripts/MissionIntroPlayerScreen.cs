using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// A player's pages of the mission briefing: name, authority and avatar, and a page for each list
// of cards the player starts with.
public class MissionIntroPlayerScreen : MonoBehaviour
{
    public GuiLabel authLabel;
    public GuiLabel playerNameLabel;
    public GuiImage avatarImage;
    public GuiLabel pageNameLabel;
    public GuiLabel cardsLabel;

    private CardPage[] mPages;

    // keeps the pages; each becomes a step of the briefing, shown on its page pagenum
    public void SetPages(CardPage[] pages, List<MissionIntroScene> scenes, int pagenum)
    {
        mPages = pages;
        for (int i = 0; i < pages.Length; ++i)
        {
            scenes.Add(new MissionIntroScene()
            {
                page = pagenum,
                subpage = i
            });
        }
        SelectPage(0);
    }

    public void SelectPage(int idx)
    {
        var page = mPages[idx];
        pageNameLabel.text = page.pageName;
        cardsLabel.text = string.Join("\n", page.cards.Select(c => c.qty + " x " + c.card).ToArray());
    }
}
