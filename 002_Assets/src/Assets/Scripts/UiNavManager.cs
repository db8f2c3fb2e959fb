using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// The stack of a menu scene's screens: one shows at a time. A name that is a scene ("gameboard2")
// loads that scene. A screen comes up as the scene holds it, as its prefab would: one that showed before
// is made anew, so it starts again.
public class UiNavManager : MonoBehaviour
{
    readonly Stack<UiScreen> mStack = new Stack<UiScreen>();
    UiScreen mBase;
    bool mLocked;
    readonly Dictionary<string, GameObject> mTemplates = new Dictionary<string, GameObject>();

    // the main menu under the stack counts too: a login pops all but it ("pall:")
    public int ScreensInStack
    {
        get { return mStack.Count + 1; }
    }

    public bool IsLocked()
    {
        return mLocked;
    }

    UiScreen Current
    {
        get
        {
            if (mStack.Count > 0)
                return mStack.Peek();
            return mBase ?? (mBase = FindObjectOfType<UiScreen>());
        }
    }

    UiScreen Find(string screenName)
    {
        return Resources.FindObjectsOfTypeAll<UiScreen>().FirstOrDefault(s => s.name == screenName && !mTemplates.ContainsValue(s.gameObject));
    }

    // the screen as the scene first held it: the first time the screen itself, of which a copy is kept
    UiScreen Fresh(UiScreen screen)
    {
        GameObject template;
        if (!mTemplates.TryGetValue(screen.name, out template))
        {
            template = (GameObject)Instantiate(screen.gameObject, screen.transform.parent);
            template.name = screen.name;
            mTemplates[screen.name] = template;
            return screen;
        }
        var copy = (GameObject)Instantiate(template, screen.transform.parent);
        copy.name = screen.name;
        Destroy(screen.gameObject);
        return copy.GetComponent<UiScreen>();
    }

    public void PushScreen(string screenName)
    {
        StartCoroutine(Switch(0, screenName));
    }

    public void PopScreen(int count = 1)
    {
        StartCoroutine(Switch(count, null));
    }

    public void PopAndPushScreen(string screenName, Hashtable args, int count = 1)
    {
        StartCoroutine(Switch(count, screenName));
    }

    IEnumerator Switch(int pop, string push)
    {
        while (mLocked)
            yield return null;
        mLocked = true;
        var current = Current;
        var isScene = push != null && Application.CanStreamedLevelBeLoaded(push);
        var fade = current == null ? null : current.GetComponent<ICustomScreenFade>();
        if (fade != null)
            yield return fade.CustomFadeOut(isScene);
        mLocked = false;
        if (isScene)
        {
            SceneManager.LoadScene(push);
            yield break;
        }
        var next = push == null ? null : Find(push);
        if (push != null && next == null)
        {
            Debug.LogError("No screen named " + push);
            yield break;
        }
        if (current != null)
            current.gameObject.SetActive(false);
        for (int i = 0; i < pop && mStack.Count > 0; i++)
            mStack.Pop();
        if (next != null)
            mStack.Push(Fresh(next));
        else if (mStack.Count > 0)
            mStack.Push(Fresh(mStack.Pop()));
        Current.gameObject.SetActive(true);
    }
}
