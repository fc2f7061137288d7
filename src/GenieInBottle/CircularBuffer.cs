/*
 * A fixed-size ring buffer that keeps the last capacity items added, overwriting the oldest once
 * full. nextFree is the next write slot and usedLength is the item count. Both indexing and
 * enumeration run from oldest to newest.
 */
using System.Collections;
using System.Collections.Generic;

namespace GenieInBottle
{
        public class CircularBuffer<T> : IEnumerable<T>
        {
                IEnumerator IEnumerable.GetEnumerator()
                {
                        return GetEnumerator();
                }

                /// <summary>
                /// With a capacity of zero, the first Add fails.
                /// </summary>
                public CircularBuffer(int capacity)
                {
                        buffer = new T[capacity];
                        nextFree = 0;
                        usedLength = 0;
                }

                public void Add(T o)
                {
                        buffer[nextFree] = o;

                        if (usedLength < buffer.Length)
                        {
                                usedLength++;
                        }

                        // For example, with capacity 3, adding A, B, C and D leaves the array as
                        // [D, B, C], with nextFree 1 and usedLength 3.
                        nextFree = (nextFree + 1) % buffer.Length;
                }

                /// <summary>
                /// Resets only the counters. Old items stay in the array until they are
                /// overwritten, and indexing never reaches them.
                /// </summary>
                public void Clear()
                {
                        nextFree = 0;
                        usedLength = 0;
                }

                public IEnumerator<T> GetEnumerator()
                {
                        for (int i = 0; i < usedLength; i++)
                        {
                                // Uses the same slot mapping as the indexer, so enumeration yields
                                // the oldest item first.
                                yield return buffer[(i + nextFree) % usedLength];
                        }
                }

                public int Count { get { return usedLength; } }

                public T this[int i]
                {
                        get
                        {
                                if (i > usedLength - 1 || i < 0)
                                {
                                        throw new System.ArgumentOutOfRangeException("i");
                                }
                                else
                                {
                                        // Maps a logical index to a slot. Before the buffer fills,
                                        // nextFree equals usedLength, so the slot is i itself. In
                                        // the full example above, index 0 gives slot 1 (B, the
                                        // oldest) and index 2 gives slot 0 (D).
                                        return buffer[(i + nextFree) % usedLength];
                                }
                        }
                }

                T[] buffer;
                int nextFree;
                int usedLength;
        }
}
