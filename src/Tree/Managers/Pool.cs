using System.Collections.Generic;
using System.Linq;

namespace Tree.Managers
{
    /// <summary>
    /// Stack of reusable objects; items taken with GetItem are removed until handed back through
    /// Add.
    /// </summary>
    public class Pool<T>
    where T: class
    {
        public delegate T AllocationDelegate();

        public int Count
        {
            get { return items.Count; }
        }

        private const int DefaultCapacity = 16;

        private int capacity;

        public int Capacity 
        {
            get { return capacity; }
            set
            {
                // Changing Capacity drops every pooled item and, if an allocator is set, refills
                // the pool to the new capacity.
                if (capacity != value)
                {
                    capacity = value;
                    items = new Stack<T>(capacity);
                    // if there's an allocater, use it
                    if (allocater != null)
                    {
                        for (int i = 0; i < capacity; ++i)
                        {
                            items.Push(allocater());
                        }
                    }
                }
            }
        }

        private Stack<T> items;

        public AllocationDelegate Allocater
        {
            get { return allocater; }
            set 
            { 
                // Each set with a non-null allocator pushes capacity new items on top of what is
                // already pooled, so setting it twice doubles the count.
                allocater = value;

                // if we're trying to set an allocater
                // re-allocate items
                if (allocater != null)
                {
                    for (int i = 0; i < capacity; ++i)
                    {
                        items.Push(allocater());
                    }
                }
            }
        }
        private AllocationDelegate allocater;

        /// <summary>
        /// For more details, see other constructors.
        /// </summary>
        public Pool() : this(DefaultCapacity) {}
        /// <summary>
        /// For more details, see other constructors.
        /// </summary>
        /// <param name="capacity"></param>
        public Pool(int capacity) : this(capacity, null) {}
        /// <summary>
        /// This is the versatile version: it can take a capacity and an
        /// allocater and do any work needed when doing it's initialization.
        /// The allocater is great for objects that need initialization 
        /// and you're pretty positive can be re-used without any changes.
        /// </summary>
        /// <param name="capacity"></param>
        /// <param name="allocater"></param>
        public Pool(int capacity, AllocationDelegate allocater)
        {
            this.capacity = capacity;
            this.allocater = allocater;

            // The stack starts empty even when an allocator is given; new items are only made when
            // GetItem finds the stack empty.
            items = new Stack<T>(capacity);
        }

        /// <summary>
        /// Adds an item to the pool.
        /// </summary>
        /// <param name="item"></param>
        public void Add(T item)
        {
            // Nulls are dropped so GetItem can use null to mean nothing available.
            if (item != null)
                items.Push(item);
        }

        /// <summary>
        /// Gets and removes an item from the pool.  If no items are availible
        /// and no allocator exists, it returns null. If an allocator exists
        /// then the result from that is returned.
        /// </summary>
        /// <returns>The item if availible.</returns>
        public virtual T GetItem()
        {
            // Handing out from the stack first reuses old items before allocating new ones.
            if (items.Count > 0)
                return items.Pop();
            else if (allocater != null)
                return allocater();
            else
                return null;
        }

        /// <summary>
        /// Clears all items so that they can be garbage collected.
        /// </summary>
        public void Clear()
        {
            // The capacity is kept, and no new items are allocated.
            items.Clear();
        }
    }
}
