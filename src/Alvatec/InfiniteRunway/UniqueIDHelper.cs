/*
 * Rents IDs from one shared pool of ushort.MaxValue indices, 0 to 65534, and counts the
 * outstanding IDs. A released ID is the next one rented.
 */
namespace Alvatec.InfiniteRunway
{
    public class UniqueIDHelper
    {
        private static IndexPool globalIndexPool = new IndexPool(ushort.MaxValue);

        public static int sceneryObjectCount = 0;

        public static int GetUniqueID()
        {
            var id = UniqueIDHelper.globalIndexPool.Rent();
            sceneryObjectCount++;
            return id;
        }

        public static void ReleaseUniqueID(int id)
        {
            sceneryObjectCount--;
            UniqueIDHelper.globalIndexPool.Return(id);
        }
    }
}
