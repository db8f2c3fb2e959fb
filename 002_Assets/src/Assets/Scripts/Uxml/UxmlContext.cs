namespace qualenia.uxml
{
    // What a page is being built in.
    public class UxmlContext
    {
        public UxmlBrowser browser;
    }
}
