/*
 * Shows a three-star achievement panel over a backdrop and calls a stored callback when it is
 * dismissed or after a delay. Show turns each star slot on or off from the AchievementData checks.
 * When animating, it fades the slots in one after another with a DOTween sequence and plays a
 * sound for each earned star. ShowBackdropInvisible shows only a transparent backdrop and may
 * schedule the callback through a cancellable coroutine. Done hides everything, cancels that
 * routine and invokes onOk.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class AchievementPanel : MonoBehaviour {
	public System.Action onOk;

	public GameObject panel;
    public GameObject[] nostars;
    public GameObject[] stars;
    public Text[] text;
    public AudioSource[] sounds;
	public float animTime = 1;

	public bool IsShowing { get { return panel.activeSelf; } }

	CancellableCoroutine okRoutine;
	float okWaitTime;
	public Color backdropColor;
	public Image backdrop;

	public void ShowBackdropInvisible( System.Action ok, float waitTime = 0f ) {
		this.backdrop.gameObject.SetActive( true );
		backdrop.color = new Color( 0, 0, 0, 0 );
		onOk = ok;

		if (waitTime > 0) {
			this.okWaitTime = waitTime;
			this.okRoutine = CancellableCoroutine.Start (this.okRoutine, this, DoOkAfterWait);
		}
	}

	IEnumerator DoOkAfterWait(CancellableCoroutine r) {
		yield return new WaitForSeconds( okWaitTime );
		// Done cancels the routine, so a dismissal before the wait ends stops onOk from being
		// called a second time.
		if( !r.IsCancelled ) {
			onOk();
		}
	}

	public void Show( int achievestars, bool animate, System.Action ok ) {
		this.backdrop.gameObject.SetActive( true );
		this.backdrop.color = backdropColor;
		panel.SetActive( true );

		onOk = ok;
		var sequence = DOTween.Sequence();
		// With zero stars, no tweens run and every slot is drawn at full white at once.
		if (achievestars == 0)
			animate = false;
		
		for (int i = 0; i < 3; ++i) {
			bool ison = false;
			switch (i) {
			case 0:
				ison = AchievementData.star1 (achievestars);
				break;
			case 1:
				ison = AchievementData.star2 (achievestars);
				break;
			case 2:
				ison = AchievementData.star3 (achievestars);
				break;
			}
			nostars [i].SetActive (!ison);
			stars [i].SetActive (ison);
			text[i].text = Achievements.Instance.achievementDatas[i].exp;

			// Animated slots start fully transparent so the tweens below can fade them in.
			Color c = animate? Color.clear:Color.white;
			nostars [i].GetComponent<RawImage> ().color = c;
			stars [i].GetComponent<RawImage> ().color = c;
			text[i].color = c;

			if (animate) {
				var starSequence = DOTween.Sequence();
				starSequence.Insert (0f, stars [i].GetComponent<RawImage> ().DOColor (Color.white, animTime));
				starSequence.Insert (0f, nostars [i].GetComponent<RawImage> ().DOColor (Color.white, animTime));
				// Unearned labels fade only to gray, which keeps them visually dimmer than earned
				// ones.
				starSequence.Insert (0f, text [i].DOColor (ison?Color.white:Color.gray, animTime));
				// Append places each star's group after the previous one, so stars appear in turn:
				// 1s, 2s, 3s with animTime 1.
				sequence.Append (starSequence);

				if (ison) {
					// The loop index is copied so each callback plays its own star's sound rather
					// than the final value of i.
					int soundidx = i;
					sequence.AppendCallback (() => {
						if (sounds[soundidx] != null)
							sounds[soundidx].Play ();
					});
				}
			}
		}
		sequence.Play ();
	}

	public void Done() {
		panel.SetActive( false );
		backdrop.gameObject.SetActive( false );

		if( okRoutine != null ) {
			okRoutine.Cancel();
		}

		// Requires onOk to have been set by Show or ShowBackdropInvisible.
		onOk();

	}

}
