/*
 * Loads Unity assets from Resources by path, caches each one under that path, and applies a cached
 * asset to a caller's target according to the target's type. getPrefab is the entry point: on a
 * cache hit or a synchronous load it applies the asset at once. An asynchronous request records
 * the target in a pending table and starts a coroutine that adds the asset to the cache when it is
 * done. Update later drops the pending entry once its path is in the cache.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Caches loaded resources by path and applies them to a target by its type.
/// </summary>
public class ManagerResources : MonoBehaviour
{
    /// <summary>
    /// Created on the first getPrefab call, which the coroutine and Update depend on having run
    /// first.
    /// </summary>
    private Dictionary<string, Object> mPreloadedObjects = null;
    /// <summary>
    /// Maps each path requested asynchronously to its wrapped target while the load is pending.
    /// </summary>
    private Dictionary<string, MetaData> mToLoadObjects = null;

    //
    abstract public class MetaData
    {
        public abstract System.Type DataType { get; }
        public abstract System.Object Data { get; }
    }

    /// <summary>
    /// Wraps the target together with its compile-time type, so targets of different T can share
    /// one dictionary.
    /// </summary>
    public class Metadata<T> : MetaData where T : Object
    {
        private T mDataType;

        public Metadata(T _t)
        {
            this.mDataType = _t;
        }

        public override System.Type DataType { get { return typeof(T); } }
        public override System.Object Data { get { return this.mDataType; } }
    }

    #region APPLY_FUNCTION_TO_SPECIFIC_CONTENT
    //---------------------------
    private void __apply<T>(ref T _result, Object _loadedItem)
    {
        // A GameObject target is dispatched on T because it gets replaced by a new instance. UI
        // targets are dispatched on the runtime type of the existing object, which is assigned
        // into. Any other target is left unchanged.
        if (typeof(T) == typeof(GameObject))
        {
            GameObject _go = null;
            this.__apply(ref _go, _loadedItem);
            // Casting through object lets the GameObject be returned as the generic T.
            _result = (T)(object)_go;
        }
        else if (_result is RawImage)
        {
            // _result must already reference a component here. Only its texture or sprite is set,
            // so the caller's variable is not reassigned.
            RawImage _raw = (RawImage)(object)_result;
            this.__apply(ref _raw, _loadedItem);
        }
        else if (_result is Image)
        {
            Image _img = (Image)(object)_result;
            this.__apply(ref _img, _loadedItem);
        }
    }
    //---------------------------
    private void __apply(ref GameObject _result, Object _loadedItem)
    {
        // Every call makes a new clone of the cached asset.
        _result = (GameObject)Instantiate(_loadedItem);
    }
    //---------------------------
    private void __apply(ref RawImage _result, Object _loadedItem)
    {
        // The explicit cast throws if the loaded asset is not a Texture.
        _result.texture = (Texture)_loadedItem;
    }
    //---------------------------
    private void __apply(ref Image _result, Object _loadedItem)
    {
        _result.sprite = (Sprite)_loadedItem;
    }
    #endregion

    //-------------------------
    public void getPrefab<T> ( ref T _result, string _path, bool _loadAssync ) where T : Object
    {
        if (this.mPreloadedObjects == null)
        {
            this.mPreloadedObjects = new Dictionary<string, Object>();
        }

        // Both sync and async loads fill this cache, so a path is loaded at most once while
        // cached.
        if ( this.mPreloadedObjects != null && this.mPreloadedObjects.ContainsKey ( _path ) )
        {
            this.__apply<T>(ref _result, this.mPreloadedObjects[_path]);
        }
        else
        {
            if (!_loadAssync)
            {
                // Resources.Load returns null for a missing path, and that null is cached under
                // the path as well.
                Object _loadedItem = Resources.Load(_path);
                Debug.TaggedLog(DebugTags.RESOURCES_TAG, "Resource <color=#ffffff>" + _path + "</color> loaded (sync)");
                this.mPreloadedObjects.Add(_path, _loadedItem);
                this.__apply<T>(ref _result, _loadedItem);
            }
            else
            {
                if (this.mToLoadObjects == null)
                {
                    this.mToLoadObjects = new Dictionary<string, MetaData>();
                }

                // Add throws if the same path is requested async again before its load finishes.
                this.mToLoadObjects.Add(_path, new Metadata<T>(_result) );
                StartCoroutine(this.__loadResource(_path));
            }
        }
    }

    //---------------------------
    private IEnumerator __loadResource(string _path)
    {
        ResourceRequest resourceRequest = Resources.LoadAsync(_path);
        // Polls once per frame until the request completes.
        while (!resourceRequest.isDone)
        {
            yield return 0;
        }

        Debug.TaggedLog(DebugTags.RESOURCES_TAG, "Resource <color=#ffffff>" + _path + "</color> loaded (assync)");
        // The target passed in is not updated after an async load; the asset only goes into the
        // cache.
        this.mPreloadedObjects.Add ( _path, resourceRequest.asset );

        yield return null;
    }

    //---------------------------
    void Update()
    {
        // One pending entry is cleared per frame, once its path appears in the cache.
        if (this.mToLoadObjects != null && this.mToLoadObjects.Count > 0)
        {
            List<string> _keys = this.mToLoadObjects.Keys.ToList<string>();
            // Each frame, only the first key in the dictionary's enumeration is examined.
            string _obj = _keys[0];

            if (this.mPreloadedObjects.ContainsKey(_obj))
            {
                this.mToLoadObjects.Remove(_obj);
            }
        }
    }
}
