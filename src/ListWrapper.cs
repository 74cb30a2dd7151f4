using System;
using System.Collections.Generic;

[Serializable]
public class ListWrapper
{
    /// <summary>
    /// Starts as an empty list, so Add works right after construction.
    /// </summary>
    public List<string> l = new List<string>();

    public ListWrapper() {}

    public void Add(string item){
        this.l.Add(item);
    }

    public bool Remove(string item){
        // Deletes only the first matching entry, returning false if none exists.
        return this.l.Remove(item);
    }

    public bool Contains(string item) {
        // The string match is case-sensitive.
        return this.l.Contains(item);
    }
}
