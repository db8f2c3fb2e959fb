/*
 * A waiting screen that runs one network request set up beforehand through static fields, then
 * navigates by the string a completion handler returns. Callers choose an Init overload and then
 * load this screen. A WwwRun request runs once in the DoCall coroutine started from Start, while a
 * WWW request is polled each frame in Update. Both paths expect a JSON reply whose result is ok,
 * and they read the handler's return value as a navigation command. Errors are shown in textLabel
 * and the cancel button is enabled. Because the state is static, only one request can be set up at
 * a time.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class PerformNetworkScript : StartMenuScreen
{


    public static string BackMenuStatic;
    public static string Header;
    public static string Text;
    public static WWW Www;
    public GuiLabel headerLabel;
    public GuiLabel textLabel;
    public GuiButton cancelBtn;

    public static WwwRun WwwRun;
    public static WwwCall WwwCall;

    //new inits
    public static NetworkCompletionHandler CompletionHandler;
    public static NetworkJsonCompletionHandler JsonCompletionHandler;
    public static bool mStandardHandler = false;
    public static bool mErrorMessageOnly = false;
    /// <summary>
    /// As a handler result this pops one screen, through the "b:" plus one digit rule.
    /// </summary>
    public const string NETWORK_SUCCESS = "b:1";

    /// <summary>
    /// Clears WwwRun so Start does not launch DoCall, and Update polls Www instead. The string
    /// handler is the fallback used when the reply is not JSON with result ok.
    /// </summary>
    public static void Init(string header, string txt, WWW w, NetworkCompletionHandler h, bool standardHandling = false)
    {
        Header = header;
        Text = txt;
        Www = w;
        WwwRun = null;
        CompletionHandler = h;
        JsonCompletionHandler = null;
        mStandardHandler = standardHandling;
    }

    /// <summary>
    /// Clears Www so that Update's polling stays idle and only DoCall handles this request.
    /// </summary>
    public static void Init(string header, string txt, WwwRun w, WwwCall call, NetworkJsonCompletionHandler h, bool standardHandling = false, bool errorMessageOnly = false, bool doCacheMiss = false)
    {
        Header = header;
        Text = txt;
        WwwRun = w;
        Www = null;
        WwwCall = call;
        JsonCompletionHandler = h;
        mStandardHandler = standardHandling;
        mErrorMessageOnly = errorMessageOnly;
    }

    void Start()
    {
        base.Start();
        headerLabel.text = Header;
        textLabel.text = Text;
        // The button stays disabled until the request ends in an error or a message.
        cancelBtn.enabled = false;
        if (WwwRun != null)
        {
            StartCoroutine(DoCall());
        }
    }

    IEnumerator DoCall()
    {
        yield return WwwCall.RunWww(WwwRun);

        // With mErrorMessageOnly the server's message is shown without the "Error: " prefix.
        string errorMessage = mErrorMessageOnly ? string.Empty : "Error: ";
        if (WwwRun.IsGood)
        {
            JObject wtext = JsonConvert.DeserializeObject<JObject>(WwwRun.Text);
            if (wtext["result"] != null)
            {
                if (wtext["result"].ToString().ToLower() == "ok")
                {
                    try
                    {
                        string newGui = null;

                        newGui = JsonCompletionHandler(this, wtext);

                        // "b:" on its own pops just this screen.
                        if (newGui == "b:")
                        {
                            Pop();
                        }
                        else if (newGui.StartsWith("b:") && newGui.Length == 3)
                        {
                            int x = Convert.ToInt32(newGui.Substring(2));
                            Bridge.navManager.PopScreen(x);
                        }
                        else if (newGui.StartsWith("m:"))     //stays on same menu
                        {
                            // "m:" keeps this screen and shows the rest as a message with an OK
                            // button, e.g. "m:Saved" shows "Saved".
                            cancelBtn.text = "OK";
                            errorMessage = newGui.Substring(2);
                            textLabel.text = errorMessage;
                            cancelBtn.enabled = true;
                        }
                        else if (newGui.StartsWith("p:"))     //pop and push, leaving remaining hashtable
                        {
                            // "p:Name" replaces screens with Name using a count of 2 and an empty
                            // hashtable.
                            Bridge.navManager.PopAndPushScreen(newGui.Substring(2), new Hashtable(), 2);
                        }
                        else
                        {
                            // Any other string is treated as the name of the screen to show next.
                            PopAndPush(newGui);
                        }
                    }
                    catch (Exception e)
                    {
                        errorMessage = e.Message;
                        QualeniaLogger.LogException(e);
                        textLabel.text = errorMessage;
                        cancelBtn.enabled = true;
                    }
                }


                // An err reply shows the server's message after the prefix, e.g. "Error: "
                // followed by the message text.
                if (wtext["result"].ToString().ToLower() == "err")
                {

                    errorMessage += wtext["message"].ToString();
                    textLabel.text = errorMessage;
                    cancelBtn.enabled = true;
                }
            }
        }
        else
        {
            textLabel.text = errorMessage + WwwRun.TextOrError;
            cancelBtn.enabled = true;
        }

        // Cleared so the finished request cannot be run again.
        WwwRun = null;
    }

    void Update()
    {
        base.Update();
        // Polling pauses while any GuiElementFader exists in the scene.
        if (Www == null || FindObjectOfType(typeof(GuiElementFader)) != null)
        {
            return;
        }

        if (Www.isDone)
        {
            var www = Www;
            //check Fails
            string errorMessage = Www.error;
            // A failed request whose body starts with "EX " shows the server's text instead of the
            // transport error, e.g. "EX name taken" shows "name taken".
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
                        string newGui = null;

                        try
                        {
                            JObject wtext = JsonConvert.DeserializeObject<JObject>(Www.text);
 
                            // Any result other than ok throws into the catch below, which falls
                            // back to the plain-text handler.
                            if ((wtext["result"] == null) || (wtext["result"].ToString().ToLower() != "ok"))
                            {
                                throw new Exception();
                            }
                            newGui = JsonCompletionHandler(this, wtext);
                        }
                        catch
                        {
                            // With standard handling, "EX msg" becomes an error showing "msg", a
                            // body not starting with OK shows the whole body as the error, and "OK
                            // 42" passes "42" to the handler.
                            if (mStandardHandler)
                            {
                                if (Www.text.StartsWith("EX"))
                                {
                                    throw new Exception(Www.text.Substring(2).Trim());
                                }
                                else if (!Www.text.StartsWith("OK"))
                                {
                                    throw new Exception(Www.text);
                                }

                                newGui = CompletionHandler(this, Www.text.Substring(2).Trim());
                            }
                            else
                            {
                                newGui = CompletionHandler(this, Www.text);
                            }
                        }


                        if (Www != www)
                        {
                            return;
                        }


                        if (newGui == "b:")
                        {

                            Pop();

                        }
                        else if (newGui.StartsWith("b:") && newGui.Length == 3)

                        {

                            int x = Convert.ToInt32(newGui.Substring(2));

                            Bridge.navManager.PopScreen(x);

                        }

                        else if (newGui.StartsWith("m:"))     //stays on same menu

                        {

                            cancelBtn.text = "OK";

                            // The message is shown by the label update after the request is
                            // disposed below.
                            errorMessage = newGui.Substring(2);

                        }

                        else if (newGui.StartsWith("p:"))     //pop and push, leaving remaining hashtable

                        {

                            Bridge.navManager.PopAndPushScreen(newGui.Substring(2), new Hashtable(), 2);

                        }

                        else if (newGui.StartsWith("pall:"))

                        {

                            // "pall:Name" passes the stack size minus one, e.g. 5 screens give 4,
                            // replacing all but the bottom screen.
                            Bridge.navManager.PopAndPushScreen(newGui.Substring(5), new Hashtable(), Bridge.navManager.ScreensInStack - 1);

                        }

                        else

                        {

                            PopAndPush(newGui);

                        }
                    }
                    catch (Exception e)
                    {
                        errorMessage = e.Message;
                        QualeniaLogger.LogException(e);
                    }
                }
            }
            // Disposing and clearing Www keeps later frames from handling the same request again.
            www.Dispose();
            Www = null;
            textLabel.text = errorMessage == null ? string.Empty : errorMessage;
            cancelBtn.enabled = true;
        }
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
