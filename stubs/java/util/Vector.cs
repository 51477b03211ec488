// Stands in for java.util.Vector: a List with Java's Vector methods; Vector holds objects.
using System.Collections.Generic;

namespace java.util {
/// <summary>
/// Unlike java.util.Vector, whose methods are synchronized, nothing here locks.
/// </summary>
public class Vector<T> : List<T> {
    public int Size() {
        return Count;
    }

    public T ElementAt(int index) {
        return this[index];
    }

    public T FirstElement() {
        return this[0];
    }

    public T LastElement() {
        return this[Count - 1];
    }

    public void AddElement(T item) {
        Add(item);
    }

    public void InsertElementAt(T item, int index) {
        Insert(index, item);
    }

    public void RemoveElementAt(int index) {
        RemoveAt(index);
    }

    public void RemoveAllElements() {
        Clear();
    }
}

public class Vector : Vector<object> {
}
}
