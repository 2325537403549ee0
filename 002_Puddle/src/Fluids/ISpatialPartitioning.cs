#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
#endregion

namespace Puddle.Fluids
{
    interface ISpatialPosition
    {
        Vector2 Position { get; set; }
    }

    interface ISpatialPartitioning<T> where T : ISpatialPosition
    {
        void Add(T obj);
        void Find(Vector2 position, ref ICollection<T> neighbours);

        float Size { get; set; }
    }

    /// <summary>
    /// Spatial hashing with a hash grid for fast nearest neighbors search
    /// Stores particles into the grid
    /// </summary>
    partial class HashGrid<T> : ISpatialPartitioning<T> where T : ISpatialPosition
    {
        #region Variables

        // Linked list of objects into the grid to optimize spatial search
        private Dictionary<Key, ICollection<T>> hash;

        public float gridSize;

        #endregion

        #region Properties

        public float Size
        {
            get
            {
                return gridSize;
            }

            // Changing the size does not rehash what is already stored. Clear and add the objects
            // again after changing it.
            set
            {
                gridSize = value;
            }
        }

        #endregion

        public HashGrid() : this(15.0f) { }

        public HashGrid(float gridSize) {
            this.gridSize = gridSize;
            // Keys are compared by value and hashed by their int cast. Two cells whose HashKey
            // results are equal share one bucket, so Find can return objects outside the 3x3
            // cells. Callers must still check distances.
            hash = new Dictionary<Key, ICollection<T>>(KeyEnumComparer.Instance);
        }

        private class KeyEnumComparer : IEqualityComparer<Key>
        {
            public static readonly KeyEnumComparer Instance = new KeyEnumComparer();

            #region IEqualityComparer<Key> Members

            public bool Equals(Key x, Key y)
            {
                return x == y;
            }

            public int GetHashCode(Key obj)
            {
                return (int)obj;
            }

            #endregion
        }

        /// <summary>
        /// Hashes the key from a position (x,y)
        /// </summary>
        public static Key HashKey(int x, int y)
        {
            // Primes, not sure about the magic numbers
            return (Key)((ulong)x * 2185031351UL ^ (ulong)y * 4232417593UL);
        }

        public Key HashKey(Vector2 position)
        {
            // Floor rather than a cast, so negative coordinates get their own cell. With gridSize
            // 15, X = -3 maps to cell -1, not 0.
            return HashKey((int)Math.Floor(position.X / gridSize), (int)Math.Floor(position.Y / gridSize));
        }

        public ICollection<T> GetBucket(Vector2 position)
        {
            ICollection<T> bucket = null;
            // Check if its already populated
            hash.TryGetValue(HashKey(position), out bucket);
            // Null when no object has been added to that cell.
            return bucket;
        }

        public void Clear()
        {
            hash.Clear();
        }

        /// <summary>
        /// Adds an object to the hash grid
        /// </summary>
        public void Add(T obj)
        {
            Key key = HashKey(obj.Position);

            // Check if its already populated
            ICollection<T> bucket = null;
            if (!hash.TryGetValue(key, out bucket))
            {
                // Buckets are created only when their first object arrives.
                bucket = new LinkedList<T>();
                hash.Add(key, bucket);
            }

            // Add the actual particle to its bucket
            bucket.Add(obj);
        }

        /// <summary>
        /// Finds the neighbours in a given bucket, using preallocated memory
        /// </summary>
        public void Find(Vector2 position, ref ICollection<T> neighbours)
        {
            /// Get bucket
            ICollection<T> bucket = null;

            int x = (int)Math.Floor(position.X / gridSize);
            int y = (int)Math.Floor(position.Y / gridSize);

            // Scans the 3x3 block of cells around the position. Any object within gridSize of the
            // position is found, so gridSize must be at least the search radius.
            for (int xx = -1; xx <= 1; xx++)
            {
                for (int yy = -1; yy <= 1; yy++)
                {
                    if (hash.TryGetValue(HashKey(x + xx, y + yy), out bucket))
                    {
                        foreach(T temp in bucket)
                        {
                            if (temp != null)
                            {
                                // Results are appended without clearing, so the caller must empty
                                // the collection between queries.
                                neighbours.Add(temp);
                            }
                        }
                    }
                }
            }
        }
    }
}
