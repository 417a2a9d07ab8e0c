/*
 * Keeps PathTile items in a list read as an array-backed binary tree, where the children of slot p
 * sit at 2p+1 and 2p+2. Push appends and then runs one pass from the last slot back to the root.
 * Pop moves the last item into slot 0 and runs one pass from the root forward. Each pass swaps a
 * parent with any child whose Total is lower. Update repeats the backward pass after a held item's
 * Total drops, and Contains finds items through PathTile's coordinate equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AStar
{
    public class Heap<T> where T : PathTile
    {
        //variables

        public const int NOTFOUND = -1;

        private const int ROOT = 0;

        private const int FORWARD = 1;

        private const int BACKWARD = -1;

        public List<T> values = null;

        private System.Comparison<T> comparison = null;

        public Heap() { values = new List<T>(); }

        //constructors

        public Heap(Comparison<T> comparison) : this() { this.comparison = comparison; }

        public T this[int position]
        {
            get
            {
                return values[position];
            }
        }

        public int Count
        {
            get
            {
                return Length();
            }
        }

        /// <summary>
        /// Returns the parent slot, or NOTFOUND for the root: slot 5 gives 6 / 2 - 1 = 2, and slot
        /// 0 gives -1.
        /// </summary>
        public int ParentOf(int position)
        {
            int parent = NOTFOUND;

            if (position > ROOT)
                parent = (position + 1) / 2 - 1;

            return parent;
        }

        public int Left(int position)
        {
            int left = NOTFOUND;

            left = position * 2 + 1;
            left = EnsureNotBeyond(left);

            return left;
        }

        /// <summary>
        /// Built from Left, so a missing left child gives NOTFOUND for both; otherwise it is left +
        /// 1, checked again against the length.
        /// </summary>
        public int Right(int position)
        {
            int right = Left(position);

            if (right != NOTFOUND)
                right++;

            right = EnsureNotBeyond(right);

            return right;
        }

        public T Root
        {
            get
            {
                // Pop reads Root first, so popping an empty heap throws here before the list is
                // touched.
                if (Length() == 0)
                    throw (new InvalidOperationException("No items in heap"));

                return values[ROOT];
            }
        }

        public T Pop() //pops root & sets root to end
        {
            T result = Root;

            // With a single item endIndex is 0, so the copy is skipped and the root itself is
            // removed.
            int endIndex = EnsureNotBeyond(Length() - 1);

            if (Length() > 1)
                values[ROOT] = values[endIndex];

            values.RemoveAt(endIndex);

            MaintainHeapProperty(FORWARD);

            return result;
        }

        public void Push(T value)
        {
            values.Add(value);

            MaintainHeapProperty(BACKWARD);
        }

        public void Update() //na het verlagen van een Total in de heap
        {
            MaintainHeapProperty(BACKWARD);
        }

        private int Length()
        {
            return values.Count;
        }

        private int EnsureNotBeyond(int position)
        {
            if (position >= Length())
                position = NOTFOUND;

            return position;
        }

        private void MaintainHeapProperty(int direction)
        {
            // Forward passes run from slot 0 up to Length - 1. Backward passes start at Length,
            // whose children are out of range so that step does nothing, and go down to 0.
            int start = (direction == FORWARD) ? ROOT : Length();
            int end = (direction == FORWARD) ? Length() : NOTFOUND;

            for (int position = start; position != end; position += direction)
            {
                int left = Left(position);
                int right = Right(position);

                if (left != NOTFOUND && Compare(position, left) < 0)
                    Swap(position, left);

                if (right != NOTFOUND && Compare(position, right) < 0)
                    Swap(position, right);
            }
        }

        /// <summary>
        /// The result is below zero when the item at second has a lower Total than the one at
        /// first. A parent at 50 and a child at 40 give 40.CompareTo(50) = -1, so the lower Total
        /// is swapped toward the root.
        /// </summary>
        private int Compare(int first, int second)//-1 als second kleiner kan maken, 0 als gelijk
        {
            return values[second].Total.CompareTo(values[first].Total);
        }

        private void Swap(int first, int second)
        {
            T temp = values[first];
            values[first] = values[second];
            values[second] = temp;
        }

        public override string ToString()
        {
            StringBuilder output = new StringBuilder();

            output.Append("[");

            foreach (T value in values)
                output.Append(value.ToString());

            output.Append("]");

            return output.ToString();
        }

        public bool Contains(T checkPathTile)
        {
            return values.Contains(checkPathTile);
        }
    }
}
