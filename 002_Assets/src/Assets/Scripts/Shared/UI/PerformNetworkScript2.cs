/*
 * A waiting screen like PerformNetworkScript, but its Action callbacks do their own navigation.
 * Init stores the request and callback in static fields before the screen loads. A WwwRun request
 * runs once through DoCall from Start, while a WWW request is picked up by Update and watched by
 * DoWww under a timeout. After a request finishes, its static fields are cleared so the next Init
 * starts fresh, and errors appear in textLabel with the cancel button enabled.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class PerformNetworkScript2 : StartMenuScreen
{


    public static string Header;
    public static string Text;
    public static WWW Www;
    public static Action<PerformNetworkScript2, string> onCompletion;
    /// <summary>
    /// Used only by the WWW path; that overload defaults to 10 seconds.
    /// </summary>
    public static float timeoutSeconds;
    public GuiLabel headerLabel;
    public GuiLabel textLabel;
    public GuiButton cancelBtn;

    public static WwwRun WwwRun;
    public static WwwCall WwwCall;
    public static Action<PerformNetworkScript2, JObject> onCompletionJson;

    public static void Init(string header, string txt, WWW w, Action<PerformNetworkScript2, string> onComplete, float timeout = 10f)
    {
        Header = header;
        Text = txt;
        Www = w;
        onCompletion = onComplete;
        timeoutSeconds = timeout;

        // Each overload nulls the other path's fields so that Start and Update act only on the
        // chosen one.
        WwwRun = null;
        WwwCall = null;
        onCompletionJson = null;
    }

    public static void Init(string header, string txt, WwwRun w, WwwCall call, Action<PerformNetworkScript2, JObject> onComplete)
    {
        Header = header;
        Text = txt;
        WwwRun = w;
        WwwCall = call;

        onCompletionJson = onComplete;

        Www = null;
        onCompletion = null;
        timeoutSeconds = 0;
    }

    void Start()
    {
        base.Start();
        headerLabel.text = Header;
        textLabel.text = Text;
        cancelBtn.enabled = false;
        if (WwwRun != null)
        {
            StartCoroutine(DoCall());
        }
    }

    IEnumerator DoCall()
    {
        yield return WwwCall.RunWww(WwwRun);

        string error = "Error: ";
        if (WwwRun.IsGood)
        {
            JObject wtext = JsonConvert.DeserializeObject<JObject>(WwwRun.Text);
            if (wtext["result"] != null)
            {
                if (wtext["result"].ToString().ToLower() == "ok")
                {
                    try
                    {
                        // The callback gets the whole reply and navigates itself; this screen does
                        // not move on its own.
                        onCompletionJson(this, wtext);
                    }
                    catch (Exception e)
                    {
                        error = e.Message;
                        QualeniaLogger.LogException(e);
                        textLabel.text = error;
                        cancelBtn.enabled = true;
                    }
                }


                // An err reply shows "Error: " followed by the server's message.
                if (wtext["result"].ToString().ToLower() == "err")
                {

                    error += wtext["message"].ToString();
                    textLabel.text = error;
                    cancelBtn.enabled = true;
                }
            }
        }
        else
        {
            textLabel.text = error + WwwRun.TextOrError;
            cancelBtn.enabled = true;
        }

        WwwRun = null;
        WwwCall = null;
        onCompletionJson = null;
    }

    void Update()
    {
        base.Update();
        if ((Www == null) || (FindObjectOfType(typeof(GuiElementFader)) != null))
        {
            return;
        }

        // The wwwRoutine check starts DoWww once per request, and DoWww clears it when done.
        if (wwwRoutine == null && Www != null)
            wwwRoutine = StartCoroutine(DoWww());

    }

    Coroutine wwwRoutine = null;
    IEnumerator DoWww()
    {
        float waitTime = 0;

        // Frame times are summed until the limit, e.g. 10 seconds at 60 fps is about 600 frames. A
        // limit of 0 skips the loop, so a request not yet done times out at once.
        while (waitTime < timeoutSeconds && !Www.isDone)
        {
            yield return null;
            waitTime += Time.deltaTime;
        }

        if (Www.isDone)
        {
            //check Fails
            string errorMessage = Www.error;

            // A failed request whose body starts with "EX " shows the server's text instead of the
            // transport error.
            if ((errorMessage != null) && (Www.text != null) && Www.text.StartsWith("EX "))
            {
                errorMessage = Www.text.Substring(3).Trim();
            }
            else
            {
                if (errorMessage == null)
                {

                    //Call completion Handler 
                    try
                    {
                        onCompletion(this, Www.text);

                    }
                    catch (Exception e)
                    {
                        errorMessage = e.Message;
                        QualeniaLogger.LogException(e);
                    }
                }
            }
            // On success the label is emptied; the callback may already have navigated away.
            textLabel.text = errorMessage == null ? string.Empty : errorMessage;
            cancelBtn.enabled = true;
        }
        else
        {
            // On timeout the request is disposed and "Timed Out" is shown.
            Www.Dispose();
            textLabel.text = "Timed Out";
            cancelBtn.enabled = true;
        }

        // Reset so Update does not start the routine again and the next Init begins fresh.
        Www = null;
        onCompletion = null;
        wwwRoutine = null;
        timeoutSeconds = 0;
    }

    public void GoBack()
    {
        // Only a request still in progress is disposed before leaving.
        if (Www != null)
        {
            if (!Www.isDone)
            {
                Www.Dispose();
            }
        }
        base.GoBack();
    }
}
