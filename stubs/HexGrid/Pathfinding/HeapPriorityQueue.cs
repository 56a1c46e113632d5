// Stand-in for the hex-grid framework's priority queue (the game's copy is absent; its IPriorityQueue is in src):
// a binary min-heap, lowest priority first; equal priorities come out in the order they went in.
using System.Collections.Generic;

public class HeapPriorityQueue<T> : IPriorityQueue<T>
{
    private readonly List<KeyValuePair<long, T>> _heap = new List<KeyValuePair<long, T>>();
    private long _order;

    public int Count
    {
        get { return _heap.Count; }
    }

    public void Enqueue(T item, int priority)
    {
        // priority in the high bits, insertion order in the low ones: a stable order for equal priorities
        _heap.Add(new KeyValuePair<long, T>(((long)priority << 32) + _order++, item));
        int i = _heap.Count - 1;
        while (i > 0)
        {
            int parent = (i - 1) / 2;
            if (_heap[parent].Key <= _heap[i].Key)
            {
                break;
            }
            Swap(i, parent);
            i = parent;
        }
    }

    public T Dequeue()
    {
        T item = _heap[0].Value;
        int last = _heap.Count - 1;
        _heap[0] = _heap[last];
        _heap.RemoveAt(last);

        int i = 0;
        while (true)
        {
            int left = 2 * i + 1;
            int right = left + 1;
            int smallest = i;
            if (left < _heap.Count && _heap[left].Key < _heap[smallest].Key)
            {
                smallest = left;
            }
            if (right < _heap.Count && _heap[right].Key < _heap[smallest].Key)
            {
                smallest = right;
            }
            if (smallest == i)
            {
                break;
            }
            Swap(i, smallest);
            i = smallest;
        }
        return item;
    }

    private void Swap(int a, int b)
    {
        KeyValuePair<long, T> tmp = _heap[a];
        _heap[a] = _heap[b];
        _heap[b] = tmp;
    }
}
