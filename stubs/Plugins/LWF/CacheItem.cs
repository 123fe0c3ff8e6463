// Stand-in for LWF's reference-counted cache entry (LWF.UnityRenderer.CacheItem<T>).
namespace LWF.UnityRenderer
{
    public class CacheItem<T>
    {
        readonly T entity;
        int refCount;
        public CacheItem(T entity) { this.entity = entity; }
        public T Entity() { return entity; }
        public int Ref() { return ++refCount; }
        public int Unref() { return --refCount; }
    }
}
