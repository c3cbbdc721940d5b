/*
 * The in-level item bag's animation states, stepped by BagOpener: closed, playing its opening
 * frames, open until its close timer runs out, playing its closing frames.
 */
public enum BagState
{
    Closed,
    Opening,
    Opened,
    Closing
}
