namespace qualenia.cardsystem
{
    // A handler a FlexEventTrigger hands pointer events to: IFlexPointer, IFlexClick, IFlexDrag.
    public interface IFlexHandler
    {
    }
}
