/*
 * Sets or fades a CanvasGroup's alpha. FadeToWhite restarts the fade through CancellableCoroutine,
 * so a second call cancels the first rather than running two fades at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CanvasGroupFadeScript : MonoBehaviour {
    public CanvasGroup target;
    public float fadeTime = 0.5f;

    CancellableCoroutine mFader;

    public void SetClear() {
        target.alpha = 0.0f;
    }

    public void SetWhite() {
        target.alpha = 1.0f;
    }

    public void FadeToWhite() {
        mFader = CancellableCoroutine.Start(mFader, this, FadeToWhiteCoroutine);
    }

    public IEnumerator FadeToWhiteCoroutine(CancellableCoroutine r) {
        float startTime = Time.time;
        float startAlpha = target.alpha;
        while (true) {
            // Progress from 0 to 1 over fadeTime seconds, e.g. fadeTime 0.5 with 0.25 s elapsed
            // gives t 0.5, alpha halfway from its start value to 1.
            float t = (Time.time - startTime) / fadeTime;
            if (t >= 1.0f) {
                target.alpha = 1.0f;
                yield break;
            }
            target.alpha = Mathf.Lerp(startAlpha, 1.0f, t);
            yield return 0;
            if (r.IsCancelled) {
                yield break;
            }
        }
    }
}
