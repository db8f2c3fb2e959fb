/*
 * Plays battle animations. ShowText loads a string and target into the shared text sequence and
 * queues the result on the animation controller. AnimateNewValue instantiates a prefab chosen by
 * PlayerVar, sets its text and starts a floating-text animation toward a target. Prefabs come from
 * scanning the inspector-set prefabs table in order.
 */
using System;
using UnityEngine;
using qualenia;

/// <summary>
/// Serializable so the prefabs table can be edited in the inspector, with each entry pairing a
/// PlayerVar with its prefab.
/// </summary>
[Serializable]
public struct PrefabTypes
{
    public GameObject prefab;
    public PlayerVar valueType;
}


public class SrAnimator : MonoBehaviour
{
	public CardTextAnimator textAnimator;
	public GameObject textPrefab;

    public QualeniaSeqAnim winAnim;
	public QualeniaSeqAnim lossAnim;
    public QualeniaSeqAnim missionWinAnim;
    public QualeniaSeqAnim missionLossAnim;
    public QualeniaSeqAnim eventAnim;
    public QualeniaSeqAnim attackBaseAnim;
    public QualeniaSeqAnim scrapAnim;
    public QualeniaSeqAnim smallHitOppAvatarAnim;
    public QualeniaSeqAnim largeHitOppAvatarAnim;
    public QualeniaSeqAnim finisherOppAvatarAnim;
    public QualeniaSeqAnim smallHitSelfAvatarAnim;
    public QualeniaSeqAnim largeHitSelfAvatarAnim;
    public QualeniaSeqAnim finisherSelfAvatarAnim;
    public QualeniaSeqAnim yourTurnAnim;
    public QualeniaSeqAnim oppTurnAnim;
    public QualeniaSeqAnim textAnim;
    public QualeniaSeqAnim msgboxAnim;
    public QualeniaSeqAnim missionIntroAnim;
    public PrefabTypes[] prefabs;
    public int finisherThreshhold = 20;

    public QualeniaAnimController animController;
	
	public void ShowText(GameObject target, string text)
	{
        // Parameters are set on the shared textAnim right before CreateAnim builds the animation
        // that is queued.
        textAnim.SetStringValueParameter(text);
        textAnim.SetTargetParameter(target);

        animController.Add(textAnim.CreateAnim());
	}

    /// <summary>
    /// Returns null when no prefab matches; a matching prefab needs CardTextAnimation on its root
    /// and a TextMeshProUGUI among its children.
    /// </summary>
    public IQualeniaAnim AnimateNewValue(GameObject target, string text, PlayerVar valueType)
    {
        GameObject prefab = GetPrefab(valueType);
        if (prefab == null)
        {
            // A missing prefab is logged twice, once by GetPrefab and once here.
            QualeniaLogger.LogError("[SrAnimator] [AnimateNewValue] no GameObject found by PlayerVar '" + valueType + "'");
            return null;
        }
        // The copy is created without a parent.
        GameObject go = Instantiate(prefab);
        CardTextAnimation cta = go.GetComponent<CardTextAnimation>();
        var tmpText = cta.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        tmpText.text = text;

        return textAnimator.StartAnim(target, cta);
    }

    /// <summary>
    /// The first matching entry wins, so later entries with the same type are ignored.
    /// </summary>
    private GameObject GetPrefab(PlayerVar valueType)
    {
        foreach (PrefabTypes item in prefabs)
        {
            if (item.valueType == valueType)
            {
                return item.prefab;
            }
        }
        QualeniaLogger.LogError("[SrAnimator] [GetPrefab] no prefab for '" + valueType + "'");
        return null;
    }
}
