/*
 * Shows an in-game log console. When the platform enables it, Start subscribes to Unity log
 * messages and QualeniaLogger entries. Each entry is formatted as a colored rich-text line, added
 * to an unbounded history list, and appended to a Text that is trimmed from the front once it
 * reaches maxLength. The inputKey toggles the canvas, and while the canvas is shown the active
 * QualeniaKeyMap objects are switched off. Submitted text goes to the ConsoleInput components
 * found in the scene, and then the console closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using qualenia.diag;

public class Console : MonoBehaviour
{
	public KeyCode inputKey;
	public GameObject canvasRoot;
	public Text text;
	/// <summary>
	/// Holds every formatted entry and is never trimmed, unlike the on-screen text, so LastNRecords
	/// can reach older lines.
	/// </summary>
	private List<string> _allText;
	public InputField input;
	public ScrollRect scrollRect;
	public Color defaultColor = Color.white;
	public Color errorColor = Color.red;
	public Color warnColor = Color.yellow;
	public int maxLength = 5000;
	public GameObject bugReporterPrefab;
    private List<GameObject> _deactivatedKeyInputs;

	void Start() {
		_allText = new List<string>();
		if (PlatformSpecificObject.IsConsoleEnabled)
		{
			Application.logMessageReceived += logcallback;
			com.belvaro.QualeniaLogger.LogEntryAdded += logcallback;
			com.belvaro.QualeniaLogger.Log("Capturing QualeniaLogger.Log() messages");
		}
		
	}

	void OnDestroy() {
		Application.logMessageReceived -= logcallback;
		com.belvaro.QualeniaLogger.LogEntryAdded -= logcallback;
	}

	public string LastNRecords(int n) {
		// With 10 entries and n = 3 this skips 7 and joins the last three; when n exceeds the
		// count, Math.Max keeps the skip at 0.
		return string.Join(Environment.NewLine, _allText.Skip(Math.Max(0, _allText.Count() - n)).ToArray());
	}

	IEnumerator ScrollToEnd() {
		// Waits one frame before snapping to the bottom; 0 is the bottom of the vertical range.
		yield return 0;
		scrollRect.verticalNormalizedPosition = 0;
	}

	private string ColorToHex(Color32 color) {
		// Gives RRGGBBAA hex, for example opaque red becomes FF0000FF.
		return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2") + color.a.ToString("X2");
	}

	private void logcallback(string msg, string stack, LogType logType) {

		if (text == null) {
			Debug.LogError("Console is not inited");
			return;
		}


		Color color = defaultColor;

		if (logType == LogType.Exception || logType == LogType.Error) {
			color = errorColor;
		}
		if (logType == LogType.Warning) {
			color = warnColor;
		}

		// The stack trace is added only for exceptions, and every entry ends in the "</color>\n"
		// marker that the trimming loop searches for.
		string t = String.Format("<color=#{0}>{1}{2}</color>\n", ColorToHex(color), msg, logType == LogType.Exception ? "\n"+stack : string.Empty);
		string rs = text.text + t;

        _allText.Add(t);
		// Drops whole entries from the front, cutting after the first marker that ends at or after
		// Length - maxLength; 9 is the marker's length. For example, 5100 characters with a
		// maxLength of 5000 starts the search at index 100.
		while (rs.Length >= maxLength) {
			var ix = rs.IndexOf("</color>\n", rs.Length - maxLength);
			if (ix >= 0) {
				rs = rs.Substring(ix + 9);
			}
		}
		text.text = rs;

		if (canvasRoot.activeSelf)
			StartCoroutine(ScrollToEnd());
    }

	public void ToggleConsole() {
		canvasRoot.SetActive(!canvasRoot.activeSelf);
        ToggleKeyInputs(canvasRoot.activeSelf);
		if (canvasRoot.activeSelf) {
			try {
				input.Select();
			}
			catch (Exception) { }
			scrollRect.verticalNormalizedPosition = 0;
			
		}
	}

	/// <summary>
	/// True means the console just opened; only the key maps disabled here are re-enabled later.
	/// </summary>
	void ToggleKeyInputs(bool deactivate) {
		if (deactivate) {
			_deactivatedKeyInputs = new List<GameObject>();
		    QualeniaKeyMap[] qualeniaKeyMaps = FindObjectsOfType<QualeniaKeyMap>();
		    qualeniaKeyMaps.ToList().ForEach(k => {
                if (k.isActiveAndEnabled) {
                    _deactivatedKeyInputs.Add(k.gameObject);
                    k.gameObject.SetActive(false);
                }
            });	
		}
		else if (_deactivatedKeyInputs != null) {
            _deactivatedKeyInputs.ForEach(o => o.SetActive(true));
		}
	}

	public void ShowBugReporter()
	{
		if (bugReporterPrefab != null)
		{

			Instantiate(bugReporterPrefab);
			ToggleConsole();
		}
		else
		{
			com.belvaro.QualeniaLogger.LogWarning("BugReporter is not provided");
		}
    }

	void Update() {
		if (Input.GetKeyDown(inputKey))
			ToggleConsole();
	}
	
	

	public void ConsoleInput(string text) {

		// Ignores blank text, and text whose first character's code equals the numeric value of
		// inputKey.
		if (text.Trim().Length == 0 || text.ToCharArray()[0] == (int) inputKey) {
			return;
		}

		input.text = string.Empty;

		var listeners = FindObjectsOfType<ConsoleInput>();
		foreach (var consoleInput in listeners) {
			consoleInput.OnConsoleInput(text);
		}

		ToggleConsole();
    }
}
