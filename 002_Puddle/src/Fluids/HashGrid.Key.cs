namespace Puddle.Fluids
{
    partial class HashGrid<T>
    {
        /// <summary>
        /// Hash of a grid cell
        /// </summary>
        public enum Key : ulong { }
    }
}
