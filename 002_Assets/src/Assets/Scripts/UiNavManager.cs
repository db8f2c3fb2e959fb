using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// The stack of a menu scene's screens: one shows at a time. A name that is a scene ("gameboard2")
// loads that scene.
public class UiNavManager : MonoBehaviour
{
    readonly Stack<UiScreen> mStack = new Stack<UiScreen>();
    UiScreen mBase;
    bool mLocked;

    public int ScreensInStack
    {
        get { return mStack.Count; }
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

    // a pushed screen is a fresh copy of the scene's screen of that name, gone when popped
    UiScreen Open(string screenName)
    {
        var template = Resources.FindObjectsOfTypeAll<UiScreen>().FirstOrDefault(s => s.name == screenName && !s.gameObject.activeSelf && !mStack.Contains(s));
        if (template == null)
            return null;
        var copy = (GameObject)Instantiate(template.gameObject, template.transform.parent);
        copy.name = screenName;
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
        var next = push == null ? null : Open(push);
        if (push != null && next == null)
        {
            Debug.LogError("No screen named " + push);
            yield break;
        }
        if (current != null)
            current.gameObject.SetActive(false);
        for (int i = 0; i < pop && mStack.Count > 0; i++)
            Destroy(mStack.Pop().gameObject);
        if (next != null)
            mStack.Push(next);
        Current.gameObject.SetActive(true);
    }
}
