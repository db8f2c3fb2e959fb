using System;

// A button under a zoomed card: its text and what it does.
public class ZoomPanelManagerButton
{
    public string text;
    public Action action;

    public ZoomPanelManagerButton(string text, Action action)
    {
        this.text = text;
        this.action = action;
    }
}
