/*
 * Loads Unity `Resources` assets for UI and scene code through one scene-resident loader. Textures
 * are loaded asynchronously in a coroutine and assigned to a `RawImage` when ready. Prefabs are
 * loaded and instantiated through a per-path cache. A `TPrefab`'s load contains no yield, so it
 * finishes inside `StartCoroutine` and its result can be read on the next line.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ResourceLoader : MonoBehaviour {
    private static ResourceLoader mThis;

    /// <summary>
    /// Looks up the scene object named "ResourceLoader" on the first call only, then returns the
    /// cached component on later calls.
    /// </summary>
    public static ResourceLoader getThis() {
        if(mThis == null) {
            var go = GameObject.Find("ResourceLoader");

            mThis = go.GetComponent<ResourceLoader>();
        }

        return mThis;
    }

    public void loadRawImage(RawImage _rawImage, string _source, string _altSource) {
        TRawImage imageResource = new TRawImage();

        StartCoroutine(imageResource.loadResource(_rawImage, _source, _altSource));
    }

    private Dictionary<string, TPrefab> mPrefabs;

    /// <summary>
    /// Returns a new instance through `_go` in the same call. On success the cache entry is
    /// removed, so each later call for that path instantiates another copy. If the asset is
    /// missing, the entry stays with a null `GO`, and later calls return null without loading
    /// again.
    /// </summary>
    public void loadPrefab(ref GameObject _go, string _source) {
        if(mPrefabs == null) mPrefabs = new Dictionary<string, TPrefab>();

        if(!mPrefabs.ContainsKey(_source)) {
            mPrefabs.Add(_source, new TPrefab());

            StartCoroutine(mPrefabs[_source].loadResource(_source));
        }

        _go = mPrefabs[_source].GO;

        if(_go != null) {
            mPrefabs.Remove(_source);
        }
    }

    private class IResource {
        protected bool mIsLoaded;
    }

    private class TRawImage : IResource {
        public IEnumerator loadResource(RawImage _rawImage, string _source, string _altSource) {
            if(!mIsLoaded) {
                ResourceRequest request = Resources.LoadAsync<Texture2D>(_source);

                // Yielding 0 waits one frame between checks of the async request.
                while(!request.isDone) { yield return 0; }

                // A null asset means the primary path failed, so the alternate path is tried once.
                if(request.asset == null) {
                    request = Resources.LoadAsync<Texture2D>(_altSource);

                    while(!request.isDone) { yield return 0; }
                }

                _rawImage.texture = request.asset as Texture2D;

                mIsLoaded = true;
            } else {
                yield return null;
            }
        }
    }

    private class TPrefab : IResource {
        private GameObject mGO;

        public GameObject GO { get { return mGO; } }

        public IEnumerator loadResource(string _source) {
            if(!mIsLoaded) {
                Object loadedGO = Resources.Load(_source);

                if(loadedGO != null) {
                    mGO = GameObject.Instantiate(loadedGO) as GameObject;
                }
            } else {
                yield return null;
            }
        }
    }
}
