using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace Jalsato.Service.Noraneco.GameData
{
    /// <summary>
    /// Game data collection base class.
    /// </summary>
    /// <typeparam name="TCollection">Subclass type that derived this class. Class must inherit itself.</typeparam>
    /// <typeparam name="TKey">Collection key type.</typeparam>
    /// <typeparam name="TElement">Collection element type. This type can be loaded with JSON directly.</typeparam>
    /// <typeparam name="IElement">Collection element interface type. This type will be used for colletion type interface and may contain derived memebers. This type must be inherited from IKey interface.</typeparam>
    public abstract class GameDataCollectionBase<TCollection, TKey, TElement, IElement> : IGameDataCollection<TKey, IElement>
        where TCollection : GameDataCollectionBase<TCollection, TKey, TElement, IElement>, new()
        where TElement : GameDataCollectionElementBase, IElement, new()
        where IElement : IKey<TKey>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GameDataCollectionBase()
        {
            // The dictionary is created here so that LoadData, Count and the lookups never see a
            // null collection, even when LoadData is given null.
            this.collection = new Dictionary<TKey, TElement>();
        }

        /// <summary>
        /// Element collection.
        /// </summary>
        protected Dictionary<TKey, TElement> collection { get; private set; }

        /// <summary>
        /// Load data from JSON data.
        /// </summary>
        /// <param name="data">JSON date.</param>
        public virtual void LoadData(JsonData data)
        {
            // Null data leaves the collection unchanged. An empty JSON array also adds nothing.
            if (data != null)
            {
                for (var i = 0; i < data.Count; i++)
                {
                    // A fresh element is built for each JSON entry so that no two keys share one
                    // instance.
                    var element = new TElement();
                    element.LoadData(data[i]);
                    // The indexer assignment lets a later entry with the same key replace the
                    // earlier one. The collection is never cleared first, so a second LoadData
                    // call merges into the existing contents.
                    this.collection[element.GetKey()] = element;
                }
            }
        }

        /// <summary>
        /// Load collection from JSON data.
        /// </summary>
        /// <param name="data">JSON data.</param>
        /// <returns>Just loaded collection.</returns>
        public static TCollection Load(JsonData data)
        {
            // The self-referencing TCollection constraint lets this factory return the derived
            // type. Because LoadData is virtual, an override in the subclass runs here.
            var collection = new TCollection();
            collection.LoadData(data);
            return collection;
        }

        /// <summary>
        /// Return true if specified element is prenet in collection, false if not.
        /// </summary>
        /// <param name="element">Element to find</param>
        /// <returns>True if element is present, false otherwise</returns>
        public bool Contains(IElement element)
        {
            // Presence is decided by key only, so a different element that has an equal key counts
            // as present.
            return this.collection.ContainsKey(element.GetKey());
        }

        /// <summary>
        /// Try get an element.
        /// </summary>
        /// <param name="key">Element key.</param>
        /// <returns>Element if that exists, null otherwize.</returns>
        public TElement TryGet(TKey key)
        {
            // TElement derives from a base class, so a missing key gives null rather than a
            // value-type default.
            return this.collection.ContainsKey(key) ? this.collection[key] : default(TElement);
        }

        /// <summary>
        /// Return an enumerator for collection elements.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<IElement> GetEnumerator()
        {
            // Order follows the dictionary, not the JSON array. Changing the collection while this
            // enumerator is in use throws InvalidOperationException.
            foreach (IElement element in this.collection.Values)
            {
                yield return element;
            }
        }

        /// <summary>
        /// Return number of items in collection.
        /// </summary>
        /// <returns>Number of items in collection.</returns>
        public int Count()
        {
            return this.collection.Count;
        }
    }
}
