namespace com.belvaro.rtnetwork
{
    // What a message is to the board: a move to apply (normal), an echo of our own move (timerOnly).
    public enum NetworkMessageType
    {
        normal,
        timerOnly,
        Received,
        Sent,
        MoveLog = normal
    }
}
