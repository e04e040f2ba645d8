/*
 * Maps a pair of keys to a value by nesting a dictionary under each first key.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1,Dictionary<T2, T3>> {
   

    /// <summary>
    /// Reading a missing first key creates and stores an empty inner dictionary. So map[a][b] = v
    /// works without setup, but every read of a new key adds an entry.
    /// </summary>
    public new Dictionary<T2, T3> this [T1 key] {
        get {
            if (!this.ContainsKey(key)) {
                this.Add(key,new Dictionary<T2,T3>());
            }

            Dictionary<T2,T3> res;
            this.TryGetValue(key,out res);
            return res;
        }
    }

    /// <summary>
    /// Unlike the indexer, this never adds entries, and a missing first key gives false.
    /// </summary>
    public bool ContainsKey (T1 key1, T2 key2) {
        Dictionary<T2,T3> inner;
        this.TryGetValue(key1,out inner);
        if (inner == null) {
            return false;
        }
        return inner.ContainsKey(key2);
    }


}
