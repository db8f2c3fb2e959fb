using System.Collections;

// A screen that fades itself out before the next one shows.
public interface ICustomScreenFade
{
    IEnumerator CustomFadeOut(bool nextIsStandalone);
}
