/*
 * Keeps a duplicate-free set of cell attributes with membership tests, single or merged adds,
 * removal and clearing.
 */
using System.Collections.Generic;

public class CellAttributes {
    private HashSet<CellAttribute> _attrContainer = new HashSet<CellAttribute>();

    public CellAttributes() { }

    /// <summary>
    /// Copies by merging the other set's members into a new set, so later changes to either object
    /// stay separate.
    /// </summary>
    public CellAttributes(CellAttributes other) {AddAttr(other); }

    public bool ContainsAttr(CellAttribute attr) {
        return _attrContainer.Contains(attr);
    }

    public void AddAttr(CellAttribute attr) {
        _attrContainer.Add(attr);
    }

    public void AddAttr(CellAttributes other) {
        _attrContainer.UnionWith(other._attrContainer);
    }

    public void RemAttr(CellAttribute attr) {
        _attrContainer.Remove(attr);
    }

    public void Reset() {
        _attrContainer.Clear();
    }
}
