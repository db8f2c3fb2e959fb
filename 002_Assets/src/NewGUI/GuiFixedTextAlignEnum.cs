public enum GuiFixedTextAlignEnum
{
    Left,
    Center,
    Right
}
