/*
 * A resource vein in a saved level: its id and what it still holds.
 */
using System;

[Serializable]
public class ResourceVeinSaveData
{
    public int Id;
    public int Capacity;
}
