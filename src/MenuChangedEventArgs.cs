/*
 * Event data holding the new and previous menu nodes when the menu changes.
 */
using System;

public class MenuChangedEventArgs : EventArgs
{
    public readonly DataNode NewNode;
    public readonly DataNode PreviousNode;

    public MenuChangedEventArgs(DataNode pNew, DataNode pPrevious)
    {
        NewNode = pNew;
        PreviousNode = pPrevious;
    }
}
